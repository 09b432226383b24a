/*
 * Turns each row of the first table in a dataset into one BOM_DTL insert statement for the given
 * BOM, then runs all of them in a single gateway call and reports the outcome through a ref
 * message. Each row gets a new line id from the SYS_COUNTERS counter before its statement is
 * built, so ids are reserved in row order. Statements go into the class's shared ssql array and
 * error text into the shared sErr field, so a call here replaces whatever another method of the
 * class left in them. The result is the gateway's return code held in iRet, or 0 when no statement
 * was run.
 */
using System;
using System.Data;
using Shared;

namespace WBizLogics
{
    public partial class CBom
    {
        /// <summary>
        /// Returns iRet. This is the gateway's code when the batch ran, including a negative code
        /// that caused the failure. It is 0 for a null, tableless or empty dataset, and for any
        /// exception raised before execution. CreateMsg is both read and written: one failure path
        /// appends its incoming text.
        /// </summary>
        public int BulckImportDtl(int riBOMId, ref System.Data.DataSet oDsBOM, ref string CreateMsg)
        {
            // Only element 0 is read after the call. It is converted to an integer to choose the
            // result message.
            string[] sMsg = new string[1];
            // Receives each reserved line id in turn. It is reused for every row, so after the
            // loop it holds the last id issued.
            int iItemID = 0;
            try
            {
                // iRet is a class member and can still hold a value from an earlier call. It is
                // cleared before any early exit so that a stale code is never returned.
                iRet = 0;
                if (oDsBOM != null)
                {
                    if (oDsBOM.Tables.Count > 0)
                    {
                        if (oDsBOM.Tables[0].Rows.Count > 0)
                        {
                            int RowCount = 0;
                            RowCount = oDsBOM.Tables[0].Rows.Count;
                            // One slot per table row. Slot RowCount holds the statement for the
                            // row at that position.
                            ssql = new string[RowCount];
                            // Starts at -1 because it is incremented before use, so the first row
                            // writes slot 0. With three rows the slots filled are 0, 1 and 2.
                            RowCount = -1;
                            iRet = 0;
                            foreach (System.Data.DataRow oRow in oDsBOM.Tables[0].Rows)
                            {
                                if (oRow.ToString().Length > 0)
                                {
                                    // Cleared for each row so that a failure message belongs to
                                    // the current row's id request. If a non-gateway step throws
                                    // instead, such as reading a column the table lacks, sErr is
                                    // empty and the caller receives an empty CreateMsg.
                                    sErr = "";
                                    RowCount = RowCount + 1;
                                    // Any return other than 1 aborts the whole import before
                                    // ExecuteSQL. No statement in the batch runs, not even for
                                    // rows that were already built.
                                    if (oTools.GetNextID("NEXT_ITEM_ID", "SYS_COUNTERS", ref iItemID, ref sErr) != 1) throw new Exception(sErr);
                                    // The values appended from here must follow the column list
                                    // exactly in count and order. A column added to the list needs
                                    // its value appended at the same position. CHILD_PART_ID has
                                    // no NULL branch, unlike the optional columns that follow.
                                    ssql[RowCount] = "Insert into BOM_DTL (BOM_ID,ITEM_ID,CHILD_PART_ID,CHILD_BOM_ID,ITEM_CAT_ID,SPARE_PART_IND_ID,BASE_QTY,BASE_UOM_CODE,QTY_AS_REQD,VAR_SIZE1,VAR_SIZE2,VAR_SIZE3,VAR_SIZE4,VAR_SIZE5,VAR_SIZE6,VAR_SIZE7,VAR_SIZE8,VAR_SIZE9,NET_VOLUME,CONV_UOM1,CONV_FACT1,CONV_VOL1,CONV_UOM2,CONV_FACT2,CONV_VOL2,CONV_UOM3,CONV_FACT3,CONV_VOL3,CONV_UOM4,CONV_FACT4,CONV_VOL4,CONV_UOM5,CONV_FACT5,CONV_VOL5, TEXT_ITEM1,TEXT_ITEM2,CIRCUIT_REF,CLASS_NO,CLASS_TYPE_ID,CLASS_CAT_ID,PROCESS_ID,SUPPLY_TYPE_ID,STORE_ID,DEPEND_ID,LAST_MODIFIED_BOM_INT_REV_NO,PLANT_ID ) VALUES (" + riBOMId + "," + iItemID + ", " + ToSqlNumber(oRow["CHILD_PART_ID"]);
                                    // Pattern for the optional numeric columns: DBNull or empty
                                    // text becomes SQL NULL, otherwise the text from ToSqlNumber
                                    // is used.
                                    if (oRow["CHILD_BOM_ID"] == System.DBNull.Value || oRow["CHILD_BOM_ID"].ToString() == "") ssql[RowCount] = ssql[RowCount] + ",NULL"; 
                                    else ssql[RowCount] = ssql[RowCount] + "," + ToSqlNumber(oRow["CHILD_BOM_ID"]);
                                    ssql[RowCount] = ssql[RowCount] + "," + ToSqlNumber(oRow["ITEM_CAT_ID"]);
                                    if (oRow["SPARE_PART_IND_ID"] == System.DBNull.Value || oRow["SPARE_PART_IND_ID"].ToString() == "") ssql[RowCount] = ssql[RowCount] + ",NULL";
                                    else ssql[RowCount] = ssql[RowCount] + "," + ToSqlNumber(oRow["SPARE_PART_IND_ID"]);
                                    if (oRow["BASE_QTY"] == System.DBNull.Value || oRow["BASE_QTY"].ToString() == "") ssql[RowCount] = ssql[RowCount] + ",NULL";
                                    else ssql[RowCount] = ssql[RowCount] + "," + ToSqlNumber(oRow["BASE_QTY"]);
                                    // Opens the quoted unit code but does not close it. The
                                    // closing quote is written by whichever QTY_AS_REQD branch
                                    // comes next, so both of those branches start with a quote.
                                    // Single quotes are doubled to keep the value inside the
                                    // literal, so ab'c becomes N'ab''c'. There is no NULL branch
                                    // here, so DBNull gives N''.
                                    ssql[RowCount] = ssql[RowCount] + ",N'" + oRow["BASE_UOM_CODE"].ToString().Replace("'", "''");
                                    if (oRow["QTY_AS_REQD"] == System.DBNull.Value || oRow["QTY_AS_REQD"].ToString() == "") ssql[RowCount] = ssql[RowCount] + "',NULL";
                                    else ssql[RowCount] = ssql[RowCount] + "'," + ToSqlNumber(oRow["QTY_AS_REQD"]);
                                    if (oRow["VAR_SIZE1"] == System.DBNull.Value || oRow["VAR_SIZE1"].ToString() == "") ssql[RowCount] = ssql[RowCount] + ",NULL";
                                    else ssql[RowCount] = ssql[RowCount] + "," + ToSqlNumber(oRow["VAR_SIZE1"]);
                                    if (oRow["VAR_SIZE2"] == System.DBNull.Value || oRow["VAR_SIZE2"].ToString() == "") ssql[RowCount] = ssql[RowCount] + ",NULL";
                                    else ssql[RowCount] = ssql[RowCount] + "," + ToSqlNumber(oRow["VAR_SIZE2"]);
                                    if (oRow["VAR_SIZE3"] == System.DBNull.Value || oRow["VAR_SIZE3"].ToString() == "") ssql[RowCount] = ssql[RowCount] + ",NULL";
                                    else ssql[RowCount] = ssql[RowCount] + "," + ToSqlNumber(oRow["VAR_SIZE3"]);
                                    if (oRow["VAR_SIZE4"] == System.DBNull.Value || oRow["VAR_SIZE4"].ToString() == "") ssql[RowCount] = ssql[RowCount] + ",NULL";
                                    else ssql[RowCount] = ssql[RowCount] + "," + ToSqlNumber(oRow["VAR_SIZE4"]);
                                    if (oRow["VAR_SIZE5"] == System.DBNull.Value || oRow["VAR_SIZE5"].ToString() == "") ssql[RowCount] = ssql[RowCount] + ",NULL";
                                    else ssql[RowCount] = ssql[RowCount] + "," + ToSqlNumber(oRow["VAR_SIZE5"]);
                                    if (oRow["VAR_SIZE6"] == System.DBNull.Value || oRow["VAR_SIZE6"].ToString() == "") ssql[RowCount] = ssql[RowCount] + ",NULL";
                                    else ssql[RowCount] = ssql[RowCount] + "," + ToSqlNumber(oRow["VAR_SIZE6"]);
                                    if (oRow["VAR_SIZE7"] == System.DBNull.Value || oRow["VAR_SIZE7"].ToString() == "") ssql[RowCount] = ssql[RowCount] + ",NULL";
                                    else ssql[RowCount] = ssql[RowCount] + "," + ToSqlNumber(oRow["VAR_SIZE7"]);
                                    if (oRow["VAR_SIZE8"] == System.DBNull.Value || oRow["VAR_SIZE8"].ToString() == "") ssql[RowCount] = ssql[RowCount] + ",NULL";
                                    else ssql[RowCount] = ssql[RowCount] + "," + ToSqlNumber(oRow["VAR_SIZE8"]);
                                    if (oRow["VAR_SIZE9"] == System.DBNull.Value || oRow["VAR_SIZE9"].ToString() == "") ssql[RowCount] = ssql[RowCount] + ",NULL";
                                    else ssql[RowCount] = ssql[RowCount] + "," + ToSqlNumber(oRow["VAR_SIZE9"]);
                                    if (oRow["NET_VOLUME"] == System.DBNull.Value || oRow["NET_VOLUME"].ToString() == "") ssql[RowCount] = ssql[RowCount] + ",NULL";
                                    else ssql[RowCount] = ssql[RowCount] + "," + ToSqlNumber(oRow["NET_VOLUME"]);
                                    // Conversion units are text, so a non-empty value becomes a
                                    // Unicode literal with its quotes doubled. An empty value
                                    // becomes NULL rather than N''.
                                    if (oRow["CONV_UOM1"] == System.DBNull.Value || oRow["CONV_UOM1"].ToString() == "") ssql[RowCount] = ssql[RowCount] + ",NULL";
                                    else ssql[RowCount] = ssql[RowCount] + ",N'" + oRow["CONV_UOM1"].ToString().Replace("'", "''") + "'";
                                    if (oRow["CONV_FACT1"] == System.DBNull.Value || oRow["CONV_FACT1"].ToString() == "") ssql[RowCount] = ssql[RowCount] + ",NULL";
                                    else ssql[RowCount] = ssql[RowCount] + "," + ToSqlNumber(oRow["CONV_FACT1"]);
                                    if (oRow["CONV_VOL1"] == System.DBNull.Value || oRow["CONV_VOL1"].ToString() == "") ssql[RowCount] = ssql[RowCount] + ",NULL";
                                    else ssql[RowCount] = ssql[RowCount] + "," + ToSqlNumber(oRow["CONV_VOL1"]);
                                    if (oRow["CONV_UOM2"] == System.DBNull.Value || oRow["CONV_UOM2"].ToString() == "") ssql[RowCount] = ssql[RowCount] + ",NULL";
                                    else ssql[RowCount] = ssql[RowCount] + ",N'" + oRow["CONV_UOM2"].ToString().Replace("'", "''") + "'";
                                    if (oRow["CONV_FACT2"] == System.DBNull.Value || oRow["CONV_FACT2"].ToString() == "") ssql[RowCount] = ssql[RowCount] + ",NULL";
                                    else ssql[RowCount] = ssql[RowCount] + "," + ToSqlNumber(oRow["CONV_FACT2"]);
                                    if (oRow["CONV_VOL2"] == System.DBNull.Value || oRow["CONV_VOL2"].ToString() == "") ssql[RowCount] = ssql[RowCount] + ",NULL";
                                    else ssql[RowCount] = ssql[RowCount] + "," + ToSqlNumber(oRow["CONV_VOL2"]);
                                    if (oRow["CONV_UOM3"] == System.DBNull.Value || oRow["CONV_UOM3"].ToString() == "") ssql[RowCount] = ssql[RowCount] + ",NULL";
                                    else ssql[RowCount] = ssql[RowCount] + ",N'" + oRow["CONV_UOM3"].ToString().Replace("'", "''") + "'";
                                    if (oRow["CONV_FACT3"] == System.DBNull.Value || oRow["CONV_FACT3"].ToString() == "") ssql[RowCount] = ssql[RowCount] + ",NULL";
                                    else ssql[RowCount] = ssql[RowCount] + "," + ToSqlNumber(oRow["CONV_FACT3"]);
                                    if (oRow["CONV_VOL3"] == System.DBNull.Value || oRow["CONV_VOL3"].ToString() == "") ssql[RowCount] = ssql[RowCount] + ",NULL";
                                    else ssql[RowCount] = ssql[RowCount] + "," + ToSqlNumber(oRow["CONV_VOL3"]);
                                    if (oRow["CONV_UOM4"] == System.DBNull.Value || oRow["CONV_UOM4"].ToString() == "") ssql[RowCount] = ssql[RowCount] + ",NULL";
                                    else ssql[RowCount] = ssql[RowCount] + ",N'" + oRow["CONV_UOM4"].ToString().Replace("'", "''") + "'";
                                    if (oRow["CONV_FACT4"] == System.DBNull.Value || oRow["CONV_FACT4"].ToString() == "") ssql[RowCount] = ssql[RowCount] + ",NULL";
                                    else ssql[RowCount] = ssql[RowCount] + "," + ToSqlNumber(oRow["CONV_FACT4"]);
                                    if (oRow["CONV_VOL4"] == System.DBNull.Value || oRow["CONV_VOL4"].ToString() == "") ssql[RowCount] = ssql[RowCount] + ",NULL";
                                    else ssql[RowCount] = ssql[RowCount] + "," + ToSqlNumber(oRow["CONV_VOL4"]);
                                    if (oRow["CONV_UOM5"] == System.DBNull.Value || oRow["CONV_UOM5"].ToString() == "") ssql[RowCount] = ssql[RowCount] + ",NULL";
                                    else ssql[RowCount] = ssql[RowCount] + ",N'" + oRow["CONV_UOM5"].ToString().Replace("'", "''") + "'";
                                    if (oRow["CONV_FACT5"] == System.DBNull.Value || oRow["CONV_FACT5"].ToString() == "") ssql[RowCount] = ssql[RowCount] + ",NULL";
                                    else ssql[RowCount] = ssql[RowCount] + "," + ToSqlNumber(oRow["CONV_FACT5"]);
                                    if (oRow["CONV_VOL5"] == System.DBNull.Value || oRow["CONV_VOL5"].ToString() == "") ssql[RowCount] = ssql[RowCount] + ",NULL";
                                    else ssql[RowCount] = ssql[RowCount] + "," + ToSqlNumber(oRow["CONV_VOL5"]);
                                    // These three text columns have no NULL branch. DBNull or
                                    // empty text is stored as N'', not NULL.
                                    ssql[RowCount] = ssql[RowCount] + ",N'" + oRow["TEXT_ITEM1"].ToString().Replace("'", "''") + "'";
                                    ssql[RowCount] = ssql[RowCount] + ",N'" + oRow["TEXT_ITEM2"].ToString().Replace("'", "''") + "'";
                                    ssql[RowCount] = ssql[RowCount] + ",N'" + oRow["CIRCUIT_REF"].ToString().Replace("'", "''") + "'";
                                    if (oRow["CLASS_NO"] == System.DBNull.Value || oRow["CLASS_NO"].ToString() == "") ssql[RowCount] = ssql[RowCount] + ",NULL";
                                    else ssql[RowCount] = ssql[RowCount] + "," + ToSqlNumber(oRow["CLASS_NO"]);
                                    if (oRow["CLASS_TYPE_ID"] == System.DBNull.Value || oRow["CLASS_TYPE_ID"].ToString() == "") ssql[RowCount] = ssql[RowCount] + ",NULL";
                                    else ssql[RowCount] = ssql[RowCount] + "," + ToSqlNumber(oRow["CLASS_TYPE_ID"]);
                                    if (oRow["CLASS_CAT_ID"] == System.DBNull.Value || oRow["CLASS_CAT_ID"].ToString() == "") ssql[RowCount] = ssql[RowCount] + ",NULL";
                                    else ssql[RowCount] = ssql[RowCount] + "," + ToSqlNumber(oRow["CLASS_CAT_ID"]);
                                    if (oRow["PROCESS_ID"] == System.DBNull.Value || oRow["PROCESS_ID"].ToString() == "") ssql[RowCount] = ssql[RowCount] + ",NULL";
                                    else ssql[RowCount] = ssql[RowCount] + "," + ToSqlNumber(oRow["PROCESS_ID"]);
                                    if (oRow["SUPPLY_TYPE_ID"] == System.DBNull.Value || oRow["SUPPLY_TYPE_ID"].ToString() == "") ssql[RowCount] = ssql[RowCount] + ",NULL";
                                    else ssql[RowCount] = ssql[RowCount] + "," + ToSqlNumber(oRow["SUPPLY_TYPE_ID"]);
                                    if (oRow["STORE_ID"] == System.DBNull.Value || oRow["STORE_ID"].ToString() == "") ssql[RowCount] = ssql[RowCount] + ",NULL";
                                    else ssql[RowCount] = ssql[RowCount] + "," + ToSqlNumber(oRow["STORE_ID"]);
                                    if (oRow["DEPEND_ID"] == System.DBNull.Value || oRow["DEPEND_ID"].ToString() == "") ssql[RowCount] = ssql[RowCount] + ",NULL";
                                    else ssql[RowCount] = ssql[RowCount] + "," + ToSqlNumber(oRow["DEPEND_ID"]);
                                    if (oRow["LAST_MODIFIED_BOM_INT_REV_NO"] == System.DBNull.Value || oRow["LAST_MODIFIED_BOM_INT_REV_NO"].ToString() == "") ssql[RowCount] = ssql[RowCount] + ",NULL";
                                    else ssql[RowCount] = ssql[RowCount] + "," + ToSqlNumber(oRow["LAST_MODIFIED_BOM_INT_REV_NO"]);
                                    // The plant id comes from the gateway's member, not from the
                                    // row. The closing parenthesis ends this row's VALUES list.
                                    ssql[RowCount] = ssql[RowCount] + "," + CAccessGateway.miPlantID + ")";
                                }
                            }

                            iRet = 0;
                            // Runs only after every row has been built, handing all statements to
                            // the gateway in one call. The gateway fills sMsg and sErr.
                            iRet = oTools.ExecuteSQL(oTools.Native, ssql, ref sMsg, ref sErr);
                            // Only a negative code counts as failure. Zero or positive continues
                            // to the message step after the try block.
                            if (iRet < 0)
                            {
                                throw new Exception(sErr);
                            }
                        }
                    }
                }
            }
            catch (System.Exception)
            {
                // Returns before the message step, replacing the caller's CreateMsg with sErr.
                // iRet is 0 if the failure came before execution, or the negative gateway code
                // otherwise.
                CreateMsg = sErr;
                return iRet;
            }
            // sMsg[0] chooses the message. With a null dataset or no rows it stays null, and
            // Convert.ToInt32 of a null string gives 0, so the failure text is set. A negative
            // value leaves CreateMsg as passed in. A non-numeric value throws here, outside the
            // try block.
            if (System.Convert.ToInt32(sMsg[0]) > 0)
            {
                CreateMsg = "BOM Created Successfully.  ";
            }
            else if (System.Convert.ToInt32(sMsg[0]) == 0)
            {
                // Prepends to the caller's incoming text. An incoming "x" becomes "Failed to
                // create BOM.  x".
                CreateMsg = "Failed to create BOM.  " + CreateMsg;
            }
            return iRet;
        }
    }
}
