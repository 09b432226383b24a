/*
 * Edits, deletes and renames part records, renames documents, and logs change-notice requests. All
 * of it is done by building SQL text and running it through CAccessGateway or a Tools instance.
 * Edit reads a configuration flag and validates the dataset. It then picks a new part status from
 * the approval and design-driven flags, fills the shared ssql array with up to five statements,
 * and sends them in one ExecuteSQL call. Delete and Replace check usage, status or number
 * uniqueness before writing. ReplaceDocNo checks uniqueness and then hands the write to a
 * Nucleus_GateWay document object. Edit, Delete, Replace and ReplaceDocNo share the class fields
 * ssql and sErr, and SqlNumber turns numeric cell values into SQL literals for Edit.
 */
using System;
using System.Data;
using Shared;
using WMsg;

namespace WBizLogics
{
	public partial class CPartMaster
	{
        /// <summary>
        /// Returns Success only when the combined ExecuteSQL call returns Success, and only then is
        /// iStatus set to the new part status. EditMsg receives one of four things: the validation
        /// message, the success comment for the chosen status, "Failed to Update.", or an exception
        /// message. The before and after design-driven flags come from the caller and decide
        /// whether geno links are added or removed for the part.
        /// </summary>
        public CEnum.ReturnCodes Edit(ref DataSet oDsPart, ref int iStatus, int iIsDesignDrivenBeforeEdit, int iIsDesignDrivenAfterEdit, ref String EditMsg)
        {
            // oCurReturn holds the result of each intermediate call, while oReturn stays Error
            // unless the final write succeeds.
            CEnum.ReturnCodes oCurReturn = CEnum.ReturnCodes.Error;
            CEnum.ReturnCodes oReturn = CEnum.ReturnCodes.Error;
            bool bIsValid = false;
            String sTime = String.Empty;
            String sApprovalTime = String.Empty;
            string sEOL = string.Empty;
            string sPartRelOnDocRel = string.Empty;
            String[] aReturn = new String[4];
            String sSHAPEID = string.Empty;
            String sWFTID = string.Empty;
            String sSourceId = string.Empty;
            String sPartTypeId = string.Empty;
            String sValidFrm = string.Empty;
            String sComment = string.Empty;
            // ssql is a class field and is replaced by six fresh slots here. Slots that no branch
            // fills are left null and are passed to ExecuteSQL in that state.
            ssql = new string[6];
            int iPartStatus = 0;
            try
            {
                // A null dataset, a dataset without tables, or a first table without rows falls
                // through every check. In that case Error is returned and EditMsg is left as the
                // caller passed it.
                if (oDsPart != null)
                {
                    if (oDsPart.Tables.Count > 0)
                    {
                        if (oDsPart.Tables[0].Rows.Count > 0)
                        {
                            String ssqlPartRel = string.Empty;
                            ssqlPartRel = "Select REL_PART_ON_DOC_REL  from CONFIG_PART ";
                            // Only a value of "1" in CONFIG_PART changes PartRelOnDocRelOnly, and
                            // only to true. That flag decides whether a design-driven part is
                            // approved directly in the status choice below.
                            CAccessGateway.GetFieldValue(ssqlPartRel, ref sPartRelOnDocRel, ref sErr);
                            if (sPartRelOnDocRel.ToString() == "1") PartRelOnDocRelOnly = true;
                            // sErr is cleared so that text left by the configuration lookup is not
                            // taken as a validation message by Validate.
                            sErr = "";

                            // An Error result is thrown so that the catch block puts sErr into
                            // EditMsg. A non-error result with bIsValid false returns Error with
                            // the validation text instead.
                            oCurReturn = Validate(ref oDsPart, ref bIsValid, Shared.Enumerators.Edit_Type.EDIT.ToString(), ref sErr);
                            if (oCurReturn == CEnum.ReturnCodes.Error)
                            {
                                throw new System.Exception(sErr);
                            }

                            if (!bIsValid)
                            {
                                EditMsg = sErr;
                                return oReturn;
                            }

                            // END_OF_LIFE and VALID_FROM are kept as text. An empty value later
                            // writes SQL null, and any other value must parse with
                            // Convert.ToDateTime or the update is abandoned through the catch
                            // block.
                            sEOL = oDsPart.Tables[0].Rows[0]["END_OF_LIFE"].ToString();
                            sValidFrm = oDsPart.Tables[0].Rows[0]["VALID_FROM"].ToString();
                            // The return code of GetDate is not checked. The server time is cut to
                            // its date part, so every timestamp built from sTime is written with
                            // 00:00 as its time.
                            oCurReturn = CAccessGateway.GetDate(ref sTime, ref sErr);
                            sTime = System.Convert.ToDateTime(sTime.ToString()).ToShortDateString();


                            // SqlNumber turns a blank or DBNull id into the text null, so these
                            // foreign keys are cleared rather than set to zero.
                            sSHAPEID = SqlNumber(oDsPart.Tables[0].Rows[0]["SHAPE_ID"]);
                            sWFTID = SqlNumber(oDsPart.Tables[0].Rows[0]["WORK_FLOW_TEAM_ID"]);
                            sSourceId = SqlNumber(oDsPart.Tables[0].Rows[0]["SOURCE_ID"]);
                            sPartTypeId = SqlNumber(oDsPart.Tables[0].Rows[0]["PART_TYPE_ID"]);


                            // The first matching flag wins. IS_APPROVAL_REQD "1" always gives
                            // WORK_IN_PROGRESS, whatever the design flag says. Example: approval
                            // "0", design-driven "1" and PartRelOnDocRelOnly true gives APPROVED
                            // with APPROVED_BY and APPROVED_ON set. Example: approval "0" and
                            // design-driven "0" gives RELEASED with RELEASED_BY and RELEASED_ON.
                            // Example: approval "0", design-driven "1" and the flag false falls to
                            // the final else and stays WORK_IN_PROGRESS.
                            if (oDsPart.Tables[0].Rows[0]["IS_APPROVAL_REQD"].ToString() == "1")
                            {
                                iPartStatus = (int)Shared.Enumerators.Part_Status.WORK_IN_PROGRESS;
                                sComment = "Updated successfully.";
                            }
                            else if (oDsPart.Tables[0].Rows[0]["IS_DESIGN_DRIVEN"].ToString() == "1" && PartRelOnDocRelOnly)
                            {
                                iPartStatus = (int)Shared.Enumerators.Part_Status.APPROVED;
                                // The fragment starts with a comma because it is spliced into the
                                // SET list straight after LAST_EDITED_ON. In the work-in-progress
                                // branches sApprovalTime stays empty, so no approver or releaser
                                // columns are touched.
                                sApprovalTime = ",APPROVED_BY =N'" + CAccessGateway.msLoginName + "',APPROVED_ON= " +
                                    (sTime == "" ? "null" : "N'" + System.Convert.ToDateTime(sTime).ToString("yyyy/MM/dd HH:mm", System.Globalization.CultureInfo.CreateSpecificCulture("en-US")) + "'");
                                sComment = "Updated and Approved successfully. ";
                            }
                            else if (oDsPart.Tables[0].Rows[0]["IS_DESIGN_DRIVEN"].ToString() == "0")
                            {
                                iPartStatus = (int)Shared.Enumerators.Part_Status.RELEASED;
                                sApprovalTime = ",RELEASED_BY =N'" + CAccessGateway.msLoginName + "',RELEASED_ON= " +
                                    (sTime == "" ? "null" : "N'" + System.Convert.ToDateTime(sTime).ToString("yyyy/MM/dd HH:mm", System.Globalization.CultureInfo.CreateSpecificCulture("en-US")) + "'");
                                sComment = "Updated and Released successfully.  ";
                            }
                            else if (!PartRelOnDocRelOnly && oDsPart.Tables[0].Rows[0]["IS_DESIGN_DRIVEN"].ToString() == "0")
                            {
                                iPartStatus = (int)Shared.Enumerators.Part_Status.RELEASED;
                                sApprovalTime = ",RELEASED_BY =N'" + CAccessGateway.msLoginName + "',RELEASED_ON= " +
                                    (sTime == "" ? "null" : "N'" + System.Convert.ToDateTime(sTime).ToString("yyyy/MM/dd HH:mm", System.Globalization.CultureInfo.CreateSpecificCulture("en-US")) + "'");
                                sComment = "Updated and Released successfully.  ";
                            }
                            else
                            {
                                iPartStatus = (int)Shared.Enumerators.Part_Status.WORK_IN_PROGRESS;
                                sComment = "Updated successfully.";
                            }


                            // A blank or non-numeric INT_VER_NO leaves iVersion at 0, and 0 is
                            // what gets written.
                            int iVersion = 0;
                            int.TryParse(oDsPart.Tables[0].Rows[0]["INT_VER_NO"].ToString(), out iVersion);

                            // A blank IMAGE_ID is stored as -1. A non-integer value makes
                            // Convert.ToInt32 throw, which ends the edit through the catch block.
                            int iFileId = -1;
                            if (oDsPart.Tables[0].Rows[0]["IMAGE_ID"].ToString() != string.Empty)
                            {
                                iFileId = System.Convert.ToInt32(oDsPart.Tables[0].Rows[0]["IMAGE_ID"].ToString());
                            }

                            // Text columns go through CompileSQL and are wrapped as N'...'
                            // literals. Numeric columns go through SqlNumber, which throws
                            // FormatException on a non-numeric value and so aborts the whole edit.
                            // Dates are formatted as yyyy/MM/dd HH:mm in en-US. PART_ORIGIN is
                            // always written as 0, and SRV_ID is taken from
                            // CAccessGateway.miServerId.
                            ssql[0] = "update  Part_master set " +
                                "PART_NO =N'" + CAccessGateway.CompileSQL(oDsPart.Tables[0].Rows[0]["PART_NO"].ToString()) +
                                "',PART_DESC= N'" + CAccessGateway.CompileSQL(oDsPart.Tables[0].Rows[0]["PART_DESC"].ToString()) +
                                "',PART_LONG_DESC =N'" + CAccessGateway.CompileSQL(oDsPart.Tables[0].Rows[0]["PART_LONG_DESC"].ToString()) +
                                "',GENO_KEY= " + SqlNumber(oDsPart.Tables[0].Rows[0]["GENO_KEY"]) +
                                ",REV_SERIES_ID=" + SqlNumber(oDsPart.Tables[0].Rows[0]["REV_SERIES_ID"]) +
                                ",INT_VER_NO =" + iVersion +
                                ",UOM_CODE=N'" + CAccessGateway.CompileSQL(oDsPart.Tables[0].Rows[0]["UOM_CODE"].ToString()) +
                                "',IS_DESIGN_DRIVEN=" +
                                SqlNumber(oDsPart.Tables[0].Rows[0]["IS_DESIGN_DRIVEN"]) +
                                ",IS_ASSEMBLY_DRIVEN=" +
                                SqlNumber(oDsPart.Tables[0].Rows[0]["IS_ASSEMBLY_DRIVEN"]) +
                                ",IS_CONFIGURABLE=" +
                                SqlNumber(oDsPart.Tables[0].Rows[0]["IS_CONFIGURABLE"]) +
                                ",IS_CIR_REF_REQD=" +
                                SqlNumber(oDsPart.Tables[0].Rows[0]["IS_CIR_REF_REQD"]) +
                                ",IS_WF_REQD=" +
                                SqlNumber(oDsPart.Tables[0].Rows[0]["IS_WF_REQD"]) +
                                ",IS_APPROVAL_REQD=" +
                                SqlNumber(oDsPart.Tables[0].Rows[0]["IS_APPROVAL_REQD"]) +
                                ",IS_ASSEMBLY=" +
                                SqlNumber(oDsPart.Tables[0].Rows[0]["IS_ASSEMBLY"]) +
                                ",WORK_FLOW_TEAM_ID=" + sWFTID +
                                ",SOURCE_ID=" + sSourceId +
                                ",PART_TYPE_ID=" + sPartTypeId +
                                ",END_OF_LIFE=" + (sEOL == "" ? "null" : "N'" + System.Convert.ToDateTime(sEOL).ToString("yyyy/MM/dd HH:mm", System.Globalization.CultureInfo.CreateSpecificCulture("en-US")) + "'") +
                                ",LAST_EDITED_BY=N'" + CAccessGateway.msLoginName +
                                "',LAST_EDITED_ON=" + (sTime == "" ? "null" : "N'" + System.Convert.ToDateTime(sTime).ToString("yyyy/MM/dd HH:mm", System.Globalization.CultureInfo.CreateSpecificCulture("en-US")) + "'") +
                                sApprovalTime +
                                ",SRV_ID=N'" + CAccessGateway.miServerId +
                                "',PART_ORIGIN= 0 " +
                                ",CLBTR_PART_NO =N'" + CAccessGateway.CompileSQL(oDsPart.Tables[0].Rows[0]["CLBTR_PART_NO"].ToString()) +
                                "',MANUFACTURER_PART_NO =N'" + CAccessGateway.CompileSQL(oDsPart.Tables[0].Rows[0]["MANUFACTURER_PART_NO"].ToString()) +
                                "',OLD_PART_NO =N'" + CAccessGateway.CompileSQL(oDsPart.Tables[0].Rows[0]["OLD_PART_NO"].ToString()) +
                                "',COST =" + SqlNumber(oDsPart.Tables[0].Rows[0]["COST"]) +
                                ",VALID_FROM=" + (sValidFrm == "" ? "null" : "N'" + System.Convert.ToDateTime(sValidFrm).ToString("yyyy/MM/dd HH:mm", System.Globalization.CultureInfo.CreateSpecificCulture("en-US")) + "'") +
                                ",IMAGE_ID=" + iFileId +
                                ",SHAPE_ID =" + sSHAPEID +
                                ",PART_STATUS =" + iPartStatus +
                                ",DIM_VALUE_1 =" + SqlNumber(oDsPart.Tables[0].Rows[0]["DIM_VALUE_1"]) +
                                ",DIM_VALUE_2 =" + SqlNumber(oDsPart.Tables[0].Rows[0]["DIM_VALUE_2"]) +
                                ",DIM_VALUE_3 =" + SqlNumber(oDsPart.Tables[0].Rows[0]["DIM_VALUE_3"]) +
                                ",DIM_VALUE_4 =" + SqlNumber(oDsPart.Tables[0].Rows[0]["DIM_VALUE_4"]) +
                                ",DIM_VALUE_5 =" + SqlNumber(oDsPart.Tables[0].Rows[0]["DIM_VALUE_5"]) +
                                ",DIM_VALUE_6 =" + SqlNumber(oDsPart.Tables[0].Rows[0]["DIM_VALUE_6"]) +
                                ",DIM_VALUE_7 =" + SqlNumber(oDsPart.Tables[0].Rows[0]["DIM_VALUE_7"]) +
                                ",DIM_VALUE_8 =" + SqlNumber(oDsPart.Tables[0].Rows[0]["DIM_VALUE_8"]) +
                                ",DIM_VALUE_9 =" + SqlNumber(oDsPart.Tables[0].Rows[0]["DIM_VALUE_9"]) +
                                ",UNIT_WEIGHT =" + SqlNumber(oDsPart.Tables[0].Rows[0]["UNIT_WEIGHT"]) +
                                ",WEIGHT_UOM=N'" + CAccessGateway.CompileSQL(oDsPart.Tables[0].Rows[0]["WEIGHT_UOM"].ToString()) + "'" +
                                " where PART_ID =" + SqlNumber(oDsPart.Tables[0].Rows[0]["PART_ID"]);






                            //Part Plant update
                            if (oDsPart.Tables.Contains("Plant_Attributes"))
                            {
                                // Only the first Plant_Attributes row is used. The update is
                                // limited to the PART_PLANT row whose PLANT_ID equals the current
                                // miServerId.
                                if (oDsPart.Tables["Plant_Attributes"].Rows.Count > 0)
                                {

                                    ssql[1] = "Update PART_PLANT set ATT1=N'" + CAccessGateway.CompileSQL(oDsPart.Tables["Plant_Attributes"].Rows[0]["ATT1"].ToString()) + "'," +
                                        "  ATT2 =N'" + CAccessGateway.CompileSQL(oDsPart.Tables["Plant_Attributes"].Rows[0]["ATT2"].ToString()) + "'," +
                                        " ATT3 =N'" + CAccessGateway.CompileSQL(oDsPart.Tables["Plant_Attributes"].Rows[0]["ATT3"].ToString()) + "', " +
                                        " ATT4 =N'" + CAccessGateway.CompileSQL(oDsPart.Tables["Plant_Attributes"].Rows[0]["ATT4"].ToString()) + "', " +
                                        " ATT5 =N'" + CAccessGateway.CompileSQL(oDsPart.Tables["Plant_Attributes"].Rows[0]["ATT5"].ToString()) + "', " +
                                        " ATT6 =N'" + CAccessGateway.CompileSQL(oDsPart.Tables["Plant_Attributes"].Rows[0]["ATT6"].ToString()) + "', " +
                                        " ATT7 =N'" + CAccessGateway.CompileSQL(oDsPart.Tables["Plant_Attributes"].Rows[0]["ATT7"].ToString()) + "', " +
                                        " ATT8 =N'" + CAccessGateway.CompileSQL(oDsPart.Tables["Plant_Attributes"].Rows[0]["ATT8"].ToString()) + "', " +
                                        " ATT9 =N'" + CAccessGateway.CompileSQL(oDsPart.Tables["Plant_Attributes"].Rows[0]["ATT9"].ToString()) + "', " +
                                        " ATT10 =N'" + CAccessGateway.CompileSQL(oDsPart.Tables["Plant_Attributes"].Rows[0]["ATT10"].ToString()) + "', " +
                                        " ATT11=N'" + CAccessGateway.CompileSQL(oDsPart.Tables["Plant_Attributes"].Rows[0]["ATT11"].ToString()) + "', " +
                                        " ATT12=N'" + CAccessGateway.CompileSQL(oDsPart.Tables["Plant_Attributes"].Rows[0]["ATT12"].ToString()) + "', " +
                                        " ATT13 =N'" + CAccessGateway.CompileSQL(oDsPart.Tables["Plant_Attributes"].Rows[0]["ATT13"].ToString()) + "', " +
                                        " ATT14 =N'" + CAccessGateway.CompileSQL(oDsPart.Tables["Plant_Attributes"].Rows[0]["ATT14"].ToString()) + "', " +
                                        " ATT15 =N'" + CAccessGateway.CompileSQL(oDsPart.Tables["Plant_Attributes"].Rows[0]["ATT15"].ToString()) + "'" +
                                        " where PART_ID =" + SqlNumber(oDsPart.Tables[0].Rows[0]["PART_ID"]) + " and  PLANT_ID =" + CAccessGateway.miServerId;
                                }
                            }


                            // The delete is queued whether or not conversion rows are supplied, so
                            // a dataset without Conv_Type_Details rows leaves the part with no
                            // conversion factors. It sits at index 2, ahead of the inserts at
                            // index 3, so that run in array order the inserts rebuild the set
                            // instead of adding to it.
                            ssql[2] = "Delete from PART_UOM_CONV_FACTOR where PART_ID =" + SqlNumber(oDsPart.Tables[0].Rows[0]["PART_ID"]);
                            if (oDsPart.Tables.Contains("Conv_Type_Details"))
                            {
                                if (oDsPart.Tables["Conv_Type_Details"].Rows.Count > 0)
                                {


                                    // One INSERT is built per conversion row and they are joined
                                    // by semicolons into a single batch in ssql[3]. Example: two
                                    // rows give "Insert ... VALUES (...);Insert ... VALUES (...)",
                                    // with the PART_ID taken from the main table in both.
                                    ssql[3] = string.Empty;


                                    foreach (DataRow oRows in oDsPart.Tables["Conv_Type_Details"].Rows)
                                    {
                                        // Only the first INSERT is added without a leading
                                        // semicolon, so the batch never starts with an empty
                                        // statement.
                                        if (ssql[3].ToString() == string.Empty)
                                        {
                                            ssql[3] = "Insert into PART_UOM_CONV_FACTOR (PART_ID,CON_ID,CON_TYPE,CON_UOM,CON_FACT )";
                                        }
                                        else
                                        {
                                            ssql[3] = ssql[3] + ";Insert into PART_UOM_CONV_FACTOR (PART_ID,CON_ID,CON_TYPE,CON_UOM,CON_FACT )";
                                        }



                                        ssql[3] = ssql[3] + " VALUES (" + SqlNumber(oDsPart.Tables[0].Rows[0]["PART_ID"]) +
                                            "," + SqlNumber(oRows["CON_ID"]) +
                                            " ,N'" + CAccessGateway.CompileSQL(oRows["CON_TYPE"].ToString()) + "',N'" + CAccessGateway.CompileSQL(oRows["CON_UOM"].ToString()) +
                                            "' ," + SqlNumber(oRows["CON_FACT"]) +
                                            " )";
                                    }

                                }

                            }



                            //Added to Add or Remove
                            if (iIsDesignDrivenBeforeEdit == 0 && iIsDesignDrivenAfterEdit == 1)
                            {
                                // Switching from not design-driven to design-driven copies every
                                // LINKED_GENO_KEY that DP_LEVEL_LINK_GENO holds for the part's
                                // GENO_KEY into DP_OBJECT_LINK_GENO as links of object type PART.
                                // The opposite switch deletes all of the part's links. When the
                                // flag does not change, ssql[4] stays null.
                                ssql[4] = "Insert into DP_OBJECT_LINK_GENO (LINKED_GENO_KEY,OBJECT,OBJECT_ID) " +
                                        "SELECT LINKED_GENO_KEY," + (int)Shared.Enumerators.Object_Type.PART + "," + SqlNumber(oDsPart.Tables[0].Rows[0]["PART_ID"]) +
                                        " FROM DP_LEVEL_LINK_GENO " +
                                        " WHERE OBJECT_GENO_KEY=" + SqlNumber(oDsPart.Tables[0].Rows[0]["GENO_KEY"]);
                            }
                            else if (iIsDesignDrivenBeforeEdit == 1 && iIsDesignDrivenAfterEdit == 0)
                            {
                                ssql[4] = "DELETE FROM DP_OBJECT_LINK_GENO WHERE OBJECT=" + (int)Shared.Enumerators.Object_Type.PART + " AND OBJECT_ID=" + SqlNumber(oDsPart.Tables[0].Rows[0]["PART_ID"]);
                            }

                            // All queued statements go to the database in one call. An Error
                            // result is thrown, while any other non-Success result only sets
                            // "Failed to Update." and leaves the return value as Error.
                            oCurReturn = CAccessGateway.ExecuteSQL(ssql, ref aReturn, ref sErr);
                            if (oCurReturn == CEnum.ReturnCodes.Error)
                            {
                                throw new System.Exception(sErr);
                            }
                            if (oCurReturn == CEnum.ReturnCodes.Success)
                            {
                                oReturn = CEnum.ReturnCodes.Success;
                                EditMsg = sComment;
                                iStatus = iPartStatus;
                            }
                            else
                            {
                                EditMsg = "Failed to Update.";
                            }
                            // UpdateBomSource runs whenever SOURCE_ID is non-empty and the write
                            // did not throw, including when the write returned a non-Success
                            // result. An exception it raises replaces EditMsg after a successful
                            // update, while the return value stays Success.
                            if (oDsPart.Tables[0].Rows[0]["SOURCE_ID"].ToString() != string.Empty)
                                UpdateBomSource(oDsPart);
                        }
                    }
                }
            }
            catch (System.Exception oExp)
            {
                // Every failure inside the try block, including validation errors, date parsing
                // and SqlNumber format errors, ends up as text in EditMsg rather than being raised
                // to the caller.
                EditMsg = oExp.Message;
            }
            finally
            {
                sTime = null;
                sEOL = null;
                aReturn = null;
            }
            return oReturn;
        }




        // it Update CN details
        //iOperation 0=delete,1=add,2=update
        public int UpdateCN(int iOperation, int iObjectId, int iObjType, int iItem_id, string sChanges, ref Tools oTools, ref string sErr)
        {
            // Returns 0 straight away for object types other than BOM and PART, 1 when there is
            // nothing to log or the request row was inserted, and -1 after showing a message box
            // on any failure. If the object has an open change notice and is under revision, one
            // row is added to DCN_REQUEST_DET describing the change.
            try
            {
                // The result tables are read by position: Tables[0] holds the open change notice,
                // Tables[1] the highest request id, and Tables[2] the BOM child item. For a PART,
                // aReturn[2] stays null and Tables[2] is never read.
                String[] aReturn = new String[3];

                DataSet oDs = new DataSet();

                int iReturn = 0;
                int iDCNId = 0;
                int iIsUnderRev = 0;

                string sChildPN = string.Empty;
                string sChildBaseQty = string.Empty;
                string sChildItemNo = string.Empty;

                int iRequestId = 0;

                int iDCNStatus = -1;

                // Finds a change notice that has a CR_ID above zero, is Working or Submitted, and
                // covers this BOM at its current INT_REV_NO. It also reads the BOM's IS_UNDER_REV
                // flag.
                if (iObjType == (int)Shared.Enumerators.Object_Type.BOM)
                {

                    aReturn[0] = "*, " +
                                    "Select DO.DCN_ID,BH.IS_UNDER_REV,DCN_MST.STATUS " +
                                    "FROM DCN_OBJECTS DO " +
                                    " INNER JOIN DCN_MST on DO.DCN_ID=DCN_MST.DCN_ID AND CR_ID IS NOT NULL AND CR_ID>0 " +
                                    " INNER JOIN BOM_HDR BH ON DO.OBJECT_ID= BH.BOM_ID AND BOM_ID= " + iObjectId +
                                    " AND DO.REVISION_NO=BH.INT_REV_NO " +
                                    "WHERE DO.OBJECT_TYPE=" + (int)Shared.Enumerators.Object_Type.BOM + " and (DCN_MST.STATUS=" + (int)Shared.Enumerators.DCN_Status.Working + " OR DCN_MST.STATUS=" + (int)Shared.Enumerators.DCN_Status.Submitted + ")";



                }
                else if (iObjType == (int)Shared.Enumerators.Object_Type.PART)
                {
                    aReturn[0] = "*, " +
                                            "Select DO.DCN_ID,PM.IS_UNDER_REV,DCN_MST.STATUS " +
                                            "FROM DCN_OBJECTS DO " +
                                            " INNER JOIN DCN_MST on DO.DCN_ID=DCN_MST.DCN_ID AND CR_ID IS NOT NULL AND CR_ID>0 " +
                                            " INNER JOIN PART_MASTER PM ON DO.OBJECT_ID=PM.PART_ID AND PM.PART_ID= " + iObjectId +
                                            " AND DO.REVISION_NO=PM.INT_REV_NO " +
                                            "WHERE DO.OBJECT_TYPE=" + (int)Shared.Enumerators.Object_Type.PART + " and (DCN_MST.STATUS=" + (int)Shared.Enumerators.DCN_Status.Working + " OR DCN_MST.STATUS=" + (int)Shared.Enumerators.DCN_Status.Submitted + ")";
                }
                else
                {
                    return 0;
                }

                string sRevisionDate = string.Empty;


                // The return code of GetDate is ignored. sRevisionDate is inserted as given into
                // REQUEST_ON and LAST_EDITED_ON.
                oTools.GetDate(ref sRevisionDate, ref sErr);


                // The next request id comes after the largest id in DCN_REQUEST_DET and
                // CR_REQUESTS together, so ids from the two tables do not collide. Example: maxima
                // of 41 and 57 give 57, and the new request gets 58. Empty tables give 0, so the
                // first request gets 1.
                aReturn[1] = "*,SELECT ISNULL(MAX(REQ_ID),0) AS REQ_ID " +
                          "FROM (SELECT ISNULL(MAX(REQUEST_ID),0) AS REQ_ID FROM DCN_REQUEST_DET " +
                          " UNION " +
                          "SELECT ISNULL(MAX(REQUEST_ID),0) AS REQ_ID FROM CR_REQUESTS " +
                          ") MAX_TABLE ";



                if (iObjType == (int)Shared.Enumerators.Object_Type.BOM)
                {
                    // Loads the child part number, base quantity and item number of the BOM line
                    // given by iItem_id. These feed the generated change text for adds and
                    // deletes.
                    aReturn[2] = "*,SELECT PM.PART_NO,BD.BASE_QTY,BD.ITEM_NO" +
                                  " FROM PART_MASTER PM " +
                                  " INNER JOIN BOM_DTL BD ON BD.CHILD_PART_ID=PM.PART_ID AND ITEM_ID=" + iItem_id;
                }




                iReturn = oTools.GetData(oTools.Native, aReturn, ref oDs, ref sErr);

                // Any GetData result other than 1 shows a warning and returns -1 before any result
                // table is read.
                if (iReturn != 1)
                {
                    System.Windows.Forms.MessageBox.Show(MsgManager.GetMessage("M_18"), oTools.ApplicationName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    return -1;
                }

                // When no open change notice is found, nothing is logged and 1 is returned.
                if (oDs != null && oDs.Tables.Count != 0 && oDs.Tables[0].Rows.Count > 0)
                {

                    int.TryParse(oDs.Tables[0].Rows[0]["STATUS"].ToString(), out iDCNStatus);
                    // A change notice whose status is above Submitted is treated as nothing to
                    // log, and 1 is returned.
                    if (iDCNStatus > (int)Shared.Enumerators.DCN_Status.Submitted) return 1;

                    int.TryParse(oDs.Tables[0].Rows[0]["DCN_ID"].ToString(), out iDCNId);
                    int.TryParse(oDs.Tables[0].Rows[0]["IS_UNDER_REV"].ToString(), out iIsUnderRev);

                    // No request is written unless there is a positive DCN_ID and the object is
                    // flagged as under revision.
                    if (iDCNId < 1 || iIsUnderRev == 0) return 1;


                    if (oDs.Tables[1].Rows.Count > 0)
                    {
                        int.TryParse(oDs.Tables[1].Rows[0]["REQ_ID"].ToString(), out iRequestId);
                    }
                    // The increment happens even when no REQ_ID row was read, so the id falls back
                    // to 1.
                    iRequestId++;
                    // For BOM adds and deletes, the caller's sChanges is replaced with generated
                    // text. Example: a delete of item 10 holding part P-1 with quantity 2 gives
                    // "Item No[10] deleted - Part No[P-1] with Quantity[2]". For UPDATE, and for
                    // every PART operation, the caller's text is used unchanged.
                    if (iOperation != (int)Shared.Enumerators.CN_Operation.UPDATE && iObjType == (int)Shared.Enumerators.Object_Type.BOM)
                    {

                        // A BOM add or delete whose item row cannot be found stops with a message
                        // and returns -1 without writing a request.
                        if (oDs.Tables[2].Rows.Count == 0)
                        {
                            System.Windows.Forms.MessageBox.Show(MsgManager.GetMessage("M_1329"), oTools.ApplicationName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                            return -1;
                        }

                        sChildPN = oDs.Tables[2].Rows[0]["PART_NO"].ToString();
                        sChildBaseQty = oDs.Tables[2].Rows[0]["BASE_QTY"].ToString();
                        sChildItemNo = oDs.Tables[2].Rows[0]["ITEM_NO"].ToString();

                        if (iOperation == (int)Shared.Enumerators.CN_Operation.DELETE)
                        {
                            sChanges = "Item No[" + sChildItemNo + "] deleted - Part No[" + sChildPN + "] with Quantity[" + sChildBaseQty + "]";
                        }
                        else if (iOperation == (int)Shared.Enumerators.CN_Operation.ADD)
                        {
                            sChanges = "Item No[" + sChildItemNo + "] added -  Part No[" + sChildPN + "] with Quantity[" + sChildBaseQty + "]";
                        }

                    }
                    // An empty change description writes nothing, yet the method still returns 1.
                    if (sChanges != string.Empty)
                    {

                        aReturn = new String[1];
                        string[] aNewReturn = new String[1];
                        // The length is measured on the trimmed text, but the cut is made on the
                        // untrimmed text, and the result is trimmed again when inserted. The
                        // stored description is therefore at most 5000 characters.
                        if (sChanges.Trim().Length > 5000)
                        {
                            sChanges = sChanges.Substring(0, 5000);
                        }
                        // The request is marked AUTOCREATE 1 and is attributed to the current
                        // login name. Reason, status, cause code, priority and remarks are left
                        // NULL.
                        aReturn[0] = "INSERT INTO DCN_REQUEST_DET(DCN_ID,REQUEST_ID,REQUEST_BY,REQUEST_ON,LAST_EDITED_BY,LAST_EDITED_ON," +
                                        "DESC_OF_CHANGE_NEEDED,REASON_FOR_CHANGE,REQUEST_STATUS,CAUSE_CODE,PRIORITY,REQUEST_REMARKS,OBJECT_ID,OBJECT_TYPE,AUTOCREATE) " +
                                        "VALUES(" + iDCNId + "," + iRequestId + ",N'" + oTools.CompileSQL(oTools.LoginName) + "',N'" + sRevisionDate + "',N'" + oTools.CompileSQL(oTools.LoginName) + "',N'" + sRevisionDate + "',N'" + oTools.CompileSQL(sChanges.Trim()) + "',NULL,NULL,NULL,NULL,NULL," + iObjectId + "," + iObjType + ",1)";

                        iReturn = oTools.ExecuteSQL(oTools.Native, aReturn, ref aNewReturn, ref sErr);

                        if (iReturn != 1)
                        {
                            System.Windows.Forms.MessageBox.Show(MsgManager.GetMessage("M_1694"), oTools.ApplicationName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                            return -1;
                        }
                    }

                }

                return 1;
            }
            catch (System.Exception e)
            {
                // Any exception is shown to the user and then passed to ErrorLog. A failure inside
                // ErrorLog is swallowed so that the method can still return -1.
                System.Windows.Forms.MessageBox.Show(e.Message, oTools.ApplicationName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                try
                {
                    oTools.ErrorLog(e.ToString(), e.Message, "", "BOMUtilites", "BOM");
                }
                catch { }
                return -1;

            }
        }

        /// <summary>
        /// A part is deleted only if IsPartUsed reports it unused and its status is
        /// WORK_IN_PROGRESS, with the checks made in that order. DeleteMsg always explains the
        /// outcome, and Success is returned only when the combined delete succeeds.
        /// </summary>
        public CEnum.ReturnCodes Delete(int iPartId, ref String DeleteMsg)
        {
            CEnum.ReturnCodes oReturn = CEnum.ReturnCodes.Error;
            CEnum.ReturnCodes oCurReturn = CEnum.ReturnCodes.Error;

            String[] aReturn = new String[1];
            bool bIsPartInTransactions = false;
            Shared.Enumerators.Part_Status eStatus = Shared.Enumerators.Part_Status.WORK_IN_PROGRESS;
            try
            {
                aReturn[0] = "0";
                sErr = "";
                // An Error result from the usage check is thrown, so its text reaches DeleteMsg
                // through the catch block.
                oCurReturn = IsPartUsed(iPartId, ref bIsPartInTransactions, ref sErr);
                if (oCurReturn == CEnum.ReturnCodes.Error)
                {
                    throw new System.Exception(sErr);
                }

                if (bIsPartInTransactions)
                {
                    DeleteMsg = "You cannot Delete the Part, Part already in use.";
                    return oReturn;
                }


                oCurReturn = GetPartStatus(iPartId, ref eStatus, ref sErr);
                if (oCurReturn == CEnum.ReturnCodes.Error)
                {
                    throw new System.Exception(sErr);
                }
                // Approved, released or any other non-work-in-progress part is refused without
                // touching the database.
                if (eStatus != Shared.Enumerators.Part_Status.WORK_IN_PROGRESS)
                {
                    DeleteMsg = "Only Part in Work In Progress can be Deleted.";
                    return oReturn;
                }

                // ssql is replaced by one slot holding a semicolon-joined batch. The batch removes
                // the master row, this server's PART_PLANT row, conversion factors, SHORTCUTS rows
                // with this OBJECT_ID, source vendor details, and PLANT_OBJECTS rows of object
                // type PART.
                ssql = new string[1];
                ssql[0] = "Delete from  Part_master  where PART_ID =" + iPartId +
                    " ; Delete from  Part_Plant where PART_ID =" + iPartId + " and PLANT_ID = " + CAccessGateway.miServerId +
                    " ; Delete from  PART_UOM_CONV_FACTOR  where PART_ID =" + iPartId +
                    " ; Delete from SHORTCUTS where OBJECT_ID=" + iPartId +
                    " ; Delete from PART_SOURCE_VENDOR_DETAILS where PART_ID=" + iPartId +
                    " ; Delete from PLANT_OBJECTS where OBJECT_ID=" + iPartId + " and OBJECT_TYPE=" + (int)Enumerators.Object.PART;


                oCurReturn = CAccessGateway.ExecuteSQL(ssql, ref aReturn, ref sErr);

                if (oCurReturn == CEnum.ReturnCodes.Error)
                {
                    throw new System.Exception(sErr);
                }
                if (oCurReturn == CEnum.ReturnCodes.Success)
                {
                    DeleteMsg = "Part Deleted successfully.";
                    oReturn = CEnum.ReturnCodes.Success;
                    // The explorer view is refreshed only after a successful delete.
                    Shared.UIOperations.ExplorerViewOperations(Shared.UIOperations.ExpViewOprTypes.REFRESH_EXPLORER);
                }
                else
                {
                    DeleteMsg = "Failed to  Delete.";
                }
            }
            catch (System.Exception oExp)
            {
                DeleteMsg = oExp.Message;
            }
            finally
            {
                aReturn = null;
            }
            return oReturn;
        }



        /// <summary>
        /// Renames a part: the new number becomes PART_NO and sOldPartNo goes into OLD_PART_NO. The
        /// rename happens only if no PART_MASTER row already has the new number and the part is not
        /// obsoleted. sComment is not written anywhere.
        /// </summary>
        public CEnum.ReturnCodes Replace(int iPart_id, String sOldPartNo, String sNewPartNo, String sComment, ref string ReplaceMsg)
        {
            CEnum.ReturnCodes oReturn = CEnum.ReturnCodes.Error;
            CEnum.ReturnCodes oCurReturn = CEnum.ReturnCodes.Error;

            ssql = new string[1];
            String[] aReturn = new String[1];

                String sCriteria = string.Empty;
                int iCount = 0;
            String sTime = string.Empty;
            try
            {
                // Only an exactly empty string is rejected. A number made only of spaces goes on
                // to the uniqueness check.
                if (sNewPartNo == string.Empty)
                {
                    ReplaceMsg = "Part number cannot be empty.";
                    return oReturn;
                }

                sCriteria = "PART_NO= N'" + CAccessGateway.CompileSQL(sNewPartNo) + "'";


                // Counts existing parts with the new number. If sNewPartNo equals the part's own
                // current number, the count is at least 1 and the rename is refused as already in
                // use.
                oCurReturn = CAccessGateway.GetCount("PART_MASTER", sCriteria, ref iCount, ref sErr);


                if (oCurReturn == CEnum.ReturnCodes.Error)
                {
                    throw new System.Exception(sErr);
                }



                Shared.Enumerators.Part_Status eStatus = Shared.Enumerators.Part_Status.WORK_IN_PROGRESS;
                // The return code of GetPartStatus is not checked. The obsoleted test runs before
                // the count is acted on, so an obsoleted part gets the obsoleted message even when
                // the number is free.
                oCurReturn = GetPartStatus(iPart_id, ref eStatus, ref sErr);

                if (eStatus == Shared.Enumerators.Part_Status.OBSOLETED)
                {
                    ReplaceMsg = "You cannot replace the Part, Part is obsoleted. ";
                    return oReturn;
                }



                if (iCount == 0)
                {
                    // As in Edit, the server time is cut to its date part, so LAST_EDITED_ON is
                    // written with 00:00 as its time.
                    oCurReturn = CAccessGateway.GetDate(ref sTime, ref sErr);
                    sTime = System.Convert.ToDateTime(sTime.ToString()).ToShortDateString();
                  

                    // Only PART_NO, OLD_PART_NO and the last-edited columns change. Status,
                    // revision and the other columns keep their values.
                    ssql[0] = "Update Part_master set PART_NO = N'" + CAccessGateway.CompileSQL(sNewPartNo.ToString()) + "',OLD_PART_NO=N'" + CAccessGateway.CompileSQL(sOldPartNo.ToString()) + "', LAST_EDITED_ON=N'" + System.Convert.ToDateTime(sTime).ToString("yyyy/MM/dd HH:mm", System.Globalization.CultureInfo.CreateSpecificCulture("en-US")) + "' ,LAST_EDITED_BY =N'" + CAccessGateway.msLoginName.ToString() + "' where part_id= " + iPart_id;
                    oCurReturn = CAccessGateway.ExecuteSQL(ssql, ref aReturn, ref sErr);
                    if (oCurReturn == CEnum.ReturnCodes.Error)
                    {
                        throw new System.Exception(sErr);
                    }
                    if (oCurReturn == CEnum.ReturnCodes.Success)
                    {

                        ReplaceMsg = "Part replaced successfully.";
                        oReturn = CEnum.ReturnCodes.Success;
                    }
                    else
                    {
                        // The caller's incoming ReplaceMsg text is appended after the failure
                        // prefix.
                        ReplaceMsg = "Failed to  replace." + ReplaceMsg;
                    }


                }
                else
                {
                    ReplaceMsg = "This Part Number is already in use.";
                    return oReturn;

                }
            }
            catch (System.Exception oExp)
            {
                ReplaceMsg = oExp.Message;
            }
            finally
            {
                ssql = null;
                aReturn = null;
                sCriteria = null;
                sTime = null;
            }
            return oReturn;
        }

        public CEnum.ReturnCodes ReplaceDocNo(int iDoc_id,
            String sNewDocNo, String sNewSheetNo,
            String sComment, ref string ReplaceMsg, ref Shared.Tools oTools)
        {
            // Renames a document: the pair of new DOC_NO and SHEET_NO must not exist in DOC_INFO,
            // and the write is then made through cDocument.UpdateDocument. Only the document
            // number is placed in the update row, so sNewSheetNo is used only in the uniqueness
            // check.
            CEnum.ReturnCodes oReturn = CEnum.ReturnCodes.Error;
            CEnum.ReturnCodes oCurReturn = CEnum.ReturnCodes.Error;

            ssql = new string[1];
            String[] aReturn = new String[1];

            String sCriteria = string.Empty;
            int iCount = 0;
            String sTime = string.Empty;
            try
            {
                if (sNewDocNo == string.Empty)
                {
                    ReplaceMsg = "Document No cannot be empty";
                    return oReturn;
                }

                sCriteria = "DOC_NO= N'" + CAccessGateway.CompileSQL(sNewDocNo) + "' AND SHEET_NO=N'" + CAccessGateway.CompileSQL(sNewSheetNo) + "'";


                // A count above zero means some DOC_INFO row already has both the new document
                // number and the new sheet number. In that case the rename is refused.
                oCurReturn = CAccessGateway.GetCount("DOC_INFO", sCriteria, ref iCount, ref sErr);


                if (oCurReturn == CEnum.ReturnCodes.Error)
                {
                    throw new System.Exception(sErr);
                }
                if (iCount == 0)
                {
                    oCurReturn = CAccessGateway.GetDate(ref sTime, ref sErr);
                    sTime = System.Convert.ToDateTime(sTime.ToString()).ToShortDateString();

                    DataSet oDSet = new DataSet();
                    Nucleus_GateWay.cDocument oDoc = new Nucleus_GateWay.cDocument(ref oTools);
                    Shared.NucleusEnumerators.ReturnCode_Nucleus eRetVal = Shared.NucleusEnumerators.ReturnCode_Nucleus.Failure;
                    // The dataset returned here supplies the INPUT_MAIN table layout. A Failure
                    // result is thrown with a message from MsgManager before any row is built.
                    eRetVal = oDoc.GetSchemaUpdateDocument(ref oDSet, ref sErr);
                    if (eRetVal == Shared.NucleusEnumerators.ReturnCode_Nucleus.Failure)
                    {
                        oDoc = null;
                        throw new System.Exception(MsgManager.GetMessage("M_5988"));
                    }
                    // One INPUT_MAIN row is added that identifies the document by IDOC_ID and
                    // carries the new DOC_NO, with PROCESS_ID set to 1.
                    DataRow oDR = oDSet.Tables["INPUT_MAIN"].NewRow();
                    oDR["PROCESS_ID"] = 1;
                    oDR["IDOC_ID"] = iDoc_id;
                    oDR["DOC_NO"] = sNewDocNo.ToString();
                    oDSet.Tables["INPUT_MAIN"].Rows.Add(oDR);

                    eRetVal = Shared.NucleusEnumerators.ReturnCode_Nucleus.Failure;
                    // A Failure result is thrown with the localized text followed by sErr. A
                    // result that is neither Failure nor Success only sets the failure message.
                    eRetVal = oDoc.UpdateDocument(ref oDSet, ref sErr, false);
                    if (eRetVal == Shared.NucleusEnumerators.ReturnCode_Nucleus.Failure)
                    {
                        oDoc = null;
                        throw new System.Exception(oTools.GetMessage("Failed to update document\n\n", 305071, true) + sErr);
                    }
                    if (eRetVal == Shared.NucleusEnumerators.ReturnCode_Nucleus.Success)
                    {
                        ReplaceMsg = "Document Number replaced successfully.";
                        oReturn = CEnum.ReturnCodes.Success;
                    }
                    else
                    {
                        ReplaceMsg = "Failed to  replace." + ReplaceMsg;
                    }

                    oDoc = null;
                }
                else
                {
                    ReplaceMsg = "This Document Number is already in use.";
                    return oReturn;

                }
            }
            catch (System.Exception oExp)
            {
                ReplaceMsg = oExp.Message;
            }
            finally
            {
                ssql = null;
                aReturn = null;
                sCriteria = null;
                sTime = null;
            }
            return oReturn;
        }

        /// <summary>
        /// Produces a numeric SQL literal from a data cell. null, DBNull and empty text become the
        /// word null. IFormattable values are formatted with the invariant culture, so a decimal
        /// 2.5 becomes "2.5" even under a culture that uses a comma for the decimal point. The text
        /// must parse as a finite double with NumberStyles.Float. Example: " 12 " passes and
        /// returns "12", and "1E3" passes unchanged. Text such as "abc", NaN or infinity throws
        /// FormatException, which the calling Edit reports through EditMsg.
        /// </summary>
        private static string SqlNumber(object oValue)
        {
            if (oValue == null || oValue == DBNull.Value || oValue.ToString() == string.Empty)
                return "null";
            System.IFormattable oFormattable = oValue as System.IFormattable;
            string sValue = oFormattable != null ? oFormattable.ToString(null, System.Globalization.CultureInfo.InvariantCulture) : oValue.ToString();
            double dValue;
            if (!double.TryParse(sValue, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out dValue) || double.IsNaN(dValue) || double.IsInfinity(dValue))
                throw new System.FormatException("'" + sValue + "' is not a valid number.");
            return sValue.Trim();
        }


    }
}
