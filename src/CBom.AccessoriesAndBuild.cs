/*
 * Handles accessory lines, part-document links and bulk building of bills of materials on top of
 * CAccessGateway's SQL helpers. AddAccessoriesToBOMItem writes one BOM_DTL line from the first row
 * of a caller dataset. ValidateAccessoriesDtl holds the field, recursion, uniqueness and status
 * checks that decide whether such a line may be added or edited, and GetAccessoriesForPart lists
 * the candidate parts. BuildBOM finds or creates a BOM header, then walks XREFVIEW rows to create
 * child headers and detail lines, collecting material names through InsertCustomProperty_Material.
 * The class-level ssql, sErr, iCount and sFilterQuery serve as scratch shared between methods, and
 * each method catches its own exceptions and reports through a return value and an error string.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace WBizLogics
{
    public partial class CBom
    {
        #region Accessories manuplation

        /// <summary>
        /// Add dtls to accessories
        /// </summary>
        /// <param name="oDsItemInfo"> Master dataset containing entry details</param>
        /// <param name="CreateMsg"> Error description</param>
        /// <returns>ReturnCode</returns>
        public CEnum.ReturnCodes AddAccessoriesToBOMItem(ref int viITemID, ref DataSet oDsItemInfo, ref string CreateMsg)
        {
            // Passed to ExecuteSQL as its second array argument; nothing reads it afterwards.
            string[] sCommand = new string[1];
            int iItemID = 0;
            DataRow drItemDetails = null;

            // Stays Error unless the insert completes, so empty input returns Error with CreateMsg
            // left as the caller passed it.
            CEnum.ReturnCodes oReturnCodes = CEnum.ReturnCodes.Error;
            // Replaces the shared class-level ssql with a one-slot array; the whole INSERT is
            // assembled in slot 0.
            ssql = new string[1];

            try
            {
                // Only the first row of the first table is used; any further rows are ignored.
                if (oDsItemInfo != null && oDsItemInfo.Tables.Count > 0 && oDsItemInfo.Tables[0].Rows.Count > 0)
                {
                    sErr = string.Empty;

                    // The item id is reserved from the NEXT_ITEM_ID counter before the statement
                    // is built, because the same id goes into the SQL and back into the caller's
                    // row.
                    if (CAccessGateway.GetNextID("NEXT_ITEM_ID", "SYS_COUNTERS", ref iItemID, ref sErr) == CEnum.ReturnCodes.Error)
                    {
                        // Gateway failures become exceptions so the catch block copies the message
                        // into CreateMsg.
                        throw new Exception(sErr);
                    }

                    drItemDetails = oDsItemInfo.Tables[0].Rows[0];

                    // Values follow the column list order. Integer columns pass through
                    // Convert.ToInt32, so a blank or non-numeric field throws FormatException and
                    // ends in the catch. Text columns are wrapped as N'...' after CompileSQL.
                    ssql[0] = " INSERT INTO BOM_DTL " +
                              " (ITEM_ID,BOM_ID,CHILD_PART_ID, " +
                              "ITEM_NO,SUB_ITEM_NO, " +
                              "ITEM_CAT_ID,ITEM_INDICATOR, " +
                              "BASE_UOM_CODE,BASE_QTY,ITEM_QTY," +
                              "IS_NON_MOUNTED,QTY_AS_REQD, " +
                              "IS_DELETED,PLANT_ID ) " +
                              "VALUES (" +
                              iItemID + "," +
                              Convert.ToInt32(drItemDetails["BOM_ID"].ToString()) + "," +
                              Convert.ToInt32(drItemDetails["CHILD_PART_ID"].ToString()) + "," +
                              Convert.ToInt32(drItemDetails["ITEM_NO"].ToString()) + ",N'" +
                              CAccessGateway.CompileSQL(drItemDetails["SUB_ITEM_NO"].ToString()) + "'," +
                              Convert.ToInt32(drItemDetails["ITEM_CAT_ID"].ToString()) + "," +
                              Convert.ToInt32(drItemDetails["ITEM_INDICATOR"].ToString()) + ",N'" +
                              CAccessGateway.CompileSQL(drItemDetails["BASE_UOM_CODE"].ToString()) + "'";

                    // A blank quantity is stored as SQL NULL rather than 0; otherwise ToSqlNumber
                    // renders the value.
                    if (drItemDetails["BASE_QTY"].ToString() != "")
                    {
                        ssql[0] = ssql[0] + "," + ToSqlNumber(drItemDetails["BASE_QTY"]);
                    }
                    else
                    {
                        ssql[0] = ssql[0] + ",NULL";
                    }

                    if (drItemDetails["ITEM_QTY"].ToString() != "")
                    {
                        ssql[0] = ssql[0] + "," + ToSqlNumber(drItemDetails["ITEM_QTY"]);
                    }
                    else
                    {
                        ssql[0] = ssql[0] + ",NULL";
                    }
                    // Closes the VALUES list: the two flags as integers, IS_DELETED fixed at 0 so
                    // the line is live, then the gateway's plant id. For flags 1 and 0 at plant 5
                    // this appends ",1,0,0,5)".
                    ssql[0] = ssql[0] + "," + Convert.ToInt32(drItemDetails["IS_NON_MOUNTED"].ToString()) + "," + Convert.ToInt32(drItemDetails["QTY_AS_REQD"].ToString()) + ",0," + CAccessGateway.miPlantID + ")";
                    sErr = string.Empty;

                    if (CAccessGateway.ExecuteSQL(ssql, ref sCommand, ref sErr) == CEnum.ReturnCodes.Error)
                    {
                        throw new Exception(sErr);
                    }

                    // The new id is written into the caller's row and AcceptChanges clears its
                    // modified state; viITemID carries the same id back.
                    oDsItemInfo.Tables[0].Rows[0]["ITEM_ID"] = iItemID;
                    oDsItemInfo.AcceptChanges();
                    viITemID = iItemID;
                    oReturnCodes = CEnum.ReturnCodes.Success;
                }

            }
            catch (Exception ex)
            {
                // An exception with an empty message leaves CreateMsg unchanged.
                if (ex.Message != "")
                {
                    CreateMsg = ex.Message;
                }
            }

            return oReturnCodes;
        }
             
        /// <summary>
        /// Acces child,child attribute
        /// </summary>
        /// <param name="oDsAccessories"> Accesoiees retrieved</param>
        public CEnum.ReturnCodes GetAccessoriesForPart(int iPart_iD, ref DataSet oDsAccessories, ref string sErr)
        {
            string[] sCommand = new string[1];
            CEnum.ReturnCodes oReturnCode = CEnum.ReturnCodes.Error;

            try
            {
                // Every GetData command in this file starts with the same "*," before the SELECT.
                // Columns are aliased to CHILD_PART_ID and BASE_UOM_CODE, the names
                // AddAccessoriesToBOMItem reads, and IS_SELECTED is a constant 0 on every row.
                // Only links with ACC_SUB_TOOL=0 to parts whose PART_STATUS is not 3 are returned.
                sCommand[0] = "*,SELECT 0 AS IS_SELECTED, ACC_SUB_TOOL_PART_ID AS CHILD_PART_ID,PART_NO,PART_DESC,UOM_CODE AS BASE_UOM_CODE " +
                            " from PART_ACC_SUB_TOOLS PAST " +
                            "INNER JOIN  PART_MASTER PM ON PAST.ACC_SUB_TOOL_PART_ID= PM.PART_ID " +
                            " where PAST.PART_ID=" + iPart_iD + " AND ACC_SUB_TOOL=0 AND PART_STATUS!=3";

                // Result mapping: Success when rows come back, Empty for a table with no rows,
                // Error when GetData fails or returns no table.
                if (CAccessGateway.GetData(sCommand, ref oDsAccessories, ref sErr) == CEnum.ReturnCodes.Success)
                {
                    if (oDsAccessories != null && oDsAccessories.Tables.Count > 0)
                    {
                        if (oDsAccessories.Tables[0].Rows.Count > 0)
                        {
                            oReturnCode = CEnum.ReturnCodes.Success;
                        }
                        else
                        {
                            oReturnCode = CEnum.ReturnCodes.Empty;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                sErr = ex.Message;
            }
            finally
            {
                sCommand = null;
            }

            return oReturnCode;
        }

        /// <summary>
        /// Validate BOM Dtl
        /// </summary>
        /// <param name="eAction">Action to perform</param>
        /// <param name="oDsItemInfo">BOM Information</param>
        /// <param name="ValidateMsg">Validation Message</param>
        /// <returns>Success if validation passes ; Error otherwise</returns>
        public CEnum.ReturnCodes ValidateAccessoriesDtl(int iParentPartID, CEnum.Action eAction, CEnum.BOMCategory eBOMCategory,
             int iIsBOMUnderRevision, CEnum.BOM_Status eBOMstatus, ref DataSet oDsItemInfo, ref bool rIsValid, ref string ValidateMsg)
        {
            int iItemID = 0;
            int iBOMID = 0;

            DataSet oDs;
            oDs = new DataSet();
            // Every early return hands back this Error value; only reaching the end of the try
            // sets Success.
            CEnum.ReturnCodes oReturnCode = CEnum.ReturnCodes.Error;
            try
            {
                // Holds the gateway result of the duplicate-part count further down.
                CEnum.ReturnCodes oReturnCodes = CEnum.ReturnCodes.Error;

                // When the dataset is null or has no rows, every check is skipped and the method
                // still reports Success with rIsValid true.
                if (oDsItemInfo != null && oDsItemInfo.Tables.Count > 0 && oDsItemInfo.Tables[0].Rows.Count > 0)
                {
                    // These conversions run before the empty checks, so a blank ITEM_ID or BOM_ID
                    // throws here and the catch puts the exception message into ValidateMsg.
                    iItemID = Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["ITEM_ID"].ToString());
                    iBOMID = Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["BOM_ID"].ToString());

                    #region Empty Check

                    // Each check tests for blank before converting, so Convert.ToInt32 never sees
                    // an empty string. Indicator and category must be 0 or more; item number, BOM
                    // id and child part must be 1 or more.
                    if (oDsItemInfo.Tables[0].Rows[0]["ITEM_INDICATOR"].ToString() == "" || Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["ITEM_INDICATOR"].ToString()) < 0)
                    {
                        ValidateMsg = "Failed to read Item Indicator.";
                        return oReturnCode;
                    }

                    if (oDsItemInfo.Tables[0].Rows[0]["ITEM_NO"].ToString() == "" || Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["ITEM_NO"].ToString()) < 1)
                    {
                        ValidateMsg = "Failed to read Item Number.";
                        return oReturnCode;
                    }

                    // The sub item number is only required to be non-blank; its content is not
                    // checked.
                    if (oDsItemInfo.Tables[0].Rows[0]["SUB_ITEM_NO"].ToString() == "")
                    {
                        ValidateMsg = "Failed to read Sub Item Number.";
                        return oReturnCode;
                    }

                    if (oDsItemInfo.Tables[0].Rows[0]["ITEM_CAT_ID"].ToString() == "" || Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["ITEM_CAT_ID"].ToString()) < 0)
                    {
                        ValidateMsg = "Failed to read Item Category.";
                        return oReturnCode;
                    }

                    if (oDsItemInfo.Tables[0].Rows[0]["BOM_ID"].ToString() == "" || Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["BOM_ID"].ToString()) < 1)
                    {
                        ValidateMsg = "Failed to read BOM Id.";
                        return oReturnCode;
                    }

                    if (oDsItemInfo.Tables[0].Rows[0]["CHILD_PART_ID"].ToString() == "" || Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["CHILD_PART_ID"].ToString()) < 1)
                    {
                        ValidateMsg = "Invalid Part Number";
                        return oReturnCode;
                    }

                    // Rejects a line whose child part is the BOM's own parent part.
                    if (iParentPartID == Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["CHILD_PART_ID"].ToString()))
                    {
                        ValidateMsg = "Both parent and child Part Numbers are same.";
                        return oReturnCode;
                    }

                    bool bIsRec = false;
                    sErr = string.Empty;

                    // The result of the integrity check is taken from bIsRec only. Its return
                    // code is not examined.
                    CheckIntegrity(iParentPartID, Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["CHILD_PART_ID"].ToString()), ref bIsRec, ref sErr);

                    if (bIsRec)
                    {
                        ValidateMsg = " Adding this BOM may cause recursive. ";
                        return oReturnCode;
                    }

                    // The first row of the control settings supplies the
                    // RESTRICT_DELETED_ITEM_IN_BOM and ALLOW_PART_NO_DUPLICATE_BOM flags read
                    // below. A failed call and an empty result give the same message.
                    if (GetControlSetting(ref oDs, ref sErr) == CEnum.ReturnCodes.Error)
                    {
                        ValidateMsg = "Failed to get control setting values for BOM. ";
                        return oReturnCode;
                    }

                    if (oDs == null || oDs.Tables.Count == 0 || oDs.Tables[0].Rows.Count == 0)
                    {
                        ValidateMsg = "Failed to get control setting values for BOM. ";
                        return oReturnCode;
                    }

                    #endregion


                    #region Uniqueness

                    string sMsg = string.Empty;
                  

                    // Only Add and Edit are handled; any other action passes without uniqueness or
                    // status checks.
                    switch (eAction)
                    {
                        case CEnum.Action.Add:

                            #region Add

                            // iCount is a shared field, so it is reset before the counts below
                            // refill it.
                            iCount = 0;

                            // For a standard item the item number must be unique among live lines
                            // of the BOM, whatever the sub item number.
                            if (Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["ITEM_INDICATOR"].ToString()) == (int)CEnum.ItemIndicator.Standard)
                            {

                                // Check Item Number
                                sFilterQuery = "BOM_ID =" +Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["BOM_ID"].ToString()) + " AND ITEM_NO =" + Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["ITEM_NO"].ToString()) + " AND IS_DELETED =0";

                                // GetCount counts BOM_DTL rows matching the filter; a gateway
                                // error is rethrown and surfaces as ValidateMsg through the catch.
                                if (CAccessGateway.GetCount("BOM_DTL", sFilterQuery, ref iCount, ref sErr) == CEnum.ReturnCodes.Error)
                                {
                                    throw new Exception(sErr);
                                }

                                if (iCount != 0)
                                {
                                    ValidateMsg = "Item number already exists.";
                                    return oReturnCode;
                                }

                                // While the BOM is under revision and the restrict flag is 1, a
                                // number held by a deleted line is also blocked. For example, if
                                // item 20 of BOM 7 has IS_DELETED=1, adding item 20 to BOM 7 again
                                // is rejected.
                                if (iIsBOMUnderRevision == 1)
                                {
                                    if (Convert.ToInt32(oDs.Tables[0].Rows[0]["RESTRICT_DELETED_ITEM_IN_BOM"].ToString()) == 1)
                                    {
                                        // Check Item Number
                                        sFilterQuery = "BOM_ID =" + Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["BOM_ID"].ToString()) + " AND ITEM_NO =" + Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["ITEM_NO"].ToString()) + " AND IS_DELETED = 1";

                                        if (CAccessGateway.GetCount("BOM_DTL", sFilterQuery, ref iCount, ref sErr) == CEnum.ReturnCodes.Error)
                                        {
                                            throw new Exception(sErr);
                                        }

                                        if (iCount != 0)
                                        {
                                            ValidateMsg = "Adding the deleted item number restricted.";
                                            return oReturnCode;
                                        }
                                    }
                                }

                            }

                            else  // Optional
                            {
                                // Check Item Number
                                sFilterQuery = "BOM_ID =" +Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["BOM_ID"].ToString()) + " AND ITEM_INDICATOR != " + Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["ITEM_INDICATOR"].ToString()) + " AND ITEM_NO =" + Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["ITEM_NO"].ToString()) + " AND IS_DELETED = 0";

                                // An optional item may share its number only with lines of the
                                // same indicator. If a live standard item 30 exists, an optional
                                // item 30 is rejected.
                                if (CAccessGateway.GetCount("BOM_DTL", sFilterQuery, ref iCount, ref sErr) == CEnum.ReturnCodes.Error)
                                {
                                    throw new Exception(sErr);
                                }

                                if (iCount != 0)
                                {
                                    ValidateMsg = "Item number already exists.";
                                    return oReturnCode;
                                }

                                // Check SubItem Number
                                sFilterQuery = "BOM_ID =" +Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["BOM_ID"].ToString()) + " AND ITEM_INDICATOR = " + Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["ITEM_INDICATOR"].ToString()) + " AND ITEM_NO =" + Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["ITEM_NO"].ToString()) + " AND IS_DELETED = 0 AND SUB_ITEM_NO =N'" + CAccessGateway.CompileSQL(oDsItemInfo.Tables[0].Rows[0]["SUB_ITEM_NO"].ToString()) + "'";

                                if (CAccessGateway.GetCount("BOM_DTL", sFilterQuery, ref iCount, ref sErr) == CEnum.ReturnCodes.Error)
                                {
                                    throw new Exception(sErr);
                                }

                                if (iCount != 0)
                                {
                                    ValidateMsg = "Item number and sub item number combination exists.";
                                    return oReturnCode;
                                }
                                if (iIsBOMUnderRevision == 1)
                                {

                                    if (Convert.ToInt32(oDs.Tables[0].Rows[0]["RESTRICT_DELETED_ITEM_IN_BOM"].ToString()) == 1)
                                    {
                                        // Under revision with the restrict flag set, the same two
                                        // rules are applied again against deleted lines
                                        // (IS_DELETED = 1).
                                        sFilterQuery = "BOM_ID =" +Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["BOM_ID"].ToString()) + " AND ITEM_INDICATOR != " + Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["ITEM_INDICATOR"].ToString()) + " AND ITEM_NO =" + Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["ITEM_NO"].ToString()) + " AND IS_DELETED = 1";

                                        if (CAccessGateway.GetCount("BOM_DTL", sFilterQuery, ref iCount, ref sErr) == CEnum.ReturnCodes.Error)
                                        {
                                            throw new Exception(sErr);
                                        }

                                        if (iCount != 0)
                                        {
                                            ValidateMsg = "Adding the deleted Item Number restricted.";
                                            return oReturnCode;
                                        }

                                        // Check SubItem Number
                                        sFilterQuery = "BOM_ID =" +Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["BOM_ID"].ToString()) + " AND ITEM_INDICATOR = " + Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["ITEM_INDICATOR"].ToString()) + " AND ITEM_NO =" + Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["ITEM_NO"].ToString()) + " AND IS_DELETED = 1 AND SUB_ITEM_NO =N'" + CAccessGateway.CompileSQL(oDsItemInfo.Tables[0].Rows[0]["SUB_ITEM_NO"].ToString()) + "'";

                                        if (CAccessGateway.GetCount("BOM_DTL", sFilterQuery, ref iCount, ref sErr) == CEnum.ReturnCodes.Error)
                                        {
                                            throw new Exception(sErr);
                                        }

                                        if (iCount != 0)
                                        {
                                            ValidateMsg = "Adding the deleted Item Number and Sub item number combination restricted.";
                                            return oReturnCode;

                                        }
                                    }
                                }

                            }

                            // When the control setting forbids duplicate parts, the same child
                            // part may not appear twice among live lines of one BOM. Text items
                            // are exempt.
                            if (Convert.ToInt32(oDs.Tables[0].Rows[0]["ALLOW_PART_NO_DUPLICATE_BOM"].ToString()) == 0)
                            {
                                if (Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["ITEM_CAT_ID"].ToString()) != (int)CEnum.ItemCategory.ITEM_TEXT)
                                {
                                    sFilterQuery = " IS_DELETED =0 AND CHILD_PART_ID=" + Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["CHILD_PART_ID"].ToString()) + " and BOM_ID=" + Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["BOM_ID"].ToString());

                                    // Counts live lines of the same BOM that already use this
                                    // child part.
                                    oReturnCodes = CAccessGateway.GetCount("BOM_DTL", sFilterQuery, ref iCount, ref sErr);

                                    sMsg = "Part already exists ";

                                    if (oReturnCodes == CEnum.ReturnCodes.Error)
                                    {
                                        throw new Exception(sErr);
                                    }

                                    if (iCount != 0)
                                    {
                                        ValidateMsg = sMsg;
                                        return oReturnCode;
                                    }
                                }
                            }

                            // The status check runs after the uniqueness checks, so on a BOM not
                            // in work a uniqueness failure is reported first. Only Inwork lets an
                            // Add through.
                            if (eBOMstatus != CEnum.BOM_Status.Inwork)
                            {
                                ValidateMsg = "Only BOM in Work In Progress can be Edited.  ";
                                return oReturnCode;
                            }
                            #endregion
                            break;

                        case CEnum.Action.Edit:

                            #region Edit

                            iCount = 0;

                            // Edit checks only the BOM status; uniqueness is not re-examined.
                            if (eBOMstatus != CEnum.BOM_Status.Inwork)
                            {
                                ValidateMsg = "Only BOM in Work In Progress can be Edited.   ";
                                return oReturnCode;
                            }

                            #endregion
                            break;
                    }
                    #endregion

                }

                // Reached after the switch, or at once when the input dataset was empty.
                oReturnCode = CEnum.ReturnCodes.Success;
                // rIsValid is only ever set to true, so on any failure it keeps the value the
                // caller passed in.
                rIsValid = true;
            }
            catch (Exception ex)
            {
                // The exception message becomes the validation message and the result stays Error.
                ValidateMsg = ex.Message;
                return oReturnCode;
            }
            finally
            {
                oDs = null;
            }
            return oReturnCode;
        }
        #endregion


        #region Documents

        /// <summary>
        /// Links a document to a part in PART_DOCUMENTS unless that part and document pair is
        /// already linked. Returns 1 when no exception occurs and -1 after showing and logging one.
        /// </summary>
        public int InsertPartDocuments(int iPartID, int iDoc_id, int iDocRevNO, ref string sErr)
        {
            string[] sCommand = new string[2];
            DataSet odsTemp = new DataSet();
            string[] ssql = null;
            ssql = new string[1];

            try
            {
                int iTempIS_DESIGN_DRIVEN = 0;
                sCommand = new string[2];
                // Both queries go in one GetData call; the results arrive in order as Tables[0]
                // (existing links) and Tables[1] (the part's design flag).
                sCommand[0] = "*,SELECT PART_ID FROM PART_DOCUMENTS WHERE PART_ID =" + iPartID + " AND IDOC_ID =" + iDoc_id + "";
                sCommand[1] = "*,SELECT IS_DESIGN_DRIVEN FROM PART_MASTER WHERE PART_ID =" + iPartID + "";

                if (CAccessGateway.GetData(sCommand, ref odsTemp, ref sErr) == CEnum.ReturnCodes.Success)
                {
                    // sCommand is reused as a one-slot array to hold the INSERT.
                    sCommand = new string[1];

                    if (odsTemp != null && odsTemp.Tables.Count > 0)
                    {
                        // The insert happens only when no link row exists and the part is found in
                        // PART_MASTER, so repeated calls add at most one link.
                        if (odsTemp.Tables[0].Rows.Count == 0)
                        {
                            if (odsTemp.Tables[1].Rows.Count > 0)
                            {
                                // A flag that does not parse leaves 0. A value of 1 links the
                                // document as Design; 0 or blank links it as Refer.
                                int.TryParse(odsTemp.Tables[1].Rows[0]["IS_DESIGN_DRIVEN"].ToString(), out iTempIS_DESIGN_DRIVEN);
                                int iLinkType = iTempIS_DESIGN_DRIVEN == 0 ? (int)Shared.Enumerators.DocumentLinkType.Refer : (int)Shared.Enumerators.DocumentLinkType.Design;
                                sCommand[0] = "Insert into PART_DOCUMENTS (PART_ID,IDOC_ID,LINK_TYPE,DOC_REVNO) Values ("+ iPartID +", "+ iDoc_id +","+ iLinkType +","+ iDocRevNO + ")";
                                CAccessGateway.ExecuteSQL(sCommand, ref ssql, ref sErr);
                            }
                        }
                    }
                }

                // 1 is returned whether or not a link was inserted.
                return 1;
            }
            catch (Exception ex)
            {
                // Shows a warning, then logs the exception; a failure while logging is swallowed
                // so -1 is still returned.
                MessageBox.Show(ex.Message, oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                try { oTools.ErrorLog(ex.ToString(), ex.Message, "", "BOMUtilites", "BOM"); }
                catch { }
                return -1;
            }
        }

        #endregion

        #region Bulk upload BOM
        //BulkUpload BOM
        public int BuildBOM(DataSet oDsBOM, DataSet oDsDocDetails, ref DataSet oDsMaterialNames, ref int iPassParentID, ref string sErr)
        {
            string[] sCommand = new string[1];
            DataSet ds = new DataSet();
            DataSet ods = new DataSet();
            string[] ssql = null;
            ssql = new string[1];
            int iNextDtl_ItemNo = 0;
            int iQuantity = 0;
            int iBOMID = 0;
            int iChildBOMID = 0;
            int iNextID = 0;
            bool bIsRec = false;
            // These -1 defaults reach CreateBOMHdr when no existing header is found for the first
            // row.
            int iBOM_USAGE_ID = -1;
            int iBOM_ALT = -1;
            string sErrMsg = string.Empty;
            string sSubItemNo = string.Empty;
            // Stays -1 when no new root header is made, so the parent-equals-child check in the
            // loop cannot match.
            int iRootPartID = -1;
            try
            {
                // The first row of oDsBOM picks the header: by BOM_ID when present, otherwise by
                // parent part (its CHILD_PART_ID), usage and alternative. A DBNull in any of these
                // columns makes Convert.ToInt32 throw, and the catch returns -1.
                if (oDsBOM.Tables[0].Rows[0]["BOM_ID"].ToString() != string.Empty)
                    sCommand[0] = "*,SELECT * FROM BOM_HDR WHERE BOM_ID =" + Convert.ToInt32(oDsBOM.Tables[0].Rows[0]["BOM_ID"]) + "";
                else
                    sCommand[0] = "*,SELECT * FROM BOM_HDR WHERE PARENT_PART_ID =" + Convert.ToInt32(oDsBOM.Tables[0].Rows[0]["CHILD_PART_ID"]) + " AND BOM_USAGE_ID=" + Convert.ToInt32(oDsBOM.Tables[0].Rows[0]["BOM_USAGE_ID"]) + " AND BOM_ALT=" + Convert.ToInt32(oDsBOM.Tables[0].Rows[0]["BOM_ALT"]) + "";
                // When a header is found, its usage, alternative and id are kept; otherwise iBOMID
                // stays 0.
                if (CAccessGateway.GetData(sCommand, ref ds, ref sErrMsg) == CEnum.ReturnCodes.Success)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        iBOM_USAGE_ID = Convert.ToInt32(ds.Tables[0].Rows[0]["BOM_USAGE_ID"]);
                        iBOM_ALT = Convert.ToInt32(ds.Tables[0].Rows[0]["BOM_ALT"]);
                        iBOMID = Convert.ToInt32(ds.Tables[0].Rows[0]["BOM_ID"]);
                    }
                }
                // With a CHILD_BOM_ID given, that BOM must have no detail lines yet, else the
                // method stops with M_6625.
                if (oDsBOM.Tables[0].Rows[0]["CHILD_BOM_ID"].ToString() != string.Empty)
                {
                    sCommand[0] = "*,SELECT * FROM BOM_DTL WHERE BOM_ID =" + Convert.ToInt32(oDsBOM.Tables[0].Rows[0]["CHILD_BOM_ID"]) + "";
                    //Cannot add BOM item less BOM with back reference
                    if (CAccessGateway.GetData(sCommand, ref ds, ref sErrMsg) == CEnum.ReturnCodes.Success)
                    {
                        if (ds.Tables[0].Rows.Count > 0)
                        {

                            sErr = WMsg.MsgManager.GetMessage("M_6625");
                            return -1;
                        }
                    }
                }
                else
                {
                    // Without a CHILD_BOM_ID, any header found above is dropped, so a new root
                    // header is always created.
                    iBOMID = 0;
                }

                // Root candidates are XREFVIEW rows with a part number and IS_ROOT=1; the first
                // one supplies iRootPartID.
                DataRow[] drRoots = oDsDocDetails.Tables["XREFVIEW"].Select("PART_NO IS NOT NULL AND IS_ROOT=1");

                if (iBOMID == 0)
                {
                    // CreateBOMHdr returns the new header id through iBOMID.
                    if (CreateBOMHdr(oDsBOM, drRoots, ref iBOMID, iBOM_USAGE_ID, iBOM_ALT, ref sErrMsg) == -1)
                    {
                        sErr = sErrMsg;
                        return -1;
                    }
                    iRootPartID = Convert.ToInt32(drRoots[0]["PART_ID"]);
                }
                // The header id, found or created, goes back to the caller.
                iPassParentID = iBOMID;

                if (oDsDocDetails != null && oDsDocDetails.Tables.Count > 0)
                {
                    if (oDsDocDetails.Tables.Contains("XREFVIEW") && oDsDocDetails.Tables["XREFVIEW"].Rows.Count > 0)
                    {
                        // Child rows must have a non-empty part number, must not be .dft, .slddrw
                        // or .IDW files, must have IS_ROOT=0, and must have PARENT_SL_NO=1.
                        DataRow[] drTemps = oDsDocDetails.Tables["XREFVIEW"].Select("PART_NO <>'' AND PART_NO IS NOT NULL AND (FILE_NAME NOT LIKE '%.dft') AND (FILE_NAME NOT LIKE '%.slddrw') AND (FILE_NAME NOT LIKE '%.IDW') AND IS_ROOT=0 AND PARENT_SL_NO=1");
                        if (drTemps.Length != 0)
                        {
                            foreach (DataRow dr in drTemps)
                            {
                                // A child equal to the new root part would make the BOM contain
                                // itself.
                                if (iRootPartID == Convert.ToInt32(dr["PART_ID"]))
                                {
                                    sErr = "Both parent and child Part Numbers are same.";
                                    return -1;
                                }

                                // A row with HAS_CHILD=1 and IS_ASSEMBLY=1 gets its own header in
                                // iChildBOMID, created with the root's usage and alternative, and
                                // its own detail lines.
                                if (Convert.ToInt32(dr["HAS_CHILD"].ToString()) == 1 && Convert.ToInt32(dr["IS_ASSEMBLY"].ToString()) == 1)
                                {
                                    DataRow[] drAssembly = oDsDocDetails.Tables["XREFVIEW"].Select("PART_ID=" + dr["PART_ID"]);
                                    if (drAssembly.Length != 0)
                                    {
                                        if (CreateBOMHdr(oDsBOM, drAssembly, ref iChildBOMID, iBOM_USAGE_ID, iBOM_ALT, ref sErrMsg) == -1)
                                        {
                                            sErr = sErrMsg;
                                            return -1;
                                        }
                                    }

                                    // A child part already present in the uploaded BOM table stops
                                    // the build with message M_2.
                                    DataRow[] drExisting = oDsBOM.Tables[0].Select(" CHILD_PART_ID=" + Convert.ToInt32(dr["PART_ID"]));
                                    if (drExisting.Length != 0)
                                    {
                                        sErr = WMsg.MsgManager.GetMessage("M_2");
                                        return -1;
                                    }

                                    // The assembly's children are XREFVIEW rows whose PARENT_SL_NO
                                    // equals this row's CHILD_SL_NO; CreateBOMDtl writes them
                                    // under iChildBOMID.
                                    DataRow[] drC = oDsDocDetails.Tables["XREFVIEW"].Select("PARENT_SL_NO=" + dr["CHILD_SL_NO"]);
                                    sCommand[0] = "";
                                    ods = null;
                                    if (drC.Length != 0)
                                    {
                                        if (CreateBOMDtl(oDsBOM, drC, ref oDsMaterialNames, iChildBOMID, ref sErrMsg) == -1)
                                        {
                                            sErr = sErrMsg;
                                            return -1;
                                        }
                                    }
                                }
                                ods = null;
                                // Only children found in PART_MASTER get a detail line; the others
                                // are skipped and use no item number.
                                sCommand[0] = "*,SELECT * FROM PART_MASTER WHERE PART_ID =" + Convert.ToInt32(dr["PART_ID"]) + "";
                                if (CAccessGateway.GetData(sCommand, ref ods, ref sErr) == CEnum.ReturnCodes.Success)
                                {
                                    if (ods.Tables[0].Rows.Count > 0)
                                    {
                                        // Item numbers count up from 1 across all inserted
                                        // children of this header.
                                        iNextDtl_ItemNo++;
                                        // Checks the child against the BOM's parent part (first
                                        // row's CHILD_PART_ID); a recursive result stops the build
                                        // with M_2.
                                        CheckIntegrity(Convert.ToInt32(oDsBOM.Tables[0].Rows[0]["CHILD_PART_ID"].ToString()), Convert.ToInt32(dr["PART_ID"]), ref bIsRec, ref sErr);

                                        if (bIsRec)
                                        {
                                            sErr = WMsg.MsgManager.GetMessage("M_2");
                                            return -1;
                                        }

                                        // Each line takes its own id from the NEXT_ITEM_ID
                                        // counter.
                                        if (CAccessGateway.GetNextID("NEXT_ITEM_ID", "SYS_COUNTERS", ref iNextID, ref sErrMsg) == CEnum.ReturnCodes.Error)
                                        {
                                            sErr = sErrMsg;
                                            return -1;
                                        }

                                        // To get the SUB ITEM for the Regular Item
                                        sCommand[0] = "*,SELECT EXTERNAL_SERIES_ID FROM SUB_ITEM_SERIES_MASTER WHERE SUB_ITEM_VAL=0 AND INTERNAL_SERIES_ID=1";
                                        // The sub item number is read again for every child; when
                                        // no series row is found, the previous value (empty at
                                        // first) is reused.
                                        ds = null;
                                        if (CAccessGateway.GetData(sCommand, ref ds, ref sErrMsg) == CEnum.ReturnCodes.Success)
                                        {
                                            if (ds.Tables[0].Rows.Count > 0)
                                            {
                                                sSubItemNo = ds.Tables[0].Rows[0]["EXTERNAL_SERIES_ID"].ToString();
                                            }
                                        }

                                        sCommand[0] = "";
                                        // A quantity that is not a whole number, such as "2.5",
                                        // parses as 0.
                                        int.TryParse(dr["QUANTITY"].ToString(), out iQuantity);

                                        // The pad width is 4 minus the digit count: 1 becomes
                                        // "001", while 12 and 123 are left as they are. The result
                                        // goes into ITEM_NO unquoted.
                                        string sItemNo = iNextDtl_ItemNo.ToString().PadLeft(4 - iNextDtl_ItemNo.ToString().Trim().Length, '0');

                                        // The two INSERT forms differ only in CHILD_BOM_ID: null
                                        // for a plain part, the new child header id for an
                                        // assembly. STD_BOM_ITEM_ID and ITEM_CAT_ID are both 0.
                                        if (iChildBOMID == 0)
                                        {
                                            sCommand[0] = "INSERT INTO BOM_DTL (ITEM_ID,BOM_ID,CHILD_PART_ID,ITEM_NO,SUB_ITEM_NO,CHILD_BOM_ID,STD_BOM_ITEM_ID,ITEM_CAT_ID,BASE_QTY,BASE_UOM_CODE,PLANT_ID) VALUES (" + iNextID + "," + iBOMID + "," + Convert.ToInt32(dr["PART_ID"].ToString()) + "," + sItemNo + ",N'" + CAccessGateway.CompileSQL(sSubItemNo) + "',null,0,0," + iQuantity + ",N'" + CAccessGateway.CompileSQL(Convert.ToString(ods.Tables[0].Rows[0]["UOM_CODE"])) + "'," + CAccessGateway.miPlantID + ")";
                                            // Material names are collected only when the caller's
                                            // MATERIAL table has ITEM_ID and MATERIAL_NAME
                                            // columns. They are recorded under the new item id
                                            // before the insert runs.
                                            if (oDsMaterialNames != null && oDsMaterialNames.Tables.Count > 0 && oDsMaterialNames.Tables["MATERIAL"].Columns.Contains("ITEM_ID") && oDsMaterialNames.Tables["MATERIAL"].Columns.Contains("MATERIAL_NAME"))
                                            {
                                                InsertCustomProperty_Material(iNextID, ref oDsMaterialNames, dr, ref sErrMsg);
                                            }
                                        }
                                        else
                                        {
                                            sCommand[0] = "INSERT INTO BOM_DTL (ITEM_ID,BOM_ID,CHILD_PART_ID,ITEM_NO,SUB_ITEM_NO,CHILD_BOM_ID,STD_BOM_ITEM_ID,ITEM_CAT_ID,BASE_QTY,BASE_UOM_CODE,PLANT_ID) VALUES (" + iNextID + "," + iBOMID + "," + Convert.ToInt32(dr["PART_ID"].ToString()) + "," + sItemNo + ",N'" + CAccessGateway.CompileSQL(sSubItemNo) + "'," + iChildBOMID + ",0,0," + iQuantity + ",N'" + CAccessGateway.CompileSQL(Convert.ToString(ods.Tables[0].Rows[0]["UOM_CODE"])) + "'," + CAccessGateway.miPlantID + ")";
                                            if (oDsMaterialNames != null && oDsMaterialNames.Tables.Count > 0 && oDsMaterialNames.Tables["MATERIAL"].Columns.Contains("ITEM_ID") && oDsMaterialNames.Tables["MATERIAL"].Columns.Contains("MATERIAL_NAME"))
                                            {
                                                InsertCustomProperty_Material(iNextID, ref oDsMaterialNames, dr, ref sErrMsg);
                                            }
                                        }

                                        // A failed insert returns -1; lines inserted for earlier
                                        // children are not undone here.
                                        if (CAccessGateway.ExecuteSQL(sCommand, ref ssql, ref sErrMsg) == CEnum.ReturnCodes.Error)
                                        {
                                            sErr = sErrMsg;
                                            return -1;
                                        }
                                        // Reset so the next plain child is not linked to the
                                        // previous assembly's header.
                                        iChildBOMID = 0;
                                    }
                                }
                            }
                            
                        }
                    }
                 }
                // 1 is also returned when no XREFVIEW rows qualify, leaving only the header.
                return 1;
            }
            catch (Exception ex)
            {
                sErr = ex.Message;
                return -1;
            }
        }

        /// <summary>
        /// Adds one MATERIAL row (item id, material name) when the source row's MATERIAL is
        /// non-empty. Returns 1 for any non-null row, -1 for a null row or an exception.
        /// </summary>
        private int InsertCustomProperty_Material(int iNextID, ref DataSet oDsMaterialNames, DataRow oDrow, ref string rsErr)
        {
            int iRet = -1;
            try
            {
                if (oDrow != null)
                {
                    if (oDrow["MATERIAL"].ToString() != String.Empty)
                    {
                        DataRow drDest = null;
                        drDest = oDsMaterialNames.Tables["MATERIAL"].NewRow();
                        drDest["ITEM_ID"] = iNextID;
                        drDest["MATERIAL_NAME"] = oDrow["MATERIAL"].ToString();
                        oDsMaterialNames.Tables["MATERIAL"].Rows.Add(drDest);
                        // AcceptChanges leaves the new row in the Unchanged state rather than
                        // Added.
                        oDsMaterialNames.Tables["MATERIAL"].AcceptChanges();
                    }

                    iRet = 1;
                }
            }
            catch (Exception ex)
            {
                // Same pattern as in InsertPartDocuments: a warning dialog, then a log attempt
                // whose own failure is ignored.
                MessageBox.Show(ex.Message, oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                try { oTools.ErrorLog(ex.ToString(), ex.Message, "", "BOMUtilites", "BOM"); }
                catch { }
                return -1;
            }
            return iRet;
        }

        #endregion
    }
}
