/*
 * Checks whether a Doc, BOM or Part is tied to an open change notice (a DCN_MST row with a CR_ID),
 * decides from the CONFIG_CR settings whether that CN may be released together with the object,
 * and then releases it. ValidateCN_Rel builds nine queries around one DCN_ID subquery and sends
 * them in a single GetData call. It walks the resulting tables by index and calls CNHasWorkFlow to
 * learn whether the CN has a workflow run. Its ref outputs (run id, CN ref no, CN id) are the same
 * values ReleaseCN takes as inputs. ReleaseCN closes the open workflow rows and marks the CN
 * released in one ExecuteSQL call. Both public methods rely on the Tools instance set in the
 * constructor for the date, the login name, query execution and error logging.
 */
using System;
using System.Collections;
using System.Data;
using System.Text;
using System.Windows.Forms;

using Shared;
using WMsg;

namespace WBizLogics
{
    /// <summary>
    /// This class is used to do all validation managements and transaction managements
    /// </summary>
    public class cCommon
    {
        /// <summary>
        /// Set only by the constructor; every method that reaches a query uses it for GetDate,
        /// LoginName, CompileSQL, GetData, ExecuteSQL, GetMessage and ErrorLog.
        /// </summary>
        private Tools oTools = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public cCommon(ref Tools roTools)
        {
            // Nothing else assigns the field, so whatever the caller passes here is what every
            // later query runs through.
            oTools = roTools;
        }
        #region "Release with CN"

        /// <summary>
        /// To close the open workflow run of the CN and mark the CN as released.
        /// </summary>
        /// <param name="sDCN_REF_NO">DCN Ref. no</param>
        /// <param name="iDCN_ID">DCN ID</param>
        /// <param name="iRunID">Run ID</param>
        /// <param name="rsErr">Err Msg</param>
        /// <returns>-1 : User defined Error,1 : No Error</returns>
        public int ReleaseCN(string sDCN_REF_NO, int iDCN_ID, int iRunID, ref string rsErr)
        {

            // Any exception, including one thrown inside oTools, ends in the catch below: its
            // message goes into rsErr and the method returns Error.
            try
            {
                // Statements are added in the order they must run; the DCN_MST update is always
                // the last entry.
                ArrayList mySQLs = new ArrayList();

                StringBuilder sbSQLs = new StringBuilder();
                int iRetVal = -1;
                string sDate = string.Empty;

                // An id below 1 means there is no CN to release (ValidateCN_Rel sets 0 in that
                // case), so the method returns 1, the value the summary documents as no error,
                // without touching the database; for example iDCN_ID = 0 returns here at once.
                if (iDCN_ID < 1) return 1;

                // A blank ref no also skips every statement and still ends as success;
                // ValidateCN_Rel blanks the ref no for the NO_ACTION relation type, so that case
                // releases nothing.
                if (sDCN_REF_NO.Trim() != string.Empty)
                {
                    // The return code of GetDate is not checked; sDate is stamped into every
                    // statement below.
                    oTools.GetDate(ref sDate, ref rsErr);
                    // Workflow rows are touched only when a positive run id was found;
                    // ValidateCN_Rel leaves -1 when the CN has no workflow run.
                    if (iRunID > 0)
                    {
                        // The first statement force-closes, with status 2, the pending (STATUS 0)
                        // routing rows of this run that were sent to anyone other than the current
                        // login, and records that login in the comment.
                        sbSQLs = new StringBuilder();
                        sbSQLs.Append("update WF_RUN_ROUTING_HISTORY ");
                        sbSQLs.Append("set STATUS = 2");
                        // The login name goes through CompileSQL before it is embedded; the N
                        // prefix makes the literal a Unicode string for SQL Server.
                        sbSQLs.Append(",ROUTING_COMMENTS = N'Force closed by " + oTools.CompileSQL(oTools.LoginName) + " while completing the object.'");
                        sbSQLs.Append(",LAST_EDITED_BY =N'" + oTools.CompileSQL(oTools.LoginName) + "'");
                        sbSQLs.Append(",LAST_EDITED_ON=N'" + sDate + "'");
                        sbSQLs.Append(" where STATUS=0");
                        sbSQLs.Append(" and RUN_ID=");
                        sbSQLs.Append(iRunID);
                        sbSQLs.Append(" and SENT_TO <>'" + oTools.CompileSQL(oTools.LoginName) + "'");
                        mySQLs.Add(sbSQLs.ToString());

                        // The second statement completes, with status 1, the pending rows sent to
                        // the current login; because SENT_TO is split with <> and =, the two
                        // statements never touch the same row.
                        sbSQLs = new StringBuilder();
                        sbSQLs.Append("update WF_RUN_ROUTING_HISTORY ");
                        sbSQLs.Append("set STATUS = 1");
                        sbSQLs.Append(",ROUTING_COMMENTS = 'Work flow completed.'");
                        sbSQLs.Append(",LAST_EDITED_BY =N'" + oTools.CompileSQL(oTools.LoginName) + "'");
                        sbSQLs.Append(",LAST_EDITED_ON=N'" + sDate + "'");
                        sbSQLs.Append(" where STATUS=0");
                        sbSQLs.Append(" and RUN_ID=");
                        sbSQLs.Append(iRunID);
                        sbSQLs.Append(" and SENT_TO =N'" + oTools.CompileSQL(oTools.LoginName) + "'");
                        mySQLs.Add(sbSQLs.ToString());


                        // Every stage of the run still at status 0 is closed and stamped with
                        // CLOSED_ON.
                        sbSQLs = new StringBuilder();
                        sbSQLs.Append("update WF_RUN_STAGE_STATUS");
                        sbSQLs.Append(" set STATUS = 1");
                        sbSQLs.Append(",CLOSED_ON =N'" + sDate + "'");
                        sbSQLs.Append(" where STATUS = 0");
                        sbSQLs.Append(" and RUN_ID = " + iRunID);
                        mySQLs.Add(sbSQLs.ToString());

                        // The run itself moves to status 1 only if it is still at 0, so running
                        // the batch again leaves an already closed run unchanged.
                        sbSQLs = new StringBuilder();
                        sbSQLs.Append("update WF_RUN");
                        sbSQLs.Append(" set STATUS = 1");
                        sbSQLs.Append(",LAST_EDITED_BY =N'" + oTools.CompileSQL(oTools.LoginName) + "'");
                        sbSQLs.Append(",LAST_EDITED_ON=N'" + sDate + "'");
                        sbSQLs.Append(" WHERE RUN_ID = " + iRunID);
                        sbSQLs.Append(" and STATUS = 0");
                        mySQLs.Add(sbSQLs.ToString());
                    }

                    // This statement is added whether or not the run id was positive: it sets the
                    // CN to Released and records the current login and date as the approver.
                    sbSQLs = new StringBuilder();
                    sbSQLs.Append("UPDATE DCN_MST SET STATUS = " + (int)cCNFilters.DCNStatus.Released);
                    sbSQLs.Append(",APPROVED_BY = N'" + oTools.CompileSQL(oTools.LoginName) + "'");
                    sbSQLs.Append(",APPROVED_ON=N'" + sDate + "'");
                    sbSQLs.Append("  WHERE DCN_ID = " + iDCN_ID);
                    mySQLs.Add(sbSQLs.ToString());

                    // The list is copied to an array because ExecuteSQL takes string arrays;
                    // sOutValues is sized to match the statements and is not read afterwards.
                    string[] sSqls = new string[mySQLs.Count];
                    string[] sOutValues = new string[mySQLs.Count];
                    mySQLs.CopyTo(sSqls);
                    mySQLs.Clear();
                    rsErr = string.Empty;

                    // rsErr was cleared just above; on failure its content is replaced by message
                    // M_5838 followed by the CN ref no and a closing parenthesis.
                    iRetVal = oTools.ExecuteSQL(oTools.Native, sSqls, ref sOutValues, ref rsErr);
                    if (iRetVal != (int)CEnum.ReturnCodes.Success)
                    {
                        rsErr = MsgManager.GetMessage("M_5838") + sDCN_REF_NO + ")";
                        return (int)CEnum.ReturnCodes.Error;

                    }
                }


                // On success rsErr is always returned empty.
                rsErr = string.Empty;

                return (int)CEnum.ReturnCodes.Success;
            }
            catch (Exception exp)
            {
                rsErr = exp.Message;
                try
                {
                    // A failure while logging is swallowed, so rsErr still holds the original
                    // exception message.
                    oTools.ErrorLog(exp.ToString(), exp.Message, "", "cWorkFlows", "Workflow");
                }
                catch
                {
                }
                return (int)CEnum.ReturnCodes.Error;
            }
        }
        /// <summary>
        /// To Validate whether there exists any checked in CN related to the particular object.
        /// If there exists a CN, then check whether DCN checklist/attachments are mandatory.
        /// </summary>
        /// <param name="iObjId">Object ID</param>
        /// <param name="iObjType">Object type</param>
        /// <param name="iRunID">Run ID</param>
        /// <param name="sDCN_REF_NO">DCN Ref. no</param>
        /// <param name="iDCN_ID">DCN ID</param>
        /// <param name="oDt">Datatable containing List if object to be part of Attachment</param>
        /// <param name="rsErr">Err Msg</param>
        /// <returns>-1 : User defined Error,1 : No Error</returns>
        public int ValidateCN_Rel(int iObjId, int iObjType, ref int iRunID, ref string sDCN_REF_NO, ref int iDCN_ID, DataTable oDt, ref string rsErr)
        {

            // Any exception is caught below, logged, and turned into Error with its message in
            // rsErr.
            try
            {
                int iRetVal = (int)CEnum.ReturnCodes.Error;
                bool bHasWF = false;
                DataSet dsRet = new DataSet();
                StringBuilder sbInnerSQL = new StringBuilder();
                StringBuilder sbSQLs = new StringBuilder();
                StringBuilder sbAssDoc = new StringBuilder();

                // The code treats dsRet.Tables[n] as the result of sSqls[n], so the position of
                // each query in this nine-slot array must match the table index read later.
                string[] sSqls = new string[9];
                int iCN_REL_TYPE = -1;
                int iIsDCN_AT_needed = -1;
                int iIsWorkFlowActive = -1;
                // The outputs are reset first, so every early return leaves them either at these
                // values or at the ones set just before that return.
                iRunID = -1;
                iDCN_ID = -1;
                sDCN_REF_NO = string.Empty;
                // For each of the three object types, sbInnerSQL becomes a parenthesised subquery
                // that returns the DCN_ID linking the object at its current internal revision
                // (REVISION_NO = INT_REV_NO) to a CN with a CR_ID. sbSQLs becomes the main query
                // returning that CN's ref no, id, status and checklist status.
                if (iObjType == Convert.ToInt32(cCNFilters.enmObject.Doc))
                {
                    sbInnerSQL.Append("(SELECT DO.DCN_ID FROM DCN_OBJECTS DO ");
                    sbInnerSQL.Append(" INNER JOIN DOC_INFO DI ON DO.OBJECT_ID=DI.IDOC_ID AND DO.REVISION_NO=DI.INT_REV_NO ");
                    sbInnerSQL.Append(" INNER JOIN DCN_MST DM ON DO.DCN_ID=DM.DCN_ID AND DM.CR_ID IS NOT NULL ");
                    sbInnerSQL.Append(" WHERE DO.OBJECT_TYPE= ");
                    sbInnerSQL.Append(Convert.ToInt32(cCNFilters.enmObject.Doc));
                    sbInnerSQL.Append(" AND OBJECT_ID=");
                    sbInnerSQL.Append(iObjId + ")");

                    sbSQLs.Append("*,SELECT DM.DCN_REF_NO,DM.DCN_ID,DM.STATUS,CTH.STATUS as CL_STAT  FROM DCN_OBJECTS DO ");
                    sbSQLs.Append(" INNER JOIN DOC_INFO DI ON DO.OBJECT_ID=DI.IDOC_ID  AND DO.REVISION_NO=DI.INT_REV_NO ");
                    sbSQLs.Append(" INNER JOIN DCN_MST DM ON DO.DCN_ID=DM.DCN_ID AND DM.CR_ID IS NOT NULL ");
                    // The left join keeps CNs with no checklist; for them CL_STAT comes back as
                    // DBNull.
                    sbSQLs.Append(" LEFT OUTER JOIN CHKL_TRN_HDR CTH ON DM.CHECKLIST_ID=CTH.CHKL_TRN_ID ");
                    sbSQLs.Append(" WHERE DO.OBJECT_TYPE= ");
                    sbSQLs.Append(Convert.ToInt32(cCNFilters.enmObject.Doc));
                    sbSQLs.Append(" AND OBJECT_ID=");
                    sbSQLs.Append((iObjId));


                }
                else if (iObjType == Convert.ToInt32(cCNFilters.enmObject.BOM))
                {
                    sbInnerSQL.Append("( SELECT DO.DCN_ID FROM DCN_OBJECTS DO ");
                    sbInnerSQL.Append(" INNER JOIN BOM_HDR BH ON DO.OBJECT_ID=BH.BOM_ID  AND DO.REVISION_NO=BH.INT_REV_NO  ");
                    sbInnerSQL.Append(" INNER JOIN DCN_MST DM ON DO.DCN_ID=DM.DCN_ID AND DM.CR_ID IS NOT NULL ");
                    sbInnerSQL.Append(" WHERE DO.OBJECT_TYPE= ");
                    sbInnerSQL.Append(Convert.ToInt32(cCNFilters.enmObject.BOM));
                    sbInnerSQL.Append(" AND OBJECT_ID= ");
                    sbInnerSQL.Append(iObjId + ")");

                    sbSQLs.Append("*,SELECT DM.DCN_REF_NO,DM.DCN_ID,DM.STATUS,CTH.STATUS as CL_STAT FROM DCN_OBJECTS DO ");
                    sbSQLs.Append(" INNER JOIN BOM_HDR BH ON DO.OBJECT_ID=BH.BOM_ID AND DO.REVISION_NO=BH.INT_REV_NO  ");
                    sbSQLs.Append(" INNER JOIN DCN_MST DM ON DO.DCN_ID=DM.DCN_ID AND DM.CR_ID IS NOT NULL ");
                    sbSQLs.Append(" LEFT OUTER JOIN CHKL_TRN_HDR CTH ON DM.CHECKLIST_ID=CTH.CHKL_TRN_ID ");
                    sbSQLs.Append(" WHERE DO.OBJECT_TYPE= ");
                    sbSQLs.Append(Convert.ToInt32(cCNFilters.enmObject.BOM));
                    sbSQLs.Append(" AND OBJECT_ID= ");
                    sbSQLs.Append((iObjId));

                }
                else if (iObjType == Convert.ToInt32(cCNFilters.enmObject.Part))
                {
                    sbInnerSQL.Append("( SELECT DO.DCN_ID FROM DCN_OBJECTS DO ");
                    sbInnerSQL.Append(" INNER JOIN PART_MASTER PM ON DO.OBJECT_ID=PM.PART_ID  AND DO.REVISION_NO=PM.INT_REV_NO  ");
                    sbInnerSQL.Append(" INNER JOIN DCN_MST DM ON DO.DCN_ID=DM.DCN_ID AND DM.CR_ID IS NOT NULL ");
                    sbInnerSQL.Append(" WHERE DO.OBJECT_TYPE= ");
                    sbInnerSQL.Append(Convert.ToInt32(cCNFilters.enmObject.Part));
                    sbInnerSQL.Append(" AND OBJECT_ID= ");
                    sbInnerSQL.Append(iObjId + ")");


                    sbSQLs.Append("*,SELECT DM.DCN_REF_NO,DM.DCN_ID,DM.STATUS,CTH.STATUS as CL_STAT FROM DCN_OBJECTS DO ");
                    sbSQLs.Append(" INNER JOIN PART_MASTER PM ON DO.OBJECT_ID=PM.PART_ID AND DO.REVISION_NO=PM.INT_REV_NO  ");
                    sbSQLs.Append(" INNER JOIN DCN_MST DM ON DO.DCN_ID=DM.DCN_ID AND DM.CR_ID IS NOT NULL ");
                    sbSQLs.Append(" LEFT OUTER JOIN CHKL_TRN_HDR CTH ON DM.CHECKLIST_ID=CTH.CHKL_TRN_ID ");
                    sbSQLs.Append(" WHERE DO.OBJECT_TYPE= ");
                    sbSQLs.Append(Convert.ToInt32(cCNFilters.enmObject.Part));
                    sbSQLs.Append(" AND OBJECT_ID= ");
                    sbSQLs.Append((iObjId));

                }

                sSqls = new string[9];
                sSqls[0] = sbSQLs.ToString();
                // Table 1 holds the release settings; only its first row is read, for the relation
                // type and the attachment-mandatory flag.
                sSqls[1] = "*,SELECT CN_REL_TYPE,CN_ATTACH_IS_MANDATORY  FROM CONFIG_CR ";
                // Table 2 is a UNION listing every object of the CN as Doc, BOM and Part rows with
                // a common shape (OBJ_STAT, OBJECT_NO, OBJECT_ID, OBJECT_TYPE). Docs with status 3
                // and BOMs or Parts with status 2 are left out, and a BOM takes its number from
                // its parent part.
                sSqls[2] = "*, SELECT DI.DOC_STATUS AS OBJ_STAT  ,DI.DOC_NO as OBJECT_NO,DO.OBJECT_ID,DO.OBJECT_TYPE  FROM DCN_OBJECTS DO "
                            + " INNER JOIN DOC_INFO DI ON DI.IDOC_ID=DO.OBJECT_ID " + " "
                            + "  and DI.DOC_STATUS<>" + 3
                            + " WHERE DCN_ID= " + sbInnerSQL.ToString()
                            + " AND OBJECT_TYPE= " + Convert.ToInt32(cCNFilters.enmObject.Doc)
                            + " UNION  SELECT BH.BOM_STATUS AS OBJ_STAT ,PM.PART_NO as OBJECT_NO,DO.OBJECT_ID,DO.OBJECT_TYPE  FROM DCN_OBJECTS DO "
                            + "  INNER JOIN BOM_HDR BH ON BH.BOM_ID=DO.OBJECT_ID " + " "
                            + "  AND BH.BOM_STATUS <> " + 2
                            + " INNER JOIN PART_MASTER PM ON PM.PART_ID=BH.PARENT_PART_ID  "
                            + "  WHERE DCN_ID= " + sbInnerSQL.ToString()
                            + " AND OBJECT_TYPE= " + Convert.ToInt32(cCNFilters.enmObject.BOM)
                            + " UNION  SELECT PM.PART_STATUS AS OBJ_STAT ,PM.PART_NO as OBJECT_NO,DO.OBJECT_ID,DO.OBJECT_TYPE  FROM DCN_OBJECTS DO "
                            + "  INNER JOIN PART_MASTER PM ON PM.PART_ID=DO.OBJECT_ID " + " "
                            + "  AND PM.PART_STATUS <> " + 2
                            + "  WHERE DCN_ID= " + sbInnerSQL.ToString()
                            + " AND OBJECT_TYPE= " + Convert.ToInt32(cCNFilters.enmObject.Part);
                // Table 3 counts the CN's request rows that are in Active request status; the
                // check on this count is labelled as the pending supersedes check.
                sSqls[3] = "*, select count(*) CNT from DCN_REQUEST_DET where REQUEST_STATUS =" + (int)cCNFilters.ObjectRequestStatus.Active + "  AND DCN_ID=" + sbInnerSQL.ToString();
                // Table 4 counts request rows with a status other than 1 for objects that have no
                // status-1 request row in the same CN.
                sSqls[4] = "*, select count(*) CNT from DCN_REQUEST_DET DR1 where DCN_ID = " + sbInnerSQL.ToString()
                            + " and REQUEST_STATUS <> " + 1
                            + " and OBJECT_ID not in (select distinct DR2.object_id from  DCN_REQUEST_DET DR2 "
                            + "where DR1.OBJECT_ID=DR2.OBJECT_ID and DR1.OBJECT_type=DR2.OBJECT_type "
                            + " and REQUEST_STATUS =" + 1 + " and DCN_ID =  " + sbInnerSQL.ToString() + ") ";


                // Table 5 lists the files associated with the CN, together with
                // FILE_INDEX.COUT_BY, which the checks below use to spot checked-out attachments.
                sSqls[5] = "*,SELECT DOC_ID_ASSO,FILE_INDEX.COUT_BY FROM DOC_INFO_ASSO "
                            + " INNER JOIN FILE_INDEX ON FILE_INDEX.FILE_ID = DOC_INFO_ASSO.FILE_ID WHERE ASSOCIATION_TYPE="
                            + (int)cCommonFilters.AssociationType.DCN + " AND LINK_OBJECT_ID=" + sbInnerSQL.ToString();
                // Table 6 counts stages of the CN's workflow that are the target of a pending
                // (STATUS 0) routing row and are not of stage type MST_DCN.
                sSqls[6] = "*,select COUNT(*) CNT from WF_STAGE_DET WSD " +
                                    "inner join WF_TEAM_MST WFT ON WFT.WF_ID=WSD.WF_ID " +
                                    "inner join WF_RUN WR ON WFT.WF_TEAM_ID=WR.WF_TEAM_ID AND WR.OBJECT_ID=" + sbInnerSQL.ToString() + " AND WR.OBJECT_TYPE='"
                                    + "DCN" + "' " +
                                    " WHERE STAGE_ID IN (SELECT SENT_TO_STAGE_ID FROM WF_RUN_ROUTING_HISTORY WRH WHERE WR.RUN_ID=WRH.RUN_ID  AND WRH.STATUS=0 ) "
                                    + "AND STAGE_TYPE<>" + (int)cCNFilters.StageType.MST_DCN + " ";
                // Table 7 gives the run id and the guided/unguided mode of the CN's workflow run.
                sSqls[7] = "*,select run_id,GUIDED_UNGUIDED from wf_run where object_type='"
                    + "DCN" +
                    "' and object_id=" + sbInnerSQL.ToString();
                // Table 8 counts CN objects that have no request row whose status differs from 2.
                sSqls[8] = "*,select count(*) from DCN_objects DR1 where dcn_id = " + sbInnerSQL.ToString()
                      + " and OBJECT_ID not in ( select distinct DR2.object_id from  DCN_REQUEST_DET DR2 "
                      + "where DR1.OBJECT_ID=DR2.OBJECT_ID " +
                      " and DR1.OBJECT_type=DR2.OBJECT_type "
                      + " and REQUEST_STATUS <>" + 2
                     + " and DCN_ID =" + sbInnerSQL.ToString() + ") ";

                // All nine queries go to the database in a single GetData call.
                iRetVal = oTools.GetData(oTools.Native, sSqls, ref dsRet, ref rsErr);
                // If the call fails or returns no tables, the caller gets M_5678 through
                // GetMessage and Error.
                if (!(iRetVal == (int)CEnum.ReturnCodes.Success && dsRet != null) || dsRet.Tables.Count < 1)
                {
                    rsErr = oTools.GetMessage(MsgManager.GetMessage("M_5678"), 2222453, true);
                    return (int)CEnum.ReturnCodes.Error;
                }

                // No row means the object is not in any CN with a CR_ID, which is success with no
                // CN; when several rows come back only the first is used.
                if (dsRet.Tables[0].Rows.Count == 0)
                {
                    iDCN_ID = 0;
                    sDCN_REF_NO = string.Empty;
                    return (int)CEnum.ReturnCodes.Success;
                }

                int iStatus = -1;
                // The default of 2 means a CN with no checklist row (CL_STAT null) passes the
                // checklist test in the WARN branch.
                int iCLStatus = 2;
                // If DCN_ID does not parse, TryParse leaves 0, and the check below then reports
                // success with no CN.
                int.TryParse(dsRet.Tables[0].Rows[0]["DCN_ID"].ToString(), out iDCN_ID);
                sDCN_REF_NO = dsRet.Tables[0].Rows[0]["DCN_REF_NO"].ToString();
                int.TryParse(dsRet.Tables[0].Rows[0]["STATUS"].ToString(), out iStatus);
                if (dsRet.Tables[0].Rows[0]["CL_STAT"] != DBNull.Value)
                {
                    int.TryParse(dsRet.Tables[0].Rows[0]["CL_STAT"].ToString(), out iCLStatus);
                }

                if (iDCN_ID < 1)
                {
                    iDCN_ID = 0;
                    sDCN_REF_NO = string.Empty;
                    return (int)CEnum.ReturnCodes.Success;
                }
                // A rejected or already released CN is treated as if there were none.
                if (iStatus == (int)cCNFilters.DCNStatus.Rejected || iStatus == (int)cCNFilters.DCNStatus.Released)
                {
                    sDCN_REF_NO = string.Empty;
                    iDCN_ID = 0;
                    return (int)CEnum.ReturnCodes.Success;
                }
                // Without a CONFIG_CR row the relation type is unknown, so the method returns an
                // error.
                if (dsRet.Tables[1].Rows.Count == 0)
                {
                    rsErr = oTools.GetMessage(MsgManager.GetMessage("M_6109"), 2222453, true);
                    return (int)CEnum.ReturnCodes.Error;
                }


                int.TryParse(dsRet.Tables[1].Rows[0]["CN_REL_TYPE"].ToString(), out iCN_REL_TYPE);
                int.TryParse(dsRet.Tables[1].Rows[0]["CN_ATTACH_IS_MANDATORY"].ToString(), out iIsDCN_AT_needed);

                // BLOCK refuses only while the CN is Active or InReview; any other status falls
                // through to the final return with iDCN_ID and the ref no still set and iRunID at
                // -1.
                if (iCN_REL_TYPE == (int)cCNFilters.CNRelType.BLOCK)
                {
                    if (iStatus == (int)cCNFilters.DCNStatus.Active || iStatus == (int)cCNFilters.DCNStatus.InReview)
                    {
                        rsErr = MsgManager.GetMessage("M_7491") + sDCN_REF_NO + ")";
                        return (int)CEnum.ReturnCodes.Error;
                    }

                }

                else if (iCN_REL_TYPE == (int)cCNFilters.CNRelType.WARN)
                {
                    // This check runs only when the CN covers more than one listed object. For a
                    // Doc with a non-empty oDt, any BOM or Part in the CN, or any Doc whose
                    // OBJECT_ID is missing from oDt's IDOC_ID column, returns success with no CN.
                    // For example, if the CN lists docs 10 and 11 and oDt holds only 10, the
                    // lookup for 11 finds nothing and iDCN_ID becomes 0. In every other case the
                    // method also returns with no CN.
                    if (dsRet.Tables[2].Rows.Count > 1)
                    {


                        if (iObjType == (int)cCNFilters.enmObject.Doc
                            && oDt != null && oDt.Rows.Count > 0)
                        {

                            DataRow[] drows = null;
                            drows = dsRet.Tables[2].Select("OBJECT_TYPE=" + (int)cCNFilters.enmObject.BOM);
                            if (drows != null && drows.Length != 0)
                            {
                                iDCN_ID = 0;
                                sDCN_REF_NO = string.Empty;
                                return (int)CEnum.ReturnCodes.Success;
                            }
                            drows = dsRet.Tables[2].Select("OBJECT_TYPE=" + (int)cCNFilters.enmObject.Part);
                            if (drows != null && drows.Length != 0)
                            {
                                iDCN_ID = 0;
                                sDCN_REF_NO = string.Empty;
                                return (int)CEnum.ReturnCodes.Success;
                            }
                            drows = null;
                            drows = dsRet.Tables[2].Select("OBJECT_TYPE=" + (int)cCNFilters.enmObject.Doc);
                            DataRow[] docRow = null;

                            if (drows.Length != 0)
                            {
                                foreach (DataRow drTemp in drows)
                                {
                                    docRow = oDt.Select("IDOC_ID=" + drTemp["OBJECT_ID"].ToString());
                                    if (docRow.Length == 0)
                                    {
                                        iDCN_ID = 0;
                                        sDCN_REF_NO = string.Empty;
                                        return (int)CEnum.ReturnCodes.Success;
                                    }
                                }
                            }
                        }
                        else
                        {
                            iDCN_ID = 0;
                            sDCN_REF_NO = string.Empty;
                            return (int)CEnum.ReturnCodes.Success;
                        }


                    }

                    // Any checklist status other than 2, including one parsed from a non-null
                    // CL_STAT, stops the release with M_7492.
                    if (iCLStatus != 2)
                    {
                        rsErr = MsgManager.GetMessage("M_7492") + sDCN_REF_NO + ")";
                        return (int)CEnum.ReturnCodes.Error;
                    }
                    if (dsRet.Tables[8].Rows.Count > 0
                        && dsRet.Tables[8].Rows[0][0] != DBNull.Value
                        && Convert.ToInt32(dsRet.Tables[8].Rows[0][0].ToString()) > 0
                        && iCN_REL_TYPE != (int)cCNFilters.CNRelType.WARN)
                    {
                        rsErr = MsgManager.GetMessage("M_5397") + sDCN_REF_NO + ")";
                        return (int)CEnum.ReturnCodes.Error;
                    }
                    /*Check for Pending supersedes*/
                    if (dsRet.Tables[3].Rows.Count > 0
                        && dsRet.Tables[3].Rows[0]["CNT"] != DBNull.Value
                        && Convert.ToInt32(dsRet.Tables[3].Rows[0]["CNT"].ToString()) > 0)
                    {
                        rsErr = MsgManager.GetMessage("M_6920") + sDCN_REF_NO + ")";
                        return (int)CEnum.ReturnCodes.Error;
                    }
                    // A positive count in table 4 stops the release with M_5396.
                    if (dsRet.Tables[4].Rows.Count > 0
                    && dsRet.Tables[4].Rows[0]["CNT"] != DBNull.Value
                    && Convert.ToInt32(dsRet.Tables[4].Rows[0]["CNT"].ToString()) > 0)
                    {
                        rsErr = MsgManager.GetMessage("M_5396") + sDCN_REF_NO + ")";
                        return (int)CEnum.ReturnCodes.Error;
                    }

                    // If any associated file has a non-null COUT_BY, the method returns a fixed
                    // English message that includes the CN ref no.
                    if (dsRet.Tables[5].Rows.Count > 0)
                    {
                        DataRow[] drAssoDocs = dsRet.Tables[5].Select("COUT_BY is not null");
                        if (drAssoDocs.Length != 0)
                        {
                            rsErr = "Related CN's attachment is in Check out status. (" + "CN Ref No : " + sDCN_REF_NO + ")";
                            return (int)CEnum.ReturnCodes.Error;
                        }
                    }

                    // When attachments are configured as mandatory, a CN with no associated file
                    // returns M_5514.
                    if (iIsDCN_AT_needed == (int)cCNFilters.CNAttachMand.YES)
                    {
                        if (dsRet.Tables[5].Rows.Count < 1)
                        {
                            rsErr = MsgManager.GetMessage("M_5514") + sDCN_REF_NO + ")";
                            return (int)CEnum.ReturnCodes.Error;
                        }

                    }

                    // The mandatory custom properties are checked on the CN itself. Only the
                    // M_6390 message is replaced with M_6391 plus the ref no; any other message
                    // from the check is passed through unchanged.
                    CCustomProperties oCustProp = new CCustomProperties(ref oTools);
                    if (oCustProp.CheckMandatoryCustomProperties(iDCN_ID, (int)cCNFilters.enmObject.DCN, ref rsErr) != (int)CEnum.ReturnCodes.Success)
                    {
                        if (rsErr == MsgManager.GetMessage("M_6390"))
                        {
                            rsErr = MsgManager.GetMessage("M_6391") + sDCN_REF_NO + ")";
                        }
                        return (int)CEnum.ReturnCodes.Error;
                    }

                    // This looks up WF_RUN by the CN id already resolved, while table 7 looks it
                    // up through the subquery; only bHasWF is used below.
                    iRetVal = CNHasWorkFlow(iDCN_ID, ref bHasWF, ref iIsWorkFlowActive, ref rsErr);
                    if (iRetVal == (int)CEnum.ReturnCodes.Error)
                    {
                        rsErr = MsgManager.GetMessage("M_6114") + sDCN_REF_NO + ")";
                        return (int)CEnum.ReturnCodes.Error;
                    }
                    // With a workflow, table 7 must give a positive run id. No row returns M_6111,
                    // and a run id below 1 (for example one that fails to parse and becomes 0)
                    // returns M_6112.
                    if (bHasWF)
                    {
                        int iMode = 0;
                        if (dsRet.Tables[7].Rows.Count > 0)
                        {
                            int.TryParse(dsRet.Tables[7].Rows[0]["RUN_ID"].ToString(), out iRunID);
                            int.TryParse(dsRet.Tables[7].Rows[0]["GUIDED_UNGUIDED"].ToString(), out iMode);
                            if (iRunID < 1)
                            {
                                rsErr = MsgManager.GetMessage("M_6112") + sDCN_REF_NO + ")";
                                return (int)CEnum.ReturnCodes.Error;
                            }
                        }
                        else
                        {
                            rsErr = MsgManager.GetMessage("M_6111") + sDCN_REF_NO + ")";
                            return (int)CEnum.ReturnCodes.Error;
                        }

                        // In guided mode, any pending stage other than the MST_DCN type (table 6
                        // count above 0) stops the release with M_6771.
                        if (iMode == (int)WBizLogics.cWorkFlows.enmWorkFlowModes.GUIDED)
                        {
                            if (dsRet.Tables[6].Rows.Count > 0
                                    && dsRet.Tables[6].Rows[0]["CNT"] != DBNull.Value
                                    && Convert.ToInt32(dsRet.Tables[6].Rows[0]["CNT"].ToString()) > 0)
                            {
                                rsErr = MsgManager.GetMessage("M_6771") + sDCN_REF_NO + ")";
                                return (int)CEnum.ReturnCodes.Error;
                            }
                        }


                    }
                    else
                    {
                        // -1 tells ReleaseCN to skip the workflow statements and update only
                        // DCN_MST.
                        iRunID = -1;
                    }

                }
                else if (iCN_REL_TYPE == (int)cCNFilters.CNRelType.NO_ACTION)
                {
                    // iDCN_ID stays set but the ref no is cleared, so ReleaseCN's blank ref no
                    // check makes it do nothing.
                    rsErr = string.Empty;
                    sDCN_REF_NO = string.Empty;
                    return (int)CEnum.ReturnCodes.Success;
                }

                // Reached with the CN id and ref no still set when every applicable check has
                // passed, or when the relation type matches none of the three handled values.
                return (int)CEnum.ReturnCodes.Success;
            }
            catch (Exception exp)
            {
                rsErr = exp.Message;
                try
                {
                    oTools.ErrorLog(exp.ToString(), exp.Message, "", "cWorkFlows", "Workflow");
                }
                catch
                {
                }
                return (int)CEnum.ReturnCodes.Error;
            }
        }
        /// <summary>
        /// To Check Whether the CN is having any WorkFLow attached
        /// </summary>
        /// <param name="iObjId">Object ID</param>
        /// <param name="bHasWF">bool whether there exists a wf</param>
        /// <param name="isNotActive">Status of the workflow run</param>
        /// <param name="rsErr">Err Msg</param>
        /// <returns></returns>
        private int CNHasWorkFlow(int iObjId, ref bool bHasWF, ref int isNotActive, ref string rsErr)
        {
            // The result starts as success and changes only on an invalid id, a failed query or an
            // exception.
            int iRetVal = (int)CEnum.ReturnCodes.Success;
            string[] sSQLs = new string[1];
            DataSet dsRet = new DataSet();
            // An id below 1 returns Error with message M_6565 without querying, and leaves bHasWF
            // and isNotActive as the caller passed them.
            if (iObjId < 1)
            {
                iRetVal = (int)CEnum.ReturnCodes.Error;
                rsErr = oTools.GetMessage(MsgManager.GetMessage("M_6565"), 2222404, true);
            }
            else
            {

                try
                {

                    // Only the first WF_RUN row for the CN is read when several exist.
                    sSQLs[0] = "*,select RUN_ID,STATUS from WF_RUN WHERE OBJECT_ID = " + iObjId.ToString() +
                        " and OBJECT_TYPE = '"
                    + "DCN" + "'";
                    iRetVal = oTools.GetData(oTools.Native, sSQLs, ref dsRet, ref rsErr);
                    // On a failed query the method returns Error and both flags stay unchanged.
                    if (!(iRetVal == (int)CEnum.ReturnCodes.Success && dsRet != null) || dsRet.Tables.Count < 1)
                    {
                        iRetVal = (int)CEnum.ReturnCodes.Error;
                    }
                    else if (dsRet.Tables[0].Rows.Count < 1)
                    {
                        // No run row means no workflow, and isNotActive is set to
                        // ActiveNotRunning.
                        bHasWF = false;
                        isNotActive = (int)CEnum.EnumWFStatus.ActiveNotRunning;
                    }
                    else
                    {
                        bHasWF = true;
                        // The STATUS text is trimmed and converted; if it is not numeric, Convert
                        // throws and the catch below returns Error.
                        isNotActive = Convert.ToInt32(dsRet.Tables[0].Rows[0]["STATUS"].ToString().Trim());
                    }


                }
                catch (Exception exp)
                {
                    // The exception is turned into Error with its message; a failure while logging
                    // is swallowed.
                    iRetVal = (int)CEnum.ReturnCodes.Error;
                    rsErr = exp.Message;
                    try
                    {
                        oTools.ErrorLog(exp.ToString(), exp.Message, "", "cWorkFlows", "Workflow");
                    }
                    catch
                    {
                    }
                }
            }
            return iRetVal;
        }
        #endregion

    }
}
