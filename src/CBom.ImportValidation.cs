/*
 * Checks and prepares spreadsheet rows for a bulk BOM import before they are saved. The method
 * first checks the column mapping grid. It then renames the columns of the loaded sheet table to
 * the mapped field names. Next it resolves each row's codes (part, BOM category, spare part
 * indicator, UOM, process, circuit dependency) against master data tables, replacing the codes
 * with the master IDs in place. Numeric fields are tested for parseability. Every data problem
 * becomes a numbered row in the error table, and the caller learns success or failure from the
 * return value and the message string.
 */
using System;
using System.Data;
using Shared;
namespace WBizLogics
{
    public partial class CBom
    {
        #region Validate data for BOM data
        /// <summary>
        /// Returns 1 only when every check passes, and oDsLoc then holds the resolved IDs. It
        /// returns -1 when a fatal problem is hit or when one or more data errors were logged, with
        /// the reason in ValidateMappingMsg. oDsLoc and oDtError are changed in place even when the
        /// result is -1.
        /// </summary>
        public int ValidateBulckImport(ref DataSet oDsMasterData, ref DataSet oDsLoc, ref DataView oViewExcel, ref DataView oViewExcelCustProperty  , ref DataTable oDtError , ref string ValidateMappingMsg)
		{
			try
			{
				// Set to 1 by every logged data error, so validation continues through all rows
				// and fails only once at the end.
				int bChanged = 0;
				oTools.Msg("Validating details...");
				DataRow RFind;
				
				/*Get Search Datarow properties*/
				DataRow oRMasterData = null;
				if (oDsMasterData != null && oDsMasterData.Tables.Count > 0 && oDsMasterData.Tables[0].Rows.Count > 0) 
				{
					oRMasterData = oDsMasterData.Tables[0].Rows[0];
				}
							
				// At least one mapping row is required, otherwise the method fails at once with no
				// error rows.
				if (oViewExcel == null || oViewExcel.Table.Rows.Count == 0) 
				{
					throw new Exception(oTools.GetMessage("Please select an excel file.", 1800041, true));
				}
				//verifing the mapping in the grid				
				foreach (DataRowView oBRow in oViewExcel) 
				{
					// Every mapping row must carry a LINK value, so a single unmapped field fails
					// the whole validation before any data is touched.
					if (oBRow["LINK"].ToString().Equals(string.Empty))
						throw new Exception(oTools.GetMessage("Please map all the wrench fields with excel.", 1800042, true));
				}
				
				// RowNum is the running serial number for error rows across all checks, not the
				// sheet row. Three errors on sheet row 7 get SL_NO 1, 2 and 3.
				int RowNum = 1;
				string sMsg = string.Empty;
				foreach (DataRowView oBRow in oViewExcelCustProperty) 
				{
					/*Check whether select row line is existing columns*/
					RFind = oViewExcel.Table.Rows.Find(oBRow["LINK"]);
					if (RFind == null) 
						throw new Exception(oTools.GetMessage("Selected Excel file sheet does not contains required columns. Please select different file/sheet to continue.", 1800043, true));
						
					// When oDsLoc is null or has no table, renaming is skipped, but the mandatory
					// field checks further down still read oDsLoc.Tables[0].
					if (oDsLoc != null && oDsLoc.Tables.Count > 0 && oDsLoc.Tables[0].Columns.Count > 0) 
					{
						try
						{
							// LINK is a 1-based column position in the sheet, for example LINK "3"
							// renames Columns[2] to the ORGINAL field name. Every later lookup
							// addresses cells by these field names.
							oDsLoc.Tables[0].Columns[Convert.ToInt32(oBRow["LINK"].ToString()) - 1].ColumnName = oBRow["ORGINAL"].ToString();
							/*Create new column to save child bom id*/
							if(!oDsLoc.Tables[0].Columns.Contains("CHILD_BOM_ID")) 
							{
								DataColumn dclChildBomId = new DataColumn("CHILD_BOM_ID", typeof(string));
								oDsLoc.Tables[0].Columns.Add(dclChildBomId);
							}
						}
						catch
						{
							// Any failure in the rename or add lands here, for example a
							// non-numeric LINK, a position past the last column, or a name already
							// used by another column. It is logged as a conflict, and the loop
							// goes on with the next mapping.
							sMsg = "Column name conflicts with wrecnch field name. (" + oBRow["ORGINAL"].ToString() + ")";
							DataRow oNewRow = oDtError.NewRow();
							oNewRow["SL_NO"] = RowNum;
							oNewRow["ERROR"] = sMsg;
							oDtError.Rows.Add(oNewRow);
							RowNum++;
							bChanged = 1;
						}
					}
				}
				/*Verify for existing fields*/				
				if(!oDsLoc.Tables[0].Columns.Contains("CHILD_PART_ID")) 
					throw new Exception(oTools.GetMessage("Please map Part identifier.", 1800044, true));
				 
				if(!oDsLoc.Tables[0].Columns.Contains("ITEM_CAT_ID")) 
					throw new Exception(oTools.GetMessage("Please map Item Category identifier.", 1800048, true));

				// Each check that fails logs an error and lets the row continue to the next check.
				// Accessing a column the sheet lacks throws instead and ends the whole loop.
				foreach (DataRow oDRow in oDsLoc.Tables[0].Rows) 
				{
					try
					{
                        DataRow[] oDrPart = new DataRow[1];
						string sPartNo = string.Empty;
						#region 1. Checking Child Part Existing
						sPartNo = oDRow["CHILD_PART_ID"].ToString();
						oDrPart = oDsMasterData.Tables["PART_BOM"].Select("PART_ID = '" + oTools.CompileSQL(oDRow["CHILD_PART_ID"].ToString()) + "'");
						// One master match copies the master PART_ID back into the row, and the
						// child BOM lookup below relies on that value.
						if(oDrPart.Length == 1)
						{
							oDRow["CHILD_PART_ID"] = oDrPart[0]["PART_ID"];
						}
						else if(oDrPart.Length == 0)
						{
							sMsg = "Invalid Part (" + sPartNo + ")";
							DataRow oNewRow = oDtError.NewRow();
							oNewRow["SL_NO"] = RowNum;
							oNewRow["ERROR"] = sMsg;
							oDtError.Rows.Add(oNewRow);
							RowNum++;
							bChanged = 1;
						}
						else if(oDrPart.Length > 1)
						{
							DataRow[] oRdTemp = new DataRow[2];
							oRdTemp = oDsLoc.Tables[0].Select("CHILD_PART_ID = '" + oTools.CompileSQL(oDRow["CHILD_PART_ID"].ToString()) + "'");

							if(oRdTemp.Length > 1)
							{
								sMsg = "Part No duplicates... (" + sPartNo + ")";
								DataRow oNewRow = oDtError.NewRow();
								oNewRow["SL_NO"] = RowNum;
								oNewRow["ERROR"] = sMsg;
								oDtError.Rows.Add(oNewRow);
								RowNum++;
								bChanged = 1;
							}
						}
						#endregion

						#region 2. Check BOM CATEGORY
						oDrPart = new DataRow[1];
						// With several category matches, the first row's BOM_CAT_ID is used.
						oDrPart = oDsMasterData.Tables["BOM_CATEGORY"].Select("BOM_CAT = '" + oTools.CompileSQL(oDRow["ITEM_CAT_ID"].ToString()) + "'");
						if(oDrPart.Length != 0)
						{
							oDRow["ITEM_CAT_ID"] = oDrPart[0]["BOM_CAT_ID"];
						}
						else
						{
							sMsg = "Invalid BOM Category of part no : " + sPartNo + " (" + oDRow["ITEM_CAT_ID"].ToString() + ")";
							DataRow oNewRow = oDtError.NewRow();
							oNewRow["SL_NO"] = RowNum;
							oNewRow["ERROR"] = sMsg;
							oDtError.Rows.Add(oNewRow);
							RowNum++;
							bChanged = 1;
						}
						#endregion

						#region 3. Check Child Bom Existing
						oDrPart = new DataRow[1];
						// Only parts that have at least one BOM in the master data are checked
						// here. For other parts CHILD_BOM_ID stays empty.
						oDrPart = oDsMasterData.Tables["PART_BOM"].Select("PART_ID = '" + oTools.CompileSQL(oDRow["CHILD_PART_ID"].ToString()) + "' and BOM_ID is not null");
						if(oDrPart.Length > 0)
						{
							oDrPart = new DataRow[1];
							// Part, usage and alternate together must select exactly one master
							// row, whose BOM_ID becomes the child BOM. Zero matches and several
							// matches each log their own error.
							oDrPart = oDsMasterData.Tables["PART_BOM"].Select("PART_ID = '" + oTools.CompileSQL(oDRow["CHILD_PART_ID"].ToString()) + "' and BOM_USAGE = '" + oTools.CompileSQL(oDRow["BOM_USAGE_ID"].ToString()) + "' and BOM_ALT = '" + oDRow["BOM_ALT"].ToString() + "'");
							if (oDrPart.Length > 1)
							{
								sMsg = "BOM Usage and Alternate duplicates for part no : " + sPartNo;
								DataRow oNewRow = oDtError.NewRow();
								oNewRow["SL_NO"] = RowNum;
								oNewRow["ERROR"] = sMsg;
								oDtError.Rows.Add(oNewRow);
								RowNum++;
								bChanged = 1;
							}
							else if(oDrPart.Length == 1)
							{
								oDRow["CHILD_BOM_ID"] = oDrPart[0]["BOM_ID"];
							}
							else
							{
								sMsg = "Invalid BOM Usage Or BOM Alternate of part no : " + sPartNo;
								DataRow oNewRow = oDtError.NewRow();
								oNewRow["SL_NO"] = RowNum;
								oNewRow["ERROR"] = sMsg;
								oDtError.Rows.Add(oNewRow);
								RowNum++;
								bChanged = 1;
							}
						}
						#endregion

						#region 4. Check Spare Part Indicator Existing
						// The optional lookups below follow one pattern: an empty cell is skipped,
						// the first master match replaces the code with its ID, and no match logs
						// an error.
						if (oDRow["SPARE_PART_IND_ID"].ToString() != string.Empty)
						{
							oDrPart = new DataRow[1];
							oDrPart = oDsMasterData.Tables["SPARE_PART_INDICATOR"].Select("SPARE_PART_IND = '" + oTools.CompileSQL(oDRow["SPARE_PART_IND_ID"].ToString()) + "'");
							if (oDrPart.Length != 0)
							{
								oDRow["SPARE_PART_IND_ID"] = oDrPart[0]["SPARE_PART_IND_ID"];
							}
							else
							{
								sMsg = "Invalid Spare Part Indicator of part no : " + sPartNo + " (" + oDRow["SPARE_PART_IND_ID"].ToString() + ")";
								DataRow oNewRow = oDtError.NewRow();
								oNewRow["SL_NO"] = RowNum;
								oNewRow["ERROR"] = sMsg;
								oDtError.Rows.Add(oNewRow);
								RowNum++;
								bChanged = 1;
							}
						}
						#endregion

						#region 5. Check UOM
						if (oDRow["BASE_UOM_CODE"].ToString() != string.Empty)
						{
							oDrPart = new DataRow[1];
							oDrPart = oDsMasterData.Tables["UOM"].Select("UOM = '" + oTools.CompileSQL(oDRow["BASE_UOM_CODE"].ToString()) + "'");
							if (oDrPart.Length != 0)
							{
								// The cell receives the master UOM_CODE after it passes through
								// oTools.CompileSQL.
								oDRow["BASE_UOM_CODE"] = oTools.CompileSQL(oDrPart[0]["UOM_CODE"].ToString());
							}
							else
							{
								sMsg = "Invalid UOM of part no : " + sPartNo + " (" + oDRow["BASE_UOM_CODE"].ToString() + ")";
								DataRow oNewRow = oDtError.NewRow();
								oNewRow["SL_NO"] = RowNum;
								oNewRow["ERROR"] = sMsg;
								oDtError.Rows.Add(oNewRow);
								RowNum++;
								bChanged = 1;
							}
						}
						#endregion

						#region 6. Check Process Existing
						if (oDRow["PROCESS_ID"].ToString() != string.Empty)
						{
							oDrPart = new DataRow[1];
							oDrPart = oDsMasterData.Tables["PROCESS"].Select("PROCESS = '" + oDRow["PROCESS_ID"].ToString() + "'");
							if (oDrPart.Length != 0)
							{
								oDRow["PROCESS_ID"] = oDrPart[0]["PROCESS_ID"];
							}
							else
							{
								sMsg = "Invalid  Process No of part no : " + sPartNo + " (" + oDRow["PROCESS_ID"].ToString() + ")";
								DataRow oNewRow = oDtError.NewRow();
								oNewRow["SL_NO"] = RowNum;
								oNewRow["ERROR"] = sMsg;
								oDtError.Rows.Add(oNewRow);
								RowNum++;
								bChanged = 1;
							}
						}
						#endregion

						#region 7. Check Circuit Dependency Existing
						if (oDRow["DEPEND_ID"].ToString() != string.Empty)
						{
							oDrPart = new DataRow[1];
							oDrPart = oDsMasterData.Tables["CIRCUIT_DEPENDENCY"].Select("CIRCUIT_DEPENDENCY = '" + oDRow["DEPEND_ID"].ToString() + "'");
							if (oDrPart.Length != 0)
							{
								oDRow["DEPEND_ID"] = oDrPart[0]["CIRCUIT_DEPENDENCY_ID"];
							}
							else
							{
								sMsg = "Invalid  Circuit Dependency of part no : " + sPartNo + " (" + oDRow["DEPEND_ID"].ToString() + ")";
								DataRow oNewRow = oDtError.NewRow();
								oNewRow["SL_NO"] = RowNum;
								oNewRow["ERROR"] = sMsg;
								oDtError.Rows.Add(oNewRow);
								RowNum++;
								bChanged = 1;
							}
						}
						#endregion

						#region 8. Checking Double data
						// A blank quantity is not an error. It sets QTY_AS_REQD to 1 instead.
						if (oDRow["BASE_QTY"].ToString() != string.Empty)
						{
							double dTest = 0;
							// Only parseability is checked, using the current culture. The parsed
							// value is discarded and the cell text is left as entered.
							if (!double.TryParse(oDRow["BASE_QTY"].ToString(), out dTest))
							{
								sMsg = "Invalid  Quantity of part no : " + sPartNo;
								DataRow oNewRow = oDtError.NewRow();
								oNewRow["SL_NO"] = RowNum;
								oNewRow["ERROR"] = sMsg;
								oDtError.Rows.Add(oNewRow);
								RowNum++;
								bChanged = 1;
							}
						}
						else
						{
							oDRow["QTY_AS_REQD"] = 1;
						}

						// Variant sizes 1 to 9 are each optional, and a non-blank value must parse
						// as a double. dTest2 is shared and its value is never used.
						double dTest2 = 0;
						if (oDRow["VAR_SIZE1"].ToString() != string.Empty)
						{
							if (!double.TryParse(oDRow["VAR_SIZE1"].ToString(), out dTest2))
							{
								sMsg = "Invalid  Variant Size 1 of part no : " + sPartNo;
								DataRow oNewRow = oDtError.NewRow();
								oNewRow["SL_NO"] = RowNum;
								oNewRow["ERROR"] = sMsg;
								oDtError.Rows.Add(oNewRow);
								RowNum++;
								bChanged = 1;
							}
						}

						if (oDRow["VAR_SIZE2"].ToString() != string.Empty)
						{
							if (!double.TryParse(oDRow["VAR_SIZE2"].ToString(), out dTest2))
							{
								sMsg = "Invalid  Variant Size 2  of part no : " + sPartNo;
								DataRow oNewRow = oDtError.NewRow();
								oNewRow["SL_NO"] = RowNum;
								oNewRow["ERROR"] = sMsg;
								oDtError.Rows.Add(oNewRow);
								RowNum++;
								bChanged = 1;
							}
						}

						if (oDRow["VAR_SIZE3"].ToString() != string.Empty)
						{
							if (!double.TryParse(oDRow["VAR_SIZE3"].ToString(), out dTest2))
							{
								sMsg = "Invalid  Variant Size 3  of part no : " + sPartNo;
								DataRow oNewRow = oDtError.NewRow();
								oNewRow["SL_NO"] = RowNum;
								oNewRow["ERROR"] = sMsg;
								oDtError.Rows.Add(oNewRow);
								RowNum++;
								bChanged = 1;
							}
						}

						if (oDRow["VAR_SIZE4"].ToString() != string.Empty)
						{
							if (!double.TryParse(oDRow["VAR_SIZE4"].ToString(), out dTest2))
							{
								sMsg = "Invalid  Variant Size 4  of part no : " + sPartNo;
								DataRow oNewRow = oDtError.NewRow();
								oNewRow["SL_NO"] = RowNum;
								oNewRow["ERROR"] = sMsg;
								oDtError.Rows.Add(oNewRow);
								RowNum++;
								bChanged = 1;
							}
						}

						if (oDRow["VAR_SIZE5"].ToString() != string.Empty)
						{
							if (!double.TryParse(oDRow["VAR_SIZE5"].ToString(), out dTest2))
							{
								sMsg = "Invalid  Variant Size 5 of part no : " + sPartNo;
								DataRow oNewRow = oDtError.NewRow();
								oNewRow["SL_NO"] = RowNum;
								oNewRow["ERROR"] = sMsg;
								oDtError.Rows.Add(oNewRow);
								RowNum++;
								bChanged = 1;
							}
						}

						if (oDRow["VAR_SIZE6"].ToString() != string.Empty)
						{
							if (!double.TryParse(oDRow["VAR_SIZE6"].ToString(), out dTest2))
							{
								sMsg = "Invalid  Variant Size 6 of part no : " + sPartNo;
								DataRow oNewRow = oDtError.NewRow();
								oNewRow["SL_NO"] = RowNum;
								oNewRow["ERROR"] = sMsg;
								oDtError.Rows.Add(oNewRow);
								RowNum++;
								bChanged = 1;
							}
						}

						if (oDRow["VAR_SIZE7"].ToString() != string.Empty)
						{
							if (!double.TryParse(oDRow["VAR_SIZE7"].ToString(), out dTest2))
							{
								sMsg = "Invalid  Variant Size 7  of part no : " + sPartNo;
								DataRow oNewRow = oDtError.NewRow();
								oNewRow["SL_NO"] = RowNum;
								oNewRow["ERROR"] = sMsg;
								oDtError.Rows.Add(oNewRow);
								RowNum++;
								bChanged = 1;
							}
						}

						if (oDRow["VAR_SIZE8"].ToString() != string.Empty)
						{
							if (!double.TryParse(oDRow["VAR_SIZE8"].ToString(), out dTest2))
							{
								sMsg = "Invalid  Variant Size 8  of part no : " + sPartNo;
								DataRow oNewRow = oDtError.NewRow();
								oNewRow["SL_NO"] = RowNum;
								oNewRow["ERROR"] = sMsg;
								oDtError.Rows.Add(oNewRow);
								RowNum++;
								bChanged = 1;
							}
						}

						if (oDRow["VAR_SIZE9"].ToString() != string.Empty)
						{
							if (!double.TryParse(oDRow["VAR_SIZE9"].ToString(), out dTest2))
							{
								sMsg = "Invalid  Variant 9 Size  of part no : " + sPartNo;
								DataRow oNewRow = oDtError.NewRow();
								oNewRow["SL_NO"] = RowNum;
								oNewRow["ERROR"] = sMsg;
								oDtError.Rows.Add(oNewRow);
								RowNum++;
								bChanged = 1;
							}
						}

						// Conversion factors 1 to 5 follow the same optional, must-parse rule.
						double dTest3 = 0;
						if (oDRow["CONV_FACT1"].ToString() != string.Empty)
						{
							if (!double.TryParse(oDRow["CONV_FACT1"].ToString(), out dTest3))
							{
								sMsg = "Invalid Conversion 1 Factor  of part no : " + sPartNo;
								DataRow oNewRow = oDtError.NewRow();
								oNewRow["SL_NO"] = RowNum;
								oNewRow["ERROR"] = sMsg;
								oDtError.Rows.Add(oNewRow);
								RowNum++;
								bChanged = 1;
							}
						}
						if (oDRow["CONV_FACT2"].ToString() != string.Empty)
						{
							if (!double.TryParse(oDRow["CONV_FACT2"].ToString(), out dTest3))
							{
								sMsg = "Invalid Conversion Factor 2  of part no : " + sPartNo;
								DataRow oNewRow = oDtError.NewRow();
								oNewRow["SL_NO"] = RowNum;
								oNewRow["ERROR"] = sMsg;
								oDtError.Rows.Add(oNewRow);
								RowNum++;
								bChanged = 1;
							}
						}
						if (oDRow["CONV_FACT3"].ToString() != string.Empty)
						{
							if (!double.TryParse(oDRow["CONV_FACT3"].ToString(), out dTest3))
							{
								sMsg = "Invalid Conversion Factor 3  of part no : " + sPartNo;
								DataRow oNewRow = oDtError.NewRow();
								oNewRow["SL_NO"] = RowNum;
								oNewRow["ERROR"] = sMsg;
								oDtError.Rows.Add(oNewRow);
								RowNum++;
								bChanged = 1;
							}
						}

						if (oDRow["CONV_FACT4"].ToString() != string.Empty)
						{
							if (!double.TryParse(oDRow["CONV_FACT4"].ToString(), out dTest3))
							{
								sMsg = "Invalid Conversion Factor 4  of part no : " + sPartNo;
								DataRow oNewRow = oDtError.NewRow();
								oNewRow["SL_NO"] = RowNum;
								oNewRow["ERROR"] = sMsg;
								oDtError.Rows.Add(oNewRow);
								RowNum++;
								bChanged = 1;
							}
						}

						if (oDRow["CONV_FACT5"].ToString() != string.Empty)
						{
							if (!double.TryParse(oDRow["CONV_FACT5"].ToString(), out dTest3))
							{
								sMsg = "Invalid Conversion Factor 5  of part no : " + sPartNo;
								DataRow oNewRow = oDtError.NewRow();
								oNewRow["SL_NO"] = RowNum;
								oNewRow["ERROR"] = sMsg;
								oDtError.Rows.Add(oNewRow);
								RowNum++;
								bChanged = 1;
							}
						}

						// Conversion volumes 1 to 5 follow the same optional, must-parse rule.
						double dTest4 = 0;
						if (oDRow["CONV_VOL1"].ToString() != string.Empty)
						{
							if (!double.TryParse(oDRow["CONV_VOL1"].ToString(), out dTest4))
							{
								sMsg = "Invalid Conversion 1 Volume  of part no : " + sPartNo;
								DataRow oNewRow = oDtError.NewRow();
								oNewRow["SL_NO"] = RowNum;
								oNewRow["ERROR"] = sMsg;
								oDtError.Rows.Add(oNewRow);
								RowNum++;
								bChanged = 1;
							}
						}
						if (oDRow["CONV_VOL2"].ToString() != string.Empty)
						{
							if (!double.TryParse(oDRow["CONV_VOL2"].ToString(), out dTest4))
							{
								sMsg = "Invalid Conversion Volume 2  of part no : " + sPartNo;
								DataRow oNewRow = oDtError.NewRow();
								oNewRow["SL_NO"] = RowNum;
								oNewRow["ERROR"] = sMsg;
								oDtError.Rows.Add(oNewRow);
								RowNum++;
								bChanged = 1;
							}
						}
						if (oDRow["CONV_VOL3"].ToString() != string.Empty)
						{
							if (!double.TryParse(oDRow["CONV_VOL3"].ToString(), out dTest4))
							{
								sMsg = "Invalid Conversion 3 Volume  of part no : " + sPartNo;
								DataRow oNewRow = oDtError.NewRow();
								oNewRow["SL_NO"] = RowNum;
								oNewRow["ERROR"] = sMsg;
								oDtError.Rows.Add(oNewRow);
								RowNum++;
								bChanged = 1;
							}
						}

						if (oDRow["CONV_VOL4"].ToString() != string.Empty)
						{
							if (!double.TryParse(oDRow["CONV_VOL4"].ToString(), out dTest4))
							{
								sMsg = "Invalid Conversion Volume 4 of part no : " + sPartNo;
								DataRow oNewRow = oDtError.NewRow();
								oNewRow["SL_NO"] = RowNum;
								oNewRow["ERROR"] = sMsg;
								oDtError.Rows.Add(oNewRow);
								RowNum++;
								bChanged = 1;
							}
						}

						if (oDRow["CONV_VOL5"].ToString() != string.Empty)
						{
							if (!double.TryParse(oDRow["CONV_VOL5"].ToString(), out dTest4))
							{
								sMsg = "Invalid Conversion  Volume 5 of part no : " + sPartNo;
								DataRow oNewRow = oDtError.NewRow();
								oNewRow["SL_NO"] = RowNum;
								oNewRow["ERROR"] = sMsg;
								oDtError.Rows.Add(oNewRow);
								RowNum++;
								bChanged = 1;
							}
						}
						#endregion
						iRet = 0;
					}
					catch(Exception ex)
					{
						// Only the message survives, and it reaches the outer catch, so rows after
						// the failing one are not checked. Error rows logged before the failure
						// stay in oDtError.
						throw new Exception(ex.Message);
					}
				}				

				// Collected data errors are turned into a failure here, after every row has been
				// checked, so the caller gets the full error list at once.
				if (bChanged == 1) 
				{
					throw new Exception(oTools.GetMessage("Failed to import..., For details see the error list.", 1800052, true));
				}
				
				// Reached only when no mapping or data check failed.
				return 1;
			}
			catch (Exception exp)
			{
				// Both fatal problems and collected data errors end here with -1. Only the message
				// and the error table tell them apart.
				ValidateMappingMsg = exp.Message;
				return -1;
			}
			finally
			{
				// Runs on every exit and pairs with the oTools.Msg call made at the start.
				oTools.Msg();
			}
		}
		#endregion
		
		}
	}
