using System;
using System.Data;
using System.Globalization;
using System.IO;
using WBizLogics;
using Xunit;

// The library keeps one shared connection and transaction, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WBizLogics.Tests
{
    /// <summary>Sets the library up as its caller does, and seeds and reads rows on the stand-in database.</summary>
    public static class Session
    {
        public const string Login = "TESTER";

        public static Shared.Tools Start()
        {
            Shared.Tools oTools = new Shared.Tools
            {
                LoginName = Login, UserName = "Test User", ApplicationName = "WBizLogics tests",
                ApplicationPath = AppDomain.CurrentDomain.BaseDirectory,
                LocalUserAppDataPath = Path.Combine(Path.GetTempPath(), "wbiz-tests"), ServerID = 1, miPlantID = 1
            };
            CAccessGateway.Initialise(CEnum.AppLocation.Local, ref oTools);
            return oTools;
        }

        public static void Sql(params string[] vsSql)
        {
            string[] asStatus = new string[1];
            string sErr = "";
            Assert.True(CAccessGateway.ExecuteSQL(vsSql, ref asStatus, ref sErr) == CEnum.ReturnCodes.Success, sErr);
        }

        public static DataTable Query(string vsSql)
        {
            DataSet oDs = null;
            string sErr = "";
            Assert.True(CAccessGateway.GetData(new[] { "*," + vsSql }, ref oDs, ref sErr) == CEnum.ReturnCodes.Success, sErr);
            return oDs.Tables[0];
        }

        public static object Scalar(string vsSql)
        {
            return Query(vsSql).Rows[0][0];
        }

        /// <summary>Runs a call as a caller whose culture writes a decimal comma does.</summary>
        public static T InGerman<T>(Func<T> vfCall)
        {
            CultureInfo oCulture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try { return vfCall(); }
            finally { CultureInfo.CurrentCulture = oCulture; }
        }
    }
}
