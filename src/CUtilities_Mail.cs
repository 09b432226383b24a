/*
 * Sends internal mail for a business object through the Nucleus gateway, and reads a user's
 * internal and external mail permissions. The active SendMail pair checks the object type and id.
 * It fills the gateway's Add schema with a direct main row, an FYI main row when any recipient is
 * flagged CC, and one recipient row per login. It then queues an asynchronous Modify for each
 * INPUT_MAIN row that carries a MAIL_ID after the Add. The two obsolete overloads instead write
 * MAIL_BOX, MAIL_RECIPIENTS and MAIL_ATTACHMENTS rows with direct SQL, using GetFolderID to pick
 * the recipient's folder. All database work goes through the Shared.Tools instance given to the
 * constructor, and the instance fields iRet, sSql, iFolderID and oDsFolderID are overwritten on
 * each call.
 */
#region "Namespace Imports"

using System;
using System.Data;
using System.Windows.Forms;

#endregion

#region "WBizLogics - CUtilities - Class"

namespace WBizLogics
{
    public class CUtilities_Mail
    {
        #region "Class Specific Declarations"

        #region "Variables"

        /// <summary>
        /// ReadInternalExternalMailConfig and GetFolderID take a parameter of the same name that
        /// hides this field. The obsolete SendMail overloads write cache and date errors here
        /// rather than into rsErr.
        /// </summary>
        private string sErr = "";
        /// <summary>
        /// The obsolete overloads insert this field's value as MAIL_ID. In the active SendMail
        /// overloads a ref parameter of the same name hides it.
        /// </summary>
        private int iMailID = 0;
        /// <summary>
        /// Shared result code written by SendMail, GetFolderID and the obsolete overloads. The
        /// 7-argument SendMail returns whatever the delegated call left here.
        /// </summary>
        private int iRet = 0;

        DataTable oDtAttachTable = new DataTable();
        DataSet oDsAttachFormat = new DataSet();
        /// <summary>
        /// Database, date and message gateway for every method in the class. The constructor sets
        /// it, but it is public, so callers can replace it.
        /// </summary>
        public Shared.Tools oTools;
        DataSet oDs;
        DataSet oDsFolderID;
        DataColumn oDcol;
        int iFolderID;
        /// <summary>
        /// Statement batch reused by GetFolderID and the obsolete overloads.
        /// ReadInternalExternalMailConfig declares a local array of the same name instead.
        /// </summary>
        string[] sSql;
        /// <summary>
        /// Status output of ExecuteSQL in the obsolete overloads. The 8-argument SendMail uses its
        /// own local array.
        /// </summary>
        string[] sStatus;
        #endregion

        #region "Constructor"

        /// <summary>
        /// Keeps the caller's Tools instance. The ref only passes the variable in and nothing is
        /// assigned back to it.
        /// </summary>
        public CUtilities_Mail(ref Shared.Tools roTools)
        {
            oTools = roTools;
        }

        #endregion
        #endregion

        #region "Class Constants"
        /// Constants for Priority
        /// </summary>
        public class Priority
        {
            /// <summary>
            /// Value written to PRIORITY columns. The 8-argument SendMail uses Normal for every
            /// main row it builds.
            /// </summary>
            public const int Normal = 0;
            public const int High = 1;
        }
        /// <summary>
        /// Numeric object-type codes. The active SendMail does not read them and converts its
        /// ObjectType name with CNucleusTools.GetObjectTypeCode; inside SendMail that string
        /// parameter hides this nested class.
        /// </summary>
        public class ObjectType
        {
            public const int Order = 1;
            public const int Task = 2;
            public const int DCR = 3;
            public const int DCN = 4;
            public const int Mail = 5;
            public const int MOM = 6;
            public const int DOC = 7;
            public const int Transmittal = 8;
            public const int PrintManager = 9;
            public const int ScanManager = 10;
            public const int WBS = 11;
        } 
        #endregion

        #region "SQL Helpers"

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL or DataTable.Select
        /// literal, turning O'Neil into O''Neil. Null is returned as is, and string concatenation
        /// then renders it as an empty literal.
        /// </summary>
        private static string EscapeSqlText(string sValue)
        {
            return sValue == null ? null : sValue.Replace("'", "''");
        }

        #endregion

        #region "Mail Checking - Check for internal / External Mails"

        /// <summary>
        /// Reads sToUser's send permissions for one operation. Returns -1 when no
        /// CONFIG_EXTERNAL_MAIL row exists (the flags are left untouched) or when anything fails.
        /// Otherwise it returns 1, with the three flags parsed from the first row of each result
        /// table; a value that does not parse becomes 0.
        /// </summary>
        public int ReadInternalExternalMailConfig(string sToUser, int iOperation_ID, ref string sErr, ref int iCanSendInternalMail, ref int iCanSendExternalMail, ref int iDenyExternalMail)
        {
            try
            {
                int iRetvar = -1;
                DataSet oMailDs = new DataSet();

                string[] sSql = new string[2];
                // Both queries go in one GetData call, so Tables[0] holds the config row and
                // Tables[1] the user row.
                sSql[0] = "*, SELECT SEND_MAIL_USER,SEND_INTR_MAIL_USER FROM CONFIG_EXTERNAL_MAIL WHERE LOGIN_NAME = N'" + EscapeSqlText(sToUser) + "' AND OPERATION_ID = " + iOperation_ID;
                sSql[1] = "*, SELECT DENY_EXT_MAIL FROM USER_MSTR WHERE LOGIN_NAME= N'" + EscapeSqlText(sToUser) + "'";

                if (oTools.GetData(oTools.Native, sSql, ref oMailDs, ref sErr) != 1)
                    throw new Exception(sErr);

                if (oMailDs == null || oMailDs.Tables.Count <= 0 || oMailDs.Tables[0].Rows.Count <= 0)
                {
                    return iRetvar;
                }

                int.TryParse(oMailDs.Tables[0].Rows[0]["SEND_INTR_MAIL_USER"].ToString(), out iCanSendInternalMail);
                int.TryParse(oMailDs.Tables[0].Rows[0]["SEND_MAIL_USER"].ToString(), out iCanSendExternalMail);
                // If the user has no USER_MSTR row, Rows[0] throws and the catch returns -1, after
                // the two config flags have already been written.
                int.TryParse(oMailDs.Tables[1].Rows[0]["DENY_EXT_MAIL"].ToString(), out iDenyExternalMail);

                // The user-level deny overrides the per-operation grant. SEND_MAIL_USER=1 with
                // DENY_EXT_MAIL=1 gives iCanSendExternalMail=0 and leaves the internal flag as
                // read.
                if (iDenyExternalMail == 1)
                {
                    iCanSendExternalMail = 0;
                }

                return 1;
            }
            catch (Exception)
            {
                // The exception text is dropped. sErr holds only what GetData reported when its
                // call failed.
                return -1;
            }
        }

        #endregion

        //this method expects mail ids in "LOGIN_NAME" of oDsMail table
        public int SendMail(DataSet oDsMail, ref int iMailID, string From, string ObjectType, int ObjectID, Shared.Enumerators.Mail.ExternalMailList MailAction, ref string rsErr)
        {
            // Resets the caller's id first, so a failed send never leaves an earlier id behind.
            // This overload validates, then delegates with iFromWs 0.
            iMailID = 0;
            try
            {
                // Preset to -1 so a validation failure returns -1 with rsErr set. After the
                // delegated call it holds that call's result.
                iRet = -1;
                // ObjectType is the object's type name here, not a code. A blank name or a
                // non-positive id is rejected before the gateway is created.
                if (ObjectType.ToString().Trim().Equals(string.Empty) || ObjectID <= 0)
                {
                    throw new Exception("You can't send a mail without its id and type");
                }

                iRet = SendMail(oDsMail, ref iMailID, From, ObjectType, ObjectID, 0, MailAction, ref rsErr);
            }
            catch (Exception ex)
            {
                rsErr = ex.Message;
            }
            return iRet;
        }

        /// <summary>
        /// Builds and submits the mail through the gateway, returning 1 on success and -1 on
        /// failure. rsErr is set when the Add reports Error or an exception occurs.
        /// oDsMail.Tables[0] must hold SUBJECT and MESSAGE (read from the first row only) and one
        /// LOGIN_NAME per recipient, plus an optional CC column where 1 marks a copy. iMailID ends
        /// as the last MAIL_ID read back after the Add, or 0.
        /// </summary>
        public int SendMail(DataSet oDsMail, ref int iMailID, string From, string ObjectType, int ObjectID, int iFromWs, Shared.Enumerators.Mail.ExternalMailList MailAction, ref string rsErr)
        {
            int iRetCode = iFromWs;
            iMailID = 0;
            int MOperationID = (int)MailAction;
            DataSet oMailDs = new DataSet();
            DataRow oDr = null;
            string[] sStatus = new string[1];
            int iObjType = 100;
            int incc = 0;
            int iReturnval = -1;
            try
            {
                if (ObjectType.ToString().Trim().Equals(string.Empty) || ObjectID <= 0)
                {
                    throw new Exception("You can't send a mail without its id and type");
                }

                Nucleus_GateWay.cMail oNucleusMail = new Nucleus_GateWay.cMail(ref oTools);
                // The Add schema supplies the INPUT_MAIN and INPUT_MAIL_RECIPIENTS_INTERNAL tables
                // filled below. If it cannot be fetched, the method returns -1 without setting
                // rsErr.
                if (oNucleusMail.GetSchema(Shared.NucleusEnumerators.Mail.Operations.Add, ref oMailDs, ref sStatus) != Shared.NucleusEnumerators.ReturnCode_Nucleus.Success) return iReturnval;

                // Turns the type name into the numeric OBJECT_TYPE written on each main row.
                iObjType = Nucleus_GateWay.CNucleusTools.GetObjectTypeCode(ObjectType);

                //define on whose basis the mail is triggered like Order ID
                //define the object type of the mail like order
                if (oDsMail != null && oDsMail.Tables.Count > 0 && oDsMail.Tables[0].Rows.Count > 0)
                {
                    // With no input rows nothing is added here, yet the Add below is still called
                    // with empty tables.
                    oDr = oMailDs.Tables["INPUT_MAIN"].NewRow();
                    oDr["PROCESS_ID"] = 1; // 1 to member, 2 CC
                    oDr["SUBJECT"] = oDsMail.Tables[0].Rows[0]["SUBJECT"].ToString();
                    oDr["MESSAGE"] = oDsMail.Tables[0].Rows[0]["MESSAGE"].ToString();
                    oDr["OBJECT_ID"] = ObjectID;
                    oDr["OBJECT_TYPE"] = iObjType;
                    oDr["PRIORITY"] = Priority.Normal;
                    oDr["OPERATION_ID"] = (int)MailAction;
                    oMailDs.Tables["INPUT_MAIN"].Rows.Add(oDr);

                    //mail CC exist add fyi
                    if (oDsMail.Tables[0].Columns.Contains("CC") && oDsMail.Tables[0].Select("CC=1").Length > 0)
                    {
                        // The FYI main row uses PROCESS_ID 2 and a fixed subject, and is added
                        // only when at least one recipient has CC=1. The recipient rows below use
                        // the same PROCESS_ID values, 1 for direct and 2 for copies.
                        oDr = oMailDs.Tables["INPUT_MAIN"].NewRow();
                        oDr["PROCESS_ID"] = 2; // 1 to member, 2 CC
                        oDr["SUBJECT"] = "Send for your information";
                        oDr["MESSAGE"] = oDsMail.Tables[0].Rows[0]["MESSAGE"].ToString();
                        oDr["OBJECT_ID"] = ObjectID;
                        oDr["OBJECT_TYPE"] = iObjType;
                        oDr["PRIORITY"] = Priority.Normal;
                        oDr["OPERATION_ID"] = (int)MailAction;
                        oMailDs.Tables["INPUT_MAIN"].Rows.Add(oDr);
                    }

                    // Example: rows (a, CC=0) and (b, CC=1) give recipient a with PROCESS_ID 1 and
                    // MAIL_MODE 0, and recipient b with PROCESS_ID 2 and MAIL_MODE 1. Without a CC
                    // column incc stays 0, and a blank CC parses to 0, so those recipients are
                    // direct.
                    for (int iOn = 0; iOn < oDsMail.Tables[0].Rows.Count; iOn++)
                    {
                        if (oDsMail.Tables[0].Columns.Contains("CC"))
                            int.TryParse(oDsMail.Tables[0].Rows[iOn]["CC"].ToString(), out incc);

                        oDr = oMailDs.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                        oDr["PROCESS_ID"] = incc == 0 ? 1 : 2;
                        oDr["LOGIN_NAME"] = oDsMail.Tables[0].Rows[iOn]["LOGIN_NAME"].ToString();
                        oDr["MAIL_MODE"] = incc == 0 ? 0 : 1;
                        oMailDs.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(oDr);
                    }
                }

                oMailDs.AcceptChanges();

                // Only an Error code aborts, with rsErr set to the last status message after its
                // tag is removed. Any other return code carries on to the send step.
                if (oNucleusMail.MailOperations(Shared.NucleusEnumerators.Mail.Operations.Add, ref oMailDs, ref sStatus) == Shared.NucleusEnumerators.ReturnCode_Nucleus.Error)
                {
                    rsErr = oNucleusMail.RemoveMessageTag(sStatus[sStatus.Length - 1].ToString());
                    return iReturnval;
                }

                DataSet dsSendMail = new DataSet();
                int iMainRow = 0;
                int process_Id = 1;

                //call asychronous method
                oNucleusMail.GetSchema(Shared.NucleusEnumerators.Mail.Operations.Modify, ref dsSendMail, ref sStatus);

                // The send step runs only when the Modify schema came back and the Add left a
                // MAIL_ID column on INPUT_MAIN. Otherwise the method still returns 1, with iMailID
                // 0.
                if (dsSendMail != null && dsSendMail.Tables.Count > 0 && oMailDs.Tables["INPUT_MAIN"].Columns.Contains("MAIL_ID"))
                {
                    iMainRow = 0;
                    // Each main row that received an id becomes one send row, numbered 1, 2 and so
                    // on in order. With a direct row and an FYI row, both ids are queued and
                    // iMailID keeps the second.
                    for (; iMainRow < oMailDs.Tables["INPUT_MAIN"].Rows.Count; iMainRow++)
                    {
                        if (oMailDs.Tables["INPUT_MAIN"].Rows[iMainRow]["MAIL_ID"].ToString().Trim().Length > 0)
                        {
                            int.TryParse(oMailDs.Tables["INPUT_MAIN"].Rows[iMainRow]["MAIL_ID"].ToString(), out iMailID);
                            oDr = dsSendMail.Tables["INPUT_MAIN"].NewRow();
                            oDr["PROCESS_ID"] = process_Id;
                            oDr["MAIL_ID"] = iMailID;
                            oDr["EXT_MAIL_TYPE"] = 1;
                            oDr["SEND_RECEIVE"] = 0;
                            dsSendMail.Tables["INPUT_MAIN"].Rows.Add(oDr);
                            process_Id++;
                        }
                    }
                    // Its return value is not examined. The method returns 1 once this call is
                    // made.
                    oNucleusMail.MailOperationsAsync(Shared.NucleusEnumerators.Mail.Operations.Modify, ref dsSendMail, ref sStatus);
                }
            }
            catch (Exception ex)
            {
                rsErr = ex.Message;
                return iReturnval;
            }

            iRet = 1;
            return iRet;
        }

        //this method expects mail ids in "MAIL_TO" of mail_recipients table
        [Obsolete("Method not in use", true)]
        public int SendMail(string From, string To, int CC, string Subject, string Message, DataSet oDsAttach, int Priority, int ObjectType, int ObjectID, ref string rsErr)
        {
            // Direct-SQL variant. It reduces attachments to distinct IDOC_ID/REVISION_NO pairs and
            // checks sender and recipient. It reads the recipient's external-mail setting, folder
            // and the server date, then runs all inserts in one ExecuteSQL batch. The Obsolete
            // attribute with true makes any call to it a compile error.
            DataTable oDt = new DataTable();
            string[] sBKey = new string[2];

            // Replaces the first attachment table with its distinct rows keyed on IDOC_ID. Setting
            // that key throws if one document appears with two revisions.
            if (oDsAttach.Tables.Count > 0 && oDsAttach.Tables[0].Rows.Count > 0)
            {
                sBKey[0] = "IDOC_ID";
                sBKey[1] = "REVISION_NO";
                oDt = CCustomProperties.SelectDistinct(oDsAttach.Tables[0], sBKey);
                oDt.PrimaryKey = new DataColumn[] { oDt.Columns["IDOC_ID"] };
                oDsAttach.Tables.Remove(oDsAttach.Tables[0].TableName.ToString().Trim());
                oDsAttach.Tables.Add(oDt);
                oDsAttach.AcceptChanges();
            }

            Shared.CacheManager oCache = new Shared.CacheManager(ref oTools);
            DataSet oDsUser = new DataSet();

            iRet = -1;
            int count = -1;

            // An empty sender or recipient returns -1 with a message and skips every lookup.
            if (From == "" || To == "")
            {
                rsErr = oTools.GetMessage(WMsg.MsgManager.GetMessage("M_6285"), 2065013, true);
            }
            else
            {
                try
                {
                    iRet = oCache.GetFromCache("USER_MASTER", ref oDsUser, ref sErr);

                    if (iRet == -1)
                    {
                        goto Exit;
                    }

                    // Looks up the recipient in the cached user table. An unknown login leaves the
                    // pending flag at 0.
                    DataRow[] dr = oDsUser.Tables[0].Select("LOGIN_NAME='" + EscapeSqlText(To) + "'");
                    int iChkExternalMailDeny = 0;
                    if (dr.Length > 0)
                    {
                        int iTmp = System.Convert.ToInt32(dr[0]["DENY_EXT_MAIL"].ToString());
                        // EXT_MAIL_PENDING becomes 1 only when the recipient's DENY_EXT_MAIL is 0,
                        // so denied or unknown users get 0.
                        if (iTmp == 0)
                        {
                            iChkExternalMailDeny = 1;
                        }
                    }
                    if (iRet < 0)
                    {
                        sErr = oTools.GetMessage(WMsg.MsgManager.GetMessage("M_5689"), 2065014, true);
                        goto Exit;
                    }
                    // The folder comes from the recipient's rule for this sender and defaults to
                    // 1.
                    iRet = GetFolderID(From, To, ref iFolderID, ref sErr);
                    if (iRet < 0)
                    {
                        sErr = oTools.GetMessage(WMsg.MsgManager.GetMessage("M_5682"), 2065015, true);
                        goto Exit;
                    }

                    string sDate = "";
                    iRet = oTools.GetDate(ref sDate, ref sErr);
                    if (iRet < 0)
                    {
                        sErr = oTools.GetMessage(WMsg.MsgManager.GetMessage("M_5696"), 2065016, true);
                        goto Exit;
                    }
                    if (oDsAttach != null && oDsAttach.Tables.Count != 0 && oDsAttach.Tables[0].Rows.Count > 0)
                        count = 1;
                    else
                        count = -1;

                    // The batch holds two fixed inserts plus one per attachment row. Three
                    // attachments give five statements, at indexes 0 to 4.
                    if (count == 1)
                    {
                        sSql = new string[oDsAttach.Tables[0].Rows.Count + 2];
                    }
                    else
                    {
                        sSql = new string[2];
                    }

                    sSql[0] = "INSERT INTO MAIL_BOX ( MAIL_ID,  MAIL_FROM,  SUBJECT,  MESSAGE,  DATE_SENT,  OBJECT_TYPE,  OBJECT_ID,  PRIORITY) VALUES ("
                       + iMailID + ",N'" + oTools.CompileSQL(From) + "',N'" + oTools.CompileSQL(Subject) + "',N'" + oTools.CompileSQL(Message) + "',N'" + sDate + "'," + ObjectType + "," + ObjectID + "," + Priority + ")";

                    sSql[1] = "INSERT INTO MAIL_RECIPIENTS (MAIL_ID, MAIL_TO, FOLDER_ID, MAIL_MODE, MAIL_STATUS, EXT_MAIL_PENDING ) VALUES (" + iMailID + ",N'" + EscapeSqlText(To) + "'," + iFolderID + "," + CC + "," + 0 + "," + iChkExternalMailDeny + ")";

                    if (count == 1)
                    {
                        int j = 0;
                        // i indexes the batch from 2, while j walks the attachment rows from 0.
                        for (int i = 2; i < oDsAttach.Tables[0].Rows.Count + 2; i++)
                        {
                            sSql[i] = "INSERT INTO MAIL_ATTACHMENTS (MAIL_ID,IDOC_ID,REV_NO) VALUES (" + iMailID + "," + System.Convert.ToInt32(oDsAttach.Tables[0].Rows[j]["IDOC_ID"].ToString()) + " ," + System.Convert.ToInt32(oDsAttach.Tables[0].Rows[j]["REVISION_NO"].ToString()) + ")";
                            j++;
                        }
                    }
                    // All statements go in one ExecuteSQL call. A negative code from it is
                    // returned as is.
                    iRet = oTools.ExecuteSQL(oTools.Native, sSql, ref sStatus, ref sErr);

                    if (iRet < 0)
                    {
                        goto Exit;
                    }
                }
                catch (Exception ex)
                {
                    rsErr = ex.Message;
                    goto Exit;
                }
                iRet = 1;
            }

        Exit:
            return iRet;
        }

        [Obsolete("Method not in use", true)]
        public int SendMail(string From, string To, int CC, string Subject, string Message, DataSet oDsAttach, int Priority, int ObjectType, int ObjectID, ref string rsErr, ref int iOperationID)
        {
            // Same steps as the previous overload, except that MAIL_BOX also receives OPERATION_ID
            // as a quoted literal. iOperationID is only read and never written back.
            DataTable oDt = new DataTable();
            string[] sBKey = new string[2];

            if (oDsAttach.Tables.Count > 0 && oDsAttach.Tables[0].Rows.Count > 0)
            {
                sBKey[0] = "IDOC_ID";
                sBKey[1] = "REVISION_NO";
                oDt = CCustomProperties.SelectDistinct(oDsAttach.Tables[0], sBKey);
                oDt.PrimaryKey = new DataColumn[] { oDt.Columns["IDOC_ID"] };
                oDsAttach.Tables.Remove(oDsAttach.Tables[0].TableName.ToString().Trim());
                oDsAttach.Tables.Add(oDt);
                oDsAttach.AcceptChanges();
            }

            Shared.CacheManager oCache = new Shared.CacheManager(ref oTools);
            DataSet oDsUser = new DataSet();

            iRet = -1;
            int count = -1;

            if (From == "" || To == "")
            {
                rsErr = oTools.GetMessage(WMsg.MsgManager.GetMessage("M_6285"), 2065013, true);
            }
            else
            {
                try
                {
                    iRet = oCache.GetFromCache("USER_MASTER", ref oDsUser, ref sErr);

                    if (iRet == -1)
                    {
                        goto Exit;
                    }

                    DataRow[] dr = oDsUser.Tables[0].Select("LOGIN_NAME='" + EscapeSqlText(To) + "'");
                    int iChkExternalMailDeny = 0;
                    if (dr.Length > 0)
                    {
                        int iTmp = System.Convert.ToInt32(dr[0]["DENY_EXT_MAIL"].ToString());
                        if (iTmp == 0)
                        {
                            iChkExternalMailDeny = 1;
                        }
                    }
                    if (iRet < 0)
                    {
                        sErr = oTools.GetMessage(WMsg.MsgManager.GetMessage("M_5689"), 2065014, true);
                        goto Exit;
                    }
                    iRet = GetFolderID(From, To, ref iFolderID, ref sErr);
                    if (iRet < 0)
                    {
                        sErr = oTools.GetMessage(WMsg.MsgManager.GetMessage("M_5682"), 2065015, true);
                        goto Exit;
                    }

                    string sDate = "";
                    iRet = oTools.GetDate(ref sDate, ref sErr);
                    if (iRet < 0)
                    {
                        sErr = oTools.GetMessage(WMsg.MsgManager.GetMessage("M_5696"), 2065016, true);
                        goto Exit;
                    }
                    if (oDsAttach != null && oDsAttach.Tables.Count != 0 && oDsAttach.Tables[0].Rows.Count > 0)
                        count = 1;
                    else
                        count = -1;

                    if (count == 1)
                    {
                        sSql = new string[oDsAttach.Tables[0].Rows.Count + 2];
                    }
                    else
                    {
                        sSql = new string[2];
                    }

                    sSql[0] = "INSERT INTO MAIL_BOX ( MAIL_ID,  MAIL_FROM,  SUBJECT,  MESSAGE,  DATE_SENT,  OBJECT_TYPE,  OBJECT_ID,  PRIORITY,OPERATION_ID) VALUES ("
                       + iMailID + ",N'" + oTools.CompileSQL(From) + "',N'" + oTools.CompileSQL(Subject) + "',N'" + oTools.CompileSQL(Message) + "',N'" + sDate + "'," + ObjectType + "," + ObjectID + "," + Priority + ",'" + iOperationID + "')";

                    sSql[1] = "INSERT INTO MAIL_RECIPIENTS (MAIL_ID, MAIL_TO, FOLDER_ID, MAIL_MODE, MAIL_STATUS, EXT_MAIL_PENDING ) VALUES (" + iMailID + ",N'" + EscapeSqlText(To) + "'," + iFolderID + "," + CC + "," + 0 + "," + iChkExternalMailDeny + ")";

                    if (count == 1)
                    {
                        int j = 0;
                        for (int i = 2; i < oDsAttach.Tables[0].Rows.Count + 2; i++)
                        {
                            sSql[i] = "INSERT INTO MAIL_ATTACHMENTS (MAIL_ID,IDOC_ID,REV_NO) VALUES (" + iMailID + "," + System.Convert.ToInt32(oDsAttach.Tables[0].Rows[j]["IDOC_ID"].ToString()) + " ," + System.Convert.ToInt32(oDsAttach.Tables[0].Rows[j]["REVISION_NO"].ToString()) + ")";
                            j++;
                        }
                    }
                    iRet = oTools.ExecuteSQL(oTools.Native, sSql, ref sStatus, ref sErr);

                    if (iRet < 0)
                    {
                        goto Exit;
                    }
                }
                catch (Exception ex)
                {
                    rsErr = ex.Message;
                    goto Exit;
                }
                iRet = 1;
            }

        Exit:
            return iRet;
        }

        /// <summary>
        /// Finds the folder chosen by the recipient's MAIL_RULES row for this sender, matching
        /// CREATED_BY to To and FROM_LOGIN to From. No row gives folder 1, otherwise the first
        /// column of the first row is used. On an exception it shows a message box instead of
        /// throwing and returns iRet as last set.
        /// </summary>
        private int GetFolderID(string From, string To, ref int iFolderID, ref string sErr)
        {
            iRet = -1;
            sSql = new string[1];
            oDsFolderID = new DataSet();

            try
            {
                sSql[0] = "*,SELECT Folder_ID FROM MAIL_RULES WHERE (CREATED_BY =N'" + EscapeSqlText(To) + "') AND (FROM_LOGIN =N'" + EscapeSqlText(From) + "')";
                iRet = oTools.GetData(oTools.Native, sSql, ref oDsFolderID, ref sErr);
                // Example: a sender with no matching rule gets iFolderID 1. The GetData code
                // stored just above is replaced by 1 below.
                if (oDsFolderID.Tables[0].Rows.Count == 0)
                {
                    iFolderID = 1;
                }
                else
                {
                    iFolderID = System.Convert.ToInt32(oDsFolderID.Tables[0].Rows[0][0].ToString());
                }

                iRet = 1;
            }
            catch (Exception)
            {
                MessageBox.Show(oTools.GetMessage(WMsg.MsgManager.GetMessage("M_998"), 2065026, true) + System.Environment.NewLine + sErr, oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            return iRet;
        }

    }
}

#endregion "WBizLogics - CUtilities - Class"
