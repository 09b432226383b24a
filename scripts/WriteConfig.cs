// Writes the connect string into EPCSysConfig.XML with the library's own encryption and
// configuration writer: WriteConfig FILE CONNECT-STRING
using System;
using WBizLogics;

class WriteConfig
{
    static int Main(string[] args)
    {
        string sEncrypted = "", sErr = "";
        if (CCryptography.Encrypt_String(args[1], ref sEncrypted, ref sErr) != CEnum.ReturnCodes.Success
            || CConfigManager.WriteData(CConfigConstants.CONFIG_FILE_SECTION_NAME_DB, CConfigConstants.CONFIG_DB_CONNECTION_STRING_KEY, sEncrypted, args[0], ref sErr) != 1)
        {
            Console.Error.WriteLine(sErr);
            return 1;
        }
        return 0;
    }
}
