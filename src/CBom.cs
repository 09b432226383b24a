/*
 * Reads BOM lookup tables and assembly parts into DataSets, and inserts or updates a BOM header
 * row. There are two data paths: the int-returning getters query through the Shared.Tools instance
 * given to the ref constructor and answer 1 or a negative code, while the other methods use the
 * static CAccessGateway and answer CEnum.ReturnCodes. Creating a header draws a new id from
 * SYS_COUNTERS and reads the server date, then inserts BOM_HDR and a matching PLANT_OBJECTS row,
 * and finally writes the id back into the caller's DataSet. Each query and write method catches
 * its own exceptions and reports the text through a ref message string.
 */
namespace WBizLogics
{
    using System;
    using System.Data;
    using System.Windows.Forms;
    using System.Globalization;
    using WMsg;
    using System.Xml.Schema;
    using System.Linq;

    public partial class CBom
    {
        #region Local Variables
        string sComment = null;
        string sFilterQuery = string.Empty;
        int iCount = 0;
        int iRet;
        string sFieldNames = string.Empty;
        string sJoinQuery = string.Empty;
        /// <summary>
        /// Assigned only by the ref constructor. GetAssemblies, GetBOMCategory and
        /// GetCircuitDependency read it. After the parameterless constructor the access throws
        /// inside their try, and they return -1.
        /// </summary>
        Shared.Tools oTools;
        public int iIsCustItem = 0;
        public bool bCopyItemSubItemNo = false;
        #endregion

        #region Public properties
        public string FieldNames
        {
            set { sFieldNames = value; }
            get { return sFieldNames; }
        }

        public string JoinQuery
        {
            set { sJoinQuery = value; }
            get { return sJoinQuery; }
        }

        /// <summary>
        /// This property has a setter only, so callers read the value through the public
        /// bCopyItemSubItemNo field.
        /// </summary>
        public bool CopyItemSubItemNo
        {
            set { bCopyItemSubItemNo = value; }
        }
        #endregion

        #region Constructors
        public CBom() { }

        /// <summary>
        /// Stores the caller's Tools reference. Only the reference is kept, so if the caller later
        /// assigns a different object to its own variable, this instance does not see it.
        /// </summary>
        public CBom(ref Shared.Tools roTools)
        {
            try
            {
                oTools = roTools;
            }
            catch { }
        }



        #endregion

        #region Get Mehthods

        /// <summary>
        /// Returns 1 on success. On failure it returns the negative code from GetData, or -1 if an
        /// exception occurs before GetData returns. In both failure cases the ref message receives
        /// the current sErr text, not the exception message.
        /// </summary>
        public int GetAssemblies(ref DataSet oDsSubAssy, ref string GetSubAssembliesMsg)
        {
            string[] ssql = new string[1];
            string[] sSSQL = new string[1];
            int retVal = -1;
            try
            {
                // BOM_HDR is outer-joined, but the following inner join on BOM_PLANT compares
                // BH.BOM_ID. Parts without a header therefore drop out, and only parts whose BOM
                // is linked to the Tools plant id are returned. Only parts whose type allows a BOM
                // are considered.
                ssql[0] = "*,Select *  from PART_MASTER PM inner join PART_TYPE_MASTER PTM on PM.PART_TYPE_ID=PTM.PART_TYPE_ID  Left outer join BOM_HDR BH on BH.PARENT_PART_ID=PM.PART_ID  inner join BOM_PLANT BP on BP.BOM_ID=BH.BOM_ID and BP.PLANT_ID= " + oTools.miPlantID + " where CAN_HAVE_BOM =1 ";
                // A negative result is turned into an exception so that the single catch block
                // sets the message and returns that negative value unchanged.
                retVal = oTools.GetData(oTools.Native, ssql, ref oDsSubAssy, ref sErr);
                if (retVal < 0)
                {
                    throw (new Exception(sErr));
                }
            }
            catch (Exception e)
            {
                GetSubAssembliesMsg = sErr;
                return retVal;
            }
            // Any non-negative GetData result is normalised to 1 here.
            retVal = 1;
            return retVal;
        }


        #region job order enhancements
        /// <summary>
        /// Gets all BOM usage data from the BOM_USAGE table into a dataset.
        /// </summary>
        /// <param name="oDs">Dataset with BOM_USAGE data </param>
        /// 
        /// <returns>
        ///	ReturnCodes.Success. (OR)
        ///	ReturnCodes.Error.
        ///</returns>
        public CEnum.ReturnCodes GetBOMUsages(ref DataSet oDs, ref string sErr)
        {
            #region local
            string[] ssql = new string[1];
            CEnum.ReturnCodes RetVal = CEnum.ReturnCodes.Error;
            CEnum.ReturnCodes Status = CEnum.ReturnCodes.Error;
            #endregion
            try
            {
                ssql[0] = "*,SELECT * FROM BOM_USAGE_MASTER ORDER BY BOM_USAGE ";
                // RetVal stays Error unless the gateway explicitly reports Success. An exception
                // replaces sErr with its own message.
                Status = CAccessGateway.GetData(ssql, ref oDs, ref sErr);
                if (Status == CEnum.ReturnCodes.Success)
                {
                    RetVal = CEnum.ReturnCodes.Success;
                }
            }
            catch (Exception e)
            {
                sErr = e.Message;
            }
            finally
            {
                ssql = null;
            }
            return RetVal;
        }

        /// <summary>
        /// Returns every BOM group row without filtering. The overload below restricts the rows by
        /// the IS_CONFIG value.
        /// </summary>
        public CEnum.ReturnCodes GetBOMGroup(ref DataSet oDs, ref string sErr)
        {
            #region local
            string[] ssql = new string[1];
            CEnum.ReturnCodes RetVal = CEnum.ReturnCodes.Error;
            CEnum.ReturnCodes Status = CEnum.ReturnCodes.Error;
            #endregion
            try
            {
                ssql[0] = "*,SELECT * FROM BOM_GROUP_MASTER  order by BOM_GROUP ";
                Status = CAccessGateway.GetData(ssql, ref oDs, ref sErr);
                if (Status == CEnum.ReturnCodes.Success)
                {
                    RetVal = CEnum.ReturnCodes.Success;
                }
            }
            catch (Exception e)
            {
                sErr = e.Message;
            }
            finally
            {
                ssql = null;
            }
            return RetVal;
        }
        /// <summary>
        /// Gets all BOM Group data from the BOM_GROUP_MASTER table with IS_CONFIG=isConfigurable into a dataset.
        /// </summary>
        public CEnum.ReturnCodes GetBOMGroup(int isConfigurable, ref DataSet oDs, ref string sErr)
        {
            string[] ssql = new string[1];
            CEnum.ReturnCodes RetVal = CEnum.ReturnCodes.Error;
            CEnum.ReturnCodes Status = CEnum.ReturnCodes.Error;
            try
            {
                // The integer is concatenated directly into the query. For example, isConfigurable
                // = 1 gives "WHERE IS_CONFIG =1", and 0 selects only non-configurable groups.
                ssql[0] = "*,SELECT * FROM BOM_GROUP_MASTER WHERE IS_CONFIG =" + isConfigurable + " ORDER BY BOM_GROUP ";
                Status = CAccessGateway.GetData(ssql, ref oDs, ref sErr);
                if (Status == CEnum.ReturnCodes.Success)
                {
                    RetVal = CEnum.ReturnCodes.Success;
                }
            }
            catch (Exception e)
            {
                sErr = e.Message;
            }
            finally
            {
                ssql = null;
            }
            return RetVal;
        }
        #endregion
        /// <summary>
        /// Gets all sub Item series data from the SUB_ITEM_SERIES_MASTER table into a dataset.
        /// </summary>
        /// <param name="oDs">Dataset with all the subitems series data </param>
        /// 
        /// <returns>
        ///	ReturnCodes.Error. (OR)
        ///	ReturnCodes.Success 
        /// </returns>
        public CEnum.ReturnCodes GetSubItemSeries(ref DataSet oDsSubitems, ref string sErr)
        {
            CEnum.ReturnCodes RetVal = CEnum.ReturnCodes.Error;
            string[] ssql = new string[1];

            try
            {
                // Rows are returned ordered by SUB_ITEM_VAL. The result is Success only when the
                // gateway reports Success.
                ssql[0] = "*,SELECT * FROM SUB_ITEM_SERIES_MASTER ORDER BY SUB_ITEM_VAL ";
                if (CAccessGateway.GetData(ssql, ref oDsSubitems, ref sErr) == CEnum.ReturnCodes.Success)
                {
                    RetVal = CEnum.ReturnCodes.Success;
                }
            }
            catch (Exception e)
            {
                sErr = e.Message;
            }
            finally
            {
                ssql = null;
            }
            return RetVal;
        }
        /// <summary>
        /// Uses the same Tools path and return convention as GetAssemblies: 1 on success, or the
        /// negative code with sErr copied into GetBOMCatMsg.
        /// </summary>
        public int GetBOMCategory(ref DataSet oDs, ref string GetBOMCatMsg)
        {
            string[] ssql = new string[1];
            string[] sSSQL = new string[1];
            int retVal = -1;
            try
            {
                ssql[0] = "*,SELECT * FROM BOM_CAT_MASTER  ";
                retVal = oTools.GetData(oTools.Native, ssql, ref oDs, ref sErr);
                if (retVal < 0)
                {
                    throw (new Exception(sErr));
                }
            }
            catch (Exception e)
            {
                GetBOMCatMsg = sErr;
                return retVal;
            }
            retVal = 1;
            return retVal;
        }

        /// <summary>
        /// Same pattern as GetBOMCategory, reading CIRCUIT_DEPENDENCY_MASTER without a filter or
        /// ordering.
        /// </summary>
        public int GetCircuitDependency(ref DataSet oDs, ref string GetCircuitDependencyMsg)
        {
            string[] ssql = new string[1];
            string[] sSSQL = new string[1];
            int retVal = -1;
            try
            {
                ssql[0] = "*,SELECT * FROM CIRCUIT_DEPENDENCY_MASTER  ";
                retVal = oTools.GetData(oTools.Native, ssql, ref oDs, ref sErr);
                if (retVal < 0)
                {
                    throw (new Exception(sErr));
                }
            }
            catch (Exception e)
            {
                GetCircuitDependencyMsg = sErr;
                return retVal;
            }
            retVal = 1;
            return retVal;
        }



        #endregion

        #region Create/Update Methods
        #region - Create Methods


        /// <summary>
        /// Inserts a header built from row 0 of the first table; any further rows are ignored. On
        /// success it sets riBOMId and the row's BOM_ID and returns Success. If the DataSet is null
        /// or empty, it returns Error and leaves CreateMsg unchanged.
        /// </summary>
        public CEnum.ReturnCodes CreateBOMHdr(ref DataSet oDsBOM, ref string CreateMsg, ref int riBOMId)
        {
            string[] sResult = new string[1];
            CEnum.ReturnCodes RetVal = CEnum.ReturnCodes.Error;
            iRet = 0;
            int BOM_ID = 0;
            CEnum.ReturnCodes Status = CEnum.ReturnCodes.Error;
            try
            {
                if (oDsBOM != null && oDsBOM.Tables.Count > 0 && oDsBOM.Tables[0].Rows.Count > 0)
                {
                    // If GetNextID fails, the method aborts with the gateway's error text before
                    // either insert runs.
                    iRet = 0;
                    //getting next avaliable BOM_ID from SYS_COUNTERS
                    if (CAccessGateway.GetNextID("NEXT_BOM_ID", "SYS_COUNTERS", ref BOM_ID, ref sErr) == CEnum.ReturnCodes.Error)
                    {
                        throw (new Exception(sErr));
                    }
                    string sDate = string.Empty;
                    // A failure to read the date is reported with a fixed message rather than the
                    // gateway's sErr.
                    Status = CAccessGateway.GetDate(ref sDate, ref sErr);
                    if (Status == CEnum.ReturnCodes.Error)
                    {
                        throw (new Exception("Failed to get server date."));
                    }
                    //Converting the date into the yyyy/MM/dd HH:mm format 
                    sDate = System.Convert.ToDateTime(sDate).ToString("yyyy/MM/dd HH:mm", CultureInfo.CreateSpecificCulture("en-US"));
                    // The statement is built in the shared ssql field, which is reused for the
                    // PLANT_OBJECTS insert below.
                    ssql = new string[1];
                    string CreateDate = sDate;
                    // An empty BOM_GROUP_ID selects the insert that leaves that column out
                    // entirely. Without this check, Convert.ToInt32 on the empty string would
                    // throw.
                    if (oDsBOM.Tables[0].Rows[0]["BOM_GROUP_ID"].ToString() != "")
                    {
                        // Each numeric column goes through Convert.ToInt32 on its text. A QTY of
                        // "2.5" or an empty STD_BOM_ID throws FormatException, which becomes
                        // CreateMsg, and the method returns Error. INT_REV_NO fills both
                        // INT_REV_NO and INT_REV_NO_INDEX. An empty ORDER_ID is written as SQL
                        // null. Text values pass through CompileSQL. Dates use a fixed en-US
                        // culture, so the "/" and ":" separators do not depend on the machine's
                        // locale.
                        ssql[0] = "Insert into BOM_HDR (BOM_ID,PARENT_PART_ID,WEIGHT_UOM,BOM_CATEGORY_ID,BOM_USAGE_ID,BOM_GROUP_ID,STD_BOM_ID,STD_BOM_INT_REV_NO, IS_VARIANT,BOM_ALT,BOM_STATUS,REV_SERIES_ID,INT_REV_NO, INT_REV_NO_INDEX, QTY,IS_UNDER_REV,ORDER_ID,PLANT_ID,VALID_FROM, CREATED_BY,REMARKS,CREATED_ON,LAST_EDITED_ON,LAST_EDITED_BY ) VALUES (" + BOM_ID + "," + System.Convert.ToInt32(oDsBOM.Tables[0].Rows[0]["PART_ID"].ToString()) + ",N'" + CAccessGateway.CompileSQL(oDsBOM.Tables[0].Rows[0]["UOM_CODE"].ToString()) + "'," + System.Convert.ToInt32(oDsBOM.Tables[0].Rows[0]["BOM_CATEGORY_ID"].ToString()) + "," + System.Convert.ToInt32(oDsBOM.Tables[0].Rows[0]["BOM_USAGE_ID"].ToString()) + "," + System.Convert.ToInt32(oDsBOM.Tables[0].Rows[0]["BOM_GROUP_ID"].ToString()) + "," + System.Convert.ToInt32(oDsBOM.Tables[0].Rows[0]["STD_BOM_ID"].ToString()) + "," + System.Convert.ToInt32(oDsBOM.Tables[0].Rows[0]["STD_BOM_INT_REV_NO"].ToString()) + "," + System.Convert.ToInt32(oDsBOM.Tables[0].Rows[0]["IS_VARIANT"].ToString()) + "," + System.Convert.ToInt32(oDsBOM.Tables[0].Rows[0]["BOM_ALT"].ToString()) + "," + System.Convert.ToInt32(oDsBOM.Tables[0].Rows[0]["BOM_STATUS"].ToString()) + "," + System.Convert.ToInt32(oDsBOM.Tables[0].Rows[0]["REV_SERIES_ID"].ToString()) + "," + System.Convert.ToInt32(oDsBOM.Tables[0].Rows[0]["INT_REV_NO"].ToString()) + "," + System.Convert.ToInt32(oDsBOM.Tables[0].Rows[0]["INT_REV_NO"].ToString()) + "," + System.Convert.ToInt32(oDsBOM.Tables[0].Rows[0]["QTY"].ToString()) + "," + System.Convert.ToInt32(oDsBOM.Tables[0].Rows[0]["IS_UNDER_REV"].ToString()) + "," + ((oDsBOM.Tables[0].Rows[0]["ORDER_ID"].ToString() == "") ? "null" : oDsBOM.Tables[0].Rows[0]["ORDER_ID"].ToString()) + "," + CAccessGateway.miPlantID + ",N'" + System.Convert.ToDateTime(oDsBOM.Tables[0].Rows[0]["VALID_FROM"].ToString()).ToString("yyyy/MM/dd HH:mm", CultureInfo.CreateSpecificCulture("en-US")) + "',N'" + CAccessGateway.CompileSQL(CAccessGateway.msLoginName) + "',N'" + CAccessGateway.CompileSQL(oDsBOM.Tables[0].Rows[0]["REMARKS"].ToString()) + "'," + ((sDate == "") ? "null" : "N'" + System.Convert.ToDateTime(sDate).ToString("yyyy/MM/dd HH:mm", CultureInfo.CreateSpecificCulture("en-US"))) + "'," + ((sDate == "") ? "null" : "N'" + System.Convert.ToDateTime(sDate).ToString("yyyy/MM/dd HH:mm", CultureInfo.CreateSpecificCulture("en-US"))) + "',N'" + CAccessGateway.CompileSQL(CAccessGateway.msLoginName) + "')";
                    }
                    else
                    {
                        // This matches the grouped insert except that BOM_GROUP_ID is omitted and
                        // ORDER_ID comes before QTY. The value list follows that same column
                        // order, so the two lists must be changed together.
                        ssql[0] = "Insert into BOM_HDR (BOM_ID,PARENT_PART_ID,WEIGHT_UOM,BOM_CATEGORY_ID,BOM_USAGE_ID,STD_BOM_ID,STD_BOM_INT_REV_NO, IS_VARIANT,BOM_ALT,BOM_STATUS,REV_SERIES_ID,INT_REV_NO, INT_REV_NO_INDEX, ORDER_ID,QTY,IS_UNDER_REV,PLANT_ID,VALID_FROM, CREATED_BY,REMARKS,CREATED_ON,LAST_EDITED_ON,LAST_EDITED_BY ) VALUES (" + BOM_ID + "," + System.Convert.ToInt32(oDsBOM.Tables[0].Rows[0]["PART_ID"].ToString()) + ",N'" + CAccessGateway.CompileSQL(oDsBOM.Tables[0].Rows[0]["UOM_CODE"].ToString()) + "'," + System.Convert.ToInt32(oDsBOM.Tables[0].Rows[0]["BOM_CATEGORY_ID"].ToString()) + "," + System.Convert.ToInt32(oDsBOM.Tables[0].Rows[0]["BOM_USAGE_ID"].ToString()) + "," + System.Convert.ToInt32(oDsBOM.Tables[0].Rows[0]["STD_BOM_ID"].ToString()) + "," + System.Convert.ToInt32(oDsBOM.Tables[0].Rows[0]["STD_BOM_INT_REV_NO"].ToString()) + "," + System.Convert.ToInt32(oDsBOM.Tables[0].Rows[0]["IS_VARIANT"].ToString()) + "," + System.Convert.ToInt32(oDsBOM.Tables[0].Rows[0]["BOM_ALT"].ToString()) + "," + System.Convert.ToInt32(oDsBOM.Tables[0].Rows[0]["BOM_STATUS"].ToString()) + "," + System.Convert.ToInt32(oDsBOM.Tables[0].Rows[0]["REV_SERIES_ID"].ToString()) + "," + System.Convert.ToInt32(oDsBOM.Tables[0].Rows[0]["INT_REV_NO"].ToString()) + "," + System.Convert.ToInt32(oDsBOM.Tables[0].Rows[0]["INT_REV_NO"].ToString()) + "," + ((oDsBOM.Tables[0].Rows[0]["ORDER_ID"].ToString() == "") ? "null" : oDsBOM.Tables[0].Rows[0]["ORDER_ID"].ToString()) + "," + System.Convert.ToInt32(oDsBOM.Tables[0].Rows[0]["QTY"].ToString()) + "," + System.Convert.ToInt32(oDsBOM.Tables[0].Rows[0]["IS_UNDER_REV"].ToString()) + "," + CAccessGateway.miPlantID + ",N'" + System.Convert.ToDateTime(oDsBOM.Tables[0].Rows[0]["VALID_FROM"].ToString()).ToString("yyyy/MM/dd HH:mm", CultureInfo.CreateSpecificCulture("en-US")) + "',N'" + CAccessGateway.CompileSQL(CAccessGateway.msLoginName) + "',N'" + CAccessGateway.CompileSQL(oDsBOM.Tables[0].Rows[0]["REMARKS"].ToString()) + "'," + ((sDate == "") ? "null" : "N'" + System.Convert.ToDateTime(sDate).ToString("yyyy/MM/dd HH:mm", CultureInfo.CreateSpecificCulture("en-US"))) + "'," + ((sDate == "") ? "null" : "N'" + System.Convert.ToDateTime(sDate).ToString("yyyy/MM/dd HH:mm", CultureInfo.CreateSpecificCulture("en-US"))) + "',N'" + CAccessGateway.CompileSQL(CAccessGateway.msLoginName) + "')";
                    }
                    // A failed header insert stops the method before the PLANT_OBJECTS row is
                    // written.
                    if (CAccessGateway.ExecuteSQL(ssql, ref sResult, ref sErr) == CEnum.ReturnCodes.Error)
                    {
                        throw (new Exception(sErr));
                    }
                    //this query will insert the item details to PLANT_OBJECTS while creating bom
                    ssql[0] = "";
                    // Registers the new BOM in PLANT_OBJECTS for the current gateway plant. It
                    // uses the BOM type code and OPERATION_TYPE 0.
                    ssql[0] = "INSERT INTO PLANT_OBJECTS(OBJECT_TYPE, OBJECT_ID, PLANT_ID, OPERATION_TYPE) VALUES(" + (int)CEnum.PARAM_TYPE.BOM_TYPE + "," + BOM_ID + "," + CAccessGateway.miPlantID + ",0)";

                    if (CAccessGateway.ExecuteSQL(ssql, ref sResult, ref sErr) == CEnum.ReturnCodes.Error)
                    {
                        throw (new Exception(sErr));
                    }
                    // The id is written back into the caller's row. AcceptChanges then marks the
                    // DataSet as unchanged, so this BOM_ID edit does not show as a pending change.
                    riBOMId = BOM_ID;
                    oDsBOM.Tables[0].Rows[0]["BOM_ID"] = BOM_ID;
                    oDsBOM.AcceptChanges();
                    RetVal = CEnum.ReturnCodes.Success;
                }
            }
            catch (Exception e)
            {
                // An empty exception message leaves any earlier CreateMsg value in place.
                if (e.Message != "")
                {
                    CreateMsg = e.Message;
                }
            }
            return RetVal;
        }


        #endregion

        #region - Update Methods

        /// <summary>
        /// Changes only QTY, REMARKS and the last-edited user and time of the header identified by
        /// viBOMId. Any BOM_ID in the DataSet row is not used to choose the record.
        /// </summary>
        public CEnum.ReturnCodes UpdateBOMHdr(int viBOMId, DataSet oDsBOM, ref string CreateMsg)
        {
            string[] sResult = new string[1];
            #region Local variables
            CEnum.ReturnCodes RetVal = CEnum.ReturnCodes.Error;
            CEnum.ReturnCodes Status = CEnum.ReturnCodes.Error;
            #endregion

            try
            {
                // With a null or empty DataSet, nothing is executed and the method returns Error.
                if (oDsBOM != null && oDsBOM.Tables.Count > 0 && oDsBOM.Tables[0].Rows.Count > 0)
                {
                    //Getting the system date
                    string sDate = string.Empty;
                    Status = CAccessGateway.GetDate(ref sDate, ref sErr);
                    if (Status == CEnum.ReturnCodes.Error)
                    {
                        throw (new Exception("Failed to get server date."));
                    }
                    //Converting the date into the yyyy/MM/dd HH:mm format 
                    sDate = System.Convert.ToDateTime(sDate).ToString("yyyy/MM/dd HH:mm", CultureInfo.CreateSpecificCulture("en-US"));
                    ssql = new string[2];
                    // Only the first element of the two-slot array is assigned. QTY must be
                    // integer text, or Convert.ToInt32 throws and the message is returned through
                    // CreateMsg.
                    ssql[0] = "UPDATE BOM_HDR SET " + "QTY =" + System.Convert.ToInt32(oDsBOM.Tables[0].Rows[0]["QTY"].ToString()) + ", LAST_EDITED_BY =N'" + CAccessGateway.CompileSQL(CAccessGateway.msLoginName) + "',LAST_EDITED_ON =N'" + System.Convert.ToDateTime(sDate).ToString("yyyy/MM/dd HH:mm", CultureInfo.CreateSpecificCulture("en-US")) + "',REMARKS = N'" + CAccessGateway.CompileSQL(oDsBOM.Tables[0].Rows[0]["REMARKS"].ToString()) + "' WHERE BOM_ID=" + viBOMId + "";

                    if (CAccessGateway.ExecuteSQL(ssql, ref sResult, ref sErr) == CEnum.ReturnCodes.Error)
                    {
                        throw (new Exception(sErr));
                    }
                    RetVal = CEnum.ReturnCodes.Success;
                }
            }
            catch (Exception e)
            {
                // As in CreateBOMHdr, CreateMsg is overwritten only when the exception carries
                // non-empty text.
                if (e.Message != "")
                {
                    CreateMsg = e.Message;
                }
            }
            return RetVal;
        }

        #endregion
        #endregion
    }
}
