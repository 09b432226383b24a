/*
 * Applies the BOM and part side of an approved change request and checks it beforehand.
 * ValidateBOMPart runs each redlined item being added through ValidateRedLineForAdd, and, when
 * configured, requires the released parent parts of the CR's BOMs to be in the CR too; failing
 * rows go back in an error table. ApproveBOMPart revises a BOM through ReviseBOM, which backs up
 * header and items, raises the revision and may raise the parent part through UpdatePartRevision.
 * With redlining on and no fast track, it then applies the redline rows to the standard BOM and
 * its linked material BOMs, brings sub-BOMs in through ImportBOM, ImportNewItems and
 * DeleteUncheckedItems, and completes and releases the BOMs. Parts are revised through
 * CPartMaster, and both object kinds get their WBS progress reset. The int-returning methods use 1
 * for success and -1 for failure (two of them also 0 for a BOM not in WIP), with text passed back
 * in ref strings.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;

using WMsg;
using Shared;

namespace WBizLogics
{
    # region Class CChangeManagement
    /// <summary>
    /// This class is used to provide Business functionalities for the 
    /// following objects.
    /// -> BOM  
    /// </summary>
    public class CChangeManagement
    {
       

        #region PRIVATE MEMBERS
        /// <summary>
        /// Tools object received by the ref constructor and handed on to CBom(ref oTools) and to
        /// CPartMaster.ChangeStatus; after the parameterless constructor it stays null and those
        /// calls receive null.
        /// </summary>
        private Shared.Tools oTools;
        /// <summary>
        /// When true, CompleteAndReleaseRedlinedBOM skips completing and releasing a BOM passed
        /// with the standard category value; it starts false and no method of this class assigns
        /// it.
        /// </summary>
        protected internal bool SBOMwf = false;// Used to change SBOM incase if WF enabled true
        public int iIsCustItem = 0;// to identify customisation item
        
        #endregion
        #region CONSTRUTOR
        /// <summary>
        /// Leaves oTools null, so the methods that build CBom(ref oTools) or call ChangeStatus with
        /// it pass a null Tools reference.
        /// </summary>
        public CChangeManagement()
        {

        }
        
        /// <summary>
        /// Stores the caller's reference, so this instance and the caller work on the same Tools
        /// object; nothing is assigned back through the ref parameter.
        /// </summary>
        public CChangeManagement(ref Shared.Tools roTools)
        {
            try
            {
                oTools = roTools;
            }
            catch
            {
            }
        }
        #endregion
        #region PRIVATE MEMBERS methods
        /// <summary>
        /// This method validates the BOM redline items and parts of a change request
        /// </summary>
        /// <param name="iDCR_ID"></param>
        /// <param name="oDsErrors"></param>
        /// <param name="sSumErr"></param>
        /// <returns></returns>
        public int ValidateBOMPart(int iDCR_ID, ref System.Data.DataSet oDsErrors, ref string sSumErr)
        {
            // Stays -1 unless every check below passes; the caller reads the reason from sSumErr
            // and, for redline conflicts, the failing rows from oDsErrors.
            int iRetVal = -1;
            int iIsBOMRedlineEnable = 0;
            string[] saFldValues = new string[1];           
            string[] saFinalData = new string[1];
            int iBOMValSum = -1;
            // Collects one row per redlined item that fails ValidateRedLineForAdd; it is added to
            // oDsErrors before the exception, so the caller still has it when -1 comes back.
            DataTable oDtErrorTable = new DataTable();
            DataSet m_Ds = null;
            DataRow oDrFinalRow = null;
            string message = string.Empty;
            int iBOM_ID = 0;
            int iCR_ID = 0;
            int iItemNo = 0;
            int iItemIndicator = 0;
            int ibomREDLINEITEMID = 0;         
            
            CBom oCBom = new CBom();
            
            CEnum.ReturnCodes eMForce = CEnum.ReturnCodes.Error;
            CEnum.ReturnCodes eRetCode = CEnum.ReturnCodes.Error;
            try
            {
                // One batch, read back as tables in this order: 0 the CONFIG_CR flags, 1 the
                // CONFIG_PART flags, 2 the count of released parent parts of this CR's BOMs that
                // are not themselves part objects of the CR, 3 the Add-mode redlined items of
                // in-process, non-generated BOM requests of the CR, 4 the material BOMs linked to
                // its BOM requests. Every index below depends on this order.
                saFldValues = new string[] { "*,Select IS_BOM_REDLINE_ENABLED,IS_CR_REQ_PART,IS_OBJ_REV_CR_APP from CONFIG_CR ",
                "*, SELECT REV_PART_ON_BOM_REV,REL_PART_ON_DOC_REL from CONFIG_PART", 
                "*, SELECT COUNT(*) CNT FROM (  SELECT PART_MASTER.PART_ID  FROM PART_MASTER  WHERE PART_ID in ( SELECT PARENT_PART_ID "
                + " from CR_OBJECTS,BOM_HDR  where CR_ID=" + iDCR_ID + " and OBJECT_TYPE=" + (int)CEnum.CMWF_TYPE.OBJECT_TYPE_BOM
                + " and BOM_ID=OBJECT_ID)  AND PART_MASTER.PART_STATUS = " + (int)CEnum.ObjectStatus.Released + " )  AS PARTS   WHERE PART_ID "
                + " NOT IN  (SELECT OBJECT_ID from CR_OBJECTS  where CR_ID=" + iDCR_ID + " and OBJECT_TYPE=" + (int)CEnum.CMWF_TYPE.OBJECT_TYPE_PARTS + " )"
            ,"*, SELECT CRD.OBJECT_ID,PM.PART_NO AS BOM_NUMBER,PM_ITEM.PART_NO AS ITEM_PART_NUMBER, RBD.* FROM REDLINE_BOM_DTL RBD   "
            +"INNER JOIN CR_REQUESTS CRD ON RBD.REQUEST_ID= CRD.REQUEST_ID AND CRD.REQUEST_STATUS ="+ (int)CEnum.MetaRequestStatus.InProcess +" AND CRD.IS_GENERATED = 0 "
              +" INNER JOIN BOM_HDR BH ON BH.BOM_ID= CRD.OBJECT_ID  "
		    +" INNER JOIN PART_MASTER PM ON PM.PART_ID= BH.PARENT_PART_ID  "
		    +" INNER JOIN PART_MASTER PM_ITEM ON PM_ITEM.PART_ID= RBD.CHILD_PART_ID  "
            +" WHERE CRD.CR_ID=" + iDCR_ID + "  AND ITEM_MODE="+ (int)CRedlineBOMDtl.ModeOfCall.Add + "   AND  CRD.OBJECT_TYPE=" + (int)CEnum.CMWF_TYPE.OBJECT_TYPE_BOM,
                 "*,SELECT DISTINCT  RCBL.BOM_ID AS MBOM_ID,  CRD.OBJECT_ID, RCBL.REQUEST_ID,BH.BOM_ALT,1 AS CAN_RELEASE_MBOM,MBHDR.ORDER_ID,MBHDR.BOM_STATUS AS MBOM_STATUS from CR_REQUESTS CRD  INNER JOIN REDLINE_CR_BOM_LINK RCBL ON CRD.REQUEST_ID= RCBL.REQUEST_ID AND CRD.REQUEST_STATUS ="+(int)CEnum.MetaRequestStatus.InProcess +" LEFT JOIN BOM_HDR BH on BH.BOM_ID= CRD.OBJECT_ID  LEFT JOIN BOM_HDR MBHDR ON MBHDR.BOM_ID= RCBL.BOM_ID where CRD.CR_ID= "+iDCR_ID+"  AND  CRD.OBJECT_TYPE="+(int)CEnum.CMWF_TYPE.OBJECT_TYPE_BOM};
                // A failed read is not treated as an error at this point; the flag reads below
                // fall back to their defaults when a table has no rows.
                eMForce = CAccessGateway.GetData(saFldValues, ref m_Ds, ref message);
                if (eMForce == CEnum.ReturnCodes.Success)
                {
                    eRetCode = CEnum.ReturnCodes.Success;
                }
                if (m_Ds != null && m_Ds.Tables.Count > 0 && m_Ds.Tables[0].Rows.Count > 0)
                {
                    // TryParse turns a null or non-numeric flag into 0, so redline validation runs
                    // only when the stored value equals ConfigBOMRedlining.Enabled.
                    int.TryParse(m_Ds.Tables[0].Rows[0]["IS_BOM_REDLINE_ENABLED"].ToString(), out iIsBOMRedlineEnable);
                }
               
                /* Validate the BOM items added through redlining */
                if (iIsBOMRedlineEnable == (int)CEnum.ConfigBOMRedlining.Enabled)
                {
                    // Receives the description of each failing row in turn and ends up as the
                    // exception text.
                    string MsgIdForRedlinedDelete = string.Empty;
                    int iCntOfWrkSpaceItemsWithRedlinedDelete = 0;
                    // Only the Add-mode redline rows of table 3 are validated; when there are
                    // none, the part check further down still runs.
                    if (m_Ds != null && m_Ds.Tables.Count > 0 && m_Ds.Tables[3].Rows.Count > 0)
                    {
                        // Columns the caller sees for each conflict: BOM and item part numbers,
                        // padded item number, sub item number, the validation message and the
                        // redline row id.
                        oDtErrorTable.Columns.Add("BOM_NUMBER");
                        oDtErrorTable.Columns.Add("ITEM_PART_NUMBER");
                        oDtErrorTable.Columns.Add("ITEM_NO_DESC");
                        oDtErrorTable.Columns.Add("SUB_ITEM_NO");
                        oDtErrorTable.Columns.Add("DESCRIPTION");
                        oDtErrorTable.Columns.Add("BOM_REDLINE_ID", typeof(int));
                        oDtErrorTable.AcceptChanges();
                        foreach (DataRow oDr in m_Ds.Tables[3].Rows)
                        {
                            // Unparseable or null values become 0 through TryParse; CR_ID,
                            // ITEM_NO, ITEM_INDICATOR and BOM_REDLINE_ID come from the
                            // REDLINE_BOM_DTL columns (RBD.*), while OBJECT_ID is the BOM id taken
                            // from CR_REQUESTS.
                            int.TryParse(oDr["OBJECT_ID"].ToString(), out iBOM_ID);
                            int.TryParse(oDr["CR_ID"].ToString(), out iCR_ID);
                            int.TryParse(oDr["ITEM_NO"].ToString(), out iItemNo);
                            int.TryParse(oDr["ITEM_INDICATOR"].ToString(), out iItemIndicator);
                            int.TryParse(oDr["BOM_REDLINE_ID"].ToString(), out ibomREDLINEITEMID);
                            // Passes the row's own BOM_REDLINE_ID so the duplicate checks skip
                            // this row; any result other than 1 means message now holds the
                            // reason, which is stored with the row.
                            if (ValidateRedLineForAdd(iBOM_ID, iCR_ID, iItemNo, oDr["SUB_ITEM_NO"].ToString(), iItemIndicator, ibomREDLINEITEMID, ref message) != 1)
                            {//Validation failed
                                oDrFinalRow = oDtErrorTable.NewRow();
                                oDrFinalRow["BOM_REDLINE_ID"] = ibomREDLINEITEMID;
                                oDrFinalRow["BOM_NUMBER"] = oDr["BOM_NUMBER"];
                                oDrFinalRow["ITEM_PART_NUMBER"] = oDr["ITEM_PART_NUMBER"];
                                // Item number shown with at least four digits: 7 becomes 0007, 120
                                // becomes 0120, and 12345 stays as it is because PadLeft never
                                // shortens.
                                oDrFinalRow["ITEM_NO_DESC"] = iItemNo.ToString().PadLeft(4, '0');
                                oDrFinalRow["SUB_ITEM_NO"] = oDr["SUB_ITEM_NO"];
                                oDrFinalRow["DESCRIPTION"] = message;
                                oDtErrorTable.Rows.Add(oDrFinalRow);
                                // Marks the new row unchanged so the table is handed back without
                                // pending additions.
                                oDtErrorTable.AcceptChanges();
                            }
                        }
                        // All redline rows are checked before failing, so one call reports every
                        // conflict rather than only the first.
                        if (oDtErrorTable != null && oDtErrorTable.Rows.Count > 0)
                        {//Raise Err

                            iCntOfWrkSpaceItemsWithRedlinedDelete = 0;
                            // The loop leaves only the description of the last failing row in the
                            // message; the full list goes back in oDsErrors.
                            for (; iCntOfWrkSpaceItemsWithRedlinedDelete < oDtErrorTable.Rows.Count; iCntOfWrkSpaceItemsWithRedlinedDelete++)
                            {
                                MsgIdForRedlinedDelete = oDtErrorTable.Rows[iCntOfWrkSpaceItemsWithRedlinedDelete]["DESCRIPTION"].ToString();
                            }
                            // Creates the set when the caller passed null; the table is attached
                            // before the throw so it survives the catch.
                            if (oDsErrors == null) oDsErrors = new DataSet();
                            oDsErrors.Tables.Add(oDtErrorTable);
                            // The catch turns this into sSumErr = "Validation Failed. " followed
                            // by the last failing row's message, and -1 is returned.
                            throw new Exception("Validation Failed. " + MsgIdForRedlinedDelete);
                        }
                    }
                }

                // Part rule: applies only when CONFIG_CR.IS_CR_REQ_PART and
                // CONFIG_PART.REV_PART_ON_BOM_REV both equal ConfigPart.Yes; a null flag skips it,
                // while a non-numeric one throws into the catch.
                if (m_Ds.Tables[0].Rows.Count > 0 && m_Ds.Tables[0].Rows[0]["IS_CR_REQ_PART"] != DBNull.Value &&
                    int.Parse(m_Ds.Tables[0].Rows[0]["IS_CR_REQ_PART"].ToString()) == (int)CEnum.ConfigPart.Yes)
                {
                    //if part revision on BOM revision is on, the parts of the BOMs must be in the change request
                    if (m_Ds.Tables[1].Rows.Count > 0 && m_Ds.Tables[1].Rows[0]["REV_PART_ON_BOM_REV"] != DBNull.Value &&
                        Convert.ToInt32(m_Ds.Tables[1].Rows[0]["REV_PART_ON_BOM_REV"].ToString()) == (int)CEnum.ConfigPart.Yes)
                    {
                        // CNT counts released parent parts missing from the CR. Example: the CR
                        // holds the BOM of released part P but not P itself, so CNT is 1 and
                        // approval is refused; adding P to the CR as a part object makes CNT 0 and
                        // the check passes. Parents that are not released never count.
                        if (m_Ds.Tables[2].Rows.Count > 0 && m_Ds.Tables[2].Rows[0]["CNT"] != DBNull.Value &&
                            Convert.ToInt32(m_Ds.Tables[2].Rows[0]["CNT"].ToString()) > 0)
                        {
                            throw new Exception("Some BOM(s) can revise only along with its Parts.");
                        }
                    }
                }
                // Reached only when no check threw.
                iRetVal = 1;
            }
            catch (Exception oEx)
            {
                // Replaces, rather than appends to, whatever the caller had in sSumErr.
                sSumErr = oEx.Message;
            }
            finally
            {
                // Clears locals only; the error table stays reachable through oDsErrors.
                saFldValues = null;
                iIsBOMRedlineEnable = -1;
                iBOMValSum = -1;
                oDtErrorTable = null;
                oDrFinalRow = null;
                oCBom = null;
                m_Ds = null;  
            }
            return iRetVal;
        }
        /// <summary>
        /// This method used to Validate Redline for Add method
        /// </summary>
        /// <param name="iBOMid"></param>
        /// <param name="iCRid"></param>
        /// <param name="iItemNo"></param>
        /// <param name="sSubItemNo"></param>
        /// <param name="iItemIndicatr"></param>
        /// <param name="iBOMRedlineItemID"></param>
        /// <param name="sErr"></param>
        /// <returns></returns>
        public int ValidateRedLineForAdd(int iBOMid, int iCRid, int iItemNo, string sSubItemNo, int iItemIndicatr, int iBOMRedlineItemID, ref string sErr)
        {
            // Four checks against row counts in REDLINE_BOM_DTL and BOM_DTL; the first clash
            // throws, its text goes to sErr and -1 is returned. 1 means the added item may stand.
            int iRetVal = -1;
            int iCnt = 0;
            string sWhCon = string.Empty;
            // Doubles single quotes so the value fits inside the N'...' literals below: A'1
            // becomes A''1; null is treated as an empty sub item number.
            string sSafeSubItemNo = (sSubItemNo ?? string.Empty).Replace("'", "''");

            try
            {
                // Check 1: another live redline row (IS_DELETED=0) of the same BOM and CR with the
                // same item number, sub item number and indicator; BOM_REDLINE_ID <> own id keeps
                // the row from matching itself.
                sWhCon = "BOM_ID =" + iBOMid + " AND CR_ID=" + iCRid + " AND ITEM_NO =" + iItemNo + " AND SUB_ITEM_NO =N'" + sSafeSubItemNo + "' AND ITEM_INDICATOR = " + iItemIndicatr + " AND BOM_REDLINE_ID <>" + iBOMRedlineItemID + " AND IS_DELETED=0 ";
                // A lookup error is rethrown with the gateway's message; any other return code
                // goes on with iCnt as read.
                if (CAccessGateway.GetCount("REDLINE_BOM_DTL", sWhCon, ref iCnt, ref sErr) == CEnum.ReturnCodes.Error)
                {
                    throw new Exception(sErr);
                }
                if (iCnt != 0)
                {
                    throw new Exception("Item Number,sub item number and item indicator combination exists.");
                }
                /*check same Item No with different Indicator Exist in Redline, If so Return Error*/
                sWhCon = "BOM_ID =" + iBOMid + " AND CR_ID=" + iCRid + " AND ITEM_MODE=" + (int)CRedlineBOMDtl.ModeOfCall.Add + " AND ITEM_NO =" + iItemNo + " AND ITEM_INDICATOR <> " + iItemIndicatr + " AND BOM_REDLINE_ID <>" + iBOMRedlineItemID + " AND IS_DELETED=0 ";
                // Only other Add-mode rows count here. Example: the CR already adds item 20 with
                // one indicator and this row adds item 20 with another, so the count is 1 and the
                // row fails.
                if (CAccessGateway.GetCount("REDLINE_BOM_DTL", sWhCon, ref iCnt, ref sErr) == CEnum.ReturnCodes.Error)
                {
                    throw new Exception(sErr);
                }
                if (iCnt != 0)
                {
                    throw new Exception("Item number already exists.");
                }
                /*  checking item no and sub item no exists in BOM  */
                sWhCon = "BOM_ID =" + iBOMid + " AND ITEM_NO =" + iItemNo + " AND  IS_DELETED =0 AND SUB_ITEM_NO =N'" + sSafeSubItemNo + "'";                
                // Check 3 looks at the saved BOM rather than the redline: a live BOM item with the
                // same item and sub item number blocks the add, whatever its indicator.
                if (CAccessGateway.GetCount("BOM_DTL", sWhCon, ref iCnt, ref sErr) == CEnum.ReturnCodes.Error)
                {
                    throw new Exception(sErr);
                }
                if (iCnt != 0)
                {
                    throw new Exception("Item number and sub item number combination exists.");
                }
                // Check 4: a live saved item with this item number but a different indicator. No
                // such item means the add passes; otherwise it passes only if the redline deletes
                // that item, tested below.
                sWhCon = "BOM_ID =" + iBOMid + "AND ITEM_NO =" + iItemNo + " AND  IS_DELETED =0 AND ITEM_INDICATOR <> " + iItemIndicatr;
                if (CAccessGateway.GetCount("BOM_DTL", sWhCon, ref iCnt, ref sErr) == CEnum.ReturnCodes.Error)
                {
                    throw new Exception(sErr);
                }
                if (iCnt != 0)
                {/*This is when Entry not exists in Sub Item No with itemIndicator,but Item No exists in BOM_Dtl with ItemIndiactor other than passed item indicator value*/
                    iCnt = 0;
                    // Looks for a Delete-mode redline row in this CR for the same item number with
                    // a different indicator; iCnt is reset first so the earlier count cannot carry
                    // over.
                    sWhCon = "BOM_ID =" + iBOMid + " AND CR_ID=" + iCRid + " AND ITEM_MODE=" + (int)CRedlineBOMDtl.ModeOfCall.Delete + " AND IS_DELETED =0  AND ITEM_NO =" + iItemNo + " AND ITEM_INDICATOR <> " + iItemIndicatr + "";
                    if (CAccessGateway.GetCount("REDLINE_BOM_DTL", sWhCon, ref iCnt, ref sErr) == CEnum.ReturnCodes.Error)
                    {
                        throw new Exception(sErr);
                    }
                    // No matching delete means the saved item stays, so the number is taken.
                    if (iCnt == 0)
                    {
                        throw new Exception("Item number already exists.");
                    }
                    else if (iCnt > 0)
                    {
                        /*Here Item No is deleted in Redline with Indicator other than passed item indicator*/
                        string sAttrValue = string.Empty;
                        int iAttrValue = 0;
                        // With the old item deleted through redline, its saved indicator decides:
                        // a Standard item can only be replaced by another Standard one.
                        sWhCon = "BOM_ID =" + iBOMid + "AND ITEM_NO =" + iItemNo + " AND  IS_DELETED =0 ";
                        if (CAccessGateway.GetFieldValue("ITEM_INDICATOR", "BOM_DTL", sWhCon, ref sAttrValue, ref sErr) == CEnum.ReturnCodes.Error)
                        {
                            throw new Exception(sErr);
                        }
                        // An empty or non-numeric indicator skips the test and the add passes.
                        // Example: saved Standard and new non-standard fails; saved non-standard
                        // and new Standard passes.
                        if (sAttrValue.Length > 0)
                        {
                            if (int.TryParse(sAttrValue, out iAttrValue))
                            {
                                if (iAttrValue == (int)CEnum.ItemIndicator.Standard && iItemIndicatr != (int)CEnum.ItemIndicator.Standard)
                                {
                                    throw new Exception("Item number already exists.");
                                }
                            }
                        }

                    }

                }
                iRetVal = 1;
            }
            catch (Exception oEx)
            {
                // sErr holds the text of the check that failed or of the gateway error.
                sErr = oEx.Message;
                iRetVal = -1;
            }
            return iRetVal;
        }


        /// <summary>
        /// Applies an approved CR to one object. BOM objects are revised and, when not fast-tracked
        /// and redlining is enabled, get their redline rows applied to the standard BOM and linked
        /// material BOMs before completion and release; part objects are revised through
        /// CPartMaster. Both kinds get their WBS progress reset; other object types do no work past
        /// the reads. Returns 1 or -1, with the reason in sSumErr.
        /// </summary>
        public int ApproveBOMPart(int iDCR_ID, int iObjectId, int iObjectType, bool bFastTrack, ref string sSumErr)
        {
            int iRetVal = -1;
            int iReviseResult = -1;
            string message = null;
            string[] saFldValues = new string[2];            
            DataSet m_Ds = null;
            string[] saFinalData = new string[1];
            int iIsBOMRedlineEnable = -1;
            int iRETURN_MBOMID = -1;
            int iPartStatus = -1;
            string objCommentsTxt = null;
            string sCRRefNo = string.Empty;
            CEnum.ReturnCodes eMForce = CEnum.ReturnCodes.Error;
            Shared.Enumerators.ReturnCodes eRetCode = default(Shared.Enumerators.ReturnCodes);
            CPartMaster masterObj = new CPartMaster();

            CEnum.ReturnCodes eRC = CEnum.ReturnCodes.Error;
            try
            {                             

                // Table 0: for each in-process request of the CR linked through
                // REDLINE_CR_BOM_LINK, the material BOM id, the CR object id, the request id, the
                // alternative of the CR's BOM, the material BOM's order and status, and
                // CAN_RELEASE_MBOM starting at 1. Later loops filter it by OBJECT_ID and
                // REQUEST_ID and change CAN_RELEASE_MBOM in memory.
                saFldValues[0] = "*,SELECT DISTINCT  RCBL.BOM_ID AS MBOM_ID,  CRD.OBJECT_ID, RCBL.REQUEST_ID,BH.BOM_ALT, 1 AS CAN_RELEASE_MBOM,MBHDR.ORDER_ID,MBHDR.BOM_STATUS AS MBOM_STATUS from CR_REQUESTS CRD  INNER JOIN REDLINE_CR_BOM_LINK RCBL ON CRD.REQUEST_ID= RCBL.REQUEST_ID AND CRD.REQUEST_STATUS =" + (int)CEnum.MetaRequestStatus.InProcess +" AND RCBL.OBJECT_TYPE=" + (int)CEnum.CMWF_TYPE.OBJECT_TYPE_BOM + " LEFT JOIN BOM_HDR BH on BH.BOM_ID= CRD.OBJECT_ID  LEFT JOIN BOM_HDR MBHDR ON MBHDR.BOM_ID= RCBL.BOM_ID WHERE CRD.CR_ID= " + iDCR_ID;
                // Table 1: the CONFIG_CR flags. saFldValues keeps both queries until it is
                // reassigned, which the Edit branch below relies on.
                saFldValues[1] = "*,SELECT IS_BOM_REDLINE_ENABLED,IS_CR_REQ_PART,IS_OBJ_REV_CR_APP FROM CONFIG_CR ";
                // Its return code is not acted on; with no CONFIG_CR row the redline flag keeps
                // its start value of -1.
                eMForce = CAccessGateway.GetData(saFldValues, ref m_Ds, ref message);
                if (eMForce == CEnum.ReturnCodes.Success)
                {
                    eRC = CEnum.ReturnCodes.Success;
                }
                if (m_Ds != null && m_Ds.Tables.Count > 0 && m_Ds.Tables[1].Rows.Count > 0)
                {
                    // A null or non-numeric flag becomes 0 through TryParse.
                    int.TryParse(m_Ds.Tables[1].Rows[0]["IS_BOM_REDLINE_ENABLED"].ToString(), out iIsBOMRedlineEnable);
                }
                if (iObjectType == (int)CEnum.CMWF_TYPE.OBJECT_TYPE_BOM)
                {                    
                    // Fast track: the BOM is revised and its WBS progress reset, with no redline
                    // application. A failed revision is only appended to sSumErr; the method goes
                    // on and can return 1 with that text in sSumErr.
                    if (bFastTrack)
                    {
                        if (ReviseBOM(iObjectId, ref message) == -1)
                        {
                            iReviseResult = -1;
                            sSumErr = sSumErr + message;
                        }

                        saFldValues = new string[1];
                        // Resets progress and work percent of this object's WBS entries to 0; NOT
                        // EXISTS leaves out entries whose task sits in a WBS whose header status
                        // is ApprovalInProcess.
                        saFldValues[0] = " UPDATE WBS_OBJECTS SET PERCENTAGE_PROGRESS =0,  WORK_PERCENT =0  WHERE "
                                + " OBJECT_ID = " + iObjectId + " and OBJECT_TYPE=" + (int)CEnum.CMWF_TYPE.OBJECT_TYPE_BOM + " "
                                + " AND NOT EXISTS(SELECT * FROM WBS_HEADER WH INNER JOIN WBS_DETAILS WD "
                               + " ON WD.WBS_ID = WH.WBS_ID AND WD.TASK_ID = WBS_OBJECTS.TASK_ID AND WH.STATUS = "
                               + (int)CEnum.WorkFlowStatus.ApprovalInProcess + ") ";
                        eMForce = CAccessGateway.ExecuteSQL(saFldValues, ref saFinalData, ref message);
                        if (eMForce == CEnum.ReturnCodes.Error)
                        {
                            sSumErr = sSumErr + " Failed to update WBS object : " + message;
                            throw new Exception(sSumErr);
                        }
                    }
                    else 
                    {
                        // Normal path: here a failed revision stops the approval.
                        if (ReviseBOM(iObjectId, ref message) == -1)
                        {
                            iReviseResult = -1;
                            sSumErr = sSumErr + message;
                            throw new Exception(sSumErr);
                        }
                        // Redline application, only with BOM redlining enabled in CONFIG_CR.
                        if (iIsBOMRedlineEnable == (int)CEnum.ConfigBOMRedlining.Enabled)
                        {
                            string[] stArr = null;
                            int iOrderID = 0;
                            int iMBomID = 0;
                            int iTopMostBOM_ID = 0;
                            // Distinct (MBOM_ID, ORDER_ID) pairs for this object, sorted by
                            // MBOM_ID, so a material BOM linked through several requests is
                            // revised once.
                            DataTable oDtTableRedline = new DataView(m_Ds.Tables[0],
                                "OBJECT_ID=" + iObjectId, " MBOM_ID ", DataViewRowState.CurrentRows).ToTable(true, new string[] { "MBOM_ID", "ORDER_ID" });

                            DataSet dsTopMostBOM = new DataSet();
                            DataSet dsStdPart;
                            CBom oCbom;

                            int iItemInBOM_ID;
                            int iAddtypeOfItems;
                            int iSTATUS;
                            foreach (DataRow dr in oDtTableRedline.Rows)
                            {
                                // Rows without a linked material BOM id (DBNull gives an empty
                                // string) are skipped.
                                if (dr["MBOM_ID"].ToString() != string.Empty)
                                {
                                    int.TryParse(dr["MBOM_ID"].ToString(), out iMBomID);
                                    int.TryParse(dr["ORDER_ID"].ToString(), out iOrderID);
                                    // Each linked material BOM is revised first. A failure here
                                    // stops the approval, as the standard BOM's does.
                                    if (ReviseBOM(iMBomID, ref message) == -1)
                                    {
                                        iReviseResult = -1;
                                        sSumErr = sSumErr + message;
                                        throw new Exception(sSumErr);
                                    }
                                    // Sets the material BOM's STD_BOM_INT_REV_NO to the current
                                    // INT_REV_NO of the standard-category BOM named in its
                                    // STD_BOM_ID, as it stands after the revisions made so far.
                                    stArr = new string[] { " UPDATE BOM_HDR SET STD_BOM_INT_REV_NO =(  SELECT SBHDR.INT_REV_NO "
                                    + " FROM BOM_HDR MBHDR INNER JOIN "
                                    + " BOM_HDR SBHDR ON SBHDR.BOM_ID= MBHDR.STD_BOM_ID AND SBHDR.BOM_CATEGORY_ID=" + (int)CEnum.BOMCategoryMode.Standard
                                    + "  WHERE MBHDR.BOM_ID=" + iMBomID + " ) WHERE BOM_ID= " + iMBomID + ""};                                
                                    eRC = CAccessGateway.ExecuteSQL(stArr, ref saFinalData, ref message);
                                    if (eRC == CEnum.ReturnCodes.Error)
                                    {
                                        sSumErr = sSumErr + message;
                                        throw new Exception(sSumErr);
                                    }
                                    // Recursive walk up the order's BOM tree: it starts at the
                                    // material BOM (when it has live items and the same ORDER_ID)
                                    // and adds each BOM whose live items use the previous one as
                                    // CHILD_BOM_ID, raising ID by one per level. TOP 1 by ID
                                    // descending picks the highest level. Example: 50 used in 40,
                                    // used in 30, gives IDs 1, 2, 3 and returns 30.
                                    stArr = new string[] { "*, "
                                 + " WITH CTVALIDATETOPPARENTSTATUS (BOM_ID, BOM_STATUS, ID) AS "
                                 + " ( SELECT distinct BH.BOM_ID,BH.BOM_STATUS, 1 AS ID "
                                 + " FROM BOM_DTL BD JOIN BOM_HDR BH "
                                 + " ON BH.BOM_ID=BD.BOM_ID WHERE BD.BOM_ID=" + iMBomID + " AND BD.IS_DELETED=0 AND BH.ORDER_ID ="+iOrderID+" UNION ALL "
                                 + " SELECT BH1.BOM_ID, BH1.BOM_STATUS, CTES.ID+1 "
                                 + " FROM "
                                 + " BOM_DTL BD1 JOIN BOM_HDR BH1 ON BH1.BOM_ID=BD1.BOM_ID AND "
                                 + " BD1.IS_DELETED=0 AND BH1.ORDER_ID =" + iOrderID + "  JOIN CTVALIDATETOPPARENTSTATUS "
                                 + " CTES "
                                 + "  ON	BD1.CHILD_BOM_ID =CTES.BOM_ID ) "
                                 + " SELECT "
                                 + " TOP 1(BOM_ID)PARENT_BOM_ID FROM CTVALIDATETOPPARENTSTATUS S  ORDER BY ID DESC" };
                                    // A read error stops the approval with its message.
                                    eRC = CAccessGateway.GetData(stArr, ref dsTopMostBOM, ref message);
                                    if (eRC == CEnum.ReturnCodes.Error)
                                    {
                                        throw new Exception("Failed to get top most parent BOM." + message);
                                    }
                                    // The topmost BOM of the order is revised too; when the walk
                                    // returns no row, no extra revision happens.
                                    if (dsTopMostBOM != null && dsTopMostBOM.Tables.Count > 0 && dsTopMostBOM.Tables[0].Rows.Count > 0)
                                    {
                                        int.TryParse(dsTopMostBOM.Tables[0].Rows[0]["PARENT_BOM_ID"].ToString(), out iTopMostBOM_ID);
                                        if (ReviseBOM(iTopMostBOM_ID, ref message) == -1)
                                        {
                                            sSumErr = sSumErr + message;
                                            throw new Exception(sSumErr);
                                        }
                                    }

                                }


                            }
                            dsStdPart = new DataSet();


                            // Redline rows of this object for in-process, non-generated requests.
                            // CASE maps each ITEM_MODE to another mode's value (Add to Edit,
                            // Update to Delete, Delete to Add, Edit to Update) and rows are sorted
                            // by that number, so the order in which the four kinds are applied
                            // follows the numeric values in ModeOfCall.
                            stArr = new string[]{ "*, SELECT CASE RBD.ITEM_MODE WHEN " + (int)CRedlineBOMDtl.ModeOfCall.Add + " THEN " + (int)CRedlineBOMDtl.ModeOfCall.Edit
                                 + " WHEN " + (int)CRedlineBOMDtl.ModeOfCall.Update + " THEN " + (int)CRedlineBOMDtl.ModeOfCall.Delete
                                 + " WHEN " + (int)CRedlineBOMDtl.ModeOfCall.Delete + " THEN " + (int)CRedlineBOMDtl.ModeOfCall.Add + " WHEN "
                                 + (int)CRedlineBOMDtl.ModeOfCall.Edit + " THEN " + (int)CRedlineBOMDtl.ModeOfCall.Update
                                 + " END AS ITEM_MODE_SORT, RBD.*,CRD.OBJECT_ID  FROM REDLINE_BOM_DTL RBD INNER JOIN CR_REQUESTS CRD ON RBD.REQUEST_ID= CRD.REQUEST_ID  AND CRD.REQUEST_STATUS =" + (int)CEnum.MetaRequestStatus.InProcess + " AND CRD.IS_GENERATED = 0 " 
                                 + " where CRD.CR_ID=" + iDCR_ID + " AND CRD.OBJECT_ID=" + iObjectId + " ORDER BY ITEM_MODE_SORT"};

                            eRC = CAccessGateway.GetData(stArr, ref dsStdPart, ref message);
                            if (eRC == CEnum.ReturnCodes.Error)
                            {
                                throw new Exception(message);
                            }
                            // iItemInBOM_ID is shared across rows and passed by ref to
                            // CreateBOMDtl.
                            oCbom = new CBom();
                            iItemInBOM_ID = -1;
                            if (dsStdPart != null && dsStdPart.Tables.Count > 0)
                            {
                                DataSet dsTemp = new DataSet();
                                foreach (DataRow dr1 in dsStdPart.Tables[0].Rows)
                                {
                                    // Each redline row is handled alone: a one-row copy with the
                                    // same schema, keyed on ITEM_ID, is what the CBom calls
                                    // receive and what the material BOM steps rewrite.
                                    dsTemp = dsStdPart.Clone();
                                    dsTemp.Tables[0].ImportRow(dr1);
                                    dsTemp.Tables[0].PrimaryKey = new DataColumn[] { dsTemp.Tables[0].Columns["ITEM_ID"] };
                                    // Update: the standard BOM item named by ITEM_ID is updated
                                    // from the row, then the matching item in each linked material
                                    // BOM.
                                    if (dr1["ITEM_MODE"].ToString() == ((int)CRedlineBOMDtl.ModeOfCall.Update).ToString())
                                    {
                                        /*START Update BOM Item*/
                                        iItemInBOM_ID = int.Parse(dr1["ITEM_ID"].ToString());
                                        if (oCbom.UpdateBomDtl(iItemInBOM_ID, ref dsTemp, "", ref message) == CEnum.ReturnCodes.Error)
                                        {
                                            throw new Exception("Failed to update BOM item. " + message);
                                        }
                                        DataSet dsCusTotutpMBOM = new DataSet();
                                        string[] stArrMBOM = new string[1];
                                        int iBOMRedlineItemID = 0;
                                        // Only material BOMs linked through the same request as
                                        // this redline row are touched.
                                        foreach (DataRow drMBOM in m_Ds.Tables[0].Select("OBJECT_ID=" + iObjectId + " AND REQUEST_ID=" + int.Parse(dr1["REQUEST_ID"].ToString())))
                                        {
                                            stArrMBOM[0] = "*, SELECT * FROM BOM_DTL WHERE IS_DELETED=0 AND BOM_ID = " + int.Parse(drMBOM["MBOM_ID"].ToString()) +
                                                " AND  CHILD_PART_ID = " + int.Parse(dsTemp.Tables[0].Rows[0]["CHILD_PART_ID"].ToString()) + "" +
                                                "  AND  ITEM_NO = " + int.Parse(dsTemp.Tables[0].Rows[0]["ITEM_NO"].ToString()) + "";
                                            eRC = CAccessGateway.GetData(stArrMBOM, ref dsCusTotutpMBOM, ref message);
                                            if (eRC == CEnum.ReturnCodes.Error)
                                            {
                                                throw new Exception(message);
                                            }
                                            // A material BOM item matches on live status, child
                                            // part and item number.
                                            if (dsCusTotutpMBOM != null && dsCusTotutpMBOM.Tables.Count > 0)
                                            {
                                                if (dsCusTotutpMBOM.Tables[0].Rows.Count > 0)
                                                {
                                                    // The one-row copy is retargeted at the material
                                                    // item, taking that item's STD_BOM_ITEM_ID and
                                                    // SUB_ITEM_NO; child part and item number stay, so
                                                    // the next material BOM's lookup still finds its own
                                                    // item.
                                                    iItemInBOM_ID = int.Parse(dsCusTotutpMBOM.Tables[0].Rows[0]["ITEM_ID"].ToString());
                                                    dsTemp.Tables[0].Rows[0]["BOM_ID"] = int.Parse(drMBOM["MBOM_ID"].ToString());
                                                    dsTemp.Tables[0].Rows[0]["ITEM_ID"] = iItemInBOM_ID;
                                                    dsTemp.Tables[0].Rows[0]["STD_BOM_ITEM_ID"] = int.Parse(dsCusTotutpMBOM.Tables[0].Rows[0]["STD_BOM_ITEM_ID"].ToString());
                                                    dsTemp.Tables[0].Rows[0]["SUB_ITEM_NO"] = dsCusTotutpMBOM.Tables[0].Rows[0]["SUB_ITEM_NO"].ToString();
                                                    dsTemp.AcceptChanges();
                                                    if (oCbom.UpdateBomDtl(iItemInBOM_ID, ref dsTemp, "", ref message) == CEnum.ReturnCodes.Error)
                                                    {
                                                        throw new Exception("Failed to update BOM item. " + message);
                                                    }

                                                }
                                            }
                                        }


                                        /*END Update BOM Item*/

                                    }
                                    // Add and Edit both create a new standard item from the row;
                                    // an Edit row also reaches the Edit block further down, which
                                    // removes the old item, so an edit is carried out as add plus
                                    // delete.
                                    if (dr1["ITEM_MODE"].ToString() == ((int)CRedlineBOMDtl.ModeOfCall.Add).ToString() || dr1["ITEM_MODE"].ToString() == ((int)CRedlineBOMDtl.ModeOfCall.Edit).ToString())
                                    {
                                        /*START Add BOM Item*/
                                        int iBOMDTLID = -1;
                                        if (oCbom.CreateBOMDtl(ref iItemInBOM_ID, ref dsTemp, ref message) == CEnum.ReturnCodes.Error)
                                        {
                                            throw new Exception("Failed to create BOM item. " + message);
                                        }
                                        // Keeps the id CreateBOMDtl left in iItemInBOM_ID; it
                                        // becomes STD_BOM_ITEM_ID of the material copies.
                                        iBOMDTLID = iItemInBOM_ID;

                                        DataSet dsCusTotutpMBOM = new DataSet();
                                        string[] stArrMBOM = new string[1];
                                        int iChildBOM_ID = 0;
                                        DataSet dsStdPart0 = new DataSet();
                                        DataSet dsStdPart1 = new DataSet();
                                        DataSet dsStdPart2 = new DataSet();
                                        DataRow[] drArrpSLNO = null;
                                        int iBomAlt = 0;
                                        int iMBom_ID = 0;
                                        int iBomUsageID = 0;
                                        foreach (DataRow drMBOM in m_Ds.Tables[0].Select("OBJECT_ID=" + iObjectId + " AND REQUEST_ID=" + int.Parse(dr1["REQUEST_ID"].ToString())))
                                        {
                                            // For a pure Add, a live material item with the same
                                            // item number is deleted first, so the new item takes
                                            // its place.
                                            if (dr1["ITEM_MODE"].ToString() == ((int)CRedlineBOMDtl.ModeOfCall.Add).ToString())
                                            {   
                                                stArrMBOM[0] = "*, SELECT * FROM BOM_DTL WHERE IS_DELETED=0 AND BOM_ID = " + int.Parse(drMBOM["MBOM_ID"].ToString()) +
                                                    " AND  ITEM_NO = " + int.Parse(dsTemp.Tables[0].Rows[0]["ITEM_NO"].ToString()) + "";
                                                eRC = CAccessGateway.GetData(stArrMBOM, ref dsCusTotutpMBOM, ref message);
                                                if (eRC == CEnum.ReturnCodes.Error)
                                                {
                                                    throw new Exception(message);
                                                }
                                                if (dsCusTotutpMBOM != null && dsCusTotutpMBOM.Tables.Count > 0)
                                                {
                                                    if (dsCusTotutpMBOM.Tables[0].Rows.Count > 0)
                                                    {
                                                        if (oCbom.DeleteBomItem(int.Parse(dsCusTotutpMBOM.Tables[0].Rows[0]["ITEM_ID"].ToString()), ref message) == CEnum.ReturnCodes.Error)
                                                        {
                                                            throw new Exception("Failed to delete BOM item. " + message);
                                                        }
                                                    }
                                                }
                                            }
                                            // A new item that is itself a BOM is brought into the
                                            // material BOM as a structure through ImportBOM; a
                                            // plain item is copied directly in the else branch.
                                            int.TryParse(dr1["CHILD_BOM_ID"].ToString(), out iChildBOM_ID);
                                            if (iChildBOM_ID > 0)
                                            {                                                                                               

                                                // Loads the full structure of the child standard
                                                // BOM, with a SELECT_ITEM column defaulting to
                                                // Uncheck.
                                                GetStandardBOM(iChildBOM_ID, true, ref dsStdPart0);
                                                if (dsStdPart0 != null && dsStdPart0.Tables.Count > 0 && dsStdPart0.Tables[0].Rows.Count > 0)
                                                {
                                                    // Checks the non-standard items of the child BOM
                                                    // and, through the recursion, those of sub-BOMs
                                                    // whose parent rows are checked.
                                                    MarkAllStandardItems(dsStdPart0.Tables[0].Select("BOM_ID=" + iChildBOM_ID), CEnum.Selection.Check, ref dsStdPart0);
                                                    // Collects the checked rows into dsStdPart1, which
                                                    // is declared per redline row, outside the material
                                                    // BOM loop.
                                                    dsStdPart1.Merge(dsStdPart0.Tables[0].Select("SELECT_ITEM=1"));                                                    
                                                    drArrpSLNO = dsStdPart0.Tables[0].Select("SL_NO=1"); //Top level item always 1
                                                    // Copies every column the redline row shares with
                                                    // the structure onto the top-level row, keeping its
                                                    // SUB_ITEM_NO and forcing ITEM_INDICATOR to
                                                    // ConfigLocal, so the imported top item carries the
                                                    // redlined values.
                                                    foreach (DataColumn dcolChild in dsStdPart0.Tables[0].Columns)
                                                    {
                                                        if (dsTemp.Tables[0].Columns.Contains(dcolChild.ColumnName))
                                                        {
                                                            if (dcolChild.ColumnName.Equals("SUB_ITEM_NO"))
                                                            {
                                                            }
                                                            else if (dcolChild.ColumnName.Equals("ITEM_INDICATOR"))
                                                            {
                                                                drArrpSLNO[0][dcolChild.ColumnName] = (int)CEnum.ItemIndicator.ConfigLocal;
                                                            }
                                                            else
                                                            {
                                                                drArrpSLNO[0][dcolChild.ColumnName] = dsTemp.Tables[0].Rows[0][dcolChild.ColumnName];
                                                            }
                                                        }
                                                    }//foreach    
                                                    // The top row is checked and accepted before it is
                                                    // imported.
                                                    drArrpSLNO[0]["SELECT_ITEM"] = (int)CEnum.Selection.Check;
                                                    drArrpSLNO[0].AcceptChanges();

                                                    // Merging no rows can leave dsStdPart1 without a
                                                    // table, so the schema is cloned before the import.
                                                    if (dsStdPart1 == null || dsStdPart1.Tables.Count == 0)
                                                    {
                                                        dsStdPart1 = dsStdPart0.Clone();
                                                    }

                                                    dsStdPart1.Tables[0].ImportRow(drArrpSLNO[0]);
                                                    dsStdPart1.Tables[0].AcceptChanges();

                                                    if (dsStdPart1 != null && dsStdPart1.Tables.Count > 0 && dsStdPart1.Tables[0].Rows.Count > 0)
                                                    {
                                                        string sErr = null;
                                                        int.TryParse(drMBOM["BOM_ALT"].ToString(), out iBomAlt);
                                                        int.TryParse(drMBOM["MBOM_ID"].ToString(), out iMBom_ID);

                                                        // dsStdPart1 is the added list and the empty
                                                        // dsStdPart2 the deleted list, so only ImportBOM's
                                                        // add step does work here.
                                                        if (ImportBOM(iBomAlt, iMBom_ID, iObjectId, dsStdPart0,
                                                             ref dsStdPart1, ref dsStdPart2, ref sErr) != 1)
                                                        {
                                                            throw new Exception(sErr);
                                                        }

                                                        // A child structure holding StdMounted or
                                                        // StdNonMounted items marks this m_Ds row
                                                        // CAN_RELEASE_MBOM = No; Select returns the table's
                                                        // own rows, so the release loop below sees the
                                                        // change.
                                                        if (dsStdPart0.Tables[0].Select(" ITEM_INDICATOR=" + (int)CEnum.ItemIndicator.StdMounted + " OR ITEM_INDICATOR= " + (int)CEnum.ItemIndicator.StdNonMounted).Length > 0)
                                                        {
                                                            drMBOM["CAN_RELEASE_MBOM"] = (int)CEnum.MetaCanProceed.No;
                                                        }
                                                    }
                                                }

                                            }
                                            else
                                            {
                                                // Plain item: the copy is pointed at the material
                                                // BOM, linked to the new standard item and given the
                                                // ConfigLocal indicator before creation.
                                                dsTemp.Tables[0].Rows[0]["BOM_ID"]=int.Parse(drMBOM["MBOM_ID"].ToString());
                                                dsTemp.Tables[0].Rows[0]["STD_BOM_ITEM_ID"] = iBOMDTLID;
                                                dsTemp.Tables[0].Rows[0]["ITEM_INDICATOR"] = (int)CEnum.ItemIndicator.ConfigLocal;
                                                dsTemp.AcceptChanges();
                                                if (oCbom.CreateBOMDtl(ref iItemInBOM_ID, ref dsTemp, ref message) == CEnum.ReturnCodes.Error)
                                                {
                                                    throw new Exception("Failed to create BOM item. " + message);
                                                }
                                            }
                                        }
                                        /*END Add BOM Item*/
                                    }
                                    // Delete: the standard item is deleted, then the live item
                                    // with the same child part and item number in each linked
                                    // material BOM.
                                    if (dr1["ITEM_MODE"].ToString() == ((int)CRedlineBOMDtl.ModeOfCall.Delete).ToString())
                                    {
                                        /*START Delete BOM Item*/
                                        if (oCbom.DeleteBomItem(int.Parse(dsTemp.Tables[0].Rows[0]["ITEM_ID"].ToString()), ref message) == CEnum.ReturnCodes.Error)
                                        {
                                            throw new Exception("Failed to delete BOM item. " + message);
                                        }

                                        DataSet dsCusTotutpMBOM = new DataSet();
                                        string[] stArrMBOM = new string[1];
                                        int iBOMRedlineItemID = 0;
                                        foreach (DataRow drMBOM in m_Ds.Tables[0].Select("OBJECT_ID=" + iObjectId + " AND REQUEST_ID=" + int.Parse(dr1["REQUEST_ID"].ToString())))
                                        {
                                            stArrMBOM[0] = "*, SELECT * FROM BOM_DTL WHERE IS_DELETED=0 AND BOM_ID = " + int.Parse(drMBOM["MBOM_ID"].ToString()) +
                                                " AND  CHILD_PART_ID = " + int.Parse(dsTemp.Tables[0].Rows[0]["CHILD_PART_ID"].ToString()) + "" +
                                                "  AND  ITEM_NO = " + int.Parse(dsTemp.Tables[0].Rows[0]["ITEM_NO"].ToString()) + "";
                                            eRC = CAccessGateway.GetData(stArrMBOM, ref dsCusTotutpMBOM, ref message);
                                            if (eRC == CEnum.ReturnCodes.Error)
                                            {
                                                throw new Exception(message);
                                            }
                                            if (dsCusTotutpMBOM != null && dsCusTotutpMBOM.Tables.Count > 0)
                                            {
                                                if (dsCusTotutpMBOM.Tables[0].Rows.Count > 0)
                                                {
                                                    if (oCbom.DeleteBomItem(int.Parse(dsCusTotutpMBOM.Tables[0].Rows[0]["ITEM_ID"].ToString()), ref message) == CEnum.ReturnCodes.Error)
                                                    {
                                                        throw new Exception("Failed to delete BOM item. " + message);
                                                    }
                                                }
                                            }
                                        }
                                        /*END Delete BOM Item*/

                                    }

                                    // Edit: the row's ITEM_ID, the item being replaced, is deleted
                                    // from the standard BOM after the Add block has created its
                                    // successor.
                                    if (dr1["ITEM_MODE"].ToString() == ((int)CRedlineBOMDtl.ModeOfCall.Edit).ToString())
                                    {
                                                                              
                                        /*START Delete BOM Item*/
                                        if (oCbom.DeleteBomItem(int.Parse(dr1["ITEM_ID"].ToString()), ref message) == CEnum.ReturnCodes.Error)
                                        {
                                            throw new Exception("Failed to delete BOM item. " + message);
                                        }
                                        
                                        //Pick standard BOM old part on which part is being updated 
                                        int iStdOldPartId = int.Parse(dsTemp.Tables[0].Rows[0]["OLD_CHILD_PART_ID"].ToString());
                                        // The row of this BOM_ID whose STD_BOM_ITEM_ID is the
                                        // replaced item gives the child part and item number that
                                        // identify the material items to delete.
                                        int iStdMBOMId = int.Parse(dsTemp.Tables[0].Rows[0]["BOM_ID"].ToString());
                                        DataSet dsStdOldPart = new DataSet();
                                        // saFldValues still has the CONFIG_CR query in slot 1, so
                                        // this read also brings that back as a second table; only
                                        // table 0 is used.
                                        saFldValues[0] = "*, SELECT * FROM BOM_DTL WHERE BOM_ID=" + iStdMBOMId
                                            + " AND STD_BOM_ITEM_ID=" + int.Parse(dr1["ITEM_ID"].ToString()) + "";
                                        eRC = CAccessGateway.GetData(saFldValues, ref dsStdOldPart, ref message);
                                        if (eRC == CEnum.ReturnCodes.Error)
                                        {
                                            throw new Exception(message);
                                        }
                                        DataSet dsCusTotutpMBOM = new DataSet();
                                        string[] stArrMBOM = new string[1];
                                        int iBOMRedlineItemID = 0;
                                        // Deletes, in each material BOM of the same request, the
                                        // live item matching the old child part and item number.
                                        foreach (DataRow drMBOM in m_Ds.Tables[0].Select("OBJECT_ID=" + iObjectId + " AND REQUEST_ID=" + int.Parse(dr1["REQUEST_ID"].ToString())))
                                        {

                                            stArrMBOM[0] = "*, SELECT * FROM BOM_DTL WHERE IS_DELETED=0 AND BOM_ID = " + int.Parse(drMBOM["MBOM_ID"].ToString()) +
                                                " AND  CHILD_PART_ID = " + int.Parse(dsStdOldPart.Tables[0].Rows[0]["CHILD_PART_ID"].ToString()) + "" +
                                                "  AND  ITEM_NO = " + int.Parse(dsStdOldPart.Tables[0].Rows[0]["ITEM_NO"].ToString()) + "";
                                            eRC = CAccessGateway.GetData(stArrMBOM, ref dsCusTotutpMBOM, ref message);
                                            if (eRC == CEnum.ReturnCodes.Error)
                                            {
                                                throw new Exception(message);
                                            }
                                            if (dsCusTotutpMBOM != null && dsCusTotutpMBOM.Tables.Count > 0)
                                            {
                                                if (dsCusTotutpMBOM.Tables[0].Rows.Count > 0)
                                                {
                                                    if (oCbom.DeleteBomItem(int.Parse(dsCusTotutpMBOM.Tables[0].Rows[0]["ITEM_ID"].ToString()), ref message) == CEnum.ReturnCodes.Error)
                                                    {
                                                        throw new Exception("Failed to delete BOM item. " + message);
                                                    }
                                                }
                                            }
                                        }
                                        /*END Delete BOM Item*/
                                    }
                                }
                            }
                            // With iAddtypeOfItems at 0, the call below passes 0 as the category
                            // argument, while the material loop passes 1;
                            // CompleteAndReleaseRedlinedBOM compares these with the BOMCategory
                            // values.
                            iAddtypeOfItems = 0;
                            if (iIsBOMRedlineEnable == (int)CEnum.ConfigBOMRedlining.Enabled && iAddtypeOfItems == 0)
                            {
                                // -1 stops the approval; 0, returned for a BOM not in WIP, is not
                                // treated as failure.
                                iRETURN_MBOMID = CompleteAndReleaseRedlinedBOM(iIsBOMRedlineEnable, iObjectId, iAddtypeOfItems, false, ref message);
                                if (iRETURN_MBOMID == -1)
                                {
                                    sSumErr = sSumErr + message;
                                    throw new Exception(sSumErr);
                                }
                            }
                            iSTATUS = 0;
                            // Each material BOM row still flagged 1 is considered for completion
                            // or release.
                            foreach (DataRow dr in m_Ds.Tables[0].Select("CAN_RELEASE_MBOM=1"))
                            {
                                int.TryParse(dr["MBOM_ID"].ToString(), out iMBomID);
                                int.TryParse(dr["MBOM_STATUS"].ToString(), out iSTATUS);
                                // Material BOMs still in WIP are left as they are.
                                if (iSTATUS == (int)CEnum.ObjectStatus.WIP)
                                {
                                    continue;
                                }
                                // A material BOM flagged 0 in any row, for instance because one of
                                // its requests brought in standard items, is skipped even if other
                                // rows say 1.
                                if (m_Ds.Tables[0].Select("CAN_RELEASE_MBOM=0 AND MBOM_ID=" + iMBomID).Length == 0)
                                {
                                    // message is cleared so that a -1 left from an earlier pass,
                                    // kept when the status is neither Completed nor Released,
                                    // throws nothing.
                                    message = string.Empty;
                                    // Completed material BOMs are passed with bDoCompleteBOMOnly
                                    // true; Released ones are completed and released.
                                    if (iSTATUS == (int)CEnum.ObjectStatus.Completed)
                                    {
                                        iRETURN_MBOMID = CompleteAndReleaseRedlinedBOM(iIsBOMRedlineEnable, iMBomID, 1, true, ref message);
                                    }
                                    else if (iSTATUS == (int)CEnum.ObjectStatus.Released)
                                    {
                                        iRETURN_MBOMID = CompleteAndReleaseRedlinedBOM(iIsBOMRedlineEnable, iMBomID, 1, false, ref message);
                                    }
                                    // -1 stops the approval only when a message came back.
                                    if (iRETURN_MBOMID == -1)
                                    {
                                        if (message.Length > 0)
                                        {
                                            throw new Exception(message);
                                        }
                                    }
                                }

                            }
                        }

                        #region //WBS 
                        // Same WBS reset as in the fast-track path, done after all BOM work.
                        saFldValues = new string[1];
                        saFldValues[0] = " UPDATE WBS_OBJECTS SET PERCENTAGE_PROGRESS =0,  WORK_PERCENT =0  WHERE "
                            + " OBJECT_ID = " + iObjectId + " and OBJECT_TYPE=" + (int)CEnum.CMWF_TYPE.OBJECT_TYPE_BOM + " "
                            + " AND NOT EXISTS(SELECT * FROM WBS_HEADER WH INNER JOIN WBS_DETAILS WD "
                           + " ON WD.WBS_ID = WH.WBS_ID AND WD.TASK_ID = WBS_OBJECTS.TASK_ID AND WH.STATUS = "
                           + (int)CEnum.WorkFlowStatus.ApprovalInProcess + ") ";
                        eMForce = CAccessGateway.ExecuteSQL(saFldValues, ref saFinalData, ref message);
                        if (eMForce == CEnum.ReturnCodes.Error)
                        {
                            sSumErr = sSumErr + " Failed to update WBS object : " + message;
                            throw new Exception(sSumErr);
                        }
                        #endregion
                    }
                }

                else if (iObjectType == (int)CEnum.CMWF_TYPE.OBJECT_TYPE_PARTS)
                {
                    // Part: a revision through CPartMaster.ChangeStatus, with a comment naming the
                    // CR reference.
                    iPartStatus = 0;
                    // Its return code is not acted on; with no reference number the comment is
                    // left null.
                    eMForce = CAccessGateway.GetFieldValue(" SELECT CR_REF_NO FROM CR_MST WHERE CR_ID=" + iDCR_ID, ref sCRRefNo, ref message);
                    if (sCRRefNo.ToString().Length > 0)
                    {
                        if (bFastTrack)
                            objCommentsTxt = "Fast Track Revised through CR.(CR Ref No. - " + sCRRefNo + ")";
                        else
                            objCommentsTxt = "Revised through CR.(CR Ref No. - " + sCRRefNo + ")";
                    }
                    DataSet dsPartDtl = new DataSet();
                    string sPartMsg = string.Empty;
                    string sMTrackErr = string.Empty;
                    string sChangeErr = string.Empty;
                    // null differs from string.Empty, so the suffix is added in every case: with
                    // reference R1 and no fast track the comment is "Revised through CR.(CR Ref
                    // No. - R1) (Revised comments)", and with no reference it is " (Revised
                    // comments)".
                    if (objCommentsTxt != string.Empty)
                        objCommentsTxt += " (Revised comments)";
                    // An error appends sChangeErr and stops before the WBS reset.
                    eMForce = masterObj.ChangeStatus(iObjectId, ref iPartStatus, Shared.Enumerators.Part_Actions.Revise, ref objCommentsTxt, ref dsPartDtl, ref sPartMsg, ref sMTrackErr, ref sChangeErr, ref oTools);
                    if (eMForce == CEnum.ReturnCodes.Error)
                    {
                        sSumErr = sSumErr + sChangeErr;
                        throw new Exception(sSumErr);
                    }

                    saFldValues = new string[1];
                    // WBS reset for the part object type.
                    saFldValues[0] = " UPDATE WBS_OBJECTS SET  PERCENTAGE_PROGRESS =0,  WORK_PERCENT =0  WHERE "
                        + " OBJECT_ID = " + iObjectId + " and OBJECT_TYPE=" + (int)CEnum.CMWF_TYPE.OBJECT_TYPE_PARTS + ""
                        + " AND NOT EXISTS(SELECT * FROM WBS_HEADER WH INNER JOIN WBS_DETAILS WD "
                       + " ON WD.WBS_ID = WH.WBS_ID AND WD.TASK_ID = WBS_OBJECTS.TASK_ID AND WH.STATUS = "
                        + (int)CEnum.WorkFlowStatus.ApprovalInProcess + ") ";
                    eMForce = CAccessGateway.ExecuteSQL(saFldValues, ref saFinalData, ref message);
                    if (eMForce == CEnum.ReturnCodes.Error)
                    {
                        sSumErr = sSumErr + " Failed to update WBS object : " + message;
                        throw new Exception(sSumErr);
                    }

                    // With redlining on and no fast track, released material BOMs linked to this
                    // part record the part's current revision on their items.
                    if (iIsBOMRedlineEnable == (int)CEnum.ConfigBOMRedlining.Enabled && !bFastTrack)
                    {
                        int iMBOMSTATUS = 0;
                        int iMBomID = 0;
                        if (m_Ds != null && m_Ds.Tables.Count > 0 && m_Ds.Tables[0].Rows.Count > 0)
                        {
                            foreach (DataRow drRLMBom in m_Ds.Tables[0].Select("OBJECT_ID=" + iObjectId + ""))
                            {
                                int.TryParse(drRLMBom["MBOM_STATUS"].ToString(), out iMBOMSTATUS);
                                int.TryParse(drRLMBom["MBOM_ID"].ToString(), out iMBomID);
                                // Only released material BOMs are updated; others keep their
                                // values.
                                if (iMBOMSTATUS == (int)CEnum.ObjectStatus.Released)
                                {
                                    saFldValues = new string[1];
                                    // Sets ITEM_PART_REV_NO_ON_RELEASE of the material BOM's items
                                    // using this part to PART_MASTER.INT_REV_NO as it stands after
                                    // ChangeStatus.
                                    saFldValues[0] = "UPDATE BOM_DTL SET ITEM_PART_REV_NO_ON_RELEASE=(SELECT INT_REV_NO FROM PART_MASTER " +
                                        " WHERE PART_ID=" + int.Parse(drRLMBom["OBJECT_ID"].ToString()) + ")" +
                                        "  where BOM_ID = " + iMBomID + " AND CHILD_PART_ID=" + int.Parse(drRLMBom["OBJECT_ID"].ToString()) + "";

                                    eMForce = CAccessGateway.ExecuteSQL(saFldValues, ref saFinalData, ref message);
                                    if (eMForce == CEnum.ReturnCodes.Error)
                                    {
                                        sSumErr = sSumErr + " Failed to update Item Part Revision Number : " + message;
                                        throw new Exception(sSumErr);
                                    }
                                    
                                }
                            }
                        }
                    }
                }
                iRetVal = 1;
            }
            catch (Exception oEx)
            {
                // sSumErr is replaced with the exception text, which for the throws above already
                // carries what was appended.
                sSumErr = oEx.Message;
            }
            finally
            {
                iReviseResult = -1;
                saFldValues = null;
                m_Ds = null;
                saFinalData = null;
                iIsBOMRedlineEnable = -1;
                iRETURN_MBOMID = -1;
                masterObj = null;              

            }
            return iRetVal;

        }
        /// <summary>
        /// Opens a new revision of a BOM: backs up header and items under the current revision
        /// number, raises INT_REV_NO, sets WIP and under-revision, then lets UpdatePartRevision
        /// raise the parent part. A BOM already in WIP returns 1 untouched. Returns -1 with rsErr
        /// on failure.
        /// </summary>
        public int ReviseBOM(int iBOMID,ref string rsErr)
        {
            int iRetVal = -1;
            string[] saFldValues = new string[3];
            string message = string.Empty;
            DataSet dsChkIfExists = new DataSet();
            string sDate = string.Empty;
            string[] saFinalData = new string[3];
            int iBomStatus = 0;
            CEnum.ReturnCodes eMForce = CEnum.ReturnCodes.Error;
            try
            {
                // Server date, used for REVISED_ON.
                eMForce = CAccessGateway.GetDate(ref sDate, ref message);
                if (eMForce == CEnum.ReturnCodes.Error)
                {
                    throw new Exception("Failed to get server date.");
                }
                // Table 0: the BOM's revision number and status, joined to its parent part; no row
                // means the BOM or its parent part is missing.
                saFldValues[0] = "*, SELECT BH.INT_REV_NO,BH.BOM_STATUS FROM  PART_MASTER P,BOM_HDR BH " +
                 " WHERE  PARENT_PART_ID=PART_ID and BH.BOM_ID=" + iBOMID;

                // Table 1: the series detail for INT_REV_NO + 1, which must exist before the
                // revision is raised.
                saFldValues[1] = "*,select * from REV_SERIES_DTL_MSTR R where exists (select * from BOM_HDR B " +
                " WHERE R.REV_SERIES_ID=B.REV_SERIES_ID AND R.INTERNAL_REV_NO=B.INT_REV_NO+1 " +
                " AND B.BOM_ID=" + iBOMID + ") ";
                // Table 2: the series description, used in the message below.
                saFldValues[2] = "*, SELECT DESCR FROM  REV_SERIES_HDR_MST R,BOM_HDR BH " +
                 " WHERE  R.REV_SERIES_ID=BH.REV_SERIES_ID and BH.BOM_ID=" + iBOMID;
                eMForce = CAccessGateway.GetData(saFldValues, ref dsChkIfExists, ref message);
                if (eMForce == CEnum.ReturnCodes.Error)
                {
                    throw new Exception(message);
                }
                if (dsChkIfExists == null || dsChkIfExists.Tables[0] == null)
                {
                    throw new Exception("Failed to read revision details.");
                }
                // The series description is checked first because the next message needs it.
                if (dsChkIfExists.Tables[2].Rows.Count == 0)
                {
                    throw new Exception("Failed to read BOM revision series details.");
                }
                // Example: a BOM at revision 3 whose series defines internal numbers only up to 3
                // has no row for 4, and the message names the series.
                if (dsChkIfExists.Tables[1].Rows.Count == 0)
                {
                    throw new Exception("Next revision series values are not specified for the " + dsChkIfExists.Tables[2].Rows[0]["DESCR"].ToString() + " revision series.");
                }
                if (!(dsChkIfExists != null && dsChkIfExists.Tables[0] != null && dsChkIfExists.Tables[0].Rows.Count != 0))
                {
                    throw new Exception("Failed to read part revision details.");
                }
                if (dsChkIfExists != null && dsChkIfExists.Tables.Count > 0 && dsChkIfExists.Tables[0].Rows.Count > 0)
                {
                    // A WIP BOM is already open for change: 1 comes back with no backup, increment
                    // or part revision.
                    int.TryParse(dsChkIfExists.Tables[0].Rows[0]["BOM_STATUS"].ToString(), out iBomStatus);
                    if (iBomStatus == (int)CEnum.BomStatus.WIP)
                    {
                        return 1;
                    }
                }
                // Three statements for one ExecuteSQL call: copy the header to BOM_HDR_REV with
                // PART_REV_NO filled from the BOM revision read above, copy every BOM_DTL row to
                // BOM_DTL_REV with that number as BOM_REV_NO and each child part's current
                // revision, then update the header. The copies are placed before the update in the
                // array, so run in that order they hold the revision being left.
                saFldValues = new string[3];
                //Backup BOM Header
                saFldValues[0] = "INSERT INTO BOM_HDR_REV  (BOM_ID,PARENT_PART_ID,BOM_USAGE_ID,BOM_GROUP_ID,BOM_CATEGORY_ID, " +
				"IS_VARIANT,BOM_ALT,BOM_STATUS,"+
				"		STD_BOM_ID,REV_SERIES_ID,INT_REV_NO ,QTY,PLANT_ID,VALID_FROM,REMARKS,CREATED_BY,CREATED_ON,"+
				"	LAST_EDITED_BY, LAST_EDITED_ON,APPROVED_BY,APPROVED_ON,RELEASED_BY,RELEASED_ON,REVISED_BY, "+
				"REVISED_ON,COMMENT_ON_REVISE,PART_REV_NO) "+
				"SELECT BOM_ID,PARENT_PART_ID,BOM_USAGE_ID,BOM_GROUP_ID,BOM_CATEGORY_ID, "+
				"IS_VARIANT,BOM_ALT,BOM_STATUS,STD_BOM_ID,REV_SERIES_ID,INT_REV_NO,QTY, PLANT_ID,VALID_FROM,REMARKS,CREATED_BY,CREATED_ON,LAST_EDITED_BY, "+
				"LAST_EDITED_ON,APPROVED_BY,APPROVED_ON,RELEASED_BY,RELEASED_ON,REVISED_BY, "+
				"REVISED_ON,COMMENT_ON_REVISE,"+ dsChkIfExists.Tables[0].Rows[0]["INT_REV_NO"].ToString()+
				" FROM BOM_HDR "+
                "WHERE BOM_ID=" + iBOMID + "";

                //Backup BOM Items
                saFldValues[1] = "INSERT INTO BOM_DTL_REV (ITEM_ID,BOM_ID,CHILD_PART_ID,ITEM_NO,SUB_ITEM_NO, " +
				"CHILD_BOM_ID,STD_BOM_ITEM_ID,ITEM_CAT_ID,ITEM_INDICATOR,BASE_QTY, BASE_UOM_CODE,QTY_AS_REQD,VAR_SIZE1,VAR_SIZE2,VAR_SIZE3,VAR_SIZE4, "+
				"VAR_SIZE5,VAR_SIZE6,VAR_SIZE7,VAR_SIZE8,VAR_SIZE9,NET_VOLUME,CONV_UOM1, "+
				"CONV_FACT1,CONV_VOL1,CONV_UOM2,CONV_FACT2,CONV_VOL2,CONV_UOM3,CONV_FACT3, "+
				"CONV_VOL3,CONV_UOM4,CONV_FACT4,CONV_VOL4,CONV_UOM5,CONV_FACT5,CONV_VOL5, "+
				"TEXT_ITEM1,TEXT_ITEM2,CIRCUIT_REF,PLANT_ID,WEIGHT_UOM,SOURCE_ID,ITEM_QTY, "+
				"SHAPE_ID,GROSS_WEIGHT,IS_NON_MOUNTED,IS_DELETED,BOM_REV_NO,CHILD_PART_REV_NO) "+
				"SELECT ITEM_ID,BOM_ID,CHILD_PART_ID,ITEM_NO,SUB_ITEM_NO,CHILD_BOM_ID, "+
				"STD_BOM_ITEM_ID,ITEM_CAT_ID,ITEM_INDICATOR,BASE_QTY,BASE_UOM_CODE,QTY_AS_REQD, "+
				"VAR_SIZE1,VAR_SIZE2,VAR_SIZE3,VAR_SIZE4,VAR_SIZE5,VAR_SIZE6,VAR_SIZE7,VAR_SIZE8, "+
				"VAR_SIZE9,NET_VOLUME,CONV_UOM1,CONV_FACT1,CONV_VOL1,CONV_UOM2,CONV_FACT2, "+
				"CONV_VOL2,CONV_UOM3,CONV_FACT3,CONV_VOL3,CONV_UOM4,CONV_FACT4,CONV_VOL4, "+
				"CONV_UOM5,CONV_FACT5,CONV_VOL5,TEXT_ITEM1,TEXT_ITEM2,CIRCUIT_REF,PLANT_ID, "+
				"WEIGHT_UOM,SOURCE_ID,ITEM_QTY,SHAPE_ID,GROSS_WEIGHT,IS_NON_MOUNTED,IS_DELETED,"+dsChkIfExists.Tables[0].Rows[0]["INT_REV_NO"].ToString()+
				" as BOM_REV_NO ,(SELECT PART_MASTER.INT_REV_NO FROM PART_MASTER  WHERE BOM_DTL.CHILD_PART_ID=PART_MASTER.PART_ID) AS CHILD_PART_REV_NO  "+
				"FROM BOM_DTL WHERE BOM_ID=" + iBOMID + "";

                // Raises INT_REV_NO by one, sets WIP and IS_UNDER_REV, and stamps the login name,
                // passed through CompileSQL, and the server date formatted yyyy/MMM/dd with
                // English month abbreviations.
                saFldValues[2] = "UPDATE  BOM_HDR SET INT_REV_NO =INT_REV_NO +1,BOM_STATUS=" + (int)CEnum.ObjectStatus.WIP + ",IS_UNDER_REV=1,REVISED_BY=N'" + CAccessGateway.CompileSQL(CAccessGateway.msLoginName.Trim())
                    + "',REVISED_ON=N'" + System.Convert.ToDateTime(sDate).ToString("yyyy/MMM/dd", CultureInfo.CreateSpecificCulture("en-US")) + "' WHERE BOM_ID=" + iBOMID;
                eMForce = CAccessGateway.ExecuteSQL(saFldValues, ref saFinalData, ref message);
                // On failure rsErr gets the M_6143 message and the gateway's own message is
                // dropped.
                if (eMForce == CEnum.ReturnCodes.Error)
                {
                    rsErr = WMsg.MsgManager.GetMessage("M_6143");
                    return -1;
                }
                //Update Part Revision also
                iRetVal = UpdatePartRevision(iBOMID, ref message);
                // A part revision failure returns its code with the M_6143 text plus its message;
                // the BOM statements were sent before it.
                if (iRetVal != 1)
                {
                    rsErr = WMsg.MsgManager.GetMessage("M_6143") + message;
                    return iRetVal;
                }

                return 1;
            }
            catch (Exception oEx)
            {
                // Returns iRetVal, which is still -1 for every throw in this method.
                rsErr = WMsg.MsgManager.GetMessage("M_6145") +oEx.Message;
                return iRetVal;
            }
        }

        /// <summary>
        /// Raises the parent part's revision along with a BOM revision, when
        /// CONFIG_PART.INCREASE_PART_REV_NO_ON_BOM_REV allows it and the part is Released. Returns
        /// 1 when done or not needed, -1 on failure; exceptions are swallowed and give -1 with
        /// rsErr as last set.
        /// </summary>
        private int UpdatePartRevision(int iBomID, ref string rsErr)
        {
            try
            {
                string[] saFldValues = new string[2];
                DataSet dsPart = new DataSet();
                int iPARTID = -1;
                int iRevisionSeries = -1;
                int iIncPartOnBOM = -1;
                int iPartStatus = -1;
                int iRevNo = -1;
                string StrcomntonRev = null;
                string sDate = string.Empty;
                int iExtRevNo = -1;
                string[] straArr = new string[3];
                CEnum.ReturnCodes eMForce = CEnum.ReturnCodes.Error;
                // Server date; the gateway's error text goes straight to rsErr.
                eMForce = CAccessGateway.GetDate(ref sDate, ref rsErr);
                if (eMForce == CEnum.ReturnCodes.Error)
                {
                    throw new Exception("Failed to get server date.");
                }
                // Table 0: the config flag; table 1: the parent part's id, revision, series and
                // status.
                saFldValues[0] = "*, SELECT INCREASE_PART_REV_NO_ON_BOM_REV FROM CONFIG_PART";
                //Get Part
                saFldValues[1] = "*, SELECT PM.PART_ID,PM.INT_REV_NO AS REVISION_NO,PM.REV_SERIES_ID,PART_STATUS FROM BOM_HDR "
                    + "INNER JOIN PART_MASTER PM ON PM.PART_ID=BOM_HDR.PARENT_PART_ID WHERE BOM_ID=" + iBomID + "";
                eMForce = CAccessGateway.GetData(saFldValues, ref dsPart, ref rsErr);
                if (eMForce == CEnum.ReturnCodes.Error)
                {
                    throw new Exception(rsErr);
                }

                if (dsPart != null && dsPart.Tables.Count > 0 && dsPart.Tables[0].Rows.Count > 0)
                {
                    int.TryParse(dsPart.Tables[0].Rows[0]["INCREASE_PART_REV_NO_ON_BOM_REV"].ToString(), out iIncPartOnBOM);
                    // 0, or a non-numeric value, skips; with no config row the flag stays -1 and
                    // the revision goes ahead.
                    if (iIncPartOnBOM == 0)
                        return 1;
                }

                if (dsPart != null && dsPart.Tables.Count > 1 && dsPart.Tables[1].Rows.Count > 0)
                {

                    int.TryParse(dsPart.Tables[1].Rows[0]["PART_ID"].ToString(), out iPARTID);
                    int.TryParse(dsPart.Tables[1].Rows[0]["REVISION_NO"].ToString(), out iRevNo);
                    int.TryParse(dsPart.Tables[1].Rows[0]["REV_SERIES_ID"].ToString(), out iRevisionSeries);
                    int.TryParse(dsPart.Tables[1].Rows[0]["PART_STATUS"].ToString(), out iPartStatus);
                    // Only released parts are raised here; other parts leave through the else
                    // branch below with 1.
                    if (iPartStatus == (int)CEnum.ObjectStatus.Released)
                    {
                        // Next internal number, for example 4 becomes 5; the series must have a
                        // detail row for it.
                        iRevNo = iRevNo + 1;
                        saFldValues[0] = "*, SELECT EXTERNAL_REV_NO FROM REV_SERIES_DTL_MSTR WHERE INTERNAL_REV_NO=" + iRevNo + " AND REV_SERIES_ID=" + iRevisionSeries + "";
                        eMForce = CAccessGateway.GetData(saFldValues, ref dsPart, ref rsErr);
                        if (eMForce == CEnum.ReturnCodes.Error)
                        {
                            throw new Exception(rsErr);
                        }
                        // No row for the next revision gives M_6546 and -1 before anything is
                        // written.
                        if (!(dsPart != null && dsPart.Tables.Count > 0 && dsPart.Tables[0].Rows.Count > 0))
                        {
                            rsErr = WMsg.MsgManager.GetMessage("M_6546");
                            return -1;
                        }
                        StrcomntonRev = "Revision incremented on Bom Revision";
                        saFldValues = new string[4];
                        // The part row and its documents are backed up before PART_MASTER is
                        // incremented, so both backups carry the old revision. The attributes of
                        // the old revision are copied to the new one (iRevNo, already old + 1).
                        saFldValues[0] = "INSERT INTO PART_MASTER_REV (PART_ID,PART_NO,PART_DESC,PART_LONG_DESC,GENO_KEY,REV_SERIES_ID,INT_REV_NO,INT_REV_NO_INDEX,UOM_CODE,SOURCE_ID, PART_TYPE_ID,PART_STATUS,IS_DESIGN_DRIVEN,IS_CONFIGURABLE,IS_ASSEMBLY_DRIVEN, IS_APPROVAL_REQD,IS_CIR_REF_REQD,IS_ASSEMBLY,IS_WF_REQD,WORK_FLOW_TEAM_ID,OLD_PART_NO, COMMENT_ON_CURRENT_STATUS,END_OF_LIFE,CREATED_BY,CREATED_ON,LAST_EDITED_BY,LAST_EDITED_ON,APPROVED_BY,APPROVED_ON,REJECTED_BY,REJECTED_ON,RELEASED_BY, RELEASED_ON,REVISED_BY,REVISED_ON,OBSOLETED_BY,OBSOLETED_ON,REVOKED_BY,REVOKED_ON,SRV_ID,CLBTR_PART_NO,MANUFACTURER_PART_NO,COST,IMAGE_ID,SHAPE_ID,DIM_VALUE_1,DIM_VALUE_2,  DIM_VALUE_3,DIM_VALUE_4,DIM_VALUE_5,DIM_VALUE_6,DIM_VALUE_7,DIM_VALUE_8,DIM_VALUE_9) Select PART_ID,PART_NO,PART_DESC,PART_LONG_DESC,GENO_KEY,REV_SERIES_ID,INT_REV_NO,INT_REV_NO_INDEX,UOM_CODE,SOURCE_ID, PART_TYPE_ID,PART_STATUS,IS_DESIGN_DRIVEN,IS_CONFIGURABLE,IS_ASSEMBLY_DRIVEN,IS_APPROVAL_REQD,IS_CIR_REF_REQD,IS_ASSEMBLY,IS_WF_REQD,WORK_FLOW_TEAM_ID,OLD_PART_NO,N'" + StrcomntonRev + "',END_OF_LIFE,CREATED_BY,CREATED_ON,LAST_EDITED_BY,LAST_EDITED_ON,APPROVED_BY,APPROVED_ON,REJECTED_BY,REJECTED_ON,RELEASED_BY," +
                        " RELEASED_ON,N'" + CAccessGateway.CompileSQL(CAccessGateway.msLoginName) + "'," + (@sDate == "" ? "null" : "N'" + System.Convert.ToDateTime(@sDate).ToString("yyyy/MM/dd HH:mm", CultureInfo.CreateSpecificCulture("en-US")) + "'") + ",OBSOLETED_BY,OBSOLETED_ON, " +
                        "REVOKED_BY,REVOKED_ON,SRV_ID,CLBTR_PART_NO,MANUFACTURER_PART_NO,COST,IMAGE_ID,SHAPE_ID,DIM_VALUE_1,DIM_VALUE_2, " +
                        "DIM_VALUE_3,DIM_VALUE_4,DIM_VALUE_5,DIM_VALUE_6,DIM_VALUE_7,DIM_VALUE_8,DIM_VALUE_9 from PART_MASTER where PART_ID = " + iPARTID + "";
                        /*BackUP Part Docs also*/
                        saFldValues[1] = " INSERT INTO PART_DOCUMENTS_REV(PART_ID,INT_PART_REV_NO,IDOC_ID,LINK_TYPE,INT_DOC_REV_NO) select PD.PART_ID,PM.INT_REV_NO AS INT_PART_REV_NO,PD.IDOC_ID,PD.LINK_TYPE,DI.INT_REV_NO AS INT_DOC_REV_NO FROM PART_DOCUMENTS PD INNER JOIN PART_MASTER PM ON  PM.PART_ID=PD.PART_ID INNER JOIN DOC_INFO DI ON  DI.IDOC_ID=PD.IDOC_ID where PM.PART_ID="+iPARTID;

                        // Increments INT_REV_NO and INT_REV_NO_INDEX and sets the edit stamp,
                        // falling back to the local clock when the server date text is empty.
                        saFldValues[2] = "UPDATE PART_MASTER SET " + "INT_REV_NO = INT_REV_NO +1,INT_REV_NO_INDEX = INT_REV_NO_INDEX +1,LAST_EDITED_BY =N'" + CAccessGateway.CompileSQL(CAccessGateway.msLoginName) + "', " + "LAST_EDITED_ON=N'" + (@sDate == "" ? DateTime.Now.ToString("yyyy/MM/dd HH:mm", CultureInfo.CreateSpecificCulture("en-US")) : System.Convert.ToDateTime(@sDate).ToString("yyyy/MM/dd HH:mm", CultureInfo.CreateSpecificCulture("en-US"))) +
                            "' , COMMENT_ON_CURRENT_STATUS =N'" + StrcomntonRev + "' WHERE PART_ID =" + iPARTID + "";
                        // Example: with the part at 4, its PART-type attribute rows of
                        // OBJECT_REV_NO 4 are copied as revision 5.
                        saFldValues[3] = "INSERT INTO OBJECT_ATTRIBUTE_VALUES (OBJECT_TYPE,OBJECT_ID,OBJECT_REV_NO,PLANT_ID,TEXT_1,TEXT_2,TEXT_3,TEXT_4,TEXT_5,TEXT_6,TEXT_7,TEXT_8,TEXT_9,TEXT_10,  "
                    + "TEXT_11,TEXT_12,TEXT_13,TEXT_14,TEXT_15,TEXT_16,TEXT_17,TEXT_18,TEXT_19,TEXT_20,TEXT_21,TEXT_22,TEXT_23,TEXT_24,TEXT_25,TEXT_26,TEXT_27,TEXT_28,TEXT_29,TEXT_30,  "
                    + "NUMBER_1,NUMBER_2,NUMBER_3,NUMBER_4,NUMBER_5,NUMBER_6,NUMBER_7,NUMBER_8,NUMBER_9,NUMBER_10,NUMBER_11,NUMBER_12,NUMBER_13,NUMBER_14,NUMBER_15,NUMBER_16,NUMBER_17,  "
                    + "NUMBER_18,NUMBER_19,NUMBER_20,NUMBER_21,NUMBER_22,NUMBER_23,NUMBER_24,NUMBER_25,NUMBER_26,NUMBER_27,NUMBER_28,NUMBER_29,NUMBER_30,DATE_1,DATE_2,DATE_3,DATE_4,DATE_5,  "
                    + "DATE_6,DATE_7,DATE_8,DATE_9,DATE_10,DATE_11,DATE_12,DATE_13,DATE_14,DATE_15,DATE_16,DATE_17,DATE_18,DATE_19,DATE_20,DATE_21,DATE_22,DATE_23,DATE_24,DATE_25,DATE_26,  "
                    + "DATE_27,DATE_28,DATE_29,DATE_30)  "
                    + "(SELECT OAV.OBJECT_TYPE,OAV.OBJECT_ID," + iRevNo + ", OAV.PLANT_ID,OAV.TEXT_1,OAV.TEXT_2,OAV.TEXT_3,OAV.TEXT_4,OAV.TEXT_5,OAV.TEXT_6,OAV.TEXT_7,  "
                    + "OAV.TEXT_8,OAV.TEXT_9,OAV.TEXT_10,OAV.TEXT_11,OAV.TEXT_12,OAV.TEXT_13,OAV.TEXT_14,OAV.TEXT_15,OAV.TEXT_16,OAV.TEXT_17,OAV.TEXT_18,OAV.TEXT_19,OAV.TEXT_20,OAV.TEXT_21,  "
                    + "OAV.TEXT_22,OAV.TEXT_23,OAV.TEXT_24,OAV.TEXT_25,OAV.TEXT_26,OAV.TEXT_27,OAV.TEXT_28,OAV.TEXT_29,OAV.TEXT_30,OAV.NUMBER_1,OAV.NUMBER_2,OAV.NUMBER_3,OAV.NUMBER_4,OAV.NUMBER_5,  OAV.NUMBER_6,OAV.NUMBER_7,OAV.NUMBER_8,OAV.NUMBER_9,OAV.NUMBER_10,OAV.NUMBER_11,OAV.NUMBER_12,OAV.NUMBER_13,OAV.NUMBER_14,OAV.NUMBER_15,OAV.NUMBER_16,OAV.NUMBER_17,OAV.NUMBER_18,  "
                    + "OAV.NUMBER_19,OAV.NUMBER_20,OAV.NUMBER_21,OAV.NUMBER_22,OAV.NUMBER_23,OAV.NUMBER_24,OAV.NUMBER_25,OAV.NUMBER_26,OAV.NUMBER_27,OAV.NUMBER_28,OAV.NUMBER_29,OAV.NUMBER_30,OAV.DATE_1,  OAV.DATE_2,OAV.DATE_3,OAV.DATE_4,OAV.DATE_5,OAV.DATE_6,OAV.DATE_7,OAV.DATE_8,OAV.DATE_9,OAV.DATE_10,OAV.DATE_11,OAV.DATE_12,OAV.DATE_13,OAV.DATE_14,OAV.DATE_15,OAV.DATE_16,OAV.DATE_17,  OAV.DATE_18,OAV.DATE_19,OAV.DATE_20,OAV.DATE_21,OAV.DATE_22,OAV.DATE_23,OAV.DATE_24,OAV.DATE_25,OAV.DATE_26,OAV.DATE_27,OAV.DATE_28,OAV.DATE_29,OAV.DATE_30 FROM OBJECT_ATTRIBUTE_VALUES OAV "
                    + " WHERE OBJECT_TYPE =" + (int)CEnum.OAVTypes.PART + "AND OBJECT_ID=" + iPARTID + "AND OBJECT_REV_NO =" + (iRevNo - 1) + ")";

                        // The four statements go in one call; an error gives M_6200 and -1.
                        eMForce = CAccessGateway.ExecuteSQL(saFldValues, ref straArr, ref rsErr);
                        if (eMForce == CEnum.ReturnCodes.Error)
                        {
                            rsErr = WMsg.MsgManager.GetMessage("M_6200");
                            return -1;
                        }

                       
                    }
                    else
                        return 1;//part not released, revision is done on release stage

                }//ds != null

                return 1;
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// Loads a BOM structure through CBom.GetBOMDetails and adds an int SELECT_ITEM column
        /// defaulting to Uncheck, which MarkAllStandardItems sets and the SELECT_ITEM=1 filters in
        /// this class read. Returns 1 on success, -1 otherwise.
        /// </summary>
        public int GetStandardBOM(int iStandardBomID, bool bFullStructure, ref DataSet voDsStdBOMDtl)
        {
            int iRetVal = -1;
            string sErr = string.Empty;
            CBom oCBom = new CBom(ref oTools);
            try
            {
                if (oCBom.GetBOMDetails(iStandardBomID, ref voDsStdBOMDtl, bFullStructure, ref sErr) == CEnum.ReturnCodes.Success)
                {
                    // Adding SELECT_ITEM to a table that already has it throws; that exception,
                    // like any other here, is shown in a warning box and -1 is returned.
                    DataColumn odCol = new DataColumn("SELECT_ITEM", typeof(int));
                    odCol.DefaultValue = (int)CEnum.Selection.Uncheck;
                    voDsStdBOMDtl.Tables[0].Columns.Add(odCol);
                    voDsStdBOMDtl.AcceptChanges();

                    iRetVal = 1;
                }
                else
                {
                    iRetVal = -1;
                }
            }
            catch (Exception oEx)
            {
                MessageBox.Show(oEx.Message, CAccessGateway.msAppName,
                MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            finally
            {
            }

            return iRetVal;
        }

        /// <summary>
        /// Sets SELECT_ITEM on the given rows and, recursively, on the items of their child BOMs.
        /// With Check, only items whose ITEM_INDICATOR is 0 are checked; Uncheck clears every row
        /// passed in.
        /// </summary>
        public void MarkAllStandardItems(DataRow[] voRowsStdBOMDtl, CEnum.Selection eState, ref DataSet voDsStdBomDtl)
        {
            int iBOMID = 0;
            int iItemIndicator = 0;
            int iSlNo = 0;
            // Wait cursor while marking; each call, nested ones included, resets it to Default in
            // its finally block.
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                for (int i = 0; i < voRowsStdBOMDtl.Length; i++)
                {
                    if (eState == CEnum.Selection.Check)
                    {
                        int.TryParse(voRowsStdBOMDtl[i]["ITEM_INDICATOR"].ToString(), out iItemIndicator);
                        // P_SL_NO is the parent row's SL_NO; null becomes 0.
                        int.TryParse(voRowsStdBOMDtl[i]["P_SL_NO"].ToString(), out iSlNo);
                        /* 
                         * Since Parent searching using SLNO, For top level BOM P SL no will be null it gives "P_SL_NO >1" criteria failed, 
                         * so Mark all standard became not defined so introduce this condition
                         * Example:
                         * Level 0.0  BOM A-B with 6 Childs
                         *    Level 1.0  Part 123 
                         *    Level 1.3  BOM C-D with 4 Childs
                         *        Level 2.0 Part AAA
                         *        Level 2.3 BOM PQR with 3 Childs
                         *          Level 3.0 Part BBBB
                         *          Level 3.2 Part CCCC
                         *          Level 3.4 Part DDDD 
                         *        Level 2.4 BOM KPK with 3 Childs
                         *          Level 3.0 Part KKK
                         *          Level 3.2 Part PPP
                         *          Level 3.4 Part CCC 
                         *    Level 1.8 Part ABC
                         */
                        if (iSlNo > 1)
                        {
                            // An item under a parent row is checked only if that parent is already
                            // checked, so a sub-BOM left unchecked keeps its items unchecked.
                            if (iItemIndicator == 0)  // NOT STANDARD             
                            {
                                    // Looks up the parent row by SL_NO; an exception here or
                                    // anywhere in the loop is swallowed and ends the marking of
                                    // the call where it happens.
                                    if (voDsStdBomDtl.Tables[0].Select("SL_NO=" + iSlNo + "")[0]["SELECT_ITEM"].ToString() == ((int)CEnum.Selection.Check).ToString())
                                        voRowsStdBOMDtl[i]["SELECT_ITEM"] = (int)CEnum.Selection.Check;
                                
                            }
                            
                        }
                        else
                        {
                            // Items with P_SL_NO of 1 or less, null included, are checked
                            // directly.
                            if (iItemIndicator == 0)  // NOT STANDARD             
                            {
                                voRowsStdBOMDtl[i]["SELECT_ITEM"] = (int)CEnum.Selection.Check;
                            }
                        }
                    }
                    else if (eState == CEnum.Selection.Uncheck)
                        voRowsStdBOMDtl[i]["SELECT_ITEM"] = (int)CEnum.Selection.Uncheck;

                    int.TryParse(voRowsStdBOMDtl[i]["CHILD_BOM_ID"].ToString(), out iBOMID);
                    // Recurses into the rows of this item's child BOM: P_SL_NO equal to this SL_NO
                    // and ITEM_INDICATOR 0. Example: checked row SL_NO 5 with child BOM 12 leads
                    // to the rows with P_SL_NO 5, each checked because row 5 is.
                    if (iBOMID > 0)
                        MarkAllStandardItems(voDsStdBomDtl.Tables[0].Select("P_SL_NO = " + int.Parse(voRowsStdBOMDtl[i]["SL_NO"].ToString()) + " AND ITEM_INDICATOR=0"), eState, ref voDsStdBomDtl);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// This brings a standard BOM's changes into a material BOM. Deleted standard items are
        /// removed from the material BOM, and added items are copied in. The header then records
        /// the standard BOM and its current revision. The method returns 1 on success and -1
        /// otherwise, with the message in sStatusMsg.
        /// </summary>
        public int ImportBOM(int iBomAlt, int iParentMBOMID, int iParentSBOMID, DataSet voDsStandardBOM, ref DataSet oDsAddedItems, ref DataSet oDsDeletedItems, ref string sStatusMsg)
        {
            int iDeleteResult = 0;
            int iImportNewItemsResult = 0;
            string sErr = string.Empty;
            int iRetVal = -1;
            int iParentStdBOMRevNo = 0;
            int iDeletedResult = 0;
            int iAddedCount = 0;
            string sDate = string.Empty;
            string sMessage = string.Empty;
            int iMatBOM_ID = -1;
            CBom oCBom = new CBom();
            CEnum.ReturnCodes eReturnCode = CEnum.ReturnCodes.Error;
            try
            {
                #region Delete
                // Delete step: material BOM items standing for the standard items in
                // oDsDeletedItems are removed.
                if (oDsDeletedItems != null && oDsDeletedItems.Tables.Count > 0 && oDsDeletedItems.Tables[0].Rows.Count > 0)
                {
                    // Count taken before filtering; it decides later whether the release procedure
                    // runs.
                    iDeletedResult = oDsDeletedItems.Tables[0].Rows.Count;
                    oDsDeletedItems.Tables[0].AcceptChanges(); // to remove new keyword
                    //For Deletion of child items to avoid refetching of items,need to pass material bom which having these items
                    DataSet m_Ds = null;
                    string sDtlErr = null;
                    // The full material structure is loaded once and passed down; if it cannot be
                    // loaded, the delete step is skipped without error.
                    if (oCBom.GetBOMDetails(iParentMBOMID, ref m_Ds, true, ref sDtlErr) == CEnum.ReturnCodes.Success)
                    {
                        // After the AcceptChanges above the rows are Unchanged, so Delete marks
                        // them instead of removing them, and index j stays valid until the
                        // AcceptChanges after the loop.
                        for (int j = 0; j < oDsDeletedItems.Tables[0].Rows.Count; j++)
                        {                            
                            // Items still checked in the standard structure are taken off the
                            // delete list. Example: list items 7 and 9 with item 9 checked, so
                            // only 7 is deleted.
                            if (voDsStandardBOM.Tables[0].Select("ITEM_ID=" + oDsDeletedItems.Tables[0].Rows[j]["ITEM_ID"] + "AND  SELECT_ITEM=1").Length > 0)
                                oDsDeletedItems.Tables[0].Rows[j].Delete();
                        }
                        oDsDeletedItems.AcceptChanges();
                        // Runs in its own transaction; -1 ends ImportBOM with a status message.
                        iDeleteResult = DeleteUncheckedItems(ref oDsDeletedItems, ref sErr, ref m_Ds);
                        if (iDeleteResult == -1)
                        {
                            if (sErr.Length > 0)
                            {
                                sStatusMsg = "Failed to save customisation.\r\nERROR:" + sErr;
                                throw new Exception(sStatusMsg);
                            }
                            else
                            {
                                sStatusMsg = "Failed to save customisation.";
                                throw new Exception(sStatusMsg);
                            }
                        }
                    }
                }
                #endregion
                #region Add
                if (oDsAddedItems != null && oDsAddedItems.Tables.Count > 0 && oDsAddedItems.Tables[0].Rows.Count > 0)
                {
                    // Count taken before filtering, for the release test below.
                    iAddedCount = oDsAddedItems.Tables[0].Rows.Count;
                    #region For Collection checking duplicate BOMS, not assigning Mat_Bom_ID which having Children  ,and deleting
                    // MAT_BOM_ID will hold the material BOM into which each added sub-BOM's items
                    // go.
                    if (!oDsAddedItems.Tables[0].Columns.Contains("MAT_BOM_ID"))
                    {
                        DataColumn odCol = new DataColumn("MAT_BOM_ID", typeof(int));
                        oDsAddedItems.Tables[0].Columns.Add(odCol);
                    }
                    oDsAddedItems.AcceptChanges();
                    DataRow[] dRows = null;
                    DataRow[] drPSL = null;
                    DataSet m_Ds = null;
                    string sDtlErr = null;
                    // Items already in the material BOM are dropped from the add list in two
                    // passes, matched on STD_BOM_ITEM_ID; a failed load skips both passes.
                    if (oCBom.GetBOMDetails(iParentMBOMID, ref m_Ds, true, ref sDtlErr) == CEnum.ReturnCodes.Success)
                    {
                        for (int i = 0; i < oDsAddedItems.Tables[0].Rows.Count; i++)
                        {
                            // Pass 1: an added item already present lends its material BOM to its
                            // parent row. Example: row SL_NO 4 with P_SL_NO 3 exists in material
                            // BOM 80, so row 3 gets MAT_BOM_ID 80 and row 4 is flagged.
                            dRows = m_Ds.Tables[0].Select("STD_BOM_ITEM_ID=" + oDsAddedItems.Tables[0].Rows[i]["ITEM_ID"].ToString());
                            if (dRows.Length > 0)
                            {
                                drPSL = oDsAddedItems.Tables[0].Select("SL_NO=" + oDsAddedItems.Tables[0].Rows[i]["P_SL_NO"].ToString());
                                if (drPSL.Length > 0)
                                {

                                    drPSL[0]["MAT_BOM_ID"] = dRows[0]["BOM_ID"];
                                    // -999 marks rows to drop; they are removed after the loop so
                                    // the indexes do not shift.
                                    oDsAddedItems.Tables[0].Rows[i]["CHILD_BOM_ID"] = -999;
                                }
                            }
                        }
                        foreach (DataRow dr in oDsAddedItems.Tables[0].Select("CHILD_BOM_ID=-999"))
                        {
                            dr.Delete();
                        }
                        oDsAddedItems.AcceptChanges();


                        DataRow[] drMBOMArr = null;
                        // Pass 2: any remaining added item already present is dropped too,
                        // including items whose parent row is not in the list.
                        for (int i = 0; i < oDsAddedItems.Tables[0].Rows.Count; i++)
                        {
                            drMBOMArr = m_Ds.Tables[0].Select("STD_BOM_ITEM_ID=" + oDsAddedItems.Tables[0].Rows[i]["ITEM_ID"] + "");
                            if (drMBOMArr.Length > 0)
                            {

                                oDsAddedItems.Tables[0].Rows[i]["CHILD_BOM_ID"] = -999;
                            }
                        }
                        foreach (DataRow dr in oDsAddedItems.Tables[0].Select("CHILD_BOM_ID=-999"))
                        {
                            dr.Delete();

                        }
                        oDsAddedItems.AcceptChanges();
                        
                    }
                    #endregion
                    // Creates material copies of the added sub-BOMs and imports the items in one
                    // transaction; iParentStdBOMRevNo comes back from the parent material header.
                    iImportNewItemsResult = ImportNewItems(iBomAlt, iParentMBOMID, iParentSBOMID, voDsStandardBOM, ref oDsAddedItems, ref sErr, ref iParentStdBOMRevNo);
                    if (iImportNewItemsResult == -1)
                    {
                        if (sErr.Length > 0)
                        {
                            sStatusMsg = "Failed to save customisation.\r\nERROR:" + sErr;
                            throw new Exception(sStatusMsg);
                        }
                        else
                        {
                            sStatusMsg = "Failed to save customisation.";
                            throw new Exception(sStatusMsg);
                        }
                    }
                }
                #endregion

                // Reaching here means neither step returned -1, since both start at 0 and -1
                // throws, so the header update runs even when both lists were empty.
                if (iImportNewItemsResult >= 0 || iDeleteResult >= 0)
                {

                    // Get Server Date
                    eReturnCode = CAccessGateway.GetDate(ref sDate, ref sErr);
                    if (eReturnCode == CEnum.ReturnCodes.Error)
                    {
                        throw new Exception("Failed to get server date.");
                    }
                    // Reformats the server date as yyyy/MM/dd HH:mm in en-US for the SQL literal.
                    sDate = Convert.ToDateTime(sDate).ToString("yyyy/MM/dd HH:mm", CultureInfo.CreateSpecificCulture("en-US"));
                    try
                    {
                        string[] sFldValues = new string[1];
                        string[] sFinalData = new string[1];
                        string[] stAttrbs = new string[1];
                        DataSet dsPart = new DataSet();

                        // The standard BOM's current revision replaces the value from
                        // ImportNewItems; with no row the earlier value stays.
                        stAttrbs[0] = "*,SELECT INT_REV_NO FROM BOM_HDR WHERE BOM_ID=" + iParentSBOMID + "";
                        eReturnCode = CAccessGateway.GetData(stAttrbs, ref dsPart, ref sErr);
                        if (eReturnCode == CEnum.ReturnCodes.Error)
                        {
                            throw new Exception(sErr);
                        }
                        if (dsPart != null && dsPart.Tables.Count > 0 && dsPart.Tables[0].Rows.Count > 0)
                            int.TryParse(dsPart.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out iParentStdBOMRevNo);

                        // Links the material BOM to the standard BOM and its revision and stamps
                        // the editor.
                        sFldValues[0] = "UPDATE BOM_HDR SET STD_BOM_ID = " + iParentSBOMID + ", STD_BOM_INT_REV_NO = " + iParentStdBOMRevNo + ", LAST_EDITED_BY = N'" + CAccessGateway.CompileSQL(CAccessGateway.msLoginName) + "',"
                            + "LAST_EDITED_ON =  N'" + sDate + "' "
                            + "WHERE BOM_ID = " + iParentMBOMID + " ";
                        eReturnCode = CAccessGateway.ExecuteSQL(sFldValues, ref sFinalData, ref sErr);
                        if (eReturnCode == CEnum.ReturnCodes.Error)
                        {
                            throw new Exception(sErr);
                        }
                        string[] saReleaseSQL = new string[1];
                        // Runs when either list had rows at the start, even if every row was
                        // filtered out before the work.
                        if (iAddedCount != 0 || iDeletedResult != 0)
                        {
                            saReleaseSQL[0] = "EXEC RELEASEBOMHAVINGONLYSTDITEMS " + iParentMBOMID + "";
                            string[] saResults = new string[1];
                            saResults[0] = string.Empty;
                            eReturnCode = CAccessGateway.ExecuteSQL(saReleaseSQL, ref saResults, ref sErr);
                            if (eReturnCode == CEnum.ReturnCodes.Error)
                            {
                                throw new Exception(sErr);
                            }
                        }
                        iRetVal = 1;

                    }
                    catch (Exception oEx)
                    {
                        // Errors from the header step land here and leave iRetVal at -1.
                        sStatusMsg = oEx.Message;
                    }
                }
            }
            catch (Exception oEx)
            {
                sStatusMsg = oEx.Message;
            }

            finally
            {
            }
            return iRetVal;
        }
        #region PRIVATE Methods
        /// <summary>
        /// Removes, in one transaction, the material BOM items made from each standard item in
        /// voDsDeletedItems, found in voDsBomDtl through STD_BOM_ITEM_ID, together with their child
        /// BOM header unless another use keeps it. Handled rows are flagged in DELETE_STATUS and
        /// dropped from voDsDeletedItems after commit. Returns 1 after commit, -1 otherwise.
        /// </summary>
        private int DeleteUncheckedItems(ref DataSet voDsDeletedItems, ref string rsErr, ref DataSet voDsBomDtl)
        {
            DataRow[] drCheckedItems = null;
            int check = -1;
            Cursor.Current = Cursors.WaitCursor;
            CEnum.ReturnCodes eRetCode = CEnum.ReturnCodes.Empty;
            int bOkToSave = 0;
            string sDbTransErr = string.Empty;
            int iCHLDBOMID = 0;
            int iSLnoVal = 0;
            //BOM
            CBom oBom = new CBom();
            string sErr = string.Empty;
            int iWhereUsedIsDel = 1;

            try
            {
                // DELETE_STATUS, default 0, marks rows handled either directly or as descendants
                // of a handled row.
                if (!voDsDeletedItems.Tables[0].Columns.Contains("DELETE_STATUS"))
                {
                    DataColumn odCol = new DataColumn("DELETE_STATUS", typeof(int));
                    odCol.DefaultValue = 0;
                    voDsDeletedItems.Tables[0].Columns.Add(odCol);
                    voDsDeletedItems.Tables[0].AcceptChanges();
                }

                // "B" begins the transaction; "C" commits and "R" rolls back in the finally block.
                eRetCode = CAccessGateway.DBTransaction("B", ref sDbTransErr);   //BeginTransaction
                if (eRetCode == CEnum.ReturnCodes.Error)
                    throw new Exception("Server transaction failed.\n\n" + sDbTransErr);

                for (int iCTR = 0; iCTR < voDsDeletedItems.Tables[0].Rows.Count; iCTR++)
                {
                    // Material items made from this standard item; a standard item with none is
                    // skipped.
                    drCheckedItems = voDsBomDtl.Tables[0].Select("STD_BOM_ITEM_ID=" + int.Parse(voDsDeletedItems.Tables[0].Rows[iCTR]["ITEM_ID"].ToString()) + "");

                    if (drCheckedItems.Length > 0)
                    {
                        // CHILD_BOM_ID of the first match, 0 when the item carries no BOM.
                        int.TryParse(drCheckedItems[0]["CHILD_BOM_ID"].ToString(), out iCHLDBOMID);
                        DataRow[] drChildsToBeDeleted = voDsBomDtl.Tables[0].Select("CHILD_BOM_ID=" + iCHLDBOMID + "");
                        // Shared sub-BOM case: one material item maps here, its child BOM is used
                        // by more than one item, and that number of uses differs from the number
                        // of delete rows whose STD_BOM_ITEM_ID equals this row's ITEM_ID. Only the
                        // item is removed; the child BOM header stays for its other users.
                        if (drCheckedItems.Length == 1
                            && voDsBomDtl.Tables[0].Select("CHILD_BOM_ID=" + iCHLDBOMID + "").Length > 1
                            && drChildsToBeDeleted.Length != voDsDeletedItems.Tables[0].Select("STD_BOM_ITEM_ID=" + int.Parse(voDsDeletedItems.Tables[0].Rows[iCTR]["ITEM_ID"].ToString()) + "").Length)
                        {
                            string[] sArrErr = new string[1];
                            string[] sArr = new string[1];
                            sArr[0] = "";
                            if (Convert.ToInt32(oBom.PermanentDeletion_BomItem(int.Parse(drCheckedItems[0]["ITEM_ID"].ToString()), ref sErr)) == -1)
                            {
                                throw new Exception("Failed to delete child items. ");
                            }
                            // iWhereUsedIsDel is 1, so the row and its descendants in the list are
                            // flagged handled and later skipped by the loop.
                            if (iWhereUsedIsDel == 1)
                            {
                                voDsDeletedItems.Tables[0].Rows[iCTR]["DELETE_STATUS"] = 1;
                                int.TryParse(voDsDeletedItems.Tables[0].Rows[iCTR]["SL_NO"].ToString(), out iSLnoVal);
                                int iBomID = 0;
                                int.TryParse(voDsDeletedItems.Tables[0].Rows[iCTR]["CHILD_BOM_ID"].ToString(), out iBomID);
                                // Descendants: rows whose BOM_ID is this row's CHILD_BOM_ID and
                                // whose P_SL_NO is its SL_NO.
                                DataRow[] drChildsToBeDeleted1 = voDsDeletedItems.Tables[0].Select("BOM_ID=" + iBomID + "AND P_SL_NO=" + iSLnoVal);
                                MarkAllChildAsDeleted(drChildsToBeDeleted1, ref voDsDeletedItems);
                            }
                        }
                        else if (int.Parse(voDsDeletedItems.Tables[0].Rows[iCTR]["DELETE_STATUS"].ToString()) != 1)
                        {
                            // Normal case for a row not yet handled: remove the item and, when the
                            // material item carries a child BOM, that BOM's header.
                            if (Convert.ToInt32(oBom.PermanentDeletion_BomItem(int.Parse(drCheckedItems[0]["ITEM_ID"].ToString()), ref sErr)) == -1)
                            {
                                throw new Exception("Failed to delete child items. ");
                            }
                            if (iCHLDBOMID > 0)
                            {
                                string sDeleteError = "";
                                if (oBom.DeleteHdr(iCHLDBOMID, ref sDeleteError) != CEnum.ReturnCodes.Success)
                                {
                                    throw new Exception("Failed to delete BOM. " + sDeleteError);
                                }
                            }
                            voDsDeletedItems.Tables[0].Rows[iCTR]["DELETE_STATUS"] = 1;
                        }
                    }

                }//for iCtr
                // Set only when the whole loop ran; it decides between commit and rollback.
                bOkToSave = 1;
            }
            catch (Exception oEx)
            {
                // Errors are shown in a warning box; bOkToSave stays 0, so the finally block rolls
                // back.
                MessageBox.Show(oEx.Message, CAccessGateway.msAppName,
                MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            finally
            {
                try
                {
                    // Commit only when the loop finished and the transaction began; check becomes
                    // 1 after the commit call.
                    if (bOkToSave == 1 && eRetCode == CEnum.ReturnCodes.Success)
                    {
                        eRetCode = CAccessGateway.DBTransaction("C", ref sDbTransErr);    //End Transaction
                        check = 1;
                    }
                    else if (bOkToSave != 1 && eRetCode == CEnum.ReturnCodes.Success)
                    {
                        // Rollback; rsErr gets the M_3490 text when the rollback fails, otherwise
                        // the M_6194 text followed by the earlier text.
                        if (CAccessGateway.DBTransaction("R", ref sDbTransErr) == CEnum.ReturnCodes.Error)
                        {
                            rsErr = rsErr + WMsg.MsgManager.GetMessage("M_3490") + sDbTransErr;
                        }
                        else
                        {
                            rsErr = WMsg.MsgManager.GetMessage("M_6194") + rsErr + sDbTransErr;
                        }
                    }


                    if (check == 1)
                    {

                        // After commit the handled rows leave the list, so the caller is left with
                        // the rows not deleted.
                        foreach (DataRow dr in voDsDeletedItems.Tables[0].Select("DELETE_STATUS=1"))
                        {
                            dr.Delete();
                        }
                        voDsDeletedItems.Tables[0].AcceptChanges();
                    }
                }
                catch (Exception Ex)
                {
                    MessageBox.Show(WMsg.MsgManager.GetMessage("M_3490") + "\n\n" + Ex.Message, CAccessGateway.msAppName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                Cursor.Current = Cursors.Default;
            }
            return check;
        }

        /// <summary>
        /// Flags the given rows DELETE_STATUS = 1 and recurses into the rows of their child BOMs
        /// (BOM_ID equal to CHILD_BOM_ID, P_SL_NO equal to SL_NO). Rows without a child BOM or
        /// SL_NO end the descent, and an empty array does nothing.
        /// </summary>
        private static void MarkAllChildAsDeleted(DataRow[] drChildsToBeDeleted, ref DataSet voDsDeletedItems)
        {
            int iCounter = 0;
            int iCHLDBOMID = 0;
            int iSLnoVal = 0;
            if (drChildsToBeDeleted.Length > 0)
                while (drChildsToBeDeleted.Length != iCounter)
                {
                    drChildsToBeDeleted[iCounter]["DELETE_STATUS"] = 1;
                    int.TryParse(drChildsToBeDeleted[iCounter]["CHILD_BOM_ID"].ToString(), out iCHLDBOMID);
                    int.TryParse(drChildsToBeDeleted[iCounter]["SL_NO"].ToString(), out iSLnoVal);
                    // Example: row SL_NO 8 with child BOM 33 leads to the rows with BOM_ID 33 and
                    // P_SL_NO 8, which are flagged in turn.
                    if (iCHLDBOMID > 0 && iSLnoVal > 0)
                    {

                        DataRow[] drChildRows = voDsDeletedItems.Tables[0].Select("BOM_ID=" + iCHLDBOMID + "AND P_SL_NO=" + iSLnoVal + "");
                        MarkAllChildAsDeleted(drChildRows, ref voDsDeletedItems);
                    }
                    iCounter++;
                }
        }
        /// <summary>
        /// Completes and releases one BOM when redlining is enabled, dispatching on the category
        /// argument: the standard value completes then releases, unless SBOMwf is true; the
        /// material value completes and releases unless bDoCompleteBOMOnly. Returns 1 on success or
        /// when nothing applies, 0 when the BOM is not in WIP, -1 otherwise. There is no catch, so
        /// exceptions reach the caller.
        /// </summary>
        private int CompleteAndReleaseRedlinedBOM(int iIsRedlineEnable, int iObjID, int iBOMCategory, bool bDoCompleteBOMOnly, ref string rsErr)
        {
            string sCompletionMssg = string.Empty;
            int returnID = -1;
            int iReturnStatus = -1;
            try
            {
                if (iIsRedlineEnable == (int)CEnum.ConfigBOMRedlining.Enabled)// PART & BOM with REDLINING Mandatory 1
                {
                    if (iBOMCategory == (int)CEnum.BOMCategory.Standard && !SBOMwf)
                    {
                        iReturnStatus = CompleteRedlinedBOM(iObjID, true, ref sCompletionMssg, ref rsErr);
                        // 0 from completion, a BOM not in WIP, passes through as 0 with no release
                        // attempted.
                        if (iReturnStatus == 0)
                        {
                            return 0;
                        }
                        else if (iReturnStatus != 1)
                        {
                            return returnID;
                        }
                        // Release only after completion returned 1.
                        if (ReleaseRedlinedBOM(iObjID, Shared.Enumerators.BOM_Actions.Release, ref sCompletionMssg, ref rsErr) != 1)
                        {
                            return returnID;
                        }
                    }
                    else if (iBOMCategory == (int)CEnum.BOMCategory.Material)
                    {
                        iReturnStatus = CompleteRedlinedBOM(iObjID, true, ref sCompletionMssg, ref rsErr);
                        if (iReturnStatus == 0)
                        {
                            return 0;
                        }
                        else if (iReturnStatus != 1)
                        {
                            return returnID;
                        }
                        // Completed material BOMs from ApproveBOMPart come with true and stop
                        // after completion.
                        if (!bDoCompleteBOMOnly)
                        {
                            if (ReleaseRedlinedBOM(iObjID, Shared.Enumerators.BOM_Actions.Release, ref sCompletionMssg, ref rsErr) != 1)
                            {
                                return returnID;
                            }
                        }
                    }
                }
                // Also reached when redlining is disabled, when SBOMwf blocks the standard branch,
                // or when the category matches neither branch.
                returnID = 1;
            }
            finally
            {
                sCompletionMssg = null;
            }
            return returnID;
        }
        /// <summary>
        /// Moves a WIP BOM to Completed through CBom.ChangeStatus after loading its header and
        /// structure and validating it. Returns 1 when ChangeStatus returns 1, 0 when the BOM is
        /// not in WIP (sErr holds M_5417), -1 otherwise with sErr set.
        /// </summary>
        public int CompleteRedlinedBOM(int iBOMId, bool bCompleteSingle, ref string sBOMStatus, ref string sErr)
        {
            string sCompletionMssg = string.Empty;
            int iBOMStatus = 0;
            string sMTrackMsg = string.Empty;
            string sMTrackErr = string.Empty;
            DataSet ds = new DataSet();
            DataTable dtVald = null;
            DataSet oDsBOM = new DataSet();
            DataSet dsBomDtl = new DataSet();
            CEnum.BOMCategory eBomCategory = CEnum.BOMCategory.Material;
            int iBOMCatGenoKey = 0;
            CBom oBom = new CBom(ref oTools);
            bool bIsBOMCheck = false;
            bool bIsRev = false;
            int iCommited = -1;
            int iretVal = -1;
            sBOMStatus = string.Empty;
            sErr = string.Empty;
            string errMsg = string.Empty;
            DataRow[] drCUSTOMITEM = null;
            DataSet dt = null;
            int iAddRowCnt = 0;
            bool bCheck = true;
            try
            {
                // An id of 0 or less returns -1 with an empty sErr.
                if (iBOMId > 0)
                {
                    sErr = string.Empty;
                    if (oBom.GetBOMHdrDetails("BH.BOM_ID=" + iBOMId + "", "", ref oDsBOM, ref sErr) == CEnum.ReturnCodes.Success)
                    {
                        if (oDsBOM != null && oDsBOM.Tables.Count > 0 && oDsBOM.Tables[0].Rows.Count > 0)
                        {
                            iBOMStatus = System.Convert.ToInt32(oDsBOM.Tables[0].Rows[0]["BOM_STATUS"].ToString());
                            // The category decides which genealogy key is read and which message
                            // text is built.
                            if (System.Convert.ToInt32(oDsBOM.Tables[0].Rows[0]["BOM_CATEGORY_ID"].ToString()) == (int)CEnum.BOMCategory.Standard)
                            {
                                eBomCategory = CEnum.BOMCategory.Standard;

                                if (oBom.GetBOMCategoryGenoKey(ref iBOMCatGenoKey, eBomCategory, ref sErr) == CEnum.ReturnCodes.Error)
                                {
                                    return -1;
                                }
                            }
                            else
                            {
                                eBomCategory = CEnum.BOMCategory.Material;
                                if (oBom.GetBOMCategoryGenoKey(ref iBOMCatGenoKey, eBomCategory, ref sErr) == CEnum.ReturnCodes.Error)
                                {
                                    return -1;
                                }
                            }

                            // Only WIP BOMs can be completed; this is the 0 result that callers
                            // pass on.
                            if (iBOMStatus != (int)CEnum.BomStatus.WIP)
                            {
                                sErr = WMsg.MsgManager.GetMessage("M_5417");
                                return 0;
                            }
                            if (oBom.GetBOMDetails(iBOMId, ref dsBomDtl, true, ref sErr) != CEnum.ReturnCodes.Success)
                            {
                                sErr = WMsg.MsgManager.GetMessage("M_6047");
                                return -1;
                            }
                            if (dsBomDtl == null || dsBomDtl.Tables.Count < 1)
                            {
                                sErr = WMsg.MsgManager.GetMessage("M_6047");
                                return -1;
                            }
                            // The structure needs at least two rows.
                            if (dsBomDtl.Tables[0].Rows.Count < 2)
                            {
                                sErr = WMsg.MsgManager.GetMessage("M_5879");
                                return -1;
                            }

                            int iChrow = 0;
                            dt = new DataSet();
                            dt = dsBomDtl.Copy();
                            CEnum.ReturnCodes iRetVal;
                            // With bCompleteSingle false, custom child-BOM rows are dropped from a
                            // copy; both calls in this class pass true.
                            if (!bCompleteSingle)
                            {
                                dt = new DataSet();

                                dt = dsBomDtl.Copy();
                                drCUSTOMITEM = dt.Tables[0].Select("BOM_ID IS NOT NULL AND CHILD_BOM_ID IS NOT NULL AND BOM_STATUS =" + (int)CEnum.BomStatus.WIP + "");

                                if (drCUSTOMITEM.Length > 0)
                                {
                                    foreach (DataRow drcust in drCUSTOMITEM)
                                    {
                                        sErr = string.Empty;
                                        iCommited = -1;

                                        drCUSTOMITEM = dsBomDtl.Tables[0].Select("BOM_ID=" + System.Convert.ToInt32(drcust["CHILD_BOM_ID"].ToString()) + "");
                                        if (drCUSTOMITEM.Length >0)
                                        {
                                            drcust.Delete();
                                        }
                                    }
                                    dt.AcceptChanges();
                                    drCUSTOMITEM = dt.Tables[0].Select("BOM_ID IS NOT NULL AND CHILD_BOM_ID IS NOT NULL AND BOM_STATUS =" + (int)CEnum.BomStatus.WIP + "");
                                    if (drCUSTOMITEM.Length > 0)
                                    {
                                        if (dtVald != null && dtVald.Rows.Count > 0)
                                        {
                                            sErr = WMsg.MsgManager.GetMessage("M_5882");
                                            return -1;
                                        }
                                    }

                                }

                            }
                            iRetVal = CEnum.ReturnCodes.Success;
                            // Validates for Complete when single and for CompleteAndRelease
                            // otherwise; any rows in dtVald give M_5881 and -1.
                            if (bCompleteSingle)
                            {
                                iRetVal = oBom.ValidateHdr(eBomCategory, iBOMId, iBOMStatus, Shared.Enumerators.BOM_Actions.Complete, dsBomDtl, ref dtVald, ref sErr);
                            }
                            else
                            {
                                iRetVal = oBom.ValidateHdr(eBomCategory, iBOMId, iBOMStatus, Shared.Enumerators.BOM_Actions.CompleteAndRelease, dsBomDtl, ref dtVald, ref sErr);
                            }
                            if (dtVald != null && dtVald.Rows.Count > 0)
                            {
                                sErr = WMsg.MsgManager.GetMessage("M_5881");
                                return -1;
                            }
                            if (iRetVal != CEnum.ReturnCodes.Success)
                                return -1;
                        }
                    }

                    sErr = string.Empty;
                    if (eBomCategory == CEnum.BOMCategory.Standard)
                    {
                        // The message names the PART_NO of the first structure row.
                        sCompletionMssg = "SBOM with BOM Number: " + dsBomDtl.Tables[0].Rows[0]["PART_NO"].ToString() + " Completed";
                    }
                    else
                    {
                        sCompletionMssg = "BOM Number: " + dsBomDtl.Tables[0].Rows[0]["PART_NO"].ToString() + " Completed";
                    }

                    sErr = string.Empty;
                    if (bCompleteSingle)
                    {
                        iCommited = oBom.ChangeStatus(eBomCategory, iBOMId, Shared.Enumerators.BOM_Actions.Complete, sCompletionMssg,
                            oDsBOM, dsBomDtl, ref ds, ref sMTrackMsg, ref sMTrackErr, ref sErr);
                    }
                    else
                    {
                        iCommited = oBom.ChangeStatus(eBomCategory, iBOMId, Shared.Enumerators.BOM_Actions.CompleteAndRelease, sCompletionMssg,
                            oDsBOM, dsBomDtl, ref ds, ref sMTrackMsg, ref sMTrackErr, ref sErr);
                    }

                    // A negative result means ChangeStatus failed with sErr; 0 leaves the result
                    // at -1 without an exception.
                    if (iCommited < 0)
                    {
                        throw new Exception(sErr);
                    }
                    if (iCommited == 1)
                    {
                        iretVal = 1;
                        sBOMStatus = "Completed";
                    }
                }
            }
            catch (Exception oEx)
            {
                sErr = oEx.Message;
            }

            finally
            {
                ds = null;
                sMTrackMsg = null;
                sMTrackErr = null;
                sCompletionMssg = null;
                dtVald = null;
                oDsBOM = null;
                dsBomDtl = null;
                oBom = null;
                errMsg = null;
            }

            return iretVal;
        }

        /// <summary>
        /// Turns added standard items into material BOM content in one transaction. For each
        /// distinct CHILD_BOM_ID in voDsAddedItems, a material copy of that standard sub-BOM's
        /// header is created; then items are grouped by BOM_ID and imported into the material BOM
        /// that stands for their parent. Saved rows are removed after commit. Returns 1 after
        /// commit, -1 otherwise with rsErr.
        /// </summary>
        private int ImportNewItems(int iBomAlt, int iParentMBOMID, int iParentSBOMID, DataSet voDsStandardBOM, ref DataSet voDsAddedItems, ref string rsErr, ref int iParentStdBOMRevNo)
        {
            DataSet dsHdr = new DataSet();
            string sHdrFilter = string.Empty;
            int iSequenceMBOMID = 0;
            int iIsVariant = 0;
            int iBOMAlternate = 0;
            int iBomUsageID = 0;
            int iBomGroupID = 0;
            int iPartGenoKey = 0;
            string sGenoKey = string.Empty;
            CEnum.ReturnCodes eRetCode = CEnum.ReturnCodes.Error;
            string sBomUsage = string.Empty;
            int iPartID = 0;
            DataRow[] dRows = null;
            int iRetVal = -1;

            #region //DB Transaction Variables
            Cursor.Current = Cursors.WaitCursor;
            CEnum.ReturnCodes eRetCodeErr = CEnum.ReturnCodes.Empty;
            int check = 0;
            string sDbTransErr = string.Empty;
            #endregion

            int iParentPartID = -1;
            //BOM
            CBom oBom = new CBom(ref oTools);
            int iPlant = -1;
            string sMessage = string.Empty;
            string sPlantID = string.Empty;
            DataSet oDsBomHdr;
            int iOrderID;
            try
            {

                eRetCodeErr = CAccessGateway.DBTransaction("B", ref sDbTransErr);   //BeginTransaction
                if (eRetCodeErr == CEnum.ReturnCodes.Error)
                    throw new Exception("Server transaction failed.\n\n" + sDbTransErr);

                #region Header Details
                oDsBomHdr = new DataSet();
                iOrderID = 0;
                // Reads the parent material header for variant, alternative, usage, group and
                // order; its return code is not checked, and when the header is empty the reads of
                // its first row below end in the catch, which rolls back.
                FillBomHeaderDtls(ref oDsBomHdr, ref iOrderID, iParentMBOMID, ref iParentPartID, ref iParentStdBOMRevNo);
                #endregion
                // One header is made per distinct child BOM; rows with no child BOM are skipped.
                DataTable oDtBOMIDWithCustomItems = voDsAddedItems.Tables[0].DefaultView.ToTable(true, new string[] { "CHILD_BOM_ID" });
                foreach (DataRow dr in oDtBOMIDWithCustomItems.Rows)
                {
                    if (dr["CHILD_BOM_ID"].ToString().Length == 0)
                        continue;
                    sHdrFilter = "BOM_ID = " + dr["CHILD_BOM_ID"].ToString();
                    // Plant of the standard sub-BOM, kept from the previous pass when nothing is
                    // read; it is used only on the order path.
                    if (CAccessGateway.GetFieldValue("PLANT_ID", "BOM_HDR", " BOM_ID =" + Convert.ToInt32(dr["CHILD_BOM_ID"].ToString()) + "", ref sPlantID, ref sMessage) == CEnum.ReturnCodes.Success)
                    {
                        if (sPlantID.Length > 0)
                        {
                            int.TryParse(sPlantID, out iPlant);
                        }
                    }
                    if (oBom.GetBOMHdrDetails(sHdrFilter, "", ref dsHdr, ref rsErr) == CEnum.ReturnCodes.Success)
                    {
                        #region Child dsHdr setting
                        //Setting Headers to Child From Parent
                        dsHdr.Tables[0].Rows[0]["BOM_CATEGORY_ID"] = (int)CEnum.BOMCategory.Material;
                        // The copy is marked Material and linked to its standard BOM and that
                        // BOM's revision.
                        dsHdr.Tables[0].Rows[0]["STD_BOM_ID"] = dsHdr.Tables[0].Rows[0]["BOM_ID"];
                        // QTY goes through decimal to int with Convert's rounding: 2.75 becomes 3,
                        // 2.5 becomes 2 and 3.5 becomes 4.
                        dsHdr.Tables[0].Rows[0]["QTY"] = System.Convert.ToInt32(Convert.ToDecimal(dsHdr.Tables[0].Rows[0]["QTY"].ToString()));
                        dsHdr.Tables[0].Rows[0]["STD_BOM_INT_REV_NO"] = dsHdr.Tables[0].Rows[0]["INT_REV_NO"];
                        /*Child BOM Become Customer Bom*/
                        if (voDsStandardBOM != null && voDsStandardBOM.Tables.Count > 0 && voDsStandardBOM.Tables[0].Rows.Count > 0)
                        {
                            int iBOMIDInt = 0;
                            int.TryParse(dr["CHILD_BOM_ID"].ToString(), out iBOMIDInt);
                            // A sub-BOM still holding StdMounted or StdNonMounted items starts in
                            // WIP; otherwise it starts Completed.
                            if (voDsStandardBOM.Tables[0].Select("BOM_ID=" + iBOMIDInt + " AND (ITEM_INDICATOR =" + (int)CEnum.ItemIndicator.StdMounted + " OR ITEM_INDICATOR =" + (int)CEnum.ItemIndicator.StdNonMounted + ")").Length > 0)
                            {
                                dsHdr.Tables[0].Rows[0]["BOM_STATUS"] = Shared.Enumerators.BOM_Status.WIP;
                            }
                            else
                            {
                                dsHdr.Tables[0].Rows[0]["BOM_STATUS"] = Shared.Enumerators.BOM_Status.Completed;
                            }
                        }
                        else
                        {
                            dsHdr.Tables[0].Rows[0]["BOM_STATUS"] = Shared.Enumerators.BOM_Status.Completed;
                        }

                        // Variant flag, usage and group follow the parent material header; BOM_ALT
                        // is replaced just below.
                        dsHdr.Tables[0].Rows[0]["IS_VARIANT"] = oDsBomHdr.Tables[0].Rows[0]["IS_VARIANT"];
                        iIsVariant = System.Convert.ToInt32(oDsBomHdr.Tables[0].Rows[0]["IS_VARIANT"].ToString());
                        dsHdr.Tables[0].Rows[0]["BOM_ALT"] = oDsBomHdr.Tables[0].Rows[0]["BOM_ALT"];
                        iBOMAlternate = System.Convert.ToInt32(oDsBomHdr.Tables[0].Rows[0]["BOM_ALT"].ToString());
                        dsHdr.Tables[0].Rows[0]["BOM_USAGE_ID"] = oDsBomHdr.Tables[0].Rows[0]["BOM_USAGE_ID"];
                        iBomUsageID = System.Convert.ToInt32(oDsBomHdr.Tables[0].Rows[0]["BOM_USAGE_ID"].ToString());
                        if (iOrderID > 0)
                            dsHdr.Tables[0].Rows[0]["ORDER_ID"] = iOrderID;

                        iPartID = System.Convert.ToInt32(dsHdr.Tables[0].Rows[0]["PART_ID"].ToString());
                        /*copying the BOM group ID to the inner boms*/
                        if (oDsBomHdr.Tables[0].Rows[0]["BOM_GROUP_ID"].ToString() != "")
                        {
                            iBomGroupID = System.Convert.ToInt32(oDsBomHdr.Tables[0].Rows[0]["BOM_GROUP_ID"].ToString());
                            dsHdr.Tables[0].Rows[0]["BOM_GROUP_ID"] = oDsBomHdr.Tables[0].Rows[0]["BOM_GROUP_ID"];
                        }

                        // Next free alternative for the part: with alternatives 1 and 2 it is 3,
                        // with none it is 1.
                        eRetCode = CAccessGateway.GetFieldValue("SELECT ISNULL(MAX(BOM_ALT),0)+1 FROM BOM_HDR WHERE PARENT_PART_ID = " + iPartID + "", ref sBomUsage, ref rsErr);
                        if (eRetCode == CEnum.ReturnCodes.Success)
                        {
                            dsHdr.Tables[0].Rows[0]["BOM_ALT"] = Convert.ToInt32(sBomUsage);
                            iBOMAlternate = Convert.ToInt32(sBomUsage);
                        }
                        else if (eRetCode == CEnum.ReturnCodes.Error)
                        {
                            throw new Exception("Failed to generate new BOM alternate number. " + rsErr);
                        }
                        dsHdr.AcceptChanges();
                        // iSequenceMBOMID receives the new material BOM id.
                        if (oBom.CreateBOMHdr(ref dsHdr, ref rsErr, ref iSequenceMBOMID) == CEnum.ReturnCodes.Error)
                        {
                            throw new Exception("Failed to create BOM. " + rsErr);
                        }

                        // Rows of this sub-BOM without a MAT_BOM_ID from ImportBOM's first pass
                        // get the new id.
                        dRows = voDsAddedItems.Tables[0].Select("CHILD_BOM_ID=" + dr["CHILD_BOM_ID"] + "");
                        if (dRows.Length > 0)
                        {
                            foreach (DataRow dr1 in dRows)
                            {
                                if (dr1["MAT_BOM_ID"].ToString() == "")
                                {
                                    dr1["MAT_BOM_ID"] = iSequenceMBOMID;
                                }
                            }
                            voDsAddedItems.Tables[0].AcceptChanges();
                        }
                        // With an order, child references are updated through the order-aware call
                        // with plant and order; otherwise with the caller's alternative.
                        if (iOrderID > 0)
                        {
                            if (oBom.UpdateMATBOMChildBOMID(iIsVariant, iBomUsageID, iBomGroupID, iSequenceMBOMID, iPlant, iPartID, iOrderID, ref rsErr) == CEnum.ReturnCodes.Error)
                            {
                                throw new Exception("Failed to update child BOM id. " + rsErr);
                            }
                        }
                        else
                        {
                            if (oBom.UpdateChildBOMID(iIsVariant, iBomAlt, iBomUsageID, iBomGroupID, iSequenceMBOMID, iPartID, ref rsErr) == CEnum.ReturnCodes.Error)
                            {
                                throw new Exception("Failed to update child BOM id. " + rsErr);
                            }
                        }
                        #endregion
                    }
                }
                #region SAVE DTL

                // dsCust has voDsAddedItems' schema and holds one group at a time.
                DataSet dsCust = new DataSet();
                dsCust = voDsAddedItems.Clone();
                DataTable dtChildBOMID = voDsAddedItems.Tables[0].DefaultView.ToTable(true, new string[] { "BOM_ID" });
                // SAVE_STATUS marks rows already imported, for removal after commit.
                if (!voDsAddedItems.Tables[0].Columns.Contains("SAVE_STATUS"))
                {
                    DataColumn odCol = new DataColumn("SAVE_STATUS", typeof(int));
                    odCol.DefaultValue = 0;
                    voDsAddedItems.Tables[0].Columns.Add(odCol);
                    voDsAddedItems.Tables[0].AcceptChanges();
                }
                DataRow[] dRSlno = null;
                foreach (DataRow dr2 in dtChildBOMID.Rows)
                {
                    if (dr2["BOM_ID"].ToString().Length == 0)
                        continue;
                    // The target is resolved afresh for each BOM_ID group, from its first row.
                    iSequenceMBOMID = 0;

                    dRSlno = voDsAddedItems.Tables[0].Select("BOM_ID=" + int.Parse(dr2["BOM_ID"].ToString()) + "");
                    string sImportErr;
                    foreach (DataRow drSlno in dRSlno)
                    {
                        if (iSequenceMBOMID == 0)
                        {
                            // Items of the parent standard BOM go into the parent material BOM.
                            if (int.Parse(drSlno["BOM_ID"].ToString()) == iParentSBOMID)    // if selected BOM is the parent BOM then we have to 
                            {                                                             //store actual parent BOM as the Mat_bom_id  

                                iSequenceMBOMID = iParentMBOMID;
                            }
                            else
                            {
                                // Other items go into the MAT_BOM_ID of their parent row. Example:
                                // items with P_SL_NO 3, where row 3 has MAT_BOM_ID 95, go into BOM
                                // 95. No parent row in the list means the parent material BOM.
                                DataRow[] drPSLNO = voDsAddedItems.Tables[0].Select("SL_NO=" + int.Parse(drSlno["P_SL_NO"].ToString()) + "");
                                if (drPSLNO.Length > 0)
                                {
                                    int.TryParse(drPSLNO[0]["MAT_BOM_ID"].ToString(), out iSequenceMBOMID);
                                    int.TryParse(drPSLNO[0]["CHILD_PART_ID"].ToString(), out iPartID);
                                }
                                else
                                {
                                    iSequenceMBOMID = iParentMBOMID;
                                }
                            }


                        }
                        // ORDER_ID from the parent header, 0 when there is no order.
                        drSlno["ORDER_ID"] = iOrderID;
                        // Each ITEM_ID is imported once per group.
                        if (dsCust.Tables[0].Select("ITEM_ID=" + int.Parse(drSlno["ITEM_ID"].ToString()) + "").Length == 0)

                            dsCust.Tables[0].ImportRow(drSlno);
                        dsCust.AcceptChanges();
                    }
                    // Genealogy key of the target material BOM.
                    if (oBom.GetPartGenokeyByBOM(iSequenceMBOMID, ref iPartGenoKey, ref sGenoKey, ref rsErr) != CEnum.ReturnCodes.Success)
                    {
                        throw new Exception("Failed to read Part genealogy. " + rsErr);
                    }
                    //Top level insertion
                    foreach (DataRow dr1 in dsCust.Tables[0].Select("CHILD_BOM_ID>0"))
                    {
                        // Rows that are BOMs point to their material copy. Example: CHILD_BOM_ID
                        // 12 with MAT_BOM_ID 95 becomes 95.
                        dr1["CHILD_BOM_ID"] = dr1["MAT_BOM_ID"];
                    }

                    sImportErr = "";
                    dsCust.AcceptChanges();
                    // Anything but 1 rolls back the whole import.
                    if (oBom.ImportSelectedItems(true, dsCust,
                        dsCust, 0, CEnum.BOM_Status.WIP, CEnum.BOMCategory.Material, iSequenceMBOMID, iParentPartID, iPartGenoKey, false, ref sImportErr) == 1)
                    {
                        foreach (DataRow dr in dRSlno)
                        {
                            dr["SAVE_STATUS"] = (int)CEnum.Selection.Check;
                        }

                    }
                    else
                    {
                        throw new Exception("Failed to save child items. " + sImportErr);
                    }
                    // Cleared so the next group starts empty.
                    dsCust.Tables[0].Clear();
                }

                voDsAddedItems.Tables[0].AcceptChanges();

                #endregion

                check = 1;
            }
            catch (Exception Ex)
            {
                rsErr = Ex.Message;
            }

            finally
            {
                try
                {

                    // Commit only when all groups were imported; otherwise rollback, with the
                    // M_3490 or M_6194 text added to rsErr.
                    if (check == 1 && eRetCodeErr == CEnum.ReturnCodes.Success)
                    {
                        eRetCodeErr = CAccessGateway.DBTransaction("C", ref sDbTransErr);    //End Transaction
                        iRetVal = 1;
                    }
                    else if (check != 1 && eRetCodeErr == CEnum.ReturnCodes.Success)
                    {
                        if (CAccessGateway.DBTransaction("R", ref sDbTransErr) == CEnum.ReturnCodes.Error)
                        {
                            rsErr = rsErr + WMsg.MsgManager.GetMessage("M_3490") + sDbTransErr;
                        }
                        else
                        {
                            rsErr = WMsg.MsgManager.GetMessage("M_6194") + rsErr + sDbTransErr;
                        }
                    }


                    // After commit, imported rows are removed from the caller's list.
                    if (iRetVal == 1)
                    {

                        foreach (DataRow dr in voDsAddedItems.Tables[0].Select("SAVE_STATUS=1"))
                        {
                            dr.Delete();
                        }

                        voDsAddedItems.Tables[0].AcceptChanges();
                    }
                }
                catch (Exception Ex)
                {
                    // Errors from this cleanup stay in a local.
                    sMessage = Ex.Message;
                }
                Cursor.Current = Cursors.Default;
            }
            return iRetVal;
        }

        /// <summary>
        /// Reads the parent material header unless the caller's set already has a row, and returns
        /// its parent part, order and standard revision. Returns 1 when a row is present, -1
        /// otherwise; exceptions are swallowed.
        /// </summary>
        private int FillBomHeaderDtls(ref DataSet oDsBomHdr, ref int iOrderid, int iParentBOMId, ref int iPartid, ref int iStdBomIntRevNo)
        {
            CBom oBom = new CBom(ref oTools);
            int iRetVal = -1;
            string sErr = string.Empty;
            try
            {
                if (!(oDsBomHdr != null && oDsBomHdr.Tables.Count != 0 && oDsBomHdr.Tables[0].Rows.Count != 0))
                {
                    sErr = string.Empty;
                    if (oBom.GetBOMHdrDetails(" BOM_ID =" + iParentBOMId + "", "", ref oDsBomHdr, ref sErr) == CEnum.ReturnCodes.Error)
                    {
                        return iRetVal;
                    }
                }
                if (oDsBomHdr != null && oDsBomHdr.Tables.Count > 0 && oDsBomHdr.Tables[0].Rows.Count > 0)
                {

                    iPartid = System.Convert.ToInt32(oDsBomHdr.Tables[0].Rows[0]["PARENT_PART_ID"].ToString());
                    // ORDER_ID is optional: a missing column or empty value leaves iOrderid as
                    // passed.
                    if (oDsBomHdr.Tables[0].Columns.Contains("ORDER_ID") &&
                        oDsBomHdr.Tables[0].Rows[0]["ORDER_ID"].ToString() != "")
                    {
                        iOrderid = System.Convert.ToInt32(oDsBomHdr.Tables[0].Rows[0]["ORDER_ID"].ToString());
                    }
                    // An empty standard revision leaves iStdBomIntRevNo as passed.
                    if (oDsBomHdr.Tables[0].Rows[0]["STD_BOM_INT_REV_NO"].ToString() != "")
                    {
                        iStdBomIntRevNo = System.Convert.ToInt32(oDsBomHdr.Tables[0].Rows[0]["STD_BOM_INT_REV_NO"].ToString());
                    }

                    iRetVal = 1;
                }

            }
            catch (Exception)
            {
            }

            return iRetVal;
        }
        /// <summary>
        /// Releases a BOM through CBom.ChangeStatus after loading it and validating it for
        /// eBOMAction; there is no WIP test here. Returns 1 only when ChangeStatus returns 1, -1
        /// otherwise.
        /// </summary>
        public int ReleaseRedlinedBOM(int iBOMId, Shared.Enumerators.BOM_Actions eBOMAction, ref string sBOMStatus, ref string sErr)
        {
            string sCompletionMssg = string.Empty;
            int iBOMStatus = 0;
            string sMTrackMsg = string.Empty;
            string sMTrackErr = string.Empty;
            DataSet ds = new DataSet();
            DataTable dtVald = null;
            DataSet oDsBOM = new DataSet();
            DataSet dsBomDtl = new DataSet();
            CEnum.BOMCategory eBomCategory = CEnum.BOMCategory.Material;
            CEnum.ReturnCodes eRetCode = CEnum.ReturnCodes.Error;
            int iBOMCatGenoKey = 0;
            CBom oBom = new CBom(ref oTools);
            int iCommited = -1;
            sBOMStatus = string.Empty;
            int iRetVal = -1;
            sErr = string.Empty;
            int iretVal = -1;
            string sBomMssg = string.Empty;
            try
            {
                if (iBOMId > 0)
                {
                    sErr = string.Empty;
                    if (oBom.GetBOMHdrDetails("BH.BOM_ID=" + iBOMId + "", "", ref oDsBOM, ref sErr) == CEnum.ReturnCodes.Success)
                    {
                        if (oDsBOM != null && oDsBOM.Tables.Count > 0 && oDsBOM.Tables[0].Rows.Count > 0)
                        {
                            iBOMStatus = System.Convert.ToInt32(oDsBOM.Tables[0].Rows[0]["BOM_STATUS"].ToString());

                            if (System.Convert.ToInt32(oDsBOM.Tables[0].Rows[0]["BOM_CATEGORY_ID"].ToString()) == (int)CEnum.BOMCategory.Standard)
                            {
                                eBomCategory = CEnum.BOMCategory.Standard;

                                if (oBom.GetBOMCategoryGenoKey(ref iBOMCatGenoKey, eBomCategory, ref sErr) == CEnum.ReturnCodes.Error)
                                {
                                    return -1;
                                }
                            }
                            else
                            {
                                eBomCategory = CEnum.BOMCategory.Material;

                                if (oBom.GetBOMCategoryGenoKey(ref iBOMCatGenoKey, eBomCategory, ref sErr) == CEnum.ReturnCodes.Error)
                                {
                                    return -1;
                                }
                            }

                            if (oBom.GetBOMDetails(iBOMId, ref dsBomDtl, true, ref sErr) != CEnum.ReturnCodes.Success)
                            {
                                sErr = WMsg.MsgManager.GetMessage("M_6047");
                                return -1;
                            }
                            if (dsBomDtl == null || dsBomDtl.Tables.Count < 1)
                            {
                                sErr = WMsg.MsgManager.GetMessage("M_6047");
                                return -1;
                            }
                            // Fewer than two structure rows fail with M_6070.
                            if (dsBomDtl.Tables[0].Rows.Count < 2)
                            {
                                sErr = WMsg.MsgManager.GetMessage("M_6070");
                                return -1;
                            }
                            // Only an Error result stops; rows in dtVald set M_6071 first.
                            if (oBom.ValidateHdr(eBomCategory, iBOMId, iBOMStatus, eBOMAction, dsBomDtl, ref dtVald, ref sErr) == CEnum.ReturnCodes.Error)
                            {
                                if (dtVald != null && dtVald.Rows.Count > 0)
                                {
                                    sErr = WMsg.MsgManager.GetMessage("M_6071");
                                }
                                else return -1;
                                return -1;
                            }
                            sErr = string.Empty;
                            if (eBomCategory == CEnum.BOMCategory.Standard)
                            {
                                sCompletionMssg = "SBOM with BOM NO: " + dsBomDtl.Tables[0].Rows[0]["PART_NO"].ToString() + " released";
                            }
                            else
                            {
                                sCompletionMssg = "BOM NO: " + dsBomDtl.Tables[0].Rows[0]["PART_NO"].ToString() + " released";
                            }
                            sErr = string.Empty;
                            // The status change is always Release, whatever action was validated.
                            iCommited = oBom.ChangeStatus(eBomCategory, iBOMId, Shared.Enumerators.BOM_Actions.Release, sCompletionMssg,
                            oDsBOM, dsBomDtl, ref ds, ref sMTrackMsg, ref sMTrackErr, ref sErr);

                            // 0 or less leaves the result at -1.
                            if (iCommited <= 0)
                            {
                                iretVal = 0;
                            }
                            else if (iCommited == 1)
                            {
                                iretVal = 1;
                                sErr = string.Empty;
                            }

                            if (iretVal == 1)
                            {
                                iRetVal = 1;
                            }
                        }
                    }
                }
            }
            catch (Exception oEx)
            {
                sErr = oEx.Message;
            }

            finally
            {
                ds = null;
                sMTrackMsg = null;
                sMTrackErr = null;
                sCompletionMssg = null;
                oBom = null;
                oDsBOM = null;
                dsBomDtl = null;
                dtVald = null;
                sBomMssg = null;
            }

            return iRetVal;
        }
        #endregion
        #endregion



    }
    # endregion
}
