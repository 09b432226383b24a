/*
 * Moves a part to a new lifecycle status (approve, reject, obsolete, revoke, release or revise) in
 * the database and prepares the data for the notification mail. After Validate passes, the action
 * and the part's flags on this instance pick the new status and the audit columns to stamp. A
 * release of a part whose IS_UNDER_REV is set first creates and releases a change notice, and a
 * revise first snapshots the part, its document links and its attribute values. All writes go in
 * one array through CAccessGateway.ExecuteSQL. Only when that returns Success does the method fill
 * the ref outputs and query the mail recipients, sharing the class fields sErr, ssql and sPartNo
 * along the way.
 */
using System;
using System.Data;
using System.Globalization;

namespace WBizLogics
{
public partial class CPartMaster
{

        /// <summary>
        /// Returns Success only after the status update executes, and Error when validation refuses
        /// or a change-notice step fails. Exceptions are caught and their text is put in
        /// ChangeStatusMsg, so callers should read that message as well as the return code.
        /// iPartStatus, sMailSubject, sMailMessage and oDsDefMailUsers are written only on the
        /// success path; sComment may gain a suffix on Approve.
        /// </summary>
        public CEnum.ReturnCodes ChangeStatus(int iPartId, ref int iPartStatus, Shared.Enumerators.Part_Actions sActions, ref string sComment, ref DataSet oDsDefMailUsers, ref string sMailSubject, ref string sMailMessage, ref string ChangeStatusMsg, ref Shared.Tools oTools)
        {
            // Starts at Error so that every return before the update reports failure; it is raised
            // to Success after ExecuteSQL, and the auto-create step below also assigns it.
            CEnum.ReturnCodes oReturn = CEnum.ReturnCodes.Error;
            CEnum.ReturnCodes oCurReturn = CEnum.ReturnCodes.Error;

            string sAction = string.Empty;
            bool bValidate = false;
            string[] values = new string[1];
            string sSQLApprovedReleased = string.Empty;

            DataSet oDS = new DataSet();
            string strDate = string.Empty;
            string[] sRow;
            string sUserName = string.Empty;
            string strMessage = string.Empty;
            sRow = new string[] { string.Empty };
            int iNewPartStatus = 0;
            int iDCNId = 0;
            int iRunID = 0;
            int iIsUnderRev = 0;
            String sDCNRefNo = String.Empty;
            // -1 means no work-breakdown progress update; only the paths that end in Released set
            // it to 1.
            int iUpdateWbs = -1;
            try
            {
                // values is handed by ref to ExecuteSQL with this single "0" element.
                values[0] = "0";
                // sErr is a class field that every gateway call below fills, so it is cleared
                // first to keep an earlier message out of this call's results.
                sErr = "";
                DataSet oDsErr = new DataSet();
                // Two outcomes are kept apart: an Error return code is a technical failure and is
                // rethrown, while bValidate false is a business refusal whose reason is in sErr.
                oCurReturn = Validate(iPartId, ref bValidate, sActions, ref oDsErr, ref oTools, ref sErr);
                if (oCurReturn == CEnum.ReturnCodes.Error)
                {
                    throw new Exception(sErr);
                }
                if (!bValidate)
                {
                    // A refused action returns Error with the reason as the message and writes
                    // nothing.
                    ChangeStatusMsg = sErr;
                    return oReturn;
                }

                //Date
                oCurReturn = CAccessGateway.GetDate(ref strDate, ref sErr);
                // The login name is escaped once with CompileSQL and reused in the audit
                // assignments, the progress call and the recipient queries.
                string sLoginNameSql = CAccessGateway.CompileSQL(CAccessGateway.msLoginName);
                switch (sActions)
                {
                    case Shared.Enumerators.Part_Actions.Approve:
                        #region Approve
                        // The branch order decides the result. A design-driven part with no linked
                        // documents is only Approved, even if it is also assembly-driven, because
                        // this test comes first. A part that is neither design-driven nor
                        // assembly-driven and has no linked documents is approved and released in
                        // one step.
                        if (this.IsDesignDriven && !this.HasLinkedDocs)
                        {
                            iNewPartStatus = (int)Shared.Enumerators.Part_Status.Approved;
                            // Dates are written as "yyyy/MM/dd HH:mm" with the en-US culture, so
                            // the SQL text does not depend on the server's regional settings.
                            sSQLApprovedReleased = "Approved_By = N'" + sLoginNameSql + "', Approved_On =" + (strDate == "" ? ("null") : ("N'" + Convert.ToDateTime(strDate).ToString("yyyy/MM/dd HH:mm", CultureInfo.CreateSpecificCulture("en-US")))) + "'";
                            sAction = "Approved";
                            // The suffix marks the comment with the outcome; an empty comment is
                            // left empty.
                            if (sComment != string.Empty)
                                sComment = sComment + " (Approved comments)";
                        }
                        else if (!this.HasLinkedDocs && !this.IsAssemblyDriven)
                        {
                            iNewPartStatus = (int)Shared.Enumerators.Part_Status.Released;
                            sSQLApprovedReleased = "Approved_By = N'" + sLoginNameSql + "', Approved_On =" + (strDate == "" ? ("null") : ("N'" + Convert.ToDateTime(strDate).ToString("yyyy/MM/dd HH:mm", CultureInfo.CreateSpecificCulture("en-US")))) + "'";
                            // A direct release stamps both the approval and the release columns
                            // with the same user and time.
                            sSQLApprovedReleased = sSQLApprovedReleased + ",Released_By = N'" + sLoginNameSql + "', Released_On =" + (strDate == "" ? ("null") : ("N'" + Convert.ToDateTime(strDate).ToString("yyyy/MM/dd HH:mm", CultureInfo.CreateSpecificCulture("en-US")))) + "'";
                            sAction = "Approved and Released";
                            if (sComment != string.Empty)
                                sComment = sComment + " (Released comments)";
                            // The paths that end in Released ask for the progress update after the
                            // status is saved.
                            iUpdateWbs = 1;
                        }
                        else if (this.HasLinkedDocs && !this.PartRelOnDocRelOnly && !this.IsAssemblyDriven)
                        {
                            // With linked documents, the part is released at once unless it is set
                            // to release only on document release.
                            iNewPartStatus = (int)Shared.Enumerators.Part_Status.Released;
                            sSQLApprovedReleased = "Approved_By = N'" + sLoginNameSql + "', Approved_On =" + (strDate == "" ? ("null") : ("N'" + Convert.ToDateTime(strDate).ToString("yyyy/MM/dd HH:mm", CultureInfo.CreateSpecificCulture("en-US")))) + "'";
                            sSQLApprovedReleased = sSQLApprovedReleased + ",Released_By = N'" + sLoginNameSql + "', Released_On =" + (strDate == "" ? ("null") : ("N'" + Convert.ToDateTime(strDate).ToString("yyyy/MM/dd HH:mm", CultureInfo.CreateSpecificCulture("en-US")))) + "'";
                            sAction = "Approved and Released";
                            if (sComment != string.Empty)
                                sComment = sComment + " (Released comments)";
                            iUpdateWbs = 1;
                        }
                        else if (this.HasLinkedDocs && this.PartRelOnDocRelOnly && this.IsAllLinkedDocsReleased && !this.IsAssemblyDriven)
                        {
                            // When the part is released only on document release, it goes to
                            // Released just when all its linked documents are already released.
                            iNewPartStatus = (int)Shared.Enumerators.Part_Status.Released;
                            sSQLApprovedReleased = "Approved_By = N'" + sLoginNameSql + "', Approved_On =" + (strDate == "" ? ("null") : ("N'" + Convert.ToDateTime(strDate).ToString("yyyy/MM/dd HH:mm", CultureInfo.CreateSpecificCulture("en-US")))) + "'";
                            sSQLApprovedReleased = sSQLApprovedReleased + ",Released_By = N'" + sLoginNameSql + "', Released_On =" + (strDate == "" ? ("null") : ("N'" + Convert.ToDateTime(strDate).ToString("yyyy/MM/dd HH:mm", CultureInfo.CreateSpecificCulture("en-US")))) + "'";
                            sAction = "Approved and Released";
                            if (sComment != string.Empty)
                                sComment = sComment + " (Released comments)";
                            iUpdateWbs = 1;
                        }
                        else
                        {
                            // This branch covers what is left: assembly-driven parts that are not
                            // design-driven or have linked documents, and parts that wait on
                            // linked documents not yet all released. They stay at Approved.
                            iNewPartStatus = (int)Shared.Enumerators.Part_Status.Approved;
                            sSQLApprovedReleased = "Approved_By = N'" + sLoginNameSql + "', Approved_On =" + (strDate == "" ? ("null") : ("N'" + Convert.ToDateTime(strDate).ToString("yyyy/MM/dd HH:mm", CultureInfo.CreateSpecificCulture("en-US")))) + "'";
                            sAction = "Approved";
                            if (sComment != string.Empty)
                                sComment = sComment + " (Approved comments)";
                        }

                        #endregion Approve
                        break;
                    case Shared.Enumerators.Part_Actions.Reject:
                        #region Reject
                        iNewPartStatus = (int)Shared.Enumerators.Part_Status.Rejected;
                        sSQLApprovedReleased = "Rejected_By = N'" + sLoginNameSql + "', Rejected_On =" + (strDate == "" ? ("null") : ("N'" + Convert.ToDateTime(strDate).ToString("yyyy/MM/dd HH:mm", CultureInfo.CreateSpecificCulture("en-US")))) + "'";
                        sAction = "Rejected";
                        #endregion
                        break;
                    case Shared.Enumerators.Part_Actions.Obsolete:
                        #region Obsolete
                        iNewPartStatus = (int)Shared.Enumerators.Part_Status.Obsolete;
                        // Obsoleting stamps END_OF_LIFE with the same time as Obsoleted_On.
                        sSQLApprovedReleased = "Obsoleted_By = N'" + sLoginNameSql + "', Obsoleted_On =" + (strDate == "" ? ("null") : ("N'" + Convert.ToDateTime(strDate).ToString("yyyy/MM/dd HH:mm", CultureInfo.CreateSpecificCulture("en-US")))) + "', END_OF_LIFE = " + (strDate == "" ? ("null") : ("N'" + Convert.ToDateTime(strDate).ToString("yyyy/MM/dd HH:mm", CultureInfo.CreateSpecificCulture("en-US")))) + "'";
                        sAction = "Obsoleted";
                        #endregion
                        break;
                    case Shared.Enumerators.Part_Actions.Revoke:
                        #region Revoke
                        // Revoke returns the part to Rejected status and clears END_OF_LIFE,
                        // undoing the obsolete stamp.
                        iNewPartStatus = (int)Shared.Enumerators.Part_Status.Rejected;
                        sSQLApprovedReleased = "Revoked_By = N'" + sLoginNameSql + "', Revoked_On =" + (strDate == "" ? ("null") : ("N'" + Convert.ToDateTime(strDate).ToString("yyyy/MM/dd HH:mm", CultureInfo.CreateSpecificCulture("en-US")))) + "', END_OF_LIFE = null";
                        sAction = "Revoked";
                        #endregion
                        break;
                    case Shared.Enumerators.Part_Actions.Release:
                        #region Release
                        iNewPartStatus = (int)Shared.Enumerators.Part_Status.Released;
                        // Releasing clears IS_UNDER_REV in the same update.
                        sSQLApprovedReleased = "Released_By = N'" + sLoginNameSql + "', Released_On =" + (strDate == "" ? ("null") : ("N'" + Convert.ToDateTime(strDate).ToString("yyyy/MM/dd HH:mm", CultureInfo.CreateSpecificCulture("en-US")))) + "',IS_UNDER_REV =0";
                        sAction = "Released";
                        iUpdateWbs = 1;
                        #endregion
                        break;
                    case Shared.Enumerators.Part_Actions.Revise:
                        #region Revise
                        // Revise also sets the Rejected status, marks the part as under revision
                        // and raises both revision counters by one in the same update. For
                        // example, INT_REV_NO 3 becomes 4.
                        iNewPartStatus = (int)Shared.Enumerators.Part_Status.Rejected;
                        sSQLApprovedReleased = "Revised_By = N'" + sLoginNameSql + "', Revised_On =" + (strDate == "" ? ("null") : ("N'" + Convert.ToDateTime(strDate).ToString("yyyy/MM/dd HH:mm", CultureInfo.CreateSpecificCulture("en-US")))) + "',IS_UNDER_REV =1, INT_REV_NO = INT_REV_NO + 1,INT_REV_NO_INDEX = INT_REV_NO_INDEX+1 ";
                        sAction = "Revised";
                        #endregion
                        break;
                }
                // Slots 0 to 2 are filled only for Revise and stay null for the other actions;
                // slot 3 always holds the status update.
                ssql = new string[4];
                DataTable oCNDT = new DataTable();
                // The test uses the computed status, so it covers both the Release action and the
                // Approve paths that release directly.
                if (iNewPartStatus == (int)Shared.Enumerators.Part_Status.Released)
                {

                    String[] sSP = new String[1];
                    DataSet oDsUnderRev = new DataSet();
                    sSP[0] = "*, Select IS_UNDER_REV FROM PART_MASTER where PART_ID =" + iPartId;
                    oCurReturn = CAccessGateway.GetData(sSP, ref oDsUnderRev, ref sErr);
                    if (oCurReturn == CEnum.ReturnCodes.Error)
                        throw new Exception(sErr);
                    if (oDsUnderRev != null && oDsUnderRev.Tables.Count != 0 && oDsUnderRev.Tables[0].Rows.Count != 0)
                    {
                        // An empty or unparsable value leaves iIsUnderRev at 0, and no
                        // change-notice work is done.
                        Int32.TryParse(oDsUnderRev.Tables[0].Rows[0]["IS_UNDER_REV"].ToString(), out iIsUnderRev);
                        //If is_under_rev is greater than 0 then auto create request will happen
                        if (iIsUnderRev > 0)
                        {
                            DataSet oDsResult = null;
                            // Any positive value triggers the automatic request. On failure the
                            // error is appended to the message and the method returns before the
                            // part row is touched.
                            oReturn = AutoCreateCNRequest(iPartId, ref oDsResult,ref sErr);

                            if (oReturn == CEnum.ReturnCodes.Error)
                            {
                                ChangeStatusMsg = ChangeStatusMsg + sErr;
                                oReturn = CEnum.ReturnCodes.Error;
                                return oReturn;
                            }
                        }
                        //CN release will happen when IS_UNDER_REV=1
                        if (iIsUnderRev == (int)Shared.Enumerators.Part_IsUnderRevision.UnderRevision)
                        {
                            //CN release will happen irrespective of the Approval required or not
                            if (ValidateCN_Rel(iPartId, (int)Shared.Enumerators.Object_Type.Part, ref iRunID, ref sDCNRefNo, ref iDCNId, oCNDT, ref sErr) != 1)
                            {
                                // ValidateCN_Rel must return 1. It fills iRunID, sDCNRefNo and
                                // iDCNId, and ReleaseCN needs those values, so the two calls must
                                // stay in this order.
                                ChangeStatusMsg = ChangeStatusMsg + sErr;
                                oReturn = CEnum.ReturnCodes.Error;
                                return oReturn;
                            }

                            // A failed change-notice release also returns Error before the status
                            // update, leaving the part unchanged.
                            if (ReleaseCN(sDCNRefNo, iDCNId, iRunID, ref sErr) != 1)
                            {
                                ChangeStatusMsg = ChangeStatusMsg + sErr;
                                oReturn = CEnum.ReturnCodes.Error;
                                return oReturn;
                            }
                        }
                    }
                }

                // Comparing the names is equivalent to comparing the enum values here.
                if (sActions.ToString() == Shared.Enumerators.Part_Actions.Revise.ToString())
                {
                    int iRevNo = -1;
                    DataSet oDSGetRevNo = null;
                    ssql = new string[1];
                    // The current revision number is read before the update so that the snapshot
                    // rows can be keyed to it.
                    ssql[0] = "*, SELECT INT_REV_NO AS REVISION_NO FROM PART_MASTER WHERE PART_ID=" + iPartId;
                    oCurReturn = CAccessGateway.GetData(ssql, ref oDSGetRevNo, ref sErr);
                    if (oCurReturn == CEnum.ReturnCodes.Error)
                    {
                        throw new Exception(sErr);
                    }
                    // A null or empty REVISION_NO leaves iRevNo at -1, so the attribute copy below
                    // then looks for revision -1 and writes revision 0.
                    if (oDSGetRevNo.Tables[0].Rows[0]["REVISION_NO"] != DBNull.Value && oDSGetRevNo.Tables[0].Rows[0]["REVISION_NO"].ToString().Length > 0)
                    {
                        Int32.TryParse(oDSGetRevNo.Tables[0].Rows[0]["REVISION_NO"].ToString(), out iRevNo);
                    }

                    ssql = new string[4];
                    // Copies the current part row into the revision table before the update. In
                    // the copy, the comment is replaced by the new comment and
                    // REVISED_BY/REVISED_ON are set to the current user and time. The other
                    // columns keep their values from before the update.
                    ssql[0] = "Insert into PART_MASTER_REV (PART_ID,PART_NO,PART_DESC,PART_LONG_DESC,GENO_KEY,REV_SERIES_ID,INT_REV_NO,INT_REV_NO_INDEX,UOM_CODE,SOURCE_ID, PART_TYPE_ID,PART_STATUS,IS_DESIGN_DRIVEN,IS_CONFIGURABLE,IS_ASSEMBLY_DRIVEN, IS_APPROVAL_REQD,IS_CIR_REF_REQD,IS_ASSEMBLY,IS_WF_REQD,WORK_FLOW_TEAM_ID,OLD_PART_NO, COMMENT_ON_CURRENT_STATUS,END_OF_LIFE,CREATED_BY,CREATED_ON,LAST_EDITED_BY,LAST_EDITED_ON,APPROVED_BY,APPROVED_ON,REJECTED_BY,REJECTED_ON,RELEASED_BY, RELEASED_ON,REVISED_BY,REVISED_ON,OBSOLETED_BY,OBSOLETED_ON,REVOKED_BY,REVOKED_ON,SRV_ID,CLBTR_PART_NO,MANUFACTURER_PART_NO,COST,IMAGE_ID,SHAPE_ID,DIM_VALUE_1,DIM_VALUE_2,  DIM_VALUE_3,DIM_VALUE_4,DIM_VALUE_5,DIM_VALUE_6,DIM_VALUE_7,DIM_VALUE_8,DIM_VALUE_9,UNIT_WEIGHT,WEIGHT_UOM,VALID_FROM) Select PART_ID,PART_NO,PART_DESC,PART_LONG_DESC,GENO_KEY,REV_SERIES_ID,INT_REV_NO,INT_REV_NO_INDEX,UOM_CODE,SOURCE_ID, PART_TYPE_ID,PART_STATUS,IS_DESIGN_DRIVEN,IS_CONFIGURABLE,IS_ASSEMBLY_DRIVEN,IS_APPROVAL_REQD,IS_CIR_REF_REQD,IS_ASSEMBLY,IS_WF_REQD,WORK_FLOW_TEAM_ID,OLD_PART_NO,N'" + CAccessGateway.CompileSQL(sComment) + "',END_OF_LIFE,CREATED_BY,CREATED_ON,LAST_EDITED_BY,LAST_EDITED_ON,APPROVED_BY,APPROVED_ON,REJECTED_BY,REJECTED_ON,RELEASED_BY, RELEASED_ON,N'" + sLoginNameSql + "'," + (strDate == "" ? ("null") : ("N'" + Convert.ToDateTime(strDate).ToString("yyyy/MM/dd HH:mm", CultureInfo.CreateSpecificCulture("en-US")))) + "',OBSOLETED_BY,OBSOLETED_ON, REVOKED_BY,REVOKED_ON,SRV_ID,CLBTR_PART_NO,MANUFACTURER_PART_NO,COST,IMAGE_ID,SHAPE_ID,DIM_VALUE_1,DIM_VALUE_2, DIM_VALUE_3,DIM_VALUE_4,DIM_VALUE_5,DIM_VALUE_6,DIM_VALUE_7,DIM_VALUE_8,DIM_VALUE_9,UNIT_WEIGHT,WEIGHT_UOM,VALID_FROM from PART_MASTER where PART_ID = " + iPartId;
                    // Records each linked document with the part's current revision number and the
                    // document's own current revision number from DOC_INFO.
                    ssql[1] = " INSERT INTO PART_DOCUMENTS_REV(PART_ID,INT_PART_REV_NO,IDOC_ID,LINK_TYPE,INT_DOC_REV_NO) select PD.PART_ID,PM.INT_REV_NO AS INT_PART_REV_NO,PD.IDOC_ID,PD.LINK_TYPE,DI.INT_REV_NO AS INT_DOC_REV_NO FROM PART_DOCUMENTS PD INNER JOIN PART_MASTER PM ON  PM.PART_ID=PD.PART_ID INNER JOIN DOC_INFO DI ON  DI.IDOC_ID=PD.IDOC_ID   where PM.PART_ID=" + iPartId;
                    // Duplicates the part's attribute row of the current revision under the next
                    // revision number. For example, with INT_REV_NO 3 the rows of revision 3 are
                    // copied as revision 4, the same number the update gives INT_REV_NO.
                    ssql[2] = "INSERT INTO OBJECT_ATTRIBUTE_VALUES (OBJECT_TYPE,OBJECT_ID,OBJECT_REV_NO,PLANT_ID,TEXT_1,TEXT_2,TEXT_3,TEXT_4,TEXT_5,TEXT_6,TEXT_7,TEXT_8,TEXT_9,TEXT_10,  TEXT_11,TEXT_12,TEXT_13,TEXT_14,TEXT_15,TEXT_16,TEXT_17,TEXT_18,TEXT_19,TEXT_20,TEXT_21,TEXT_22,TEXT_23,TEXT_24,TEXT_25,TEXT_26,TEXT_27,TEXT_28,TEXT_29,TEXT_30,  NUMBER_1,NUMBER_2,NUMBER_3,NUMBER_4,NUMBER_5,NUMBER_6,NUMBER_7,NUMBER_8,NUMBER_9,NUMBER_10,NUMBER_11,NUMBER_12,NUMBER_13,NUMBER_14,NUMBER_15,NUMBER_16,NUMBER_17,  NUMBER_18,NUMBER_19,NUMBER_20,NUMBER_21,NUMBER_22,NUMBER_23,NUMBER_24,NUMBER_25,NUMBER_26,NUMBER_27,NUMBER_28,NUMBER_29,NUMBER_30,DATE_1,DATE_2,DATE_3,DATE_4,DATE_5,  DATE_6,DATE_7,DATE_8,DATE_9,DATE_10,DATE_11,DATE_12,DATE_13,DATE_14,DATE_15,DATE_16,DATE_17,DATE_18,DATE_19,DATE_20,DATE_21,DATE_22,DATE_23,DATE_24,DATE_25,DATE_26,  DATE_27,DATE_28,DATE_29,DATE_30)  (SELECT OAV.OBJECT_TYPE,OAV.OBJECT_ID," + (iRevNo) + "+1, OAV.PLANT_ID,OAV.TEXT_1,OAV.TEXT_2,OAV.TEXT_3,OAV.TEXT_4,OAV.TEXT_5,OAV.TEXT_6,OAV.TEXT_7,  OAV.TEXT_8,OAV.TEXT_9,OAV.TEXT_10,OAV.TEXT_11,OAV.TEXT_12,OAV.TEXT_13,OAV.TEXT_14,OAV.TEXT_15,OAV.TEXT_16,OAV.TEXT_17,OAV.TEXT_18,OAV.TEXT_19,OAV.TEXT_20,OAV.TEXT_21,  OAV.TEXT_22,OAV.TEXT_23,OAV.TEXT_24,OAV.TEXT_25,OAV.TEXT_26,OAV.TEXT_27,OAV.TEXT_28,OAV.TEXT_29,OAV.TEXT_30,OAV.NUMBER_1,OAV.NUMBER_2,OAV.NUMBER_3,OAV.NUMBER_4,OAV.NUMBER_5,  OAV.NUMBER_6,OAV.NUMBER_7,OAV.NUMBER_8,OAV.NUMBER_9,OAV.NUMBER_10,OAV.NUMBER_11,OAV.NUMBER_12,OAV.NUMBER_13,OAV.NUMBER_14,OAV.NUMBER_15,OAV.NUMBER_16,OAV.NUMBER_17,OAV.NUMBER_18,  OAV.NUMBER_19,OAV.NUMBER_20,OAV.NUMBER_21,OAV.NUMBER_22,OAV.NUMBER_23,OAV.NUMBER_24,OAV.NUMBER_25,OAV.NUMBER_26,OAV.NUMBER_27,OAV.NUMBER_28,OAV.NUMBER_29,OAV.NUMBER_30,OAV.DATE_1,  OAV.DATE_2,OAV.DATE_3,OAV.DATE_4,OAV.DATE_5,OAV.DATE_6,OAV.DATE_7,OAV.DATE_8,OAV.DATE_9,OAV.DATE_10,OAV.DATE_11,OAV.DATE_12,OAV.DATE_13,OAV.DATE_14,OAV.DATE_15,OAV.DATE_16,OAV.DATE_17,  OAV.DATE_18,OAV.DATE_19,OAV.DATE_20,OAV.DATE_21,OAV.DATE_22,OAV.DATE_23,OAV.DATE_24,OAV.DATE_25,OAV.DATE_26,OAV.DATE_27,OAV.DATE_28,OAV.DATE_29,OAV.DATE_30 FROM OBJECT_ATTRIBUTE_VALUES OAV " +
                              " WHERE OBJECT_TYPE =" + (int)Shared.Enumerators.Object_Type.Part + "AND OBJECT_ID=" + iPartId + "AND OBJECT_REV_NO =" + iRevNo + ")";
                }
                // The assignment text is empty only when the action matched none of the six cases
                // above; the status and comment are then updated without audit columns.
                if (sSQLApprovedReleased.Trim() == string.Empty)
                {
                    // When the gateway gave no date, LAST_EDITED_ON falls back to the local clock.
                    ssql[3] = "Update Part_master set PART_STATUS =" + iNewPartStatus + " ,LAST_EDITED_BY =N'" + CAccessGateway.CompileSQL(CAccessGateway.msLoginName)
                     + "',LAST_EDITED_ON=N'" + (strDate == "" ? (DateTime.Now).ToString("yyyy/MM/dd HH:mm", CultureInfo.CreateSpecificCulture("en-US")) : Convert.ToDateTime(strDate).ToString("yyyy/MM/dd HH:mm", CultureInfo.CreateSpecificCulture("en-US")))
                    + "' ,COMMENT_ON_CURRENT_STATUS =N'" + CAccessGateway.CompileSQL(sComment) + "' where PART_ID =" + iPartId;
                }
                else
                {
                    ssql[3] = "Update Part_master set PART_STATUS =" + iNewPartStatus + " ,LAST_EDITED_BY =N'" + CAccessGateway.CompileSQL(CAccessGateway.msLoginName)
                     + "',LAST_EDITED_ON=N'" + (strDate == "" ? (DateTime.Now).ToString("yyyy/MM/dd HH:mm", CultureInfo.CreateSpecificCulture("en-US")) : Convert.ToDateTime(strDate).ToString("yyyy/MM/dd HH:mm", CultureInfo.CreateSpecificCulture("en-US")))
                    + "' ,COMMENT_ON_CURRENT_STATUS =N'" + CAccessGateway.CompileSQL(sComment) + "' , " + sSQLApprovedReleased + " where PART_ID =" + iPartId;
                }
                // The snapshot statements and the update are sent together in one call, in slot
                // order.
                oCurReturn = CAccessGateway.ExecuteSQL(ssql, ref values, ref sErr);

                if (oCurReturn == CEnum.ReturnCodes.Error)
                    throw new Exception(sErr);
                // Anything other than Success or Error from ExecuteSQL leaves oReturn at Error and gives
                // the "You cannot" message below.
                if (oCurReturn == CEnum.ReturnCodes.Success)
                {
                    oReturn = CEnum.ReturnCodes.Success;
                    ChangeStatusMsg = " Part  " + sAction + "  successfully. ";

                    // The caller's status value changes only after the update has succeeded.
                    iPartStatus = iNewPartStatus;
                    sUserName = CAccessGateway.msLoginName;
                    sMailSubject = " Part (" + sPartNo + ") " + sAction + ".";
                    // The body has three lines joined by \r\n: what happened, who did it, and
                    // when.
                    sMailMessage = "Part " + sPartNo + " has been " + sAction + "\r\n" + sAction + " by : " + sUserName + "\r\n" + sAction + "  on : " + Convert.ToDateTime(strDate).ToString("yyyy/MM/dd HH:mm", CultureInfo.CreateSpecificCulture("en-US")) + " .";
                    // The body is escaped because it is spliced into the recipient queries, so the
                    // caller receives the CompileSQL form. The subject stays raw, and only its
                    // copy sMailSubjectSql is escaped.
                    sMailMessage = CAccessGateway.CompileSQL(sMailMessage);
                    string sMailSubjectSql = CAccessGateway.CompileSQL(sMailSubject);

                    if (iUpdateWbs == 1)
                    {
                        ssql = new string[1];
                        DataSet oDSResp = new DataSet();
                        // Passes the part object type, the part id, 100 and the escaped login name
                        // to the stored procedure; the result set is not used.
                        ssql[0] = "*,UTIL_WBS_UPDATE_PERCENTAGE_COMPLETE " + (int)Shared.Enumerators.Object_Type.Part + "," + iPartId + ",100,-1,-1,-1,N'" + sLoginNameSql + "'," + 1;
                        oCurReturn = CAccessGateway.GetData(ssql, ref oDSResp, ref sErr);
                        if (oCurReturn == CEnum.ReturnCodes.Error) throw new Exception(sErr);
                    }
                    switch (sActions)
                    {
                        case Shared.Enumerators.Part_Actions.Approve:
                            sRow = new string[1];

                            // Approve notifies the creator and the last editor, leaving out
                            // disabled users. UNION drops only identical rows, and each row
                            // carries its ACTION label. A user who both created and last edited
                            // the part therefore appears twice, once as Created and once as
                            // Edited.
                            sRow[0] = @" *,  select '' as _W_SEARCH_RESULT_ID,1 as _W_SEARCH_RESULT_SEL,PART_MASTER.CREATED_BY as  LOGIN_NAME,'Created' as ACTION,1 as IS_MANDATORY,USER_NAME,EXT_MAIL_ID ,N'" + sMailSubjectSql + "' as SUBJECT,N'" + sMailMessage + " ' as MESSAGE  from PART_MASTER  inner join  USER_MSTR on  USER_MSTR.LOGIN_NAME = PART_MASTER.CREATED_BY   where  PART_MASTER.PART_ID =" + iPartId + "  AND USER_MSTR.USERDISABLED =0" +
                             @" UNION  select '' as _W_SEARCH_RESULT_ID,1 as _W_SEARCH_RESULT_SEL,PART_MASTER.LAST_EDITED_BY as  LOGIN_NAME,'Edited' as ACTION,1 as IS_MANDATORY,USER_NAME,EXT_MAIL_ID,N'" + sMailSubjectSql + "' as SUBJECT,N'" + sMailMessage + " ' as MESSAGE  from PART_MASTER  inner join  USER_MSTR on  USER_MSTR.LOGIN_NAME = PART_MASTER.LAST_EDITED_BY   where  PART_MASTER.PART_ID =" + iPartId + " AND  USER_MSTR.USERDISABLED =0";

                            string sRunID =  "0";
                            // Looks for an active workflow run (status 1) on this part.
                            String spRunId = "Select RUN_ID from  WF_RUN where  OBJECT_TYPE = 'PRT' and OBJECT_ID = " + iPartId + " and status =1 ";
                            oCurReturn = CAccessGateway.GetFieldValue(spRunId, ref sRunID, ref sErr);
                            // When no run is found, sRunID stays null, empty or "0", and workflow
                            // users are left out.
                            if (sRunID != null && sRunID != string.Empty && sRunID != "0")
                            {
                                // Adds every resource listed on the run's stages, without a
                                // disabled-user filter.
                                sRow[0] = sRow[0] + " UNION SELECT DISTINCT '' as _W_SEARCH_RESULT_ID,1 as _W_SEARCH_RESULT_SEL,USER_MSTR.LOGIN_NAME,'Workflow Users' as ACTION,1 as IS_MANDATORY,USER_MSTR.USER_NAME,USER_MSTR.EXT_MAIL_ID ,N'" + sMailSubjectSql + "' as SUBJECT,N'" + sMailMessage + " ' as MESSAGE  FROM WF_RUN_STAGE_RES_LIST inner join  USER_MSTR on  USER_MSTR.LOGIN_NAME = WF_RUN_STAGE_RES_LIST.LOGIN_NAME WHERE RUN_ID =" + sRunID + "";
                            }
                            break;
                        case Shared.Enumerators.Part_Actions.Reject:
                            string sGenoKey = string.Empty;
                            string sGenoKeySql = "SELECT GENO_KEY FROM PART_MASTER WHERE PART_ID =" + iPartId;
                            oCurReturn = CAccessGateway.GetFieldValue(sGenoKeySql, ref sGenoKey, ref sErr);
                            // A part without a genealogy key uses "0", so Convert.ToInt32 below
                            // does not fail on an empty string.
                            if (sGenoKey.Length == 0)
                                sGenoKey = "0";
                            sRow = new string[1];
                            // Reject notifies the creator, the last editor and the approver as
                            // mandatory recipients. It also adds, as optional recipients
                            // (IS_MANDATORY 0), users who have CAN_ADD on the part's genealogy key
                            // either directly or through a user group. The genealogy rows have no
                            // disabled-user filter.
                            sRow[0] = @" *,select '' as _W_SEARCH_RESULT_ID,1 as _W_SEARCH_RESULT_SEL,PART_MASTER.CREATED_BY as  LOGIN_NAME,'Created' as ACTION,1 as IS_MANDATORY,USER_NAME,EXT_MAIL_ID ,N'" + sMailSubjectSql + "' as SUBJECT,N'" + sMailMessage + " ' as MESSAGE  from PART_MASTER  inner join  USER_MSTR on  USER_MSTR.LOGIN_NAME = PART_MASTER.CREATED_BY   where  PART_MASTER.PART_ID =" + iPartId + "  AND USER_MSTR.USERDISABLED =0" +
                             @" union  select '' as _W_SEARCH_RESULT_ID,1 as _W_SEARCH_RESULT_SEL,PART_MASTER.LAST_EDITED_BY as  LOGIN_NAME,'Edited' as ACTION,1 as IS_MANDATORY,USER_NAME,EXT_MAIL_ID,N'" + sMailSubjectSql + "' as SUBJECT,N'" + sMailMessage + " ' as MESSAGE  from PART_MASTER  inner join  USER_MSTR on  USER_MSTR.LOGIN_NAME = PART_MASTER.LAST_EDITED_BY   where  PART_MASTER.PART_ID =" + iPartId + " AND  USER_MSTR.USERDISABLED =0" +
                             @" union  select '' as _W_SEARCH_RESULT_ID, 1 as _W_SEARCH_RESULT_SEL,PART_MASTER.APPROVED_BY as  LOGIN_NAME,'Approved' as ACTION,1 as IS_MANDATORY,USER_NAME,EXT_MAIL_ID,N'" + sMailSubjectSql + "' as SUBJECT,N'" + sMailMessage + " ' as MESSAGE   from PART_MASTER  inner join  USER_MSTR on  USER_MSTR.LOGIN_NAME = PART_MASTER.APPROVED_BY   where  PART_MASTER.PART_ID =" + iPartId + " AND  USER_MSTR.USERDISABLED =0" +
                             @" UNION SELECT DISTINCT '' as _W_SEARCH_RESULT_ID,1 as _W_SEARCH_RESULT_SEL,USER_MSTR.LOGIN_NAME,'Created' as ACTION,0 as IS_MANDATORY, USER_MSTR.USER_NAME,USER_MSTR.EXT_MAIL_ID ,N'" + sMailSubjectSql + "' as SUBJECT,N'" + sMailMessage + " ' as MESSAGE  FROM SEC_GENEALOGY_USER,USER_MSTR  WHERE SEC_GENEALOGY_USER.GENO_KEY = " + Convert.ToInt32(sGenoKey) + " AND  SEC_GENEALOGY_USER.LOGIN_NAME =USER_MSTR.LOGIN_NAME AND CAN_ADD =1" +
                             @" UNION  SELECT DISTINCT '' as _W_SEARCH_RESULT_ID,1 as _W_SEARCH_RESULT_SEL,USER_MSTR.LOGIN_NAME,'Created' as ACTION,0 as IS_MANDATORY, USER_MSTR.USER_NAME,USER_MSTR.EXT_MAIL_ID ,N'" + sMailSubjectSql + "' as SUBJECT,N'" + sMailMessage + " ' as MESSAGE  FROM USER_MSTR INNER JOIN  USERS_IN_GROUP ON USER_MSTR.LOGIN_NAME = USERS_IN_GROUP.LOGIN_NAME INNER JOIN  SEC_GENEALOGY_USER_GRP ON USERS_IN_GROUP.GROUP_CODE = SEC_GENEALOGY_USER_GRP.USER_GROUP_ID  WHERE SEC_GENEALOGY_USER_GRP.GENO_KEY = " + Convert.ToInt32(sGenoKey) + " AND  CAN_ADD =1";
                            break;
                        case Shared.Enumerators.Part_Actions.Obsolete:
                            sRow = new string[1];
                            // Obsolete notifies the creator, the last editor and the approver.
                            sRow[0] = "*,select '' as _W_SEARCH_RESULT_ID,1 as _W_SEARCH_RESULT_SEL,PART_MASTER.CREATED_BY as  LOGIN_NAME,'Created' as ACTION,1 as IS_MANDATORY,USER_NAME,EXT_MAIL_ID ,N'" + sMailSubjectSql + "' as SUBJECT,N'" + sMailMessage + " ' as MESSAGE  from PART_MASTER  inner join  USER_MSTR on  USER_MSTR.LOGIN_NAME = PART_MASTER.CREATED_BY   where  PART_MASTER.PART_ID =" + iPartId + "  AND USER_MSTR.USERDISABLED =0" +
                             @" union  select '' as _W_SEARCH_RESULT_ID,1 as _W_SEARCH_RESULT_SEL,PART_MASTER.LAST_EDITED_BY as  LOGIN_NAME,'Edited' as ACTION,1 as IS_MANDATORY,USER_NAME,EXT_MAIL_ID,N'" + sMailSubjectSql + "' as SUBJECT,N'" + sMailMessage + " ' as MESSAGE  from PART_MASTER  inner join  USER_MSTR on  USER_MSTR.LOGIN_NAME = PART_MASTER.LAST_EDITED_BY   where  PART_MASTER.PART_ID =" + iPartId + " AND  USER_MSTR.USERDISABLED =0" +
                             @" union  select '' as _W_SEARCH_RESULT_ID, 1 as _W_SEARCH_RESULT_SEL,PART_MASTER.APPROVED_BY as  LOGIN_NAME,'Approved' as ACTION,1 as IS_MANDATORY,USER_NAME,EXT_MAIL_ID,N'" + sMailSubjectSql + "' as SUBJECT,N'" + sMailMessage + " ' as MESSAGE   from PART_MASTER  inner join  USER_MSTR on  USER_MSTR.LOGIN_NAME = PART_MASTER.APPROVED_BY   where  PART_MASTER.PART_ID =" + iPartId + " AND  USER_MSTR.USERDISABLED =0";
                            break;
                        case Shared.Enumerators.Part_Actions.Release:
                            sRow = new string[1];
                            // Release adds the rejecter to the creator, the last editor and the
                            // approver.
                            sRow[0] =  "*,select '' as _W_SEARCH_RESULT_ID,1 as _W_SEARCH_RESULT_SEL,PART_MASTER.CREATED_BY as  LOGIN_NAME,'Created' as ACTION,1 as IS_MANDATORY,USER_NAME,EXT_MAIL_ID ,N'" + sMailSubjectSql + "' as SUBJECT,N'" + sMailMessage + " ' as MESSAGE  from PART_MASTER  inner join  USER_MSTR on  USER_MSTR.LOGIN_NAME = PART_MASTER.CREATED_BY   where  PART_MASTER.PART_ID =" + iPartId + "  AND USER_MSTR.USERDISABLED =0" +
                             @" union  select '' as _W_SEARCH_RESULT_ID,1 as _W_SEARCH_RESULT_SEL,PART_MASTER.LAST_EDITED_BY as  LOGIN_NAME,'Edited' as ACTION,1 as IS_MANDATORY,USER_NAME,EXT_MAIL_ID,N'" + sMailSubjectSql + "' as SUBJECT,N'" + sMailMessage + " ' as MESSAGE  from PART_MASTER  inner join  USER_MSTR on  USER_MSTR.LOGIN_NAME = PART_MASTER.LAST_EDITED_BY   where  PART_MASTER.PART_ID =" + iPartId + " AND  USER_MSTR.USERDISABLED =0" +
                             @" union  select '' as _W_SEARCH_RESULT_ID, 1 as _W_SEARCH_RESULT_SEL,PART_MASTER.APPROVED_BY as  LOGIN_NAME,'Approved' as ACTION,1 as IS_MANDATORY,USER_NAME,EXT_MAIL_ID,N'" + sMailSubjectSql + "' as SUBJECT,N'" + sMailMessage + " ' as MESSAGE   from PART_MASTER  inner join  USER_MSTR on  USER_MSTR.LOGIN_NAME = PART_MASTER.APPROVED_BY   where  PART_MASTER.PART_ID =" + iPartId + " AND  USER_MSTR.USERDISABLED =0" +
                             @" union  select '' as _W_SEARCH_RESULT_ID, 1 as _W_SEARCH_RESULT_SEL,PART_MASTER.REJECTED_BY as  LOGIN_NAME,'Rejected' as ACTION,1 as IS_MANDATORY,USER_NAME,EXT_MAIL_ID,N'" + sMailSubjectSql + "' as SUBJECT,N'" + sMailMessage + " ' as MESSAGE   from PART_MASTER  inner join  USER_MSTR on  USER_MSTR.LOGIN_NAME = PART_MASTER.REJECTED_BY   where  PART_MASTER.PART_ID =" + iPartId + " AND  USER_MSTR.USERDISABLED =0";
                            break;
                        case Shared.Enumerators.Part_Actions.Revoke:
                            sRow = new string[1];
                            // Revoke adds the user who obsoleted the part to the creator, the last
                            // editor and the approver.
                            sRow[0] = "*,select '' as _W_SEARCH_RESULT_ID,1 as _W_SEARCH_RESULT_SEL,PART_MASTER.CREATED_BY as  LOGIN_NAME,'Created' as ACTION,1 as IS_MANDATORY,USER_NAME,EXT_MAIL_ID ,N'" + sMailSubjectSql + "' as SUBJECT,N'" + sMailMessage + " ' as MESSAGE  from PART_MASTER  inner join  USER_MSTR on  USER_MSTR.LOGIN_NAME = PART_MASTER.CREATED_BY   where  PART_MASTER.PART_ID =" + iPartId + "  AND USER_MSTR.USERDISABLED =0" +
                             @" union  select '' as _W_SEARCH_RESULT_ID,1 as _W_SEARCH_RESULT_SEL,PART_MASTER.LAST_EDITED_BY as  LOGIN_NAME,'Edited' as ACTION,1 as IS_MANDATORY,USER_NAME,EXT_MAIL_ID,N'" + sMailSubjectSql + "' as SUBJECT,N'" + sMailMessage + " ' as MESSAGE  from PART_MASTER  inner join  USER_MSTR on  USER_MSTR.LOGIN_NAME = PART_MASTER.LAST_EDITED_BY   where  PART_MASTER.PART_ID =" + iPartId + " AND  USER_MSTR.USERDISABLED =0" +
                             @" union  select '' as _W_SEARCH_RESULT_ID, 1 as _W_SEARCH_RESULT_SEL,PART_MASTER.APPROVED_BY as  LOGIN_NAME,'Approved' as ACTION,1 as IS_MANDATORY,USER_NAME,EXT_MAIL_ID,N'" + sMailSubjectSql + "' as SUBJECT,N'" + sMailMessage + " ' as MESSAGE   from PART_MASTER  inner join  USER_MSTR on  USER_MSTR.LOGIN_NAME = PART_MASTER.APPROVED_BY   where  PART_MASTER.PART_ID =" + iPartId + " AND  USER_MSTR.USERDISABLED =0" +
                             @" union  select '' as _W_SEARCH_RESULT_ID, 1 as _W_SEARCH_RESULT_SEL,PART_MASTER.OBSOLETED_BY as  LOGIN_NAME,'Obsoleted' as ACTION,1 as IS_MANDATORY,USER_NAME,EXT_MAIL_ID,N'" + sMailSubjectSql + "' as SUBJECT,N'" + sMailMessage + " ' as MESSAGE   from PART_MASTER  inner join  USER_MSTR on  USER_MSTR.LOGIN_NAME = PART_MASTER.OBSOLETED_BY   where  PART_MASTER.PART_ID =" + iPartId + " AND  USER_MSTR.USERDISABLED =0";
                            break;
                        case Shared.Enumerators.Part_Actions.Revise:
                            sRow = new string[1];
                            // Revise uses the same recipients as Release: the creator, the last
                            // editor, the approver and the rejecter.
                            sRow[0] = "*,select '' as _W_SEARCH_RESULT_ID,1 as _W_SEARCH_RESULT_SEL,PART_MASTER.CREATED_BY as  LOGIN_NAME,'Created' as ACTION,1 as IS_MANDATORY,USER_NAME,EXT_MAIL_ID ,N'" + sMailSubjectSql + "' as SUBJECT,N'" + sMailMessage + " ' as MESSAGE  from PART_MASTER  inner join  USER_MSTR on  USER_MSTR.LOGIN_NAME = PART_MASTER.CREATED_BY   where  PART_MASTER.PART_ID =" + iPartId + "  AND USER_MSTR.USERDISABLED =0" +
                             @" union  select '' as _W_SEARCH_RESULT_ID,1 as _W_SEARCH_RESULT_SEL,PART_MASTER.LAST_EDITED_BY as  LOGIN_NAME,'Edited' as ACTION,1 as IS_MANDATORY,USER_NAME,EXT_MAIL_ID,N'" + sMailSubjectSql + "' as SUBJECT,N'" + sMailMessage + " ' as MESSAGE  from PART_MASTER  inner join  USER_MSTR on  USER_MSTR.LOGIN_NAME = PART_MASTER.LAST_EDITED_BY   where  PART_MASTER.PART_ID =" + iPartId + " AND  USER_MSTR.USERDISABLED =0" +
                             @" union  select '' as _W_SEARCH_RESULT_ID, 1 as _W_SEARCH_RESULT_SEL,PART_MASTER.APPROVED_BY as  LOGIN_NAME,'Approved' as ACTION,1 as IS_MANDATORY,USER_NAME,EXT_MAIL_ID,N'" + sMailSubjectSql + "' as SUBJECT,N'" + sMailMessage + " ' as MESSAGE   from PART_MASTER  inner join  USER_MSTR on  USER_MSTR.LOGIN_NAME = PART_MASTER.APPROVED_BY   where  PART_MASTER.PART_ID =" + iPartId + " AND  USER_MSTR.USERDISABLED =0" +
                             @" union  select '' as _W_SEARCH_RESULT_ID, 1 as _W_SEARCH_RESULT_SEL,PART_MASTER.REJECTED_BY as  LOGIN_NAME,'Rejected' as ACTION,1 as IS_MANDATORY,USER_NAME,EXT_MAIL_ID,N'" + sMailSubjectSql + "' as SUBJECT,N'" + sMailMessage + " ' as MESSAGE   from PART_MASTER  inner join  USER_MSTR on  USER_MSTR.LOGIN_NAME = PART_MASTER.REJECTED_BY   where  PART_MASTER.PART_ID =" + iPartId + " AND  USER_MSTR.USERDISABLED =0";
                            break;
                    }
                    ssql = new string[1];
                    ssql[0] = sRow[0];
                    // The recipient rows go straight into the caller's dataset, which carries the
                    // subject and message on every row.
                    oCurReturn = CAccessGateway.GetData(ssql, ref oDsDefMailUsers, ref sErr);
                    if (oCurReturn == CEnum.ReturnCodes.Error)
                        throw new Exception(sErr);
                }
                else
                {
                    // Any result other than Success or Error from ExecuteSQL adds this prefix to
                    // whatever message is already there.
                    ChangeStatusMsg = " You cannot " + sActions.ToString() + " the Part ,  " + ChangeStatusMsg;
                }
            }
            catch (Exception Ex)
            {
                // Every failure becomes the message text. oReturn keeps the value it had when the
                // exception occurred, so an error in the progress or recipient step still returns
                // Success with the error message.
                ChangeStatusMsg = Ex.Message;
            }
            finally
            {
                // Only locals are cleared here. The ref outputs and oReturn keep their values, so
                // the return below is unaffected.
                values = null;
                sAction = null;
                sSQLApprovedReleased = null;
                oDS = null;
                strDate = null;
                sRow = null;
                sUserName = null;
                strMessage = null;
            }
            return oReturn;
        }
	}
}
