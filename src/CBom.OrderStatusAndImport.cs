/*
 * Keeps an order's master status in step with the approval state of its line items, and imports
 * copied BOM detail rows into a BOM. UpdateOrderStatus finds the order that owns an object and
 * loads its line items, BOM headers, parts and revision data in one GetData call. When every
 * counted BOM and part passes the status-2 tests it writes status 3. On rejection it writes status
 * 0, adding a revision bump and an amendment row when the order stood at the Approved value.
 * ImportSelectedItems reads the item increment through GetDefaultData, then for each copied row
 * matches its BOM detail, loads part details, and fills, validates and creates the detail.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Data;

namespace WBizLogics
{
public partial class CBom
    {
        /// <summary>
        /// Queries go to CAccessGateway as string arrays. Slot 0 of sSelectQuerys is reused, first
        /// for the order lookup, then for a status read and finally for the update text; slot 1 is
        /// filled only for the amendment insert. Failures are shown in a message box and logged
        /// rather than reported to the caller.
        /// </summary>
        public void UpdateOrderStatus(int iObjID,int iStatus)
        {
            //---Array to Hold all the Select Querys
            string[] sSelectQuerys = new string[2];
            string[] sSelectQuerysExt = new string[4];

            //---Array to Hold all the Insert,Delete,Update Querys
            string[] sUpdateQuerys = new string[2];

            string sErrMsg = string.Empty;
            string sDate = string.Empty;
            string sDateTime = string.Empty;
            System.Data.DataSet oDataSet = new DataSet();
            System.Data.DataSet oDsSet = new DataSet();
            System.Data.DataSet oDsStatus = new DataSet();

            try
            {
                // Only the first matching line item's ORDER_ID is used; if the object is on no
                // line item, the method returns without writing anything.
                sSelectQuerys[0] = "*, SELECT ORDER_ID FROM ORDER_LINE_ITEMS WHERE OBJECT_ID=" + iObjID + "";
                CAccessGateway.GetData(sSelectQuerys, ref oDataSet, ref sErrMsg);

                if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                {
                    sSelectQuerysExt[0] = "*,SELECT OBJECT_TYPE,OBJECT_ID FROM ORDER_LINE_ITEMS WHERE ORDER_ID=" + oDataSet.Tables[0].Rows[0]["ORDER_ID"] + "";
                    sSelectQuerysExt[1] = "*, SELECT BOM_ID, BOM_STATUS FROM BOM_HDR WHERE ORDER_ID = " + oDataSet.Tables[0].Rows[0]["ORDER_ID"] + ""; 
                    sSelectQuerysExt[2] = "*,SELECT PART_ID, PART_STATUS, OBJECT_TYPE FROM PART_MASTER AS PM INNER JOIN ORDER_LINE_ITEMS AS LTD ON PM.PART_ID = LTD.OBJECT_ID WHERE ORDER_ID=" + oDataSet.Tables[0].Rows[0]["ORDER_ID"] + "";
                    sSelectQuerysExt[3] = "*,SELECT EXTERNAL_REV_NO AS ORDER_REVISION_NUMBER, INT_REV_NO ,OM.REV_SERIES_ID AS REVISION_SERIES_ID FROM ORDER_MASTER AS OM INNER JOIN REV_SERIES_DTL_MSTR AS RSDM ON OM.REV_SERIES_ID=RSDM.REV_SERIES_ID AND OM.INT_REV_NO=RSDM.INTERNAL_REV_NO WHERE OM.ORDER_ID=" + oDataSet.Tables[0].Rows[0]["ORDER_ID"] + "";
                                   
                    // The four results must come back as tables 0 to 3 in query order, because the
                    // renames below rely on this; fewer tables throws into the catch block.
                    CAccessGateway.GetData(sSelectQuerysExt, ref oDsSet, ref sErrMsg);                    
                    
                    oDsSet.Tables[0].TableName = "PROJECT_LINE_ITEMS";
                    oDsSet.Tables[1].TableName = "PROJECT_BOM";                   
                    oDsSet.Tables[2].TableName = "PROJECT_PART";
                    oDsSet.Tables[3].TableName = "PROJECT_REVISION_DETALS";
                    oDsSet.AcceptChanges();

                    // Picks the counting order by whether the object itself is a type 8 line item
                    // of this order. The two branches differ in which count is taken directly and
                    // which is derived as the remainder of all line items.
                    if (oDsSet.Tables[0].Select("OBJECT_ID=" + iObjID + "AND OBJECT_TYPE=8").Length != 0)
                    {
                        switch(iStatus)
                        {
                            case (int)CEnum.BOM_Status.Approved:

                                // Tables 1 and 2 must both have rows, so an order with no BOM
                                // headers or no joined parts returns here without updating.
                                if (oDsSet != null && oDsSet.Tables.Count > 0 && oDsSet.Tables[0].Rows.Count > 0 && oDsSet.Tables[1].Rows.Count > 0 && oDsSet.Tables[2].Rows.Count > 0)
                                {                                    
                                    int iBomcount=-1;
                                    int iBomApprovedcount=-1;
                                    // int.TryParse sets the out value to 0 when parsing fails, so
                                    // the -1 starting values never reach the comparisons.
                                    int.TryParse(oDsSet.Tables[0].Compute("COUNT(OBJECT_ID)", "OBJECT_TYPE = 8 ").ToString(), out iBomcount);
                                    int.TryParse(oDsSet.Tables[1].Compute("COUNT(BOM_ID)", "BOM_STATUS = 2").ToString(), out iBomApprovedcount);

                                    if(iBomcount==iBomApprovedcount)
                                    {
                                        // Every line item that is not type 8 is expected to match
                                        // an approved part. For example, 5 line items with 2 of
                                        // type 8 and 2 BOM headers at status 2 give iPartCount 3,
                                        // which needs 3 joined part rows with PART_STATUS 2 and
                                        // OBJECT_TYPE 2.
                                        int iPartCount= oDsSet.Tables[0].Rows.Count - iBomcount;
                                        int iPartApprovedcount=-1;
                                        int.TryParse(oDsSet.Tables[2].Compute("COUNT(PART_ID)", "PART_STATUS = 2 AND OBJECT_TYPE = 2").ToString(), out iPartApprovedcount);

                                        if (iPartCount == iPartApprovedcount)
                                        {
                                            // Reached only when both counts match; any mismatch
                                            // returns before ExecuteSQL and leaves the order
                                            // status as it is.
                                            sSelectQuerys[0] = "UPDATE ORDER_MASTER SET STATUS = 3 WHERE ORDER_ID=" + oDataSet.Tables[0].Rows[0]["ORDER_ID"] + "";
                                        }

                                        else
                                        { return; }

                                    }

                                 else
                                    {
                                        return;
                                    }
                                }
                                else
                                {
                                    return;
                                }

                                break;
                            case (int)CEnum.BOM_Status.Rejected:
                                // Reads the order's current STATUS into oDsStatus. Slot 0 is
                                // cleared afterwards because each following path writes its own
                                // update into it.
                                sSelectQuerys[0] = "*,SELECT STATUS FROM ORDER_MASTER WHERE ORDER_ID = " + oDataSet.Tables[0].Rows[0]["ORDER_ID"] + "";
                                CAccessGateway.GetData(sSelectQuerys, ref oDsStatus, ref sErrMsg);
                                sSelectQuerys[0] = string.Empty;
                                if (oDsStatus != null && oDsStatus.Tables.Count > 0 && oDsStatus.Tables[0].Rows.Count > 0)
                                {
                                    // Compares the stored order STATUS against the
                                    // BOM_Status.Approved enum value; a non-numeric STATUS throws
                                    // into the catch block.
                                    if (Convert.ToInt32(oDsStatus.Tables[0].Rows[0]["STATUS"].ToString()) == (int)CEnum.BOM_Status.Approved)
                                    {
                                        // GetDate fills sDate through the ref parameter, and that
                                        // text becomes REVISED_ON in the amendment row.
                                        sDateTime = CAccessGateway.GetDate(ref sDate, ref sErrMsg).ToString();

                                        sSelectQuerys[0] = "UPDATE ORDER_MASTER SET STATUS = 0, INT_REV_NO = INT_REV_NO + 1 WHERE ORDER_ID = " + oDataSet.Tables[0].Rows[0]["ORDER_ID"] + "";

                                        // Revision values come from table 3 as read before the
                                        // update, so the amendment records the INT_REV_NO from
                                        // before the increment in slot 0. An order with no row in
                                        // table 3 throws here, and nothing is executed.
                                        sSelectQuerys[1] = "INSERT INTO ORDER_AMMENDMENT (ORDER_ID,ORDER_REV_NO,AMMENDMENT_REASON,REV_SERIES_ID,INT_REV_NO,REVISED_BY,REVISED_ON) VALUES (" + oDataSet.Tables[0].Rows[0]["ORDER_ID"] + ",N'" + EscapeSqlText(oDsSet.Tables[3].Rows[0]["ORDER_REVISION_NUMBER"]) + "',N'LINE ITEM REVISED'," + oDsSet.Tables[3].Rows[0]["REVISION_SERIES_ID"] + "," + oDsSet.Tables[3].Rows[0]["INT_REV_NO"] + ",N'" + EscapeSqlText(CAccessGateway.msLoginName) + "',N'" + EscapeSqlText(sDate) + "')";
                                    }
                                    else
                                    {
                                        sSelectQuerys[0] = "UPDATE ORDER_MASTER SET STATUS = 0 WHERE ORDER_ID = " + oDataSet.Tables[0].Rows[0]["ORDER_ID"] + "";
                                    }
                                }
                                else
                                {
                                    // With no status row, the order is still reset to 0, without a
                                    // revision bump.
                                    sSelectQuerys[0] = "UPDATE ORDER_MASTER SET STATUS = 0 WHERE ORDER_ID = " + oDataSet.Tables[0].Rows[0]["ORDER_ID"] + "";
                                }
                                break;
                        }

                        // Runs whatever sSelectQuerys holds; in the amendment path the update and
                        // the insert go in the same call.
                        CAccessGateway.ExecuteSQL(sSelectQuerys, ref sUpdateQuerys, ref sErrMsg);
                    }
                    else
                    {
                        switch (iStatus)
                        {
                            case (int)CEnum.BOM_Status.Created:
                            case (int)CEnum.BOM_Status.Approved:
                              
                                // Created and Approved share this path. It first checks the type 2
                                // line items against approved parts, then treats the remaining
                                // line items as BOMs.
                                if (oDsSet != null && oDsSet.Tables.Count > 0 && oDsSet.Tables[0].Rows.Count > 0 && oDsSet.Tables[1].Rows.Count > 0 && oDsSet.Tables[2].Rows.Count > 0)
                                {
                                    int iPartCount = -1;
                                    int iPartApprovedcount = -1;
                                    int.TryParse(oDsSet.Tables[0].Compute("COUNT(OBJECT_ID)", "OBJECT_TYPE = 2 ").ToString(), out iPartCount);
                                    int.TryParse(oDsSet.Tables[2].Compute("COUNT(PART_ID)", "PART_STATUS = 2 AND OBJECT_TYPE = 2").ToString(), out iPartApprovedcount);

                                    if (iPartCount == iPartApprovedcount)
                                    {
                                        // For example, 6 line items with 4 of type 2, all 4
                                        // matched by approved part rows, leave iBOMCount at 2, so
                                        // two BOM_HDR rows with BOM_STATUS 2 are needed.
                                        int iBOMCount = oDsSet.Tables[0].Rows.Count - iPartCount;
                                        int iBomApprovedcount = -1;
                                        int.TryParse(oDsSet.Tables[1].Compute("COUNT(BOM_ID)", "BOM_STATUS = 2").ToString(), out iBomApprovedcount);


                                        if (iBOMCount == iBomApprovedcount)
                                        {
                                            sSelectQuerys[0] = "UPDATE ORDER_MASTER SET STATUS = 3 WHERE ORDER_ID=" + oDataSet.Tables[0].Rows[0]["ORDER_ID"] + "";
                                        }

                                        else
                                        { return; }

                                    }
                                    else
                                    {
                                        return;
                                    }
                                }
                                else
                                {
                                    return;
                                }

                                break;
                            // Any other status value leaves both slots empty before ExecuteSQL is
                            // called.
                            case (int)CEnum.BOM_Status.Rejected:
                                // Same rejection handling as the type 8 branch: read the status,
                                // then reset to 0, with a revision bump and amendment row only
                                // when the order stood at the Approved value.
                                sSelectQuerys[0] = "*,SELECT STATUS FROM ORDER_MASTER WHERE ORDER_ID = " + oDataSet.Tables[0].Rows[0]["ORDER_ID"] + "";
                                CAccessGateway.GetData(sSelectQuerys, ref oDsStatus, ref sErrMsg);
                                sSelectQuerys[0] = string.Empty;
                                if (oDsStatus != null && oDsStatus.Tables.Count > 0 && oDsStatus.Tables[0].Rows.Count > 0)
                                {
                                    if (Convert.ToInt32(oDsStatus.Tables[0].Rows[0]["STATUS"].ToString()) == (int)CEnum.BOM_Status.Approved)
                                    {
                                        sDateTime = CAccessGateway.GetDate(ref sDate, ref sErrMsg).ToString();

                                        sSelectQuerys[0] = "UPDATE ORDER_MASTER SET STATUS = 0, INT_REV_NO = INT_REV_NO + 1 WHERE ORDER_ID = " + oDataSet.Tables[0].Rows[0]["ORDER_ID"] + "";

                                        sSelectQuerys[1] = "INSERT INTO ORDER_AMMENDMENT (ORDER_ID,ORDER_REV_NO,AMMENDMENT_REASON,REV_SERIES_ID,INT_REV_NO,REVISED_BY,REVISED_ON) VALUES (" + oDataSet.Tables[0].Rows[0]["ORDER_ID"] + ",N'" + EscapeSqlText(oDsSet.Tables[3].Rows[0]["ORDER_REVISION_NUMBER"]) + "',N'LINE ITEM REVISED'," + oDsSet.Tables[3].Rows[0]["REVISION_SERIES_ID"] + "," + oDsSet.Tables[3].Rows[0]["INT_REV_NO"] + ",N'" + EscapeSqlText(CAccessGateway.msLoginName) + "',N'" + EscapeSqlText(sDate) + "')";
                                    }
                                    else
                                    {
                                        sSelectQuerys[0] = "UPDATE ORDER_MASTER SET STATUS = 0 WHERE ORDER_ID = " + oDataSet.Tables[0].Rows[0]["ORDER_ID"] + "";
                                    }
                                }
                                else
                                {
                                    sSelectQuerys[0] = "UPDATE ORDER_MASTER SET STATUS = 0 WHERE ORDER_ID = " + oDataSet.Tables[0].Rows[0]["ORDER_ID"] + "";
                                }
                                break;
                        }

                        CAccessGateway.ExecuteSQL(sSelectQuerys, ref sUpdateQuerys, ref sErrMsg);
                    }
                }

                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                // The error is shown to the user and then logged; a failure while logging is
                // swallowed so it cannot escape the handler.
                MessageBox.Show(ex.Message, oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

                try
                {
                    oTools.ErrorLog(ex.ToString(), ex.Message, "", "CBOM", "CBOM");

                }
                catch
                {
                }
            }
        }

		/// <summary>
		/// Returns 1 or -1, set by the last copied row that got past FillBOMDtlValues: that row
		/// resets the value to -1, and only a validated, successfully created detail sets it back
		/// to 1. Rows whose ITEM_ID has no BOM detail only overwrite sErrMsg. For example, with two
		/// copied rows where the first is created and the second fails in CreateBOMDtl, the
		/// exception sets -1 even though the first item's CreateBOMDtl has already run.
		/// </summary>
		public int ImportSelectedItems( bool bGeneratebom, DataSet oDsCopiedRows,DataSet oDsBomDtl,int IsUnderRevision, CEnum.BOM_Status eBOMStatus, CEnum.BOMCategory eBOMCategory
            , int iOriginalParentBOMID, int iOriginalParentPartID, int iGenokey, bool bItemGenerate, ref string sErrMsg)
        {
            DataRow[] oRows = null;
            DataRow oRow = null;
            string strErrMsg = string.Empty;
			bool bValidated = false;
            CPartMaster oPartMaster = new CPartMaster();
            CBom oBom = this;

            DataSet oDsDetails = new DataSet();
            DataSet oDsBomDtlList = new DataSet();
            DataSet oDsCircRef = new DataSet();
            DataSet oBomDtl = new DataSet();

            int iLineID = 0;
            int iInsert = 0;

            int iRetVal = -1;
            int iIncrBy = 1;

            try
            {
                // Both input sets must hold rows in their first table; otherwise -1 is returned
                // before any lookup.
                if (oDsCopiedRows == null || oDsCopiedRows.Tables.Count == 0 || oDsCopiedRows.Tables[0].Rows.Count == 0)
                {
                    return iRetVal;
                }
                if (oDsBomDtl == null || oDsBomDtl.Tables.Count == 0 || oDsBomDtl.Tables[0].Rows.Count == 0)
                {
                    return iRetVal;
                }
                // iIncrBy stays 1 unless DP_LEVEL_BOM holds a value for this key.
                GetDefaultData(iGenokey, ref iIncrBy);

                // Failures here are only shown to the user; the import loop still runs with
                // whatever oBomDtl holds.
                if ((oBom.GetSubItemSeries(ref oBomDtl, ref strErrMsg) == CEnum.ReturnCodes.Error))
                {
                    MessageBox.Show(WMsg.MsgManager.GetMessage("M_1380") + strErrMsg, CAccessGateway.msAppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
                else if (oBomDtl == null || oBomDtl.Tables.Count == 0 || oBomDtl.Tables[0].Rows.Count == 0)
                {
                    MessageBox.Show(WMsg.MsgManager.GetMessage("M_3653"), CAccessGateway.msAppName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }

                foreach (DataRow oCloneRow in oDsCopiedRows.Tables[0].Rows)
                {
                    //Execute Select
                    oRows = oDsBomDtl.Tables[0].Select("ITEM_ID =" + Convert.ToInt32(oCloneRow["ITEM_ID"].ToString()));
                    // The copied row's ITEM_ID serves as the filter above and as the line ID
                    // passed to FillBOMDtlValues and the circuit reference lookup; a non-numeric
                    // ITEM_ID throws and ends the import with -1.
                    iLineID = Convert.ToInt32(oCloneRow["ITEM_ID"].ToString());

                    if (oRows.Length > 0)
                    {
                        // Only the first matching detail row is used.
                        oRow = oRows[0];

                        if (oPartMaster.GetPartDetails(ref oTools, ref oDsDetails, " PM.PART_ID =" + Convert.ToInt32(oRow["CHILD_PART_ID"].ToString()), ref strErrMsg) == CEnum.ReturnCodes.Success)
                        {
                            if (oDsDetails != null && oDsDetails.Tables.Count > 0 && oDsDetails.Tables[0].Rows.Count > 0)
                            {

                                // oDsBomDtlList is loaded through GetBOMDetails only while it has
                                // no tables, so once it loads it is shared by all later rows and
                                // passed by ref to FillBOMDtlValues and CreateBOMDtl.
                                if (oDsBomDtlList == null || oDsBomDtlList.Tables.Count == 0)
                                {
                                    strErrMsg = string.Empty;

                                    if (oBom.GetBOMDetails(0, ref oDsBomDtlList, true, ref strErrMsg) == CEnum.ReturnCodes.Success)
                                    {
                                        if (oDsBomDtlList != null && oDsBomDtlList.Tables.Count > 0)
                                        {
                                            // This 1 is provisional; it is reset to -1 once
                                            // FillBOMDtlValues returns 1.
                                            iRetVal = 1;
                                        }
                                        else
                                        {
                                            strErrMsg = WMsg.MsgManager.GetMessage("M_5918");
                                        }
                                    }
                                    else
                                    {
                                        strErrMsg = WMsg.MsgManager.GetMessage("M_5918");
                                    }
                                }

                                // A result other than 1 skips validation and creation for this row
                                // and leaves iRetVal unchanged.
                                if ((oBom.FillBOMDtlValues(bGeneratebom, oRow,iLineID, iOriginalParentBOMID, iIncrBy, oBomDtl, ref oDsBomDtlList, bItemGenerate) == 1))
                                {
                                    //Get all Circuit Reference for the selected line Item
                                    oBom.GetCircuitReference(Convert.ToInt32(oRow["ORIGINAL_BOM_ID"].ToString()) + " AND BD.ITEM_ID=" + iLineID, ref oDsCircRef, ref strErrMsg);

                                    //set dflt error code
                                    iRetVal = -1;

                                    oBom.iIsCustItem = iIsCustItem;

                                    //Item validations - START                            
                                    if (ValidateDtl(true, iOriginalParentPartID, CEnum.Action.Add, eBOMCategory, oDsDetails, IsUnderRevision, eBOMStatus, ref oDsBomDtlList, ref oDsCircRef,ref bValidated,ref strErrMsg) == CEnum.ReturnCodes.Error)
                                    {
                                        // Throwing here or after CreateBOMDtl sends control to the
                                        // catch block, so the remaining copied rows are not
                                        // processed.
                                        throw new Exception("Failed to validate BOM item. " + strErrMsg);
                                    }

                                    if (bValidated)
                                    {
                                        if (oBom.CreateBOMDtl(ref iInsert, ref oDsBomDtlList, ref strErrMsg) == CEnum.ReturnCodes.Error)
                                        {
                                            throw new Exception("Failed to create BOM item. " + strErrMsg);
                                        }
                                        iRetVal = 1;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        sErrMsg = "Unable to retrieve copied data.";
                    }
                }
            }
            catch (Exception exc)
            {
                // The exception's message is returned through sErrMsg and logged; errors while
                // logging are swallowed.
                sErrMsg = exc.Message;
                iRetVal = -1;

                try
                {
                    oTools.ErrorLog(exc.ToString(), exc.Message, "", "BOMUtilities", "BOM");
                }
                catch
                {
                }
            }
            finally
            {
                oRows = null;
                oPartMaster = null;
                oDsDetails = null;
                oBom = null;
                oDsBomDtlList = null;
                oDsCircRef = null;
                oBomDtl = null;
            }
            return iRetVal;
        }

        /// <summary>
        /// Reads ITEM_INCR_BY from DP_LEVEL_BOM for the given GENO_KEY into iIncrBy. An empty value
        /// sets 1. An unsuccessful lookup leaves the caller's value untouched, and a non-numeric
        /// value throws before the assignment, so the value also stays unchanged after the message
        /// and the log entry.
        /// </summary>
        private void GetDefaultData(int iGenoKey, ref int iIncrBy)
        {
            string sFieldValue = string.Empty;
            string sCondition = string.Empty;
            string sErrorMsg = string.Empty;
            try
            {
                sCondition = " GENO_KEY =" + iGenoKey;

                if (CAccessGateway.GetFieldValue("ITEM_INCR_BY", "DP_LEVEL_BOM", sCondition, ref sFieldValue, ref sErrorMsg) == CEnum.ReturnCodes.Success)
                {
                    if (sFieldValue != "")
                    {
                        iIncrBy = Convert.ToInt32(sFieldValue);
                    }
                    else
                    {
                        iIncrBy = 1;
                    }

                }

            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                try
                {
                    oTools.ErrorLog(exc.ToString(), exc.Message, "", "BOMUtilities", "BOM");

                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside an N'...' literal; for example,
        /// it's becomes it''s. Convert.ToString turns null or DBNull into an empty string.
        /// </summary>
        private static string EscapeSqlText(object oValue)
        {
            return Convert.ToString(oValue).Replace("'", "''");
        }
    }
}
