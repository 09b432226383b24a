/*
 * Checks part records before they are saved or moved through their lifecycle, and loads the
 * revision-series rows for a part. The DataSet overload of Validate checks row 0 of the first
 * table for required fields. It resolves names such as UOM, shape, team, source and part type to
 * their IDs, writes those IDs back into that row, and rejects duplicate part numbers. The part-id
 * overload reads the part, its linked documents, the release configuration and any running
 * workflow routing in one batched query, then checks the requested action against the part status
 * and the flags it derived. Each method reports through a return code plus a ref message string,
 * catching exceptions and passing their messages out; queries go through CAccessGateway with
 * results read back by table index, one per query string.
 */
using System;
using System.Data;
using Shared;
using System.Data.SqlTypes;
using WMsg;
using System.Globalization;
namespace WBizLogics
{
	public partial class CPartMaster
	{
		#region Private Vars

		/// <summary>
		/// Error text shared with helper calls. Validate passes it by ref to GetPartStatus and
		/// CAccessGateway and rethrows it as an exception message. GetRevisionSeriesDetailsForPart
		/// has a parameter of the same name, which hides this field inside that method.
		/// </summary>
		private string sErr;
		private int iRet;
		private string[] ssql;
		/// <summary>
		/// Flags filled by the part-id Validate from its batched query and read by its RELEASE
		/// rules. That method sets them only to true, except IsAppReq, which it sets either way,
		/// and it never clears them first, so on a reused instance a flag can keep a value from an
		/// earlier call.
		/// </summary>
		private bool IsAppReq,IsDesignDriven,IsAssemblyDriven,PartRelOnDocRelOnly,HasDocs,HasLinkedDocs,IsAllLinkedDocsReleased;
        private bool ReleaseOnApproval;

		#endregion

        /// <summary>
        /// Loads the description and the external and internal revision numbers of series
        /// iRevSeriesId by joining the series header to its detail rows. Returns 1 when at least
        /// one row came back, otherwise -1 with sErr set from message M_6795; an exception also
        /// gives -1 with its message. For example, a series with three detail rows fills table 0
        /// with three rows and returns 1.
        /// </summary>
        public int GetRevisionSeriesDetailsForPart(int iRevSeriesId, ref DataSet oDsRevSeries, ref string sErr)
        {

            string[] SQL = new string[1];
            try
            {
                // The series id is concatenated into the SQL as an integer, and each result row
                // repeats the header description next to one detail record of the series.
                SQL[0] = "*,SELECT RHM.DESCR,RDM.EXTERNAL_REV_NO,RDM.INTERNAL_REV_NO FROM REV_SERIES_HDR_MST RHM INNER JOIN  REV_SERIES_DTL_MSTR RDM ON RHM.REV_SERIES_ID = RDM.REV_SERIES_ID WHERE RHM.REV_SERIES_ID=" + iRevSeriesId + "";
                   // The code returned by GetData is not checked; only the row count decides, so
                   // any query that yields no rows ends with sErr replaced by the M_6795 text.
                   CAccessGateway.GetData(SQL, ref oDsRevSeries, ref sErr);
                if (oDsRevSeries != null && oDsRevSeries.Tables.Count > 0 && oDsRevSeries.Tables[0].Rows.Count > 0)
                {
                    return 1;

                }
                else
                {
                    sErr = MsgManager.GetMessage("M_6795");
                    return -1;
                }
            }
            catch(Exception ex)
            {
                sErr = ex.Message;
                return -1;
            }

        }

        #region Part Validate
        /// <summary>
        /// Function to validate a Part
        /// </summary>
        public CEnum.ReturnCodes Validate(ref DataSet oDsPart, ref bool rIsValid, string rsAction, ref string ValidateMsg)
        {

            // RetCode stays Error through every failed rule and is returned with ValidateMsg set.
            // Only reaching the end sets rIsValid to true and RetCode to Success, and rIsValid is
            // never set to false, so on failure it keeps whatever the caller passed in. ReturnCode
            // holds each helper result and is checked only to turn an Error into an exception.
            CEnum.ReturnCodes RetCode = CEnum.ReturnCodes.Error;
            CEnum.ReturnCodes ReturnCode = CEnum.ReturnCodes.Error;
            
            try
            {
                    string[] SQL;
                    string sCreatedDate = string.Empty;
                    string sEffEndDate = string.Empty;
                    SQL = new string[1];

                    // A null DataSet, a DataSet with no tables, or an action other than ADD or
                    // EDIT skips every check and reaches the success lines. Only row 0 of table 0
                    // is ever read.
                    if (oDsPart != null)
                    {
                        if (oDsPart.Tables.Count > 0)
                        {
                            // Validate for Add and Edit
                            if (rsAction == "ADD" || rsAction == "EDIT")
                            {

                                // if action is EDIT then check the part status.
                                if (rsAction == "EDIT")
                                {

                                    // First verify that the part is in Work In Progress.
                                    int iPartId = System.Convert.ToInt32(oDsPart.Tables[0].Rows[0]["PART_ID"]);
                                    // WIP is only the starting value for the ref call. An Error
                                    // from GetPartStatus is thrown and caught below, so its sErr
                                    // text becomes ValidateMsg.
                                    Shared.Enumerators.Part_Status PartStatus = Shared.Enumerators.Part_Status.WIP;
                                    ReturnCode = GetPartStatus(iPartId, ref PartStatus, ref sErr);
                                    if (ReturnCode == CEnum.ReturnCodes.Error)
                                        throw new Exception(sErr);
                                    else if (PartStatus != Shared.Enumerators.Part_Status.WIP)
                                    {
                                        ValidateMsg = "Only Part in Work In Progress can be Edited.";
                                        return RetCode;
                                    }
                                }
                              
                                // Required-field checks run in a fixed order and stop at the first
                                // failure: part number, length, description, UOM, weight UOM, then
                                // part type code.
                                if (CAccessGateway.CompileSQL(oDsPart.Tables[0].Rows[0]["PART_NO"].ToString().Trim()) == string.Empty)
                                {
                                    ValidateMsg = "Please enter/generate Part Number.";
                                    return RetCode;
                                }
                                // A blank or "0" PART_LENGTH means no fixed length. Otherwise the
                                // untrimmed PART_NO must have exactly that many characters, so
                                // surrounding spaces count: with PART_LENGTH 8, a seven-character
                                // number fails with the length message. A non-numeric PART_LENGTH
                                // makes Convert.ToInt32 throw, and its message becomes
                                // ValidateMsg.
                                if (oDsPart.Tables[0].Rows[0]["PART_LENGTH"].ToString() != string.Empty)
                                {
                                    if (oDsPart.Tables[0].Rows[0]["PART_LENGTH"].ToString().Trim() != "0")
                                    {
                                        if (oDsPart.Tables[0].Rows[0]["PART_NO"].ToString().Length != Convert.ToInt32(oDsPart.Tables[0].Rows[0]["PART_LENGTH"].ToString()))
                                        {
                                            ValidateMsg = "Part Number length should be  " + oDsPart.Tables[0].Rows[0]["PART_LENGTH"].ToString() +"  for the selected Genealogy.";
                                            return RetCode;
                                        }
                                    }
                                }
                                if (CAccessGateway.CompileSQL(oDsPart.Tables[0].Rows[0]["PART_DESC"].ToString().Trim()) == string.Empty)
                                {
                                    ValidateMsg = "Please enter Part Description.";
                                    return RetCode;
                                }
                                if (CAccessGateway.CompileSQL(oDsPart.Tables[0].Rows[0]["UOM"].ToString().Trim()) == string.Empty)
                                {
                                    ValidateMsg = "Please enter UOM.";
                                    return RetCode;
                                }

                                // Weight UOM is demanded only when the table has both weight
                                // columns and UNIT_WEIGHT is not blank; a table without these
                                // columns skips the check.
                                if (oDsPart.Tables[0].Columns.Contains("UNIT_WEIGHT") && oDsPart.Tables[0].Columns.Contains("WEIGHT_UOM"))
                                {
                                    if(CAccessGateway.CompileSQL(oDsPart.Tables[0].Rows[0]["UNIT_WEIGHT"].ToString().Trim()) != string.Empty)
                                    {
                                        if (CAccessGateway.CompileSQL(oDsPart.Tables[0].Rows[0]["WEIGHT_UOM"].ToString().Trim()) == string.Empty)
                                        {
                                            ValidateMsg = "Please enter Weight UOM.";
                                            return RetCode;
                                        }
                                    }

                                }


                                if (CAccessGateway.CompileSQL(oDsPart.Tables[0].Rows[0]["PART_TYPE_CODE"].ToString().Trim()) == string.Empty)
                                {
                                    ValidateMsg = "Please enter Part Type Code.";
                                    return RetCode;
                                }


                            // A configurable part must use an assembly part type. The rule applies
                            // only when both IS_CONFIGURABLE and IS_ASSEMBLY are non-blank, so a
                            // blank IS_ASSEMBLY lets a configurable part through here.
                            if (oDsPart.Tables[0].Rows[0]["IS_CONFIGURABLE"].ToString() != string.Empty)
                            {
                                if (Convert.ToInt32(oDsPart.Tables[0].Rows[0]["IS_CONFIGURABLE"].ToString()) == (int)Enumerators.PartProperty.Configurable)
                                {
                                    if (oDsPart.Tables[0].Rows[0]["IS_ASSEMBLY"].ToString() != string.Empty)
                                    {
                                        if (Convert.ToInt32(oDsPart.Tables[0].Rows[0]["IS_ASSEMBLY"].ToString()) != (int)Enumerators.PartProperty.Assemble)
                                        {
                                            ValidateMsg = "Failed to create Part. Configurable part can only be created under assembly part type. " + '\n'
                                            + "Selected part type is not an assembly part type";
                                            return RetCode;
                                        }
                                    }
 
                                }
                            }

                                // With IS_WF_REQD "1" and no team given, a team is demanded only
                                // when no WF_RUN row exists for this part with object type PRT and
                                // the DataSet carries no table named ManualWorkFlow. On ADD no run
                                // is looked up, so only a ManualWorkFlow table can waive the team.
                                if (oDsPart.Tables[0].Rows[0]["IS_WF_REQD"].ToString() == "1")
                                {
                                     if (oDsPart.Tables[0].Rows[0]["WORK_FLOW_TEAM_CODE"].ToString().Equals(string.Empty))
                                     {
                                         bool bIswfRun = false;
                                         int iStatus = (int)Enumerators.RunStatus.Running;
                                         DataSet dsWF = new DataSet();
                                         if (rsAction == "EDIT" && !oDsPart.Tables[0].Rows[0]["PART_ID"].ToString().Equals(string.Empty)) // check if workflow is associated with the part.
                                         {
                                             SQL[0] = "*,select RUN_ID,STATUS from WF_RUN WHERE OBJECT_ID = " + Convert.ToInt32(oDsPart.Tables[0].Rows[0]["PART_ID"]) + " and OBJECT_TYPE = 'PRT'";

                                             // The return code of this query is not checked; only
                                             // whether rows came back decides. Any existing run,
                                             // whatever its STATUS, counts as an associated
                                             // workflow and waives the team requirement.
                                             ReturnCode = CAccessGateway.GetData(SQL, ref dsWF, ref sErr);
                                             // if a run exists mark bIswfRun = true.
                                             if (dsWF != null && dsWF.Tables.Count != 0 && dsWF.Tables[0].Rows.Count != 0)
                                             {
                                                 bIswfRun = true;
                                                 iStatus = Convert.ToInt32(dsWF.Tables[0].Rows[0]["STATUS"].ToString().Trim());
                                             }
                                             else
                                             {
                                                 bIswfRun = false;
                                                 iStatus = (int)Enumerators.RunStatus.Running;
                                             }
                                         }
                                        if ((bIswfRun == false) && (iStatus == (int)Enumerators.RunStatus.Running))
                                        {

                                            if ((CAccessGateway.CompileSQL(oDsPart.Tables[0].Rows[0]["WORK_FLOW_TEAM_CODE"].ToString()) == string.Empty) && !oDsPart.Tables.Contains("ManualWorkFlow"))
                                            {
                                                ValidateMsg = "Assign a Workflow Team. ";
                                                return RetCode;
                                            }
                                        }
                                     }
                                }
                                // To Check for Valid UOM,Shape, Team and Part Type.
                                #region Validate list of values
                                DataSet dsValues = new DataSet();

                                // One batched call serves all lookups, and results are read below
                                // by table index: 0 UOM, 1 shape, 2 workflow team, 3 source, 4
                                // part type. Each name is matched as an N-prefixed literal, so it
                                // is sent as Unicode text.
                                SQL = new string[6];
                                SQL[0] = "*,select UOM_CODE from UOM_MSTR where UOM =N'" + CAccessGateway.CompileSQL(oDsPart.Tables[0].Rows[0]["UOM"].ToString()) + "'";
                                SQL[1] = "*,select * from SHAPE_MASTER where SHAPE_CODE =N'" + CAccessGateway.CompileSQL(oDsPart.Tables[0].Rows[0]["SHAPE_CODE"].ToString()) + "'";
                                SQL[2] = "*,select * from WF_TEAM_MST where WF_TEAM_NAME =N'" + CAccessGateway.CompileSQL(oDsPart.Tables[0].Rows[0]["WORK_FLOW_TEAM_CODE"].ToString()) + "'";
                                SQL[3] = "*,select * from SOURCE_MASTER where SOURCE_NAME =N'" + CAccessGateway.CompileSQL(oDsPart.Tables[0].Rows[0]["SOURCE_NAME"].ToString()) + "'";
                                SQL[4] = "*,select * from PART_TYPE_MASTER where PART_TYPE_CODE =N'" + CAccessGateway.CompileSQL(oDsPart.Tables[0].Rows[0]["PART_TYPE_CODE"].ToString()) + "'";
                                SQL[5] = "*,select * from SOURCE_MASTER where SOURCE_NAME =N'" + CAccessGateway.CompileSQL(oDsPart.Tables[0].Rows[0]["SOURCE_NAME"].ToString()) + "'";


                                // An Error from the batch becomes an exception, so its sErr text
                                // reaches ValidateMsg through the catch.
                                ReturnCode = CAccessGateway.GetData(SQL, ref dsValues, ref sErr);
                                if (ReturnCode == CEnum.ReturnCodes.Error)
                                    throw new Exception(sErr);

                                //UOM Validation
                                if (dsValues.Tables[0].Rows.Count == 0)
                                {
                                    // An unknown UOM fails before shape, team, source or part type
                                    // are examined.
                                    ValidateMsg = "Invalid  UOM.";
                                    return RetCode;
                                }
                                else
                                {
                                    // Validate writes resolved values back into the caller's part
                                    // row: UOM_CODE here, then SHAPE_ID, WORK_FLOW_TEAM_ID,
                                    // SOURCE_ID and PART_TYPE_ID below. Each ID is set to DBNull
                                    // when its name is blank or unknown. Because checks stop at
                                    // the first failure, an early return leaves the later ID
                                    // columns as they were.
                                    oDsPart.Tables[0].Rows[0]["UOM_CODE"] = CAccessGateway.CompileSQL(dsValues.Tables[0].Rows[0]["UOM_CODE"].ToString());

                                }

                                // Valid From Validation
                                if (oDsPart.Tables[0].Rows[0]["VALID_FROM"].ToString() != "")
                                {
                                    // Both values are reduced to yyyy/MM/dd text with en-US
                                    // formatting and parsed back, so only the calendar day is
                                    // compared. A part created at 15:00 with Valid From at 09:00
                                    // on the same day passes. CREATED_ON must be parseable
                                    // whenever VALID_FROM is set; otherwise the conversion throws
                                    // and its message is returned.
                                    string sConvDate = Convert.ToDateTime(oDsPart.Tables[0].Rows[0]["CREATED_ON"].ToString()).ToString(@"yyyy/MM/dd", CultureInfo.CreateSpecificCulture("en-US"));
                                    // sCreatedDate holds the formatted VALID_FROM day, which the
                                    // End of Life comparison below reuses.
                                    sCreatedDate = Convert.ToDateTime(oDsPart.Tables[0].Rows[0]["VALID_FROM"].ToString()).ToString(@"yyyy/MM/dd", CultureInfo.CreateSpecificCulture("en-US"));
                                    if (Convert.ToDateTime(sCreatedDate) < Convert.ToDateTime(sConvDate))
                                    {
                                        ValidateMsg = "Valid From cannot be less than current date/'Created On' date. ";
                                        return RetCode;
                                    }
                                }
                                // EOL Validation 
                                if (oDsPart.Tables[0].Rows[0]["END_OF_LIFE"].ToString() != "")
                                {
                                    
                                    // End of Life is compared by day against today on the server
                                    // clock, so a part whose life ends today still passes.
                                    string sTodaysDate = DateTime.Now.ToString(@"yyyy/MM/dd", CultureInfo.CreateSpecificCulture("en-US"));
                                    sEffEndDate = Convert.ToDateTime(oDsPart.Tables[0].Rows[0]["END_OF_LIFE"].ToString()).ToString(@"yyyy/MM/dd", CultureInfo.CreateSpecificCulture("en-US"));
                                    if (Convert.ToDateTime(sEffEndDate) < Convert.ToDateTime(sTodaysDate))
                                    {
                                        ValidateMsg = "End Of Life cannot be less than current date. ";
                                        return RetCode;
                                    }
                                }
                                if (oDsPart.Tables[0].Rows[0]["END_OF_LIFE"].ToString() != "") 
                                { 
                                    // This compares the two yyyy/MM/dd strings as text. With year,
                                    // month and day all zero-padded, text order matches day order.
                                    if (sEffEndDate.CompareTo(sCreatedDate) < 0)
                                    {
                                        ValidateMsg = "The End of Life cannot be less than Valid From. ";
                                        return RetCode;
                                    }
                                }
                                // Shape Code validation
                                if (oDsPart.Tables[0].Rows[0]["SHAPE_CODE"].ToString() != "")
                                {
                                    // A shape code that matches no SHAPE_MASTER row clears
                                    // SHAPE_ID and fails.
                                    if (dsValues.Tables[1].Rows.Count == 0)
                                    {
                                        oDsPart.Tables[0].Rows[0]["SHAPE_ID"] = DBNull.Value;
                                        ValidateMsg = "Invalid  Shape. ";
                                        return RetCode;
                                    }
                                    else
                                    {
                                        oDsPart.Tables[0].Rows[0]["SHAPE_ID"] = Convert.ToInt32(dsValues.Tables[1].Rows[0]["SHAPE_ID"].ToString());
                                        // All nine dimension slots are checked the same way: an
                                        // empty DIM_VALUE_n fails only when the shape row's
                                        // CONSTANTn is "1". For example, with CONSTANT1 "1" and
                                        // CONSTANT2 "0", an empty DIM_VALUE_2 passes, but an empty
                                        // DIM_VALUE_1 returns the shape-details message.
                                        if (oDsPart.Tables[0].Rows[0]["DIM_VALUE_1"].ToString() == string.Empty)
                                        {
                                            if (dsValues.Tables[1].Rows[0]["CONSTANT1"].ToString() == "1")
                                            {
                                                ValidateMsg = "Please enter Shape details.";
                                                return RetCode;
                                            }
                                        }
                                        if (oDsPart.Tables[0].Rows[0]["DIM_VALUE_2"].ToString() == string.Empty)
                                        {
                                            if (dsValues.Tables[1].Rows[0]["CONSTANT2"].ToString() == "1")
                                            {
                                                ValidateMsg = "Please enter Shape details.";
                                                return RetCode;
                                            }
                                        }
                                        if (oDsPart.Tables[0].Rows[0]["DIM_VALUE_3"].ToString() == string.Empty)
                                        {
                                            if (dsValues.Tables[1].Rows[0]["CONSTANT3"].ToString() == "1")
                                            {
                                                ValidateMsg = "Please enter Shape details.";
                                                return RetCode;
                                            }
                                        }
                                        if (oDsPart.Tables[0].Rows[0]["DIM_VALUE_4"].ToString() == string.Empty)
                                        {
                                            if (dsValues.Tables[1].Rows[0]["CONSTANT4"].ToString() == "1")
                                            {
                                                ValidateMsg = "Please enter Shape details.";
                                                return RetCode;
                                            }
                                        }
                                        if (oDsPart.Tables[0].Rows[0]["DIM_VALUE_5"].ToString() == string.Empty)
                                        {
                                            if (dsValues.Tables[1].Rows[0]["CONSTANT5"].ToString() == "1")
                                            {
                                                ValidateMsg = "Please enter Shape details.";
                                                return RetCode;
                                            }
                                        }
                                        if (oDsPart.Tables[0].Rows[0]["DIM_VALUE_6"].ToString() == string.Empty)
                                        {
                                            if (dsValues.Tables[1].Rows[0]["CONSTANT6"].ToString() == "1")
                                            {
                                                ValidateMsg = "Please enter Shape details.";
                                                return RetCode;
                                            }
                                        }
                                        if (oDsPart.Tables[0].Rows[0]["DIM_VALUE_7"].ToString() == string.Empty)
                                        {
                                            if (dsValues.Tables[1].Rows[0]["CONSTANT7"].ToString() == "1")
                                            {
                                                ValidateMsg = "Please enter Shape details.";
                                                return RetCode;
                                            }
                                        }
                                        if (oDsPart.Tables[0].Rows[0]["DIM_VALUE_8"].ToString() == string.Empty)
                                        {
                                            if (dsValues.Tables[1].Rows[0]["CONSTANT8"].ToString() == "1")
                                            {
                                                ValidateMsg = "Please enter Shape details.";
                                                return RetCode;
                                            }
                                        }
                                        if (oDsPart.Tables[0].Rows[0]["DIM_VALUE_9"].ToString() == string.Empty)
                                        {
                                            if (dsValues.Tables[1].Rows[0]["CONSTANT9"].ToString() == "1")
                                            {
                                                ValidateMsg = "Please enter Shape details.";
                                                return RetCode;
                                            }
                                        }
                                    }
                                }
                                else
                                    oDsPart.Tables[0].Rows[0]["SHAPE_ID"] = DBNull.Value;
                                // Team Validation    
                                if (oDsPart.Tables[0].Rows[0]["WORK_FLOW_TEAM_CODE"].ToString() != "")
                                {
                                    // Team, source and part type follow the same pattern. A blank
                                    // name clears the ID, an unknown name clears it and fails, and
                                    // a known name stores the ID taken from the lookup row.
                                    if (dsValues.Tables[2].Rows.Count == 0)
                                    {
                                        oDsPart.Tables[0].Rows[0]["WORK_FLOW_TEAM_ID"] = DBNull.Value;
                                        ValidateMsg = "Invalid  Workflow.";
                                        return RetCode;
                                    }
                                    else
                                    {
                                        oDsPart.Tables[0].Rows[0]["WORK_FLOW_TEAM_ID"] = Convert.ToInt32(dsValues.Tables[2].Rows[0]["WF_TEAM_ID"].ToString());
                                    }
                                }
                                else
                                    oDsPart.Tables[0].Rows[0]["WORK_FLOW_TEAM_ID"] = DBNull.Value;
                                // Source Validation
                                if (oDsPart.Tables[0].Rows[0]["SOURCE_NAME"].ToString() != "")
                                {
                                    if (dsValues.Tables[3].Rows.Count == 0)
                                    {
                                        oDsPart.Tables[0].Rows[0]["SOURCE_ID"] = DBNull.Value;
                                        ValidateMsg = "Invalid  Source.";
                                        return RetCode;
                                    }
                                    else
                                    {
                                        oDsPart.Tables[0].Rows[0]["SOURCE_ID"] = Convert.ToInt32(dsValues.Tables[3].Rows[0]["SOURCE_ID"].ToString());
                                    }
                                }
                                else
                                    oDsPart.Tables[0].Rows[0]["SOURCE_ID"] = DBNull.Value;
                                // Part Type Validation
                                if (oDsPart.Tables[0].Rows[0]["PART_TYPE_CODE"].ToString() != "")
                                {
                                    if (dsValues.Tables[4].Rows.Count == 0)
                                    {
                                        oDsPart.Tables[0].Rows[0]["PART_TYPE_ID"] = DBNull.Value;
                                        ValidateMsg = "Invalid  Part Type.";
                                        return RetCode;
                                    }
                                    else
                                    {
                                        oDsPart.Tables[0].Rows[0]["PART_TYPE_ID"] = Convert.ToInt32(dsValues.Tables[4].Rows[0]["PART_TYPE_ID"].ToString());
                                    }
                                }
                                else
                                    oDsPart.Tables[0].Rows[0]["PART_TYPE_ID"] = DBNull.Value;

                                int iGenoId = -1;
                                // TryParse sets iGenoId to 0 when GENO_KEY is blank or not a
                                // number, so the -1 start value never survives. Those cases fail
                                // the check below, as does a negative key.
                                Int32.TryParse(oDsPart.Tables[0].Rows[0]["GENO_KEY"].ToString(), out iGenoId);
                                if (iGenoId <= 0)
                                {
                                    ValidateMsg = "Please select  a Genealogy.";
                                    return RetCode;
                                }
                        #endregion Validate list of values.
                            }

                            // The uniqueness check runs only after every field rule has passed.
                            // Part numbers are compared in upper case, so "ab-1" and "AB-1" count
                            // as the same number, and any non-zero count from GetCount for this
                            // filter fails.
                            switch (rsAction)
                            {
                                case "ADD":
                                    iCount = 0;
                                    sFilterQuery = "upper(part_no)=N'" + CAccessGateway.CompileSQL(oDsPart.Tables[0].Rows[0]["PART_NO"].ToString().ToUpper()) + "'";
                                        ReturnCode = CAccessGateway.GetCount("part_master", sFilterQuery, ref iCount, ref sErr);
                                        if (ReturnCode == CEnum.ReturnCodes.Error)
                                            throw new Exception(sErr);
                                    if (iCount != 0)
                                    {
                                        ValidateMsg = "Part Number already exists.";
                                        return RetCode;
                                    }
                                    break;
                                case "EDIT":
                                    iCount = 0;

                                    // On EDIT the part's own row is excluded by PART_ID, so saving
                                    // a part under its current number does not count it as its own
                                    // duplicate.
                                    sFilterQuery = "upper(part_no)=N'" + CAccessGateway.CompileSQL(oDsPart.Tables[0].Rows[0]["PART_NO"].ToString().ToUpper()) + "' and PART_ID <> " + Convert.ToInt32(oDsPart.Tables[0].Rows[0]["PART_ID"]);
                                        ReturnCode = CAccessGateway.GetCount("part_master", sFilterQuery, ref iCount, ref sErr);
                                        if (ReturnCode == CEnum.ReturnCodes.Error)
                                            throw new Exception(sErr);
                                    if (iCount != 0)
                                    {
                                        ValidateMsg = "Part Number already exists.";
                                        return RetCode;
                                    }
                                    break;
                            }
                        }

                    }
                  
                    rIsValid = true;
                    RetCode = CEnum.ReturnCodes.Success;

            }
            catch (Exception e)
            {
                // Any exception ends here, including conversion failures on bad field values. Its
                // message becomes ValidateMsg, RetCode stays Error and rIsValid keeps the caller's
                // value.
                ValidateMsg = e.Message;
            }

            return RetCode;
        }

        /// <summary>
        /// Function to validate a part
        /// </summary>
        public CEnum.ReturnCodes Validate(int iPartId, ref bool rIsValid, Enumerators.Part_Actions oActions, ref Tools oTools, ref string ValidateMsg)
        {

            CEnum.ReturnCodes RetCode = CEnum.ReturnCodes.Error;
           
            return RetCode;

        }
        /// <summary>
        /// Function to Validate a part
        /// </summary>
        public CEnum.ReturnCodes Validate(int iPartId, ref bool rIsValid, Enumerators.Part_Actions oActions,ref DataSet oDsReason, ref Tools oTools, ref string ValidateMsg)
        {
             // Checks whether oActions may be applied to part iPartId. The method first loads the
             // part's state into locals and the class flag fields, then a switch applies the rule
             // for the action, and actions without a case pass. As in the DataSet overload,
             // failures leave RetCode at Error with ValidateMsg set, and only full success sets
             // rIsValid to true.
             CEnum.ReturnCodes RetCode = CEnum.ReturnCodes.Error;
            CEnum.ReturnCodes ReturnCode = CEnum.ReturnCodes.Error;

            string[] SQL1 = new string[1];
            string[] SQL2 = new string[1];
            string sFilter = null;
            string[] SQlQuery = new string[6];
            DataSet dsPart = new DataSet();
            DataSet dsParts = new DataSet();
            int iPartStatus = -1;
            int iWFRunID = -1;
            int iIsUnderRev = -1;
            bool bIsWfRunning = false;
            string sWFRunningUser=string.Empty;
            // Workflow helper, used only to ask whether the part's running routing is held.
            CWorkFlow oCWorkFlow = new CWorkFlow();
            try
            {

                    // Get Part status.
                    sFilter = "part_id= " + iPartId;

                    // As in the batch above, each query's result is read by table index: 0 part
                    // header, 1 count of all linked documents, 2 count of design-linked documents,
                    // 3 release config, 4 count of unreleased design documents, 5 running workflow routing.
                    SQlQuery[0] = "*,Select PM.IS_DESIGN_DRIVEN,PM.IS_ASSEMBLY_DRIVEN,PM.IS_APPROVAL_REQD ,PM.PART_STATUS,PM.PART_NO ,PM.COMMENT_ON_CURRENT_STATUS from PART_MASTER PM  where PM.PART_ID= " + iPartId;
                    SQlQuery[1] = "*,Select count(*) from PART_DOCUMENTS PD  where PD.PART_ID= " + iPartId ;
                    SQlQuery[2] = "*,Select count(*) from PART_DOCUMENTS PD  where PD.PART_ID= " + iPartId + " and LINK_TYPE =  " + (int)Shared.Enumerators.DocumentLinkType.Design;
                    SQlQuery[3] = "*,Select REL_PART_ON_DOC_REL  from CONFIG_PART ";
                    SQlQuery[4] = "*,Select count(*) from PART_DOCUMENTS PD INNER JOIN DOC_INFO DI ON PD.IDOC_ID=DI.IDOC_ID  where PD.PART_ID= " + iPartId + " and LINK_TYPE =" + (int)Shared.Enumerators.DocumentLinkType.Design + "   AND DOC_STATUS <> " + 1 + " AND DOC_STATUS <> " + 3;
                    SQlQuery[5] = "*,Select ROUTING_ID from WF_RUN_ROUTING_HISTORY WH inner join  WF_RUN WR on  WR.RUN_ID =WH.RUN_ID where WR.OBJECT_TYPE ='PRT'  and WR.OBJECT_ID=" + iPartId + " and WH.STATUS =0";

                    // An Error from the batch is replaced by message M_5931 and rethrown, so the
                    // caller sees that text rather than the gateway's own error.
                    ReturnCode = CAccessGateway.GetData(SQlQuery, ref dsPart, ref sErr);
                    if (ReturnCode == CEnum.ReturnCodes.Error)
                    {
                        sErr = MsgManager.GetMessage("M_5931");
                        throw new Exception(sErr);
                    }

                   
                    if (dsPart != null)
                    {
                        // The flags and status come only from the header row, but tables 1 to 5
                        // are read even when no header row came back.
                        if (dsPart.Tables[0].Rows.Count > 0)
                        {
                            // A blank IS_DESIGN_DRIVEN or IS_ASSEMBLY_DRIVEN leaves the matching
                            // flag untouched.
                            if (dsPart.Tables[0].Rows[0]["IS_DESIGN_DRIVEN"].ToString() != string.Empty)
                            {
                                if (Convert.ToInt32(dsPart.Tables[0].Rows[0]["IS_DESIGN_DRIVEN"]) == (int)Enumerators.DesignDriven.Yes)
                                    IsDesignDriven = true;
                            }
                            if (dsPart.Tables[0].Rows[0]["IS_APPROVAL_REQD"].ToString() != string.Empty)
                            {
                                // When the part demands approval, a second query reads
                                // IS_UNDER_REV. A part under revision gets IsAppReq false, so
                                // RELEASE will not require APPROVED status; otherwise IsAppReq is
                                // true. A blank or non-Yes IS_APPROVAL_REQD leaves IsAppReq as it
                                // was.
                                if (Convert.ToInt32(dsPart.Tables[0].Rows[0]["IS_APPROVAL_REQD"]) == (int)Enumerators.ApprovalReq.Yes)
                                {
                                     string[] SQL = new string[1];
                                   
                                      SQL[0]="*,Select IS_UNDER_REV from PART_MASTER WHERE PART_ID= " + iPartId;

                                      ReturnCode = CAccessGateway.GetData(SQL, ref dsParts, ref sErr);
                                      if (ReturnCode == CEnum.ReturnCodes.Error)
                                      {
                                          sErr = MsgManager.GetMessage("M_5931");
                                          throw new Exception(sErr);
                                      }
                                      // The row-count guards run before the conversion, so a
                                      // missing row falls to the else branch and sets IsAppReq
                                      // true. A blank IS_UNDER_REV on an existing row makes
                                      // Convert.ToInt32 throw.
                                      if (dsParts != null && dsParts.Tables.Count > 0 && dsParts.Tables[0].Rows.Count > 0 && Convert.ToInt32(dsParts.Tables[0].Rows[0]["IS_UNDER_REV"].ToString()) == (int)Enumerators.Part_IsUnderRevision.UnderRevision)
                                        {
                                            IsAppReq = false;
                                        }
                                     else
                                            IsAppReq = true;

                                
                                
                                }
                            }
                            if (dsPart.Tables[0].Rows[0]["IS_ASSEMBLY_DRIVEN"].ToString() != string.Empty)
                            {
                                if (Convert.ToInt32(dsPart.Tables[0].Rows[0]["IS_ASSEMBLY_DRIVEN"]) == (int)Enumerators.AssemblyDriven.Yes)
                                    IsAssemblyDriven = true;
                            }
                            // The column value is unboxed straight to the enum. This succeeds only
                            // when the boxed type is the enum's underlying type; any other boxed
                            // type, or DBNull, throws InvalidCastException into the catch.
                            PartStatus = (Enumerators.Part_Status)dsPart.Tables[0].Rows[0]["PART_STATUS"];
                             
                            sPartNo = dsPart.Tables[0].Rows[0]["PART_NO"].ToString();
                            sReason = dsPart.Tables[0].Rows[0]["COMMENT_ON_CURRENT_STATUS"].ToString();

                        }
                        if (dsPart.Tables[1].Rows.Count > 0)
                        {
                            // Convert.ToInt32 reads the single count in column 0, and only a
                            // positive count sets the flag.
                            if (Convert.ToInt32(dsPart.Tables[1].Rows[0][0]) > 0)
                                HasDocs = true;
                        }
                            if (dsPart.Tables[2].Rows.Count > 0)
                            {
                                if (Convert.ToInt32(dsPart.Tables[2].Rows[0][0]) > 0)
                                    HasLinkedDocs = true;
                            }
                            // Release on document release is read from the first CONFIG_PART row
                            // only; a blank value leaves PartRelOnDocRelOnly untouched.
                            if (dsPart.Tables[3].Rows.Count > 0)
                            {
                                if (dsPart.Tables[3].Rows[0]["REL_PART_ON_DOC_REL"].ToString() != string.Empty)
                                {
                                    if (Convert.ToInt32(dsPart.Tables[3].Rows[0]["REL_PART_ON_DOC_REL"]) == (int)Enumerators.PartOnRelease.ReleaseOnRelOfDoc)
                                        PartRelOnDocRelOnly = true;
                                }
                            }
                            if (dsPart.Tables[4].Rows.Count > 0)
                            {
                                // IsAllLinkedDocsReleased becomes true only when no design-linked
                                // document has a DOC_STATUS other than 1 or 3. That includes the
                                // case of no design documents at all.
                                if (Convert.ToInt32(dsPart.Tables[4].Rows[0][0]) == 0)
                                    IsAllLinkedDocsReleased = true;
                            }
                            // A running routing of the part's workflow that someone holds blocks approval.
                            if (dsPart.Tables[5].Rows.Count > 0)
                            {
                                oCWorkFlow.OTools = oTools;
                                // Only the first running routing row is checked. isHeld must
                                // return 1, and any other value turns its sErr into an exception;
                                // it fills bIsWfRunning and sWFRunningUser, which the APPROVE rule
                                // reads below.
                                if (oCWorkFlow.isHeld(Convert.ToInt32(dsPart.Tables[5].Rows[0]["ROUTING_ID"]), ref bIsWfRunning, ref sWFRunningUser, ref sErr) != 1)
                                    throw new Exception(sErr);
                            }

                    }


                // Each case returns at its first failed rule with RetCode still Error, and an
                // action with no case here goes straight to success.
                switch (oActions)
                {
                    case Enumerators.Part_Actions.APPROVE:
                        if (PartStatus != Enumerators.Part_Status.WIP)
                        {
                            ValidateMsg = " You cannot Approve,Only Part in Work In Progress can be Approved.";
                            return RetCode;
                        }
                        // Approval is blocked only when the routing is held and a holder name came
                        // back; a held flag with an empty user name does not block.
                        if (bIsWfRunning && sWFRunningUser != string.Empty)
                        {
                            ValidateMsg = " You cannot Approve,Part has an active workflow which is held by " + sWFRunningUser;
                            return RetCode;
                        }
                       break;
                    case Enumerators.Part_Actions.REJECT:
                        // Reject accepts a part that is either APPROVED or still WIP; any other
                        // status fails.
                        if ((PartStatus != Enumerators.Part_Status.APPROVED) && (PartStatus!=Enumerators.Part_Status.WIP))
                        {
                            ValidateMsg = "You cannot Reject,only Part which is Approved and Work in Progress can be Rejected";
                            return RetCode;
                        }
                        break;
                    case Enumerators.Part_Actions.OBSOLETE:
                        // Obsolete and Revise both require RELEASED, while Revoke requires
                        // OBSOLETED.
                        if (PartStatus != Enumerators.Part_Status.RELEASED)
                        {
                            ValidateMsg = "You cannot Obsolete,Only Part which is Released can be Obsoleted.";
                            return RetCode;
                        }
                        break;
                    case Enumerators.Part_Actions.REVOKE:
                        if (PartStatus != Enumerators.Part_Status.OBSOLETED)
                        {
                            ValidateMsg = "You cannot Revoke, Only Part which is Obsoleted  can be Revoked.";
                            return RetCode;
                        }
                        break;
                    case Enumerators.Part_Actions.REVISE:
                        if (PartStatus != Enumerators.Part_Status.RELEASED)
                        {
                            ValidateMsg = "You cannot Revise,Only Part which is Released  can be Revised. ";
                            return RetCode;
                        }
                        break;
                    case Enumerators.Part_Actions.RELEASE:
                        // RELEASE rules are checked in this order, and the first match decides the
                        // message: already released, approval required but not APPROVED, assembly
                        // driven, design driven without design documents, documents must be
                        // released first, obsoleted. For example, an obsoleted part that needs
                        // approval gets the approval message, not the obsoleted one.
                        if (PartStatus == Enumerators.Part_Status.RELEASED)
                        {
                            ValidateMsg = "Part is already released. ";
                            return RetCode;
                        }
                        if (IsAppReq == true && PartStatus != Enumerators.Part_Status.APPROVED)
                        {
                            ValidateMsg = "Part cannot be released, part approval required.";
                            return RetCode;
                        }
                        if (IsAssemblyDriven == true)
                        {
                            ValidateMsg = "Part cannot be released, part is assembly driven.";
                            return RetCode;
                        }
                        // A design-driven part needs at least one design-linked document from
                        // table 2; documents linked any other way do not count.
                        if (IsDesignDriven == true && HasLinkedDocs == false)
                        {
                            ValidateMsg = " This Part is design driven,Please link Document(s).  ";
                            return RetCode;
                        }
                        // Example: take a part with one design document still in another status
                        // and REL_PART_ON_DOC_REL set to ReleaseOnRelOfDoc. Table 4 counts 1, so
                        // IsAllLinkedDocsReleased stays false and this message is returned.
                        if (HasLinkedDocs == true && PartRelOnDocRelOnly == true && IsAllLinkedDocsReleased == false)
                        {
                            ValidateMsg = "Part cannot be Released, Part can be Released only on Releasing linked Documents.";
                            return RetCode;
                        }
                        if (PartStatus == Enumerators.Part_Status.OBSOLETED)
                        {
                            ValidateMsg = "You cannot Release, Part which is Obsoleted cannot be Released.";
                            return RetCode;
                        }
                        break;

                }
                rIsValid = true;
                RetCode = CEnum.ReturnCodes.Success;
            }
            catch (Exception e)
            {
                // As in the DataSet overload, the exception message becomes ValidateMsg, such as
                // the M_5931 text or an isHeld error, and RetCode stays Error.
                ValidateMsg = e.Message;

            }
            finally
            {
                SQL2 = null;
                sFilter = null;
            }
            return RetCode;
        }

        #endregion

    }
}
