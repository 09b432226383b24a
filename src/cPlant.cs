/*
 * Reads and writes plant master rows, the user-to-plant links, object-to-plant links and per-plant
 * attribute values, all through SQL text assembled in the methods. Reads go through oTools.GetData
 * into a DataSet passed by ref. Writes go through oTools.ExecuteSQL, except CreatePlant and
 * UpdatePlant, which use the static CAccessGateway helpers. Every public method catches its own
 * exceptions and reports failure through its return value and the sErr or rsErr string. Attribute
 * values sit in OBJECT_ATTRIBUTE_VALUES, one column per attribute name, keyed by object type,
 * object id, revision and plant. GetAttributeValues fills a dataset whose CHAR_VALUE column the
 * caller edits and SaveAttributeValues writes back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Collections;
using System.Globalization;
using Shared;
using WMsg;

namespace WBizLogics
{
    public class cPlant
    {
        /// <summary>
        /// Set only by the ref constructor, so every method that reaches oTools needs an instance
        /// built that way. With the parameterless constructor, those calls raise
        /// NullReferenceException, which each method's catch turns into an error return. In the
        /// catches that log, the ErrorLog call then fails too and is swallowed.
        /// </summary>
        private Tools oTools;
        public cPlant()
        {

        }

        /// <summary>
        /// Keeps the reference passed by the caller; the same object then serves every GetData,
        /// ExecuteSQL, CompileSQL and ErrorLog call below.
        /// </summary>
        public cPlant(ref Tools roTools)
        {
            try
            {
                oTools = roTools;
            }
            catch { }
        }

        #region GET Calls

        /// <summary>
        /// This method fetches the list of all the plants Database.
        /// </summary>
        /// <param name="oDsPlantList">DataSet which contains the Plant List</param>
        /// <param name="sErr">It will return if any error has occured</param>
        /// <returns>An integer return value that indicates success or error.</returns>
        /// <remarks>
        /// Function Name : GetPlantList
        /// </remarks>
        public int GetPlantList(ref DataSet oDsPlantList, ref string sErr)
        {
            // Stays -1 if an exception is thrown before GetData returns a value.
            int iRetVal = -1;
            string[] sSql = new string[1];
            sErr = string.Empty;
            try
            {
                // Returns the four plant columns for every plant, sorted by PLANT_CODE; the
                // leading "*," is the same form every GetData query in this class uses.
                sSql[0] = "*,SELECT PLANT_ID,PLANT_CODE,PLANT_DESC,LOCATION FROM PLANT_MASTER ORDER BY PLANT_CODE";
                // GetData's own return value and error text go back to the caller unchanged.
                iRetVal = oTools.GetData(oTools.Native, sSql, ref oDsPlantList, ref sErr);
                return iRetVal;
            }
            catch (Exception ex)
            {
                try
                {
                    // A failure inside ErrorLog is swallowed so that the caller still receives -1
                    // instead of a second exception.
                    oTools.ErrorLog(ex.ToString(), ex.Message, "GetPlantList", "cPlant.cs", "WBizLogics");
                }
                catch { }
                return iRetVal;
            }
            finally
            {
                sSql = null;
            }
        }

        /// <summary>
        /// This method is Used to create a new Plant.
        /// </summary>
        /// <param name="oDsPlant">DataSet which contains the Plant Details</param>
        /// <param name="sErr">It will return if any error has occured</param>
        /// <returns>An enum return value that indicates success or error.</returns>
        /// <remarks>
        /// Function Name : CreatePlant
        /// </remarks>
        public CEnum.ReturnCodes CreatePlant(ref DataSet oDsPlant, ref string sErr)
        {
            // Starts as Error, so a null dataset, a dataset without rows, or a failed counter
            // lookup all end at the final return with Error.
            CEnum.ReturnCodes iRetVal = CEnum.ReturnCodes.Error;
            string[] sSql = new string[1];
            string[] sReturn = new string[1];
            int lPlantID = 0;
            try
            {
                // Only the first row of the first table is read or written; any further rows are
                // ignored.
                if (oDsPlant != null && oDsPlant.Tables.Count > 0 && oDsPlant.Tables[0].Rows.Count > 0)
                {
                    // DBNull.ToString() yields an empty string, so a null column fails this check
                    // just like an empty one. The checks run in order code, description, location,
                    // and the first blank one sets sErr and returns Error.
                    if (oDsPlant.Tables[0].Rows[0]["PLANT_CODE"].ToString() == "")
                    {
                        sErr = MsgManager.GetMessage("M_6630");
                        return iRetVal;
                    }
                    if (oDsPlant.Tables[0].Rows[0]["PLANT_DESC"].ToString() == "")
                    {
                        sErr = MsgManager.GetMessage("M_6633");
                        return iRetVal;
                    }
                    if (oDsPlant.Tables[0].Rows[0]["LOCATION"].ToString() == "")
                    {
                        sErr = MsgManager.GetMessage("M_6632");
                        return iRetVal;
                    }
                    // Takes the next value of the NEXT_PLANT_ID counter in SYS_COUNTERS into
                    // lPlantID. The insert below needs both a Success result and a positive id.
                    iRetVal = CAccessGateway.GetNextID("NEXT_PLANT_ID", "SYS_COUNTERS", ref lPlantID, ref sErr);
                    if (iRetVal == CEnum.ReturnCodes.Success && lPlantID > 0)
                    {
                        // The id goes in as a number. Each text value passes through
                        // CAccessGateway.CompileSQL and is placed in an N'...' literal.
                        sSql[0] = " INSERT INTO PLANT_MASTER(PLANT_ID,PLANT_CODE,PLANT_DESC,LOCATION) VALUES(" + lPlantID + ",N'" + CAccessGateway.CompileSQL(oDsPlant.Tables[0].Rows[0]["PLANT_CODE"].ToString()) + "',N'" + CAccessGateway.CompileSQL(oDsPlant.Tables[0].Rows[0]["PLANT_DESC"].ToString()) + "',N'" + CAccessGateway.CompileSQL(oDsPlant.Tables[0].Rows[0]["LOCATION"].ToString()) + "')";
                        iRetVal = CAccessGateway.ExecuteSQL(sSql, ref sReturn, ref sErr);
                        if (iRetVal == CEnum.ReturnCodes.Success)
                        {
                            // The new id is written back into the caller's row, and AcceptChanges
                            // then marks the dataset as unchanged. If the insert fails,
                            // ExecuteSQL's code is returned at the end and PLANT_ID keeps its old
                            // value.
                            oDsPlant.Tables[0].Rows[0]["PLANT_ID"] = lPlantID;
                            oDsPlant.AcceptChanges();
                            return iRetVal;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the message is returned; unlike GetPlantList, nothing is sent to ErrorLog
                // here.
                sErr = ex.Message;
                return iRetVal;
            }
            finally
            {
                sSql = null;
            }
            return iRetVal;
        }

        /// <summary>
        /// This method is Used to update Plant Details.
        /// </summary>
        /// <returns>An integer return value that indicates success or error.</returns>
        /// <remarks>
        /// Function Name : UpdatePlant
        /// </remarks>
        public CEnum.ReturnCodes UpdatePlant(ref DataSet oDsPlant, ref string sErr)
        {
            CEnum.ReturnCodes iRetVal = CEnum.ReturnCodes.Error;
            string[] sSql = new string[1];
            string[] sReturn = new string[1];
            // int.TryParse sets lPlantID to 0 when PLANT_ID is DBNull or not numeric, so the
            // UPDATE then targets PLANT_ID=0.
            int lPlantID = -1;

            try
            {
                if (oDsPlant != null && oDsPlant.Tables.Count > 0 && oDsPlant.Tables[0].Rows.Count > 0)
                {
                    if (oDsPlant.Tables[0].Rows[0]["PLANT_CODE"].ToString() == "")
                    {
                        sErr = MsgManager.GetMessage("M_6630");
                        return iRetVal;
                    }
                    if (oDsPlant.Tables[0].Rows[0]["PLANT_DESC"].ToString() == "")
                    {
                        sErr = MsgManager.GetMessage("M_6633");
                        return iRetVal;
                    }
                    if (oDsPlant.Tables[0].Rows[0]["LOCATION"].ToString() == "")
                    {
                        sErr = MsgManager.GetMessage("M_6632");
                        return iRetVal;
                    }
                    int.TryParse(oDsPlant.Tables[0].Rows[0]["PLANT_ID"].ToString(), out lPlantID);
                    // All three text columns of the matched plant are rewritten at once; the same
                    // blank checks as CreatePlant guard them.
                    sSql[0] = "UPDATE PLANT_MASTER SET PLANT_CODE=N'" + CAccessGateway.CompileSQL(oDsPlant.Tables[0].Rows[0]["PLANT_CODE"].ToString()) + "',PLANT_DESC=N'" + CAccessGateway.CompileSQL(oDsPlant.Tables[0].Rows[0]["PLANT_DESC"].ToString()) + "',LOCATION=N'" + CAccessGateway.CompileSQL(oDsPlant.Tables[0].Rows[0]["LOCATION"].ToString()) + "' WHERE PLANT_ID=" + lPlantID;
                    // ExecuteSQL's result is returned as is; a null or empty dataset skips the
                    // database and returns Error.
                    iRetVal = CAccessGateway.ExecuteSQL(sSql, ref sReturn, ref sErr);
                }
            }
            catch (Exception ex)
            {
                sErr = ex.Message;
                return iRetVal;
            }
            finally
            {
                sSql = null;
            }
            return iRetVal;
        }

        /// <summary>
        /// This method is Used to get user plant.
        /// </summary>
        /// <param name="oDsPlant">DataSet which contains the Current PlantID</param>
        /// <param name="sErr">It will return if any error has occured</param>
        /// <returns>An integer return value that indicates success or error.</returns>
        /// <remarks>
        /// Function Name : GetCurrentPlant
        /// </remarks>
        public int GetCurrentPlant(ref DataSet oDsPlant, ref string sErr)
        {
            int iRetVal = -1;
            string[] sSql = new string[1];
                try
                {
                    // Joins USER_PLANTS for the current oTools.LoginName and keeps only links
                    // flagged IS_DEFAULT=1. A login with no default link gives an empty table
                    // rather than an error code.
                    sSql[0] = "*,SELECT PM.PLANT_ID,PM.PLANT_CODE,PM.PLANT_DESC,PM.LOCATION FROM PLANT_MASTER PM INNER JOIN USER_PLANTS UP ON PM.PLANT_ID=UP.PLANT_ID AND UP.LOGIN_NAME=N'" + oTools.CompileSQL(oTools.LoginName) + "' AND UP.IS_DEFAULT=1";
                    iRetVal = oTools.GetData(oTools.Native, sSql, ref oDsPlant, ref sErr);
                    return iRetVal;
                }
                catch (Exception ex)
                {
                    sErr = ex.Message;
                    return iRetVal;
                }
                finally
                {
                    sSql = null;
                }
        }

        /// <summary>
        /// This method is Used to get all the plants to which the user has got access.
        /// </summary>
        /// <param name="oDsPlant">Dataset which contains the plants for the user</param>
        /// <param name="sErr">It will return if any error has occured</param>
        /// <returns>An integer return value that indicates success or error.</returns>
        /// <remarks>
        /// Function Name : UserPlants
        /// </remarks>
        public int UserPlants(ref DataSet oDsPlant, ref string sErr)
        {
            int iRetVal = -1;
            string[] sSql = new string[1];
            try
            {
                // Same join as GetCurrentPlant without the IS_DEFAULT filter, so every plant
                // linked to the login is returned.
                sSql[0] = "*,SELECT PM.PLANT_ID,PM.PLANT_CODE,PM.PLANT_DESC,PM.LOCATION FROM PLANT_MASTER PM INNER JOIN USER_PLANTS UP ON PM.PLANT_ID=UP.PLANT_ID AND UP.LOGIN_NAME=N'" + oTools.CompileSQL(oTools.LoginName) + "'";
                iRetVal = oTools.GetData(oTools.Native, sSql, ref oDsPlant, ref sErr);
                return iRetVal;
            }
            catch (Exception ex)
            {
                sErr = ex.Message;
                return iRetVal;
            }
            finally
            {
                sSql = null;
            }
        }
        #endregion

        #region Checking for Attribute Purpose

       

        /// <summary>
        /// Returns 1 when the named column of OBJECT_ATTRIBUTE_VALUES holds at least one non-null
        /// value and 0 when it holds none. It returns -1 for an empty or unknown name, a failed
        /// query, or a result without rows. It first reads the table's columns, then checks the
        /// name against them, then counts.
        /// </summary>
        public int AttrHasValue(string sFieldName, ref string rsErr)
        {
            int iRetVal = -1;
            string sTableName = string.Empty;
            string[] sSQL = new string[1];
            DataSet oDSAttr = null;

            try
            {

                // An empty name returns before any query. A null name throws
                // NullReferenceException here, which the catch turns into -1 with its message.
                if (sFieldName.Length == 0)
                    return -1;

                sTableName = "OBJECT_ATTRIBUTE_VALUES";

                DataSet oDSCols = null;
                string[] sSchemaSql = new string[1];
                // The condition 1=0 returns the table's columns with no rows, which is all
                // ResolveAttributeColumn needs.
                sSchemaSql[0] = "*,select * from " + sTableName + " where 1=0";
                if (oTools.GetData(oTools.Native, sSchemaSql, ref oDSCols, ref rsErr) == -1)
                    return -1;
                if (oDSCols == null || oDSCols.Tables.Count == 0)
                    return -1;
                // An unknown name makes ResolveAttributeColumn throw. The catch then returns -1
                // with rsErr set to "Unknown attribute column: " plus the name.
                sFieldName = ResolveAttributeColumn(oDSCols.Tables[0], sFieldName);

                // COUNT(column) counts only non-null values. For example, three rows of which two
                // hold a value give COUNT 2, and the method returns 1.
                sSQL[0] = "*,select count( " + sFieldName + ") as COUNT from " + sTableName
                            + " where " + sFieldName + " is not null";

                iRetVal = oTools.GetData(oTools.Native, sSQL, ref oDSAttr, ref rsErr);


                if (iRetVal == -1)
                    return -1;

                if (oDSAttr.Tables.Count > 0 && oDSAttr.Tables[0].Rows.Count > 0)
                {
                    // The count is read back as text and converted with Convert.ToInt32; a
                    // non-numeric value would throw and be caught as -1.
                    if (Convert.ToInt32(oDSAttr.Tables[0].Rows[0]["COUNT"].ToString()) > 0)
                        return 1;
                    else
                        return 0;
                }
                else
                    return -1;

            }
            catch (Exception ex)
            {
                rsErr = ex.Message;
                return -1;
            }

        }

        /// <summary>
        /// Trims the requested name, treating null as empty. It throws ArgumentException when the
        /// table is null, the name is blank or no column of that name exists. Otherwise it returns
        /// the ColumnName held by the schema table. AttrHasValue and SaveAttributeValues call it so
        /// that only names of existing columns are put into their SQL text.
        /// </summary>
        private static string ResolveAttributeColumn(DataTable oTable, string sName)
        {
            string sKey = (sName ?? string.Empty).Trim();
            if (oTable == null || sKey.Length == 0 || !oTable.Columns.Contains(sKey))
                throw new ArgumentException("Unknown attribute column: " + sName);
            return oTable.Columns[sKey].ColumnName;
        }

        public int ListAllAssignedAttribute(int iAttrCatId, ref System.Data.DataSet oDSAssigned, ref string rsErr)
        {
            string[] sSql = new string[1];
            // GetData writes its error into this local string; it reaches rsErr only through the
            // exception thrown below.
            string sErr = string.Empty;
            int iRetVal = -1;    //Return value
            try
            {
                sSql[0] = "*,SELECT * FROM ATTRIBUTE_CATEGORY_LINK WHERE ATTRIBUTE_CATEGORY_ID=" + iAttrCatId;
                iRetVal = oTools.GetData(oTools.Native, sSql, ref oDSAssigned, ref sErr);
                // A -1 from GetData becomes an exception, so its message takes the same path as
                // any other failure: into rsErr and ErrorLog. On success, rsErr is left untouched
                // and GetData's value is returned.
                if (iRetVal == -1)
                {
                    throw new Exception(sErr);
                }
            }
            catch (Exception ex)
            {
                rsErr = ex.Message;
                try
                {
                    oTools.ErrorLog(ex.ToString(), ex.Message, "ListAllAssignedAttribute", "cPlant", "WBizlogics");
                }
                catch { }
                iRetVal = -1; //Return -1
            }
            return iRetVal;
        }



        /// <summary>
        /// Returns 1 and sets sErr to message M_6841 when PLANT_ATTRIBUTE_CATEGORY_LINK has any row
        /// for the category. It returns 0 when it has none, and -1 when the dataset is missing or
        /// an exception occurs.
        /// </summary>
        public int CheckAttrCategoryIsAssigned(int iAttrCatID, ref string sErr)
        {
            int iRetVal = 1;
            sErr = "";
            DataSet oDsAttrCatID = null;
            string[] sSql = new string[1];

            try
            {
                sSql[0] = "*,SELECT * FROM PLANT_ATTRIBUTE_CATEGORY_LINK WHERE ATTRIBUTE_CATEGORY_ID=" + iAttrCatID;
                iRetVal = oTools.GetData(oTools.Native, sSql, ref oDsAttrCatID, ref sErr);
                // A -1 from GetData is returned as is, with its error text in sErr. Any other
                // value goes on to the row check.
                if (iRetVal != -1)
                {
                    if ((oDsAttrCatID != null) && (oDsAttrCatID.Tables.Count > 0))
                    {
                        if (oDsAttrCatID.Tables[0].Rows.Count > 0)
                        {
                            sErr = MsgManager.GetMessage("M_6841");
                            iRetVal = 1;
                        }
                        else
                        {
                            iRetVal = 0;
                        }
                    }
                    else
                    {
                        iRetVal = -1;
                    }
                }
            }
            catch
            {
                iRetVal = -1;
            }
            finally
            {
                oDsAttrCatID = null;
                sSql = null;
            }
            return iRetVal;
        }

        #endregion

        #region Plant Tab

        /// <summary>
        /// This method is to get the Plant Details and Whether that object is Already Extended/Created in that Plant.
        /// </summary>
        /// <param name="iObjectType">Which Type of the Object</param>
        /// <param name="iObjectId">The Object ID</param>
        /// <param name="oDsPlantData">Dataset contain the Plant Information</param>
        /// <param name="sErr">It will return if any error has occured</param>
        /// <returns>An enum return value that indicates Success or Error.</returns>
        /// <remarks>
        /// Function Name : GetPlantData
        /// </remarks>

        public CEnum.ReturnCodes GetPlantData(int iObjectType, int iObjectId, ref DataSet oDsPlantData, ref string sErr)
        {
            string[] sSql = new string[1];
            int iRetVal = -1;
            try
            {
                // The object's id and type sit in the LEFT JOIN condition rather than in a WHERE
                // clause, so plants with no link to the object still appear. Example: a plant
                // linked with OPERATION_TYPE 1 gives IS_AVAILABLE 1, CREATED_IN 0, CREATED_STATUS
                // 'EXTENDED'. An unlinked plant gives IS_AVAILABLE 0 and CREATED_IN 0, because
                // CASE on NULL matches no WHEN. Its CREATED_STATUS is null and its
                // OBJECT_ERP_STATUS is the status-0 text, because ISNULL maps null to 0.
                sSql[0] = "*,SELECT PM.PLANT_ID,PM.PLANT_CODE,PM.PLANT_DESC,CASE ISNULL(PO.PLANT_ID,0) WHEN 0 THEN 0 ELSE 1 END IS_AVAILABLE, CASE (PO.OPERATION_TYPE) WHEN 0 THEN 1 ELSE 0 END CREATED_IN, CASE (PO.OPERATION_TYPE) WHEN 0 THEN 'CREATED' WHEN 1 THEN 'EXTENDED' END CREATED_STATUS, CASE Isnull(PO.OBJECT_ERP_STATUS, 0) WHEN 0 THEN 'Created in Wrench' WHEN 1 THEN 'Available in Wrench and ERP'  WHEN 2 THEN 'Available in Interface Tables'   ELSE 'Data Error' END OBJECT_ERP_STATUS " +
                  " FROM PLANT_MASTER PM LEFT JOIN PLANT_OBJECTS PO ON PO.PLANT_ID=PM.PLANT_ID AND PO.OBJECT_ID= " + iObjectId + " AND PO.OBJECT_TYPE = " + iObjectType;
                iRetVal = oTools.GetData(oTools.Native, sSql, ref oDsPlantData, ref sErr);
                // Only a GetData result of 1 counts as Success here; GetData's error text stays in
                // sErr. The catch below logs but does not set sErr.
                if (iRetVal != 1)
                {
                    return CEnum.ReturnCodes.Error;
                }
                return CEnum.ReturnCodes.Success;
            }
            catch (Exception e)
            {
                try
                {
                    oTools.ErrorLog(e.ToString(), e.Message, "GetPlantData", "cPlant", "WBizlogics");
                }
                catch { }
                return CEnum.ReturnCodes.Error;
            }
        }

        /// <summary>
        /// This method is to Extend/Create the Object by Inserting a Row in Plant Object Table.
        /// </summary>
        /// <param name="iObjectType">Object Type</param>
        /// <param name="iObjectID">Object Id</param>
        /// <param name="iPlantId">Plant ID in which the Object should be Extended</param>
        /// <param name="iOperationType">Indicates the Type of OperatinType</param>
        /// <param name="sErr">It will return if any error has occured</param>
        /// <returns>An Integer return value that indicates Success or Error.</returns>
        /// <remarks>
        /// Function Name : LinkToPlant
        /// </remarks>
        public int LinkToPlant(int iObjectType, int iObjectID, int iPlantId, int iOperationType, ref string sErr)
        {
            string[] oSQL = new string[1];
            string[] sReturn = new string[1];
            int iReturn = -1;
            try
            {
                // Links the object to the plant with OBJECT_ERP_STATUS 0. The OPERATION_TYPE value
                // stored here is what GetPlantData reads as CREATED (0) or EXTENDED (1), and what
                // checkCanEditAttribute accepts when it is 0 or 1.
                oSQL[0] = "INSERT INTO PLANT_OBJECTS(OBJECT_TYPE, OBJECT_ID, PLANT_ID, OPERATION_TYPE,OBJECT_ERP_STATUS) VALUES(" + iObjectType + "," + iObjectID + "," + iPlantId + "," + iOperationType + ",0)";
                iReturn = oTools.ExecuteSQL(oTools.Native, oSQL, ref sReturn, ref sErr);
                return iReturn;
            }
            catch (Exception ex)
            {
                sErr = ex.Message;
                try
                {
                    oTools.ErrorLog(ex.ToString(), ex.Message, "LinkToPlant", "cPlant", "WBizlogics");
                }
                catch { }
                return -1;
            }
        }
        #endregion

        #region Plant Attribute Tab

        /// <summary>
        /// This Method is to Get the list of Attribute Details
        /// </summary>
        /// <param name="oDsAttributes">Dataset which contain the Attributes of the Object</param>
        /// <param name="sErr">It will return if any error has occured</param>
        /// <returns>An integer return value that indicates Success or Error.</returns>
        /// <remarks>
        /// Function Name : GetAttributes
        /// </remarks>

        public int GetAttributes(ref DataSet oDsAttributes, ref string sErr)
        {
            int iRetVal = -1;
            string[] sSql = new string[1];
            try
            {
                // Returns only attributes marked VISIBLE=1. DEFAULT_VALUE is aliased as CHAR_VALUE
                // so that the same column holds the default until GetAttributeValues overwrites it
                // with a stored value.
                sSql[0] = "*,SELECT ATTRIBUTE_ID,ATTRIBUTE_NAME,ATTRIBUTE_LABEL,DEFAULT_VALUE AS CHAR_VALUE,MANDATORY,  DATA_TYPE,FIELD_SIZE,DECIMAL_SIZE,LOV_TYPE FROM ATTRIBUTE_MASTER WHERE VISIBLE=1";
                iRetVal = oTools.GetData(oTools.Native, sSql, ref oDsAttributes, ref sErr);
                return iRetVal;
            }
            catch (Exception ex)
            {
                sErr = ex.Message;
                try
                {
                    oTools.ErrorLog(ex.ToString(), ex.Message, "GetAttributes", "cPlant", "WBizlogics");
                }
                catch { }
                return -1;
            }
        }

        /// <summary>
        /// This Method is to Get the list of Attribute Values for the present Object
        /// </summary>
        /// <param name="ObjectID">The Object Id</param>
        /// <param name="iObjectType">Type of the Object</param>
        /// <param name="iRevisionNo">Revision Number</param>
        /// <param name="iPlantID">Plant Id</param>
        /// <param name="oDsAttributeDetails">Dataset which contain the Attributes of the Object with Attribute Values</param>
        /// <param name="sErr">It will return if any error has occured</param>
        /// <returns>An integer return value that indicates Success or Error.</returns>
        /// <remarks>
        /// Function Name : GetAttributeValues
        /// </remarks>
        public int GetAttributeValues(int ObjectID, int iObjectType, int iRevisionNo, int iPlantID, ref DataSet oDsAttributeDetails, ref string sErr)
        {
            // Works in two passes. It loads the visible attribute definitions into the caller's
            // dataset, then reads the matching columns of the object's values row and copies each
            // value into the CHAR_VALUE of the attribute with that name.
            DataSet oDsObjAttrValues = new DataSet();
            DataRow oDRAttr;
            int iRetVal = -1;
            string[] sSql = new string[1];
            string sObjAttrName = string.Empty;
            ArrayList oArrAttrNames = new ArrayList();
            string sAttrName = string.Empty;

            try
            {
                // Same query as GetAttributes, so both methods return datasets of the same shape.
                sSql[0] = "*,SELECT ATTRIBUTE_ID,ATTRIBUTE_NAME,ATTRIBUTE_LABEL,DEFAULT_VALUE AS CHAR_VALUE,MANDATORY,  DATA_TYPE,FIELD_SIZE,DECIMAL_SIZE,LOV_TYPE FROM ATTRIBUTE_MASTER WHERE VISIBLE=1";
                iRetVal = oTools.GetData(oTools.Native, sSql, ref oDsAttributeDetails, ref sErr);
                // Any result other than 1 stops the method with -1, leaving sErr as GetData set
                // it.
                if (iRetVal != 1)
                    return -1;


                // With no attribute rows, the second query is skipped and the method still returns
                // 1.
                if (oDsAttributeDetails != null && oDsAttributeDetails.Tables.Count > 0 && oDsAttributeDetails.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < oDsAttributeDetails.Tables[0].Rows.Count; i++)
                    {
                        oDRAttr = oDsAttributeDetails.Tables[0].Rows[i];
                        // Builds the select list from the attribute names. For example, rows COLOR
                        // and WEIGHT give "COLOR,WEIGHT,", and the trailing comma is removed after
                        // the loop.
                        sObjAttrName = sObjAttrName + oDRAttr["ATTRIBUTE_NAME"].ToString() + ",";
                        // Appends an asterisk to the label of each row whose MANDATORY is "1".
                        // AcceptChanges after each row leaves the dataset with no pending changes.
                        if (oDRAttr["MANDATORY"].ToString() == "1")
                            oDRAttr["ATTRIBUTE_LABEL"] = oDRAttr["ATTRIBUTE_LABEL"].ToString() + "*";
                        oDsAttributeDetails.AcceptChanges();
                    }

                    sObjAttrName = sObjAttrName.Remove(sObjAttrName.Length - 1, 1);

                    // Attribute names are used directly as column names of
                    // OBJECT_ATTRIBUTE_VALUES, so each visible attribute must exist as a column
                    // there or the query fails and -1 is returned.
                    sSql[0] = "*, SELECT " + sObjAttrName + " FROM OBJECT_ATTRIBUTE_VALUES WHERE OBJECT_TYPE = " + iObjectType + " AND OBJECT_ID= " + ObjectID + " AND PLANT_ID= " + iPlantID + " AND OBJECT_REV_NO= " + iRevisionNo;
                    iRetVal = oTools.GetData(oTools.Native, sSql, ref oDsObjAttrValues, ref sErr);
                    if (iRetVal != 1)
                        return -1;
                    // Without a values row for this object, plant and revision, every CHAR_VALUE
                    // keeps its default and the method returns 1.
                    if (oDsObjAttrValues != null && oDsObjAttrValues.Tables.Count > 0 && oDsObjAttrValues.Tables[0].Rows.Count > 0)
                    {
                        foreach (DataColumn Dcol in oDsObjAttrValues.Tables[0].Columns)
                        {
                            oArrAttrNames.Add(Dcol.ColumnName);
                        }

                        for (int j = 0; j < oArrAttrNames.Count; j++)
                        {
                            sAttrName = oArrAttrNames[j].ToString();

                            // Only the first values row is read; the value, DBNull included, is
                            // copied as an object.
                            object sAttrValue = oDsObjAttrValues.Tables[0].Rows[0][sAttrName];

                            foreach (DataRow oDr in oDsAttributeDetails.Tables[0].Rows)
                            {
                                // The trimmed ATTRIBUTE_NAME must equal the column name exactly.
                                // Attributes with no matching column keep their default.
                                if (oDr["ATTRIBUTE_NAME"].ToString().Trim() == sAttrName)
                                {
                                    oDr["CHAR_VALUE"] = sAttrValue;
                                }
                            }
                            oDsAttributeDetails.AcceptChanges();
                        }
                    }
                }

                return 1;
            }//end try
            catch (Exception ex)
            {
                sErr = ex.Message;
                try
                {
                    oTools.ErrorLog(ex.ToString(), ex.Message, "GetAttributeValues", "cPlant", "WBizlogics");
                }
                catch { }
                return -1;
            }//eof catch
        }

        /// <summary>
        /// This method is to Save the Attributes values for a object
        /// </summary>
        /// <param name="iObjectID">Object Id</param>
        /// <param name="ObjectType">Object Type</param>
        /// <param name="iRevisionNo">Revision Number</param>
        /// <param name="iPlantID">Plant Id</param>
        /// <param name="oDsAttributeValues">Dataset containing the list of Attributes</param>
        /// <param name="sErr">It will return if any error has occured</param>
        /// <returns>An integer return value that indicates Success or Error.</returns>
        /// <remarks>
        /// Function Name : SaveAttributeValues
        /// </remarks>

        public int SaveAttributeValues(int iObjectID, int ObjectType, int iRevisionNo, int iPlantID, ref DataSet oDsAttributeValues, ref string sErr)
        {
            string[] sSqlNonQuery = new string[1];
            string[] sReturn = new string[1];
            string[] sSql = new string[1];
            string strColumn = string.Empty;
            string strValue = string.Empty;
            int Retval = -1;
            DataSet oDs = new DataSet();
            try
            {
                
                // Reads the existing row for the four key values. The result also supplies the
                // table's columns for ResolveAttributeColumn when no row exists.
                sSql[0] = "*, SELECT * FROM OBJECT_ATTRIBUTE_VALUES WHERE OBJECT_ID = " + iObjectID + " AND OBJECT_TYPE=" + ObjectType + "  AND OBJECT_REV_NO= " + iRevisionNo + " AND PLANT_ID= " + iPlantID;
                Retval = oTools.GetData(oTools.Native, sSql, ref oDs, ref sErr);
                if (Retval != 1)
                    throw new Exception(sErr);

                // If no table comes back, nothing is written and the method still returns 1.
                if (oDs != null && oDs.Tables.Count > 0)
                {
                    // Any row found means the values are updated in place; otherwise a new row is
                    // inserted.
                    DataRow[] drRef = oDs.Tables[0].Select("OBJECT_ID = " + iObjectID);
                    if (drRef.Length != 0)
                    {
                        sSqlNonQuery[0] = "UPDATE OBJECT_ATTRIBUTE_VALUES SET ";

                        // sSql[0] holds the bare prefix only so the comparison below can tell
                        // whether an assignment has been appended yet. A comma goes before each
                        // assignment after the first. Example: rows A with "x" and B blank give
                        // "UPDATE OBJECT_ATTRIBUTE_VALUES SET A=N'x', B= null WHERE ...".
                        sSql[0] = "UPDATE OBJECT_ATTRIBUTE_VALUES SET ";

                        foreach (DataRow Dr in oDsAttributeValues.Tables[0].Rows)
                        {
                            // Each ATTRIBUTE_NAME must name an existing column. Otherwise
                            // ResolveAttributeColumn throws before any SQL runs, and the method
                            // returns -1 with nothing written.
                            string sColName = ResolveAttributeColumn(oDs.Tables[0], Dr["ATTRIBUTE_NAME"].ToString());
                            if (sSqlNonQuery[0] != sSql[0])
                                sSqlNonQuery[0] = sSqlNonQuery[0] + ", ";
                            // DATA_TYPE "3" values are parsed with Convert.ToDateTime under the
                            // current culture and written as yyyy/MM/dd HH:mm using en-US
                            // formatting. Unparsable text throws and yields -1. A blank or
                            // whitespace-only value becomes SQL null.
                            if (Dr["DATA_TYPE"].ToString().Trim() == "3")
                            {
                                if (Dr["CHAR_VALUE"].ToString().Trim() != "")
                                {
                                    sSqlNonQuery[0] = sSqlNonQuery[0] + sColName + "=N'" + Convert.ToDateTime(Dr["CHAR_VALUE"].ToString().Trim()).ToString("yyyy/MM/dd HH:mm", CultureInfo.CreateSpecificCulture("en-US")) + "'";
                                }
                                else
                                {
                                    sSqlNonQuery[0] = sSqlNonQuery[0] + sColName + "= null";
                                }

                            }
                            else
                            {
                                if (Dr["CHAR_VALUE"].ToString().Trim() != "")
                                {
                                    // Trimming is used only to test for blank; the stored text is
                                    // the untrimmed value passed through oTools.CompileSQL.
                                    sSqlNonQuery[0] = sSqlNonQuery[0] + sColName + "=N'" + oTools.CompileSQL(Dr["CHAR_VALUE"].ToString()) + "'";
                                }
                                else
                                {
                                    sSqlNonQuery[0] = sSqlNonQuery[0] + sColName + "= null";
                                }
                            }
                        }
                        // The WHERE clause uses the same four keys as the select above, so only
                        // this object's row for this plant and revision changes.
                        sSqlNonQuery[0] = sSqlNonQuery[0] + " WHERE OBJECT_ID = " + iObjectID + " AND OBJECT_TYPE= " + ObjectType + "  AND OBJECT_REV_NO= " + iRevisionNo + " AND PLANT_ID= " + iPlantID;

                        Retval = oTools.ExecuteSQL(oTools.Native, sSqlNonQuery, ref sReturn, ref sErr);

                        if (Retval != 1)
                            throw new Exception(sErr);
                    }
                    else
                    {
                        foreach (DataRow Dr in oDsAttributeValues.Tables[0].Rows)
                        {
                            // The first row starts both the column list and the value list with
                            // the four key columns and values. Later rows append one column and
                            // one value each, so the two lists stay in the same order. Example:
                            // object type 5, id 10, revision 1, plant 2, COLOR "Red", WEIGHT blank
                            // gives "(OBJECT_TYPE, OBJECT_ID, OBJECT_REV_NO,PLANT_ID,COLOR,WEIGHT)
                            // VALUES (5,10,1,2,N'...',null)". N'...' holds the CompileSQL form of
                            // Red.
                            string sColName = ResolveAttributeColumn(oDs.Tables[0], Dr["ATTRIBUTE_NAME"].ToString());
                            if (strColumn != string.Empty)
                                strColumn = strColumn + "," + sColName;
                            else
                                strColumn = "Insert into OBJECT_ATTRIBUTE_VALUES (OBJECT_TYPE, OBJECT_ID, OBJECT_REV_NO,PLANT_ID," + sColName;

                            if (strValue != string.Empty)
                            {
                                if (Dr["DATA_TYPE"].ToString().Trim() == "3")
                                {
                                    if (Dr["CHAR_VALUE"].ToString().Trim() != "")
                                    {
                                        strValue = strValue + ",N'" + Convert.ToDateTime(Dr["CHAR_VALUE"].ToString().Trim()).ToString("yyyy/MM/dd HH:mm", CultureInfo.CreateSpecificCulture("en-US")) + "'";
                                    }
                                    else
                                    {
                                        strValue += ",null";
                                    }
                                }
                                else
                                {
                                    if (Dr["CHAR_VALUE"].ToString().Trim() != "")
                                    {
                                        strValue = strValue + ",N'" + oTools.CompileSQL(Dr["CHAR_VALUE"].ToString()) + "'";
                                    }
                                    else
                                    {
                                        strValue += ",null";
                                    }
                                }
                            }
                            else
                            {
                                if (Dr["DATA_TYPE"].ToString().Trim() == "3")
                                {
                                    if (Dr["CHAR_VALUE"].ToString().Trim() != "")
                                    {
                                        strValue = ObjectType.ToString() + "," + iObjectID.ToString() + "," + iRevisionNo.ToString() + "," + iPlantID + ",N'" + Convert.ToDateTime(Dr["CHAR_VALUE"].ToString().Trim()).ToString("yyyy/MM/dd HH:mm", CultureInfo.CreateSpecificCulture("en-US")) + "'";
                                    }
                                    else
                                    {
                                        strValue = ObjectType.ToString() + "," + iObjectID.ToString() + "," + iRevisionNo.ToString() + "," + iPlantID + ",null";
                                    }

                                }
                                else
                                {
                                    if (Dr["CHAR_VALUE"].ToString().Trim() != "")
                                    {
                                        strValue = ObjectType.ToString() + "," + iObjectID.ToString() + "," + iRevisionNo.ToString() + "," + iPlantID + ",N'" + oTools.CompileSQL(Dr["CHAR_VALUE"].ToString()) + "'";
                                    }
                                    else
                                    {
                                        strValue = ObjectType.ToString() + "," + iObjectID.ToString() + "," + iRevisionNo.ToString() + "," + iPlantID + ",null";
                                    }
                                }
                            }
                        }
                        sSqlNonQuery[0] = strColumn + ") VALUES (" + strValue + ")";
                        // With no attribute rows, strColumn stays empty, no insert runs and the
                        // method returns 1.
                        if (strColumn != "")
                        {
                            Retval = oTools.ExecuteSQL(oTools.Native, sSqlNonQuery, ref sReturn, ref sErr);
                            if (Retval != 1)
                                throw new Exception(sErr);
                        }
                    }
                }

                // 1 is returned when the statement succeeds.
                return 1;
            }
            catch (Exception ex)
            {
                sErr = ex.Message;
                try
                {
                    oTools.ErrorLog(ex.ToString(), ex.Message, "SaveAttributeValues", "cPlant", "WBizlogics");
                }
                catch { }
                return -1;
            }
        }
        #endregion

        #region Extended Object Related Methods

        /// <summary>
        /// This method is to whether the Object is extended in present plant or in master plant.
        /// </summary>
        /// <param name="iObjectType">Object Type</param>
        /// <param name="iObjectID">Object Id</param>
        /// <param name="iCanEdit">To Check whether the Attribute can be Edited or not</param>
        /// <param name="sErr">It will return if any error has occured</param>
        /// <returns>An integer return value that indicates Success or Error.</returns>
        /// <remarks>
        /// Function Name : checkCanEditAttribute
        /// </remarks>
        public int checkCanEditAttribute(int iObjectType, int iObjectID, ref int iCanEdit, ref string sErr)
        {
            sErr = "";
            int iRetVal = -1;
            int iExists = 0;
            string[] sSql = new string[1];
            DataSet oDsCount = new DataSet();
            try
            {
                // Counts links of the object to the plant held in oTools.miPlantID whose
                // OPERATION_TYPE is 0 or 1, the two values LinkToPlant stores for created and
                // extended objects.
                sSql[0] = "*,SELECT COUNT(*) AS COUNT FROM PLANT_OBJECTS WHERE OBJECT_ID=" + iObjectID + " AND PLANT_ID=" + oTools.miPlantID + " AND OBJECT_TYPE=" + iObjectType + " AND ( OPERATION_TYPE=0 OR OPERATION_TYPE=1)";
                iRetVal = oTools.GetData(oTools.Native, sSql, ref oDsCount, ref sErr);
                // iCanEdit is set to 1 for a count above zero and to 0 otherwise. It is left
                // unchanged when GetData does not return 1 or returns no rows. GetData's value is
                // what the method returns.
                if (iRetVal == 1)
                {
                    if (oDsCount != null && oDsCount.Tables.Count > 0 && oDsCount.Tables[0].Rows.Count > 0)
                    {
                        // A count that does not parse leaves iExists at 0, which makes iCanEdit 0.
                        int.TryParse(oDsCount.Tables[0].Rows[0]["COUNT"].ToString(), out iExists);
                        if (iExists > 0)
                        {
                            iCanEdit = 1;
                        }
                        else
                        {
                            iCanEdit = 0;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                iRetVal = -1;
                sErr = ex.Message;
                try
                {
                    oTools.ErrorLog(ex.ToString(), ex.Message, "checkCanEditAttribute", "cPlant", "WBizlogics");
                }
                catch { }
            }
            finally
            {
                sSql = null;
                oDsCount = null;
            }
            return iRetVal;
        }

    }
    #endregion

}
