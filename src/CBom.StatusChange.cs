/*
 * Moves a bill-of-materials header, and for some actions its child BOMs and assembly-driven parts,
 * through status changes, and edits or deletes single BOM rows. ChangeStatus reads part number,
 * usage, alternate, reject reason and variant flag from the first header row. It builds one list
 * of UPDATE statements for the chosen action and runs them as a batch through the oTools instance
 * when present, or else the static CAccessGateway. It then builds a UNION query that returns
 * notification recipients with subject and message. The item methods change or remove one BOM_DTL
 * row by ITEM_ID, and EditHdr rewrites one header row using ToSqlNumber for numeric columns. All
 * of them reuse the class-level ssql, sErr and iRet rather than locals, so calls on one instance
 * must not overlap.
 */
using System;
using System.Data;
using System.Collections;
using System.Windows.Forms;
using System.Linq;
using System.Globalization;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Resources;

using Shared;



namespace WBizLogics
{
    public partial class CBom
    {
        #region Change Status
        /// <summary>
        /// Returns 1 when the status change (and any mail query) completed and -1 on most failures.
        /// roDsSelectedUsers receives the recipient rows, and sSubject and sMessage receive the
        /// mail text. ChangeStatusMsg always ends up holding a user-facing result line. The
        /// approve, approveall and release actions read oDsBOMDtl.Tables[0], so that dataset must
        /// have a first table for them.
        /// </summary>
        public int ChangeStatus(CEnum.BOMCategory eBOMCategory, int iBOMId, Shared.Enumerators.BOM_Actions sActions, string sComment, DataSet oDsBOMHdr, DataSet oDsBOMDtl, ref DataSet roDsSelectedUsers, ref string sSubject, ref string sMessage, ref string ChangeStatusMsg)
        {
            string[] sRetArray = null;
            string[] sSql = null;
            string sComment_On_Action = string.Empty;
            DataSet oDataSet = new DataSet();
            int iAction = -1;
            string sTrackingfields = string.Empty;
            string ProdSte = string.Empty;
            // Starts at -1 so every exit before the final success assignment reports failure to
            // the caller and to the finally block.
            iRet = -1;



            string sPARTNO = string.Empty;
            string sBOMUsage = string.Empty;
            string sAlternate = string.Empty;
            string sRejectReason = string.Empty;
            string sServerDate = string.Empty;
            int iVariant = 0;
            DataRow[] drRow = null;

            ArrayList oSQLList = new ArrayList();
            SqlParameter[][] oSQLValues = null;

            string sSQL = string.Empty;

            string sMailSQL = string.Empty;
            // Without at least one header row the method returns -1 here, before the try, so
            // ChangeStatusMsg is left exactly as the caller passed it.
            if (oDsBOMHdr != null && oDsBOMHdr.Tables.Count > 0 && oDsBOMHdr.Tables[0].Rows.Count > 0)
            {
                sPARTNO = oDsBOMHdr.Tables[0].Rows[0]["PART_NO"].ToString();
                sBOMUsage = oDsBOMHdr.Tables[0].Rows[0]["BOM_USAGE"].ToString();
                sAlternate = oDsBOMHdr.Tables[0].Rows[0]["BOM_ALT"].ToString();
                sRejectReason = oDsBOMHdr.Tables[0].Rows[0]["COMMENT_ON_COMPLETE"].ToString();
                // IS_VARIANT must be an integer string; 0 selects the plain or alternate wording
                // of the mail text, and any other value selects the variant wording. A value that
                // does not parse throws here, outside the try, so the exception reaches the caller
                // instead of ChangeStatusMsg.
                iVariant = Convert.ToInt32(oDsBOMHdr.Tables[0].Rows[0]["IS_VARIANT"].ToString());

            }
            else
            {
                return iRet;
            }
            try
            {


                sErr = string.Empty;
                // A gateway error becomes an exception that the catch turns into ChangeStatusMsg,
                // giving a return of -1.
                if (CAccessGateway.GetDate(ref sServerDate, ref sErr) == CEnum.ReturnCodes.Error)
                {
                    throw new Exception("Failed to get server date.");
                }
                // Normalises the server date to year/month/day hour:minute with en-US formatting.
                // Part rows and the mail text below are stamped from this value.
                sServerDate = Convert.ToDateTime(sServerDate).ToString("yyyy/MM/dd HH:mm", System.Globalization.CultureInfo.CreateSpecificCulture("en-US"));

                // Sets the part-status code, the tracking-column fragment and ProdSte, the
                // past-tense word the finally block puts into the success message. approveall has
                // no case here, so its ProdSte stays empty and its success text reads "BOM
                // Successfully.".
                switch (sActions)
                {
                    case Shared.Enumerators.BOM_Actions.approve: //Approve
                        iAction = Convert.ToInt32(Shared.Enumerators.Part_Status.Completed);

                        sTrackingfields = "Approved_By = N'" + CAccessGateway.msLoginName + "', Approved_On =" + (sServerDate == "" ? "null" : "N'" + Convert.ToDateTime(sServerDate).ToString("yyyy/MM/dd HH:mm")) + "'";
                        ProdSte = "Completed";



                        break;

                    case Shared.Enumerators.BOM_Actions.reject:  // Reject
                        iAction = Convert.ToInt32(Shared.Enumerators.Part_Status.Modified);
                        // The reject branch below splices this fragment into its header UPDATE,
                        // next to the status parameter taken from iAction.
                        sTrackingfields = "Rejected_By = N'" + CAccessGateway.msLoginName + "', Rejected_On =" + (sServerDate == "" ? "null" : "N'" + Convert.ToDateTime(sServerDate).ToString("yyyy/MM/dd HH:mm")) + "'";
                        ProdSte = "Rejected";

                        break;

                    case Shared.Enumerators.BOM_Actions.release: //Release
                        iAction = Convert.ToInt32(Shared.Enumerators.Part_Status.Release);
                        sTrackingfields = "Released_By = N'" + CAccessGateway.msLoginName + "', Released_On =" + (sServerDate == "" ? "null" : "N'" + Convert.ToDateTime(sServerDate).ToString("yyyy/MM/dd HH:mm")) + "',IS_UNDER_REV =0";
                        ProdSte = "Released";



                        break;

                    case Shared.Enumerators.BOM_Actions.revise:  // Revise
                        iAction = Convert.ToInt32(Shared.Enumerators.Part_Status.Modified);
                        sTrackingfields = "Revised_By = N'" + CAccessGateway.msLoginName + "', Revised_On =" + (sServerDate == "" ? "null" : "N'" + Convert.ToDateTime(sServerDate).ToString("yyyy/MM/dd HH:mm")) + "',IS_UNDER_REV =1, INT_REV_NO = INT_REV_NO+1 ";
                        ProdSte = "Revised";
                        break;

                    case Shared.Enumerators.BOM_Actions.Revoke:  // Revoke
                        iAction = Convert.ToInt32(Shared.Enumerators.Part_Status.Modified);
                        sTrackingfields = "Revoked_By = N'" + CAccessGateway.msLoginName + "', Revoked_On =" + (sServerDate == "" ? "null" : "N'" + Convert.ToDateTime(sServerDate).ToString("yyyy/MM/dd HH:mm")) + "'";
                        ProdSte = "Revoke";
                        break;
                }

                ssql = new string[1];


                string sServerTime = string.Empty;
                CEnum.ReturnCodes iRetVal = CEnum.ReturnCodes.Error;

                sErr = string.Empty;
                // Fetched a second time; sServerTime stamps the header updates, while sServerDate
                // stamps part releases and the mail text.
                iRetVal = CAccessGateway.GetDate(ref sServerTime, ref sErr);

                if (iRetVal == CEnum.ReturnCodes.Error)
                {
                    throw new Exception(sErr);
                }


                sServerTime = Convert.ToDateTime(sServerTime).ToString("yyyy/MM/dd HH:mm", System.Globalization.CultureInfo.CreateSpecificCulture("en-US"));

                // Escaped once here and then reused as the COMMENT_ON_* value in every branch. A
                // null comment becomes an empty string so concatenation still yields a valid
                // literal.
                sComment = CAccessGateway.CompileSQL(sComment ?? string.Empty);

                // Each branch fills oSQLList with the statements for one action. Branches that
                // loop over detail rows add one statement per matching row, in DataTable.Select
                // order.
                if (sActions == Shared.Enumerators.BOM_Actions.revise)
                {
                    oSQLList.Clear();
                    // Revise bumps the revision counter in SQL itself, so a header at INT_REV_NO 3
                    // becomes 4. The same statement flags the header as under revision and sets
                    // the revised status on iBOMId.
                    sSQL = "Update  BOM_HDR set INT_REV_NO= INT_REV_NO + 1, IS_UNDER_REV = 1, REVISED_BY=N'" + CAccessGateway.CompileSQL(CAccessGateway.msLoginName) + "',REVISED_ON=N'" + Convert.ToDateTime(sServerTime).ToString("yyyy/MM/dd HH:mm", System.Globalization.CultureInfo.CreateSpecificCulture("en-US")) + "', BOM_STATUS =" + (int)CEnum.BOMCategory.BOM_RevisedStatus + " ,COMMENT_ON_REVISE =N'" + sComment + "' where BOM_ID =" + iBOMId + "";
                    oSQLList.Add(sSQL);
                }

                else if (sActions == Shared.Enumerators.BOM_Actions.approve)
                {
                    // Approve looks for detail rows with no BOM_ID that are in variant status.
                    // Only the first match's CHILD_BOM_ID gets a completion update, even when
                    // several rows match.
                    drRow = oDsBOMDtl.Tables[0].Select("BOM_ID IS NULL AND BOM_STATUS =" + (int)CEnum.BOMCategory.BOM_VariantStatus);
                    oSQLList.Clear();
                    if (drRow.Length != 0)
                    {
                        // CHILD_BOM_ID must convert to an int; an empty value makes
                        // Convert.ToInt32 throw a FormatException, which the catch turns into a -1
                        // result.
                        sSQL = "Update  BOM_HDR set APPROVED_BY=N'" + CAccessGateway.CompileSQL(CAccessGateway.msLoginName) + "',APPROVED_ON=N'" + Convert.ToDateTime(sServerTime).ToString("yyyy/MM/dd HH:mm", System.Globalization.CultureInfo.CreateSpecificCulture("en-US")) + "', BOM_STATUS =" + (int)CEnum.BOMCategory.BOM_CompletedStatus + " ,COMMENT_ON_COMPLETE =N'" + sComment + "' where BOM_ID =" + Convert.ToInt32(drRow[0]["CHILD_BOM_ID"].ToString()) + "";
                        oSQLList.Add(sSQL);
                    }

                    drRow = null;
                    // Assembly-driven child parts that are Modified or Completed are released in
                    // PART_MASTER, one statement per row, and IS_UNDER_REV is cleared. This
                    // happens even when no child header matched above.
                    drRow = oDsBOMDtl.Tables[0].Select("IS_ASSEMBLY_DRIVEN = 1 AND (PART_STATUS =" + (int)Shared.Enumerators.Part_Status.Modified + " OR PART_STATUS =" + (int)Shared.Enumerators.Part_Status.Completed + ")");
                    if (drRow.Length != 0)
                    {
                        foreach (DataRow dr in drRow)
                        {

                            // A row whose CHILD_PART_ID is DBNull converts to an empty string
                            // here, and Convert.ToInt32 then throws, aborting the whole batch
                            // before anything is executed.
                            sSQL = "UPDATE PART_MASTER SET PART_STATUS =" + Convert.ToInt32(Shared.Enumerators.Part_Status.Release) + " , Released_By = N'" + CAccessGateway.CompileSQL(CAccessGateway.msLoginName) + "', Released_On =" + (sServerDate == "" ? "null" : "N'" + Convert.ToDateTime(sServerDate).ToString("yyyy/MM/dd HH:mm", System.Globalization.CultureInfo.CreateSpecificCulture("en-US"))) + "',IS_UNDER_REV =0 WHERE PART_ID =" + Convert.ToInt32(dr["CHILD_PART_ID"].ToString()) + "";
                            oSQLList.Add(sSQL);

                        }
                    }

                }
                else if (sActions == Shared.Enumerators.BOM_Actions.approveall)
                {
                    // Unlike approve, approveall completes every child header that is in modified
                    // status, not just the first one. It then releases assembly-driven parts
                    // exactly as approve does.
                    drRow = oDsBOMDtl.Tables[0].Select(" CHILD_BOM_ID IS NOT NULL AND BOM_STATUS =" + (int)CEnum.BOMCategory.BOM_ModifiedStatus);
                    oSQLList.Clear();
                    if (drRow.Length != 0)
                    {
                        foreach (DataRow dr in drRow)
                        {
                            sSQL = "Update  BOM_HDR set APPROVED_BY=N'" + CAccessGateway.CompileSQL(CAccessGateway.msLoginName) + "',APPROVED_ON=N'" + Convert.ToDateTime(sServerTime).ToString("yyyy/MM/dd HH:mm", System.Globalization.CultureInfo.CreateSpecificCulture("en-US")) + "', BOM_STATUS =" + (int)CEnum.BOMCategory.BOM_CompletedStatus + " ,COMMENT_ON_COMPLETE =N'" + sComment + "' where BOM_ID =" + Convert.ToInt32(dr["CHILD_BOM_ID"].ToString()) + "";
                            oSQLList.Add(sSQL);
                        }
                    }
                    drRow = null;
                    drRow = oDsBOMDtl.Tables[0].Select("IS_ASSEMBLY_DRIVEN = 1 AND (PART_STATUS =" + (int)Shared.Enumerators.Part_Status.Modified + " OR PART_STATUS =" + (int)Shared.Enumerators.Part_Status.Completed + ")");
                    if (drRow.Length != 0)
                    {
                        foreach (DataRow dr in drRow)
                        {
                            sSQL = "UPDATE PART_MASTER SET PART_STATUS =" + Convert.ToInt32(Shared.Enumerators.Part_Status.Release) + " , Released_By = N'" + CAccessGateway.CompileSQL(CAccessGateway.msLoginName) + "', Released_On =" + (sServerDate == "" ? "null" : "N'" + Convert.ToDateTime(sServerDate).ToString("yyyy/MM/dd HH:mm", System.Globalization.CultureInfo.CreateSpecificCulture("en-US"))) + "',IS_UNDER_REV =0 WHERE PART_ID =" + Convert.ToInt32(dr["CHILD_PART_ID"].ToString()) + "";
                            oSQLList.Add(sSQL);
                        }
                    }
                }
                else if (sActions == Shared.Enumerators.BOM_Actions.release)
                {
                    // Release promotes each child header that is already in completed status to
                    // released and clears its revision flag. Part rows are not touched in this
                    // branch.
                    drRow = oDsBOMDtl.Tables[0].Select(" CHILD_BOM_ID IS NOT NULL AND BOM_STATUS =" + (int)CEnum.BOMCategory.BOM_CompletedStatus);
                    oSQLList.Clear();
                    if (drRow.Length != 0)
                    {
                        foreach (DataRow dr in drRow)
                        {
                            sSQL = "Update  BOM_HDR set IS_UNDER_REV =0 , RELEASED_BY=N'" + CAccessGateway.CompileSQL(CAccessGateway.msLoginName) + "',RELEASED_ON=N'" + Convert.ToDateTime(sServerTime).ToString("yyyy/MM/dd HH:mm", System.Globalization.CultureInfo.CreateSpecificCulture("en-US")) + "', BOM_STATUS =" + (int)CEnum.BOMCategory.BOM_ReleasedStatus + " ,COMMENT_ON_RELEASE =N'" + sComment + "' where BOM_ID =" + Convert.ToInt32(dr["CHILD_BOM_ID"].ToString()) + "";
                            oSQLList.Add(sSQL);
                        }
                    }
                }
                else if (sActions == Shared.Enumerators.BOM_Actions.Revoke)
                {
                    // Revoke puts header iBOMId back into modified status and records who revoked
                    // it and why.
                    sSQL = "Update  BOM_HDR set BOM_STATUS =" + (int)CEnum.BOMCategory.BOM_ModifiedStatus + " ,REVOKED_BY=N'" + CAccessGateway.CompileSQL(CAccessGateway.msLoginName) + "',REVOKED_ON=N'" + Convert.ToDateTime(sServerTime).ToString("yyyy/MM/dd HH:mm", System.Globalization.CultureInfo.CreateSpecificCulture("en-US")) + "',COMMENT_ON_REVOKE =N'" + sComment + "' where BOM_ID =" + iBOMId + "";
                    oSQLList.Add(sSQL);

                }
                else if (sActions == Shared.Enumerators.BOM_Actions.reject)
                {
                    // Reject returns the header itself to work in progress and records who
                    // rejected it.
                    oSQLList.Add("Update  BOM_HDR set BOM_STATUS =@BOM_STATUS ," + sTrackingfields + " where BOM_ID =@BOM_ID");
                    // Reject is the only branch that passes parameter values. The outer array
                    // holds one SqlParameter set per statement, so index 0 pairs with the single
                    // UPDATE; every other branch passes null.
                    oSQLValues = new[] { new[] { new SqlParameter("@BOM_STATUS", iAction), new SqlParameter("@BOM_ID", iBOMId) } };
                }
                // When no statement was built, nothing is executed and no mail query is built, yet
                // iRet still becomes 1. This happens, for example, on approve with no matching
                // detail rows, or on an action outside these branches. The caller then sees the
                // success message.
                if (oSQLList.Count > 0)
                {
                    // sRetArray is sized to the statement count so the gateway can return one
                    // result per statement.
                    sRetArray = new string[oSQLList.Count];
                    sSql = new string[oSQLList.Count];
                    oSQLList.CopyTo(sSql);

                    iRetVal = CEnum.ReturnCodes.Error;

                    // The instance gateway reports success as the integer 1, and any other value
                    // leaves iRetVal at Error. That value also stays in iRet, so if it is neither
                    // 1 nor -1 the finally block leaves the thrown message without its "Failed to"
                    // prefix.
                    if (oTools != null)
                    {
                        iRet = oTools.ExecuteSQL(oTools.Native, sSql, oSQLValues, ref sRetArray, ref sErr);

                        if (iRet == 1)
                        {
                            iRetVal = CEnum.ReturnCodes.Success;
                        }
                    }
                    else
                    {
                        iRetVal = CAccessGateway.ExecuteSQL(sSql, oSQLValues, ref sRetArray, ref sErr);
                    }
                    
                    if (iRetVal == CEnum.ReturnCodes.Error)
                    {
                        throw new Exception(sErr);
                    }
                    sSubject = string.Empty;
                    sMessage = string.Empty;
                    string LoginName = string.Empty;
                    LoginName = CAccessGateway.msLoginName;
                    sMailSQL = string.Empty;
                    if (sActions == Shared.Enumerators.BOM_Actions.release)
                    {
                        // Release also runs UTIL_WBS_UPDATE_PERCENTAGE_COMPLETE through whichever
                        // gateway did the updates. It passes the task status code, the BOM id,
                        // 100, three -1 values, the login name and 1, in the same "*," form as the
                        // mail query below.
                        sRetArray = new string[1];
                        sSql = new string[1];
                        DataSet oDs = new DataSet();
                        sSql[0] = "*,UTIL_WBS_UPDATE_PERCENTAGE_COMPLETE " + (int)CEnum.BOMCategory.BOM_NCTaskStatus + "," + iBOMId + ",100,-1,-1,-1,N'" + CAccessGateway.CompileSQL(CAccessGateway.msLoginName) + "',1";
                        if (oTools != null)
                        {
                            iRet = oTools.GetData(oTools.Native, sSql, ref oDs, ref sErr);
                        }
                        else
                        {
                            CAccessGateway.GetData(sSql, ref oDs, ref sErr);
                        }
                    }
                    // Builds the subject, the message and a UNION query of recipients. Approve and
                    // approveall notify the creator and last editor. Reject adds the approver,
                    // release adds the approver and rejecter, and revise adds the approver and
                    // releaser. Revoke builds no query, so roDsSelectedUsers is left unchanged.
                    switch (sActions)
                    {
                        case Shared.Enumerators.BOM_Actions.approve:
                        case Shared.Enumerators.BOM_Actions.approveall:
                            sSubject = " BOM Completed";

                            // Variant BOMs show sAlternate as a variant number. A non-variant BOM
                            // whose alternate is "0" leaves the alternate out of the text; any
                            // other alternate is named as an alternate number.
                            if (iVariant == 0)
                            {
                                if (sAlternate == "0")
                                {
                                    sMessage = sPARTNO + "  with  BOM Usage " + sBOMUsage + "  has been  completed.  \r\n Completed by " + LoginName + " \r\nCompleted   on " + Convert.ToDateTime(sServerDate).ToString("dd-MMM-yyy HH:mm");
                                }
                                else
                                {
                                    sMessage = sPARTNO + "  with Alternate No " + sAlternate + " and BOM Usage " + sBOMUsage + "  has been  completed. \r\n Completed by " + LoginName + "  \r\n Completed   on " + Convert.ToDateTime(sServerDate).ToString("dd-MMM-yyy HH:mm");
                                }
                            }
                            else
                            {
                                sMessage = sPARTNO + "  with Variant No " + sAlternate + " and BOM Usage " + sBOMUsage + "  has been  completed.  \r\n Completed by " + LoginName + "  \r\nCompleted   on " + Convert.ToDateTime(sServerDate).ToString("dd-MMM-yyy HH:mm");

                            }
                            // The message is escaped before it is embedded as an N'' literal in
                            // each SELECT. The subject is escaped inline in each SELECT, so
                            // sSubject itself is returned unescaped while sMessage is returned
                            // escaped.
                            sMessage = CAccessGateway.CompileSQL(sMessage);
                            // Each SELECT joins USER_MSTR on the stored login name and skips
                            // disabled users. Because ACTION differs per part ('Created',
                            // 'Edited', and so on), a user who both created and edited the BOM
                            // appears once per role and is not merged by UNION.
                            sMailSQL = "*,select '' as _W_SEARCH_RESULT_ID,1 as _W_SEARCH_RESULT_SEL,BOM_HDR.CREATED_BY as  LOGIN_NAME,'Created' as ACTION,1 as IS_MANDATORY,USER_NAME,EXT_MAIL_ID ,N'" + CAccessGateway.CompileSQL(sSubject) + "' as SUBJECT,N'" + sMessage + " ' as MESSAGE  from BOM_HDR  inner join  USER_MSTR on  USER_MSTR.LOGIN_NAME = BOM_HDR.CREATED_BY   where  BOM_HDR.BOM_ID =" + iBOMId + "  AND USER_MSTR.USERDISABLED =0";
                            sMailSQL = sMailSQL + " union  select '' as _W_SEARCH_RESULT_ID,1 as _W_SEARCH_RESULT_SEL,BOM_HDR.LAST_EDITED_BY as  LOGIN_NAME,'Edited' as ACTION,1 as IS_MANDATORY,USER_NAME,EXT_MAIL_ID,N'" + CAccessGateway.CompileSQL(sSubject) + "' as SUBJECT,N'" + sMessage + " ' as MESSAGE  from BOM_HDR  inner join  USER_MSTR on  USER_MSTR.LOGIN_NAME = BOM_HDR.LAST_EDITED_BY   where  BOM_HDR.BOM_ID =" + iBOMId + " AND  USER_MSTR.USERDISABLED =0";
                            break;
                        case Shared.Enumerators.BOM_Actions.reject:

                            sSubject = "BOM (" + sPARTNO + ") Rejected";

                            if (iVariant == 0)
                            {
                                // The reason comes from COMMENT_ON_COMPLETE in the header dataset
                                // as read at the start, not from sComment.
                                sMessage = sPARTNO + "  with Alternate No " + sAlternate + " and BOM Usage " + sBOMUsage + " has been  rejected. \n Rejected by " + LoginName + "\n Rejected   on " + Convert.ToDateTime(sServerDate).ToString("dd-MMM-yyy HH:mm") + "\n Reason: " + sRejectReason;
                                sMessage = CAccessGateway.CompileSQL(sMessage);

                            }
                            else
                            {

                                sMessage = sPARTNO + "  with Variant No " + sAlternate + " and BOM Usage " + sBOMUsage + "  has been  rejected. \n Rejected by " + LoginName + "\n Rejected   on " + Convert.ToDateTime(sServerDate).ToString("dd-MMM-yyy HH:mm") + "\n Reason: " + sRejectReason;
                                sMessage = CAccessGateway.CompileSQL(sMessage);
                            }
                            sMailSQL = "*,select '' as _W_SEARCH_RESULT_ID,1 as _W_SEARCH_RESULT_SEL,BOM_HDR.CREATED_BY as  LOGIN_NAME,'Created' as ACTION,1 as IS_MANDATORY,USER_NAME,EXT_MAIL_ID ,N'" + CAccessGateway.CompileSQL(sSubject) + "' as SUBJECT,N'" + sMessage + " ' as MESSAGE  from BOM_HDR  inner join  USER_MSTR on  USER_MSTR.LOGIN_NAME = BOM_HDR.CREATED_BY   where  BOM_HDR.BOM_ID =" + iBOMId + "  AND USER_MSTR.USERDISABLED =0";
                            sMailSQL = sMailSQL + " union  select '' as _W_SEARCH_RESULT_ID,1 as _W_SEARCH_RESULT_SEL,BOM_HDR.LAST_EDITED_BY as  LOGIN_NAME,'Edited' as ACTION,1 as IS_MANDATORY,USER_NAME,EXT_MAIL_ID,N'" + CAccessGateway.CompileSQL(sSubject) + "' as SUBJECT,N'" + sMessage + " ' as MESSAGE  from BOM_HDR  inner join  USER_MSTR on  USER_MSTR.LOGIN_NAME = BOM_HDR.LAST_EDITED_BY   where  BOM_HDR.BOM_ID =" + iBOMId + " AND  USER_MSTR.USERDISABLED =0";
                            // Adds the user stored in APPROVED_BY, labelled 'Completed'. The
                            // UPDATE above runs before this query and does not change APPROVED_BY.
                            sMailSQL = sMailSQL + " union  select '' as _W_SEARCH_RESULT_ID, 1 as _W_SEARCH_RESULT_SEL,BOM_HDR.APPROVED_BY as  LOGIN_NAME,'Completed' as ACTION,1 as IS_MANDATORY,USER_NAME,EXT_MAIL_ID,N'" + CAccessGateway.CompileSQL(sSubject) + "' as SUBJECT,N'" + sMessage + " ' as MESSAGE   from BOM_HDR  inner join  USER_MSTR on  USER_MSTR.LOGIN_NAME = BOM_HDR.APPROVED_BY   where  BOM_HDR.BOM_ID =" + iBOMId + " AND  USER_MSTR.USERDISABLED =0";

                            break;
                        case Shared.Enumerators.BOM_Actions.release:
                            sSubject = "BOM (" + sPARTNO + ") Released";
                            if (iVariant == 0)
                            {
                                if (sAlternate == "0")
                                {
                                    sMessage = sPARTNO + "  with  BOM Usage " + sBOMUsage + "  has been  released. \r\nReleased by " + LoginName + " \r\nReleased   on " + Convert.ToDateTime(sServerDate).ToString("dd-MMM-yyy HH:mm");
                                    sMessage = CAccessGateway.CompileSQL(sMessage);
                                }
                                else
                                {
                                    sMessage = sPARTNO + "  with Alternate No " + sAlternate + " and BOM Usage " + sBOMUsage + "  has been  released. Released by " + LoginName + "\r\nReleased   on " + Convert.ToDateTime(sServerDate).ToString("dd-MMM-yyy HH:mm");
                                    sMessage = CAccessGateway.CompileSQL(sMessage);
                                }
                            }
                            else
                            {
                                sMessage = sPARTNO + "  with Variant No " + sAlternate + " and BOM Usage " + sBOMUsage + " has been  released. \n Released by " + LoginName + "  \r\nReleased   on " + Convert.ToDateTime(sServerDate).ToString("dd-MMM-yyy HH:mm");
                                sMessage = CAccessGateway.CompileSQL(sMessage);

                            }
                            sMailSQL = "*,select '' as _W_SEARCH_RESULT_ID,1 as _W_SEARCH_RESULT_SEL,BOM_HDR.CREATED_BY as  LOGIN_NAME,'Created' as ACTION,1 as IS_MANDATORY,USER_NAME,EXT_MAIL_ID ,N'" + CAccessGateway.CompileSQL(sSubject) + "' as SUBJECT,N'" + sMessage + " ' as MESSAGE  from BOM_HDR  inner join  USER_MSTR on  USER_MSTR.LOGIN_NAME = BOM_HDR.CREATED_BY   where  BOM_HDR.BOM_ID =" + iBOMId + "  AND USER_MSTR.USERDISABLED =0";

                            sMailSQL = sMailSQL + " union  select '' as _W_SEARCH_RESULT_ID,1 as _W_SEARCH_RESULT_SEL,BOM_HDR.LAST_EDITED_BY as  LOGIN_NAME,'Edited' as ACTION,1 as IS_MANDATORY,USER_NAME,EXT_MAIL_ID,N'" + CAccessGateway.CompileSQL(sSubject) + "' as SUBJECT,N'" + sMessage + " ' as MESSAGE  from BOM_HDR  inner join  USER_MSTR on  USER_MSTR.LOGIN_NAME = BOM_HDR.LAST_EDITED_BY   where  BOM_HDR.BOM_ID =" + iBOMId + " AND  USER_MSTR.USERDISABLED =0";

                            sMailSQL = sMailSQL + " union  select '' as _W_SEARCH_RESULT_ID, 1 as _W_SEARCH_RESULT_SEL,BOM_HDR.APPROVED_BY as  LOGIN_NAME,'Completed' as ACTION,1 as IS_MANDATORY,USER_NAME,EXT_MAIL_ID,N'" + CAccessGateway.CompileSQL(sSubject) + "' as SUBJECT,N'" + sMessage + " ' as MESSAGE   from BOM_HDR  inner join  USER_MSTR on  USER_MSTR.LOGIN_NAME = BOM_HDR.APPROVED_BY   where  BOM_HDR.BOM_ID =" + iBOMId + " AND  USER_MSTR.USERDISABLED =0";

                            // Adds the user stored in REJECTED_BY, labelled 'Rejected'. When that
                            // column is empty or names a disabled user, the join drops this part
                            // of the UNION.
                            sMailSQL = sMailSQL + " union  select '' as _W_SEARCH_RESULT_ID, 1 as _W_SEARCH_RESULT_SEL,BOM_HDR.REJECTED_BY as  LOGIN_NAME,'Rejected' as ACTION,1 as IS_MANDATORY,USER_NAME,EXT_MAIL_ID,N'" + CAccessGateway.CompileSQL(sSubject) + "' as SUBJECT,N'" + sMessage + " ' as MESSAGE   from BOM_HDR  inner join  USER_MSTR on  USER_MSTR.LOGIN_NAME = BOM_HDR.REJECTED_BY   where  BOM_HDR.BOM_ID =" + iBOMId + " AND  USER_MSTR.USERDISABLED =0";

                            break;
                        case Shared.Enumerators.BOM_Actions.revise:
                            sSubject = "BOM (" + sPARTNO + ") Revised";

                            if (iVariant == 0)
                            {
                                // The revise text also appends sRejectReason, the header's
                                // COMMENT_ON_COMPLETE value read at the start.
                                sMessage = sPARTNO + "  with Alternate No " + sAlternate + " and BOM Usage " + sBOMUsage + "  has been  released. \r\nRevised by " + LoginName + "  \r\nRevised   on " + Convert.ToDateTime(sServerDate).ToString("dd-MMM-yyy HH:mm") + "  \r\nReason: " + sRejectReason;
                            }
                            else
                            {
                                sMessage = sPARTNO + "  with Variant No " + sAlternate + " and BOM Usage " + sBOMUsage + "  has been  released.   \r\nRevised by " + LoginName + "  \r\nRevised   on " + Convert.ToDateTime(sServerDate).ToString("dd-MMM-yyy HH:mm") + "  \r\nReason: " + sRejectReason;
                            }
                            sMessage = CAccessGateway.CompileSQL(sMessage);

                            sMailSQL = "*,select '' as _W_SEARCH_RESULT_ID,1 as _W_SEARCH_RESULT_SEL,BOM_HDR.CREATED_BY as  LOGIN_NAME,'Created' as ACTION,1 as IS_MANDATORY,USER_NAME,EXT_MAIL_ID ,N'" + CAccessGateway.CompileSQL(sSubject) + "' as SUBJECT,N'" + sMessage + " ' as MESSAGE  from BOM_HDR  inner join  USER_MSTR on  USER_MSTR.LOGIN_NAME = BOM_HDR.CREATED_BY   where  BOM_HDR.BOM_ID =" + iBOMId + "  AND USER_MSTR.USERDISABLED =0";

                            sMailSQL = sMailSQL + " union  select '' as _W_SEARCH_RESULT_ID,1 as _W_SEARCH_RESULT_SEL,BOM_HDR.LAST_EDITED_BY as  LOGIN_NAME,'Edited' as ACTION,1 as IS_MANDATORY,USER_NAME,EXT_MAIL_ID,N'" + CAccessGateway.CompileSQL(sSubject) + "' as SUBJECT,N'" + sMessage + " ' as MESSAGE  from BOM_HDR  inner join  USER_MSTR on  USER_MSTR.LOGIN_NAME = BOM_HDR.LAST_EDITED_BY   where  BOM_HDR.BOM_ID =" + iBOMId + " AND  USER_MSTR.USERDISABLED =0";

                            sMailSQL = sMailSQL + " union  select '' as _W_SEARCH_RESULT_ID, 1 as _W_SEARCH_RESULT_SEL,BOM_HDR.APPROVED_BY as  LOGIN_NAME,'Completed' as ACTION,1 as IS_MANDATORY,USER_NAME,EXT_MAIL_ID,N'" + CAccessGateway.CompileSQL(sSubject) + "' as SUBJECT,N'" + sMessage + " ' as MESSAGE   from BOM_HDR  inner join  USER_MSTR on  USER_MSTR.LOGIN_NAME = BOM_HDR.APPROVED_BY   where  BOM_HDR.BOM_ID =" + iBOMId + " AND  USER_MSTR.USERDISABLED =0";
                            // Adds the user stored in RELEASED_BY, labelled 'Released'. The revise
                            // UPDATE above does not change RELEASED_BY.
                            sMailSQL = sMailSQL + " union  select '' as _W_SEARCH_RESULT_ID, 1 as _W_SEARCH_RESULT_SEL,BOM_HDR.RELEASED_BY as  LOGIN_NAME,'Released' as ACTION,1 as IS_MANDATORY,USER_NAME,EXT_MAIL_ID,N'" + CAccessGateway.CompileSQL(sSubject) + "' as SUBJECT,N'" + sMessage + " ' as MESSAGE   from BOM_HDR  inner join  USER_MSTR on  USER_MSTR.LOGIN_NAME = BOM_HDR.RELEASED_BY   where  BOM_HDR.BOM_ID =" + iBOMId + " AND  USER_MSTR.USERDISABLED =0";



                            break;
                    }

                    // Runs the recipient query only when one was built, replacing
                    // roDsSelectedUsers with a new DataSet. Any gateway error text lands in
                    // ChangeStatusMsg, but the finally block then overwrites it with the success
                    // message.
                    if (sMailSQL != "")
                    {
                        string[] sSQLArray = new string[1];
                        sSQLArray[0] = sMailSQL;
                        roDsSelectedUsers = new DataSet();
                        if (oTools != null)
                        {
                            oTools.GetData(oTools.Native, sSQLArray, ref roDsSelectedUsers, ref ChangeStatusMsg);
                        }
                        else
                        {
                            CAccessGateway.GetData(sSQLArray, ref roDsSelectedUsers, ref ChangeStatusMsg);
                        }
                    }
                }
                // Reached only when every step above finished without throwing.
                iRet = 1;
            }
            catch (Exception exp)
            {
                // The return value is fixed here, but the finally block still runs afterwards and
                // may rewrite ChangeStatusMsg.
                ChangeStatusMsg = exp.Message;
                return iRet;
            }
            finally
            {
                // Rewrites the ref message on every path through the try. For example, a failed
                // reject yields "Failed to  reject  .   " followed by the caught message, while
                // success yields "BOM  " + ProdSte + "  Successfully.   ".
                if (iRet == 1)
                {
                    ChangeStatusMsg = "BOM  " + ProdSte + "  Successfully.   ";

                }
                else if (iRet == -1)
                {
                    ChangeStatusMsg = "Failed to  " + sActions.ToString() + "  .   " + ChangeStatusMsg;
                }
            }
            return iRet;
        }



        /// <summary>
        /// Marks a BOM item as deleted
        /// </summary>
        public CEnum.ReturnCodes DeleteBomItem(int viItemID, ref string rsErr)
        {
            // Returns Error without touching rsErr when the id is not positive or the gateway does
            // not report success.
            string[] sRetArray = new string[1];
            CEnum.ReturnCodes oReturnCode = CEnum.ReturnCodes.Error;
            try
            {
                if (viItemID > 0)
                {
                    ssql = new string[1];

                    // Soft delete: the row is flagged rather than removed. It is stamped with the
                    // owning header's INT_REV_NO, found by joining BOM_HDR through the item's own
                    // BOM_ID; TOP 1 keeps the subquery to a single value.
                    ssql[0] = "UPDATE BOM_DTL SET IS_DELETED = 1,PARENT_BOM_INT_REV_NO =  (SELECT TOP 1 INT_REV_NO FROM BOM_HDR BH  INNER JOIN BOM_DTL BD ON BH.BOM_ID=BD.BOM_ID  WHERE ITEM_ID=" + viItemID + ") WHERE ITEM_ID=" + viItemID;

                    if (CAccessGateway.ExecuteSQL(ssql, ref sRetArray, ref rsErr) == CEnum.ReturnCodes.Success)
                    {
                        oReturnCode = CEnum.ReturnCodes.Success;
                    }
                }
            }
            catch (Exception exp)
            {
                rsErr = exp.Message;
            }
            return oReturnCode;
        }
        /// <summary>
        /// Permanent Deletion
        /// </summary>
        public CEnum.ReturnCodes PermanentDeletion_BomItem(int viItemID, ref string rsErr)
        {
            string[] sRetArray = new string[1];
            CEnum.ReturnCodes oReturnCode = CEnum.ReturnCodes.Error;
            try
            {
                if (viItemID > 0)
                {
                    ssql = new string[1];

                    ssql[0] = "DELETE FROM BOM_DTL WHERE ITEM_ID=" + viItemID;

                    // Removes the detail row outright. A non-positive id skips the statement and
                    // returns Error.
                    if (CAccessGateway.ExecuteSQL(ssql, ref sRetArray, ref rsErr) == CEnum.ReturnCodes.Success)
                    {
                        oReturnCode = CEnum.ReturnCodes.Success;
                    }
                }
            }
            catch (Exception exp)
            {
                rsErr = exp.Message;
            }
            return oReturnCode;
        }
        /// <summary>
        /// Revoke BOM Item
        /// </summary>
        public CEnum.ReturnCodes RevokeBomItem(int viItemID, ref string rsErr)
        {
            string[] sRetArray = new string[1];
            CEnum.ReturnCodes oReturnCode = CEnum.ReturnCodes.Error;
            try
            {
                if (viItemID > 0)
                {
                    ssql = new string[1];

                    // Reverses DeleteBomItem by clearing IS_DELETED only. The
                    // PARENT_BOM_INT_REV_NO stamped at deletion stays on the row.
                    ssql[0] = "UPDATE BOM_DTL SET IS_DELETED = 0 WHERE ITEM_ID=" + viItemID;

                    if (CAccessGateway.ExecuteSQL(ssql, ref sRetArray, ref rsErr) == CEnum.ReturnCodes.Success)
                    {
                        oReturnCode = CEnum.ReturnCodes.Success;
                    }
                }
            }
            catch (Exception exp)
            {
                rsErr = exp.Message;
            }
            return oReturnCode;
        }
        #endregion
        #region Edit New BOM
        /// <summary>
        /// Updates one existing header from row 0 of oDsBOM through the oTools instance. It returns
        /// that gateway's result code, or 0 when the dataset has no rows. EditMsg reports success
        /// only when the first statement result is a positive count.
        /// </summary>
        public int EditHdr(ref DataSet oDsBOM, ref string EditMsg)
        {
            bool bIsInsert = false;
            string sServerDate = string.Empty;
            string sValid = string.Empty;
            string[] sRetArray = new string[1];

            ssql = new string[1];

            try
            {
                iRet = 0;
                if (oDsBOM != null && oDsBOM.Tables.Count > 0 && oDsBOM.Tables[0].Rows.Count > 0)
                {
                    sErr = "";

                    if (iRet < 0)
                    {
                        throw new Exception(sErr);
                    }
                    if (!bIsInsert)
                    {
                        // An empty VALID_FROM is written as SQL null; otherwise it is reformatted
                        // like the other timestamps.
                        sValid = oDsBOM.Tables[0].Rows[0]["VALID_FROM"].ToString();

                        // This path calls oTools directly, so a null oTools throws inside the try
                        // and its message ends up in EditMsg.
                        iRet = oTools.GetDate(ref sServerDate, ref sErr);

                        // ToShortDateString drops the time part, so LAST_EDITED_ON is written with
                        // 00:00 as its hour and minute.
                        sServerDate = Convert.ToDateTime(sServerDate.ToString()).ToShortDateString();
                        // Numeric columns go through ToSqlNumber, so an empty or DBNull QTY
                        // becomes null. Text columns go through CompileSQL before being wrapped in
                        // N'' literals.
                        ssql[0] = "update  BOM_HDR set PARENT_PART_ID =" + ToSqlNumber(oDsBOM.Tables[0].Rows[0]["PARENT_PART_ID"]) + ",BOM_USAGE_ID= " + ToSqlNumber(oDsBOM.Tables[0].Rows[0]["BOM_USAGE_ID"]) + ",BOM_ALT =N'" + CAccessGateway.CompileSQL(oDsBOM.Tables[0].Rows[0]["BOM_ALT"].ToString()) + "',STD_BOM_ID=" + ToSqlNumber(oDsBOM.Tables[0].Rows[0]["STD_BOM_ID"]) + ",REV_SERIES_ID= " + ToSqlNumber(oDsBOM.Tables[0].Rows[0]["REV_SERIES_ID"]) + ",QTY=" + ToSqlNumber(oDsBOM.Tables[0].Rows[0]["QTY"]) + ",REMARKS =N'" + CAccessGateway.CompileSQL(oDsBOM.Tables[0].Rows[0]["REMARKS"].ToString()) + "',VALID_FROM=" + (sValid == "" ? "null" : "N'" + Convert.ToDateTime(sValid).ToString("yyyy/MM/dd HH:mm", System.Globalization.CultureInfo.CreateSpecificCulture("en-US")) + "'") + ",LAST_EDITED_BY=N'" + CAccessGateway.CompileSQL(oTools.LoginName) + "',LAST_EDITED_ON=" + (sServerDate == "" ? "null" : "N'" + Convert.ToDateTime(sServerDate).ToString("yyyy/MM/dd HH:mm", System.Globalization.CultureInfo.CreateSpecificCulture("en-US")) + "'") + " where BOM_ID =" + ToSqlNumber(oDsBOM.Tables[0].Rows[0]["BOM_ID"]) + "";
                        iRet = oTools.ExecuteSQL(oTools.Native, ssql, ref sRetArray, ref sErr);

                        // A negative gateway result aborts with its error text, which the catch
                        // copies into EditMsg.
                        if (iRet < 0)
                        {
                            throw new Exception(sErr);

                        }

                    }

                }
            }
            catch (Exception exp)
            {
                EditMsg = exp.Message;
                return iRet;
            }
            // When the dataset had no rows, sRetArray[0] is still null and Convert.ToInt32(null)
            // gives 0. In that case the failure text is set and 0 is returned.
            if (Convert.ToInt32(sRetArray[0]) > 0)
            {
                EditMsg = "BOM Edited Successfully.  ";
            }
            if (Convert.ToInt32(sRetArray[0]) == 0)
            {
                EditMsg = "Failed to Edit BOM." + sErr;

            }
            return iRet;
        }

        /// <summary>
        /// Renders a cell as a SQL numeric literal. Null, DBNull, blank text and the word "null"
        /// (in any case) become the keyword null.
        /// </summary>
        private static string ToSqlNumber(object value)
        {
            if (value == null || value == DBNull.Value)
            {
                return "null";
            }
            string sValue = Convert.ToString(value, CultureInfo.InvariantCulture).Trim();
            if (sValue.Length == 0 || string.Equals(sValue, "null", StringComparison.OrdinalIgnoreCase))
            {
                return "null";
            }
            decimal dValue;
            // Invariant parsing is tried first, then the current culture as a fallback. Under a
            // culture that uses a comma for decimals, "1,5" fails the invariant parse, since Float
            // allows no group separators, then parses as 1.5 and is written as "1.5". Exponents
            // are accepted, so "1e3" becomes "1000".
            if (!decimal.TryParse(sValue, NumberStyles.Float, CultureInfo.InvariantCulture, out dValue)
                && !decimal.TryParse(sValue, NumberStyles.Float, CultureInfo.CurrentCulture, out dValue))
            {
                // Text that parses under neither culture throws, which aborts EditHdr through its
                // catch.
                throw new FormatException("Invalid numeric value: " + sValue);
            }
            // Decimal keeps the parsed scale, so a stored 12.50 is written as "12.50" with a dot
            // whatever the current culture.
            return dValue.ToString(CultureInfo.InvariantCulture);
        }
        #endregion
    }


}
