/*
 * Reads document-related data from the database through CAccessGateway.GetData, which each method
 * feeds an array of SQL strings and which returns its results in a DataSet passed by reference.
 * The two usage methods send eleven queries in one call, name the resulting tables by their
 * position, then rework the correspondence and transmittal tables in memory before reporting
 * success. The other methods fetch a single genealogy key, the property display list, release
 * details for a list of document ids, and a recursive chain of linked documents. The class holds
 * no fields, so calls share nothing but the database and can be made in any order. Each public
 * method catches its own exceptions and copies the message into the ref error string instead of
 * letting them escape.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.Windows.Forms;
using Shared;

namespace WBizLogics
{
    /// <summary>
    /// Holds no state of its own; each method builds its SQL, calls the gateway and shapes the
    /// result, so one instance can serve any number of calls.
    /// </summary>
    public class cDocument
    {
        #region Functions

        /// <summary>
        /// Collects every place a document is used into one DataSet of eleven named tables:
        /// projects, tasks, correspondence, parts, cross-references, BOMs, transmittals, MOMs,
        /// referencing documents, CRs and CNs. Only the cross-reference query is limited to
        /// iDocRevNo; the others match the document id across all its revisions. Returns Success
        /// only when the gateway succeeds, exactly eleven tables come back and the post-processing
        /// finishes without an uncaught exception; otherwise Error, with rsErr holding the
        /// gateway's or the exception's message.
        /// </summary>
        public CEnum.ReturnCodes GetUsageInformation(int iDocID, int iDocRevNo, ref DataSet roDsUsage, ref string rsErr)
        {
            // Stays Error on every path except the one that reaches the end of the table
            // post-processing.
            CEnum.ReturnCodes riRetCode = CEnum.ReturnCodes.Error;
            CEnum.ReturnCodes cRet = CEnum.ReturnCodes.Error;
            // One slot per result table; the index of each query decides which name its table gets
            // after the gateway call, so this array and the renaming block below must change
            // together.
            string[] strSql = new string[11];

            try
            {
                // Projects reached two ways: through the document's own DOC_INFO.ORDER_ID, and
                // through WBS tasks whose objects point at the document with LINK_TYPE 0 and
                // OBJECT_TYPE 0. UNION removes projects found both ways. The WHERE tests on
                // DOC_INFO and WBS_OBJECTS drop rows where those left joins find no match, so only
                // projects tied to the document come back.
                strSql[0] = "*," +
                    "SELECT DISTINCT ORDER_MASTER.ORDER_ID, ORDER_MASTER.ORDER_NO, ORDER_MASTER.ORDER_DESCRIPTION,'Project' as Project " +
                    "FROM ORDER_MASTER " +
                    "LEFT  JOIN ORDER_DOCUMENTS   " +
                    "ON ORDER_MASTER.ORDER_ID = ORDER_DOCUMENTS.ORDER_ID   " +
                    "LEFT JOIN DOC_INFO ON ORDER_MASTER.ORDER_ID=DOC_INFO.ORDER_ID " +
                    "WHERE DOC_INFO.IDOC_ID = " + iDocID +
                    " " +
                    "UNION " +
                    "SELECT DISTINCT OM.ORDER_ID, OM.ORDER_NO, OM.ORDER_DESCRIPTION,'Project' as Project  FROM WBS_DETAILS WD " +
                    "LEFT JOIN WBS_HEADER WH ON WD.WBS_ID=WH.WBS_ID " +
                    "LEFT JOIN WBS_OBJECTS WO ON WO.TASK_ID=WD.TASK_ID  AND WO.LINK_TYPE=0 AND WO.OBJECT_TYPE=0 " +
                    "LEFT JOIN ORDER_MASTER OM ON OM.ORDER_ID=WH.ORDER_ID WHERE WO.OBJECT_ID=" + iDocID;

                // Tasks whose WBS objects of type 0 point at the document; the INNER JOINs keep
                // only tasks whose WBS header leads to an order, and that order's ORDER_NO is
                // returned under the name WBS_REF_NO.
                strSql[1] = "*, " +
                    "SELECT DISTINCT WBS_DETAILS.STATUS, WBS_DETAILS.TASK_NAME,  WBS_OBJECTS.LINK_TYPE," +
                    "WBS_DETAILS.WBS_ID, WBS_OBJECTS.OBJECT_ID, WBS_DETAILS.TASK_ID," +
                    "ORDER_MASTER.ORDER_NO AS WBS_REF_NO,'Task' as Task " +
                    "FROM WBS_DETAILS INNER JOIN  " +
                    "WBS_OBJECTS ON WBS_DETAILS.TASK_ID = WBS_OBJECTS.TASK_ID  " +
                    "INNER JOIN WBS_HEADER ON  " +
                    "WBS_DETAILS.WBS_ID = WBS_HEADER.WBS_ID  " +
                    "INNER JOIN ORDER_MASTER ON  " +
                    "ORDER_MASTER.ORDER_ID = WBS_HEADER.ORDER_ID  " +
                    "WHERE     (WBS_OBJECTS.OBJECT_TYPE = 0)  AND WBS_OBJECTS.OBJECT_ID = " + iDocID;

                // Finds every correspondence group holding at least one correspondence for this
                // document, then returns all correspondence rows in those groups, for any
                // document, except group -2. REPLY_RECEIVED_BY is TO_BE_REPLIED_BY when
                // MAIL_DIRECTION is 0 and the matched login name otherwise. The ORDER BY IDOC_ID
                // matters to the de-duplication loop further down, which compares each row only
                // with the one before it.
                strSql[2] = "*, " +
                      "SELECT DOC_CORRESPONDENCE.IDOC_ID,DOC_CORRESPONDENCE_DET.OBJECT_ID AS ORDER_ID," +
                      "DOC_CORRESPONDENCE_DET.CORR_ID, DOC_NO,INT_REV_NO,DOC_CORRESPONDENCE.MAIL_SUBJECT,SHEET_NO,GENO_KEY,ORIGINAL_F_NAME,  FILE_INDEX.DOC_TYPE, " +
                      "DOC_CORRESPONDENCE.MAIL_TO,DOC_CORRESPONDENCE.MAIL_RECEIPT_DATE," +
                      "DOC_CORRESPONDENCE.EXPECTED_REPLY_RECEIPT_DATE,  " +
                      "DOC_CORRESPONDENCE_DET.PARENT_CORR_ID,DOC_CORRESPONDENCE_DET.CORR_ID,  FILE_TYPE,COUT_BY,DOC_CORRESPONDENCE.MAIL_DIRECTION,DOC_CORRESPONDENCE.HAS_ATTACHMENT, " +
                      "DOC_CORRESPONDENCE.MAIL_FROM,DOC_CORRESPONDENCE_DET.GROUP_CORR_ID,DOC_CORRESPONDENCE.REPLY_REQUIRED,  " +
                      "DOC_CORRESPONDENCE.REPLY_STATUS,DOC_CORRESPONDENCE_DET.GROUP_CAPTION,DOC_CORRESPONDENCE.REPLAY_EXPECTED_FROM, " +
                      "DOC_CORRESPONDENCE.LETTER_DATE,DOC_CORRESPONDENCE.CORR_ISSUE_DATE,DOC_CORRESPONDENCE.CORR_RECEIPT_DATE,DOC_CORRESPONDENCE.REPLAY_RECEIPT_DATE,  " +
                      "CASE DOC_CORRESPONDENCE.MAIL_DIRECTION  " +
                      "WHEN 0 THEN DOC_CORRESPONDENCE.TO_BE_REPLIED_BY ELSE USER_MSTR.LOGIN_NAME END AS  REPLY_RECEIVED_BY, " +
                      "'Correspondence' as Correspondence " +
                      "FROM DOC_CORRESPONDENCE  " +
                      "INNER JOIN DOC_INFO ON DOC_CORRESPONDENCE.IDOC_ID=DOC_INFO.IDOC_ID  " +
                      "INNER JOIN DOC_CORRESPONDENCE_DET  " +
                      "ON DOC_CORRESPONDENCE_DET.CORR_ID = DOC_CORRESPONDENCE.CORR_ID   " +
                      "INNER JOIN FILE_INDEX ON FILE_INDEX.FILE_ID = DOC_INFO.FILE_ID  " +
                      "LEFT  JOIN USER_MSTR ON USER_MSTR.LOGIN_NAME = DOC_CORRESPONDENCE.REPLY_RECEIVED_BY  " +
                      "WHERE (DOC_CORRESPONDENCE_DET.GROUP_CORR_ID IN(" +
                      "SELECT DISTINCT DT.GROUP_CORR_ID FROM DOC_CORRESPONDENCE_DET DT INNER JOIN DOC_CORRESPONDENCE  DA " +
                      " ON DT.CORR_ID = DA.CORR_ID WHERE DA.IDOC_ID =" + iDocID + ")" +
                      "AND DOC_CORRESPONDENCE_DET.GROUP_CORR_ID <> -2)" +
                      "ORDER BY IDOC_ID";

                // Parts linked to the document through PART_DOCUMENTS, each part once because of
                // DISTINCT.
                strSql[3] = @"*,SELECT DISTINCT PART_DOCUMENTS.PART_ID, PART_NO, PART_DESC,'Part' as Part " +
                        " FROM PART_DOCUMENTS INNER JOIN PART_MASTER" +
                        " ON PART_DOCUMENTS.PART_ID= PART_MASTER.PART_ID WHERE PART_DOCUMENTS.IDOC_ID = " +
                        iDocID;

                // Documents whose links point at this document at revision iDocRevNo. FILE_ICONS
                // picks an icon key: '.CHECKOUTICON' when COUT_BY is set, else the file type, else
                // '.UNKNOWN', all upper-cased; ISNULL makes null and '' count the same. For
                // example, no COUT_BY and FILE_TYPE '.dwg' yields '.DWG'. The INNER JOIN on
                // FILE_INDEX drops linked documents that have no file row.
                strSql[4] = "*,SELECT DISTINCT DOC_INFO_LINKS.IDOC_ID, DOC_NO, DOC_DESCRIPTION,'Xref' as Xref, " +
                        @" UPPER(CASE ISNULL(FILE_INDEX.COUT_BY,'') WHEN '' THEN (CASE ISNULL(FILE_INDEX.FILE_TYPE,'') WHEN '' THEN '.UNKNOWN' ELSE FILE_INDEX.FILE_TYPE END) ELSE '.CHECKOUTICON' END) AS FILE_ICONS " +
                        " FROM DOC_INFO_LINKS INNER JOIN DOC_INFO " +
                        " ON DOC_INFO_LINKS.IDOC_ID= DOC_INFO.IDOC_ID INNER JOIN FILE_INDEX ON FILE_INDEX.FILE_ID=DOC_INFO.FILE_ID " +
                        " WHERE DOC_INFO_LINKS.X_IDOC_ID = " + iDocID +
                        " AND DOC_INFO_LINKS.X_INT_REV_NO=" + iDocRevNo;

                // BOMs whose parent part is linked to the document. BOM_STATUS 0 and 1 map to
                // WORK-IN-PROGRESS and COMPLETED, and any other value, null included, to RELEASED;
                // IS_VARIANT 0 gives ALTERNATE and anything else VARIANT. EXTERNAL_REV_NO comes
                // from the BOM's own revision series at the BOM's INT_REV_NO.
                strSql[5] = "*,SELECT BH.BOM_ID,BUM.BOM_USAGE,BGM.BOM_GROUP, BOM_CATEGORY_ID,CASE BOM_STATUS WHEN 0 THEN 'WORK-IN-PROGRESS' WHEN 1 THEN 'COMPLETED' ELSE 'RELEASED' END BOM_STATUS_DESC, PM.PART_ID,PM.PART_NO,PM.PART_DESC,RSDM.EXTERNAL_REV_NO,CASE BH.IS_VARIANT WHEN 0 THEN 'ALTERNATE' ELSE 'VARIANT' END BOM_TYPE,'BOM' as BOM FROM PART_DOCUMENTS PD INNER JOIN PART_MASTER PM ON PD.PART_ID=PM.PART_ID INNER JOIN BOM_HDR BH ON  PM.PART_ID= BH.PARENT_PART_ID LEFT OUTER JOIN UOM_MSTR UM ON UM.UOM_CODE=PM.UOM_CODE LEFT OUTER JOIN BOM_USAGE_MASTER BUM ON BH.BOM_USAGE_ID = BUM.BOM_USAGE_ID LEFT OUTER JOIN BOM_GROUP_MASTER BGM ON BH.BOM_GROUP_ID = BGM.BOM_GROUP_ID LEFT OUTER JOIN REV_SERIES_HDR_MST RSHM ON  RSHM.REV_SERIES_ID=BH.REV_SERIES_ID  LEFT OUTER JOIN REV_SERIES_DTL_MSTR RSDM ON    RSDM.REV_SERIES_ID=RSHM.REV_SERIES_ID AND BH.INT_REV_NO= RSDM.INTERNAL_REV_NO LEFT OUTER JOIN REV_SERIES_HDR_MST PART_RSHM ON  PART_RSHM.REV_SERIES_ID=PM.REV_SERIES_ID LEFT OUTER JOIN REV_SERIES_DTL_MSTR PART_RSDM ON    PART_RSDM.REV_SERIES_ID=PART_RSHM.REV_SERIES_ID AND PM.INT_REV_NO= PART_RSDM.INTERNAL_REV_NO WHERE PD.IDOC_ID=" +
                    iDocID ;

                // Transmittal lines for the document, matched once against DOC_INFO and once
                // against DOC_INFO_REV, each joined on both id and INT_REV_NO so a branch only
                // finds the revision the line was sent with. The first branch reads
                // RECIVE_BACK_ON, APP_STAT_CODE and CLIENT_REF from the transmittal line, the
                // second from the revision row; column names come from the first branch.
                // STATUS_DESC prefers the project's ORDER_LCS text and falls back to
                // LIFECYCLE_STATUS_MASTER. string.Concat turns iDocID into text.
                strSql[6] = string.Concat("*, SELECT  TDD.TRANS_ID,TM.TRANS_STATUS,TM.TRANS_CATEGORY,TM.TRANS_REF_NO,DI.DOC_NO,TDD.INT_REV_NO,TDD.REV_NO_VALUE as LCS ,'Transmittal' as Transmittal" +
                ", TM.RELEASED_ON,TM.CREATED_ON,TDD.RECIVE_BACK_ON ," +
                       "TDD.APP_STAT_CODE,TM.LCS_CODE,CASE WHEN  ORDER_LCS.STATUS_DESC IS NOT NULL THEN ORDER_LCS.STATUS_DESC ELSE LSM.STATUS_DESC END AS STATUS_DESC, TDD.REV_NO_VALUE,TDD.USER_REV_NO_VALUE,TDD.CLIENT_REF " +
                       "FROM TRANS_DOC_DET TDD INNER JOIN TRANSMITTAL_MST TM ON TM.TRANS_ID=TDD.TRANS_ID " +
                       "INNER JOIN DOC_INFO DI ON DI.IDOC_ID=TDD.IDOC_ID  AND  DI.INT_REV_NO=TDD.INT_REV_NO " +
                       "LEFT OUTER JOIN ORDER_LCS ON ORDER_LCS.ORDER_ID=TM.PROJECT_ID AND  TM.LCS_CODE= ORDER_LCS.STATUS_CODE " +

                       " LEFT JOIN LIFECYCLE_STATUS_MASTER LSM ON TM.LCS_CODE = LSM.STATUS_CODE " +

                       " WHERE  TDD.IDOC_ID=", iDocID,
                       " UNION " +
                       "SELECT  TDD.TRANS_ID,TM.TRANS_STATUS,TM.TRANS_CATEGORY,TM.TRANS_REF_NO,DI.DOC_NO,TDD.INT_REV_NO,TDD.REV_NO_VALUE,'Transmittal' as Transmittal" +
                       ", TM.RELEASED_ON,TM.CREATED_ON,DI.RECIVE_BACK_ON ," +
                       "DI.APP_STAT_CODE,TM.LCS_CODE,CASE WHEN  ORDER_LCS.STATUS_DESC IS NOT NULL THEN ORDER_LCS.STATUS_DESC ELSE LSM.STATUS_DESC END AS STATUS_DESC, TDD.REV_NO_VALUE,TDD.USER_REV_NO_VALUE,DI.CLIENT_REF " +
                       "FROM TRANS_DOC_DET TDD   INNER JOIN TRANSMITTAL_MST TM ON TM.TRANS_ID=TDD.TRANS_ID " +
                       "INNER JOIN DOC_INFO_REV DI ON DI.IDOC_ID=TDD.IDOC_ID  AND  DI.INT_REV_NO=TDD.INT_REV_NO " +
                       "LEFT OUTER JOIN ORDER_LCS ON ORDER_LCS.ORDER_ID=TM.PROJECT_ID AND  TM.LCS_CODE= ORDER_LCS.STATUS_CODE " +

                       " LEFT JOIN LIFECYCLE_STATUS_MASTER LSM ON TM.LCS_CODE = LSM.STATUS_CODE " +

                       " WHERE  TDD.IDOC_ID =", iDocID);


                // MOM_MASTER rows attached to the document under the literal OBJECT_TYPE
                // 'DOCUMENT'; unlike the CR and CN queries, the type here is a text value, not an
                // enum.
                strSql[7] = @"*,SELECT DISTINCT MOM_ID,MOM_REF_NO,'MOM' as MOM " +
                        " FROM MOM_MASTER WHERE  OBJECT_TYPE = 'DOCUMENT' AND OBJECT_ID= " +
                        iDocID;

                // Documents that reference this one: the filter is on REF_IDOC_ID, while the
                // number, description, revision and sheet returned belong to the referencing
                // document in DOC_REF_DOC.IDOC_ID.
                strSql[8] = @"*,SELECT DOC_REF_DOC.IDOC_ID, DOC_REF_DOC.REF_IDOC_ID, DOC_REF_DOC.REF_INT_REV_NO, " +
                        "DOC_INFO.DOC_NO, DOC_INFO.DOC_DESCRIPTION, DOC_INFO.REV_NO_VALUE, DOC_INFO.SHEET_NO," +
                       "'ReferencedDocuments' AS ReferencedDocuments " +
                        " FROM DOC_REF_DOC " +
                        " INNER JOIN  DOC_INFO ON DOC_REF_DOC.IDOC_ID = DOC_INFO.IDOC_ID " +
                        " WHERE DOC_REF_DOC.REF_IDOC_ID =" + iDocID;


                // CR_OBJECTS entries of the document object type, each with its CR header. DOC_NO
                // prefers the DOC_INFO_REV row for the revision the CR names and falls back to
                // DOC_INFO; REVISION_NO is that revision's external label. The status CASE is
                // built from ChangeRequestStatus members, so the SQL compares CM.STATUS with
                // whatever integers GetHashCode yields for them, and a status matching none shows
                // 'Unknown'. DCN_REF_NO is filled only when the CR object carries a DCN.
                strSql[9] = "*,select CM.CR_ID, CM.CR_REF_NO,ISNULL(DIR.DOC_NO,DI.DOC_NO) AS DOC_NO, RSDM.EXTERNAL_REV_NO as REVISION_NO, " +
                            "CASE CM.STATUS " +
                            "   WHEN " + CEnum.ChangeRequestStatus.Open.GetHashCode() +
                            " THEN 'OPEN' " +
                            "  WHEN " + CEnum.ChangeRequestStatus.Forwarded.GetHashCode() +
                            " THEN 'FORWARDED' " +
                            "   WHEN " + CEnum.ChangeRequestStatus.Approved.GetHashCode() +
                            " THEN 'APPROVED' " +
                            "   WHEN " + CEnum.ChangeRequestStatus.Rejected.GetHashCode() +
                            " THEN 'REJECTED' " +
                            "   WHEN " + CEnum.ChangeRequestStatus.Submitted.GetHashCode() +
                            " THEN 'SUBMITTED' " +
                            "   WHEN " + CEnum.ChangeRequestStatus.Closed.GetHashCode() +
                            " THEN 'CLOSED' " +
                            "   ELSE 'Unknown' " +
                            "   END  as STATUS " +
                            ", CM.APPROVED_BY, " +
                            " CM.APPROVED_ON, " +
                            " CN.DCN_REF_NO, " +
                            " 'CR' AS CR " +
                            "  from CR_OBJECTS CO " +
                            "  left join CR_MST CM on co.CR_ID = cm.CR_ID " +
                            " left join DOC_INFO DI on DI.IDOC_ID = CO.OBJECT_ID " +
                            "  left join DOC_INFO_REV DIR on DIR.IDOC_ID = DI.IDOC_ID " +
                            " and DIR.INT_REV_NO = CO.INT_REV_NO " +
                            "  left join REV_SERIES_DTL_MSTR RSDM on rsdm.REV_SERIES_ID = di.REV_SERIES_ID and rsdm.INTERNAL_REV_NO = CO.INT_REV_NO " +
                            "   left join DCN_OBJECTS DO on DO.OBJECT_TYPE = CO.OBJECT_TYPE and do.OBJECT_ID = co.OBJECT_ID and DO.DCN_ID=CO.DCN_ID " +
                            " left join DCN_MST CN on CN.DCN_ID = DO.DCN_ID " +
                            " where  " +
                            " CO.OBJECT_TYPE = " + CEnum.CR_OBJECT_TYPE.DOCUMENT.GetHashCode() +
                            " and CO.OBJECT_ID = " + iDocID;

                // The same shape for DCN_OBJECTS: each DCN linked to the document, with number and
                // revision chosen as in the CR query but keyed on DO.REVISION_NO, status text
                // built from DCNStatus members, and the CR_REF_NO of the CR named on the DCN
                // header, null when there is none.
                strSql[10] = "*,select DM.DCN_ID,DM.DCN_REF_NO,ISNULL(DIR.DOC_NO,DI.DOC_NO) AS DOC_NO, " +
                            "RSDM.EXTERNAL_REV_NO as REVISION_NO, " +
                            "CASE DM.STATUS " +
                            "   WHEN " + CEnum.DCNStatus.D_OPEN.GetHashCode() +
                            "   THEN 'OPEN' " +
                            "   WHEN " + CEnum.DCNStatus.D_WORKINGCOPY.GetHashCode() +
                            "   THEN 'WORK IN PROGRESS' " +
                            "   WHEN " + CEnum.DCNStatus.D_APPROVED.GetHashCode() +
                            "   THEN 'APPROVED' " +
                            "   WHEN " + CEnum.DCNStatus.D_REJECTED.GetHashCode() +
                            "   THEN 'REJECTED' " +
                            "   ELSE 'Unknown' " +
                            "   END  as STATUS " +
                            ", DM.APPROVED_BY," +
                            "DM.APPROVED_ON," +
                            "CR.CR_REF_NO,'CN' AS CN " +
                            "   from   DCN_OBJECTS DO" +
                            "   left join DCN_MST DM on DO.DCN_ID = dm.DCN_ID " +
                            "   left join DOC_INFO DI on DI.IDOC_ID = DO.OBJECT_ID" +
                            "  left join DOC_INFO_REV DIR on DIR.IDOC_ID = DI.IDOC_ID" +
                            " and DIR.INT_REV_NO = DO.REVISION_NO " +
                            "  left join REV_SERIES_DTL_MSTR RSDM on rsdm.REV_SERIES_ID = di.REV_SERIES_ID and rsdm.INTERNAL_REV_NO = DO.REVISION_NO " +
                            "  left join CR_MST CR on CR.CR_ID = DM.CR_ID " +
                            "  where  " +

                            "  OBJECT_TYPE = " + CEnum.CR_OBJECT_TYPE.DOCUMENT.GetHashCode() +
                            "  and OBJECT_ID = " + iDocID;


                // Sends all eleven queries in one call; the tables come back through roDsUsage and
                // any gateway message through rsErr.
                cRet = CAccessGateway.GetData(strSql, ref roDsUsage, ref rsErr);

                // Any result other than Success leaves riRetCode at Error; no other return code is
                // told apart.
                if (cRet == CEnum.ReturnCodes.Success)
                {
                    // Exactly eleven tables are required, one per query; otherwise nothing is
                    // renamed and Error is returned with rsErr as the gateway left it. The names
                    // that follow assume table i holds the result of strSql[i], so CORRESPONDENCE
                    // is index 2 and TRANSMITTAL index 6.
                    if ((roDsUsage != null) &&
                        (roDsUsage.Tables.Count > 0) &&
                        (roDsUsage.Tables.Count == 11))
                    {
                        //Dataset and table modifications
                        roDsUsage.Tables[0].TableName = "PROJECTS";
                        roDsUsage.Tables[1].TableName = "TASKS";
                        roDsUsage.Tables[2].TableName = "CORRESPONDENCE";
                        roDsUsage.Tables[3].TableName = "PART";
                        roDsUsage.Tables[4].TableName = "XREF";
                        roDsUsage.Tables[5].TableName = "BOM";
                        roDsUsage.Tables[6].TableName = "TRANSMITTAL";
                        roDsUsage.Tables[7].TableName = "MOM";
                        roDsUsage.Tables[8].TableName = "REFERENCEDDOCUMENTS";
                        roDsUsage.Tables[9].TableName = "CR";
                        roDsUsage.Tables[10].TableName = "CN";
                        // Commits row state after renaming, so the only pending changes later
                        // would come from the edits below, and those are committed too.
                        roDsUsage.AcceptChanges();

                        // Two display columns added to the correspondence table; they start null
                        // in every row and are filled only for recognized codes below.
                        roDsUsage.Tables["CORRESPONDENCE"].Columns.Add("REPLAY_REQ", typeof(string));
                        roDsUsage.Tables["CORRESPONDENCE"].Columns.Add("MAIL_DIR", typeof(string));

                        foreach (DataRow dr in roDsUsage.Tables["CORRESPONDENCE"].Rows)
                        {
                            // DBNull turns into an empty string through ToString, so a null
                            // REPLY_REQUIRED leaves REPLAY_REQ null; 1 gives Yes, 0 gives No, any
                            // other number leaves it null, and a non-numeric value throws
                            // FormatException, which the outer catch turns into an Error return.
                            if ((dr["REPLY_REQUIRED"].ToString() != String.Empty) &&
                            (Convert.ToInt32(dr["REPLY_REQUIRED"].ToString()) == 1))
                            {
                                dr["REPLAY_REQ"] = "Yes";
                            }
                            if ((dr["REPLY_REQUIRED"].ToString() != String.Empty) &&
                                (Convert.ToInt32(dr["REPLY_REQUIRED"].ToString()) == 0))
                            {
                                dr["REPLAY_REQ"] = "No";
                            }

                            // Same rule for direction: 1 is Outgoing, 0 is Incoming, null or any
                            // other number leaves MAIL_DIR null.
                            if ((dr["MAIL_DIRECTION"].ToString() != String.Empty) &&
                            (Convert.ToInt32(dr["MAIL_DIRECTION"].ToString()) == 1))
                            {
                                dr["MAIL_DIR"] = "Outgoing";
                            }
                            if ((dr["MAIL_DIRECTION"].ToString() != String.Empty) &&
                                (Convert.ToInt32(dr["MAIL_DIRECTION"].ToString()) == 0))
                            {
                                dr["MAIL_DIR"] = "Incoming";
                            }
                        }
                        // Commits the Yes/No and direction values so the returned rows show no
                        // pending changes.
                        roDsUsage.Tables["CORRESPONDENCE"].AcceptChanges();

                        // Any exception inside this block is caught and discarded, so the
                        // transmittal step still runs and the method can still return Success.
                        try
                        {
                            if (roDsUsage.Tables["CORRESPONDENCE"].Rows.Count > 0)
                            {
                                // Clone copies the columns, including the two added above, but no
                                // rows.
                                DataTable oDt = roDsUsage.Tables["CORRESPONDENCE"].Clone();
                                int iId = -1;
                                foreach (DataRow dr in roDsUsage.Tables["CORRESPONDENCE"].Rows)
                                {
                                    // Keeps the first row of each run of equal IDOC_ID values and
                                    // skips the rest; with the query's IDOC_ID order, each run
                                    // holds all rows for one document. For IDOC_IDs 5, 5, 9, 9, 9
                                    // the copy ends with two rows, the first 5 and the first 9.
                                    // Starting from -1 keeps the first row unless its id is -1. A
                                    // null IDOC_ID makes Convert.ToInt32 throw, which ends the
                                    // block through the silent catch.
                                    if (iId != Convert.ToInt32(dr["IDOC_ID"].ToString()))
                                    {
                                        oDt.ImportRow(dr);
                                    }
                                    iId = Convert.ToInt32(dr["IDOC_ID"].ToString());
                                }

                                if (oDt != null && oDt.Rows.Count > 0)
                                {
                                    // Empties the table and refills it from the reduced copy, then
                                    // commits, so the table holds one correspondence row per
                                    // document.
                                    roDsUsage.Tables["CORRESPONDENCE"].Rows.Clear();
                                    roDsUsage.Tables["CORRESPONDENCE"].Merge(oDt);
                                    roDsUsage.Tables["CORRESPONDENCE"].AcceptChanges();
                                }
                            }

                            if (roDsUsage.Tables["CORRESPONDENCE"].Rows.Count > 0)
                            {
                                // Only the DefaultView is sorted by CORR_ID; the Rows collection
                                // keeps its IDOC_ID order, so code reading the view and code
                                // walking Rows see different orders.
                                roDsUsage.Tables["CORRESPONDENCE"].DefaultView.Sort = "CORR_ID";
                            }
                        }
                        catch { }

                        // Adjusts each transmittal row for display; no rows are removed.
                        foreach (DataRow dr in roDsUsage.Tables["TRANSMITTAL"].Rows)
                        {
                            // An empty or null user revision falls back to the text of
                            // REV_NO_VALUE; for example '' with REV_NO_VALUE 'B' becomes 'B'.
                            if (dr["USER_REV_NO_VALUE"].ToString().Length <= 0)
                            {
                                dr["USER_REV_NO_VALUE"] = dr["REV_NO_VALUE"].ToString();
                            }
                            /*IF TRANSMITTAL IS WORK IN PROCESS THEN RECIVE_BACK_ON AND APP_STAT_CODE WILL BE NULL*/
                            if (dr["TRANS_STATUS"].ToString() != string.Empty)
                            {
                                // A work-in-process transmittal shows no return date, approval
                                // code, client reference or status text, whatever the database
                                // holds.
                                if (Convert.ToInt32(dr["TRANS_STATUS"].ToString()) == (int)CEnum.ToBeStatus.WorkInProcess)
                                {
                                    dr["RECIVE_BACK_ON"] = System.DBNull.Value;
                                    dr["APP_STAT_CODE"] = System.DBNull.Value;
                                    dr["CLIENT_REF"] = System.DBNull.Value;
                                    dr["STATUS_DESC"] = System.DBNull.Value;
                                    // STATUS_CODE is not among the selected columns, so the
                                    // Contains check keeps the indexer from throwing
                                    // ArgumentException; the assignment only runs if such a column
                                    // is present.
                                    if (dr.Table.Columns.Contains("STATUS_CODE"))
                                    {
                                        dr["STATUS_CODE"] = System.DBNull.Value;
                                    }
                                }
                            }

                            /*IF TRANSMITTAL IS INTERNAL TRANSMITTAL  THEN RECIVE_BACK_ON AND APP_STAT_CODE WILL BE NULL*/
                            if (dr["TRANS_CATEGORY"].ToString() != string.Empty)
                            {
                                // External and inter-office transmittals both lose RECIVE_BACK_ON
                                // and CLIENT_REF; only inter-office ones also lose APP_STAT_CODE
                                // here. A null category skips this step, while a non-numeric one
                                // throws and the whole method returns Error.
                                if ((Convert.ToInt32(dr["TRANS_CATEGORY"].ToString()) == (int)CEnum.ToBeCategory.EXTERNAL_TRANSMITTAL) ||
                                    (Convert.ToInt32(dr["TRANS_CATEGORY"].ToString()) == (int)CEnum.ToBeCategory.INTER_OFFICE_TRANSMITTAL))
                                {
                                    dr["RECIVE_BACK_ON"] = System.DBNull.Value;
                                    if (Convert.ToInt32(dr["TRANS_CATEGORY"].ToString()) == (int)CEnum.ToBeCategory.INTER_OFFICE_TRANSMITTAL)
                                    {
                                        dr["APP_STAT_CODE"] = System.DBNull.Value;
                                    }
                                    dr["CLIENT_REF"] = System.DBNull.Value;
                                }
                            }
                        }
                        // Commits the transmittal edits so the returned table has no pending
                        // changes.
                        roDsUsage.Tables["TRANSMITTAL"].AcceptChanges();



                        // Reached only after both post-processing passes; an exception in the
                        // transmittal loop skips this line and goes to the outer catch.
                        riRetCode = CEnum.ReturnCodes.Success;
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception text replaces whatever rsErr held, and riRetCode is still Error
                // here.
                rsErr = ex.Message;
            }
            return riRetCode;
        }

        /// <summary>
        /// Builds the same eleven tables under the same names as GetUsageInformation, but most
        /// queries also filter on iDocRevNo: projects, tasks, correspondence, parts,
        /// cross-references, BOMs, transmittals, MOMs and referencing documents. The CR and CN
        /// queries carry no revision filter. Post-processing and return rules match
        /// GetUsageInformation, except that every external or inter-office transmittal loses
        /// APP_STAT_CODE.
        /// </summary>
        public CEnum.ReturnCodes GetUsageInformationOld(int iDocID, int iDocRevNo, ref DataSet roDsUsage, ref string rsErr)
        {
            CEnum.ReturnCodes riRetCode = CEnum.ReturnCodes.Error;
            CEnum.ReturnCodes cRet = CEnum.ReturnCodes.Error;
            string[] strSql = new string[11];

            try
            {
                // Projects reached only through ORDER_DOCUMENTS rows for this document at the
                // given revision; the DOC_INFO and WBS routes used by GetUsageInformation are not
                // part of this query.
                strSql[0] = "*," +
                    "SELECT DISTINCT ORDER_MASTER.ORDER_ID, ORDER_MASTER.ORDER_NO, ORDER_MASTER.ORDER_DESCRIPTION,'Project' as Project " +
                    "FROM ORDER_MASTER INNER JOIN ORDER_DOCUMENTS  " +
                    "ON ORDER_MASTER.ORDER_ID = ORDER_DOCUMENTS.ORDER_ID  " +
                    "WHERE ORDER_DOCUMENTS.IDOC_ID = " + iDocID + " AND INT_REV_NO=" + iDocRevNo;

                // Current tasks matched on document id alone, united with WBS_DETAILS_REV tasks
                // whose WBS_OBJECTS_REV rows carry this revision. The first branch reads
                // WBS_REF_NO as a column, the second supplies the order number under that name.
                strSql[1] = "*, " +
                    "SELECT DISTINCT WBS_DETAILS.STATUS, WBS_DETAILS.TASK_NAME,  WBS_OBJECTS.LINK_TYPE," +
                    "WBS_DETAILS.WBS_ID, WBS_OBJECTS.OBJECT_ID, WBS_DETAILS.TASK_ID," +
                    "WBS_REF_NO,'Task' as Task " +
                    "FROM WBS_DETAILS INNER JOIN  " +
                    "WBS_OBJECTS ON WBS_DETAILS.TASK_ID = WBS_OBJECTS.TASK_ID  " +
                    "INNER JOIN WBS_HEADER ON  " +
                    "WBS_DETAILS.WBS_ID = WBS_HEADER.WBS_ID  " +
                    "INNER JOIN ORDER_MASTER ON  " +
                    "ORDER_MASTER.ORDER_ID = WBS_HEADER.ORDER_ID  " +
                    "WHERE     (WBS_OBJECTS.OBJECT_TYPE = 0)  AND WBS_OBJECTS.OBJECT_ID = " + iDocID +
                    " UNION " +
                    "SELECT DISTINCT WBS_DETAILS_REV.STATUS, WBS_DETAILS_REV.TASK_NAME,  WBS_OBJECTS_REV.LINK_TYPE, " +
                    "WBS_DETAILS_REV.WBS_ID, WBS_OBJECTS_REV.OBJECT_ID,  WBS_DETAILS_REV.TASK_ID,OM.ORDER_NO AS WBS_REF_NO," +
                    "'Task' as Task " +
                    "FROM WBS_DETAILS_REV INNER JOIN  " +
                    " WBS_OBJECTS_REV ON WBS_DETAILS_REV.TASK_ID = WBS_OBJECTS_REV.TASK_ID  " +
                    "INNER JOIN WBS_HEADER ON  " +
                    "WBS_DETAILS_REV.WBS_ID = WBS_HEADER.WBS_ID " +
                    "INNER JOIN ORDER_MASTER OM ON OM.ORDER_ID=WBS_HEADER.ORDER_ID  " +
                    "WHERE     (WBS_OBJECTS_REV.OBJECT_TYPE = 0)  AND  WBS_OBJECTS_REV.OBJECT_ID =" +
                    iDocID + " AND WBS_OBJECTS_REV.REVISION_NO=" + iDocRevNo;

                // Same grouping rule as in GetUsageInformation, but a group qualifies only when
                // one of its correspondences for the document has OBJECT_REVNO equal to iDocRevNo;
                // for non-zero directions REPLY_RECEIVED_BY takes USER_NAME rather than
                // LOGIN_NAME.
                strSql[2] = "*, " +
                      "SELECT DOC_CORRESPONDENCE.IDOC_ID,DOC_CORRESPONDENCE_DET.OBJECT_ID AS ORDER_ID," +
                      "DOC_CORRESPONDENCE_DET.CORR_ID, DOC_NO,INT_REV_NO,DOC_CORRESPONDENCE.MAIL_SUBJECT,SHEET_NO,GENO_KEY,ORIGINAL_F_NAME,  FILE_INDEX.DOC_TYPE," +
                      "DOC_CORRESPONDENCE.MAIL_TO,DOC_CORRESPONDENCE.MAIL_RECEIPT_DATE," +
                      "DOC_CORRESPONDENCE.EXPECTED_REPLY_RECEIPT_DATE,  " +
                      "DOC_CORRESPONDENCE_DET.PARENT_CORR_ID,DOC_CORRESPONDENCE_DET.CORR_ID,  FILE_TYPE,COUT_BY,DOC_CORRESPONDENCE.MAIL_DIRECTION,DOC_CORRESPONDENCE.HAS_ATTACHMENT, " +
                      "DOC_CORRESPONDENCE.MAIL_FROM, DOC_CORRESPONDENCE_DET.GROUP_CORR_ID,DOC_CORRESPONDENCE.REPLY_REQUIRED,  " +
                      "DOC_CORRESPONDENCE.REPLY_STATUS,DOC_CORRESPONDENCE_DET.GROUP_CAPTION,DOC_CORRESPONDENCE.REPLAY_EXPECTED_FROM, " +
                      "DOC_CORRESPONDENCE.LETTER_DATE,DOC_CORRESPONDENCE.CORR_ISSUE_DATE,DOC_CORRESPONDENCE.CORR_RECEIPT_DATE,DOC_CORRESPONDENCE.REPLAY_RECEIPT_DATE,  " +
                      "CASE DOC_CORRESPONDENCE.MAIL_DIRECTION  " +
                      "WHEN 0 THEN DOC_CORRESPONDENCE.TO_BE_REPLIED_BY ELSE USER_MSTR.USER_NAME END AS  REPLY_RECEIVED_BY, " +
                      "'Correspondence' as Correspondence " +
                      "FROM DOC_CORRESPONDENCE  " +
                      "INNER JOIN DOC_INFO ON DOC_CORRESPONDENCE.IDOC_ID=DOC_INFO.IDOC_ID  " +
                      "INNER JOIN DOC_CORRESPONDENCE_DET ON DOC_CORRESPONDENCE_DET.CORR_ID = DOC_CORRESPONDENCE.CORR_ID  " +
                      "INNER JOIN FILE_INDEX ON FILE_INDEX.FILE_ID=DOC_INFO.FILE_ID  " +
                      "LEFT  JOIN USER_MSTR ON USER_MSTR.LOGIN_NAME = DOC_CORRESPONDENCE.REPLY_RECEIVED_BY  " +
                      "WHERE (DOC_CORRESPONDENCE_DET.GROUP_CORR_ID IN(" +
                      "SELECT DISTINCT DT.GROUP_CORR_ID FROM DOC_CORRESPONDENCE_DET DT INNER JOIN DOC_CORRESPONDENCE  DA " +
                      " ON DT.CORR_ID = DA.CORR_ID WHERE DA.IDOC_ID =" + iDocID + " AND OBJECT_REVNO="
                      + iDocRevNo + ")" +
                      "AND DOC_CORRESPONDENCE_DET.GROUP_CORR_ID <> -2)" +
                      "ORDER BY IDOC_ID";

                // Parts linked to the document at DOC_REVNO equal to iDocRevNo.
                strSql[3] = "*,SELECT DISTINCT PART_DOCUMENTS.PART_ID, PART_NO, PART_DESC,'Part' as Part " +
                        " FROM PART_DOCUMENTS INNER JOIN PART_MASTER" +
                        "  ON PART_DOCUMENTS.PART_ID= PART_MASTER.PART_ID WHERE PART_DOCUMENTS.IDOC_ID = " +
                        iDocID + " AND DOC_REVNO=" + iDocRevNo;

                // Cross-references as in GetUsageInformation but with no FILE_ICONS column and no
                // FILE_INDEX join, so linked documents without a file row are still returned.
                strSql[4] = "*,SELECT DISTINCT DOC_INFO_LINKS.IDOC_ID, " +
                         "DOC_NO, DOC_DESCRIPTION,'Xref' as Xref  FROM DOC_INFO_LINKS INNER JOIN DOC_INFO " +
                         " ON DOC_INFO_LINKS.IDOC_ID= DOC_INFO.IDOC_ID " +
                         "WHERE DOC_INFO_LINKS.X_IDOC_ID = " + iDocID +
                         " AND DOC_INFO_LINKS.X_INT_REV_NO=" + iDocRevNo;

                // BOMs of parts linked to the document at DOC_REVNO equal to iDocRevNo; the status
                // and type mapping is as in GetUsageInformation.
                strSql[5] = "*,SELECT BH.BOM_ID,BUM.BOM_USAGE,BGM.BOM_GROUP, BOM_CATEGORY_ID,CASE BOM_STATUS WHEN 0 THEN 'WORK-IN-PROGRESS' WHEN 1 THEN 'COMPLETED' ELSE 'RELEASED' END BOM_STATUS_DESC, PM.PART_ID,PM.PART_NO,PM.PART_DESC,RSDM.EXTERNAL_REV_NO,CASE BH.IS_VARIANT WHEN 0 THEN 'ALTERNATE' ELSE 'VARIANT' END BOM_TYPE,'BOM' as BOM FROM PART_DOCUMENTS PD INNER JOIN PART_MASTER PM ON PD.PART_ID=PM.PART_ID INNER JOIN BOM_HDR BH ON  PM.PART_ID= BH.PARENT_PART_ID LEFT OUTER JOIN UOM_MSTR UM ON UM.UOM_CODE=PM.UOM_CODE LEFT OUTER JOIN BOM_USAGE_MASTER BUM ON BH.BOM_USAGE_ID = BUM.BOM_USAGE_ID LEFT OUTER JOIN BOM_GROUP_MASTER BGM ON BH.BOM_GROUP_ID = BGM.BOM_GROUP_ID LEFT OUTER JOIN REV_SERIES_HDR_MST RSHM ON  RSHM.REV_SERIES_ID=BH.REV_SERIES_ID  LEFT OUTER JOIN REV_SERIES_DTL_MSTR RSDM ON    RSDM.REV_SERIES_ID=RSHM.REV_SERIES_ID AND BH.INT_REV_NO= RSDM.INTERNAL_REV_NO LEFT OUTER JOIN REV_SERIES_HDR_MST PART_RSHM ON  PART_RSHM.REV_SERIES_ID=PM.REV_SERIES_ID LEFT OUTER JOIN REV_SERIES_DTL_MSTR PART_RSDM ON    PART_RSDM.REV_SERIES_ID=PART_RSHM.REV_SERIES_ID AND PM.INT_REV_NO= PART_RSDM.INTERNAL_REV_NO WHERE PD.IDOC_ID=" +
                    iDocID + " AND DOC_REVNO=" + iDocRevNo;

                // Both branches read RECIVE_BACK_ON, APP_STAT_CODE and CLIENT_REF from the
                // document row, join ORDER_LCS on TM.ORDER_ID, and keep only lines whose
                // INT_REV_NO equals iDocRevNo.
                strSql[6] = string.Concat("*, SELECT  TDD.TRANS_ID,TM.TRANS_STATUS,TM.TRANS_CATEGORY,TM.TRANS_REF_NO,DI.DOC_NO,TDD.INT_REV_NO,TDD.REV_NO_VALUE as LCS ,'Transmittal' as Transmittal" +
                ", TM.RELEASED_ON,TM.CREATED_ON,DI.RECIVE_BACK_ON ," +
                       "DI.APP_STAT_CODE,TM.LCS_CODE,CASE WHEN  ORDER_LCS.STATUS_DESC IS NOT NULL THEN ORDER_LCS.STATUS_DESC ELSE LSM.STATUS_DESC END AS STATUS_DESC, TDD.REV_NO_VALUE,TDD.USER_REV_NO_VALUE,DI.CLIENT_REF " +
                       "FROM TRANS_DOC_DET TDD INNER JOIN TRANSMITTAL_MST TM ON TM.TRANS_ID=TDD.TRANS_ID " +
                       "INNER JOIN DOC_INFO DI ON DI.IDOC_ID=TDD.IDOC_ID  AND  DI.INT_REV_NO=TDD.INT_REV_NO " +
                       "LEFT OUTER JOIN ORDER_LCS ON ORDER_LCS.ORDER_ID=TM.ORDER_ID AND  TM.LCS_CODE= ORDER_LCS.STATUS_CODE " +

                       " LEFT JOIN LIFECYCLE_STATUS_MASTER LSM ON TM.LCS_CODE = LSM.STATUS_CODE " +

                       " WHERE  TDD.IDOC_ID=", iDocID, " AND TDD.INT_REV_NO=", iDocRevNo,
                       " UNION " +
                       "SELECT  TDD.TRANS_ID,TM.TRANS_STATUS,TM.TRANS_CATEGORY,TM.TRANS_REF_NO,DI.DOC_NO,TDD.INT_REV_NO,TDD.REV_NO_VALUE,'Transmittal' as Transmittal" +
                       ", TM.RELEASED_ON,TM.CREATED_ON,DI.RECIVE_BACK_ON ," +
                       "DI.APP_STAT_CODE,TM.LCS_CODE,CASE WHEN  ORDER_LCS.STATUS_DESC IS NOT NULL THEN ORDER_LCS.STATUS_DESC ELSE LSM.STATUS_DESC END AS STATUS_DESC, TDD.REV_NO_VALUE,TDD.USER_REV_NO_VALUE,DI.CLIENT_REF " +
                       "FROM TRANS_DOC_DET TDD   INNER JOIN TRANSMITTAL_MST TM ON TM.TRANS_ID=TDD.TRANS_ID " +
                       "INNER JOIN DOC_INFO_REV DI ON DI.IDOC_ID=TDD.IDOC_ID  AND  DI.INT_REV_NO=TDD.INT_REV_NO " +
                       "LEFT OUTER JOIN ORDER_LCS ON ORDER_LCS.ORDER_ID=TM.ORDER_ID AND  TM.LCS_CODE= ORDER_LCS.STATUS_CODE " +

                       " LEFT JOIN LIFECYCLE_STATUS_MASTER LSM ON TM.LCS_CODE = LSM.STATUS_CODE " +

                       " WHERE  TDD.IDOC_ID =", iDocID, " AND TDD.INT_REV_NO=", iDocRevNo);


                // MOM rows for the document at OBJECT_REVNO equal to iDocRevNo.
                strSql[7] = @"*,SELECT DISTINCT MOM_ID,MOM_REF_NO,'MOM' as MOM " +
                        " FROM MOM_MASTER WHERE  OBJECT_TYPE = 'DOCUMENT' AND OBJECT_ID= " +
                        iDocID + " AND OBJECT_REVNO=" + iDocRevNo;

                // Referencing documents limited to DOC_INT_REV_NO equal to iDocRevNo.
                strSql[8] = @"*,SELECT DOC_REF_DOC.IDOC_ID, DOC_REF_DOC.REF_IDOC_ID, DOC_REF_DOC.REF_INT_REV_NO, " +
                        "DOC_INFO.DOC_NO, DOC_INFO.DOC_DESCRIPTION, DOC_INFO.REV_NO_VALUE, DOC_INFO.SHEET_NO," +
                       "'ReferencedDocuments' AS ReferencedDocuments " +
                        " FROM DOC_REF_DOC " +
                        " INNER JOIN  DOC_INFO ON DOC_REF_DOC.IDOC_ID = DOC_INFO.IDOC_ID " +
                        " WHERE DOC_REF_DOC.REF_IDOC_ID =" + iDocID +
                        " AND DOC_INT_REV_NO=" + iDocRevNo;


                // This CR query and the CN query below are the same as in GetUsageInformation, so
                // they return every revision's entries.
                strSql[9] = "*,select CM.CR_ID, CM.CR_REF_NO,ISNULL(DIR.DOC_NO,DI.DOC_NO) AS DOC_NO, RSDM.EXTERNAL_REV_NO as REVISION_NO, " +
                            "CASE CM.STATUS " +
                            "   WHEN " + CEnum.ChangeRequestStatus.Open.GetHashCode() +
                            " THEN 'OPEN' " +
                            "  WHEN " + CEnum.ChangeRequestStatus.Forwarded.GetHashCode() +
                            " THEN 'FORWARDED' " +
                            "   WHEN " + CEnum.ChangeRequestStatus.Approved.GetHashCode() +
                            " THEN 'APPROVED' " +
                            "   WHEN " + CEnum.ChangeRequestStatus.Rejected.GetHashCode() +
                            " THEN 'REJECTED' " +
                            "   WHEN " + CEnum.ChangeRequestStatus.Submitted.GetHashCode() +
                            " THEN 'SUBMITTED' " +
                            "   WHEN " + CEnum.ChangeRequestStatus.Closed.GetHashCode() +
                            " THEN 'CLOSED' " +
                            "   ELSE 'Unknown' " +
                            "   END  as STATUS " +
                            ", CM.APPROVED_BY, " +
                            " CM.APPROVED_ON, " +
                            " CN.DCN_REF_NO, " +
                            " 'CR' AS CR " +
                            "  from CR_OBJECTS CO " +
                            "  left join CR_MST CM on co.CR_ID = cm.CR_ID " +
                            " left join DOC_INFO DI on DI.IDOC_ID = CO.OBJECT_ID " +
                            "  left join DOC_INFO_REV DIR on DIR.IDOC_ID = DI.IDOC_ID " +
                            " and DIR.INT_REV_NO = CO.INT_REV_NO " +
                            "  left join REV_SERIES_DTL_MSTR RSDM on rsdm.REV_SERIES_ID = di.REV_SERIES_ID and rsdm.INTERNAL_REV_NO = CO.INT_REV_NO " +
                            "   left join DCN_OBJECTS DO on DO.OBJECT_TYPE = CO.OBJECT_TYPE and do.OBJECT_ID = co.OBJECT_ID and DO.DCN_ID=CO.DCN_ID " +
                            " left join DCN_MST CN on CN.DCN_ID = DO.DCN_ID " +
                            " where  " +
                            " CO.OBJECT_TYPE = " + CEnum.CR_OBJECT_TYPE.DOCUMENT.GetHashCode() +
                            " and CO.OBJECT_ID = " + iDocID;

                strSql[10] = "*,select DM.DCN_ID,DM.DCN_REF_NO,ISNULL(DIR.DOC_NO,DI.DOC_NO) AS DOC_NO, " +
                            "RSDM.EXTERNAL_REV_NO as REVISION_NO, " +
                            "CASE DM.STATUS " +
                            "   WHEN " + CEnum.DCNStatus.D_OPEN.GetHashCode() +
                            "   THEN 'OPEN' " +
                            "   WHEN " + CEnum.DCNStatus.D_WORKINGCOPY.GetHashCode() +
                            "   THEN 'WORK IN PROGRESS' " +
                            "   WHEN " + CEnum.DCNStatus.D_APPROVED.GetHashCode() +
                            "   THEN 'APPROVED' " +
                            "   WHEN " + CEnum.DCNStatus.D_REJECTED.GetHashCode() +
                            "   THEN 'REJECTED' " +
                            "   ELSE 'Unknown' " +
                            "   END  as STATUS " +
                            ", DM.APPROVED_BY," +
                            "DM.APPROVED_ON," +
                            "CR.CR_REF_NO,'CN' AS CN " +
                            "   from   DCN_OBJECTS DO" +
                            "   left join DCN_MST DM on DO.DCN_ID = dm.DCN_ID " +
                            "   left join DOC_INFO DI on DI.IDOC_ID = DO.OBJECT_ID" +
                            "  left join DOC_INFO_REV DIR on DIR.IDOC_ID = DI.IDOC_ID" +
                            " and DIR.INT_REV_NO = DO.REVISION_NO " +
                            "  left join REV_SERIES_DTL_MSTR RSDM on rsdm.REV_SERIES_ID = di.REV_SERIES_ID and rsdm.INTERNAL_REV_NO = DO.REVISION_NO " +
                            "  left join CR_MST CR on CR.CR_ID = DM.CR_ID " +
                            "  where  " +

                            "  OBJECT_TYPE = " + CEnum.CR_OBJECT_TYPE.DOCUMENT.GetHashCode() +
                            "  and OBJECT_ID = " + iDocID;


                cRet = CAccessGateway.GetData(strSql, ref roDsUsage, ref rsErr);

                if (cRet == CEnum.ReturnCodes.Success)
                {
                    if ((roDsUsage != null) &&
                        (roDsUsage.Tables.Count > 0) &&
                        (roDsUsage.Tables.Count == 11))
                    {
                        //Dataset and table modifications
                        roDsUsage.Tables[0].TableName = "PROJECTS";
                        roDsUsage.Tables[1].TableName = "TASKS";
                        roDsUsage.Tables[2].TableName = "CORRESPONDENCE";
                        roDsUsage.Tables[3].TableName = "PART";
                        roDsUsage.Tables[4].TableName = "XREF";
                        roDsUsage.Tables[5].TableName = "BOM";
                        roDsUsage.Tables[6].TableName = "TRANSMITTAL";
                        roDsUsage.Tables[7].TableName = "MOM";
                        roDsUsage.Tables[8].TableName = "REFERENCEDDOCUMENTS";
                        roDsUsage.Tables[9].TableName = "CR";
                        roDsUsage.Tables[10].TableName = "CN";
                        roDsUsage.AcceptChanges();

                        roDsUsage.Tables["CORRESPONDENCE"].Columns.Add("REPLAY_REQ", typeof(string));
                        roDsUsage.Tables["CORRESPONDENCE"].Columns.Add("MAIL_DIR", typeof(string));

                        foreach (DataRow dr in roDsUsage.Tables["CORRESPONDENCE"].Rows)
                        {
                            if ((dr["REPLY_REQUIRED"].ToString() != String.Empty) &&
                            (Convert.ToInt32(dr["REPLY_REQUIRED"].ToString()) == 1))
                            {
                                dr["REPLAY_REQ"] = "Yes";
                            }
                            if ((dr["REPLY_REQUIRED"].ToString() != String.Empty) &&
                                (Convert.ToInt32(dr["REPLY_REQUIRED"].ToString()) == 0))
                            {
                                dr["REPLAY_REQ"] = "No";
                            }

                            if ((dr["MAIL_DIRECTION"].ToString() != String.Empty) &&
                            (Convert.ToInt32(dr["MAIL_DIRECTION"].ToString()) == 1))
                            {
                                dr["MAIL_DIR"] = "Outgoing";
                            }
                            if ((dr["MAIL_DIRECTION"].ToString() != String.Empty) &&
                                (Convert.ToInt32(dr["MAIL_DIRECTION"].ToString()) == 0))
                            {
                                dr["MAIL_DIR"] = "Incoming";
                            }
                        }
                        roDsUsage.Tables["CORRESPONDENCE"].AcceptChanges();

                        // Exceptions in this block are discarded, as in GetUsageInformation.
                        try
                        {
                            if (roDsUsage.Tables["CORRESPONDENCE"].Rows.Count > 0)
                            {
                                DataTable oDt = roDsUsage.Tables["CORRESPONDENCE"].Clone();
                                int iId = -1;
                                foreach (DataRow dr in roDsUsage.Tables["CORRESPONDENCE"].Rows)
                                {
                                    if (iId != Convert.ToInt32(dr["IDOC_ID"].ToString()))
                                    {
                                        oDt.ImportRow(dr);
                                    }
                                    iId = Convert.ToInt32(dr["IDOC_ID"].ToString());
                                }

                                if (oDt != null && oDt.Rows.Count > 0)
                                {
                                    roDsUsage.Tables["CORRESPONDENCE"].Rows.Clear();
                                    roDsUsage.Tables["CORRESPONDENCE"].Merge(oDt);
                                    roDsUsage.Tables["CORRESPONDENCE"].AcceptChanges();
                                }
                            }

                            if (roDsUsage.Tables["CORRESPONDENCE"].Rows.Count > 0)
                            {
                                roDsUsage.Tables["CORRESPONDENCE"].DefaultView.Sort = "CORR_ID";
                            }
                        }
                        catch { }

                        foreach (DataRow dr in roDsUsage.Tables["TRANSMITTAL"].Rows)
                        {
                            if (dr["USER_REV_NO_VALUE"].ToString().Length <= 0)
                            {
                                dr["USER_REV_NO_VALUE"] = dr["REV_NO_VALUE"].ToString();
                            }

                            /*IF TRANSMITTAL IS WORK IN PROCESS THEN RECIVE_BACK_ON AND APP_STAT_CODE WILL BE NULL*/
                            if (dr["TRANS_STATUS"].ToString() != string.Empty)
                            {
                                if (Convert.ToInt32(dr["TRANS_STATUS"].ToString()) == (int)CEnum.ToBeStatus.WorkInProcess)
                                {
                                    dr["RECIVE_BACK_ON"] = System.DBNull.Value;
                                    dr["APP_STAT_CODE"] = System.DBNull.Value;
                                    dr["CLIENT_REF"] = System.DBNull.Value;
                                    dr["STATUS_DESC"] = System.DBNull.Value;
                                    if (dr.Table.Columns.Contains("STATUS_CODE"))
                                    {
                                        dr["STATUS_CODE"] = System.DBNull.Value;
                                    }
                                }
                            }

                            /*IF TRANSMITTAL IS INTERNAL TRANSMITTAL  THEN RECIVE_BACK_ON AND APP_STAT_CODE WILL BE NULL*/
                            if (dr["TRANS_CATEGORY"].ToString() != string.Empty)
                            {
                                // Both external and inter-office categories clear APP_STAT_CODE
                                // here, along with RECIVE_BACK_ON and CLIENT_REF.
                                if ((Convert.ToInt32(dr["TRANS_CATEGORY"].ToString()) == (int)CEnum.ToBeCategory.EXTERNAL_TRANSMITTAL) ||
                                    (Convert.ToInt32(dr["TRANS_CATEGORY"].ToString()) == (int)CEnum.ToBeCategory.INTER_OFFICE_TRANSMITTAL))
                                {
                                    dr["RECIVE_BACK_ON"] = System.DBNull.Value;
                                    dr["APP_STAT_CODE"] = System.DBNull.Value;
                                    dr["CLIENT_REF"] = System.DBNull.Value;
                                }
                            }
                        }
                        roDsUsage.Tables["TRANSMITTAL"].AcceptChanges();



                        riRetCode = CEnum.ReturnCodes.Success;
                    }
                }
            }
            catch (Exception ex)
            {
                rsErr = ex.Message;
            }
            return riRetCode;
        }

        /// <summary>
        /// Looks up one genealogy key in DOC_INFO, by FILE_ID when fType is File_Id and by IDOC_ID
        /// when it is Doc_Id; any other fType sends no query and returns Error. Success needs
        /// exactly one matching row, so no match or several matches return Error with GenoKey
        /// unchanged and rsErr possibly empty. A null GENO_KEY becomes an empty string,
        /// Convert.ToInt32 throws FormatException, and its message lands in rsErr.
        /// </summary>
        public CEnum.ReturnCodes GetGenoKey(Shared.Enumerators.FileIdentifier fType, int ObjId, ref int GenoKey, ref string rsErr)
        {
            CEnum.ReturnCodes riRetCode = CEnum.ReturnCodes.Error;
            CEnum.ReturnCodes cRet = CEnum.ReturnCodes.Error;
            // Created locally because GetData fills it through ref; it is not handed back to the
            // caller.
            DataSet oDsGenoKey = new DataSet();
            string[] strSql = new string[1];

            try
            {
                if (fType == Shared.Enumerators.FileIdentifier.File_Id)
                {
                    strSql[0] = "*,SELECT GENO_KEY FROM DOC_INFO WHERE FILE_ID = " + ObjId;
                    cRet = CAccessGateway.GetData(strSql, ref oDsGenoKey, ref rsErr);

                    if (cRet == CEnum.ReturnCodes.Success)
                    {
                        if ((oDsGenoKey.Tables.Count > 0) && (oDsGenoKey.Tables[0].Rows.Count == 1))
                        {
                            GenoKey = Convert.ToInt32(oDsGenoKey.Tables[0].Rows[0]["GENO_KEY"].ToString());
                            riRetCode = CEnum.ReturnCodes.Success;
                        }
                    }
                }
                else if (fType == Shared.Enumerators.FileIdentifier.Doc_Id)
                {
                    strSql[0] = "*,SELECT GENO_KEY FROM DOC_INFO WHERE IDOC_ID = " + ObjId;
                    cRet = CAccessGateway.GetData(strSql, ref oDsGenoKey, ref rsErr);

                    if (cRet == CEnum.ReturnCodes.Success)
                    {
                        if ((oDsGenoKey.Tables.Count > 0) && (oDsGenoKey.Tables[0].Rows.Count == 1))
                        {
                            GenoKey = Convert.ToInt32(oDsGenoKey.Tables[0].Rows[0]["GENO_KEY"].ToString());
                            riRetCode = CEnum.ReturnCodes.Success;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                rsErr = ex.Message;
            }
            return riRetCode;
        }

        /// <summary>
        /// Loads the property display metadata ordered by SEQUENCE. Built-in properties are marked
        /// with IS_CUSTOM_PROPERTY, CLASS_ID and CHAR_ID all set to 0. An empty result is an Error.
        /// </summary>
        public CEnum.ReturnCodes GetDocPropertiesToDisplay(ref DataSet roDsProperties, ref string rsErr)
        {
            // Any gateway result other than Error passes through unchanged once the empty check
            // below is passed.
            CEnum.ReturnCodes riRetCode = CEnum.ReturnCodes.Error;
            try
            {
                StringBuilder strBuilder = new StringBuilder();
                strBuilder.Append("*,SELECT 0 AS IS_CUSTOM_PROPERTY,0 AS CLASS_ID,0 AS CHAR_ID,FIELD_NAME,FIELD_NAME,FIELD_DESC,GROUP_NAME,DATA_TYPE,DATA_SIZE,IS_LOV,");
                strBuilder.Append(" IS_EDITABLE,IS_VISIBLE,SEQUENCE,IS_FOR_CORRESPONDENCE,GROUP_SEQUENCE");
                strBuilder.Append(" FROM DOC_PROPERTIES_DISPLAY ORDER BY SEQUENCE");

                string[] sSql = new string[1];
                sSql[0] = strBuilder.ToString();

                riRetCode = CAccessGateway.GetData(sSql, ref roDsProperties, ref rsErr);
                // On a gateway Error, roDsProperties is left as the gateway set it and rsErr
                // carries its message.
                if (riRetCode == CEnum.ReturnCodes.Error) return riRetCode;

                // A null DataSet, no tables or no rows also count as failure, but rsErr is not set
                // on this path, so it may be empty.
                if (roDsProperties == null || roDsProperties.Tables.Count == 0 || roDsProperties.Tables[0].Rows.Count == 0)
                {
                    riRetCode = CEnum.ReturnCodes.Error;
                    return riRetCode;
                }

                return riRetCode;
            }
            catch (Exception ex)
            {
                rsErr = ex.Message;
                riRetCode = CEnum.ReturnCodes.Error;
                return riRetCode;
            }
        }

        /// <summary>
        /// Loads release details for the documents whose ids are listed in sDcocIds as
        /// comma-separated integers. Each document needs a GENEALOGY row, a DP_LEVEL_DOC row and a
        /// FILE_INDEX row, since those are INNER JOINs; the order is LEFT JOINed, so a document
        /// without one still appears with a null ORDER_NO. Returns Error when nothing matches, when
        /// an id fails to parse, or when the gateway fails.
        /// </summary>
        public CEnum.ReturnCodes GetDocReleaseTemplate(string sDcocIds, ref DataSet oDsDocs, ref string rsErr)
        {
            CEnum.ReturnCodes riRetCode = CEnum.ReturnCodes.Error;
            try
            {
                StringBuilder oSb = new StringBuilder();
                oSb.Append("*,SELECT DI.IDOC_ID, DI.DOC_NO,DI.DOC_STATUS, DI.DOC_DESCRIPTION,FI.COUT_BY,FI.COUT_PATH,OM.ORDER_NO, OM.ORDER_SHORT_DESCRIPTION,DL.TRANSMITTAL_NEEDED,");
                // LCS_REV_USER_NO shows the user revision when it is non-empty and REV_NO_VALUE
                // otherwise; null and '' both count as empty, so USER_REV_NO_VALUE '' with
                // REV_NO_VALUE 'C' gives 'C'.
                oSb.Append(" DI.REV_NO_VALUE,CASE WHEN ISNULL(DI.USER_REV_NO_VALUE,'') = '' THEN DI.REV_NO_VALUE ELSE DI.USER_REV_NO_VALUE END AS LCS_REV_USER_NO,GENEALOGY.GENO_KEY, GENEALOGY.GENEALOGY_STRING FROM DOC_INFO DI LEFT JOIN ");
                oSb.Append(" ORDER_MASTER OM ON DI.ORDER_ID = OM.ORDER_ID INNER JOIN GENEALOGY ON DI.GENO_KEY = GENEALOGY.GENO_KEY");
                oSb.Append(" INNER JOIN  DP_LEVEL_DOC DL ON DI.GENO_KEY = DL.GENO_KEY ");
                oSb.Append(" INNER JOIN FILE_INDEX FI ON DI.FILE_ID = FI.FILE_ID ");
                // ToIdList runs before any query is sent, so a bad id throws here and the catch
                // returns Error with the parse message.
                oSb.Append(" WHERE  DI.IDOC_ID IN(" + ToIdList(sDcocIds) + ")");

                string[] sSql = new string[1];
                sSql[0] = oSb.ToString();

                riRetCode = CAccessGateway.GetData(sSql, ref oDsDocs, ref rsErr);
                if (riRetCode == CEnum.ReturnCodes.Error) return riRetCode;

                if (oDsDocs == null || oDsDocs.Tables.Count == 0 || oDsDocs.Tables[0].Rows.Count == 0)
                {
                    riRetCode = CEnum.ReturnCodes.Error;
                    return riRetCode;
                }

                return riRetCode;
            }
            catch (Exception ex)
            {
                rsErr = ex.Message;
                riRetCode = CEnum.ReturnCodes.Error;
                return riRetCode;
            }
        }

        /// <summary>
        /// Rebuilds a comma-separated id string by parsing and reprinting each piece, so the result
        /// holds only integers: " 12, 7 " becomes "12,7". A blank piece, as in "3,,4", or a
        /// non-numeric piece throws FormatException, a value beyond int range throws
        /// OverflowException, and a null string throws NullReferenceException;
        /// GetDocReleaseTemplate catches all of these.
        /// </summary>
        private static string ToIdList(string sIds)
        {
            return string.Join(",", sIds.Split(',').Select(s => int.Parse(s.Trim()).ToString()));
        }

        /// <summary>
        /// Returns through oDsDependent the documents the given document links to at its current
        /// revision, directly and through further links, one row per path with a LEVEL per hop.
        /// Nothing is returned and no exception escapes, so sErr is the only failure signal.
        /// </summary>
        public void GetDependentFiles(int viDocID, ref DataSet oDsDependent, ref string sErr)
        {
            // Kept at -1 when DOC_INFO has no row for the id, in which case the link query looks
            // for links at revision -1.
            int iRevNo = -1;
            string[] strSql = new string[1];
            DataSet oDs = null;
            CEnum.ReturnCodes riRetCode = CEnum.ReturnCodes.Error;

            try
            {
                strSql[0] = "*,SELECT [INT_REV_NO] FROM DOC_INFO where [IDOC_ID]=" + viDocID;
                riRetCode = CAccessGateway.GetData(strSql, ref oDs, ref sErr);
                if (riRetCode == CEnum.ReturnCodes.Error)
                {
                    // A gateway Error with an empty sErr does not throw; the method goes on with
                    // iRevNo still -1.
                    if (sErr.Length > 0) throw new ApplicationException(sErr);
                }

                if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                {
                    // TryParse sets iRevNo to 0 when the value is null or not a number, so a null
                    // INT_REV_NO searches revision 0, not -1.
                    int.TryParse(oDs.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out iRevNo);
                }

                // This is a recursive CTE. The anchor part takes the direct links of the document
                // at revision iRevNo as LEVEL 1. Each recursive step follows links from the previous
                // level's target, so a document linked through two hops gets LEVEL 2. Sorting by
                // LEVEL DESC lists the deepest dependencies first. UNION ALL keeps a document once
                // for every path that reaches it.
                strSql[0] = "*,WITH xrefs(IDOC_ID, INT_REV_NO, X_IDOC_ID, X_INT_REV_NO, IS_DEPENDENT, ORIGINAL_F_NAME, DOC_STATUS, LEVEL) AS " +
                    "(SELECT DIL.IDOC_ID, DIL.INT_REV_NO, DI.IDOC_ID AS X_IDOC_ID, DI.INT_REV_NO AS X_INT_REV_NO, DI.IS_DEPENDENT,FI.ORIGINAL_F_NAME,DI.DOC_STATUS,1 AS LEVEL" +
                    " FROM [DOC_INFO] DI INNER JOIN FILE_INDEX FI ON FI.FILE_ID = DI.FILE_ID" +
                    " INNER JOIN [DOC_INFO_LINKS] DIL ON DI.IDOC_ID = DIL.X_IDOC_ID AND DI.INT_REV_NO = DIL.X_INT_REV_NO " +
                    " WHERE DIL.IDOC_ID=" + viDocID + " AND DIL.INT_REV_NO = " + iRevNo + " UNION ALL SELECT DIL.IDOC_ID, DIL.INT_REV_NO, DI.IDOC_ID AS X_IDOC_ID, DI.INT_REV_NO AS X_INT_REV_NO,  " +
                    " DI.IS_DEPENDENT,FI.ORIGINAL_F_NAME,DI.DOC_STATUS,LEVEL+1 AS LEVEL FROM [DOC_INFO] DI INNER JOIN FILE_INDEX FI ON FI.FILE_ID = DI.FILE_ID" +
                    " INNER JOIN [DOC_INFO_LINKS] DIL ON DI.IDOC_ID=DIL.X_IDOC_ID AND DI.INT_REV_NO = DIL.X_INT_REV_NO " +
                    " INNER JOIN " + @"XREFS ON DIL.IDOC_ID=XREFS.X_IDOC_ID AND DIL.INT_REV_NO = XREFS.X_INT_REV_NO ) SELECT * FROM XREFS ORDER BY LEVEL DESC";

                // Results go straight into the caller's oDsDependent; on Error the thrown message
                // is sErr itself, so sErr keeps the gateway's text.
                riRetCode = CAccessGateway.GetData(strSql, ref oDsDependent, ref sErr);
                if (riRetCode == CEnum.ReturnCodes.Error)
                {
                    throw new ApplicationException(sErr);
                }
            }
            catch (Exception ex)
            {
                // Covers both the thrown ApplicationException and any other exception;
                // oDsDependent keeps whatever the gateway left in it.
                sErr = ex.Message;
            }
        }

        #endregion Functions
    }
}
