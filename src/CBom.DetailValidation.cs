/*
 * Checks one bill-of-materials line item before it is added or edited, returning Success only when
 * every rule passes and otherwise Error with a user message in ValidateMsg. ValidateDtl checks the
 * item against rows in BOM_DTL, and RedlineValidateDtl does the same for a redline item,
 * consulting REDLINE_BOM_DTL and ValidateRedLineForAdd. Both read only the first row of table 0 in
 * oDsItemInfo. Each runs the same sequence: required fields, quantity and circuit-reference rules,
 * category rules, a parent/child clash, control settings, then action-specific duplicate counts.
 * sErr, iCount and sFilterQuery are class members rather than locals, so each check resets them
 * before use.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Shared;

namespace WBizLogics
{
    public partial class CBom
    {
        /// <summary>
        /// Returns at the first failed rule, so ValidateMsg holds one message only; rIsValid is
        /// only ever set to true, so on failure it keeps the caller's value. When oDsItemInfo has
        /// no row, every item check is skipped and the method returns Success. oDsCircuitRef is
        /// filled or cleared here and handed back to the caller by ref.
        /// </summary>
        public CEnum.ReturnCodes ValidateDtl(bool bImportedItem, int iParentPartID, CEnum.Action eAction, CEnum.BOMCategory eBOMCategory, DataSet oDsPartDetails, int iIsBOMUnderRevision, CEnum.BOM_Status eBOMstatus, ref DataSet oDsItemInfo, ref DataSet oDsCircuitRef, ref bool rIsValid, ref String ValidateMsg)
        {
            // Read from the item row before any field check; CreateCircuitRefList takes these two
            // ids to build the circuit reference list.
            int iItemId = 0;
            int iBomId = 0;
            String[] sMetaTables = null;

            sMetaTables = new String[1];
            // Receives the control settings row from GetControlSetting; the duplicate and
            // deleted-item rules read its columns.
            DataSet ds = new DataSet();


            // Starts as Error so every early return and the catch report failure; it changes only
            // once all checks have passed.
            CEnum.ReturnCodes eRet = CEnum.ReturnCodes.Error;

            try
            {
                CEnum.ReturnCodes eRetCode = CEnum.ReturnCodes.Error;

                // Part details must hold at least one row, because the shape rule later reads
                // FORMULA from Rows[0] without checking again.
                if (oDsPartDetails == null || oDsPartDetails.Tables.Count == 0 || oDsPartDetails.Tables[0].Rows.Count == 0)
                {
                    ValidateMsg = "Please Fill the mandatory details to perform the actions.";
                    return eRet;
                }

                // All checks below read Rows[0] of this table; any further rows are ignored.
                if (oDsItemInfo != null && oDsItemInfo.Tables.Count > 0 && oDsItemInfo.Tables[0].Rows.Count > 0)
                {
                    // Both values are converted before any field is checked, so a non-numeric
                    // ITEM_ID or BOM_ID raises a FormatException that the catch turns into
                    // ValidateMsg, not a field message.
                    iItemId = Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["ITEM_ID"].ToString());
                    iBomId = Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["BOM_ID"].ToString());

                    // Indicator must be zero or more, and item number one or more. An empty string
                    // is tested first because Convert.ToInt32 on "" throws.
                    if (oDsItemInfo.Tables[0].Rows[0]["ITEM_INDICATOR"].ToString() == "" || Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["ITEM_INDICATOR"].ToString()) < 0)
                    {
                        ValidateMsg = "Please specify the Item Indicator.";
                        return eRet;
                    }
                    if (oDsItemInfo.Tables[0].Rows[0]["ITEM_NO"].ToString() == "" || Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["ITEM_NO"].ToString()) < 1)
                    {
                        ValidateMsg = "Please specify an Item Number.";
                        return eRet;
                    }
                    // Sub item number is only required to be non-empty; it is never parsed, so any
                    // text passes.
                    if (oDsItemInfo.Tables[0].Rows[0]["SUB_ITEM_NO"].ToString() == "")
                    {
                        ValidateMsg = "Please specify the Sub Item Number.";
                        return eRet;
                    }
                    if (oDsItemInfo.Tables[0].Rows[0]["ITEM_CAT_ID"].ToString() == "" || Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["ITEM_CAT_ID"].ToString()) < 0)
                    {
                        ValidateMsg = "Please specify the Item Category.";
                        return eRet;
                    }
                    // BOM_ID was already converted above; this repeats the test with a lower bound
                    // of 1, so 0 or a negative value stops here.
                    if (oDsItemInfo.Tables[0].Rows[0]["BOM_ID"].ToString() == "" || Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["BOM_ID"].ToString()) < 1)
                    {
                        ValidateMsg = "Failed to get BOM Id.";
                        return eRet;
                    }
                    // CHILD_PART_ID of 1 or more is relied on later, both by the parent/child
                    // comparison and by the part-duplicate filter that concatenates it unparsed.
                    if (oDsItemInfo.Tables[0].Rows[0]["CHILD_PART_ID"].ToString() == "" || Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["CHILD_PART_ID"].ToString()) < 1)
                    {
                        ValidateMsg = "Please select a valid Part Number";
                        return eRet;
                    }
                    // Quantity rules apply only when QTY_AS_REQD is present and equals 0; an empty
                    // QTY_AS_REQD skips this whole block.
                    if (oDsItemInfo.Tables[0].Rows[0]["QTY_AS_REQD"].ToString() != "" && Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["QTY_AS_REQD"].ToString()) == 0)
                    {
                        // Only item categories 0 and 3 take the circuit-reference and quantity
                        // rules below; other categories fall through to the category-specific
                        // checks.
                        if (oDsItemInfo.Tables[0].Rows[0]["ITEM_CAT_ID"].ToString() != "" && (Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["ITEM_CAT_ID"].ToString()) == 0 || Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["ITEM_CAT_ID"].ToString()) == 3))
                        {
                            //If user is not importing
                            if (!bImportedItem)
                            {
                                // A non-empty circuit reference is expanded into a list, and that
                                // list's row count must match the quantity.
                                if (oDsItemInfo.Tables[0].Rows[0]["CIRCUIT_REF"].ToString() != "")
                                {
                                    //If user is not importing
                                    if (!bImportedItem)
                                    {
                                        // Cleared so any text left by an earlier call cannot
                                        // appear as the error message.
                                        sErr = string.Empty;

                                        // CreateCircuitRefList parses the CIRCUIT_REF text into
                                        // rows of oDsCircuitRef; its sErr becomes the user message
                                        // on failure.
                                        if (CreateCircuitRefList(iBomId, iItemId, oDsItemInfo.Tables[0].Rows[0]["CIRCUIT_REF"].ToString(), ref oDsCircuitRef, ref sErr) == CEnum.ReturnCodes.Error)
                                        {
                                            ValidateMsg = sErr;
                                            return eRet;
                                        }
                                        // Even a successful parse must yield at least one row,
                                        // since the count check below compares against Rows.Count.
                                        if (oDsCircuitRef == null || oDsCircuitRef.Tables.Count == 0 || oDsCircuitRef.Tables[0].Rows.Count == 0)
                                        {
                                            ValidateMsg = "Failed to read Circuit Reference.";
                                            return eRet;
                                        }

                                        // Items flagged non-mounted (IS_NON_MOUNTED not empty and
                                        // not 0) skip the quantity match, but they still need the
                                        // non-empty list checked above.
                                        if (oDsItemInfo.Tables[0].Rows[0]["IS_NON_MOUNTED"].ToString() == "" || Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["IS_NON_MOUNTED"].ToString()) == 0)
                                        {
                                            if (oDsItemInfo.Tables[0].Rows[0]["BASE_QTY"].ToString() == "" || Convert.ToDouble(oDsItemInfo.Tables[0].Rows[0]["BASE_QTY"].ToString()) == 0)
                                            {
                                                ValidateMsg = "Please specify the quantity.";
                                                return eRet;
                                            }
                                            // BASE_QTY is parsed as a double and compared with the
                                            // row count. For example, BASE_QTY "3" with three
                                            // references passes, "2" with three fails, and a
                                            // fractional quantity such as "2.5" can never match.
                                            if (Convert.ToDouble(oDsItemInfo.Tables[0].Rows[0]["BASE_QTY"].ToString()) != oDsCircuitRef.Tables[0].Rows.Count)
                                            {
                                                ValidateMsg = "Mismatch between quantity specified and circuit reference.";
                                                return eRet;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // With no circuit reference text, rows left from an earlier
                                    // parse are removed so the caller does not keep references
                                    // that no longer apply.
                                    if (oDsCircuitRef != null && oDsCircuitRef.Tables.Count > 0)
                                    {
                                        oDsCircuitRef.Tables[0].Rows.Clear();
                                    }
                                    // Without a circuit reference, only a non-zero quantity is
                                    // required.
                                    if (oDsItemInfo.Tables[0].Rows[0]["BASE_QTY"].ToString() == "" || Convert.ToDouble(oDsItemInfo.Tables[0].Rows[0]["BASE_QTY"].ToString()) == 0)
                                    {
                                        ValidateMsg = "Please specify the quantity.";
                                        return eRet;
                                    }
                                }
                            }
                            //if user is importing
                            else
                            {
                                // Imported items skip circuit-reference parsing entirely and only
                                // need a non-zero quantity.
                                if (oDsItemInfo.Tables[0].Rows[0]["BASE_QTY"].ToString() == "" || Convert.ToDouble(oDsItemInfo.Tables[0].Rows[0]["BASE_QTY"].ToString()) == 0)
                                {
                                    ValidateMsg = "Please specify the quantity.";
                                    return eRet;
                                }
                            }
                        }
                    }
                    // ITEM_CAT_ID was checked non-empty above, so this conversion only fails on
                    // non-numeric text, and that failure ends in the catch.
                    if (Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["ITEM_CAT_ID"].ToString()) == (int)CEnum.ItemCategory.ITEM_BOM)
                    {
                        // QTY_AS_REQD is converted without an empty check here; the quantity is
                        // required when it is 0 and BASE_QTY is empty or zero.
                        if (Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["QTY_AS_REQD"].ToString()) == 0 && (oDsItemInfo.Tables[0].Rows[0]["BASE_QTY"].ToString() == string.Empty || Convert.ToDouble(oDsItemInfo.Tables[0].Rows[0]["BASE_QTY"].ToString()) == 0))
                        {
                            ValidateMsg = "Please specify the quantity.";
                            return eRet;
                        }

                        // When the item has a shape and the part defines a formula, a positive
                        // NET_VOLUME is required, meaning weight must have been calculated first.
                        if (oDsItemInfo.Tables[0].Rows[0]["SHAPE_ID"].ToString() != "" && Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["SHAPE_ID"].ToString()) > 0)
                        {
                            if (oDsPartDetails.Tables[0].Rows[0]["FORMULA"].ToString() != "")
                            {
                                if (oDsItemInfo.Tables[0].Rows[0]["NET_VOLUME"].ToString() == "" || Convert.ToDouble(oDsItemInfo.Tables[0].Rows[0]["NET_VOLUME"].ToString()) <= 0)
                                {
                                    ValidateMsg = "Please calculate weight for the item.";
                                    return eRet;
                                }
                            }
                        }
                    }
                    // Text items need their first text field; other text columns are not checked.
                    if (Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["ITEM_CAT_ID"].ToString()) == (int)CEnum.ItemCategory.ITEM_TEXT)
                    {
                        if (oDsItemInfo.Tables[0].Rows[0]["TEXT_ITEM1"].ToString() == "")
                        {
                            ValidateMsg = "Please specify the Text Item 1.";
                            return eRet;
                        }
                    }
                    // An item whose child part is the parent part itself is refused before the
                    // deeper recursion check.
                    if (iParentPartID == Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["CHILD_PART_ID"].ToString()))
                    {
                        ValidateMsg = "Both parent and child Part Numbers are same.";
                        return eRet;
                    }

                    //Validate child part for recursive connection.
                    bool bIsRec = false;
                    // Reset so CheckIntegrity starts from an empty message; only bIsRec decides
                    // the outcome, not the call's return code.
                    sErr = string.Empty;

                    // The recursion and workflow checks run only when iIsCustItem is 0.
                    if (iIsCustItem == 0)
                    {
                        // CheckIntegrity sets bIsRec when adding this child under the parent would
                        // create a cycle in the BOM structure.
                        CheckIntegrity(iParentPartID, Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["CHILD_PART_ID"].ToString()), ref bIsRec, ref sErr);
                        if (bIsRec)
                        {
                            ValidateMsg = " Adding this BOM may cause recursive. ";
                            return eRet;
                        }
                    }

                    // Control settings are loaded for every action, because Add reads
                    // RESTRICT_DELETED_ITEM_IN_BOM and ALLOW_PART_NO_DUPLICATE_BOM from them.
                    if (GetControlSetting(ref ds, ref sErr) == CEnum.ReturnCodes.Error)
                    {
                        ValidateMsg = "Failed to get control setting values for BOM. ";
                        return eRet;
                    }

                    // A successful call that returns no row is still a failure, since later code
                    // indexes ds.Tables[0].Rows[0] directly.
                    if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                    {
                        ValidateMsg = "Failed to get control setting values for BOM. ";
                        return eRet;
                    }

                    if (iIsCustItem == 0)
                    {
                        // The workflow check applies to additions only; edits of an existing item
                        // skip it.
                        if (eAction == CEnum.Action.Add)
                        {
                            if (CheckWorkflow(iParentPartID, Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["CHILD_PART_ID"].ToString()), ref sErr) == CEnum.ReturnCodes.Error)
                            {
                                ValidateMsg = "Failed to add Item(s) to BOM, Parent BOM is linked to a task having workflow, some of the selected item(s) part/BOM or related documents has independent workflow.";
                                return eRet;
                            }
                        }
                    }
                    string sPartMsg = string.Empty;
                    // Actions other than Add and Edit run no duplicate checks and reach Success
                    // once the common checks pass.
                    switch (eAction)
                    {
                        case CEnum.Action.Add:
                            {
                                // Reset so a value left by an earlier call cannot be read if a
                                // count fails to write it.
                                iCount = 0;
                                // Main items and other indicators follow different uniqueness
                                // rules for ITEM_NO and SUB_ITEM_NO.
                                if (Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["ITEM_INDICATOR"].ToString()) == (int)CEnum.ItemIndicator.MAIN_ITEM)
                                {
                                    // For a main item, any active row with the same item number
                                    // blocks the add, whatever its sub item or indicator. With
                                    // BOM_ID 12 and ITEM_NO 5 the filter reads "BOM_ID =12 AND
                                    // ITEM_NO =5 AND IS_DELETED =0".
                                    sFilterQuery = "BOM_ID =" + Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["BOM_ID"].ToString()) + " AND ITEM_NO =" + Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["ITEM_NO"].ToString())  + " AND IS_DELETED =0";

                                    // A gateway failure is thrown so the catch reports sErr
                                    // through ValidateMsg.
                                    if (CAccessGateway.GetCount("BOM_DTL", sFilterQuery, ref iCount, ref sErr) == CEnum.ReturnCodes.Error)
                                    {
                                        throw new Exception(sErr);
                                    }
                                    if (iCount != 0)
                                    {
                                        ValidateMsg = "Item Number already exists or you might have tried to import multiple parts with same item number subitem number combination.";
                                        return eRet;
                                    }
                                    //if user is adding deleted item in revision  
                                    if (iIsBOMUnderRevision == 1)
                                    {
                                        if (Convert.ToInt32(ds.Tables[0].Rows[0]["RESTRICT_DELETED_ITEM_IN_BOM"].ToString()) == 1)
                                        {
                                            sFilterQuery = "BOM_ID =" + Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["BOM_ID"].ToString()) + " AND ITEM_NO =" + Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["ITEM_NO"].ToString()) + " AND IS_DELETED = 1";

                                            if (CAccessGateway.GetCount("BOM_DTL", sFilterQuery, ref iCount, ref sErr) == CEnum.ReturnCodes.Error)
                                            {
                                                throw new Exception(sErr);
                                            }
                                            if (iCount != 0)
                                            {
                                                ValidateMsg = "Adding the deleted item number restricted.";
                                                return eRet;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // For a non-main item, an active row that has the same item
                                    // number but a different indicator blocks it. For example, if
                                    // main item 5 exists, a sub item numbered 5 is refused with
                                    // "Item number already exists."
                                    sFilterQuery = "BOM_ID =" + Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["BOM_ID"].ToString()) + " AND ITEM_INDICATOR != " + Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["ITEM_INDICATOR"].ToString()) + " AND ITEM_NO =" + Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["ITEM_NO"].ToString()) + " AND IS_DELETED = 0";

                                    if (CAccessGateway.GetCount("BOM_DTL", sFilterQuery, ref iCount, ref sErr) == CEnum.ReturnCodes.Error)
                                    {
                                        throw new Exception(sErr);
                                    }
                                    if (iCount != 0)
                                    {
                                        ValidateMsg = "Item number already exists.";
                                        return eRet;
                                    }

                                    // Within the same indicator, the item number may repeat, but
                                    // the pair of item number and sub item number must be unique
                                    // among active rows. The sub item text passes through
                                    // CompileSQL before it is placed inside the N'...' literal.
                                    sFilterQuery = "BOM_ID =" + Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["BOM_ID"].ToString()) + " AND ITEM_INDICATOR = " + Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["ITEM_INDICATOR"].ToString()) + " AND ITEM_NO =" + Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["ITEM_NO"].ToString()) + " AND IS_DELETED = 0 AND SUB_ITEM_NO =N'" + CAccessGateway.CompileSQL(oDsItemInfo.Tables[0].Rows[0]["SUB_ITEM_NO"].ToString()) + "'";

                                    if (CAccessGateway.GetCount("BOM_DTL", sFilterQuery, ref iCount, ref sErr) == CEnum.ReturnCodes.Error)
                                    {
                                        throw new Exception(sErr);
                                    }
                                    if (iCount != 0)
                                    {
                                        ValidateMsg = "Item number and sub item number combination exists.";
                                        return eRet;
                                    }
                                    //if user is adding deleted item in revision    
                                    if (iIsBOMUnderRevision == 1)
                                    {
                                        // Under revision with the restriction on, both checks are
                                        // repeated against deleted rows: first a deleted row with
                                        // the same item number and another indicator, then a
                                        // deleted row with the same indicator, item number and sub
                                        // item number.
                                        if (Convert.ToInt32(ds.Tables[0].Rows[0]["RESTRICT_DELETED_ITEM_IN_BOM"].ToString()) == 1)
                                        {
                                            sFilterQuery = "BOM_ID =" + Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["BOM_ID"].ToString()) + " AND ITEM_INDICATOR != " + Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["ITEM_INDICATOR"].ToString()) + " AND ITEM_NO =" + Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["ITEM_NO"].ToString()) + " AND IS_DELETED = 1";

                                            if (CAccessGateway.GetCount("BOM_DTL", sFilterQuery, ref iCount, ref sErr) == CEnum.ReturnCodes.Error)
                                            {
                                                throw new Exception(sErr);
                                            }
                                            if (iCount != 0)
                                            {
                                                ValidateMsg = "Adding the deleted Item Number restricted.";
                                                return eRet;
                                            }
                                            sFilterQuery = "BOM_ID =" + Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["BOM_ID"].ToString()) + " AND ITEM_INDICATOR = " + Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["ITEM_INDICATOR"].ToString()) + " AND ITEM_NO =" + Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["ITEM_NO"].ToString()) + " AND IS_DELETED = 1 AND SUB_ITEM_NO =N'" + CAccessGateway.CompileSQL(oDsItemInfo.Tables[0].Rows[0]["SUB_ITEM_NO"].ToString()) + "'";

                                            if (CAccessGateway.GetCount("BOM_DTL", sFilterQuery, ref iCount, ref sErr) == CEnum.ReturnCodes.Error)
                                            {
                                                throw new Exception(sErr);
                                            }
                                            if (iCount != 0)
                                            {
                                                ValidateMsg = "Adding the deleted Item Number and Sub item number combination restricted.";
                                                return eRet;
                                            }
                                        }
                                    }
                                }
                            


                                //If part is already under BOM then we cannot add it again - start
                                if (Convert.ToInt32(ds.Tables[0].Rows[0]["ALLOW_PART_NO_DUPLICATE_BOM"].ToString()) == 0)
                                {
                                    //For text item, duplication is possible. So, ignoring text item during duplication check.
                                    if (!(Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["ITEM_CAT_ID"].ToString()) == (int)CEnum.ItemCategory.ITEM_TEXT))
                                    {
                                        // When part duplicates are disallowed, any active row in
                                        // the same BOM using this child part blocks the add; text
                                        // items were excluded just above.
                                        sFilterQuery = " IS_DELETED =0 AND CHILD_PART_ID=" + oDsItemInfo.Tables[0].Rows[0]["CHILD_PART_ID"].ToString() + " and BOM_ID=" + oDsItemInfo.Tables[0].Rows[0]["BOM_ID"].ToString();
                                        eRetCode = CAccessGateway.GetCount("BOM_DTL", sFilterQuery, ref iCount, ref sErr);
                                        sPartMsg = "Part already exists ";

                                        if (eRetCode == CEnum.ReturnCodes.Error)
                                        {
                                            throw new Exception(sErr);
                                        }
                                        if (iCount != 0)
                                        {
                                            ValidateMsg = sPartMsg;
                                            return eRet;
                                        }
                                    }
                                }
                                //If part is already under BOM then we cannot add it again - end
                                //if status is not work in progess
                                if (eBOMstatus != CEnum.BOM_Status.WORK_IN_PROGRESS)
                                {
                                    ValidateMsg = "Only BOM in Work In Progress can be Edited.  ";
                                    return eRet;
                                }
                            }
                            break;
                        // Edit checks only item-number uniqueness; it skips workflow, deleted-item
                        // and part-duplicate rules.
                        case CEnum.Action.Edit:
                            {
                                iCount = 0;


                                // The ITEM_ID <> clause leaves out the row being edited, so an
                                // item keeps its own number. For example, editing ITEM_ID 40 with
                                // ITEM_NO 5 fails only if another active row numbered 5 carries a
                                // different indicator.
                                sFilterQuery = " IS_DELETED = 0 AND BOM_ID =" + Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["BOM_ID"].ToString()) + " AND ITEM_NO =" + Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["ITEM_NO"].ToString()) + " AND ITEM_INDICATOR <> " + Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["ITEM_INDICATOR"].ToString()) + " AND ITEM_ID <> " + oDsItemInfo.Tables[0].Rows[0]["ITEM_ID"];

                                eRetCode = CAccessGateway.GetCount("BOM_DTL", sFilterQuery, ref iCount, ref sErr);
                                if (iCount != 0)
                                {
                                    ValidateMsg = "Item number already exists.";
                                    return eRet;
                                }

                                // Unlike the Add path, this pair check does not filter on
                                // indicator: any other active row with the same item and sub item
                                // numbers blocks the edit.
                                sFilterQuery = "IS_DELETED = 0 AND  BOM_ID =" + Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["BOM_ID"].ToString()) + " AND ITEM_NO =" + Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["ITEM_NO"].ToString()) + " AND SUB_ITEM_NO =N'" + CAccessGateway.CompileSQL(oDsItemInfo.Tables[0].Rows[0]["SUB_ITEM_NO"].ToString()) + "' AND ITEM_ID <> " + oDsItemInfo.Tables[0].Rows[0]["ITEM_ID"];

                                eRetCode = CAccessGateway.GetCount("BOM_DTL", sFilterQuery, ref iCount, ref sErr);
                                if (iCount != 0)
                                {
                                    ValidateMsg = "Item number and sub item number combination exists.";
                                    return eRet;
                                }
                            }
                            break;
                    }
                }
                // Reached only when no rule returned early, including the case where oDsItemInfo
                // had no row.
                eRet = CEnum.ReturnCodes.Success;
                rIsValid = true;

            }

            catch (Exception ex)
            {
                // Conversion errors, gateway failures and thrown sErr texts all end here as the
                // user message, with the result still Error.
                ValidateMsg = ex.Message;
                return eRet;
            }
            finally
            {

                // Drops the local reference to the settings data; it runs on every return path.
                ds = null;


            }
            return eRet;
        }

        /// <summary>
        /// Function to validate BOM items
        /// </summary>
        public CEnum.ReturnCodes RedlineValidateDtl(bool bImportedItem, int iParentPartID, CEnum.Action eAction, CEnum.BOMCategory eBOMCategory, DataSet oDsPartDetails, int iIsBOMUnderRevision, CEnum.BOM_Status eBOMstatus, ref DataSet oDsItemInfo, ref DataSet oDsCircuitRef, ref bool rIsValid, int iCRid, ref String ValidateMsg)
        {
            // ITEM_NO, sub item number and indicator are parsed into these locals for the Add
            // path. Unlike ValidateDtl, this method also takes iCRid, which is passed to
            // ValidateRedLineForAdd.
            int iItemId = 0;
            int iBomId = 0;
            int iItemNo = 0;
            // Set to -1 at first, but int.TryParse below overwrites it with 0 when parsing fails.
            int iItemIndicator = -1;
            String sSubItemNo = String.Empty;
            String[] sMetaTables = null;

            sMetaTables = new String[1];
            DataSet ds = new DataSet();


            CEnum.ReturnCodes eRet = CEnum.ReturnCodes.Error;

            try
            {
                CEnum.ReturnCodes eRetCode = CEnum.ReturnCodes.Error;

                // Part details need at least one row, because the shape rule later reads FORMULA
                // from its first row.
                if (oDsPartDetails == null || oDsPartDetails.Tables.Count == 0 || oDsPartDetails.Tables[0].Rows.Count == 0)
                {
                    ValidateMsg = "Please fill the Mandatory details for adding a new part.";
                    return eRet;
                }

                // The field checks below mirror ValidateDtl; only the first row of table 0 is
                // read, and an empty table skips to Success.
                if (oDsItemInfo != null && oDsItemInfo.Tables.Count > 0 && oDsItemInfo.Tables[0].Rows.Count > 0)
                {
                    iItemId = Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["ITEM_ID"].ToString());
                    iBomId = Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["BOM_ID"].ToString());

                    if (oDsItemInfo.Tables[0].Rows[0]["ITEM_INDICATOR"].ToString() == "" || Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["ITEM_INDICATOR"].ToString()) < 0)
                    {
                        ValidateMsg = "Please specify the Item Indicator.";
                        return eRet;
                    }
                    if (oDsItemInfo.Tables[0].Rows[0]["ITEM_NO"].ToString() == "" || Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["ITEM_NO"].ToString()) < 1)
                    {
                        ValidateMsg = "Please specify an Item Number.";
                        return eRet;
                    }
                    if (oDsItemInfo.Tables[0].Rows[0]["SUB_ITEM_NO"].ToString() == "")
                    {
                        ValidateMsg = "Please specify the Sub Item Number.";
                        return eRet;
                    }
                    if (oDsItemInfo.Tables[0].Rows[0]["ITEM_CAT_ID"].ToString() == "" || Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["ITEM_CAT_ID"].ToString()) < 0)
                    {
                        ValidateMsg = "Please specify the Item Category.";
                        return eRet;
                    }
                    if (oDsItemInfo.Tables[0].Rows[0]["BOM_ID"].ToString() == "" || Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["BOM_ID"].ToString()) < 1)
                    {
                        ValidateMsg = "Failed to get BOM Id.";
                        return eRet;
                    }
                    if (oDsItemInfo.Tables[0].Rows[0]["CHILD_PART_ID"].ToString() == "" || Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["CHILD_PART_ID"].ToString()) < 1)
                    {
                        ValidateMsg = "Please select a valid Part Number";
                        return eRet;
                    }
                    // The quantity rules apply only when QTY_AS_REQD is present and equals 0, and
                    // only for item categories 0 and 3.
                    if (oDsItemInfo.Tables[0].Rows[0]["QTY_AS_REQD"].ToString() != "" && Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["QTY_AS_REQD"].ToString()) == 0)
                    {
                        if (oDsItemInfo.Tables[0].Rows[0]["ITEM_CAT_ID"].ToString() != "" && (Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["ITEM_CAT_ID"].ToString()) == 0 || Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["ITEM_CAT_ID"].ToString()) == 3))
                        {
                            //If user is not importing
                            if (!bImportedItem)
                            {
                                // A non-empty circuit reference is parsed into oDsCircuitRef; its
                                // row count must equal BASE_QTY unless the item is non-mounted.
                                if (oDsItemInfo.Tables[0].Rows[0]["CIRCUIT_REF"].ToString() != "")
                                {
                                    //If user is not importing
                                    if (!bImportedItem)
                                    {
                                        sErr = string.Empty;

                                        if (CreateCircuitRefList(iBomId, iItemId, oDsItemInfo.Tables[0].Rows[0]["CIRCUIT_REF"].ToString(), ref oDsCircuitRef, ref sErr) == CEnum.ReturnCodes.Error)
                                        {
                                            ValidateMsg = sErr;
                                            return eRet;
                                        }
                                        if (oDsCircuitRef == null || oDsCircuitRef.Tables.Count == 0 || oDsCircuitRef.Tables[0].Rows.Count == 0)
                                        {
                                            ValidateMsg = "Failed to read Circuit Reference.";
                                            return eRet;
                                        }

                                        if (oDsItemInfo.Tables[0].Rows[0]["IS_NON_MOUNTED"].ToString() == "" || Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["IS_NON_MOUNTED"].ToString()) == 0)
                                        {
                                            if (oDsItemInfo.Tables[0].Rows[0]["BASE_QTY"].ToString() == "" || Convert.ToDouble(oDsItemInfo.Tables[0].Rows[0]["BASE_QTY"].ToString()) == 0)
                                            {
                                                ValidateMsg = "Please specify the quantity.";
                                                return eRet;
                                            }
                                            // For example, BASE_QTY "4" with four parsed
                                            // references passes, and any other count fails with
                                            // the mismatch message.
                                            if (Convert.ToDouble(oDsItemInfo.Tables[0].Rows[0]["BASE_QTY"].ToString()) != oDsCircuitRef.Tables[0].Rows.Count)
                                            {
                                                ValidateMsg = "Mismatch between quantity specified and circuit reference.";
                                                return eRet;
                                            }
                                        }

                                    }
                                }
                                else
                                {
                                    // An empty circuit reference clears any rows already held in
                                    // oDsCircuitRef before the plain quantity check.
                                    if (oDsCircuitRef != null && oDsCircuitRef.Tables.Count > 0)
                                    {
                                        oDsCircuitRef.Tables[0].Rows.Clear();
                                    }
                                    if (oDsItemInfo.Tables[0].Rows[0]["BASE_QTY"].ToString() == "" || Convert.ToDouble(oDsItemInfo.Tables[0].Rows[0]["BASE_QTY"].ToString()) == 0)
                                    {
                                        ValidateMsg = "Please specify the quantity.";
                                        return eRet;
                                    }
                                }
                            }
                            //if user is importing
                            else
                            {
                                if (oDsItemInfo.Tables[0].Rows[0]["BASE_QTY"].ToString() == "" || Convert.ToDouble(oDsItemInfo.Tables[0].Rows[0]["BASE_QTY"].ToString()) == 0)
                                {
                                    ValidateMsg = "Please specify the quantity.";
                                    return eRet;
                                }
                            }
                        }
                    }
                    // Item-BOM category items need a quantity when not marked as-required, and a
                    // calculated NET_VOLUME when a shape and part formula are both present.
                    if (Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["ITEM_CAT_ID"].ToString()) == (int)CEnum.ItemCategory.ITEM_BOM)
                    {
                        if (Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["QTY_AS_REQD"].ToString()) == 0 && (oDsItemInfo.Tables[0].Rows[0]["BASE_QTY"].ToString() == string.Empty || Convert.ToDouble(oDsItemInfo.Tables[0].Rows[0]["BASE_QTY"].ToString()) == 0))
                        {
                            ValidateMsg = "Please specify the quantity.";
                            return eRet;
                        }

                        if (oDsItemInfo.Tables[0].Rows[0]["SHAPE_ID"].ToString() != "" && Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["SHAPE_ID"].ToString()) > 0)
                        {
                            if (oDsPartDetails.Tables[0].Rows[0]["FORMULA"].ToString() != "")
                            {
                                if (oDsItemInfo.Tables[0].Rows[0]["NET_VOLUME"].ToString() == "" || Convert.ToDouble(oDsItemInfo.Tables[0].Rows[0]["NET_VOLUME"].ToString()) <= 0)
                                {
                                    ValidateMsg = "Please calculate weight for the item.";
                                    return eRet;
                                }
                            }
                        }
                    }
                    if (Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["ITEM_CAT_ID"].ToString()) == (int)CEnum.ItemCategory.ITEM_TEXT)
                    {
                        if (oDsItemInfo.Tables[0].Rows[0]["TEXT_ITEM1"].ToString() == "")
                        {
                            ValidateMsg = "Please specify the Text Item 1.";
                            return eRet;
                        }
                    }
                    // The self-reference check remains, but this method runs no CheckIntegrity
                    // recursion check and no CheckWorkflow.
                    if (iParentPartID == Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["CHILD_PART_ID"].ToString()))
                    {
                        ValidateMsg = "Both parent and child Part Numbers are same.";
                        return eRet;
                    }

                    // Cleared before loading control settings; ALLOW_PART_NO_DUPLICATE_BOM from
                    // the first row decides the part-duplicate rule below.
                    sErr = string.Empty;
                    if (GetControlSetting(ref ds, ref sErr) == CEnum.ReturnCodes.Error)
                    {
                        ValidateMsg = "Failed to get control setting values for BOM. ";
                        return eRet;
                    }

                    if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                    {
                        ValidateMsg = "Failed to get control setting values for BOM. ";
                        return eRet;
                    }
                    // As in ValidateDtl, only Add and Edit have action-specific branches.
                    string sPartMsg = string.Empty;
                    switch (eAction)
                    {
                        case CEnum.Action.Add:
                            {
                                // TryParse leaves 0 on failure, but BOM_ID and ITEM_NO were
                                // already checked as numbers above, so these hold the validated
                                // values.
                                int.TryParse(oDsItemInfo.Tables[0].Rows[0]["BOM_ID"].ToString(), out iBomId);
                                int.TryParse(oDsItemInfo.Tables[0].Rows[0]["ITEM_NO"].ToString(), out iItemNo);
                                // The sub item number is passed through CompileSQL before it is
                                // handed to ValidateRedLineForAdd.
                                sSubItemNo = CAccessGateway.CompileSQL(oDsItemInfo.Tables[0].Rows[0]["SUB_ITEM_NO"].ToString());

                                int.TryParse(oDsItemInfo.Tables[0].Rows[0]["ITEM_INDICATOR"].ToString(), out iItemIndicator);

                                // Item-number and sub item uniqueness for the redline is handled
                                // by ValidateRedLineForAdd, which can set ValidateMsg by ref; a
                                // result below 1 means the add is refused.
                                if (ValidateRedLineForAdd(iBomId, iCRid, iItemNo, sSubItemNo, iItemIndicator, -1, ref ValidateMsg) < 1)
                                {
                                    return eRet;
                                }
                                //Not to allow duplicate parts if it is not allowed in the control setting.
                                //Else allow duplicate part.

                                //If part is already under BOM then we cannot add it again - start
                                if (Convert.ToInt32(ds.Tables[0].Rows[0]["ALLOW_PART_NO_DUPLICATE_BOM"].ToString()) == 0)
                                {
                                    //For text item, duplication is possible. So, ignoring text item during duplication check.
                                    if (!(Convert.ToInt32(oDsItemInfo.Tables[0].Rows[0]["ITEM_CAT_ID"].ToString()) == (int)CEnum.ItemCategory.ITEM_TEXT))
                                    {
                                        // First, the part is looked for among active rows of the
                                        // main BOM in BOM_DTL; if none is found, the redline rules
                                        // below are skipped and the add may go ahead.
                                        sFilterQuery = " IS_DELETED =0 AND CHILD_PART_ID=" + oDsItemInfo.Tables[0].Rows[0]["CHILD_PART_ID"].ToString() + " and BOM_ID=" + oDsItemInfo.Tables[0].Rows[0]["BOM_ID"].ToString();
                                        eRetCode = CAccessGateway.GetCount("BOM_DTL", sFilterQuery, ref iCount, ref sErr);
                                        sPartMsg = "Part already exists ";

                                        if (eRetCode == CEnum.ReturnCodes.Error)
                                        {
                                            throw new Exception(sErr);
                                        }
                                        if (iCount != 0)
                                        {
                                            // Reset before the redline count so the earlier
                                            // BOM_DTL result cannot carry over.
                                            iCount = 0;
                                            // A part that already exists in the main BOM is
                                            // allowed only when the redline holds a row for it
                                            // with ITEM_MODE 3.
                                            sFilterQuery = "  ITEM_MODE = 3 AND CHILD_PART_ID=" + oDsItemInfo.Tables[0].Rows[0]["CHILD_PART_ID"].ToString() + " and BOM_ID=" + oDsItemInfo.Tables[0].Rows[0]["BOM_ID"].ToString();

                                            // Pass ITEM_MODE = 3 for check only imported any items from main Bom
                                            eRetCode = CAccessGateway.GetCount("REDLINE_BOM_DTL", sFilterQuery, ref iCount, ref sErr);
                                            if (iCount < 1)
                                            {
                                                // Validate if the part number is newly added in redline bom
                                                ValidateMsg = sPartMsg;
                                                return eRet;
                                            }
                                            // Even with that row present, an active redline row
                                            // for the same part with any other ITEM_MODE blocks
                                            // the add. For example, one ITEM_MODE 3 row and no
                                            // other active rows passes, while an added ITEM_MODE 1
                                            // row for the same part fails.
                                            sFilterQuery = "  IS_DELETED = 0 AND ITEM_MODE != 3 AND CHILD_PART_ID=" + oDsItemInfo.Tables[0].Rows[0]["CHILD_PART_ID"].ToString() + " and BOM_ID=" + oDsItemInfo.Tables[0].Rows[0]["BOM_ID"].ToString();

                                            // Pass ITEM_MODE != 3 for check only newly added item in redline bom
                                            eRetCode = CAccessGateway.GetCount("REDLINE_BOM_DTL", sFilterQuery, ref iCount, ref sErr);
                                            if (iCount != 0)
                                            {
                                                ValidateMsg = sPartMsg;
                                                return eRet;
                                            }

                                        }
                                    }
                                }

                                //if status is not work in progess
                                if (eBOMstatus != CEnum.BOM_Status.WORK_IN_PROGRESS)
                                {
                                    // As in ValidateDtl, the status check comes after the
                                    // duplicate queries, so it is reached only when those pass.
                                    ValidateMsg = "Only BOM in Work In Progress can be Edited.  ";
                                    return eRet;
                                }
                            }
                            break;
                        // Edit performs no redline duplicate checks; an edited item passes once
                        // the shared field checks and control settings succeed.
                        case CEnum.Action.Edit:
                            {
                                iCount = 0;
                            }
                            break;
                    }
                }
                // Success and rIsValid are set only after every applicable check has passed
                // without an early return.
                eRet = CEnum.ReturnCodes.Success;
                rIsValid = true;

            }

            catch (Exception ex)
            {
                // Any exception, including format errors from Convert and sErr thrown after a
                // failed count, is reported as ValidateMsg with the result still Error.
                ValidateMsg = ex.Message;
                return eRet;
            }
            finally
            {

                ds = null;


            }
            return eRet;
        }
    }
}
