/*
 * Builds SQL text for reading part records and hands it to CAccessGateway.GetData, which fills the
 * caller's DataSet. Several statements can be joined with semicolons into one string, and the code
 * relies on the result tables arriving in statement order, because it renames them by position.
 * Every method follows the same steps: build the text, call GetData, turn an Error result into an
 * exception carrying sErr, then catch it into the caller's message parameter and return a
 * ReturnCodes value. The first GetPartDetails overload gathers sixteen result sets for one part.
 * The other methods return a part list, an empty part schema, a prefix search, a part's
 * accessories, substitutes and tools, and the BOMs that use a part.
 */
using System;
using System.Data;
using Shared;
using static WBizLogics.CConstants;
using static WBizLogics.CEnum;

namespace WBizLogics
{
    /// <summary>
    /// CLASS DESC:(Class for getting Part Details from or to the Database)
    /// </summary>
    public partial class CPartMaster
    {
        #region "Public Methods"

        /// <summary>
        /// This method will get the overall part details
        /// </summary>
        public ReturnCodes GetPartDetails(int iPartId, ref DataSet oDs, ref string PartDetailErr, ref CEnum.ReturnCodes eRetVal)
        {
            // GetData takes an array of command strings, so the whole batch travels as the single
            // element of this array.
            string[] sSql = new string[1];

            ReturnCodes RetVal = ReturnCodes.Error;

            // One slot for each GeneralInfoDs member used below. Each of the 16 members must map
            // to a distinct index below 16; otherwise a slot stays null or the assignment throws
            // before the query runs.
            string[] sArSql = new string[16];
            string[] sArCon = new string[1];
            int iIndex = 0;

            try
            {
                // The leading "*," marks the first statement of the batch, and the other methods
                // in this file use the same prefix on their first statement. Because
                // REV_SERIES_HDR_MST and UOM_MSTR are comma-joined and matched in the WHERE
                // clause, a part with no matching UOM or revision series returns no row at all.
                // The left joins to PART_PLANT and PLANT_OBJECTS are on the part id only, so a
                // part in several plants yields one row per plant match, not a single row.
                sArSql[(int)(GeneralInfoDs.General)] = "*,SELECT  PO.OBJECT_ERP_STATUS as ERP_STATUS,"
                                                           + "PM.[PART_ID],PM.[PART_NO],PM.[PART_DESC],PM.[PART_LONG_DESC],PM.[GENO_KEY],PM.[REV_SERIES_ID],"
                                                           + "PM.[INT_REV_NO],PM.[INT_VER_NO],PM.[UOM_CODE],PM.[SOURCE_ID],PM.[PART_TYPE_ID],PM.[PART_STATUS],"
                                                          + "PM.[IS_UNDER_REV],PM.[IS_DESIGN_DRIVEN],PM.[IS_CONFIGURABLE],PM.[IS_APPROVAL_REQD],PM.[IS_CIR_REF_REQD],"
                                                          + "PM.[IS_ASSEMBLY],PM.[IS_WF_REQD],PM.[WORK_FLOW_TEAM_ID],PM.[OLD_PART_NO],PM.[HAS_DOCUMENTS],"
                                                          + "PM.[COMMENT_ON_CURRENT_STATUS],PM.[END_OF_LIFE],PM.[CREATED_BY],PM.[CREATED_ON],PM.[LAST_EDITED_BY],"
                                                          + "PM.[LAST_EDITED_ON],PM.[APPROVED_BY],PM.[APPROVED_ON],PM.[REJECTED_BY],PM.[REJECTED_ON],"
                                                          + "PM.[RELEASED_BY],PM.[RELEASED_ON],PM.[REVISED_BY],PM.[REVISED_ON],PM.[OBSOLETED_BY],PM.[OBSOLETED_ON],"
                                                          + "PM.[REVOKED_BY],PM.[REVOKED_ON],PM.[SRV_ID],PM.[PART_ORIGIN],PM.[CLBTR_PART_NO],PM.[COST],PM.[IMAGE_ID],"
                                                          + "PM.[SHAPE_ID],PM.[DIM_VALUE_1],PM.[DIM_VALUE_2],PM.[DIM_VALUE_3],PM.[DIM_VALUE_4],PM.[DIM_VALUE_5],"
                                                          + "PM.[DIM_VALUE_6],PM.[DIM_VALUE_7],PM.[DIM_VALUE_8],PM.[DIM_VALUE_9],PM.[MANUFACTURER_PART_NO],"
                                                          + "PM.[IS_ASSEMBLY_DRIVEN],PM.[INT_REV_NO_INDEX],PM.[WEIGHT_UOM],PM.[UNIT_WEIGHT],PM.[VALID_FROM],PM.[EFFECTIVE_DATE],"
                                           + "PP.*,RSDM.EXTERNAL_REV_NO, UM.UOM ,  "
                                            + " PTM.PART_TYPE_CODE , SM.*,SM1.*,"
                                            + " WTM.WF_TEAM_NAME AS WORK_FLOW_TEAM_CODE ,'' AS PART_LENGTH ,  "
                                            + " RSHM.DESCR as REV_SERIES ,UUM.UOM AS WEIGHT_UOM_DESC,PLM.PLANT_CODE,PLM.PLANT_DESC "
                     + " FROM REV_SERIES_HDR_MST RSHM,UOM_MSTR UM,PART_MASTER PM "
                                            + "  LEFT OUTER JOIN SHAPE_MASTER SM ON SM.SHAPE_ID=PM.SHAPE_ID "
                                             + " LEFT OUTER JOIN SOURCE_MASTER SM1 ON SM1.SOURCE_ID=PM.SOURCE_ID "
                                            + " LEFT OUTER JOIN REV_SERIES_DTL_MSTR RSDM "
                                     + " on  RSDM.REV_SERIES_ID=PM.REV_SERIES_ID and RSDM.INTERNAL_REV_NO=PM.INT_REV_NO_INDEX "
                                            + " LEFT OUTER JOIN PART_TYPE_MASTER PTM ON PM.PART_TYPE_ID=PTM.PART_TYPE_ID "
                                            + " LEFT OUTER JOIN PART_PLANT PP ON PM.PART_ID=PP.PART_ID "
                                     + " LEFT OUTER JOIN WF_TEAM_MST WTM ON WTM.WF_TEAM_ID=PM.WORK_FLOW_TEAM_ID "
                                      + "LEFT OUTER JOIN PLANT_OBJECTS PO ON PM.PART_ID=PO.OBJECT_ID and PO.OPERATION_TYPE=0 and PO.OBJECT_TYPE=2 "
                                    + "LEFT OUTER JOIN PLANT_MASTER PLM ON PLM.PLANT_ID=PO.PLANT_ID "
                                            + " LEFT OUTER JOIN UOM_MSTR UUM ON UUM.UOM_CODE=PM.WEIGHT_UOM "
                                     + " where PM.PART_ID= " + iPartId.ToString()
                                     + " and UM.UOM_CODE=PM.UOM_CODE "
                                     + " and RSHM.REV_SERIES_ID=PM.REV_SERIES_ID ";


                // A UNION of five branches. The first two give placeholder 'R'/'LINK' rows for
                // genealogy keys linked to a design-driven part (IS_DESIGN_DRIVEN=1) but not
                // covered by its documents. The second of these excludes only documents whose
                // LINK_TYPE is not 1. LINK_TYPE 0 documents become 'R' when their genealogy key is
                // linked and 'UR' with LEVEL_DESCRIPTION 'UNRESERVED' when it is not. LINK_TYPE 1
                // documents become 'REFER' rows. UNION drops rows that are identical across
                // branches.
                sArSql[(int)(GeneralInfoDs.DocDetails)] = "SELECT LINKED_GENO_KEY,RESERVE_TYPE = 'R',G.GENEALOGY_STRING,LR = 'LINK',IDOC_ID = '',DOC_NO = '',DOC_DESCRIPTION = '',SHEET_NO = '',NO_OF_SHEETS = '',SHEET_SIZE = '',"
                                                   +" SHT_DESC = '',DOC_STATUS = '',DOC_STATUS_DESC = '',COUT_BY = '',COUT_ICON = '',DOC_TYPE = '',FILE_TYPE = '',INT_REV_NO= '',REV_NO_VALUE = '',LINKED_REFERED_DESC = '',"
                                                   + " LEVEL_DESCRIPTION = G.GENEALOGY_STRING FROM DP_OBJECT_LINK_GENO DOLG LEFT JOIN GENEALOGY G " 
                                                   + " ON G.GENO_KEY = DOLG.LINKED_GENO_KEY INNER JOIN PART_MASTER PM ON PM.PART_ID =DOLG.OBJECT_ID "
                                                   + " AND DOLG.OBJECT=2 AND PM.IS_DESIGN_DRIVEN=1 "
                                                   + " WHERE LINKED_GENO_KEY NOT IN(SELECT D.GENO_KEY FROM PART_DOCUMENTS P "
                                                   + " LEFT JOIN DOC_INFO D ON P.IDOC_ID=D.IDOC_ID LEFT JOIN GENEALOGY G ON D.GENO_KEY=G.GENO_KEY "
                                                   + " WHERE PART_ID=" + iPartId + ") AND OBJECT_ID=" + iPartId
                                                   + " UNION SELECT LINKED_GENO_KEY,RESERVE_TYPE = 'R',G.GENEALOGY_STRING,LR = 'LINK',IDOC_ID = '',DOC_NO = '',DOC_DESCRIPTION = '',"
                                                   + " SHEET_NO = '',NO_OF_SHEETS = '',SHEET_SIZE = '',SHT_DESC = '',DOC_STATUS = '',DOC_STATUS_DESC = '',COUT_BY = '',COUT_ICON = '',DOC_TYPE = '',FILE_TYPE = '',INT_REV_NO= '',"
                                                   + " REV_NO_VALUE = '',LINKED_REFERED_DESC = '',LEVEL_DESCRIPTION = G.GENEALOGY_STRING FROM DP_OBJECT_LINK_GENO DOLG LEFT JOIN GENEALOGY G "
                                                   + " ON G.GENO_KEY = DOLG.LINKED_GENO_KEY INNER JOIN PART_MASTER PM ON PM.PART_ID =DOLG.OBJECT_ID AND DOLG.OBJECT=2 AND PM.IS_DESIGN_DRIVEN=1 "
                                                   + " WHERE LINKED_GENO_KEY NOT IN(SELECT D.GENO_KEY FROM PART_DOCUMENTS P LEFT JOIN DOC_INFO D ON P.IDOC_ID=D.IDOC_ID "
                                                   + " LEFT JOIN GENEALOGY G ON D.GENO_KEY=G.GENO_KEY WHERE PART_ID=" + iPartId + " AND P.LINK_TYPE <> 1) AND OBJECT_ID=" + iPartId
                                                   + " UNION SELECT D.GENO_KEY,RESERVE_TYPE = 'R',G.GENEALOGY_STRING,LR = 'LINK',D.IDOC_ID,D.DOC_NO,D.DOC_DESCRIPTION,"
                                                   + " D.SHEET_NO,D.NO_OF_SHEETS,D.SHEET_SIZE,DSM.SHT_DESC,D.DOC_STATUS,DOC_STATUS_DESC = '',FI.COUT_BY,(CASE ISNULL(FI.COUT_BY,'')"
                                                   + " WHEN '' THEN FI.FILE_TYPE ELSE '.CHECKOUTICON' END)AS COUT_ICON ,FI.DOC_TYPE,FI.FILE_TYPE,D.INT_REV_NO,D.REV_NO_VALUE,LINKED_REFERED_DESC,"
                                                   + " LEVEL_DESCRIPTION = G.GENEALOGY_STRING FROM PART_DOCUMENTS P LEFT JOIN DOC_INFO D ON P.IDOC_ID=D.IDOC_ID INNER JOIN FILE_INDEX FI "
                                                   + " ON FI.FILE_ID = D.FILE_ID "
                                                   + " LEFT JOIN DOC_SIZE_MSTR DSM ON DSM.SHT_SIZE = D.SHEET_SIZE LEFT JOIN GENEALOGY G ON D.GENO_KEY=G.GENO_KEY "
                                                   + " WHERE PART_ID=" + iPartId + " AND P.LINK_TYPE = 0 "
                                                   + " AND D.GENO_KEY IN(SELECT LINKED_GENO_KEY FROM DP_OBJECT_LINK_GENO WHERE OBJECT_ID=" + iPartId + ") "
                                                   + " UNION SELECT D.GENO_KEY,RESERVE_TYPE = 'UR',G.GENEALOGY_STRING,LR = 'LINK',D.IDOC_ID,D.DOC_NO,D.DOC_DESCRIPTION,D.SHEET_NO,"
                                                   + " D.NO_OF_SHEETS,D.SHEET_SIZE,DSM.SHT_DESC,D.DOC_STATUS,DOC_STATUS_DESC = '',FI.COUT_BY,(CASE ISNULL(FI.COUT_BY,'') WHEN '' THEN FI.FILE_TYPE "
                                                   + " ELSE '.CHECKOUTICON' END)AS COUT_ICON ,FI.DOC_TYPE,FI.FILE_TYPE,D.INT_REV_NO,D.REV_NO_VALUE,LINKED_REFERED_DESC,LEVEL_DESCRIPTION ='UNRESERVED' "
                                                   + " FROM PART_DOCUMENTS P LEFT JOIN DOC_INFO D ON P.IDOC_ID=D.IDOC_ID INNER JOIN"
                                                   + " FILE_INDEX FI ON FI.FILE_ID = D.FILE_ID  LEFT JOIN DOC_SIZE_MSTR DSM ON DSM.SHT_SIZE = D.SHEET_SIZE "
                                                   + " LEFT JOIN GENEALOGY G ON D.GENO_KEY=G.GENO_KEY WHERE PART_ID=" + iPartId + " AND P.LINK_TYPE = 0"
                                                   + " AND D.GENO_KEY NOT IN(SELECT LINKED_GENO_KEY FROM DP_OBJECT_LINK_GENO WHERE OBJECT_ID=" + iPartId + ") "
                                                   + " UNION SELECT D.GENO_KEY,RESERVE_TYPE = '',G.GENEALOGY_STRING,LR = 'REFER',D.IDOC_ID,D.DOC_NO,D.DOC_DESCRIPTION,D.SHEET_NO,"
                                                   + " D.NO_OF_SHEETS,D.SHEET_SIZE,DSM.SHT_DESC,D.DOC_STATUS,DOC_STATUS_DESC = '',FI.COUT_BY,(CASE ISNULL(FI.COUT_BY,'') WHEN '' THEN FI.FILE_TYPE "
                                                   + " ELSE '.CHECKOUTICON' END)AS COUT_ICON ,FI.DOC_TYPE,FI.FILE_TYPE,D.INT_REV_NO,D.REV_NO_VALUE,LINKED_REFERED_DESC,"
                                                   + " LEVEL_DESCRIPTION = G.GENEALOGY_STRING FROM PART_DOCUMENTS P LEFT JOIN DOC_INFO D ON P.IDOC_ID=D.IDOC_ID INNER JOIN FILE_INDEX FI "
                                                   + " ON FI.FILE_ID = D.FILE_ID "
                                                   + " LEFT JOIN DOC_SIZE_MSTR DSM ON DSM.SHT_SIZE = D.SHEET_SIZE LEFT JOIN GENEALOGY G ON D.GENO_KEY=G.GENO_KEY WHERE PART_ID=" + iPartId
                                                   + " AND P.LINK_TYPE = 1";
                
                
               



                // Accessories: parts listed against this part in PART_ACC_SUB_TOOLS with the ACC
                // association code; the next two statements differ only in the code, SUB or TOOL.
                sArSql[(int)(GeneralInfoDs.ACC)] = "SELECT PM.*  FROM PART_MASTER PM  where  PM.PART_ID "
                                             + " in( select ACC_SUB_TOOL_PART_ID from PART_ACC_SUB_TOOLS where PART_ID = " + iPartId + " and ACC_SUB_TOOL="
                                             + Convert.ToInt32(Enumerators.Part_Asso_Type.ACC) + " ) ";

                sArSql[(int)(GeneralInfoDs.SUB)] = "SELECT PM.*  FROM PART_MASTER PM  where  PM.PART_ID "
                                             + " in( select ACC_SUB_TOOL_PART_ID from PART_ACC_SUB_TOOLS where PART_ID = " + iPartId + " and ACC_SUB_TOOL="
                                             + Convert.ToInt32(Enumerators.Part_Asso_Type.SUB) + " ) ";

                sArSql[(int)(GeneralInfoDs.TOOL)] = " SELECT PM.*  FROM PART_MASTER PM  where  PM.PART_ID "
                                             + " in( select ACC_SUB_TOOL_PART_ID from PART_ACC_SUB_TOOLS where PART_ID = " + iPartId + " and ACC_SUB_TOOL="
                                             + Convert.ToInt32(Enumerators.Part_Asso_Type.TOOL) + " ) ";

                // Plants (rows of SERVER_MST) that have a PART_PLANT row for this part, each
                // carrying the part number and a SELECTED flag that starts at 0.
                sArSql[(int)(GeneralInfoDs.AVAIL)] = " SELECT SM.SERVER_ID as PLANT_ID,SM.SERVER_DESC as PLANT_DESC,"
                                                    + "(select PART_NO from Part_Master where PART_ID= " + iPartId + " )as PART_NO,0 as SELECTED  FROM PART_PLANT PP,SERVER_MST SM"
                       + " where PP.PLANT_ID=SM.SERVER_ID and   PP.PART_ID=" + iPartId;

                // The complement of the previous statement: servers with no PART_PLANT row for
                // this part. Together the two cover every SERVER_MST row once.
                sArSql[(int)(GeneralInfoDs.NAVAIL)] = " SELECT SM.SERVER_ID  as PLANT_ID,SM.SERVER_DESC as PLANT_DESC,"
                                                     + "(select PART_NO from Part_Master where PART_ID= " + iPartId + " ) as PART_NO,0 as SELECTED  "
                                                     + " FROM SERVER_MST SM where  SM.SERVER_ID not in ( SELECT PP.PLANT_ID FROM PART_PLANT PP where PP.PART_ID="
                      + iPartId + ") ";

                // Plant-specific attributes only for the server this process is connected to,
                // given by CAccessGateway.miServerId; an empty table means the part has no row for
                // that plant.
                sArSql[(int)(GeneralInfoDs.PLNTATTR)] = " SELECT PP.* FROM PART_PLANT PP where PP.PART_ID=" + iPartId + " and PP.PLANT_ID = " + CAccessGateway.miServerId;

                // Reverse lookup: parts that list this part as accessory, substitute or tool, with
                // the CASE turning the numeric association code into the Part_Used_In name. The
                // null BOM columns give it the same
                // ID/NO/DESCRIPTION/USEDAS/BOM_ID/BOM_USAGE_ID/BOM_ALT columns as GetPartUsedBOM's
                // result, plus CHILD_PART_ID.
                sArSql[(int)(GeneralInfoDs.USEDLIST)] = " SELECT DISTINCT PM.PART_ID as ID,  PM.PART_NO as NO,PM.PART_DESC as DESCRIPTION,  (SELECT  "
                                                    + " CASE AST.ACC_SUB_TOOL  WHEN " + Convert.ToInt32(Enumerators.Part_Asso_Type.ACC) + " THEN N'" + Enumerators.Part_Used_In.ACC.ToString()
                                                    + "'  WHEN " + Convert.ToInt32(Enumerators.Part_Asso_Type.SUB) + " THEN "
                                                    + " N'" + Enumerators.Part_Used_In.SUB.ToString() + "'  WHEN " + Convert.ToInt32(Enumerators.Part_Asso_Type.TOOL) + " THEN N'"
                                  + Enumerators.Part_Used_In.TOOL.ToString() + "'  END )"
                                   + " AS USEDAS ,NULL as BOM_ID,'' as BOM_USAGE_ID,NULL as BOM_ALT,NULL AS CHILD_PART_ID"
                      + " FROM PART_ACC_SUB_TOOLS AST  "
                        + " inner join PART_MASTER PM ON PM.PART_ID=AST.PART_ID"
                      + "  AND AST.ACC_SUB_TOOL_PART_ID = " + iPartId;

                // Not filtered by part: every CONFIG_PART row is returned with its revision series
                // description.
                sArSql[(int)(GeneralInfoDs.ControllSettings)] = " Select C.*,R.DESCR From CONFIG_PART C left outer join REV_SERIES_HDR_MST R on c.REV_SERIES_ID=r.REV_SERIES_ID";




                // Unit conversion factors stored for this part, ordered by CON_TYPE. CTM and SHPM
                // are left joins, so a factor whose CON_ID has no row for the part's shape still
                // appears, with null type columns.
                sArSql[(int)(GeneralInfoDs.ConConId)] = " SELECT  CTM.CON_ID, CTM.CON_TYPE, CTM.CON_UOM, CTM.CON_FORMULA,"
                     + "SHAPE_CODE,CTM.SHAPE_ID,SHPM.UOM_CODE AS INPUT_UOM,PUCF.CON_FACT"
                     + "    FROM PART_UOM_CONV_FACTOR PUCF INNER JOIN PART_MASTER PM ON PM.PART_ID= PUCF.PART_ID"
                     + "  LEFT OUTER JOIN CONVERSION_TYPE_MASTER CTM ON CTM.SHAPE_ID= PM.SHAPE_ID AND CTM.CON_ID=PUCF.CON_ID "
                     + "  LEFT OUTER JOIN SHAPE_MASTER SHPM ON CTM.SHAPE_ID= SHPM.SHAPE_ID " +
                " where  PUCF.PART_ID= " + iPartId + "  order by  CTM.CON_TYPE ";



                // BOM headers in which this part is the parent.
                sArSql[(int)(GeneralInfoDs.BOM)] = " Select BH.BOM_ID,BH.BOM_CATEGORY_ID From BOM_HDR BH WHERE BH.PARENT_PART_ID = " + iPartId;

                
                // WHERE 1=0 returns no rows but keeps a table with the BOM columns at this
                // position, so the tables after it keep their indexes.
                sArSql[(int)(GeneralInfoDs.PCM)] = " Select BH.BOM_ID,BH.BOM_CATEGORY_ID From BOM_HDR BH WHERE 1=0";
                //Left Nav detail-Vendor part
                sArSql[(int)(GeneralInfoDs.PARTVENDORS)] = " SELECT PV.*,VHM.VENDOR_NAME FROM PART_SOURCE_VENDOR_DETAILS PV INNER JOIN VENDOR_HDR_MST VHM ON VHM.VENDOR_CODE=PV.VENDOR_CODE WHERE PV.PART_ID = " + iPartId + " ORDER BY PRIORITY";
               // Left Nav detail -Used List
                sArSql[(int)(GeneralInfoDs.USEDLISTNEW)] = "SELECT FH.FO_ID, FH.FO_NO AS ID, OM.ORDER_NO AS DESCRIPTION, N'" + Enumerators.Part_Used_In.FO.ToString() + "'  AS USEDAS"
                                                        + " FROM FO_HDR FH INNER JOIN FO_DTL FD ON FD.FO_ID=FH.FO_ID "
                                                        + " INNER JOIN ORDER_MASTER OM ON OM.ORDER_ID = FH.ORDER_ID WHERE FD.PART_ID = " + iPartId;
                // WBS tasks that reference this part through WBS_OBJECTS with LINK_TYPE 0 and
                // OBJECT_TYPE 2, matched on both task id and task revision, shown with the order
                // number.
                sArSql[(int)(GeneralInfoDs.USEDLIST_WBSTEMPLATE)] = "SELECT WD.TASK_ID AS ID, WD.TASK_NAME AS NO,OM.ORDER_NO AS DESCRIPTION, "
                                                                  + " N'" + Enumerators.Part_Used_In.WBS.ToString() + "'  AS USEDAS"
                                                                  + " FROM WBS_DETAILS WD INNER JOIN WBS_OBJECTS WO "
                                                                  + "  ON WD.TASK_ID = WO.TASK_ID AND WD.TASK_REVNO = WO.TASK_REV_NO INNER JOIN WBS_HEADER WH ON WH.WBS_ID = WD.WBS_ID "
                                                                  + " INNER JOIN ORDER_MASTER OM ON OM.ORDER_ID=WH.ORDER_ID WHERE WO.LINK_TYPE = 0 AND WO.OBJECT_TYPE = 2 "
                                                                  + " AND  WO.OBJECT_ID = " + iPartId;

                // Concatenation order, 0 through 15, fixes the order of the result tables; the
                // renaming below indexes them by the same enum values, so the two must stay in
                // step.
                sSql[0] = sArSql[0] + " ; " + sArSql[1] + " ; " + sArSql[2] + " ; " + sArSql[3] + " ; " + sArSql[4] + " ; " + sArSql[5] + " ; " + sArSql[6] + " ; " + sArSql[7] + ";"
                        + sArSql[8] + ";" + sArSql[9] + ";" + sArSql[10] + ";" + sArSql[11] + ";" + sArSql[12] + ";" + sArSql[13] + ";" + sArSql[14] + ";" + sArSql[15];

                // On success RetVal holds whatever GetData returned, and that value is returned,
                // not a separate Success.
                RetVal = CAccessGateway.GetData(sSql, ref oDs, ref sErr);
                if (RetVal == ReturnCodes.Error)
                {
                    // Routes a data-access error into the catch below, so the caller sees it in
                    // PartDetailErr.
                    throw (new Exception(sErr));
                }

                // Renaming by index throws if fewer tables came back; the catch then reports the
                // error. PCM, USEDLISTNEW and USEDLIST_WBSTEMPLATE are not renamed and keep the
                // names GetData gave them.
                oDs.Tables[(int)(GeneralInfoDs.General)].TableName = "General_Details";
                oDs.Tables[(int)(GeneralInfoDs.DocDetails)].TableName = "Doc_Details";
                oDs.Tables[(int)(GeneralInfoDs.ACC)].TableName = "Accessories";
                oDs.Tables[(int)(GeneralInfoDs.SUB)].TableName = "Substitutes";
                oDs.Tables[(int)(GeneralInfoDs.TOOL)].TableName = "Tools";
                oDs.Tables[(int)(GeneralInfoDs.AVAIL)].TableName = "Available_Plants";
                oDs.Tables[(int)(GeneralInfoDs.NAVAIL)].TableName = "Non_Available_Plants";
                oDs.Tables[(int)(GeneralInfoDs.PLNTATTR)].TableName = "Plant_Attributes";
                oDs.Tables[(int)(GeneralInfoDs.USEDLIST)].TableName = "Used_List";
                oDs.Tables[(int)GeneralInfoDs.ControllSettings].TableName = "Controll_Settings";
                oDs.Tables[(int)CEnum.GeneralInfoDs.ConConId].TableName = "Conv_Type_Details";
                oDs.Tables[(int)(GeneralInfoDs.BOM)].TableName = "BOM";
                oDs.Tables[(int)GeneralInfoDs.PARTVENDORS].TableName = "PART_VENDORS";
                // eRetVal is set only on this path; on failure it keeps the value the caller
                // passed in.
                eRetVal = ReturnCodes.Success;

            }
            catch (Exception reg)
            {
                // The exception message, either sErr from GetData or the message of any other
                // failure, goes back to the caller, and Error is returned.
                PartDetailErr = reg.Message;
                RetVal = ReturnCodes.Error;
            }
            finally
            {
                sArSql = null;
                sArCon = null;
            }
            return RetVal;
        }



        /// <summary>
        /// This method get the Part details for the list view
        /// </summary>
        public ReturnCodes GetPartDetails(ref Tools oTools, ref DataSet oDs, string PartFilter, ref string PartDetailErr)
        {

            // RetVal becomes Success only after GetData succeeds; any failure leaves it as Error.
            ReturnCodes RetVal = ReturnCodes.Error;
            ReturnCodes eRetVal = ReturnCodes.Error;
            int iAvgRecords = -1;
            string[] sSql = new string[1];
            string[] sArCon = new string[1];
            try
            {

                // An empty filter returns every part, with one row per PART_PLANT match because of
                // the left join on PART_PLANT.
                if (PartFilter == "")
                {
                    sSql[0] = "*,SELECT PM.*,PP.*,RSDM.EXTERNAL_REV_NO, UM.UOM ,WUM.UOM as WEIGHT_UOM_DISPLAY, SM.* ,SM1.* ,'' as WORK_FLOW_TEAM_CODE " +
                          " ,'' AS PART_LENGTH , RSHM.DESCR as REV_SERIES , PTM.PART_TYPE_CODE"
                 + " FROM REV_SERIES_HDR_MST RSHM,UOM_MSTR UM,PART_MASTER PM   LEFT OUTER JOIN UOM_MSTR WUM ON WUM.UOM_CODE = PM.WEIGHT_UOM LEFT OUTER JOIN SHAPE_MASTER SM ON SM.SHAPE_ID=PM.SHAPE_ID "
                 + " LEFT OUTER JOIN SOURCE_MASTER SM1 ON SM1.SOURCE_ID=PM.SOURCE_ID "
                 + " LEFT OUTER JOIN REV_SERIES_DTL_MSTR RSDM  on  RSDM.REV_SERIES_ID=PM.REV_SERIES_ID and RSDM.INTERNAL_REV_NO=PM.INT_REV_NO_INDEX "
                 + " LEFT OUTER JOIN PART_TYPE_MASTER PTM ON PM.PART_TYPE_ID=PTM.PART_TYPE_ID "
                 + " LEFT OUTER JOIN PART_PLANT PP ON PM.PART_ID=PP.PART_ID "
                 + " where   UM.UOM_CODE=PM.UOM_CODE "
                 + " and RSHM.REV_SERIES_ID=PM.REV_SERIES_ID ";
                }
                else if (PartFilter == "Recent")
                {
                    // "Recent" joins PART_PLANT as an inner match on the current server, so only
                    // parts present in that plant are listed. It also adds the minor external
                    // revision through a subquery on INT_VER_NO, and it returns neither
                    // PART_TYPE_CODE nor PART_LENGTH.
                    sSql[0] = "*,SELECT PM.*,PP.*,RSDM.EXTERNAL_REV_NO,"
                          + "( select D.EXTERNAL_REV_NO_MINOR  "
                          + " from REV_SERIES_DTL_MSTR D where D.REV_SERIES_ID=PM.REV_SERIES_ID and D.INTERNAL_REV_NO=PM.INT_VER_NO )"
                          + "as EXTERNAL_REV_NO_MINOR, "
                          + " UM.UOM ,WUM.UOM as WEIGHT_UOM_DISPLAY, "
                          + " SM.*,SM1.*,'' as WORK_FLOW_TEAM_CODE ,  "

                          + " RSHM.DESCR as REV_SERIES  FROM "
                          + " REV_SERIES_HDR_MST RSHM,UOM_MSTR UM,PART_PLANT PP,PART_MASTER PM  "
                    + " LEFT OUTER JOIN UOM_MSTR WUM ON WUM.UOM_CODE = PM.WEIGHT_UOM LEFT OUTER JOIN SHAPE_MASTER SM ON SM.SHAPE_ID=PM.SHAPE_ID "
                          + " LEFT OUTER JOIN SOURCE_MASTER SM1 ON SM1.SOURCE_ID=PM.SOURCE_ID "
                          + " LEFT OUTER JOIN REV_SERIES_DTL_MSTR RSDM  "
                          + " on  RSDM.REV_SERIES_ID=PM.REV_SERIES_ID and RSDM.INTERNAL_REV_NO=PM.INT_REV_NO_INDEX "
                          + " where   UM.UOM_CODE=PM.UOM_CODE  "
                          + " and RSHM.REV_SERIES_ID=PM.REV_SERIES_ID "
                          + " and PP.PART_ID=PM.PART_ID and PP.PLANT_ID= " + CAccessGateway.miServerId;

                }
                else
                {
                    // Any other filter is appended after "and" as raw SQL, so it must be a
                    // complete boolean condition on the aliases above, for example "PM.PART_STATUS
                    // = 1". A null filter reaches this branch and leaves a trailing "and", which
                    // fails in GetData and is reported as an error.
                    sSql[0] = "*,SELECT PM.*,PP.*,RSDM.EXTERNAL_REV_NO, UM.UOM ,WUM.UOM as WEIGHT_UOM_DISPLAY, SM.*,SM1.*,'' as WORK_FLOW_TEAM_CODE " +
                                 ",'' AS PART_LENGTH,"
                      + " RSHM.DESCR as REV_SERIES , PTM.PART_TYPE_CODE"
              + " FROM REV_SERIES_HDR_MST RSHM,UOM_MSTR UM,PART_MASTER PM   LEFT OUTER JOIN UOM_MSTR WUM ON WUM.UOM_CODE = PM.WEIGHT_UOM LEFT OUTER JOIN SHAPE_MASTER SM ON SM.SHAPE_ID=PM.SHAPE_ID "
              + " LEFT OUTER JOIN SOURCE_MASTER SM1 ON SM1.SOURCE_ID=PM.SOURCE_ID "
              + " LEFT OUTER JOIN REV_SERIES_DTL_MSTR RSDM  on  RSDM.REV_SERIES_ID=PM.REV_SERIES_ID and RSDM.INTERNAL_REV_NO=PM.INT_REV_NO_INDEX "
              + " LEFT OUTER JOIN PART_TYPE_MASTER PTM ON PM.PART_TYPE_ID=PTM.PART_TYPE_ID "
              + " LEFT OUTER JOIN PART_PLANT PP ON PM.PART_ID=PP.PART_ID "
              + " where  UM.UOM_CODE=PM.UOM_CODE  "
              + " and RSHM.REV_SERIES_ID=PM.REV_SERIES_ID "
              + " and " + PartFilter;

                }

                // This overload does not rename the result table.
                eRetVal = CAccessGateway.GetData(sSql, ref oDs, ref sErr);
                if (eRetVal == ReturnCodes.Error)
                {
                    throw (new Exception(sErr));
                }
                RetVal = ReturnCodes.Success;
            }
            catch (Exception reg)
            {
                PartDetailErr = reg.Message;
            }
            finally
            {
                sSql = null;
                sArCon = null;
            }
            return RetVal;
        }


        /// <summary>
        /// This method gets the available parts list
        /// </summary>
        public ReturnCodes GetPartDetails(ref DataSet oDs, ref string PartDetailErr)
        {

            // Same error flow as the other overloads: Success only after GetData reports no error.
            ReturnCodes RetVal = ReturnCodes.Error;
            ReturnCodes eRetVal = ReturnCodes.Error;
            string[] sSql = new string[1];
            string[] sArCon = new string[1];

            try
            {
                // WHERE 1=0 returns the PART_MASTER columns plus a _W_SEARCH_RESULT_ID column but
                // no rows.
                sSql[0] = "*,Select 0 as _W_SEARCH_RESULT_ID,*  from PART_MASTER where 1=0 ";
                eRetVal = CAccessGateway.GetData(sSql, ref oDs, ref sErr);
                if (eRetVal == ReturnCodes.Error)
                {
                    throw (new Exception(sErr));
                }
                // The empty schema table is named "PART".
                oDs.Tables[0].TableName = "PART";
                RetVal = ReturnCodes.Success;
            }
            catch (Exception reg)
            {
                PartDetailErr = reg.Message;
            }
            finally
            {
                sSql = null;
                sArCon = null;
            }
            return RetVal;
        }




        /// <summary>
        /// This method gets the available parts list
        /// </summary>
        public ReturnCodes GetPartDetails(string sSearch, string sSearchCryteria, ref DataSet oDs, ref string PartDetailErr)
        {

            // Same error flow as the other overloads: Success only after GetData reports no error.
            ReturnCodes RetVal = ReturnCodes.Error;
            ReturnCodes eRetVal = ReturnCodes.Error;
            string[] sSql = new string[1];
            string[] sArCon = new string[1];

            try
            {
                // Prefix search. sSearchCryteria is inserted as a column expression, and sSearch
                // has single quotes doubled, with a null treated as empty. For example, sSearch
                // "O'R" gives like N'O''R%'. An empty sSearch gives like N'%', which matches every
                // row whose column is not null.
                sSql[0] = "*,Select 0 as _W_SEARCH_RESULT_ID,*  from PART_MASTER where Upper(" + sSearchCryteria + ")  like N'" + (sSearch ?? "").Replace("'", "''") + "%'";
                eRetVal = CAccessGateway.GetData(sSql, ref oDs, ref sErr);
                if (eRetVal == ReturnCodes.Error)
                {
                    throw (new Exception(sErr));
                }
                RetVal = ReturnCodes.Success;
            }
            catch (Exception reg)
            {
                PartDetailErr = reg.Message;
            }
            finally
            {
                sSql = null;
                sArCon = null;
            }
            return RetVal;
        }


        /// <summary>
        /// Get Accessories,Substitutes and Tools of a Part
        /// </summary>
        public ReturnCodes GetAccSubParts(int iPartId, ref DataSet oDs, ref string PartDetailErr)
        {
            // Returns Error unless all three tables arrive and are named.
            ReturnCodes RetVal = ReturnCodes.Error;
            ReturnCodes eRetVal = ReturnCodes.Error;
            string[] sSql = new string[1];
            string[] sArSql = new string[3];
            string[] sArCon = new string[1];
            int iIndex = 0;
            try
            {
                // Same three statements as the ACC, SUB and TOOL entries of the full detail batch.
                // Only this first one carries the "*," prefix.
                sArSql[0] = " *,SELECT PM.*  FROM PART_MASTER PM  where  PM.PART_ID "
                               + " in( select ACC_SUB_TOOL_PART_ID from PART_ACC_SUB_TOOLS where PART_ID = " + iPartId + " and ACC_SUB_TOOL="
                               + Convert.ToInt32(Enumerators.Part_Asso_Type.ACC) + " ) ";

                sArSql[1] = "SELECT PM.*  FROM PART_MASTER PM  where  PM.PART_ID "
                                             + " in( select ACC_SUB_TOOL_PART_ID from PART_ACC_SUB_TOOLS where PART_ID = " + iPartId + " and ACC_SUB_TOOL="
                                             + Convert.ToInt32(Enumerators.Part_Asso_Type.SUB) + " ) ";

                sArSql[2] = " SELECT PM.*  FROM PART_MASTER PM  where  PM.PART_ID "
                             + " in( select ACC_SUB_TOOL_PART_ID from PART_ACC_SUB_TOOLS where PART_ID = " + iPartId + " and ACC_SUB_TOOL="
                             + Convert.ToInt32(Enumerators.Part_Asso_Type.TOOL) + " ) ";

                // Joined in ACC, SUB, TOOL order, which the table renaming below depends on.
                sSql[0] = sArSql[0] + " ; " + sArSql[1] + " ; " + sArSql[2];

                eRetVal = CAccessGateway.GetData(sSql, ref oDs, ref sErr);
                if (eRetVal == ReturnCodes.Error)
                {
                    throw (new Exception(sErr));
                }
                // Renaming by position throws if fewer than three tables came back; the catch then
                // reports the error.
                oDs.Tables[0].TableName = "Accessories";
                oDs.Tables[1].TableName = "Substitutes";
                oDs.Tables[2].TableName = "Tools";

                RetVal = ReturnCodes.Success;
            }
            catch (Exception reg)
            {
                PartDetailErr = reg.Message;
            }
            finally
            {
                sArSql = null;
                sArCon = null;
            }
            return RetVal;
        }


        /// <summary>
        /// Usage of the Child Part
        /// </summary>
        public ReturnCodes GetPartUsedBOM(int ChildPartId, int ChildBOMId, ref DataSet oDs, ref string GetPartUsedBOMMsg)
        {
            // Returns Error unless the query succeeds and its table is named.
            ReturnCodes RetVal = ReturnCodes.Error;
            ReturnCodes eRetVal = ReturnCodes.Error;
            string[] sSql = new string[1];
            string[] sArCon = new string[1];
            int iIndex = 0;
            try
            {
                // Lists the parent parts of every BOM whose detail lines include ChildPartId,
                // labelled with the Part_Used_In BOM name. BOM_ID is the child's own BOM from the
                // detail line. DISTINCT removes repeats when the same parent, BOM and alternative
                // appear more than once.
                sSql[0] = " *, SELECT DISTINCT PM.PART_ID as ID,  PM.PART_NO as NO,PM.PART_DESC as DESCRIPTION,"
                         + "N'" + Enumerators.Part_Used_In.BOM.ToString() + "'  AS USEDAS ,"
                         + "BOM_DTL.CHILD_BOM_ID as BOM_ID,BOM_HDR.BOM_USAGE_ID,BOM_HDR.BOM_ALT "
                        + " FROM  BOM_DTL "
                        + " INNER JOIN  BOM_HDR on BOM_HDR.BOM_ID=BOM_DTL.BOM_ID "
                       + "  INNER JOIN PART_MASTER PM ON PM.PART_ID=BOM_HDR.PARENT_PART_ID "
                       + " WHERE  BOM_DTL.CHILD_PART_ID= " + ChildPartId;

                eRetVal = CAccessGateway.GetData(sSql, ref oDs, ref sErr);
                if (eRetVal == ReturnCodes.Error)
                {
                    throw (new Exception(sErr));
                }
                // The single result table is named "PartUsedBOM".
                oDs.Tables[0].TableName = "PartUsedBOM";

                RetVal = ReturnCodes.Success;
            }
            catch (Exception reg)
            {
                // Failures are reported through GetPartUsedBOMMsg, and Error is returned.
                GetPartUsedBOMMsg = reg.Message;
            }
            finally
            {
                sSql = null;
                sArCon = null;
            }
            return RetVal;
        }


        #endregion "Public Methods"
    }
}
