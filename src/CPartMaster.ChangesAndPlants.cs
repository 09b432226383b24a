/*
 * Builds a readable change log between two versions of a part record, and reads or edits part
 * defaults, plant assignments and linked documents through CAccessGateway. GetChangesofPart
 * compares the first row of an old and a new part DataSet field by field. It turns id columns into
 * display text through lookup tables loaded first, then compares the PART_VENDORS tables by vendor
 * code. The read methods pass SQL text to CAccessGateway.GetData, which fills the caller's
 * DataSet, and DeletePartFromPlant removes a PART_PLANT row after checking the part's own SRV_ID.
 * Each method reports failure through a ReturnCodes value, most also through a ref message string,
 * and several use the class members sErr and sFilterQuery as scratch storage.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using WMsg;
using Nucleus_GateWay;

namespace WBizLogics
{
	/// <summary>
	///This class act as a Interface to Database.It will contains only Database Operations.
	/// </summary>
	public partial class CPartMaster
	{		
		#region functions

		/// <summary>
		/// Appends a description of each difference between the first part row of oDsOld and that
		/// of oDsNew to sChanges, which may already hold text from the caller. Returns Empty when
		/// either DataSet is null or its first table has no rows, Error when the lookup data cannot
		/// be loaded or any step throws, and Success otherwise. Example: a description going from
		/// "Bolt" to "Bolt M6" adds " Part  Description changed (Bolt --&gt;Bolt M6) ".
		/// </summary>
		public CEnum.ReturnCodes GetChangesofPart( DataSet oDsOld,DataSet oDsNew,ref string sChanges)
		{
			CEnum.ReturnCodes eRet = CEnum.ReturnCodes.Error;
			CEnum.ReturnCodes eLoadData = CEnum.ReturnCodes.Error;	
			DataSet oDsTemp = new DataSet ();
			DataRow oOldTempRow=null;
			DataRow oNewTempRow = null;
			try
			{
				// Either empty input returns Empty before any lookup data is loaded, so sChanges
				// is left untouched.
				if (oDsOld == null || oDsOld.Tables.Count==0 ||  oDsOld.Tables[0].Rows.Count == 0 ) 
				{					
					return CEnum.ReturnCodes.Empty; 
				}
				if (oDsNew == null || oDsNew.Tables.Count==0 ||  oDsNew.Tables[0].Rows.Count == 0 )
				{
					return CEnum.ReturnCodes.Empty; 
				}
				// Fills oDsTemp with the lookup tables that the Rows.Find calls below use to turn
				// ids into display text. Find needs those tables to have primary keys, or it
				// throws and the catch turns that into Error.
				eLoadData = GetDataToValidateBulckImport(ref oDsTemp, ref sErr);
				if(eLoadData != CEnum.ReturnCodes.Success)				
				{
					// The gateway's own error text is replaced by a fixed message before throwing,
					// but the catch discards it, so the caller sees only Error.
					sErr = MsgManager.GetMessage("M_5815");
					throw(new Exception(sErr));
				}

				// Only row 0 of each first table is compared; further rows are ignored.
				DataRow oOldPartRow = oDsOld.Tables[0].Rows[0] ;
				DataRow oNewPartRow = oDsNew.Tables[0].Rows[0];

				if( oOldPartRow!=null && oNewPartRow!=null )
				{
					// Separates this part's text from whatever the caller already put in sChanges;
					// an empty starting string gets no leading comma.
					if(sChanges!=String.Empty)
						sChanges = sChanges + ",    " ;

					// Plain text columns share one three-way rule: both sides non-empty gives
					// changed (old --> new), only old non-empty gives Deleted, and only new
					// non-empty gives added. DBNull and an empty string both become empty text, so
					// a change from null to empty is not reported.
					if ( oNewPartRow["PART_DESC"].ToString() != oOldPartRow["PART_DESC"].ToString() )
					{
						if ( oNewPartRow["PART_DESC"].ToString() !=string.Empty && oOldPartRow["PART_DESC"].ToString() !=string.Empty  )
						{
							sChanges = sChanges+ " Part  Description changed (" + oOldPartRow["PART_DESC"].ToString()+ " -->" + oNewPartRow["PART_DESC"].ToString() + ") ";
						}
						else if ( oOldPartRow["PART_DESC"].ToString()!=string.Empty && oNewPartRow["PART_DESC"].ToString() == string.Empty )
						{
							sChanges = sChanges+ " Part  Description  Deleted";
						}
						else if( oNewPartRow["PART_DESC"].ToString() != string.Empty )
						{
							sChanges = sChanges+ " Part  Description  added (" + oNewPartRow["PART_DESC"].ToString() + ") ";
						}
					} 

					if ( oNewPartRow["PART_LONG_DESC"].ToString() != oOldPartRow["PART_LONG_DESC"].ToString() )
					{
						if ( oNewPartRow["PART_LONG_DESC"].ToString() !=string.Empty && oOldPartRow["PART_LONG_DESC"].ToString() !=string.Empty  )
						{
							sChanges = sChanges+ " Part Long Description changed (" + oOldPartRow["PART_LONG_DESC"].ToString()+ " -->" + oNewPartRow["PART_LONG_DESC"].ToString() + ") ";
						}
						else if ( oOldPartRow["PART_LONG_DESC"].ToString()!=string.Empty && oNewPartRow["PART_LONG_DESC"].ToString() == string.Empty )
						{
							sChanges = sChanges+ " Part Long Description  Deleted";
						}
						else if( oNewPartRow["PART_LONG_DESC"].ToString() != string.Empty )
						{
							sChanges = sChanges+ "  Part Long Description  added (" + oNewPartRow["PART_LONG_DESC"].ToString() + ") ";
						}
					} 

					// Id columns are turned into display text by primary key lookup. For
					// genealogy, revision series and UOM, a line is written only when both the old
					// and the new id are found, so setting or clearing one of these ids records
					// nothing.
					if ( oNewPartRow["GENO_KEY"].ToString() != oOldPartRow["GENO_KEY"].ToString() )
					{
						oOldTempRow = null;
						oNewTempRow = null;
						if( oOldPartRow["GENO_KEY"].ToString() != string.Empty )
						{
							oOldTempRow =oDsTemp.Tables["PART_GENEALOGY"].Rows.Find(oOldPartRow["GENO_KEY"].ToString());
						}
						if ( oNewPartRow["GENO_KEY"].ToString() != string.Empty )
						{
							oNewTempRow =oDsTemp.Tables["PART_GENEALOGY"].Rows.Find(oNewPartRow["GENO_KEY"].ToString());
						}
						if( oOldTempRow!=null && oNewTempRow!=null )
						{
							sChanges = sChanges+ " Genealogy changed (" + oOldTempRow["GENEALOGY_STRING"].ToString()+ " -->" + oNewTempRow["GENEALOGY_STRING"].ToString() + ") ";
						}
					}	
					
					if ( oNewPartRow["REV_SERIES_ID"].ToString() != oOldPartRow["REV_SERIES_ID"].ToString() )
					{
						oOldTempRow = null;
						oNewTempRow = null;
						if( oOldPartRow["REV_SERIES_ID"].ToString() != string.Empty )
						{
							oOldTempRow =oDsTemp.Tables["REV_SERIES_HDR_MST"].Rows.Find(oOldPartRow["REV_SERIES_ID"].ToString());
						}
						if ( oNewPartRow["REV_SERIES_ID"].ToString() != string.Empty )
						{
							oNewTempRow =oDsTemp.Tables["REV_SERIES_HDR_MST"].Rows.Find(oNewPartRow["REV_SERIES_ID"].ToString());
						}
						if( oOldTempRow!=null && oNewTempRow!=null )
						{
							sChanges = sChanges+ " Revision series changed (" + oOldTempRow["REV_SERIES"].ToString()+ " -->" + oNewTempRow["REV_SERIES"].ToString() + ") ";
						}
					}	
					if( oNewPartRow["UOM_CODE"].ToString() != oOldPartRow["UOM_CODE"].ToString())
					{
						oOldTempRow = null;
						oNewTempRow = null;
						if( oOldPartRow["UOM_CODE"].ToString() != string.Empty )
						{
							oOldTempRow =oDsTemp.Tables["UOM_MSTR"].Rows.Find(oOldPartRow["UOM_CODE"].ToString());
						}
						if( oNewPartRow["UOM_CODE"].ToString() != string.Empty )
						{
							oNewTempRow =oDsTemp.Tables["UOM_MSTR"].Rows.Find(oNewPartRow["UOM_CODE"].ToString());
						}
						if( oOldTempRow!=null && oNewTempRow!=null )
						{
							sChanges = sChanges+ "  UOM changed (" + oOldTempRow["UOM"].ToString()+ " -->" + oNewTempRow["UOM"].ToString() + ") ";
						}
					}
					// Source, part type, workflow team and shape use the fuller rule: both found
					// gives changed, only the old found gives Deleted, and only the new found
					// gives added. An id that is set but absent from its lookup table counts as
					// not found.
					if( oNewPartRow["SOURCE_ID"].ToString() != oOldPartRow["SOURCE_ID"].ToString())
					{
						oOldTempRow = null;
						oNewTempRow = null;
						if( oOldPartRow["SOURCE_ID"].ToString() != string.Empty )
						{
							oOldTempRow =oDsTemp.Tables["SOURCE_MASTER"].Rows.Find(oOldPartRow["SOURCE_ID"].ToString());
						}
						if( oNewPartRow["SOURCE_ID"].ToString() != string.Empty )
						{
							oNewTempRow =oDsTemp.Tables["SOURCE_MASTER"].Rows.Find(oNewPartRow["SOURCE_ID"].ToString());
						}
						if( oOldTempRow!=null && oNewTempRow!=null )
						{
							sChanges = sChanges+ " Source changed (" + oOldTempRow["SOURCE_NAME"].ToString()+ " -->" + oNewTempRow["SOURCE_NAME"].ToString() + ") ";
						}
						else if( oOldTempRow!=null && oNewTempRow==null )
						{  
							sChanges = sChanges+ " Source Deleted";
						}
						else if( oNewTempRow != null )
						{
							sChanges = sChanges+ "  Source added (" + oNewTempRow["SOURCE_NAME"].ToString() + ") ";
						}
					}
					if( oNewPartRow["PART_TYPE_ID"].ToString() != oOldPartRow["PART_TYPE_ID"].ToString())
					{
						oOldTempRow = null;
						oNewTempRow = null;
						if( oOldPartRow["PART_TYPE_ID"].ToString() != string.Empty )
						{
							oOldTempRow =oDsTemp.Tables["PART_TYPE_MASTER"].Rows.Find(oOldPartRow["PART_TYPE_ID"].ToString());
						}
						if( oNewPartRow["PART_TYPE_ID"].ToString() != string.Empty )
						{
							oNewTempRow =oDsTemp.Tables["PART_TYPE_MASTER"].Rows.Find(oNewPartRow["PART_TYPE_ID"].ToString());
						}
						if( oOldTempRow!=null && oNewTempRow!=null )
						{
							sChanges = sChanges+ " Part type changed (" + oOldTempRow["PART_TYPE_CODE"].ToString()+ " -->" + oNewTempRow["PART_TYPE_CODE"].ToString() + ") ";
						}
						else if( oOldTempRow!=null && oNewTempRow==null )
						{  
							sChanges = sChanges+ " Part type Deleted";
						}
						else if( oNewTempRow != null )
						{
							sChanges = sChanges+ " Part type added (" + oNewTempRow["PART_TYPE_CODE"].ToString() + ") ";
						}
					}
					// Flag columns are reported only when the new value is exactly "1" or "0"; any
					// other new text, including empty, adds nothing to sChanges.
					if ( oNewPartRow["IS_DESIGN_DRIVEN"].ToString() != oOldPartRow["IS_DESIGN_DRIVEN"].ToString() )
					{
						if ( oNewPartRow["IS_DESIGN_DRIVEN"].ToString() == "1" )
							sChanges = sChanges+ " Part changed as  design driven .";
						else if ( oNewPartRow["IS_DESIGN_DRIVEN"].ToString() == "0" )
							sChanges = sChanges+ " Part changed as  non design driven.";
					}

					if ( oNewPartRow["IS_CONFIGURABLE"].ToString() != oOldPartRow["IS_CONFIGURABLE"].ToString() )
					{
						if ( oNewPartRow["IS_CONFIGURABLE"].ToString() == "1" )
							sChanges = sChanges+ "  Part changed as  configurable. ";
						else if ( oNewPartRow["IS_CONFIGURABLE"].ToString() == "0" )
							sChanges = sChanges+ "  Part changed as  non configurable.";
					}
					
					if ( oNewPartRow["IS_APPROVAL_REQD"].ToString() != oOldPartRow["IS_APPROVAL_REQD"].ToString() )
					{
						if ( oNewPartRow["IS_APPROVAL_REQD"].ToString() == "1" )
							sChanges = sChanges+ "  Part changed as  approval required.";
						else if ( oNewPartRow["IS_APPROVAL_REQD"].ToString() == "0" )
							sChanges = sChanges+ "  Part changed as  non approval required.";
					}

					if ( oNewPartRow["IS_CIR_REF_REQD"].ToString() != oOldPartRow["IS_CIR_REF_REQD"].ToString() )
					{
						if ( oNewPartRow["IS_CIR_REF_REQD"].ToString() == "1" )
							sChanges = sChanges+ "  Part changed as  circuit reference required ";
						else if ( oNewPartRow["IS_CIR_REF_REQD"].ToString() == "0" )
							sChanges = sChanges+ "  Part changed as  non circuit reference required";
					}
					if ( oNewPartRow["IS_ASSEMBLY"].ToString() != oOldPartRow["IS_ASSEMBLY"].ToString() )
					{
						if ( oNewPartRow["IS_ASSEMBLY"].ToString() == "1" )
							sChanges = sChanges+ "  Part changed as  assembly ";
						else if ( oNewPartRow["IS_ASSEMBLY"].ToString() == "0" )
							sChanges = sChanges+ "  Part changed as  non assembly";
					}
						
					if ( oNewPartRow["IS_WF_REQD"].ToString() != oOldPartRow["IS_WF_REQD"].ToString() )
					{
						if ( oNewPartRow["IS_WF_REQD"].ToString() == "1" )
							sChanges = sChanges+ " Part changed as  workflow required ";
						else if ( oNewPartRow["IS_WF_REQD"].ToString() == "0" )
							sChanges = sChanges+ " Part changed as  non workflow required";
					}
					if( oNewPartRow["WORK_FLOW_TEAM_ID"].ToString() != oOldPartRow["WORK_FLOW_TEAM_ID"].ToString())
					{
						oOldTempRow = null;
						oNewTempRow = null;
						if( oOldPartRow["WORK_FLOW_TEAM_ID"].ToString() != string.Empty )
						{
							oOldTempRow =oDsTemp.Tables["WF_TEAM_MST"].Rows.Find(oOldPartRow["WORK_FLOW_TEAM_ID"].ToString());
						}
						if( oNewPartRow["WORK_FLOW_TEAM_ID"].ToString() != string.Empty )
						{
							oNewTempRow =oDsTemp.Tables["WF_TEAM_MST"].Rows.Find(oNewPartRow["WORK_FLOW_TEAM_ID"].ToString());
						}
						if( oOldTempRow!=null && oNewTempRow!=null )
						{
							sChanges = sChanges+ " Workflow team changed (" + oOldTempRow["WF_TEAM_NAME"].ToString()+ " -->" + oNewTempRow["WF_TEAM_NAME"].ToString() + ") ";
						}
						else if( oOldTempRow!=null && oNewTempRow==null )
						{  
							sChanges = sChanges+ "  Workflow team Deleted";
						}
						else if( oNewTempRow != null )
						{
							sChanges = sChanges+ " Workflow team added (" + oNewTempRow["WF_TEAM_NAME"].ToString() + ") ";
						}
					}
					
					// Both numbers come from the new row: the message pairs its OLD_PART_NO with
					// its PART_NO, and nothing is written when the new OLD_PART_NO is empty.
					if( oNewPartRow["OLD_PART_NO"].ToString() != oOldPartRow["OLD_PART_NO"].ToString() )
					{
						if( oNewPartRow["OLD_PART_NO"].ToString() != string.Empty )
						{
							sChanges = sChanges+ "  Part No Changed (" + oNewPartRow["OLD_PART_NO"].ToString()+ " -->" + oNewPartRow["PART_NO"].ToString() + ") ";
						}
					}
					if( oNewPartRow["END_OF_LIFE"].ToString() != oOldPartRow["END_OF_LIFE"].ToString() )
					{
						if ( oNewPartRow["END_OF_LIFE"].ToString() !=string.Empty && oOldPartRow["END_OF_LIFE"].ToString() !=string.Empty  )
						{
							sChanges = sChanges+ " End of life changed (" + oOldPartRow["END_OF_LIFE"].ToString()+ " -->" + oNewPartRow["END_OF_LIFE"].ToString() + ") ";
						}
						else if ( oOldPartRow["END_OF_LIFE"].ToString()!=string.Empty && oNewPartRow["END_OF_LIFE"].ToString() == string.Empty )
						{
							sChanges = sChanges+ "  End of life  Deleted";
						}
						else if( oNewPartRow["END_OF_LIFE"].ToString() != string.Empty )
						{
							sChanges = sChanges+ " New end  of life  added (" + oNewPartRow["END_OF_LIFE"].ToString() + ") ";
						}
					}
					if( oNewPartRow["CLBTR_PART_NO"].ToString() != oOldPartRow["CLBTR_PART_NO"].ToString() )
					{
						if ( oNewPartRow["CLBTR_PART_NO"].ToString() !=string.Empty && oOldPartRow["CLBTR_PART_NO"].ToString() !=string.Empty  )
						{
							sChanges = sChanges+ " Collaborator part no changed (" + oOldPartRow["CLBTR_PART_NO"].ToString()+ " -->" + oNewPartRow["CLBTR_PART_NO"].ToString() + ") ";
						}
						else if ( oOldPartRow["CLBTR_PART_NO"].ToString()!=string.Empty && oNewPartRow["CLBTR_PART_NO"].ToString() == string.Empty )
						{
							sChanges = sChanges+ " Collaborator part no  Deleted";
						}
						else if( oNewPartRow["CLBTR_PART_NO"].ToString() != string.Empty )
						{
							sChanges = sChanges+ " Collaborator part no  added(" + oNewPartRow["CLBTR_PART_NO"].ToString() + ") ";
						}
					}
					if( oNewPartRow["MANUFACTURER_PART_NO"].ToString() != oOldPartRow["MANUFACTURER_PART_NO"].ToString() )
					{
						if ( oNewPartRow["MANUFACTURER_PART_NO"].ToString() !=string.Empty && oOldPartRow["MANUFACTURER_PART_NO"].ToString() !=string.Empty  )
						{
							sChanges = sChanges+ " Manufacturer part no changed (" + oOldPartRow["MANUFACTURER_PART_NO"].ToString()+ " -->" + oNewPartRow["MANUFACTURER_PART_NO"].ToString() + ") ";
						}
						else if ( oOldPartRow["MANUFACTURER_PART_NO"].ToString()!=string.Empty && oNewPartRow["MANUFACTURER_PART_NO"].ToString() == string.Empty )
						{
							sChanges = sChanges+ " Manufacturer part no  Deleted";
						}
						else if( oNewPartRow["MANUFACTURER_PART_NO"].ToString() != string.Empty )
						{
							sChanges = sChanges+ " Manufacturer part no  added(" + oNewPartRow["MANUFACTURER_PART_NO"].ToString() + ") ";
						}
					}

					if( oNewPartRow["COST"].ToString() != oOldPartRow["COST"].ToString() )
					{
						if ( oNewPartRow["COST"].ToString() !=string.Empty && oOldPartRow["COST"].ToString() !=string.Empty  )
						{
							sChanges = sChanges+ "  Cost changed (" + oOldPartRow["COST"].ToString()+ " -->" + oNewPartRow["COST"].ToString() + ") ";
						}
						else if ( oOldPartRow["COST"].ToString()!=string.Empty && oNewPartRow["COST"].ToString() == string.Empty )
						{
							sChanges = sChanges+ "  Cost  Deleted";
						}
						else if( oNewPartRow["COST"].ToString() != string.Empty )
						{
							sChanges = sChanges+ " Cost  added (" + oNewPartRow["COST"].ToString() + ") ";
						}
					}
					// Only the presence of an image is reported; the id itself never goes into the
					// text.
					if( oNewPartRow["IMAGE_ID"].ToString() != oOldPartRow["IMAGE_ID"].ToString() )
					{
						if ( oNewPartRow["IMAGE_ID"].ToString() !=string.Empty && oOldPartRow["IMAGE_ID"].ToString() !=string.Empty  )
						{
							sChanges = sChanges+ " Image  changed ";
						}
						else if ( oOldPartRow["IMAGE_ID"].ToString()!=string.Empty && oNewPartRow["IMAGE_ID"].ToString() == string.Empty )
						{
							sChanges = sChanges+ " Image  Deleted";
						}
						else if( oNewPartRow["IMAGE_ID"].ToString() != string.Empty )
						{
							sChanges = sChanges+ " Image  added ";
						}
					}
					if( oNewPartRow["SHAPE_ID"].ToString() != oOldPartRow["SHAPE_ID"].ToString())
					{
						oOldTempRow = null;
						oNewTempRow = null;
						if( oOldPartRow["SHAPE_ID"].ToString() != string.Empty )
						{
							oOldTempRow =oDsTemp.Tables["SHAPE_MASTER"].Rows.Find(oOldPartRow["SHAPE_ID"].ToString());
						}
						if( oNewPartRow["SHAPE_ID"].ToString() != string.Empty )
						{
							oNewTempRow =oDsTemp.Tables["SHAPE_MASTER"].Rows.Find(oNewPartRow["SHAPE_ID"].ToString());
						}
						if( oOldTempRow!=null && oNewTempRow!=null )
						{
							sChanges = sChanges+ " Shape changed (" + oOldTempRow["SHAPE_CODE"].ToString()+ " -->" + oNewTempRow["SHAPE_CODE"].ToString() + ") ";
						}
						else if( oOldTempRow!=null && oNewTempRow==null )
						{  
							sChanges = sChanges+ " Shape Deleted";
						}
						else if( oNewTempRow != null )
						{
							sChanges = sChanges+ " Shape added (" + oNewTempRow["SHAPE_CODE"].ToString() + ") ";
						}
					}
					// The nine dimension columns are checked in three groups chained with else-if,
					// so at most one "Shape details changed" is appended however many dimensions
					// differ.
					if( oNewPartRow["DIM_VALUE_1"].ToString() != oOldPartRow["DIM_VALUE_1"].ToString() || oNewPartRow["DIM_VALUE_2"].ToString() != oOldPartRow["DIM_VALUE_2"].ToString() || oNewPartRow["DIM_VALUE_3"].ToString() != oOldPartRow["DIM_VALUE_3"].ToString()) 
					{
						sChanges = sChanges+ "  Shape details changed ";
					}
					else if ( oNewPartRow["DIM_VALUE_4"].ToString() != oOldPartRow["DIM_VALUE_4"].ToString() || oNewPartRow["DIM_VALUE_5"].ToString() != oOldPartRow["DIM_VALUE_5"].ToString() || oNewPartRow["DIM_VALUE_6"].ToString() != oOldPartRow["DIM_VALUE_6"].ToString() )
					{
						sChanges = sChanges+ " Shape details changed ";
					}
					else if ( oNewPartRow["DIM_VALUE_7"].ToString() != oOldPartRow["DIM_VALUE_7"].ToString() || oNewPartRow["DIM_VALUE_8"].ToString() != oOldPartRow["DIM_VALUE_8"].ToString() || oNewPartRow["DIM_VALUE_9"].ToString() != oOldPartRow["DIM_VALUE_9"].ToString()  )
					{
						sChanges = sChanges+ " Shape details changed ";
					}
				// Compared only when both rows' tables carry this column, so DataSets without it
				// skip the check instead of throwing.
				if(oNewPartRow.Table.Columns.Contains("IS_ASSEMBLY_DRIVEN") && oOldPartRow.Table.Columns.Contains("IS_ASSEMBLY_DRIVEN"))
				{
					if(oNewPartRow["IS_ASSEMBLY_DRIVEN"].ToString() != oOldPartRow["IS_ASSEMBLY_DRIVEN"].ToString())
					{
						if ( oNewPartRow["IS_ASSEMBLY_DRIVEN"].ToString() == "1" )
							sChanges = sChanges+ "  Part changed as  assembly driven. ";
						else if ( oNewPartRow["IS_ASSEMBLY_DRIVEN"].ToString() == "0" )
							sChanges = sChanges+ "  Part changed as  non assembly driven.";
					}
				}
			}

			DataRow [] oDtRow = new DataRow[1];

			// Vendors are compared in two passes keyed on VENDOR_CODE. Old vendors are looked up
			// in the new table to find edits and removals, then new vendors are looked up in the
			// old table to find additions. Both DataSets need a PART_VENDORS table; otherwise the
			// indexer returns null, the loop throws, and the method returns Error.
			if (oDsOld != null && oDsOld.Tables.Count > 0)
			{
				foreach (DataRow odtRow in oDsOld.Tables["PART_VENDORS"].Rows)
				{
					// The code goes through CAccessGateway.CompileSQL before it is placed inside
					// the quoted filter expression; only the first matching row is used.
					oDtRow = oDsNew.Tables["PART_VENDORS"].Select("VENDOR_CODE = '" + CAccessGateway.CompileSQL(odtRow["VENDOR_CODE"].ToString()) + "'");
					if (oDtRow.Length > 0)
					{
						// Remarks and priority are compared after ToUpper, so a change in letter
						// case alone is not reported, while the message shows the texts as stored.
						if (!oDtRow[0]["VENDOR_REMARKS"].ToString().ToUpper().Equals(odtRow["VENDOR_REMARKS"].ToString().ToUpper()))
						{
							sChanges = sChanges + " Vendor Remarks changed (" + odtRow["VENDOR_REMARKS"].ToString()+ " -->" + oDtRow[0]["VENDOR_REMARKS"].ToString() + ") ";
						}
						if (!oDtRow[0]["PRIORITY"].ToString().ToUpper().Equals(odtRow["PRIORITY"].ToString().ToUpper()))
						{
							sChanges = sChanges + " Priority changed (" + odtRow["PRIORITY"].ToString() + " -->" + oDtRow[0]["PRIORITY"].ToString() + ") ";
						}
					}
					else
					{
						// Vendor messages show VENDOR_NAME, not the code used for matching.
						sChanges = sChanges + " Vendor deleted (" +  odtRow["VENDOR_NAME"].ToString() + ")";
					}
				}
				foreach (DataRow odtRow in oDsNew.Tables["PART_VENDORS"].Rows)
				{
					oDtRow = oDsOld.Tables["PART_VENDORS"].Select("VENDOR_CODE = '" + CAccessGateway.CompileSQL(odtRow["VENDOR_CODE"].ToString()) + "'");
					if (oDtRow.Length == 0)
					{
						sChanges = sChanges + " Vendor Added (" + odtRow["VENDOR_NAME"].ToString() + ")";
					}
				}
			}


				eRet = CEnum.ReturnCodes.Success;
			}
			catch(Exception)
			{
				return CEnum.ReturnCodes.Error;
			}
			finally
			{}
			return eRet;
		}

		/// <summary>
		/// Loads three result sets into oDsTemp: default part properties for a genealogy key, the
		/// saved properties of one part, and the CONFIG_PART rows. A negative iPartGenKey becomes 2
		/// before the query is built, so -1 and 2 give the same defaults. On a gateway Error the
		/// text goes to sMsg and Error is returned.
		/// </summary>
		public CEnum.ReturnCodes GetDefaultPropAndSettings ( int iPartId, int iPartGenKey, ref DataSet  oDsTemp,ref string sMsg)
		{
			string sErr=string.Empty;
			string[] sSql = new string[3];
			CEnum.ReturnCodes eRet = CEnum.ReturnCodes.Error;
			CEnum.ReturnCodes eGetData = CEnum.ReturnCodes.Error;
			
			try
			{	
				if ( iPartGenKey < 0 )
				   iPartGenKey = 2;

				// Defaults come from DP_LEVEL_PART with left joins, so a missing team, revision
				// series, UOM or part type leaves those columns null instead of dropping the row.
				// The revision detail join takes only the series entry with INTERNAL_REV_NO = 0.
				sSql[ 0 ] = "*, SELECT DP_LEVEL_PART.GENO_KEY, DP_LEVEL_PART.REVISION_SERIES_ID as REV_SERIES_ID,REV_SERIES_DTL_MSTR.EXTERNAL_REV_NO, REV_SERIES_HDR_MST.DESCR, DP_LEVEL_PART.IS_DESIGN_DRIVEN, DP_LEVEL_PART.IS_ASSEMBLY_DRIVEN,DP_LEVEL_PART.WORK_FLOW_TEAM_ID, WF_TEAM_MST.WF_TEAM_NAME, DP_LEVEL_PART.IS_CONFIGURABLE,  DP_LEVEL_PART.IS_APPROVAL_REQD, DP_LEVEL_PART.UOM_CODE,UOM_MSTR.UOM, DP_LEVEL_PART.IS_CIR_REF_REQD,PART_TYPE_MASTER.IS_ASSEMBLY,DP_LEVEL_PART.PART_LENGTH,DP_LEVEL_PART.IS_WF_REQD,PART_TYPE_MASTER.PART_TYPE_ID,PART_TYPE_MASTER.PART_TYPE_CODE,  DP_LEVEL_PART.PART_NUM_TMPL_ID,DP_LEVEL_PART.CAN_CHANGE_NUM_LOGIC,DP_LEVEL_PART.PART_DESC,DP_LEVEL_PART.PART_LONG_DESC FROM DP_LEVEL_PART LEFT OUTER JOIN WF_TEAM_MST ON DP_LEVEL_PART.WORK_FLOW_TEAM_ID = WF_TEAM_MST.WF_TEAM_ID LEFT OUTER JOIN REV_SERIES_HDR_MST ON DP_LEVEL_PART.REVISION_SERIES_ID = REV_SERIES_HDR_MST.REV_SERIES_ID LEFT OUTER JOIN REV_SERIES_DTL_MSTR ON DP_LEVEL_PART.REVISION_SERIES_ID = REV_SERIES_DTL_MSTR.REV_SERIES_ID AND REV_SERIES_DTL_MSTR.INTERNAL_REV_NO = 0 LEFT OUTER JOIN UOM_MSTR ON DP_LEVEL_PART.UOM_CODE=UOM_MSTR.UOM_CODE LEFT OUTER JOIN PART_TYPE_MASTER ON DP_LEVEL_PART.PART_TYPE_ID=PART_TYPE_MASTER.PART_TYPE_ID WHERE DP_LEVEL_PART.GENO_KEY = " + iPartGenKey ;
				// Reads the current values of the same settings from PART_MASTER for iPartId, with
				// the same left joins for display text.
				sSql[ 1 ] = "*, SELECT  PART_MASTER.REV_SERIES_ID  , REV_SERIES_HDR_MST.DESCR, PART_MASTER.IS_DESIGN_DRIVEN,PART_MASTER.PART_DESC,PART_MASTER.PART_LONG_DESC, PART_MASTER.WORK_FLOW_TEAM_ID, WF_TEAM_MST.WF_TEAM_NAME, PART_MASTER.IS_CONFIGURABLE,  PART_MASTER.IS_APPROVAL_REQD, PART_MASTER.UOM_CODE,UOM_MSTR.UOM, PART_MASTER.IS_CIR_REF_REQD,PART_MASTER.IS_ASSEMBLY,PART_MASTER.IS_ASSEMBLY_DRIVEN,PART_MASTER.IS_WF_REQD,PART_MASTER.IS_WF_REQD,PART_TYPE_MASTER.PART_TYPE_ID,PART_TYPE_MASTER.PART_TYPE_CODE  FROM PART_MASTER LEFT OUTER JOIN WF_TEAM_MST ON PART_MASTER.WORK_FLOW_TEAM_ID = WF_TEAM_MST.WF_TEAM_ID LEFT OUTER JOIN REV_SERIES_HDR_MST ON PART_MASTER.REV_SERIES_ID = REV_SERIES_HDR_MST.REV_SERIES_ID LEFT OUTER JOIN UOM_MSTR ON PART_MASTER.UOM_CODE=UOM_MSTR.UOM_CODE LEFT OUTER JOIN PART_TYPE_MASTER ON PART_MASTER.PART_TYPE_ID=PART_TYPE_MASTER.PART_TYPE_ID WHERE PART_MASTER.PART_ID = " + iPartId ;
				// Not filtered by part: every CONFIG_PART row is returned with its revision series
				// description.
				sSql[ 2 ] = "*, Select C.*,R.DESCR From CONFIG_PART C left outer join REV_SERIES_HDR_MST R on c.REV_SERIES_ID=r.REV_SERIES_ID";						
				eGetData = CAccessGateway.GetData(sSql,  ref oDsTemp , ref sErr);

				// Only an Error result stops here; any other code from GetData is treated as
				// success.
				if( eGetData == CEnum.ReturnCodes.Error )
				{																		
					throw(new Exception(sErr));
				}

				eRet = CEnum.ReturnCodes.Success;

				// Tables are renamed by position, so the order of sSql decides which result each
				// name points to.
				oDsTemp.Tables[0].TableName="DefProperties";
				oDsTemp.Tables[1].TableName="SavedProperties";
				oDsTemp.Tables[2].TableName="ControllSettings";
			}
			catch (Exception e)
			{
				sMsg = e.Message;
			}
			finally	
			{
				sSql = null;
				sErr=null;
			}
				return eRet;
		}
		
		/// <summary>
		/// Fills oDs with three tables for iPartId: plants the part is assigned to, plants it is
		/// not assigned to, and the part's PART_PLANT row for the current server. Both plant lists
		/// carry the part number and a SELECTED column fixed at 0. Gateway failures go to
		/// PartPlantDetailErr with an Error return.
		/// </summary>
		public CEnum.ReturnCodes GetPartPlantDetails(int iPartId, ref   DataSet oDs, ref string PartPlantDetailErr)
		{
			CEnum.ReturnCodes eRet = CEnum.ReturnCodes.Error;
			CEnum.ReturnCodes eDataReturn = CEnum.ReturnCodes.Error;
			string[] ssQry = new string[1];
			string[] ssSQL = new string[3];
			string[] ssRQs = new string[1];

			try
			{
					ssSQL[0] =" *,SELECT distinct SM.SERVER_ID as PLANT_ID,SM.SERVER_DESC as PLANT_DESC," +
						"(select PART_NO from Part_Master where PART_ID= " + iPartId + " )as PART_NO,0 as SELECTED " +
						" FROM PART_PLANT PP,SERVER_MST SM where PP.PLANT_ID=SM.SERVER_ID and   PP.PART_ID=" + iPartId ;
					// NOT IN over the part's PART_PLANT rows gives every server not yet linked to
					// the part; a part with no plant rows gets every server here.
					ssSQL[1] =" SELECT distinct SM.SERVER_ID  as PLANT_ID,SM.SERVER_DESC as PLANT_DESC,"+
						"(select PART_NO from Part_Master where PART_ID= " + iPartId + " ) as PART_NO,0 as SELECTED " + 
						" FROM SERVER_MST SM where  SM.SERVER_ID not in " +
						"( SELECT PP.PLANT_ID FROM PART_PLANT PP where PP.PART_ID=" + iPartId + ") ";
					// CAccessGateway.miServerId picks the plant the code runs against; this table
					// is empty when the part is not assigned to that plant.
					ssSQL[2]=" SELECT PP.* FROM PART_PLANT PP where PP.PART_ID=" + iPartId +" and PP.PLANT_ID = "   + CAccessGateway.miServerId;
				
					// The three statements travel as one batch in a single array element, joined
					// by semicolons, and come back as three tables in this order.
					ssQry[0] = ssSQL[0]+" ; "+ ssSQL[1]+" ; "+ ssSQL[2];
					eDataReturn = CAccessGateway.GetData(ssQry,  ref oDs, ref sErr);			
			
				if( eDataReturn == CEnum.ReturnCodes.Error )
				{	
					throw(new Exception(sErr));
				}
				eRet = CEnum.ReturnCodes.Success;
			}
			catch (Exception e)
			{
				
				PartPlantDetailErr = e.Message;
			}
			finally	
			{
				ssQry = null;
				ssSQL = null;
				ssRQs = null;
			}
			return eRet;
		}

		/// <summary>
		/// Lists the documents linked to the part along with the part's revision numbers. LR is
		/// "Link" when LINK_TYPE is 0 and "Refer" for any other value.
		/// </summary>
		public CEnum.ReturnCodes GetPartDocDetails(int iPartId, ref   DataSet oDs, ref string GetPartDocDetailsErr)
		{
			CEnum.ReturnCodes eRet = CEnum.ReturnCodes.Error;
			CEnum.ReturnCodes eDataReturn = CEnum.ReturnCodes.Error;
			string[] ssQry = new string[1];
			string[] ssRQs = new string[1];

			try
			{
				// PART_DOCUMENTS links the part to DOC_INFO rows. The major revision comes from
				// the series detail whose internal number equals PM.INT_REV_NO, and the minor
				// revision from a subquery matching PM.INT_VER_NO. The joins in the WHERE clause
				// are inner, so a document is dropped when no matching revision detail row exists.
				ssQry[0]="*, SELECT distinct  PD.PART_ID,DI.*,RSDM.EXTERNAL_REV_NO,"
				+" ( select D.EXTERNAL_REV_NO_MINOR  from REV_SERIES_DTL_MSTR D where D.REV_SERIES_ID=PM.REV_SERIES_ID and D.INTERNAL_REV_NO=PM.INT_VER_NO )as EXTERNAL_REV_NO_MINOR,  (select case PD.LINK_TYPE when 0 then 'Link' else 'Refer' end)" +
				" as LR    FROM  PART_DOCUMENTS PD,DOC_INFO  DI,REV_SERIES_DTL_MSTR RSDM,PART_MASTER PM"+
				" where PD.PART_ID="+iPartId+" and PD.IDOC_ID=DI.IDOC_ID  and PD.PART_ID=PM.PART_ID and RSDM.REV_SERIES_ID=PM.REV_SERIES_ID"+
				" and RSDM.INTERNAL_REV_NO=PM.INT_REV_NO";

				// Only an Error result from the gateway is treated as failure; the message then
				// goes to GetPartDocDetailsErr.
				eDataReturn = CAccessGateway.GetData(ssQry,  ref oDs, ref sErr);			
			
				if( eDataReturn == CEnum.ReturnCodes.Error )
				{	
					throw(new Exception(sErr));
				}
				eRet = CEnum.ReturnCodes.Success;
			}
			catch (Exception e)
			{
				
				GetPartDocDetailsErr = e.Message;
			}
			finally	
			{
				ssQry = null;
				ssRQs = null;
			}
			return eRet;
		}


		/// <summary>
		/// Removes the link between a part and one plant, and refuses when that plant is the part's
		/// own SRV_ID. Every path writes its outcome text to DeletePartFromPlantMsg; the return is
		/// Success only when the delete reports Success.
		/// </summary>
		public CEnum.ReturnCodes DeletePartFromPlant(int iPartId,int iPlantId,ref string DeletePartFromPlantMsg)
		{
			CEnum.ReturnCodes eRet = CEnum.ReturnCodes.Error;
			CEnum.ReturnCodes eDataReturn = CEnum.ReturnCodes.Error;
			string[] ssQry = new string[2];
			string sSrvId="0";
			string[] ssRs = new string[2];

			try
			{
				// sFilterQuery and sErr are class members used by the other methods too, so this
				// call overwrites their earlier contents.
				sFilterQuery = "PART_ID= " + iPartId;
				eDataReturn = CAccessGateway.GetFieldValue("SRV_ID","PART_MASTER", sFilterQuery, ref sSrvId, ref sErr);

				if (eDataReturn == CEnum.ReturnCodes.Error)
				{
					throw(new Exception(sErr));
				}
				// sSrvId starts as "0"; a value that is not a number makes Convert.ToInt32 throw,
				// and that message is returned. Example: a part with SRV_ID 3 and iPlantId 3 is
				// refused, and Error is returned with the refusal text.
				if(Convert.ToInt32(sSrvId) == iPlantId)
				{
					DeletePartFromPlantMsg=" Cannot Remove, Its the same plant where it created.";
					return eRet;
				}

					// Deletes only the one PART_PLANT row for this part and plant; the PART_MASTER
					// row is not touched.
					ssQry[0]=" Delete  FROM PART_PLANT  where  PART_ID  =" + iPartId + " and  PLANT_ID= " + iPlantId;
			
				eDataReturn = CAccessGateway.ExecuteSQL(ssQry, ref ssRs, ref sErr);
				
				if( eDataReturn == CEnum.ReturnCodes.Error )
				{
					throw(new Exception(sErr));
				}
				// A result that is neither Error nor Success leaves eRet at Error and sets the
				// failure message.
				if(eDataReturn == CEnum.ReturnCodes.Success)
			{
				eRet = CEnum.ReturnCodes.Success;
				DeletePartFromPlantMsg=" Part Removed From Plant Successfully.   ";
			}
			else
			{
				DeletePartFromPlantMsg="  Failed to Remove Part From Plant. ";
			}
			}
			catch (Exception e)
			{				
				DeletePartFromPlantMsg =e.Message;
			}
			finally	
			{
				ssQry = null;
				ssRs = null;
			}
			return eRet;
		}

		#endregion functions
	}
}
