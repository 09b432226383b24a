/*
 * Manages a part's plant extensions, revision history, usage checks, accessory/substitute/tool
 * links, recent-access list and a default field list. Each method builds SQL text or an in-memory
 * table and passes it to CAccessGateway. Each reports through a CEnum.ReturnCodes value plus a ref
 * message string, and Error doubles as "not allowed" or "nothing to do". Several methods share the
 * class-level members sErr, sFilterQuery, iCount and ssql, so a message or count left by one call
 * can still be there when the next one runs. AddPartAccSubTools must run ValidatePartAccSubTools
 * before it inserts anything.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Shared;


//Class Name    :   CPartMaster
//Description   :   This Class Handles part operations.

namespace WBizLogics
{
    public partial class CPartMaster
    {

        #region "Class Methods"

        #region "Area: ExtendPartToPlant"

        //Method          :    ExtendPartToPlant
        //Description     :    This method is used to Extend Part To Plants

        //Created On      :    20-Aug-2010

        /// <summary>
        /// This method is used to Extend Part To Plants.
        /// </summary>
        /// <param name="iPartId">Part id.</param>
        /// <param name="oDsPartExtend">data set holding Extended part details.</param>
        /// <param name="ExtendPartToPlantMsg">replysting holding Extended part details.</param> 
        /// <returns>Enumerator holding Success or Error.</returns>

        public CEnum.ReturnCodes ExtendPartToPlant(int iPartId, ref DataSet oDsPartExtend, ref string ExtendPartToPlantMsg)
        {

            // errCode is what the method returns and stays Error unless the batch runs with
            // Success; errCode1 holds the gateway's raw result.
            CEnum.ReturnCodes errCode = CEnum.ReturnCodes.Error;
            CEnum.ReturnCodes errCode1 = CEnum.ReturnCodes.Error;

            // A single-element array because ExecuteSQL takes an array of statements; every
            // selected plant's INSERT is joined into this one element.
            string[] sPartPlantExtend = new string[ 1 ];
            string sPartPlant;

            string[] ssT = new string[ 1 ];

            try
            {
                if( (oDsPartExtend.Tables.Count == 0) && (oDsPartExtend.Tables[ 1 ].Rows.Count == 0) )
                {
                    return errCode;
                }

                // Only the second table (index 1) of the passed DataSet is read; it must carry
                // SELECTED and PLANT_ID columns.
                foreach( DataRow roDr in oDsPartExtend.Tables[ 1 ].Rows )
                {

                    // SELECTED is read as text and converted, so a row whose SELECTED is DBNull or
                    // non-numeric throws here and ends up in the catch as a message.
                    if( Convert.ToInt32( roDr[ "SELECTED" ].ToString() ) == 1 )
                    {

                        // For part 12 and plant 7 this builds "Insert into PART_PLANT
                        // (PART_ID,PLANT_ID) VALUES (12,7 ) "; PLANT_ID goes through
                        // Convert.ToInt32, so only a number reaches the SQL text.
                        sPartPlant = "Insert into PART_PLANT (" +
                                       "PART_ID," +
                                       "PLANT_ID" +
                                       ") " +
                                       "VALUES (" +
                                       iPartId + "," +
                                       Convert.ToInt32( roDr[ "PLANT_ID" ].ToString() ) +
                                       " ) ";



                        // Joins the statements with ";". With plants 3 and 7 selected, element 0
                        // becomes "...VALUES (12,3 ) ;Insert ...VALUES (12,7 ) ", and both inserts
                        // go to the database in one ExecuteSQL call.
                        if( sPartPlantExtend[ 0 ] != null )
                        {
                            sPartPlantExtend[ 0 ] = sPartPlantExtend[ 0 ] + ";" + sPartPlant;
                        }
                        else
                        {
                            sPartPlantExtend[ 0 ] = sPartPlant;
                        }
                    }
                }

                // A null element means no row had SELECTED equal to 1, so the user is asked to
                // pick a plant and no SQL is sent.
                if( sPartPlantExtend[ 0 ] == null )
                {
                    ExtendPartToPlantMsg = " Select Any Plant. ";
                    return errCode;
                }


                // ssT receives the gateway's per-statement output and is not read afterwards; sErr
                // is the shared class-level error text.
                errCode1 = CAccessGateway.ExecuteSQL( sPartPlantExtend, ref ssT, ref sErr );

                // Turning an Error result into an exception sends the gateway text through the
                // catch below, so the caller gets it in ExtendPartToPlantMsg.
                if( errCode1 == CEnum.ReturnCodes.Error )
                {
                    throw new Exception( sErr );
                }


                // Only Success counts as extended; any other non-Error code falls to the "Failed"
                // message with Error returned.
                if( errCode1 == CEnum.ReturnCodes.Success )
                {

                    errCode = CEnum.ReturnCodes.Success;
                    ExtendPartToPlantMsg = " Part Extended Successfully.   ";
                }
                else
                {
                    ExtendPartToPlantMsg = " Failed to Extend Part.   ";
                }

            }
            catch( Exception ex )
            {

                // Exceptions never leave the method; the caller sees Error and reads the reason
                // from the message string.
                ExtendPartToPlantMsg = ex.Message;
            }
            finally
            {

                // Clearing the locals in finally has no effect on the result; it runs on every
                // path, including the early returns above.
                sPartPlantExtend = null;

                sPartPlant = null;

                ssT = null;
            }

            // Success is returned only after the INSERT batch reported Success; every other path
            // returns Error.
            return errCode;
        }
        #endregion 


        #region Area: GetPartRevDetails

        //Method          :    GetPartRevDetails
        //Description     :    Get Part Rev Details

        //Created On      :    06-Oct-2011

        ///<summary>
        /// Get Part Rev Details .
        /// </summary>
        /// 
        /// <returns>Success or Error.</returns>
        public CEnum.ReturnCodes GetPartRevDetails(int iPartId, string osDtFrom, string osDtTo,
                                                                ref DataSet oDsRevDetails, ref string PartRevDetailsErr)
        {
            // Error is changed to Success only after GetData succeeds; PartRevDetailsErr is
            // written only by the catch.
            CEnum.ReturnCodes errCode = CEnum.ReturnCodes.Error;
            CEnum.ReturnCodes errCode1 = CEnum.ReturnCodes.Error;

            // Two queries go to GetData in one call: element 0 gives the revision rows and element
            // 1 gives the linked documents.
            string[] ssql = new string[ 2 ];

            string[] ssT = new string[ 2 ];

            string sErrMsg = "";

            try
            {
                // A date filter is applied only when both bounds are non-null and non-empty; if
                // only one is given, the unfiltered query with change-request columns is used.
                if( ( osDtFrom != null ) && ( osDtTo != null ) && ( osDtFrom != "" ) && ( osDtTo != "" ) )

                {
                    // UNION of old revisions (PART_MASTER_REV) and the current row (PART_MASTER),
                    // both inner-joined to the revision series to get EXTERNAL_REV_NO as
                    // REVISION_NO. REVISED_ON is turned into text, its first 11 characters are
                    // cast back to datetime and compared with the two bounds. Single quotes in the
                    // bounds are doubled before they go into the N'' literals. This branch has no
                    // CR_REF_NO or DCN_REF_NO columns.
                    ssql[ 0 ] =
                       "*," +
                       "SELECT  PART_ID,PART_NO,PART_DESC,PART_LONG_DESC,PMR.GENO_KEY,PMR.REV_SERIES_ID,PMR.INT_REV_NO," +
                       "PMR.UOM_CODE,PMR.SOURCE_ID,PMR.UNIT_WEIGHT,PMR.WEIGHT_UOM,PMR.VALID_FROM, " +
                       "PMR.PART_TYPE_ID,PART_STATUS,EFFECTIVE_DATE,IS_DESIGN_DRIVEN,IS_CONFIGURABLE,PMR.IS_ASSEMBLY_DRIVEN, " +
                       "IS_APPROVAL_REQD,IS_CIR_REF_REQD,IS_ASSEMBLY,IS_WF_REQD,PMR.WORK_FLOW_TEAM_ID,OLD_PART_NO, " +
                       "COMMENT_ON_CURRENT_STATUS,END_OF_LIFE,PMR.CREATED_BY,PMR.CREATED_ON,PMR.LAST_EDITED_BY,PMR.LAST_EDITED_ON," +
                       "APPROVED_BY,APPROVED_ON,REJECTED_BY,REJECTED_ON,RELEASED_BY, RELEASED_ON,REVISED_BY,REVISED_ON,OBSOLETED_BY,OBSOLETED_ON,REVOKED_BY,REVOKED_ON," +
                       "PMR.SRV_ID,CLBTR_PART_NO,MANUFACTURER_PART_NO,COST,IMAGE_ID,PMR.SHAPE_ID,DIM_VALUE_1,DIM_VALUE_2, " +
                       "DIM_VALUE_3,DIM_VALUE_4,DIM_VALUE_5,DIM_VALUE_6,DIM_VALUE_7,DIM_VALUE_8,DIM_VALUE_9, " +
                       "RSDM.EXTERNAL_REV_NO as REVISION_NO,RSDM.REV_SERIES_ID " +
                       ",'' as CHANGES  " +
                       "FROM PART_MASTER_REV PMR,REV_SERIES_DTL_MSTR RSDM where " +
                       " PART_ID= " + iPartId + "  and RSDM.REV_SERIES_ID=PMR.REV_SERIES_ID " +

                       " and PMR.INT_REV_NO_INDEX=RSDM.INTERNAL_REV_NO and " +
                       " cast(substring(cast (PMR.REVISED_ON as varchar),1,11)as datetime) " +
                       " >= N'" + osDtFrom.Replace( "'", "''" ) + "' and " +
                       " cast(substring(cast (PMR.REVISED_ON as varchar),1,11)as datetime) " +
                       "  <=N'" + osDtTo.Replace( "'", "''" ) + "' " +
                       " UNION SELECT  PART_ID,PART_NO,PART_DESC,PART_LONG_DESC,PMR.GENO_KEY,PMR.REV_SERIES_ID,PMR.INT_REV_NO, " +
                       "PMR.UOM_CODE,PMR.SOURCE_ID,PMR.UNIT_WEIGHT,PMR.WEIGHT_UOM,PMR.VALID_FROM, " +
                       "PMR.PART_TYPE_ID,PART_STATUS,EFFECTIVE_DATE,IS_DESIGN_DRIVEN,IS_CONFIGURABLE,PMR.IS_ASSEMBLY_DRIVEN,IS_APPROVAL_REQD,IS_CIR_REF_REQD, " +
                       "IS_ASSEMBLY,IS_WF_REQD,PMR.WORK_FLOW_TEAM_ID,OLD_PART_NO, " +
                       "COMMENT_ON_CURRENT_STATUS,END_OF_LIFE,PMR.CREATED_BY,PMR.CREATED_ON,PMR.LAST_EDITED_BY,PMR.LAST_EDITED_ON," +
                       "APPROVED_BY,APPROVED_ON,REJECTED_BY,REJECTED_ON,RELEASED_BY, RELEASED_ON,REVISED_BY,REVISED_ON,OBSOLETED_BY,OBSOLETED_ON,REVOKED_BY,REVOKED_ON," +
                       "PMR.SRV_ID,CLBTR_PART_NO,MANUFACTURER_PART_NO,COST,IMAGE_ID,PMR.SHAPE_ID,DIM_VALUE_1,DIM_VALUE_2, " +
                       "DIM_VALUE_3,DIM_VALUE_4,DIM_VALUE_5,DIM_VALUE_6,DIM_VALUE_7,DIM_VALUE_8,DIM_VALUE_9, " +
                       " RSDM.EXTERNAL_REV_NO as REVISION_NO,RSDM.REV_SERIES_ID " +
                       " ,'' as CHANGES  " +

                       "FROM PART_MASTER PMR,REV_SERIES_DTL_MSTR RSDM where " +
                       " PART_ID= " + iPartId + "  and RSDM.REV_SERIES_ID=PMR.REV_SERIES_ID " +

                       "  and PMR.INT_REV_NO_INDEX=RSDM.INTERNAL_REV_NO and " +
                       " cast(substring(cast (PMR.REVISED_ON as varchar),1,11)as datetime) " +
                       " >= N'" + osDtFrom.Replace( "'", "''" ) + "' and " +
                       " cast(substring(cast (PMR.REVISED_ON as varchar),1,11)as datetime) " +
                       "  <=N'" + osDtTo.Replace( "'", "''" ) +
                        "' ORDER BY PMR.INT_REV_NO";
                }
                else
                {
                    // Without dates every revision of the part is returned. Old revisions use a
                    // left join, so a revision with no matching series row still appears with
                    // REVISION_NO null, while the current row uses an inner join and needs a
                    // match. OUTER APPLY adds CR_REF_NO and DCN_REF_NO from change requests whose
                    // object type is 2 and whose part and internal revision match. The part row is
                    // kept when none match and repeated for each match. UNION removes rows that
                    // are exact duplicates.
                    ssql[ 0 ] =
                       "*," +
                       "SELECT  PART_ID,PART_NO,PART_DESC,PART_LONG_DESC,PMR.GENO_KEY,PMR.REV_SERIES_ID,PMR.INT_REV_NO," +
                       "PMR.UOM_CODE,PMR.SOURCE_ID,PMR.UNIT_WEIGHT,PMR.WEIGHT_UOM,PMR.VALID_FROM, " +
                       "PMR.PART_TYPE_ID,PART_STATUS,EFFECTIVE_DATE,IS_DESIGN_DRIVEN,IS_CONFIGURABLE,PMR.IS_ASSEMBLY_DRIVEN,IS_APPROVAL_REQD,IS_CIR_REF_REQD, " +
                       "IS_ASSEMBLY,IS_WF_REQD,PMR.WORK_FLOW_TEAM_ID,OLD_PART_NO, " +
                       "COMMENT_ON_CURRENT_STATUS,END_OF_LIFE,PMR.CREATED_BY,PMR.CREATED_ON,PMR.LAST_EDITED_BY,PMR.LAST_EDITED_ON," +
                       "APPROVED_BY,APPROVED_ON,REJECTED_BY,REJECTED_ON,RELEASED_BY, RELEASED_ON,REVISED_BY,REVISED_ON,OBSOLETED_BY,OBSOLETED_ON,REVOKED_BY,REVOKED_ON," +
                       "PMR.SRV_ID,CLBTR_PART_NO,MANUFACTURER_PART_NO,COST,IMAGE_ID,PMR.SHAPE_ID,DIM_VALUE_1,DIM_VALUE_2, " +
                       "DIM_VALUE_3,DIM_VALUE_4,DIM_VALUE_5,DIM_VALUE_6,DIM_VALUE_7,DIM_VALUE_8,DIM_VALUE_9, " +
                       "RSDM.EXTERNAL_REV_NO as REVISION_NO," +
                       "RSDM.REV_SERIES_ID " +
                       ",'' as CHANGES " +
                       " , CR.CR_REF_NO,CR.DCN_REF_NO " +

                       "FROM PART_MASTER_REV PMR " +

                       "left join REV_SERIES_DTL_MSTR RSDM on " +
                       "RSDM.REV_SERIES_ID=PMR.REV_SERIES_ID " +
                       "and PMR.INT_REV_NO_INDEX=RSDM.INTERNAL_REV_NO " +

                      "OUTER APPLY(" +
                      "SELECT CR.CR_REF_NO, "+
                      "DCN_REF_NO FROM CR_MST CR " +
                      "INNER JOIN CR_OBJECTS CRO ON CR.CR_ID = CRO.CR_ID AND CRO.OBJECT_TYPE=2 " +
                      "AND CRO.OBJECT_ID = PMR.PART_ID AND CRO.INT_REV_NO  = PMR.INT_REV_NO "+
                      "left join DCN_MST on DCN_MST.CR_ID=CR.CR_ID" +
                       ")CR "+

                       "WHERE "+ 
                       " PMR.PART_ID=  " + iPartId +
                       " UNION "+
                        "SELECT  PART_ID,PART_NO,PART_DESC,PART_LONG_DESC,PMR.GENO_KEY,PMR.REV_SERIES_ID,PMR.INT_REV_NO, " +
                       "PMR.UOM_CODE,PMR.SOURCE_ID,PMR.UNIT_WEIGHT,PMR.WEIGHT_UOM,PMR.VALID_FROM, " +
                       "PMR.PART_TYPE_ID,PART_STATUS,EFFECTIVE_DATE,IS_DESIGN_DRIVEN,IS_CONFIGURABLE,PMR.IS_ASSEMBLY_DRIVEN,IS_APPROVAL_REQD,IS_CIR_REF_REQD, " +
                       "IS_ASSEMBLY,IS_WF_REQD,PMR.WORK_FLOW_TEAM_ID,OLD_PART_NO, " +
                       "COMMENT_ON_CURRENT_STATUS,END_OF_LIFE,PMR.CREATED_BY,PMR.CREATED_ON,PMR.LAST_EDITED_BY,PMR.LAST_EDITED_ON," +
                       "APPROVED_BY,APPROVED_ON,REJECTED_BY,REJECTED_ON,RELEASED_BY, RELEASED_ON,REVISED_BY,REVISED_ON,OBSOLETED_BY,OBSOLETED_ON,REVOKED_BY,REVOKED_ON," +
                       "PMR.SRV_ID,CLBTR_PART_NO,MANUFACTURER_PART_NO,COST,IMAGE_ID,PMR.SHAPE_ID,DIM_VALUE_1,DIM_VALUE_2, " +
                       "DIM_VALUE_3,DIM_VALUE_4,DIM_VALUE_5,DIM_VALUE_6,DIM_VALUE_7,DIM_VALUE_8,DIM_VALUE_9, " +
                       "RSDM.EXTERNAL_REV_NO as REVISION_NO,RSDM.REV_SERIES_ID " +
                       ",'' as CHANGES " +
                       " ,CR.CR_REF_NO ,CR.DCN_REF_NO "+
                       "FROM PART_MASTER PMR "+
                       "inner join REV_SERIES_DTL_MSTR RSDM on " +
                       "RSDM.REV_SERIES_ID=PMR.REV_SERIES_ID " +
                       "and PMR.INT_REV_NO_INDEX =RSDM.INTERNAL_REV_NO " +
                      "OUTER APPLY(" +
                      "SELECT CR.CR_REF_NO, " +
                      "DCN_REF_NO FROM CR_MST CR " +
                      "INNER JOIN CR_OBJECTS CRO ON CR.CR_ID = CRO.CR_ID AND CRO.OBJECT_TYPE=2 " +
                      "AND CRO.OBJECT_ID = PMR.PART_ID AND CRO.INT_REV_NO  = PMR.INT_REV_NO " +
                      "left join DCN_MST on DCN_MST.CR_ID=CR.CR_ID "+
                       ")CR "+

                       "WHERE "+ 
                       " PART_ID=" + iPartId +
                       "  ORDER BY PMR.INT_REV_NO ";
                }
                // Lists the documents linked to the part's revisions, tagged 'DOC', with LINK_TYPE
                // 0 shown as 'Linked' and 1 as 'Referred' (any other value gives null). The first
                // half takes document data from DOC_INFO_REV, the second from DOC_INFO matched on
                // the same document revision. UNION plus DISTINCT removes repeated rows.
                ssql[ 1 ] =
                       "*," +
                       "SELECT DISTINCT  'DOC'" +
                       " AS OBJECT_TYPE ,DIR.IDOC_ID,DIR.DOC_NO,DIR.DOC_DESCRIPTION,PDR.INT_DOC_REV_NO AS REVISION_NO,PDR.INT_PART_REV_NO AS PART_INT_REV_NO,  CASE PDR.LINK_TYPE  WHEN 0 THEN 'Linked' WHEN 1 THEN 'Referred' END AS LINK_TYPE,DIR.SHEET_NO,DIR.SHEET_SIZE" +

                       "  FROM REV_SERIES_DTL_MSTR RSDM ,PART_MASTER_REV PMR  " +
                       "   INNER JOIN PART_DOCUMENTS_REV PDR ON PDR.PART_ID= PMR.PART_ID" +

                       "  INNER  JOIN DOC_INFO_REV DIR ON PDR.IDOC_ID= DIR.IDOC_ID" +

                       "  WHERE  PDR.PART_ID= " + iPartId + "   and RSDM.REV_SERIES_ID=PMR.REV_SERIES_ID " +
                       "  and PDR.INT_DOC_REV_NO=RSDM.INTERNAL_REV_NO " +

                       "  UNION  " +
                       "  SELECT DISTINCT  'DOC'" +
                       "   AS OBJECT_TYPE ,DIR.IDOC_ID,DIR.DOC_NO,DIR.DOC_DESCRIPTION,PDR.INT_DOC_REV_NO AS REVISION_NO,PDR.INT_PART_REV_NO AS PART_INT_REV_NO,  CASE PDR.LINK_TYPE  WHEN 0 THEN 'Linked' WHEN 1 THEN 'Referred' END AS LINK_TYPE,DIR.SHEET_NO,DIR.SHEET_SIZE" +
                       "  FROM REV_SERIES_DTL_MSTR RSDM ,PART_MASTER_REV PMR" +

                       "  INNER JOIN PART_DOCUMENTS_REV PDR ON PDR.PART_ID= PMR.PART_ID" +

                       "   INNER JOIN DOC_INFO DIR ON PDR.IDOC_ID= DIR.IDOC_ID" +
                       "  AND DIR.INT_REV_NO=PDR.INT_DOC_REV_NO WHERE  PDR.PART_ID= " + iPartId + " AND RSDM.REV_SERIES_ID=PMR.REV_SERIES_ID " +
                       "  and PDR.INT_DOC_REV_NO=RSDM.INTERNAL_REV_NO ";

                // GetData fills oDsRevDetails, one table per query, in the order of ssql.
                errCode1 = CAccessGateway.GetData( ssql, ref oDsRevDetails, ref sErrMsg );

                if( errCode1 == CEnum.ReturnCodes.Error )
                {

                    throw new Exception( sErrMsg );
                }


                // Renames the two result tables so callers can look them up by name; the code
                // expects that once any table exists, both queries produced one.
                if( oDsRevDetails.Tables.Count > 0 )
                {
                    oDsRevDetails.Tables[ 0 ].TableName = "RevDetails";
                    oDsRevDetails.Tables[ 1 ].TableName = "RevDocDetails";
                }
                // Success only means the queries ran; an empty RevDetails table still returns
                // Success.
                errCode = CEnum.ReturnCodes.Success;
            }
            catch( Exception ex )
            {
                // The only place PartRevDetailsErr is set, so after a Success it keeps whatever
                // the caller passed in.
                PartRevDetailsErr = ex.Message;

            }
            finally
            {
                ssql = null;

                ssT = null;

                sErrMsg = null;
            }

            return errCode;
        }
        #endregion

        #region "Area: IsPartUsed"

        //Method          :    IsPartUsed
        //Description     :    This method is Use to Check  the Part Alredy used or not.

        //Created On      :    10-Jan-2011

        /// <summary>
        /// This method is Use to Check  the Part Alredy used or not.
        /// </summary>
        /// <param name="iPartId">Part id.</param>
        /// <param name="bPartUsed">flag whether Part id is used or not </param>
        /// <param name="IsPartUsedMsg">Replystring holding parameter informmation</param> 
        /// <returns>Enumerator holding Success or Error.</returns> 
        public CEnum.ReturnCodes IsPartUsed(int iPartId, ref bool bPartUsed, ref string IsPartUsedMsg)
        {
            // errCode stays Error for every "part is in use" outcome as well as for failures;
            // callers tell them apart by bPartUsed, which is true only in the first case.
            CEnum.ReturnCodes errCode = CEnum.ReturnCodes.Error;
            CEnum.ReturnCodes errCode1 = CEnum.ReturnCodes.Error;

            string[] ssql = new string[ 1 ];
            string[] ssT = new string[ 1 ];

            DataSet objDs = null;
            string sErrBom = string.Empty;

            try
            {
                // Reset first so that an exception thrown by a gateway call leaves the flag false
                // rather than keeping the caller's value.
                bPartUsed = false;

                // sFilterQuery and iCount are class-level members shared with the other count
                // checks; GetCount writes the number of matching rows into iCount.
                sFilterQuery = "PART_ID =" + iPartId;
                //Check Part is revised or not, if revise part cant delete.
                errCode1 = CAccessGateway.GetCount( "PART_MASTER_REV", sFilterQuery, ref iCount, ref sErr );
                if( errCode1 == CEnum.ReturnCodes.Error )
                {

                    throw new Exception( sErr );
                }

                // Check 1 of 3: any stored revision of the part blocks it, and the later checks
                // are skipped.
                if( iCount > 0 )
                {
                    bPartUsed = true;
                    IsPartUsedMsg = "Cannot delete. Part already Revised.";
                    return errCode;
                }


                // Check 2 of 3: returns at most one row when the part is a child line in a BOM
                // header that is under revision or has status 2, and whose IS_DELETED column is 0.
                ssql[ 0 ] = "*," +
                "SELECT DISTINCT TOP 1 BH.IS_UNDER_REV,BH.BOM_STATUS " +
                "FROM BOM_HDR BH " +
                "INNER JOIN BOM_DTL BD ON BH.BOM_ID=BD.BOM_ID " +
                "AND (BH.IS_UNDER_REV=1 OR BH.BOM_STATUS=2) " +
                "AND IS_DELETED=0 " +
                "AND BD.CHILD_PART_ID=" + iPartId;


                errCode1 = CAccessGateway.GetData( ssql, ref objDs, ref sErrBom );

                if( errCode1 == CEnum.ReturnCodes.Error )
                {
                    throw new Exception( sErrBom );
                }

                // The row check runs only on Success; any other non-Error code skips it and moves
                // on to the parent check.
                if( errCode1 == CEnum.ReturnCodes.Success )
                {
                    // Any returned row marks the part as used; null or empty results count as not
                    // used.
                    if( objDs != null && objDs.Tables.Count > 0 && objDs.Tables[ 0 ].Rows.Count > 0 )
                    {
                        bPartUsed = true;
                        IsPartUsedMsg = "Cannot delete. Part already used in BOM.";
                        return errCode;
                    }
                }

                // Check 3 of 3: the part is the parent of at least one BOM header. Here iCount is
                // overwritten with the new count.
                sFilterQuery = "PARENT_PART_ID =" + iPartId;
                errCode1 = CAccessGateway.GetCount( "BOM_HDR", sFilterQuery, ref iCount, ref sErr );
                if( errCode1 == CEnum.ReturnCodes.Error )
                {

                    throw new Exception( sErr );
                }

                // The message differs from the child-line case, but bPartUsed and the Error return
                // are the same.
                if( iCount > 0 )
                {
                    bPartUsed = true;
                    IsPartUsedMsg = "Part Used in BOM(s).";
                    return errCode;
                }
                // Reached only when all three checks found nothing, so Success means "free to
                // delete".
                errCode = CEnum.ReturnCodes.Success;

            }
            catch( Exception ex )
            {
                IsPartUsedMsg = ex.Message;

            }
            finally
            {
                ssql = null;
                ssT = null;
            }
            return errCode;
        }
        #endregion

        #region "Area: AddPartAccSubTools"

        //Method          :    AddPartAccSubTools
        //Description     :    This method is Add  Accessories relating to part id.

        //Created On      :    12-Jan-2010

        /// <summary>
        /// This method is Add  Accessories relating to part id.
        /// </summary>
        /// <param name="iPartId">Part id.</param>
        /// <param name="roDsPART_ACC_SUB_TOOLS">An object holding parameter information.</param> 
        /// <param name="ACC_SUB_TOOLS">Association type: Accessory, Substitute or Tool.</param> 
        /// <param name="AccSubToolsMsg">Replystring holding parameter informmation</param> 
        /// <returns>Enumerator holding Success or Error.</returns> 
        public CEnum.ReturnCodes AddPartAccSubTools(int iPartId,
                    DataSet roDsPART_ACC_SUB_TOOLS,
                    Enumerators.Part_Asso_Type ACC_SUB_TOOLS,//Enmu Part_Asso_Type
                    ref string AccSubToolsMsg)
        {
            // errCode becomes Success only after validation passes and the INSERT reports Success.
            CEnum.ReturnCodes errCode = CEnum.ReturnCodes.Error;
            CEnum.ReturnCodes errCode1 = CEnum.ReturnCodes.Error;

            string[] ssql = new string[ 1 ];
            string[] ssT = new string[ 1 ];
            // Starts false; ValidatePartAccSubTools only ever sets it to true, so a validation
            // that returns early leaves it false.
            bool blnIsValid = false;

            try
            {
                if( ( roDsPART_ACC_SUB_TOOLS == null ) && ( roDsPART_ACC_SUB_TOOLS.Tables.Count == 0 ) && ( roDsPART_ACC_SUB_TOOLS.Tables[ 0 ].Rows.Count == 0 ) )
                {
                    return errCode;
                }

                //Check Accessory / Tool / Sub is already added or not
                errCode1 =
                    ValidatePartAccSubTools( iPartId,
                                                ref blnIsValid,
                                                "ADD",
                                                roDsPART_ACC_SUB_TOOLS,
                                                ACC_SUB_TOOLS,
                                                ref sErr );
                // An Error from validation covers both a rejected part and a real failure; since
                // validation fills rIsValid only on success, the flag below tells them apart.
                if( errCode1 == CEnum.ReturnCodes.Error )
                {

                    throw new Exception( sErr );
                }

                // A rejection text from ValidatePartAccSubTools lands in the shared sErr, which is
                // copied to the caller's message here.
                if( !blnIsValid )
                {

                    AccSubToolsMsg = sErr;
                    return errCode;
                }

                // Only the first row of the first table is used: its PART_ID is the part being
                // linked, and ACC_SUB_TOOLS is stored as its integer enum value. For part 5
                // linking part 9 with enum value 1 the SQL ends "values (5,9,1 ) ".
                ssql[ 0 ] =
                     " Insert into  PART_ACC_SUB_TOOLS (" +
                           "PART_ID,ACC_SUB_TOOL_PART_ID,ACC_SUB_TOOL)  " +
                           "values  (" +
                            iPartId + "," +
                            Convert.ToInt32( roDsPART_ACC_SUB_TOOLS.Tables[ 0 ].Rows[ 0 ][ "PART_ID" ] ) +
                            "," +
                            Convert.ToInt32( ACC_SUB_TOOLS ) +
                            "  ) ";

                // Runs as a single statement; ssT receives the gateway output and is not read.
                errCode1 = CAccessGateway.ExecuteSQL( ssql, ref ssT, ref sErr );

                if( errCode1 == CEnum.ReturnCodes.Error )
                {

                    throw new Exception( sErr );
                }

                // The messages use the enum member's name, for example "ACCESSORY  added
                // Successfully.".
                if( errCode1 == CEnum.ReturnCodes.Success )
                {

                    errCode = CEnum.ReturnCodes.Success;
                    AccSubToolsMsg = ACC_SUB_TOOLS.ToString() + "  added Successfully.";
                }
                else
                {
                    AccSubToolsMsg = "Failed to add " + ACC_SUB_TOOLS.ToString() + ".";
                }
            }
            catch( Exception ex )
            {
                AccSubToolsMsg = ex.Message;

            }
            finally
            {
                ssql = null;
                ssT = null;


            }
            // Resets the wait cursor of the Windows Forms UI; the early returns inside the try
            // skip this line.
            Cursor.Current = Cursors.Default;
            return errCode;
        }
        #endregion

        #region "Area: ValidatePartAccSubTools"
        //Method          :    ValidatePartAccSubTools
        //Description     :    This method is Validate Accessories, Substitute or Tool 
        //                     relating to Part ID for ADD and DELETE parameter.

        //Created On      :    02-Feb-2011

        /// <summary>
        /// This method is Validate Accessories, Substitute or Tool
        /// relating to Part ID for ADD and DELETE parameter.
        /// </summary>
        /// <param name="iPartId">Part id.</param>
        /// <param name="rIsValid">a flag that returns validity of part.</param> 
        /// <param name="rsAction">string that denotes ADD or DELETE action.</param> 
        /// <param name="roDsPART_ACC_SUB_TOOLS">An object holding parameter information.</param> 
        /// <param name="ACC_SUB_TOOLS">Association type: Accessory, Substitute or Tool.</param> 
        /// <param name="PartAccSubToolsMsg">Replystring holding parameter informmation</param> 
        /// <returns>Enumerator holding Success or Error.</returns> 
        public CEnum.ReturnCodes ValidatePartAccSubTools(int iPartId,
                        ref bool rIsValid,
                        string rsAction,
                        DataSet roDsPART_ACC_SUB_TOOLS,
                        Enumerators.Part_Asso_Type ACC_SUB_TOOLS,//Enmu Part_Asso_Type
                        ref string PartAccSubToolsMsg)
        {
            // Returns Success with rIsValid true when the candidate passes, or Error with a
            // message when it is rejected or a call fails. rIsValid is never set to false here, so
            // the caller must pass it in as false.
            CEnum.ReturnCodes errCode = CEnum.ReturnCodes.Error;
            CEnum.ReturnCodes errCode1 = CEnum.ReturnCodes.Error;
            string[] ssql = new string[ 1 ];
            string sFilterQuery = null;
            int liCount = 0;

            try
            {
                if( ( roDsPART_ACC_SUB_TOOLS == null ) && ( roDsPART_ACC_SUB_TOOLS.Tables.Count == 0 ) && ( roDsPART_ACC_SUB_TOOLS.Tables[ 0 ].Rows.Count == 0 ) )
                {
                    return errCode;
                }

                // Checks run only for the exact, case-sensitive text "ADD"; any other action, such
                // as "DELETE", goes straight to valid.
                if( rsAction == "ADD" )
                {
                    //Check Parent part Whether relavent part or not
                    if( iPartId == Convert.ToInt32( roDsPART_ACC_SUB_TOOLS.Tables[ 0 ].Rows[ 0 ][ "PART_ID" ] ) )
                    {
                        PartAccSubToolsMsg = "Faild to add part. You cannot add same part as Tool/Substitute/Accessory. \nPlease select a different part.";
                        return errCode;
                    }

                    // The candidate is the PART_ID of the first row. The filter does not include
                    // the association type, so a part already linked as a tool also blocks adding
                    // it as an accessory.
                    sFilterQuery = "part_id= " + iPartId + " and ACC_SUB_TOOL_PART_ID = " + Convert.ToInt32( roDsPART_ACC_SUB_TOOLS.Tables[ 0 ].Rows[ 0 ][ "PART_ID" ] );

                    //Check Accessory / Tool / Sub is already added or not
                    errCode1 = CAccessGateway.GetCount( "PART_ACC_SUB_TOOLS", sFilterQuery, ref liCount, ref sErr );
                    if( errCode1 == CEnum.ReturnCodes.Error )
                    {

                        throw new Exception( sErr );
                    }

                    // liCount is a local counter, unlike the shared iCount used by IsPartUsed.
                    if( liCount > 0 )
                    {
                        PartAccSubToolsMsg = "This Part is already added as Accessory,Substitute or Tool.";
                        return errCode;
                    }


                    //When Add action comes for Acceossory then, 
                    //need to check recursive for Accessory - because here parent 
                    //cannot be addded in bom as child, but child can be added in accessory list.
                    if( ACC_SUB_TOOLS == Enumerators.Part_Asso_Type.ACCESSORY )
                    {
                        // Only the ACCESSORY type runs the BOM integrity check; substitutes and
                        // tools skip it.
                        bool bHasCyclesOrMultiLevel = false;
                        CBom objBom = new CBom();
                        //check intigrity of Accessory
                        //msg should display Adding this BOM may cause recursive
                        errCode1 = objBom.CheckIntegrity( iPartId,
                                Convert.ToInt32( roDsPART_ACC_SUB_TOOLS.Tables[ 0 ].Rows[ 0 ][ "PART_ID" ].ToString() ), ref  bHasCyclesOrMultiLevel, ref sErr );
                        // The decision rests on the flag alone: a true flag from
                        // CBom.CheckIntegrity for this parent and candidate rejects the add.
                        if( bHasCyclesOrMultiLevel )
                        {
                            PartAccSubToolsMsg = " Adding this BOM may cause recursive. ";
                            return errCode;
                        }
                        // ends here check integrity
                    }
                }
                // Reached after all checks for "ADD" pass, or at once for any other action.
                rIsValid = true;

                errCode = CEnum.ReturnCodes.Success;
            }
            catch( Exception ex )
            {
                PartAccSubToolsMsg = ex.Message;

            }
            finally
            {
                ssql = null;
                sFilterQuery = null;
            }
            return errCode;
        }
        #endregion

        #region "Area: RemovePartAccSubTools"

        //Method          :    RemovePartAccSubTools
        //Description     :    This method removes Accessories of part ID.

        //Created On      :    12-Jan-2010

        /// <summary>
        /// This method removes Accessories of part ID.
        /// </summary>
        /// <param name="iPartId">Part id.</param>
        /// <param name="iACC_SUB_TOOL_PART_ID">Accessory part id.</param> 
        /// <param name="ACC_SUB_TOOLS">Association type: Accessory, Substitute or Tool.</param> 
        /// <param name="AccSubToolsMsg">Replystring holding parameter informmation</param> 
        /// <returns>Enumerator holding Success or Error.</returns> 
        public CEnum.ReturnCodes RemovePartAccSubTools(int iPartId,
                              int iACC_SUB_TOOL_PART_ID,
                              Enumerators.Part_Asso_Type ACC_SUB_TOOLS,//Enmu Part_Asso_Type
                              ref string AccSubToolsMsg)
        {

            CEnum.ReturnCodes errCode = CEnum.ReturnCodes.Error;
            CEnum.ReturnCodes errCode1 = CEnum.ReturnCodes.Error;

            string[] ssql = new string[ 1 ];
            string[] ssT = new string[ 1 ];

            try
            {

                // Removes only the row matching all three values; the same pair stored with a
                // different association type is left alone.
                ssql[ 0 ] = " DELETE FROM  PART_ACC_SUB_TOOLS WHERE PART_ID =" +
                                           iPartId +
                                           " AND  ACC_SUB_TOOL_PART_ID = " +
                                           iACC_SUB_TOOL_PART_ID +
                                           " AND  ACC_SUB_TOOL=" +
                                          Convert.ToInt32( ACC_SUB_TOOLS );


                errCode1 = CAccessGateway.ExecuteSQL( ssql, ref ssT, ref sErr );

                if( errCode1 == CEnum.ReturnCodes.Error )
                {

                    throw new Exception( sErr );
                }

                // Success depends only on ExecuteSQL not returning Error; a DELETE that matched no
                // rows still reports Success.
                errCode = CEnum.ReturnCodes.Success;

            }
            catch( Exception ex )
            {
                AccSubToolsMsg = ex.Message;

            }
            finally
            {
                ssql = null;
                ssT = null;


            }

            return errCode;
        }

        #endregion

        #region "Area: SAVE_RECENT_ACCESSED_LIST"

        //Method          :    SAVE_RECENT_ACCESSED_LIST
        //Description     :    This method is useed to save recent accessed parts

        //Created On      :    09-10-2009

        /// <summary>
        /// This method is useed to save recent accessed parts
        /// </summary>
        /// <param name="oDsPart">DataSet.</param>
        /// <param name="CreateMsg">Replystring holding parameter informmation.</param> 
        /// <returns>Enumerator holding Success or Error.</returns> 
        public CEnum.ReturnCodes SAVE_RECENT_ACCESSED_LIST(ref DataSet oDsPart,
                                                                   ref string CreateMsg)
        {
            // The list is rewritten only when oDsPart has rows; otherwise nothing runs and Success
            // is returned.
            CEnum.ReturnCodes errCode = CEnum.ReturnCodes.Error;
            CEnum.ReturnCodes errCode1 = CEnum.ReturnCodes.Error;

            string[] ssT = new string[ 1 ];

            string sTemp = string.Empty;
            int recCount = 0;
            int l = 0;
            DataSet oDsSearchParam = new DataSet();

            try
            {

                // If oDsPart is null or empty, the user's existing list is left unchanged, not
                // cleared.
                if( oDsPart != null && oDsPart.Tables.Count > 0 && oDsPart.Tables[ 0 ].Rows.Count > 0 )
                {
                    recCount = oDsPart.Tables[ 0 ].Rows.Count;

                    // Writes to the class-level ssql array, replacing whatever a previous call
                    // left there, with a delete slot and an insert slot.
                    ssql = new string[ 2 ];


                    // The delete runs first because it is element 0 of the array passed to
                    // ExecuteSQL; it clears every entry for the current login so the inserts
                    // rebuild the list. A null login name becomes an empty string, and quotes in
                    // it are doubled.
                    ssql[ 0 ] =
                        " Delete from RECENT_PART_ACCESS_LIST " +
                        " where " +
                        " LOGIN_NAME = N'" + ( CAccessGateway.msLoginName ?? string.Empty ).Replace( "'", "''" ) +
                        "'";

                    // ssql[1] starts as null, and C# string concatenation treats null as empty, so
                    // the first insert needs no special case.
                    for( int k = 0; k <= recCount - 1; k++ )
                    {

                        // k runs from 0 and stops once it passes 25, so at most 26 rows are
                        // written. From 40 rows, rows 0 to 25 are inserted and rows 26 to 39 are
                        // dropped.
                        if( k > 25 )
                        {
                            break;
                        }
                        else
                            ssql[ 1 ] = ssql[ 1 ] +
                        "  Insert into RECENT_PART_ACCESS_LIST (" +
                        "LOGIN_NAME," +
                        "PART_ID " +

                            ") VALUES (N'" +
                        ( CAccessGateway.msLoginName ?? string.Empty ).Replace( "'", "''" ) + "'," +
                         Convert.ToInt64( oDsPart.Tables[ 0 ].Rows[ k ][ "PART_ID" ] ) +
                        " ) ;";


                    }

                    // Both elements go in one ExecuteSQL call. A DBNull PART_ID throws during the
                    // loop, before this call, so neither the delete nor the inserts run.
                    errCode1 = CAccessGateway.ExecuteSQL( ssql, ref ssT, ref sErr );

                    if( errCode1 == CEnum.ReturnCodes.Error )
                    {
                        throw new Exception( sErr );
                    }
                }

                // Also reached when oDsPart had no rows, so Success does not prove anything was
                // written.
                errCode = CEnum.ReturnCodes.Success;

            }
            catch( Exception ex )
            {

                CreateMsg = ex.Message;
            }
            finally
            {
                ssT = null;

                sTemp = null;

                oDsSearchParam = null;


            }

            return errCode;
        }

        #endregion

        #region "Area : FillWrenchDefaultFields"

        //Method          :   FillWrenchDefaultFields
        //Description     :   This method Get WrenchDefaultFields

        //Created On      :   28-07-2011
        /// <summary>
        /// This method Get WrenchDefaultFields.
        /// </summary>
        /// <param name="oDs">dataset that returns field information.</param> 
        /// <param name="DefaultFieldsMsg">Replystring holding errored informmation</param> 
        /// <returns>Enumerator holding Success or Error.</returns> 
        public CEnum.ReturnCodes
            FillWrenchDefaultFields(ref DataSet oDs, ref string DefaultFieldsMsg)
        {
            CEnum.ReturnCodes errCode = CEnum.ReturnCodes.Error;
            CEnum.ReturnCodes errCode1 = CEnum.ReturnCodes.Error;

            try
            {
                // Each pair is a display label and the column name it stands for; the pair order
                // sets the row order of the resulting table.
                string[,] params1 =
                    { 
                        {"Part No","PART_NO"},
                        {"Description","PART_DESC"},
                        {"Long Description","PART_LONG_DESC"},
                        {"Geneology","GENO_KEY"},
                        {"Revision Series","REV_SERIES_ID"},
                        {"UOM","UOM_CODE"},
                        {"Source","SOURCE_ID"},
                        {"Is Design Driven","IS_DESIGN_DRIVEN"},
                        {"Is Configurable","IS_CONFIGURABLE"},
                        {"Is Approval Required","IS_APPROVAL_REQD"},
                        {"Is Circuit Ref Required","IS_CIR_REF_REQD"},
                        {"Is Assembly","IS_ASSEMBLY"},
                        {"Is Workflow Required","IS_WF_REQD"},
                        {"Workflow Team ","WORK_FLOW_TEAM_ID"},
                        {"Old Part No","OLD_PART_NO"},
                        {"End Of Life","END_OF_LIFE"},
                        {"Created By","CREATED_BY"},
                        {"Created On","CREATED_ON"},
                        {"Plant Where Part Created","PART_ORIGIN"},
                        {"Collaborator Part No","CLBTR_PART_NO"},
                        {"Manufacturer Part No","MANUFACTURER_PART_NO"},
                        {"Cost","COST"},
                        {"Shape","SHAPE_ID"},
                        {"Shape Dimension Value 1","DIM_VALUE_1"},
                        {"Shape Dimension Value 2","DIM_VALUE_2"},
                        {"Shape Dimension Value 3","DIM_VALUE_3"},
                        {"Shape Dimension Value 4","DIM_VALUE_4"},
                        {"Shape Dimension Value 5","DIM_VALUE_5"},
                        {"Shape Dimension Value 6","DIM_VALUE_6"},
                        {"Shape Dimension Value 7","DIM_VALUE_7"},
                        {"Shape Dimension Value 8","DIM_VALUE_8"},
                        {"Shape Dimension Value 9","DIM_VALUE_9"}
                        
                      
                    };

                // FIELD holds the label, ORGINAL the column name, and LINK an integer left empty
                // for the caller to fill.
                DataTable dtFields = new DataTable();

                DataColumn dctFIELD = new DataColumn( "FIELD", typeof( string ) );

                DataColumn dctLINK = new DataColumn( "LINK", typeof( int ) );

                DataColumn dctORGINAL = new DataColumn( "ORGINAL", typeof( string ) );

                dtFields.Columns.Add( dctFIELD );
                dtFields.Columns.Add( dctLINK );
                dtFields.Columns.Add( dctORGINAL );



                DataRow objDr;
                // Length counts all 64 cells and Rank is 2, so 64 / 2 gives 32 rows, one per pair;
                // this holds because each pair has two cells.
                int iRows = params1.Length / ( params1.Rank > 0 ? params1.Rank : 1 );
                for( int i = 0; i < iRows; i++ )
                {

                    objDr = dtFields.NewRow();

                    objDr[ "FIELD" ] = params1[ i, 0 ];
                    objDr[ "ORGINAL" ] = params1[ i, 1 ];
                    // DBNull marks every field as not yet linked; the column allows nulls, so the
                    // row is accepted.
                    objDr[ "LINK" ] = DBNull.Value;

                    dtFields.Rows.Add( objDr );
                }

                // The table is appended to the caller's DataSet without a name. A null oDs throws
                // here and only the message is returned.
                oDs.Tables.Add( dtFields );

                errCode = CEnum.ReturnCodes.Success;

            }
            catch( Exception ex )
            {
                // On failure no table is added and errCode stays Error.
                DefaultFieldsMsg = ex.Message;
            }
            finally
            {

            }
            return errCode;
        }
        #endregion
        #endregion
    }
}
