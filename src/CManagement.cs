/*
 * Keeps one shared SQL Server connection and command for the whole process and runs queries and
 * statements on it. OpenDatabase reads an encrypted connection string from EPCSysConfig.XML,
 * decrypts it and opens the connection, or only raises a use count when the connection is already
 * open. Every public entry point pairs that with CloseDatabase, which closes the connection only
 * when the count falls back from one. DBTransaction keeps a single real transaction on the shared
 * command with a nesting counter, so a caller can wrap ExecuteSQL and GetData, which begin and
 * commit their own, in a larger unit, as GetNextID does. ExecSQLOutOfTrans reuses the decrypted
 * connection string on a separate connection to read outside that transaction.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Windows.Forms;
using System.Reflection;
using System.Security;

using WMsg;

namespace WBizLogics
{
    public static class CManagement
    {
        /// <summary>
        /// The one command every method runs its SQL through; its Connection is the shared
        /// connection and its Transaction, when set, is the open transaction.
        /// </summary>
        private static SqlCommand moCmd = null;
        /// <summary>
        /// How many OpenDatabase calls are still waiting for their CloseDatabase; the connection is
        /// closed only when this drops from 1 to 0.
        /// </summary>
        private static int miConnectionCount = 0;
        /// <summary>
        /// Nesting depth of DBTransaction Begin calls; only the call that brings it from 1 to 0
        /// commits or rolls back for real.
        /// </summary>
        private static int miDBTransactionCounter = 0;
        /// <summary>
        /// The decrypted connection string from the last real open, kept so ExecSQLOutOfTrans can
        /// open a second connection to the same database.
        /// </summary>
        private static string msConnectString = string.Empty;

        /// <summary>
        /// Returns AlreadyExisting when the shared connection is open and Success after a real
        /// open; both raise miConnectionCount, so callers treat anything but Error as a use to be
        /// undone with CloseDatabase.
        /// </summary>
        private static CEnum.ReturnCodes OpenDatabase(ref string rsErr)
        {
            CEnum.ReturnCodes oRC = CEnum.ReturnCodes.Error;
            SqlConnection oConn = null;
            string soPath =  string.Empty;
            string soCS = string.Empty;
            string soData = string.Empty;
            string soErr = string.Empty;

            try
            {
                // Reuse path: no config read and no new connection, only one more use counted.
                if (CManagement.moCmd != null && CManagement.moCmd.Connection.State == ConnectionState.Open)
                {
                    miConnectionCount++;
                    oRC = CEnum.ReturnCodes.AlreadyExisting;
                }
                else
                {
                    soPath = CManagement.GetAppPath();
                    soPath = Path.GetFullPath(soPath + "\\EPCSysConfig.XML");
                    
                    // The config file is looked for beside the assembly first, then in the parent
                    // directory.
                    if (!File.Exists(soPath))
                    {
                        soPath = CManagement.GetAppPath();
                        soPath = Path.GetFullPath(soPath + "\\..\\EPCSysConfig.XML");
                    }

                    if (CConfigManager.ReadData("OPTIONS", "Native DB Connect String", ref soCS, soPath, ref soErr) == CEnum.ReturnCodes.Success)
                    {
                        // The stored connection string is encrypted and has to be decrypted before
                        // ADO.NET can use it.
                        if (CCryptography.Decrypt_String(soCS, ref soData, ref soErr) == CEnum.ReturnCodes.Success)
                        {
                            CManagement.moCmd = null;
                            oConn = new SqlConnection();
                            oConn.ConnectionString = soData;
                            // Kept before Open, so the string is stored even if the open then
                            // throws.
                            msConnectString = soData;
                            oConn.Open();
                            CManagement.moCmd = oConn.CreateCommand();
                            CManagement.moCmd.Connection = oConn;
                            // Raised only after Open and CreateCommand succeed, so a failed open
                            // leaves the count as it was.
                            miConnectionCount++;
                            oRC = CEnum.ReturnCodes.Success;
                        }
                        else
                        {
                            rsErr = MsgManager.GetMessage("M_5336") + soErr;
                        }
                    }
                    else
                    {
                        rsErr = MsgManager.GetMessage("M_5337") + soErr;
                    }
                }
            }
            catch (Exception oErr)
            {
                // Any exception leaves the return code at Error and no use counted, so the caller
                // must not call CloseDatabase.
                rsErr = MsgManager.GetMessage("M_6035") + oErr.Message;
            }
            return oRC;
        }

        /// <summary>
        /// Undoes one OpenDatabase. With a count of 3 it only lowers it to 2; with 1 it closes the
        /// connection; with 0 it does nothing.
        /// </summary>
        public static void CloseDatabase()
        {
            try
            {
                // The count is reset before closing, so a throw from Rollback or Close (swallowed
                // below) still leaves the count at zero.
                if (miConnectionCount == 1)
                {
                    miConnectionCount = 0;

                    if (moCmd != null && moCmd.Connection.State == ConnectionState.Open)
                    {
                        // A transaction still open at the last close is rolled back, so work not
                        // committed by DBTransaction is lost.
                        if (moCmd.Transaction != null)
                            moCmd.Transaction.Rollback();
                        moCmd.Connection.Close();
                    }
                    moCmd = null;
                }
                else if (miConnectionCount > 1)
                {
                    miConnectionCount--;
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Nested transactions on the shared command: Begin on an open transaction returns
        /// AlreadyExisting and only deepens the counter. Commit and Rollback act for real only at
        /// depth 1; at deeper levels they just lower the counter and return Success. Example:
        /// Begin, Begin (depth 2), Rollback (depth 1), Commit (depth 0) commits everything.
        /// </summary>
        public static CEnum.ReturnCodes DBTransaction(CEnum.DBTransaction iCode, ref string rsErr)
        {
            CEnum.ReturnCodes oRC = CEnum.ReturnCodes.Error;
            CEnum.ReturnCodes oRCMeta = CEnum.ReturnCodes.Error;

            try
            {
                if (iCode == CEnum.DBTransaction.Begin)
                {
                    // A Begin on a closed connection opens it, which raises miConnectionCount;
                    // nothing in DBTransaction lowers it again.
                    if (CManagement.moCmd == null || CManagement.moCmd.Connection.State != ConnectionState.Open)
                    {
                        oRCMeta = OpenDatabase(ref rsErr);
                        if (oRCMeta != CEnum.ReturnCodes.Success)
                            return oRC;
                    }

                    if (moCmd.Transaction != null)
                    {
                        miDBTransactionCounter = miDBTransactionCounter + 1;
                        oRC = CEnum.ReturnCodes.AlreadyExisting;
                    }
                    else
                    {
                        // The transaction is stored on the shared command because SqlCommand needs
                        // its Transaction set to run on a connection that has a pending local
                        // transaction.
                        moCmd.Transaction = moCmd.Connection.BeginTransaction();
                        miDBTransactionCounter = miDBTransactionCounter + 1;
                        oRC = CEnum.ReturnCodes.Success;
                    }
                }
                else if (iCode == CEnum.DBTransaction.Commit)
                {
                    // Commit and Rollback never open the connection; with no open connection or no
                    // transaction they return Error with a message.
                    if (moCmd != null && moCmd.Connection.State == ConnectionState.Open)
                    {
                        if (moCmd.Transaction != null)
                        {
                            // With a transaction present but the counter at 0, neither branch runs
                            // and Error is returned without a message.
                            if (miDBTransactionCounter == 1)
                            {
                                moCmd.Transaction.Commit();
                                moCmd.Transaction = null;
                                miDBTransactionCounter = 0;
                                oRC = CEnum.ReturnCodes.Success;
                            }
                            else if (miDBTransactionCounter > 1)
                            {
                                miDBTransactionCounter--;
                                oRC = CEnum.ReturnCodes.Success;
                            }
                        }
                        else
                        {
                            rsErr = MsgManager.GetMessage("M_6474");
                        }
                    }
                    else
                    {
                        rsErr = MsgManager.GetMessage("M_6473");
                    }
                }
                else if (iCode == CEnum.DBTransaction.Rollback)
                {
                    if (moCmd != null && moCmd.Connection.State == ConnectionState.Open)
                    {
                        if (moCmd.Transaction != null)
                        {
                            // Same depth rule as Commit: an inner Rollback does not undo anything,
                            // it leaves the decision to the outermost caller.
                            if (miDBTransactionCounter == 1)
                            {
                                moCmd.Transaction.Rollback();
                                moCmd.Transaction = null;
                                miDBTransactionCounter = 0;
                                oRC = CEnum.ReturnCodes.Success;
                            }
                            else if (miDBTransactionCounter > 1)
                            {
                                miDBTransactionCounter--;
                                oRC = CEnum.ReturnCodes.Success;
                            }
                        }
                        else
                        {
                            rsErr = MsgManager.GetMessage("M_6474");
                        }
                    }
                    else
                    {
                        rsErr = MsgManager.GetMessage("M_6473");
                    }
                }
            }
            catch (Exception oErr)
            {
                rsErr = MsgManager.GetMessage("M_5665") + oErr.Message;
            }

            return oRC;
        }
        /// <summary>
        /// Each entry is "TableName,SQL" and fills one table of a new DataSet; null or blank
        /// entries are skipped. Returns Success only when no entry failed and at least one ran, so
        /// an array of only blank entries gives Error with rsErr empty.
        /// </summary>
        public static CEnum.ReturnCodes GetData(string[] vsSqls, ref DataSet roDS, ref string rsErr)
        {
            CEnum.ReturnCodes oRC = CEnum.ReturnCodes.Error;

            int i = 0;
            int iLoc = 0;
            int iLength = 0;
            int iError = 0;
            int iPassed = 0;
            string sqlTABLENAME;
            string sqlSTRING;
            int loRowCount = 0;
            CEnum.ReturnCodes loRCConn = CEnum.ReturnCodes.Error;

            try
            {
                iLength = vsSqls.Length;
                SqlDataAdapter oAda = new SqlDataAdapter();
                rsErr = string.Empty;
                // The caller's DataSet is always replaced, never added to; on a failure the tables
                // filled by earlier entries stay in it.
                roDS = null;
                roDS = new DataSet();

                if (iLength > 0)
                {
                    loRCConn = OpenDatabase(ref rsErr);
                    // AlreadyExisting counts as opened too, so the read runs inside any
                    // transaction open on the shared command.
                    if (loRCConn != CEnum.ReturnCodes.Error)
                    {
                        for (i = 0; i < iLength; i++)
                        {
                            if (vsSqls[i] == null)
                            {
                                continue;
                            }
                            if (vsSqls[i].ToString().Trim().Equals(""))
                            {
                                continue;
                            }

                            // The first comma splits name from SQL, so the SQL may contain commas
                            // but the name may not; a comma at position 0 or none at all ends the
                            // loop with M_6332.
                            iLoc = vsSqls[i].IndexOf(",");
                            if (iLoc > 0)
                            {
                                sqlTABLENAME = vsSqls[i].Substring(0, iLoc).ToString().Trim();
                                sqlSTRING = vsSqls[i].Substring(iLoc + 1);

                                try
                                {
                                    moCmd.CommandText = sqlSTRING;
                                    oAda.SelectCommand = moCmd;

                                    if (!(sqlTABLENAME.Equals("*")))
                                    {
                                        // FillSchema loads the source schema, including keys, into
                                        // the named table before Fill, so rows arrive with that
                                        // table's column types and constraints.
                                        oAda.FillSchema(roDS, SchemaType.Source, sqlTABLENAME);
                                        loRowCount = oAda.Fill(roDS, sqlTABLENAME);
                                    }
                                    else
                                    {
                                        // The index is the entry's position in vsSqls, counting
                                        // skipped entries: {null, "*,SELECT 1"} fills TS_Table1.
                                        sqlTABLENAME = "TS_Table" + i.ToString().Trim();
                                        loRowCount = oAda.Fill(roDS, sqlTABLENAME);
                                    }
                                    // The same name used twice makes Fill add the second result's
                                    // rows to the table already filled.
                                    iPassed = iPassed + 1;
                                }
                                catch (Exception Err)
                                {
                                    iError = iError + 1;
                                    rsErr = Err.Message;
                                    break;
                                }
                            }
                            else
                            {
                                rsErr = MsgManager.GetMessage("M_6332");
                                iError = iError + 1;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    //Can not execute Load Data
                    rsErr = MsgManager.GetMessage("M_6471");
                    iError = iError + 1;
                }
            }
            catch (Exception Err)
            {
                rsErr = Err.Message;
            }
            // CloseDatabase only pairs a successful open; after an open that returned Error the
            // use count was never raised.
            if (loRCConn != CEnum.ReturnCodes.Error)
                CloseDatabase();
            if (iError == 0 && iPassed > 0)
                oRC = CEnum.ReturnCodes.Success;
            else
                oRC = CEnum.ReturnCodes.Error;
            return oRC;
        }
        /// <summary>
        /// Runs every non-blank entry on the shared command inside one DBTransaction and commits at
        /// the end. Inside a caller's transaction the Begin and Commit only nest, so the statements
        /// stay part of that outer transaction.
        /// </summary>
        public static CEnum.ReturnCodes ExecuteSQL(string[] vsSqls, ref string[] rsStatus, ref string rsErr)
        {
            CEnum.ReturnCodes oRC = CEnum.ReturnCodes.Error;
            int i = 0;
            int iLength = 0;
            int[] status = null;
            string sqlSTRING;

            CEnum.ReturnCodes oRCConn = CEnum.ReturnCodes.Error;

            iLength = vsSqls.Length;
            // An empty array is refused before any connection is opened.
            if (iLength == 0)
            {
                rsErr = MsgManager.GetMessage("M_6520");
                return oRC;
            }

            try
            {
                iLength = vsSqls.Length;
                // One slot per entry: 0 for a skipped null or blank entry, 1 for one that ran.
                status = new int[iLength];

                oRCConn = OpenDatabase(ref rsErr);

                if (oRCConn != CEnum.ReturnCodes.Error)
                {
                    // AlreadyExisting passes here as well, which is how a caller's open
                    // transaction takes these statements in.
                    if (DBTransaction(CEnum.DBTransaction.Begin, ref rsErr) != CEnum.ReturnCodes.Error)
                    {
                        try
                        {
                            for (i = 0; i < iLength; i++)
                            {
                                if ((vsSqls[i] == null))
                                    status[i] = 0;
                                else if (vsSqls[i].ToString().Trim().Equals(""))
                                    status[i] = 0;
                                else
                                {
                                    sqlSTRING = vsSqls[i];

                                    moCmd.CommandText = sqlSTRING;
                                    moCmd.ExecuteNonQuery();
                                    status[i] = 1;
                                }
                            }

                            // A Commit returning Error leaves oRC at Error although every
                            // statement ran.
                            if (DBTransaction(CEnum.DBTransaction.Commit, ref rsErr) == CEnum.ReturnCodes.Success)
                                oRC = CEnum.ReturnCodes.Success;

                        }
                        catch (Exception oErr)
                        {
                            // The first failing statement stops the loop; Rollback undoes the
                            // earlier ones only when this call began the transaction.
                            DBTransaction(CEnum.DBTransaction.Rollback, ref rsErr);
                            rsErr = oErr.Message;
                        }
                    }
                    // Only rsStatus[0] is written, with the status of the entry before the loop's
                    // stopping index: after a full run of {"UPDATE ...", ""} that is the blank
                    // one, so "0"; a failure at the first entry writes nothing. rsStatus needs at
                    // least one slot.
                    if (i > 0)
                        rsStatus[0] = status[i - 1].ToString();
                }
                if (oRCConn != CEnum.ReturnCodes.Error)
                    CloseDatabase();
            }
            catch (Exception oErr)
            {
                rsErr = oErr.Message;
            }

            return oRC;
        }

        /// <summary>
        /// The parameter path for the statements this library writes: GetData whose entries
        /// ("TableName,SQL", "*" naming the table TS_Table and the entry's index; a named table
        /// gets its rows without GetData's key schema) all take their values from voParams, by the
        /// @NAME of each. It runs on the shared command, so inside any transaction open on it.
        /// </summary>
        public static CEnum.ReturnCodes GetData(string[] vsSqls, SqlParameter[] voParams, ref DataSet roDS, ref string rsErr)
        {
            // Unlike the other GetData, an empty vsSqls returns Success with an empty DataSet.
            roDS = new DataSet();
            if (OpenDatabase(ref rsErr) == CEnum.ReturnCodes.Error)
                return CEnum.ReturnCodes.Error;
            try
            {
                for (int i = 0; i < vsSqls.Length; i++)
                {
                    // A null entry or one without a comma throws here and ends the call with Error
                    // in the catch.
                    int iLoc = vsSqls[i].IndexOf(",");
                    string sTable = vsSqls[i].Substring(0, iLoc).Trim();
                    // Command clears the collection before adding, so the same voParams are
                    // attached again for every entry.
                    new SqlDataAdapter(Command(vsSqls[i].Substring(iLoc + 1), voParams)).Fill(roDS, sTable == "*" ? "TS_Table" + i : sTable);
                }
                return CEnum.ReturnCodes.Success;
            }
            catch (Exception oErr)
            {
                rsErr = oErr.Message;
                return CEnum.ReturnCodes.Error;
            }
            finally
            {
                // The finally block runs only after a successful open, since an Error from
                // OpenDatabase returns before the try.
                moCmd.Parameters.Clear();
                CloseDatabase();
            }
        }

        /// <summary>
        /// The parameter path's ExecuteSQL: statement i takes its values from voParams[i] (none
        /// when voParams or that entry is null). All run in one transaction, nested in an open one
        /// as ExecuteSQL's are, and a failure rolls back the ones already run. rsStatus[0] is "1"
        /// after a full run.
        /// </summary>
        public static CEnum.ReturnCodes ExecuteSQL(string[] vsSqls, SqlParameter[][] voParams, ref string[] rsStatus, ref string rsErr)
        {
            CEnum.ReturnCodes oRC = CEnum.ReturnCodes.Error;
            if (OpenDatabase(ref rsErr) == CEnum.ReturnCodes.Error)
                return oRC;
            // When Begin returns Error no statement runs, but the connection opened above is still
            // closed.
            if (DBTransaction(CEnum.DBTransaction.Begin, ref rsErr) != CEnum.ReturnCodes.Error)
            {
                try
                {
                    // A voParams shorter than vsSqls throws inside the loop and so rolls back like
                    // a failing statement.
                    for (int i = 0; i < vsSqls.Length; i++)
                        Command(vsSqls[i], voParams == null ? null : voParams[i]).ExecuteNonQuery();
                    // Set before the commit, so "1" also stands when the commit then returns
                    // Error.
                    rsStatus[0] = "1";
                    oRC = DBTransaction(CEnum.DBTransaction.Commit, ref rsErr);
                }
                catch (Exception oErr)
                {
                    DBTransaction(CEnum.DBTransaction.Rollback, ref rsErr);
                    rsErr = oErr.Message;
                }
                finally
                {
                    // The parameters are removed from the shared command whether the run succeeded
                    // or not.
                    moCmd.Parameters.Clear();
                }
            }
            CloseDatabase();
            return oRC;
        }

        // The shared command set to a statement and its values; the callers clear the values
        // again, so that the other calls send their statements as they are.
        private static SqlCommand Command(string vsSql, SqlParameter[] voParams)
        {
            moCmd.Parameters.Clear();
            moCmd.CommandText = vsSql;
            if (voParams != null)
                moCmd.Parameters.AddRange(voParams);
            return moCmd;
        }

        /// <summary>
        /// Formats the current local time with en-US month names: four-digit year, three-letter
        /// month, two-digit day and 24-hour hours and minutes, separated by slashes, a space and a
        /// colon.
        /// </summary>
        public static string GetDate()
        {
            string lsDate = "";
            try
            {
                lsDate = DateTime.Now.ToString("yyyy/MMM/dd HH:mm", System.Globalization.CultureInfo.CreateSpecificCulture("en-US"));
            }
            catch (Exception)
            {
                // If formatting throws, a fixed string in the same layout is returned.
                lsDate = "2008/JAN/01 00:00";
            }
            return lsDate;
        }
        /// <summary>
        /// Returns the directory of the executing assembly, or an empty string when that cannot be
        /// worked out.
        /// </summary>
        public static string GetAppPath()
        {
            string lsRet = "";
            try
            {
                // CodeBase is a file URI; Uri.LocalPath turns it into a file-system path before
                // the directory part is taken.
                lsRet = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath);
            }
            catch (Exception)
            {

            }

            return lsRet;
        }
        /// <summary>
        /// NextID is the value held before the increment. The stored field is raised by one, or
        /// set from NULL to 2 (NextID 1). The update and the read run in one transaction.
        /// </summary>
        public static CEnum.ReturnCodes GetNextID(string Field, string Table, ref int NextID, ref string ErrorOnFailure)
        {
            // Field and Table are placed into the SQL text as they are, not as parameters.
            CEnum.ReturnCodes oRC = CEnum.ReturnCodes.Error;
            CEnum.ReturnCodes oRCConn = CEnum.ReturnCodes.Error;
            bool bTrans = false;

            try
            {
                string[] psQueries = new string[1];
                DataSet oDs = new DataSet();
                oRCConn = OpenDatabase(ref ErrorOnFailure);
                if (oRCConn == CEnum.ReturnCodes.Error)
                    throw new Exception(ErrorOnFailure);
                // The outer Begin makes the Begin and Commit inside ExecuteSQL nest (depth 2, then
                // back to 1), so the UPDATE stays uncommitted until the Commit below.
                if (DBTransaction(CEnum.DBTransaction.Begin, ref ErrorOnFailure) == CEnum.ReturnCodes.Error)
                    throw new Exception(ErrorOnFailure);
                // From here on any throw reaches the finally with bTrans set and the update is
                // rolled back.
                bTrans = true;

                string[] psStatus = new string[1];
                // No WHERE clause: every row of Table is updated. Example: a stored 7 becomes 8.
                psQueries[0] = "UPDATE " + Table + " SET " + Field + " = ISNULL(" + Field + ",1) + 1";
                if (ExecuteSQL(psQueries, ref psStatus, ref ErrorOnFailure) != CEnum.ReturnCodes.Success)
                    throw new Exception(ErrorOnFailure);

                // "*" makes GetData name the result TS_Table0; the SELECT runs on the shared
                // command in the same transaction, so it sees the UPDATE's value.
                psQueries[0] = "*, SELECT " + Field + " FROM " + Table;
                if (GetData(psQueries, ref oDs, ref ErrorOnFailure) != CEnum.ReturnCodes.Success)
                    throw new Exception(ErrorOnFailure);

                if (oDs != null && oDs.Tables.Count != 0 && oDs.Tables[0].Rows.Count != 0)
                {
                    // Only the first column of the first row is read; continuing the example, 8 -
                    // 1 gives NextID 7.
                    NextID = Convert.ToInt32(oDs.Tables[0].Rows[0][0].ToString()) - 1;
                    if (DBTransaction(CEnum.DBTransaction.Commit, ref ErrorOnFailure) != CEnum.ReturnCodes.Success)
                        throw new Exception(ErrorOnFailure);
                    bTrans = false;
                    oRC = CEnum.ReturnCodes.Success;
                    return oRC;
                }
                else
                {
                    // An empty result means Table holds no row to take the number from; the
                    // finally rolls the transaction back.
                    throw new Exception("Failed to generate new object id, configuration settings are missing.");
                }
            }
            catch (Exception oErr)
            {
                ErrorOnFailure = oErr.Message;
                oRC = CEnum.ReturnCodes.Error;
                return oRC;
            }
            finally
            {
                // Rollback writes into its own string so ErrorOnFailure keeps the message of the
                // failure that led here.
                string sRbErr = string.Empty;
                if (bTrans)
                    DBTransaction(CEnum.DBTransaction.Rollback, ref sRbErr);
                if (oRCConn != CEnum.ReturnCodes.Error)
                    CloseDatabase();
            }
        }

        /// <summary>
        /// Returns 1 when the query filled roDS and -1 on failure with rsErr set.
        /// </summary>
        public static int ExecSQLOutOfTrans(string vsSQL, ref DataSet roDS, ref string rsErr)
        {
            int returnCode = -1;

            try
            {
                // The statement runs on a connection of its own, outside any transaction that is
                // open on the shared command.
                if (OpenDatabase(ref rsErr) == CEnum.ReturnCodes.Error)
                    throw new Exception(rsErr);
                try
                {
                    roDS = new DataSet();
                    // The new connection has no transaction of its own, and Fill opens and closes
                    // it itself; the using block disposes it.
                    using (SqlConnection oConn = new SqlConnection(msConnectString))
                        new SqlDataAdapter(vsSQL, oConn).Fill(roDS);
                }
                finally
                {
                    CloseDatabase();
                }
            }
            catch (Exception e)
            {
                try
                {
                    // A failure whose message contains this text is retried by calling the method
                    // again with the same arguments; its 1 or -1 is passed on.
                    if (e.Message.ToString().Contains("Response is not well-formed XML."))
                    {
                        returnCode = ExecSQLOutOfTrans(vsSQL, ref roDS, ref rsErr);

                        if (returnCode == 1)
                            return returnCode;

                        returnCode = -1;
                        return returnCode;
                    }

                }
                catch (System.Exception exp)
                {
                    rsErr = exp.Message;
                    returnCode = -1;
                    return returnCode;
                }

                rsErr = e.Message;
                returnCode = -1;
                return returnCode;
            }
            // Reached only when the Fill succeeded and CloseDatabase has paired the open.
            returnCode = 1;

            return returnCode;
        }


    }
}
