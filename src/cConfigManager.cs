using System;
using System.Data;
using System.IO;

using WMsg;
namespace WBizLogics
{
    //This class handles all config file functions

    public static class CConfigManager
    {
        //Function: block calls this function to write key-value pair
        //Parameters: (All of them are passed to the function.) 
        //vsApp - block name that you need to write
        //vsKey - key name for which you need to change the value
        //vsValue - value of the type (string) that contains the new value to be stored
        //rsErr - the reference variable passed that contains the error message
        //return value:
        //enumerator: 1 Success
        //success or failure message in rsErr
        public static int WriteData(string vsApp, string vsKey, string vsValue, string vsFile, ref string rsErr)
        {
            // 0 means failure. Only a completed write sets Success.
            int iRetVal = 0;
            string[] sKeys = new string[2];

            string[] aKeyValue = new string[3];
            DataRow drFnd;
            DataSet dsFiles = null;

            sKeys[0] = vsApp;
            sKeys[1] = vsKey;
            // Blank or whitespace-only names are rejected before the file is touched.
            if (vsApp.Trim() == "" || vsKey.Trim() == "")
            {
                rsErr = MsgManager.GetMessage("M_6283");
            }
            else if (!(OpenConfigFile(vsFile, ref dsFiles, ref rsErr) == (int)CEnum.ReturnCodes.Success))
            {
                rsErr = MsgManager.GetMessage("M_6034") + rsErr;
            }
            else
            {
                try
                {
                    if (dsFiles.Tables[0].Rows.Count > 0)
                    {
                        // Rows.Find uses the primary key (APP_NAME, KEY_NAME), which comes from
                        // the stored schema or from OpenConfigFile. Without that key Find throws,
                        // and the exception is reported as a write error.
                        drFnd = dsFiles.Tables[0].Rows.Find(sKeys);
                        if (drFnd == null)
                        {
                            //We are changing the value of an un-existing key, so add and select into the dataset
                            aKeyValue[0] = vsApp;
                            aKeyValue[1] = vsKey;
                            aKeyValue[2] = vsValue;
                            // Values go in column order: app, key, value. Adding a row with a
                            // duplicate app and key would throw, which is why Find runs first.
                            drFnd = dsFiles.Tables[0].Rows.Add(aKeyValue);
                        }
                        else
                        {
                            drFnd["KEY_VALUE"] = vsValue;
                        }
                    }
                    else
                    {
                        aKeyValue[0] = vsApp;
                        aKeyValue[1] = vsKey;
                        aKeyValue[2] = vsValue;
                        drFnd = dsFiles.Tables[0].Rows.Add(aKeyValue);
                    }

                    // The schema is written with the data so that the next ReadXml keeps the
                    // primary key that Find depends on.
                    dsFiles.WriteXml(vsFile, XmlWriteMode.WriteSchema);
                    iRetVal = (int)CEnum.ReturnCodes.Success;
                }
                catch (Exception exp)
                {
                    rsErr = MsgManager.GetMessage("M_6254") + exp.Message;
                }
            }
            return iRetVal;
        }
        //Function: block calls this function to delete key-value pair from the config file
        //Parameters: (All of them are passed to the function.) 
        //vsApp - block name that you need to write
        //vsKey - key name to be deleted
        //rsErr - the reference variable passed that contains the error message
        //return value:
        //enumerator: 1 Success
        //success or failure message in rsErr
        public static int EraseKey(string vsApp, string vsKey, string vsFile, ref string rsErr)
        {
            int iRetVal = 0;
            string[] sKeys = new string[2];

            string[] aKeyValue = new string[3];
            DataRow drFnd;
            DataSet dsFiles = new DataSet();

            sKeys[0] = vsApp;
            sKeys[1] = vsKey;
            if (vsApp.Trim() == "" || vsKey.Trim() == "")
            {
                rsErr = MsgManager.GetMessage("M_6283");
            }
            else if (!File.Exists(vsFile))
            {
                // Unlike WriteData, erasing requires the file to exist already.
                rsErr = MsgManager.GetMessage("M_5527") + vsFile + " Does not exist";
            }
            else
            {
                try
                {
                    dsFiles.ReadXml(vsFile, XmlReadMode.ReadSchema);
                    // Only the first table is checked for its name; any other table name is
                    // rejected.
                    if (dsFiles.Tables[0].TableName != "CONFIG_DATA")
                        rsErr = MsgManager.GetMessage("M_6291");
                    else
                        if (dsFiles.Tables["CONFIG_DATA"].Rows.Count == 0)
                        rsErr = MsgManager.GetMessage("M_5528");
                    else
                    {
                        drFnd = dsFiles.Tables["CONFIG_DATA"].Rows.Find(sKeys);
                        if (drFnd == null)
                        {
                            rsErr = MsgManager.GetMessage("M_7075") + vsKey + " Does not exist";
                            // A key that is not found returns Error, which differs from the 0
                            // returned for the other failures.
                            iRetVal = (int)CEnum.ReturnCodes.Error;
                        }
                        else
                        {
                            // The row is marked deleted before the write; WriteXml leaves deleted
                            // rows out of the current data.
                            drFnd.Delete();
                            dsFiles.WriteXml(vsFile, XmlWriteMode.WriteSchema);
                            iRetVal = (int)CEnum.ReturnCodes.Success;
                        }
                    }
                }
                catch (Exception exp)
                {
                    rsErr = exp.Message;
                }
            }
            return iRetVal;
        }
        /// <summary>
        /// Reads the file with its schema if it exists. Otherwise it builds an empty CONFIG_DATA
        /// table with three non-null string columns keyed on APP_NAME and KEY_NAME. The file itself
        /// is not created here.
        /// </summary>
        private static int OpenConfigFile(string vsFile, ref DataSet roDS, ref string rsErr)
        {
            int iRetVal = 0;
            DataColumn[] aPKCols = new DataColumn[2];
            rsErr = "";

            if (File.Exists(vsFile))
            {
                try
                {
                    roDS = null;
                    roDS = new DataSet();
                    roDS.ReadXml(vsFile, XmlReadMode.ReadSchema);
                    iRetVal = (int)CEnum.ReturnCodes.Success;
                }
                catch (Exception exp)
                {
                    rsErr = exp.Message;
                }
            }
            else
            {
                try
                {
                    roDS = null;
                    roDS = new DataSet();
                    DataColumn[] aryColumns = new DataColumn[3];
                    aryColumns[0] = new DataColumn();
                    aryColumns[1] = new DataColumn();
                    aryColumns[2] = new DataColumn();

                    roDS.Tables.Add("CONFIG_DATA");

                    aryColumns[0].ColumnName = "APP_NAME";
                    aryColumns[0].DataType = Type.GetType("System.String");
                    aryColumns[0].AllowDBNull = false;
                    aryColumns[0].Caption = "APP_NAME";
                    aryColumns[0].DefaultValue = "";
                    roDS.Tables[0].Columns.Add(aryColumns[0]);

                    aryColumns[1].ColumnName = "KEY_NAME";
                    aryColumns[1].DataType = Type.GetType("System.String");
                    aryColumns[1].AllowDBNull = false;
                    aryColumns[1].Caption = "KEY_NAME";
                    aryColumns[1].DefaultValue = "";
                    roDS.Tables[0].Columns.Add(aryColumns[1]);

                    aryColumns[2].ColumnName = "KEY_VALUE";
                    aryColumns[2].DataType = Type.GetType("System.String");
                    aryColumns[2].AllowDBNull = false;
                    aryColumns[2].Caption = "KEY_VALUE";
                    aryColumns[2].DefaultValue = "";
                    roDS.Tables[0].Columns.Add(aryColumns[2]);

                    aPKCols[0] = roDS.Tables["CONFIG_DATA"].Columns["APP_NAME"];
                    aPKCols[1] = roDS.Tables["CONFIG_DATA"].Columns["KEY_NAME"];
                    // This composite key is what lets Rows.Find accept a two-element array of app
                    // and key.
                    roDS.Tables["CONFIG_DATA"].PrimaryKey = aPKCols;
                    iRetVal = (int)CEnum.ReturnCodes.Success;
                }
                catch (Exception exp)
                {
                    rsErr = exp.Message;
                }
            }


            return iRetVal;
        }

        //Function: block calls this function to read the value for the (App-key) pair
        //Parameters: (All of them are passed to the function.)
        //vsBlock - block name that you need to read
        //vsKey - key name for which you need to read the value
        //rsValue - value of the type (string) that contains the requested value for the (App-key)
        //rsErr - the reference variable passed that contains the error message
        //return value:
        //enumerator: 1 Success
        //0 Failure
        //-1 Error - there is an error
        //-2 Empty - there is no match found for the key
        //success or failure message in rsErr
        public static CEnum.ReturnCodes ReadData(string vsApp, string vsKey, ref string rsValue, string vsFile, ref string rsErr)
        {
            // Error is the default, so every path that does not explicitly succeed or report Empty
            // returns Error.
            CEnum.ReturnCodes iRetVal = CEnum.ReturnCodes.Error;
            string[] sKeys = new string[2];

            string[] aKeyValue = new string[3];
            DataRow drFnd;
            DataSet dsFiles = new DataSet();

            sKeys[0] = vsApp;
            sKeys[1] = vsKey;
            if (vsApp.Trim() == "" || vsKey.Trim() == "")
            {
                rsErr = MsgManager.GetMessage("M_6283");
            }
            else if (!File.Exists(vsFile))
            {
                rsErr = MsgManager.GetMessage("M_5527") + vsFile + " Does not exist";
            }
            else
            {
                try
                {
                    dsFiles.ReadXml(vsFile, XmlReadMode.ReadSchema);
                    if (dsFiles.Tables[0].TableName != "CONFIG_DATA")
                        rsErr = MsgManager.GetMessage("M_6291");
                    else
                        if (dsFiles.Tables["CONFIG_DATA"].Rows.Count == 0)
                        rsErr = MsgManager.GetMessage("M_5528");
                    else
                    {
                        drFnd = dsFiles.Tables["CONFIG_DATA"].Rows.Find(sKeys);
                        if (drFnd == null)
                        {
                            rsErr = MsgManager.GetMessage("M_7075") + vsKey + " Does not exist";
                            // A missing key returns Empty rather than Error, so callers can tell a
                            // missing key apart from a failed read.
                            iRetVal = CEnum.ReturnCodes.Empty;
                        }
                        else
                        {
                            // A null column value gives an empty string. rsValue is left unchanged
                            // on every path that does not succeed.
                            if (drFnd["KEY_VALUE"] == null)
                                rsValue = "";
                            else
                                rsValue = drFnd["KEY_VALUE"].ToString();
                            iRetVal = CEnum.ReturnCodes.Success;
                        }
                    }
                }
                catch (Exception exp)
                {
                    rsErr = exp.Message;
                }
            }
            return iRetVal;
        }

    }
}
