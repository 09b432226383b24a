/*
 * Static gateway that sends every database request either to the remote Shared.Tools object or to
 * the local CManagement class, chosen by the location stored in Initialise, and reports the
 * outcome as a CEnum.ReturnCodes value. Remote calls return an int, and only 1 is mapped to
 * Success, while local calls return a code directly. Helpers such as GetFieldValue, GetCount and
 * Get_Order_Status build one SELECT string, pass it through GetData and turn a missing row into
 * Empty or Error. Message text is looked up in MessageMap.xml, and recent search values are kept
 * per login and module in an XML cache file under the user's app-data folder. Initialise must run
 * first, since the routing, the cache path and the login name all come from the static fields it
 * fills.
 */
using Shared;
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Windows.Forms;
using WMsg;
using static WBizLogics.CAccessGateway;
using static Shared.Tools;
using System.Linq;
using System.ComponentModel.Design;

namespace WBizLogics
{
    public static class CAccessGateway
    {
        /// <summary>
        /// Selects the path for every data call; it stays Local until Initialise sets it, so
        /// without Initialise all requests go to CManagement.
        /// </summary>
        private static CEnum.AppLocation meLocation = CEnum.AppLocation.Local;
        /// <summary>
        /// Set only by the Tools overload of Initialise; the remote branches and all three
        /// search-cache methods call through it, so while it is null those calls end in their catch
        /// blocks.
        /// </summary>
        public static Shared.Tools moTools = null;
        public static string msAppPath = string.Empty;
        public static string msLocalUserAppDataPath = string.Empty;
        public static string msLoginName = string.Empty;
        public static string msUserName = string.Empty;
        public static string msAppName = string.Empty;
        /// <summary>
        /// Filled only by the Tools overload of Initialise; the string overload leaves this and
        /// miPlantID at their earlier values.
        /// </summary>
        public static int miServerId = 0;
        public static int miOrganisationKey = 0;
        public static int miPlantID = 0;
    

        /// <summary>
        /// Copies the environment values out of the given Tools object and keeps the object itself
        /// for remote calls. meLocation is set before anything is read from roTools, so if reading
        /// roTools throws, the location has still changed while the later fields keep their old
        /// values, and the exception is swallowed.
        /// </summary>
        public static void Initialise(CEnum.AppLocation eLoc, ref Shared.Tools roTools)
        {
            try
            {
                meLocation = eLoc;
                
                msAppPath = roTools.ApplicationPath;
                msLocalUserAppDataPath = roTools.LocalUserAppDataPath;
                msLoginName = roTools.LoginName;
                msUserName = roTools.UserName;
                msAppName = roTools.ApplicationName;
                miServerId = roTools.ServerID;

                moTools = roTools;
                miPlantID = roTools.miPlantID;
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Sets only the location and four names; it does not set moTools or the app-data path, so
        /// Remote mode and the search cache depend on the other overload having run.
        /// </summary>
        public static void Initialise(CEnum.AppLocation eLoc,   string vsAppPath, string vsLoginName, string vsUserName, string vsAppName)
        {
            try
            {
                meLocation = eLoc;
                msAppPath = vsAppPath;
                msLoginName = vsLoginName;
                msUserName = vsUserName;
                msAppName = vsAppName;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns the date as a string in rsDate from whichever side is selected. A remote result
        /// other than 1 leaves the code at Error, with rsDate and rsErr as the remote call left
        /// them.
        /// </summary>
        public static CEnum.ReturnCodes GetDate(ref string rsDate, ref string rsErr)
        {
            CEnum.ReturnCodes eRetCode = CEnum.ReturnCodes.Error;
            int iRetVal = -1;

            try
            {
                if (meLocation == CEnum.AppLocation.Remote)
                {//remote
                    iRetVal = moTools.GetDate(ref rsDate, ref rsErr);
                    if (iRetVal == 1) { eRetCode = CEnum.ReturnCodes.Success; }
                }
                else
                {//local
                    // The local path counts as successful unless CManagement.GetDate throws, in
                    // which case the catch keeps the result at Error.
                    rsDate = CManagement.GetDate();
                    eRetCode = CEnum.ReturnCodes.Success;
                }
            }
            catch (Exception oExp)
            {
                rsErr = oExp.Message;
            }
            return eRetCode;
        }

        /// <summary>
        /// Runs the SELECT statements in vsSQL and returns their results in roDs; every query
        /// helper below goes through this overload. Any exception is turned into Error with its
        /// message in rsErr.
        /// </summary>
        public static CEnum.ReturnCodes GetData(string[] vsSQL, ref DataSet roDs, ref string rsErr)
        {
            CEnum.ReturnCodes eRetCode = CEnum.ReturnCodes.Error;
            int iRetVal = -1;
            string sTimeNow = string.Empty;
            try
            {

                if (meLocation == CEnum.AppLocation.Remote)
                {//remote
                    // The remote call takes a leading string argument, passed as empty here and in
                    // the other remote calls in this class.
                    iRetVal = moTools.GetData("", vsSQL, ref roDs, ref rsErr);
                    if (iRetVal == 1) eRetCode = CEnum.ReturnCodes.Success;
                }
                else
                {//local
                    // The local result is passed back unchanged, so callers see whatever code
                    // CManagement returns.
                    eRetCode = CManagement.GetData(vsSQL, ref roDs, ref rsErr);
                }
            }
            catch (Exception oExp)
            {
                rsErr = oExp.Message;
            }
            return eRetCode;
        }

        /// <summary>
        /// Runs the statements in vsSQLs on the selected side; rsStatus is passed by reference so
        /// the callee can fill it, and the result is Success only when the remote call returns 1 or
        /// the local call reports Success.
        /// </summary>
        public static CEnum.ReturnCodes ExecuteSQL(string[] vsSQLs, ref string[] rsStatus, ref string rsErr)
        {
            CEnum.ReturnCodes eRetCode = CEnum.ReturnCodes.Error;
            int iRetVal = -1;

            try
            {
                if (meLocation == CEnum.AppLocation.Remote)
                {//remote
                    iRetVal = moTools.ExecuteSQL("", vsSQLs, ref rsStatus, ref rsErr);
                    if (iRetVal == 1) eRetCode = CEnum.ReturnCodes.Success;
                }
                else
                {//local
                    eRetCode = CManagement.ExecuteSQL(vsSQLs, ref rsStatus, ref rsErr);
                }
            }
            catch (Exception oExp)
            {
                rsErr = oExp.Message;
            }
            return eRetCode;
        }

        /// <summary>GetData whose statements take their values as SqlParameters (CManagement.GetData).</summary>
        public static CEnum.ReturnCodes GetData(string[] vsSQL, SqlParameter[] voParams, ref DataSet roDs, ref string rsErr)
        {
            // Same routing as the plain GetData, with voParams handed on unchanged to whichever
            // side runs the statements.
            CEnum.ReturnCodes eRetCode = CEnum.ReturnCodes.Error;
            try
            {
                if (meLocation == CEnum.AppLocation.Remote)
                {//remote
                    if (moTools.GetData("", vsSQL, voParams, ref roDs, ref rsErr) == 1) eRetCode = CEnum.ReturnCodes.Success;
                }
                else
                {//local
                    eRetCode = CManagement.GetData(vsSQL, voParams, ref roDs, ref rsErr);
                }
            }
            catch (Exception oExp)
            {
                rsErr = oExp.Message;
            }
            return eRetCode;
        }

        /// <summary>ExecuteSQL whose statements take their values as SqlParameters (CManagement.ExecuteSQL).</summary>
        public static CEnum.ReturnCodes ExecuteSQL(string[] vsSQLs, SqlParameter[][] voParams, ref string[] rsStatus, ref string rsErr)
        {
            // voParams is a jagged array and is handed on unchanged to the selected side, like
            // vsSQLs.
            CEnum.ReturnCodes eRetCode = CEnum.ReturnCodes.Error;
            try
            {
                if (meLocation == CEnum.AppLocation.Remote)
                {//remote
                    if (moTools.ExecuteSQL("", vsSQLs, voParams, ref rsStatus, ref rsErr) == 1) eRetCode = CEnum.ReturnCodes.Success;
                }
                else
                {//local
                    eRetCode = CManagement.ExecuteSQL(vsSQLs, voParams, ref rsStatus, ref rsErr);
                }
            }
            catch (Exception oExp)
            {
                rsErr = oExp.Message;
            }
            return eRetCode;
        }

        /// <summary>
        /// Runs one statement and fills roDS. Here both sides return an int, so the mapping of 1 to
        /// Success is done once after the branch, for either location.
        /// </summary>
        public static CEnum.ReturnCodes ExecSQLOutOfTrans(string vsSQL, ref DataSet roDS, ref string rsErr)
        {

            int iRetVal = -1;
            CEnum.ReturnCodes eRetCode = CEnum.ReturnCodes.Error;
            try
            {
                if (meLocation == CEnum.AppLocation.Remote)
                //remote
                { iRetVal = moTools.ExecSQLOutOfTrans(vsSQL, ref roDS, ref rsErr); }
                else
                //local
                { iRetVal = CManagement.ExecSQLOutOfTrans(vsSQL, ref roDS, ref rsErr); }

                if (iRetVal == 1) { eRetCode = CEnum.ReturnCodes.Success; }

            }
            catch (Exception oExp)
            {
                rsErr = oExp.Message;
            }
            return eRetCode;
        }
        /// <summary>
        /// Controls a transaction by a one-letter code. The remote side receives the code as given;
        /// locally only B, C and R are recognised, and any other code, including lower case or
        /// empty, leaves the result at Error without calling CManagement and without setting rsErr.
        /// </summary>
        public static CEnum.ReturnCodes DBTransaction(string vsTransactionCode, ref string rsErr)
        {
            int iRetVal = -1;
            CEnum.ReturnCodes eRetCode = CEnum.ReturnCodes.Error;
            try
            {
                if (meLocation == CEnum.AppLocation.Remote)
                {//remote
                    iRetVal = moTools.DBTransaction(vsTransactionCode, ref rsErr);
                    if (iRetVal == 1) eRetCode = CEnum.ReturnCodes.Success;
                }
                else
                {//local: "B" begins, "C" commits, "R" rolls back
                    if (vsTransactionCode == "B") eRetCode = CManagement.DBTransaction(CEnum.DBTransaction.Begin, ref rsErr);
                    else if (vsTransactionCode == "C") eRetCode = CManagement.DBTransaction(CEnum.DBTransaction.Commit, ref rsErr);
                    else if (vsTransactionCode == "R") eRetCode = CManagement.DBTransaction(CEnum.DBTransaction.Rollback, ref rsErr);
                }
            }
            catch (Exception oExp)
            {
                rsErr = oExp.Message;
            }
            return eRetCode;

        }

        /// <summary>
        /// Asks the selected side for the next id for Field in Table and returns it in NextID;
        /// errors go to ErrorOnFailure, following the same Error rule as the other wrappers.
        /// </summary>
        public static CEnum.ReturnCodes GetNextID(string Field, string Table, ref int  NextID, ref string ErrorOnFailure)
        {
            CEnum.ReturnCodes eRetCode = CEnum.ReturnCodes.Error;
            int iRetVal = -1;

            try
            {

                if (meLocation == CEnum.AppLocation.Remote)
                {//remote
                    iRetVal = moTools.GetNextID(Field, Table, ref NextID, ref ErrorOnFailure);
                    if (iRetVal == 1) eRetCode = CEnum.ReturnCodes.Success;
                }
                else
                {//local
                    eRetCode = CManagement.GetNextID(Field, Table, ref NextID, ref ErrorOnFailure);
                }
            }
            catch (Exception oExp)
            {
                ErrorOnFailure = oExp.Message;
            }
            return eRetCode;
        }       

        /// <summary>
        /// To get the project details from its reference id
        /// </summary>
        /// <param name="iProjectId">Reference iD</param>
        /// <param name="roDsProjDetails">Project details</param>
        /// <param name="rsErr">Error</param>
        /// <returns></returns>
        public static CEnum.ReturnCodes GetProjectDetails(int iProjectId, ref DataSet roDsProjDetails, ref string rsErr)
        {
            CEnum.ReturnCodes iRetVal = CEnum.ReturnCodes.Error;
            string[] asSql = new string[1];

            try
            {
                // The id is appended as an integer, so iProjectId 5 gives the clause ORDER_ID=5;
                // the "*," prefix is passed to GetData as part of the text, as in the other
                // queries in this class.
                asSql[0] = "*, SELECT ORDER_NO FROM ORDER_MASTER WHERE ORDER_ID=" + iProjectId;
                iRetVal = GetData(asSql, ref roDsProjDetails, ref rsErr);
                // A successful query with no table or no rows is reported as Empty; an Error from
                // GetData is returned as it is, with rsErr already set.
                if (iRetVal == CEnum.ReturnCodes.Success)
                {
                    if (roDsProjDetails == null || roDsProjDetails.Tables.Count == 0 || roDsProjDetails.Tables[0].Rows.Count == 0)
                    {
                        iRetVal = CEnum.ReturnCodes.Empty;
                        return iRetVal;
                    }
                }
            }
            catch (Exception oExp)
            {
                rsErr = oExp.Message;
            }
            return iRetVal;
        }
       
        /// <summary>
        /// To get a message from the messagemap
        /// </summary>
        /// <param name="DefaultMessage">Default message to be displayed in case the message id is not there in the messagemap file</param>
        /// <param name="MessageID">Message id of the message to be looked up</param>
        public static string GetMessage(string DefaultMessage, int MessageID, bool ShowMessageID)
        {
            try
            {
                // The map is read from the program's startup folder on every call with no caching,
                // so edits to the file take effect on the next lookup.
                string xmlPath = Application.StartupPath + "\\MessageMap.xml";
                DataSet oDsMessages = new DataSet();
                string strNewMessage = "";
                if (File.Exists(xmlPath))
                {
                    oDsMessages.ReadXml(xmlPath);
                    if (oDsMessages != null)
                    {
                        if (oDsMessages.Tables.Count > 0)
                        {
                            if (oDsMessages.Tables[0].Rows.Count > 0)
                            {
                                // The lookup runs only when the file produces more than one table
                                // and the first table has rows; every other outcome below falls
                                // back to the trimmed DefaultMessage.
                                if (oDsMessages != null && oDsMessages.Tables.Count > 1 && oDsMessages.Tables[0].Rows.Count > 0)
                                {
                                    // MESSAGE_ID is compared as a quoted string, so MessageID 42
                                    // gives the filter MESSAGE_ID='42'.
                                    DataRow[] Row = oDsMessages.Tables[0].Select("MESSAGE_ID='" + MessageID + "'");
                                    if (Row.Length > 0)
                                    {
                                        // With ShowMessageID the id is put in front; for example,
                                        // id 42 with the stored text Saved gives "[42]:  Saved".
                                        // An empty MESSAGE value falls back to DefaultMessage but
                                        // keeps the prefix.
                                        if (ShowMessageID)
                                        {
                                            if (!(Row[0]["MESSAGE"].ToString().Equals("")))
                                            {
                                                strNewMessage = "[" + MessageID.ToString().Trim() + "]:  " + FormatForCR(Row[0]["MESSAGE"].ToString().Trim());
                                            }
                                            else
                                            {
                                                strNewMessage = "[" + MessageID.ToString().Trim() + "]:  " + DefaultMessage.Trim();
                                            }
                                        }
                                        else
                                        {
                                            // Without the prefix, stored text still goes through
                                            // FormatForCR, so its escape sequences become real
                                            // line breaks.
                                            if (!(Row[0]["MESSAGE"].ToString().Equals("")))
                                            {
                                                strNewMessage = FormatForCR(Row[0]["MESSAGE"].ToString().Trim());
                                            }
                                            else
                                            {
                                                strNewMessage = DefaultMessage.Trim();
                                            }
                                        }
                                    }
                                    else
                                    {
                                        strNewMessage = DefaultMessage.Trim();
                                    }
                                }
                                else
                                {
                                    strNewMessage = DefaultMessage.Trim();
                                }
                            }
                            else
                            {
                                strNewMessage = DefaultMessage.Trim();
                            }
                        }
                        else
                        {
                            strNewMessage = DefaultMessage.Trim();
                        }
                    }
                    else
                    {
                        strNewMessage = DefaultMessage.Trim();
                    }
                }
                else
                {
                    strNewMessage = DefaultMessage.Trim();
                }
                return strNewMessage.Trim();
            }
            catch
            {
                // Any failure, such as unreadable XML, returns DefaultMessage untrimmed, unlike
                // the trimmed fallbacks above.
                return DefaultMessage;
            }
        }

        /// <summary>
        /// Turns literal backslash escapes in stored message text into line breaks, scanning from
        /// the left and rebuilding the string at each hit. A backslash followed by r drops four
        /// characters and inserts one newline. A backslash, n, backslash and one more character
        /// become two newlines, and a backslash with n becomes one newline. The text after each
        /// replacement is trimmed, so spaces after an escape are lost: A, backslash, n, space, B
        /// gives A, newline, B. A backslash as the last character makes Substring throw, and the
        /// catch then returns the input unchanged.
        /// </summary>
        private static string FormatForCR(string vsInput)
        {
            int i = 0;
            string sOutput = "";
            try
            {
                sOutput = vsInput;
                if (sOutput != "" && sOutput.Contains("\\"))
                {
                    i = 0;
                    // The loop stops when no backslash remains at or after i; a backslash not
                    // followed by r or n is left in place and stepped over.
                    while (sOutput.Length > i && sOutput.IndexOf("\\", i) > -1)
                    {
                        i = sOutput.IndexOf("\\", i);
                        if (i > -1 && sOutput.Substring(i + 1, 1) == "r")//for carriage return
                        {
                            sOutput = sOutput.Substring(0, i) + "\n" + sOutput.Substring(i + 4).Trim();
                        }
                        else if (i > -1 && sOutput.Substring(i + 1, 1) == "n" && sOutput.Length > i + 2 && sOutput.Substring(i + 1, 2) == "n\\")//for 2 line feeds
                        {
                            sOutput = sOutput.Substring(0, i) + "\n\n" + sOutput.Substring(i + 4).Trim();
                        }
                        else if (i > -1 && sOutput.Substring(i + 1, 1) == "n")//for line feed
                        {
                            sOutput = sOutput.Substring(0, i) + "\n" + sOutput.Substring(i + 2).Trim();
                        }
                        // After a replacement, i points at the inserted newline, so the increment
                        // moves the search past it.
                        i++;
                    }
                }
                return sOutput;
            }
            catch
            {
                return vsInput;
            }
        }

        /// <summary>
        /// To handle single quote in SQL
        /// </summary>
        /// <param name="vsInput"></param>
        /// <returns></returns>
        public static string CompileSQL(string vsInput)
        {
            // Each single quote is doubled so the text can sit inside a quoted SQL literal, and
            // the result is then trimmed; for example, " O'Neil " becomes O''Neil. A null input
            // throws.
            return vsInput.Replace("'", "''").Trim().ToString();
        }       

        public enum Objects
        {
            Document, Task, Part, ChangeRequest, ChangeNote, Project, WorkBreakdownStructure,
            BillofMaterial, ProductStructrue, MinutesofMeeting, PartGroup, ProjectLineItem, WorkFlow,
            Transmittal
        }
        /// <summary>
        /// The integer value of each member is what SEARCH_MODULE stores in the search cache file
        /// (Project is 0 and Workspace is 43), so inserting or reordering members changes which
        /// cached values a module finds.
        /// </summary>
        public enum SearhModule
        {
            Project, DCN, DCR, Transmittal, Systems, WBS, WBSMaster, WBSTask,
            MOM, USER, CUSTOMER, LifeCycleStatusMaster, RevisionSeries, SystemMaster, ChangeReqNarration, CauseCodeMaster, ReasonForChange, Checklist, CheckListPoints, ProjectType, PrintPurpose, Comment,
            TransmittalType, TypeOfAction, BoardMaster, BlockMaster, TemplateMaster, ExplorerView, ActionPoints,
            DisciplineMaster, ProjectPositionMaster, ApprovalStatusCode, InternalStatusCode, OtherUnitMaster, VendorMaster, ApprovalReqMaster,
            UOMMaster, CustCharacteristics, CustClass, CustomerMaster, Explorer, TransmittalTemplate, AssocPurpose, Workspace, Activity, Timesheet, DonotShowUnpublishedDocHelp
        }

        /// <summary>
        /// To save the search value to the cache
        /// </summary>
        /// <param name="sValue"></param>
        /// <param name="eSearchModule"></param>
        public static void Save_SearchValueToCache(string sValue, CAccessGateway.SearhModule eSearchModule)
        {
            try
            {
                DataSet rdsSearchValues = null;
                // The cache lives in a Cache folder under the user's local app-data path, created
                // if missing; one file holds entries for all logins and modules.
                string sFileName = moTools.LocalUserAppDataPath + "\\Cache\\CurrentSearchValues.XML";
                if (!Directory.Exists(Path.GetDirectoryName(sFileName)))
                    Directory.CreateDirectory(Path.GetDirectoryName(sFileName));
                // A new file is written with an empty table whose primary key spans SEARCH_VALUE,
                // LOGIN_NAME and SEARCH_MODULE; writing the schema lets the ReadSchema call below
                // restore the column types and the key.
                if (File.Exists(sFileName) == false)
                {
                    rdsSearchValues = new DataSet();
                    rdsSearchValues.Tables.Add();
                    rdsSearchValues.Tables[0].Columns.Add("SEARCH_VALUE", typeof(System.String));
                    rdsSearchValues.Tables[0].Columns.Add("LOGIN_NAME", typeof(System.String));
                    rdsSearchValues.Tables[0].Columns.Add("SEARCH_MODULE", typeof(System.Int32));
                    rdsSearchValues.Tables[0].PrimaryKey = new DataColumn[] { rdsSearchValues.Tables[0].Columns["SEARCH_VALUE"], rdsSearchValues.Tables[0].Columns["LOGIN_NAME"], rdsSearchValues.Tables[0].Columns["SEARCH_MODULE"] };
                    rdsSearchValues.AcceptChanges();
                    rdsSearchValues.WriteXml(sFileName, XmlWriteMode.WriteSchema);
                }
                rdsSearchValues = null;
                rdsSearchValues = new DataSet();
                // The file is always read back from disk, so a freshly created file and an
                // existing one go through the same steps.
                rdsSearchValues.ReadXml(sFileName, XmlReadMode.ReadSchema);
                if (eSearchModule == SearhModule.Workspace)
                {
                    // Rows for the current login and this module are found by filter; for login
                    // abc and Workspace the filter is LOGIN_NAME = 'abc' AND SEARCH_MODULE = 43.
                    string sFilter = "LOGIN_NAME = '" + moTools.LoginName + "' AND SEARCH_MODULE = " + (int)eSearchModule;
                    DataRow[] FilteredRows = rdsSearchValues.Tables[0].Select(sFilter);
                    // Existing entries are overwritten in place, so the latest value replaces
                    // earlier ones instead of building a history; the file is rewritten after each
                    // updated row.
                    if (FilteredRows.Count() != 0)
                    {
                        foreach (DataRow oDrSearsh in FilteredRows)
                        {
                            oDrSearsh["SEARCH_VALUE"] = sValue;
                            oDrSearsh["LOGIN_NAME"] = moTools.LoginName;
                            oDrSearsh["SEARCH_MODULE"] = (int)eSearchModule;
                            rdsSearchValues.AcceptChanges();
                            rdsSearchValues.WriteXml(sFileName, XmlWriteMode.WriteSchema);
                        }
                    }
                    else
                    {
                        // With no entry yet, one new row is added and the whole file is rewritten.
                        DataRow dr = rdsSearchValues.Tables[0].NewRow();
                        dr["SEARCH_VALUE"] = sValue;
                        dr["LOGIN_NAME"] = moTools.LoginName;
                        dr["SEARCH_MODULE"] = (int)eSearchModule;
                        rdsSearchValues.Tables[0].Rows.Add(dr);
                        rdsSearchValues.AcceptChanges();
                        rdsSearchValues.WriteXml(sFileName, XmlWriteMode.WriteSchema);
                    }
                }
                else
                {
                    // Other modules go through the same replace-or-add steps as the Workspace
                    // branch, with the same filter shape.
                    string sFilter = "LOGIN_NAME = '" + moTools.LoginName + "' AND SEARCH_MODULE = " + (int)eSearchModule;
                    DataRow[] FilteredRows = rdsSearchValues.Tables[0].Select(sFilter);
                    if (FilteredRows.Count() != 0)
                    {
                        foreach (DataRow oDrSearsh in FilteredRows)
                        {
                            oDrSearsh["SEARCH_VALUE"] = sValue;
                            oDrSearsh["LOGIN_NAME"] = moTools.LoginName;
                            oDrSearsh["SEARCH_MODULE"] = (int)eSearchModule;
                            rdsSearchValues.AcceptChanges();
                            rdsSearchValues.WriteXml(sFileName, XmlWriteMode.WriteSchema);
                        }
                    }
                    else
                    {
                        DataRow dr = rdsSearchValues.Tables[0].NewRow();
                        dr["SEARCH_VALUE"] = sValue;
                        dr["LOGIN_NAME"] = moTools.LoginName;
                        dr["SEARCH_MODULE"] = (int)eSearchModule;
                        rdsSearchValues.Tables[0].Rows.Add(dr);
                        rdsSearchValues.AcceptChanges();
                        rdsSearchValues.WriteXml(sFileName, XmlWriteMode.WriteSchema);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// To fill the combobox with search values
        /// </summary>
        /// <param name="ComboBoxToFill"></param>
        /// <param name="ModuleName"></param>
        public static void FillSearchCombo(ToolStripComboBox ComboBoxToFill, CAccessGateway.SearhModule ModuleName)
        {
            try
            {
                // The combo is cleared first, so it ends up empty when the cache has nothing for
                // this module or the read fails.
                ComboBoxToFill.Items.Clear();
                ArrayList SearchValues = Get_SearchValueFromCache(ModuleName);
                if (SearchValues.Count == 0)
                    return;
                for (int i = 0; i < SearchValues.Count; i++)
                    ComboBoxToFill.Items.Add(SearchValues[i].ToString());
            }
            catch { }
        }

        /// <summary>
        /// To get searches
        /// </summary>
        /// <param name="eSearchModule"></param>
        /// <returns></returns>
        public static ArrayList Get_SearchValueFromCache(CAccessGateway.SearhModule eSearchModule)
        {
            ArrayList oArlList = new ArrayList(0);
            try
            {
                // Uses the same path as Save_SearchValueToCache; a missing file raises an
                // exception whose text is fetched through moTools, but the catch below discards it
                // and the empty list is returned.
                string sFileName = moTools.LocalUserAppDataPath + "\\Cache\\CurrentSearchValues.XML";
                if (File.Exists(sFileName) == false)
                   throw new Exception(moTools.GetMessage("Cash file does not exist.",1500000,true));
                DataSet rdsSearchValues = new DataSet();
                rdsSearchValues.ReadXml(sFileName, XmlReadMode.ReadSchema);
                string sFilter = "LOGIN_NAME = '" + moTools.LoginName + "' AND SEARCH_MODULE = " + (int)eSearchModule;
                // Values come back in table row order, limited to the current login and the given
                // module.
                DataRow[] FilteredRows = rdsSearchValues.Tables[0].Select(sFilter);
                foreach (DataRow oDrSearch in FilteredRows)
                    oArlList.Add(oDrSearch["SEARCH_VALUE"].ToString());
                
            }
            catch { }
            return oArlList;
        }

        /// <summary>
        /// To get the status of an order
        /// </summary>
        /// <param name="viOrderID">Order Id</param>
        /// <param name="riOrderStatus">Order Status</param>
        /// <param name="rsErr">Error</param>
        /// <returns>Return Code</returns>
        public static CEnum.ReturnCodes Get_Order_Status(int viOrderID, ref int riOrderStatus, ref string rsErr)
        {
            CEnum.ReturnCodes oRetVal = CEnum.ReturnCodes.Error;
            string[] asSql = new string[1];
            DataSet odsStatus = new DataSet();
            try                                                                                                                                                
            {
                // Reads the STATUS column of one order; an Error from GetData is returned at once
                // with its rsErr, and any other code goes on to the row check.
                asSql[0] = "*, SELECT STATUS FROM ORDER_MASTER WHERE ORDER_ID = " + viOrderID;
                oRetVal = GetData(asSql, ref odsStatus, ref rsErr);
                if (oRetVal == CEnum.ReturnCodes.Error) return oRetVal;
                // No table or no rows is reported as Error with message M_6063, not as Empty.
                if (odsStatus == null || odsStatus.Tables.Count == 0 || odsStatus.Tables[0].Rows.Count == 0) 
                {
                    rsErr = MsgManager.GetMessage("M_6063");
                    return CEnum.ReturnCodes.Error;
                }
                // The value is converted from its string form, so non-numeric STATUS text makes
                // Convert.ToInt32 throw and its message goes to rsErr.
                riOrderStatus = System.Convert.ToInt32(odsStatus.Tables[0].Rows[0]["STATUS"].ToString());
                oRetVal = CEnum.ReturnCodes.Success;
            }
            catch (Exception oExp)
            {
                rsErr = oExp.Message;
            }
            return oRetVal;
        }



        /// <summary>
        /// Checks whether a login belongs to group code 1 in USERS_IN_GROUP. An empty name gives
        /// Error with message M_6320 without a query. A successful query with no table or no rows
        /// gives Empty, and at least one row leaves Success. The name goes through CompileSQL,
        /// which doubles single quotes, inside an N'' literal.
        /// </summary>
        public static CEnum.ReturnCodes GetAdminAccess(string sLoginName, ref string rsErr)
        {
            CEnum.ReturnCodes oRetVal = CEnum.ReturnCodes.Error;
            string[] asSql = new string[1];
            DataSet odsStatus = new DataSet();
            try
            {
                if (sLoginName == string.Empty)
                {
                    rsErr = MsgManager.GetMessage("M_6320");
                    return oRetVal;
                }
                asSql[0] = "*,Select LOGIN_NAME from USERS_IN_GROUP  where UPPER(LOGIN_NAME) =N'" + CompileSQL(sLoginName) +"'   and GROUP_CODE = 1";
                oRetVal = GetData(asSql, ref odsStatus, ref rsErr);
                if (oRetVal == CEnum.ReturnCodes.Success)
                {
                    if (odsStatus == null || odsStatus.Tables.Count.Equals(0))
                    {

                        oRetVal = CEnum.ReturnCodes.Empty;
                        return oRetVal;
                    }
                    else if (odsStatus.Tables[0].Rows.Count.Equals(0))
                    {
                        oRetVal = CEnum.ReturnCodes.Empty;
                        return oRetVal;
                    }

                }//succeed
            }
            catch (Exception oExp)
            {
                rsErr = oExp.Message;
            }
            return oRetVal;
        }

        /// <summary>
        /// To get a single field value in a table
        /// </summary>
        /// <param name="sQuery">Query for getting Field value</param>
        /// <param name="srFieldValue">o/p-Field value</param>
        /// <param name="srErrFieldValue">o/p-Error</param>
        /// <returns>Success/failure</returns>
        public static CEnum.ReturnCodes GetFieldValue(string sQuery, ref string srFieldValue, ref string srErrFieldValue)
        {
            string[] sSQL = new string[1];
            DataSet oDsFields = null;
            CEnum.ReturnCodes iRetVal = CEnum.ReturnCodes.Error;
            CEnum.ReturnCodes iReturn = CEnum.ReturnCodes.Error;
            //Initilaize
            srFieldValue = "";

            try
            {
                // An empty query returns Empty at once without touching the database; otherwise
                // the "*, " prefix is added to the caller's text.
                if (sQuery != "")
                {
                    sSQL[0] = "*, " + sQuery;
                }
                else
                {
                    return CEnum.ReturnCodes.Empty;
                }

                iRetVal = GetData(sSQL, ref oDsFields, ref srErrFieldValue);
                // Only the first column of the first row is returned; a successful query with no
                // rows leaves the result at Error with srFieldValue empty.
                if (iRetVal == CEnum.ReturnCodes.Success)
                {
                    if (oDsFields != null && oDsFields.Tables.Count > 0 && oDsFields.Tables[0].Rows.Count > 0)
                    {
                        srFieldValue = oDsFields.Tables[0].Rows[0].ItemArray[0].ToString();
                        iReturn = CEnum.ReturnCodes.Success;
                    }
                }
            }
            catch (Exception oExp)
            {
                srErrFieldValue = oExp.Message;
            }
            finally
            {
                sSQL = null;
                oDsFields = null;
            }

            return iReturn;
        }

        /// <summary>
        /// To get the count based on table and condition passed
        /// </summary>
        /// <param name="sTableName">Table Name</param>
        /// <param name="sFilterCondition">Condition passed</param>
        /// <param name="irCount">o/p - Count</param>
        /// <param name="srErrCount">o/p -Error</param>
        /// <returns>Success/Failure</returns>
        public static CEnum.ReturnCodes GetCount(string sTableName, string sFilterCondition, ref int irCount, ref string srErrCount)
        {
            string[] sSQL = new string[1];
            DataSet oDsFields = null;
            CEnum.ReturnCodes iRetVal = CEnum.ReturnCodes.Error;
            CEnum.ReturnCodes iReturn = CEnum.ReturnCodes.Error;
            //Initilaize
            irCount = 0;
            try
            {
                // The table name and condition are inserted as given; table ORDER_MASTER with
                // condition STATUS=2 gives "*,SELECT count(*) FROM ORDER_MASTER where STATUS=2",
                // and an empty condition counts the whole table.
                if (sFilterCondition != "")
                {
                    sSQL[0] = "*,SELECT count(*) FROM " + sTableName + " where " + sFilterCondition;
                }
                else if (sFilterCondition == "")
                {
                    sSQL[0] = "*,SELECT count(*) FROM " + sTableName;
                }
                iRetVal = GetData(sSQL, ref oDsFields, ref srErrCount);
                if (iRetVal == CEnum.ReturnCodes.Success)
                {
                    if (oDsFields != null && oDsFields.Tables.Count > 0)
                    {
                        // The count is parsed from the first cell of the first row; a result table
                        // with no rows throws, and the message ends up in srErrCount.
                        irCount = int.Parse(oDsFields.Tables[0].Rows[0].ItemArray[0].ToString());
                        iReturn = CEnum.ReturnCodes.Success;
                    }
                }
            }
            catch (Exception oExp)
            {
                srErrCount = oExp.Message;
            }
            finally
            {
                sSQL = null;
                oDsFields = null;
            }

            return iReturn;
        }
        /// <summary>
        /// Generic function to get a single field value
        /// </summary>
        /// <param name="sColumName"></param>
        /// <param name="sTableName"></param>
        /// <param name="sFilterCondition"></param>
        /// <param name="srFieldValue"></param>
        /// <param name="srErrFieldValue"></param>
        /// <returns></returns>
        public static CEnum.ReturnCodes GetFieldValue(string sColumName, string sTableName, string sFilterCondition, ref string srFieldValue, ref string srErrFieldValue)
        {
            string[] sSQL = new string[1];
            DataSet oDsFields = null;
            CEnum.ReturnCodes iRetVal = CEnum.ReturnCodes.Error;
            CEnum.ReturnCodes iReturn = CEnum.ReturnCodes.Error;
            //Initilaize
            srFieldValue = "";
            try
            {
                // Same shape as GetCount, with the column in place of count(*); column ORDER_NO,
                // table ORDER_MASTER and condition ORDER_ID=7 give "*,SELECT ORDER_NO FROM
                // ORDER_MASTER where ORDER_ID=7".
                if (sFilterCondition != "")
                {
                    sSQL[0] = "*,SELECT " + sColumName + " FROM " + sTableName + " where " + sFilterCondition;
                }
                if (sFilterCondition == "")
                {
                    sSQL[0] = "*,SELECT " + sColumName + " FROM " + sTableName;
                }
                iRetVal = GetData(sSQL, ref oDsFields, ref srErrFieldValue);
                if (iRetVal == CEnum.ReturnCodes.Success)
                {
                    // As in the query overload, a successful query with no rows returns Error and
                    // srFieldValue stays empty.
                    if (oDsFields != null && oDsFields.Tables.Count > 0 && oDsFields.Tables[0].Rows.Count > 0)
                    {
                        srFieldValue = oDsFields.Tables[0].Rows[0].ItemArray[0].ToString();
                        iReturn = CEnum.ReturnCodes.Success;
                    }
                }
            }
            catch (Exception oExp)
            {
                srErrFieldValue = oExp.Message;
            }
            finally
            {
                sSQL = null;
                oDsFields = null;
            }

            return iReturn;
        }


        /// <summary>
        /// Returns whether the input is a number or not
        /// </summary>
        /// <returns></returns>
        public static bool IsNumeric(object Expression)
        {
            try
            {
                Boolean isNum;
                double result;
                // NumberStyles.Any with the invariant format accepts signs, a decimal point,
                // thousands separators, exponents and parentheses, so 1,234.5, -3e2 and (12) all
                // count as numeric; a null Expression becomes an empty string and gives false.
                isNum = double.TryParse(Convert.ToString(Expression), System.Globalization.NumberStyles.Any,
                                        System.Globalization.NumberFormatInfo.InvariantInfo,
                                        out result);
                return isNum;
            }
            catch (Exception oExp)
            {
                throw new Exception(oExp.Message);
            }
        }
    }
    /// <summary>
    /// Has no members beyond a public parameterless constructor.
    /// </summary>
    public class CDirectAccess
    {
        public CDirectAccess()
        {
        }

    }

}
