 /*
  * Creates one BOM_DTL line from the first row of a supplied DataSet and copies that source item's
  * custom characteristic records onto the new line. CreateBOMDtl takes a new item id from the
  * NEXT_ITEM_ID counter in SYS_COUNTERS. It then builds a single INSERT string whose value list
  * follows the column list position by position, and runs it through CAccessGateway. Next it reads
  * the highest TABLE_ID in CUSTOM_CHAR_MSTR, and when that is above zero it runs a temp-table
  * batch that duplicates the source item's OBJECT_TYPE 8 rows under the new id. Only after both
  * steps is the new id written back into the row and the ref argument; any exception ends in
  * PermanentDeletion_BomItem and an Error return.
  */
 using System;
using System.Collections.Generic;
using System.Data;
using System.Collections;

using WMsg;


namespace WBizLogics
{
  public partial class CBom
  {
    #region Data Members

    /// <summary>
    /// Receives the error text that each CAccessGateway call writes back; it lives on the instance,
    /// so every call of CreateBOMDtl overwrites whatever the previous call left here.
    /// </summary>
    string sErr;
    /// <summary>
    /// Statement array handed to CAccessGateway; it first holds the INSERT, then the TABLE_ID
    /// query, and is finally replaced by an array sized to the queued characteristic-copy
    /// statements.
    /// </summary>
    string[] ssql;

    #endregion Data Members

    /// <summary>
    /// Returns Success only when the insert and any characteristic copy both ran, and then viITemID
    /// and the row's ITEM_ID hold the new id. A null DataSet, or one with no table or no rows, runs
    /// nothing and returns Error with CreateMsg untouched.
    /// </summary>
    public CEnum.ReturnCodes CreateBOMDtl(ref int viITemID, ref DataSet oDsItemInfo,ref string CreateMsg)
    {
      // One slot to match the single INSERT in ssql; it is reallocated later when the copy batch
      // has a different count.
      string[] iRowsAff = new string[1];
      int iItemlID = 0;
      DataRow row;
      CEnum.ReturnCodes retCode = CEnum.ReturnCodes.Error;
      // Reset to one slot on every call, since a previous call may have left a longer copy-batch
      // array here.
      ssql = new string[1];
      try
      {
        // Only Rows[0] of Tables[0] is used; any further rows are ignored.
        if (oDsItemInfo != null && oDsItemInfo.Tables.Count > 0 && oDsItemInfo.Tables[0].Rows.Count > 0)
        {

          #region Get Next ID

          sErr = string.Empty;
          // A failed counter lookup is turned into an exception, so its gateway text reaches
          // CreateMsg through the catch below.
          if (CAccessGateway.GetNextID("NEXT_ITEM_ID", "SYS_COUNTERS", ref iItemlID, ref sErr) == CEnum.ReturnCodes.Error)
          {
            throw (new Exception(sErr));
          }

          #endregion //Get Next ID

          #region InsertCommond

          row = oDsItemInfo.Tables[0].Rows[0];
        

          // Each value appended below must stay in the same position as its column in this list,
          // or values land in the wrong columns. Key columns go through Convert.ToInt32 with no
          // blank check, so an empty or non-integer value such as "3.5" throws FormatException and
          // ends in the catch.
          ssql[0] = " INSERT INTO BOM_DTL " +
                    " (ITEM_ID,BOM_ID,CHILD_PART_ID, ITEM_NO,SUB_ITEM_NO,CHILD_BOM_ID, STD_BOM_ITEM_ID,ITEM_CAT_ID,ITEM_INDICATOR, " +
                    " BASE_QTY,BASE_UOM_CODE,QTY_AS_REQD,UNIT_WEIGHT,NET_WEIGHT_UOM, VAR_SIZE1,VAR_SIZE2,VAR_SIZE3, " +
                    " VAR_SIZE4,VAR_SIZE5,VAR_SIZE6, VAR_SIZE7,VAR_SIZE8,VAR_SIZE9, NET_VOLUME, " +
                    " CONV_UOM1,CONV_FACT1,CONV_VOL1, CONV_UOM2,CONV_FACT2,CONV_VOL2, CONV_UOM3,CONV_FACT3,CONV_VOL3, " +
                    " CONV_UOM4,CONV_FACT4,CONV_VOL4, CONV_UOM5,CONV_FACT5,CONV_VOL5, " +
                    " TEXT_ITEM1,TEXT_ITEM2,CIRCUIT_REF, " +
                    " WEIGHT_UOM,SOURCE_ID,ITEM_QTY, SHAPE_ID,GROSS_WEIGHT,LAST_MODIFIED_BOM_INT_REV_NO,ORDER_ID, IS_NON_MOUNTED, IS_DELETED, PLANT_ID) " +
                     " VALUES (" +iItemlID+","+
                      Convert.ToInt32(row["BOM_ID"].ToString() ) + "," + Convert.ToInt32(row["CHILD_PART_ID"].ToString()) + "," +
                      Convert.ToInt32(row["ITEM_NO"].ToString()) + ",N'" + CAccessGateway.CompileSQL(row["SUB_ITEM_NO"].ToString()) + "'" +"";
          // DBNull.ToString() gives an empty string, so a DBNull value and empty text both become
          // SQL NULL. For example, a blank CHILD_BOM_ID appends ",NULL", while "17" appends ",17".
          if (row["CHILD_BOM_ID"].ToString() != "")
          {
            ssql[0] = ssql[0] + "," + Convert.ToInt32(row["CHILD_BOM_ID"].ToString());
          }
          else
          {
            ssql[0] = ssql[0] + "," + "NULL";
          }
          // These three ids have no blank check, so they must be filled in or the conversion
          // throws.
          ssql[0] = ssql[0] + "," + Convert.ToInt32(row["STD_BOM_ITEM_ID"].ToString()) + "," + Convert.ToInt32(row["ITEM_CAT_ID"].ToString()) + "," + Convert.ToInt32(row["ITEM_INDICATOR"].ToString()) + "";
          // Decimal-style values go through ToSqlNumber rather than Convert.ToInt32; an empty
          // value is written as NULL.
          if (row["BASE_QTY"].ToString() != "")
          {
            ssql[0] = ssql[0] + "," + ToSqlNumber(row["BASE_QTY"]);
          }
          else
          {
            ssql[0] = ssql[0] + "," + "NULL";
          }
          // Text values are wrapped as N'...' after CompileSQL. QTY_AS_REQD is required here,
          // because it is converted with no blank check.
          ssql[0] = ssql[0] + ",N'" + CAccessGateway.CompileSQL(row["BASE_UOM_CODE"].ToString()) + "'" + "," + Convert.ToInt32(row["QTY_AS_REQD"].ToString()) + "";
          // Only UNIT_WEIGHT and NET_WEIGHT_UOM may be missing from the table. A missing column in
          // any other lookup throws on row[...] and ends in the catch.
          if (oDsItemInfo.Tables[0].Columns.Contains("UNIT_WEIGHT") && row["UNIT_WEIGHT"].ToString() != "")
          {
            ssql[0] = ssql[0] + "," + ToSqlNumber(row["UNIT_WEIGHT"]);
          }
          else
          {
            ssql[0] = ssql[0] + "," + "NULL";
          }
          if (oDsItemInfo.Tables[0].Columns.Contains("NET_WEIGHT_UOM") && row["NET_WEIGHT_UOM"].ToString() != "")
          {
            ssql[0] = ssql[0] + ",N'" + CAccessGateway.CompileSQL(row["NET_WEIGHT_UOM"].ToString()) + "'";
          }
          else
          {
            ssql[0] = ssql[0] + "," + "NULL";
          }
          if (row["VAR_SIZE1"].ToString() != "")
          {
            ssql[0] = ssql[0] + "," + ToSqlNumber(row["VAR_SIZE1"]);
          }
          else
          {
            ssql[0] = ssql[0] + "," + "NULL";
          }
          if (row["VAR_SIZE2"].ToString() != "")
          {
            ssql[0] = ssql[0] + "," + ToSqlNumber(row["VAR_SIZE2"]);
          }
          else
          {
            ssql[0] = ssql[0] + "," + "NULL";
          }
          if (row["VAR_SIZE3"].ToString() != "")
          {
            ssql[0] = ssql[0] + "," + ToSqlNumber(row["VAR_SIZE3"]);
          }
          else
          {
            ssql[0] = ssql[0] + "," + "NULL";
          }
          if (row["VAR_SIZE4"].ToString() != "")
          {
            ssql[0] = ssql[0] + "," + ToSqlNumber(row["VAR_SIZE4"]);
          }
          else
          {
            ssql[0] = ssql[0] + "," + "NULL";
          }
          if (row["VAR_SIZE5"].ToString() != "")
          {
            ssql[0] = ssql[0] + "," + ToSqlNumber(row["VAR_SIZE5"]);
          }
          else
          {
            ssql[0] = ssql[0] + "," + "NULL";
          }
          if (row["VAR_SIZE6"].ToString() != "")
          {
            ssql[0] = ssql[0] + "," + ToSqlNumber(row["VAR_SIZE6"]);
          }
          else
          {
            ssql[0] = ssql[0] + "," + "NULL";
          }
          if (row["VAR_SIZE7"].ToString() != "")
          {
            ssql[0] = ssql[0] + "," + ToSqlNumber(row["VAR_SIZE7"]);
          }
          else
          {
            ssql[0] = ssql[0] + "," + "NULL";
          }
          if (row["VAR_SIZE8"].ToString() != "")
          {
            ssql[0] = ssql[0] + "," + ToSqlNumber(row["VAR_SIZE8"]);
          }
          else
          {
            ssql[0] = ssql[0] + "," + "NULL";
          }
          if (row["VAR_SIZE9"].ToString() != "")
          {
            ssql[0] = ssql[0] + "," + ToSqlNumber(row["VAR_SIZE9"]);
          }
          else
          {
            ssql[0] = ssql[0] + "," + "NULL";
          }
          if (row["NET_VOLUME"].ToString() != "")
          {
            ssql[0] = ssql[0] + "," + ToSqlNumber(row["NET_VOLUME"]);
          }
          else
          {
            ssql[0] = ssql[0] + "," + "NULL";
          }
          // The five conversion slots come in threes (UOM, factor, volume), and each of the three
          // values turns into NULL on its own when it is blank.
          if (row["CONV_UOM1"].ToString() != "")
          {
            ssql[0] = ssql[0] + ",N'" + CAccessGateway.CompileSQL(row["CONV_UOM1"].ToString()) + "'";
          }
          else
          {
            ssql[0] = ssql[0] + "," + "NULL";
          }
          if (row["CONV_FACT1"].ToString() != "")
          {
            ssql[0] = ssql[0] + "," + ToSqlNumber(row["CONV_FACT1"]);
          }
          else
          {
            ssql[0] = ssql[0] + "," + "NULL";
          }
          if (row["CONV_VOL1"].ToString() != "")
          {
            ssql[0] = ssql[0] + "," + ToSqlNumber(row["CONV_VOL1"]);
          }
          else
          {
            ssql[0] = ssql[0] + "," + "NULL";
          }
          if (row["CONV_UOM2"].ToString() != "")
          {
            ssql[0] = ssql[0] + ",N'" + CAccessGateway.CompileSQL(row["CONV_UOM2"].ToString()) + "'";
          }
          else
          {
            ssql[0] = ssql[0] + "," + "NULL";
          }
          if (row["CONV_FACT2"].ToString() != "")
          {
            ssql[0] = ssql[0] + "," + ToSqlNumber(row["CONV_FACT2"]);
          }
          else
          {
            ssql[0] = ssql[0] + "," + "NULL";
          }
          if (row["CONV_VOL2"].ToString() != "")
          {
            ssql[0] = ssql[0] + "," + ToSqlNumber(row["CONV_VOL2"]);
          }
          else
          {
            ssql[0] = ssql[0] + "," + "NULL";
          }
          if (row["CONV_UOM3"].ToString() != "")
          {
            ssql[0] = ssql[0] + ",N'" + CAccessGateway.CompileSQL(row["CONV_UOM3"].ToString()) + "'";
          }
          else
          {
            ssql[0] = ssql[0] + "," + "NULL";
          }
          if (row["CONV_FACT3"].ToString() != "")
          {
            ssql[0] = ssql[0] + "," + ToSqlNumber(row["CONV_FACT3"]);
          }
          else
          {
            ssql[0] = ssql[0] + "," + "NULL";
          }
          if (row["CONV_VOL3"].ToString() != "")
          {
            ssql[0] = ssql[0] + "," + ToSqlNumber(row["CONV_VOL3"]);
          }
          else
          {
            ssql[0] = ssql[0] + "," + "NULL";
          }
          if (row["CONV_UOM4"].ToString() != "")
          {
            ssql[0] = ssql[0] + ",N'" + CAccessGateway.CompileSQL(row["CONV_UOM4"].ToString()) + "'";
          }
          else
          {
            ssql[0] = ssql[0] + "," + "NULL";
          }
          if (row["CONV_FACT4"].ToString() != "")
          {
            ssql[0] = ssql[0] + "," + ToSqlNumber(row["CONV_FACT4"]);
          }
          else
          {
            ssql[0] = ssql[0] + "," + "NULL";
          }
          if (row["CONV_VOL4"].ToString() != "")
          {
            ssql[0] = ssql[0] + "," + ToSqlNumber(row["CONV_VOL4"]);
          }
          else
          {
            ssql[0] = ssql[0] + "," + "NULL";
          }
          if (row["CONV_UOM5"].ToString() != "")
          {
            ssql[0] = ssql[0] + ",N'" + CAccessGateway.CompileSQL(row["CONV_UOM5"].ToString()) + "'";
          }
          else
          {
            ssql[0] = ssql[0] + "," + "NULL";
          }
          if (row["CONV_FACT5"].ToString() != "")
          {
            ssql[0] = ssql[0] + "," + ToSqlNumber(row["CONV_FACT5"]);
          }
          else
          {
            ssql[0] = ssql[0] + "," + "NULL";
          }
          if (row["CONV_VOL5"].ToString() != "")
          {
            ssql[0] = ssql[0] + "," + ToSqlNumber(row["CONV_VOL5"]);
          }
          else
          {
            ssql[0] = ssql[0] + "," + "NULL";
          }
          if (row["TEXT_ITEM1"].ToString() != "")
          {
            ssql[0] = ssql[0] + ",N'" + CAccessGateway.CompileSQL(row["TEXT_ITEM1"].ToString()) + "'";
          }
          else
          {
            ssql[0] = ssql[0] + "," + "NULL";
          }
          if (row["TEXT_ITEM2"].ToString() != "")
          {
            ssql[0] = ssql[0] + ",N'" + CAccessGateway.CompileSQL(row["TEXT_ITEM2"].ToString()) + "'";
          }
          else
          {
            ssql[0] = ssql[0] + "," + "NULL";
          }
          if (row["CIRCUIT_REF"].ToString() != "")
          {
            ssql[0] = ssql[0] + ",N'" + CAccessGateway.CompileSQL(row["CIRCUIT_REF"].ToString()) + "'";
          }
          else
          {
            ssql[0] = ssql[0] + "," + "NULL";
          }

          if (row["WEIGHT_UOM"].ToString() != "")
          {
            ssql[0] = ssql[0] + ",N'" + CAccessGateway.CompileSQL(row["WEIGHT_UOM"].ToString()) + "'";
          }
          else
          {
            ssql[0] = ssql[0] + "," + "NULL";
          }
          // SOURCE_ID and SHAPE_ID below are integer columns; a non-empty value that is not a
          // whole number throws.
          if (row["SOURCE_ID"].ToString() != "")
          {
            ssql[0] = ssql[0] + "," + Convert.ToInt32(row["SOURCE_ID"].ToString());
          }
          else
          {
            ssql[0] = ssql[0] + "," + "NULL";
          }
          if (row["ITEM_QTY"].ToString() != "")
          {
            ssql[0] = ssql[0] + "," + ToSqlNumber(row["ITEM_QTY"]);
          }
          else
          {
            ssql[0] = ssql[0] + "," + "NULL";
          }
          if (row["SHAPE_ID"].ToString() != "")
          {
            ssql[0] = ssql[0] + "," + Convert.ToInt32(row["SHAPE_ID"].ToString());
          }
          else
          {
            ssql[0] = ssql[0] + "," + "NULL";
          }
          if (row["GROSS_WEIGHT"].ToString() != "")
          {
            ssql[0] = ssql[0] + "," + ToSqlNumber(row["GROSS_WEIGHT"]);
          }
          else
          {
            ssql[0] = ssql[0] + "," + "NULL";
          }

          if (row["LAST_MODIFIED_BOM_INT_REV_NO"].ToString() != "")
          {
            ssql[0] = ssql[0] + "," + Convert.ToInt32(row["LAST_MODIFIED_BOM_INT_REV_NO"].ToString());
          }
          else
          {
            ssql[0] = ssql[0] + "," + "NULL";
          }


          // An ORDER_ID of 0 is stored as NULL, the same as a blank value. For example, "0"
          // appends ",NULL" and "42" appends ",42".
          if (row["ORDER_ID"].ToString() != "")
          {
            if (int.Parse(row["ORDER_ID"].ToString()) == 0)
              ssql[0] = ssql[0] + "," + "NULL";
            else
              ssql[0] = ssql[0] + "," + int.Parse(row["ORDER_ID"].ToString());
          }
          else
          {
            ssql[0] = ssql[0] + "," + "NULL";
          }
          // Convert.ToInt32 on the raw object turns a boolean true into 1 and false into 0. These
          // two flags have no blank check. PLANT_ID comes from CAccessGateway.miPlantID, not from
          // the row, and this step closes the VALUES list.
          ssql[0] = ssql[0] + "," + Convert.ToInt32(row["IS_NON_MOUNTED"]) + "," + Convert.ToInt32(row["IS_DELETED"])+ "," + CAccessGateway.miPlantID + ")";
          #endregion // InsertCommond

          #region ExecuteSQL

          sErr = string.Empty;

          if (CAccessGateway.ExecuteSQL(ssql, ref iRowsAff, ref sErr) == CEnum.ReturnCodes.Error)
          {
            // Only the database's arithmetic-overflow text is replaced, by the message M_5429 from
            // MsgManager; any other error text is passed on unchanged.
            if (sErr.ToString().Contains("Arithmetic overflow error converting"))
            {
              sErr = MsgManager.GetMessage("M_5429");
            }
            throw (new Exception(sErr));
          }
          #endregion // Execute SQL

          #region Insert CC for Item

          DataSet ds = new DataSet();
          string ssqlstr = string.Empty;
          ArrayList alInsertCC = new ArrayList();
          
          // ISNULL makes an empty CUSTOM_CHAR_MSTR give 0 instead of NULL, which later skips the
          // copy. The string is passed to GetData exactly as written.
          ssql[0] = "*,SELECT ISNULL(MAX(TABLE_ID),0) AS TABLE_ID FROM CUSTOM_CHAR_MSTR";

          // The return code is not checked. If no usable row comes back, the checks below simply
          // skip the copy.
          CAccessGateway.GetData(ssql, ref ds, ref sErr);
          if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0 && ds.Tables[0].Rows[0]["TABLE_ID"].ToString().Length > 0)
          {
            int noOfCustomCharTable;
            // If the value cannot be parsed, TryParse leaves 0, which also skips the copy.
            int.TryParse(ds.Tables[0].Rows[0]["TABLE_ID"].ToString(), out noOfCustomCharTable);

            // All characteristic tables are held in the one table below, so the copy is queued
            // once when any table id exists.
            if (noOfCustomCharTable > 0)
            {
              // Reads row["ITEM_ID"] as the source item, so this step must run before that cell is
              // overwritten with the new id further down. Every column is copied through #TEMP,
              // only OBJECT_ID is changed, and the temp table is dropped at the end of the same
              // batch.
              ssqlstr = "SELECT * INTO #TEMP " +
                        "FROM CUSTOM_PRODUCT_STRUCTURE_CHAR_DETAILS " +
                        "WHERE OBJECT_ID = " + Convert.ToInt32(row["ITEM_ID"].ToString()) + " AND OBJECT_TYPE = 8; " +
                        "UPDATE #TEMP SET OBJECT_ID = "+ iItemlID +"; " +
                        "INSERT INTO CUSTOM_PRODUCT_STRUCTURE_CHAR_DETAILS SELECT * FROM #TEMP; " +
                        "DROP TABLE #TEMP ";
              alInsertCC.Add(ssqlstr);
            }
          }

          // By this point the BOM_DTL insert has already run. If this batch fails, the catch below
          // takes the new line out again and an error is returned.
          if(alInsertCC.Count > 0)
          {
            // Both arrays are resized to the queued statement count before the copy, so they line
            // up one-to-one with the statements for ExecuteSQL.
            ssql = new string[alInsertCC.Count];
            iRowsAff = new string[alInsertCC.Count];
            alInsertCC.CopyTo(ssql);

            if (CAccessGateway.ExecuteSQL(ssql, ref iRowsAff, ref sErr) == CEnum.ReturnCodes.Error)
            {
              // The gateway's own error text is replaced here by this fixed message, and that
              // fixed message is what reaches CreateMsg.
              throw (new Exception("Failed to import item custom \u00A0characteristics."));
            }
          }
          // Replaces the source item id in the caller's row with the new id, so on success the
          // caller's DataSet describes the inserted line.
          oDsItemInfo.Tables[0].Rows[0]["ITEM_ID"] = iItemlID;
          // Commits the change, so the row no longer shows as Modified to code that checks
          // RowState.
          oDsItemInfo.AcceptChanges();
          viITemID = iItemlID;
          #endregion

          retCode = CEnum.ReturnCodes.Success;

        }
      }
      catch (Exception exc)
      {
        // An empty exception message leaves CreateMsg with whatever value the caller passed in.
        if (exc.Message != "")
        {
          CreateMsg = exc.Message;
        }
        // A line inserted before a later step failed is taken out again, so a retry does not add
        // it twice. retCode is still Error here, because Success is only set after every step.
        PermanentDeletion_BomItem(iItemlID, ref sErr);
        // Returns Error, and on this path CreateMsg holds the failure text, unless the exception
        // message was empty.
        return retCode;
      }
      return retCode;
    }
  }
}
