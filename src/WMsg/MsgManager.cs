using System;
using System.Collections.Generic;
using System.Data;
using System.IO;

namespace WMsg
{
    /// <summary>
    /// Message catalogue: WMsg.xml beside the assembly, one ENTRY row (MESSAGE_ID, MESSAGE) per
    /// id. An id that has no entry comes back as the id itself.
    /// </summary>
    public static class MsgManager
    {
        private static Dictionary<string, string> moMessages = null;

        public static string GetMessage(string vsMessageId)
        {
            try
            {
                if (moMessages == null)
                {
                    Dictionary<string, string> oMessages = new Dictionary<string, string>();
                    string sFile = Path.Combine(WBizLogics.CManagement.GetAppPath(), "WMsg.xml");
                    if (File.Exists(sFile))
                    {
                        DataSet oDs = new DataSet();
                        oDs.ReadXml(sFile);
                        foreach (DataRow oRow in oDs.Tables["ENTRY"].Rows)
                            oMessages[oRow["MESSAGE_ID"].ToString().Trim()] = oRow["MESSAGE"].ToString();
                    }
                    moMessages = oMessages;
                }
                string sMessage;
                return moMessages.TryGetValue(vsMessageId, out sMessage) ? sMessage : vsMessageId;
            }
            catch (Exception)
            {
                return vsMessageId;
            }
        }
    }
}
