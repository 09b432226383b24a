/*
 * Validates bill-of-materials changes before they are saved or moved to a new state.
 * ValidateRedLineForAdd checks a proposed redline item against live redline and BOM detail rows
 * through CAccessGateway counts, and returns 1 or -1 with a message in sErr. ValidateHdr picks a
 * rule set from the BOM action it is given. Those rules combine status gates on iStatus, flags
 * loaded by GetControlSetting, and DataTable.Select filters over the first table of the caller's
 * BOM detail DataSet. Gate failures return at once with a message in rsErr, while row-level
 * problems go to DefineErrors with oDtReason and set a flag, so several reasons can build up
 * before the method returns Error.
 */
#region "Imports"
using System;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using Shared;
using static Shared.Enumerators;
using System.Reflection;
#endregion

namespace WBizLogics
{
    public partial class CBom
    {
        /// <summary>
        /// Runs up to five count queries in a fixed order and stops at the first conflict, so the
        /// message in sErr names only the first rule broken. Two of them read the redline detail
        /// table for this BOM and change request, and two read the BOM detail table for this BOM; a
        /// fifth redline count runs only as part of the last rule. Returns 1 when no rule is
        /// broken. Returns -1 when a rule is broken or a gateway call reports Error. Every failure
        /// is raised as an exception and turned into sErr by the catch at the end.
        /// </summary>
        public int ValidateRedLineForAdd(int iBOMid, int iCRid, int iItemNo, string sSubItemNo, int iItemIndicatr, int iBOMRedlineItemID, ref string sErr)
        {
            // Starts at -1 so that any path that does not reach the final assignment reports
            // failure.
            int iRet = -1;
            int iCount = 0;
            string sFilter = string.Empty;

            try
            {
                // Counts live redline rows with the same item number, sub item number and
                // indicator in this BOM and change request. BOM_REDLINE_ID <> iBOMRedlineItemID
                // leaves out the row with that id, so a row that is checked again is not counted
                // as its own duplicate. A null sub item number is treated as empty, each
                // apostrophe is doubled to keep the literal intact, and the N prefix makes it a
                // Unicode literal.
                sFilter = "BOM_ID =" + iBOMid + " AND CR_ID=" + iCRid + " AND ITEM_NO =" + iItemNo + " AND SUB_ITEM_NO =N'" + (sSubItemNo ?? string.Empty).Replace("'", "''") + "' AND ITEM_INDICATOR = " + iItemIndicatr + " AND BOM_REDLINE_ID <>" + iBOMRedlineItemID + " AND IS_DELETED=0 ";
                // A gateway Error is rethrown with the gateway's own text, and the catch copies
                // that text back into sErr unchanged.
                if (CAccessGateway.GetCount(CConstants.REDLINE_BOM_DTL, sFilter, ref iCount, ref sErr) == CEnum.ReturnCodes.Error)
                {
                    throw new Exception(sErr);
                }
                // Any match at all blocks the add; the count is used only as zero or not zero.
                if (iCount != 0)
                {
                    throw new Exception("Item Number,sub item number and item indicator combination exists.");
                }
                // Second rule: a row already added in this change request (ITEM_MODE equal to the
                // Add mode) with the same item number but a different indicator blocks the add.
                // The sub item number plays no part in this rule.
                sFilter = "BOM_ID =" + iBOMid + " AND CR_ID=" + iCRid + " AND ITEM_MODE=" + (int)(CRedlineBOMDtl.ModeOfCall.Add) + " AND ITEM_NO =" + iItemNo + " AND ITEM_INDICATOR <> " + iItemIndicatr + " AND BOM_REDLINE_ID <>" + iBOMRedlineItemID + " AND IS_DELETED=0 ";
                if (CAccessGateway.GetCount(CConstants.REDLINE_BOM_DTL, sFilter, ref iCount, ref sErr) == CEnum.ReturnCodes.Error)
                {
                    throw new Exception(sErr);
                }
                if (iCount != 0)
                {
                    throw new Exception("Item number already exists.");
                }
                // Third rule: reads the BOM detail table with no CR_ID and no indicator term. Any
                // live detail row in this BOM with the same item number and sub item number blocks
                // the add, whichever change request is in progress.
                sFilter = "BOM_ID =" + iBOMid + " AND ITEM_NO =" + iItemNo + " AND  IS_DELETED =0 AND SUB_ITEM_NO =N'" + (sSubItemNo ?? string.Empty).Replace("'", "''") + "'";

                if (CAccessGateway.GetCount(CConstants.BOM_DTL, sFilter, ref iCount, ref sErr) == CEnum.ReturnCodes.Error)
                {
                    throw new Exception(sErr);
                }
                if (iCount != 0)
                {
                    throw new Exception("Item number and sub item number combination exists.");
                }
                // Fourth rule: looks for live BOM detail rows with the same item number but a
                // different indicator. Such a row does not fail the add at once; the block below
                // decides.
                sFilter = "BOM_ID =" + iBOMid + "AND ITEM_NO =" + iItemNo + " AND  IS_DELETED =0 AND ITEM_INDICATOR <> " + iItemIndicatr;

                if (CAccessGateway.GetCount(CConstants.BOM_DTL, sFilter, ref iCount, ref sErr) == CEnum.ReturnCodes.Error)
                {
                    throw new Exception(sErr);
                }
                if (iCount != 0)
                {
                    // Cleared before the next count so the outcome depends only on the redline
                    // query below.
                    iCount = 0;
                    // Counts redline rows in this change request with ITEM_MODE=3 for the same
                    // item number and a different indicator. If there are none, the clash found in
                    // the BOM detail table stands and the add is refused.
                    sFilter = "BOM_ID =" + iBOMid + " AND CR_ID=" + iCRid + " AND ITEM_MODE=3 AND IS_DELETED =0  AND ITEM_NO =" + iItemNo + " AND ITEM_INDICATOR <> " + iItemIndicatr;
                    if (CAccessGateway.GetCount(CConstants.REDLINE_BOM_DTL, sFilter, ref iCount, ref sErr) == CEnum.ReturnCodes.Error)
                    {
                        throw new Exception(sErr);
                    }
                    if (iCount == 0)
                    {
                        throw new Exception("Item number already exists.");
                    }
                    else if (iCount > 0)
                    {
                        // Reached only when such redline rows exist. The add then passes unless
                        // the indicator stored in the BOM detail table, read below, rules it out.
                        string sItemIndicator = string.Empty;
                        int iRes = 0;

                        // Same BOM and item number as the fourth rule, but without the indicator
                        // term, so it can match the detail row whose indicator is compared below.
                        sFilter = "BOM_ID =" + iBOMid + "AND ITEM_NO =" + iItemNo + " AND  IS_DELETED =0 ";

                        if (CAccessGateway.GetFieldValue("ITEM_INDICATOR", CConstants.BOM_DTL, sFilter, ref sItemIndicator, ref sErr) == CEnum.ReturnCodes.Error)
                        {
                            throw new Exception(sErr);
                        }
                        // An empty or non-numeric ITEM_INDICATOR skips the check, and the add
                        // passes.
                        if (sItemIndicator.Length > 0)
                        {
                            if (int.TryParse(sItemIndicator, out iRes))
                            {
                                // Only a stored indicator of 1 can block here. Example: the
                                // request carries indicator 2, the detail row holds 1, and the
                                // ITEM_MODE=3 rows exist, so iRes is 1 and 2 != 1, and the add is
                                // refused. With indicator 1 requested against a stored 2, iRes is
                                // 2 and the add passes.
                                if (iRes == 1 && iItemIndicatr != 1)
                                {
                                    throw new Exception("Item number already exists.");
                                }
                            }
                        }
                    }
                }
                // Reached only when none of the rules above threw.
                iRet = 1;
            }
            catch (Exception ex)
            {
                // Both gateway failures and broken rules end here; sErr carries the message and
                // the caller sees -1.
                sErr = ex.Message;
                iRet = -1;
            }
            return iRet;
        }
        /// <summary>
        /// Returns Success only when the chosen action's checks all pass. Gate failures, such as a
        /// wrong iStatus, missing settings or an empty detail DataSet, return Error at once with an
        /// rsErr message from WMsg.MsgManager. Row-level failures are handed to DefineErrors with
        /// oDtReason and set iError, and checking goes on so more reasons can be added. An action
        /// with no case here falls through and returns Error with rsErr left as it was. Exceptions,
        /// including a bad number in a column passed to Convert.ToInt32 or int.Parse, are caught
        /// and their text placed in rsErr.
        /// </summary>
        public CEnum.ReturnCodes ValidateHdr(CEnum.BOMCategory eBOMCategory, int iBOMId, int iStatus, Shared.Enumerators.BOM_Actions oActions, DataSet oDsBOMDtl, ref DataTable oDtReason, ref string rsErr)
        {
            // ret receives the gateway result on the CAccessGateway path. eError is the value
            // actually returned, and it becomes Success only through the iError test at the end of
            // a case.
            CEnum.ReturnCodes ret = CEnum.ReturnCodes.Error;
            // iRet is not declared in this method. This line resets a member that the
            // oTools.GetData calls below also write.
            iRet = 0;
            // A one-element batch that each substitute and document lookup overwrites before its
            // query runs.
            string[] sSQL = new string[1];
            CEnum.ReturnCodes eError = CEnum.ReturnCodes.Error;
            DataSet _dsControlSetting = new DataSet();
            DataSet _dsData = new DataSet();
            DataRow[] _dr = null;
            // Set to 1 by any row-level failure. A case reports Success only if this is still 0
            // when it reaches its final test.
            int iError = 0;
            try
            {
                switch (oActions)
                {
                    // Both actions share one rule set. Its child part and assembly-driven checks
                    // only look at rows with LEVEL=1.
                    case Shared.Enumerators.BOM_Actions.Complete:
                    case Shared.Enumerators.BOM_Actions.CompleteAndRelease:

                        //To Check whether these feature is allowed by admin or not 
                        if (GetControlSetting(ref _dsControlSetting, ref rsErr) == CEnum.ReturnCodes.Error)
                        {
                            // The message for id M_5965 is prefixed to whatever GetControlSetting
                            // left in rsErr.
                            rsErr = WMsg.MsgManager.GetMessage(CMsgIds.M_5965) + rsErr;
                            return eError;
                        }
                        // Every flag below is read from the first row of the first settings table,
                        // so a settings result with no rows is treated as a failure.
                        if (_dsControlSetting == null || _dsControlSetting.Tables.Count == 0 || _dsControlSetting.Tables[0].Rows.Count == 0)
                        {
                            rsErr = WMsg.MsgManager.GetMessage(CMsgIds.M_5965);
                            return eError;
                        }
                        // All later checks filter the first table of oDsBOMDtl, so an empty detail
                        // set stops here with M_5957.
                        if (oDsBOMDtl == null || oDsBOMDtl.Tables.Count == 0 || oDsBOMDtl.Tables[0].Rows.Count == 0)
                        {
                            rsErr = WMsg.MsgManager.GetMessage(CMsgIds.M_5957);
                            return eError;
                        }
                        if (eBOMCategory == CEnum.BOMCategory.Material)
                        {
                            // Only the first configurable row's CHILD_PART_ID is passed to
                            // IsMatConfigurPart. If that part is not mapped, every configurable
                            // row is reported. The check does not return, so the other checks
                            // still run.
                            _dr = oDsBOMDtl.Tables[0].Select("IS_CONFIGURABLE = 1");
                            if (_dr.Length != 0)
                            {
                                bool _bIsMatConfigur = false;
                                IsMatConfigurPart(int.Parse(_dr[0]["CHILD_PART_ID"].ToString()), ref _bIsMatConfigur);
                                if (!_bIsMatConfigur)
                                {
                                    DefineErrors(ref oDtReason, _dr, "Failed to Validate/Complete BOM", "Item not Mapped.");
                                    iError = 1;
                                }
                            }
                        }
                        //Check for the parent's production status. If its not released, then throw error
                        if (Convert.ToInt32(_dsControlSetting.Tables[0].Rows[0][CConstants.COMP_BOM_PARENT_PART_NOT_REL].ToString()) == 0)
                        {
                            // The row whose CHILD_BOM_ID equals this BOM's id is treated as the
                            // parent entry, and only the first such row is examined. The check
                            // runs when COMP_BOM_PARENT_PART_NOT_REL is 0.
                            _dr = oDsBOMDtl.Tables[0].Select("CHILD_BOM_ID=" + iBOMId);
                            if (_dr.Length != 0)
                            {
                                // An assembly-driven parent passes when its status is Released or
                                // Approved, and fails with M_6620 otherwise. Any other parent must
                                // be Released, or the check fails with M_6621. Both failures
                                // return at once.
                                if (_dr[0]["IS_ASSEMBLY_DRIVEN"].ToString() == "1")
                                {
                                    if (Convert.ToInt32(_dr[0]["PART_STATUS"].ToString()) != Convert.ToInt32(Part_Status.Released))
                                    {
                                        if (Convert.ToInt32(_dr[0]["PART_STATUS"].ToString()) != Convert.ToInt32(Part_Status.Approved))
                                        {
                                            rsErr = WMsg.MsgManager.GetMessage(CMsgIds.M_6620);
                                            return eError;
                                        }
                                    }
                                }
                                else
                                {
                                    if (Convert.ToInt32(_dr[0]["PART_STATUS"].ToString()) != Convert.ToInt32(Part_Status.Released))
                                    {
                                        rsErr = WMsg.MsgManager.GetMessage(CMsgIds.M_6621);
                                        return eError;
                                    }
                                }
                            }
                        }

                        //Check whether all the child Parts production status are released if not throw error
                        if (Convert.ToInt32(_dsControlSetting.Tables[0].Rows[0][CConstants.COMP_BOM_CHILD_PART_REL].ToString()) == 1)
                        {
                            // Runs only when COMP_BOM_CHILD_PART_REL is 1. It picks first-level,
                            // non-fastener, non-assembly-driven rows whose part is not Released,
                            // and ISNULL makes a missing IS_ASSEMBLY_DRIVEN count as 0.
                            _dr = oDsBOMDtl.Tables[0].Select("BOM_ID IS NOT NULL AND PART_STATUS <>" + Convert.ToInt32(Part_Status.Released) + " AND LEVEL =1 AND ITEM_CAT_ID <>" + Convert.ToInt32(ItemCategories.Fasteners) + " AND ISNULL(IS_ASSEMBLY_DRIVEN,0)<>1 ");

                            if (_dr.Length != 0)
                            {
                                foreach (DataRow droRevised in _dr)
                                {
                                    // An outdated production part can still pass if one of its
                                    // substitutes is Released. Any other unreleased status is
                                    // reported directly in the else branch.
                                    if (Convert.ToInt32(droRevised[CConstants.PART_STATUS].ToString()) == Convert.ToInt32(Part_Status.Outdated_Prod))
                                    {
                                        // Cleared so that rows left over from an earlier
                                        // substitute lookup cannot make this part look covered.
                                        _dsData.Clear();
                                        sSQL[0] = " *, SELECT SP.SUB_PART_ID from SUBSTITUTE_PARTS SP "
                                                    + " INNER JOIN BOM_DTL BD ON BD.ITEM_ID = SP.ITEM_ID "
                                                    + " INNER JOIN PART_MASTER PM ON  PM.PART_ID =SP.SUB_PART_ID "
                                                    + " AND PM.PART_STATUS= " + Convert.ToInt32(Part_Status.Released)
                                                    + " WHERE BD.CHILD_PART_ID = " + CAccessGateway.CompileSQL(droRevised[CConstants.CHILD_PART_ID].ToString());
                                        // The query goes through oTools with its Native handle
                                        // when oTools is set, and through the static
                                        // CAccessGateway otherwise.
                                        if (oTools != null)
                                        {
                                            iRet = oTools.GetData(oTools.Native, sSQL, ref _dsData, ref sErr);
                                        }
                                        else
                                        {
                                            ret = CAccessGateway.GetData(sSQL, ref _dsData, ref sErr);
                                        }
                                        // Only whether _dsData holds a row decides this. The
                                        // return code saved in iRet or ret is not consulted, so an
                                        // empty result counts as no released substitute.
                                        if (_dsData == null || _dsData.Tables.Count == 0 || _dsData.Tables[0].Rows.Count == 0)
                                        {
                                            // Selects the matching detail rows by both
                                            // CHILD_PART_ID and PART_NO, so every occurrence of
                                            // that part at any level gets the reason, not only the
                                            // first-level row being examined.
                                            DataRow[] dro = oDsBOMDtl.Tables[0].Select("BOM_ID IS NOT NULL AND PART_STATUS <>" + Convert.ToInt32(Part_Status.Released) + " AND ITEM_CAT_ID <>" + Convert.ToInt32(ItemCategories.Fasteners) + "AND CHILD_PART_ID = " + CAccessGateway.CompileSQL(droRevised[CConstants.CHILD_PART_ID].ToString()) + "AND PART_NO = '" + CAccessGateway.CompileSQL(droRevised[CConstants.PART_NO].ToString()) + "'");

                                            if (dro.Length != 0)
                                            {
                                                DefineErrors(ref oDtReason, dro, "Failed to Validate/Complete BOM", "Child Part or any of it's substitute not yet released.");
                                                iError = 1;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // DefineErrors takes an array, so the single row is
                                        // wrapped in one.
                                        DataRow[] dro = { droRevised };
                                        DefineErrors(ref oDtReason, dro, "Failed to Validate/Complete BOM", "Child Part not yet released.");
                                        iError = 1;
                                    }
                                }
                            }
                        }
                        _dr = null;

                        //Check whether all the ad driven child Parts production status are released if not throw error
                        _dr = oDsBOMDtl.Tables[0].Select("BOM_ID IS NOT NULL AND PART_STATUS <>" + Convert.ToInt32(Part_Status.Released) + " AND LEVEL =1 AND ITEM_CAT_ID <>" + Convert.ToInt32(ItemCategories.Fasteners) + " AND ISNULL(IS_ASSEMBLY_DRIVEN,0)=1 ");

                        // This assembly-driven check is not behind any control-setting flag, so it
                        // runs for every Complete or CompleteAndRelease request. It covers
                        // first-level, non-fastener rows with IS_ASSEMBLY_DRIVEN equal to 1 whose
                        // part is not Released.
                        if (_dr.Length != 0)
                        {
                            foreach (DataRow dro in _dr)
                            {
                                // Outdated assembly-driven parts get the same substitute test as
                                // ordinary child parts, but the fallback select here matches on
                                // CHILD_PART_ID alone.
                                if (Convert.ToInt32(dro[CConstants.PART_STATUS].ToString()) == Convert.ToInt32(Part_Status.Outdated_Prod))
                                {
                                    _dsData.Clear();
                                    sSQL[0] = " *, SELECT SP.SUB_PART_ID from SUBSTITUTE_PARTS SP "
                                                + " INNER JOIN BOM_DTL BD ON BD.ITEM_ID = SP.ITEM_ID "
                                                + " INNER JOIN PART_MASTER PM ON  PM.PART_ID =SP.SUB_PART_ID "
                                                + " AND PM.PART_STATUS= " + Convert.ToInt32(Part_Status.Released)
                                                + " WHERE BD.CHILD_PART_ID = " + CAccessGateway.CompileSQL(dro[CConstants.CHILD_PART_ID].ToString());
                                    if (oTools != null)
                                    {
                                        iRet = oTools.GetData(oTools.Native, sSQL, ref _dsData, ref sErr);
                                    }
                                    else
                                    {
                                        ret = CAccessGateway.GetData(sSQL, ref _dsData, ref sErr);
                                    }
                                    if (_dsData == null || _dsData.Tables.Count == 0 || _dsData.Tables[0].Rows.Count == 0)
                                    {
                                        DataRow[] dro1 = oDsBOMDtl.Tables[0].Select("BOM_ID IS NOT NULL AND PART_STATUS <>" + Convert.ToInt32(Part_Status.Released) + " AND ITEM_CAT_ID <>" + Convert.ToInt32(ItemCategories.Fasteners) + "AND CHILD_PART_ID = " + CAccessGateway.CompileSQL(dro[CConstants.CHILD_PART_ID].ToString()));

                                        if (dro1.Length != 0)
                                        {
                                            DefineErrors(ref oDtReason, dro1, "Failed to Validate/Complete BOM", "Child Part or any of it's substitute not yet released.");
                                            iError = 1;
                                        }
                                    }
                                }
                                else if (dro[CConstants.IS_ASSEMBLY_DRIVEN].ToString() != string.Empty && Convert.ToInt32(dro[CConstants.IS_ASSEMBLY_DRIVEN].ToString()) == 1)
                                {
                                    // When approval is required, only Approved passes. The
                                    // design-document test below runs as well, so one row can
                                    // collect both reasons.
                                    if (Convert.ToInt32(dro[CConstants.IS_APPROVAL_REQD].ToString()) == 1
                                      && Convert.ToInt32(dro[CConstants.PART_STATUS].ToString()) != (int)Part_Status.Approved)
                                    {
                                        DataRow[] drow = { dro };
                                        DefineErrors(ref oDtReason, drow, "Failed to Validate/Complete BOM", "Assembly driven child Part not yet approved.");
                                        iError = 1;
                                    }
                                    // A design-driven part with HAS_DOC equal to 0 is reported
                                    // without any query. The document status is only looked up
                                    // when HAS_DOC is not 0.
                                    if (Convert.ToInt32(dro[CConstants.IS_DESIGN_DRIVEN].ToString()) == 1 && Convert.ToInt32(dro[CConstants.HAS_DOC].ToString()) == 0)
                                    {
                                        DataRow[] drow = { dro };

                                        DefineErrors(ref oDtReason, drow, "Failed to Validate/Complete BOM", "Assembly driven child Part has no document linked.");
                                        iError = 1;
                                    }
                                    else if (Convert.ToInt32(dro[CConstants.IS_DESIGN_DRIVEN].ToString()) == 1)
                                    {
                                        // Reads DOC_STATUS for documents linked to the child part
                                        // with the Part link type.
                                        sSQL[0] = " *, SELECT " + CConstants.DOC_INFO + "." + CConstants.DOC_STATUS + " FROM " + CConstants.PART_DOCUMENTS + " INNER JOIN " + CConstants.DOC_INFO + " ON " + " " + CConstants.DOC_INFO + "." + CConstants.IDOC_ID + " = " + CConstants.PART_DOCUMENTS + "." + CConstants.IDOC_ID + " WHERE " + CConstants.LINK_TYPE + " = " + (int)DocLink_Ref.Part + " AND " + " " + CConstants.PART_DOCUMENTS + "." + CConstants.PART_ID + " = " + CAccessGateway.CompileSQL(dro[CConstants.CHILD_PART_ID].ToString());
                                        if (oTools != null)
                                        {
                                            iRet = oTools.GetData(oTools.Native, sSQL, ref _dsData, ref sErr);
                                            // Unlike the substitute lookup, this branch uses the
                                            // result only when the call succeeded (iRet == 1) and
                                            // returned a row. It tests only the first row's
                                            // status, so a failed or empty lookup reports nothing.
                                            if ((iRet == 1 && _dsData != null && _dsData.Tables.Count > 0 && _dsData.Tables[0].Rows.Count > 0))
                                            {
                                                if (Convert.ToInt32(_dsData.Tables[0].Rows[0][CConstants.DOC_STATUS].ToString()) != (int)DocumentStatus.Released)
                                                {
                                                    DataRow[] drow = { dro };
                                                    DefineErrors(ref oDtReason, drow, "Failed to Validate/Complete BOM", "Assembly driven child Parts document not yet released.");
                                                    iError = 1;
                                                }
                                            }

                                        }
                                        else
                                        {
                                            ret = CAccessGateway.GetData(sSQL, ref _dsData, ref sErr);
                                            // Same rule on the gateway path: the result is used
                                            // only on Success with at least one row.
                                            if (ret == CEnum.ReturnCodes.Success && _dsData != null && _dsData.Tables.Count > 0 && _dsData.Tables[0].Rows.Count > 0)
                                            {
                                                if (Convert.ToInt32(_dsData.Tables[0].Rows[0][CConstants.DOC_STATUS].ToString()) != (int)DocumentStatus.Released)
                                                {
                                                    DataRow[] drow = { dro };
                                                    DefineErrors(ref oDtReason, drow, "Failed to Validate/Complete BOM", "Assembly driven child Parts document not yet released.");
                                                    iError = 1;
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Rows that pass the select but not the IS_ASSEMBLY_DRIVEN
                                    // test just above are reported as plain unreleased child
                                    // parts.
                                    DataRow[] dro1 = { dro };
                                    DefineErrors(ref oDtReason, dro1, "Failed to Validate/Complete BOM", "Child Part not yet released.");
                                    iError = 1;
                                }
                            }
                        }
                        //Check whether the child of the assy are there in child BOM's production status are completed if not throw error
                        if (Convert.ToInt32(_dsControlSetting.Tables[0].Rows[0][CConstants.COMP_BOM_CHILD_BOM_REL].ToString()) == 1)
                        {
                            // Runs when COMP_BOM_CHILD_BOM_REL is 1. It reports first-level rows
                            // that point to a child BOM whose status is below Complete, so it
                            // relies on the numeric order of Prod_BOM_Status.
                            _dr = oDsBOMDtl.Tables[0].Select("BOM_ID IS NOT NULL AND CHILD_BOM_ID IS NOT NULL AND LEVEL=1 AND " + CConstants.BOM_STATUS + "<" + Convert.ToInt32(Prod_BOM_Status.Complete));
                            if (_dr.Length != 0)
                            {
                                DefineErrors(ref oDtReason, _dr, "Failed to Validate/Complete BOM", "Child BOM not yet Completed.");
                                iError = 1;
                            }
                        }
                        // Success only if no row-level check above set iError. Reasons already
                        // passed to DefineErrors remain either way.
                        if (iError == 0)
                        {
                            eError = CEnum.ReturnCodes.Success;
                        }
                        break;
                    // Mirrors Complete with three differences. The parent gate accepts only
                    // Released, with no Approved exception for assembly-driven parents. The child
                    // part selects have no LEVEL=1 term, so deeper rows are checked too. There is
                    // no child BOM completion check.
                    case Shared.Enumerators.BOM_Actions.Validate:
                        //To Check whether these feature is allowed by admin or not 
                        if (GetControlSetting(ref _dsControlSetting, ref rsErr) == CEnum.ReturnCodes.Error)
                        {
                            rsErr = WMsg.MsgManager.GetMessage(CMsgIds.M_5965) + rsErr;
                            return eError;
                        }
                        if (_dsControlSetting == null || _dsControlSetting.Tables.Count == 0 || _dsControlSetting.Tables[0].Rows.Count == 0)
                        {
                            rsErr = WMsg.MsgManager.GetMessage(CMsgIds.M_5965);
                            return eError;
                        }
                        if (oDsBOMDtl == null || oDsBOMDtl.Tables.Count == 0 || oDsBOMDtl.Tables[0].Rows.Count == 0)
                        {
                            rsErr = WMsg.MsgManager.GetMessage(CMsgIds.M_5957);
                            return eError;
                        }

                        if (eBOMCategory == CEnum.BOMCategory.Material)
                        {
                            _dr = oDsBOMDtl.Tables[0].Select("IS_CONFIGURABLE = 1");
                            if (_dr.Length != 0)
                            {
                                bool _bIsMatConfigur = false;
                                IsMatConfigurPart(int.Parse(_dr[0]["CHILD_PART_ID"].ToString()), ref _bIsMatConfigur);
                                if (!_bIsMatConfigur)
                                {
                                    DefineErrors(ref oDtReason, _dr, "Failed to Validate/Complete BOM", "Item not Mapped.");
                                    iError = 1;
                                }
                            }
                        }
                        //Check for the parent's production status. If its not released, then throw error
                        if (Convert.ToInt32(_dsControlSetting.Tables[0].Rows[0][CConstants.COMP_BOM_PARENT_PART_NOT_REL].ToString()) == 0)
                        {
                            // The first parent row must be Released whether or not it is assembly
                            // driven. Otherwise the case returns M_6621 at once.
                            _dr = oDsBOMDtl.Tables[0].Select("CHILD_BOM_ID=" + iBOMId);
                            if (_dr.Length != 0)
                            {
                                if (Convert.ToInt32(_dr[0]["PART_STATUS"].ToString()) != Convert.ToInt32(Part_Status.Released))
                                {
                                    rsErr = WMsg.MsgManager.GetMessage(CMsgIds.M_6621);
                                    return eError;
                                }
                            }
                        }
                        //Check whether all the child Parts production status are released if not throw error
                        if (Convert.ToInt32(_dsControlSetting.Tables[0].Rows[0][CConstants.COMP_BOM_CHILD_PART_REL].ToString()) == 1)
                        {
                            // Without LEVEL=1, an unreleased non-fastener part at any depth of the
                            // detail set is examined.
                            _dr = oDsBOMDtl.Tables[0].Select("BOM_ID IS NOT NULL AND PART_STATUS <>" + Convert.ToInt32(Part_Status.Released) + " AND ITEM_CAT_ID <>" + Convert.ToInt32(ItemCategories.Fasteners) + " AND ISNULL(IS_ASSEMBLY_DRIVEN,0)<>1 ");

                            if (_dr.Length != 0)
                            {
                                foreach (DataRow dro in _dr)
                                {
                                    if (Convert.ToInt32(dro[CConstants.PART_STATUS].ToString()) == Convert.ToInt32(Part_Status.Outdated_Prod))
                                    {
                                        _dsData.Clear();
                                        sSQL[0] = " *, SELECT SP.SUB_PART_ID from SUBSTITUTE_PARTS SP "
                                                    + " INNER JOIN BOM_DTL BD ON BD.ITEM_ID = SP.ITEM_ID "
                                                    + " INNER JOIN PART_MASTER PM ON  PM.PART_ID =SP.SUB_PART_ID "
                                                    + " AND PM.PART_STATUS= " + Convert.ToInt32(Part_Status.Released)
                                                    + " WHERE BD.CHILD_PART_ID = " + CAccessGateway.CompileSQL(dro[CConstants.CHILD_PART_ID].ToString());
                                        if (oTools != null)
                                        {
                                            iRet = oTools.GetData(oTools.Native, sSQL, ref _dsData, ref sErr);
                                        }
                                        else
                                        {
                                            ret = CAccessGateway.GetData(sSQL, ref _dsData, ref sErr);
                                        }
                                        if (_dsData == null || _dsData.Tables.Count == 0 || _dsData.Tables[0].Rows.Count == 0)
                                        {
                                            // The fallback select matches on CHILD_PART_ID only,
                                            // without PART_NO, unlike the Complete case.
                                            DataRow[] dro1 = oDsBOMDtl.Tables[0].Select("BOM_ID IS NOT NULL AND PART_STATUS <>" + Convert.ToInt32(Part_Status.Released) + " AND ITEM_CAT_ID <>" + Convert.ToInt32(ItemCategories.Fasteners) + "AND CHILD_PART_ID = " + CAccessGateway.CompileSQL(dro[CConstants.CHILD_PART_ID].ToString()));

                                            if (dro1.Length != 0)
                                            {
                                                DefineErrors(ref oDtReason, dro1, "Failed to Validate/Complete BOM", "Child Part or any of it's substitute not yet released.");
                                                iError = 1;
                                            }
                                        }

                                    }
                                    else
                                    {
                                        DataRow[] dro1 = { dro };
                                        DefineErrors(ref oDtReason, dro1, "Failed to Validate/Complete BOM", "Child Part not yet released.");
                                        iError = 1;
                                    }
                                }
                            }
                        }
                        _dr = null;

                        //Check whether all the ad driven child Parts production status are released if not throw error
                        _dr = oDsBOMDtl.Tables[0].Select("BOM_ID IS NOT NULL AND PART_STATUS <>" + Convert.ToInt32(Part_Status.Released) + " AND ITEM_CAT_ID <>" + Convert.ToInt32(ItemCategories.Fasteners) + " AND ISNULL(IS_ASSEMBLY_DRIVEN,0)=1 ");

                        // Like the Complete case, this runs with no control-setting flag, but it
                        // covers assembly-driven rows at every level.
                        if (_dr.Length != 0)
                        {
                            foreach (DataRow dro in _dr)
                            {
                                if (Convert.ToInt32(dro[CConstants.PART_STATUS].ToString()) == Convert.ToInt32(Part_Status.Outdated_Prod))
                                {
                                    _dsData.Clear();
                                    sSQL[0] = " *, SELECT SP.SUB_PART_ID from SUBSTITUTE_PARTS SP "
                                                + " INNER JOIN BOM_DTL BD ON BD.ITEM_ID = SP.ITEM_ID "
                                                + " INNER JOIN PART_MASTER PM ON  PM.PART_ID =SP.SUB_PART_ID "
                                                + " AND PM.PART_STATUS= " + Convert.ToInt32(Part_Status.Released)
                                                + " WHERE BD.CHILD_PART_ID = " + CAccessGateway.CompileSQL(dro[CConstants.CHILD_PART_ID].ToString());
                                    if (oTools != null)
                                    {
                                        iRet = oTools.GetData(oTools.Native, sSQL, ref _dsData, ref sErr);
                                    }
                                    else
                                    {
                                        ret = CAccessGateway.GetData(sSQL, ref _dsData, ref sErr);
                                    }
                                    if (_dsData == null || _dsData.Tables.Count == 0 || _dsData.Tables[0].Rows.Count == 0)
                                    {
                                        DataRow[] dro1 = oDsBOMDtl.Tables[0].Select("BOM_ID IS NOT NULL AND PART_STATUS <>" + Convert.ToInt32(Part_Status.Released) + " AND ITEM_CAT_ID <>" + Convert.ToInt32(ItemCategories.Fasteners) + "AND CHILD_PART_ID = " + CAccessGateway.CompileSQL(dro[CConstants.CHILD_PART_ID].ToString()));

                                        if (dro1.Length != 0)
                                        {
                                            DefineErrors(ref oDtReason, dro1, "Failed to Validate/Complete BOM", "Child Part or any of it's substitute not yet released.");
                                            iError = 1;
                                        }
                                    }

                                }
                                else if (dro[CConstants.IS_ASSEMBLY_DRIVEN].ToString() != string.Empty && Convert.ToInt32(dro[CConstants.IS_ASSEMBLY_DRIVEN].ToString()) == 1)
                                {
                                    if (Convert.ToInt32(dro[CConstants.IS_APPROVAL_REQD].ToString()) == 1 && Convert.ToInt32(dro[CConstants.PART_STATUS].ToString()) != (int)Part_Status.Approved)
                                    {
                                        DataRow[] drow = { dro };
                                        DefineErrors(ref oDtReason, drow, "Failed to Validate/Complete BOM", "Assembly driven child Part not yet approved.");
                                        iError = 1;
                                    }
                                    if (Convert.ToInt32(dro[CConstants.IS_DESIGN_DRIVEN].ToString()) == 1 && Convert.ToInt32(dro[CConstants.HAS_DOC].ToString()) == 0)
                                    {
                                        DataRow[] drow = { dro };
                                        DefineErrors(ref oDtReason, drow, "Failed to Validate/Complete BOM", "Assembly driven child Part has no document linked.");
                                        iError = 1;
                                    }
                                    else if (Convert.ToInt32(dro[CConstants.IS_DESIGN_DRIVEN].ToString()) == 1)
                                    {
                                        sSQL[0] = " *, SELECT " + CConstants.DOC_INFO + "." + CConstants.DOC_STATUS + " FROM " + CConstants.PART_DOCUMENTS + " INNER JOIN " + CConstants.DOC_INFO + " ON " + " " + CConstants.DOC_INFO + "." + CConstants.IDOC_ID + " = " + CConstants.PART_DOCUMENTS + "." + CConstants.IDOC_ID + " WHERE " + CConstants.LINK_TYPE + " = " + (int)DocLink_Ref.Part + " AND " + " " + CConstants.PART_DOCUMENTS + "." + CConstants.PART_ID + " = " + CAccessGateway.CompileSQL(dro[CConstants.CHILD_PART_ID].ToString());
                                        if (oTools != null)
                                        {
                                            iRet = oTools.GetData(oTools.Native, sSQL, ref _dsData, ref sErr);
                                            if ((iRet == 1 && _dsData != null && _dsData.Tables.Count > 0 && _dsData.Tables[0].Rows.Count > 0))
                                            {
                                                if (Convert.ToInt32(_dsData.Tables[0].Rows[0][CConstants.DOC_STATUS].ToString()) != (int)DocumentStatus.Released)
                                                {
                                                    DataRow[] drow = { dro };
                                                    DefineErrors(ref oDtReason, drow, "Failed to Validate/Complete BOM", "Assembly driven child Parts document not yet released.");
                                                    iError = 1;
                                                }
                                            }

                                        }
                                        else
                                        {
                                            ret = CAccessGateway.GetData(sSQL, ref _dsData, ref sErr);
                                            if (ret == CEnum.ReturnCodes.Success && _dsData != null && _dsData.Tables.Count > 0 && _dsData.Tables[0].Rows.Count > 0)
                                            {
                                                if (Convert.ToInt32(_dsData.Tables[0].Rows[0][CConstants.DOC_STATUS].ToString()) != (int)DocumentStatus.Released)
                                                {
                                                    DataRow[] drow = { dro };
                                                    DefineErrors(ref oDtReason, drow, "Failed to Validate/Complete BOM", "Assembly driven child Parts document not yet released.");
                                                    iError = 1;
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    DataRow[] dro1 = { dro };
                                    DefineErrors(ref oDtReason, dro1, "Failed to Validate/Complete BOM", "Child Part not yet released.");
                                    iError = 1;
                                }
                            }

                        }
                        // Validate ends here without checking child BOM status, even when
                        // COMP_BOM_CHILD_BOM_REL is set.
                        if (iError == 0)
                        {
                            eError = CEnum.ReturnCodes.Success;
                        }
                        break;
                    case Shared.Enumerators.BOM_Actions.Configure:
                        // Configure needs only iStatus equal to BOM_Status.Complete. It loads no
                        // settings and does not read oDsBOMDtl.
                        if (iStatus != Convert.ToInt32(Shared.Enumerators.BOM_Status.Complete))
                        {
                            rsErr = WMsg.MsgManager.GetMessage(CMsgIds.M_6588);
                            return eError;
                        }
                        eError = CEnum.ReturnCodes.Success;
                        break;
                    // ReConfigure checks the parent gate and then requires a Released BOM. It runs
                    // no row-level checks, so it never writes to oDtReason.
                    case Shared.Enumerators.BOM_Actions.ReConfigure:
                        //To Check whether these feature is allowed by admin or not 
                        if (GetControlSetting(ref _dsControlSetting, ref rsErr) == CEnum.ReturnCodes.Error)
                        {
                            rsErr = WMsg.MsgManager.GetMessage(CMsgIds.M_5965) + rsErr;
                            return eError;
                        }
                        if (_dsControlSetting == null || _dsControlSetting.Tables.Count == 0 || _dsControlSetting.Tables[0].Rows.Count == 0)
                        {
                            rsErr = WMsg.MsgManager.GetMessage(CMsgIds.M_5965);
                            return eError;
                        }
                        // The same parent rule as Validate: the first row whose CHILD_BOM_ID
                        // matches must be Released, or M_6621 is returned.
                        if (Convert.ToInt32(_dsControlSetting.Tables[0].Rows[0][CConstants.COMP_BOM_PARENT_PART_NOT_REL].ToString()) == 0)
                        {
                            _dr = oDsBOMDtl.Tables[0].Select("CHILD_BOM_ID=" + iBOMId);
                            if (_dr.Length != 0)
                            {
                                if (Convert.ToInt32(_dr[0]["PART_STATUS"].ToString()) != Convert.ToInt32(Part_Status.Released))
                                {
                                    rsErr = WMsg.MsgManager.GetMessage(CMsgIds.M_6621);
                                    return eError;
                                }
                            }
                        }
                        // ReConfigure accepts only a released BOM.
                        if (iStatus != Convert.ToInt32(Shared.Enumerators.BOM_Status.Released))
                        {
                            // Any status other than Released is refused with M_5420.
                            rsErr = WMsg.MsgManager.GetMessage(CMsgIds.M_5420);
                            return eError;
                        }
                        eError = CEnum.ReturnCodes.Success;
                        break;
                    // Release reports a BOM that is already Released or not Complete before it
                    // loads any settings. An empty detail set here gives M_5958 rather than
                    // M_5957.
                    case Shared.Enumerators.BOM_Actions.Release:
                        // Released is tested before the general Complete check so that it gets its
                        // own message.
                        if (iStatus == Convert.ToInt32(Shared.Enumerators.BOM_Status.Released))
                        {
                            rsErr = WMsg.MsgManager.GetMessage(CMsgIds.M_5414);
                            return eError;
                        }
                        if (iStatus != Convert.ToInt32(Shared.Enumerators.BOM_Status.Complete))
                        {
                            rsErr = WMsg.MsgManager.GetMessage(CMsgIds.M_5419);
                            return eError;
                        }
                        // This empty check runs before GetControlSetting, so a missing detail set
                        // is reported even when the settings would also fail to load.
                        if (oDsBOMDtl == null || oDsBOMDtl.Tables.Count == 0 || oDsBOMDtl.Tables[0].Rows.Count == 0)
                        {
                            rsErr = WMsg.MsgManager.GetMessage(CMsgIds.M_5958);
                            return eError;
                        }
                        //To Check whether these feature is allowed by admin or not 
                        if (GetControlSetting(ref _dsControlSetting, ref rsErr) == CEnum.ReturnCodes.Error)
                        {
                            rsErr = WMsg.MsgManager.GetMessage(CMsgIds.M_5965) + rsErr;
                            return eError;
                        }
                        if (_dsControlSetting == null || _dsControlSetting.Tables.Count == 0 || _dsControlSetting.Tables[0].Rows.Count == 0)
                        {
                            rsErr = WMsg.MsgManager.GetMessage(CMsgIds.M_5965);
                            return eError;
                        }
                        // The same single-row configurable-part test as the other actions, but
                        // with the Release heading passed to DefineErrors.
                        if (eBOMCategory == CEnum.BOMCategory.Material)
                        {
                            _dr = oDsBOMDtl.Tables[0].Select("IS_CONFIGURABLE = 1");
                            if (_dr.Length != 0)
                            {
                                bool _bIsMatConfigur = false;
                                IsMatConfigurPart(int.Parse(_dr[0]["CHILD_PART_ID"].ToString()), ref _bIsMatConfigur);
                                if (!_bIsMatConfigur)
                                {
                                    DefineErrors(ref oDtReason, _dr, "Failed to Release BOM", "Item not Mapped.");
                                    iError = 1;
                                }
                            }
                        }
                        // Every row with a child BOM, at any level, must have BOM_STATUS equal to
                        // Prod_BOM_Status.Release. Settings are loaded and checked but no flag
                        // from them changes this rule.
                        _dr = oDsBOMDtl.Tables[0].Select("BOM_ID IS NOT NULL AND CHILD_BOM_ID IS NOT NULL AND " + CConstants.BOM_STATUS + "<>" + Convert.ToInt32(Prod_BOM_Status.Release));
                        if (_dr.Length != 0)
                        {
                            DefineErrors(ref oDtReason, _dr, "Failed to Release BOM", "Child BOM not yet released.");
                            iError = 1;
                        }
                        if (iError == 0)
                        {
                            eError = CEnum.ReturnCodes.Success;
                        }
                        break;
                    // Completed_Released uses the same gates as Release but a looser child BOM
                    // rule.
                    case Shared.Enumerators.BOM_Actions.Completed_Released:
                        if (iStatus == Convert.ToInt32(Shared.Enumerators.BOM_Status.Released))
                        {
                            rsErr = WMsg.MsgManager.GetMessage(CMsgIds.M_5414);
                            return eError;
                        }
                        if (iStatus != Convert.ToInt32(Shared.Enumerators.BOM_Status.Complete))
                        {
                            rsErr = WMsg.MsgManager.GetMessage(CMsgIds.M_5419);
                            return eError;
                        }
                        if (oDsBOMDtl == null || oDsBOMDtl.Tables.Count == 0 || oDsBOMDtl.Tables[0].Rows.Count == 0)
                        {
                            rsErr = WMsg.MsgManager.GetMessage(CMsgIds.M_5958);
                            return eError;
                        }
                        //To Check whether these feature is allowed by admin or not 
                        if (GetControlSetting(ref _dsControlSetting, ref rsErr) == CEnum.ReturnCodes.Error)
                        {
                            rsErr = WMsg.MsgManager.GetMessage(CMsgIds.M_5965) + rsErr;
                            return eError;
                        }
                        if (_dsControlSetting == null || _dsControlSetting.Tables.Count == 0 || _dsControlSetting.Tables[0].Rows.Count == 0)
                        {
                            rsErr = WMsg.MsgManager.GetMessage(CMsgIds.M_5965);
                            return eError;
                        }
                        if (eBOMCategory == CEnum.BOMCategory.Material)
                        {
                            _dr = oDsBOMDtl.Tables[0].Select("IS_CONFIGURABLE = 1");
                            if (_dr.Length != 0)
                            {
                                bool _bIsMatConfigur = false;
                                IsMatConfigurPart(int.Parse(_dr[0]["CHILD_PART_ID"].ToString()), ref _bIsMatConfigur);
                                if (!_bIsMatConfigur)
                                {
                                    DefineErrors(ref oDtReason, _dr, "Failed to Release BOM", "Item not Mapped.");
                                    iError = 1;
                                }
                            }
                        }
                        // Only child BOMs whose status is exactly Prod_BOM_Status.Config are
                        // reported. Children in any other state pass, whether or not they are
                        // released.
                        _dr = oDsBOMDtl.Tables[0].Select("BOM_ID IS NOT NULL AND CHILD_BOM_ID IS NOT NULL AND " + CConstants.BOM_STATUS + "=" + Convert.ToInt32(Prod_BOM_Status.Config));
                        if (_dr.Length != 0)
                        {
                            DefineErrors(ref oDtReason, _dr, "Failed to Release BOM", "Child BOM not yet completed.");
                            iError = 1;
                        }
                        if (iError == 0)
                        {
                            eError = CEnum.ReturnCodes.Success;
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // eError keeps its Error value, so any exception is reported as Error with the
                // exception text replacing rsErr.
                rsErr = ex.Message;
            }
            finally
            {
                _dsControlSetting = null;
            }
            // Gate failures return earlier through return statements inside the switch. Control
            // reaches this line after a case finishes its checks, for an action with no case, or
            // after an exception.
            return eError;
        }
    }
}
