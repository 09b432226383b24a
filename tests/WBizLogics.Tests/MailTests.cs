/*
 * Checks CUtilities_Mail against rows in the user, mail-config and mail tables, and checks
 * CWinAPI's lookup of a program for a file type. Recipients builds the one-table DataSet that
 * SendMail reads, one row per login. Mail starts a session and hands its Tools to a new
 * CUtilities_Mail. After each send, the tests query MAIL_BOX and MAIL_RECIPIENTS directly to see
 * what was stored. The file-type test points the XDG data folder at a temporary folder for the
 * duration of the test.
 */
using System;
using System.Data;
using System.IO;
using WBizLogics;
using Xunit;
using MailAction = Shared.Enumerators.Mail.ExternalMailList;

namespace WBizLogics.Tests
{
    public class MailTests
    {
        /// <summary>
        /// A leading '+' on a login is removed and turns into CC '1', otherwise '0'. Every row gets
        /// the same subject and message, and the subject holds a quote.
        /// </summary>
        private static DataSet Recipients(params string[] vsLogins)
        {
            DataTable oDt = new DataTable();
            foreach (string sColumn in new[] { "LOGIN_NAME", "SUBJECT", "MESSAGE", "CC" })
                oDt.Columns.Add(sColumn);
            foreach (string sLogin in vsLogins)
                oDt.Rows.Add(sLogin.TrimStart('+'), "Part 'P-1' released", "Released by TESTER", sLogin.StartsWith("+") ? "1" : "0");
            DataSet oDs = new DataSet();
            oDs.Tables.Add(oDt);
            return oDs;
        }

        /// <summary>
        /// Every call starts a session and builds a new mailer on that session's Tools.
        /// </summary>
        private static CUtilities_Mail Mail()
        {
            Shared.Tools oTools = Session.Start();
            return new CUtilities_Mail(ref oTools);
        }

        [Fact]
        public void MailSettingsComeFromTheConfigAndTheUserDeny()
        {
            Session.Sql("INSERT INTO USER_MSTR (LOGIN_NAME, DENY_EXT_MAIL) VALUES (N'CFG.USER', 1)",
                "INSERT INTO CONFIG_EXTERNAL_MAIL (LOGIN_NAME, OPERATION_ID, SEND_MAIL_USER, SEND_INTR_MAIL_USER) VALUES (N'CFG.USER', 7, 1, 1)");
            string sErr = "";
            // The values start at -5 so the assertions prove that each out value was written.
            int iInternal = -5, iExternal = -5, iDeny = -5;

            Assert.Equal(1, Mail().ReadInternalExternalMailConfig("CFG.USER", 7, ref sErr, ref iInternal, ref iExternal, ref iDeny));
            // The external flag comes back 0 although SEND_MAIL_USER is 1; the user's
            // DENY_EXT_MAIL of 1 is returned in iDeny and goes with that 0.
            Assert.Equal(new[] { 1, 0, 1 }, new[] { iInternal, iExternal, iDeny });
            // There is no config row for operation 8, so the call returns -1.
            Assert.Equal(-1, Mail().ReadInternalExternalMailConfig("CFG.USER", 8, ref sErr, ref iInternal, ref iExternal, ref iDeny));
        }

        [Fact]
        public void MailsReachTheirRecipientsAndAreQueuedForExternalSending()
        {
            // The doubled quote is SQL escaping, so the stored login is MAIL.O'PEN and SendMail
            // has to cope with a quote inside a login.
            Session.Sql("INSERT INTO USER_MSTR (LOGIN_NAME, DENY_EXT_MAIL) VALUES (N'MAIL.O''PEN', 0), (N'MAIL.DENY', 1)");
            CUtilities_Mail oMail = Mail();
            int iMailID = 0;
            string sErr = "";

            Assert.Equal(1, oMail.SendMail(Recipients("MAIL.O'PEN", "MAIL.DENY"), ref iMailID, Session.Login, "Parts", 4711, (MailAction)7, ref sErr));
            DataRow oBox = Session.Query("SELECT MAIL_FROM, SUBJECT, OBJECT_TYPE, OBJECT_ID, OPERATION_ID, EXT_MAIL_TYPE FROM MAIL_BOX WHERE MAIL_ID = " + iMailID).Rows[0];
            // The expected row pairs the object name Parts with OBJECT_TYPE 2 and keeps the id
            // 4711, operation 7 and the recipients' subject.
            Assert.Equal(new object[] { Session.Login, "Part 'P-1' released", 2, 4711, 7, 1 }, oBox.ItemArray);
            DataTable oTo = Session.Query("SELECT MAIL_TO, MAIL_MODE, EXT_MAIL_PENDING FROM MAIL_RECIPIENTS WHERE MAIL_ID = " + iMailID + " ORDER BY MAIL_TO");
            // Both recipients are direct (MAIL_MODE 0), but only a user with DENY_EXT_MAIL 0 is
            // marked pending for external sending.
            Assert.Equal(new object[] { "MAIL.DENY", 0, 0 }, oTo.Rows[0].ItemArray);
            Assert.Equal(new object[] { "MAIL.O'PEN", 0, 1 }, oTo.Rows[1].ItemArray);

            // A CC recipient gets a second mail of its own.
            Assert.Equal(1, oMail.SendMail(Recipients("MAIL.O'PEN", "+MAIL.DENY"), ref iMailID, Session.Login, "Parts", 4712, 0, (MailAction)7, ref sErr));
            DataTable oMails = Session.Query("SELECT B.SUBJECT, R.MAIL_TO, R.MAIL_MODE FROM MAIL_BOX B JOIN MAIL_RECIPIENTS R ON R.MAIL_ID = B.MAIL_ID WHERE B.OBJECT_ID = 4712 ORDER BY B.MAIL_ID");
            Assert.Equal(new object[] { "Part 'P-1' released", "MAIL.O'PEN", 0 }, oMails.Rows[0].ItemArray);
            // Ordering by MAIL_ID shows the CC mail is created after the main one, with a fixed
            // subject and MAIL_MODE 1.
            Assert.Equal(new object[] { "Send for your information", "MAIL.DENY", 1 }, oMails.Rows[1].ItemArray);
        }

        [Fact]
        public void MailWithoutItsObjectIsRefused()
        {
            CUtilities_Mail oMail = Mail();
            int iMailID = 0;
            string sErr = "";
            // This first send succeeds and sets iMailID to a new id.
            Assert.Equal(1, oMail.SendMail(Recipients("MAIL.OPEN"), ref iMailID, Session.Login, "Parts", 4713, (MailAction)7, ref sErr));

            // Refused after a success too: the earlier result is not handed back.
            Assert.Equal(-1, oMail.SendMail(Recipients("MAIL.OPEN"), ref iMailID, Session.Login, "Parts", 0, 0, (MailAction)7, ref sErr));
            Assert.Equal("You can't send a mail without its id and type", sErr);
            sErr = "";
            // A blank object name counts as missing, just like the id 0 above.
            Assert.Equal(-1, oMail.SendMail(Recipients("MAIL.OPEN"), ref iMailID, Session.Login, " ", 4714, (MailAction)7, ref sErr));
            Assert.Equal("You can't send a mail without its id and type", sErr);
            Assert.Equal(0, iMailID);

            // A mail the mail box can't hold is refused with the gateway's message, untagged.
            DataSet oLong = Recipients("MAIL.OPEN");
            // The subject is made 300 characters long so the MAIL_BOX insert fails.
            oLong.Tables[0].Rows[0]["SUBJECT"] = new string('s', 300);
            Assert.Equal(-1, oMail.SendMail(oLong, ref iMailID, Session.Login, "Parts", 4715, (MailAction)7, ref sErr));
            Assert.Contains("too long", sErr);
            Assert.DoesNotContain("<", sErr);
            // No MAIL_BOX row is left for object 4715, so the refused send stores nothing.
            Assert.Equal(0L, Convert.ToInt64(Session.Scalar("SELECT COUNT(*) FROM MAIL_BOX WHERE OBJECT_ID = 4715")));
        }

        [Fact]
        public void NativeApplicationIsFoundByTheFileType()
        {
            // A file type of this test's own, with a program for it, in a data folder of its own.
            string sData = Path.Combine(Path.GetTempPath(), "wbiz-xdg-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(sData, "mime"));
            Directory.CreateDirectory(Path.Combine(sData, "applications"));
            // The globs file maps the pattern *.wbiztest to a MIME type of the test's own; nothing
            // maps .wbiznone.
            File.WriteAllText(Path.Combine(sData, "mime", "globs"), "application/x-wbiz-test:*.wbiztest\n");
            // The desktop entry declares a program for that MIME type, which is what makes
            // .wbiztest known.
            File.WriteAllText(Path.Combine(sData, "applications", "wbiz-test.desktop"),
                "[Desktop Entry]\nType=Application\nName=WBiz test\nExec=cat %f\nMimeType=application/x-wbiz-test;\n");
            string sKnown = Path.Combine(sData, "part.wbiztest"), sUnknown = Path.Combine(sData, "part.wbiznone");
            File.WriteAllText(sKnown, "x");
            File.WriteAllText(sUnknown, "x");

            string sOld = Environment.GetEnvironmentVariable("XDG_DATA_HOME"), sErr = "";
            // Environment variables are process-wide, so the old value is restored in finally.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", sData);
            try
            {
                CWinAPI oApi = new CWinAPI();
                Assert.Equal(CEnum.ReturnCodes.Success, oApi.NativeApplication_Exists(sKnown, ref sErr));
                Assert.Equal(CEnum.ReturnCodes.Error, oApi.NativeApplication_Exists(sUnknown, ref sErr));
                // A file that does not exist yields Empty even with a known extension, and none of
                // the three calls sets error text.
                Assert.Equal(CEnum.ReturnCodes.Empty, oApi.NativeApplication_Exists(Path.Combine(sData, "missing.wbiztest"), ref sErr));
                Assert.Equal("", sErr);
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", sOld);
            }
        }
    }
}
