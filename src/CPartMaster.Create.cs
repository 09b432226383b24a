/*
 * Creates a new part from the first row of the caller's DataSet and its optional child tables,
 * then links it to the current plant. Create reads a config flag, validates, takes a new id from a
 * counter, and picks the starting status from the row's flags. It builds statements in the shared
 * ssql field and runs them in one ExecuteSQL call, runs document links in a second call, then
 * links the part to the plant and saves attributes through cPlant. Errors are thrown, caught and
 * returned as CreateMsg with an Error code.
 */
using System;
using System.Globalization;
using System.Data;
using System.Text;



namespace WBizLogics
{
    public partial class CPartMaster
    {

        /// <summary>
        /// 1. Validate Part Details
        /// 2. Save Part details
        /// 3. Link To Plant
        /// </summary>
        public CEnum.ReturnCodes Create(ref DataSet oDsPart, ref int riPartId, ref int iPartStatus, ref string CreateMsg, Shared.Tools oTools)
        {
            // iValRet holds each intermediate call's result, while iRetval is what gets returned;
            // iRetval stays Error until every step has passed at the end of the try block.
            CEnum.ReturnCodes iValRet = CEnum.ReturnCodes.Error;
            CEnum.ReturnCodes iRetval = CEnum.ReturnCodes.Error;

            // One cPlant instance serves the three plant steps near the end: linking the part,
            // reading attributes and saving attribute values.
            cPlant oLinkToPlant = new cPlant(ref oTools);
            DataSet oDsAttributes = new DataSet();

            // Slot use in the shared ssql field: 0 part master, 1 part plant, 2 UOM conversion
            // factors, 3 geno links and/or vendors; slot 4 is never filled in this method, and
            // unset slots stay null when the array is executed.
            this.ssql = new string[5];
            string[] ssqlDocument = null;
            // Passed by ref to ExecuteSQL for the main batch; the document batch uses its own
            // result array.
            string[] sResult = new string[4];

            bool bValidateRet = false;
            string sDate = string.Empty;
            string sValidFrom = string.Empty;
            string sEOL = string.Empty;
            string sApproveDate = string.Empty;
            string sReleaseDate = string.Empty;
            string sShape = string.Empty;
            string sWork_Flow_Team_ID = string.Empty;
            string sSource = string.Empty;
            string sPartType = string.Empty;
            string sPartRelOnDocRel = string.Empty;
            int iNewPartID = 0;
            // TryParse overwrites this with 0 when the cell is not an integer, so only a stored
            // "1" turns on the geno-link copying below.
            int iDesignDriven = -1;

            string sRetMessage = string.Empty;
            DataSet DsDocsAssociated = new DataSet();
            DataRow DRow;


            // Per-row values for the Doc_Details loop, reassigned on each row; TryParse sets
            // IDOC_ID and REVISION_NO to 0 when a cell is not an integer.
            int IDOC_ID = -1;
            int LR = -1;
            int REVISION_NO = -1;
            string AL_DESC = string.Empty;
            try
            {
                // Only the first row of the first table describes the part; with no such row
                // nothing runs, Error is returned and CreateMsg is left as the caller passed it.
                if ((oDsPart != null) && (oDsPart.Tables.Count > 0) && (oDsPart.Tables[0].Rows.Count > 0))
                {
                    //Validate Part Details 

                    string GetConfigPart = string.Empty;
                    GetConfigPart = "Select REL_PART_ON_DOC_REL  from CONFIG_PART ";
                    // sErr from this read is not checked; if the read fails, sPartRelOnDocRel
                    // stays empty and the flag is not set.
                    CAccessGateway.GetFieldValue(GetConfigPart, ref sPartRelOnDocRel, ref sErr);
                    // When the config value is "1", a part whose IS_DESIGN_DRIVEN is neither "1"
                    // nor "0" stays pending instead of being released (last branch of the status
                    // chain below).
                    if (sPartRelOnDocRel.ToString() == "1")
                        PartRelOnDocRelOnly = true;

                    // Validate reports two different outcomes: an Error code means the check
                    // itself failed and is thrown, while a false bValidateRet means the data is
                    // invalid.
                    iValRet = this.Validate(ref oDsPart, ref bValidateRet, "ADD", ref sErr);
                    if (iValRet == CEnum.ReturnCodes.Error)
                    {
                        throw (new System.Exception(sErr));
                    }

                    if (!bValidateRet)
                    {
                        // Invalid data is not an exception: the validation reason goes back in
                        // CreateMsg and Error is returned before any id is taken or any row is
                        // written.
                        CreateMsg = sErr.ToString();
                        return iRetval;
                    }

                    // The new PART_ID comes from the NEXT_PART_ID counter in SYS_COUNTERS before
                    // any statement is built, so every insert below uses the same id.
                    iValRet = CAccessGateway.GetNextID("NEXT_PART_ID", "SYS_COUNTERS", ref iNewPartID, ref sErr);
                    if (iValRet == CEnum.ReturnCodes.Error)
                    {
                        throw (new System.Exception(sErr));
                    }


                    // sDate is read once and reused for CREATED_ON, LAST_EDITED_ON and the
                    // approval or release time, so all of them match; an empty sDate writes null
                    // in those columns.
                    iValRet = CAccessGateway.GetDate(ref sDate, ref sErr);
                    if (iValRet == CEnum.ReturnCodes.Error)
                    {
                        throw (new System.Exception(sErr));
                    }

                    //Insert Into Part_Master
                    sEOL = oDsPart.Tables[0].Rows[0]["END_OF_LIFE"].ToString();
                    // Dates stay as strings here and are converted only while building the insert;
                    // an empty string becomes SQL null there.
                    sValidFrom = oDsPart.Tables[0].Rows[0]["VALID_FROM"].ToString();
                    // Optional keys: an empty cell becomes the literal null, otherwise the value
                    // goes through NumericLiteral, so each string can be placed straight into the
                    // VALUES list.
                    sShape = oDsPart.Tables[0].Rows[0]["SHAPE_ID"].ToString() == "" ? "null" : NumericLiteral(oDsPart.Tables[0].Rows[0]["SHAPE_ID"]);
                    sWork_Flow_Team_ID = oDsPart.Tables[0].Rows[0]["WORK_FLOW_TEAM_ID"].ToString() == "" ? "null" : NumericLiteral(oDsPart.Tables[0].Rows[0]["WORK_FLOW_TEAM_ID"]);
                    sSource = oDsPart.Tables[0].Rows[0]["SOURCE_ID"].ToString() == "" ? "null" : NumericLiteral(oDsPart.Tables[0].Rows[0]["SOURCE_ID"]);
                    sPartType = oDsPart.Tables[0].Rows[0]["PART_TYPE_ID"].ToString() == "" ? "null" : NumericLiteral(oDsPart.Tables[0].Rows[0]["PART_TYPE_ID"]);


                    //1)              Part Status "Pending for Approval"
                    //ApprovedBy      - null 
                    //ApprovedOn      - null 
                    //ReleasedBy      - null 
                    //ReleasedOn      - null   
                    //2)              Part Status "Approved"
                    //ApprovedBy      - UserDetails
                    //ApprovedOn      - Current date&time
                    //ReleasedBy      - null 
                    //ReleasedOn      - null
                    //3)              Part Status "Released"
                    //ApprovedBy      - null 
                    //ApprovedOn      - null 
                    //ReleasedBy      - UserDetails
                    //ReleasedOn      - Current date&time

                    if (oDsPart.Tables[0].Rows[0]["IS_APPROVAL_REQD"].ToString() == "1")
                    {
                        // The first matching test in this chain wins: IS_APPROVAL_REQD "1" gives
                        // pending; otherwise IS_ASSEMBLY_DRIVEN "1" or IS_DESIGN_DRIVEN "1" gives
                        // approved; otherwise IS_DESIGN_DRIVEN "0" gives released; the last two
                        // branches run only when IS_DESIGN_DRIVEN is neither "1" nor "0", such as
                        // empty.
                        iPartStatus = (int)CEnum.ePartStatus.PartPendingForApproval;
                        // sApproveDate fills APPROVED_BY, APPROVED_ON, RELEASED_BY and RELEASED_ON
                        // in that order and ends with a comma, because LAST_EDITED_BY follows it
                        // directly in the VALUES list.
                        sApproveDate = "null,null,null,null,";
                        sRetMessage = "Part Created successfully.";
                    }
                    else if (oDsPart.Tables[0].Rows[0]["IS_ASSEMBLY_DRIVEN"].ToString() == "1")
                    {
                        iPartStatus = (int)CEnum.ePartStatus.PartApproved;
                        // Approved: the login name and current time go into the two approval
                        // columns and both release columns are null. The time is written as
                        // year/month/day hour:minute with en-US culture, so seconds are dropped.
                        sApproveDate = "N'" + CAccessGateway.msLoginName + "'," +
                            (sDate == "" ? "null" : "N'" + Convert.ToDateTime(sDate).ToString("yyyy/MM/dd HH:mm", CultureInfo.CreateSpecificCulture("en-US")) + "'")
                            + ",null,null,";
                        sRetMessage = "Part Created and Approved successfully.";
                    }
                    else if (oDsPart.Tables[0].Rows[0]["IS_DESIGN_DRIVEN"].ToString() == "1")
                    {
                        iPartStatus = (int)CEnum.ePartStatus.PartApproved;
                        sApproveDate = "N'" + CAccessGateway.msLoginName + "'," +
                            (sDate == "" ? "null" : "N'" + Convert.ToDateTime(sDate).ToString("yyyy/MM/dd HH:mm", CultureInfo.CreateSpecificCulture("en-US")) + "'")
                            + ",null,null,";
                        sRetMessage = "Part Created and Approved successfully.";
                    }
                    else if (oDsPart.Tables[0].Rows[0]["IS_DESIGN_DRIVEN"].ToString() == "0")
                    {
                        iPartStatus = (int)CEnum.ePartStatus.PartReleased;
                        // Released: both approval columns are null and the login name and time go
                        // into the two release columns.
                        sApproveDate = "null,null,N'" + CAccessGateway.msLoginName + "'," +
                            (sDate == "" ? "null" : "'" + Convert.ToDateTime(sDate).ToString("yyyy/MM/dd HH:mm", CultureInfo.CreateSpecificCulture("en-US")) + "'")
                            + ",";
                        sRetMessage = "Part Created and Released successfully.";
                    }
                    else if (!PartRelOnDocRelOnly)
                    {
                        // Reached when IS_DESIGN_DRIVEN is neither "1" nor "0" and the config flag
                        // is not set; the part is released as in the branch above.
                        iPartStatus = (int)CEnum.ePartStatus.PartReleased;
                        sApproveDate = "null,null,N'" + CAccessGateway.msLoginName + "'," +
                            (sDate == "" ? "null" : "'" + Convert.ToDateTime(sDate).ToString("yyyy/MM/dd HH:mm", CultureInfo.CreateSpecificCulture("en-US")) + "'")
                            + ",";
                        sRetMessage = "Part Created and Released successfully.";
                    }
                    else
                    {
                        // Reached when IS_DESIGN_DRIVEN is neither "1" nor "0" and the config flag
                        // is set; the part stays pending like the approval-required case.
                        iPartStatus = (int)CEnum.ePartStatus.PartPendingForApproval;
                        sApproveDate = "null,null,null,null,";
                        sRetMessage = "Part Created successfully.";
                    }

                    // The column list and the VALUES list must stay in the same order, one value
                    // per column. INT_REV_NO fills both INT_REV_NO and INT_REV_NO_INDEX. Empty
                    // flag columns default to 0. SRV_ID takes miServerId and PART_ORIGIN is fixed
                    // at 0. The DIM_VALUE columns and UNIT_WEIGHT become N-quoted strings, or null
                    // when empty. Adding a column means adding its value at the same position.
                    this.ssql[0] = "Insert into Part_master (PART_ID,PART_NO,PART_DESC,PART_LONG_DESC"
                                 + ",GENO_KEY,REV_SERIES_ID,INT_REV_NO, INT_REV_NO_INDEX , INT_VER_NO,UOM_CODE,WEIGHT_UOM"
                                 + ",IS_DESIGN_DRIVEN,IS_ASSEMBLY_DRIVEN,IS_CONFIGURABLE,IS_CIR_REF_REQD,IS_WF_REQD,IS_APPROVAL_REQD"
                                 + ",IS_ASSEMBLY,WORK_FLOW_TEAM_ID,SOURCE_ID,PART_TYPE_ID "
                                 + ", VALID_FROM,END_OF_LIFE,CREATED_BY,CREATED_ON,APPROVED_BY,APPROVED_ON,RELEASED_BY,RELEASED_ON"
                                 + ",LAST_EDITED_BY,LAST_EDITED_ON,SRV_ID,PART_ORIGIN,CLBTR_PART_NO,MANUFACTURER_PART_NO,COST,IMAGE_ID,SHAPE_ID"
                                 + ",PART_STATUS"
                                 +",DIM_VALUE_1,DIM_VALUE_2,DIM_VALUE_3,DIM_VALUE_4,DIM_VALUE_5,DIM_VALUE_6,DIM_VALUE_7,DIM_VALUE_8,DIM_VALUE_9,UNIT_WEIGHT" 
                                 + ") VALUES (N'"
                                 + iNewPartID + "',N'"
                                 + CAccessGateway.CompileSQL(oDsPart.Tables[0].Rows[0]["PART_NO"].ToString()) + "',N'"
                                 + CAccessGateway.CompileSQL(oDsPart.Tables[0].Rows[0]["PART_DESC"].ToString()) + "' ,N'"
                                 + CAccessGateway.CompileSQL(oDsPart.Tables[0].Rows[0]["PART_LONG_DESC"].ToString()) + "',"
                                 + ((oDsPart.Tables[0].Rows[0]["GENO_KEY"].ToString()).Equals(string.Empty) ? "null" : NumericLiteral(oDsPart.Tables[0].Rows[0]["GENO_KEY"])) + ","
                                 + ((oDsPart.Tables[0].Rows[0]["REV_SERIES_ID"].ToString()).Equals(string.Empty) ? "null" : NumericLiteral(oDsPart.Tables[0].Rows[0]["REV_SERIES_ID"])) + ","
                                 + NumericLiteral(oDsPart.Tables[0].Rows[0]["INT_REV_NO"]) + ","
                                 + NumericLiteral(oDsPart.Tables[0].Rows[0]["INT_REV_NO"]) + ","
                                 + NumericLiteral(oDsPart.Tables[0].Rows[0]["INT_VER_NO"]) + ",N'"
                                 + CAccessGateway.CompileSQL(oDsPart.Tables[0].Rows[0]["UOM_CODE"].ToString()) + "',N'"
                                 + CAccessGateway.CompileSQL(oDsPart.Tables[0].Rows[0]["WEIGHT_UOM"].ToString()) + "',"
                                 + ((oDsPart.Tables[0].Rows[0]["IS_DESIGN_DRIVEN"].ToString()).Equals(string.Empty) ? "0" : NumericLiteral(oDsPart.Tables[0].Rows[0]["IS_DESIGN_DRIVEN"])) + ","
                                 + ((oDsPart.Tables[0].Rows[0]["IS_ASSEMBLY_DRIVEN"].ToString()).Equals(string.Empty) ? "0" : NumericLiteral(oDsPart.Tables[0].Rows[0]["IS_ASSEMBLY_DRIVEN"])) + ","
                                 + ((oDsPart.Tables[0].Rows[0]["IS_CONFIGURABLE"].ToString()).Equals(string.Empty) ? "0" : NumericLiteral(oDsPart.Tables[0].Rows[0]["IS_CONFIGURABLE"])) + ","
                                 + ((oDsPart.Tables[0].Rows[0]["IS_CIR_REF_REQD"].ToString()).Equals(string.Empty) ? "0" : NumericLiteral(oDsPart.Tables[0].Rows[0]["IS_CIR_REF_REQD"])) + ","
                                 + ((oDsPart.Tables[0].Rows[0]["IS_WF_REQD"].ToString()).Equals(string.Empty) ? "0" : NumericLiteral(oDsPart.Tables[0].Rows[0]["IS_WF_REQD"])) + ","
                                 + ((oDsPart.Tables[0].Rows[0]["IS_APPROVAL_REQD"].ToString()).Equals(string.Empty) ? "0" : NumericLiteral(oDsPart.Tables[0].Rows[0]["IS_APPROVAL_REQD"])) + ","
                                 + ((oDsPart.Tables[0].Rows[0]["IS_ASSEMBLY"].ToString()).Equals(string.Empty) ? "0" : NumericLiteral(oDsPart.Tables[0].Rows[0]["IS_ASSEMBLY"])) + ","
                                 + sWork_Flow_Team_ID + ","
                                 + sSource + ","
                                 + sPartType + ","
                                 + (sValidFrom == "" ? "null" : "N'" + Convert.ToDateTime(sValidFrom).ToString("yyyy/MM/dd HH:mm", CultureInfo.CreateSpecificCulture("en-US")) + "'") + ","
                                 + (sEOL == "" ? "null" : "N'" + Convert.ToDateTime(sEOL).ToString("yyyy/MM/dd HH:mm", CultureInfo.CreateSpecificCulture("en-US")) + "'") + ","
                                 + "N'" + CAccessGateway.msLoginName + "',"
                                 + (sDate == "" ? "null" : "N'" + Convert.ToDateTime(sDate).ToString("yyyy/MM/dd HH:mm", CultureInfo.CreateSpecificCulture("en-US")) + "'") + ","
                                 + sApproveDate
                                 + "N'" + CAccessGateway.msLoginName + "',"
                                 + (sDate == "" ? "null" : "N'" + Convert.ToDateTime(sDate).ToString("yyyy/MM/dd HH:mm", CultureInfo.CreateSpecificCulture("en-US")) + "'") + ","
                                 + CAccessGateway.miServerId + ", 0 ,N'"
                                 + CAccessGateway.CompileSQL(oDsPart.Tables[0].Rows[0]["CLBTR_PART_NO"].ToString()) + "',N'"
                                 + CAccessGateway.CompileSQL(oDsPart.Tables[0].Rows[0]["MANUFACTURER_PART_NO"].ToString()) + "',"
                                 + (oDsPart.Tables[0].Rows[0]["COST"].ToString() == string.Empty ? "null" : NumericLiteral(oDsPart.Tables[0].Rows[0]["COST"])) + ","
                                 + NumericLiteral(oDsPart.Tables[0].Rows[0]["IMAGE_ID"]) + ","
                                 + sShape + ","
                                 + iPartStatus
                                 + "," + (oDsPart.Tables[0].Rows[0]["DIM_VALUE_1"].ToString() == string.Empty ? "null" : "N'" + CAccessGateway.CompileSQL(oDsPart.Tables[0].Rows[0]["DIM_VALUE_1"].ToString()) + "'")
                                 + "," + (oDsPart.Tables[0].Rows[0]["DIM_VALUE_2"].ToString() == string.Empty ? "null" : "N'" + CAccessGateway.CompileSQL(oDsPart.Tables[0].Rows[0]["DIM_VALUE_2"].ToString()) + "'")
                                 + "," + (oDsPart.Tables[0].Rows[0]["DIM_VALUE_3"].ToString() == string.Empty ? "null" : "N'" + CAccessGateway.CompileSQL(oDsPart.Tables[0].Rows[0]["DIM_VALUE_3"].ToString()) + "'")
                                 + "," + (oDsPart.Tables[0].Rows[0]["DIM_VALUE_4"].ToString() == string.Empty ? "null" : "N'" + CAccessGateway.CompileSQL(oDsPart.Tables[0].Rows[0]["DIM_VALUE_4"].ToString()) + "'")
                                 + "," + (oDsPart.Tables[0].Rows[0]["DIM_VALUE_5"].ToString() == string.Empty ? "null" : "N'" + CAccessGateway.CompileSQL(oDsPart.Tables[0].Rows[0]["DIM_VALUE_5"].ToString()) + "'")
                                 + "," + (oDsPart.Tables[0].Rows[0]["DIM_VALUE_6"].ToString() == string.Empty ? "null" : "N'" + CAccessGateway.CompileSQL(oDsPart.Tables[0].Rows[0]["DIM_VALUE_6"].ToString()) + "'")
                                 + "," + (oDsPart.Tables[0].Rows[0]["DIM_VALUE_7"].ToString() == string.Empty ? "null" : "N'" + CAccessGateway.CompileSQL(oDsPart.Tables[0].Rows[0]["DIM_VALUE_7"].ToString()) + "'")
                                 + "," + (oDsPart.Tables[0].Rows[0]["DIM_VALUE_8"].ToString() == string.Empty ? "null" : "N'" + CAccessGateway.CompileSQL(oDsPart.Tables[0].Rows[0]["DIM_VALUE_8"].ToString()) + "'")
                                 + "," + (oDsPart.Tables[0].Rows[0]["DIM_VALUE_9"].ToString() == string.Empty ? "null" : "N'" + CAccessGateway.CompileSQL(oDsPart.Tables[0].Rows[0]["DIM_VALUE_9"].ToString()) + "'")
                                 + "," + (oDsPart.Tables[0].Rows[0]["UNIT_WEIGHT"].ToString() == string.Empty ? "null" : "N'" + CAccessGateway.CompileSQL(oDsPart.Tables[0].Rows[0]["UNIT_WEIGHT"].ToString()) + "'") 
                                 + ") ";


                    //********************Save Part Plant data
                    if (oDsPart.Tables.Contains("PartPlantDetails") && oDsPart.Tables["PartPlantDetails"].Rows.Count > 0)
                    {
                        // Only the first row of PartPlantDetails is used. ATT1 to ATT15 are always
                        // written as N-quoted strings, so empty attributes are stored as empty
                        // strings, not null.
                        this.ssql[1] = "Insert into PART_PLANT (PART_ID,PLANT_ID,ATT1,ATT2,ATT3,ATT4,ATT5,ATT6,ATT7,ATT8,ATT9,ATT10, ATT11,ATT12,ATT13,ATT14,ATT15 ) VALUES (N'"
                                          + iNewPartID + "',N'"
                                          + CAccessGateway.miServerId + "',N'"
                                          + CAccessGateway.CompileSQL(oDsPart.Tables["PartPlantDetails"].Rows[0]["ATT1"].ToString()) + "' ,N'"
                                          + CAccessGateway.CompileSQL(oDsPart.Tables["PartPlantDetails"].Rows[0]["ATT2"].ToString()) + "',N'"
                                          + CAccessGateway.CompileSQL(oDsPart.Tables["PartPlantDetails"].Rows[0]["ATT3"].ToString()) + "' ,N'"
                                          + CAccessGateway.CompileSQL(oDsPart.Tables["PartPlantDetails"].Rows[0]["ATT4"].ToString()) + "',N'"
                                          + CAccessGateway.CompileSQL(oDsPart.Tables["PartPlantDetails"].Rows[0]["ATT5"].ToString()) + "' ,N'"
                                          + CAccessGateway.CompileSQL(oDsPart.Tables["PartPlantDetails"].Rows[0]["ATT6"].ToString()) + "',N'"
                                          + CAccessGateway.CompileSQL(oDsPart.Tables["PartPlantDetails"].Rows[0]["ATT7"].ToString()) + "' ,N'"
                                          + CAccessGateway.CompileSQL(oDsPart.Tables["PartPlantDetails"].Rows[0]["ATT8"].ToString()) + "',N'"
                                          + CAccessGateway.CompileSQL(oDsPart.Tables["PartPlantDetails"].Rows[0]["ATT9"].ToString()) + "' ,N'"
                                          + CAccessGateway.CompileSQL(oDsPart.Tables["PartPlantDetails"].Rows[0]["ATT10"].ToString()) + "',N'"
                                          + CAccessGateway.CompileSQL(oDsPart.Tables["PartPlantDetails"].Rows[0]["ATT11"].ToString()) + "' ,N'"
                                          + CAccessGateway.CompileSQL(oDsPart.Tables["PartPlantDetails"].Rows[0]["ATT12"].ToString()) + "',N'"
                                          + CAccessGateway.CompileSQL(oDsPart.Tables["PartPlantDetails"].Rows[0]["ATT13"].ToString()) + "' ,N'"
                                          + CAccessGateway.CompileSQL(oDsPart.Tables["PartPlantDetails"].Rows[0]["ATT14"].ToString()) + "',N'"
                                          + CAccessGateway.CompileSQL(oDsPart.Tables["PartPlantDetails"].Rows[0]["ATT15"].ToString()) + "' )";
                    }

                    // Leaves 1 only when the cell holds "1"; any other text, including empty,
                    // leaves 0.
                    int.TryParse(oDsPart.Tables[0].Rows[0]["IS_DESIGN_DRIVEN"].ToString(), out iDesignDriven);

                    // For design-driven parts, the linked geno keys recorded for the part's
                    // GENO_KEY are copied as object links to the new PART_ID. Convert.ToInt32 on
                    // GENO_KEY throws on an empty or non-numeric key, which ends in the catch
                    // block.
                    if (oDsPart.Tables[0].Columns.Contains("IS_DESIGN_DRIVEN") && iDesignDriven == 1)
                    {
                        StringBuilder sbGenoLinkInserts = new StringBuilder();
                        ssqlDocument = new string[1];

                        //This will return the LINKED_GENO_KEY for the part's geno key
                        ssqlDocument[0] = "*, SELECT LINKED_GENO_KEY"
                                            + " FROM DP_LEVEL_LINK_GENO"
                                            + " WHERE  OBJECT_GENO_KEY = " + Convert.ToInt32(oDsPart.Tables[0].Rows[0]["GENO_KEY"].ToString())
                                            + "  AND OBJECT = " + (int)CEnum.eINCLDocRelObject.Parts + " ";

                        // sErr from this read is not checked; an empty or failed result adds no
                        // link inserts.
                        CAccessGateway.GetData(ssqlDocument, ref DsDocsAssociated, ref sErr);
                        if (DsDocsAssociated != null && DsDocsAssociated.Tables.Count > 0 && DsDocsAssociated.Tables[0].Rows.Count > 0)
                        {
                            foreach (DataRow dr in DsDocsAssociated.Tables[0].Rows)
                            {
                                // Statements are joined with ";" into one string, so the whole set
                                // travels in ssql[3]; two linked keys give two INSERTs separated
                                // by one semicolon.
                                if (sbGenoLinkInserts.Length > 0) { sbGenoLinkInserts = sbGenoLinkInserts.Append(";"); }
                                sbGenoLinkInserts = sbGenoLinkInserts.Append(
                                "INSERT INTO DP_OBJECT_LINK_GENO (LINKED_GENO_KEY,OBJECT_ID,OBJECT)"
                                + " Values( " + Convert.ToInt32(dr["LINKED_GENO_KEY"].ToString()) + " , " + iNewPartID + " , " + (int)CEnum.eINCLDocRelObject.Parts + ")");
                            }

                            // ssql[3] stays null when no linked keys were found, and the vendor
                            // step below tests for that.
                            ssql[3] = sbGenoLinkInserts.ToString();
                        }
                    }

                    if (oDsPart.Tables.Contains("Conv_Type_Details") && oDsPart.Tables["Conv_Type_Details"].Rows.Count > 0)
                    {
                        // Starts empty so the first row's INSERT begins the string with no
                        // separator; later rows add ";" first.
                        this.ssql[2] = string.Empty;

                        foreach (DataRow drUOMConv in oDsPart.Tables["Conv_Type_Details"].Rows)
                        {
                            if (this.ssql[2].ToString() == string.Empty)
                            {
                                this.ssql[2] = "Insert into PART_UOM_CONV_FACTOR (PART_ID,CON_ID,CON_TYPE,CON_UOM,CON_FACT )";
                            }
                            else
                            {
                                this.ssql[2] = this.ssql[2] + ";Insert into PART_UOM_CONV_FACTOR (PART_ID,CON_ID,CON_TYPE,CON_UOM,CON_FACT )";
                            }


                            // Each row's VALUES clause is appended after its own INSERT header,
                            // giving one complete statement per row.
                            this.ssql[2] += " VALUES (" + iNewPartID + "," + NumericLiteral(drUOMConv["CON_ID"]) + " ,N'" + CAccessGateway.CompileSQL(drUOMConv["CON_TYPE"].ToString()) + "',N'"
                                                     + CAccessGateway.CompileSQL(drUOMConv["CON_UOM"].ToString()) + "' ," + NumericLiteral(drUOMConv["CON_FACT"]) + " )";
                        }
                    }

                    if (oDsPart.Tables.Contains("PART_VENDORS") && oDsPart.Tables["PART_VENDORS"].Rows.Count > 0)
                    {
                        foreach (DataRow dr in oDsPart.Tables["PART_VENDORS"].Rows)
                        {
                            // ssql[3] may already hold geno-link inserts. In that case vendor
                            // inserts are appended after them with ";", so both sets run from the
                            // same slot. When it is null, the first vendor row starts the string.
                            if (this.ssql[3] == null)
                            {
                                // PRIORITY goes through Convert.ToInt32, which throws on an empty
                                // or non-numeric cell and aborts creation through the catch block.
                                this.ssql[3] = "Insert into PART_SOURCE_VENDOR_DETAILS (PART_ID,PRIORITY,VENDOR_CODE,VENDOR_REMARKS ) VALUES (N'"
                                            + iNewPartID + "',"
                                            + Convert.ToInt32(dr["PRIORITY"].ToString()) + ",N'"
                                            + CAccessGateway.CompileSQL(dr["VENDOR_CODE"].ToString()) + "',N'"
                                            + CAccessGateway.CompileSQL(dr["VENDOR_REMARKS"].ToString()) + "')";
                            }
                            else
                            {
                                this.ssql[3] = this.ssql[3] + ";" + "Insert into PART_SOURCE_VENDOR_DETAILS (PART_ID,PRIORITY,VENDOR_CODE,VENDOR_REMARKS ) VALUES (N'"
                                            + iNewPartID + "',"
                                            + Convert.ToInt32(dr["PRIORITY"].ToString()) + ",N'"
                                            + CAccessGateway.CompileSQL(dr["VENDOR_CODE"].ToString()) + "',N'"
                                            + CAccessGateway.CompileSQL(dr["VENDOR_REMARKS"].ToString()) + "')";
                            }
                        }
                    }


                    // All statements built so far run in this one call, before the document links;
                    // if it does not return Success, nothing later runs and sErr becomes
                    // CreateMsg.
                    iValRet = CAccessGateway.ExecuteSQL(this.ssql, ref sResult, ref sErr);
                    if (iValRet != CEnum.ReturnCodes.Success)
                        throw (new System.Exception(sErr));

                    //****************Save Document Details**********
                    if (oDsPart != null && oDsPart.Tables.Contains("Doc_Details") && oDsPart.Tables["Doc_Details"].Rows.Count > 0)
                    {
                        // A local ssql array shadows the field inside this block and holds one
                        // INSERT per document row, so the field's part statements are left
                        // untouched.
                        string[] ssql = new string[oDsPart.Tables["Doc_Details"].Rows.Count];
                        string[] sResult1 = new string[oDsPart.Tables["Doc_Details"].Rows.Count];

                        int DesignDriven = 0;
                        // Read again here as 0 or 1 to choose each document's LINK_TYPE.
                        int.TryParse(oDsPart.Tables[0].Rows[0]["IS_DESIGN_DRIVEN"].ToString(), out DesignDriven);

                        for (int i = 0; i < oDsPart.Tables["Doc_Details"].Rows.Count; i++)
                        {
                            DRow = oDsPart.Tables["Doc_Details"].Rows[i];
                            int.TryParse(DRow["IDOC_ID"].ToString(), out IDOC_ID);
                            int.TryParse(DRow["REVISION_NO"].ToString(), out REVISION_NO);
                            AL_DESC = DRow["LINKED_REFERED_DESC"].ToString();

                            // LINK_TYPE rule: a "LINK" row on a design-driven part gets 0, and
                            // every other case gets 1. For example, LR "LINK" with
                            // IS_DESIGN_DRIVEN "1" gives 0, LR "LINK" with "0" gives 1, and any
                            // other LR text gives 1.
                            if (DRow["LR"].ToString().Equals("LINK"))
                            {
                                if (DesignDriven == 1) { LR = 0; }
                                else LR = 1;//part driven
                            }
                            else
                            {
                                LR = 1; //part driven
                            }

                            // DOC_REVNO takes the parsed REVISION_NO, which is 0 when the cell was
                            // not an integer; the description is N-quoted after CompileSQL.
                            ssql[i] = "INSERT INTO PART_DOCUMENTS (PART_ID,IDOC_ID,LINK_TYPE,LINKED_REFERED_DESC,DOC_REVNO)"
                               + "VALUES (" + iNewPartID + "," + IDOC_ID + ","
                                   +
                               LR + ",N'"
                                  + CAccessGateway.CompileSQL(AL_DESC) + "'," + REVISION_NO + ")";

                        }

                        // This result overwrites iValRet, and the check below reads it.
                        iValRet = CAccessGateway.ExecuteSQL(ssql, ref sResult1, ref sErr);

                    }

                    // When there were no document rows, iValRet still holds the Success from the
                    // main batch, so this check passes.
                    if (iValRet != CEnum.ReturnCodes.Success)
                    {
                        throw (new System.Exception(sErr));
                    }


                    //Link To Plant

                    iRet = oLinkToPlant.LinkToPlant((int)CEnum.eObjType.Part, iNewPartID, CAccessGateway.miPlantID, 0, ref sErr);
                    // cPlant calls report success as 1; any other value becomes an exception with
                    // a fixed message, so the caller does not see the sErr text from the call.
                    if (iRet != 1)
                    {
                        iValRet = CEnum.ReturnCodes.Error;
                        throw (new System.Exception("Failed to retrieve plant related data."));
                    }


                    // Attributes are read through the same cPlant instance after linking; when no
                    // rows come back, the save step is skipped and creation still succeeds.
                    iRet = oLinkToPlant.GetAttributes(ref oDsAttributes, ref sErr);
                    if (iRet != 1)
                    {
                        iValRet = CEnum.ReturnCodes.Error;
                        throw (new System.Exception("Failed to retrieve attributes related data."));
                    }

                    if (oDsAttributes != null && oDsAttributes.Tables.Count > 0 && oDsAttributes.Tables[0].Rows.Count > 0)
                    {
                        // The filled attribute DataSet is saved against the new part id and the
                        // current plant id.
                        iRet = oLinkToPlant.SaveAttributeValues(iNewPartID, (int)CEnum.eObjType.Part, 0, CAccessGateway.miPlantID, ref oDsAttributes, ref sErr);
                        if (iRet != 1)
                        {
                            iValRet = CEnum.ReturnCodes.Error;
                            throw (new System.Exception("Failed to save attributes data."));
                        }
                    }

                    //Retrieve Part number and send back
                    DataSet dsRetrievePart = new DataSet();
                    // Slot 0 of the field array is reused for a read of the stored row, so the
                    // PART_NO actually saved is copied back into the caller's DataSet.
                    this.ssql[0] = "*,SELECT * FROM PART_MASTER WHERE PART_ID = " + iNewPartID;
                    CAccessGateway.GetData(this.ssql, ref dsRetrievePart, ref this.sErr);

                    // If the read returns no row, the caller's PART_NO stays as submitted; sErr
                    // from the read is not checked.
                    if (dsRetrievePart != null && dsRetrievePart.Tables.Count > 0 && dsRetrievePart.Tables[0].Rows.Count > 0)
                    {
                        oDsPart.Tables[0].Rows[0]["PART_NO"] = dsRetrievePart.Tables[0].Rows[0]["PART_NO"].ToString();
                    }

                    // Reached only after every step above has passed; the new id and the status
                    // message flow back to the caller through the ref parameters.
                    iRetval = CEnum.ReturnCodes.Success;
                    riPartId = iNewPartID;
                    CreateMsg = sRetMessage;

                }
            }
            catch (Exception Excep)
            {
                // Every thrown error ends here and its message becomes CreateMsg. iRetval stays
                // Error and riPartId is not set, but iPartStatus may already hold the chosen
                // status, and statements that already ran are not undone here.
                CreateMsg = Excep.Message;
            }
            finally
            {
                // Clears locals only; the return value and the ref parameters are not affected.
                sResult = null;
                sDate = null;
                sEOL = null;
                sShape = null;
                sWork_Flow_Team_ID = null;
            }
            return iRetval;
        }

    }
}
