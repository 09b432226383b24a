/*
 * Reads and rewrites the rows that link a BOM item to its substitute parts, circuit references and
 * source vendors, and looks up conversion types, alternates and variants, genealogy keys and
 * parent-part details for a BOM. Every method builds SQL text by concatenation, passes it to
 * CAccessGateway (or to oTools when that member is set), and reports the outcome through a
 * CEnum.ReturnCodes value plus an error string passed by ref. Each method catches exceptions and
 * copies the message into that string rather than letting it escape. The save methods share one
 * pattern: queue a DELETE of every row for the item, queue one INSERT per incoming row, then run
 * the whole list in a single ExecuteSQL call. The ssql array used by the save and update methods
 * is not a local, so each call overwrites whatever it held.
 */
using System;
using System.Collections;
using System.Data;
namespace WBizLogics
{
	public partial class CBom
	{
        /// <summary>
        /// This method gets all the substitute parts
        /// </summary>
        public CEnum.ReturnCodes GetSubstituteParts(int viITemId, ref DataSet roDsSubstituteParts,
			ref string sErr)
		{
			// rc starts as Error and is set to Success only after the gateway reports success, so
			// a failed or throwing fetch returns Error.
			CEnum.ReturnCodes	rc = CEnum.ReturnCodes.Error;
			string[]			asSql=new string[1];
			
			try
			{
				// Joins SUBSTITUTE_PARTS to PART_MASTER to add the part number and description,
				// sorted by part number; the item id is an int, so its concatenation can only
				// produce digits.
				asSql[0]= "*,SELECT SUB_PART_ID,PART_NO,PART_DESC,REMARKS FROM " +
                    "SUBSTITUTE_PARTS SP  INNER JOIN PART_MASTER PM ON PM.PART_ID=SP.SUB_PART_ID " +
					" WHERE ITEM_ID =" + viITemId + " ORDER BY PART_NO";

                if(CAccessGateway.GetData(asSql, ref roDsSubstituteParts, ref sErr)== CEnum.ReturnCodes.Success)
				{
					rc=CEnum.ReturnCodes.Success;
					// Keying on SUB_PART_ID lets callers use Rows.Find by substitute part id; if
					// the result held a duplicate SUB_PART_ID, setting the key would throw and the
					// catch would copy the message into sErr.
					roDsSubstituteParts.Tables[0].PrimaryKey = 
						new DataColumn[]{roDsSubstituteParts.Tables[0].Columns["SUB_PART_ID"]};
					// Marks every loaded row Unchanged, so later edits by the caller show up as
					// changes against this baseline.
					roDsSubstituteParts.AcceptChanges();
				}
			}
			catch (Exception ex)
			{
				sErr	= ex.Message;
			}
			finally
			{
				asSql=null;
			}
			return rc;
		}

		/// <summary>
		/// This method gets all the substitute parts for a acc, sub tool part using criteria
		/// </summary>
		public CEnum.ReturnCodes GetExistingSubstitutePart(int viITemId, string sCriteria, ref DataSet roDsSubstituteParts,
			ref string sErr)
		{
			// Reads the ACC-type rows of PART_ACC_SUB_TOOLS for the part, aliasing
			// ACC_SUB_TOOL_PART_ID to SUB_PART_ID and adding an empty REMARKS column, so the
			// result has the same columns as GetSubstituteParts.
			CEnum.ReturnCodes	rc = CEnum.ReturnCodes.Error;
			string[]			asSql=new string[1];
			
			try
			{
				// An empty sCriteria adds no filter; otherwise it is inserted verbatim after AND,
				// so it must be a complete SQL condition over the joined columns.
				if(sCriteria == "")
				{
                    asSql[0] = "*, SELECT ACC_SUB_TOOL_PART_ID AS SUB_PART_ID,PART_NO,PART_DESC,'' REMARKS FROM " +
                    " PART_MASTER PM INNER JOIN PART_ACC_SUB_TOOLS SP  ON PM.PART_ID=SP.ACC_SUB_TOOL_PART_ID " +
                    " WHERE SP.PART_ID=" + viITemId + " AND ACC_SUB_TOOL = " + (int)CEnum.ACC_SUB_TOOL.ACC + " ORDER BY PART_NO";
				}
				else
				{
                    asSql[0] = "*, SELECT ACC_SUB_TOOL_PART_ID AS SUB_PART_ID,PART_NO,PART_DESC,'' REMARKS FROM " +
                    " PART_MASTER PM INNER JOIN PART_ACC_SUB_TOOLS SP  ON PM.PART_ID=SP.ACC_SUB_TOOL_PART_ID " +
                    " WHERE SP.PART_ID=" + viITemId + " AND ACC_SUB_TOOL = " + (int)CEnum.ACC_SUB_TOOL.ACC  + " AND " + sCriteria +
                    " ORDER BY PART_NO" ;
				}

				if(CAccessGateway.GetData(asSql, ref roDsSubstituteParts, ref sErr)== CEnum.ReturnCodes.Success)
				{
					rc=CEnum.ReturnCodes.Success;
                    // Same key as GetSubstituteParts, here on the aliased column, so both results
                    // can be searched the same way.
                    roDsSubstituteParts.Tables[0].PrimaryKey = 
						new DataColumn[]{roDsSubstituteParts.Tables[0].Columns["SUB_PART_ID"]};
					roDsSubstituteParts.AcceptChanges();
				}
			}
			catch (Exception ex)
			{
				sErr	= ex.Message;
			}
			finally
			{
				asSql=null;
			}
			return rc;
		}

		/// <summary>
		/// This method saves circuit reference between bom and the selected child
		/// </summary>
		public CEnum.ReturnCodes SaveCircuitReference(int viITemId, 
			DataSet oDsCircuitRef, ref string rsErr)
		{
			// hsSqls keeps the statements in execution order: the DELETE first and then the
			// inserts, so the new rows are not removed by the delete.
			ArrayList			hsSqls = new ArrayList();
			string				sSQL = string.Empty;
			string[]			sReturn = null;
			CEnum.ReturnCodes	rc = CEnum.ReturnCodes.Error;	
			
			try
			{
				//Delete the existing
				sSQL = "DELETE FROM BOM_CIRCUIT_REF WHERE ITEM_ID =" + viITemId;
				// The DELETE is queued whatever the dataset holds, so a null or empty dataset
				// clears every circuit reference for the item.
				hsSqls.Add(sSQL);

				//Insert one by one
				if(oDsCircuitRef != null && oDsCircuitRef.Tables.Count > 0 && oDsCircuitRef.Tables[0].Rows.Count>0)
				{
					foreach(DataRow oDr in oDsCircuitRef.Tables[0].Rows)
					{
						// BOM_ID goes through ToString and Convert.ToInt32, so a DBNull or
						// non-numeric value throws before anything runs; CIRCUIT_REF is passed
						// through CompileSQL before being placed inside an N'...' literal.
						sSQL = "INSERT INTO BOM_CIRCUIT_REF (BOM_ID, ITEM_ID , CIRCUIT_REF) " +
							" VALUES ("  + 
							Convert.ToInt32(oDr["BOM_ID"].ToString()) + "," +
							viITemId + ",N'" + 
							CAccessGateway.CompileSQL(oDr["CIRCUIT_REF"].ToString()) + "')";
						hsSqls.Add(sSQL);
					}
				}

				// Always true because the DELETE was added; with three incoming rows the batch
				// holds four statements.
				if(hsSqls.Count>0)
				{
					// ssql receives a copy of the queued statements, and sReturn gets one slot per
					// statement for ExecuteSQL to fill.
					ssql = new string[hsSqls.Count];
					sReturn = new string[hsSqls.Count];
					hsSqls.CopyTo(ssql);
					// Only an Error return throws; any other code counts as success, and the
					// thrown text (fixed message plus gateway error) reaches rsErr through the
					// catch.
					if(CAccessGateway.ExecuteSQL(ssql, ref sReturn, ref rsErr)== CEnum.ReturnCodes.Error)
					{
						throw new Exception("Failed to save circuit reference." + rsErr);
					}
					rc=CEnum.ReturnCodes.Success;
				}
			}
			catch(Exception ex)
			{
				rsErr = ex.Message;
			}
			finally
			{
				sReturn=null;
				sSQL=null;
			}
			return rc;
		}
		
		/// <summary>
		/// This method saves substitute parts as distinct to the item id
		/// </summary>
		public CEnum.ReturnCodes SaveSubstituteParts(int viITemId,
            DataSet oDsSubstituteParts, int riParentBOMId, ref string rsErr)
		{
			// Replaces the item's substitute set with the incoming one, then records each
			// previously stored substitute that is absent from the new set in
			// SUBSTITUTE_PARTS_DEL, tagged with the parent BOM's INT_REV_NO.
			ArrayList			hsSqls = new ArrayList();
			string				sSQL = string.Empty;
			string[]			sReturn = null;
            DataSet dsSubsParts = null;
            string[] asSql = new string[1];
            string revNo = string.Empty;
            int iRevNo = -1;
			CEnum.ReturnCodes	rc = CEnum.ReturnCodes.Error;
			CEnum.ReturnCodes	rc1 = CEnum.ReturnCodes.Error;

			try
			{
                //get the existing record before overwriting
                asSql[0] = "*,SELECT * FROM SUBSTITUTE_PARTS WHERE ITEM_ID =" + viITemId;
                // The old rows must be read before the batch runs, because the DELETE below
                // removes them; rc set here is overwritten by every later path.
                if (CAccessGateway.GetData(asSql, ref dsSubsParts, ref rsErr) == CEnum.ReturnCodes.Success)
                {
                    if (dsSubsParts != null && dsSubsParts.Tables.Count > 0 && dsSubsParts.Tables[0].Rows.Count > 0)
                    {
                        rc = CEnum.ReturnCodes.Success;
                    }
                }

                //Delete the existing
                sSQL = "DELETE FROM SUBSTITUTE_PARTS WHERE ITEM_ID =" + viITemId;
				// As in SaveCircuitReference, the DELETE is queued even when no rows come in, so a
				// null dataset clears the item's substitutes.
				hsSqls.Add(sSQL);

				//Insert one by one
				if(oDsSubstituteParts != null && oDsSubstituteParts.Tables.Count > 0 && 
					oDsSubstituteParts.Tables[0].Rows.Count>0)
				{
					foreach(DataRow oDr in oDsSubstituteParts.Tables[0].Rows)
					{
						// SUB_PART_ID must convert to an int and REMARKS goes through CompileSQL
						// into an N'...' literal; a failed conversion throws before the batch
						// executes.
						sSQL = "INSERT INTO SUBSTITUTE_PARTS (ITEM_ID, SUB_PART_ID , REMARKS) " +
							" VALUES ("  + 
							viITemId + "," +
							Convert.ToInt32(oDr["SUB_PART_ID"].ToString()) + ",N'" + 
							CAccessGateway.CompileSQL(oDr["REMARKS"].ToString()) +"')";
						hsSqls.Add(sSQL);						
					}
				}

				if(hsSqls.Count>0)
				{
					ssql = new string[hsSqls.Count];
					sReturn = new string[hsSqls.Count];
					hsSqls.CopyTo(ssql);
					// The DELETE and all inserts go in one call; the history inserts below run
					// only after it reports something other than Error.
					if(CAccessGateway.ExecuteSQL(ssql, ref sReturn, ref rsErr)== CEnum.ReturnCodes.Error)
					{
						throw new Exception("Failed to assign substitute parts." + rsErr);
					}
                    rc = CEnum.ReturnCodes.Success;

                    //insert to substitute parts deleted records
                    if (oDsSubstituteParts != null && oDsSubstituteParts.Tables.Count > 0)
                    {
                        // History is written only when old rows existed and the incoming dataset
                        // has a table; an incoming table with zero rows sends every old row to
                        // history.
                        if (dsSubsParts != null && dsSubsParts.Tables.Count > 0 && dsSubsParts.Tables[0].Rows.Count > 0)
                        {
                            //get the Record Deatils
                            sFilterQuery = "BOM_ID= " + riParentBOMId;
                            // The revision stamped on history rows is INT_REV_NO of BOM_HDR for
                            // riParentBOMId; a lookup error throws here, after the replacement
                            // batch has already executed.
                            rc1 = CAccessGateway.GetFieldValue("INT_REV_NO", "BOM_HDR", sFilterQuery, ref revNo, ref sErr);
                            if (rc1 == CEnum.ReturnCodes.Error)
                            {
                                throw new Exception(sErr);
                            }

                            // Convert.ToInt32 throws on an empty or non-numeric revision, ending
                            // the method with Error through the catch.
                            iRevNo = Convert.ToInt32(revNo);


                            // Example: old substitutes 10, 11, 12 and new 11, 12, 13 write only 10
                            // to history, because only its Select finds no match.
                            foreach (DataRow oDr in dsSubsParts.Tables[0].Rows)
                            {
                                //if not equal insert into the substitute parts del history
                                DataRow[] selectedRows = oDsSubstituteParts.Tables[0].Select("SUB_PART_ID=" + Convert.ToInt32(oDr["SUB_PART_ID"].ToString()) + "");

                                if (selectedRows.Length == 0)
                                {
                                    // asSql is reused as a one-statement array, so each history
                                    // row is inserted by its own ExecuteSQL call rather than in
                                    // the batch.
                                    asSql[0] = "INSERT INTO SUBSTITUTE_PARTS_DEL (ITEM_ID, SUB_PART_ID ,REVISION_NO, REMARKS) " +
                                        " VALUES (" + viITemId + "," +
                                        Convert.ToInt32(oDr["SUB_PART_ID"].ToString()) + 
                                        "," + iRevNo + 
                                        ",N'" + CAccessGateway.CompileSQL(oDr["REMARKS"].ToString()) + "')";
                                    if (CAccessGateway.ExecuteSQL(asSql, ref sReturn, ref rsErr) == CEnum.ReturnCodes.Error)
                                    {
                                        throw new Exception("Failed to insert deleted substitute parts." + rsErr);
                                    }
                                    rc = CEnum.ReturnCodes.Success;
                                }

                            }
                        }
                    }
                }

			}
			catch(Exception ex)
			{
				// Forces Error because rc may already be Success from the batch or an earlier
				// history insert.
				rc = CEnum.ReturnCodes.Error;
				rsErr = ex.Message;
			}
			finally
			{
				sReturn=null;
				sSQL=null;
			}
			return rc;

		}

		/// <summary>
		/// This method saves vendor to source data
		/// </summary>
		public CEnum.ReturnCodes AssignVendorsToSource(int viITemId, 
			DataSet oDsVendors, ref string rsErr)
		{
			// Same delete-then-insert batch as SaveCircuitReference, applied to
			// BOM_SOURCE_VENDOR_DETAILS for the item.
			ArrayList			hsSqls = new ArrayList();
			string				sSQL = string.Empty;
			string[]			sReturn = null;
			CEnum.ReturnCodes	rc = CEnum.ReturnCodes.Error;

			try
			{
				//Delete the existing
				sSQL = "DELETE FROM BOM_SOURCE_VENDOR_DETAILS WHERE ITEM_ID =" + viITemId;
				hsSqls.Add(sSQL);

				//Insert one by one
				if(oDsVendors != null && oDsVendors.Tables.Count > 0 && 
					oDsVendors.Tables[0].Rows.Count>0)
				{
					foreach(DataRow oDr in oDsVendors.Tables[0].Rows)
					{
						// PRIORITY must convert to an int; VENDOR_CODE and VENDOR_REMARKS each go
						// through CompileSQL into their own N'...' literal.
						sSQL = "INSERT INTO BOM_SOURCE_VENDOR_DETAILS (ITEM_ID, PRIORITY , " + 
							"VENDOR_CODE,VENDOR_REMARKS) " +
							" VALUES ("  + 
							viITemId + "," +
							Convert.ToInt32(oDr["PRIORITY"].ToString()) + ",N'" + 
							CAccessGateway.CompileSQL(oDr["VENDOR_CODE"].ToString()) +"',N'" +
							CAccessGateway.CompileSQL(oDr["VENDOR_REMARKS"].ToString())+"')";
						hsSqls.Add(sSQL);
					}
				}

				// Always true because the DELETE was queued, so an empty vendor set still runs a
				// batch that clears the item's vendors.
				if(hsSqls.Count>0)
				{
					ssql = new string[hsSqls.Count];
					sReturn = new string[hsSqls.Count];
					hsSqls.CopyTo(ssql);
					if(CAccessGateway.ExecuteSQL(ssql, ref sReturn, ref rsErr)== CEnum.ReturnCodes.Error)
					{
						throw new Exception("Failed to assign vendors to selected source." + rsErr);
					}
					rc=CEnum.ReturnCodes.Success;
				}
			}
			catch(Exception ex)
			{
				rsErr = ex.Message;
			}
			finally
			{
				sReturn=null;
				sSQL=null;
			}
			return rc;
		}
		
		/// <summary>
		/// This method gets top five conversion types based on the qty for the passed part id
		/// </summary>
		public CEnum.ReturnCodes GetConversionTypes(int iPart_Id,
			ref DataSet roDsConversionTypes, ref string sErr)
		{
			CEnum.ReturnCodes	rc = CEnum.ReturnCodes.Error;
			string[]			asSql=new string[1];
			
			try
			{
				// INPUT_QTY, INPUT_UOM and CONV_VOL are constant columns, 0.000 or empty text on
				// every row, next to the stored formula and the part's conversion factor; TOP 5
				// caps the result at five rows.
				asSql[0]= "*,SELECT TOP 5 CTM.CON_ID,CTM.CON_TYPE,0.000 AS INPUT_QTY,'' AS " +
						"INPUT_UOM,CTM.CON_FORMULA, PUCF.CON_FACT,0.000 AS CONV_VOL,CTM.CON_UOM" + 
						" FROM " +
						" CONVERSION_TYPE_MASTER CTM INNER JOIN  PART_UOM_CONV_FACTOR PUCF" +
						" ON PUCF.CON_ID=CTM.CON_ID" +
						" WHERE PART_ID =" + iPart_Id;

				if(CAccessGateway.GetData(asSql, ref roDsConversionTypes, ref sErr)== CEnum.ReturnCodes.Success)
				{
					rc=CEnum.ReturnCodes.Success;
					// CON_ID becomes the key so rows can be found by conversion id.
					roDsConversionTypes.Tables[0].PrimaryKey = 
						new DataColumn[]{roDsConversionTypes.Tables[0].Columns["CON_ID"]};
					roDsConversionTypes.AcceptChanges();
				}
			}
			catch (Exception ex)
			{
				sErr	= ex.Message;
			}
			finally
			{
				asSql=null;
			}
			return rc;
		}
		
		/// <summary>
		/// This method updates the child bomid
		/// </summary>
		public CEnum.ReturnCodes UpdateChildBOMID(int isVariant, int iBomTypeNo, 
			int iBomUsageId, int iBomGroupID, int iChildBOMId, int iChildPartID, ref string rsErr)
		{
			// The child plant defaults to -1 when the BOM_HDR lookup fails or returns empty text;
			// int.TryParse sets it to 0 when the text is not a number.
			CEnum.ReturnCodes rc=CEnum.ReturnCodes.Error;
			string[] sReturn=new string[1];
			ssql=new string[1];
            int iChildPlant = -1;
            int iChildBOMStatus = -1;
            string sChildPlantVal = string.Empty;
            string sChildPlantErr = string.Empty;

			try
			{
                if (CAccessGateway.GetFieldValue("PLANT_ID", "BOM_HDR", " BOM_ID =" + 
                    iChildBOMId, ref sChildPlantVal, ref sChildPlantErr) == CEnum.ReturnCodes.Success)
                {
                    if (sChildPlantVal.Length > 0)
                    {
                        int.TryParse(sChildPlantVal, out iChildPlant);
                    }
                }

                // Builds the text " UPDATE_CHILD_BOMID" followed by seven comma-separated
                // integers, e.g. " UPDATE_CHILD_BOMID 1,2,3,4,5,6,7"; the argument order here must
                // match what the called routine expects.
                ssql[0] = " UPDATE_CHILD_BOMID " + isVariant + "," + iBomTypeNo + "," +
					iBomUsageId + "," + iBomGroupID + "," + iChildBOMId + "," + 
                    iChildPlant + "," + iChildPartID;


                // An Error return throws so the catch copies the message into rsErr; rc stays
                // Error.
                if (CAccessGateway.ExecuteSQL(ssql, ref sReturn, ref rsErr)==CEnum.ReturnCodes.Error)
                {
                    throw(new Exception(rsErr));
                }
			   rc=CEnum.ReturnCodes.Success;
			}
			catch(Exception ex)
			{
				rsErr=ex.Message; 
			}
			return rc;
		}
		/// <summary>
		/// This method updates the child bomid
		/// </summary>
		public CEnum.ReturnCodes UpdateMATBOMChildBOMID(int isVariant,int iBomUsageId, 
			int iBomGroupID,int iChildBOMId, int iPlant_Id, int iChildPartID, 
            int iOrderId, ref string rsErr)
		{
			CEnum.ReturnCodes rc=CEnum.ReturnCodes.Error;
			string[] sReturn=new string[1];
			ssql=new string[1];

			try
			{
				// Unlike UpdateChildBOMID, the plant comes from the caller instead of a BOM_HDR
				// lookup, and the order id is the seventh argument.
				ssql[0] = " UPDATE_MATBOM_CHILD_BOMID " + isVariant + "," + 
                    iBomUsageId + "," + iBomGroupID + "," + iChildBOMId + "," + 
                    iPlant_Id + "," + iChildPartID + "," + iOrderId;


                if (CAccessGateway.ExecuteSQL(ssql, ref sReturn, ref rsErr) == CEnum.ReturnCodes.Error)
                {
                    throw (new Exception(rsErr));
                }
                rc=CEnum.ReturnCodes.Success;
			}
			catch(Exception ex)
			{
				rsErr=ex.Message; 
			}
			return rc;
		}

		/// <summary>
		/// This method gets the variants and alternates
		/// </summary>
		public CEnum.ReturnCodes GetAlternatesVariants(int viParentID, int viBOMGroupID,
			ref DataSet roDsAltsVars, ref string rsErr)
		{
			string[]			sReturn = null;
			string				sSQL = string.Empty;
			string				sMasterSQL = string.Empty;
			CEnum.ReturnCodes	rc = CEnum.ReturnCodes.Error;
            int iPlantId = -1;
            int iBOMStatus = -1;
            string sPlantVal = string.Empty;

			try
			{
                // The plant is taken from BOM_HDR by parent part id; it stays -1 when the lookup
                // fails or returns nothing, and becomes 0 when the value is not numeric, and both
                // queries below filter on it.
                if (CAccessGateway.GetFieldValue("PLANT_ID", "BOM_HDR", " PARENT_PART_ID =" + viParentID, ref sPlantVal, ref sErr) == CEnum.ReturnCodes.Success)
                {
                    if (sPlantVal.Length > 0)
                    {
                        int.TryParse(sPlantVal, out iPlantId);
                    }
                }

				sReturn = new string[2];
                // One shared SELECT with two different WHERE clauses appended, so GetData returns
                // two result sets from the same column list.
                sMasterSQL = "*, SELECT BH.BOM_ID,BH.BOM_CATEGORY_ID,BH.IS_VARIANT,BH.PARENT_PART_ID,PM.PART_NO,BH.BOM_ALT,BUM.BOM_USAGE, BH.BOM_USAGE_ID,BGM.BOM_GROUP,BH.BOM_GROUP_ID FROM BOM_HDR BH " +
                             "INNER JOIN PART_MASTER PM  ON PM.PART_ID=BH.PARENT_PART_ID  " +
                             "LEFT JOIN BOM_USAGE_MASTER BUM  ON BH.BOM_USAGE_ID = BUM.BOM_USAGE_ID  " +
                             "LEFT JOIN BOM_GROUP_MASTER BGM  ON BH.BOM_GROUP_ID= BGM.BOM_GROUP_ID";
                //append alternates
                sSQL = " WHERE BH.PARENT_PART_ID=" + viParentID + " AND IS_VARIANT=" +
                    (int)CEnum.BOMType.Alternate + " AND BH.PLANT_ID=" + iPlantId;
				// Table 0 holds the alternates of the parent part.
				sReturn[0] = sMasterSQL + sSQL;
                //append variants
                sSQL = " WHERE BH.BOM_GROUP_ID=" + viBOMGroupID + " AND IS_VARIANT=" +
                    (int)CEnum.BOMType.Variant + " AND BH.PLANT_ID=" + iPlantId;
				// Table 1 holds the variants of the BOM group, both limited to the same plant.
				sReturn[1] = sMasterSQL + sSQL;
				
				if(CAccessGateway.GetData(sReturn, ref roDsAltsVars, ref rsErr)
					== CEnum.ReturnCodes.Success)
				{
					// Success requires exactly two tables, one per query, even if either is empty.
					if(roDsAltsVars!=null && roDsAltsVars.Tables.Count== 2)
					{
						rc = CEnum.ReturnCodes.Success;
					}
				}
			}
			catch(Exception ex)
			{
				rsErr = ex.Message;
			}
			finally
			{
				sReturn=null;
			}
			return rc;
		}
		
		/// <summary>Thid method gets the genokey corresponding to the selected bom's category and also the bom category
		/// </summary>
		public CEnum.ReturnCodes GetBOMCategoryGenoKey(int iBOM_ID, ref int iBOMCategory, ref int iGenoKey, ref string rsErr)
		{
			CEnum.ReturnCodes rc=CEnum.ReturnCodes.Error;
			string[] asSql = new string[1];
			DataSet ds = new DataSet();

			try
			{
                // Joins GENEALOGY to the BOM header on category and restricts OBJECT to the BOM
                // constant, giving the category's genealogy key together with the category id.
                asSql[0] = "*, SELECT GENO.GENO_KEY,BD.BOM_CATEGORY_ID FROM " +
                    "GENEALOGY GENO INNER JOIN BOM_HDR BD" +
                    " ON GENO.OBJECT_CATEGORY=BD.BOM_CATEGORY_ID AND GENO.OBJECT=" + (int)CEnum.GenoKeyConst.BOM + 
                    " WHERE BOM_ID=" + iBOM_ID;

				if(CAccessGateway.GetData(asSql, ref ds, ref sErr)==CEnum.ReturnCodes.Success)
				{
					rc = CEnum.ReturnCodes.Success;
				}
				else
				{
					rc = CEnum.ReturnCodes.Error;
				}


				if(rc ==CEnum.ReturnCodes.Success)
				{
					// Only the first row is read; with no rows, Rows[0] throws and the catch
					// returns Error with the ref values unchanged.
					iGenoKey=Convert.ToInt32(ds.Tables[0].Rows[0]["GENO_KEY"].ToString());
					iBOMCategory = Convert.ToInt32(ds.Tables[0].Rows[0]["BOM_CATEGORY_ID"].ToString());
				}
			}
			catch(Exception ex)
			{
				rc = CEnum.ReturnCodes.Error;
				rsErr = ex.Message;
			}
			finally
			{
				asSql=null;
			}

			return rc;
		}

		/// <summary>Thid method gets the genokey corresponding to the selected bom category
		/// </summary>
		public CEnum.ReturnCodes GetBOMCategoryGenoKey(ref int iGenoKey,CEnum.BOMCategory eBOMCate, ref string rsErr)
		{
			CEnum.ReturnCodes rc=CEnum.ReturnCodes.Error;
			string[] asSql = new string[1];
			DataSet ds = new DataSet();

			try
			{
				// Only Standard and Material build a query; any other category leaves asSql[0]
				// null.
				if(eBOMCate==CEnum.BOMCategory.Standard)
					asSql[0]="*, SELECT GENO_KEY FROM GENEALOGY WHERE OBJECT_CATEGORY=" + (int)CEnum.BOMCategory.Standard + " AND OBJECT=" + (int)CEnum.GenoKeyConst.BOM;
				else if(eBOMCate==CEnum.BOMCategory.Material)
					asSql[0]="*, SELECT GENO_KEY FROM GENEALOGY WHERE OBJECT_CATEGORY=" + (int)CEnum.BOMCategory.Material + " AND OBJECT=" + (int)CEnum.GenoKeyConst.BOM;

                // When oTools is set it performs the read and returns an int, where 1 means
                // success; otherwise CAccessGateway is used.
                if (oTools != null)
                {
                    if (oTools.GetData(oTools.Native, asSql, ref ds, ref sErr) == 1)
                    {
                        rc = CEnum.ReturnCodes.Success;
                    }
                    else
                    {
                        rc = CEnum.ReturnCodes.Error;
                    }
                }
                else
                {
                    if (CAccessGateway.GetData(asSql, ref ds, ref sErr) == CEnum.ReturnCodes.Success)
                    {
                        rc = CEnum.ReturnCodes.Success;
                    }
                    else
                    {
                        rc = CEnum.ReturnCodes.Error;
                    }
                }

				if(rc ==CEnum.ReturnCodes.Success)
				{
					// Reads the first row only; an empty result throws here and the catch turns it
					// into Error.
					iGenoKey=Convert.ToInt32(ds.Tables[0].Rows[0]["GENO_KEY"].ToString());
				}
			}
			catch(Exception ex)
			{
				rc = CEnum.ReturnCodes.Error;
				rsErr = ex.Message;
			}
			finally
			{
				asSql=null;
			}

			return rc;
		}

		/// <summary>This method gets the name being used to generate BOM based upon the rule selected.
		/// </summary>
		public CEnum.ReturnCodes GetGeneratedBOMDetails(int iBOMId, 
			ref DataSet oDs,ref string rsErr)
		{
			string[]			sReturn = new string[1];
			int					iGenoKey = 0;
			CEnum.ReturnCodes	rc = CEnum.ReturnCodes.Error;

			try
			{
				// Selects every BOM header whose STD_BOM_ID equals iBOMId; the CASE columns map
				// IS_VARIANT 0 to Alternate and any other value to Variant, and BOM_STATUS 0 to
				// Work In Progress, 1 to Completed and any other value to Released.
				sReturn[0] = "*, SELECT BH.BOM_ID,BH.PARENT_PART_ID,BH.BOM_USAGE_ID,BH.BOM_GROUP_ID, " +
                    "BH.BOM_ALT,BH.IS_VARIANT,BH.BOM_STATUS, " +
					"BH.BOM_CATEGORY_ID,BH.REV_SERIES_ID,BH.INT_REV_NO,BH.QTY, " + 
					"BH.IS_UNDER_REV,BH.PLANT_ID,BH.CREATED_BY,BH.CREATED_ON, " +
					"PM.PART_NO ,PM.PART_DESC, " +
                    "RSDM.EXTERNAL_REV_NO,BUM.BOM_USAGE,BGM.BOM_GROUP,RSHM.DESCR as REV_SERIES_DESCR, " +
                    "CASE BH.IS_VARIANT when 0  then 'Alternate' ELSE 'Variant' END BOM_TYPE, " +
                    "CASE BH.BOM_STATUS when 0  then 'Work In Progress' when 1 then 'Completed' ELSE 'Released' END BOM_STATUS_DESC FROM BOM_HDR BH " +
					"left outer join PART_MASTER PM on PM.PART_ID= BH.PARENT_PART_ID " +
					"left outer join REV_SERIES_HDR_MST RSHM on RSHM.REV_SERIES_ID = BH.REV_SERIES_ID " +
					"left outer join REV_SERIES_DTL_MSTR RSDM on RSDM.REV_SERIES_ID=BH.REV_SERIES_ID " +
					" and BH.INT_REV_NO_INDEX= RSDM.INTERNAL_REV_NO   " +
					"left outer join BOM_USAGE_MASTER BUM on BUM.BOM_USAGE_ID=BH.BOM_USAGE_ID   " +
					"left outer join BOM_GROUP_MASTER BGM on BGM.BOM_GROUP_ID=BH.BOM_GROUP_ID  " +
					" WHERE BH.STD_BOM_ID=" + iBOMId + " ORDER BY PM.PART_NO,BH.BOM_ALT";

				// Only an Error return fails the call, so zero matching headers still returns
				// Success with an empty table.
				if(CAccessGateway.GetData(sReturn, ref oDs, ref rsErr)== CEnum.ReturnCodes.Error)
				{
					throw new Exception(rsErr);
				}
				
				rc = CEnum.ReturnCodes.Success;
			}
			catch(Exception ex)
			{
				rsErr = ex.Message;
			}
			
			return rc;
		}
		
		/// <summary>
		/// This overloaded method gets part genokey from the bom id
		/// </summary>
		public CEnum.ReturnCodes GetPartGenokeyByBOM(int viBOMID, ref int riPart_Genokey,
			ref string rsPart_GenoString, ref string rsErr)
		{
			string[]			sReturn = new string[1];
			DataSet				oDs = new DataSet();
			CEnum.ReturnCodes	rc = CEnum.ReturnCodes.Error;

			try
			{
				// Walks BOM header to parent part to genealogy with inner joins, so a BOM whose
				// part has no GENEALOGY row yields no row.
				sReturn[0] = "*,SELECT PM.GENO_KEY,GENO.GENEALOGY_STRING FROM BOM_HDR BH " +
							" INNER JOIN PART_MASTER PM " +
							" ON BH.PARENT_PART_ID = PM.PART_ID INNER JOIN GENEALOGY GENO " +
							" ON PM.GENO_KEY = GENO.GENO_KEY " +
							" WHERE BH.BOM_ID=" + viBOMID;

                // Same oTools-or-gateway choice as GetBOMCategoryGenoKey; both branches fill the
                // ref values the same way.
                if (oTools != null)
                {
                    if (oTools.GetData(oTools.Native, sReturn, ref oDs, ref rsErr) == 1)
                    {
                        // An empty result leaves the ref values untouched and rc at Error,
                        // possibly with no message in rsErr.
                        if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                        {
                            riPart_Genokey = Convert.ToInt32(oDs.Tables[0].Rows[0]["GENO_KEY"].ToString());
                            rsPart_GenoString = oDs.Tables[0].Rows[0]["GENEALOGY_STRING"].ToString();
                            rc = CEnum.ReturnCodes.Success;
                        }
                    }
                }
                else
                {
                    if (CAccessGateway.GetData(sReturn, ref oDs, ref rsErr) == CEnum.ReturnCodes.Success)
                    {
                        if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                        {
                            riPart_Genokey = Convert.ToInt32(oDs.Tables[0].Rows[0]["GENO_KEY"].ToString());
                            rsPart_GenoString = oDs.Tables[0].Rows[0]["GENEALOGY_STRING"].ToString();
                            rc = CEnum.ReturnCodes.Success;
                        }
                    }
                }
			}
			catch(Exception ex)
			{
				rsErr = ex.Message;
			}
			
			return rc;
		}

        /// <summary>
        /// Same lookup as GetPartGenokeyByBOM, additionally returning the part id; all three ref
        /// outputs are set together, or none of them is.
        /// </summary>
        public CEnum.ReturnCodes GetPartDetailsByBOM(int viBOMID, ref int riPart_Genokey,ref int riPartId,
            ref string rsPart_GenoString, ref string rsErr)
        {
            string[] sReturn = new string[1];
            DataSet oDs = new DataSet();
            CEnum.ReturnCodes rc = CEnum.ReturnCodes.Error;

            try
            {
                sReturn[0] = "*,SELECT PM.GENO_KEY,GENO.GENEALOGY_STRING,PM.PART_ID FROM BOM_HDR BH " +
                            " INNER JOIN PART_MASTER PM " +
                            " ON BH.PARENT_PART_ID = PM.PART_ID INNER JOIN GENEALOGY GENO " +
                            " ON PM.GENO_KEY = GENO.GENO_KEY " +
                            " WHERE BH.BOM_ID=" + viBOMID;

                if (oTools != null)
                {
                    if (oTools.GetData(oTools.Native, sReturn, ref oDs, ref rsErr) == 1)
                    {
                        if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                        {
                            riPart_Genokey = Convert.ToInt32(oDs.Tables[0].Rows[0]["GENO_KEY"].ToString());
                            rsPart_GenoString = oDs.Tables[0].Rows[0]["GENEALOGY_STRING"].ToString();
                            riPartId = Convert.ToInt32(oDs.Tables[0].Rows[0]["PART_ID"].ToString());
                            rc = CEnum.ReturnCodes.Success;
                        }
                    }
                }
                else
                {
                    if (CAccessGateway.GetData(sReturn, ref oDs, ref rsErr) == CEnum.ReturnCodes.Success)
                    {
                        if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                        {
                            riPart_Genokey = Convert.ToInt32(oDs.Tables[0].Rows[0]["GENO_KEY"].ToString());
                            rsPart_GenoString = oDs.Tables[0].Rows[0]["GENEALOGY_STRING"].ToString();
                            riPartId = Convert.ToInt32(oDs.Tables[0].Rows[0]["PART_ID"].ToString());
                            rc = CEnum.ReturnCodes.Success;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                rsErr = ex.Message;
            }

            return rc;
        }
		
		/// <summary>
		/// This overloaded method gets part genokey from the bom id
		/// </summary>
		public CEnum.ReturnCodes GetPartGenokeyByBOM(int viBOMID, ref int riParentPartId,
            ref int riPart_Genokey, ref string rsPart_GenoString, ref string rsErr)
		{
			string[]			sReturn = new string[1];
			DataSet				oDs = new DataSet();
			CEnum.ReturnCodes	rc = CEnum.ReturnCodes.Error;

			try
			{
				// Same join as the other overload, additionally returning PARENT_PART_ID, which
				// equals PM.PART_ID through the join condition.
				sReturn[0] = "*,SELECT PM.GENO_KEY,GENO.GENEALOGY_STRING,BH.PARENT_PART_ID FROM BOM_HDR BH " +
					" INNER JOIN PART_MASTER PM " +
					" ON BH.PARENT_PART_ID = PM.PART_ID INNER JOIN GENEALOGY GENO " +
					" ON PM.GENO_KEY = GENO.GENO_KEY " +
					" WHERE BH.BOM_ID=" + viBOMID;

                if (oTools != null)
                {
                    if (oTools.GetData(oTools.Native, sReturn, ref oDs, ref rsErr) == 1)
                    {
                        if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                        {
                            riPart_Genokey = Convert.ToInt32(oDs.Tables[0].Rows[0]["GENO_KEY"].ToString());
                            rsPart_GenoString = oDs.Tables[0].Rows[0]["GENEALOGY_STRING"].ToString();
                            riParentPartId = Convert.ToInt32(oDs.Tables[0].Rows[0]["PARENT_PART_ID"].ToString());
                            rc = CEnum.ReturnCodes.Success;
                        }
                    }
                }
                else
                {
                    if (CAccessGateway.GetData(sReturn, ref oDs, ref rsErr) == CEnum.ReturnCodes.Success)
                    {
                        if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                        {
                            riPart_Genokey = Convert.ToInt32(oDs.Tables[0].Rows[0]["GENO_KEY"].ToString());
                            rsPart_GenoString = oDs.Tables[0].Rows[0]["GENEALOGY_STRING"].ToString();
                            riParentPartId = Convert.ToInt32(oDs.Tables[0].Rows[0]["PARENT_PART_ID"].ToString());
                            rc = CEnum.ReturnCodes.Success;
                        }
                    }
                }
			}
			catch(Exception ex)
			{
				rsErr = ex.Message;
			}
			
			return rc;
		}


		/// <summary>
		/// This overloaded method gets part id from the bom id
		/// </summary>
		public CEnum.ReturnCodes GetPartIDByBOM(int viBOMID, ref int riPart_ID,
			ref string rsPart_GenoString, ref string rsErr)
		{
			string[]			sReturn = new string[1];
			DataSet				oDs = new DataSet();
			CEnum.ReturnCodes	rc = CEnum.ReturnCodes.Error;

			try
			{
				// Uses only CAccessGateway, with no oTools branch, and returns the part id and
				// genealogy string for the BOM's parent part.
				sReturn[0] = "*,SELECT PM.PART_ID,GENO.GENEALOGY_STRING FROM BOM_HDR BH " +
					" INNER JOIN PART_MASTER PM " +
					" ON BH.PARENT_PART_ID = PM.PART_ID INNER JOIN GENEALOGY GENO " +
					" ON PM.GENO_KEY = GENO.GENO_KEY " + 
					" WHERE BH.BOM_ID=" + viBOMID;

				if(CAccessGateway.GetData(sReturn, ref oDs, ref rsErr)== CEnum.ReturnCodes.Success)
				{
					if(oDs != null && oDs.Tables.Count >0 && 
						oDs.Tables[0].Rows.Count > 0)
					{
						riPart_ID = Convert.ToInt32(oDs.Tables[0].Rows[0]["PART_ID"].ToString());
						rsPart_GenoString = oDs.Tables[0].Rows[0]["GENEALOGY_STRING"].ToString();
						rc = CEnum.ReturnCodes.Success;
					}
				}
			}
			catch(Exception ex)
			{
				rsErr = ex.Message;
			}
			
			return rc;
		}


		/// <summary>
		/// This overloaded method gets part genokey from the part id
		/// </summary>
		public CEnum.ReturnCodes GetPartGenokey(int  viPartId, ref int riPart_Genokey,
			ref string rsPart_GenoString, ref string rsErr)
		{
			string[]			sReturn = new string[1];
			DataSet				oDs = new DataSet();
			CEnum.ReturnCodes	rc = CEnum.ReturnCodes.Error;

			try
			{
				// Starts from the part itself instead of a BOM; a part with no matching GENEALOGY
				// row returns Error and leaves the ref values unchanged.
				sReturn[0] = "*,SELECT PM.GENO_KEY,GENO.GENEALOGY_STRING FROM " +
					" PART_MASTER PM  INNER JOIN GENEALOGY GENO " +
					" ON PM.GENO_KEY = GENO.GENO_KEY " + 
					" WHERE PM.PART_ID=" + viPartId;

				if(CAccessGateway.GetData(sReturn, ref oDs, ref rsErr)== CEnum.ReturnCodes.Success)
				{
					if(oDs != null && oDs.Tables.Count >0 && 
						oDs.Tables[0].Rows.Count > 0)
					{
						riPart_Genokey = Convert.ToInt32(oDs.Tables[0].Rows[0]["GENO_KEY"].ToString());
						rsPart_GenoString = oDs.Tables[0].Rows[0]["GENEALOGY_STRING"].ToString();
						rc = CEnum.ReturnCodes.Success;
					}
				}
			}
			catch(Exception ex)
			{
				rsErr = ex.Message;
			}
			
			return rc;
		}
	}
}
