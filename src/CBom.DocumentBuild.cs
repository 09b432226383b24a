/*
 * Builds bill-of-materials records for a selected assembly and reads related document-structure,
 * revision and workflow data, all through SQL strings sent to CAccessGateway. CreateBOMHdr first
 * rejects a part that is not an assembly, then calls BomValidations to refuse a usage and
 * alternate that already has detail rows. It then copies an existing header into a new BOM_HDR
 * row, passes the new id to UpdateChildBOMID, registers it in PLANT_OBJECTS and hands the id back
 * through iBomID. CreateBOMDtl adds one BOM_DTL row per child part under a given BOM id.
 * GetAllChildParts and GetChildParts walk parent/child rows recursively and share the first
 * table's DefaultView filter while doing so.
 */
using System;
using System.Data;
using System.Windows.Forms;
using WMsg;
using Shared;

namespace WBizLogics
{
    public partial class CBom
    {
        /// <summary>
        /// Creates the Bom Header
        /// </summary>
        /// <param name="oDsBOM">Contains the BOM information to be created</param>
        /// <param name="oDrAssembly">Assembly selected for BOM creation</param>
        /// <param name="iBomID">If the new BOM ID</param>
        public int CreateBOMHdr(DataSet oDsBOM, DataRow[] oDrAssembly, ref int iBomID, int iBomUsageID, int iBomAlt, ref string sErr)
        {
            // Returns 1 on success and -1 on any refusal or failure. The header to copy is found
            // from the first row of oDsBOM, and iBomID is set only at the end, after both inserts
            // have gone through.
            int iRet = -1;
            int iNextBomID = 0;

            DataSet oDS = new DataSet();
            DataSet odsChkAssy = new DataSet();


            int iBomCatID = -1;
            int iBomUsgID = -1;
            int? iBomGroupID = null;
            int iStdBomID = -1;
            int iStdBomGroupID = -1;

            string sServerDate = string.Empty;

            string[] sSQL = new string[1];
            string[] sOutput = null;

            sOutput = new string[1];
            string sError = string.Empty;

            CEnum.ReturnCodes rRetCode = CEnum.ReturnCodes.Error;

            try
            {

                // The query returns a row only when the part has IS_ASSEMBLY=0, so any row means
                // the selected part is not an assembly and the method stops with M_7509. If
                // GetData does not succeed, this check is passed over.
                sSQL[0] = "*,SELECT IS_ASSEMBLY FROM PART_MASTER WHERE PART_ID =" + Convert.ToInt32(oDrAssembly[0]["PART_ID"]) + " AND IS_ASSEMBLY=0";

                if (CAccessGateway.GetData(sSQL, ref odsChkAssy, ref sError) ==
				    CEnum.ReturnCodes.Success)
                {
                    if (odsChkAssy.Tables[0].Rows.Count > 0)
                    {
                        sErr = MsgManager.GetMessage("M_7509");
                        return -1;
                    }
                }

                // This refusal happens before any id is taken or any row is written, so a rejected
                // usage/alternate leaves the database untouched.
                if (BomValidations(Convert.ToInt32(oDrAssembly[0]["PART_ID"]), iBomUsageID, iBomAlt, ref sError) == -1)
                {
                    sErr = sError;
                    return -1;
                }

               odsChkAssy= null;

                
                // DBNull.ToString() gives an empty string, so a row without BOM_ID falls to the
                // second query. For example, BOM_ID 42 reads header 42. An empty BOM_ID reads the
                // header of CHILD_PART_ID that has the same usage and alternate as the new BOM.
                if(oDsBOM.Tables[0].Rows[0]["BOM_ID"].ToString() != string.Empty) 
                    sSQL[0] = "*,SELECT * FROM BOM_HDR WHERE BOM_ID =" + Convert.ToInt32(oDsBOM.Tables[0].Rows[0]["BOM_ID"]);
		        else 
                    sSQL[0] = "*,SELECT * FROM BOM_HDR WHERE PARENT_PART_ID =" + Convert.ToInt32(oDsBOM.Tables[0].Rows[0]["CHILD_PART_ID"]) + " AND BOM_USAGE_ID=" + iBomUsageID + " AND BOM_ALT=" + iBomAlt + "";



                if (CAccessGateway.GetData(sSQL, ref oDS, ref sError) ==
				    CEnum.ReturnCodes.Success)
                {
                    // If the lookup does not succeed, or no table comes back, the method skips the
                    // whole build and still reaches return 1 with iBomID unchanged.
                    if (oDS != null && oDS.Tables.Count > 0)
                    {
                        // A header is inserted for the assembly from the header the lookup found,
                        // whose category, group, status, series, revision and quantity it takes.
                        if (oDS.Tables[0].Rows.Count > 0)
                        {
                            sServerDate = string.Empty;
                            // A failure to get the server date is thrown so the catch below
                            // reports it. The en-US format pattern gives a "yyyy/MM/dd HH:mm"
                            // string whatever the local culture is.
                            rRetCode = CAccessGateway.GetDate(ref sServerDate, ref sErr);
                            if (rRetCode == CEnum.ReturnCodes.Error)
                            {
                                throw new Exception("Failed to get server date.");
                            }

                            sServerDate = Convert.ToDateTime(sServerDate)
                                .ToString("yyyy/MM/dd HH:mm",
                                          System.Globalization
                                              .CultureInfo
                                              .CreateSpecificCulture("en-US"));

                            //get next bom id
                            if (CAccessGateway.GetNextID("NEXT_BOM_ID", "SYS_COUNTERS", ref iNextBomID, ref sError) ==
                                CEnum.ReturnCodes.Error)
                            {
                                sErr = sError;
                                return -1;
                            }
                            sSQL = new string[2];

                            string sLastEdited = sServerDate;

                            // Empty source columns leave the defaults: category and standard BOM
                            // stay -1, and the group stays null. A null group selects the insert
                            // below that omits BOM_GROUP_ID.
                            if (oDS.Tables[0].Rows[0]["BOM_CATEGORY_ID"].ToString() != string.Empty) iBomCatID = Convert.ToInt32(oDS.Tables[0].Rows[0]["BOM_CATEGORY_ID"].ToString());
                            if (oDS.Tables[0].Rows[0]["BOM_USAGE_ID"].ToString() != string.Empty) iBomUsgID = Convert.ToInt32(oDS.Tables[0].Rows[0]["BOM_USAGE_ID"].ToString());
                            if (oDS.Tables[0].Rows[0]["BOM_GROUP_ID"].ToString() != string.Empty) iBomGroupID = Convert.ToInt32(oDS.Tables[0].Rows[0]["BOM_GROUP_ID"].ToString());
                            if (oDS.Tables[0].Rows[0]["STD_BOM_ID"].ToString() != string.Empty) iStdBomID = Convert.ToInt32(oDS.Tables[0].Rows[0]["STD_BOM_ID"].ToString());

                            // The two inserts differ only in whether BOM_GROUP_ID appears in the
                            // column list.
                            if (iBomGroupID.HasValue)
                            {

                                // The parent part is the selected assembly, not the source
                                // header's part, and usage and alternate come from the parameters.
                                // INT_REV_NO is written to both INT_REV_NO and INT_REV_NO_INDEX,
                                // IS_UNDER_REV is 0, and VALID_FROM, CREATED_ON and LAST_EDITED_ON
                                // all get the same server minute. QTY is spliced in as its raw
                                // text, and the login name and remarks go through CompileSQL
                                // before quoting.
                                sSQL[0] = "Insert into BOM_HDR (BOM_ID,PARENT_PART_ID,BOM_CATEGORY_ID,BOM_USAGE_ID,BOM_GROUP_ID,STD_BOM_ID, IS_VARIANT,BOM_ALT,BOM_STATUS,REV_SERIES_ID,INT_REV_NO, INT_REV_NO_INDEX, QTY,IS_UNDER_REV,PLANT_ID,VALID_FROM, CREATED_BY,LAST_EDITED_BY,REMARKS,CREATED_ON,LAST_EDITED_ON ) "
                                        + "VALUES (" + iNextBomID + "," + Convert.ToInt32(oDrAssembly[0]["PART_ID"]) + "," + iBomCatID + "," + iBomUsageID + ","
                                        + iBomGroupID + "," + iStdBomID + "," + Convert.ToInt32(oDS.Tables[0].Rows[0]["IS_VARIANT"].ToString()) + "," + iBomAlt + "," + Convert.ToInt32(oDS.Tables[0].Rows[0]["BOM_STATUS"].ToString()) + "," + Convert.ToInt32(oDS.Tables[0].Rows[0]["REV_SERIES_ID"].ToString()) + ","
                                        + Convert.ToInt32(oDS.Tables[0].Rows[0]["INT_REV_NO"].ToString()) + ","
                                        + Convert.ToInt32(oDS.Tables[0].Rows[0]["INT_REV_NO"].ToString()) + ","
                                        + oDS.Tables[0].Rows[0]["QTY"].ToString() + ",0," + CAccessGateway.miPlantID + ","
                                        + (sLastEdited == "" ? "null" : "N'" + Convert.ToDateTime(sLastEdited).ToString("yyyy/MM/dd HH:mm", System.Globalization.CultureInfo.CreateSpecificCulture("en-US"))) + "',"
                                        + "N'" + CAccessGateway.CompileSQL(CAccessGateway.msLoginName) + "'," + "N'" + CAccessGateway.CompileSQL(CAccessGateway.msLoginName) + "'" + ","
                                        + "N'" + CAccessGateway.CompileSQL(oDsBOM.Tables[0].Rows[0]["BOM_REMARKS"].ToString()) + "',"
                                        + (sServerDate == "" ? "null" : "N'" + Convert.ToDateTime(sServerDate).ToString("yyyy/MM/dd HH:mm", System.Globalization.CultureInfo.CreateSpecificCulture("en-US"))) + "',"
                                        + (sServerDate == "" ? "null" : "N'" + Convert.ToDateTime(sServerDate).ToString("yyyy/MM/dd HH:mm", System.Globalization.CultureInfo.CreateSpecificCulture("en-US"))) + "')";
                                // Keeps the group for the UpdateChildBOMID call. When there is no
                                // group, 0 is passed in its place.
                                iStdBomGroupID = Convert.ToInt32(iBomGroupID);


                            }
                            else
                            {
                                sSQL[0] = "Insert into BOM_HDR (BOM_ID,PARENT_PART_ID,BOM_CATEGORY_ID,BOM_USAGE_ID,STD_BOM_ID, IS_VARIANT,BOM_ALT,BOM_STATUS,REV_SERIES_ID,INT_REV_NO,INT_REV_NO_INDEX,  QTY,IS_UNDER_REV,PLANT_ID,VALID_FROM, CREATED_BY,LAST_EDITED_BY,REMARKS,CREATED_ON,LAST_EDITED_ON ) "
                                        + "VALUES (" + iNextBomID + "," + Convert.ToInt32(oDrAssembly[0]["PART_ID"]) + "," + iBomCatID + "," + iBomUsageID + ","
                                         + iStdBomID + "," + Convert.ToInt32(oDS.Tables[0].Rows[0]["IS_VARIANT"].ToString()) + "," + iBomAlt + "," + Convert.ToInt32(oDS.Tables[0].Rows[0]["BOM_STATUS"].ToString()) + "," + Convert.ToInt32(oDS.Tables[0].Rows[0]["REV_SERIES_ID"].ToString()) + ","
                                        + Convert.ToInt32(oDS.Tables[0].Rows[0]["INT_REV_NO"].ToString()) + ","
                                        + Convert.ToInt32(oDS.Tables[0].Rows[0]["INT_REV_NO"].ToString()) + ","
                                        + oDS.Tables[0].Rows[0]["QTY"].ToString() + ",0," + CAccessGateway.miPlantID + ","
                                        + (sLastEdited == "" ? "null" : "N'" + Convert.ToDateTime(sLastEdited).ToString("yyyy/MM/dd HH:mm", System.Globalization.CultureInfo.CreateSpecificCulture("en-US"))) + "',"
                                        + "N'" + CAccessGateway.CompileSQL(CAccessGateway.msLoginName) + "'," + "N'" + CAccessGateway.CompileSQL(CAccessGateway.msLoginName) + "'" + ","
                                        + "N'" + CAccessGateway.CompileSQL(oDsBOM.Tables[0].Rows[0]["BOM_REMARKS"].ToString()) + "',"
                                        + (sServerDate == "" ? "null" : "N'" + Convert.ToDateTime(sServerDate).ToString("yyyy/MM/dd HH:mm", System.Globalization.CultureInfo.CreateSpecificCulture("en-US"))) + "',"
                                        + (sServerDate == "" ? "null" : "N'" + Convert.ToDateTime(sServerDate).ToString("yyyy/MM/dd HH:mm", System.Globalization.CultureInfo.CreateSpecificCulture("en-US"))) + "')";
                            }



                            if (CAccessGateway.ExecuteSQL(sSQL, ref sOutput, ref sError) ==
                                CEnum.ReturnCodes.Error)
                            {
                                sErr = sError;
                                return -1;
                            }
                            // UpdateChildBOMID's return value is not tested, so the PLANT_OBJECTS
                            // insert runs whatever it reports. Any message it writes to sErr is
                            // then left as it is.
                            if(iBomGroupID.HasValue)
                            UpdateChildBOMID(Convert.ToInt32(oDS.Tables[0].Rows[0]["IS_VARIANT"].ToString()), iBomAlt, iBomUsageID, iStdBomGroupID, iNextBomID, 
                                Convert.ToInt32(oDrAssembly[0]["PART_ID"]), ref sErr);
                            else
                            UpdateChildBOMID(Convert.ToInt32(oDS.Tables[0].Rows[0]["IS_VARIANT"].ToString()), iBomAlt, iBomUsageID, 0, iNextBomID,
                                Convert.ToInt32(oDrAssembly[0]["PART_ID"]), ref sErr);

                            //INSERT INTO PLANT_OBJECTS 
                            sSQL[0] = "";
                            // Records the new BOM against the current plant with OPERATION_TYPE 0.
                            // This reuses the two-element array, with element 0 overwritten.
                            sSQL[0] = "INSERT INTO PLANT_OBJECTS(OBJECT_TYPE, OBJECT_ID, PLANT_ID, OPERATION_TYPE) " +
                                      "VALUES(" + (int)CEnum.ObjectTypes.BOM + "," + iNextBomID + "," + CAccessGateway.miPlantID + ",0)";

                            if (CAccessGateway.ExecuteSQL(sSQL, ref sOutput, ref sError) ==
                                CEnum.ReturnCodes.Error)
                            {
                                sErr = sError;
                                return -1;
                            }

                            // Only reached after both inserts report success.
                            iBomID = iNextBomID;


                        }
                        else
                        {
                            // Reached when neither lookup finds a header. The message names the
                            // part number, usage and alternate so the user can see which source
                            // was missing.
                            sErr = "No BOM header to build part " + oDrAssembly[0]["PART_NO"] + " from (BOM usage " + iBomUsageID + ", alternate " + iBomAlt + ").";
                            return -1;
                        }
                    }

                }

                return 1;
            }
            catch (Exception ex)
            {
                // Any exception is shown to the user and logged. A failure in logging itself is
                // swallowed, so the caller still gets -1.
                MessageBox.Show(ex.Message, oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

                try
                {
                    oTools.ErrorLog(ex.ToString(), ex.Message, "", "BOMUtilites", "BOM");

                }
                catch
                {
                }

                return -1;
            }
        }

        /// <summary>
        /// Creates the BOM Detail
        /// </summary>
        /// <param name="oDsBOM">Contains the BOM information to be created</param>
        /// <param name="oDrSubAssebmlyChilds">DataRow containing the sub-assembly childs</param>
        /// <param name="iChildBomID">created sub-assembly BOM id</param>
        public int CreateBOMDtl(DataSet oDsBOM, DataRow[] oDrSubAssebmlyChilds, ref DataSet oDsMaterialNames, int iChildBomID, ref string sErr)
        {
            // Returns 1 after all child rows are processed and -1 at the first failure. Rows
            // already inserted for earlier children are not removed by this method. iChildBomID is
            // the BOM the new detail rows are placed under.
            int iRet = -1;
            int iItemID = 0;
            DataSet oDS = new DataSet();
            DataSet odsPart = new DataSet();
            string sSubItemNo = string.Empty;
            string[] sSQL = new string[1];
            string[] sOutput = null;
            sOutput = new string[1];
            string sError = string.Empty;

            string sItemNo = string.Empty;
            int iQty = 0;

            CEnum.ReturnCodes rRetCode = CEnum.ReturnCodes.Error;

            try
            {
                // Numbering starts at 1. It advances only for children whose PART_MASTER row is
                // found, so missing parts are skipped without leaving a gap.
                int iItemNo = 0;
                foreach (DataRow oItemRow in oDrSubAssebmlyChilds)
                {
                    // The same odsPart DataSet is reused for every child. Only rows found here go
                    // on to get an item id and an insert.
                    sSQL[0] = "*,SELECT * FROM PART_MASTER WHERE PART_ID =" + Convert.ToInt32(oItemRow["PART_ID"]);
                    if (CAccessGateway.GetData(sSQL, ref odsPart, ref sError) ==
                        CEnum.ReturnCodes.Success)
                    {
                        if (odsPart.Tables[0].Rows.Count > 0)
                        {
                            iItemNo++;
                             // A new item id is requested from NEXT_ITEM_ID before the duplicate
                             // check below runs.
                             if (CAccessGateway.GetNextID("NEXT_ITEM_ID", "SYS_COUNTERS", ref iItemID, ref sError) ==
                                CEnum.ReturnCodes.Error)
                             {
                                 sErr = sError;
                                 return -1;
                             }

                             DataRow[] DrFindExistChild = null;
                            // A child that already appears as CHILD_PART_ID in oDsBOM's first
                            // table stops the whole run with M_2.
                            DrFindExistChild = oDsBOM.Tables[0].Select("CHILD_PART_ID=" + Convert.ToInt32(oItemRow["PART_ID"]));

                            if (DrFindExistChild.Length > 0)
                            {
                                sErr = MsgManager.GetMessage("M_2");
                                return -1;
                            }

                            // The same standard sub-item series is looked up for every child. If
                            // no row comes back, sSubItemNo keeps its earlier value, which is
                            // empty on the first pass.
                            sSQL[0] = "*,SELECT EXTERNAL_SERIES_ID FROM SUB_ITEM_SERIES_MASTER WHERE SUB_ITEM_VAL=" + (int)CEnum.ItemIndicator.Standard + " AND INTERNAL_SERIES_ID=1";
                            oDS = null;
                            if (CAccessGateway.GetData(sSQL, ref oDS, ref sError) == CEnum.ReturnCodes.Success)
                            {
                                if (oDS.Tables[0].Rows.Count > 0)
                                {
                                    sSubItemNo = oDS.Tables[0].Rows[0]["EXTERNAL_SERIES_ID"].ToString();
                                }
                            }



                            sSQL[0] = "";

                            //Get the QTY from the Source Selection
                            int.TryParse(oItemRow["QUANTITY"].ToString(), out iQty);

                            // int.TryParse leaves iQty at 0 for text that is not a whole number,
                            // so "2.5" becomes 0. ITEM_NO is padded to a total width of 4 minus
                            // its digit count: 1 becomes "001", 12 stays "12" and 123 stays "123".
                            // From 10000 on the width is negative, PadLeft throws, and the catch
                            // returns -1. CHILD_BOM_ID is NULL, STD_BOM_ITEM_ID and ITEM_CAT_ID
                            // are 0, and the unit comes from the part master row.
                            sSQL[0] = "INSERT INTO BOM_DTL (ITEM_ID,BOM_ID,CHILD_PART_ID,ITEM_NO,SUB_ITEM_NO,CHILD_BOM_ID,STD_BOM_ITEM_ID,ITEM_CAT_ID,"
                                     + "BASE_QTY,BASE_UOM_CODE,PLANT_ID) VALUES ("
                                     + iItemID + "," + iChildBomID + "," + Convert.ToInt32(oItemRow["PART_ID"].ToString()) + ","
                                     + iItemNo.ToString().PadLeft(4 - iItemNo.ToString().Trim().Length, '0') + ",N'"
                                     + sSubItemNo + "',NULL,0" + ",0," + iQty + ",N'" + Convert.ToString(odsPart.Tables[0].Rows[0]["UOM_CODE"]) +
                                     "'," + CAccessGateway.miPlantID + ")";

                            if (CAccessGateway.ExecuteSQL(sSQL, ref sOutput, ref sError) == CEnum.ReturnCodes.Error)
                            {
                                sErr = sError;
                                return -1;
                            }

                            // A material property is added only when the MATERIAL table has both
                            // ITEM_ID and MATERIAL_NAME. Its result does not affect the return
                            // value.
                            if (oDsMaterialNames != null && oDsMaterialNames.Tables.Count > 0 &&
                                oDsMaterialNames.Tables["MATERIAL"].Columns.Contains("ITEM_ID") &&
                                oDsMaterialNames.Tables["MATERIAL"].Columns.Contains("MATERIAL_NAME"))
                            {
                                if (InsertCustomProperty_Material(iItemID, ref oDsMaterialNames, oItemRow, ref sError) == 1)
                                { }
                            }
                        }
                    }

                }

                return 1;
            }
            catch (Exception ex)
            {
                // Same handling as the header method: the message is shown, logging errors are
                // swallowed and -1 is returned.
                MessageBox.Show(ex.Message, oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

                try
                {
                    oTools.ErrorLog(ex.ToString(), ex.Message, "", "BOMTools", "Document");

                }
                catch
                {
                }

                return -1;
            }
        }

        public int BomValidations(int iPartID, int iBomUsageID, int iBomAlt, ref string sErr)
        {
            // Returns -1 with M_6930 when any BOM_DTL row belongs to a header of this part, usage
            // and alternate. It returns 1 otherwise, and also when GetData does not succeed, since
            // the check is then skipped.
            int iRet = -1;


            DataSet ODS = new DataSet();

            string sSql = string.Empty;

            string[] sSQL = new string[1];
            string[] sOutput = null;

            sOutput = new string[1];


            try
            {
                sSQL[0] = "*,SELECT * FROM BOM_DTL WHERE BOM_ID IN (SELECT BOM_ID FROM BOM_HDR WHERE PARENT_PART_ID =" + iPartID
                    + " AND BOM_USAGE_ID=" + iBomUsageID + " AND BOM_ALT=" + iBomAlt + ")";





                if (CAccessGateway.GetData(sSQL, ref ODS, ref sErr) ==
				    CEnum.ReturnCodes.Success)
                {
                    if (ODS.Tables[0].Rows.Count > 0)
                    {
                        sErr = MsgManager.GetMessage("M_6930");

                        return -1;

                    }
                }

                ODS = null;

                return 1;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, oTools.ApplicationName,
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

                try
                {
                    oTools.ErrorLog(ex.ToString(), ex.Message, "", "BOMTools", "BOM");

                }
                catch
                {
                }

                return -1;

            }
        }

        /// <summary>
        /// Get Document Structure
        /// </summary>
        /// <param name="viIDocID">Document ID</param>
        /// <param name="viRevId">Document Rev ID</param>
        /// <param name="oDsDocumentStructure">Dataset Containing output</param>
        /// <param name="sErr">Error Message</param>
        /// <returns>CEnum.ReturnCodes</returns>
        public CEnum.ReturnCodes DocumentStructure(int viIDocID, int viRevId, ref DataSet oDsDocumentStructure, ref string sErr)
        {
            // Runs DOC_RELATION_RECURSE_DOWN with the document and revision ids and fills the
            // caller's DataSet. Any failure, including a gateway error, is caught silently, so the
            // caller sees only Error and whatever the gateway put in sErr.
            string[] sSQL = new string[1];

            CEnum.ReturnCodes rRetCode = CEnum.ReturnCodes.Error;
            try
            {

                sSQL[0] = "*, DOC_RELATION_RECURSE_DOWN " + viIDocID + ", " + viRevId;
                if (CAccessGateway.GetData(sSQL, ref oDsDocumentStructure, ref sErr) == CEnum.ReturnCodes.Error)
                {
                    throw new Exception(sErr);
                }

                rRetCode = CEnum.ReturnCodes.Success;
            }
            catch (Exception)
            {

            }
            finally
            {
            }

            return rRetCode;
        }

        /// <summary>
        /// Returns the Int Rev No. of the given BOM
        /// </summary>
        public CEnum.ReturnCodes GetBomHdrIntRevNo(int iParentBomID, ref int iIntRevNo, ref int iOrderId, ref string sErr)
        {
            // Reads INT_REV_NO and ORDER_ID of one header. When no row matches, both outputs stay
            // as passed in and Success is still returned.
            CEnum.ReturnCodes rRetCode = CEnum.ReturnCodes.Error;
            int iRetIntRevNo = -1;
            DataSet oDS = new DataSet();
            string sSql = string.Empty;
            string[] sSQL = new string[1];


            try
            {

                sSQL[0] = "*,SELECT INT_REV_NO,ORDER_ID FROM BOM_HDR WHERE BOM_ID=" + iParentBomID;
                if (CAccessGateway.GetData(sSQL, ref oDS, ref sErr) == CEnum.ReturnCodes.Error)
                {
                    throw new Exception(sErr);
                }

                if (oDS != null && oDS.Tables.Count > 0 && oDS.Tables[0].Rows.Count > 0)
                {
                    // A null INT_REV_NO gives an empty string here, and Convert.ToInt32 throws,
                    // which the catch turns into Error. A null ORDER_ID only makes TryParse set
                    // iOrderId to 0.
                    iIntRevNo = Convert.ToInt32(oDS.Tables[0].Rows[0]["INT_REV_NO"].ToString());
                    int.TryParse(oDS.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iOrderId);
                }

                rRetCode = CEnum.ReturnCodes.Success;
            }
            catch (Exception Ex)
            {
                sErr = Ex.Message.ToString();

                try
                {
                    oTools.ErrorLog(Ex.ToString(), Ex.Message, "", "BOMTools", "BOM");

                }
                catch
                {
                }

                return CEnum.ReturnCodes.Error;
            }

            return rRetCode;
        }

        public DataTable GetAllChildParts(DataTable oDtSeletedParts, DataSet oDsBom, bool SelectParentNodes)
        {
            // Collects the selected rows plus every descendant row in oDsBom's first table,
            // matching a row's CHILD_PART_ID to other rows' PARENT_PART_ID. Leaves are always
            // kept. A row with children is kept only when SelectParentNodes is true, and it is
            // imported after its descendants. Returns null for an empty selection or on any
            // exception.
            DataTable oDtChildsEntityTable = null;
            try
            {
                if (oDtSeletedParts.Rows.Count == 0)
                    return oDtChildsEntityTable;

                oDtChildsEntityTable = oDtSeletedParts.Clone();
                // With PART_ID as primary key, importing a second row with the same PART_ID
                // throws. The empty catches swallow this, so the first row imported for a part is
                // the one kept.
                oDtChildsEntityTable.PrimaryKey = new DataColumn[] { oDtChildsEntityTable.Columns["PART_ID"] };

                foreach (DataRow drEntity in oDtSeletedParts.Rows)
                {

                    // DefaultView is shared with the recursive calls, so each level copies its
                    // filtered rows with ToTable before recursing. The filter is cleared at the
                    // end of a normal run but not on the exception path.
                    oDsBom.Tables[0].DefaultView.RowFilter = "PARENT_PART_ID=" + drEntity["CHILD_PART_ID"].ToString();
                    DataTable dtEntityTable = oDsBom.Tables[0].DefaultView.ToTable();

                    if (dtEntityTable.Rows.Count > 0)
                    {
                        GetChildParts(dtEntityTable, oDsBom, ref oDtChildsEntityTable, SelectParentNodes);
                        if (!SelectParentNodes)
                            continue;
                        try
                        {
                            oDtChildsEntityTable.ImportRow(drEntity);
                        }
                        catch
                        { }
                    }
                    else
                    {
                        try
                        {
                            oDtChildsEntityTable.ImportRow(drEntity);
                        }
                        catch
                        { }
                    }
                }
                oDsBom.Tables[0].DefaultView.RowFilter = "";
                return oDtChildsEntityTable;
            }
            catch
            {
                oDtChildsEntityTable = null;
                return oDtChildsEntityTable;
            }
        }


        public void GetChildParts(DataTable oDtFilteredParts, DataSet oDsBom, ref DataTable roDtChilds, bool SelectParentNodes)
        {
            // Does the same per-row work as GetAllChildParts for one level and recurses into each
            // row's children. Results go into roDtChilds, whose PART_ID key drops repeated parts.
            foreach (DataRow dr in oDtFilteredParts.Rows)
            {

                oDsBom.Tables[0].DefaultView.RowFilter = "PARENT_PART_ID=" + dr["CHILD_PART_ID"].ToString();
                DataTable dtEntityTable = oDsBom.Tables[0].DefaultView.ToTable();
                if (dtEntityTable.Rows.Count > 0)
                {
                    GetChildParts(dtEntityTable, oDsBom, ref roDtChilds, SelectParentNodes);
                    if (!SelectParentNodes)
                        continue;
                    try
                    {
                        roDtChilds.ImportRow(dr);
                    }
                    catch
                    { }

                }
                else
                {
                    try
                    {
                        roDtChilds.ImportRow(dr);
                    }
                    catch
                    { }

                }
            }
        }

        public CEnum.ReturnCodes getBOM_WF(ref DataSet oDsWF, int iBOMId, ref string rsErr)
        {
            // Runs BOM_WF for the BOM id and current plant. Error is returned only when the
            // gateway reports it; an exception is swallowed and Success is returned with oDsWF
            // possibly still null.
            oDsWF = null;
            string[] sSQL = new string[1];
            try
            {
                sSQL[0] = "*, EXEC BOM_WF " + iBOMId + "," + CAccessGateway.miPlantID;
                if (CAccessGateway.GetData(sSQL, ref oDsWF, ref rsErr) == CEnum.ReturnCodes.Error)
                {
                    return CEnum.ReturnCodes.Error;
                }
            }
            catch
            {
            }

            return CEnum.ReturnCodes.Success;
        }


        public CEnum.ReturnCodes CheckWorkflow(int iParentPartID, int iChildPartID, ref string rsErr)
        {
            // Sends one BOM_WF query for each part in a single call and expects table 0 for the
            // parent and table 1 for the child. Fewer than two tables, or any exception, gives
            // Error.
            CEnum.ReturnCodes rRetCode = CEnum.ReturnCodes.Error;
            string[] sSQL = new string[2];
            DataSet oDsWF = new DataSet();
            bool bPartWf = false;
            bool bChildWf = false;
            bool bPartWFTask = false;
            bool bChildWFTask = false;
            int IsBomPartDoc = 0;
            try
            {
                sSQL[0] = "*, EXEC BOM_WF " + iParentPartID + "," + CAccessGateway.miPlantID;
                sSQL[1] = "*, EXEC BOM_WF " + iChildPartID + "," + CAccessGateway.miPlantID;


                if (CAccessGateway.GetData(sSQL, ref oDsWF, ref rsErr) == CEnum.ReturnCodes.Success)
                {
                    if (oDsWF != null && oDsWF.Tables.Count > 1)
                    {
                        if (oDsWF.Tables[0].Rows.Count > 0 && Convert.ToInt32(oDsWF.Tables[0].Rows[0]["HAS_WF"].ToString()) > 0)
                        {
                            bPartWf = true;
                        }
                        if (oDsWF.Tables[0].Rows.Count > 0 && Convert.ToInt32(oDsWF.Tables[0].Rows[0]["TASK_HAS_WF"].ToString()) > 0)
                        {
                            bPartWFTask = true;
                            // IS_BOMPARTDOC is taken from the parent's row when the parent has a
                            // task workflow. The child's value is used only if the parent left it
                            // 0.
                            int.TryParse(oDsWF.Tables[0].Rows[0]["IS_BOMPARTDOC"].ToString(), out IsBomPartDoc);
                        }
                        if (oDsWF.Tables[1].Rows.Count > 0 && Convert.ToInt32(oDsWF.Tables[1].Rows[0]["HAS_WF"].ToString()) > 0)
                        {
                            bChildWf = true;
                        }
                        if (oDsWF.Tables[1].Rows.Count > 0 && Convert.ToInt32(oDsWF.Tables[1].Rows[0]["TASK_HAS_WF"].ToString()) > 0)
                        {
                            bChildWFTask = true;
                            if (IsBomPartDoc == 0)
                                int.TryParse(oDsWF.Tables[1].Rows[0]["IS_BOMPARTDOC"].ToString(), out IsBomPartDoc);
                        }

                        // Blocks only when both a task/task, task/workflow or workflow/task
                        // pairing exists and IS_BOMPARTDOC is non-zero. For example, parent
                        // TASK_HAS_WF 1, child HAS_WF 1 and IS_BOMPARTDOC 1 gives Error. With both
                        // HAS_WF 1 and no task flags there is no pairing, so the result is
                        // Success.
                        if (!((bPartWFTask && bChildWFTask) || (bPartWFTask && bChildWf) || (bPartWf && bChildWFTask)) || IsBomPartDoc == 0)
                        {
                            rRetCode = CEnum.ReturnCodes.Success;
                        }
                    }
                }

                return rRetCode;
            }
            catch
            {
                return rRetCode;
            }
        }


      
    }
}
