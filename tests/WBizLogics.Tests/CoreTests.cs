/*
 * Tests the configuration file, string encryption, message lookup and recent-search cache through
 * their public static entry points. Each test builds its inputs, calls the code under test and
 * checks the return code, any error text and the stored result. The config tests each work in a
 * folder of their own, so they share no file. The message test first places MessageMap.xml where
 * CAccessGateway looks for it. The cache test runs Initialise before it saves or reads any search
 * value.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using WBizLogics;
using WMsg;
using Xunit;

namespace WBizLogics.Tests
{
    public class CoreTests
    {
        /// <summary>
        /// Gives each call a new, empty folder under the temp path, named by a fresh GUID, so tests
        /// never see each other's files; the folders are left in place afterwards.
        /// </summary>
        private static string NewFolder()
        {
            string sFolder = Path.Combine(Path.GetTempPath(), "wbiz-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(sFolder);
            return sFolder;
        }

        [Fact]
        public void ConfigKeysAreWrittenReadAndErased()
        {
            string sFile = Path.Combine(NewFolder(), "EPCSysConfig.XML");
            string sErr = "", sValue = "";

            // A write returns 1. A second write to the same section and key replaces the value
            // rather than adding one, which the read of "Value2" below proves.
            Assert.Equal(1, CConfigManager.WriteData("OPTIONS", "Key1", "Value1", sFile, ref sErr));
            Assert.Equal(1, CConfigManager.WriteData("OPTIONS", "Key1", "Value2", sFile, ref sErr));
            Assert.Equal(1, CConfigManager.WriteData("OPTIONS", "Key2", "Other", sFile, ref sErr));
            Assert.Equal(CEnum.ReturnCodes.Success, CConfigManager.ReadData("OPTIONS", "Key1", ref sValue, sFile, ref sErr));
            Assert.Equal("Value2", sValue);
            // An unknown key is reported as Empty, not Error.
            Assert.Equal(CEnum.ReturnCodes.Empty, CConfigManager.ReadData("OPTIONS", "Missing", ref sValue, sFile, ref sErr));

            Assert.Equal(1, CConfigManager.EraseKey("OPTIONS", "Key1", sFile, ref sErr));
            Assert.Equal(CEnum.ReturnCodes.Empty, CConfigManager.ReadData("OPTIONS", "Key1", ref sValue, sFile, ref sErr));
            // Erasing a key that is already gone returns -1, so callers can tell a real erase from
            // a no-op.
            Assert.Equal(-1, CConfigManager.EraseKey("OPTIONS", "Key1", sFile, ref sErr));
        }

        [Fact]
        public void BlankConfigNamesAndMissingFilesAreRefused()
        {
            string sFile = Path.Combine(NewFolder(), "EPCSysConfig.XML");
            string sErr = "", sValue = "";

            // A section name of only spaces is refused with 0 and message M_6283 before anything
            // is written, so the file is never created.
            Assert.Equal(0, CConfigManager.WriteData(" ", "Key1", "Value1", sFile, ref sErr));
            Assert.Equal(MsgManager.GetMessage("M_6283"), sErr);
            Assert.False(File.Exists(sFile));
            // Reading from a file that does not exist is an Error, and the error text names the
            // file path.
            Assert.Equal(CEnum.ReturnCodes.Error, CConfigManager.ReadData("OPTIONS", "Key1", ref sValue, sFile, ref sErr));
            Assert.Contains(sFile, sErr);
        }

        [Fact]
        public void StringsSurviveEncryption()
        {
            string sEnc = "", sDec = "", sErr = "";
            // The overload without a passphrase must still round-trip, and its output must differ
            // from the input.
            Assert.Equal(CEnum.ReturnCodes.Success, CCryptography.Encrypt_String("Server=127.0.0.1;User=sa", ref sEnc, ref sErr));
            Assert.NotEqual("Server=127.0.0.1;User=sa", sEnc);
            Assert.Equal(CEnum.ReturnCodes.Success, CCryptography.Decrypt_String(sEnc, ref sDec, ref sErr));
            Assert.Equal("Server=127.0.0.1;User=sa", sDec);

            // The passphrase overload is checked separately, by decrypting with the same
            // passphrase.
            Assert.Equal(CEnum.ReturnCodes.Success, CCryptography.Encrypt_String("secret text", "pass", ref sEnc, ref sErr));
            Assert.Equal(CEnum.ReturnCodes.Success, CCryptography.Decrypt_String(sEnc, "pass", ref sDec, ref sErr));
            Assert.Equal("secret text", sDec);
        }

        [Fact]
        public void MessagesComeFromTheMessageMapAndTheCatalogue()
        {
            // The caller installs MessageMap.xml beside its program; here the program is the test host.
            string sMap = Path.Combine(Application.StartupPath, "MessageMap.xml");
            // The file is copied from the working directory only when it is missing, so a copy
            // already there is kept.
            if (!File.Exists(sMap))
                File.Copy("MessageMap.xml", sMap);

            Assert.Equal("The search cache file does not exist.", CAccessGateway.GetMessage("default", 1500000, false));
            // With the code flag set, the text is prefixed with the code in brackets, a colon and
            // two spaces.
            Assert.Equal("[1500000]:  The search cache file does not exist.", CAccessGateway.GetMessage("default", 1500000, true));
            // Code 42 is not in the map, so the default text comes back trimmed, and with no code
            // prefix even though the flag is set.
            Assert.Equal("default", CAccessGateway.GetMessage(" default ", 42, true));
            // Shared.Tools.GetMessage must give the same text as CAccessGateway for the same code.
            Assert.Equal(CAccessGateway.GetMessage("x", 2222402, false), new Shared.Tools().GetMessage("x", 2222402, false));

            Assert.Equal("No transaction is open.", MsgManager.GetMessage("M_6474"));
            // An unknown catalogue key comes back as the key itself rather than as an empty
            // string.
            Assert.Equal("M_0000", MsgManager.GetMessage("M_0000"));
        }

        [Fact]
        public void RecentSearchesAreCachedPerModule()
        {
            Shared.Tools oTools = new Shared.Tools { LoginName = "cache.user", LocalUserAppDataPath = NewFolder() };
            // Initialise binds the cache to this login name and folder; the cache calls below
            // depend on it.
            CAccessGateway.Initialise(CEnum.AppLocation.Local, ref oTools);

            Assert.Empty(CAccessGateway.Get_SearchValueFromCache(CAccessGateway.SearhModule.Project));
            CAccessGateway.Save_SearchValueToCache("P-100", CAccessGateway.SearhModule.Project);
            CAccessGateway.Save_SearchValueToCache("D-7", CAccessGateway.SearhModule.DCN);
            CAccessGateway.Save_SearchValueToCache("P-200", CAccessGateway.SearhModule.Project);

            ArrayList oValues = CAccessGateway.Get_SearchValueFromCache(CAccessGateway.SearhModule.Project);
            // After P-100 and then P-200 are saved, the Project list holds only P-200, and the DCN
            // value saved between them does not appear in it.
            Assert.Equal(new object[] { "P-200" }, oValues.ToArray());

            ToolStripComboBox oCombo = new ToolStripComboBox();
            // FillSearchCombo loads the combo from the DCN cache alone.
            CAccessGateway.FillSearchCombo(oCombo, CAccessGateway.SearhModule.DCN);
            Assert.Equal(new object[] { "D-7" }, new ArrayList(oCombo.Items).ToArray());
        }
    }
}
