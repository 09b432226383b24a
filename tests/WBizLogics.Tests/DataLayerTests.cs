/*
 * Tests the data access calls of CAccessGateway, Shared.Tools and CWorkFlow against a test SQL
 * Server database. Every test gets its own instance of the class, and with it a Shared.Tools from
 * Session.Start. Each test inserts its rows through Session.Sql and checks them through the
 * gateway or the tools. CAccessGateway returns ReturnCodes values, while the Tools and CWorkFlow
 * methods return 1 or -1 for the same work. The transaction and counter tests depend on the order
 * of calls: begin, commit and roll back are matched, and the counter test holds a lock from a
 * second connection while a background call waits.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Threading;
using System.Threading.Tasks;
using WBizLogics;
using WMsg;
using Xunit;

namespace WBizLogics.Tests
{
    /// <summary>The data layer (CAccessGateway, CManagement, Shared.Tools) on the SQL Server stand-in.</summary>
    public class DataLayerTests
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so Session.Start runs once per
        /// test.
        /// </summary>
        private readonly Shared.Tools moTools = Session.Start();

        [Fact]
        public void GetDataFillsNamedAndNumberedTables()
        {
            Session.Sql("INSERT INTO ORDER_MASTER (ORDER_ID, ORDER_NO, STATUS) VALUES (101, N'P-101', 1)",
                        "INSERT INTO ORDER_MASTER (ORDER_ID, ORDER_NO, STATUS) VALUES (102, N'P-102', 0)");
            DataSet oDs = null;
            string sErr = "";
            // Each entry is "table name,SQL". The null entry is skipped, and "*" asks for a
            // generated name.
            string[] asSql = { "ORDERS,SELECT ORDER_ID, ORDER_NO FROM ORDER_MASTER WHERE ORDER_ID IN (101, 102) ORDER BY ORDER_ID", null,
                               "*,SELECT STATUS FROM ORDER_MASTER WHERE ORDER_ID = 101" };
            Assert.Equal(CEnum.ReturnCodes.Success, CAccessGateway.GetData(asSql, ref oDs, ref sErr));
            Assert.Equal("P-102", oDs.Tables["ORDERS"].Rows[1]["ORDER_NO"]);
            // The generated name is TS_Table2, the index of the entry in the array. The index
            // counts the skipped null slot, so it is 2 and not 1.
            Assert.Equal(1, Convert.ToInt32(oDs.Tables["TS_Table2"].Rows[0]["STATUS"]));

            // An entry with no comma has no table name, so the call is an Error with M_6332.
            Assert.Equal(CEnum.ReturnCodes.Error, CAccessGateway.GetData(new[] { "SELECT 1" }, ref oDs, ref sErr));
            Assert.Equal(MsgManager.GetMessage("M_6332"), sErr);
            // A SQL failure is reported as Error, and the server's message, which names the bad
            // column, is passed on in sErr.
            Assert.Equal(CEnum.ReturnCodes.Error, CAccessGateway.GetData(new[] { "*,SELECT NO_SUCH_COLUMN FROM ORDER_MASTER" }, ref oDs, ref sErr));
            Assert.Contains("no_such_column", sErr.ToLower());

            // The Tools version takes the connection explicitly and returns 1 for success.
            Assert.Equal(1, moTools.GetData(moTools.Native, new[] { "*,SELECT ORDER_NO FROM ORDER_MASTER WHERE ORDER_ID = 102" }, ref oDs, ref sErr));
            Assert.Equal("P-102", oDs.Tables[0].Rows[0][0]);
        }

        [Fact]
        public void ExecuteSqlRunsAllStatementsOrNone()
        {
            string[] asStatus = new string[1];
            string sErr = "";
            // The empty statement in the middle must not stop the batch; asStatus[0] is "1" when
            // the whole batch succeeds.
            string[] asSql = { "INSERT INTO USERS_IN_GROUP VALUES (N'EXEC1', 5)", "", "INSERT INTO USERS_IN_GROUP VALUES (N'EXEC2', 5)" };
            Assert.Equal(1, moTools.ExecuteSQL(moTools.Native, asSql, ref asStatus, ref sErr));
            Assert.Equal("1", asStatus[0]);

            // The second statement fails, so EXEC3 must be rolled back too. The count of 2 after
            // it covers EXEC1 and EXEC2 only.
            asSql = new[] { "INSERT INTO USERS_IN_GROUP VALUES (N'EXEC3', 5)", "INSERT INTO NO_SUCH_TABLE VALUES (1)" };
            Assert.Equal(CEnum.ReturnCodes.Error, CAccessGateway.ExecuteSQL(asSql, ref asStatus, ref sErr));
            Assert.Contains("no_such_table", sErr.ToLower());
            Assert.Equal(2, Convert.ToInt32(Session.Scalar("SELECT COUNT(*) FROM USERS_IN_GROUP WHERE GROUP_CODE = 5")));
        }

        [Fact]
        public void NestedTransactionsCommitOrRollBackAtTheOutermostLevel()
        {
            string sErr = "";
            Assert.Equal(CEnum.ReturnCodes.Success, CAccessGateway.DBTransaction("B", ref sErr));
            // A second begin returns AlreadyExisting; the test then needs two commits or one
            // rollback to close both levels.
            Assert.Equal(CEnum.ReturnCodes.AlreadyExisting, CAccessGateway.DBTransaction("B", ref sErr));
            Session.Sql("INSERT INTO USERS_IN_GROUP VALUES (N'TRANS1', 6)");
            // The first commit only closes the inner level. The rollback then undoes everything
            // from the outer begin, so the TRANS1 insert is gone and the count is 0.
            Assert.Equal(CEnum.ReturnCodes.Success, CAccessGateway.DBTransaction("C", ref sErr));
            Assert.Equal(CEnum.ReturnCodes.Success, CAccessGateway.DBTransaction("R", ref sErr));
            Assert.Equal(0, Convert.ToInt32(Session.Scalar("SELECT COUNT(*) FROM USERS_IN_GROUP WHERE GROUP_CODE = 6")));

            Assert.Equal(1, moTools.DBTransaction("B", ref sErr));
            Session.Sql("INSERT INTO USERS_IN_GROUP VALUES (N'TRANS2', 6)");
            // A single begin and commit through Tools does commit, so TRANS2 is counted.
            Assert.Equal(1, moTools.DBTransaction("C", ref sErr));
            Assert.Equal(1, Convert.ToInt32(Session.Scalar("SELECT COUNT(*) FROM USERS_IN_GROUP WHERE GROUP_CODE = 6")));
            // With no transaction open, a commit fails with M_6474, "No transaction is open."
            Assert.Equal(CEnum.ReturnCodes.Error, CAccessGateway.DBTransaction("C", ref sErr));
            Assert.Equal(MsgManager.GetMessage("M_6474"), sErr);
        }

        [Fact]
        public void LookupsCountersAndOutOfTransactionReads()
        {
            string sErr = "", sValue = "";
            int iFirst = 0, iSecond = 0, iCount = 0;
            Assert.Equal(CEnum.ReturnCodes.Success, CAccessGateway.GetNextID("NEXT_BOM_REDLINE_ID", "SYS_COUNTERS", ref iFirst, ref sErr));
            Assert.Equal(1, moTools.GetNextID("NEXT_BOM_REDLINE_ID", "SYS_COUNTERS", ref iSecond, ref sErr));
            // Two calls in a row, through the gateway and then through Tools, give consecutive
            // ids.
            Assert.Equal(iFirst + 1, iSecond);

            // Another client that has raised the counter in its open transaction holds the id
            // before it; a caller meanwhile waits for it and gets the next one.
            using (SqlConnection oOther = new SqlConnection("Data Source=127.0.0.1," + (Environment.GetEnvironmentVariable("WBIZ_SQL_PORT") ?? "14330") + ";Initial Catalog=wbiz;User ID=wbiz;Password=wbiz"))
            {
                // This second connection raises the counter inside an uncommitted transaction,
                // which locks the SYS_COUNTERS row.
                oOther.Open();
                SqlTransaction oTrans = oOther.BeginTransaction();
                new SqlCommand("UPDATE SYS_COUNTERS SET NEXT_BOM_REDLINE_ID = ISNULL(NEXT_BOM_REDLINE_ID,1) + 1", oOther, oTrans).ExecuteNonQuery();
                // The value after the increment, minus 1, is the id this connection has taken.
                int iOther = Convert.ToInt32(new SqlCommand("SELECT NEXT_BOM_REDLINE_ID FROM SYS_COUNTERS", oOther, oTrans).ExecuteScalar()) - 1;
                int iNext = 0;
                // This runs on a worker thread and blocks on the locked row until the commit. It
                // must return iOther + 1; reading the uncommitted value would give a duplicate.
                Task oNext = Task.Run(() => CAccessGateway.GetNextID("NEXT_BOM_REDLINE_ID", "SYS_COUNTERS", ref iNext, ref sErr));
                // The 500 ms pause lets the worker reach the lock before the commit, and the
                // 10-second wait stops a deadlock from hanging the test.
                Thread.Sleep(500);
                oTrans.Commit();
                Assert.True(oNext.Wait(10000));
                Assert.Equal(iOther + 1, iNext);
            }

            // The doubled quote in the insert stores the value O'Neil.
            Session.Sql("INSERT INTO ORDER_MASTER (ORDER_ID, ORDER_NO, STATUS) VALUES (201, N'O''Neil', 3)");
            Assert.Equal(CEnum.ReturnCodes.Success, CAccessGateway.GetFieldValue("SELECT ORDER_NO FROM ORDER_MASTER WHERE ORDER_ID = 201", ref sValue, ref sErr));
            Assert.Equal("O'Neil", sValue);
            // The match gives "3" only if CompileSQL turns " O'Neil " into text that equals O'Neil
            // inside the N'...' literal, which means doubling the quote and dropping the leading
            // space.
            Assert.Equal(CEnum.ReturnCodes.Success, CAccessGateway.GetFieldValue("STATUS", "ORDER_MASTER", "ORDER_NO = N'" + CAccessGateway.CompileSQL(" O'Neil ") + "'", ref sValue, ref sErr));
            Assert.Equal("3", sValue);
            // Empty SQL gives Empty, not Error.
            Assert.Equal(CEnum.ReturnCodes.Empty, CAccessGateway.GetFieldValue("", ref sValue, ref sErr));
            Assert.Equal(CEnum.ReturnCodes.Success, CAccessGateway.GetCount("ORDER_MASTER", "ORDER_ID = 201", ref iCount, ref sErr));
            Assert.Equal(1, iCount);

            string sDate = "";
            Assert.Equal(CEnum.ReturnCodes.Success, CAccessGateway.GetDate(ref sDate, ref sErr));
            // The server time is checked only to within two minutes of the local clock, so clock
            // drift and formatting do not fail the test.
            Assert.True(DateTime.Now - Convert.ToDateTime(sDate) < TimeSpan.FromMinutes(2));

            // A read out of the transaction does not see what the open transaction wrote.
            DataSet oDs = null;
            Assert.Equal(CEnum.ReturnCodes.Success, CAccessGateway.DBTransaction("B", ref sErr));
            Session.Sql("UPDATE ORDER_MASTER SET STATUS = 4 WHERE ORDER_ID = 201");
            // The test expects the value already committed, 3, and not the 4 written inside the
            // open transaction. The rollback that follows closes that transaction again.
            Assert.Equal(CEnum.ReturnCodes.Success, CAccessGateway.ExecSQLOutOfTrans("SELECT STATUS FROM ORDER_MASTER WHERE ORDER_ID = 201", ref oDs, ref sErr));
            Assert.Equal(3, Convert.ToInt32(oDs.Tables[0].Rows[0][0]));
            Assert.Equal(CEnum.ReturnCodes.Success, CAccessGateway.DBTransaction("R", ref sErr));
            // A failed out-of-transaction read through Tools returns -1.
            Assert.Equal(-1, moTools.ExecSQLOutOfTrans("SELECT NO_SUCH_COLUMN FROM ORDER_MASTER", ref oDs, ref sErr));
        }

        [Fact]
        public void ProjectOrderAndAdminLookups()
        {
            Session.Sql("INSERT INTO ORDER_MASTER (ORDER_ID, ORDER_NO, STATUS) VALUES (301, N'P-301', 2)",
                        "INSERT INTO USERS_IN_GROUP VALUES (N'ADMIN1', 1)", "INSERT INTO USERS_IN_GROUP VALUES (N'PLAIN1', 2)");
            DataSet oDs = null;
            string sErr = "";
            int iStatus = 0;
            Assert.Equal(CEnum.ReturnCodes.Success, CAccessGateway.GetProjectDetails(301, ref oDs, ref sErr));
            Assert.Equal("P-301", oDs.Tables[0].Rows[0]["ORDER_NO"]);
            // An unknown project id is Empty, while the order status below treats an unknown id as
            // an Error with M_6063.
            Assert.Equal(CEnum.ReturnCodes.Empty, CAccessGateway.GetProjectDetails(399, ref oDs, ref sErr));

            Assert.Equal(CEnum.ReturnCodes.Success, CAccessGateway.Get_Order_Status(301, ref iStatus, ref sErr));
            Assert.Equal(2, iStatus);
            Assert.Equal(CEnum.ReturnCodes.Error, CAccessGateway.Get_Order_Status(399, ref iStatus, ref sErr));
            Assert.Equal(MsgManager.GetMessage("M_6063"), sErr);

            // Group code 1 grants admin access, group 2 gives Empty, and a blank login is an Error
            // with M_6320.
            Assert.Equal(CEnum.ReturnCodes.Success, CAccessGateway.GetAdminAccess("ADMIN1", ref sErr));
            Assert.Equal(CEnum.ReturnCodes.Empty, CAccessGateway.GetAdminAccess("PLAIN1", ref sErr));
            Assert.Equal(CEnum.ReturnCodes.Error, CAccessGateway.GetAdminAccess("", ref sErr));
            Assert.Equal(MsgManager.GetMessage("M_6320"), sErr);
        }

        [Fact]
        public void WorkflowHoldStatusComesFromTheRouting()
        {
            Session.Sql("INSERT INTO WF_RUN_ROUTING_HISTORY (ROUTING_ID, RUN_ID, STATUS, HELD_BY) VALUES (401, 1, 0, N'HOLDER')",
                        "INSERT INTO WF_RUN_ROUTING_HISTORY (ROUTING_ID, RUN_ID, STATUS) VALUES (402, 1, 0)");
            CWorkFlow oWorkFlow = new CWorkFlow { OTools = moTools };
            bool bHeld = false;
            string sHeldBy = "", sErr = "";
            // Routing 401 has HELD_BY set, so it reads as held by HOLDER, and 402 has none, so it
            // reads as not held; routing id 0 fails with -1.
            Assert.Equal(1, oWorkFlow.isHeld(401, ref bHeld, ref sHeldBy, ref sErr));
            Assert.True(bHeld);
            Assert.Equal("HOLDER", sHeldBy);
            Assert.Equal(1, oWorkFlow.isHeld(402, ref bHeld, ref sHeldBy, ref sErr));
            Assert.False(bHeld);
            Assert.Equal(-1, oWorkFlow.isHeld(0, ref bHeld, ref sHeldBy, ref sErr));
            // The session login has no outbox items in this database.
            Assert.Equal(0, oWorkFlow.GetOutboxCount(Session.Login));
        }
    }
}
