using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using WBizLogics;

namespace Shared
{
    /// <summary>
    /// The caller's session: login, application name and paths, plant and server ids. Its data
    /// calls run on the library's own database connection (CManagement) and return 1 on success.
    /// </summary>
    public partial class Tools
    {
        public string ApplicationPath = string.Empty;
        public string LocalUserAppDataPath = string.Empty;
        public string LoginName = string.Empty;
        public string UserName = string.Empty;
        public string ApplicationName = string.Empty;
        public int ServerID = 0;
        public int miPlantID = 0;

        /// <summary>The first argument of GetData and ExecuteSQL: the native database.</summary>
        public string Native = string.Empty;

        private static int ToInt(CEnum.ReturnCodes eRet)
        {
            return (eRet == CEnum.ReturnCodes.Success || eRet == CEnum.ReturnCodes.AlreadyExisting) ? 1 : -1;
        }

        public int GetDate(ref string rsDate, ref string rsErr)
        {
            rsDate = CManagement.GetDate();
            return 1;
        }

        public int GetData(string vsDatabase, string[] vsSQL, ref DataSet roDs, ref string rsErr)
        {
            return ToInt(CManagement.GetData(vsSQL, ref roDs, ref rsErr));
        }

        public int ExecuteSQL(string vsDatabase, string[] vsSQLs, ref string[] rsStatus, ref string rsErr)
        {
            return ToInt(CManagement.ExecuteSQL(vsSQLs, ref rsStatus, ref rsErr));
        }

        /// <summary>GetData and ExecuteSQL whose statements take their values as SqlParameters.</summary>
        public int GetData(string vsDatabase, string[] vsSQL, SqlParameter[] voParams, ref DataSet roDs, ref string rsErr)
        {
            return ToInt(CManagement.GetData(vsSQL, voParams, ref roDs, ref rsErr));
        }

        public int ExecuteSQL(string vsDatabase, string[] vsSQLs, SqlParameter[][] voParams, ref string[] rsStatus, ref string rsErr)
        {
            return ToInt(CManagement.ExecuteSQL(vsSQLs, voParams, ref rsStatus, ref rsErr));
        }

        public int ExecSQLOutOfTrans(string vsSQL, ref DataSet roDS, ref string rsErr)
        {
            return CManagement.ExecSQLOutOfTrans(vsSQL, ref roDS, ref rsErr);
        }

        /// <summary>"B" begins, "C" commits, "R" rolls back.</summary>
        public int DBTransaction(string vsTransactionCode, ref string rsErr)
        {
            switch (vsTransactionCode.Trim().ToUpper())
            {
                case "B": return ToInt(CManagement.DBTransaction(CEnum.DBTransaction.Begin, ref rsErr));
                case "C": return ToInt(CManagement.DBTransaction(CEnum.DBTransaction.Commit, ref rsErr));
                case "R": return ToInt(CManagement.DBTransaction(CEnum.DBTransaction.Rollback, ref rsErr));
            }
            return -1;
        }

        public int GetNextID(string Field, string Table, ref int NextID, ref string ErrorOnFailure)
        {
            return ToInt(CManagement.GetNextID(Field, Table, ref NextID, ref ErrorOnFailure));
        }

        public string CompileSQL(string vsInput)
        {
            return CAccessGateway.CompileSQL(vsInput);
        }

        /// <summary>The progress text the caller shows in its status bar; Msg() clears it.</summary>
        public string StatusText = string.Empty;

        public void Msg(string vsText = "")
        {
            StatusText = vsText;
        }

        /// <summary>The table that holds the custom characteristic values of an object type.</summary>
        public string GetCustomObjectTableName(int viObjectType, bool vbWithOwner)
        {
            return (vbWithOwner ? "dbo." : "") + "CUSTOM_OBJECT_CHAR_DETAILS";
        }

        public string GetMessage(string DefaultMessage, int MessageID, bool ShowMessageID)
        {
            return CAccessGateway.GetMessage(DefaultMessage, MessageID, ShowMessageID);
        }

        /// <summary>Appends the error to ErrorLog.txt in the user's application-data folder.</summary>
        public void ErrorLog(string vsDetails, string vsMessage, string vsMethod, string vsClass, string vsModule)
        {
            string sFolder = LocalUserAppDataPath != string.Empty ? LocalUserAppDataPath : Path.GetTempPath();
            Directory.CreateDirectory(sFolder);
            File.AppendAllText(Path.Combine(sFolder, "ErrorLog.txt"), DateTime.Now.ToString("s") + "\t" + vsModule + "\t" + vsClass + "\t" + vsMethod + "\t" + vsMessage + Environment.NewLine + vsDetails + Environment.NewLine);
        }
    }
}
