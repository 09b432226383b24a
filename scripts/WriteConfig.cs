// Writes the connect string into EPCSysConfig.XML with the library's own encryption and
// configuration writer, and the web service's base address (read by Nucleus_GateWay.cWebAPI):
// WriteConfig FILE CONNECT-STRING WEB-API-URL
using System;
using WBizLogics;

class WriteConfig
{
    static int Main(string[] args)
    {
        string sEncrypted = "", sErr = "";
        if (CCryptography.Encrypt_String(args[1], ref sEncrypted, ref sErr) != CEnum.ReturnCodes.Success
            || CConfigManager.WriteData(CConfigConstants.CONFIG_FILE_SECTION_NAME_DB, CConfigConstants.CONFIG_DB_CONNECTION_STRING_KEY, sEncrypted, args[0], ref sErr) != 1
            || CConfigManager.WriteData("OPTIONS", "Web API URL", args[2], args[0], ref sErr) != 1)
        {
            Console.Error.WriteLine(sErr);
            return 1;
        }
        return 0;
    }
}
