/*
 * Builds and applies project updates grouped by PROCESS_ID. GetSchemaUpdateProject creates
 * INPUT_MAIN and the tables of each requested part, and the caller fills in their rows.
 * UpdateProject checks each process against the project's current rows and queues statements only
 * for processes with no refused row. It runs all queued statements in one call and hands back a
 * rebuilt DataSet that also holds COMMON_ERRORS. GetProjectDetails reads one project's life-cycle
 * statuses and revision series, naming each result table after the part asked for.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Shared;
using WBizLogics;

namespace Nucleus_GateWay
{
    /// <summary>
    /// The project gateway. A project update is a DataSet of input tables (GetSchemaUpdateProject):
    /// INPUT_MAIN names the project of each process (PROCESS_ID, ORDER_ID), the part tables hold
    /// the changes of that process. UpdateProject applies them to ORDER_RES_DISCIPLINE and
    /// ORDER_LCS in one transaction, through CAccessGateway.
    /// </summary>
    public class cProject
    {
        /// <summary>
        /// These are the part numbers a caller passes in viParts. 4 asks for the two discipline
        /// tables and 15 for the three life-cycle status tables; any other value fails the schema
        /// call.
        /// </summary>
        private const int PartDisciplines = 4;
        private const int PartLcs = 15;
        /// <summary>
        /// UpdateProject visits the part tables in this order, so within a process the statements
        /// are queued as discipline adds, discipline removes, then LCS add, update and remove. The
        /// _LCS suffix and the ADD_ prefix decide the checks made on each row.
        /// </summary>
        private static readonly string[] msPartTables =
            { "ADD_USER_DISCIPLINE", "REMOVE_USER_DISCIPLINE", "ADD_LCS", "UPDATE_LCS", "REMOVE_LCS" };

        private Tools moTools;

        public cProject(ref Tools roTools)
        {
            moTools = roTools;
        }

        /// <summary>The empty input tables of INPUT_MAIN and the requested parts (4 disciplines, 15 life-cycle statuses).</summary>
        public NucleusEnumerators.ReturnCode_Nucleus GetSchemaUpdateProject(ref DataSet roDs, int[] viParts, ref string rsMess)
        {
            roDs = new DataSet("UPDATE_PROJECT");
            // AddTable puts PROCESS_ID first in every table, so INPUT_MAIN is PROCESS_ID,
            // ORDER_ID.
            AddTable(roDs, "INPUT_MAIN", "ORDER_ID", typeof(int));
            // Asking for the same part twice makes Tables.Add throw a DuplicateNameException. An
            // empty viParts gives INPUT_MAIN alone.
            foreach (int iPart in viParts)
            {
                if (iPart == PartDisciplines)
                {
                    AddTable(roDs, "ADD_USER_DISCIPLINE", "LOGIN_NAME", typeof(string), "DISCIPLINE_CODE", typeof(string));
                    AddTable(roDs, "REMOVE_USER_DISCIPLINE", "LOGIN_NAME", typeof(string), "DISCIPLINE_CODE", typeof(string));
                }
                else if (iPart == PartLcs)
                {
                    // These name/type pairs are shared by ADD_LCS and UPDATE_LCS. Only ADD_LCS
                    // gets ORD_LCS_ID, which UpdateProject fills with the new id.
                    object[] aoLcs = { "STATUS_CODE", typeof(string), "REV_SERIES_ID", typeof(int), "ESTIMATED_EFFORT", typeof(int),
                        "STATUS_DESC", typeof(string), "TRANS_TYPE_CODE", typeof(string), "USE_EXISTING_REV_SERIES", typeof(int) };
                    AddTable(roDs, "ADD_LCS", aoLcs).Columns.Add("ORD_LCS_ID", typeof(int));
                    AddTable(roDs, "UPDATE_LCS", aoLcs);
                    AddTable(roDs, "REMOVE_LCS", "STATUS_CODE", typeof(string));
                }
                else
                {
                    // Tables already added stay in roDs. For example, viParts {4, 7} returns
                    // Failure with INPUT_MAIN and both discipline tables in place.
                    rsMess = "Unknown project part " + iPart + ".";
                    return NucleusEnumerators.ReturnCode_Nucleus.Failure;
                }
            }
            return NucleusEnumerators.ReturnCode_Nucleus.Success;
        }

        /// <summary>
        /// voColumns alternates column name and Type, so its count must be even. For example,
        /// ("STATUS_CODE", typeof(string)) adds one column after PROCESS_ID.
        /// </summary>
        private static DataTable AddTable(DataSet roDs, string vsName, params object[] voColumns)
        {
            DataTable oTable = roDs.Tables.Add(vsName);
            oTable.Columns.Add("PROCESS_ID", typeof(int));
            for (int i = 0; i < voColumns.Length; i += 2)
                oTable.Columns.Add((string)voColumns[i], (Type)voColumns[i + 1]);
            return oTable;
        }

        /// <summary>
        /// Applies each process of INPUT_MAIN. A process with a refused row (unknown project, a
        /// discipline or status already there on add, or missing on update/remove) is left out
        /// whole and its errors listed. roDs comes back as Tables[0] INPUT_MAIN (refused processes too),
        /// Tables[1] COMMON_ERRORS (PROCESS_ID, TABLE_NAME, ERROR_DESC), then the part tables (ADD_LCS
        /// with ORD_LCS_ID). Success when all were applied, NoData when some were refused (rsMess
        /// lists why), Failure when the database failed.
        /// </summary>
        public NucleusEnumerators.ReturnCode_Nucleus UpdateProject(ref DataSet roDs, ref string rsMess)
        {
            // Any exception lands in the catch below and returns Failure with its message,
            // including a PROCESS_ID or ORDER_ID that does not convert to int.
            try
            {
                // The errors of all processes collect in this one table. Its row count before and
                // after a process's checks shows whether that process was refused.
                DataTable oErrors = new DataTable("COMMON_ERRORS");
                oErrors.Columns.Add("PROCESS_ID", typeof(int));
                oErrors.Columns.Add("TABLE_NAME", typeof(string));
                oErrors.Columns.Add("ERROR_DESC", typeof(string));
                // The two lists stay in step, one parameter array per statement. They are sent
                // only after every process has been checked.
                List<string> oSql = new List<string>();
                List<SqlParameter[]> oValues = new List<SqlParameter[]>();

                foreach (DataRow oMain in roDs.Tables["INPUT_MAIN"].Rows)
                {
                    int iProcess = Convert.ToInt32(oMain["PROCESS_ID"]);
                    int iOrder = Convert.ToInt32(oMain["ORDER_ID"]);
                    DataSet oNow = null;
                    // One batch reads whether the project exists, its current discipline
                    // assignments and its status codes. A failed read returns Failure at once, so
                    // none of the statements queued for earlier processes are written.
                    if (CAccessGateway.GetData(new[] {
                            "*,SELECT ORDER_ID FROM ORDER_MASTER WHERE ORDER_ID=@ORDER_ID",
                            "*,SELECT LOGIN_NAME, DISCIPLINE_CODE FROM ORDER_RES_DISCIPLINE WHERE ORDER_ID=@ORDER_ID",
                            "*,SELECT STATUS_CODE FROM ORDER_LCS WHERE ORDER_ID=@ORDER_ID" }, new[] { new SqlParameter("@ORDER_ID", iOrder) }, ref oNow, ref rsMess) != CEnum.ReturnCodes.Success)
                        return NucleusEnumerators.ReturnCode_Nucleus.Failure;

                    // The count is kept so that the test at 715 counts only this process's new
                    // errors.
                    int iErrors = oErrors.Rows.Count;
                    // An unknown project records M_6063, but its part rows are still checked so
                    // that all its errors are listed. With no project both sets are empty, so
                    // every update or remove row is refused too.
                    if (oNow.Tables[0].Rows.Count == 0)
                        oErrors.Rows.Add(iProcess, "INPUT_MAIN", WMsg.MsgManager.GetMessage("M_6063"));
                    // Each key joins a row's trimmed values in the query's column order, with case
                    // ignored. This matches the column order Key is given at 707.
                    HashSet<string> oDisciplines = Keys(oNow.Tables[1]), oStatuses = Keys(oNow.Tables[2]);
                    List<DataRow> oRows = new List<DataRow>();
                    // Tables missing from roDs are skipped, so a DataSet built for part 15 alone
                    // never reads the discipline tables.
                    foreach (string sTable in msPartTables)
                    {
                        if (!roDs.Tables.Contains(sTable))
                            continue;
                        foreach (DataRow oRow in roDs.Tables[sTable].Rows)
                        {
                            if (Convert.ToInt32(oRow["PROCESS_ID"]) != iProcess)
                                continue;
                            oRows.Add(oRow);
                            bool bLcs = sTable.EndsWith("_LCS");
                            bool bThere = bLcs ? oStatuses.Contains(Key(oRow, "STATUS_CODE"))
                                               : oDisciplines.Contains(Key(oRow, "LOGIN_NAME", "DISCIPLINE_CODE"));
                            // A row is refused when its presence agrees with the ADD_ prefix. For
                            // example, REMOVE_LCS with a STATUS_CODE not in ORDER_LCS gives bThere
                            // false and StartsWith false; the two are equal, so it is refused as
                            // "is not on the project."
                            if (bThere == sTable.StartsWith("ADD_"))
                                oErrors.Rows.Add(iProcess, sTable, (bLcs ? "Life-cycle status " + oRow["STATUS_CODE"]
                                    : "Discipline " + oRow["DISCIPLINE_CODE"] + " of " + oRow["LOGIN_NAME"])
                                    + (bThere ? " is already on the project." : " is not on the project."));
                        }
                    }
                    // Any new error skips the whole process, and none of its rows are queued.
                    if (oErrors.Rows.Count > iErrors)
                        continue;

                    foreach (DataRow oRow in oRows)
                    {
                        string sTable = oRow.Table.TableName;
                        // The WHERE clause picks the target row by ORDER_ID and the key columns.
                        // The parameters come from Values, which names one after each column.
                        string sWhere = " WHERE ORDER_ID=@ORDER_ID" + (sTable.EndsWith("_LCS")
                            ? " AND STATUS_CODE=@STATUS_CODE"
                            : " AND LOGIN_NAME=@LOGIN_NAME AND DISCIPLINE_CODE=@DISCIPLINE_CODE");
                        // The final branch handles ADD_LCS. For UPDATE_LCS,
                        // USE_EXISTING_REV_SERIES = 1 sets REV_SERIES_ID to itself so it stays,
                        // and any other value writes @REV_SERIES_ID. ESTIMATED_EFFORT, STATUS_DESC
                        // and TRANS_TYPE_CODE are always set from the row.
                        if (sTable == "ADD_USER_DISCIPLINE")
                            oSql.Add("INSERT INTO ORDER_RES_DISCIPLINE (ORDER_ID, LOGIN_NAME, DISCIPLINE_CODE) VALUES (@ORDER_ID, @LOGIN_NAME, @DISCIPLINE_CODE)");
                        else if (sTable == "REMOVE_USER_DISCIPLINE")
                            oSql.Add("DELETE FROM ORDER_RES_DISCIPLINE" + sWhere);
                        else if (sTable == "REMOVE_LCS")
                            oSql.Add("DELETE FROM ORDER_LCS" + sWhere);
                        else if (sTable == "UPDATE_LCS")
                            oSql.Add("UPDATE ORDER_LCS SET REV_SERIES_ID="
                                + (Convert.ToInt32(oRow["USE_EXISTING_REV_SERIES"]) == 1 ? "REV_SERIES_ID" : "@REV_SERIES_ID")
                                + ", ESTIMATED_EFFORT=@ESTIMATED_EFFORT, STATUS_DESC=@STATUS_DESC, TRANS_TYPE_CODE=@TRANS_TYPE_CODE" + sWhere);
                        else
                        {
                            int iId = 0;
                            // One id is taken for each ADD_LCS row as it is queued, before the
                            // batch runs.
                            if (CAccessGateway.GetNextID("PROJ_NEXT_LCS_ID", "CONFIG_PROJ", ref iId, ref rsMess) != CEnum.ReturnCodes.Success)
                                return NucleusEnumerators.ReturnCode_Nucleus.Failure;
                            // Storing the id in the row lets Values pass it as @ORD_LCS_ID and
                            // lets the caller read it in the returned ADD_LCS.
                            oRow["ORD_LCS_ID"] = iId;
                            oSql.Add("INSERT INTO ORDER_LCS (ORD_LCS_ID, ORDER_ID, STATUS_CODE, REV_SERIES_ID, ESTIMATED_EFFORT, STATUS_DESC, TRANS_TYPE_CODE)"
                                + " VALUES (@ORD_LCS_ID, @ORDER_ID, @STATUS_CODE, @REV_SERIES_ID, @ESTIMATED_EFFORT, @STATUS_DESC, @TRANS_TYPE_CODE)");
                        }
                        // @ORDER_ID comes from INPUT_MAIN, not from the part row.
                        oValues.Add(Values(oRow, iOrder));
                    }
                }

                string[] asStatus = new string[1];
                // Nothing runs when every process was refused or there were no part rows. A
                // failure here returns Failure with roDs not rebuilt, although the ADD_LCS rows
                // already hold their new ORD_LCS_ID.
                if (oSql.Count > 0 && CAccessGateway.ExecuteSQL(oSql.ToArray(), oValues.ToArray(), ref asStatus, ref rsMess) != CEnum.ReturnCodes.Success)
                    return NucleusEnumerators.ReturnCode_Nucleus.Failure;

                // The DataSet is rebuilt so that COMMON_ERRORS sits at index 1, between INPUT_MAIN
                // and the part tables. Copies are used because a DataTable can belong to only one
                // DataSet.
                DataSet oOut = new DataSet(roDs.DataSetName);
                oOut.Tables.Add(roDs.Tables["INPUT_MAIN"].Copy());
                oOut.Tables.Add(oErrors);
                foreach (DataTable oTable in roDs.Tables)
                    if (oTable.TableName != "INPUT_MAIN")
                        oOut.Tables.Add(oTable.Copy());
                // AcceptChanges marks every row unchanged, including the ORD_LCS_ID values written
                // above.
                oOut.AcceptChanges();
                roDs = oOut;

                if (oErrors.Rows.Count == 0)
                    return NucleusEnumerators.ReturnCode_Nucleus.Success;
                // rsMess gets one line per refused row, for example two lines for two refused
                // rows. NoData still means the processes that passed were written.
                rsMess = string.Join(Environment.NewLine, oErrors.AsEnumerable().Select(r => r["ERROR_DESC"].ToString()));
                return NucleusEnumerators.ReturnCode_Nucleus.NoData;
            }
            catch (Exception ex)
            {
                rsMess = ex.Message;
                return NucleusEnumerators.ReturnCode_Nucleus.Failure;
            }
        }

        private static HashSet<string> Keys(DataTable voTable)
        {
            HashSet<string> oKeys = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (DataRow oRow in voTable.Rows)
                oKeys.Add(string.Join("\u0001", oRow.ItemArray.Select(v => v.ToString().Trim())));
            return oKeys;
        }

        /// <summary>
        /// Builds the key of one input row. It matches Keys only when the columns are named in the
        /// order the query selects them.
        /// </summary>
        private static string Key(DataRow voRow, params string[] vsColumns)
        {
            return string.Join("\u0001", Array.ConvertAll(vsColumns, c => voRow[c].ToString().Trim()));
        }

        /// <summary>The statement values of a part row: @ORDER_ID, and each column's value (text trimmed) named after it.</summary>
        private static SqlParameter[] Values(DataRow voRow, int viOrder)
        {
            // @ORDER_ID comes first, and no part table has an ORDER_ID column, so no parameter
            // name repeats. Strings are trimmed; DBNull is passed as it is.
            List<SqlParameter> oValues = new List<SqlParameter> { new SqlParameter("@ORDER_ID", viOrder) };
            foreach (DataColumn oColumn in voRow.Table.Columns)
                oValues.Add(new SqlParameter("@" + oColumn.ColumnName, voRow[oColumn] is string ? ((string)voRow[oColumn]).Trim() : voRow[oColumn]));
            return oValues.ToArray();
        }

        /// <summary>
        /// Reads the requested parts of a project, one table each in the order asked:
        /// CONFIG_PROJ_LCS (its life-cycle statuses with the STATUS_TYPE of LIFECYCLE_STATUS_MASTER)
        /// and CONFIG_PROJ_REV_SERIES (the revision series those statuses use).
        /// </summary>
        public NucleusEnumerators.ReturnCode_Nucleus GetProjectDetails(int viProjectId, string vsLoginName, ref DataSet roDs,
            List<NucleusEnumerators.Project.ProjectProperties> voParts, ref string rsMess)
        {
            // One query is added per requested part, in the order given. Any part other than
            // eCONFIG_PROJ_LCS reads the revision series.
            List<string> oSql = new List<string>();
            foreach (NucleusEnumerators.Project.ProjectProperties ePart in voParts)
            {
                if (ePart == NucleusEnumerators.Project.ProjectProperties.eCONFIG_PROJ_LCS)
                    oSql.Add("*,SELECT OL.ORD_LCS_ID, OL.ORDER_ID, OL.STATUS_CODE, OL.STATUS_DESC, LSM.STATUS_TYPE,"
                        + " OL.REV_SERIES_ID, OL.ESTIMATED_EFFORT, OL.TRANS_TYPE_CODE FROM ORDER_LCS OL INNER JOIN LIFECYCLE_STATUS_MASTER LSM"
                        + " ON LSM.STATUS_CODE = OL.STATUS_CODE WHERE OL.ORDER_ID = @ORDER_ID ORDER BY OL.ORD_LCS_ID");
                else
                    oSql.Add("*,SELECT REV_SERIES_ID, DESCR FROM REV_SERIES_HDR_MST WHERE REV_SERIES_ID IN"
                        + " (SELECT REV_SERIES_ID FROM ORDER_LCS WHERE ORDER_ID = @ORDER_ID)");
            }
            // All the queries share @ORDER_ID, bound to viProjectId.
            if (CAccessGateway.GetData(oSql.ToArray(), new[] { new SqlParameter("@ORDER_ID", viProjectId) }, ref roDs, ref rsMess) != CEnum.ReturnCodes.Success)
                return NucleusEnumerators.ReturnCode_Nucleus.Failure;
            for (int i = 0; i < voParts.Count; i++)
                roDs.Tables[i].TableName = voParts[i].ToString().Substring(1);
            return NucleusEnumerators.ReturnCode_Nucleus.Success;
        }
    }
}
