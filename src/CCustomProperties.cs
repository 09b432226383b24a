/*
 * Validates and loads user-defined custom characteristics for business objects, and rebuilds the
 * field mappings that expose them. CheckMandatoryCustomProperties resolves the object's genealogy
 * key and hands it to GetCustomCharValues, which loads characteristic definitions through a stored
 * procedure and fills their current values from the object's custom table. CheckMandatoryEntered
 * then looks for a visible mandatory value left blank. UpdateMailMappingTable separately rewrites
 * MAPPING_MASTER rows for custom fields. All database work and error logging go through the
 * Shared.Tools instance given to the constructor, and SelectDistinct with its helpers removes
 * duplicate order-line characteristics.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Collections;
using Shared;
using System.Linq;

namespace WBizLogics
{
	/// <summary>
	/// Holds no state besides the shared tools object, so one instance can serve repeated checks
	/// for different objects.
	/// </summary>
	public class CCustomProperties
	{
		/// <summary>
		/// Every query, execute and log call in this class goes through this instance, so it must
		/// be set by the constructor before any method runs.
		/// </summary>
		private Shared.Tools oTools = null;

		public CCustomProperties(ref Shared.Tools roTools)
		{
			oTools = roTools;
		}

		public int CheckMandatoryCustomProperties(int iObjId, int iObjType, ref string sErrMsg)
		{
			// Stays -1 unless a path below sets it to 1, so -1 covers both errors and missing
			// mandatory values; sErrMsg tells them apart.
			int iStatus = -1;
			int intObjectTypeId = -1;
			string strErr = string.Empty;
			string[] strSql = new string[1];
			DataSet oDsCharacters = new DataSet();
			DataSet oDSClass = new DataSet();
			DataSet oDs = new DataSet();

			try
			{
				//to get objectTypeId
				strSql[0] = "*,SELECT GENO_KEY AS ID FROM GENEALOGY WHERE OBJECT=" + iObjType + " AND LEVEL_NUMBER=-1";
				if (oTools.GetData(oTools.Native, strSql, ref oDs, ref strErr) == -1)
				{
					sErrMsg = strErr;
					goto cleanUp;
				}

				// Only the first row's ID is read; an empty or missing value leaves the type id at
				// -1, which is rejected just below.
				if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0 && oDs.Tables[0].Rows[0]["ID"].ToString() != string.Empty)
				{
					intObjectTypeId = Convert.ToInt32(oDs.Tables[0].Rows[0]["ID"].ToString());
				}

				if (intObjectTypeId == -1)
				{
					sErrMsg = "The object type has no genealogy entry.";
					goto cleanUp;
				}

				// A fresh DataSet with no tables is passed, so GetCustomCharValues always queries
				// the database here rather than reusing cached rows.
				if (GetCustomCharValues(intObjectTypeId, iObjId, iObjType, ref oDsCharacters, 1, 1, true, ref strErr) == 1)
				{
					// CheckMandatoryEntered returns 0 for a blank mandatory value and -1 on error;
					// both are reported as not entered.
					if (CheckMandatoryEntered(oDsCharacters, ref strErr) != 1)
					{
						sErrMsg = "Mandatory custom properties are not entered.";
						oDsCharacters = null;
						goto cleanUp;
					}
					else
					{
						iStatus = 1;
					}
				}
				else
				{
					// When characteristics cannot be loaded, including when the object type
					// defines none, the check counts as passed.
					iStatus = 1;
				}
			}
			catch (Exception e)
			{
				sErrMsg = e.Message;
				// Logging is wrapped so a failure while logging cannot replace the -1 result with
				// a second exception.
				try
				{
					oTools.ErrorLog(e.ToString(), e.Message, " ", "CustomProperties", "Wbiszlogic");
				}
				catch
				{
				}
				return -1;
			}

		cleanUp:
			return iStatus;
		}

		/// <summary>
		/// Rebuilds the MAPPING_MASTER rows that map custom characteristic columns of
		/// CUSTOM_OBJECT_CHAR_DETAILS for one object type. Old rows are deleted before new ones are
		/// inserted, so repeated calls do not pile up duplicates.
		/// </summary>
		public void UpdateMailMappingTable(int iObjectType)
		{
			string[] sSql1 = new string[2];
			string[] sSql2 = new string[2];
			string sErr = string.Empty;
			int iObjType = -1;
			try
			{
				// iObjType is the type the mappings are stored under, while iObjectType is the
				// type used to select source characteristics; they differ only for Mail and List.
				iObjType = iObjectType;
				if (iObjectType == (int)Shared.Enumerators.Objects.Mail)
				{
					// Mail characteristics are selected with OBJ_TYPE equal to Mail but stored
					// under Corr.
					iObjType = (int)Shared.Enumerators.Objects.Corr;
				}
				else if (iObjectType == (int)Shared.Enumerators.Objects.List)
				{
					iObjType = (int)Shared.Enumerators.Objects.List;
					// Zeroing iObjectType routes List to the combined branch below, which is also
					// taken when 0 is passed directly.
					iObjectType = 0;
				}

				if (iObjectType != 0)
				{
					// Delete and insert run in this order in one ExecuteSQL call, so the old
					// mappings are gone before the new ones are added.
					sSql1[0] = string.Format(" DELETE FROM MAPPING_MASTER WHERE " +
											" OBJECT_TYPE={0} AND TABLE_NAME='CUSTOM_OBJECT_CHAR_DETAILS'", iObjType);
					// DISTINCT keeps a single mapping per field when one characteristic is linked
					// through several classes of the same object type.
					sSql1[1] = string.Format(" INSERT INTO MAPPING_MASTER(	"
											+ " OBJECT_TYPE															"
											+ " ,FIELD_NAME															"
											+ " ,FIELD_NAME_DISPLAY													"
											+ " ,TABLE_NAME															"
											+ " ,TABLE_NAME_ALIAS													"
											+ " )  																		"
									+ " SELECT DISTINCT {0},COT.FIELD_NAME, CM.CHAR_NAME,'CUSTOM_OBJECT_CHAR_DETAILS' ,'COCD' "
										+ " FROM CUSTOM_OBJ_TYPE_CLASS_LINK COL											"
										+ " INNER JOIN CUSTOM_CLASS_CHAR_MSTR CCM ON CCM.CLASS_ID=COL.CLASS_ID			"
										+ " INNER JOIN CUSTOM_CHAR_MSTR CM ON CM.CHAR_ID=CCM.CHAR_ID					"
										+ " INNER JOIN CUSTOM_OBJECT_TYPE_CHAR_LINK COT ON CM.CHAR_ID = COT.CHAR_ID AND COT.OBJECT_TYPE = COL.FIELD_OBJECT_TYPE	"
										+ " WHERE COL.OBJ_TYPE={1}", iObjType, iObjectType);
				}
				else
				{
					// Four statements: clear the mappings stored under 0 and under List, then
					// insert the two halves split by DP_LEVEL_DOC.CORR_SOURCE.
					sSql1 = new string[4];
					sSql2 = new string[4];

					sSql1[0] = string.Format(" DELETE FROM MAPPING_MASTER WHERE " +
											" OBJECT_TYPE={0} AND TABLE_NAME='CUSTOM_OBJECT_CHAR_DETAILS'", 0);
					sSql1[1] = string.Format(" DELETE FROM MAPPING_MASTER WHERE " +
											" OBJECT_TYPE={0} AND TABLE_NAME='CUSTOM_OBJECT_CHAR_DETAILS'", (int)Shared.Enumerators.Objects.List);
					// Rows whose document level has CORR_SOURCE=0 are stored under object type 0.
					sSql1[2] = string.Format(" INSERT INTO MAPPING_MASTER(	"
											+ " OBJECT_TYPE															"
											+ " ,FIELD_NAME															"
											+ " ,FIELD_NAME_DISPLAY													"
											+ " ,TABLE_NAME															"
											+ " ,TABLE_NAME_ALIAS													"
											+ " )  																		"
									+ " SELECT DISTINCT {0},COT.FIELD_NAME, CM.CHAR_NAME,'CUSTOM_OBJECT_CHAR_DETAILS' ,'COCD' "
										+ " FROM CUSTOM_OBJ_TYPE_CLASS_LINK COL											"
										+ " INNER JOIN CUSTOM_CLASS_CHAR_MSTR CCM ON CCM.CLASS_ID=COL.CLASS_ID			"
										+ " INNER JOIN CUSTOM_CHAR_MSTR CM ON CM.CHAR_ID=CCM.CHAR_ID					"
										+ " INNER JOIN CUSTOM_OBJECT_TYPE_CHAR_LINK COT ON CM.CHAR_ID = COT.CHAR_ID AND COT.OBJECT_TYPE = 0"
										+ " INNER JOIN DP_LEVEL_DOC DP ON DP.GENO_KEY=COL.OBJ_TYPE_ID AND CORR_SOURCE=0	"
										+ " WHERE COL.OBJ_TYPE={1}", 0, 0);
					// Rows whose document level has CORR_SOURCE=1 are stored under List, though
					// both inserts read characteristics linked to OBJ_TYPE 0.
					sSql1[3] = string.Format(" INSERT INTO MAPPING_MASTER(	"
											+ " OBJECT_TYPE															"
											+ " ,FIELD_NAME															"
											+ " ,FIELD_NAME_DISPLAY													"
											+ " ,TABLE_NAME															"
											+ " ,TABLE_NAME_ALIAS													"
											+ " )  																		"
									+ " SELECT DISTINCT {0},COT.FIELD_NAME, CM.CHAR_NAME,'CUSTOM_OBJECT_CHAR_DETAILS' ,'COCD' "
										+ " FROM CUSTOM_OBJ_TYPE_CLASS_LINK COL											"
										+ " INNER JOIN CUSTOM_CLASS_CHAR_MSTR CCM ON CCM.CLASS_ID=COL.CLASS_ID			"
										+ " INNER JOIN CUSTOM_CHAR_MSTR CM ON CM.CHAR_ID=CCM.CHAR_ID					"
										+ " INNER JOIN CUSTOM_OBJECT_TYPE_CHAR_LINK COT ON CM.CHAR_ID = COT.CHAR_ID AND COT.OBJECT_TYPE = 0	"
										+ " INNER JOIN DP_LEVEL_DOC DP ON DP.GENO_KEY=COL.OBJ_TYPE_ID AND CORR_SOURCE=1	"
										+ " WHERE COL.OBJ_TYPE={1}", (int)Shared.Enumerators.Objects.List, 0);
				}

				if (oTools.ExecuteSQL(oTools.Native, sSql1, ref sSql2, ref sErr) != 1)
					throw new Exception("Failed to update mail mapping master. Error: " + sErr);
			}
			catch (Exception ex)
			{
				// Failures are shown to the user and logged but not rethrown, and the method
				// returns nothing, so callers cannot detect that the update failed.
				MessageBox.Show(ex.Message, oTools.ApplicationName, MessageBoxButtons.OK,
											MessageBoxIcon.Information);
				try
				{
					oTools.ErrorLog(ex.ToString(), ex.Message, "GetLovValue", "Custom.cs", "CustomProperties");
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Returns 1 with oDsCharacters holding one row per characteristic (definition, default and
		/// CHAR_VALUE) for object ObjID, or -1 with rsErr set. ObjID -1 loads definitions only,
		/// without reading stored values.
		/// </summary>
		public int GetCustomCharValues(int iObjectTypeId, int ObjID, int ObjType, ref DataSet oDsCharacters, int isUpdatable, int MandatoryCheck, bool blDataEntered, ref string rsErr)
		{
			int status = -1;
			string[] strSql = new string[4];
			string[] strSql1 = new string[1];
			int intObjTypeForCustomQurey = -1;
			// Starts as the caller's set; GetData below receives it by ref and may replace it with
			// the loaded data.
			DataSet oDsCharTemp = oDsCharacters;
			DataSet oDSInfo = null;
			string sTableName = string.Empty;

			try
			{
				// Chooses the object type passed to the stored procedure: ProjectOrder and Systems
				// map to their page-level types, the other listed types map to themselves, and
				// Orders, FIXED_201, FIXED_300, Projects or any unlisted type leave -1.
				switch ((Shared.Enumerators.Objects)ObjType)
				{
					case Shared.Enumerators.Objects.Doc:
						intObjTypeForCustomQurey = ObjType;
						break;
					case Shared.Enumerators.Objects.OrderLine:
						intObjTypeForCustomQurey = ObjType;
						break;
					case Shared.Enumerators.Objects.Tasks:
						intObjTypeForCustomQurey = ObjType;
						break;
					case Shared.Enumerators.Objects.ProjectOrder:
						intObjTypeForCustomQurey = (int)Shared.Enumerators.Objects.ProjectOrderPageLevel;
						break;
					case Shared.Enumerators.Objects.Systems:
						intObjTypeForCustomQurey = (int)Shared.Enumerators.Objects.SystemPageLevel;
						break;
					case Shared.Enumerators.Objects.Parts:
						intObjTypeForCustomQurey = (int)Shared.Enumerators.Objects.Parts;
						break;
					case Shared.Enumerators.Objects.Bom:
						intObjTypeForCustomQurey = (int)Shared.Enumerators.Objects.Bom;
						break;
					case Shared.Enumerators.Objects.Change:
						intObjTypeForCustomQurey = (int)Shared.Enumerators.Objects.Change;
						break;
					case Shared.Enumerators.Objects.Dcn:
						intObjTypeForCustomQurey = (int)Shared.Enumerators.Objects.Dcn;
						break;
					case Shared.Enumerators.Objects.Orders:
						break;
					case Shared.Enumerators.Objects.FIXED_201:
						break;
					case Shared.Enumerators.Objects.FIXED_300:
						break;
					case Shared.Enumerators.Objects.Projects:
						break;
				}

                // Reuses the caller's rows without touching the database when they already belong
                // to this genealogy key (OBJ_TYPE_ID), only filling blank values from
                // DEFAULT_VALUE.
                if (oDsCharacters != null && oDsCharTemp.Tables.Count > 0 && oDsCharTemp.Tables[0].Rows.Count > 0
                        && iObjectTypeId.ToString() == oDsCharTemp.Tables[0].Rows[0]["OBJ_TYPE_ID"].ToString())
				{
					oDsCharTemp = oDsCharacters;
					foreach (DataRow dr in oDsCharTemp.Tables[0].Rows)
					{
						if (dr["CHAR_VALUE"].ToString() == string.Empty && dr["DEFAULT_VALUE"].ToString() != string.Empty)
						{
							dr["CHAR_VALUE"] = dr["DEFAULT_VALUE"];
						}
					}
				}
				else
				{

                    // The login name has single quotes doubled before it is embedded as an N''
                    // literal; the rows in the first returned table are the characteristics used
                    // below.
                    strSql[0] = "*, GET_CUSTOM_CHAR_DETAILS " + iObjectTypeId + "," + intObjTypeForCustomQurey + ",N'" + (oTools.LoginName ?? string.Empty).Replace("'", "''") + "'";
					strSql[1] = "*,SELECT MAX(TABLE_ID) as MAX_TABLE_ID FROM CUSTOM_CHAR_MSTR";
					status = oTools.GetData(oTools.Native, strSql, ref oDsCharTemp, ref rsErr);
					if (status == -1)
						throw new Exception();

					// Order lines can come back with repeated CHAR_ID rows; this collapses them to
					// one row per CHAR_ID.
					if (ObjType == (int)Shared.Enumerators.Objects.OrderLine)
					{
						string[] strFieldNames = new string[1];
						DataTable dtCharTemp = new DataTable();
						strFieldNames[0] = "CHAR_ID";

                        // The distinct CHAR_ID table becomes the primary key, so merging the full
                        // result into it updates the matching key row instead of adding one, and
                        // MissingSchemaAction.Add brings in the other columns; the original table
                        // is then emptied and refilled from it.
                        dtCharTemp = SelectDistinct(oDsCharTemp.Tables[0], strFieldNames);
                        DataColumn[] dcKey = new DataColumn[1];
                        dcKey[0] = dtCharTemp.Columns["CHAR_ID"];
                        dtCharTemp.PrimaryKey = dcKey;
                        DataColumn[] dc = new DataColumn[1];
                        dtCharTemp.Merge(oDsCharTemp.Tables[0], false, MissingSchemaAction.Add);
                        oDsCharTemp.Tables[0].Clear();
                        oDsCharTemp.Tables[0].Merge(dtCharTemp);
					}

					// No characteristics defined: the possibly empty result is handed back and -1
					// returned, which the mandatory check treats as nothing to check.
					if (oDsCharTemp == null || oDsCharTemp.Tables.Count == 0 || oDsCharTemp.Tables[0].Rows.Count == 0)
					{
						oDsCharacters = oDsCharTemp;
						return -1;
					}

					// AcceptChanges marks the rows unchanged after the column is added, so later
					// edits are the only pending changes.
					oDsCharTemp.Tables[0].Columns.Add("OBJECT_ID", System.Type.GetType("System.Int32"));
					oDsCharTemp.AcceptChanges();

					if (ObjID != -1)
					{
						string sFieldNames = string.Empty;
						string sFieldValues = string.Empty;
						string sCustSql = string.Empty;
						string sSqlFrom = string.Empty;
						ArrayList arlTables = new ArrayList();
						int iTableID = 0;


						// Every characteristic's column is read from this single custom table, so
						// arlTables has one entry and the join loop emits exactly one join.
						sTableName = oTools.GetCustomObjectTableName(ObjType, false);


						foreach (DataRow dr in oDsCharTemp.Tables[0].Rows)
						{
							iTableID = Convert.ToInt32(dr["TABLE_ID"].ToString());
							// Builds a select list such as " T.F1, T.F2," for table T and fields
							// F1 and F2; the rows are known to be non-empty, so one trailing comma
							// always exists to remove.
							sFieldNames = sFieldNames + " " + sTableName + "." + dr["FIELD_NAME"].ToString() + ",";
						}

						int iLength = sFieldNames.Length;
						sFieldNames = sFieldNames.Remove(iLength - 1, 1);

						arlTables.Add(sTableName);

						// Picks the base table of the object type; each later branch must use the
						// same table and key column that this one selects from.
						if (ObjType == (int)Shared.Enumerators.Objects.Doc)
						{
							sCustSql = "*,SELECT " + sFieldNames + " FROM DOC_INFO LEFT OUTER JOIN ";
						}
						else if (ObjType == (int)Shared.Enumerators.Objects.Tasks)
						{
							sCustSql = "*,SELECT " + sFieldNames + " FROM WBS_DETAILS LEFT OUTER JOIN ";
						}
						else if (ObjType == (int)Shared.Enumerators.Objects.OrderLine)
						{
							sCustSql = "*,SELECT " + sFieldNames + " FROM ORDER_MASTER LEFT OUTER JOIN ";
						}
						else if (ObjType == (int)Shared.Enumerators.Objects.ProjectOrder)
						{
							sCustSql = "*,SELECT " + sFieldNames + " FROM ORDER_TYPE LEFT OUTER JOIN ";
						}
						else if (ObjType == (int)Shared.Enumerators.Objects.Systems)
						{
							sCustSql = "*,SELECT " + sFieldNames + " FROM ORDER_SYSTEM LEFT OUTER JOIN ";
						}
						else if (ObjType == (int)Shared.Enumerators.Objects.Parts)
						{
							sCustSql = "*,SELECT " + sFieldNames + " FROM PART_MASTER LEFT OUTER JOIN ";
						}
						else if (ObjType == (int)Shared.Enumerators.Objects.Bom)
						{
							sCustSql = "*,SELECT " + sFieldNames + " FROM BOM_HDR LEFT OUTER JOIN ";
						}
						else if (ObjType == (int)Shared.Enumerators.Objects.Change)
						{
							sCustSql = "*,SELECT " + sFieldNames + " FROM CR_MST LEFT OUTER JOIN ";
						}
						else if (ObjType == (int)Shared.Enumerators.Objects.Dcn)
						{
							sCustSql = "*,SELECT " + sFieldNames + " FROM DCN_MST LEFT OUTER JOIN ";
						}

						// A left outer join keeps the base object row even when no custom-value
						// row exists, so the custom columns then come back as nulls.
						for (int iLoop = 0; iLoop < arlTables.Count; iLoop++)
						{
							if (iLoop > 0)
							{
								sCustSql = sCustSql + " LEFT OUTER JOIN ";
							}

							if (ObjType == (int)Shared.Enumerators.Objects.Doc)
							{

								sCustSql = sCustSql + arlTables[iLoop] + " ON  DOC_INFO.IDOC_ID = " + arlTables[iLoop].ToString() + ".OBJECT_ID" +
											" AND " + arlTables[iLoop].ToString() + ".OBJECT_TYPE=" + ObjType;
							}
							else if (ObjType == (int)Shared.Enumerators.Objects.Tasks)
							{

								sCustSql = sCustSql + arlTables[iLoop] + " ON  WBS_DETAILS.TASK_ID = " + arlTables[iLoop].ToString() + ".OBJECT_ID" +
											" AND " + arlTables[iLoop].ToString() + ".OBJECT_TYPE=" + ObjType;
							}
							else if (ObjType == (int)Shared.Enumerators.Objects.OrderLine)
							{

								sCustSql = sCustSql + arlTables[iLoop] + " ON  ORDER_MASTER.ORDER_ID = " + arlTables[iLoop].ToString() + ".OBJECT_ID" +
											" AND " + arlTables[iLoop].ToString() + ".OBJECT_TYPE=" + ObjType;
							}
							else if (ObjType == (int)Shared.Enumerators.Objects.ProjectOrder)
							{

								sCustSql = sCustSql + arlTables[iLoop] + " ON  ORDER_TYPE.ORD_ITEM_ID = " + arlTables[iLoop].ToString() + ".OBJECT_ID" +
											" AND " + arlTables[iLoop].ToString() + ".OBJECT_TYPE=" + ObjType;
							}
							else if (ObjType == (int)Shared.Enumerators.Objects.Systems)
							{

								sCustSql = sCustSql + arlTables[iLoop] + " ON  ORDER_SYSTEM.ORD_SYS_ID = " + arlTables[iLoop].ToString() + ".OBJECT_ID" +
											" AND " + arlTables[iLoop].ToString() + ".OBJECT_TYPE=" + ObjType;
							}
							else if (ObjType == (int)Shared.Enumerators.Objects.Parts)
							{

								sCustSql = sCustSql + arlTables[iLoop] + " ON  PART_MASTER.PART_ID = " + arlTables[iLoop].ToString() + ".OBJECT_ID" +
											" AND " + arlTables[iLoop].ToString() + ".OBJECT_TYPE=" + ObjType;
							}
							else if (ObjType == (int)Shared.Enumerators.Objects.Bom)
							{

								sCustSql = sCustSql + arlTables[iLoop] + " ON  BOM_HDR.BOM_ID = " + arlTables[iLoop].ToString() + ".OBJECT_ID" +
											" AND " + arlTables[iLoop].ToString() + ".OBJECT_TYPE=" + ObjType;
							}
							else if (ObjType == (int)Shared.Enumerators.Objects.Change)
							{

								sCustSql = sCustSql + arlTables[iLoop] + " ON  CR_MST.CR_ID = " + arlTables[iLoop].ToString() + ".OBJECT_ID" +
											" AND " + arlTables[iLoop].ToString() + ".OBJECT_TYPE=" + ObjType;
							}
							else if (ObjType == (int)Shared.Enumerators.Objects.Dcn)
							{

								sCustSql = sCustSql + arlTables[iLoop] + " ON  DCN_MST.DCN_ID = " + arlTables[iLoop].ToString() + ".OBJECT_ID" +
											" AND " + arlTables[iLoop].ToString() + ".OBJECT_TYPE=" + ObjType;
							}

						}

						if (ObjType == (int)Shared.Enumerators.Objects.Doc)
						{
							strSql1[0] = sCustSql + " WHERE IDOC_ID = " + ObjID;
						}
						else if (ObjType == (int)Shared.Enumerators.Objects.Tasks)
						{
							strSql1[0] = sCustSql + " WHERE TASK_ID = " + ObjID;
						}
						else if (ObjType == (int)Shared.Enumerators.Objects.OrderLine)
						{
							strSql1[0] = sCustSql + " WHERE ORDER_ID = " + ObjID;
						}
						else if (ObjType == (int)Shared.Enumerators.Objects.ProjectOrder)
						{
							strSql1[0] = sCustSql + " WHERE ORD_ITEM_ID = " + ObjID;
						}
						else if (ObjType == (int)Shared.Enumerators.Objects.Systems)
						{
							strSql1[0] = sCustSql + " WHERE ORD_SYS_ID = " + ObjID;
						}
						else if (ObjType == (int)Shared.Enumerators.Objects.Parts)
						{
							strSql1[0] = sCustSql + " WHERE PART_ID = " + ObjID;
						}
						else if (ObjType == (int)Shared.Enumerators.Objects.Bom)
						{
							strSql1[0] = sCustSql + " WHERE BOM_ID = " + ObjID;
						}
						else if (ObjType == (int)Shared.Enumerators.Objects.Change)
						{
							strSql1[0] = sCustSql + " WHERE CR_ID = " + ObjID;
						}
						else if (ObjType == (int)Shared.Enumerators.Objects.Dcn)
						{
							strSql1[0] = sCustSql + " WHERE DCN_ID = " + ObjID;
						}
						// Appends an OR of OBJECT_TYPE tests, one per joined table; with table T
						// and type n this gives " AND (  T.OBJECT_TYPE=n ) ".
						strSql1[0] = strSql1[0] + " AND ( ";
						for (int iLoop = 0; iLoop < arlTables.Count; iLoop++)
						{
							if (iLoop == 0)
							{
								strSql1[0] = strSql1[0] + "  " + arlTables[iLoop].ToString() + ".OBJECT_TYPE=" + ObjType;
							}
							else
							{
								strSql1[0] = strSql1[0] + " OR " + arlTables[iLoop].ToString() + ".OBJECT_TYPE=" + ObjType;
							}
						}

						strSql1[0] = strSql1[0] + " ) ";

						status = oTools.GetData(oTools.Native, strSql1, ref oDSInfo, ref rsErr);

						// Any failure to read the stored values, or a null result, goes to the
						// catch and returns -1.
						if (status != 1)
							throw new Exception();

						if (oDSInfo == null)
							throw new Exception();

						ArrayList alCustFileds = new ArrayList();

						if (status != -1)
						{
							// The result columns are named after the characteristic FIELD_NAMEs,
							// which is how values are matched to characteristic rows below.
							foreach (DataColumn dc in oDSInfo.Tables[0].Columns)
							{
								alCustFileds.Add(dc.ColumnName);
							}

							// Only the first row is read; when the object has no matching row,
							// every CHAR_VALUE keeps what the procedure returned.
							if (oDSInfo.Tables[0].Rows.Count > 0)
							{
								for (int iLoop = 0; iLoop < alCustFileds.Count; iLoop++)
								{
									string sFieldName = alCustFileds[iLoop].ToString();
									object sValue = oDSInfo.Tables[0].Rows[0][sFieldName];

									foreach (DataRow dr in oDsCharTemp.Tables[0].Rows)
									{
										if (dr["FIELD_NAME"].ToString() == sFieldName)
										{
											dr["CHAR_VALUE"] = sValue;
										}
									}

									// Committing after each column leaves the filled values as the
									// rows' unchanged state.
									oDsCharTemp.AcceptChanges();
								}
							}
						}

					}
				}

				// The caller's ref argument is reassigned to the working set only here; with
				// MandatoryCheck other than 1 it keeps the set originally passed in.
				if (MandatoryCheck == 1)
				{
					int iRetVal = -1;

					// This RowFilter stays on the table's DefaultView after the method returns.
					oDsCharTemp.Tables[0].DefaultView.RowFilter = "IS_MANDATORY=1 AND CAN_VIEW=1 AND IS_OBSOLETE=0";
					DataTable MandatoryData = oDsCharTemp.Tables[0].DefaultView.ToTable();
					foreach (DataRow DRow in MandatoryData.Rows)
					{
						if (DRow["CHAR_VALUE"].ToString().Trim() == "")
						{
							iRetVal = 1;
						}
					}
					oDsCharacters = oDsCharTemp;
				}
				return 1;
			}
			catch (Exception e)
			{
				rsErr = e.Message;
				return -1;
			}
		}

		/// <summary>
		/// Returns 0 when a visible mandatory characteristic that is not obsolete has a blank or
		/// whitespace-only CHAR_VALUE, 1 when none does or the set is null or empty, and -1 on
		/// error.
		/// </summary>
		public int CheckMandatoryEntered(DataSet oDSCustomChars, ref string sErr)
		{
			try
			{
                if (oDSCustomChars != null && oDSCustomChars.Tables.Count > 0 && oDSCustomChars.Tables[0].Rows.Count > 0)
				{
					// The filter is set on the caller's DefaultView and remains there afterwards;
					// ToTable copies only the filtered rows.
					oDSCustomChars.Tables[0].DefaultView.RowFilter = "CAN_VIEW=1 AND IS_MANDATORY=1";
					DataTable MandatoryData = oDSCustomChars.Tables[0].DefaultView.ToTable();

					foreach (DataRow drMandatory in MandatoryData.Rows)
					{
						// Rows with an empty IS_OBSOLETE are skipped, and a non-numeric value
						// throws, which leads to -1.
						if (drMandatory["IS_OBSOLETE"].ToString() != string.Empty && Convert.ToInt32(drMandatory["IS_OBSOLETE"].ToString()) != 1) //it is not a Obsolete char
						{
							if (drMandatory["CHAR_VALUE"].ToString().Trim() == "")
							{
								return 0;
							}
						}
					}
					return 1;
				}
				return 1;
			}
			catch (Exception e)
			{
				sErr = e.Message;
				return -1;
			}
		}

		#region Helper: SelectAssignedTo DISTINCT

		#region Function SelectDistinct
		/// <summary>
		///用子集合的方法計算
		/// </summary>
		/// <param name="SourceTable">欲處理的 DataTable</param>
		/// <param name="FieldNames">指定欄位名稱 (陣列)</param>
		/// <returns>10.返回 dataTable 結果</returns>
		public static DataTable SelectDistinct(DataTable SourceTable, params string[] FieldNames)
		{
			// Sorts the rows by the given fields and keeps a row only when its values differ from
			// the last kept row, which yields one row per distinct combination because equal rows
			// are adjacent after sorting. For CHAR_ID values 3, 1, 3 the sorted order is 1, 3, 3
			// and the result holds 1 and 3.
			if (FieldNames == null || FieldNames.Length == 0) throw new ArgumentNullException("FieldNames");

			// Starts as all nulls, so the first sorted row never compares equal and is always
			// kept.
			object[] lastValues = new object[FieldNames.Length];
			DataTable newTable = new DataTable();

			// The result table holds only the listed columns, each with the type it has in the
			// source table.
			foreach (string fieldName in FieldNames)
				if (fieldName == null) { continue; }
				else newTable.Columns.Add(fieldName, SourceTable.Columns[fieldName].DataType);

			DataRow[] orderedRows = SourceTable.Select("", string.Join(", ", FieldNames));

			foreach (DataRow row in orderedRows)
			{
				if (!fieldValuesAreEqual(lastValues, row, FieldNames))
				{
					newTable.Rows.Add(createRowClone(row, newTable.NewRow(), FieldNames));

					setLastValues(lastValues, row, FieldNames);
				}
			}

			return newTable;
		}
		#endregion

		#region Function fieldValuesAreEqual
		/// <summary>
		/// 比較欄位是否相同
		/// </summary>
		/// <param name="lastValues">比較的欄位與值(陣列)</param>
		/// <param name="currentRow">欲比較的 DataRow</param>
		/// <param name="fieldNames">欲比較的欄位名稱(陣列)</param>
		/// <returns>True or False</returns>
		public static bool fieldValuesAreEqual(object[] lastValues, DataRow currentRow, string[] fieldNames)
		{
			// A null slot means no row has been kept yet, so it counts as different; comparison
			// uses Equals on the stored values, so values must match in type as well as value.
			bool areEqual = true;

			for (int i = 0; i < fieldNames.Length; i++)
			{
				if (lastValues[i] == null || !lastValues[i].Equals(currentRow[fieldNames[i]]))
				{
					areEqual = false;
					break;
				}
			}
			return areEqual;
		}
		#endregion

		#region Function createRowClone
		/// <summary>
		/// Copies only the listed fields into a row created by the caller and returns it without
		/// adding it to any table.
		/// </summary>
		public static DataRow createRowClone(DataRow sourceRow, DataRow newRow, string[] fieldNames)
		{
			foreach (string field in fieldNames)
				newRow[field] = sourceRow[field];

			return newRow;
		}
		#endregion

		#region Function setLastValues
		/// <summary>
		/// Overwrites the shared array in place, so it always holds the values of the most recently
		/// kept row.
		/// </summary>
		public static void setLastValues(object[] lastValues, DataRow sourceRow, string[] fieldNames)
		{
			for (int i = 0; i < fieldNames.Length; i++)
				lastValues[i] = sourceRow[fieldNames[i]];
		}
		#endregion
		#endregion
	}
}
