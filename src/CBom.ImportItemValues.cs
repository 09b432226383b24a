/*
 * Fills one bill-of-materials detail row from an imported row and keeps it in the caller's item
 * dataset. FillBOMDtlValues looks up the row by ITEM_ID in the first table of oDsItemDtls. If the
 * row is there, it is overwritten in place. If not, the table is emptied and a fresh row is built.
 * Each import column is then normalised into that row. Along the way it calls GetNextItemNo to
 * number generated items, CanAddChildBOM to decide whether a child BOM reference survives, and
 * SetSubItemNo to turn an item indicator plus internal series into an external sub-item number.
 * The class field bCopyItemSubItemNo, the oTools data helper and the static CAccessGateway members
 * are shared state read along this path.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace WBizLogics
{
    public partial class CBom
    {
        /// <summary>
        /// This procedure will fill the bom detail values.
        /// </summary>
        public int FillBOMDtlValues(bool bGenerateBOM, DataRow oDrImportRow, int viItem_id, int iOriginalParentBOMID,int iIncrBy, DataSet oDsSubItems, ref DataSet oDsItemDtls,bool bItemGenerate)
        {
            // The result stays -1 when oDsItemDtls is null or has no tables, because the whole
            // body is skipped; it becomes 1 only after the row has been filled and committed.
            DataRow dr = null;
            bool bIsItemExists = false;
            int iRetVal = -1;
            string sSubItemNo = string.Empty;
            int bom_int_rev_no = 0;
            string sErrInfo = string.Empty;
            int iOrderID = 0;
            string error = string.Empty;
            try
            {
                // With a null dataset or no tables, nothing is filled and nothing is thrown, so
                // callers must check for the -1 result.
                if (oDsItemDtls != null && oDsItemDtls.Tables.Count > 0)
                {
                    // The primary key must be set before Rows.Find can be used below; setting it
                    // throws if ITEM_ID holds duplicate or null values in the existing rows.
                    oDsItemDtls.Tables[0].PrimaryKey = new DataColumn[] { oDsItemDtls.Tables[0].Columns["ITEM_ID"] };
                    oDsItemDtls.AcceptChanges();

                    if (oDsItemDtls.Tables[0].Rows.Count > 0)
                    {
                        // A found row is edited in place and is not added again further down;
                        // bIsItemExists records which case applies.
                        dr = oDsItemDtls.Tables[0].Rows.Find(viItem_id);
                        if (dr == null)
                        {
                            // When the item is missing, every existing row is removed first, so
                            // the table ends up holding only this item. For example, a table with
                            // items 10 and 11 and viItem_id 12 ends with the single row 12.
                            oDsItemDtls.Tables[0].Rows.Clear();
                            dr = oDsItemDtls.Tables[0].NewRow();
                        }
                        else
                        {
                            bIsItemExists = true;
                        }
                    }
                    else
                    {
                        // An empty table simply gets a new detached row, which is added to the
                        // table near the end of the method.
                        dr = oDsItemDtls.Tables[0].NewRow();
                    }

                    dr["ITEM_ID"] = viItem_id;
                    dr["BOM_ID"] = iOriginalParentBOMID;

                    // An empty or non-positive CHILD_PART_ID is stored as 0, not as DBNull.
                    if (oDrImportRow["CHILD_PART_ID"].ToString() != "" && Convert.ToInt32(oDrImportRow["CHILD_PART_ID"].ToString()) > 0)
                    {
                        dr["CHILD_PART_ID"] = Convert.ToInt32(oDrImportRow["CHILD_PART_ID"].ToString());
                    }
                    else
                    {
                        dr["CHILD_PART_ID"] = 0;
                    }
                    
                    // With bItemGenerate, the number is the zero-padded string from GetNextItemNo,
                    // for example "0030". Otherwise the imported ITEM_NO is parsed as an int.
                    // ITEM_NO must be set here, before the Alternate branch reads it back from the
                    // row.
                    if(bItemGenerate)
                        dr["ITEM_NO"] = GetNextItemNo(iIncrBy, iOriginalParentBOMID);
                    else
                        dr["ITEM_NO"] = Convert.ToInt32(oDrImportRow["ITEM_NO"].ToString());
                                        
                    // A positive child BOM id is kept without checks when a BOM is being
                    // generated. Otherwise CanAddChildBOM must return exactly 1, or the reference
                    // is cleared to DBNull.
                    if (oDrImportRow["CHILD_BOM_ID"].ToString() != "" && Convert.ToInt32(oDrImportRow["CHILD_BOM_ID"].ToString()) > 0)
                    {
                        if (bGenerateBOM)
                        {
                            dr["CHILD_BOM_ID"] = Convert.ToInt32(oDrImportRow["CHILD_BOM_ID"].ToString());
                        }
                        else
                        {
                            if (CanAddChildBOM(iOriginalParentBOMID, Convert.ToInt32(oDrImportRow["CHILD_BOM_ID"].ToString()), ref error) == 1)
                            {
                                dr["CHILD_BOM_ID"] = Convert.ToInt32(oDrImportRow["CHILD_BOM_ID"].ToString());
                            }
                            else
                            {
                                dr["CHILD_BOM_ID"] = DBNull.Value;
                            }
                        }
                    }
                    else
                    {
                        dr["CHILD_BOM_ID"] = DBNull.Value;
                    }

                    // When generating, the standard item id points back to the item itself.
                    // Otherwise the imported value is used, with an empty value becoming 0.
                    if (bGenerateBOM)
                    {
                        dr["STD_BOM_ITEM_ID"] = viItem_id;
                    }
                    else
                    {
                        if (oDrImportRow["STD_BOM_ITEM_ID"].ToString() != "")
                        {
                            dr["STD_BOM_ITEM_ID"] = Convert.ToInt32(oDrImportRow["STD_BOM_ITEM_ID"].ToString());
                        }
                        else
                            dr["STD_BOM_ITEM_ID"] = 0;
                    }

                    // UNIT_WEIGHT is copied as the raw imported object, without numeric
                    // conversion; only an empty value is replaced by DBNull.
                    if (oDrImportRow["UNIT_WEIGHT"].ToString() != "")
                    {
                        dr["UNIT_WEIGHT"] = oDrImportRow["UNIT_WEIGHT"];
                    }
                    else
                    {
                        dr["UNIT_WEIGHT"] = DBNull.Value;
                    }

                    if(oDrImportRow["NET_WEIGHT_UOM"].ToString() != "")
                    {
                        dr["NET_WEIGHT_UOM"] = oDrImportRow["NET_WEIGHT_UOM"].ToString();
                    }
                    else
                    {
                        dr["NET_WEIGHT_UOM"] = DBNull.Value;
                    }

                    // An empty category becomes 0, which also means the category-1 shape and
                    // conversion block further down is skipped.
                    if (oDrImportRow["ITEM_CAT_ID"].ToString() != "")
                    {
                        dr["ITEM_CAT_ID"] = Convert.ToInt32(oDrImportRow["ITEM_CAT_ID"].ToString());
                    }
                    else
                    {
                        dr["ITEM_CAT_ID"] = 0;
                    }

                    // In generate mode the indicator is forced to Standard and SUB_ITEM_NO is
                    // copied from the import row, not taken from the series lookup.
                    if (bGenerateBOM)
                    {
                        dr["ITEM_INDICATOR"] = (int)CEnum.ItemIndicator.Standard;
                        SetSubItemNo(CEnum.ItemIndicator.Standard, 1, oDsSubItems, ref sSubItemNo);
                        dr["SUB_ITEM_NO"] = oDrImportRow["SUB_ITEM_NO"].ToString();
                    }
                    else
                    {
                        // Standard and Optional items always look up internal series 1. Alternate
                        // items derive their series from a count, described below. Any other
                        // indicator value leaves SUB_ITEM_NO unassigned here, so an existing row
                        // keeps its earlier value.
                        if (oDrImportRow["ITEM_INDICATOR"].ToString() != "")
                        {
                            dr["ITEM_INDICATOR"] = Convert.ToInt32(oDrImportRow["ITEM_INDICATOR"].ToString());
                            if (Convert.ToInt32(oDrImportRow["ITEM_INDICATOR"].ToString()) == (int)CEnum.ItemIndicator.Standard)
                            {
                                SetSubItemNo(CEnum.ItemIndicator.Standard, 1, oDsSubItems, ref sSubItemNo);
                                dr["SUB_ITEM_NO"] = sSubItemNo;
                            }
                            else if (Convert.ToInt32(oDrImportRow["ITEM_INDICATOR"].ToString()) == (int)CEnum.ItemIndicator.Alternate)
                            {
                                error = "";
                                string[] sqryCount = new string[1];
                                int iRetCount = 0;
                                DataSet dsCount = new DataSet();
                                int iMaxID = 0;

                                // When bCopyItemSubItemNo is false, the series index is the number
                                // of non-deleted BOM_DTL rows sharing this ITEM_NO under the
                                // parent BOM, plus one. For example, two existing rows with item
                                // 30 give count 2, so series 3 is looked up.
                                if (!bCopyItemSubItemNo)
                                {
                                    // int.Parse reads back the ITEM_NO already stored in the row,
                                    // so a generated "0030" is parsed as 30. This is why ITEM_NO
                                    // must be assigned before this point.
                                    sqryCount[0] = "*, SELECT COUNT(*) FROM BOM_DTL WHERE ITEM_NO=" + int.Parse(dr["ITEM_NO"].ToString())
                                        + " AND BOM_ID=" + iOriginalParentBOMID + " AND IS_DELETED=0";

                                    // oTools.GetData signals success with 1. On failure, or when
                                    // no row comes back, iMaxID stays 0 and the series falls back
                                    // to 1.
                                    iRetCount = oTools.GetData(oTools.Native, sqryCount, ref dsCount, ref error);
                                    if (iRetCount == 1)
                                    {
                                        if (dsCount != null && dsCount.Tables.Count > 0 && dsCount.Tables[0].Rows.Count > 0)
                                            int.TryParse(dsCount.Tables[0].Rows[0][0].ToString(), out iMaxID);
                                    }

                                    // The assignment inside the argument increments iMaxID and
                                    // passes the new value, so count 0 becomes series 1.
                                    SetSubItemNo(CEnum.ItemIndicator.Alternate, iMaxID = iMaxID + 1, oDsSubItems, ref sSubItemNo);
                                    dr["SUB_ITEM_NO"] = sSubItemNo;
                                }
                                else
                                {
                                    // When bCopyItemSubItemNo is true, the imported sub-item
                                    // number is copied unchanged and no database count is made.
                                    dr["SUB_ITEM_NO"] = oDrImportRow["SUB_ITEM_NO"].ToString();
                                }                              
                            }
                            else if (Convert.ToInt32(oDrImportRow["ITEM_INDICATOR"].ToString()) == (int)CEnum.ItemIndicator.Optional)
                            {
                                SetSubItemNo(CEnum.ItemIndicator.Optional, 1, oDsSubItems, ref sSubItemNo);
                                dr["SUB_ITEM_NO"] = sSubItemNo;
                            }
                        }
                        else
                        {
                            // An empty indicator is treated as Standard with series 1.
                            dr["ITEM_INDICATOR"] = (int)CEnum.ItemIndicator.Standard;
                            SetSubItemNo(CEnum.ItemIndicator.Standard, 1, oDsSubItems, ref sSubItemNo);
                            dr["SUB_ITEM_NO"] = sSubItemNo;
                        }
                    }

                    // There are three quantity cases. If QTY_AS_REQD is empty, DISPLAY_QTY fills
                    // both quantities; for example "2.5" gives BASE_QTY 2.5 and ITEM_QTY 2.5 with
                    // the flag 0. If QTY_AS_REQD is 1, both quantities are null and the flag is 1.
                    // Any other value reads BASE_QTY and ITEM_QTY separately.
                    if (oDrImportRow["QTY_AS_REQD"].ToString() == "")
                    {
                        if (oDrImportRow["DISPLAY_QTY"].ToString() != "")
                        {
                            dr["BASE_QTY"] = Convert.ToDouble(oDrImportRow["DISPLAY_QTY"].ToString());
                            dr["ITEM_QTY"] = Convert.ToDouble(oDrImportRow["DISPLAY_QTY"].ToString());
                        }
                        else
                        {
                            dr["BASE_QTY"] = DBNull.Value;
                            dr["ITEM_QTY"] = DBNull.Value;
                        }
                        dr["QTY_AS_REQD"] = 0;
                    }
                    else if (Convert.ToInt32(oDrImportRow["QTY_AS_REQD"].ToString()) == 1)
                    {
                        dr["BASE_QTY"] = DBNull.Value;
                        dr["ITEM_QTY"] = DBNull.Value;
                        dr["QTY_AS_REQD"] = 1;
                    }
                    else
                    {
                        // In this case each quantity is kept only when it is greater than zero;
                        // zero or a negative value becomes DBNull.
                        if (oDrImportRow["BASE_QTY"].ToString() != "" && Convert.ToDouble(oDrImportRow["BASE_QTY"].ToString()) > 0.0)
                        {
                            dr["BASE_QTY"] = Convert.ToDouble(oDrImportRow["BASE_QTY"].ToString());
                        }
                        else
                        {
                            dr["BASE_QTY"] = DBNull.Value;
                        }

                        if (oDrImportRow["ITEM_QTY"].ToString() != "" && Convert.ToDouble(oDrImportRow["ITEM_QTY"].ToString()) > 0.0)
                        {
                            dr["ITEM_QTY"] = Convert.ToDouble(oDrImportRow["ITEM_QTY"].ToString());
                        }
                        else
                        {
                            dr["ITEM_QTY"] = DBNull.Value;
                        }
                        dr["QTY_AS_REQD"] = 0;
                    }
                    // IS_NON_MOUNTED is always written as 0, whatever the import row holds.
                    dr["IS_NON_MOUNTED"] = 0;

                    // The base unit falls back to PART_UOM_CODE, and becomes DBNull only when both
                    // are empty.
                    if (oDrImportRow["BASE_UOM_CODE"].ToString() != "")
                    {
                        dr["BASE_UOM_CODE"] = oDrImportRow["BASE_UOM_CODE"].ToString();
                    }
                    else
                    {
                        if (oDrImportRow["PART_UOM_CODE"].ToString() != "")
                        {
                            dr["BASE_UOM_CODE"] = oDrImportRow["PART_UOM_CODE"].ToString();
                        }
                        else
                        {
                            dr["BASE_UOM_CODE"] = DBNull.Value;
                        }                        
                    }

                    // Only category 1 carries shape, size, volume, weight and conversion data.
                    // Every other category, including the 0 set for an empty value, clears all of
                    // these fields in the else branch.
                    if (oDrImportRow["ITEM_CAT_ID"].ToString() != "" && Convert.ToInt32(oDrImportRow["ITEM_CAT_ID"].ToString()) == 1)
                    {
                        // A positive SHAPE_ID is required before any VAR_SIZE field is copied;
                        // otherwise the shape and all nine sizes are cleared together.
                        if (oDrImportRow["SHAPE_ID"].ToString() != "" && Convert.ToInt32(oDrImportRow["SHAPE_ID"].ToString()) > 0)
                        {
                            dr["SHAPE_ID"] = Convert.ToInt32(oDrImportRow["SHAPE_ID"].ToString());

                            // Each size value is copied as the raw imported object; an empty value
                            // becomes DBNull.
                            if (oDrImportRow["VAR_SIZE1"].ToString() != "")
                            {
                                dr["VAR_SIZE1"] = oDrImportRow["VAR_SIZE1"];
                            }
                            else
                            {
                                dr["VAR_SIZE1"] = DBNull.Value;
                            }

                            if (oDrImportRow["VAR_SIZE2"].ToString() != "")
                            {
                                dr["VAR_SIZE2"] = oDrImportRow["VAR_SIZE2"];
                            }
                            else
                            {
                                dr["VAR_SIZE2"] = DBNull.Value;
                            }

                            if (oDrImportRow["VAR_SIZE3"].ToString() != "")
                            {
                                dr["VAR_SIZE3"] = oDrImportRow["VAR_SIZE3"];
                            }
                            else
                            {
                                dr["VAR_SIZE3"] = DBNull.Value;
                            }

                            if (oDrImportRow["VAR_SIZE4"].ToString() != "")
                            {
                                dr["VAR_SIZE4"] = oDrImportRow["VAR_SIZE4"];
                            }
                            else
                            {
                                dr["VAR_SIZE4"] = DBNull.Value;
                            }

                            if (oDrImportRow["VAR_SIZE5"].ToString() != "")
                            {
                                dr["VAR_SIZE5"] = oDrImportRow["VAR_SIZE5"];
                            }
                            else
                            {
                                dr["VAR_SIZE5"] = DBNull.Value;
                            }

                            if (oDrImportRow["VAR_SIZE6"].ToString() != "")
                            {
                                dr["VAR_SIZE6"] = oDrImportRow["VAR_SIZE6"];
                            }
                            else
                            {
                                dr["VAR_SIZE6"] = DBNull.Value;
                            }

                            if (oDrImportRow["VAR_SIZE7"].ToString() != "")
                            {
                                dr["VAR_SIZE7"] = oDrImportRow["VAR_SIZE7"];
                            }
                            else
                            {
                                dr["VAR_SIZE7"] = DBNull.Value;
                            }

                            if (oDrImportRow["VAR_SIZE8"].ToString() != "")
                            {
                                dr["VAR_SIZE8"] = oDrImportRow["VAR_SIZE8"];
                            }
                            else
                            {
                                dr["VAR_SIZE8"] = DBNull.Value;
                            }

                            if (oDrImportRow["VAR_SIZE9"].ToString() != "")
                            {
                                dr["VAR_SIZE9"] = oDrImportRow["VAR_SIZE9"];
                            }
                            else
                            {
                                dr["VAR_SIZE9"] = DBNull.Value;
                            }
                        }
                        else
                        {
                            dr["SHAPE_ID"] = DBNull.Value;
                            dr["VAR_SIZE1"] = DBNull.Value;
                            dr["VAR_SIZE2"] = DBNull.Value;
                            dr["VAR_SIZE3"] = DBNull.Value;
                            dr["VAR_SIZE4"] = DBNull.Value;
                            dr["VAR_SIZE5"] = DBNull.Value;
                            dr["VAR_SIZE6"] = DBNull.Value;
                            dr["VAR_SIZE7"] = DBNull.Value;
                            dr["VAR_SIZE8"] = DBNull.Value;
                            dr["VAR_SIZE9"] = DBNull.Value;
                        }

                        // Volume and gross weight are kept only when they are greater than zero.
                        if (oDrImportRow["NET_VOLUME"].ToString() != "" && Convert.ToDouble(oDrImportRow["NET_VOLUME"].ToString()) > 0.0)
                        {
                            dr["NET_VOLUME"] = Convert.ToDouble(oDrImportRow["NET_VOLUME"].ToString());
                        }
                        else
                        {
                            dr["NET_VOLUME"] = DBNull.Value;
                        }

                        if (oDrImportRow["GROSS_WEIGHT"].ToString() != "" && Convert.ToDouble(oDrImportRow["GROSS_WEIGHT"].ToString()) > 0.0)
                        {
                            dr["GROSS_WEIGHT"] = Convert.ToDouble(oDrImportRow["GROSS_WEIGHT"].ToString());
                        }
                        else
                        {
                            dr["GROSS_WEIGHT"] = DBNull.Value;
                        }

                        if (oDrImportRow["WEIGHT_UOM"].ToString() != "")
                        {
                            dr["WEIGHT_UOM"] = oDrImportRow["WEIGHT_UOM"].ToString();
                        }
                        else
                        {
                            dr["WEIGHT_UOM"] = DBNull.Value;
                        }

                        // Each of the five conversion slots is filled only when its unit is
                        // non-empty, and then its factor and volume are parsed as doubles. An
                        // empty factor or volume in such a slot throws a FormatException. A slot
                        // with an empty unit is not assigned, so an existing row keeps its earlier
                        // slot values.
                        if (oDrImportRow["CONV_UOM1"].ToString() != "")
                        {
                            dr["CONV_UOM1"] = oDrImportRow["CONV_UOM1"].ToString();
                            dr["CONV_FACT1"] = Convert.ToDouble(oDrImportRow["CONV_FACT1"].ToString());
                            dr["CONV_VOL1"] = Convert.ToDouble(oDrImportRow["CONV_VOL1"].ToString());
                        }

                        if (oDrImportRow["CONV_UOM2"].ToString() != "")
                        {
                            dr["CONV_UOM2"] = oDrImportRow["CONV_UOM2"].ToString();
                            dr["CONV_FACT2"] = Convert.ToDouble(oDrImportRow["CONV_FACT2"].ToString());
                            dr["CONV_VOL2"] = Convert.ToDouble(oDrImportRow["CONV_VOL2"].ToString());
                        }

                        if (oDrImportRow["CONV_UOM3"].ToString() != "")
                        {
                            dr["CONV_UOM3"] = oDrImportRow["CONV_UOM3"].ToString();
                            dr["CONV_FACT3"] = Convert.ToDouble(oDrImportRow["CONV_FACT3"].ToString());
                            dr["CONV_VOL3"] = Convert.ToDouble(oDrImportRow["CONV_VOL3"].ToString());
                        }

                        if (oDrImportRow["CONV_UOM4"].ToString() != "")
                        {
                            dr["CONV_UOM4"] = oDrImportRow["CONV_UOM4"].ToString();
                            dr["CONV_FACT4"] = Convert.ToDouble(oDrImportRow["CONV_FACT4"].ToString());
                            dr["CONV_VOL4"] = Convert.ToDouble(oDrImportRow["CONV_VOL4"].ToString());
                        }

                        if (oDrImportRow["CONV_UOM5"].ToString() != "")
                        {
                            dr["CONV_UOM5"] = oDrImportRow["CONV_UOM5"].ToString();
                            dr["CONV_FACT5"] = Convert.ToDouble(oDrImportRow["CONV_FACT5"].ToString());
                            dr["CONV_VOL5"] = Convert.ToDouble(oDrImportRow["CONV_VOL5"].ToString());
                        }
                    }
                    else
                    {
                        dr["SHAPE_ID"] = DBNull.Value;
                        dr["VAR_SIZE1"] = DBNull.Value;
                        dr["VAR_SIZE2"] = DBNull.Value;
                        dr["VAR_SIZE3"] = DBNull.Value;
                        dr["VAR_SIZE4"] = DBNull.Value;
                        dr["VAR_SIZE5"] = DBNull.Value;
                        dr["VAR_SIZE6"] = DBNull.Value;
                        dr["VAR_SIZE7"] = DBNull.Value;
                        dr["VAR_SIZE8"] = DBNull.Value;
                        dr["VAR_SIZE9"] = DBNull.Value;
                        dr["NET_VOLUME"] = DBNull.Value;
                        dr["GROSS_WEIGHT"] = DBNull.Value;
                        dr["WEIGHT_UOM"] = DBNull.Value;
                        // The loop runs for i = 1 to 5, clearing the unit, factor and volume of
                        // all five conversion slots.
                        for (int i = 1; i < 6; i++)
                        {
                            dr["CONV_UOM" + i] = DBNull.Value;
                            dr["CONV_FACT" + i] = DBNull.Value;
                            dr["CONV_VOL" + i] = DBNull.Value;
                        }
                    }

                    // The text items are stored via ToString, so a DBNull source becomes an empty
                    // string, not DBNull.
                    dr["TEXT_ITEM1"] = oDrImportRow["TEXT_ITEM1"].ToString();
                    dr["TEXT_ITEM2"] = oDrImportRow["TEXT_ITEM2"].ToString();
                    dr["CIRCUIT_REF"] = DBNull.Value;
                    // The plant always comes from the static CAccessGateway.miPlantID, not from
                    // the import row.
                    dr["PLANT_ID"] = CAccessGateway.miPlantID;
                    dr["IS_DELETED"] = 0;
                    if (oDrImportRow["SOURCE_ID"].ToString() != "" && Convert.ToInt32(oDrImportRow["SOURCE_ID"].ToString()) > 0)
                        dr["SOURCE_ID"] = Convert.ToInt32(oDrImportRow["SOURCE_ID"].ToString());
                    else dr["SOURCE_ID"] = DBNull.Value;

                    // The output variables are reset before the header lookup. The revision number
                    // and ORDER_ID are written only when that lookup succeeds; on failure they are
                    // not assigned.
                    sErrInfo = string.Empty;
                    iOrderID = 0;
                    if (GetBomHdrIntRevNo(iOriginalParentBOMID, ref bom_int_rev_no,ref iOrderID, ref sErrInfo) == CEnum.ReturnCodes.Success)
                    {
                        dr["LAST_MODIFIED_BOM_INT_REV_NO"] = bom_int_rev_no;
                        dr["ORDER_ID"] = iOrderID;
                    }

                    // Only a newly created row is added. AcceptChanges then marks every row
                    // Unchanged, so the RowState of the table no longer shows this insert or edit
                    // as pending.
                    if (!bIsItemExists)
                        oDsItemDtls.Tables[0].Rows.Add(dr);
                    
                    oDsItemDtls.AcceptChanges();
                    iRetVal = 1;
                }
            }
            catch (Exception exp)
            {
                // Callers receive a plain Exception carrying only the original message.
                throw new Exception(exp.Message);
            }
            return iRetVal;
        }

        /// <summary>
        /// This procedure will return next item no.
        /// </summary>
        public string GetNextItemNo(int iIncrBy, int iOriginalParentBOMID)
        {
            // Reads the highest non-deleted ITEM_NO under the parent BOM, adds iIncrBy, or 1 when
            // iIncrBy is not positive, and pads the result to four digits. For example, a maximum
            // of 20 with an increment of 10 gives "0030". With no rows, ISNULL yields 0, so an
            // increment of 10 gives "0010" and an increment of 0 gives "0001". When the lookup
            // does not report success, the empty string is returned.
            string sRetVal = string.Empty;
            string sCond = string.Empty;
            int iVal = 0;
            string sErr = string.Empty;
            try
            {
                sRetVal = string.Empty;

                sCond = " IS_DELETED=0 AND BOM_ID =" + iOriginalParentBOMID;

                if (CAccessGateway.GetFieldValue(" ISNULL(MAX(ITEM_NO),0) AS ITEM_VALUE ", "BOM_DTL", sCond, ref sRetVal, ref sErr) == CEnum.ReturnCodes.Success)
                {
                    // An empty value is mapped to "1", which pads to "0001".
                    if (sRetVal != "")
                    {
                        if (iIncrBy > 0)
                        {
                            iVal = Convert.ToInt32(sRetVal) + iIncrBy;
                        }
                        else
                        {
                            iVal = Convert.ToInt32(sRetVal) + 1;
                        }

                        sRetVal = iVal.ToString();
                    }
                    else
                    {
                        sRetVal = "1";
                    }

                    // PadLeft only adds zeros. A value with five or more digits, such as 12345, is
                    // returned unchanged.
                    sRetVal = sRetVal.ToString().PadLeft(4, '0');
                }
            }
            catch (Exception exp)
            {
                // Exceptions, such as a non-numeric maximum, are shown in a message box instead of
                // being thrown. The method then returns whatever sRetVal held at that point.
                MessageBox.Show(exp.Message, CAccessGateway.msAppName, MessageBoxButtons.OK,
                    MessageBoxIcon.Exclamation);
            }
            return sRetVal;
        }

        public int CanAddChildBOM(int iParentBOMId, int iChildBOMId, ref string rsErr)
        {
            // The status is 1 only when both header rows exist and their key attributes match;
            // every other outcome, including errors, leaves -1.
            int iStatus = -1;
            DataSet oDs = new DataSet();
            string[] saFilter = new string[2];
            string sErr = string.Empty;

            try
            {
                // The two queries produce two tables in this order, parent then child. They are
                // renamed to PARENT_BOM and CHILD_BOM so the comparisons below can address them by
                // name.
                saFilter[0] = "*, SELECT * FROM BOM_HDR WHERE BOM_ID = " + iParentBOMId;
                saFilter[1] = "*, SELECT * FROM BOM_HDR WHERE BOM_ID = " + iChildBOMId;

                if (CAccessGateway.GetData(saFilter, ref oDs, ref sErr) == CEnum.ReturnCodes.Success)
                {
                    if (oDs != null && oDs.Tables.Count == 2)
                    {
                        oDs.Tables[0].TableName = "PARENT_BOM";
                        oDs.Tables[1].TableName = "CHILD_BOM";

                        oDs.AcceptChanges();

                        // Only the first row of each table is compared. A missing parent or child
                        // header leaves the status at -1 without setting rsErr.
                        if (oDs.Tables["PARENT_BOM"].Rows.Count > 0 && oDs.Tables["CHILD_BOM"].Rows.Count > 0)
                        {
                            // A parent with IS_VARIANT 0 needs matching usage, variant flag,
                            // alternative and plant. A variant parent must also match
                            // BOM_GROUP_ID.
                            if (Convert.ToInt32(oDs.Tables["PARENT_BOM"].Rows[0]["IS_VARIANT"].ToString()) == 0)
                            {
                                if (Convert.ToInt32(oDs.Tables["PARENT_BOM"].Rows[0]["BOM_USAGE_ID"].ToString()) == Convert.ToInt32(oDs.Tables["CHILD_BOM"].Rows[0]["BOM_USAGE_ID"].ToString())
                                && Convert.ToInt32(oDs.Tables["PARENT_BOM"].Rows[0]["IS_VARIANT"].ToString()) == Convert.ToInt32(oDs.Tables["CHILD_BOM"].Rows[0]["IS_VARIANT"].ToString())
                                && Convert.ToInt32(oDs.Tables["PARENT_BOM"].Rows[0]["BOM_ALT"].ToString()) == Convert.ToInt32(oDs.Tables["CHILD_BOM"].Rows[0]["BOM_ALT"].ToString())
                                && Convert.ToInt32(oDs.Tables["PARENT_BOM"].Rows[0]["PLANT_ID"].ToString()) == Convert.ToInt32(oDs.Tables["CHILD_BOM"].Rows[0]["PLANT_ID"].ToString()))
                                {
                                    iStatus = 1;
                                }
                            }
                            else
                            {
                                if (Convert.ToInt32(oDs.Tables["PARENT_BOM"].Rows[0]["BOM_USAGE_ID"].ToString()) == Convert.ToInt32(oDs.Tables["CHILD_BOM"].Rows[0]["BOM_USAGE_ID"].ToString())
                               && Convert.ToInt32(oDs.Tables["PARENT_BOM"].Rows[0]["IS_VARIANT"].ToString()) == Convert.ToInt32(oDs.Tables["CHILD_BOM"].Rows[0]["IS_VARIANT"].ToString())
                               && Convert.ToInt32(oDs.Tables["PARENT_BOM"].Rows[0]["BOM_ALT"].ToString()) == Convert.ToInt32(oDs.Tables["CHILD_BOM"].Rows[0]["BOM_ALT"].ToString())
                               && Convert.ToInt32(oDs.Tables["PARENT_BOM"].Rows[0]["BOM_GROUP_ID"].ToString()) == Convert.ToInt32(oDs.Tables["CHILD_BOM"].Rows[0]["BOM_GROUP_ID"].ToString())
                               && Convert.ToInt32(oDs.Tables["PARENT_BOM"].Rows[0]["PLANT_ID"].ToString()) == Convert.ToInt32(oDs.Tables["CHILD_BOM"].Rows[0]["PLANT_ID"].ToString()))
                                {
                                    iStatus = 1;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // A failed query with an empty error text returns -1 silently and leaves rsErr
                    // unchanged.
                    if (sErr != "")
                    {
                        throw new Exception(sErr);
                    }
                }
            }
            catch (Exception exc)
            {
                // Exceptions, including a Convert.ToInt32 failure on an empty header column, are
                // reported only through rsErr, and the status stays -1.
                rsErr = exc.Message;
            }
            finally
            {
                // Clearing these locals in finally has no effect on the returned status.
                oDs = null;
                sErr = null;
                saFilter = null;
            }

            return iStatus;
        }


        /// <summary>
        /// Sets sSubItemNo to the EXTERNAL_SERIES_ID of the first row in the first table whose
        /// SUB_ITEM_VAL equals the indicator's integer value and whose INTERNAL_SERIES_ID equals
        /// iInteralID. The output is emptied first, so a null dataset, an empty table or no match
        /// all yield an empty string.
        /// </summary>
        public void SetSubItemNo(CEnum.ItemIndicator eItemIndicator,int iInteralID, DataSet oDsSubItemSeries, ref string sSubItemNo)
        {
            DataRow[] oDrResult = null;
            try
            {
                sSubItemNo = string.Empty;
                if (oDsSubItemSeries != null && oDsSubItemSeries.Tables.Count > 0 && oDsSubItemSeries.Tables[0].Rows.Count > 0)
                {
                    // The filter is a DataTable.Select expression built from two integers, so it
                    // matches exact numeric values only.
                    oDrResult = oDsSubItemSeries.Tables[0].Select("SUB_ITEM_VAL =" + (int)eItemIndicator + " AND INTERNAL_SERIES_ID =" + iInteralID + "");
                    
                    if (oDrResult.Length > 0)
                    {
                        sSubItemNo = oDrResult[0]["EXTERNAL_SERIES_ID"].ToString();
                    }
                }
            }
            catch (Exception exc)
            {
                // Filter or column errors reach the caller as a plain Exception carrying only the
                // message.
                throw new Exception(exc.Message);
            }
        }
    }
}
