/*
 * Loads the reference data that part bulk-import validation, attribute import and master-data pick
 * lists are checked against. Each method fills an array of query strings and passes the whole
 * array to CAccessGateway.GetData in a single call. It then renames the returned tables by
 * position, and in the import-validation set it also gives them primary keys, so the order of the
 * queries and the table indexes must stay in step. GetDataToValidateBulckImport,
 * GetDataToValidateBulkAttributeImport and GetMasterData write into the instance members ssql and
 * sErr rather than locals, so calls on one instance share them. Each method returns Error unless
 * it reaches its Success assignment, and it copies any caught exception message into the caller's
 * message argument.
 */
using System;
using System.Data;
namespace WBizLogics
{
	public partial class CPartMaster
	{
        /// <summary>
        /// Builds a DataSet of lookup tables that bulk part import rows are validated against, with
        /// primary keys on most tables so values can be looked up by code or id.
        /// </summary>
        public CEnum.ReturnCodes GetDataToValidateBulckImport(ref DataSet oDs, ref string sMsg)
        {
            CEnum.ReturnCodes functionReturnValue = CEnum.ReturnCodes.Error;
            CEnum.ReturnCodes ReturnCode = CEnum.ReturnCodes.Error;

			try
			{
                // Query 1 returns only leaf genealogy nodes, meaning keys that are no row's
                // PARENT_GENO_KEY within OBJECT=2. For example, with chain 1→2→3 (3's parent is 2,
                // 2's parent is 1) only key 3 survives. Query 9 applies the same leaf rule for
                // OBJECT=0. Queries 10 and 11 take custom characteristics for OBJ_TYPE 0 or 2 and
                // the LOV values of those same characteristics.
                ssql = new string[17];

                //Part
                ssql[0] = "*,select PART_NO  from PART_MASTER ";

                //Genealogy
                ssql[1] = "*,select GENO_KEY,GENEALOGY_STRING  from GENEALOGY  WHERE GENO_KEY NOT IN (SELECT PARENT_GENO_KEY FROM GENEALOGY WHERE OBJECT=2) AND OBJECT=2 ";

                //Revision
                ssql[2] = "*,select  REV_SERIES_ID ,DESCR as REV_SERIES   from REV_SERIES_HDR_MST ";

                //UOM
                ssql[3] = "*,select  UOM_CODE,UOM  from UOM_MSTR";

                //Source
                ssql[4] = "*,select SOURCE_ID,SOURCE_NAME  from SOURCE_MASTER  ";

                //Workflow
                ssql[5] = "*,select  WF_TEAM_ID,WF_TEAM_NAME  from WF_TEAM_MST ";

                //Shape
                ssql[6] = "*,select  SHAPE_ID,SHAPE_CODE  from SHAPE_MASTER ";

                //User
                ssql[7] = "*, SELECT LOGIN_NAME  FROM USER_MSTR ";

                //Server
                ssql[8] = "*, SELECT SERVER_ID,SERVER_DESC  FROM SERVER_MST ";

                //Document Genealogy
                ssql[9] = "*,SELECT GENO_KEY, GENEALOGY_STRING  AS DOCUMENT_GENEALOGY  FROM GENEALOGY WHERE GENO_KEY NOT IN (SELECT PARENT_GENO_KEY FROM GENEALOGY WHERE OBJECT=0) AND OBJECT=0  ORDER BY GEN_STR_DISP_STYLE_CODE DESC";

                //Custom Property 
            ssql[10] = "*, SELECT  DISTINCT COT.FIELD_NAME,CM.CHAR_NAME, CM.CHAR_ID, CM.DATA_TYPE, CM.FIELD_SIZE, CM.DECIMAL_SIZE, CM.IS_MANDATORY, CM.LOV_TYPE, CM.DEFAULT_VALUE, CL.OBJ_TYPE, CL.OBJ_TYPE_ID,CM.TABLE_ID from   CUSTOM_OBJ_TYPE_CLASS_LINK CL LEFT OUTER JOIN  CUSTOM_CLASS_CHAR_MSTR CLC ON  CL.CLASS_ID = CLC.CLASS_ID LEFT OUTER JOIN CUSTOM_CHAR_MSTR CM ON  CLC.CHAR_ID = CM.CHAR_ID LEFT JOIN CUSTOM_OBJECT_TYPE_CHAR_LINK COT ON CM.CHAR_ID = COT.CHAR_ID AND COT.OBJECT_TYPE = CL.FIELD_OBJECT_TYPE WHERE (CL.OBJ_TYPE = 2 OR CL.OBJ_TYPE = 0 ) AND (CM.FIELD_NAME IS NOT NULL) ";
				//Custom Property LOV
                ssql[11] = "*, SELECT CHAR_ID,LOV_VALUE from   CUSTOM_LOV_MSTR WHERE CHAR_ID IN (SELECT DISTINCT CM.CHAR_ID  FROM CUSTOM_OBJ_TYPE_CLASS_LINK CL LEFT JOIN CUSTOM_CLASS_CHAR_MSTR CLC  ON CL.CLASS_ID=CLC.CLASS_ID LEFT JOIN CUSTOM_CHAR_MSTR CM  ON CLC.CHAR_ID=CM.CHAR_ID WHERE ( CL.OBJ_TYPE=2 OR CL.OBJ_TYPE = 0)  AND CM.FIELD_NAME IS NOT NULL )";
                ssql[12] = "*, SELECT SHT_SIZE,SHT_DESC FROM DOC_SIZE_MSTR ORDER BY SHT_DESC DESC";
                ssql[13] = "*, SELECT PART_TYPE_ID,PART_TYPE_CODE,IS_ASSEMBLY FROM PART_TYPE_MASTER ";
                // Takes every column of DP_LEVEL_PART; the key set further down requires that a
                // GENO_KEY column is among them.
                ssql[14] = "*, SELECT * FROM DP_LEVEL_PART";
                //Vendor name for attachment purpose  
                ssql[15] = "*,SELECT VENDOR_CODE,VENDOR_NAME from VENDOR_HDR_MST  ";

                //Plant
                ssql[16] = "*,select up.LOGIN_NAME as LOGIN_NAME,up.PLANT_ID as PLANT_ID,pm.PLANT_CODE as PLANT_CODE  from USER_PLANTS up inner join PLANT_MASTER pm on pm.PLANT_ID = up.PLANT_ID ";

                // The renaming below assumes the result tables arrive in the same order as the
                // queries. If fewer than 17 tables come back, indexing throws and the catch
                // returns Error.
                ReturnCode = CAccessGateway.GetData(ssql, ref oDs, ref sErr);

				oDs.Tables[0].TableName = "PART_MASTER";
				oDs.Tables[1].TableName = "PART_GENEALOGY";
				// Setting PrimaryKey lets callers use Rows.Find on the key, for example Find(geno
				// key) on PART_GENEALOGY. ADO.NET rejects the key if the loaded rows already hold
				// duplicate or null key values, and that exception lands in the catch, so the
				// whole call returns Error.
				oDs.Tables[1].PrimaryKey = new DataColumn[] {oDs.Tables[1].Columns["GENO_KEY"]};

				oDs.Tables[2].TableName = "REV_SERIES_HDR_MST";
				oDs.Tables[2].PrimaryKey = new DataColumn[] {oDs.Tables[2].Columns["REV_SERIES_ID"]};

				oDs.Tables[3].TableName = "UOM_MSTR";
				oDs.Tables[3].PrimaryKey = new DataColumn[] {oDs.Tables[3].Columns["UOM_CODE"]};

				oDs.Tables[4].TableName = "SOURCE_MASTER";
				oDs.Tables[4].PrimaryKey = new DataColumn[] {oDs.Tables[4].Columns["SOURCE_ID"]};

				oDs.Tables[5].TableName = "WF_TEAM_MST";
				oDs.Tables[5].PrimaryKey = new DataColumn[] {oDs.Tables[5].Columns["WF_TEAM_ID"]};

				oDs.Tables[6].TableName = "SHAPE_MASTER";
				oDs.Tables[6].PrimaryKey = new DataColumn[] {oDs.Tables[6].Columns["SHAPE_ID"]};

				oDs.Tables[7].TableName = "USER_MSTR";
				oDs.Tables[7].PrimaryKey = new DataColumn[] {oDs.Tables[7].Columns["LOGIN_NAME"]};

				oDs.Tables[8].TableName = "SERVER_MST";
				oDs.Tables[8].PrimaryKey = new DataColumn[] {oDs.Tables[8].Columns["SERVER_ID"]};

				oDs.Tables[9].TableName = "DOC_GENEALOGY";
				oDs.Tables[9].PrimaryKey = new DataColumn[] {oDs.Tables[9].Columns["GENO_KEY"]};

				// CHAR_DETAILS and LOV_DETAILS are left without keys because a CHAR_ID can appear
				// on several rows, for example one per LOV_VALUE in LOV_DETAILS.
				oDs.Tables[10].TableName = "CHAR_DETAILS";
				oDs.Tables[11].TableName = "LOV_DETAILS";

				oDs.Tables[12].TableName = "DOC_SIZE_MSTR";

                oDs.Tables[13].TableName = "PART_TYPE_MASTER";
                oDs.Tables[13].PrimaryKey = new DataColumn[] { oDs.Tables[13].Columns["PART_TYPE_ID"] }; 

                oDs.Tables[14].TableName = "DP_LEVEL_PART";
                // Keyed on GENO_KEY, so each genealogy key may have at most one DP_LEVEL_PART row
                // or the key assignment throws.
                oDs.Tables[14].PrimaryKey = new DataColumn[] { oDs.Tables[14].Columns["GENO_KEY"] }; 

                oDs.Tables[15].TableName = "VENDOR_HDR_MST";
                oDs.Tables[15].PrimaryKey = new DataColumn[] {oDs.Tables[15].Columns["VENDOR_CODE"]};

                // No key is set, so one LOGIN_NAME may appear once for each plant it is joined to.
                oDs.Tables[16].TableName = "PLANT_USER_MASTER";

                functionReturnValue = CEnum.ReturnCodes.Success;
            }
            catch (Exception e)
            {
                // oDs may already be partly renamed and keyed at this point, depending on which
                // step threw.
                sMsg = e.Message;
            }
            finally
            {
            }
            return functionReturnValue;
        }

        /// <summary>
        /// Builds lookup tables for bulk attribute import. The tables cover parts with their
        /// plants, plant codes, plant codes for attribute values, attribute definitions, and LOV
        /// values split by data type.
        /// </summary>
        public CEnum.ReturnCodes GetDataToValidateBulkAttributeImport(ref DataSet oDs, ref string sMsg)
        {
            CEnum.ReturnCodes functionReturnValue = CEnum.ReturnCodes.Error;
            CEnum.ReturnCodes ReturnCode = CEnum.ReturnCodes.Error;

            try
            {
                ssql = new string[8];

                //Part & Plant
                ssql[0] = "*,select PM.PART_NO,PO.PLANT_ID  from PART_MASTER PM inner join PLANT_OBJECTS PO on PO.OBJECT_ID = PM.PART_ID and PO.OPERATION_TYPE = 0 and PO.OBJECT_TYPE = 2 ";
                //Plant
                ssql[1] = "*,select PLANT_CODE from PLANT_MASTER ";

                // Joins plant codes onto OBJECT_ATTRIBUTE_VALUES by PLANT_ID, so there is one row
                // per attribute-value row that has a matching plant.
                ssql[2] = "*,select pm.PLANT_CODE,oav.PLANT_ID,oav.OBJECT_ID from PLANT_MASTER pm INNER JOIN OBJECT_ATTRIBUTE_VALUES oav ON pm.PLANT_ID=oav.PLANT_ID";

                //Attribute
                ssql[3] = "*,select ATTRIBUTE_ID,ATTRIBUTE_NAME,DATA_TYPE,FIELD_SIZE,DECIMAL_SIZE,MANDATORY,LOV_TYPE from ATTRIBUTE_MASTER";

                //Date LOVS
                ssql[4] = "*,select ATTRIBUTE_ID,LOV_VALUE from ATTRIBUTE_DATE_LOV";

                //Numeric LOVS
                ssql[5] = "*,select ATTRIBUTE_ID,LOV_VALUE from ATTRIBUTE_NUM_LOV";

                //Text LOVS
                ssql[6] = "*,select ATTRIBUTE_ID,LOV_VALUE from ATTRIBUTE_TEXT_LOV";

                ReturnCode = CAccessGateway.GetData(ssql, ref oDs, ref sErr);

                // PART_MASTER here holds one row per part and plant link with OPERATION_TYPE 0 and
                // OBJECT_TYPE 2, so a part linked to three plants appears three times. None of
                // these tables gets a primary key, so lookups must go through Select or a scan.
                oDs.Tables[0].TableName = "PART_MASTER";
                oDs.Tables[1].TableName = "PLANT_MASTER";

                oDs.Tables[2].TableName = "PLANT_OBJECTS";
                oDs.Tables[3].TableName = "ATTRIBUTE_MASTER";

                // Date, numeric and text LOV values stay in separate tables, each keyed by
                // ATTRIBUTE_ID with one row per allowed value.
                oDs.Tables[4].TableName = "DATE_LOV_MASTER";

                oDs.Tables[5].TableName = "NUM_LOV_MASTER";
                oDs.Tables[6].TableName = "TEXT_LOV_MASTER";

                functionReturnValue = CEnum.ReturnCodes.Success;
            }
            catch (Exception e)
            {
                sMsg = e.Message;
            }
            finally
            {
            }
            return functionReturnValue;
        }

        /// <summary>
        /// Fetches single-column value lists for the part import template and returns them under
        /// short two-letter table names instead of source table names.
        /// </summary>
        public CEnum.ReturnCodes GetMasterData(ref DataSet oDs, ref string sMsg)
        {
            CEnum.ReturnCodes functionReturnValue = CEnum.ReturnCodes.Error;
            CEnum.ReturnCodes ReturnCode = CEnum.ReturnCodes.Error;

            try
            {
                // Most lists are sorted. The workflow list keeps only teams with STATUS=1 and
                // drops any team that has a stage with STAGE_TYPE 2 or 3 or with
                // TRANSMITTAL_NEEDED=1.
                ssql = new string[16];

                //Genealogy
                ssql[0] = "*,SELECT GENEALOGY_STRING AS PART_GENEALOGY FROM GENEALOGY WHERE GENO_KEY NOT IN (SELECT PARENT_GENO_KEY FROM GENEALOGY WHERE OBJECT=2) AND OBJECT=2 ORDER BY GENEALOGY_STRING DESC";

                //Revision
                ssql[1] = "*,select DESCR as REV_SERIES   from REV_SERIES_HDR_MST ORDER BY DESCR ";

                //UOM
                ssql[2] = "*,select UOM from UOM_MSTR ORDER BY UOM ";

                //Source
                ssql[3] = "*,select SOURCE_NAME from SOURCE_MASTER ORDER BY SOURCE_NAME";

                //Workflow
                ssql[4] = "*,select  WF_TEAM_NAME  from WF_TEAM_MST WHERE STATUS=1 AND WF_TEAM_MST.WF_TEAM_ID NOT IN(SELECT DISTINCT WF_TEAM_ID FROM  WF_TEAM_STAGE_DET WHERE STAGE_TYPE = 2 OR STAGE_TYPE = 3 OR TRANSMITTAL_NEEDED=1) ORDER BY WF_TEAM_NAME ";

                //Shape
                ssql[5] = "*,select  SHAPE_CODE  from SHAPE_MASTER ORDER BY SHAPE_CODE";

                //User
                ssql[6] = "*, SELECT LOGIN_NAME FROM USER_MSTR ORDER BY LOGIN_NAME ";

                //Server
                ssql[7] = "*, SELECT SERVER_DESC FROM SERVER_MST ORDER BY SERVER_DESC";

                //Size
                ssql[8] = "*, SELECT SHT_DESC FROM DOC_SIZE_MSTR ORDER BY SHT_DESC DESC";

                //Custom Property
                ssql[9] = "*, SELECT  DISTINCT COT.FIELD_NAME,CM.CHAR_NAME, CM.CHAR_ID, CM.DATA_TYPE, CM.FIELD_SIZE, CM.DECIMAL_SIZE, CM.IS_MANDATORY, CM.LOV_TYPE, CM.DEFAULT_VALUE, CL.OBJ_TYPE, CL.OBJ_TYPE_ID,CM.TABLE_ID from   CUSTOM_OBJ_TYPE_CLASS_LINK CL LEFT OUTER JOIN  CUSTOM_CLASS_CHAR_MSTR CLC ON  CL.CLASS_ID = CLC.CLASS_ID LEFT OUTER JOIN CUSTOM_CHAR_MSTR CM ON  CLC.CHAR_ID = CM.CHAR_ID LEFT JOIN CUSTOM_OBJECT_TYPE_CHAR_LINK COT ON CM.CHAR_ID = COT.CHAR_ID AND COT.OBJECT_TYPE = CL.FIELD_OBJECT_TYPE WHERE (CL.OBJ_TYPE = 2 OR CL.OBJ_TYPE = 0 ) AND (CM.FIELD_NAME IS NOT NULL) ";
                //Custom Property LOV
                ssql[10] = "*, SELECT CHAR_ID,LOV_VALUE from   CUSTOM_LOV_MSTR WHERE CHAR_ID IN (SELECT DISTINCT CM.CHAR_ID  FROM CUSTOM_OBJ_TYPE_CLASS_LINK CL LEFT JOIN CUSTOM_CLASS_CHAR_MSTR CLC  ON CL.CLASS_ID=CLC.CLASS_ID LEFT JOIN CUSTOM_CHAR_MSTR CM  ON CLC.CHAR_ID=CM.CHAR_ID WHERE ( CL.OBJ_TYPE=2 OR CL.OBJ_TYPE = 0)  AND CM.FIELD_NAME IS NOT NULL )";

                //Document Genealogy
                ssql[11] = "*,SELECT GENEALOGY_STRING AS DOCUMENT_GENEALOGY FROM GENEALOGY WHERE GENO_KEY NOT IN (SELECT PARENT_GENO_KEY FROM GENEALOGY WHERE OBJECT=0) AND OBJECT=0 ORDER BY GENEALOGY_STRING DESC";

                // PART_TYPE_CODE list, sorted ascending.
                ssql[12] = "*,select PART_TYPE_CODE  from PART_TYPE_MASTER  ORDER BY  PART_TYPE_CODE ";

                //Vendor name for attachment purpose 
                ssql[13] = "*,select VENDOR_NAME  from VENDOR_HDR_MST ORDER BY VENDOR_NAME ";

                // PLANT_CODE is the only column here and it is unsorted.
                ssql[14] = "*,select PLANT_CODE from PLANT_MASTER ";
                // UOM is also fetched at index 2, sorted; this second copy is unsorted.
                ssql[15] = "*,select UOM from UOM_MSTR";
                ReturnCode = CAccessGateway.GetData(ssql, ref oDs, ref sErr);

                // Names run from IP for table 0 down to IA for table 15, so anything reading this
                // DataSet has to use these names, such as "IN" for the sorted UOM list and "IA"
                // for the unsorted one.
                oDs.Tables[0].TableName = "IP";
                oDs.Tables[1].TableName = "IO";
                oDs.Tables[2].TableName = "IN";
                oDs.Tables[3].TableName = "IM";
                oDs.Tables[4].TableName = "IL";
                oDs.Tables[5].TableName = "IK";
                oDs.Tables[6].TableName = "IJ";
                oDs.Tables[7].TableName = "II";
                oDs.Tables[8].TableName = "IH";
                oDs.Tables[9].TableName = "IG";
                oDs.Tables[10].TableName = "IF";
                oDs.Tables[11].TableName = "IE";
                oDs.Tables[12].TableName = "ID";      
                oDs.Tables[13].TableName = "IC";
                oDs.Tables[14].TableName = "IB";
                oDs.Tables[15].TableName = "IA";

                functionReturnValue = CEnum.ReturnCodes.Success;
            }
            catch (Exception e)
            {
                sMsg = e.Message;
            }
            finally
            {
            }
            return functionReturnValue;
        }

		/// <summary>
		/// Fetches visible attribute definitions, plant codes and the three typed LOV lists for
		/// attribute entry, and adds an empty LOV column to the attribute table.
		/// </summary>
		public CEnum.ReturnCodes GetMasterAttributeData(ref DataSet oDs, ref string sMsg)
		{
			int iMaxAttrValue=-1;

			// This local array hides the instance member ssql, so this method leaves the shared
			// query array untouched.
			string[] ssql = new string[93];
           string[] ssqll = new string[1];
			DataSet odss = new DataSet();
			CEnum.ReturnCodes functionReturnValue = CEnum.ReturnCodes.Error;
            CEnum.ReturnCodes ReturnCode = CEnum.ReturnCodes.Error;
			try
			{
				//Attribute
                ssqll[0] = "*,select ATTRIBUTE_ID,ATTRIBUTE_NAME,ATTRIBUTE_LABEL,DATA_TYPE from ATTRIBUTE_MASTER where LOV_TYPE=1";
				// The LOV_TYPE=1 attributes go into the local DataSet odss, not into oDs, and the
				// return code of this call is not stored.
				CAccessGateway.GetData(ssqll, ref odss, ref sErr);
				functionReturnValue = CEnum.ReturnCodes.Success;
				// Only attributes with VISIBLE=1 are returned, along with their MANDATORY,
				// DATA_TYPE and LOV_TYPE flags.
				ssql[0] = "*,select ATTRIBUTE_ID,ATTRIBUTE_LABEL,MANDATORY,DATA_TYPE,LOV_TYPE from ATTRIBUTE_MASTER where VISIBLE=1";
				
				//Plant
				ssql[1] = "*,select PLANT_CODE from PLANT_MASTER ";
				//Date LOVS
				ssql[2] = "*,select ATTRIBUTE_ID,LOV_VALUE from ATTRIBUTE_DATE_LOV";
				//Text LOVS
				ssql[3] = "*,select ATTRIBUTE_ID,LOV_VALUE from ATTRIBUTE_TEXT_LOV";
				//Numeric LOVS
				ssql[4] = "*,select ATTRIBUTE_ID,LOV_VALUE from ATTRIBUTE_NUM_LOV";
				ReturnCode = CAccessGateway.GetData(ssql, ref oDs, ref sErr);
				
				oDs.Tables[0].TableName = "ATTRIBUTES";
                // The new integer LOV column holds DBNull on every existing row. Adding it would
                // throw DuplicateNameException if a query ever returned a column named LOV.
                oDs.Tables[0].Columns.Add("LOV",typeof(int));
				oDs.Tables[1].TableName = "PLANTS";
				oDs.Tables[2].TableName = "DATE_LOV";
				oDs.Tables[3].TableName = "TEXT_LOV";
				oDs.Tables[4].TableName = "NUM_LOV";
			}
			catch (Exception err)
			{
				sMsg = err.Message;
			}
			finally
			{
			}
			return functionReturnValue;
		}

        /// <summary>
        /// Loads custom characteristics for object type 0, object type 2 and both together, plus
        /// their LOV values, skipping obsolete class links and characteristics without a
        /// FIELD_NAME.
        /// </summary>
        public CEnum.ReturnCodes GetCustomProperty(ref DataSet oDsCustomChar, ref string rsErr)
        {
            string  ssql = string.Empty;
            string[] SqlArr = new string[4]; 
            CEnum.ReturnCodes functionReturnValue = CEnum.ReturnCodes.Error;
            CEnum.ReturnCodes ReturnCode = CEnum.ReturnCodes.Error;
            try
            {

                // The caller's DataSet is replaced with a new one, so anything passed in is not
                // kept or merged.
                oDsCustomChar = new DataSet();

                // Characteristics linked through OBJ_TYPE=0 classes, sorted by CHAR_NAME.
                SqlArr[0] = "*,SELECT DISTINCT CHAR_NAME ,CM.CHAR_ID, CM.DATA_TYPE,CM.FIELD_SIZE, CM.DECIMAL_SIZE, CM.IS_MANDATORY, CM.LOV_TYPE, CM.DEFAULT_VALUE " + " FROM CUSTOM_OBJ_TYPE_CLASS_LINK CL LEFT JOIN CUSTOM_CLASS_CHAR_MSTR CLC " + " ON CL.CLASS_ID=CLC.CLASS_ID LEFT JOIN CUSTOM_CHAR_MSTR CM ON CLC.CHAR_ID=CM.CHAR_ID WHERE CL.OBJ_TYPE=0 AND CM.FIELD_NAME IS NOT NULL AND CLC.IS_OBSOLETE=0 ORDER BY CHAR_NAME";

                // Same columns as query 0 but for OBJ_TYPE=2 classes.
                SqlArr[1] = "*,SELECT DISTINCT CHAR_NAME ,CM.CHAR_ID, CM.DATA_TYPE,CM.FIELD_SIZE, CM.DECIMAL_SIZE, CM.IS_MANDATORY, CM.LOV_TYPE, CM.DEFAULT_VALUE " + " FROM CUSTOM_OBJ_TYPE_CLASS_LINK CL LEFT JOIN CUSTOM_CLASS_CHAR_MSTR CLC " + " ON CL.CLASS_ID=CLC.CLASS_ID LEFT JOIN CUSTOM_CHAR_MSTR CM ON CLC.CHAR_ID=CM.CHAR_ID WHERE CL.OBJ_TYPE=2 AND CM.FIELD_NAME IS NOT NULL AND CLC.IS_OBSOLETE=0  ORDER BY CHAR_NAME";

                // Union of types 0 and 2 in one list, with a constant LOV column of 0 added to
                // each row.
                SqlArr[2] = "*,SELECT DISTINCT CHAR_NAME ,CM.CHAR_ID, CM.DATA_TYPE,CM.FIELD_SIZE, CM.DECIMAL_SIZE, CM.IS_MANDATORY, CM.LOV_TYPE, CM.DEFAULT_VALUE,0 AS LOV " + " FROM CUSTOM_OBJ_TYPE_CLASS_LINK CL LEFT JOIN CUSTOM_CLASS_CHAR_MSTR CLC " + " ON CL.CLASS_ID=CLC.CLASS_ID LEFT JOIN CUSTOM_CHAR_MSTR CM ON CLC.CHAR_ID=CM.CHAR_ID WHERE (CL.OBJ_TYPE=0  OR CL.OBJ_TYPE=2) AND CM.FIELD_NAME IS NOT NULL AND CLC.IS_OBSOLETE=0   ORDER BY CHAR_NAME";

                // LOV values for every characteristic that appears in query 2's filter. This query
                // is ungrouped and unsorted, so it holds one row per CHAR_ID and value pair.
                SqlArr[3] = "*,SELECT CHAR_ID,LOV_VALUE FROM CUSTOM_LOV_MSTR WHERE CHAR_ID IN " + " (SELECT DISTINCT CM.CHAR_ID FROM CUSTOM_OBJ_TYPE_CLASS_LINK CL LEFT JOIN " + " CUSTOM_CLASS_CHAR_MSTR CLC ON CL.CLASS_ID=CLC.CLASS_ID LEFT JOIN CUSTOM_CHAR_MSTR CM " + "ON CLC.CHAR_ID=CM.CHAR_ID WHERE (CL.OBJ_TYPE=0 OR CL.OBJ_TYPE=2 ) AND CM.FIELD_NAME IS NOT NULL AND CLC.IS_OBSOLETE=0 )";

                 // No table names are assigned afterwards, so the four tables keep whatever names
                 // GetData gives them and are told apart by position 0 to 3.
                 ReturnCode = CAccessGateway.GetData(SqlArr, ref oDsCustomChar, ref rsErr);

                // Rethrowing carries GetData's error text into the catch, which writes it back to
                // rsErr and leaves the result as Error.
                if (ReturnCode == CEnum.ReturnCodes.Error)
                    throw (new Exception(rsErr));

                functionReturnValue = CEnum.ReturnCodes.Success;

            }
            catch (Exception ex)
            {
                // rsErr holds either GetData's own message or the text of any other exception
                // raised in the try block.
                rsErr = ex.Message;
            }
            finally
            {
 
            }
            return functionReturnValue;
        }
  }
}
