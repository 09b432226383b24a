/*
 * Releases a DCN and closes its workflow run, and reads part data for status checks and detail
 * screens. Each method builds SQL text and hands it to CAccessGateway. ReleaseCN collects update
 * statements and runs them as one ExecuteSQL batch, while the read methods go through GetData and
 * inspect the returned DataSet. Gateway errors land in the shared field sErr, which the methods
 * pass by reference and may overwrite. ReleaseCN reports 1 or -1 with a message in rsErr; the
 * other methods return CEnum.ReturnCodes, set Success only at the end of their try block, and
 * catch exceptions into their error out-parameter.
 */
using System;
using System.Collections;
using System.Text;
using Shared;
using System.Data;
using System.Collections.Generic;
using WMsg;

namespace WBizLogics
{
	public partial class CPartMaster
	{
        #region "Release CN"

        /// <summary>
        /// Marks the DCN as approved and, when a workflow run id is given, closes that run's open
        /// routing, stage and run rows, all stamped with one server timestamp. Returns 1 on success
        /// or when there is nothing to do, and -1 on failure with rsErr set. Example: iDCN_ID 5,
        /// iRunID 0 and reference "X" run one DCN_MST update; with iRunID 7 the batch holds five
        /// statements.
        /// </summary>
        public int ReleaseCN(string sDCN_REF_NO, int iDCN_ID, int iRunID, ref string rsErr)
        {
            try
            {

                ArrayList al = new ArrayList();
                StringBuilder sb = new StringBuilder();
                int iOut = -1;
                CEnum.ReturnCodes rCode = CEnum.ReturnCodes.Error;
                string strServerDT = string.Empty;

                // An id below 1 counts as success with no database work, and rsErr is left as the
                // caller passed it, so callers cannot tell this case from a real release.
                if (iDCN_ID < 1)
                    return 1;

                // A blank reference number also skips all updates and returns 1. A null one throws
                // on Trim, and the catch returns -1.
                if (sDCN_REF_NO.Trim() != string.Empty)
                {

                    //Get Server Date
                    rCode = CAccessGateway.GetDate(ref strServerDT, ref sErr);
                    // The server date is read once, so every statement below writes the same
                    // LAST_EDITED_ON, CLOSED_ON and APPROVED_ON value. A failure here throws
                    // before any SQL is built.
                    if (rCode == CEnum.ReturnCodes.Error)
                    {
                        throw new Exception(sErr);

                    }

                    // Workflow rows are touched only for a positive run id. Each of the four
                    // updates matches only rows whose STATUS is still New, so rows that are
                    // already closed keep their values.
                    if (iRunID > 0)
                    {
                        //Update Routing history
                        sb = new StringBuilder();
                        // Routing rows of the run sent to anyone other than the login user get
                        // status 2 and a force-close comment. The SENT_TO conditions here and in
                        // the next statement split the run's New routing rows between the two
                        // updates.
                        sb.Append("update WF_RUN_ROUTING_HISTORY set STATUS = 2" +
                            ",ROUTING_COMMENTS = 'Force closed by " + CAccessGateway.CompileSQL(CAccessGateway.msLoginName) +
                            " while completing the object.'" +
                            ",LAST_EDITED_BY =N'" + CAccessGateway.CompileSQL(CAccessGateway.msLoginName) + "',LAST_EDITED_ON=N'" + strServerDT + "'" +
                            " where STATUS=" + (int)Enumerators.HandedOverStatus.New +
                            " and RUN_ID=" + iRunID + " and SENT_TO <>'" + CAccessGateway.CompileSQL(CAccessGateway.msLoginName) + "'");
                        al.Add(sb.ToString());
                        //Update Routing history
                        sb = new StringBuilder();
                        // Routing rows sent to the login user are marked Completed with a fixed
                        // comment, which finishes the user's own hand-over.
                        sb.Append("update WF_RUN_ROUTING_HISTORY set STATUS = " + (int)Enumerators.HandedOverStatus.Completed +
                            ",ROUTING_COMMENTS = 'Work flow completed.'" +
                            ",LAST_EDITED_BY =N'" + CAccessGateway.CompileSQL(CAccessGateway.msLoginName) + "',LAST_EDITED_ON=N'" + strServerDT + "'" +
                            " where STATUS=" + (int)Enumerators.HandedOverStatus.New + " and RUN_ID=" + iRunID + " and SENT_TO =N'" + CAccessGateway.CompileSQL(CAccessGateway.msLoginName) + "'");
                        al.Add(sb.ToString());

                        //Update stage stataus.
                        sb = new StringBuilder();
                        // Only the run's stages that are still New are completed and given
                        // CLOSED_ON.
                        sb.Append("update WF_RUN_STAGE_STATUS set STATUS = " + Convert.ToInt16(Enumerators.HandedOverStatus.Completed) + ",CLOSED_ON =N'" + strServerDT + "'" + " where STATUS = " + Convert.ToInt16(Enumerators.HandedOverStatus.New) + " and RUN_ID = " + iRunID);
                        al.Add(sb.ToString());

                        //Update run status.
                        sb = new StringBuilder();
                        // The run itself is completed only if it is still New.
                        sb.Append("update WF_RUN set STATUS = " + Convert.ToInt16(Enumerators.HandedOverStatus.Completed) + ",LAST_EDITED_BY =N'" + CAccessGateway.CompileSQL(CAccessGateway.msLoginName) + "',LAST_EDITED_ON=N'" + strServerDT + "' WHERE RUN_ID = " + iRunID + " and STATUS = " + Convert.ToInt16(Enumerators.HandedOverStatus.New));
                        al.Add(sb.ToString());
                    }

                    // Runs in every non-blank case. The DCN row gets status 2 plus the approver
                    // and approval time, and its current status is not checked first.
                    sb = new StringBuilder();
                    sb.Append("UPDATE DCN_MST SET STATUS = 2,APPROVED_BY = N'" + CAccessGateway.CompileSQL(CAccessGateway.msLoginName) + "',APPROVED_ON=N'" + strServerDT + "'  WHERE DCN_ID = " + iDCN_ID);
                    al.Add(sb.ToString());


                    // The list is copied into a string array because ExecuteSQL takes arrays, and
                    // strRes is sized to match it.
                    string[] strSql = new string[al.Count];
                    string[] strRes = new string[al.Count];
                    al.CopyTo(strSql);
                    al.Clear();

                    rsErr = String.Empty;
                    // All statements go to the gateway in one call. On Error the gateway text
                    // stays in sErr, while rsErr gets the M_5838 message followed by the reference
                    // number and a closing parenthesis.
                    rCode = CAccessGateway.ExecuteSQL(strSql, ref strRes, ref sErr);
                    if (rCode == CEnum.ReturnCodes.Error)
                    {
                        rsErr = MsgManager.GetMessage("M_5838") + sDCN_REF_NO + ")";
                        return -1;
                    }

                }
                // Reached both after a successful batch and when the reference number is blank.
                rsErr = String.Empty;
                return 1;
            }
            catch (Exception e)
            {
                // Any exception, including a failed server date lookup, becomes -1 with its
                // message in rsErr.
                rsErr = e.Message;
                return -1;
            }

        }
        #endregion

        # region "IsAllDoc Released"

        // DCNs are released directly, so the release check of all attached docs is disabled.
		public CEnum.ReturnCodes IsAllDocsReleased(int riPartId, ref bool AllDocsReleased, ref string IsAllDocsReleaseMsg)
		{
			// Counts the documents attached to the part with LINK_TYPE 1 whose DOC_STATUS is not
			// Released, and sets AllDocsReleased from that count. Example: three such links with
			// one unreleased give a count of 1, so the flag becomes false; a count of 0 sets it
			// true. The flag is written only when a row comes back. If the result has no rows,
			// Success is still returned and the flag keeps the caller's value.
			string[] asSql = new string[1];

			DataSet dsDocs = new DataSet();
			// eRetCode is the method's result and stays Error until the end of the try block;
			// eRetCode2 holds only the gateway's result.
			CEnum.ReturnCodes eRetCode = CEnum.ReturnCodes.Error;
			CEnum.ReturnCodes eRetCode2 = CEnum.ReturnCodes.Error;
			try
			{
				asSql[0] = "*,Select count(*) from PART_DOCUMENTS PD INNER JOIN DOC_INFO DI ON PD.IDOC_ID=DI.IDOC_ID " +
							" where PD.PART_ID= " + riPartId + " and LINK_TYPE = 1 AND DOC_STATUS <> " + (int)Enumerators.Status.Released;

				// GetData may replace dsDocs through the ref parameter.
				eRetCode2 = CAccessGateway.GetData(asSql, ref dsDocs, ref sErr);
				if (eRetCode2 == CEnum.ReturnCodes.Error)
				{
					// The gateway's own text in sErr is replaced by the M_5931 message before the
					// throw, and the catch copies that message into IsAllDocsReleaseMsg.
					sErr = MsgManager.GetMessage("M_5931");
					throw new Exception(sErr);
				}

				// count(*) yields one row, so Rows[0][0] is the number of unreleased documents. A
				// result with no tables throws here and ends in the catch.
				if (dsDocs != null && dsDocs.Tables[0].Rows.Count > 0)
				{
					// Any unreleased reference document means not all documents are released.
					if (Convert.ToInt32(dsDocs.Tables[0].Rows[0][0].ToString()) > 0)
					{
						AllDocsReleased = false;
					}
					else
					{
						AllDocsReleased = true;
					}
				}
				eRetCode = CEnum.ReturnCodes.Success;
			}
			catch (Exception e)
			{
				// Error is returned because eRetCode was never set to Success, and AllDocsReleased
				// keeps the value it had before the call.
				IsAllDocsReleaseMsg = e.Message;
				
			}
			finally
			{
				asSql = null;
				dsDocs = null;
			}
			return eRetCode;
		}


		# endregion

		# region "Get Part Status"
		/// <summary>
		/// Reads PART_STATUS for the part and maps it onto Enumerators.Part_Status. Each branch
		/// yields the enum value whose integer equals the stored value. The last branch casts any
		/// other integer directly, so an undefined value such as 9 comes back as (Part_Status)9
		/// rather than failing. A NULL PART_STATUS makes Convert.ToInt32 throw
		/// InvalidCastException, which also ends in Error.
		/// </summary>
		public CEnum.ReturnCodes GetPartStatus(int iPartId, ref Enumerators.Part_Status oPartStatus, ref string PartStatusErr)
		{
			CEnum.ReturnCodes eRetCodes = CEnum.ReturnCodes.Error;
			CEnum.ReturnCodes eRetCodes2 = CEnum.ReturnCodes.Error;
			string[] asSql = new string[1];
			string[] asRes = new string[1];
			// sErrMsg is never given another value, so on failure PartStatusErr receives an empty
			// string while the gateway text stays in the shared sErr.
			string sErrMsg = "";
			DataSet dsPartStatus = null;

			try
			{
				asSql[0] = "*,SELECT PART_STATUS FROM  PART_MASTER  where PART_ID= " + iPartId;
				// A gateway error is rethrown with sErr as its message and ends in the catch,
				// which returns Error.
				eRetCodes2 = CAccessGateway.GetData(asSql, ref dsPartStatus, ref sErr);

				if (eRetCodes2 == CEnum.ReturnCodes.Error)
				{
					
					throw new Exception(sErr);
				}


				// Only the first row is read. If no part row comes back, the indexer throws and
				// the catch returns Error.
				if (Convert.ToInt32(dsPartStatus.Tables[0].Rows[0].ItemArray[0]) == Convert.ToInt32(Enumerators.Part_Status.Active))
				{
					oPartStatus = Enumerators.Part_Status.Active;
				}
				else if (Convert.ToInt32(dsPartStatus.Tables[0].Rows[0].ItemArray[0]) == Convert.ToInt32(Enumerators.Part_Status.Obsoleted))
				{
					oPartStatus = Enumerators.Part_Status.Obsoleted;
				}
				else if (Convert.ToInt32(dsPartStatus.Tables[0].Rows[0].ItemArray[0]) == Convert.ToInt32(Enumerators.Part_Status.Inactive))
				{
					oPartStatus = Enumerators.Part_Status.Inactive;
				}
				else if (Convert.ToInt32(dsPartStatus.Tables[0].Rows[0].ItemArray[0]) == Convert.ToInt32(Enumerators.Part_Status.Updated))
				{
					oPartStatus = Enumerators.Part_Status.Updated;
				}
				else
				{
					oPartStatus = (Enumerators.Part_Status)Convert.ToInt32(dsPartStatus.Tables[0].Rows[0].ItemArray[0]);
				}

				// Success is set only after a status has been assigned; on every failure path
				// oPartStatus keeps the caller's value.
				eRetCodes = CEnum.ReturnCodes.Success;
			}
			catch (Exception)
			{
				// The caught exception's message is discarded here.
				PartStatusErr = sErrMsg;
			}
			finally
			{
				asSql = null;
				asRes = null;
				sErrMsg = null;
				dsPartStatus = null;
			}
			return eRetCodes;
		}

		# endregion

		# region "GetPartDetails"
		/// <summary>
		/// Loads everything about a part in one round trip. Seventeen SQL statements are joined
		/// with semicolons into one batch, and GetData is expected to return one table per
		/// statement in the same order. The tables are then renamed by position, so adding,
		/// removing or reordering a statement shifts every later name. Returns Error with the
		/// exception message in PartDetailErr when the gateway fails or when fewer tables come back
		/// than are indexed.
		/// </summary>
		public CEnum.ReturnCodes GetPartDetails(int iPartId, ref DataSet oDs, ref string PartDetailErr)
		{
			CEnum.ReturnCodes eRetCodes = CEnum.ReturnCodes.Error;
			CEnum.ReturnCodes eRetCodes2 = CEnum.ReturnCodes.Error;
			string[] asSql = new string[1];
            // One slot per statement; indexes 0 to 16 match the table indexes renamed after the
            // call.
            string[] strQuers = new string[17];
            string[] asRes = new string[1];
			int intColCount = 0;

			try
			{
               
                // General details. The comma joins to UOM_MSTR and REV_SERIES_HDR_MST are filtered
                // in the WHERE clause, so a part without a matching UOM_CODE or REV_SERIES_ID
                // returns no row. The LEFT JOIN to PART_PLANT gives one row per plant the part
                // belongs to. PART_LENGTH is always an empty string.
                strQuers[0] = "*,SELECT PM.*,PP.*,RSDM.EXTERNAL_REV_NO, " +
                                    "UM.UOM ,  PTM.PART_TYPE_CODE , SM.*,SM1.*" +
                                    ",WTM.WF_TEAM_NAME AS WORK_FLOW_TEAM_CODE " +
                                    ",'' AS PART_LENGTH " +
                                    ",  RSHM.DESCR as REV_SERIES " +
                                    ",UUM.UOM AS WEIGHT_UOM_DESC " +
                                    "FROM REV_SERIES_HDR_MST RSHM,UOM_MSTR UM,PART_MASTER PM " + 
                                    "LEFT OUTER JOIN SHAPE_MASTER SM ON SM.SHAPE_ID=PM.SHAPE_ID " + 
                                    "LEFT OUTER JOIN SOURCE_MASTER SM1 ON SM1.SOURCE_ID=PM.SOURCE_ID " + 
                                    "LEFT OUTER JOIN REV_SERIES_DTL_MSTR RSDM " +
                                    " on  RSDM.REV_SERIES_ID=PM.REV_SERIES_ID and RSDM.INTERNAL_REV_NO=PM.INT_REV_NO_INDEX " +
                                    "LEFT OUTER JOIN PART_TYPE_MASTER PTM ON PM.PART_TYPE_ID=PTM.PART_TYPE_ID " + 
                                    "LEFT OUTER JOIN PART_PLANT PP ON PM.PART_ID=PP.PART_ID " + 
                                    "LEFT OUTER JOIN WF_TEAM_MST WTM ON WTM.WF_TEAM_ID=PM.WORK_FLOW_TEAM_ID " +
                                    "LEFT OUTER JOIN UOM_MSTR UUM ON UUM.UOM_CODE=PM.WEIGHT_UOM " +
                                    "where PM.PART_ID= " + iPartId  +
							        " and UM.UOM_CODE=PM.UOM_CODE " +
                                    " and RSHM.REV_SERIES_ID=PM.REV_SERIES_ID ";

                // Document rows come from five UNION branches. They are: linked genealogy keys of
                // a design-driven part (OBJECT 2) with no attached document; linked keys not
                // matched by a document whose LINK_TYPE is other than 1; LINK_TYPE 0 documents
                // whose key is linked ('R'); LINK_TYPE 0 documents whose key is not linked ('UR',
                // level 'UNRESERVED'); and LINK_TYPE 1 documents ('REFER'). UNION drops duplicate
                // rows, so a key returned by both of the first two branches appears once. If a NOT
                // IN subquery yields a NULL GENO_KEY, that branch returns no rows.
                strQuers[1] =   "SELECT LINKED_GENO_KEY,RESERVE_TYPE = 'R',G.GENEALOGY_STRING,"+
                                "LR = 'LINK',IDOC_ID = '',DOC_NO = '',DOC_DESCRIPTION = '',"+
                                "SHEET_NO = '',NO_OF_SHEETS = '',SHEET_SIZE = '',SHT_DESC = '',"+
                                "DOC_STATUS = '',DOC_STATUS_DESC = '',COUT_BY = '',COUT_ICON = '',"+
                                "DOC_TYPE = '',FILE_TYPE = '',INT_REV_NO= '',REV_NO_VALUE = '',"+
                                "LINKED_REFERED_DESC = '',LEVEL_DESCRIPTION = G.GENEALOGY_STRING "+
                                "FROM DP_OBJECT_LINK_GENO DOLG LEFT JOIN GENEALOGY G "+
                                "ON G.GENO_KEY = DOLG.LINKED_GENO_KEY INNER JOIN PART_MASTER PM "+
                                "ON PM.PART_ID =DOLG.OBJECT_ID AND DOLG.OBJECT=2 AND PM.IS_DESIGN_DRIVEN=1 "+
                                "WHERE LINKED_GENO_KEY NOT IN"+
                                "(SELECT D.GENO_KEY FROM PART_DOCUMENTS P LEFT JOIN DOC_INFO D "+
                                "ON P.IDOC_ID=D.IDOC_ID LEFT JOIN GENEALOGY G ON D.GENO_KEY=G.GENO_KEY "+
                                "WHERE PART_ID=" + iPartId + ") AND OBJECT_ID=" + iPartId +" "+

                                "UNION "+
                                "SELECT LINKED_GENO_KEY,RESERVE_TYPE = 'R',G.GENEALOGY_STRING,"+
                                "LR = 'LINK',IDOC_ID = '',DOC_NO = '',DOC_DESCRIPTION = '',"+
                                "SHEET_NO = '',NO_OF_SHEETS = '',SHEET_SIZE = '',SHT_DESC = '',"+
                                "DOC_STATUS = '',DOC_STATUS_DESC = '',COUT_BY = '',COUT_ICON = '',"+
                                "DOC_TYPE = '',FILE_TYPE = '',INT_REV_NO= '',REV_NO_VALUE = '',"+
                                "LINKED_REFERED_DESC = '',LEVEL_DESCRIPTION = G.GENEALOGY_STRING "+
                                "FROM DP_OBJECT_LINK_GENO DOLG LEFT JOIN GENEALOGY G "+
                                "ON G.GENO_KEY = DOLG.LINKED_GENO_KEY INNER JOIN PART_MASTER PM "+
                                "ON PM.PART_ID =DOLG.OBJECT_ID AND DOLG.OBJECT=2 AND PM.IS_DESIGN_DRIVEN=1 "+
                                "WHERE LINKED_GENO_KEY NOT IN"+
                                "(SELECT D.GENO_KEY FROM PART_DOCUMENTS P LEFT JOIN DOC_INFO D "+
                                "ON P.IDOC_ID=D.IDOC_ID  LEFT JOIN GENEALOGY G ON D.GENO_KEY=G.GENO_KEY "+
                                "WHERE PART_ID=" + iPartId + " AND P.LINK_TYPE <> 1) AND OBJECT_ID=" + iPartId +" "+


                                "UNION "+

                                "SELECT D.GENO_KEY,RESERVE_TYPE = 'R',G.GENEALOGY_STRING,"+
                                "LR = 'LINK',D.IDOC_ID,D.DOC_NO,D.DOC_DESCRIPTION,D.SHEET_NO,D.NO_OF_SHEETS,"+
                                "D.SHEET_SIZE,DSM.SHT_DESC,D.DOC_STATUS,DOC_STATUS_DESC = '',FI.COUT_BY,"+
                                "(CASE ISNULL(FI.COUT_BY,'') WHEN '' THEN FI.FILE_TYPE ELSE '.CHECKOUTICON' END)AS COUT_ICON ,"+
                                "FI.DOC_TYPE,FI.FILE_TYPE,D.INT_REV_NO,D.REV_NO_VALUE,LINKED_REFERED_DESC,LEVEL_DESCRIPTION = G.GENEALOGY_STRING "+
                                "FROM PART_DOCUMENTS P LEFT JOIN DOC_INFO D ON P.IDOC_ID=D.IDOC_ID INNER JOIN FILE_INDEX FI "+
                                " ON FI.FILE_ID = D.FILE_ID LEFT JOIN DOC_SIZE_MSTR DSM ON DSM.SHT_SIZE = D.SHEET_SIZE "+
                                "LEFT JOIN GENEALOGY G ON D.GENO_KEY=G.GENO_KEY "+
                                "WHERE PART_ID=" + iPartId + " AND P.LINK_TYPE = 0 AND D.GENO_KEY IN"+
                                "(SELECT LINKED_GENO_KEY FROM DP_OBJECT_LINK_GENO WHERE OBJECT_ID=" + iPartId + ") "+

                                "UNION "+

                                "SELECT D.GENO_KEY,RESERVE_TYPE = 'UR',G.GENEALOGY_STRING,"+
                                "LR = 'LINK',D.IDOC_ID,D.DOC_NO,D.DOC_DESCRIPTION,D.SHEET_NO,D.NO_OF_SHEETS,"+
                                "D.SHEET_SIZE,DSM.SHT_DESC,D.DOC_STATUS,DOC_STATUS_DESC = '',FI.COUT_BY,"+
                                "(CASE ISNULL(FI.COUT_BY,'') WHEN '' THEN FI.FILE_TYPE ELSE '.CHECKOUTICON' END)AS COUT_ICON ,"+
                                "FI.DOC_TYPE,FI.FILE_TYPE,D.INT_REV_NO,D.REV_NO_VALUE,LINKED_REFERED_DESC,LEVEL_DESCRIPTION = 'UNRESERVED' "+
                                "FROM PART_DOCUMENTS P LEFT JOIN DOC_INFO D ON P.IDOC_ID=D.IDOC_ID INNER JOIN FILE_INDEX FI "+
                                " ON FI.FILE_ID = D.FILE_ID " +
                                " LEFT JOIN DOC_SIZE_MSTR DSM ON DSM.SHT_SIZE = D.SHEET_SIZE "+
                                "LEFT JOIN GENEALOGY G ON D.GENO_KEY=G.GENO_KEY "+
                                "WHERE PART_ID=" + iPartId + " AND P.LINK_TYPE = 0 AND D.GENO_KEY NOT IN"+
                                "(SELECT LINKED_GENO_KEY FROM DP_OBJECT_LINK_GENO WHERE OBJECT_ID=" + iPartId + ") "+

                                "UNION " +

                                "SELECT D.GENO_KEY,RESERVE_TYPE = '',G.GENEALOGY_STRING,"+
                                "LR = 'REFER',D.IDOC_ID,D.DOC_NO,D.DOC_DESCRIPTION,D.SHEET_NO,D.NO_OF_SHEETS,"+
                                "D.SHEET_SIZE,DSM.SHT_DESC,D.DOC_STATUS,DOC_STATUS_DESC = '',FI.COUT_BY,"+
                                "(CASE ISNULL(FI.COUT_BY,'') WHEN '' THEN FI.FILE_TYPE ELSE '.CHECKOUTICON' END)AS COUT_ICON ,"+
                                "FI.DOC_TYPE,FI.FILE_TYPE,D.INT_REV_NO,D.REV_NO_VALUE,LINKED_REFERED_DESC,LEVEL_DESCRIPTION = G.GENEALOGY_STRING "+
                                "FROM PART_DOCUMENTS P LEFT JOIN DOC_INFO D ON P.IDOC_ID=D.IDOC_ID INNER JOIN FILE_INDEX FI "+
                                " ON FI.FILE_ID = D.FILE_ID " +
                                " LEFT JOIN DOC_SIZE_MSTR DSM ON DSM.SHT_SIZE = D.SHEET_SIZE "+
                                "LEFT JOIN GENEALOGY G ON D.GENO_KEY=G.GENO_KEY "+
                                "WHERE PART_ID=" + iPartId + " AND P.LINK_TYPE = 1"; 
                
                  // Queries 2 to 4 share one shape and differ only in ACC_SUB_TOOL. They list the
                  // parts linked to this part as accessories, substitutes and tools respectively.
                  strQuers[2] =  "SELECT PM.*  FROM PART_MASTER PM "
					 +" where  PM.PART_ID in( select ACC_SUB_TOOL_PART_ID from PART_ACC_SUB_TOOLS where PART_ID = "
                     + iPartId + " and ACC_SUB_TOOL=" + Convert.ToInt32(Enumerators.Part_Asso_Type.Acc) + " ) ";

					strQuers[3] =  "SELECT PM.*  FROM PART_MASTER PM "
                     + " where  PM.PART_ID in( select ACC_SUB_TOOL_PART_ID from PART_ACC_SUB_TOOLS where PART_ID = "
                     + iPartId + " and ACC_SUB_TOOL=" + Convert.ToInt32(Enumerators.Part_Asso_Type.Sub) + " ) ";

                strQuers[4] = " SELECT PM.*  FROM PART_MASTER PM "
                     + " where  PM.PART_ID in( select ACC_SUB_TOOL_PART_ID from PART_ACC_SUB_TOOLS where PART_ID = "
                     + iPartId + " and ACC_SUB_TOOL=" + Convert.ToInt32(Enumerators.Part_Asso_Type.Tool) + " ) ";

                // Queries 5 and 6 split SERVER_MST into servers that have a PART_PLANT row for the
                // part and servers that do not. SELECTED is always 0, and PART_NO repeats the
                // part's own number on every row.
                strQuers[5] = " SELECT SM.SERVER_ID as PLANT_ID,SM.SERVER_DESC as PLANT_DESC," +
                 "(select PART_NO from Part_Master where PART_ID= " + iPartId + " )as PART_NO,0 as SELECTED " +
                " FROM PART_PLANT PP,SERVER_MST SM where PP.PLANT_ID=SM.SERVER_ID and " +
                 "   PP.PART_ID=" + iPartId;
                
                strQuers[6] = " SELECT SM.SERVER_ID  as PLANT_ID,SM.SERVER_DESC as PLANT_DESC," +
                "(select PART_NO from Part_Master where PART_ID= " + iPartId + " ) as PART_NO,0 as SELECTED " +
                " FROM SERVER_MST SM where  SM.SERVER_ID not in " +
                "( SELECT PP.PLANT_ID FROM PART_PLANT PP where PP.PART_ID=" + iPartId + ") ";

                // Returns only the PART_PLANT row whose plant matches CAccessGateway.miServerId.
                strQuers[7] = " SELECT PP.* FROM PART_PLANT PP where PP.PART_ID=" + iPartId + " and PP.PLANT_ID = "+ CAccessGateway.miServerId + "";

                // The reverse of queries 2 to 4: parts that list this part in PART_ACC_SUB_TOOLS.
                // USEDAS holds the enum name for the association type, or NULL for any other type,
                // and the BOM columns are NULL or empty on every row.
                strQuers[8] = " SELECT DISTINCT PM.PART_ID as ID,  PM.PART_NO as NO,PM.PART_DESC as DESCRIPTION, " +
                                  "(SELECT  CASE AST.ACC_SUB_TOOL  WHEN " +
                                  Convert.ToInt32(Enumerators.Part_Asso_Type.Acc) +
                                  " THEN N'" + Enumerators.Part_Used_In.ACCESSORIES.ToString() +
                                  "'  WHEN " + Convert.ToInt32(Enumerators.Part_Asso_Type.Sub) +
                                  " THEN N'" + Enumerators.Part_Used_In.SUBSTITUTES.ToString() +
                                  "'  WHEN " + Convert.ToInt32(Enumerators.Part_Asso_Type.Tool) +
                                  " THEN N'" + Enumerators.Part_Used_In.TOOLS.ToString() +
                                  "'  END ) AS USEDAS " +
                                  ",NULL as BOM_ID,'' as BOM_USAGE_ID,NULL as BOM_ALT,NULL AS CHILD_PART_ID " +
                                  " FROM PART_ACC_SUB_TOOLS AST " +
                                  " inner join PART_MASTER PM ON PM.PART_ID=AST.PART_ID " +
                                  " AND AST.ACC_SUB_TOOL_PART_ID = " + iPartId;

                // Returns every CONFIG_PART row; this query is not filtered by the part.
                strQuers[9] = " Select C.*,R.DESCR From CONFIG_PART C left outer join REV_SERIES_HDR_MST R on c.REV_SERIES_ID=r.REV_SERIES_ID";

                // Unit conversion factors stored for the part, ordered by CON_TYPE. The LEFT JOINs
                // keep a factor row even when no CONVERSION_TYPE_MASTER row matches the part's
                // shape, and its type columns are then NULL.
                strQuers[10] = " SELECT  CTM.CON_ID, CTM.CON_TYPE, CTM.CON_UOM, CTM.CON_FORMULA,SHAPE_CODE,CTM.SHAPE_ID,SHPM.UOM_CODE AS INPUT_UOM,PUCF.CON_FACT " +
                     "  FROM PART_UOM_CONV_FACTOR PUCF INNER JOIN PART_MASTER PM ON PM.PART_ID= PUCF.PART_ID " +
                     " LEFT OUTER JOIN CONVERSION_TYPE_MASTER CTM ON CTM.SHAPE_ID= PM.SHAPE_ID AND CTM.CON_ID=PUCF.CON_ID  " +
                     " LEFT OUTER JOIN SHAPE_MASTER SHPM ON CTM.SHAPE_ID= SHPM.SHAPE_ID " +
                     " where  PUCF.PART_ID= " + iPartId + " " +
                     " order by  CTM.CON_TYPE ";


                // BOMs in which this part is the parent.
                strQuers[11] = " Select BH.BOM_ID,BH.BOM_CATEGORY_ID From BOM_HDR BH WHERE BH.PARENT_PART_ID = " + iPartId;

                // The stored procedure's result becomes table 12, which is later merged into
                // Used_List.
                strQuers[12] = " EXEC GET_PARENT_BOMS " + iPartId;

                // Vendor details ordered by PRIORITY. The inner join drops vendor rows whose
                // VENDOR_CODE has no VENDOR_HDR_MST entry.
                strQuers[13] = " SELECT PV.*,VHM.VENDOR_NAME FROM PART_SOURCE_VENDOR_DETAILS PV " +
                    "INNER JOIN VENDOR_HDR_MST VHM ON VHM.VENDOR_CODE=PV.VENDOR_CODE WHERE PV.PART_ID = " + iPartId + " ORDER BY PRIORITY" ;

                // Follow orders whose detail lines contain the part, labelled FollowOrder in
                // USEDAS.
                strQuers[14] = "SELECT FH.FO_ID, FH.FO_NO AS ID, OM.ORDER_NO AS DESCRIPTION, N'" +
                                Enumerators.Part_Used_In.FollowOrder.ToString()+
                                "'  AS USEDAS FROM FO_HDR FH INNER JOIN FO_DTL FD ON FD.FO_ID=FH.FO_ID " +
                                " INNER JOIN ORDER_MASTER OM ON OM.ORDER_ID = FH.ORDER_ID WHERE FD.PART_ID = " + iPartId; 

                // WBS tasks that link the part with LINK_TYPE 0 and object type PART, matched on
                // task id and revision and labelled WBS.
                strQuers[15] = "SELECT WD.TASK_ID AS ID, WD.TASK_NAME AS NO,OM.ORDER_NO AS DESCRIPTION, " +
                                " N'" + Enumerators.Part_Used_In.WBS.ToString() + "'  AS USEDAS FROM WBS_DETAILS WD " +
                               "INNER JOIN WBS_OBJECTS WO   ON WD.TASK_ID = WO.TASK_ID AND WD.TASK_REVNO = WO.TASK_REV_NO " +
                               "INNER JOIN WBS_HEADER WH ON WH.WBS_ID = WD.WBS_ID " + 
                               " INNER JOIN ORDER_MASTER OM ON OM.ORDER_ID=WH.ORDER_ID " + 
                          " WHERE WO.LINK_TYPE = 0 AND WO.OBJECT_TYPE = " + Convert.ToInt16(Enumerators.ObjectType.PART) + " AND  WO.OBJECT_ID = " + iPartId;

                // Plant object rows that record the part under the ADD operation type.
                strQuers[16] = "SELECT * FROM PLANT_OBJECTS WHERE OBJECT_ID =" + iPartId + " AND OBJECT_TYPE = " + Convert.ToInt16(Enumerators.ObjectType.PART) + " AND OPERATION_TYPE = " + Convert.ToInt16(Enumerators.OperationType.ADD);


                // The " ; " and ";" separators behave the same. The order of concatenation fixes
                // the order of the result tables.
                asSql[0] = strQuers[0] + " ; " + strQuers[1] + " ; " + strQuers[2] + " ; " + strQuers[3] + " ; "
                         + strQuers[4] + " ; " + strQuers[5] + " ; " + strQuers[6] + " ; " + strQuers[7] +
                          ";" + strQuers[8] + ";" + strQuers[9] + ";" + strQuers[10] + ";" + strQuers[11] + ";" + strQuers[12] + ";" +strQuers[13] +
                          ";" + strQuers[14] + ";" + strQuers[15] + ";" + strQuers[16];

                // oDs is passed by reference, so the DataSet the caller receives is the one
                // GetData supplies.
                eRetCodes2 = CAccessGateway.GetData(asSql, ref oDs, ref sErr);
				if(eRetCodes2==CEnum.ReturnCodes.Error)
				{
					throw new Exception(sErr);
				}

                // Tables are named by position. Tables 14 and 15 keep their default names, so
                // callers reach the follow-order and WBS results by index. If fewer tables come
                // back, the indexer throws partway through, and the names already set stay on oDs.
                oDs.Tables[0].TableName = "General_Details";
                oDs.Tables[1].TableName = "Doc_Details";
                oDs.Tables[2].TableName = "Accessories";
                oDs.Tables[3].TableName = "Substitutes";
                oDs.Tables[4].TableName = "Tools";
                oDs.Tables[5].TableName = "Available_Plants";
                oDs.Tables[6].TableName = "Non_Available_Plants";
                oDs.Tables[7].TableName = "Plant_Attributes";
               
                oDs.Tables[8].TableName = "Used_List";
                oDs.Tables[9].TableName = "Controll_Settings";
              
                oDs.Tables[10].TableName = "Conv_Type_Details";
                oDs.Tables[11].TableName = "BOM";
                oDs.Tables[12].TableName = "PART_USED_BOM";
                oDs.Tables[13].TableName = "PART_VENDORS";
                oDs.Tables[16].TableName = "CREATED_PLANT";

                // DataTable.Merge adds the rows of table 12 to Used_List and, by default, adds any
                // columns that Used_List lacks. Table 12 also stays in the set as PART_USED_BOM.
                oDs.Tables[8].Merge(oDs.Tables[12]);

                // Success is set only after every table is named and the merge completes.
                eRetCodes = CEnum.ReturnCodes.Success;
			}
			catch(Exception e)
			{
				PartDetailErr = e.Message;
			}
			finally
			{
                asSql = null;
                asRes = null;
			}
			return eRetCodes;

		}
		#endregion

    }
}
