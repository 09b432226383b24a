/*
 * Builds and runs configurable searches over a fixed set of master tables. GetModules lists the
 * searchable modules, and GetDetails turns the chosen base table's column schema into editable
 * field rows, overlaid with the saved SEARCH_TEMPLATE settings. Create replaces the stored
 * template with the rows marked required. GetSearchCriteria reads that template back as wrench
 * fields (WRENCH_PROP=1), custom fields (0) and list-of-value mappings; Search turns the filled-in
 * values into display, count and full-record queries sent through CAccessGateway. DATA_TYPE flows
 * from .NET type names, through TEXT, NUMERIC or DATE in Create, to the filter branches in Search.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Globalization;

using GateWayProvider = WBizLogics;
using Shared;

namespace WBizLogics
{
    /// <summary>
    /// Keeps only scratch state between calls. sErr and the row and column counters are instance
    /// fields, so overlapping calls on one instance would write to the same fields.
    /// </summary>
    public class CSearch
    {

        #region "Private Variabes"

        private Tools oTools;

        /// <summary>
        /// Error text written by the CAccessGateway calls and the message lookup in this class.
        /// Each method throws it as the exception message, and Create also appends it to CreateMsg.
        /// Its value persists across calls on the same instance.
        /// </summary>
        private string sErr;
        /// <summary>
        /// Returned by GetModules when building the module table throws.
        /// </summary>
        private int iRet;
        private string sFilterQuery = string.Empty;

        /// <summary>
        /// Scratch counters reused by GetDetails (schema column count) and Search (row counts of
        /// each criteria table and of the display result). They carry no meaning from one call to
        /// the next.
        /// </summary>
        int iRowCount = 0;
        int iColCount = 0; 

        #endregion

        #region "Members"

        public CSearch()
        {
        }

        #region "Get_Modules"

        /// <summary>
        /// Adds a two-column table to the caller's DataSet: SEARCH_ID as int and SEARCH_NAME as the
        /// enum member's name. It then writes one row per supported search in the order Charge,
        /// Parttype, Shape, UOM, BOM, SpareInd, Process, Source. These eight ids are the ones
        /// GetDetails and Search switch on. Returns Success, or iRet if anything throws.
        /// </summary>
        public int GetModules(ref DataSet oDsModules)
        {
            try
            {
                DataTable dtMdl = new DataTable();

                dtMdl.Columns.Add("SEARCH_ID", typeof(int));
                dtMdl.Columns.Add("SEARCH_NAME");
                // The rows below go to Tables[0]. That is this new table only when the caller
                // passes a DataSet that has no tables yet.
                oDsModules.Tables.Add(dtMdl);

                DataRow dr = null;

                dr = oDsModules.Tables[0].NewRow();
                dr["SEARCH_ID"] = (int)Enumerators.SearchIds.SearchCharge;
                // SEARCH_NAME stores the enum member's identifier as produced by ToString, e.g.
                // the text SearchCharge, not a display caption.
                dr["SEARCH_NAME"] = (Enumerators.SearchIds.SearchCharge).ToString();
                oDsModules.Tables[0].Rows.Add(dr);
                dr = null;

                dr = oDsModules.Tables[0].NewRow();
                dr["SEARCH_ID"] = (int)Enumerators.SearchIds.SearchParttype;
                dr["SEARCH_NAME"] = (Enumerators.SearchIds.SearchParttype).ToString();
                oDsModules.Tables[0].Rows.Add(dr);
                dr = null;

                dr = oDsModules.Tables[0].NewRow();
                dr["SEARCH_ID"] = (int)Enumerators.SearchIds.SearchShape;
                dr["SEARCH_NAME"] = (Enumerators.SearchIds.SearchShape).ToString();
                oDsModules.Tables[0].Rows.Add(dr);
                dr = null;

                dr = oDsModules.Tables[0].NewRow();
                dr["SEARCH_ID"] = (int)Enumerators.SearchIds.SearchUOM;
                dr["SEARCH_NAME"] = (Enumerators.SearchIds.SearchUOM).ToString();
                oDsModules.Tables[0].Rows.Add(dr);
                dr = null;

                dr = oDsModules.Tables[0].NewRow();
                dr["SEARCH_ID"] = (int)Enumerators.SearchIds.SearchBOM;
                dr["SEARCH_NAME"] = (Enumerators.SearchIds.SearchBOM).ToString();
                oDsModules.Tables[0].Rows.Add(dr);
                dr = null;

                dr = oDsModules.Tables[0].NewRow();
                dr["SEARCH_ID"] = (int)Enumerators.SearchIds.SearchSpareInd;
                dr["SEARCH_NAME"] = (Enumerators.SearchIds.SearchSpareInd).ToString();
                oDsModules.Tables[0].Rows.Add(dr);
                dr = null;

                dr = oDsModules.Tables[0].NewRow();
                dr["SEARCH_ID"] = (int)Enumerators.SearchIds.SearchProcess;
                dr["SEARCH_NAME"] = (Enumerators.SearchIds.SearchProcess).ToString();
                oDsModules.Tables[0].Rows.Add(dr);
                dr = null;

                dr = oDsModules.Tables[0].NewRow();
                dr["SEARCH_ID"] = (int)Enumerators.SearchIds.SearchSource;
                dr["SEARCH_NAME"] = (Enumerators.SearchIds.SearchSource).ToString();
                oDsModules.Tables[0].Rows.Add(dr);

                // Reaching this point means all eight rows were added.
                return (int)CEnum.ReturnCodes.Success;

            }
            catch (Exception ex)
            {
                // Any exception, for example a null oDsModules, ends here. The method then returns
                // the iRet field instead of the Success code, and any rows already added stay in
                // the table.
                return iRet;
            }
        }



        #endregion

        #region "Get_Details"

        /// <summary>
        /// Builds the field list for one search: one row per column of its base table, then
        /// overlays the settings saved in SEARCH_TEMPLATE. The field table is named after the base
        /// table, and Create reads that TableName into TABLE_NAME, so a DataSet passed from here to
        /// Create carries the table name with it. Returns Success, or Error with sGetDetailsMsg set
        /// to the exception message.
        /// </summary>
        public CEnum.ReturnCodes GetDetails(Enumerators.SearchIds oSearchId, ref DataSet roDsDetails, ref string sGetDetailsMsg)
        {
            CEnum.ReturnCodes oResult = CEnum.ReturnCodes.Error;
            CEnum.ReturnCodes oReturn = CEnum.ReturnCodes.Error;

            string[] oParamArray = new string[1];

            DataSet oDsTemplateFields = null;
            DataSet oCSDetails = null;
            string strCSsql="";

            DataTable dtSTemplate = new DataTable();
            DataRow dr;


            DataSet dsTemplate = new DataSet();
          
          

            try
            {
                // These columns mirror SEARCH_TEMPLATE, so Create can write each row back almost
                // column for column. DATA_TYPE here holds .NET type names, which Create converts
                // to NUMERIC, DATE or TEXT.
                dtSTemplate.Columns.Add("SEARCH_ID", typeof(int));
                dtSTemplate.Columns.Add("FIELD_NAME");
                dtSTemplate.Columns.Add("FIELD_CAPTION");
                dtSTemplate.Columns.Add("DATA_TYPE");
                dtSTemplate.Columns.Add("DATA_LENGTH", typeof(int));
                dtSTemplate.Columns.Add("IS_REQD", typeof(int));
                dtSTemplate.Columns.Add("WRENCH_PROP");
                dtSTemplate.Columns.Add("LOV_TYPE", typeof(int));
                dtSTemplate.Columns.Add("DISPLAY_FIELD_NAME");
                dtSTemplate.Columns.Add("DISPLAY_TABLE_NAME");
                dtSTemplate.Columns.Add("DISPLAY_ORDER");
                // The field rows are written through roDsDetails.Tables[0]. The caller must
                // therefore pass a DataSet without tables for this table to be the one that is
                // filled and named.
                roDsDetails.Tables.Add(dtSTemplate);


                if (roDsDetails == null)
                {
                    return oResult;
                }
                oDsTemplateFields = new DataSet();
                oCSDetails = new DataSet();


                // Each case names the field table after its base table and fetches that table with
                // a WHERE 1=0 filter, which returns no rows but carries the column schema. An id
                // not listed here leaves oDsTemplateFields empty, so no field rows are added.
                switch (oSearchId)
                {
                    case Enumerators.SearchIds.SearchCharge:
                        dtSTemplate.TableName = "PART_MASTER";
                        // The SQL is passed after a '*,' prefix, the same form this class uses for
                        // every GetData call.
                        oParamArray[0] = "*, select * from PART_MASTER where 1=0";
                        oReturn = GateWayProvider.CAccessGateway.GetData(oParamArray, ref oDsTemplateFields, ref sErr);
                        if (oReturn == CEnum.ReturnCodes.Error)
                        {
                            // Gateway errors are raised as exceptions so the single catch below
                            // turns them into sGetDetailsMsg and an Error result.
                            throw (new Exception(sErr));
                        }
                        break;
                    case Enumerators.SearchIds.SearchUOM:
                        dtSTemplate.TableName = "UOM_MSTR";
                        oParamArray[0] = "*, select * from UOM_MSTR where 1=0";
                        oReturn = GateWayProvider.CAccessGateway.GetData(oParamArray, ref oDsTemplateFields, ref sErr);
                        if (oReturn == CEnum.ReturnCodes.Error)
                        {
                            throw (new Exception(sErr));
                        }
                        break;
                    case Enumerators.SearchIds.SearchParttype:
                        dtSTemplate.TableName = "PART_TYPE_MASTER";
                        oParamArray[0] = "*, select * from PART_TYPE_MASTER where 1=0";
                        oReturn = GateWayProvider.CAccessGateway.GetData(oParamArray, ref oDsTemplateFields, ref sErr);
                        if (oReturn == CEnum.ReturnCodes.Error)
                        {
                            throw (new Exception(sErr));
                        }
                        break;
                    case Enumerators.SearchIds.SearchShape :
                        dtSTemplate.TableName = "SHAPE_MASTER";
                        oParamArray[0] = "*, select * from SHAPE_MASTER where 1=0";
                        oReturn = GateWayProvider.CAccessGateway.GetData(oParamArray, ref oDsTemplateFields, ref sErr);
                        if (oReturn == CEnum.ReturnCodes.Error)
                        {
                            throw (new Exception(sErr));
                        }
                        break;
                    case Enumerators.SearchIds.SearchBOM:
                        dtSTemplate.TableName = "BOM_HDR";
                        oParamArray[0] = "*, select  BOM_HDR.* from BOM_HDR "
                                       + " where 1=0";
                        oReturn = GateWayProvider.CAccessGateway.GetData(oParamArray, ref oDsTemplateFields, ref sErr);
                        if (oReturn == CEnum.ReturnCodes.Error)
                        {
                            throw (new Exception(sErr));
                        }
                        break;
               
                    case Enumerators.SearchIds.SearchSpareInd:
                        dtSTemplate.TableName = "SPARE_PART_IND_MASTER";
                        oParamArray[0] = "*, select  SPARE_PART_IND_MASTER.* from SPARE_PART_IND_MASTER " +
                                         " where 1=0";
                        oReturn = GateWayProvider.CAccessGateway.GetData(oParamArray, ref oDsTemplateFields, ref sErr);
                        if (oReturn == CEnum.ReturnCodes.Error)
                        {
                            throw (new Exception(sErr));
                        }
                        break;
                    case Enumerators.SearchIds.SearchProcess:
                        dtSTemplate.TableName = "PROCESS_MASTER";
                        oParamArray[0] = "*, select  PROCESS_MASTER.* from PROCESS_MASTER " +
                                         " where 1=0"; 
                        oReturn = GateWayProvider.CAccessGateway.GetData(oParamArray, ref oDsTemplateFields, ref sErr);
                        if (oReturn == CEnum.ReturnCodes.Error)
                        {
                            throw (new Exception(sErr));
                        }
                        break;
                    case Enumerators.SearchIds.SearchSource:
                        dtSTemplate.TableName = "SOURCE_MASTER";
                        oParamArray[0] = "*, select  SOURCE_MASTER.* from SOURCE_MASTER " +
                                         " where 1=0"; 
                        oReturn = GateWayProvider.CAccessGateway.GetData(oParamArray, ref oDsTemplateFields, ref sErr);
                        if (oReturn == CEnum.ReturnCodes.Error)
                        {
                            throw (new Exception(sErr));
                        }
                        break;

                }

                // Each schema column becomes a field row marked as a wrench field and not
                // required. The saved template overlay further down decides which fields are
                // required.
                if (oDsTemplateFields != null && oDsTemplateFields.Tables.Count > 0)
                {
                    iColCount = oDsTemplateFields.Tables[0].Columns.Count;
                    for (int icol = 0; icol < iColCount; icol++)
                    {
                        dr = null;
                        dr = roDsDetails.Tables[0].NewRow();
                        dr["SEARCH_ID"] = oSearchId;
                        dr["FIELD_NAME"] = oDsTemplateFields.Tables[0].Columns[icol].ColumnName.ToString();
                        // Caption example: a column named PART_DESC gets the caption PART DESC.
                        // This holds while the column's Caption still equals its name, which is
                        // DataColumn's default.
                        dr["FIELD_CAPTION"] = oDsTemplateFields.Tables[0].Columns[icol].Caption.Replace("_", " ").ToString();
                        // DATA_TYPE is the full .NET type name, e.g. System.Int32 or
                        // System.String. Create compares against exactly this form.
                        dr["DATA_TYPE"] = oDsTemplateFields.Tables[0].Columns[icol].DataType.ToString();
                        // MaxLength is whatever the gateway's fill set on the column; DataColumn
                        // reports -1 when no limit was set.
                        dr["DATA_LENGTH"] = oDsTemplateFields.Tables[0].Columns[icol].MaxLength;                        
                        dr["IS_REQD"] = 0;
                        dr["WRENCH_PROP"] = "Wrench";
                        dr["LOV_TYPE"] = 0;
                        dr["DISPLAY_FIELD_NAME"] = "";
                        dr["DISPLAY_TABLE_NAME"] = "";
                        dr["DISPLAY_ORDER"] = "";
                        roDsDetails.Tables[0].Rows.Add(dr);
                    }
                }
               
                if (oDsTemplateFields != null && oCSDetails.Tables.Count > 0)
                {
                    iColCount = oCSDetails.Tables[0].Columns.Count;
                    for (int icol = 0; icol < iColCount; icol++)
                    {
                        dr = null;
                        dr = roDsDetails.Tables[0].NewRow();
                        dr["SEARCH_ID"] = oSearchId;
                        dr["FIELD_NAME"] = oCSDetails.Tables[0].Columns[icol].ColumnName.ToString();
                        dr["FIELD_CAPTION"] = oCSDetails.Tables[0].Columns[icol].Caption.Replace("_", " ").ToString();
                        dr["DATA_TYPE"] = oCSDetails.Tables[0].Columns[icol].DataType.ToString();
                        dr["DATA_LENGTH"] = oCSDetails.Tables[0].Columns[icol].MaxLength;
                        dr["IS_REQD"] = 0;
                        dr["WRENCH_PROP"] = "Custom";
                        dr["LOV_TYPE"] = 0;
                        dr["DISPLAY_FIELD_NAME"] = "";
                        dr["DISPLAY_TABLE_NAME"] = "";
                        dr["DISPLAY_ORDER"] = "";
                        roDsDetails.Tables[0].Rows.Add(dr);
                    }
                }


                if (roDsDetails != null)
                {                   
                    if (roDsDetails.Tables.Count > 0)
                        oParamArray[0] = "*, select * from SEARCH_TEMPLATE where SEARCH_ID=" + Convert.ToInt32(oSearchId);

                        // Loads the template already stored for this search id. Rows written by
                        // Create are exactly the fields that were marked required when it ran.
                        oReturn = GateWayProvider.CAccessGateway.GetData(oParamArray, ref dsTemplate, ref sErr);
                        if (oReturn == CEnum.ReturnCodes.Error)
                        {
                            throw (new Exception(sErr));
                        }
                        if (dsTemplate != null && dsTemplate.Tables.Count > 0)
                        {
                            if (dsTemplate.Tables[0].Rows.Count > 0)
                            {
                                // Each saved field is matched to a schema row by exact FIELD_NAME.
                                // Saved fields whose column is not in the base table's schema find
                                // no row and are skipped.
                                foreach (DataRow drow in dsTemplate.Tables[0].Rows)
                                {
                                    DataRow[] drows = roDsDetails.Tables[0].Select("FIELD_NAME = '" + drow["FIELD_NAME"].ToString() + "'");
                                    if (drows.Length > 0)
                                    {
                                        // The saved caption, list-of-value type, display mapping
                                        // and order replace the defaults. IS_REQD becomes 1, so
                                        // saving the grid again unchanged through Create keeps the
                                        // field.
                                        drows[0]["IS_REQD"] = 1;
                                        // A null LOV_TYPE turns into an empty string here, which
                                        // makes Convert.ToInt32 throw and ends the method with
                                        // Error.
                                        drows[0]["LOV_TYPE"] = Convert.ToInt32(drow["LOV_TYPE"].ToString());
                                        drows[0]["DISPLAY_FIELD_NAME"] = drow["DISPLAY_FIELD_NAME"].ToString();
                                        drows[0]["DISPLAY_TABLE_NAME"] = drow["DISPLAY_TABLE_NAME"].ToString();
                                        drows[0]["FIELD_CAPTION"] = drow["FIELD_CAPTION"].ToString();
                                        drows[0]["DISPLAY_ORDER"] = drow["DISPLAY_ORDER"].ToString();
                                    }




                                }
                                // Marks every field row, overlaid or not, as unchanged, so
                                // RowState no longer tells the caller which rows were touched by
                                // the overlay.
                                roDsDetails.AcceptChanges();
                            }
                            // FIELD_NAME becomes the primary key so callers can look rows up with
                            // Rows.Find. This runs whenever the template query returned a table,
                            // even an empty one. Setting the key throws if two rows share a name,
                            // and that exception is reported like any other.
                            roDsDetails.Tables[0].PrimaryKey = new DataColumn[]{roDsDetails.Tables[0].Columns["FIELD_NAME"]};
                        }
                }




                oResult = CEnum.ReturnCodes.Success;
             
          
          }
            catch (Exception ex)
            {
                // Rows already added to roDsDetails before the failure stay there. Only the
                // message and the Error result tell the caller the list is incomplete.
                sGetDetailsMsg = ex.Message;
            }
            finally
            {
                // Clearing these locals only drops the method's own references; the field table
                // stays reachable through roDsDetails.
                oParamArray = null;
                oDsTemplateFields = null;
                oCSDetails = null;
                
                strCSsql = null;
                dtSTemplate = null;
                dr = null;
               
              
                dsTemplate = null;
              
                
            }
            return oResult;
        }

        #endregion

        #region "Create"

        /// <summary>
        /// Replaces the stored search template with the rows of roDsDetails whose IS_REQD is 1. It
        /// first deletes every SEARCH_TEMPLATE row for the SEARCH_ID in the first row, then sends
        /// all INSERTs as one semicolon-joined batch through ExecuteSQL. Every row is taken to
        /// carry that same SEARCH_ID. Returns Success with a fixed confirmation, or Error with a
        /// failure text followed by sErr.
        /// </summary>
        public CEnum.ReturnCodes Create(ref DataSet roDsDetails, ref string CreateMsg)
        {
            CEnum.ReturnCodes oResult = CEnum.ReturnCodes.Error;
            CEnum.ReturnCodes oReturn = CEnum.ReturnCodes.Error;
            string[] oDataArray = new string[1];
            string[] oParamArray = new string[1];
            string sInsertQuery;
            

            try
            {
                // When roDsDetails is null or holds no rows, nothing is deleted or inserted, yet
                // the method still reports Success with the confirmation message.
                if (roDsDetails != null && roDsDetails.Tables.Count > 0 && roDsDetails.Tables[0].Rows.Count > 0)
                {
                    // SEARCH_ID is read from the first row only and concatenated in its DataRow
                    // string form. For tables built by GetDetails this is an integer.
                    oParamArray[0] = "Delete from SEARCH_TEMPLATE where SEARCH_ID =" + roDsDetails.Tables[0].Rows[0]["SEARCH_ID"];

                    oReturn = GateWayProvider.CAccessGateway.ExecuteSQL(oParamArray, ref oDataArray, ref sErr);
                    if (oReturn == CEnum.ReturnCodes.Error)
                    {
                        throw (new Exception(sErr));
                    }
                    

                    // Reset so the loop can tell the first INSERT from later ones and start the
                    // batch without a leading semicolon.
                    oParamArray[0] = null;

                    foreach (DataRow roDr in roDsDetails.Tables[0].Rows)
                    {
                        int iCol = 0;

                        // WRENCH_PROP is stored as 1 for rows labelled Wrench and as 0 for
                        // anything else, such as Custom. GetSearchCriteria later splits the
                        // template on this value.
                        if (roDr["WRENCH_PROP"].ToString() == "Wrench")
                            iCol = 1;
                        else
                            iCol = 0;

                        // Only required rows are saved. IS_REQD is an int column in tables built
                        // by GetDetails, so this string comparison matches the value 1.
                        if (roDr["IS_REQD"].ToString() == "1")
                        {

                            string sType = "";
                            // Maps the .NET type name from GetDetails to the three kinds Search
                            // understands. System.Int32 gives NUMERIC and System.DateTime gives
                            // DATE. Any other name, e.g. System.String or System.Boolean, falls to
                            // TEXT, which Search filters with LIKE.
                            if (roDr["DATA_TYPE"].ToString() == "System.Decimal"
                                || roDr["DATA_TYPE"].ToString() == "System.Double"
                                || roDr["DATA_TYPE"].ToString() == "System.Int64"
                                || roDr["DATA_TYPE"].ToString() == "System.Single"
                                || roDr["DATA_TYPE"].ToString() == "System.Int32"
                                || roDr["DATA_TYPE"].ToString() == "System.Int16")
                                sType = "NUMERIC";
                            else
                                if (roDr["DATA_TYPE"].ToString() == "System.DateTime" || roDr["DATA_TYPE"].ToString() == "System.smalldatetime")
                                    sType = "DATE";
                                else
                                    sType = "TEXT";


                            // Text values become Unicode literals with single quotes doubled, so a
                            // caption O'Ring is written as N'O''Ring'. Numeric columns are
                            // inserted unquoted in their DataRow string form. TABLE_NAME is the
                            // field table's name, which GetDetails set to the base table.
                            sInsertQuery = "Insert into " + " SEARCH_TEMPLATE "
                                          + "(SEARCH_ID,FIELD_NAME,TABLE_NAME,FIELD_CAPTION,DATA_TYPE,DATA_LENGTH,IS_REQD,WRENCH_PROP,LOV_TYPE,DISPLAY_FIELD_NAME,DISPLAY_TABLE_NAME,DISPLAY_ORDER) values("
                                          + roDr["SEARCH_ID"] + ",N'"
                                          + roDr["FIELD_NAME"].ToString().Replace("'", "''") + "',N'"
                                          + roDsDetails.Tables[0].TableName.Replace("'", "''") + "',N'"
                                          + roDr["FIELD_CAPTION"].ToString().Replace("'", "''") + "',N'"                                          
                                          + sType + "',"
                                          + roDr["DATA_LENGTH"] + ","
                                          + roDr["IS_REQD"] + ","
                                          + iCol + ","
                                          + roDr["LOV_TYPE"] + ",N'"
                                          + roDr["DISPLAY_FIELD_NAME"].ToString().Replace("'", "''") + "',N'"
                                          + roDr["DISPLAY_TABLE_NAME"].ToString().Replace("'", "''") + "',N'"
                                          + roDr["DISPLAY_ORDER"].ToString().Replace("'", "''") + "')";

                            // Builds one batch: the first statement is stored as it is, and each
                            // later one is appended after a semicolon, giving INSERT A;INSERT
                            // B;INSERT C.
                            if (oParamArray[0] != null)
                            {
                                oParamArray[0] = oParamArray[0] + ";" + sInsertQuery;
                            }
                            else
                            {
                                oParamArray[0] = sInsertQuery;
                            }
                        }



                    }

                    // The whole batch goes out in one ExecuteSQL call. The DELETE was already sent
                    // in its own earlier call.
                    if (oParamArray[0] != null && oParamArray[0].ToString() != String.Empty)
                    {
                        oReturn = GateWayProvider.CAccessGateway.ExecuteSQL(oParamArray, ref oDataArray, ref sErr);
                        if (oReturn == CEnum.ReturnCodes.Error)
                        {
                            throw (new Exception(sErr));
                        }
                    }
                    else
                    {
                        // With no required rows there is nothing to insert. The message looked up
                        // under M_6552 becomes sErr and the method fails after the DELETE above
                        // has been sent.
                        sErr = WMsg.MsgManager.GetMessage("M_6552");
                        throw (new Exception(sErr));
                    }
                }
            
                // Only reached when the DELETE and INSERT calls both returned without Error, or
                // when there were no rows at all.
                oResult = CEnum.ReturnCodes.Success;
                CreateMsg = "Search Template Created successfully.";
            }
            catch (Exception ex)
            {                
                // The failure text is built from sErr, not from the caught exception.
                CreateMsg = "Failed to Create Search Template." + sErr;
            }
            finally
            {
                oDataArray = null;
                oParamArray = null;               
                sInsertQuery = null;
            }
            return  oResult;
        }

        #endregion

        #region "Get_Search_Criteria"

        /// <summary>
        /// Loads the saved template for one search id as three result sets. These are the wrench
        /// fields (WRENCH_PROP=1) ordered by Display_Order, the custom fields (WRENCH_PROP=0), and
        /// the list-of-value mappings with LOV_TYPE=1. Each field row gets empty SEARCH_CRITERIA
        /// and SEARCH_DISPLAY columns, which the caller fills and hands back to Search together
        /// with the LOV set. Returns Error with the exception text if any query fails.
        /// </summary>
        public CEnum.ReturnCodes GetSearchCriteria(Enumerators.SearchIds oSearchId, 
            ref DataSet roDsWrenchSearchCriteria, ref DataSet roDsCustSearchCriteria, 
            ref DataSet roDsLOV, ref string GetSearchCriteriaMsg)
        {

            CEnum.ReturnCodes oResult = CEnum.ReturnCodes.Error;
            CEnum.ReturnCodes oReturn = CEnum.ReturnCodes.Error;
            string[] oParamArray = new string[1];
            string[] oParamArray1 = new string[1];
            string[] oParamArray2 = new string[1];
            string[] oParamArray3 = new string[1];
            
          

            try
            {


                // SEARCH_FIELD_NAME is what Search selects for display. It is
                // TABLE_NAME.FIELD_NAME when no display table is set, and
                // DISPLAY_TABLE_NAME.DISPLAY_FIELD_NAME otherwise. For example, field UOM_CODE of
                // PART_MASTER shown through UOM_MSTR.UOM yields UOM_MSTR.UOM, while Search still
                // filters on PART_MASTER.UOM_CODE.
                oParamArray[0] = "*,Select SEARCH_ID,FIELD_NAME,TABLE_NAME,(select case DISPLAY_TABLE_NAME "
                                 + "  when '' then  TABLE_NAME +'.' + FIELD_NAME "
                                 + " else DISPLAY_TABLE_NAME +'.'+ DISPLAY_FIELD_NAME end) as "
                                 + " SEARCH_FIELD_NAME, "                             
                                 + " FIELD_CAPTION,DATA_TYPE,DATA_LENGTH,IS_REQD,WRENCH_PROP,LOV_TYPE,"
                                 + "DISPLAY_FIELD_NAME,DISPLAY_TABLE_NAME,'' as SEARCH_CRITERIA ,'' as SEARCH_DISPLAY,DISPLAY_ORDER"
                                 + "  from SEARCH_TEMPLATE where WRENCH_PROP =1 and  SEARCH_ID ="
                                 + Convert.ToInt32(oSearchId) + " order by Display_Order";


                // Custom fields use the bare FIELD_NAME as SEARCH_FIELD_NAME, with no table
                // prefix. They have no DISPLAY_ORDER column and no ordering.
                oParamArray1[0] = "*,Select SEARCH_ID,FIELD_NAME,TABLE_NAME,"
                                 + "FIELD_NAME  as "
                                 + " SEARCH_FIELD_NAME,"                             
                                 + " FIELD_CAPTION,DATA_TYPE,DATA_LENGTH,IS_REQD,WRENCH_PROP,LOV_TYPE,"
                                 + "DISPLAY_FIELD_NAME,DISPLAY_TABLE_NAME,'' as SEARCH_CRITERIA ,'' as SEARCH_DISPLAY "
                                 + "  from SEARCH_TEMPLATE where WRENCH_PROP =0 and  SEARCH_ID ="
                                 + Convert.ToInt32(oSearchId);


                // Only LOV_TYPE=1 mappings are loaded. Search matches them to wrench fields by
                // FIELD_NAME and reads FILTER_FIELD and DISPLAY_FIELD from each row.
                oParamArray2[0] = "*,Select *   from SEARCH_LOV where   SEARCH_ID ="
                                + Convert.ToInt32(oSearchId) + " and LOV_TYPE=1";
                               
                


                if (oParamArray[0].ToString() != "")
                {

                    oReturn = GateWayProvider.CAccessGateway.GetData(oParamArray, ref roDsWrenchSearchCriteria, ref sErr);
                    if (oReturn == CEnum.ReturnCodes.Error)
                    {
                        throw (new Exception(sErr));
                    }
                }
                // A missing wrench configuration only sets the message. The method goes on and can
                // still return Success; Search rejects the empty set later.
                if (roDsWrenchSearchCriteria == null || roDsWrenchSearchCriteria.Tables.Count == 0 || roDsWrenchSearchCriteria.Tables[0].Rows.Count == 0)
                {
                    GetSearchCriteriaMsg =  " Search Configuration is missing,Contact system Administrator.";                
                }


                if (oParamArray1[0].ToString() != "")
                {

                    // The custom and LOV queries run even when the wrench set came back empty.
                    oReturn = GateWayProvider.CAccessGateway.GetData(oParamArray1, ref roDsCustSearchCriteria, ref sErr);
                    if (oReturn == CEnum.ReturnCodes.Error)
                    {
                        throw (new Exception(sErr));
                    }
                }
                if (oParamArray2[0].ToString() != "")
                {
                    oReturn = GateWayProvider.CAccessGateway.GetData(oParamArray2, ref roDsLOV, ref sErr);
                    if (oReturn == CEnum.ReturnCodes.Error)
                    {
                        throw (new Exception(sErr));
                    }
                }

                // Success means every query ran, not that any fields are configured.
                oResult = CEnum.ReturnCodes.Success;

            }
            catch (Exception ex)
            {
                // Any gateway failure replaces a configuration message set above.
                GetSearchCriteriaMsg = ex.Message;
            }
            finally
            {
                oParamArray = null;
                oParamArray1 = null;
                oParamArray2 = null;
                oParamArray3 = null;

            }
            return oResult;

        }

        #endregion

        #region "Search"

        /// <summary>
        /// Normalises a numeric search value to invariant text before it is placed unquoted into
        /// SQL. NumberStyles.Number allows surrounding spaces, a leading or trailing sign,
        /// thousands separators and a decimal point. So " 1,234.50 " parses to 1234.50 and comes
        /// back as 1234.50. Text such as 12a throws, and Search's catch reports the message.
        /// </summary>
        private string GetNumericCriteria(string sValue)
        {
            decimal dValue;
            if (!decimal.TryParse(sValue, NumberStyles.Number, CultureInfo.InvariantCulture, out dValue))
            {
                throw (new Exception("Invalid numeric search value: " + sValue));
            }
            // Decimal keeps the scale of the input, so 007.50 comes back as 7.50, not 7.5.
            return dValue.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Turns the filled-in criteria from GetSearchCriteria into SQL and runs two fetches.
        /// roDsSearchDisplay gets a grid of COLn columns plus a count of the base table, and
        /// roDsSearchResults gets the full records behind the grid. Wrench rows supply both the
        /// display columns and the WHERE filter; custom rows add a filter only for parts and BOMs.
        /// Returns Error with SearchErr when the template is empty or anything throws, and Success
        /// otherwise, even when nothing matched.
        /// </summary>
        public CEnum.ReturnCodes Search(Enumerators.SearchIds oSearchId, DataSet roDsWrenchSearchCriteria,
            DataSet roDsCustSearchCriteria, DataSet roDsLOV,ref DataSet roDsSearchDisplay, ref DataSet roDsSearchResults,
            Enumerators.SearchSelection oSearchSelection, string sAdditionalWrenchCriteria,
            string sAdditionalCustCriteria, ref string SearchErr)
        {
            CEnum.ReturnCodes oResult = CEnum.ReturnCodes.Error;
            CEnum.ReturnCodes oReturn = CEnum.ReturnCodes.Error;
            string[] oParamArray = new string[1];
            string[] oParamArray1 = new string[2];
            string[] oParamArray2 = new string[1];
           
            // Stays null unless the custom subquery is added. It is handed to both GetData calls
            // and supplies @OBJECT_TYPE.
            SqlParameter[] oCustValues = null;

            string sSearchRsltDispCols = string.Empty;
            string sWrenchSrchCritria = string.Empty;
            string sCustSrchCriteria = string.Empty;
            string sCustSrchRsltDispCols = string.Empty;
            
            int iSel = 0;
            int iColNo = 0;

            #region "Search Operation"

            try
            {
                // Without wrench fields there is no column list to select, so the search stops
                // here.
                if (roDsWrenchSearchCriteria == null || roDsWrenchSearchCriteria.Tables.Count == 0 || roDsWrenchSearchCriteria.Tables[0].Rows.Count == 0)
                {
                    SearchErr = "  Search Template not Configured, Contact System Administrator.";                  
                    return oResult;
                }
               
                #region "Search Template Fields"

                if (roDsWrenchSearchCriteria != null && roDsWrenchSearchCriteria.Tables.Count > 0 && roDsWrenchSearchCriteria.Tables[0].Rows.Count > 0)
                {
                    // Display columns are numbered from COL2 because every display query starts
                    // with _W_SEARCH_RESULT_SEL and _W_SEARCH_RESULT_ID. COLn is therefore also
                    // the column's zero-based position, and custom fields continue the numbering
                    // after the wrench fields.
                    iColNo = 2; // col_start_no

                    // iSel becomes the constant value of _W_SEARCH_RESULT_SEL in every display
                    // row: 1 for single selection, 0 otherwise.
                    if ((Convert.ToInt32(oSearchSelection) == (int)Enumerators.SearchSelection.SingleSelect))
                    {
                        iSel = 1;
                    }
                    else
                    {
                        iSel = 0;                    
                    }

                    iRowCount = roDsWrenchSearchCriteria.Tables[0].Rows.Count;

                    for (int i = 0; i < iRowCount; i++)
                    {

                        string sLOV = string.Empty;

                        // LOV lookups need roDsLOV to hold at least one table, as
                        // GetSearchCriteria provides. Rows match on the wrench field's FIELD_NAME.
                        DataRow[] drows = roDsLOV.Tables[0].Select("FIELD_NAME = '" + roDsWrenchSearchCriteria.Tables[0].Rows[i]["FIELD_NAME"].ToString() + "'");
                        if (drows.Length > 0)
                        {
                            // With LOV rows, the display column becomes a CASE that maps stored
                            // codes to text. For field PART_STATUS with rows (1, Active) and (2,
                            // Inactive) this yields (Select case PART_STATUS when 1 then N'Active'
                            // when 2 then N'Inactive' else N'Active' end). FILTER_FIELD is
                            // inserted unquoted.
                            sLOV = "(Select case " + drows[0]["FIELD_NAME"].ToString();
                            for (int lov = 0; lov < drows.Length; lov++)
                            {
                                sLOV = sLOV + " when " + drows[lov]["FILTER_FIELD"].ToString() + " then N'" + drows[lov]["DISPLAY_FIELD"].ToString() + "'";
                            }
                            // The else branch repeats the first LOV row's DISPLAY_FIELD, so
                            // unmapped codes show that text.
                            sLOV = sLOV + " else N'" + drows[0]["DISPLAY_FIELD"].ToString() + "' end)";

                        }

                        if (sLOV != string.Empty)
                        {
                            sSearchRsltDispCols = sSearchRsltDispCols + sLOV
                                                  + " as COL" + iColNo + ",";
                        }
                        else
                        {
                            // Without LOV rows, the column is SEARCH_FIELD_NAME, the
                            // table-qualified name built by GetSearchCriteria. The display
                            // statements below must therefore join any table it names.
                            sSearchRsltDispCols = sSearchRsltDispCols + roDsWrenchSearchCriteria.Tables[0].Rows[i]["SEARCH_FIELD_NAME"]
                                                  + " as COL" + iColNo + ",";
                        }


                        // A wrench field filters only when SEARCH_DISPLAY is non-empty. Inside
                        // that branch, a non-empty SEARCH_CRITERIA is used as the value in
                        // preference to SEARCH_DISPLAY. A field with only SEARCH_CRITERIA set adds
                        // no condition.
                        if (roDsWrenchSearchCriteria.Tables[0].Rows[i]["SEARCH_DISPLAY"].ToString() != "")
                        {
                            // TEXT fields match by prefix on the base column
                            // TABLE_NAME.FIELD_NAME. A value ab, as returned by CompileSQL,
                            // becomes TABLE.FIELD like N'ab%' and.
                            if (roDsWrenchSearchCriteria.Tables[0].Rows[i]["DATA_TYPE"].ToString() == "TEXT")
                            {
                                if (roDsWrenchSearchCriteria.Tables[0].Rows[i]["SEARCH_CRITERIA"].ToString() != "")
                                {
                                    sWrenchSrchCritria = sWrenchSrchCritria
                                                         + roDsWrenchSearchCriteria.Tables[0].Rows[i]["TABLE_NAME"]
                                                         + "." + roDsWrenchSearchCriteria.Tables[0].Rows[i]["FIELD_NAME"]
                                                         + " like N'" + GateWayProvider.CAccessGateway.CompileSQL(roDsWrenchSearchCriteria.Tables[0].Rows[i]["SEARCH_CRITERIA"].ToString().Trim())
                                                         + "%' and ";
                                }
                                else
                                {
                                    sWrenchSrchCritria = sWrenchSrchCritria
                                                         + roDsWrenchSearchCriteria.Tables[0].Rows[i]["TABLE_NAME"]
                                                         + "." + roDsWrenchSearchCriteria.Tables[0].Rows[i]["FIELD_NAME"]
                                                         + " like N'" + GateWayProvider.CAccessGateway.CompileSQL(roDsWrenchSearchCriteria.Tables[0].Rows[i]["SEARCH_DISPLAY"].ToString().Trim())
                                                         + "%' and ";
                                }
                            }
                            else if (roDsWrenchSearchCriteria.Tables[0].Rows[i]["DATA_TYPE"].ToString() == "DATE")
                            {
                                // DATE values are parsed with Convert.ToDateTime under the current
                                // culture, rewritten as yyyy/MM/dd HH:mm with en-US formatting,
                                // and compared with =. A value that cannot be parsed throws and
                                // ends the search with that message.
                                if (roDsWrenchSearchCriteria.Tables[0].Rows[i]["SEARCH_CRITERIA"].ToString() != "")
                                {
                                    sWrenchSrchCritria = sWrenchSrchCritria
                                                         + roDsWrenchSearchCriteria.Tables[0].Rows[i]["TABLE_NAME"]
                                                         + "." + roDsWrenchSearchCriteria.Tables[0].Rows[i]["FIELD_NAME"]
                                                         + " = N'"
                                                         + Convert.ToDateTime(roDsWrenchSearchCriteria.Tables[0].Rows[i]["SEARCH_CRITERIA"].ToString()).ToString("yyyy/MM/dd HH:mm", CultureInfo.CreateSpecificCulture("en-US"))
                                                         + "' and ";
                                }
                                else
                                {
                                    sWrenchSrchCritria = sWrenchSrchCritria
                                                         + roDsWrenchSearchCriteria.Tables[0].Rows[i]["TABLE_NAME"]
                                                         + "." + roDsWrenchSearchCriteria.Tables[0].Rows[i]["FIELD_NAME"]
                                                         + " = N'"
                                                         + Convert.ToDateTime(roDsWrenchSearchCriteria.Tables[0].Rows[i]["SEARCH_DISPLAY"].ToString()).ToString("yyyy/MM/dd HH:mm", CultureInfo.CreateSpecificCulture("en-US"))
                                                         + "' and ";
                                }
                            }
                            else
                            {
                                // Every other DATA_TYPE, which for templates written by Create
                                // means NUMERIC, is compared with = after GetNumericCriteria
                                // normalises the value. A value that cannot be parsed makes the
                                // whole search fail.
                                if (roDsWrenchSearchCriteria.Tables[0].Rows[i]["SEARCH_CRITERIA"].ToString() != "")
                                {

                                    sWrenchSrchCritria = sWrenchSrchCritria
                                                          + roDsWrenchSearchCriteria.Tables[0].Rows[i]["TABLE_NAME"] 
                                                          + "." + roDsWrenchSearchCriteria.Tables[0].Rows[i]["FIELD_NAME"]
                                                          + " = "
                                                          + GateWayProvider.CAccessGateway.CompileSQL(GetNumericCriteria(roDsWrenchSearchCriteria.Tables[0].Rows[i]["SEARCH_CRITERIA"].ToString().Trim()))
                                                          + " and ";
                                }
                                else
                                {
                                    sWrenchSrchCritria = sWrenchSrchCritria
                                                         + roDsWrenchSearchCriteria.Tables[0].Rows[i]["TABLE_NAME"]
                                                         + "." + roDsWrenchSearchCriteria.Tables[0].Rows[i]["FIELD_NAME"]
                                                         + " = "
                                                         + GateWayProvider.CAccessGateway.CompileSQL(GetNumericCriteria(roDsWrenchSearchCriteria.Tables[0].Rows[i]["SEARCH_DISPLAY"].ToString().Trim()))
                                                         + " and ";
                                }
                            }
                        }

                        // The column number advances for every wrench field, filtered or not, so
                        // COLn stays in step with the order of the wrench rows.
                        iColNo = iColNo + 1;
                    }

                    if (sSearchRsltDispCols != "")
                    {
                        sSearchRsltDispCols = sSearchRsltDispCols.Trim();
                        // Drops the trailing comma, so A as COL2,B as COL3, becomes A as COL2,B as
                        // COL3.
                        sSearchRsltDispCols = sSearchRsltDispCols.Substring(0, (sSearchRsltDispCols.Length - 1));
                    }
                    if (sWrenchSrchCritria != "")
                    {
                        sWrenchSrchCritria = sWrenchSrchCritria.Trim();
                        // Each condition ends with ' and '. Trim leaves ...and, and removing three
                        // characters cuts that final and, leaving e.g. X like N'ab%' with a
                        // trailing space.
                        sWrenchSrchCritria = sWrenchSrchCritria.Substring(0, (sWrenchSrchCritria.Length - 3));

                        // Additional criteria are appended as given after an and. When no field
                        // was filtered they become the whole wrench filter, which may be empty.
                        if (sAdditionalWrenchCriteria != "")
                            sWrenchSrchCritria = sWrenchSrchCritria + " and  " + sAdditionalWrenchCriteria;

                    }
                    else
                    {
                        sWrenchSrchCritria = sAdditionalWrenchCriteria;
                    }
                }

                #endregion

                #region "Custom Search Template Fields"

                // Custom rows only add conditions. Their column aliases are collected into
                // sCustSrchRsltDispCols, with the COL numbering continuing after the wrench
                // fields.
                if (roDsCustSearchCriteria != null && roDsCustSearchCriteria.Tables.Count > 0 && roDsCustSearchCriteria.Tables[0].Rows.Count > 0)
                {
                    iRowCount = roDsCustSearchCriteria.Tables[0].Rows.Count;

                    for (int i = 0; i < iRowCount; i++)
                    {

                        sCustSrchRsltDispCols = sCustSrchRsltDispCols
                                              + roDsCustSearchCriteria.Tables[0].Rows[i]["FIELD_NAME"]
                                              + " as COL" + iColNo + ",";

                        // Unlike wrench fields, a custom field is filtered when either
                        // SEARCH_CRITERIA or SEARCH_DISPLAY holds text, with SEARCH_CRITERIA
                        // preferred.
                        if (roDsCustSearchCriteria.Tables[0].Rows[i]["SEARCH_CRITERIA"].ToString() != ""
                            || roDsCustSearchCriteria.Tables[0].Rows[i]["SEARCH_DISPLAY"].ToString() != "")
                        {
                            // Custom TEXT and DATE fields are both matched by prefix with like,
                            // using the bare FIELD_NAME without a table prefix. For parts and BOMs
                            // these conditions are evaluated inside the CUSTOM_OBJECT_CHAR_DETAILS
                            // subquery built below.
                            if (roDsCustSearchCriteria.Tables[0].Rows[i]["DATA_TYPE"].ToString() == "TEXT"
                                || roDsCustSearchCriteria.Tables[0].Rows[i]["DATA_TYPE"].ToString() == "DATE")
                            {
                                if (roDsCustSearchCriteria.Tables[0].Rows[i]["SEARCH_CRITERIA"].ToString() != "")
                                {

                                    sCustSrchCriteria = sCustSrchCriteria
                                                        + roDsCustSearchCriteria.Tables[0].Rows[i]["FIELD_NAME"]
                                                        + " like N'" + GateWayProvider.CAccessGateway.CompileSQL(roDsCustSearchCriteria.Tables[0].Rows[i]["SEARCH_CRITERIA"].ToString().Trim())
                                                        + "%' and ";
                                }
                                else
                                {

                                    sCustSrchCriteria = sCustSrchCriteria
                                                        + roDsCustSearchCriteria.Tables[0].Rows[i]["FIELD_NAME"]
                                                        + " like N'" + GateWayProvider.CAccessGateway.CompileSQL(roDsCustSearchCriteria.Tables[0].Rows[i]["SEARCH_DISPLAY"].ToString().Trim())
                                                        + "%' and ";
                                }
                            }
                            else
                            {
                                // Other types get an equality test on the normalised number, as
                                // wrench fields do.
                                if (roDsCustSearchCriteria.Tables[0].Rows[i]["SEARCH_CRITERIA"].ToString() != "")
                                {

                                    sCustSrchCriteria = sCustSrchCriteria
                                                        + roDsCustSearchCriteria.Tables[0].Rows[i]["FIELD_NAME"]
                                                        + " = "
                                                        + GateWayProvider.CAccessGateway.CompileSQL(GetNumericCriteria(roDsCustSearchCriteria.Tables[0].Rows[i]["SEARCH_CRITERIA"].ToString().Trim()))
                                                        + " and ";
                                }
                                else
                                {

                                    sCustSrchCriteria = sCustSrchCriteria
                                                        + roDsCustSearchCriteria.Tables[0].Rows[i]["FIELD_NAME"]
                                                        + " = "
                                                        + GateWayProvider.CAccessGateway.CompileSQL(GetNumericCriteria(roDsCustSearchCriteria.Tables[0].Rows[i]["SEARCH_DISPLAY"].ToString().Trim()))
                                                        + " and ";
                                }
                            }


                        }

                        iColNo = iColNo + 1;
                    }

                    if (sCustSrchRsltDispCols != "")
                    {
                        sCustSrchRsltDispCols = sCustSrchRsltDispCols.Trim();
                        sCustSrchRsltDispCols = sCustSrchRsltDispCols.Substring(0, (sCustSrchRsltDispCols.Length - 1));
                    }



                    if (sCustSrchCriteria != "")
                    {
                        sCustSrchCriteria = sCustSrchCriteria.Trim();
                        // The final and is removed the same way as for the wrench filter.
                        // Additional custom criteria are appended after it, or stand alone when no
                        // custom field was filtered.
                        sCustSrchCriteria = sCustSrchCriteria.Substring(0, (sCustSrchCriteria.Length - 3));

                        if (sAdditionalCustCriteria != "")
                            sCustSrchCriteria = sCustSrchCriteria + " and  " + sAdditionalCustCriteria;

                    }
                    else
                    {
                        sCustSrchCriteria = sAdditionalCustCriteria;
                    }
                }

                #endregion

                // Parts and BOMs keep their custom-property values in the custom object table; the
                // custom criteria select the objects whose values there match.
                if (sCustSrchCriteria != "" && (oSearchId == Enumerators.SearchIds.SearchCharge || oSearchId == Enumerators.SearchIds.SearchBOM))
                {
                    // The object type decides which key is matched: parts use PART_MASTER.PART_ID
                    // and BOMs use BOM_HDR.BOM_ID. Both tables appear in the Charge and BOM
                    // statements below.
                    int iObjType = (int)(oSearchId == Enumerators.SearchIds.SearchCharge ? Enumerators.Objects.Parts : Enumerators.Objects.Bom);
                    string sCustIn = (iObjType == (int)Enumerators.Objects.Parts ? "PART_MASTER.PART_ID" : "BOM_HDR.BOM_ID")
                                   + " in (select OBJECT_ID from CUSTOM_OBJECT_CHAR_DETAILS where OBJECT_TYPE=@OBJECT_TYPE"
                                   + " and " + sCustSrchCriteria + ")";
                    // The object type travels as the @OBJECT_TYPE parameter, while the custom
                    // conditions themselves are inlined in the subquery text.
                    oCustValues = new[] { new SqlParameter("@OBJECT_TYPE", iObjType) };
                    // The subquery is joined to the wrench filter with and, or becomes the whole
                    // filter when there is none. The statements below then treat it like any other
                    // WHERE text.
                    sWrenchSrchCritria = sWrenchSrchCritria != "" ? sWrenchSrchCritria + " and " + sCustIn : sCustIn;
                }

                // Emptied so that an id with no case leaves all three strings empty, and neither
                // GetData call below runs.
                oParamArray1[0] = "";
                oParamArray[0] = "";
                oParamArray2[0] = "";

                // Each case builds three statements for its base table. oParamArray1[0] is the
                // display grid (selection flag, row id and the COLn list), and oParamArray1[1]
                // counts every row of the base table with no filter. oParamArray[0] returns full
                // records with 0 as a placeholder _W_SEARCH_RESULT_ID. The display and results
                // statements share the filter and ORDER BY, so their rows line up for the
                // numbering at the end.
                switch (oSearchId)
                {
                    case Enumerators.SearchIds.SearchCharge:

                        if (sWrenchSrchCritria != "" )
                        {
                            // Parts join the UOM, shape and source masters by their full table
                            // names, so template fields shown through those tables resolve. Parts
                            // without a matching master row still appear because the joins are
                            // outer.
                            oParamArray1[0] = "*,Select "  + iSel +" as _W_SEARCH_RESULT_SEL,0 as _W_SEARCH_RESULT_ID,"
                                          + sSearchRsltDispCols + "  from PART_MASTER  "
                                          +" LEFT OUTER JOIN UOM_MSTR "
                                          +" ON  " 
                                          +" PART_MASTER.UOM_CODE=UOM_MSTR.UOM_CODE "
                                          +" LEFT OUTER JOIN SHAPE_MASTER "
                                          +" ON  "
                                          +" PART_MASTER.SHAPE_ID=SHAPE_MASTER.SHAPE_ID "
                                          +" LEFT OUTER JOIN SOURCE_MASTER "
                                          +" ON  "
                                          +" PART_MASTER.SOURCE_ID=SOURCE_MASTER.SOURCE_ID "
                                          +" WHERE  "
                                          + sWrenchSrchCritria + " ORDER BY PART_MASTER.PART_NO";                            


                            // The count reads PART_MASTER as a whole and ignores the search
                            // filter.
                            oParamArray1[1] = "*,Select count(*) as ICOUNT from   PART_MASTER "; 
                                              

                            // The results statement joins the same masters but aliases shape and
                            // source as SM and SC_M. It returns all their columns after
                            // PART_MASTER's, and takes only UOM from UOM_MSTR.
                            oParamArray[0] = "*,Select 0 as _W_SEARCH_RESULT_ID,PART_MASTER.*,UOM_MSTR.UOM "
                                            + ",SM.*,SC_M.* "
                                            + "  from PART_MASTER LEFT OUTER JOIN UOM_MSTR ON UOM_MSTR.UOM_CODE=PART_MASTER.UOM_CODE"
                                            +" left outer join "
                                            + " SHAPE_MASTER SM"
                                            + " on "
                                            + " SM.SHAPE_ID=PART_MASTER.SHAPE_ID "
                                            + " LEFT OUTER JOIN SOURCE_MASTER SC_M "
                                            + " ON " 
                                            + " SC_M.SOURCE_ID=PART_MASTER.SOURCE_ID "
                                            + " where "
                                            + sWrenchSrchCritria + "  Order by PART_MASTER.PART_NO ";



                              

                        }
                        else
                        {                           
                            oParamArray1[0] = "*,Select "  + iSel + " as _W_SEARCH_RESULT_SEL,0 as _W_SEARCH_RESULT_ID," 
                                             + sSearchRsltDispCols + "  from PART_MASTER  " 
                                              +" LEFT OUTER JOIN UOM_MSTR "
                                              +" ON  "
                                              +" PART_MASTER.UOM_CODE=UOM_MSTR.UOM_CODE "
                                              +" LEFT OUTER JOIN SHAPE_MASTER "
                                              +" ON  "
                                              +" PART_MASTER.SHAPE_ID=SHAPE_MASTER.SHAPE_ID "
                                              +" LEFT OUTER JOIN SOURCE_MASTER "
                                              +" ON  "
                                              +" PART_MASTER.SOURCE_ID=SOURCE_MASTER.SOURCE_ID "
                                              +" ORDER BY PART_MASTER.PART_NO ";


                               
                            oParamArray1[1] = "*,Select count(*) as ICOUNT from   PART_MASTER  "; 

                            oParamArray[0] = " *,Select 0 as _W_SEARCH_RESULT_ID,PART_MASTER.* "
                                              +" ,UOM_MSTR.UOM"
                                              + ",SM.*,SC_M.* "
                                              + "  from PART_MASTER LEFT OUTER JOIN UOM_MSTR ON UOM_MSTR.UOM_CODE=PART_MASTER.UOM_CODE"
                                              +" left outer join "
                                              + " SHAPE_MASTER SM"
                                              + " on "
                                              + " SM.SHAPE_ID=PART_MASTER.SHAPE_ID "
                                              + " LEFT OUTER JOIN SOURCE_MASTER SC_M "
                                              + " ON " 
                                              + " SC_M.SOURCE_ID=PART_MASTER.SOURCE_ID "
                                            + " ORDER BY PART_MASTER.PART_NO ";


                        }
                        break;
                   
                    case Enumerators.SearchIds.SearchUOM:

                        if (sWrenchSrchCritria != "" )
                        {
                            // UOM, part type, spare indicator, process and source searches each
                            // read a single table. Their display and results statements differ
                            // only in the select list.
                            oParamArray1[0] = "*,Select "  + iSel + " as _W_SEARCH_RESULT_SEL,0 as _W_SEARCH_RESULT_ID," 
                                            + sSearchRsltDispCols + "  from UOM_MSTR "  
                                            +" where "
                                            + sWrenchSrchCritria + "  Order by UOM_MSTR.UOM_CODE ";


                            oParamArray1[1] = "*,Select count(*) as ICOUNT from   UOM_MSTR ";                            

                            oParamArray[0] = "*,Select 0 as _W_SEARCH_RESULT_ID,*  from UOM_MSTR " +
                                             "  where " + sWrenchSrchCritria + "  Order by UOM_MSTR.UOM_CODE ";
                        }
                        else
                        {
                            oParamArray1[0] = "*,Select "  + iSel + " as _W_SEARCH_RESULT_SEL,0 as _W_SEARCH_RESULT_ID," 
                                            + sSearchRsltDispCols + "  from UOM_MSTR Order by UOM_MSTR.UOM_CODE";


                            oParamArray1[1] = "*,Select count(*) as ICOUNT from   UOM_MSTR "; 

                            oParamArray[0] = "*,Select 0 as _W_SEARCH_RESULT_ID,*  from UOM_MSTR Order by UOM_MSTR.UOM_CODE  ";
                        }



                        break;

                    case Enumerators.SearchIds.SearchParttype:
                        if (sWrenchSrchCritria != "" )
                        {
                            oParamArray1[0] = "*,Select "  + iSel + " as _W_SEARCH_RESULT_SEL,0 as _W_SEARCH_RESULT_ID," + sSearchRsltDispCols + "  from PART_TYPE_MASTER " +
                                             " where " +
                                             sWrenchSrchCritria + " Order by PART_TYPE_MASTER.PART_TYPE_CODE";


                            oParamArray1[1] = "*,Select count(*) as ICOUNT from   PART_TYPE_MASTER ";

                            oParamArray[0] = "*,Select 0 as _W_SEARCH_RESULT_ID,*  from PART_TYPE_MASTER " +
                                             "  where " + sWrenchSrchCritria + "  Order by PART_TYPE_MASTER.PART_TYPE_CODE ";
                        }
                        else
                        {
                            oParamArray1[0] = "*,Select "  + iSel + " as _W_SEARCH_RESULT_SEL,0 as _W_SEARCH_RESULT_ID," + sSearchRsltDispCols + "  from PART_TYPE_MASTER " +
                                              "Order by PART_TYPE_MASTER.PART_TYPE_CODE ";


                            oParamArray1[1] = "*,Select count(*) as ICOUNT from   PART_TYPE_MASTER ";

                            oParamArray[0] = "*,Select 0 as _W_SEARCH_RESULT_ID,*  from PART_TYPE_MASTER " +
                                             "  Order by PART_TYPE_MASTER.PART_TYPE_CODE" ;
                        }




                        break;

                    case Enumerators.SearchIds.SearchShape:

                        if (sWrenchSrchCritria != "" )
                        {
                            oParamArray1[0] = "*,Select "  + iSel + " as _W_SEARCH_RESULT_SEL,0 as _W_SEARCH_RESULT_ID," 
                                             + sSearchRsltDispCols + "  from SHAPE_MASTER" +
                                             " where "  
                                             +  sWrenchSrchCritria + " order by SHAPE_MASTER.SHAPE_CODE";


                            oParamArray1[1] = "*,Select count(*) as ICOUNT from   SHAPE_MASTER ";

                            // Shapes also pull UOM_MSTR.UOM into the results through an outer
                            // join; the display statement reads SHAPE_MASTER alone.
                            oParamArray[0] = "*,Select 0 as _W_SEARCH_RESULT_ID,SHAPE_MASTER.*,UOM_MSTR.UOM " +
                                             "  from SHAPE_MASTER LEFT OUTER JOIN UOM_MSTR ON UOM_MSTR.UOM_CODE=SHAPE_MASTER.UOM_CODE " 
                                             + " where " + sWrenchSrchCritria
                                             + " order by SHAPE_MASTER.SHAPE_CODE ";
                        }
                        else
                        {
                            oParamArray1[0] = "*,Select "  + iSel + " as _W_SEARCH_RESULT_SEL,0 as _W_SEARCH_RESULT_ID," 
                                            + sSearchRsltDispCols + "  from SHAPE_MASTER order by SHAPE_MASTER.SHAPE_CODE ";


                            oParamArray1[1] = "*,Select count(*) as ICOUNT from   SHAPE_MASTER ";

                            oParamArray[0] = "*,Select 0 as _W_SEARCH_RESULT_ID,SHAPE_MASTER.* ,UOM_MSTR.UOM" +
                                             " from SHAPE_MASTER LEFT OUTER JOIN UOM_MSTR ON UOM_MSTR.UOM_CODE=SHAPE_MASTER.UOM_CODE " 
                                             +" order by SHAPE_MASTER.SHAPE_CODE " ;
                        }




                        break;
                    case Enumerators.SearchIds.SearchBOM:
                        if (sWrenchSrchCritria != "" )
                        {

                            // BOM headers are inner-joined to their parent part, so a header whose
                            // Parent_Part_Id has no PART_MASTER row is left out. Rows are ordered
                            // by the parent's part number.
                            oParamArray1[0] = "*,Select "  + iSel + " as _W_SEARCH_RESULT_SEL,0 as _W_SEARCH_RESULT_ID,"
                                + sSearchRsltDispCols + "  from BOM_HDR "
                                + " inner join "
                                + " Part_Master "
                                + " on Part_Master.part_Id=BOM_HDR.Parent_Part_Id "
                                + " where " + sWrenchSrchCritria + " ORDER BY PART_MASTER.PART_NO";

                            oParamArray1[1] = "*,Select count(*) as ICOUNT from   BOM_HDR ";

                            // BOM results return a fixed set of part and header columns rather
                            // than all columns of either table.
                            oParamArray[0] = "*,Select 0 as _W_SEARCH_RESULT_ID,PART_MASTER.PART_NO" +
                                               ",PART_MASTER.PART_DESC,BOM_HDR.BOM_ID,BOM_HDR.INT_REV_NO," +
                                                "BOM_HDR.BOM_USAGE_ID,BOM_HDR.BOM_ALT,BOM_HDR.BOM_STATUS " 
                                                + " from BOM_HDR " 
                                                +" INNER join PART_MASTER "
                                                +" on BOM_HDR.PARENT_PART_ID=PART_MASTER.part_id " +
                                                "  where " + sWrenchSrchCritria + " ORDER BY PART_MASTER.PART_NO";
                        }
                        else
                        {

                            oParamArray1[0] = "*,Select "  + iSel + " as _W_SEARCH_RESULT_SEL,0 as _W_SEARCH_RESULT_ID,"
                                            + sSearchRsltDispCols + "  from " +
                                            " BOM_HDR " 
                                            + " inner join "
                                            + " Part_Master "
                                            + " on Part_Master.part_Id=BOM_HDR.Parent_Part_Id ORDER BY PART_MASTER.PART_NO ";

                            oParamArray1[1] = "*,Select count(*) as ICOUNT from   BOM_HDR ";

                            oParamArray[0] = "*,Select 0 as _W_SEARCH_RESULT_ID,PART_MASTER.PART_NO,PART_MASTER.PART_DESC" 
                                             +",BOM_HDR.BOM_ID,BOM_HDR.INT_REV_NO" +
                                              ",BOM_HDR.BOM_USAGE_ID,BOM_HDR.BOM_ALT,BOM_HDR.BOM_STATUS" 
                                             + " from " 
                                             + " BOM_HDR " 
                                             +" INNER join " 
                                             +" PART_MASTER "
                                             +" on BOM_HDR.PARENT_PART_ID=PART_MASTER.part_id " 
                                             + " ORDER BY PART_MASTER.PART_NO ";
                        }
                        break;
                   
                   
                    case Enumerators.SearchIds.SearchProcess :

                        if (sWrenchSrchCritria != "" )
                        {
                            oParamArray1[0] = "*,Select "  + iSel + " as _W_SEARCH_RESULT_SEL,0 as _W_SEARCH_RESULT_ID,"
                                            + sSearchRsltDispCols + "  from PROCESS_MASTER  " +
                                            "  where " + sWrenchSrchCritria + " ORDER BY PROCESS_MASTER.PROCESS";


                            oParamArray1[1] = "*,Select count(*) as ICOUNT from   PROCESS_MASTER ";

                            oParamArray[0] = "*,Select 0 as _W_SEARCH_RESULT_ID,PROCESS_MASTER.* " +
                                              " from PROCESS_MASTER " +
                                              "  where " + sWrenchSrchCritria + " ORDER BY PROCESS_MASTER.PROCESS";
                        }
                        else
                        {
                            oParamArray1[0] = "*,Select "  + iSel + " as _W_SEARCH_RESULT_SEL,0 as _W_SEARCH_RESULT_ID,"
                                            + sSearchRsltDispCols + "  from " +
                                            " PROCESS_MASTER ORDER BY PROCESS_MASTER.PROCESS  ";

                            oParamArray1[1] = "*,Select count(*) as ICOUNT from   PROCESS_MASTER ";

                            oParamArray[0] = "*,Select 0 as _W_SEARCH_RESULT_ID,PROCESS_MASTER.* " +
                                             " from " +
                                             " PROCESS_MASTER ORDER BY PROCESS_MASTER.PROCESS  ";
                        }
                        break;

                     case Enumerators.SearchIds.SearchSpareInd:

                        if (sWrenchSrchCritria != "" )
                        {
                            oParamArray1[0] = "*,Select "  + iSel + " as _W_SEARCH_RESULT_SEL,0 as _W_SEARCH_RESULT_ID,"
                                            + sSearchRsltDispCols + "  from SPARE_PART_IND_MASTER  " +
                                            "  where " + sWrenchSrchCritria + " ORDER BY SPARE_PART_IND_MASTER.SPARE_PART_IND";


                            oParamArray1[1] = "*,Select count(*) as ICOUNT from   SPARE_PART_IND_MASTER ";

                            oParamArray[0] = "*,Select 0 as _W_SEARCH_RESULT_ID,SPARE_PART_IND_MASTER.* " +
                                              " from SPARE_PART_IND_MASTER " +
                                              "  where " + sWrenchSrchCritria + " ORDER BY SPARE_PART_IND_MASTER.SPARE_PART_IND";
                        }
                        else
                        {
                            oParamArray1[0] = "*,Select "  + iSel + " as _W_SEARCH_RESULT_SEL,0 as _W_SEARCH_RESULT_ID,"
                                            + sSearchRsltDispCols + "  from " +
                                            " SPARE_PART_IND_MASTER ORDER BY SPARE_PART_IND_MASTER.SPARE_PART_IND ";

                            oParamArray1[1] = "*,Select count(*) as ICOUNT from   SPARE_PART_IND_MASTER ";

                            oParamArray[0] = "*,Select 0 as _W_SEARCH_RESULT_ID,SPARE_PART_IND_MASTER.* " +
                                             " from " +
                                             " SPARE_PART_IND_MASTER ORDER BY SPARE_PART_IND_MASTER.SPARE_PART_IND ";
                        }
                        break;

                    case Enumerators.SearchIds.SearchSource :

                        if (sWrenchSrchCritria != "" )
                        {
                            oParamArray1[0] = "*,Select "  + iSel + " as _W_SEARCH_RESULT_SEL,0 as _W_SEARCH_RESULT_ID,"
                                            + sSearchRsltDispCols + "  from SOURCE_MASTER  " +
                                            "  where " + sWrenchSrchCritria + " ORDER BY SOURCE_MASTER.SOURCE_CODE";


                            oParamArray1[1] = "*,Select count(*) as ICOUNT from   SOURCE_MASTER ";

                            oParamArray[0] = "*,Select 0 as _W_SEARCH_RESULT_ID,SOURCE_MASTER.* " +
                                              " from SOURCE_MASTER " +
                                              "  where " + sWrenchSrchCritria + " ORDER BY SOURCE_MASTER.SOURCE_CODE";
                        }
                        else
                        {
                            oParamArray1[0] = "*,Select "  + iSel + " as _W_SEARCH_RESULT_SEL,0 as _W_SEARCH_RESULT_ID,"
                                            + sSearchRsltDispCols + "  from " +
                                            " SOURCE_MASTER ORDER BY SOURCE_MASTER.SOURCE_CODE ";

                            oParamArray1[1] = "*,Select count(*) as ICOUNT from   SOURCE_MASTER ";

                            oParamArray[0] = "*,Select 0 as _W_SEARCH_RESULT_ID,SOURCE_MASTER.* " +
                                             " from " +
                                             " SOURCE_MASTER ORDER BY SOURCE_MASTER.SOURCE_CODE ";
                        }
                        break;

                }


                // Both entries of oParamArray1, the grid and the count, go to GetData together
                // with oCustValues. oCustValues is null unless the custom subquery was added.
                if (oParamArray1[0].ToString() != "")
                {

                    oReturn = GateWayProvider.CAccessGateway.GetData(oParamArray1, oCustValues, ref roDsSearchDisplay, ref sErr);
                    if (oReturn == CEnum.ReturnCodes.Error)
                    {
                        throw (new Exception(sErr));
                    }
                }

                if (oParamArray[0].ToString() != "")
                {
                    // The full-record statement gets the same parameters, because its WHERE text
                    // holds the same @OBJECT_TYPE subquery when one was built.
                    oReturn = GateWayProvider.CAccessGateway.GetData(oParamArray, oCustValues, ref roDsSearchResults, ref sErr);
                    if (oReturn == CEnum.ReturnCodes.Error)
                    {
                        throw (new Exception(sErr));
                    }
                }

              
                // Numbering runs only when both sets returned rows; otherwise only the message is
                // set.
                if (roDsSearchDisplay != null && roDsSearchDisplay.Tables.Count > 0 && roDsSearchDisplay.Tables[0].Rows.Count > 0
                    && roDsSearchResults != null && roDsSearchResults.Tables.Count > 0 && roDsSearchResults.Tables[0].Rows.Count > 0)
                {
                    iRowCount = roDsSearchDisplay.Tables[0].Rows.Count;
                    for (int i = 0; i < iRowCount; i++)
                    {
                        // Row i of both sets receives the same id 1..n, so a row picked in the
                        // display grid finds its full record by _W_SEARCH_RESULT_ID. This relies
                        // on both statements returning the same rows in the same order. The loop
                        // length comes from the display set alone.
                        roDsSearchDisplay.Tables[0].Rows[i]["_W_SEARCH_RESULT_ID"] = (i + 1);
                        roDsSearchResults.Tables[0].Rows[i]["_W_SEARCH_RESULT_ID"] = (i + 1);
                    }

                    // Makes the numbered rows look unchanged, so the id assignment is not reported
                    // as pending edits.
                    roDsSearchDisplay.AcceptChanges();
                    roDsSearchResults.AcceptChanges();
                }
                else
                {
                    // Finding no match is not an error here: the message is set, but the result
                    // below is still Success.
                    SearchErr = " No Results Found. ";
                }



                oResult = CEnum.ReturnCodes.Success;


            }
            catch (Exception ex)
            {
                // Exceptions from the gateway, date parsing or GetNumericCriteria end up here.
                // Their message becomes SearchErr and the result stays Error.
                SearchErr = ex.Message;
            }
            finally
            {

                // Only local references are cleared; the caller's DataSets keep the fetched data.
                oParamArray = null;
                oParamArray1 = null;
                oParamArray2 = null;

                sSearchRsltDispCols = null;
                sWrenchSrchCritria = null;
                sCustSrchCriteria = null;
                sCustSrchRsltDispCols = null;
                
            }

            #endregion

            return oResult;

        }

        #endregion

        #endregion
    }
}
