/*
 * Inserts parts into PART_MASTER in bulk from a DataSet, and holds helpers used around parts:
 * reading an open import header for a WBS, fetching level-part defaults, pushing a part's source
 * and vendors onto its BOM lines, caching a chosen object view, and checking mandatory attributes.
 * BulckImport draws one id per row, builds one literal INSERT per row, runs all of them in a
 * single ExecuteSQL call, and then links every drawn id to the plant in CAccessGateway.miPlantID.
 * Numbers are written through FormatSqlNumber using invariant-culture decimals, and text goes
 * through CAccessGateway.CompileSQL inside N'' literals. Results come back either as
 * CEnum.ReturnCodes or as int codes 1, 0 and -1, with the error text in ref strings or in the
 * class's sErr field.
 */
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using WBizLogics;
using WMsg;

namespace WBizLogics
{
    public partial class CPartMaster
    {
        #region Variables
        private string sComment = null, sPartNo = string.Empty, sReason = string.Empty;
        /// <summary>
        /// Passed by reference into cPlant when BulckImport links the new parts to the plant.
        /// </summary>
        private Shared.Tools oTools = new Shared.Tools();
        private string sFilterQuery = string.Empty;
        private int iCount = 0;
        private Shared.Enumerators.Part_Status PartStatus;
        #endregion
        #region SaveMasters
        /// <summary>
        /// Inserts every row of oDsPart.Tables[0] as a new part. On success it returns Success with
        /// "Part Imported successfully. " in CreateMsg; on failure it returns Error with the
        /// exception message. A null DataSet, a DataSet with no tables, or one with zero rows does
        /// no work but still returns Success with the success message. Each row must have every
        /// column read below, from PART_NO to UNIT_WEIGHT, because indexing a missing column throws
        /// ArgumentException, which ends as Error.
        /// </summary>
        public CEnum.ReturnCodes BulckImport(ref DataSet oDsPart, ref string CreateMsg )
        {
            string[] sResult = new string[1];
            bool vldropflag = false;
            // Receives each value drawn from the NEXT_PART_ID counter; that value is written into
            // the INSERT and also kept in aiPartIds.
            int id = 0;
            iRet = 0;
            CEnum.ReturnCodes eRetCode = CEnum.ReturnCodes.Error;
            CEnum.ReturnCodes eCallRet = CEnum.ReturnCodes.Error;
            try
            {





                int i = 0;
                if (oDsPart != null && oDsPart.Tables.Count > 0 && oDsPart.Tables[0].Rows.Count > 0)
                {
                    int iRowCount = 0;
                    iRowCount = oDsPart.Tables[0].Rows.Count;
                    
                    // The class's ssql array is replaced with one slot per row. aiPartIds records
                    // the id given to each slot, so that the plant links made after the insert use
                    // exactly the ids that were written.
                    ssql = new string[iRowCount];
                    int[] aiPartIds = new int[iRowCount];
                    // Starts at -1 and is incremented before use, so the first row fills slot 0 of
                    // both arrays.
                    i = -1;
                    iRet = 0;
                    foreach (DataRow dr in oDsPart.Tables[0].Rows)
                    {

                        if (dr.ToString().Length != 0)
                        {
                            sErr = "";
                            i = i + 1;

                            // Each row takes its PART_ID from the counter that Create takes its ids from.
                            eCallRet = CAccessGateway.GetNextID("NEXT_PART_ID", "SYS_COUNTERS", ref id, ref sErr);
                            if (eCallRet == CEnum.ReturnCodes.Error)
                            {
                                throw new Exception(sErr);
                            }
                            aiPartIds[i] = id;
                            // The column list and the appended values must stay in the same order,
                            // because each block below adds exactly one value. The id goes in
                            // unquoted. PART_NO, PART_DESC and PART_LONG_DESC go into N'' literals
                            // after CompileSQL. The PART_LONG_DESC literal is left open here and
                            // is closed by the leading quote of whichever GENO_KEY branch runs.
                            ssql[i] ="Insert into PART_MASTER (PART_ID,PART_NO,PART_DESC,PART_LONG_DESC,GENO_KEY,REV_SERIES_ID,INT_REV_NO,INT_VER_NO,UOM_CODE,SOURCE_ID,PART_STATUS,IS_UNDER_REV,IS_DESIGN_DRIVEN,IS_CONFIGURABLE,IS_APPROVAL_REQD,IS_CIR_REF_REQD, IS_ASSEMBLY,IS_WF_REQD,WORK_FLOW_TEAM_ID,OLD_PART_NO,END_OF_LIFE, CREATED_BY,CREATED_ON,SRV_ID,PART_ORIGIN,CLBTR_PART_NO,MANUFACTURER_PART_NO,COST,SHAPE_ID,DIM_VALUE_1,DIM_VALUE_2,DIM_VALUE_3,DIM_VALUE_4,DIM_VALUE_5,DIM_VALUE_6,DIM_VALUE_7,DIM_VALUE_8,DIM_VALUE_9,UNIT_WEIGHT  " +
                                     ") VALUES ("
                                     + id + ",N'" + CAccessGateway.CompileSQL(dr["PART_NO"].ToString()) + "',N'" + CAccessGateway.CompileSQL(dr["PART_DESC"].ToString()) + "',N'" + CAccessGateway.CompileSQL(dr["PART_LONG_DESC"].ToString());
                            // Pattern for each nullable numeric column: DBNull or an empty string
                            // becomes SQL NULL, and anything else goes through FormatSqlNumber. A
                            // non-numeric value throws FormatException, so the import returns
                            // Error before any INSERT is executed.
                            if (dr["GENO_KEY"] == System.DBNull.Value || dr["GENO_KEY"].ToString() == "")
                                ssql[i] += "',NULL";
                            else
                                ssql[i] += "'," + FormatSqlNumber(dr["GENO_KEY"]);

                            if (dr["REV_SERIES_ID"] == System.DBNull.Value || dr["REV_SERIES_ID"].ToString() == "")
                                ssql[i] +=",NULL";
                            else
                                ssql[i] += "," + FormatSqlNumber(dr["REV_SERIES_ID"]);

                            // INT_REV_NO is always written as 0; the row is not read for it.
                            ssql[i] = ssql[i] + ",0";

                            // INT_VER_NO is likewise always 0.
                            ssql[i] = ssql[i] + ",0";

                            // UOM_CODE is always quoted. DBNull.ToString() is empty, so a null
                            // code is stored as N'' rather than NULL.
                            ssql[i] = ssql[i] + ",N'" + CAccessGateway.CompileSQL(dr["UOM_CODE"].ToString()) + "'";

                            if (dr["SOURCE_ID"] == System.DBNull.Value || dr["SOURCE_ID"].ToString() == "")
                                ssql[i] += ",NULL";
                            else
                                ssql[i] += "," + FormatSqlNumber(dr["SOURCE_ID"]);

                            // PART_STATUS is fixed at 2 for every imported part; no status column
                            // is read from the row.
                            ssql[i] = ssql[i] + ",2";

                            // Flag columns are written as numbers. Convert.ToDecimal(true) gives
                            // 1, so a bool column writes "1" or "0", and an int column holding 1
                            // also writes "1".
                            if (dr["IS_UNDER_REV"] == System.DBNull.Value || dr["IS_UNDER_REV"].ToString() == "")
                                ssql[i] += ",NULL";
                            else
                                ssql[i] += "," + FormatSqlNumber(dr["IS_UNDER_REV"]);

                            if (dr["IS_DESIGN_DRIVEN"] == System.DBNull.Value || dr["IS_DESIGN_DRIVEN"].ToString() == "")
                                ssql[i] += ",NULL";
                            else
                                ssql[i] += "," + FormatSqlNumber(dr["IS_DESIGN_DRIVEN"]);

                            if (dr["IS_CONFIGURABLE"] == System.DBNull.Value || dr["IS_CONFIGURABLE"].ToString() == "")
                                ssql[i] += ",NULL";
                            else
                                ssql[i] += "," + FormatSqlNumber(dr["IS_CONFIGURABLE"]);

                            if (dr["IS_APPROVAL_REQD"] == System.DBNull.Value || dr["IS_APPROVAL_REQD"].ToString() == "")
                                ssql[i] += ",NULL";
                            else
                                ssql[i] += "," + FormatSqlNumber(dr["IS_APPROVAL_REQD"]);

                            if (dr["IS_CIR_REF_REQD"] == System.DBNull.Value || dr["IS_CIR_REF_REQD"].ToString() == "")
                                ssql[i] += ",NULL";
                            else
                                ssql[i] += "," + FormatSqlNumber(dr["IS_CIR_REF_REQD"]);

                            if (dr["IS_ASSEMBLY"] == System.DBNull.Value || dr["IS_ASSEMBLY"].ToString() == "")
                                ssql[i] += ",NULL";
                            else
                                ssql[i] += "," + FormatSqlNumber(dr["IS_ASSEMBLY"]);

                            if (dr["IS_WF_REQD"] == System.DBNull.Value || dr["IS_WF_REQD"].ToString() == "")
                                ssql[i] += ",NULL";
                            else
                                ssql[i] += "," + FormatSqlNumber(dr["IS_WF_REQD"]);

                            if (dr["WORK_FLOW_TEAM_ID"] == System.DBNull.Value || dr["WORK_FLOW_TEAM_ID"].ToString() == "")
                                ssql[i] += ",NULL";
                            else
                                ssql[i] += "," + FormatSqlNumber(dr["WORK_FLOW_TEAM_ID"]);

                            // OLD_PART_NO is always quoted, so a DBNull becomes N'' instead of
                            // NULL. CREATED_BY and CLBTR_PART_NO below behave the same way.
                            ssql[i] += ",N'" + CAccessGateway.CompileSQL(dr["OLD_PART_NO"].ToString()) + "'";

                            // END_OF_LIFE and CREATED_ON are written as quoted text from
                            // ToString(). A DateTime value therefore appears in the current
                            // culture's default date and time format, and the database has to
                            // parse that string.
                            if (dr["END_OF_LIFE"] == System.DBNull.Value || dr["END_OF_LIFE"].ToString() == "")
                                ssql[i] += ",NULL";
                            else
                                ssql[i] = ssql[i] + ",N'" + CAccessGateway.CompileSQL(dr["END_OF_LIFE"].ToString()) + "'";

                            ssql[i] = ssql[i] + ",N'" + CAccessGateway.CompileSQL(dr["CREATED_BY"].ToString()) + "'";

                            if (dr["CREATED_ON"] == System.DBNull.Value || dr["CREATED_ON"].ToString() == "")
                                ssql[i] += ",NULL";
                            else
                                ssql[i] = ssql[i] + ",N'" + CAccessGateway.CompileSQL(dr["CREATED_ON"].ToString()) + "'";   

                            // SRV_ID and PART_ORIGIN follow the numeric NULL-or-number pattern.
                            if (dr["SRV_ID"] == System.DBNull.Value || dr["SRV_ID"].ToString() == "")
                                ssql[i] += ",NULL";
                            else
                                ssql[i] += "," + FormatSqlNumber(dr["SRV_ID"]);

                            if (dr["PART_ORIGIN"] == System.DBNull.Value || dr["PART_ORIGIN"].ToString() == "")
                                ssql[i] += ",NULL";
                            else
                                ssql[i] += "," + FormatSqlNumber(dr["PART_ORIGIN"]);

                            ssql[i] = ssql[i] + ",N'" + CAccessGateway.CompileSQL(dr["CLBTR_PART_NO"].ToString()) + "'";

                            // Unlike the other part-number columns, MANUFACTURER_PART_NO becomes
                            // NULL when it is DBNull or empty.
                            if (dr["MANUFACTURER_PART_NO"] == System.DBNull.Value || dr["MANUFACTURER_PART_NO"].ToString() == "")
                                ssql[i] += ",NULL";
                            else
                                ssql[i] += ",N'" + CAccessGateway.CompileSQL(dr["MANUFACTURER_PART_NO"].ToString()) + "'";

                            // Example: a decimal 12.50 is written as 12.50, and the string "3.75"
                            // is written as 3.75 whatever the thread culture.
                            if (dr["COST"] == System.DBNull.Value || dr["COST"].ToString() == "")
                                ssql[i] += ",NULL";
                            else
                                ssql[i] += "," + FormatSqlNumber(dr["COST"]);



                            if (dr["SHAPE_ID"] == System.DBNull.Value || dr["SHAPE_ID"].ToString() == "")
                                ssql[i] += ",NULL";
                            else
                                ssql[i] += "," + FormatSqlNumber(dr["SHAPE_ID"]);

                            // DIM_VALUE_1 to DIM_VALUE_9 and UNIT_WEIGHT each add one
                            // numeric-or-NULL value, in the same order as the column list.
                            if (dr["DIM_VALUE_1"] == System.DBNull.Value || dr["DIM_VALUE_1"].ToString() == "")
                                ssql[i] += ",NULL";
                            else
                                ssql[i] += "," + FormatSqlNumber(dr["DIM_VALUE_1"]);

                            if (dr["DIM_VALUE_2"] == System.DBNull.Value || dr["DIM_VALUE_2"].ToString() == "")
                                ssql[i] += ",NULL";
                            else
                                ssql[i] += "," + FormatSqlNumber(dr["DIM_VALUE_2"]);

                            if (dr["DIM_VALUE_3"] == System.DBNull.Value || dr["DIM_VALUE_3"].ToString() == "")
                                ssql[i] += ",NULL";
                            else
                                ssql[i] += "," + FormatSqlNumber(dr["DIM_VALUE_3"]);

                            if (dr["DIM_VALUE_4"] == System.DBNull.Value || dr["DIM_VALUE_4"].ToString() == "")
                                ssql[i] += ",NULL";
                            else
                                ssql[i] += "," + FormatSqlNumber(dr["DIM_VALUE_4"]);

                            if (dr["DIM_VALUE_5"] == System.DBNull.Value || dr["DIM_VALUE_5"].ToString() == "")
                                ssql[i] += ",NULL";
                            else
                                ssql[i] += "," + FormatSqlNumber(dr["DIM_VALUE_5"]);

                            if (dr["DIM_VALUE_6"] == System.DBNull.Value || dr["DIM_VALUE_6"].ToString() == "")
                                ssql[i] += ",NULL";
                            else
                                ssql[i] += "," + FormatSqlNumber(dr["DIM_VALUE_6"]);

                            if (dr["DIM_VALUE_7"] == System.DBNull.Value || dr["DIM_VALUE_7"].ToString() == "")
                                ssql[i] += ",NULL";
                            else
                                ssql[i] += "," + FormatSqlNumber(dr["DIM_VALUE_7"]);

                            if (dr["DIM_VALUE_8"] == System.DBNull.Value || dr["DIM_VALUE_8"].ToString() == "")
                                ssql[i] += ",NULL";
                            else
                                ssql[i] += "," + FormatSqlNumber(dr["DIM_VALUE_8"]);

                            if (dr["DIM_VALUE_9"] == System.DBNull.Value || dr["DIM_VALUE_9"].ToString() == "")
                                ssql[i] += ",NULL";
                            else
                                ssql[i] += "," + FormatSqlNumber(dr["DIM_VALUE_9"]);

                            if (dr["UNIT_WEIGHT"] == System.DBNull.Value || dr["UNIT_WEIGHT"].ToString() == "")
                                ssql[i] += ",NULL";
                            else
                                ssql[i] += "," + FormatSqlNumber(dr["UNIT_WEIGHT"]);
                            // Closes the VALUES list; the statement for this row is now complete.
                            ssql[i] += ") ";

                        }


                    }
                    // All row statements are sent in one call. An Error result throws here, before
                    // any plant link is attempted.
                    eCallRet = CAccessGateway.ExecuteSQL(ssql, ref sResult, ref sErr);
                    if (eCallRet == CEnum.ReturnCodes.Error)
                    {
                        throw (new Exception(sErr));
                    }

                    // Each imported part is linked to the session's plant, as Create links a new part.
                    cPlant oLinkToPlant = new cPlant(ref oTools);
                    // Walks the ids in row order and throws on the first link that does not return
                    // 1. Links already made and parts already inserted are not removed here.
                    foreach (int iPartId in aiPartIds)
                    {
                        // The object type is Part and the plant is the gateway's current
                        // miPlantID. Any return other than 1 is treated as failure, with the
                        // reason in sErr.
                        if (oLinkToPlant.LinkToPlant((int)CEnum.eObjType.Part, iPartId, CAccessGateway.miPlantID, 0, ref sErr) != 1)
                        {
                            throw (new Exception(sErr));
                        }
                    }

                }
                // Also reached when there were no rows, so an empty import still reports success.
                eRetCode = CEnum.ReturnCodes.Success;

                if (eRetCode == CEnum.ReturnCodes.Success)
                {
                    CreateMsg = "Part Imported successfully. ";
                }
                else
                {
                    CreateMsg = "Failed to Import Part." + CreateMsg;
                }
            }
            catch (Exception ex)
            {
                // eRetCode is still Error on this path, so the caller gets Error with the
                // exception text (the gateway's for a failed insert) in CreateMsg.
                CreateMsg = ex.Message;
                
            }
            finally
            {
            }
            return eRetCode;
        }
       
        #endregion
        #region Methods
        /// <summary>
        /// check for existing import id and file id
        /// </summary>
        /// <returns>-1: error 0: no Open Import 1: open import exist</returns>
        public int GetOpenImportScript(int viWBSid, ref int riImportID, ref int riFileID, ref string OpenImportScriptMsg)
        {
            // Looks for one open import header (STATUS = 0) for the WBS, created by the current
            // login. Returns 1 and fills both ids when exactly one exists, 0 when none exists, and
            // -1 with OpenImportScriptMsg set on any failure.
            int iRetVal = -1;
            string sErrMsg = "";

            string[] ssql;
            DataSet oDs = null;
            CEnum.ReturnCodes eRetStatus = CEnum.ReturnCodes.Error;
            CEnum.ReturnCodes eRetData = CEnum.ReturnCodes.Error;

            // Reset first, so a return of 0 always leaves both ids at 0.
            riImportID = 0;
            riFileID = 0;

            // The filter uses CAccessGateway.msLoginName, so headers created by other users are
            // never found.
            ssql = new string[1] { "*, SELECT IMPORT_ID,FILE_ID FROM WBS_IMPORT_HDR " +
                    "WHERE WBS_ID = " + viWBSid + " AND STATUS = 0 AND CREATED_BY =N'" + CAccessGateway.CompileSQL(CAccessGateway.msLoginName) + "'" };
            try
            {
                eRetData = CAccessGateway.GetData(ssql, ref oDs, ref sErrMsg);

                // A failed fetch, a null DataSet, a missing table or more than one open header all
                // throw here. Rows[0] of Tables[0] is only read after the first test has passed,
                // through short-circuiting, so a null oDs does not fault. The catch then turns
                // this into -1.
                if (!(eRetData == CEnum.ReturnCodes.Success && oDs != null && oDs.Tables.Count > 0) ||
                         oDs.Tables[0].Rows.Count > 1)
                {
                    throw (new System.Exception("Inconsistent Import Data found."));
                }
                else if (oDs.Tables[0].Rows.Count == 0)
                {
                    iRetVal = 0; // No Import exists for the WBS
                    return iRetVal;
                }

                // int.Parse throws on a DBNull or a non-integer id, and that also ends as -1. If
                // only FILE_ID fails to parse, riImportID keeps the value already parsed.
                riImportID = int.Parse(oDs.Tables[0].Rows[0]["IMPORT_ID"].ToString());
                riFileID = int.Parse(oDs.Tables[0].Rows[0]["FILE_ID"].ToString());
                iRetVal = 1;
            }
            catch (System.Exception exc)
            {
                OpenImportScriptMsg = "Import data fetching failed." + "\n\n" + exc.Message;
                iRetVal = -1;
            }
            
            return iRetVal;
        }

        /// <summary>
        /// Runs one SELECT of DP_LEVEL_PART for GENO_KEY = iPartGenKey into oDsDefaultProperties.
        /// The LEFT OUTER JOINs keep the level-part row even when its workflow team, revision
        /// series, UOM or part type has no match, leaving those columns NULL. Only an Error from
        /// the gateway is passed on; any other code becomes Success, including a result with zero
        /// rows.
        /// </summary>
        public CEnum.ReturnCodes GetDefaultProperties(int iPartGenKey, ref DataSet oDsDefaultProperties, ref string rsErr)
        {
           
            // it fetches the default properties of the level part
            CEnum.ReturnCodes rRetCOde = CEnum.ReturnCodes.Error;
           
            string[] ssql = new string[1];

            // REVISION_SERIES_ID is aliased to REV_SERIES_ID, the column name that BulckImport
            // reads from its rows.
            ssql[0] = "*, SELECT DP_LEVEL_PART.GENO_KEY, DP_LEVEL_PART.REVISION_SERIES_ID as REV_SERIES_ID, REV_SERIES_HDR_MST.DESCR, " +
                "DP_LEVEL_PART.IS_DESIGN_DRIVEN, DP_LEVEL_PART.IS_ASSEMBLY_DRIVEN, DP_LEVEL_PART.WORK_FLOW_TEAM_ID, " +
                "WF_TEAM_MST.WF_TEAM_NAME, DP_LEVEL_PART.IS_CONFIGURABLE,  DP_LEVEL_PART.IS_APPROVAL_REQD, " +
                "DP_LEVEL_PART.UOM_CODE,UOM_MSTR.UOM, DP_LEVEL_PART.IS_CIR_REF_REQD,PART_TYPE_MASTER.IS_ASSEMBLY" +
                ",DP_LEVEL_PART.PART_LENGTH,DP_LEVEL_PART.IS_WF_REQD,PART_TYPE_MASTER.PART_TYPE_ID," +
                "PART_TYPE_MASTER.PART_TYPE_CODE,  " +
                "DP_LEVEL_PART.PART_NUM_TMPL_ID,DP_LEVEL_PART.CAN_CHANGE_NUM_LOGIC" +
                            ",DP_LEVEL_PART.PART_DESC,DP_LEVEL_PART.PART_LONG_DESC " +
                 "FROM DP_LEVEL_PART LEFT OUTER JOIN WF_TEAM_MST " +
                "ON DP_LEVEL_PART.WORK_FLOW_TEAM_ID = WF_TEAM_MST.WF_TEAM_ID " +
                "LEFT OUTER JOIN REV_SERIES_HDR_MST ON DP_LEVEL_PART.REVISION_SERIES_ID = REV_SERIES_HDR_MST.REV_SERIES_ID " +
                "LEFT OUTER JOIN UOM_MSTR ON DP_LEVEL_PART.UOM_CODE=UOM_MSTR.UOM_CODE " +
                "LEFT OUTER JOIN PART_TYPE_MASTER ON DP_LEVEL_PART.PART_TYPE_ID=PART_TYPE_MASTER.PART_TYPE_ID WHERE DP_LEVEL_PART.GENO_KEY = " + iPartGenKey;                       
            rRetCOde = CAccessGateway.GetData(ssql, ref oDsDefaultProperties, ref sErr);
            if (rRetCOde == CEnum.ReturnCodes.Error)
                return CEnum.ReturnCodes.Error;
            return CEnum.ReturnCodes.Success;
        }
        

        /// <summary>
        /// Copies the SOURCE_ID of the first part row onto every BOM_DTL line where that part is a
        /// child. When a PART_VENDORS table has rows, it also replaces each line's vendor details.
        /// It needs at least one row in oDsPart.Tables[0], because Rows[0] is indexed directly. Any
        /// failure is rethrown to the caller.
        /// </summary>
        private void UpdateBomSource(DataSet oDsPart)
        {
            //Update SOURCE in Part Nmaster after Source Remove

            try
            {
                string rsErr = null;
                DataSet rDs = new System.Data.DataSet();
                CEnum.ReturnCodes retval = CEnum.ReturnCodes.Error;
                string[] MSSQL = new string[1];
                string[] sql = new string[1];

                CEnum.ReturnCodes eRetStatus = CEnum.ReturnCodes.Error;


                // fetching the item_id of bom structure

                MSSQL[0] = "*,SELECT * FROM BOM_DTL WHERE CHILD_PART_ID= " + FormatSqlNumber(oDsPart.Tables[0].Rows[0]["PART_ID"]);
                // The returned BOM_DTL rows supply the ITEM_ID values used by every statement
                // built below.
                retval = CAccessGateway.GetData(MSSQL, ref rDs, ref rsErr);
                if (retval == CEnum.ReturnCodes.Error)
                {
                    throw new Exception(rsErr);
                }
                // fetching end

                MSSQL = new string[3];

                // MSSQL now has three slots: [0] holds the source updates, [1] the vendor deletes
                // and [2] the vendor inserts. Statements within a slot are joined with ';'. With
                // no BOM rows, nothing is executed.
                if (rDs != null && rDs.Tables.Count > 0 && rDs.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow dr in rDs.Tables[0].Rows)
                    {
                        //update of bom source

                        if (MSSQL[0] == null)
                        {
                            // Each update only touches lines with IS_DELETED=0 for this ITEM_ID.
                            // Example: two BOM lines produce two UPDATE statements in slot 0.
                            MSSQL[0] = "UPDATE BOM_DTL SET SOURCE_ID=" + FormatSqlNumber(oDsPart.Tables[0].Rows[0]["SOURCE_ID"]) + " WHERE CHILD_PART_ID=" + FormatSqlNumber(oDsPart.Tables[0].Rows[0]["PART_ID"]) + " AND ITEM_ID=" + dr["ITEM_ID"] + " AND IS_DELETED=0";
                        }
                        else
                        {
                            MSSQL[0] = MSSQL[0] + ";UPDATE BOM_DTL SET SOURCE_ID=" + FormatSqlNumber(oDsPart.Tables[0].Rows[0]["SOURCE_ID"]) + " WHERE CHILD_PART_ID=" + FormatSqlNumber(oDsPart.Tables[0].Rows[0]["PART_ID"]) + " AND ITEM_ID=" + dr["ITEM_ID"] + " AND IS_DELETED=0";
                        }


                        // Without a PART_VENDORS table, or with one that has no rows, slots [1]
                        // and [2] stay null and only the source updates are sent.
                        if (oDsPart.Tables.Contains("PART_VENDORS") && oDsPart.Tables["PART_VENDORS"].Rows.Count > 0)
                        {

                            if (MSSQL[1] == null)
                            {
                                // The vendor rows for the line are cleared before the vendors are
                                // added again, so repeating the call does not duplicate them.
                                MSSQL[1] = "DELETE FROM BOM_SOURCE_VENDOR_DETAILS WHERE ITEM_ID=" + dr["ITEM_ID"];
                            }
                            else
                            {
                                MSSQL[1] = MSSQL[1] + ";DELETE FROM BOM_SOURCE_VENDOR_DETAILS WHERE ITEM_ID=" + dr["ITEM_ID"];
                            }
                            // Every vendor is inserted for every BOM line. Example: 2 lines and 3
                            // vendors give 2 deletes and 6 inserts. Convert.ToInt32 throws if
                            // ITEM_ID or PRIORITY is not an integer.
                            foreach (DataRow dr1 in oDsPart.Tables["PART_VENDORS"].Rows)
                            {

                                if (MSSQL[2] == null)
                                    MSSQL[2] = "Insert into BOM_SOURCE_VENDOR_DETAILS (ITEM_ID,PRIORITY,VENDOR_CODE,VENDOR_REMARKS " +
                                                    ") VALUES ("
                                                    + Convert.ToInt32(dr["ITEM_ID"]) + "," + Convert.ToInt32(dr1["PRIORITY"]) + ",N'" + CAccessGateway.CompileSQL(dr1["VENDOR_CODE"].ToString()) + "',N'" + CAccessGateway.CompileSQL(dr1["VENDOR_REMARKS"].ToString()) + "')";
                                else
                                    MSSQL[2] = MSSQL[2] + ";Insert into BOM_SOURCE_VENDOR_DETAILS (ITEM_ID,PRIORITY,VENDOR_CODE,VENDOR_REMARKS " +
                                        ") VALUES ("
                                        + Convert.ToInt32(dr["ITEM_ID"]) + "," + Convert.ToInt32(dr1["PRIORITY"]) + ",N'" + CAccessGateway.CompileSQL(dr1["VENDOR_CODE"].ToString()) + "',N'" + CAccessGateway.CompileSQL(dr1["VENDOR_REMARKS"].ToString()) + "')";
                            }

                        }
                    }
                    // All three slots go to the gateway in one call, with the deletes in a lower
                    // slot than the inserts.
                    retval = CAccessGateway.ExecuteSQL(MSSQL, ref sql, ref rsErr);

                    if (retval == CEnum.ReturnCodes.Error)
                    {
                        throw new Exception(rsErr);
                    }
                    if (retval == CEnum.ReturnCodes.Success)
                    {
                        eRetStatus = CEnum.ReturnCodes.Success;
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Replaces the cached view choice for a geno key, custom object and login by deleting and
        /// then inserting. Returns 1 on success and also when iGenoKey or iViewID is 0 or negative,
        /// because nothing is written in that case. Returns -1 on failure. The ref oTools parameter
        /// hides the field of the same name, so the caller's Tools instance is the one used.
        /// </summary>
        public int SaveViewsforAddandUpdate(int iGenoKey, int iCustomObject, int iPersonalize, int iViewID, string sLoginName,
                                            ref Shared.Tools oTools, ref string sErr)
        {
            int iReturn = -1;
            string[] arrSetFieldName = new string[2];
            string[] strResult = new string[2];

            try
            {
                if (iGenoKey > 0 && iViewID > 0)
                {
                    // The delete matches on oTools.LoginName, while the insert below writes
                    // sLoginName, so the old row is only replaced when these two names are the
                    // same.
                    arrSetFieldName[0] = "DELETE FROM OBJECT_VIEWS_CACHE " + "WHERE GENO_KEY=" + iGenoKey + "AND" + 
                                        " LOGIN_NAME=N'" + oTools.CompileSQL(oTools.LoginName) +"'" + "AND CUSTOMIZE_OBJECT=" + iCustomObject;
                    arrSetFieldName[1] = "INSERT INTO OBJECT_VIEWS_CACHE" + 
                                        "(GENO_KEY,VIEW_ID,IS_PERSONALIZE,CUSTOMIZE_OBJECT,LOGIN_NAME)" + 
                                        "VALUES" + "(" + iGenoKey + "," + iViewID + "," + iPersonalize + "," +
                                         iCustomObject + ",N'" + oTools.CompileSQL(sLoginName) + "')";
                    // Both statements go through oTools on its Native connection; any result other
                    // than 1 gives -1.
                    iReturn = oTools.ExecuteSQL(oTools.Native, arrSetFieldName, ref strResult, ref sErr);

                    if (iReturn != 1)
                    {
                        return -1;
                    }
                }

                return 1;
            }
            catch (Exception err)
            {
                // Logging is wrapped in its own try so that a failure to log cannot escape; the
                // method still returns -1.
                try
                {
                    oTools.ErrorLog(err.ToString(), err.Message, "SaveViewsforAddandUpdate ", "cPartMaster.cs",
                                    " WBizLogics");
                }
                catch
                {
                }

                return -1;
            }
            finally
            {
                arrSetFieldName = null;
                strResult = null;
            }
        }

        /// <summary>
        /// Returns -1 when any attribute row has MANDATORY = 1 and CHAR_VALUE null or empty, and 1
        /// otherwise. Example: a row with MANDATORY 1 and CHAR_VALUE '' gives -1.
        /// </summary>
        public int CheckMandatoryAttributes(System.Data.DataSet oDsAttributes)
        {
            try
            {
                if (oDsAttributes != null && oDsAttributes.Tables.Count > 0)
                {
                    DataRow[] rowarry;
                    // DataTable.Select throws when MANDATORY or CHAR_VALUE is missing from the
                    // table; the catch turns that into -1.
                    rowarry = oDsAttributes.Tables[0].Select("MANDATORY = 1 AND (CHAR_VALUE IS NULL OR CHAR_VALUE='')");
                    if (rowarry.Length > 0)
                    {
                        return -1;
                    }
                    else
                            return 1;
                }
                    // A null DataSet or one with no tables counts as passing.
                    return 1;
            }
            catch (Exception err)
            {
                // The error text is kept in the class's sErr field, since this method has no ref
                // string parameter.
                sErr = err.Message;
                return -1;
            }
        }

        /// <summary>
        /// Formats any numeric value, numeric string or bool as an invariant-culture decimal, so
        /// SQL always receives '.' as the decimal separator. Example: 1.5 is written as 1.5, and
        /// true is written as 1. A value that cannot be converted throws, and callers here let that
        /// end the operation.
        /// </summary>
        private static string FormatSqlNumber(object value)
        {
            return Convert.ToDecimal(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
        }
       

        #endregion
    }
}
