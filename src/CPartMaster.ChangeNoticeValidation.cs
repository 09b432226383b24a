/*
 * Decides whether a product document, BOM or part may be checked in, checked out or edited while a
 * change notice with a change request covers its current internal revision. Both ValidateCN_Rel
 * overloads build a subquery that finds the notice id for the object and send it inside a batch
 * through CAccessGateway.GetData. They then read the result tables by position, so the query array
 * order and the table indexes must stay in step. The longer overload runs the configured release
 * type (BLOCK, WARN, NO_ACTION) through checklist, request, attachment and workflow checks, and
 * calls CNHasWorkFlow for the notice's run. AutoCreateCNRequest calls the shorter overload for a
 * part and, after a Yes from the user, inserts an auto-created request for the notice.
 */
using CEnum = WBizLogics.CEnum;
using System;
using System.Data;
using System.Text;
using WDataAccess;
using WMsg;
using System.Runtime.CompilerServices;

namespace WBizLogics
{
    public partial class CPartMaster
    {
        /// <summary>
        /// To Find if changes notice is raised against the item being checkedout, edited
        /// if yes it returns the increment changes notice ID incase object is a document,
        /// if it is a bom or a part besides checking for document changes it also checks for changes made in 
        /// attached document along with bom or a part
        /// </summary>
        /// <param name="iObjId">doc id</param>
        /// <param name="iRunID">Workflow ID</param>		
        /// <param name="iObjType">doc type</param>
        /// <param name="iDCN_ID">DCN ID</param>
        /// <returns>1/-1</returns>
        public int ValidateCN_Rel(int iObjId, int iObjType, ref int iRunID, ref string sDCN_REF_NO, ref int iDCN_ID, DataTable oDt, ref string rsErr)
        {
            // Any exception raised while building, fetching or reading the tables is caught at the
            // end and turned into -1, with its message in rsErr.
            try
            {
                int r = -1;
                bool isActiveWF = false;
                DataSet ds = new DataSet();
                StringBuilder sbDocquery = new StringBuilder();// IDOC_ID
                StringBuilder sbDCNCheck = new StringBuilder();//DCN_ID
                StringBuilder sbDCNCheck1 = new StringBuilder();//DCN_REF_NO
                string[] sQuery = new string[9];
                // These are filled from the settings row and the notice row; a column that
                // int.TryParse can't read leaves 0 in them, not -1.
                int iChangeReleaseType = -1;
                int iCNStatus = -1;
                int iCNAttachMandate = -1;
                CEnum.ReturnCodes rCode = CEnum.ReturnCodes.Error;
                // All three outputs are reset first, so every early return reports a defined
                // state: run id -1, notice id -1 and an empty reference until a notice is found.
                iRunID = -1;
                iDCN_ID = -1;
                sDCN_REF_NO = string.Empty;
                // Only the three object types below fill the builders; for any other type both
                // stay empty and the batch is sent with empty subquery text.
                if (iObjType == (int)EnumObjectType.PRODUCT_DOC)
                {


                    // sbDocquery is a parenthesised subquery returning the DCN_ID whose
                    // DCN_OBJECTS row points at this document at its current INT_REV_NO, on a
                    // notice that carries a CR_ID; later queries paste it in as the right side of
                    // DCN_ID =, OBJECT_ID = or LINK_OBJECT_ID =.
                    sbDocquery.Append(" (SELECT DO.DCN_ID FROM DCN_OBJECTS DO");
                    sbDocquery.Append(" INNER JOIN DOC_INFO DI ON DO.OBJECT_ID=DI.IDOC_ID AND DO.REVISION_NO=DI.INT_REV_NO");
                    sbDocquery.Append(" INNER JOIN DCN_MST DM ON DO.DCN_ID=DM.DCN_ID AND DM.CR_ID IS NOT NULL");
                    sbDocquery.Append(" WHERE DO.OBJECT_TYPE= ");
                    sbDocquery.Append((int)EnumObjectType.PRODUCT_DOC);
                    sbDocquery.Append(" AND OBJECT_ID=");
                    sbDocquery.Append(iObjId + ")");

                    // sbDCNCheck is a standalone query over the same join that also returns the
                    // notice reference, its status and the checklist status; the left join leaves
                    // CL_STAT null when the notice has no checklist transaction.
                    sbDCNCheck.Append("*,SELECT DM.DCN_REF_NO,DM.DCN_ID,DM.STATUS,CTH.STATUS as CL_STAT  FROM DCN_OBJECTS DO");
                    sbDCNCheck.Append(" INNER JOIN DOC_INFO DI ON DO.OBJECT_ID=DI.IDOC_ID  AND DO.REVISION_NO=DI.INT_REV_NO");
                    sbDCNCheck.Append(" INNER JOIN DCN_MST DM ON DO.DCN_ID=DM.DCN_ID AND DM.CR_ID IS NOT NULL");
                    sbDCNCheck.Append(" LEFT OUTER JOIN CHKL_TRN_HDR CTH ON DM.CHECKLIST_ID=CTH.CHKL_TRN_ID");
                    sbDCNCheck.Append(" WHERE DO.OBJECT_TYPE= ");
                    sbDCNCheck.Append((int)EnumObjectType.PRODUCT_DOC);
                    sbDCNCheck.Append(" AND OBJECT_ID=");
                    sbDCNCheck.Append(iObjId);


                }
                else if (iObjType == (int)EnumObjectType.BOM)
                {



                    // Same pair of queries for a BOM, matched on BOM_HDR.BOM_ID and its current
                    // internal revision.
                    sbDocquery.Append(" ( SELECT DO.DCN_ID FROM DCN_OBJECTS DO");
                    sbDocquery.Append(" INNER JOIN BOM_HDR BH ON DO.OBJECT_ID=BH.BOM_ID  AND DO.REVISION_NO=BH.INT_REV_NO ");
                    sbDocquery.Append(" INNER JOIN DCN_MST DM ON DO.DCN_ID=DM.DCN_ID AND DM.CR_ID IS NOT NULL");
                    sbDocquery.Append(" WHERE DO.OBJECT_TYPE= ");
                    sbDocquery.Append((int)EnumObjectType.BOM);
                    sbDocquery.Append(" AND OBJECT_ID= ");
                    sbDocquery.Append(iObjId + ")");
                    sbDCNCheck.Append("*,SELECT DM.DCN_REF_NO,DM.DCN_ID,DM.STATUS,CTH.STATUS as CL_STAT FROM DCN_OBJECTS DO");
                    sbDCNCheck.Append(" INNER JOIN BOM_HDR BH ON DO.OBJECT_ID=BH.BOM_ID AND DO.REVISION_NO=BH.INT_REV_NO ");
                    sbDCNCheck.Append(" INNER JOIN DCN_MST DM ON DO.DCN_ID=DM.DCN_ID AND DM.CR_ID IS NOT NULL");
                    sbDCNCheck.Append(" LEFT OUTER JOIN CHKL_TRN_HDR CTH ON DM.CHECKLIST_ID=CTH.CHKL_TRN_ID");
                    sbDCNCheck.Append(" WHERE DO.OBJECT_TYPE= ");
                    sbDCNCheck.Append((int)EnumObjectType.BOM);
                    sbDCNCheck.Append(" AND OBJECT_ID= ");
                    sbDCNCheck.Append(iObjId);



                }
                else if (iObjType == (int)EnumObjectType.PRODUCT_STRUCTURE)
                {




                    // Same pair for a part, matched on PART_MASTER.PART_ID and its current
                    // internal revision.
                    sbDocquery.Append(" ( SELECT DO.DCN_ID FROM DCN_OBJECTS DO");
                    sbDocquery.Append(" INNER JOIN PART_MASTER PM ON DO.OBJECT_ID=PM.PART_ID  AND DO.REVISION_NO=PM.INT_REV_NO ");
                    sbDocquery.Append(" INNER JOIN DCN_MST DM ON DO.DCN_ID=DM.DCN_ID AND DM.CR_ID IS NOT NULL");
                    sbDocquery.Append(" WHERE DO.OBJECT_TYPE= ");
                    sbDocquery.Append((int)EnumObjectType.PRODUCT_STRUCTURE);
                    sbDocquery.Append(" AND OBJECT_ID= ");
                    sbDocquery.Append(iObjId + ")");
                    sbDCNCheck.Append("*,SELECT DM.DCN_REF_NO,DM.DCN_ID,DM.STATUS,CTH.STATUS as CL_STAT FROM DCN_OBJECTS DO");
                    sbDCNCheck.Append(" INNER JOIN PART_MASTER PM ON DO.OBJECT_ID=PM.PART_ID AND DO.REVISION_NO=PM.INT_REV_NO ");
                    sbDCNCheck.Append(" INNER JOIN DCN_MST DM ON DO.DCN_ID=DM.DCN_ID AND DM.CR_ID IS NOT NULL");
                    sbDCNCheck.Append(" LEFT OUTER JOIN CHKL_TRN_HDR CTH ON DM.CHECKLIST_ID=CTH.CHKL_TRN_ID");
                    sbDCNCheck.Append(" WHERE DO.OBJECT_TYPE= ");
                    sbDCNCheck.Append((int)EnumObjectType.PRODUCT_STRUCTURE);
                    sbDCNCheck.Append(" AND OBJECT_ID= ");
                    sbDCNCheck.Append(iObjId);

                }

                // The batch position of each query becomes its table index in ds, and the checks
                // below read ds.Tables[0] to ds.Tables[8] by those positions.
                sQuery = new string[9];
                sQuery[0] = sbDCNCheck.ToString();
                // Table 1 holds the change request settings; only its first row is read, giving
                // the release type and whether a notice attachment is required.
                sQuery[1] = "*,SELECT CN_REL_TYPE,CN_ATTACH_IS_MANDATORY  FROM CONFIG_CR ";  //CR Settings       
                // Table 2 lists the live objects on the same notice, with one union branch per
                // object type. It skips documents with DOC_STATUS 3 and BOMs or parts in Obsolete
                // status, and BOM rows report the parent part's number as OBJECT_NO. Its row count
                // and OBJECT_TYPE values drive the multi-object test under WARN.
                sQuery[2] = "*, SELECT DI.DOC_STATUS AS OBJ_STAT  ,DI.DOC_NO as OBJECT_NO,DO.OBJECT_ID,DO.OBJECT_TYPE "
                            + " FROM DCN_OBJECTS DO  INNER JOIN DOC_INFO DI ON DI.IDOC_ID=DO.OBJECT_ID   and DI.DOC_STATUS<>3 WHERE DCN_ID= " + sbDocquery.ToString() + " AND OBJECT_TYPE= " + (int)EnumObjectType.PRODUCT_DOC +
                            " UNION  SELECT BH.BOM_STATUS AS OBJ_STAT ,PM.PART_NO as OBJECT_NO,DO.OBJECT_ID,DO.OBJECT_TYPE "
                            + " FROM DCN_OBJECTS DO   INNER JOIN BOM_HDR BH ON BH.BOM_ID=DO.OBJECT_ID   AND BH.BOM_STATUS <> " + (int)CEnum.EnumStatus.Obsolete
                            + " INNER JOIN PART_MASTER PM ON PM.PART_ID=BH.PARENT_PART_ID "
                            + " WHERE DCN_ID= " + sbDocquery.ToString() + " AND OBJECT_TYPE= " + (int)EnumObjectType.BOM +
                            " UNION  SELECT PM.PART_STATUS AS OBJ_STAT ,PM.PART_NO as OBJECT_NO,DO.OBJECT_ID,DO.OBJECT_TYPE "
                            + " FROM DCN_OBJECTS DO   INNER JOIN PART_MASTER PM ON PM.PART_ID=DO.OBJECT_ID   AND PM.PART_STATUS <> " + (int)CEnum.EnumStatus.Obsolete
                            + " WHERE DCN_ID= " + sbDocquery.ToString() + " AND OBJECT_TYPE= " + (int)EnumObjectType.PRODUCT_STRUCTURE;
                // Table 3 is the number of requests on the notice still in Pending status.
                sQuery[3] = "*, select count(*) CNT from DCN_REQUEST_DET where REQUEST_STATUS =" + (int)CEnum.EnumPartCNReqStatus.Pending + "  AND DCN_ID=" + sbDocquery.ToString();
                // Table 4 is the number of requests on the notice not in Released status whose
                // object has no Approved request on the same notice.
                sQuery[4] = "*, select count(*) CNT from DCN_REQUEST_DET DR1 where DCN_ID = " + sbDocquery.ToString() + @" and REQUEST_STATUS <> "
                            + (int)CEnum.EnumPartCNReqStatus.Released
                            + " and OBJECT_ID not in (select distinct DR2.object_id from  DCN_REQUEST_DET DR2 where DR1.OBJECT_ID=DR2.OBJECT_ID "
                            + " and DR1.OBJECT_type=DR2.OBJECT_type  and REQUEST_STATUS =" + (int)CEnum.EnumPartCNReqStatus.Approved + " and DCN_ID =  "
                            + sbDocquery.ToString() + ") ";
                // Table 5 holds the request attachments linked to the notice, with the user who
                // has each file checked out in COUT_BY.
                sQuery[5] = "*,SELECT DOC_ID_ASSO,FILE_INDEX.COUT_BY FROM DOC_INFO_ASSO INNER JOIN FILE_INDEX ON FILE_INDEX.FILE_ID = DOC_INFO_ASSO.FILE_ID WHERE ASSOCIATION_TYPE="
                                + (int)CEnum.EnumAssociationType.REQUEST + " AND LINK_OBJECT_ID=" + sbDocquery.ToString();
                // Table 6 is the number of stages, other than a Start stage, that an ActiveRunning
                // routing step of the notice's workflow run was sent to; it is read only for
                // guided workflows.
                sQuery[6] = "*,select COUNT(*) CNT from WF_STAGE_DET WSD " +
                            "  inner join WF_TEAM_MST WFT ON WFT.WF_ID=WSD.WF_ID " +
                            " inner join WF_RUN WR ON WFT.WF_TEAM_ID=WR.WF_TEAM_ID AND WR.OBJECT_ID=" + sbDocquery.ToString() + " AND WR.OBJECT_TYPE='DCN' " +
                            "WHERE STAGE_ID IN (SELECT SENT_TO_STAGE_ID FROM WF_RUN_ROUTING_HISTORY WRH WHERE WR.RUN_ID=WRH.RUN_ID AND WRH.STATUS=" + (int)CEnum.EnumWFStatus.ActiveRunning + " ) " +
                            "AND STAGE_TYPE<>" + (int)CEnum.EnumStageTypes.Start + " ";
                // Table 7 holds the notice's workflow run id and its guided flag.
                sQuery[7] = "*,select run_id,GUIDED_UNGUIDED from wf_run where object_type='DCN' and object_id=" + sbDocquery.ToString();
                // Table 8 is the number of objects on the notice that have no request with a
                // status other than Accepted on the same notice.
                sQuery[8] = "*,select count(*) from DCN_objects DR1 " +
                    " where dcn_id = " + sbDocquery.ToString() + "" +
                    " and OBJECT_ID not in ( select distinct DR2.object_id from  DCN_REQUEST_DET DR2 where DR1.OBJECT_ID=DR2.OBJECT_ID" +
                    "  and DR1.OBJECT_type=DR2.OBJECT_type  and REQUEST_STATUS <>" + (int)CEnum.EnumPartCNReqStatus.Accepted + "" +
                    " and DCN_ID =" + sbDocquery.ToString() + ") ";
                // A single round trip returns all nine tables; an Error code ends the method with
                // -1 before any table is read.
                rCode = CAccessGateway.GetData(sQuery, ref ds, ref sErr);

                if (rCode == CEnum.ReturnCodes.Error)
                {
                    rsErr = WMsg.MsgManager.GetMessage("M_5678");
                    return -1;
                }

                // No row in table 0 means no notice with a change request covers the current
                // revision, so the object is free: id 0, empty reference, result 1.
                if (ds.Tables[0].Rows.Count == 0)
                {
                    iDCN_ID = 0;
                    sDCN_REF_NO = string.Empty;
                    return 1;
                }

                // CLStat starts at APPROVED, so a notice with no checklist, where CL_STAT comes
                // back null, passes the checklist test under WARN.
                int CLStat = (int)EnumCheckOutStatus.APPROVED;
                int CNworkFlowStatus = -1;
                // Only the first row is used; if the object sits on several notices, the row order
                // from the database decides which one is checked.
                int.TryParse(ds.Tables[0].Rows[0]["DCN_ID"].ToString(), out iDCN_ID);
                sDCN_REF_NO = ds.Tables[0].Rows[0]["DCN_REF_NO"].ToString();
                int.TryParse(ds.Tables[0].Rows[0]["STATUS"].ToString(), out iCNStatus);
                if (ds.Tables[0].Rows[0]["CL_STAT"] != DBNull.Value)
                {
                    int.TryParse(ds.Tables[0].Rows[0]["CL_STAT"].ToString(), out CLStat);
                }

                // A non-positive DCN_ID, including the 0 left by a failed parse, is treated the
                // same as no notice.
                if (iDCN_ID < 1)
                {
                    iDCN_ID = 0;
                    sDCN_REF_NO = string.Empty;
                    return 1;
                }

                //Checkin,cancel checkout in case of accepted or cancelled CN
                if (iCNStatus == (int)CEnum.EnumCNStatus.Accepted || iCNStatus == (int)CEnum.EnumCNStatus.Cancelled)
                {
                    sDCN_REF_NO = string.Empty;
                    iDCN_ID = 0;
                    return 1;
                }
                // Without a settings row the release type can't be known, so a notice that is
                // found blocks the object with an error.
                if (ds.Tables[1].Rows.Count == 0)
                {
                    rsErr = WMsg.MsgManager.GetMessage("M_6109");
                    return -1;//DCN_ID is grater than 1 but doesnt exist (deleted) in  config check options master

                }
                int.TryParse(ds.Tables[1].Rows[0]["CN_REL_TYPE"].ToString(), out iChangeReleaseType);
                int.TryParse(ds.Tables[1].Rows[0]["CN_ATTACH_IS_MANDATORY"].ToString(), out iCNAttachMandate);
                if (iChangeReleaseType == (int)cCNFilters.CNRelType.BLOCK)//new way of cn
                {
                    /* A DOCUMENT CAN NORMALLY BE CHECKEDOUT OR CHECKED IN ONLY IF THE CN WAS ACCEPTED OR COMPLETED
                     * SO WHEN ANY KIND OF RELEASE IN ANY WAY IS INVOLVED WE CAN SEND THAT TO WFE */
                    if (iCNStatus == (int)CEnum.EnumCNStatus.UnderCreation || iCNStatus == (int)CEnum.EnumCNStatus.Completed)
                    {
                        // The reference number and a closing parenthesis are appended to the
                        // message, a pattern each error below repeats. Any other status falls
                        // through to the final return 1 with the notice id and reference still set
                        // for the caller.
                        rsErr = WMsg.MsgManager.GetMessage("M_7491") + sDCN_REF_NO + ")";
                        return -1;//when CN is in incomplete status , no release can happen no matter what
                    }
                    /* now the CN is either in accepted state or in approval pending state
                     * in both the cases, normal chechin checkout done not happen...*/
                }
                else if (iChangeReleaseType == (int)cCNFilters.CNRelType.WARN)//old way of cn
                {
                    // With more than one live object on the notice, the checks below still run
                    // only when a document is validated against a non-empty oDt and every object
                    // on the notice is a document listed in oDt's IDOC_ID column. In every other
                    // case the object is released from the notice with id 0 and result 1.
                    if (ds.Tables[2].Rows.Count > 1)//checking the cn releases all the objects
                    {
                        //// Under CR logic added check to identify whether the added objects have been released by CN
                        if (iObjType == (int)EnumObjectType.PRODUCT_DOC && oDt != null && oDt.Rows.Count > 0)
                        {
                            DataRow[] drSelectRows = null;
                            // Any BOM on the same notice frees the document straight away.
                            drSelectRows = ds.Tables[2].Select("OBJECT_TYPE=" + (int)EnumObjectType.BOM);
                            if (drSelectRows != null && drSelectRows.Length > 0)
                            {
                                iDCN_ID = 0;
                                sDCN_REF_NO = string.Empty;
                                return 1;
                            }
                            // Likewise any part on the same notice frees the document.
                            drSelectRows = ds.Tables[2].Select("OBJECT_TYPE=" + (int)EnumObjectType.PRODUCT_STRUCTURE);
                            if (drSelectRows != null && drSelectRows.Length > 0)
                            {
                                iDCN_ID = 0;
                                sDCN_REF_NO = string.Empty;
                                return 1;
                            }
                            drSelectRows = null;
                            drSelectRows = ds.Tables[2].Select("OBJECT_TYPE=" + (int)EnumObjectType.PRODUCT_DOC);
                            DataRow[] drObj = null;
                            if (drSelectRows.Length > 0)
                            {
                                foreach (DataRow drTemp in drSelectRows)
                                {
                                    // Example: notice objects 10, 11 and 12 against an oDt holding
                                    // IDOC_ID 10 and 11. Object 12 finds no row, so the method
                                    // returns 1 with id 0 and skips every check below.
                                    drObj = oDt.Select("IDOC_ID=" + drTemp["OBJECT_ID"].ToString());
                                    ////Should not allow to checkin/checkout if a document is not a part 
                                    if (drObj.Length == 0)
                                    {
                                        iDCN_ID = 0;
                                        sDCN_REF_NO = string.Empty;
                                        return 1;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A BOM, a part, or a document checked with a null or empty oDt is
                            // never held by a multi-object notice.
                            iDCN_ID = 0;
                            sDCN_REF_NO = string.Empty;
                            return 1;
                        }
                    }

                    // From here the notice applies to this object; each check below returns -1
                    // with a message on the first failure, in this order.
                    if (!(CLStat == (int)EnumCheckOutStatus.APPROVED))
                    {
                        rsErr = WMsg.MsgManager.GetMessage("M_7492") + sDCN_REF_NO + ")";//Checklist not approved
                        return -1;
                    }
                    if (ds.Tables[8].Rows.Count > 0 && ds.Tables[8].Rows[0][0] != System.DBNull.Value && Convert.ToInt32(ds.Tables[8].Rows[0][0].ToString()) > 0 && !(iChangeReleaseType == (int)cCNFilters.CNRelType.WARN))
                    {
                        rsErr = WMsg.MsgManager.GetMessage("M_5397") + sDCN_REF_NO + ")";//There are objects in Part CN which were not accepted. Cannot release the CN.
                        return -1;
                    }
                    // Any Pending request on the notice blocks the object.
                    if (ds.Tables[3].Rows.Count > 0 && ds.Tables[3].Rows[0]["CNT"] != DBNull.Value
                        && Convert.ToInt32(ds.Tables[3].Rows[0]["CNT"].ToString()) > 0)
                    {
                        rsErr = WMsg.MsgManager.GetMessage("M_6920") + sDCN_REF_NO + ")";
                        return -1;
                    }
                    // Blocks when some request is neither Released nor matched by an Approved
                    // request for the same object on this notice.
                    if (ds.Tables[4].Rows.Count > 0 && ds.Tables[4].Rows[0]["CNT"] != DBNull.Value
                        && Convert.ToInt32(ds.Tables[4].Rows[0]["CNT"].ToString()) > 0)
                    {
                        rsErr = WMsg.MsgManager.GetMessage("M_5396") + sDCN_REF_NO + ")";
                        //There are objects in Part Change Notice which are not Accepted or Cancelled.Please complete status
                        return -1;
                    }
                    // Every attachment row is scanned, and one still checked out by anybody blocks
                    // the object. This message is built from fixed English text rather than from
                    // the message manager.
                    if (ds.Tables[5].Rows.Count > 0)
                    {
                        DataRow[] dr = ds.Tables[5].Select("COUT_BY is not null");
                        if (dr.Length > 0)
                        {
                            rsErr = "Related CN's attachment is in Check out status. (CN Ref No : " + sDCN_REF_NO + ")";
                            return -1;
                        }
                    }

                    // When the settings make attachments mandatory, a notice with no attachment
                    // rows in table 5 blocks the object.
                    if (iCNAttachMandate == (int)cCNFilters.CNAttachMand.YES)
                    {
                        if (ds.Tables[5].Rows.Count < 1)
                        {
                            rsErr = WMsg.MsgManager.GetMessage("M_5514") + sDCN_REF_NO + ")";
                            return -1;
                        }
                    }
                    // CNHasWorkFlow looks up WF_RUN for the notice id. Its flag output is true
                    // whenever a run row exists, whatever that run's status. Any error it reports
                    // is replaced by this method's own message.
                    r = CNHasWorkFlow(iDCN_ID, ref isActiveWF, ref CNworkFlowStatus, ref rsErr);
                    if (r == -1)//error
                    {
                        rsErr = WMsg.MsgManager.GetMessage("M_6114") + sDCN_REF_NO + ")";
                        return -1;
                    }
                    else
                    {
                        if (isActiveWF)
                        {
                            int iWFType = 0;
                            // The run id and guided flag come from table 7 of the same batch, not
                            // from CNHasWorkFlow. A missing row, or a run id below 1 (including 0
                            // from a failed parse), is an error.
                            if (ds.Tables[7].Rows.Count > 0)
                            {
                                int.TryParse(ds.Tables[7].Rows[0]["RUN_ID"].ToString(), out iRunID);
                                int.TryParse(ds.Tables[7].Rows[0]["GUIDED_UNGUIDED"].ToString(), out iWFType);
                                if (iRunID < 1)
                                {
                                    rsErr = WMsg.MsgManager.GetMessage("M_6112") + sDCN_REF_NO + ")";
                                    return -1;
                                }
                            }
                            else
                            {
                                rsErr = WMsg.MsgManager.GetMessage("M_6111") + sDCN_REF_NO + ")";
                                return -1;
                            }
                            // Only a guided workflow is blocked by a stage still active beyond
                            // Start; an unguided run passes with iRunID set for the caller.
                            if (iWFType == (int)CEnum.WFType.GUIDED)
                            {
                                if (ds.Tables[6].Rows.Count > 0 && ds.Tables[6].Rows[0]["CNT"] != System.DBNull.Value
                                    && Convert.ToInt32(ds.Tables[6].Rows[0]["CNT"].ToString()) > 0)
                                {
                                    rsErr = WMsg.MsgManager.GetMessage("M_6771") + sDCN_REF_NO + ")";
                                    return -1;
                                }
                            }
                        }
                        else
                        {
                            // With no run for the notice, the run id output goes back to -1 and
                            // the method ends with result 1 and the notice id set.
                            iRunID = -1;
                        }
                    }
                }
                else if (iChangeReleaseType == (int)cCNFilters.CNRelType.NO_ACTION)//both
                {
                    // NO_ACTION clears the message and the reference but leaves iDCN_ID at the
                    // notice id.
                    rsErr = string.Empty;
                    sDCN_REF_NO = string.Empty;
                    return 1;
                }
                // Reached by a BLOCK notice in a releasable status, by a WARN notice that passed
                // every check, and by any release type not named above; the notice id and
                // reference stay set.
                return 1;
            }
            catch (Exception exc)
            {
                // Failures to fetch or read are reported the same way as refused checks, so the
                // result alone doesn't tell them apart.
                rsErr = exc.Message;
                return -1;
            }
        }
        /// <summary>
        /// Reports whether the notice with id iObjId has a WF_RUN row and, through isNotActive,
        /// that run's STATUS. It returns 1 on success and -1 on a non-positive id, a failed query
        /// or an unreadable status. isNotActive is written only on success, and bHasWF is left
        /// untouched on a bad id or a failed query.
        /// </summary>
        private int CNHasWorkFlow(int iObjId, ref bool bHasWF, ref int isNotActive, ref string rsErr)
        {
            int r = 1;
            String[] sQuery = new String[1];
            DataSet ds = new DataSet();
            CEnum.ReturnCodes rCode = CEnum.ReturnCodes.Error;
            // An id below 1 can't belong to a notice, so the query is skipped and the message is
            // set.
            if (iObjId < 1)
            {
                r = -1;
                rsErr = WMsg.MsgManager.GetMessage("M_6565");
            }
            else
            {
                try
                {
                    // Only the first run row is read if the notice has several.
                    sQuery[0] = "*,select RUN_ID,STATUS from WF_RUN WHERE OBJECT_ID = " + iObjId.ToString() + " and OBJECT_TYPE = 'DCN'";
                    rCode = CAccessGateway.GetData(sQuery, ref ds, ref sErr);
                    if (rCode == CEnum.ReturnCodes.Error)
                    {
                        // A failed query sets -1 but leaves rsErr unchanged, so the caller
                        // supplies its own message.
                        r = -1;
                    }
                    else if (ds.Tables[0].Rows.Count < 1)
                    {
                        // With no run, bHasWF is false and the status is reported as
                        // ActiveNotRunning, so callers still see a defined value.
                        bHasWF = false;
                        isNotActive = (int)CEnum.EnumWFStatus.ActiveNotRunning;
                    }
                    else
                    {
                        bHasWF = true;
                        // A STATUS that isn't a whole number makes Convert.ToInt32 throw, and the
                        // catch turns that into -1; bHasWF has already been set to true by then.
                        isNotActive = Convert.ToInt32(ds.Tables[0].Rows[0]["STATUS"].ToString().Trim());
                    }
                }
                catch (Exception exc)
                {
                    r = -1;
                    rsErr = exc.Message;
                }
            }
            return r;
        }
        /// <summary>
        /// Checks the part against its change notice and, when a notice still holds it, asks the
        /// user whether to raise a request. On Yes it inserts one auto-created row in
        /// DCN_REQUEST_DET. It returns Success when no notice holds the part, when validation
        /// returns -1, or after the insert. It returns Error when the user answers No or when any
        /// step throws, because the catch leaves the status at Error.
        /// </summary>
        public CEnum.ReturnCodes AutoCreateCNRequest(int iPartID, ref DataSet oDsPartDetails, ref string sErr)
        {
            CEnum.ReturnCodes oReturnStatus = CEnum.ReturnCodes.Error;
            CEnum.ReturnCodes rCode = CEnum.ReturnCodes.Error;
            cCommon ocommon = new cCommon(ref oTools);
            string sMsg = string.Empty;
            int iCNID = -1;
            int iRunID = -1;
            string rsErr = string.Empty;

            DataTable dtCNNo = new DataTable();
            DataSet dsAcc = null;
            int iGenCode = -1;
            string sQueryWF = string.Empty;

            // dtMaxCR is created empty and is only passed to the validator; dsMaxCR starts null
            // and is filled by GetData.
            DataTable dtMaxCR = new DataTable();
            DataSet dsMaxCR = null;
            int iRequestID = -1;
            string sAppDate = null;
            try
            {
                string[] sQuery = new string[1];
                string[] sQuery1 = new string[1];
                // The server date is fetched first because every date column of the insert uses
                // it; a failure throws, and the method returns Error.
                rCode = CAccessGateway.GetDate(ref sAppDate, ref sErr);

                if (rCode == CEnum.ReturnCodes.Error)
                {
                    throw new Exception("Failed to get server date.");
                }

                // Check if there is Pending or Rejeceted State for any of the request
                if (ValidateCN_Rel(iPartID, (int)EnumObjectType.PRODUCT_STRUCTURE, ref iRunID, ref iCNID, dtMaxCR, ref rsErr) == 1)
                {
                    // Not editable agasint CN
                    if (iCNID > 0)
                    {
                        // The Yes/No prompt defaults to No, so pressing Enter refuses and the
                        // method returns Error.
                        if (System.Windows.Forms.MessageBox.Show(WMsg.MsgManager.GetMessage("M_7695"), CAccessGateway.msAppName, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question, System.Windows.Forms.MessageBoxDefaultButton.Button2) == System.Windows.Forms.DialogResult.Yes)
                        {
                            // The next request id is the largest REQUEST_ID across DCN_REQUEST_DET
                            // and CR_REQUESTS plus one, so both tables share one numbering.
                            // Example: maxima of 41 and 57 give 58; two empty tables give 0
                            // through ISNULL and then 1.
                            sQuery1[0] = @"*, SELECT ISNULL(MAX(REQ_ID),0) AS REQ_ID FROM ((SELECT ISNULL(MAX(REQUEST_ID),0) AS REQ_ID FROM DCN_REQUEST_DET) 
                                            UNION (SELECT ISNULL(MAX(REQUEST_ID),0) AS REQ_ID FROM CR_REQUESTS)) MAX_TABLE ";
                            rCode = CAccessGateway.GetData(sQuery1, ref dsMaxCR, ref sErr);
                            if (rCode == CEnum.ReturnCodes.Error)
                            {
                                throw new Exception("Unable to fetch requested number.");
                            }
                            // If the max query yields no table or row, nothing is inserted and the
                            // method still returns Success.
                            if (dsMaxCR != null && dsMaxCR.Tables.Count > 0 && dsMaxCR.Tables[0].Rows.Count > 0)
                            {
                                if (dsMaxCR.Tables[0].Rows[0]["REQ_ID"].ToString() != "")
                                    iRequestID = int.Parse(dsMaxCR.Tables[0].Rows[0]["REQ_ID"].ToString()) + 1;
                                else
                                    iRequestID = 1;
                                // Single quotes in the login name are doubled because the name is
                                // pasted into the SQL text.
                                string sLoginName = (CAccessGateway.msLoginName ?? string.Empty).Replace("'", "''");
                                // Inserts the request for this part against the notice, with the
                                // user as requester, editor and acceptor. The server date fills
                                // all three date columns, and REQUEST_STATUS and AUTOCREATE are
                                // both set to 1.
                                sQuery1[0] = "INSERT INTO DCN_REQUEST_DET" +
                                             "(DCN_ID,REQUEST_ID,REQUEST_BY,REQUEST_ON,LAST_EDITED_BY,LAST_EDITED_ON,ACCEPTED_BY,ACCEPTED_ON,DESC_OF_CHANGE_NEEDED," +
                                             "REASON_FOR_CHANGE,REQUEST_STATUS,CAUSE_CODE,PRIORITY,REQUEST_REMARKS,OBJECT_ID,OBJECT_TYPE,AUTOCREATE) VALUES(" + iCNID + "," + iRequestID + ",N'" + sLoginName + "',N'" + sAppDate +
                                             "',N'" + sLoginName + "',N'" + sAppDate + "','" + sLoginName + "',N'" + sAppDate + @"',N'Part CN automatically got released as there is no change in the part information',N''," +
                                             "1,N'','',''," + iPartID + "," + (int)EnumObjectType.PRODUCT_STRUCTURE + ",1)";
                                // An execution error rethrows sErr, and the catch turns that into
                                // an Error result.
                                rCode = CAccessGateway.ExecuteSQL(sQuery1, ref sQuery, ref sErr);
                                if (rCode == CEnum.ReturnCodes.Error)
                                {
                                    throw new Exception(sErr);
                                }

                            }
                        }
                        else
                        {
                            // No keeps the request from being created and reports Error to the
                            // caller.
                            oReturnStatus = CEnum.ReturnCodes.Error;
                            return CEnum.ReturnCodes.Error;
                        }
                    }
                }
                else
                {
                    // When validation returns -1, only iGenCode is set and the method still goes
                    // on to report Success.
                    iGenCode = -1;
                }
                oReturnStatus = CEnum.ReturnCodes.Success;
            }
            catch (Exception)
            {
            }
            finally
            {
                dsAcc = null;
            }
            // The result is Error unless the try block reached its last line, since the catch
            // doesn't change the status.
            return oReturnStatus;
        }

        /// <summary>
        /// To Find if changes notice is raised against the item being checkedout, edited
        /// if yes it returns the increment changes notice ID incase object is a document,
        /// if it is a bom or a part besides checking for document changes it also checks for changes made in 
        /// attached document along with bom or a part
        /// </summary>
        /// <param name="iObjId">doc id</param>
        /// <param name="iRunID">Workflow ID</param>		
        /// <param name="iObjType">doc type</param>
        /// <param name="iDCN_ID">DCN ID</param>
        /// <returns>1/-1</returns>
        public int ValidateCN_Rel(int iObjId, int iObjType, ref int iRunID, ref int iDCN_ID, DataTable oDt, ref string rsErr)
        {
            // This shorter overload fetches only the notice row, the settings and one count. It
            // returns 1 with id 0 when no notice covers the current revision or the notice is
            // Accepted or Cancelled. It returns 1 with the notice id only for a WARN notice with
            // no request for this object and optional attachments, and -1 in every other case.
            try
            {
                int r = -1;
                bool isActiveWF = false;
                DataSet ds = new DataSet();
                StringBuilder sbDocquery = new StringBuilder();// IDOC_ID
                StringBuilder sbDCNCheck = new StringBuilder();//DCN_ID
                StringBuilder sbDCNCheck1 = new StringBuilder();//DCN_REF_NO
                string[] sQuery = new string[9];
                int iChangeReleaseType = -1;
                int iCNStatus = -1;
                int iCNAttachMandate = -1;
                // Unlike the longer overload, the reference number is a local here and never
                // reaches the caller.
                string sDCN_REF_NO = string.Empty;
                CEnum.ReturnCodes rCode = CEnum.ReturnCodes.Error;
                iRunID = -1;
                iDCN_ID = -1;
                sDCN_REF_NO = string.Empty;
                // The three object types build the same subquery and notice query as the longer
                // overload; any other type leaves both empty.
                if (iObjType == (int)EnumObjectType.PRODUCT_DOC)
                {


                    sbDocquery.Append(" (SELECT DO.DCN_ID FROM DCN_OBJECTS DO");
                    sbDocquery.Append(" INNER JOIN DOC_INFO DI ON DO.OBJECT_ID=DI.IDOC_ID AND DO.REVISION_NO=DI.INT_REV_NO");
                    sbDocquery.Append(" INNER JOIN DCN_MST DM ON DO.DCN_ID=DM.DCN_ID AND DM.CR_ID IS NOT NULL");
                    sbDocquery.Append(" WHERE DO.OBJECT_TYPE= ");
                    sbDocquery.Append((int)EnumObjectType.PRODUCT_DOC);
                    sbDocquery.Append(" AND OBJECT_ID=");
                    sbDocquery.Append(iObjId + ")");

                    sbDCNCheck.Append("*,SELECT DM.DCN_REF_NO,DM.DCN_ID,DM.STATUS,CTH.STATUS as CL_STAT  FROM DCN_OBJECTS DO");
                    sbDCNCheck.Append(" INNER JOIN DOC_INFO DI ON DO.OBJECT_ID=DI.IDOC_ID  AND DO.REVISION_NO=DI.INT_REV_NO");
                    sbDCNCheck.Append(" INNER JOIN DCN_MST DM ON DO.DCN_ID=DM.DCN_ID AND DM.CR_ID IS NOT NULL");
                    sbDCNCheck.Append(" LEFT OUTER JOIN CHKL_TRN_HDR CTH ON DM.CHECKLIST_ID=CTH.CHKL_TRN_ID");
                    sbDCNCheck.Append(" WHERE DO.OBJECT_TYPE= ");
                    sbDCNCheck.Append((int)EnumObjectType.PRODUCT_DOC);
                    sbDCNCheck.Append(" AND OBJECT_ID=");
                    sbDCNCheck.Append(iObjId);


                }
                else if (iObjType == (int)EnumObjectType.BOM)
                {



                    sbDocquery.Append(" ( SELECT DO.DCN_ID FROM DCN_OBJECTS DO");
                    sbDocquery.Append(" INNER JOIN BOM_HDR BH ON DO.OBJECT_ID=BH.BOM_ID  AND DO.REVISION_NO=BH.INT_REV_NO ");
                    sbDocquery.Append(" INNER JOIN DCN_MST DM ON DO.DCN_ID=DM.DCN_ID AND DM.CR_ID IS NOT NULL");
                    sbDocquery.Append(" WHERE DO.OBJECT_TYPE= ");
                    sbDocquery.Append((int)EnumObjectType.BOM);
                    sbDocquery.Append(" AND OBJECT_ID= ");
                    sbDocquery.Append(iObjId + ")");
                    sbDCNCheck.Append("*,SELECT DM.DCN_REF_NO,DM.DCN_ID,DM.STATUS,CTH.STATUS as CL_STAT FROM DCN_OBJECTS DO");
                    sbDCNCheck.Append(" INNER JOIN BOM_HDR BH ON DO.OBJECT_ID=BH.BOM_ID AND DO.REVISION_NO=BH.INT_REV_NO ");
                    sbDCNCheck.Append(" INNER JOIN DCN_MST DM ON DO.DCN_ID=DM.DCN_ID AND DM.CR_ID IS NOT NULL");
                    sbDCNCheck.Append(" LEFT OUTER JOIN CHKL_TRN_HDR CTH ON DM.CHECKLIST_ID=CTH.CHKL_TRN_ID");
                    sbDCNCheck.Append(" WHERE DO.OBJECT_TYPE= ");
                    sbDCNCheck.Append((int)EnumObjectType.BOM);
                    sbDCNCheck.Append(" AND OBJECT_ID= ");
                    sbDCNCheck.Append(iObjId);



                }
                else if (iObjType == (int)EnumObjectType.PRODUCT_STRUCTURE)
                {




                    sbDocquery.Append(" ( SELECT DO.DCN_ID FROM DCN_OBJECTS DO");
                    sbDocquery.Append(" INNER JOIN PART_MASTER PM ON DO.OBJECT_ID=PM.PART_ID  AND DO.REVISION_NO=PM.INT_REV_NO ");
                    sbDocquery.Append(" INNER JOIN DCN_MST DM ON DO.DCN_ID=DM.DCN_ID AND DM.CR_ID IS NOT NULL");
                    sbDocquery.Append(" WHERE DO.OBJECT_TYPE= ");
                    sbDocquery.Append((int)EnumObjectType.PRODUCT_STRUCTURE);
                    sbDocquery.Append(" AND OBJECT_ID= ");
                    sbDocquery.Append(iObjId + ")");
                    sbDCNCheck.Append("*,SELECT DM.DCN_REF_NO,DM.DCN_ID,DM.STATUS,CTH.STATUS as CL_STAT FROM DCN_OBJECTS DO");
                    sbDCNCheck.Append(" INNER JOIN PART_MASTER PM ON DO.OBJECT_ID=PM.PART_ID AND DO.REVISION_NO=PM.INT_REV_NO ");
                    sbDCNCheck.Append(" INNER JOIN DCN_MST DM ON DO.DCN_ID=DM.DCN_ID AND DM.CR_ID IS NOT NULL");
                    sbDCNCheck.Append(" LEFT OUTER JOIN CHKL_TRN_HDR CTH ON DM.CHECKLIST_ID=CTH.CHKL_TRN_ID");
                    sbDCNCheck.Append(" WHERE DO.OBJECT_TYPE= ");
                    sbDCNCheck.Append((int)EnumObjectType.PRODUCT_STRUCTURE);
                    sbDCNCheck.Append(" AND OBJECT_ID= ");
                    sbDCNCheck.Append(iObjId);
                }

                // Only three queries are sent, and the table order follows the array order as
                // before.
                sQuery = new string[3];
                sQuery[0] = sbDCNCheck.ToString();
                sQuery[1] = "*,SELECT CN_REL_TYPE,CN_ATTACH_IS_MANDATORY  FROM CONFIG_CR ";  //CR Settings       
                sQuery[2] = "*,select count(*) from DCN_objects DR1 " +
                    " where dcn_id = " + sbDocquery.ToString() + "" +
                    " and OBJECT_ID not in ( select distinct DR2.object_id from  DCN_REQUEST_DET DR2 where DR1.OBJECT_ID=DR2.OBJECT_ID" +
                    "  and DR1.OBJECT_type=DR2.OBJECT_type  and REQUEST_STATUS <>" + (int)CEnum.EnumPartCNReqStatus.Accepted + "" +
                    " and DCN_ID =" + sbDocquery.ToString() + ") ";
                rCode = CAccessGateway.GetData(sQuery, ref ds, ref sErr);

                if (rCode == CEnum.ReturnCodes.Error)
                {
                    // A failed fetch is thrown, so the catch passes sErr's text back through rsErr
                    // with -1.
                    throw new Exception(sErr);
                }
                // The enum is compared as an integer: unless rCode converts to 1 and ds holds at
                // least one table, the method returns -1 with a formatted message.
                r = (int)rCode;
                if (!((r == 1) && (ds != null)) || (ds.Tables.Count < 1))
                {
                    rsErr = CAccessGateway.GetMessage(WMsg.MsgManager.GetMessage("M_5678"), 2222453, true);
                    return -1;
                }
                r = -1;
                // As in the longer overload, no notice row, an id below 1, or an Accepted or
                // Cancelled notice all return 1 with id 0.
                if (ds.Tables[0].Rows.Count == 0)
                {
                    iDCN_ID = 0;
                    sDCN_REF_NO = string.Empty;
                    return 1;
                }

                int CLStat = (int)EnumCheckOutStatus.APPROVED;
                int CNworkFlowStatus = -1;
                // Only the first notice row is read.
                int.TryParse(ds.Tables[0].Rows[0]["DCN_ID"].ToString(), out iDCN_ID);
                sDCN_REF_NO = ds.Tables[0].Rows[0]["DCN_REF_NO"].ToString();
                int.TryParse(ds.Tables[0].Rows[0]["STATUS"].ToString(), out iCNStatus);
                if (ds.Tables[0].Rows[0]["CL_STAT"] != DBNull.Value)
                {
                    int.TryParse(ds.Tables[0].Rows[0]["CL_STAT"].ToString(), out CLStat);
                }

                if (iDCN_ID < 1)
                {
                    iDCN_ID = 0;
                    sDCN_REF_NO = string.Empty;
                    return 1;
                }

                //Checkin,cancel checkout in case of accepted or cancelled CN
                if (iCNStatus == (int)CEnum.EnumCNStatus.Accepted || iCNStatus == (int)CEnum.EnumCNStatus.Cancelled)
                {
                    sDCN_REF_NO = string.Empty;
                    iDCN_ID = 0;
                    return 1;
                }
                if (ds.Tables[1].Rows.Count == 0)
                {
                    rsErr = CAccessGateway.GetMessage(WMsg.MsgManager.GetMessage("M_6109"), 2222453, true);
                    return -1;//DCN_ID is grater than 1 but doesnt exist (deleted) in  config check options master

                }
                int.TryParse(ds.Tables[1].Rows[0]["CN_REL_TYPE"].ToString(), out iChangeReleaseType);
                int.TryParse(ds.Tables[1].Rows[0]["CN_ATTACH_IS_MANDATORY"].ToString(), out iCNAttachMandate);
                // WARN is the only release type that can pass; BLOCK, NO_ACTION and any other
                // value fall to the else and return -1 without a message.
                if (iChangeReleaseType == (int)cCNFilters.CNRelType.WARN)//old way of cn
                {
                    string[] spQuery = new string[1];
                    DataSet dsP = null;
                    // Counts request rows on this notice for this exact object and type, joined
                    // through DCN_OBJECTS and DCN_MST.
                    spQuery[0] = "*,select DISTINCT count(REQUEST_ID) AS CNT from DCN_REQUEST_DET DRD "
                        + "INNER JOIN DCN_OBJECTS DO ON DRD.OBJECT_ID=DO.OBJECT_ID AND DRD.OBJECT_TYPE=DO.OBJECT_TYPE "
                        + "INNER JOIN DCN_MST DM ON DO.DCN_ID=DM.DCN_ID WHERE DRD.DCN_ID=" + iDCN_ID + " AND DRD.OBJECT_ID="
                        + iObjId + " AND DO.OBJECT_TYPE=" + iObjType;


                    // A failed count query returns -1 with the same fetch-error message.
                    rCode = CAccessGateway.GetData(spQuery, ref dsP, ref sErr);
                    if (rCode == CEnum.ReturnCodes.Error)
                    {
                        rsErr = CAccessGateway.GetMessage(WMsg.MsgManager.GetMessage("M_5678"), 2222453, true);
                        return -1;
                    }

                    // Any request already raised for the object on this notice makes the result -1
                    // with rsErr untouched, so AutoCreateCNRequest won't prompt for another one.
                    if (dsP.Tables[0].Rows.Count > 0 && dsP.Tables[0].Rows[0]["CNT"] != System.DBNull.Value
                        && Convert.ToInt32(dsP.Tables[0].Rows[0]["CNT"].ToString()) > 0)
                    {
                        return -1;
                    }

                }
                else
                    return -1;


                // Even a WARN notice with no request returns -1 when the settings make attachments
                // mandatory.
                if (iCNAttachMandate == (int)cCNFilters.CNAttachMand.YES)
                {
                    return -1;
                }


                // Reached only for a WARN notice with no request for the object and optional
                // attachments, with iDCN_ID left at the notice id.
                return 1;
            }
            catch (Exception exc)
            {
                rsErr = exc.Message;
                return -1;
            }
        }
    }
}
