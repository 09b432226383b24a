/*
 * Turns the first row of a caller's DataSet into literal SQL text to add or rewrite a
 * bill-of-materials line, and asks the database for a parent-child integrity count.
 * CreateRedLine_BOMDtl draws a new id from SYS_COUNTERS and inserts a REDLINE_BOM_DTL row.
 * UpdateBomDtl picks a row by primary key and rewrites the matching BOM_DTL row, and
 * CheckIntegrity runs BOM_INTEGRAL and reads one number. The insert and update share the instance
 * fields ssql and sErr, replacing ssql with a new one-element array and clearing sErr before
 * gateway calls. Every failure is raised as an exception inside the method, caught, and turned
 * into an Error return with its message copied into a ref string.
 */
namespace WBizLogics
{
    using System;
    using System.Data;
    using System.Globalization;
    using WMsg;

    public partial class CBom
    {
        /// <summary>
        /// Inserts one proposed line item into REDLINE_BOM_DTL from the first row of the first
        /// table only; any further rows are ignored. Returns Success only after the insert
        /// succeeds. A null or empty DataSet returns Error and leaves CreateMsg unchanged.
        /// </summary>
        public CEnum.ReturnCodes CreateRedLine_BOMDtl(ref int viITemID, ref DataSet oDsItemInfo, ref string CreateMsg)
        {
            // Result buffer that CAccessGateway.ExecuteSQL takes by reference next to the
            // statement array.
            string[] sResult = new string[1];
            // Starts at 0. GetNextID overwrites it by reference before any row value is read.
            int iRedlineID = 0;
            int iItemID = 0;
            System.Data.DataRow tRows = null;
            // Starts as Error and changes only on the last step of the success path, so every
            // caught exception returns Error whatever stage it came from.
            CEnum.ReturnCodes tOperationResult = CEnum.ReturnCodes.Error;
            // A fresh one-element array on each call. The whole INSERT is built in ssql[0] by
            // string concatenation and the array is what ExecuteSQL receives, so statement text
            // from an earlier call on this instance is never carried over.
            this.ssql = new string[1];
            try
            {
                // All three checks run before the counter call, so an empty or missing table never
                // draws a new BOM_REDLINE_ID. The && chain stops at the first false test, so
                // Tables[0] is not indexed when Tables is empty.
                if ((oDsItemInfo != null) && (oDsItemInfo.Tables.Count > 0) && (oDsItemInfo.Tables[0].Rows.Count > 0))
                {
                    // Cleared so that if GetNextID reports Error, the exception message holds only
                    // the text that call wrote.
                    this.sErr = string.Empty;
                    // The new BOM_REDLINE_ID comes from the SYS_COUNTERS counter before any SQL is
                    // built. It is both the key of the inserted row and the value handed back
                    // through viITemID.
                    if (CAccessGateway.GetNextID("NEXT_BOM_REDLINE_ID", "SYS_COUNTERS", ref iRedlineID, ref this.sErr) == CEnum.ReturnCodes.Error)
                    {
                        // Throwing here stops before any row data is read. The catch copies the
                        // counter's message to CreateMsg, and viITemID keeps the value the caller
                        // passed in.
                        throw new System.Exception(this.sErr);
                    }
                    // Only row 0 of table 0 is used. Every value below is read from this one row
                    // by column name, so a missing column makes the DataRow indexer throw
                    // ArgumentException and the method returns Error.
                    tRows = oDsItemInfo.Tables[0].Rows[0];
                    // Keeps the incoming ITEM_ID so it can be written back to the row after the
                    // insert.
                    iItemID = Convert.ToInt32(tRows["ITEM_ID"].ToString());
                    // Whether the column exists decides the column list. The OLD_CHILD_PART_ID
                    // value is appended right after SUB_ITEM_NO, so its position in VALUES matches
                    // its position in the list.
                    if (oDsItemInfo.Tables[0].Columns.Contains("OLD_CHILD_PART_ID"))
                    {
                        // The ten leading values after VALUES ( are required. Each one is
                        // converted with Convert.ToInt32 from its text, or quoted as N'...' for
                        // SUB_ITEM_NO, with no NULL branch. An empty or DBNull CR_ID, REQUEST_ID,
                        // ITEM_MODE, ITEM_ID, BOM_ID, CHILD_PART_ID, ITEM_NO or OLD_CHILD_PART_ID
                        // therefore throws FormatException. For example, BOM_REDLINE_ID 501 and
                        // CR_ID "12" start the list as 501,12. The statement stays open here, and
                        // its closing parenthesis comes only after the plant id.
                        this.ssql[0] = " INSERT INTO REDLINE_BOM_DTL  (BOM_REDLINE_ID,CR_ID,REQUEST_ID,ITEM_MODE,ITEM_ID,BOM_ID,CHILD_PART_ID, ITEM_NO,SUB_ITEM_NO,OLD_CHILD_PART_ID,CHILD_BOM_ID, STD_BOM_ITEM_ID,ITEM_CAT_ID,ITEM_INDICATOR, BASE_QTY,BASE_UOM_CODE,QTY_AS_REQD, VAR_SIZE1,VAR_SIZE2,VAR_SIZE3, VAR_SIZE4,VAR_SIZE5,VAR_SIZE6, VAR_SIZE7,VAR_SIZE8,VAR_SIZE9, NET_VOLUME, CONV_UOM1,CONV_FACT1,CONV_VOL1, CONV_UOM2,CONV_FACT2,CONV_VOL2, CONV_UOM3,CONV_FACT3,CONV_VOL3, CONV_UOM4,CONV_FACT4,CONV_VOL4, CONV_UOM5,CONV_FACT5,CONV_VOL5, TEXT_ITEM1,TEXT_ITEM2,CIRCUIT_REF, WEIGHT_UOM,SOURCE_ID,ITEM_QTY, SHAPE_ID,GROSS_WEIGHT,LAST_MODIFIED_BOM_INT_REV_NO,ORDER_ID, IS_NON_MOUNTED, IS_DELETED, PLANT_ID) VALUES (" + iRedlineID + "," + Convert.ToInt32(tRows["CR_ID"].ToString()) + "," + Convert.ToInt32(tRows["REQUEST_ID"].ToString()) + "," + Convert.ToInt32(tRows["ITEM_MODE"].ToString()) + "," + Convert.ToInt32(tRows["ITEM_ID"].ToString()) + "," + Convert.ToInt32(tRows["BOM_ID"].ToString()) + "," + Convert.ToInt32(tRows["CHILD_PART_ID"].ToString()) + "," + Convert.ToInt32(tRows["ITEM_NO"].ToString()) + ",N'" + CAccessGateway.CompileSQL(tRows["SUB_ITEM_NO"].ToString()) + "'," + Convert.ToInt32(tRows["OLD_CHILD_PART_ID"].ToString());
                    }
                    else
                    {
                        // Same column list and leading values without OLD_CHILD_PART_ID, so nine
                        // values in all. Both branches end just after the closing quote of
                        // SUB_ITEM_NO, so every append below is shared and lines up with either
                        // list.
                        this.ssql[0] = " INSERT INTO REDLINE_BOM_DTL  (BOM_REDLINE_ID,CR_ID,REQUEST_ID,ITEM_MODE,ITEM_ID,BOM_ID,CHILD_PART_ID, ITEM_NO,SUB_ITEM_NO,CHILD_BOM_ID, STD_BOM_ITEM_ID,ITEM_CAT_ID,ITEM_INDICATOR, BASE_QTY,BASE_UOM_CODE,QTY_AS_REQD, VAR_SIZE1,VAR_SIZE2,VAR_SIZE3, VAR_SIZE4,VAR_SIZE5,VAR_SIZE6, VAR_SIZE7,VAR_SIZE8,VAR_SIZE9, NET_VOLUME, CONV_UOM1,CONV_FACT1,CONV_VOL1, CONV_UOM2,CONV_FACT2,CONV_VOL2, CONV_UOM3,CONV_FACT3,CONV_VOL3, CONV_UOM4,CONV_FACT4,CONV_VOL4, CONV_UOM5,CONV_FACT5,CONV_VOL5, TEXT_ITEM1,TEXT_ITEM2,CIRCUIT_REF, WEIGHT_UOM,SOURCE_ID,ITEM_QTY, SHAPE_ID,GROSS_WEIGHT,LAST_MODIFIED_BOM_INT_REV_NO,ORDER_ID, IS_NON_MOUNTED, IS_DELETED, PLANT_ID) VALUES (" + iRedlineID + "," + Convert.ToInt32(tRows["CR_ID"].ToString()) + "," + Convert.ToInt32(tRows["REQUEST_ID"].ToString()) + "," + Convert.ToInt32(tRows["ITEM_MODE"].ToString()) + "," + Convert.ToInt32(tRows["ITEM_ID"].ToString()) + "," + Convert.ToInt32(tRows["BOM_ID"].ToString()) + "," + Convert.ToInt32(tRows["CHILD_PART_ID"].ToString()) + "," + Convert.ToInt32(tRows["ITEM_NO"].ToString()) + ",N'" + CAccessGateway.CompileSQL(tRows["SUB_ITEM_NO"].ToString()) + "'";
                    }
                    // A DBNull value's ToString() is an empty string, so this test treats both
                    // DBNull and empty text as SQL NULL. The same holds for every optional field
                    // below.
                    if (tRows["CHILD_BOM_ID"].ToString() != "")
                    {
                        // Convert.ToInt32 on text accepts only integer text. "12" becomes 12,
                        // while "12.0" or "1e3" throws FormatException and no SQL is run.
                        this.ssql[0] = this.ssql[0] + "," + Convert.ToInt32(tRows["CHILD_BOM_ID"].ToString());
                    }
                    else
                    {
                        // An unquoted NULL still fills the CHILD_BOM_ID slot, so the number of
                        // values keeps matching the number of columns.
                        this.ssql[0] = this.ssql[0] + ",NULL";
                    }
                    // STD_BOM_ITEM_ID, ITEM_CAT_ID and ITEM_INDICATOR have no NULL branch. An
                    // empty or DBNull value makes Convert.ToInt32 throw, and the method returns
                    // Error with that message.
                    this.ssql[0] = this.ssql[0] + "," + Convert.ToInt32(tRows["STD_BOM_ITEM_ID"].ToString()) + "," + Convert.ToInt32(tRows["ITEM_CAT_ID"].ToString()) + "," + Convert.ToInt32(tRows["ITEM_INDICATOR"].ToString());
                    // Quantity-like fields go through ToSqlNumber, which receives the cell object
                    // itself rather than its text. ToString is used only for the emptiness test.
                    if (tRows["BASE_QTY"].ToString() != "")
                    {
                        this.ssql[0] = this.ssql[0] + "," + ToSqlNumber(tRows["BASE_QTY"]);
                    }
                    else
                    {
                        this.ssql[0] = this.ssql[0] + ",NULL";
                    }
                    // BASE_UOM_CODE is always written as a quoted string, so an empty value is
                    // stored as an empty string, not NULL. QTY_AS_REQD is required in the same way
                    // as the ids above.
                    this.ssql[0] = this.ssql[0] + ",N'" + CAccessGateway.CompileSQL(tRows["BASE_UOM_CODE"].ToString()) + "'," + Convert.ToInt32(tRows["QTY_AS_REQD"].ToString());
                    // VAR_SIZE1 to VAR_SIZE9 each append exactly one value, whichever branch runs.
                    // For example, an empty VAR_SIZE1 and a filled VAR_SIZE2 add ,NULL and then
                    // the ToSqlNumber text for VAR_SIZE2, so each value still lands in its own
                    // column.
                    if (tRows["VAR_SIZE1"].ToString() != "")
                    {
                        this.ssql[0] = this.ssql[0] + "," + ToSqlNumber(tRows["VAR_SIZE1"]);
                    }
                    else
                    {
                        this.ssql[0] = this.ssql[0] + ",NULL";
                    }
                    if (tRows["VAR_SIZE2"].ToString() != "")
                    {
                        this.ssql[0] = this.ssql[0] + "," + ToSqlNumber(tRows["VAR_SIZE2"]);
                    }
                    else
                    {
                        this.ssql[0] = this.ssql[0] + ",NULL";
                    }
                    if (tRows["VAR_SIZE3"].ToString() != "")
                    {
                        this.ssql[0] = this.ssql[0] + "," + ToSqlNumber(tRows["VAR_SIZE3"]);
                    }
                    else
                    {
                        this.ssql[0] = this.ssql[0] + ",NULL";
                    }
                    if (tRows["VAR_SIZE4"].ToString() != "")
                    {
                        this.ssql[0] = this.ssql[0] + "," + ToSqlNumber(tRows["VAR_SIZE4"]);
                    }
                    else
                    {
                        this.ssql[0] = this.ssql[0] + ",NULL";
                    }
                    if (tRows["VAR_SIZE5"].ToString() != "")
                    {
                        this.ssql[0] = this.ssql[0] + "," + ToSqlNumber(tRows["VAR_SIZE5"]);
                    }
                    else
                    {
                        this.ssql[0] = this.ssql[0] + ",NULL";
                    }
                    if (tRows["VAR_SIZE6"].ToString() != "")
                    {
                        this.ssql[0] = this.ssql[0] + "," + ToSqlNumber(tRows["VAR_SIZE6"]);
                    }
                    else
                    {
                        this.ssql[0] = this.ssql[0] + ",NULL";
                    }
                    if (tRows["VAR_SIZE7"].ToString() != "")
                    {
                        this.ssql[0] = this.ssql[0] + "," + ToSqlNumber(tRows["VAR_SIZE7"]);
                    }
                    else
                    {
                        this.ssql[0] = this.ssql[0] + ",NULL";
                    }
                    if (tRows["VAR_SIZE8"].ToString() != "")
                    {
                        this.ssql[0] = this.ssql[0] + "," + ToSqlNumber(tRows["VAR_SIZE8"]);
                    }
                    else
                    {
                        this.ssql[0] = this.ssql[0] + ",NULL";
                    }
                    if (tRows["VAR_SIZE9"].ToString() != "")
                    {
                        this.ssql[0] = this.ssql[0] + "," + ToSqlNumber(tRows["VAR_SIZE9"]);
                    }
                    else
                    {
                        this.ssql[0] = this.ssql[0] + ",NULL";
                    }
                    // NET_VOLUME closes the numeric block before the five conversion triples and
                    // follows the same empty-means-NULL rule.
                    if (tRows["NET_VOLUME"].ToString() != "")
                    {
                        this.ssql[0] = this.ssql[0] + "," + ToSqlNumber(tRows["NET_VOLUME"]);
                    }
                    else
                    {
                        this.ssql[0] = this.ssql[0] + ",NULL";
                    }
                    // From here to ORDER_ID each value is appended in the exact order of the
                    // column list. Adding, removing or reordering a field here means changing both
                    // INSERT column lists to match.
                    if (tRows["CONV_UOM1"].ToString() != "")
                    {
                        // Unlike BASE_UOM_CODE, each CONV_UOM value is quoted only when it is not
                        // empty. An empty unit is stored as NULL, not as an empty string.
                        this.ssql[0] = this.ssql[0] + ",N'" + CAccessGateway.CompileSQL(tRows["CONV_UOM1"].ToString()) + "'";
                    }
                    else
                    {
                        this.ssql[0] = this.ssql[0] + ",NULL";
                    }
                    // Conversion factor and volume are numeric and unquoted. The triple UOM, FACT,
                    // VOL repeats in that order for indexes 1 to 5, which adds fifteen values in
                    // all.
                    if (tRows["CONV_FACT1"].ToString() != "")
                    {
                        this.ssql[0] = this.ssql[0] + "," + ToSqlNumber(tRows["CONV_FACT1"]);
                    }
                    else
                    {
                        this.ssql[0] = this.ssql[0] + ",NULL";
                    }
                    if (tRows["CONV_VOL1"].ToString() != "")
                    {
                        this.ssql[0] = this.ssql[0] + "," + ToSqlNumber(tRows["CONV_VOL1"]);
                    }
                    else
                    {
                        this.ssql[0] = this.ssql[0] + ",NULL";
                    }
                    // Second conversion triple. Its three values reach CONV_UOM2, CONV_FACT2 and
                    // CONV_VOL2 only because the appends keep the same order as the column list.
                    if (tRows["CONV_UOM2"].ToString() != "")
                    {
                        this.ssql[0] = this.ssql[0] + ",N'" + CAccessGateway.CompileSQL(tRows["CONV_UOM2"].ToString()) + "'";
                    }
                    else
                    {
                        this.ssql[0] = this.ssql[0] + ",NULL";
                    }
                    if (tRows["CONV_FACT2"].ToString() != "")
                    {
                        this.ssql[0] = this.ssql[0] + "," + ToSqlNumber(tRows["CONV_FACT2"]);
                    }
                    else
                    {
                        this.ssql[0] = this.ssql[0] + ",NULL";
                    }
                    if (tRows["CONV_VOL2"].ToString() != "")
                    {
                        this.ssql[0] = this.ssql[0] + "," + ToSqlNumber(tRows["CONV_VOL2"]);
                    }
                    else
                    {
                        this.ssql[0] = this.ssql[0] + ",NULL";
                    }
                    if (tRows["CONV_UOM3"].ToString() != "")
                    {
                        this.ssql[0] = this.ssql[0] + ",N'" + CAccessGateway.CompileSQL(tRows["CONV_UOM3"].ToString()) + "'";
                    }
                    else
                    {
                        this.ssql[0] = this.ssql[0] + ",NULL";
                    }
                    if (tRows["CONV_FACT3"].ToString() != "")
                    {
                        this.ssql[0] = this.ssql[0] + "," + ToSqlNumber(tRows["CONV_FACT3"]);
                    }
                    else
                    {
                        this.ssql[0] = this.ssql[0] + ",NULL";
                    }
                    if (tRows["CONV_VOL3"].ToString() != "")
                    {
                        this.ssql[0] = this.ssql[0] + "," + ToSqlNumber(tRows["CONV_VOL3"]);
                    }
                    else
                    {
                        this.ssql[0] = this.ssql[0] + ",NULL";
                    }
                    if (tRows["CONV_UOM4"].ToString() != "")
                    {
                        this.ssql[0] = this.ssql[0] + ",N'" + CAccessGateway.CompileSQL(tRows["CONV_UOM4"].ToString()) + "'";
                    }
                    else
                    {
                        this.ssql[0] = this.ssql[0] + ",NULL";
                    }
                    if (tRows["CONV_FACT4"].ToString() != "")
                    {
                        this.ssql[0] = this.ssql[0] + "," + ToSqlNumber(tRows["CONV_FACT4"]);
                    }
                    else
                    {
                        this.ssql[0] = this.ssql[0] + ",NULL";
                    }
                    if (tRows["CONV_VOL4"].ToString() != "")
                    {
                        this.ssql[0] = this.ssql[0] + "," + ToSqlNumber(tRows["CONV_VOL4"]);
                    }
                    else
                    {
                        this.ssql[0] = this.ssql[0] + ",NULL";
                    }
                    if (tRows["CONV_UOM5"].ToString() != "")
                    {
                        this.ssql[0] = this.ssql[0] + ",N'" + CAccessGateway.CompileSQL(tRows["CONV_UOM5"].ToString()) + "'";
                    }
                    else
                    {
                        this.ssql[0] = this.ssql[0] + ",NULL";
                    }
                    if (tRows["CONV_FACT5"].ToString() != "")
                    {
                        this.ssql[0] = this.ssql[0] + "," + ToSqlNumber(tRows["CONV_FACT5"]);
                    }
                    else
                    {
                        this.ssql[0] = this.ssql[0] + ",NULL";
                    }
                    if (tRows["CONV_VOL5"].ToString() != "")
                    {
                        this.ssql[0] = this.ssql[0] + "," + ToSqlNumber(tRows["CONV_VOL5"]);
                    }
                    else
                    {
                        this.ssql[0] = this.ssql[0] + ",NULL";
                    }
                    // TEXT_ITEM1, TEXT_ITEM2, CIRCUIT_REF and WEIGHT_UOM are text columns. The
                    // test compares against the exact empty string, so a single space counts as a
                    // value and is written as quoted text rather than NULL.
                    if (tRows["TEXT_ITEM1"].ToString() != "")
                    {
                        this.ssql[0] = this.ssql[0] + ",N'" + CAccessGateway.CompileSQL(tRows["TEXT_ITEM1"].ToString()) + "'";
                    }
                    else
                    {
                        this.ssql[0] = this.ssql[0] + ",NULL";
                    }
                    // TEXT_ITEM2 directly follows TEXT_ITEM1. Swapping these two blocks would
                    // store each text in the other's column.
                    if (tRows["TEXT_ITEM2"].ToString() != "")
                    {
                        this.ssql[0] = this.ssql[0] + ",N'" + CAccessGateway.CompileSQL(tRows["TEXT_ITEM2"].ToString()) + "'";
                    }
                    else
                    {
                        this.ssql[0] = this.ssql[0] + ",NULL";
                    }
                    if (tRows["CIRCUIT_REF"].ToString() != "")
                    {
                        this.ssql[0] = this.ssql[0] + ",N'" + CAccessGateway.CompileSQL(tRows["CIRCUIT_REF"].ToString()) + "'";
                    }
                    else
                    {
                        this.ssql[0] = this.ssql[0] + ",NULL";
                    }
                    if (tRows["WEIGHT_UOM"].ToString() != "")
                    {
                        this.ssql[0] = this.ssql[0] + ",N'" + CAccessGateway.CompileSQL(tRows["WEIGHT_UOM"].ToString()) + "'";
                    }
                    else
                    {
                        this.ssql[0] = this.ssql[0] + ",NULL";
                    }
                    // SOURCE_ID and SHAPE_ID are ids, but they go through ToSqlNumber like the
                    // quantities, not through Convert.ToInt32 like the leading ids.
                    if (tRows["SOURCE_ID"].ToString() != "")
                    {
                        this.ssql[0] = this.ssql[0] + "," + ToSqlNumber(tRows["SOURCE_ID"]);
                    }
                    else
                    {
                        this.ssql[0] = this.ssql[0] + ",NULL";
                    }
                    // ITEM_QTY is separate from BASE_QTY and QTY_AS_REQD, and each of the three is
                    // written to its own column.
                    if (tRows["ITEM_QTY"].ToString() != "")
                    {
                        this.ssql[0] = this.ssql[0] + "," + ToSqlNumber(tRows["ITEM_QTY"]);
                    }
                    else
                    {
                        this.ssql[0] = this.ssql[0] + ",NULL";
                    }
                    if (tRows["SHAPE_ID"].ToString() != "")
                    {
                        this.ssql[0] = this.ssql[0] + "," + ToSqlNumber(tRows["SHAPE_ID"]);
                    }
                    else
                    {
                        this.ssql[0] = this.ssql[0] + ",NULL";
                    }
                    if (tRows["GROSS_WEIGHT"].ToString() != "")
                    {
                        this.ssql[0] = this.ssql[0] + "," + ToSqlNumber(tRows["GROSS_WEIGHT"]);
                    }
                    else
                    {
                        this.ssql[0] = this.ssql[0] + ",NULL";
                    }
                    // In the insert, LAST_MODIFIED_BOM_INT_REV_NO is always part of the statement.
                    // UpdateBomDtl includes it only when sChanges is not empty.
                    if (tRows["LAST_MODIFIED_BOM_INT_REV_NO"].ToString() != "")
                    {
                        this.ssql[0] = this.ssql[0] + "," + ToSqlNumber(tRows["LAST_MODIFIED_BOM_INT_REV_NO"]);
                    }
                    else
                    {
                        this.ssql[0] = this.ssql[0] + ",NULL";
                    }
                    // ORDER_ID is the last optional value. After it only IS_NON_MOUNTED,
                    // IS_DELETED and the plant id remain, which matches the tail of the column
                    // list.
                    if (tRows["ORDER_ID"].ToString() != "")
                    {
                        this.ssql[0] = this.ssql[0] + "," + ToSqlNumber(tRows["ORDER_ID"]);
                    }
                    else
                    {
                        this.ssql[0] = this.ssql[0] + ",NULL";
                    }
                    // IS_NON_MOUNTED and IS_DELETED have no NULL branch and must hold numbers. The
                    // plant id is taken from CAccessGateway rather than from the row, and it
                    // closes the VALUES list.
                    this.ssql[0] = this.ssql[0] + "," + ToSqlNumber(tRows["IS_NON_MOUNTED"]) + "," + ToSqlNumber(tRows["IS_DELETED"]) + "," + CAccessGateway.miPlantID + ")";
                    // Cleared again so that on failure sErr holds only the text ExecuteSQL wrote,
                    // which the overflow test below reads.
                    this.sErr = string.Empty;
                    // Only a return of Error counts as failure. Any other return code goes on to
                    // the write-back.
                    if (CAccessGateway.ExecuteSQL(this.ssql, ref sResult, ref this.sErr) == CEnum.ReturnCodes.Error)
                    {
                        // A database overflow, such as a number too large for its column, is
                        // replaced with the user-facing message M_5429. Any other database error
                        // is passed on unchanged.
                        if (this.sErr.ToString().Contains("Arithmetic overflow error converting"))
                        {
                            // string.Contains is an ordinal, case-sensitive search. Only a message
                            // containing that exact phrase is replaced, and any other wording
                            // passes through as it is.
                            this.sErr = MsgManager.GetMessage("M_5429");
                        }
                        // The message, replaced or not, becomes CreateMsg through the catch below.
                        // The DataSet and viITemID are not touched on this path.
                        throw new System.Exception(this.sErr);
                    }
                    // Writes the saved ITEM_ID back onto the row after the insert.
                    oDsItemInfo.Tables[0].Rows[0]["ITEM_ID"] = iItemID;
                    // The column is removed only after a successful insert. A later call with the
                    // same DataSet therefore builds the statement without OLD_CHILD_PART_ID.
                    if (oDsItemInfo.Tables[0].Columns.Contains("OLD_CHILD_PART_ID"))
                    {
                        // Columns.Remove drops the column and its values from the caller's own
                        // table, so the caller sees the narrower schema after this call returns.
                        oDsItemInfo.Tables[0].Columns.Remove("OLD_CHILD_PART_ID");
                    }
                    // Marks the ITEM_ID write-back and the column removal as accepted, so the row
                    // reads as unchanged afterwards.
                    oDsItemInfo.AcceptChanges();
                    // viITemID returns the new redline id, not the item id.
                    viITemID = iRedlineID;
                    // Success is set only after the write-back, the column removal and
                    // AcceptChanges have all run without throwing.
                    tOperationResult = CEnum.ReturnCodes.Success;
                }
            }
            catch (System.Exception ex)
            {
                // An exception with an empty message leaves CreateMsg as the caller passed it in.
                if (ex.Message != "")
                {
                    // Conversion failures from Convert.ToInt32, missing-column errors and gateway
                    // messages all reach the caller through this one assignment.
                    CreateMsg = ex.Message;
                }
            }
            // viITemID and CreateMsg carry the other results. viITemID changes only on Success.
            return tOperationResult;
        }

        /// <summary>
        /// Updates the BOM_DTL row whose ITEM_ID is viITemID, using the values from the matching
        /// row in the first table. Returns Error without a message when the DataSet is empty or no
        /// row matches. Every optional field below is set to NULL when empty, so the row must carry
        /// the complete current state and not only the edited fields.
        /// </summary>
        public CEnum.ReturnCodes UpdateBomDtl(int viITemID, ref DataSet oDsItemInfo, string sChanges, ref string CreateMsg)
        {
            // Result buffer for ExecuteSQL, as in the insert.
            string[] sResult = new string[1];
            // Set by Rows.Find and stays null when no row has the key.
            System.Data.DataRow tRows = null;
            // Stays Error on every path except a completed ExecuteSQL, including the case where
            // Find matches nothing.
            CEnum.ReturnCodes tOperationResult = CEnum.ReturnCodes.Error;
            // Replaces the shared statement array. Its single slot starts null and is assigned in
            // full before any append.
            this.ssql = new string[1];
            try
            {
                // The same three-part guard as the insert. Unlike the insert, the row used need
                // not be the first, because it is chosen by key rather than by position.
                if ((oDsItemInfo != null) && (oDsItemInfo.Tables.Count > 0) && (oDsItemInfo.Tables[0].Rows.Count > 0))
                {
                    this.sErr = string.Empty;
                    // Rows.Find looks up the row by the table's primary key, so the table must
                    // have one. If it doesn't, the exception is caught and reported through
                    // CreateMsg.
                    tRows = oDsItemInfo.Tables[0].Rows.Find(viITemID);
                    // When the key is absent nothing is built or executed, so ssql[0] stays null
                    // and no partial UPDATE text is left behind.
                    if (tRows != null)
                    {
                        // QTY_AS_REQD has no NULL branch. An empty or DBNull value throws, and the
                        // update is not run.
                        this.ssql[0] = "UPDATE BOM_DTL SET QTY_AS_REQD=" + Convert.ToInt32(tRows["QTY_AS_REQD"].ToString());
                        // ITEM_NO and CHILD_PART_ID are left out of the statement when empty, so
                        // the stored values stay as they are instead of becoming NULL.
                        if (tRows["ITEM_NO"].ToString() != "")
                        {
                            // ITEM_NO is converted as Int16. A value outside -32768..32767 throws
                            // OverflowException before any SQL is run.
                            this.ssql[0] = this.ssql[0] + ", ITEM_NO=" + Convert.ToInt16(tRows["ITEM_NO"].ToString());
                        }
                        // When present, CHILD_PART_ID must be integer text. A non-integer value
                        // throws FormatException and the update is abandoned before any SQL runs.
                        if (tRows["CHILD_PART_ID"].ToString() != "")
                        {
                            this.ssql[0] = this.ssql[0] + ", CHILD_PART_ID=" + Convert.ToInt32(tRows["CHILD_PART_ID"].ToString());
                        }
                        // Each fragment from here on begins with a comma. That works only because
                        // the QTY_AS_REQD assignment always opens the SET list. Making that first
                        // assignment optional or moving it would leave a leading comma and invalid
                        // SQL.
                        if (tRows["BASE_QTY"].ToString() != "")
                        {
                            this.ssql[0] = this.ssql[0] + ", BASE_QTY=" + ToSqlNumber(tRows["BASE_QTY"]);
                        }
                        else
                        {
                            this.ssql[0] = this.ssql[0] + ", BASE_QTY=NULL";
                        }
                        // The spacing inside fragments varies, for example VAR_SIZE1 = against
                        // VAR_SIZE1= NULL. SQL ignores that whitespace, so the statement is the
                        // same either way.
                        if (tRows["VAR_SIZE1"].ToString() != "")
                        {
                            this.ssql[0] = this.ssql[0] + ", VAR_SIZE1 =" + ToSqlNumber(tRows["VAR_SIZE1"]); 
                        }
                        else
                        {
                            this.ssql[0] = this.ssql[0] + ", VAR_SIZE1= NULL";
                        }
                        if (tRows["VAR_SIZE2"].ToString() != "")
                        {
                            this.ssql[0] = this.ssql[0] + ", VAR_SIZE2 =" + ToSqlNumber(tRows["VAR_SIZE2"]); 
                        }
                        else
                        {
                            this.ssql[0] = this.ssql[0] + ", VAR_SIZE2= NULL";
                        }
                        if (tRows["VAR_SIZE3"].ToString() != "")
                        {
                            this.ssql[0] = this.ssql[0] + ", VAR_SIZE3 =" + ToSqlNumber(tRows["VAR_SIZE3"]); 
                        }
                        else
                        {
                            this.ssql[0] = this.ssql[0] + ", VAR_SIZE3= NULL";
                        }
                        if (tRows["VAR_SIZE4"].ToString() != "")
                        {
                            this.ssql[0] = this.ssql[0] + ", VAR_SIZE4 =" + ToSqlNumber(tRows["VAR_SIZE4"]); 
                        }
                        else
                        {
                            this.ssql[0] = this.ssql[0] + ", VAR_SIZE4= NULL";
                        }
                        if (tRows["VAR_SIZE5"].ToString() != "")
                        {
                            this.ssql[0] = this.ssql[0] + ", VAR_SIZE5 =" + ToSqlNumber(tRows["VAR_SIZE5"]); 
                        }
                        else
                        {
                            this.ssql[0] = this.ssql[0] + ", VAR_SIZE5= NULL";
                        }
                        if (tRows["VAR_SIZE6"].ToString() != "")
                        {
                            this.ssql[0] = this.ssql[0] + ", VAR_SIZE6 =" + ToSqlNumber(tRows["VAR_SIZE6"]); 
                        }
                        else
                        {
                            this.ssql[0] = this.ssql[0] + ", VAR_SIZE6= NULL";
                        }
                        if (tRows["VAR_SIZE7"].ToString() != "")
                        {
                            this.ssql[0] = this.ssql[0] + ", VAR_SIZE7 =" + ToSqlNumber(tRows["VAR_SIZE7"]); 
                        }
                        else
                        {
                            this.ssql[0] = this.ssql[0] + ", VAR_SIZE7= NULL";
                        }
                        if (tRows["VAR_SIZE8"].ToString() != "")
                        {
                            this.ssql[0] = this.ssql[0] + ", VAR_SIZE8 =" + ToSqlNumber(tRows["VAR_SIZE8"]); 
                        }
                        else
                        {
                            this.ssql[0] = this.ssql[0] + ", VAR_SIZE8= NULL";
                        }
                        if (tRows["VAR_SIZE9"].ToString() != "")
                        {
                            this.ssql[0] = this.ssql[0] + ", VAR_SIZE9 =" + ToSqlNumber(tRows["VAR_SIZE9"]); 
                        }
                        else
                        {
                            this.ssql[0] = this.ssql[0] + ", VAR_SIZE9= NULL";
                        }
                        if (tRows["NET_VOLUME"].ToString() != "")
                        {
                            this.ssql[0] = this.ssql[0] + ",NET_VOLUME=" + ToSqlNumber(tRows["NET_VOLUME"]); 
                        }
                        else
                        {
                            this.ssql[0] = this.ssql[0] + ",NET_VOLUME= NULL";
                        }
                        // A CONV_UOM value is quoted as N'...' after CompileSQL only when it is
                        // not empty. An empty unit becomes NULL, the same rule as in the insert.
                        if (tRows["CONV_UOM1"].ToString() != "")
                        {
                            this.ssql[0] = this.ssql[0] + ",CONV_UOM1=N'" + CAccessGateway.CompileSQL(tRows["CONV_UOM1"].ToString()) + "'"; 
                        }
                        else
                        {
                            this.ssql[0] = this.ssql[0] + ",CONV_UOM1=NULL";
                        }
                        // Factors and volumes are numeric and unquoted, and they repeat the UOM,
                        // FACT, VOL order for indexes 1 to 5. In an UPDATE each value is named by
                        // its column, so here the order does not have to match any list.
                        if (tRows["CONV_FACT1"].ToString() != "")
                        {
                            this.ssql[0] = this.ssql[0] + ",CONV_FACT1=" + ToSqlNumber(tRows["CONV_FACT1"]); 
                        }
                        else
                        {
                            this.ssql[0] = this.ssql[0] + ",CONV_FACT1=NULL";
                        }
                        if (tRows["CONV_VOL1"].ToString() != "")
                        {
                            this.ssql[0] = this.ssql[0] + ",CONV_VOL1=" + ToSqlNumber(tRows["CONV_VOL1"]); 
                        }
                        else
                        {
                            this.ssql[0] = this.ssql[0] + ",CONV_VOL1=NULL";
                        }
                        if (tRows["CONV_UOM2"].ToString() != "")
                        {
                            this.ssql[0] = this.ssql[0] + ",CONV_UOM2=N'" + CAccessGateway.CompileSQL(tRows["CONV_UOM2"].ToString()) + "'"; 
                        }
                        else
                        {
                            this.ssql[0] = this.ssql[0] + ",CONV_UOM2=NULL";
                        }
                        if (tRows["CONV_FACT2"].ToString() != "")
                        {
                            this.ssql[0] = this.ssql[0] + ",CONV_FACT2=" + ToSqlNumber(tRows["CONV_FACT2"]); 
                        }
                        else
                        {
                            this.ssql[0] = this.ssql[0] + ",CONV_FACT2=NULL";
                        }
                        if (tRows["CONV_VOL2"].ToString() != "")
                        {
                            this.ssql[0] = this.ssql[0] + ",CONV_VOL2=" + ToSqlNumber(tRows["CONV_VOL2"]); 
                        }
                        else
                        {
                            this.ssql[0] = this.ssql[0] + ",CONV_VOL2=NULL";
                        }
                        if (tRows["CONV_UOM3"].ToString() != "")
                        {
                            this.ssql[0] = this.ssql[0] + ",CONV_UOM3=N'" + CAccessGateway.CompileSQL(tRows["CONV_UOM3"].ToString()) + "'"; 
                        }
                        else
                        {
                            this.ssql[0] = this.ssql[0] + ",CONV_UOM3=NULL";
                        }
                        if (tRows["CONV_FACT3"].ToString() != "")
                        {
                            this.ssql[0] = this.ssql[0] + ",CONV_FACT3=" + ToSqlNumber(tRows["CONV_FACT3"]); 
                        }
                        else
                        {
                            this.ssql[0] = this.ssql[0] + ",CONV_FACT3=NULL";
                        }
                        if (tRows["CONV_VOL3"].ToString() != "")
                        {
                            this.ssql[0] = this.ssql[0] + ",CONV_VOL3=" + ToSqlNumber(tRows["CONV_VOL3"]); 
                        }
                        else
                        {
                            this.ssql[0] = this.ssql[0] + ",CONV_VOL3=NULL";
                        }
                        if (tRows["CONV_UOM4"].ToString() != "")
                        {
                            this.ssql[0] = this.ssql[0] + ",CONV_UOM4=N'" + CAccessGateway.CompileSQL(tRows["CONV_UOM4"].ToString()) + "'"; 
                        }
                        else
                        {
                            this.ssql[0] = this.ssql[0] + ",CONV_UOM4=NULL";
                        }
                        if (tRows["CONV_FACT4"].ToString() != "")
                        {
                            this.ssql[0] = this.ssql[0] + ",CONV_FACT4=" + ToSqlNumber(tRows["CONV_FACT4"]); 
                        }
                        else
                        {
                            this.ssql[0] = this.ssql[0] + ",CONV_FACT4=NULL";
                        }
                        if (tRows["CONV_VOL4"].ToString() != "")
                        {
                            this.ssql[0] = this.ssql[0] + ",CONV_VOL4=" + ToSqlNumber(tRows["CONV_VOL4"]); 
                        }
                        else
                        {
                            this.ssql[0] = this.ssql[0] + ",CONV_VOL4=NULL";
                        }
                        if (tRows["CONV_UOM5"].ToString() != "")
                        {
                            this.ssql[0] = this.ssql[0] + ",CONV_UOM5=N'" + CAccessGateway.CompileSQL(tRows["CONV_UOM5"].ToString()) + "'"; 
                        }
                        else
                        {
                            this.ssql[0] = this.ssql[0] + ",CONV_UOM5=NULL";
                        }
                        if (tRows["CONV_FACT5"].ToString() != "")
                        {
                            this.ssql[0] = this.ssql[0] + ",CONV_FACT5=" + ToSqlNumber(tRows["CONV_FACT5"]); 
                        }
                        else
                        {
                            this.ssql[0] = this.ssql[0] + ",CONV_FACT5=NULL";
                        }
                        if (tRows["CONV_VOL5"].ToString() != "")
                        {
                            this.ssql[0] = this.ssql[0] + ",CONV_VOL5=" + ToSqlNumber(tRows["CONV_VOL5"]); 
                        }
                        else
                        {
                            this.ssql[0] = this.ssql[0] + ",CONV_VOL5=NULL";
                        }
                        // Text fields follow the exact-empty rule, so text made only of whitespace
                        // is written as quoted text, not NULL.
                        if (tRows["TEXT_ITEM1"].ToString() != "")
                        {
                            this.ssql[0] = this.ssql[0] + ",TEXT_ITEM1=N'" + CAccessGateway.CompileSQL(tRows["TEXT_ITEM1"].ToString()) + "'"; 
                        }
                        else
                        {
                            this.ssql[0] = this.ssql[0] + ",TEXT_ITEM1=NULL";
                        }
                        if (tRows["TEXT_ITEM2"].ToString() != "")
                        {
                            this.ssql[0] = this.ssql[0] + ",TEXT_ITEM2=N'" + CAccessGateway.CompileSQL(tRows["TEXT_ITEM2"].ToString()) + "'"; 
                        }
                        else
                        {
                            this.ssql[0] = this.ssql[0] + ",TEXT_ITEM2=NULL";
                        }
                        if (tRows["CIRCUIT_REF"].ToString() != "")
                        {
                            this.ssql[0] = this.ssql[0] + ",CIRCUIT_REF=N'" + CAccessGateway.CompileSQL(tRows["CIRCUIT_REF"].ToString()) + "'"; 
                        }
                        else
                        {
                            this.ssql[0] = this.ssql[0] + ",CIRCUIT_REF=NULL";
                        }
                        if (tRows["WEIGHT_UOM"].ToString() != "")
                        {
                            this.ssql[0] = this.ssql[0] + ",WEIGHT_UOM=N'" + CAccessGateway.CompileSQL(tRows["WEIGHT_UOM"].ToString()) + "'"; 
                        }
                        else
                        {
                            this.ssql[0] = this.ssql[0] + ",WEIGHT_UOM=NULL";
                        }
                        // SOURCE_ID, ITEM_QTY, SHAPE_ID and GROSS_WEIGHT use ToSqlNumber and are
                        // cleared to NULL when empty.
                        if (tRows["SOURCE_ID"].ToString() != "")
                        {
                            this.ssql[0] = this.ssql[0] + ",SOURCE_ID=" + ToSqlNumber(tRows["SOURCE_ID"]); 
                        }
                        else
                        {
                            this.ssql[0] = this.ssql[0] + ",SOURCE_ID=NULL";
                        }
                        if (tRows["ITEM_QTY"].ToString() != "")
                        {
                            this.ssql[0] = this.ssql[0] + ",ITEM_QTY=" + ToSqlNumber(tRows["ITEM_QTY"]); 
                        }
                        else
                        {
                            this.ssql[0] = this.ssql[0] + ",ITEM_QTY=NULL";
                        }
                        if (tRows["SHAPE_ID"].ToString() != "")
                        {
                            this.ssql[0] = this.ssql[0] + ",SHAPE_ID=" + ToSqlNumber(tRows["SHAPE_ID"]); 
                        }
                        else
                        {
                            this.ssql[0] = this.ssql[0] + ",SHAPE_ID=NULL";
                        }
                        if (tRows["GROSS_WEIGHT"].ToString() != "")
                        {
                            this.ssql[0] = this.ssql[0] + ",GROSS_WEIGHT =" + ToSqlNumber(tRows["GROSS_WEIGHT"]); 
                        }
                        else
                        {
                            this.ssql[0] = this.ssql[0] + ",GROSS_WEIGHT =NULL";
                        }
                        // The revision number is written only when sChanges is not empty. A null
                        // sChanges also passes this test, because null is not equal to
                        // string.Empty.
                        if (sChanges != string.Empty)
                        {
                            // When sChanges is not empty, an empty revision cell clears the stored
                            // revision to NULL. When sChanges is empty, the column is left out and
                            // keeps its stored value. For example, sChanges "" with revision 7 in
                            // the row leaves the revision in BOM_DTL as it was.
                            if (tRows["LAST_MODIFIED_BOM_INT_REV_NO"].ToString() != "")
                            {
                                this.ssql[0] = this.ssql[0] + ",LAST_MODIFIED_BOM_INT_REV_NO =" + ToSqlNumber(tRows["LAST_MODIFIED_BOM_INT_REV_NO"]);
                            }
                            else
                            {
                                this.ssql[0] = this.ssql[0] + ",LAST_MODIFIED_BOM_INT_REV_NO=NULL";
                            }
                        }
                        // IS_NON_MOUNTED must hold a number. IS_DELETED is not part of this
                        // update. The WHERE clause uses the viITemID argument, not the row's
                        // ITEM_ID column.
                        this.ssql[0] = this.ssql[0] + ",IS_NON_MOUNTED = " + ToSqlNumber(tRows["IS_NON_MOUNTED"]) + " WHERE ITEM_ID=" + viITemID;
                        // Cleared so that the exception message after a failed ExecuteSQL carries
                        // only that call's text.
                        this.sErr = string.Empty;
                        // Unlike the insert, no overflow message is replaced here, so the database
                        // text goes to CreateMsg as it is.
                        if (CAccessGateway.ExecuteSQL(this.ssql, ref sResult, ref this.sErr) == CEnum.ReturnCodes.Error)
                        {
                            throw new System.Exception(this.sErr);
                        }
                        // Success leaves the DataSet as it was, with no AcceptChanges and no
                        // column removal, unlike CreateRedLine_BOMDtl.
                        tOperationResult = CEnum.ReturnCodes.Success;
                    }
                }
            }
            catch (System.Exception ex)
            {
                // An exception with an empty message keeps CreateMsg as the caller passed it in.
                if (ex.Message != "")
                {
                    CreateMsg = ex.Message;
                }
            }
            // Returns Success only when ExecuteSQL returned something other than Error. On every
            // other path it returns Error, with CreateMsg set when the exception carried a
            // message.
            return tOperationResult;
        }

        /// <summary>
        /// Asks the database whether placing viChildPartID under viParentPartID for the current
        /// plant breaks BOM integrity. bViolateIntegrity is true only when the first column of the
        /// first result row is greater than 0. An empty result counts as no violation and still
        /// returns Success.
        /// </summary>
        public CEnum.ReturnCodes CheckIntegrity(int viParentPartID, int viChildPartID, ref bool bViolateIntegrity, ref string CheckIntegrityMsg)
        {
            // One-element statement array for CAccessGateway.GetData, which fills psDs by
            // reference.
            string[] psSQL = new string[1];
            DataSet psDs = new DataSet();
            // Becomes Success only after the query ran and its result was read. Every caught
            // exception leaves it Error.
            CEnum.ReturnCodes tOperationResult = CEnum.ReturnCodes.Error;
            // Reset before the query, so a failed call never leaves a true value from an earlier
            // call.
            bViolateIntegrity = false;
            try
            {
                // The plant id is passed as the third argument, so the check is limited to the
                // current plant.
                psSQL[0] = "*, BOM_INTEGRAL " + viParentPartID.ToString() + " ," + viChildPartID.ToString() + "," + CAccessGateway.miPlantID;
                // A gateway Error becomes an exception whose message is sErr, and the catch copies
                // that text to CheckIntegrityMsg.
                if (CAccessGateway.GetData(psSQL, ref psDs, ref this.sErr) == CEnum.ReturnCodes.Error)
                {
                    throw new System.Exception(this.sErr);
                }
                // psDs is tested for null because GetData receives it by reference and can hand
                // back a different object. Tables.Count and Rows.Count are checked before row 0 is
                // indexed.
                if (((psDs != null) && (psDs.Tables.Count > 0)) && (psDs.Tables[0].Rows.Count > 0))
                {
                    // A non-numeric or DBNull first value throws here. The method then returns
                    // Error, and bViolateIntegrity stays false.
                    if (Convert.ToInt32(psDs.Tables[0].Rows[0][0].ToString()) > 0)
                    {
                        // For example, a first value of "0" keeps the flag false, while "2" sets
                        // it true. Only the first column of the first row is read.
                        bViolateIntegrity = true;
                    }
                }
                // Reached after a successful query whether or not a violation was found. Callers
                // read bViolateIntegrity for the outcome and the return code only for whether the
                // check ran.
                tOperationResult = CEnum.ReturnCodes.Success;
            }
            catch (System.Exception)
            {
                // The message comes from sErr, not from the exception. A failure after GetData
                // reports whatever text sErr last held.
                CheckIntegrityMsg = this.sErr;
            }
            finally
            {
                // Clears only the local reference to the result set. The DataSet is not disposed
                // here.
                psDs = null;
            }
            return tOperationResult;
        }
    }
}
