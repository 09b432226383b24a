/*
 * Carries out project-level changes and lookups for disciplines, LCS entries, areas and area
 * resources. Each public method returns a CEnum.ReturnCodes value and passes failure text back
 * through its ref error string. Plain reads and simple edits build SQL text and send it through
 * CAccessGateway.GetData, or as an array of statements through CAccessGateway.ExecuteSQL.
 * Discipline and LCS edits go through Nucleus_GateWay.cProject instead: fetch an update schema,
 * add an INPUT_MAIN row naming the order plus one action row, both tagged PROCESS_ID 1, then call
 * UpdateProject. The class keeps no fields, and every Nucleus object it creates receives the
 * shared CAccessGateway.moTools by reference.
 */
#region "Imports"

using System;
using System.Data;
using WMsg;
using Shared;
using System.Collections;
using System.Collections.Generic;
using Nucleus_GateWay;
using System.Text;
#endregion

namespace WBizLogics
{
    /// <summary> CProject contains Shared Project Functionality
    /// </summary>
    public class CProject
    {

        #region " Adding Discipline"
        /// <summary>
        /// Add group of discipline
        /// </summary>
        /// <param name="sLoginName"></param>
        /// <param name="iProj"></param>
        /// <param name="sErr"></param>
        /// <returns></returns>
        public CEnum.ReturnCodes AddProjDiscplineDefault(string sLoginName, int iProj, ref string sErr)
        {
            // Returns Error unless the user's row is found. A user whose ORIGIN_CODE is not "I"
            // gets Success with nothing written. An "I" user gets the result of the
            // delete-then-insert batch built below.
            CEnum.ReturnCodes iRetval = CEnum.ReturnCodes.Error;
            string[] sInSql = new string[2];
            string[] sOuts = new string[2];
            string sOriginCode = string.Empty;
            string sSQL = string.Empty;
            StringBuilder sbSql = new StringBuilder();
            DataSet oUserDs = new DataSet();

            try
            {
                // Looks up the user's ORIGIN_CODE in USER_MSTR. The login name is passed through
                // CAccessGateway.CompileSQL before it is placed inside the N'' literal, as other
                // string values placed into SQL in this class are.
                sInSql[0] = "*, SELECT ORIGIN_CODE FROM USER_MSTR WHERE LOGIN_NAME=N'" +
                    CAccessGateway.CompileSQL(sLoginName) + "'";

                if (CAccessGateway.GetData(sInSql, ref oUserDs, ref sErr)
                    == CEnum.ReturnCodes.Success)
                {
                    // A missing user row falls through to the final return with Error, which is
                    // also what a failed GetData produces; sErr then holds whatever GetData wrote.
                    if (oUserDs != null && oUserDs.Tables.Count > 0 &&
                        oUserDs.Tables[0].Rows.Count > 0)
                    {
                        sOriginCode = oUserDs.Tables[0].Rows[0]["ORIGIN_CODE"].ToString();

                        // Only origin code "I" triggers the copy of the user's default discipline.
                        // Any other code, including an empty one, leaves ORDER_RES_DISCIPLINE
                        // untouched and reports Success.
                        if (sOriginCode == "I")
                        {
                            // The delete is placed first in the same ExecuteSQL batch. It clears
                            // every discipline row for this order and login, so calling the method
                            // again leaves just the user's default discipline rather than adding a
                            // second copy.
                            sInSql[0] = "Delete from ORDER_RES_DISCIPLINE where ORDER_ID=" + iProj +
                                " and LOGIN_NAME=N'" + CAccessGateway.CompileSQL(sLoginName) + "'";

                            // INSERT ... SELECT copies the user's DISPLN_CODE from USER_MSTR, with
                            // the order id written in as a literal column, so one row is written
                            // for each matching USER_MSTR row.
                            sbSql.Append("INSERT INTO ORDER_RES_DISCIPLINE (ORDER_ID ,LOGIN_NAME ,DISCIPLINE_CODE)  ");
                            sbSql.Append("SELECT " + iProj + " AS ORDER_ID, LOGIN_NAME ,DISPLN_CODE FROM USER_MSTR ");
                            sbSql.Append("WHERE LOGIN_NAME = N'" + CAccessGateway.CompileSQL(sLoginName) + "'");

                            sInSql[1] = sbSql.ToString();

                            // Both statements travel in one array, and sOuts is sized to match the
                            // two inputs.
                            iRetval = CAccessGateway.ExecuteSQL(sInSql, ref sOuts, ref sErr);

                            return iRetval;
                        }
                        else
                        {
                            return CEnum.ReturnCodes.Success;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                sErr = ex.Message;
            }

            return iRetval;
        }

        /// <summary>
        /// Deletes ORDER_RES_DISCIPLINE rows matching a condition built by the caller. sFilter is
        /// appended after WHERE as it stands, so the caller must supply a complete SQL condition
        /// with its own quoting. The result is ExecuteSQL's return code, or Error if an exception
        /// is caught.
        /// </summary>
        public CEnum.ReturnCodes RemoveAllDiscipline(string sFilter, ref string sErr)
        {
            CEnum.ReturnCodes iRetval = CEnum.ReturnCodes.Error;
            string[] sInSql = new string[1];
            string[] sOuts = new string[1];
     
            try
            {

                sInSql[0] = "DELETE FROM ORDER_RES_DISCIPLINE WHERE " + sFilter;
                iRetval = CAccessGateway.ExecuteSQL(sInSql, ref sOuts, ref sErr);
            }
            catch (System.Exception ex)
            {
                sErr = ex.Message;
            }

            return iRetval;
        }
        /// <summary>
        /// Deletes the selected discipline 
        /// </summary>
        /// <param name="iProj"></param>
        /// <param name="sLoginName"></param>
        /// <param name="sDisc"></param>
        /// <param name="sErr"></param>
        /// <returns></returns>
        public CEnum.ReturnCodes RemoveSelectedDiscipline(int iProj, string sLoginName, string sDisc, ref string sErr)
        {
            // Removes one discipline from a user on a project through the Nucleus update path
            // rather than direct SQL. Success is returned only when UpdateProject reports Success.
            // Every other outcome leaves Error and, where message text is available, places it in
            // sErr.
            CEnum.ReturnCodes iRetval = CEnum.ReturnCodes.Error;
            string[] sInSql = new string[1];
            string[] sOuts = new string[1];

            int rFuncRes = -1;
            // Single-element array handed to GetSchemaUpdateProject to pick the schema parts,
            // matching the existing comment in AddProjDiscpln. The same value is used there.
            int[] iRetValue = new int[1] { 4 };
            try
            {
                // Create a project spec
                int iErrNo = -1;
                string sMess = string.Empty;
                string sErrMess = string.Empty;
                DataSet oDsError = new DataSet();
                DataRow oDr = null;
                DataSet oDsSchema = new DataSet();
                // Both Nucleus helpers receive CAccessGateway.moTools by reference, so they work
                // with the same tools object the gateway holds.
                Nucleus_GateWay.cProject oProject = new Nucleus_GateWay.cProject(ref CAccessGateway.moTools);
                NucleusEnumerators.ReturnCode_Nucleus eReturnCode = NucleusEnumerators.ReturnCode_Nucleus.Failure;
                Nucleus_GateWay.cUtilities cNucUtilities = new Nucleus_GateWay.cUtilities(ref CAccessGateway.moTools);

                // The schema must be fetched before any row is added, because the INPUT_MAIN and
                // REMOVE_USER_DISCIPLINE tables come from it. A non-Success result aborts, and the
                // catch copies the Nucleus message into sErr.
                eReturnCode = oProject.GetSchemaUpdateProject(ref oDsSchema, iRetValue, ref sMess);
                if (eReturnCode != NucleusEnumerators.ReturnCode_Nucleus.Success)
                {
                    throw new Exception(sMess);
                }

                //
                //  Add values in here to make the project updates
                //
                // Main Block
                oDr = oDsSchema.Tables["INPUT_MAIN"].NewRow();
                // Both rows are tagged PROCESS_ID 1, the same pairing used by every Nucleus update
                // in this class.
                oDr["PROCESS_ID"] = 1;
                oDr["ORDER_ID"] = iProj;
                oDsSchema.Tables["INPUT_MAIN"].Rows.Add(oDr);
                // AcceptChanges commits the added row in the DataSet's own change tracking,
                // leaving its RowState as Unchanged. The pattern is repeated after every row added
                // for UpdateProject in this class.
                oDsSchema.AcceptChanges();

                oDr = oDsSchema.Tables["REMOVE_USER_DISCIPLINE"].NewRow();
                oDr["PROCESS_ID"] = 1;
                oDr["LOGIN_NAME"] = sLoginName;
                oDr["DISCIPLINE_CODE"] = sDisc;
                oDsSchema.Tables["REMOVE_USER_DISCIPLINE"].Rows.Add(oDr);
                oDsSchema.AcceptChanges();

                // Update the project and look at any errors
                eReturnCode = oProject.UpdateProject(ref oDsSchema, ref sMess);

                // A Failure result is rethrown with the Nucleus message, so the catch leaves that
                // message in sErr and Error is returned.
                if (eReturnCode == NucleusEnumerators.ReturnCode_Nucleus.Failure)
                {
                    sErr = sMess;
                    throw new Exception(sErr);
                }

                // Check we got it
                if (oDsSchema == null || oDsSchema.Tables.Count < 1
                    || oDsSchema.Tables[0].Rows.Count < 1)
                {
                    // A dataset that comes back with no rows in its first table is treated as a
                    // failure even when the return code was not Failure.
                    throw new Exception("Failed to remove discipline.");
                }

                // Failure if no data
                if ((eReturnCode == NucleusEnumerators.ReturnCode_Nucleus.Failure) &&
                    (oDsSchema != null && oDsSchema.Tables.Count > 1 && oDsSchema.Tables[1].Rows.Count > 1))
                {
                    // Get any error data together
                    oDsError = new DataSet();
                    // Copy Table COMMON_ERRORS from index 1 to 0
                    oDsError.Merge(oDsSchema.Tables[1]);
                    sErrMess = "Failed to remove discipline.";
                    iErrNo = cNucUtilities.CreateErrorTable(ref oDsError, ref sErr);
                    if (iErrNo == -1 && sErr.Length > 0)
                    {
                        throw new Exception(sErr);
                    }
                    if (oDsError != null && oDsError.Tables.Count > 0 && oDsError.Tables[0].Rows.Count > 0)
                    {
                        // We will not throw an error but we will display one
                        cNucUtilities.ShowHelpWindow(oDsError, sErrMess, 0, ref rFuncRes);
                    }
                    return iRetval;
                }

                // NoData with rows in the second returned table means Nucleus sent back error
                // detail. The table is copied into its own DataSet, turned into an error table and
                // shown to the user, and Error is returned without throwing.
                if ((eReturnCode == NucleusEnumerators.ReturnCode_Nucleus.NoData) && (oDsSchema != null &&
                    oDsSchema.Tables.Count > 1 && oDsSchema.Tables[1].Rows.Count > 0))
                {
                    oDsError = new DataSet();
                    oDsError.Merge(oDsSchema.Tables[1]);
                    sErrMess = "Failed to remove discipline.";
                    // If CreateErrorTable returns -1 and writes text to sErr, the thrown generic
                    // message replaces that text, because the catch copies ex.Message into sErr.
                    iErrNo = cNucUtilities.CreateErrorTable(ref oDsError, ref sErr);
                    if (iErrNo == -1 && sErr.Length > 0)
                    {
                        throw new Exception("Failed to remove discipline.");
                    }
                    if (oDsError != null && oDsError.Tables.Count > 0 && oDsError.Tables[0].Rows.Count > 0)
                    {
                        // ShowHelpWindow runs only when the built error table has rows. An empty
                        // error table returns Error with nothing shown.
                        cNucUtilities.ShowHelpWindow(oDsError, sErrMess, 0, ref rFuncRes);
                    }
                    return iRetval;
                }

                if ((eReturnCode == NucleusEnumerators.ReturnCode_Nucleus.Failure) && sMess.Length > 0)
                {
                    throw new Exception("Failed to remove discipline.");
                }

                // NoData without error rows, or any other return code, falls past this check and
                // leaves Error.
                if (eReturnCode == NucleusEnumerators.ReturnCode_Nucleus.Success)
                {
                    iRetval = CEnum.ReturnCodes.Success;
                }

            }
            catch (System.Exception ex)
            {
                sErr = ex.Message;
            }

            return iRetval;
        }
        /// <summary>
        /// Adds an individual discipline to the project
        /// </summary>
        /// <param name="sLoginName"></param>
        /// <param name="sDiscpln"></param>
        /// <param name="iProj"></param>
        /// <param name="sErr"></param>
        /// <returns></returns>
        public CEnum.ReturnCodes AddProjDiscpln(string sLoginName, string sDiscpln, int iProj, ref string sErr)
        {
            // Adds one discipline to a user on a project. It uses the same Nucleus update sequence
            // as RemoveSelectedDiscipline, with an ADD_USER_DISCIPLINE row in place of the removal
            // row, and the same outcome rules and error display.
            string[] sInSql = new string[2];
            string[] sOuts = new string[2];
            int iErrNo = -1;
            int[] iRetValue = new int[1] { 4 };
            CEnum.ReturnCodes iRetval = CEnum.ReturnCodes.Error;

            try
            {
                // Create a project spec
                int rFuncRes = -1;
                string sMess = string.Empty; string sErrMess = string.Empty;
                DataSet oDsError = new DataSet();
                DataRow oDr = null;
                DataSet oDsSchema = new DataSet();
                cProject oProject = new cProject(ref CAccessGateway.moTools);
                NucleusEnumerators.ReturnCode_Nucleus eReturnCode = NucleusEnumerators.ReturnCode_Nucleus.Failure;
                cUtilities cNucUtilities = new cUtilities(ref CAccessGateway.moTools);

                // Obtain the project schema using array for project parts required
                if (oProject.GetSchemaUpdateProject(ref oDsSchema, iRetValue, ref sMess) !=
                    NucleusEnumerators.ReturnCode_Nucleus.Success)
                {
                    throw new Exception(sMess);
                }
                // Main Block
                oDr = oDsSchema.Tables["INPUT_MAIN"].NewRow();
                oDr["PROCESS_ID"] = 1;
                oDr["ORDER_ID"] = iProj;
                oDsSchema.Tables["INPUT_MAIN"].Rows.Add(oDr);
                oDsSchema.AcceptChanges();

                // The action row names both the login and the discipline code, so one call records
                // a single discipline for a single user on the order.
                oDr = oDsSchema.Tables["ADD_USER_DISCIPLINE"].NewRow();
                oDr["PROCESS_ID"] = 1;
                oDr["LOGIN_NAME"] = sLoginName;
                oDr["DISCIPLINE_CODE"] = sDiscpln;
                oDsSchema.Tables["ADD_USER_DISCIPLINE"].Rows.Add(oDr);
                oDsSchema.AcceptChanges();

                // Update the project and look at any errors
                eReturnCode = oProject.UpdateProject(ref oDsSchema, ref sMess);

                // A Failure result throws the Nucleus message, which the catch places in sErr
                // before Error is returned.
                if (eReturnCode == NucleusEnumerators.ReturnCode_Nucleus.Failure)
                {
                    throw new Exception(sMess);
                }
                // Check we got project returned
                if (oDsSchema == null || oDsSchema.Tables.Count < 1
                    || oDsSchema.Tables[0].Rows.Count < 1)
                {
                    throw new Exception("Failed to add discipline.");
                }

                // Failure if no data
                if ((eReturnCode == NucleusEnumerators.ReturnCode_Nucleus.Failure) &&
                    (oDsSchema != null && oDsSchema.Tables.Count > 1 && oDsSchema.Tables[1].Rows.Count > 1))
                {
                    // Get any error data together
                    oDsError = new DataSet();
                    // Copy Table COMMON_ERRORS from index 1 to 0
                    oDsError.Merge(oDsSchema.Tables[1]);
                    sErrMess = "Failed to add discipline.";
                    iErrNo = cNucUtilities.CreateErrorTable(ref oDsError, ref sErr);
                    if (iErrNo == -1 && sErr.Length > 0)
                    {
                        throw new Exception(sErr);
                    }
                    if (oDsError != null && oDsError.Tables.Count > 0 && oDsError.Tables[0].Rows.Count > 0)
                    {
                        // We will not throw an error but we will display one
                        cNucUtilities.ShowHelpWindow(oDsError, sErrMess, 0, ref rFuncRes);
                    }
                    return iRetval;
                }
                // As in the removal path, NoData with rows in the second returned table is shown
                // as an error window and returns Error instead of throwing.
                if ((eReturnCode == NucleusEnumerators.ReturnCode_Nucleus.NoData) && (oDsSchema != null &&
                    oDsSchema.Tables.Count > 1 && oDsSchema.Tables[1].Rows.Count > 0))
                {
                    // All the code to display the test results here.
                    oDsError = new DataSet();
                    oDsError.Merge(oDsSchema.Tables[1]);
                    sErrMess = "Failed to add discipline.";
                    iErrNo = cNucUtilities.CreateErrorTable(ref oDsError, ref sErr);
                    if (iErrNo == -1 && sErr.Length > 0)
                    {
                        throw new Exception("Failed to add discipline.");
                    }

                    if (oDsError != null && oDsError.Tables.Count > 0 && oDsError.Tables[0].Rows.Count > 0)
                    {
                        cNucUtilities.ShowHelpWindow(oDsError, sErrMess, 0, ref rFuncRes);
                    }
                    return iRetval;//To avoid breaking code after this point
                }
                if ((eReturnCode == NucleusEnumerators.ReturnCode_Nucleus.Failure) && sMess.Length > 0)
                {
                    throw new Exception("Failed to add discipline.");
                }
                // Only a Success code turns the result to Success; NoData without error rows still
                // returns Error.
                if (eReturnCode == NucleusEnumerators.ReturnCode_Nucleus.Success)
                {
                    iRetval = CEnum.ReturnCodes.Success;
                }

            }
            catch (Exception ex)
            {
                sErr = ex.Message;
            }
            return iRetval;
        }
        /// <summary>
        /// Fetches only the assigned disciplines.
        /// </summary>
        /// <param name="sLoginName"></param>
        /// <param name="iProj"></param>
        /// <param name="oDsDiscipline"></param>
        /// <param name="sErr"></param>
        /// <returns></returns>
        public CEnum.ReturnCodes GetDiscpline(string sLoginName, int iProj, ref DataSet oDsDiscipline, ref string sErr)
        {
            string[] sInSql = new string[1];
            StringBuilder sbSql = new StringBuilder();
            // Returns the disciplines a user may use on a project: those recorded for the user and
            // order in ORDER_RES_DISCIPLINE, plus the user's own default discipline from
            // USER_MSTR. The result is Success with rows, Empty when the query succeeds with no
            // rows, and otherwise GetData's code or Error.
            CEnum.ReturnCodes iRetval = CEnum.ReturnCodes.Error;
            try
            {
                // Only project assigned disciplines
                sbSql.Append("*,SELECT ORDER_RES_DISCIPLINE.DISCIPLINE_CODE as DISPLN_CODE,DISCIPLINE_MSTR.DISPLN_NAME ");
                sbSql.Append(" FROM ORDER_RES_DISCIPLINE INNER JOIN ");
                sbSql.Append(" DISCIPLINE_MSTR ON DISCIPLINE_MSTR.DISPLN_CODE=ORDER_RES_DISCIPLINE.DISCIPLINE_CODE ");
                // The ORDER_ID filter applies only to the first half of the union. The second half
                // returns the user's default discipline whatever the project.
                sbSql.Append(" WHERE LOGIN_NAME=N'" + CAccessGateway.CompileSQL(sLoginName) + "' and ORDER_ID="+iProj);
                // UNION drops duplicate rows, so a default discipline that was also assigned to
                // the project appears once. The DISPLN_CODE alias in the first SELECT gives both
                // halves the same column names.
                sbSql.Append(" UNION ");
                sbSql.Append(" SELECT DM.DISPLN_CODE,DM.DISPLN_NAME FROM DISCIPLINE_MSTR DM INNER JOIN USER_MSTR ON ");
                sbSql.Append(" USER_MSTR.DISPLN_CODE = DM.DISPLN_CODE WHERE USER_MSTR.LOGIN_NAME =N'" +
                    CAccessGateway.CompileSQL(sLoginName) + "'");

                sInSql[0] = sbSql.ToString();
                iRetval = CAccessGateway.GetData(sInSql, ref oDsDiscipline, ref sErr);
                if (iRetval == CEnum.ReturnCodes.Success)
                {
                    // A null dataset, no table or no rows all map to Empty, which lets callers
                    // tell an empty list apart from a query failure.
                    if (oDsDiscipline == null || oDsDiscipline.Tables.Count == 0 ||
                        oDsDiscipline.Tables[0].Rows.Count == 0)
                    {
                        iRetval = CEnum.ReturnCodes.Empty;
                    }
                }
            }
            catch (System.Exception ex)
            {
                sErr = ex.Message;
            }
            return iRetval;
        }
        #endregion

        #region "LCS"

        /// <summary>
        /// Get LCS from database for Project.
        /// </summary>
        /// <param name="iProjId"></param>
        /// <param name="oDsLCS"></param>
        /// <param name="sErr"></param>
        /// <returns></returns>
        public CEnum.ReturnCodes GetLcsRevSeriesofProject(Int32 iProjId, ref DataSet oDsLCS, ref string sErr)
        {
            string[] sInSql = new string[1];
            // Loads a project's LCS entries and revision series through Nucleus GetProjectDetails
            // for the login held by CAccessGateway.moTools, then adds a STATUS text column to the
            // first returned table. Returns Success with rows, Empty when the first table is
            // missing or has no rows, and otherwise Error.
            CEnum.ReturnCodes iRetVal = CEnum.ReturnCodes.Error;

            try
            {

                string sXML = string.Empty;
                string sErrMsg = string.Empty;
                string sLoginName = CAccessGateway.moTools.LoginName;
                List<NucleusEnumerators.Project.ProjectProperties> oProjPartsList = new List<NucleusEnumerators.Project.ProjectProperties>();

                cProject oProjectObj = new cProject(ref CAccessGateway.moTools);

                // Get the LCS
                oProjPartsList.Add(NucleusEnumerators.Project.ProjectProperties.eCONFIG_PROJ_LCS);
                // Two parts are requested, LCS and revision series, but the status mapping below
                // works on Tables[0] only.
                oProjPartsList.Add(NucleusEnumerators.Project.ProjectProperties.eCONFIG_PROJ_REV_SERIES);


                if (oProjectObj.GetProjectDetails(iProjId, sLoginName, ref oDsLCS, oProjPartsList, ref sXML) ==
                    NucleusEnumerators.ReturnCode_Nucleus.Success)
                {
                    if (oDsLCS != null && oDsLCS.Tables.Count > 0 && oDsLCS.Tables[0].Rows.Count > 0)
                    {
                        iRetVal = CEnum.ReturnCodes.Success;
                        // STATUS is added without checking for an existing column, so the first
                        // table must not already have one. DataColumnCollection.Add throws on a
                        // duplicate column name.
                        oDsLCS.Tables[0].Columns.Add("STATUS", typeof(String));
                        oDsLCS.AcceptChanges();

                        foreach (DataRow dr in oDsLCS.Tables[0].Rows)
                        {
                            // STATUS_TYPE 0, 1 and 2 map to the three labels; for example "1"
                            // gives "Released". Any other number leaves STATUS as DBNull. A value
                            // that is not an integer string makes Convert.ToInt32 throw into the
                            // catch.
                            if (Convert.ToInt32(dr["STATUS_TYPE"].ToString()) == 0)
                            {
                                dr["STATUS"] = "Work In Progress";
                            }
                            else if (Convert.ToInt32(dr["STATUS_TYPE"].ToString()) == 1)
                            {
                                dr["STATUS"] = "Released";
                            }
                            else if (Convert.ToInt32(dr["STATUS_TYPE"].ToString()) == 2)
                            {
                                dr["STATUS"] = "Final Released";
                            }
                        }
                    }
                    else
                    {
                        return CEnum.ReturnCodes.Empty;
                    }
                }
                else
                {
                    iRetVal = CEnum.ReturnCodes.Error;
                }
            }
            catch (System.Exception ex)
            {
                sErr = ex.Message;
            }
            return iRetVal;
        }

        /// <summary>
        /// Add LCS to project.
        /// </summary>
        /// <param name="oDsLcs"></param>
        /// <param name="sErr"></param>
        /// <returns></returns>
        public CEnum.ReturnCodes AddLCSRevSeriesToProject(ref DataSet oDsLcs, ref string sErr)
        {
            // Adds one LCS entry to an order from the first row of oDsLcs.Tables[0], then writes
            // the new ORD_LCS_ID and a STATUS label back into that same row. Other rows in the
            // table are ignored. The row needs the STATUS_CODE, ORDER_ID, REV_SERIES_ID,
            // ESTIMATED_EFFORT, STATUS_DESC, TRANS_TYPE_CODE, USE_EXISTING_REV_SERIES, ORD_LCS_ID
            // and STATUS_TYPE columns, since each is read or written by name.
            string[] sInSql = new string[1];
            string[] sOuts = new string[1];
            string sStatusCode = string.Empty;
            string sMess = string.Empty;
            int iRevSertId = -1;
            int iOrderId = 0;
            int iVerNo = 0;
            int iNewRevSeriesId = 0;
            int iOrderLcsId = 0;
            StringBuilder sbSql = new StringBuilder();
            CEnum.ReturnCodes iRetVal = CEnum.ReturnCodes.Error;

            Nucleus_GateWay.cProject oProject = null;
            NucleusEnumerators.ReturnCode_Nucleus eReturnCode = NucleusEnumerators.ReturnCode_Nucleus.Failure;
            DataSet oDsOrderUpdate = null;
            DataRow oDr = null;
            // Schema selector passed to GetSchemaUpdateProject. The three LCS update methods share
            // this value.
            int[] iRetValue = new int[1] { 15 };

            try
            {

                sStatusCode = oDsLcs.Tables[0].Rows[0]["STATUS_CODE"].ToString();
                // ORDER_ID must be an integer string. A DBNull or empty value makes
                // Convert.ToInt32 throw, and the method returns Error with the exception text.
                iOrderId = Convert.ToInt32(oDsLcs.Tables[0].Rows[0]["ORDER_ID"].ToString());
                // TryParse sets iRevSertId to 0 when the text is not a number, replacing the -1 it
                // started with.
                int.TryParse(oDsLcs.Tables[0].Rows[0]["REV_SERIES_ID"].ToString(), out iRevSertId);
                oProject = new cProject(ref CAccessGateway.moTools);
                // Obtain the project schema using array for project parts required
                if (oProject.GetSchemaUpdateProject(ref oDsOrderUpdate, iRetValue, ref sMess) !=
                    NucleusEnumerators.ReturnCode_Nucleus.Success)
                {
                    throw new Exception(sMess);
                }

                oDr = null;
                oDr = oDsOrderUpdate.Tables["INPUT_MAIN"].NewRow();
                oDr["PROCESS_ID"] = 1;
                oDr["ORDER_ID"] = iOrderId;
                oDsOrderUpdate.Tables["INPUT_MAIN"].Rows.Add(oDr);
                oDsOrderUpdate.AcceptChanges();

                oDr = oDsOrderUpdate.Tables["ADD_LCS"].NewRow();
                oDr["PROCESS_ID"] = 1;
                oDr["STATUS_CODE"] = sStatusCode;

                // Empty or below 1 means no revision series: "" or "0" send DBNull, while "7"
                // sends 7. A non-empty, non-numeric value makes Convert.ToInt32 throw before
                // TryParse's result is used.
                if (oDsLcs.Tables[0].Rows[0]["REV_SERIES_ID"].ToString() == string.Empty ||
                    Convert.ToInt32(oDsLcs.Tables[0].Rows[0]["REV_SERIES_ID"].ToString()) < 1)
                {
                    oDr["REV_SERIES_ID"] = DBNull.Value;
                }
                else
                {
                    oDr["REV_SERIES_ID"] = iRevSertId;
                }
                
                oDr["ESTIMATED_EFFORT"] = oDsLcs.Tables[0].Rows[0]["ESTIMATED_EFFORT"];

                // DBNull.ToString() is empty, so both DBNull and an empty string in the source row
                // reach the update as DBNull. The same rule applies to TRANS_TYPE_CODE.
                if (oDsLcs.Tables[0].Rows[0]["STATUS_DESC"].ToString() == string.Empty)
                {
                    oDr["STATUS_DESC"] = System.DBNull.Value;
                }
                else
                {
                    oDr["STATUS_DESC"] = oDsLcs.Tables[0].Rows[0]["STATUS_DESC"];
                }
                if (oDsLcs.Tables[0].Rows[0]["TRANS_TYPE_CODE"].ToString() == string.Empty)
                {
                    oDr["TRANS_TYPE_CODE"] = System.DBNull.Value;
                }
                else
                {
                    oDr["TRANS_TYPE_CODE"] = oDsLcs.Tables[0].Rows[0]["TRANS_TYPE_CODE"];
                }
                // USE_EXISTING_REV_SERIES and ESTIMATED_EFFORT are copied as stored, without
                // conversion or null handling.
                oDr["USE_EXISTING_REV_SERIES"] = oDsLcs.Tables[0].Rows[0]["USE_EXISTING_REV_SERIES"];
                oDsOrderUpdate.Tables["ADD_LCS"].Rows.Add(oDr);
                oDsOrderUpdate.AcceptChanges();

                // Update the project and look at any errors
                eReturnCode = oProject.UpdateProject(ref oDsOrderUpdate, ref sMess);

                // Any result other than Success throws with the Nucleus message, so the write-back
                // below runs only after a successful update.
                if (eReturnCode == NucleusEnumerators.ReturnCode_Nucleus.Success)
                {
                    iRetVal = CEnum.ReturnCodes.Success;
                }
                else
                {
                    iRetVal = CEnum.ReturnCodes.Error;
                    throw new Exception(sMess);
                }
                // STATUS is added only when it is absent, so a table already returned by
                // GetLcsRevSeriesofProject can be passed back in.
                if (!oDsLcs.Tables[0].Columns.Contains("STATUS"))
                    oDsLcs.Tables[0].Columns.Add("STATUS", typeof(String));
                // The new ORD_LCS_ID is read from row 0 of the ADD_LCS table in the dataset that
                // UpdateProject returned by reference, and copied into the caller's row.
                oDsLcs.Tables[0].Rows[0]["ORD_LCS_ID"] = oDsOrderUpdate.Tables["ADD_LCS"].Rows[0]["ORD_LCS_ID"];
                // This is the same STATUS_TYPE mapping as GetLcsRevSeriesofProject, written as
                // three separate checks. A value outside 0 to 2 leaves STATUS as it was.
                if (Convert.ToInt32(oDsLcs.Tables[0].Rows[0]["STATUS_TYPE"].ToString()) == 0)
                {
                    oDsLcs.Tables[0].Rows[0]["STATUS"] = "Work In Progress";
                }
                if (Convert.ToInt32(oDsLcs.Tables[0].Rows[0]["STATUS_TYPE"].ToString()) == 1)
                {
                    oDsLcs.Tables[0].Rows[0]["STATUS"] = "Released";
                }
                if (Convert.ToInt32(oDsLcs.Tables[0].Rows[0]["STATUS_TYPE"].ToString()) == 2)
                {
                    oDsLcs.Tables[0].Rows[0]["STATUS"] = "Final Released";
                }
                // AcceptChanges commits the written-back values so the caller's row shows no
                // pending edits.
                oDsLcs.AcceptChanges();

            }
            catch (Exception ex)
            {
                sErr = ex.Message;
            }

            return iRetVal;
        }

        /// <summary>
        /// Update LCS.
        /// </summary>
        /// <param name="iProjectId"></param>
        /// <param name="iId"></param>
        /// <param name="iRevId"></param>
        /// <param name="iEffort"></param>
        /// <param name="sStatusCode"></param>
        /// <param name="sLCSDesc"></param>
        /// <param name="sTransTypeCode"></param>
        /// <param name="sErr"></param>
        /// <returns></returns>
        public CEnum.ReturnCodes UpdateLCSRevSeries(int iProjectId, int iId, int iRevId, int iEffort, string sStatusCode, string sLCSDesc, string sTransTypeCode, ref string sErr)
        {
            // Sends one UPDATE_LCS row built from the arguments for order iProjectId. Unlike
            // AddLCSRevSeriesToProject, an empty description or transaction type is sent as an
            // empty string, not as DBNull.
            CEnum.ReturnCodes iRetVal = CEnum.ReturnCodes.Error;
            string[] sInSql = new string[1];
            string[] sOuts = new string[1];

            Nucleus_GateWay.cProject oProject = null;
            NucleusEnumerators.ReturnCode_Nucleus eReturnCode = NucleusEnumerators.ReturnCode_Nucleus.Failure;
            DataSet oDsOrderUpdate = null;
            DataRow oDr = null;
            int[] iRetValue = new int[1] { 15 };
            string sMess = string.Empty;

            try
            {
                oProject = new Nucleus_GateWay.cProject(ref CAccessGateway.moTools);
                // Obtain the project schema using array for project parts required
                if (oProject.GetSchemaUpdateProject(ref oDsOrderUpdate, iRetValue, ref sMess) !=
                    NucleusEnumerators.ReturnCode_Nucleus.Success)
                {
                    throw new Exception(sMess);
                }

                oDr = null;
                oDr = oDsOrderUpdate.Tables["INPUT_MAIN"].NewRow();
                oDr["PROCESS_ID"] = 1;
                oDr["ORDER_ID"] = iProjectId;
                oDsOrderUpdate.Tables["INPUT_MAIN"].Rows.Add(oDr);
                oDsOrderUpdate.AcceptChanges();

                oDr = oDsOrderUpdate.Tables["UPDATE_LCS"].NewRow();
                oDr["PROCESS_ID"] = 1;
                oDr["STATUS_CODE"] = sStatusCode;

                // A positive iRevId is sent as the revision series; zero or a negative value sends
                // DBNull.
                if (iRevId > 0)
                {
                    oDr["REV_SERIES_ID"] = iRevId;
                }
                else
                {
                    oDr["REV_SERIES_ID"] = DBNull.Value;
                }
                oDr["ESTIMATED_EFFORT"] = iEffort;

                if (sLCSDesc == string.Empty)
                {
                    oDr["STATUS_DESC"] = string.Empty;
                }
                else
                {
                    oDr["STATUS_DESC"] = sLCSDesc;
                }

                // sTransTypeCode must not be null, because reading Length on null throws and the
                // method then returns Error.
                if (sTransTypeCode.Length == 0)
                {
                    oDr["TRANS_TYPE_CODE"] = string.Empty;
                }
                else
                {
                    oDr["TRANS_TYPE_CODE"] = sTransTypeCode;
                }

                // Only exactly 0 sets USE_EXISTING_REV_SERIES to 1. The three cases trace as
                // follows: iRevId 0 gives DBNull and flag 1, iRevId 5 gives 5 and flag 0, and
                // iRevId -1 gives DBNull and flag 0.
                if (iRevId == 0)
                {
                    oDr["USE_EXISTING_REV_SERIES"] = 1;
                }
                else
                {
                    oDr["USE_EXISTING_REV_SERIES"] = 0;
                }
                oDsOrderUpdate.Tables["UPDATE_LCS"].Rows.Add(oDr);
                oDsOrderUpdate.AcceptChanges();

                // Update the project and look at any errors
                eReturnCode = oProject.UpdateProject(ref oDsOrderUpdate, ref sMess);

                // A non-Success result throws its message into sErr. Nothing is copied back from
                // the returned dataset.
                if (eReturnCode == NucleusEnumerators.ReturnCode_Nucleus.Success)
                {
                    iRetVal = CEnum.ReturnCodes.Success;
                }
                else
                {
                    iRetVal = CEnum.ReturnCodes.Error;
                    throw new Exception(sMess);
                }
            }
            catch (Exception ex)
            {
                sErr = ex.Message;
            }
            return iRetVal;
        }


        /// <summary>
        /// Removes Project LCS
        /// </summary>
        /// <param name="iId"></param>
        /// <param name="iProject_id"></param>
        /// <param name="sLcs"></param>
        /// <param name="sErr"></param>
        /// <returns></returns>
        public CEnum.ReturnCodes RemoveProjectLcs(int iId, int iProject_id, string sLcs, ref string sErr)
        {
            // Removes the LCS entry with status code sLcs from order iProject_id by sending a
            // REMOVE_LCS row through the Nucleus update path.
            CEnum.ReturnCodes iRetVal = CEnum.ReturnCodes.Error;
            string[] sInSql = new string[4];
            string[] sOuts = new string[4];
            iRetVal = CEnum.ReturnCodes.Error;

            Nucleus_GateWay.cProject oProject = null;
            NucleusEnumerators.ReturnCode_Nucleus eReturnCode = NucleusEnumerators.ReturnCode_Nucleus.Failure;
            DataSet oDsOrderUpdate = null;
            DataRow oDr = null;
            int[] iRetValue = new int[1] { 15 };
            string sMess = string.Empty;

            try
            {
                oProject = new Nucleus_GateWay.cProject(ref CAccessGateway.moTools);
                // Obtain the project schema using array for project parts required
                if (oProject.GetSchemaUpdateProject(ref oDsOrderUpdate, iRetValue, ref sMess) !=
                    NucleusEnumerators.ReturnCode_Nucleus.Success)
                {
                    throw new Exception(sMess);
                }

                oDr = null;
                oDr = oDsOrderUpdate.Tables["INPUT_MAIN"].NewRow();
                oDr["PROCESS_ID"] = 1;
                oDr["ORDER_ID"] = iProject_id;
                oDsOrderUpdate.Tables["INPUT_MAIN"].Rows.Add(oDr);
                oDsOrderUpdate.AcceptChanges();

                oDr = oDsOrderUpdate.Tables["REMOVE_LCS"].NewRow();
                oDr["PROCESS_ID"] = 1;
                oDr["STATUS_CODE"] = sLcs;
                oDsOrderUpdate.Tables["REMOVE_LCS"].Rows.Add(oDr);
                oDsOrderUpdate.AcceptChanges();

                // Update the project and look at any errors
                eReturnCode = oProject.UpdateProject(ref oDsOrderUpdate, ref sMess);

                // Success maps to Success. Any other Nucleus code throws, so sErr holds the
                // message and Error is returned.
                if (eReturnCode == NucleusEnumerators.ReturnCode_Nucleus.Success)
                {
                    iRetVal = CEnum.ReturnCodes.Success;
                }
                else
                {
                    iRetVal = CEnum.ReturnCodes.Error;
                    throw new Exception(sMess);
                }
                return iRetVal;
            }
            catch (Exception ex)
            {
                sErr = ex.Message;
            }

            return iRetVal;
        }



        /// <summary>
        /// Counts ORDER_LCS rows with the given status code, narrowed to one order when iProjId is
        /// not 0. Returns RESULT_DUPLICATE when the count is above zero, Success when it is zero,
        /// Empty when no row comes back, and Error when the query fails. For example, two matching
        /// rows on order 12 give ICOUNT 2 and RESULT_DUPLICATE.
        /// </summary>
        public CEnum.ReturnCodes ValidateDuplication(string sSatusCode, int iRevId, int iProjId, ref string sErr)
        {
            CEnum.ReturnCodes iRetVal = CEnum.ReturnCodes.Error;
            StringBuilder sbStrBuilder = new StringBuilder();
            string[] sInSql = new string[1];
            DataSet oDsChk = new DataSet();

            int iRetcode = 0;
            try
            {
                // The SELECT and its WHERE are built only for a non-empty status code, and the
                // ORDER_ID condition is appended after them, so callers pass a status code.
                if (sSatusCode != string.Empty)
                {
                    sbStrBuilder.Append("*, SELECT COUNT(*) AS ICOUNT FROM ORDER_LCS WHERE");
                    sbStrBuilder.Append(" STATUS_CODE=N'" + CAccessGateway.CompileSQL(sSatusCode) + "'");
                }
                // With iProjId 0 no order filter is added, and the count spans every order.
                if (iProjId != 0)
                {
                    sbStrBuilder.Append(" AND ORDER_ID=" + iProjId);
                }
                sInSql[0] = sbStrBuilder.ToString();
                if (CAccessGateway.GetData(sInSql, ref oDsChk, ref sErr) == CEnum.ReturnCodes.Success)
                {
                    if (oDsChk != null && oDsChk.Tables.Count > 0 && oDsChk.Tables[0].Rows.Count > 0)
                    {
                        iRetcode = Convert.ToInt32(oDsChk.Tables[0].Rows[0]["ICOUNT"].ToString());
                        if (iRetcode > 0)
                        {
                            return CEnum.ReturnCodes.RESULT_DUPLICATE;
                        }
                        else
                        {
                            return CEnum.ReturnCodes.Success;
                        }
                    }
                    else
                    {
                        return CEnum.ReturnCodes.Empty;
                    }
                }
            }
            catch (Exception ex)
            {
                sErr = ex.Message;
            }

            return iRetVal;
        }
        #endregion
        #region" Project UserGroups and Resource methods"
        /// <summary>
        /// Retrieves available resources
        /// </summary>
        /// <param name="iProjId"></param>
        /// <param name="oDsUserGroups"></param>
        /// <param name="sErr"></param>
        /// <returns></returns>
        public CEnum.ReturnCodes GetAvailable_UserGroups(int iProjId, ref DataSet oDsUserGroups, ref string sErr)
        {
            // Lists the distinct user groups attached to a project in ORDER_RES_GROUP, with their
            // descriptions. Success needs only a returned table, so a project with no groups still
            // yields Success with zero rows. A failed query or a null dataset gives Error.
            CEnum.ReturnCodes enRetVal = CEnum.ReturnCodes.Error;
            CEnum.ReturnCodes enRetSucVal = CEnum.ReturnCodes.Error;
            string[] sSqlInput = new string[1];
            try
            {
                //using stauts for tracking fields
                sSqlInput[0] = "*,"
                         + "SELECT DISTINCT ORDER_RES_GROUP.USER_GROUP_ID,"
                         + "  USER_GROUP_MSTR.GROUP_DESC,'O' AS STATUS "
                         + " FROM  USER_GROUP_MSTR INNER JOIN ORDER_RES_GROUP "
                         + " ON USER_GROUP_MSTR.GROUP_CODE = ORDER_RES_GROUP.USER_GROUP_ID "
                         +" WHERE ORDER_RES_GROUP.ORDER_ID = " + iProjId ;
                // DISTINCT collapses the several ORDER_RES_GROUP rows a group can have on one
                // project, one per login, into one row per group. STATUS is fixed at 'O' on each
                // row.
                enRetVal = CAccessGateway.GetData(sSqlInput, ref oDsUserGroups, ref sErr);
                if (enRetVal == CEnum.ReturnCodes.Success)
                {
                    if (oDsUserGroups != null && oDsUserGroups.Tables.Count>0)
                    {
                        enRetSucVal = CEnum.ReturnCodes.Success;
                    }
                }
                
            }
            catch (Exception ex)
            {
                sErr = ex.Message;
            }
            finally
            {
                sSqlInput = null;
            }
            return enRetSucVal;
        }

       

        /// <summary>
        /// Gets allocation 
        /// </summary>
        /// <param name="iProjId"></param>
        /// <param name="oDsProjectArea"></param>
        /// <param name="sErr"></param>
        /// <returns></returns>
        public CEnum.ReturnCodes GetProjectArea(int iProjId, ref DataSet oDsProjectArea, ref string sErr)
        {
            // Reads the areas of a project from ORDER_AREA. Success, even with no rows, needs only
            // a returned table. The table's primary key is set to ORD_AREA_ID so callers can look
            // up an area with Rows.Find.
            CEnum.ReturnCodes enRetVal = CEnum.ReturnCodes.Error;
            CEnum.ReturnCodes enRetSucVal = CEnum.ReturnCodes.Error;
            string[] sSqlInput = new string[1];
            try
            {
                //using stauts for tracking fields
                sSqlInput[0] = "*,"
                         + "SELECT ORD_AREA_ID,AREA_CODE,AREA_DESCRIPTION, "
                         + " FILTER_TASK_RES_AREA FROM ORDER_AREA WHERE ORDER_ID =" + iProjId;
                enRetSucVal = CAccessGateway.GetData(sSqlInput, ref oDsProjectArea, ref sErr);
                if (enRetSucVal == CEnum.ReturnCodes.Success)
                {
                    if (oDsProjectArea != null && oDsProjectArea.Tables.Count > 0)
                    {
                        // With this primary key, the DataTable also rejects a second row with the
                        // same ORD_AREA_ID added later on the client side.
                        oDsProjectArea.Tables[0].PrimaryKey = new DataColumn[] { oDsProjectArea.Tables[0].Columns["ORD_AREA_ID"] };
                        oDsProjectArea.AcceptChanges();
                        enRetVal = CEnum.ReturnCodes.Success;
                    }

                }
            }
            catch (Exception ex)
            {
                sErr = ex.Message;
            }
            finally
            {
                sSqlInput = null;
            }
            return enRetVal;
        }
        /// <summary>
        /// Gets project resources
        /// </summary>
        /// <param name="iProjId"></param>
        /// <param name="oDsProjectRes"></param>
        /// <param name="sErr"></param>
        /// <returns></returns>
        public CEnum.ReturnCodes GetProjectResources(int iProjId, ref DataSet oDsProjectRes, ref string sErr)
        {
            // Reads every group and login assigned to a project. The LEFT OUTER JOIN keeps
            // ORDER_RES_GROUP rows whose LOGIN_NAME has no USER_MSTR match, with USER_NAME null.
            // The INNER JOIN to USER_GROUP_MSTR drops rows whose group id has no master entry.
            // STATUS 'O' and IS_USER_TYPE_MODIFIED 'N' seed tracking columns for the caller.
            CEnum.ReturnCodes enRetVal = CEnum.ReturnCodes.Error;
            CEnum.ReturnCodes enRetSucVal = CEnum.ReturnCodes.Error;
            string[] sSqlInput = new string[1];
            try
            {
                //using stauts for tracking fields
                sSqlInput[0] = "*,"
                         + "SELECT  ORDER_RES_GROUP.LOGIN_NAME, USER_GROUP_MSTR.GROUP_DESC,"
                         + "ORDER_RES_GROUP.USER_GROUP_ID, USER_MSTR.USER_NAME,'O' AS STATUS,'N' AS IS_USER_TYPE_MODIFIED "
                         + " FROM  ORDER_RES_GROUP  INNER  JOIN  USER_GROUP_MSTR ON "
                         + " ORDER_RES_GROUP.USER_GROUP_ID =  USER_GROUP_MSTR.GROUP_CODE "
                         + " LEFT OUTER JOIN  USER_MSTR ON ORDER_RES_GROUP.LOGIN_NAME = USER_MSTR.LOGIN_NAME  " 
                         + " WHERE  ORDER_RES_GROUP.ORDER_ID =" + iProjId;
                enRetVal = CAccessGateway.GetData(sSqlInput, ref oDsProjectRes, ref sErr);
                if (enRetVal == CEnum.ReturnCodes.Success)
                {
                    if (oDsProjectRes != null && oDsProjectRes.Tables.Count > 0 )
                    {
                        enRetSucVal = CEnum.ReturnCodes.Success;
                    }
                }

            }
            catch (Exception ex)
            {
                sErr = ex.Message;
            }
            finally
            {
                sSqlInput = null;
            }
            return enRetSucVal;
        }
         /// <summary>
         /// Works like GetProjectResources for one area: rows come from ORDER_AREA_RESOURCES for
         /// the order and ORD_AREA_ID, and ISNULL turns a null RESOURCE_TYPE into 0. STATUS starts
         /// at 'O', the value Assign_Area_Resources resets edited rows to. The result carries the
         /// LOGIN_NAME and USER_GROUP_ID columns that method matches on.
         /// </summary>
         public CEnum.ReturnCodes GetAreaResources(int iProjId,int iAreacodeID, ref DataSet oDsAreaRes, ref string sErr)
        {
            CEnum.ReturnCodes enRetVal = CEnum.ReturnCodes.Error;
            CEnum.ReturnCodes enRetSucVal = CEnum.ReturnCodes.Error;
            string[] sSqlInput = new string[1];
            try
            {
                //using stauts for tracking fields
                sSqlInput[0] = "*,"
                         + "SELECT  ORDER_AREA_RESOURCES.LOGIN_NAME, USER_GROUP_MSTR.GROUP_DESC,"
                         + " USER_MSTR.USER_NAME,'O' AS STATUS,ORDER_AREA_RESOURCES.USER_GROUP_ID,"
                         + "ISNULL(ORDER_AREA_RESOURCES.RESOURCE_TYPE,0) AS RESOURCE_TYPE "
                         + " FROM  ORDER_AREA_RESOURCES INNER JOIN "
                         + "  USER_GROUP_MSTR ON ORDER_AREA_RESOURCES.USER_GROUP_ID = "
                         + "USER_GROUP_MSTR.GROUP_CODE "
                         + " LEFT OUTER JOIN  USER_MSTR ON ORDER_AREA_RESOURCES.LOGIN_NAME = "
                         + "USER_MSTR.LOGIN_NAME "
                         + " WHERE  ORDER_AREA_RESOURCES.ORDER_ID =" + iProjId
                         + " AND ORDER_AREA_RESOURCES.ORD_AREA_ID = " + iAreacodeID;
                enRetVal = CAccessGateway.GetData(sSqlInput, ref oDsAreaRes, ref sErr);
                if (enRetVal == CEnum.ReturnCodes.Success)
                {
                    if (oDsAreaRes != null && oDsAreaRes.Tables.Count > 0)
                    {
                        enRetSucVal = CEnum.ReturnCodes.Success;
                    }
                }

            }
            catch (Exception ex)
            {
                sErr = ex.Message;
            }
            finally
            {
                sSqlInput = null;
            }
            return enRetSucVal;
        }
        /// <summary>
        /// Inserts one area for a project from row 0 of oDsProjectArea.Tables[0] and writes the new
        /// ORD_AREA_ID back into that row. It checks, in order, that a row exists, that AREA_CODE
        /// and AREA_DESCRIPTION are non-empty, that the code is not already used in this order, and
        /// that GetNextID returned a positive id. Each failed check sets a message in sErr and
        /// returns Error.
        /// </summary>
        public CEnum.ReturnCodes AddProject_Area(int iProjectID, ref DataSet oDsProjectArea, ref string sErr)
        {
            CEnum.ReturnCodes enRetVal = CEnum.ReturnCodes.Error;
            CEnum.ReturnCodes enRetSucVal = CEnum.ReturnCodes.Error;
            string[] sSqlInput = new string[1];
            string[] sSqlOutput = new string[1];
            int iProj_Area_Id = 0;
            DataSet DsUnique = new DataSet();
            try
            {
                if (oDsProjectArea!=null && oDsProjectArea.Tables.Count > 0 && oDsProjectArea.Tables[0].Rows.Count > 0)
                {
                    // ToString turns DBNull into an empty string, so a null code is rejected the
                    // same way as an empty one.
                    if (oDsProjectArea.Tables[0].Rows[0]["AREA_CODE"].ToString() == string.Empty)
                    {
                        sErr = WMsg.MsgManager.GetMessage("M_5386");
                        return enRetSucVal;
                    }
                    if (oDsProjectArea.Tables[0].Rows[0]["AREA_DESCRIPTION"].ToString()== string.Empty)
                    {
                        sErr = WMsg.MsgManager.GetMessage("M_5387");
                        return enRetSucVal;
                    }
                    // Area codes only need to be unique within an order; the same code on another
                    // order does not count.
                    sSqlInput[0] = " *,SELECT COUNT(*) CNT FROM ORDER_AREA WHERE"
                                   + " ORDER_ID=" + iProjectID + " AND AREA_CODE=N'"
                                   + CAccessGateway.CompileSQL(oDsProjectArea.Tables[0].Rows[0]["AREA_CODE"].ToString()) + "' ";
                    enRetVal = CAccessGateway.GetData(sSqlInput, ref DsUnique, ref sErr);
                    // Only a count above zero blocks the insert. If the count query itself does
                    // not return Success, the method goes on to allocate an id.
                    if (enRetVal == CEnum.ReturnCodes.Success)
                    {
                        int iUniqueCount = 0;
                        if (DsUnique != null && DsUnique.Tables.Count > 0 && DsUnique.Tables[0].Rows.Count>0)
                        {
                            int.TryParse(DsUnique.Tables[0].Rows[0]["CNT"].ToString(), out iUniqueCount);
                            if (iUniqueCount > 0)
                            {
                                sErr = WMsg.MsgManager.GetMessage("M_5385");
                                return enRetSucVal;
                            }
                        }
                    }
                    // The next area id is drawn from the PROJ_NEXT_AREACODE_ID entry in
                    // CONFIG_PROJ. A non-Success result, or an id of 0 or less, stops the method
                    // before any insert.
                    enRetVal = CAccessGateway.GetNextID("PROJ_NEXT_AREACODE_ID",
                    "CONFIG_PROJ", ref iProj_Area_Id, ref sErr);
                   
                    if (enRetVal == CEnum.ReturnCodes.Success && iProj_Area_Id > 0)
                    {
                        sSqlInput[0] = " INSERT INTO ORDER_AREA(ORD_AREA_ID, ORDER_ID, AREA_CODE, AREA_DESCRIPTION)" 
                                       + " VALUES (" + iProj_Area_Id + "," + iProjectID + ",N'" 
                                       + CAccessGateway.CompileSQL(oDsProjectArea.Tables[0].Rows[0]["AREA_CODE"].ToString()) + "',N'"
                                       + CAccessGateway.CompileSQL(oDsProjectArea.Tables[0].Rows[0]["AREA_DESCRIPTION"].ToString()) + "')";
                        enRetVal = CAccessGateway.ExecuteSQL(sSqlInput, ref sSqlOutput, ref sErr);
                        if (enRetVal == CEnum.ReturnCodes.Success)
                        {
                            // Writing the id back and committing it leaves the caller's table
                            // holding the saved row under its database key, the same column
                            // GetProjectArea uses as primary key.
                            oDsProjectArea.Tables[0].Rows[0]["ORD_AREA_ID"] = iProj_Area_Id;
                            oDsProjectArea.Tables[0].AcceptChanges();
                            enRetSucVal = CEnum.ReturnCodes.Success;
                        }
                    }
                    else
                    {
                        sErr = WMsg.MsgManager.GetMessage("M_5954");
                    }
                }
                else
                {
                    sErr = WMsg.MsgManager.GetMessage("M_5576");
                }
            }
            catch (Exception ex)
            {
                sErr = ex.Message;
            }
            finally
            {
                sSqlInput = null;
                sSqlOutput = null;
            }
            return enRetSucVal;
        }
        /// <summary>
        /// Changes the code and description of one existing area, taken from row 0 of
        /// oDsProjectArea.Tables[0], whose ORD_AREA_ID must be an integer. The checks and messages
        /// mirror AddProject_Area, and Success follows only a successful UPDATE.
        /// </summary>
        public CEnum.ReturnCodes UpdateProject_Area(int iProjectID, DataSet oDsProjectArea, ref string sErr)
        {
            CEnum.ReturnCodes enRetVal = CEnum.ReturnCodes.Error;
            CEnum.ReturnCodes enRetSucVal = CEnum.ReturnCodes.Error;
            string[] sSqlInput = new string[1];
            string[] sSqlOutput = new string[1];
           
            DataSet DsUnique = new DataSet();
            try
            {
                if (oDsProjectArea != null && oDsProjectArea.Tables.Count > 0 && oDsProjectArea.Tables[0].Rows.Count > 0)
                {
                    // Equals compares the stored object with "", so only an actual empty string is
                    // rejected here. A DBNull value is not equal to "" and passes on.
                    if (oDsProjectArea.Tables[0].Rows[0]["AREA_CODE"].Equals(""))
                    {
                        sErr = WMsg.MsgManager.GetMessage("M_5386"); 
                        return enRetSucVal;
                    }
                    if (oDsProjectArea.Tables[0].Rows[0]["AREA_DESCRIPTION"].Equals(""))
                    {
                        sErr = WMsg.MsgManager.GetMessage("M_5387");
                        return enRetSucVal;
                    }
                    // The duplicate count leaves out the area being edited, so saving an area with
                    // its own unchanged code is allowed. For example, area 5 keeping code A counts
                    // only other rows with code A and gets 0.
                    sSqlInput[0] = " *,SELECT COUNT(*) CNT FROM ORDER_AREA WHERE"
                                   + " ORDER_ID=" + iProjectID + " AND AREA_CODE=N'"
                                   + CAccessGateway.CompileSQL(oDsProjectArea.Tables[0].Rows[0]["AREA_CODE"].ToString()) 
                                   + "' AND ORD_AREA_ID <>" + Convert.ToInt32(oDsProjectArea.Tables[0].Rows[0]["ORD_AREA_ID"].ToString());
                    enRetVal = CAccessGateway.GetData(sSqlInput, ref DsUnique, ref sErr);
                    if (enRetVal == CEnum.ReturnCodes.Success)
                    {
                        int iUniqueCount = 0;
                        if (DsUnique != null && DsUnique.Tables.Count > 0 && DsUnique.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(DsUnique.Tables[0].Rows[0]["CNT"].ToString(), out iUniqueCount);
                            if (iUniqueCount > 0)
                            {
                                sErr = WMsg.MsgManager.GetMessage("M_5385"); 
                                return enRetSucVal;
                            }
                        } 
                    }
                    // The WHERE matches on both ORD_AREA_ID and ORDER_ID, so an id belonging to
                    // another order matches nothing.
                    sSqlInput[0] = " UPDATE ORDER_AREA SET AREA_CODE ="
                                   + "N'"+ CAccessGateway.CompileSQL(oDsProjectArea.Tables[0].Rows[0]["AREA_CODE"].ToString()) 
                                   + "',AREA_DESCRIPTION =N'"
                                   + CAccessGateway.CompileSQL(oDsProjectArea.Tables[0].Rows[0]["AREA_DESCRIPTION"].ToString()) 
                                   + "' WHERE ORD_AREA_ID ="
                                   + Convert.ToInt32(oDsProjectArea.Tables[0].Rows[0]["ORD_AREA_ID"].ToString()) 
                                   + " AND ORDER_ID=" + iProjectID;
                    enRetVal = CAccessGateway.ExecuteSQL(sSqlInput, ref sSqlOutput, ref sErr);
                    if (enRetVal == CEnum.ReturnCodes.Success)
                    {
                        enRetSucVal = CEnum.ReturnCodes.Success;
                    }
                }
                else
                {
                    sErr = WMsg.MsgManager.GetMessage("M_5576");
                }
            }
            catch (Exception ex)
            {
                sErr = ex.Message;
            }
            finally
            {
                sSqlInput = null;
                sSqlOutput = null;
                DsUnique = null;
            }
            return enRetSucVal;
        }
        /// <summary>
        /// Applies the edits in oDsSelected_Res to one area's resources. Rows with STATUS 'D' are
        /// deleted, and rows with STATUS 'U' are inserted unless oDsAlreadyAssigned_Res already has
        /// that login and group. The area's FILTER_TASK_RES_AREA is then set to iFilterStatus and
        /// the 'U' rows are marked 'O'. Each step is its own ExecuteSQL call, so a later Error
        /// return comes after earlier batches were already sent.
        /// </summary>
        public CEnum.ReturnCodes Assign_Area_Resources(int iProjectID, int iAreaCode,
                                                       DataSet oDsSelected_Res,
                                                       DataSet oDsAlreadyAssigned_Res,
                                                       int iFilterStatus,
                                                       ref string rsErr)
        {
            CEnum.ReturnCodes enRetVal = CEnum.ReturnCodes.Error;
            CEnum.ReturnCodes enRetSucVal = CEnum.ReturnCodes.Error;
            string[] sSqlInput = null;
            string[] sSqlOutput = null; 
            string sDate = string.Empty;
            DataRow[] foundRows;
            ArrayList alSQL = new ArrayList();
            string sSql = string.Empty;
             
            try
            {
                // A GetDate result of Error stops the method before any statement is built; any
                // other result lets it continue.
                if (CAccessGateway.GetDate(ref sDate, ref rsErr) == CEnum.ReturnCodes.Error)
                {
                    return CEnum.ReturnCodes.Error;
                }
                //Delete records if status is 'D'
                foundRows = oDsSelected_Res.Tables[0].Select("STATUS='D'"); //Deleted
                // Each deleted row is matched on order, area, group and login together, so
                // removing a login from one group keeps its other group assignments in the area.
                if (foundRows.Length != 0)
                {
                    foreach (DataRow dr in foundRows)
                    {
                        sSql = " DELETE FROM ORDER_AREA_RESOURCES WHERE ORDER_ID="
                            + iProjectID + " AND  ORD_AREA_ID=" + iAreaCode
                            + " AND USER_GROUP_ID =" + Convert.ToInt32(dr["USER_GROUP_ID"].ToString())
                            + " AND LOGIN_NAME=N'" + CAccessGateway.CompileSQL(dr["LOGIN_NAME"].ToString()) + "'";
                        alSQL.Add(sSql);
                    }

                    // All deletes go in one array in a single ExecuteSQL call, and only an Error
                    // result stops the method.
                    if (alSQL.Count > 0)
                    {
                        sSqlInput = new string[alSQL.Count];
                        sSqlOutput = new string[alSQL.Count];
                        alSQL.CopyTo(sSqlInput);
                        if (CAccessGateway.ExecuteSQL(sSqlInput, ref sSqlOutput, ref rsErr) == CEnum.ReturnCodes.Error)
                        {
                            return CEnum.ReturnCodes.Error;
                        }
                    }
                }
                // The list is cleared so the delete statements are not sent again with the
                // inserts.
                alSQL.Clear();
                //Insert records if status is 'U'
                foundRows = oDsSelected_Res.Tables[0].Select("STATUS='U'"); //Updated
                if (foundRows.Length !=0)
                {
                    foreach (DataRow dr in foundRows)
                    {
                        // Skip the insert if the same group and login is already assigned
                        DataRow[] sFoundRows = oDsAlreadyAssigned_Res.Tables[0].Select("LOGIN_NAME='" + dr["LOGIN_NAME"].ToString().Replace("'", "''") + "' AND USER_GROUP_ID =" + Convert.ToInt32(dr["USER_GROUP_ID"].ToString()));

                        // Doubling single quotes in the Select filter above keeps a login that
                        // contains an apostrophe inside the string literal of the DataTable
                        // expression. A match means the pair is already assigned, so no INSERT is
                        // built. For example, 'U' rows for login A group 4 and login B group 4,
                        // with B in group 4 already assigned, yield one INSERT, for A.
                        if (sFoundRows.Length == 0)
                        {
                            sSql = "INSERT INTO ORDER_AREA_RESOURCES(ORD_AREA_ID, ORDER_ID, USER_GROUP_ID,LOGIN_NAME)"
                                   + " VALUES (" + iAreaCode + ","
                                   + iProjectID + "," + Convert.ToInt32(dr["USER_GROUP_ID"].ToString())
                                   + ",N'" + CAccessGateway.CompileSQL(dr["LOGIN_NAME"].ToString()) + "')";
                            alSQL.Add(sSql);
                        }
                    }
                    if (alSQL.Count > 0)
                    {
                        sSqlInput = new string[alSQL.Count];
                        sSqlOutput = new string[alSQL.Count];
                        alSQL.CopyTo(sSqlInput);
                        if (CAccessGateway.ExecuteSQL(sSqlInput, ref sSqlOutput, ref rsErr) == CEnum.ReturnCodes.Error)
                        {
                            return CEnum.ReturnCodes.Error;
                        }
                    }
                }
                // The filter flag is written even when no resource changed, so a change to
                // iFilterStatus alone is also saved.
                sSqlInput = new string[1];
                sSqlOutput = new string[1];
                sSqlInput[0] = "UPDATE ORDER_AREA SET FILTER_TASK_RES_AREA = "
                    + iFilterStatus + " where ORDER_ID = " + iProjectID + "  AND ORD_AREA_ID =" + iAreaCode;
                if (CAccessGateway.ExecuteSQL(sSqlInput, ref sSqlOutput, ref rsErr) == CEnum.ReturnCodes.Error)
                {
                    return CEnum.ReturnCodes.Error;
                }
                //Set the present status to 'O' i.e Original
                foundRows = oDsSelected_Res.Tables[0].Select("STATUS='U'"); //Updated
                // Resetting 'U' to 'O' happens only after all statements returned without Error,
                // so an early Error return leaves the rows still marked 'U'. Rows marked 'D' keep
                // their status.
                if (foundRows.Length != 0)
                {
                    foreach (DataRow dr in foundRows)
                    {
                        dr["STATUS"] = "O";
                    }
                }
                // AcceptChanges commits the status changes, so the caller's dataset has no pending
                // edits after a successful save.
                oDsSelected_Res.AcceptChanges();
                enRetVal = CEnum.ReturnCodes.Success;
            }
            catch (Exception ex)
            {
                rsErr = ex.Message;
            }
            // Success is returned only when every step above got past its Error check without an
            // exception.
            return enRetVal;
        } 
        #endregion
    }
}
