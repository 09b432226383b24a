using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using Shared;

namespace Nucleus_GateWay
{
    /// <summary>
    /// The mail gateway: gives the input tables of a mail operation and runs the operation on the
    /// database through the caller's Shared.Tools. Add files each INPUT_MAIN row as a mail in
    /// MAIL_BOX, from the session's login, with the INPUT_MAIL_RECIPIENTS_INTERNAL rows of the same
    /// PROCESS_ID in MAIL_RECIPIENTS, and writes the new MAIL_ID back into INPUT_MAIN. Modify stores
    /// EXT_MAIL_TYPE and SEND_RECEIVE of each MAIL_ID and marks the mail pending for external
    /// sending to every recipient that does not deny external mail. A failure leaves its message,
    /// in a MESSAGE tag, as the last status entry.
    /// </summary>
    public class cMail
    {
        private Tools moTools;

        public cMail(ref Tools roTools)
        {
            moTools = roTools;
        }

        public NucleusEnumerators.ReturnCode_Nucleus GetSchema(NucleusEnumerators.Mail.Operations eOperation, ref DataSet roDs, ref string[] rsStatus)
        {
            roDs = new DataSet();
            DataTable oMain = roDs.Tables.Add("INPUT_MAIN");
            oMain.Columns.Add("PROCESS_ID", typeof(int));
            if (eOperation == NucleusEnumerators.Mail.Operations.Add)
            {
                oMain.Columns.Add("SUBJECT", typeof(string));
                oMain.Columns.Add("MESSAGE", typeof(string));
                foreach (string sColumn in new[] { "OBJECT_ID", "OBJECT_TYPE", "PRIORITY", "OPERATION_ID", "MAIL_ID" })
                    oMain.Columns.Add(sColumn, typeof(int));

                DataTable oRecipients = roDs.Tables.Add("INPUT_MAIL_RECIPIENTS_INTERNAL");
                oRecipients.Columns.Add("PROCESS_ID", typeof(int));
                oRecipients.Columns.Add("LOGIN_NAME", typeof(string));
                oRecipients.Columns.Add("MAIL_MODE", typeof(int));
            }
            else
            {
                foreach (string sColumn in new[] { "MAIL_ID", "EXT_MAIL_TYPE", "SEND_RECEIVE" })
                    oMain.Columns.Add(sColumn, typeof(int));
            }
            rsStatus = new string[1];
            return NucleusEnumerators.ReturnCode_Nucleus.Success;
        }

        public NucleusEnumerators.ReturnCode_Nucleus MailOperations(NucleusEnumerators.Mail.Operations eOperation, ref DataSet roDs, ref string[] rsStatus)
        {
            string sErr = string.Empty;
            List<string> oSql = new List<string>();
            List<SqlParameter[]> oValues = new List<SqlParameter[]>();
            try
            {
                foreach (DataRow oMain in roDs.Tables["INPUT_MAIN"].Rows)
                {
                    int iMailID = 0;
                    if (eOperation == NucleusEnumerators.Mail.Operations.Modify)
                    {
                        iMailID = Convert.ToInt32(oMain["MAIL_ID"]);
                        oSql.Add("UPDATE MAIL_BOX SET EXT_MAIL_TYPE = @EXT_MAIL_TYPE, SEND_RECEIVE = @SEND_RECEIVE WHERE MAIL_ID = @MAIL_ID");
                        oValues.Add(new[] { new SqlParameter("@EXT_MAIL_TYPE", Convert.ToInt32(oMain["EXT_MAIL_TYPE"])), new SqlParameter("@SEND_RECEIVE", Convert.ToInt32(oMain["SEND_RECEIVE"])), new SqlParameter("@MAIL_ID", iMailID) });
                        oSql.Add("UPDATE MAIL_RECIPIENTS SET EXT_MAIL_PENDING = 1 WHERE MAIL_ID = @MAIL_ID AND MAIL_TO IN (SELECT LOGIN_NAME FROM USER_MSTR WHERE ISNULL(DENY_EXT_MAIL, 0) = 0)");
                        oValues.Add(new[] { new SqlParameter("@MAIL_ID", iMailID) });
                        continue;
                    }

                    if (moTools.GetNextID("NEXT_MAIL_ID", "SYS_COUNTERS", ref iMailID, ref sErr) != 1)
                        throw new Exception(sErr);
                    oSql.Add("INSERT INTO MAIL_BOX (MAIL_ID, MAIL_FROM, SUBJECT, MESSAGE, DATE_SENT, OBJECT_TYPE, OBJECT_ID, PRIORITY, OPERATION_ID)"
                        + " VALUES (@MAIL_ID, @MAIL_FROM, @SUBJECT, @MESSAGE, GETDATE(), @OBJECT_TYPE, @OBJECT_ID, @PRIORITY, @OPERATION_ID)");
                    oValues.Add(new[] { new SqlParameter("@MAIL_ID", iMailID), new SqlParameter("@MAIL_FROM", moTools.LoginName.Trim()),
                        new SqlParameter("@SUBJECT", oMain["SUBJECT"].ToString().Trim()), new SqlParameter("@MESSAGE", oMain["MESSAGE"].ToString().Trim()),
                        new SqlParameter("@OBJECT_TYPE", Convert.ToInt32(oMain["OBJECT_TYPE"])), new SqlParameter("@OBJECT_ID", Convert.ToInt32(oMain["OBJECT_ID"])),
                        new SqlParameter("@PRIORITY", Convert.ToInt32(oMain["PRIORITY"])), new SqlParameter("@OPERATION_ID", Convert.ToInt32(oMain["OPERATION_ID"])) });

                    // The recipient's mail rule for this sender chooses the folder; folder 1 without one.
                    foreach (DataRow oTo in roDs.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Select("PROCESS_ID = " + Convert.ToInt32(oMain["PROCESS_ID"])))
                    {
                        oSql.Add("INSERT INTO MAIL_RECIPIENTS (MAIL_ID, MAIL_TO, FOLDER_ID, MAIL_MODE, MAIL_STATUS, EXT_MAIL_PENDING) VALUES (@MAIL_ID, @MAIL_TO,"
                            + " ISNULL((SELECT MIN(FOLDER_ID) FROM MAIL_RULES WHERE CREATED_BY = @MAIL_TO AND FROM_LOGIN = @MAIL_FROM), 1), @MAIL_MODE, 0, 0)");
                        oValues.Add(new[] { new SqlParameter("@MAIL_ID", iMailID), new SqlParameter("@MAIL_TO", oTo["LOGIN_NAME"].ToString().Trim()),
                            new SqlParameter("@MAIL_FROM", moTools.LoginName.Trim()), new SqlParameter("@MAIL_MODE", Convert.ToInt32(oTo["MAIL_MODE"])) });
                    }
                    oMain["MAIL_ID"] = iMailID;
                }

                rsStatus = new string[1];
                if (oSql.Count > 0 && moTools.ExecuteSQL(moTools.Native, oSql.ToArray(), oValues.ToArray(), ref rsStatus, ref sErr) != 1)
                    throw new Exception(sErr);
                roDs.AcceptChanges();
                return NucleusEnumerators.ReturnCode_Nucleus.Success;
            }
            catch (Exception ex)
            {
                rsStatus = new[] { "<MESSAGE>" + ex.Message + "</MESSAGE>" };
                return NucleusEnumerators.ReturnCode_Nucleus.Error;
            }
        }

        /// <summary>
        /// Marks the mails for the external mail service, which sends them later on its own; the
        /// caller does not wait for the sending.
        /// </summary>
        public NucleusEnumerators.ReturnCode_Nucleus MailOperationsAsync(NucleusEnumerators.Mail.Operations eOperation, ref DataSet roDs, ref string[] rsStatus)
        {
            return MailOperations(eOperation, ref roDs, ref rsStatus);
        }

        /// <summary>The text of a gateway status entry without its tags.</summary>
        public string RemoveMessageTag(string vsMessage)
        {
            return Regex.Replace(vsMessage ?? string.Empty, "<[^>]*>", string.Empty).Trim();
        }
    }
}
