/*
 * Seeds parts, BOM headers, lines and sub item series with literal SQL, then checks three ways
 * CBom fills a BOM without typing each line. These are copying selected lines from another BOM,
 * validating and importing a spreadsheet of lines, and building headers and lines from a CAD
 * document structure. BomSeed holds the insert and read-back helpers that every test here calls.
 * Each test works in its own block of ids (91xx, 92xx, 93xx). The test class starts a session in
 * its field initializer and passes that Tools object by ref to each CBom, so a setting made on
 * moTools is seen by the BOM code.
 */
using System;
using System.Data;
using WBizLogics;
using WMsg;
using Xunit;

namespace WBizLogics.Tests
{
    /// <summary>Parts, BOM headers and lines seeded for the BOM import and change-management tests.</summary>
    internal static class BomSeed
    {
        /// <summary>
        /// First makes sure unit EA, genealogy key 9000 and the object-8 genealogy rows for
        /// categories 0 and 1 exist, inserting each only when it is missing. Then it inserts one
        /// part per triple of id, number and assembly flag. Every part gets status iStatus, unit
        /// EA, revision 0 and genealogy 9000, and its number is reused as its description. For
        /// example, Parts(2, 9201, "BLK-A", 1) inserts assembly 9201 at status 2.
        /// </summary>
        public static void Parts(int iStatus, params object[] aIdNoAssembly)
        {
            Session.Sql("INSERT INTO UOM_MSTR (UOM_CODE, UOM) SELECT N'EA', N'Each' WHERE NOT EXISTS (SELECT 1 FROM UOM_MSTR WHERE UOM_CODE = N'EA')",
                "INSERT INTO GENEALOGY (GENO_KEY, GENEALOGY_STRING, OBJECT) SELECT 9000, N'BOM-TESTS', 2 WHERE NOT EXISTS (SELECT 1 FROM GENEALOGY WHERE GENO_KEY = 9000)",
                "INSERT INTO GENEALOGY (GENO_KEY, GENEALOGY_STRING, OBJECT, OBJECT_CATEGORY) SELECT 7010 + c, N'BOM-TESTS', 8, c FROM (VALUES (0), (1)) V(c)"
                + " WHERE NOT EXISTS (SELECT 1 FROM GENEALOGY WHERE OBJECT = 8 AND OBJECT_CATEGORY = c)");
            // Steps by three, so the arguments must come in complete triples.
            for (int i = 0; i < aIdNoAssembly.Length; i += 3)
                Session.Sql("INSERT INTO PART_MASTER (PART_ID, PART_NO, PART_DESC, IS_ASSEMBLY, PART_STATUS, UOM_CODE, WEIGHT_UOM, REV_SERIES_ID, INT_REV_NO, INT_REV_NO_INDEX, GENO_KEY)"
                    + " VALUES (" + aIdNoAssembly[i] + ", N'" + aIdNoAssembly[i + 1] + "', N'" + aIdNoAssembly[i + 1] + "', " + aIdNoAssembly[i + 2] + ", " + iStatus + ", N'EA', N'EA', 1, 0, 0, 9000)");
        }

        public static void Header(int iBomId, int iPartId, int iCategory, int iStatus, string sMore = "", string sMoreValues = "")
        {
            // Usage 1, alternate 1, revision 0, quantity 1, not variant and plant 1 are fixed.
            // sMore and sMoreValues are appended as is and must each start with a comma, as in ",
            // STD_BOM_ID" and ", 9399".
            Session.Sql("INSERT INTO BOM_HDR (BOM_ID, PARENT_PART_ID, BOM_CATEGORY_ID, BOM_USAGE_ID, BOM_ALT, BOM_STATUS, REV_SERIES_ID, INT_REV_NO, INT_REV_NO_INDEX, QTY, IS_VARIANT, PLANT_ID" + sMore + ")"
                + " VALUES (" + iBomId + ", " + iPartId + ", " + iCategory + ", 1, 1, " + iStatus + ", 1, 0, 0, 1, 0, 1" + sMoreValues + ")");
        }

        /// <summary>A live line: item id, BOM, child part, item number, sub item number, indicator.</summary>
        public static void Line(int iItemId, int iBomId, int iPartId, int iItemNo, string sSubItemNo, int iIndicator, string sMore = "", string sMoreValues = "")
        {
            // Base and item quantity are both 2, with category 0, unit EA, not deleted and plant
            // 1. The sub item number is written as a string literal.
            Session.Sql("INSERT INTO BOM_DTL (ITEM_ID, BOM_ID, CHILD_PART_ID, ITEM_NO, SUB_ITEM_NO, ITEM_INDICATOR, ITEM_CAT_ID, BASE_QTY, ITEM_QTY, BASE_UOM_CODE, QTY_AS_REQD, IS_DELETED, PLANT_ID" + sMore + ")"
                + " VALUES (" + iItemId + ", " + iBomId + ", " + iPartId + ", " + iItemNo + ", N'" + sSubItemNo + "', " + iIndicator + ", 0, 2, 2, N'EA', 0, 0, 1" + sMoreValues + ")");
        }

        /// <summary>The external sub item number of an indicator at a series position, as CBom.SetSubItemNo reads it.</summary>
        public static string SubItem(int iIndicator, int iPosition)
        {
            // Creates the series row only if it is missing, using indicator times ten plus
            // position as its external id; indicator 1 at position 2 gives 12. An existing row
            // keeps its own value, which is why the value is read back rather than computed.
            Session.Sql("INSERT INTO SUB_ITEM_SERIES_MASTER (SUB_ITEM_VAL, INTERNAL_SERIES_ID, EXTERNAL_SERIES_ID) SELECT " + iIndicator + ", " + iPosition + ", " + (iIndicator * 10 + iPosition)
                + " WHERE NOT EXISTS (SELECT 1 FROM SUB_ITEM_SERIES_MASTER WHERE SUB_ITEM_VAL = " + iIndicator + " AND INTERNAL_SERIES_ID = " + iPosition + ")");
            return Session.Scalar("SELECT EXTERNAL_SERIES_ID FROM SUB_ITEM_SERIES_MASTER WHERE SUB_ITEM_VAL = " + iIndicator + " AND INTERNAL_SERIES_ID = " + iPosition + " LIMIT 1").ToString();
        }

        /// <summary>The live lines of a BOM as "part:item/sub" in item and sub item order.</summary>
        public static string Lines(int iBomId)
        {
            // Only lines with IS_DELETED 0 are read, ordered by item number and then child part,
            // so alternates at the same item come out by part id.
            DataTable oDt = Session.Query("SELECT CHILD_PART_ID, ITEM_NO, SUB_ITEM_NO FROM BOM_DTL WHERE BOM_ID = " + iBomId + " AND IS_DELETED = 0 ORDER BY ITEM_NO, CHILD_PART_ID");
            string s = "";
            foreach (DataRow oRow in oDt.Rows)
                s += (s == "" ? "" : " ") + oRow[0] + ":" + oRow[1] + "/" + oRow[2];
            return s;
        }
    }

    /// <summary>Copying lines from another BOM, bulk import of lines, building a BOM from a CAD structure (CBom).</summary>
    public class BomImportTests
    {
        /// <summary>
        /// Each instance opens its own session; the returned Tools object is handed by ref to every
        /// CBom built below.
        /// </summary>
        private Shared.Tools moTools = Session.Start();

        /// <summary>The source lines as the caller's grid holds them: the BOM lines, not the row of the BOM itself.</summary>
        private static DataSet SourceLines(CBom oBom, int iBomId)
        {
            DataSet oDs = null;
            string sErr = "";
            // The details are loaded with false as the third argument.
            Assert.Equal(CEnum.ReturnCodes.Success, oBom.GetBOMDetails(iBomId, ref oDs, false, ref sErr));
            // Deletes the rows whose BOM_ID is null. AcceptChanges then removes them for good, so
            // a later Copy carries no deleted rows.
            foreach (DataRow oRow in oDs.Tables[0].Select("BOM_ID IS NULL"))
                oRow.Delete();
            oDs.AcceptChanges();
            return oDs;
        }

        /// <summary>Parts b+1 (BOM b+10 with b+3 at item 10, alternates b+4 and b+5 at item 20) and b+2.</summary>
        private static void SeedCopySource(int b)
        {
            // Five parts at status 2: b+1 and b+2 are assemblies, and b+3 to b+5 are components.
            BomSeed.Parts(2, b + 1, "CPY-A" + b, 1, b + 2, "CPY-B" + b, 1, b + 3, "CPY-X" + b, 0, b + 4, "CPY-Y" + b, 0, b + 5, "CPY-Z" + b, 0);
            BomSeed.Header(b + 10, b + 1, 0, 0);
            // Item 10 is a standard line (indicator 0) with sub item 5. Item 20 holds two
            // alternates (indicator 1) with sub items 5 and 6.
            BomSeed.Line(b + 11, b + 10, b + 3, 10, "5", 0);
            BomSeed.Line(b + 12, b + 10, b + 4, 20, "5", 1);
            BomSeed.Line(b + 13, b + 10, b + 5, 20, "6", 1);
        }

        [Fact]
        public void ImportSelectedItemsCopiesLinesWithAlternatesIntoAnotherBom()
        {
            SeedCopySource(9100);
            BomSeed.Header(9120, 9102, 0, 0);
            // Expected sub item numbers come from the series: position 1 for indicator 0, and
            // positions 1 and 2 for indicator 1. The copy assigns these in place of the source's 5
            // and 6.
            string sStd = BomSeed.SubItem(0, 1), sAlt1 = BomSeed.SubItem(1, 1), sAlt2 = BomSeed.SubItem(1, 2);
            CBom oBom = new CBom(ref moTools);
            DataSet oDsSource = SourceLines(oBom, 9110);
            string sErr = "";

            // Imports into target BOM 9120 under parent part 9102, passing a copy and the original
            // of the source lines. The call must return 1, and sErr is shown if it does not.
            Assert.True(oBom.ImportSelectedItems(false, oDsSource.Copy(), oDsSource, 0, CEnum.BOM_Status.WIP, CEnum.BOMCategory.Standard, 9120, 9102, 0, false, ref sErr) == 1, sErr);
            Assert.Equal("9103:10/" + sStd + " 9104:20/" + sAlt1 + " 9105:20/" + sAlt2, BomSeed.Lines(9120));
            Assert.Equal("", sErr);
        }

        [Fact]
        public void ImportSelectedItemsKeepsSubItemNumbersTheCallerAskedForAndStepsItemNumbers()
        {
            SeedCopySource(9140);
            BomSeed.Header(9160, 9142, 0, 0);
            // The DP_LEVEL_BOM row under key 9161, which is passed to the import below, gives an
            // item increment of 10.
            Session.Sql("INSERT INTO DP_LEVEL_BOM (GENO_KEY, ITEM_INCR_BY) VALUES (9161, 10)");
            string sStd = BomSeed.SubItem(0, 1);
            // CopyItemSubItemNo is set before the lines are loaded and kept for the import call.
            CBom oBom = new CBom(ref moTools) { CopyItemSubItemNo = true };
            DataSet oDsSource = SourceLines(oBom, 9150);
            string sErr = "";

            Assert.True(oBom.ImportSelectedItems(false, oDsSource.Copy(), oDsSource, 0, CEnum.BOM_Status.WIP, CEnum.BOMCategory.Standard, 9160, 9142, 9161, true, ref sErr) == 1, sErr);
            // Items come out as 10, 20 and 30, so the two alternates that shared item 20 get
            // separate steps. They keep sub items 5 and 6, while the standard line takes the
            // series value.
            Assert.Equal("9143:10/" + sStd + " 9144:20/5 9145:30/6", BomSeed.Lines(9160));
        }

        /// <summary>The mapping grid (wrench field, 1-based sheet column) and a sheet whose first three columns are mapped.</summary>
        private static DataSet Sheet(out DataView oMapping, params object[] aRows)
        {
            // ORGINAL holds the field name and LINK the 1-based sheet column. LINK is the primary
            // key, so one sheet column maps to one field.
            DataTable oMap = new DataTable();
            oMap.Columns.Add("ORGINAL");
            oMap.Columns.Add("LINK");
            oMap.PrimaryKey = new[] { oMap.Columns["LINK"] };
            oMap.Rows.Add("CHILD_PART_ID", "1");
            oMap.Rows.Add("ITEM_CAT_ID", "2");
            oMap.Rows.Add("BASE_QTY", "3");
            oMapping = oMap.DefaultView;

            DataTable oSheet = new DataTable();
            // The first three columns carry the user's own headings. The rest are named after the
            // fields they hold.
            foreach (string sCol in ("Part,Category,Qty,BOM_USAGE_ID,BOM_ALT,SPARE_PART_IND_ID,BASE_UOM_CODE,PROCESS_ID,DEPEND_ID,QTY_AS_REQD,NET_VOLUME,TEXT_ITEM1,TEXT_ITEM2,CIRCUIT_REF,"
                + "CLASS_NO,CLASS_TYPE_ID,CLASS_CAT_ID,SUPPLY_TYPE_ID,STORE_ID,LAST_MODIFIED_BOM_INT_REV_NO").Split(','))
                oSheet.Columns.Add(sCol);
            for (int i = 1; i <= 9; i++) oSheet.Columns.Add("VAR_SIZE" + i);
            // Adds five sets of conversion unit, factor and volume after the nine VAR_SIZE
            // columns.
            for (int i = 1; i <= 5; i++) { oSheet.Columns.Add("CONV_UOM" + i); oSheet.Columns.Add("CONV_FACT" + i); oSheet.Columns.Add("CONV_VOL" + i); }
            // Rows come in groups of four values: part, category, quantity and first conversion
            // unit. A non-empty unit also gets factor 2.5 and volume 1.
            for (int i = 0; i < aRows.Length; i += 4)
            {
                DataRow oRow = oSheet.NewRow();
                oRow["Part"] = aRows[i]; oRow["Category"] = aRows[i + 1]; oRow["Qty"] = aRows[i + 2]; oRow["CONV_UOM1"] = aRows[i + 3];
                // The unit is given by its name Each; validation later rewrites it to the code EA.
                oRow["BASE_UOM_CODE"] = "Each"; oRow["QTY_AS_REQD"] = "0";
                if (aRows[i + 3].ToString() != "") { oRow["CONV_FACT1"] = "2.5"; oRow["CONV_VOL1"] = "1"; }
                oSheet.Rows.Add(oRow);
            }
            DataSet oDs = new DataSet();
            oDs.Tables.Add(oSheet);
            return oDs;
        }

        private static DataSet MasterData()
        {
            // Lookup tables the validation resolves sheet values against: parts 9203 and 9204 with
            // no BOM, category Stock as id 0, and unit Each as code EA. All columns are untyped,
            // so every value is a string.
            DataSet oDs = new DataSet();
            DataTable oParts = oDs.Tables.Add("PART_BOM");
            oParts.Columns.Add("PART_ID"); oParts.Columns.Add("BOM_ID"); oParts.Columns.Add("BOM_USAGE"); oParts.Columns.Add("BOM_ALT");
            oParts.Rows.Add("9203", null, null, null);
            oParts.Rows.Add("9204", null, null, null);
            DataTable oCats = oDs.Tables.Add("BOM_CATEGORY");
            oCats.Columns.Add("BOM_CAT"); oCats.Columns.Add("BOM_CAT_ID");
            oCats.Rows.Add("Stock", "0");
            DataTable oUoms = oDs.Tables.Add("UOM");
            oUoms.Columns.Add("UOM"); oUoms.Columns.Add("UOM_CODE");
            oUoms.Rows.Add("Each", "EA");
            return oDs;
        }

        [Fact]
        public void BulkImportValidatesTheSheetAndImportsTheLinesItAccepts()
        {
            // Creates assembly 9201 and components 9203 and 9204, then an empty header 9210 for
            // the import.
            BomSeed.Parts(2, 9201, "BLK-A", 1, 9203, "BLK-X", 0, 9204, "BLK-Y", 0);
            BomSeed.Header(9210, 9201, 0, 0);
            // Moves the item id counter on by 5 and reads it, so the first imported line's ITEM_ID
            // is known in advance.
            Session.Sql("UPDATE SYS_COUNTERS SET NEXT_ITEM_ID = NEXT_ITEM_ID + 5");
            int iFirstItem = Convert.ToInt32(Session.Scalar("SELECT NEXT_ITEM_ID FROM SYS_COUNTERS"));
            moTools.ServerID = 5;   // the lines go to the session's plant (1), not to its server
            CBom oBom = new CBom(ref moTools);
            DataSet oDsMaster = MasterData();
            // Three rows: 9203 with conversion unit M'3 (a quote inside the value), 9204 with no
            // conversion, and unknown part 9999.
            DataSet oDsSheet = Sheet(out DataView oMapping, "9203", "Stock", "4", "M'3", "9204", "Stock", "2", "", "9999", "Stock", "1", "");
            DataTable oDtErrors = new DataTable();
            oDtErrors.Columns.Add("SL_NO"); oDtErrors.Columns.Add("ERROR");
            DataView oCustProperty = oMapping;
            string sMsg = "";

            // Validation returns -1 when a row fails, adds a single error row for part 9999, and
            // rewrites BASE_UOM_CODE in the sheet itself from the name to the code.
            Assert.Equal(-1, oBom.ValidateBulckImport(ref oDsMaster, ref oDsSheet, ref oMapping, ref oCustProperty, ref oDtErrors, ref sMsg));
            Assert.Single(oDtErrors.Rows);
            Assert.Equal("Invalid Part (9999)", oDtErrors.Rows[0]["ERROR"]);
            Assert.Equal("EA", oDsSheet.Tables[0].Rows[0]["BASE_UOM_CODE"]);

            // The rejected row is deleted and the deletion made final before the import.
            oDsSheet.Tables[0].Rows[2].Delete();
            oDsSheet.AcceptChanges();
            // The import returns 1 and writes one line per remaining sheet row.
            Assert.Equal(1, oBom.BulckImportDtl(9210, ref oDsSheet, ref sMsg));
            DataTable oDt = Session.Query("SELECT ITEM_ID, CHILD_PART_ID, BASE_QTY, BASE_UOM_CODE, CONV_UOM1, CONV_FACT1, PLANT_ID FROM BOM_DTL WHERE BOM_ID = 9210 ORDER BY ITEM_ID");
            Assert.Equal(2, oDt.Rows.Count);
            // The first line takes the first counter value and keeps factor 2.5. The second has no
            // conversion and stores NULLs. Both go to plant 1 even though ServerID is 5.
            Assert.Equal(new object[] { iFirstItem, 9203, 4m, "EA", "M'3", 2.5m, 1 }, oDt.Rows[0].ItemArray);
            Assert.Equal(new object[] { iFirstItem + 1, 9204, 2m, "EA", DBNull.Value, DBNull.Value, 1 }, oDt.Rows[1].ItemArray);
            // The counter has advanced by exactly the two lines inserted.
            Assert.Equal(iFirstItem + 2, Convert.ToInt32(Session.Scalar("SELECT NEXT_ITEM_ID FROM SYS_COUNTERS")));

            // A sheet written with a decimal comma imports under that culture.
            oDsSheet.Tables[0].Rows[0]["CONV_FACT1"] = "2,5";
            // Under the German culture, 2,5 is read as 2.5. The import inserts again, so the value
            // is found on the next item id.
            Assert.Equal(1, Session.InGerman(() => oBom.BulckImportDtl(9210, ref oDsSheet, ref sMsg)));
            Assert.Equal(2.5m, Session.Scalar("SELECT CONV_FACT1 FROM BOM_DTL WHERE ITEM_ID = " + (iFirstItem + 2)));
        }

        /// <summary>Parts TOP (assembly) with SUB (assembly, NUT x2 below it), BOLT x4 and a drawing of TOP.</summary>
        private static void SeedCadStructure()
        {
            // TOP and SUB are assemblies, and BOLT and NUT are components.
            BomSeed.Parts(2, 9301, "CAD-TOP", 1, 9302, "CAD-SUB", 1, 9303, "CAD-BOLT", 0, 9304, "CAD-NUT", 0);
            // Each part has a document with a file, and only the bolt's document carries a
            // material, Steel. Relations are TOP to SUB once, TOP to BOLT four times, SUB to NUT
            // twice, and TOP to its drawing top.dft once.
            Session.Sql("INSERT INTO DOC_INFO (IDOC_ID, DOC_NO, FILE_ID, MATERIAL) VALUES (9310, N'D-TOP', 9310, NULL), (9320, N'D-SUB', 9320, NULL), (9330, N'D-BOLT', 9330, N'Steel'), (9340, N'D-NUT', 9340, NULL), (9350, N'D-TOP-DRW', 9350, NULL)",
                "INSERT INTO FILE_INDEX (FILE_ID, FILE_NAME) VALUES (9310, N'top.asm'), (9320, N'sub.asm'), (9330, N'bolt.prt'), (9340, N'nut.prt'), (9350, N'top.dft')",
                "INSERT INTO PART_DOCUMENTS (PART_ID, IDOC_ID, LINK_TYPE) VALUES (9301, 9310, 0), (9302, 9320, 0), (9303, 9330, 0), (9304, 9340, 0), (9301, 9350, 0)",
                "INSERT INTO DOC_RELATION (PARENT_IDOC_ID, PARENT_REV_NO, CHILD_IDOC_ID, CHILD_REV_NO, QUANTITY) VALUES (9310, 0, 9320, 0, 1), (9310, 0, 9330, 0, 4), (9320, 0, 9340, 0, 2), (9310, 0, 9350, 0, 1)");
            // The empty header the structure is built into; it follows standard BOM 9399.
            BomSeed.Header(9305, 9301, 0, 0, ", STD_BOM_ID", ", 9399");
        }

        private static DataSet BomRow(int iBomId, int iPartId)
        {
            // The BOM row BuildBOM starts from. CHILD_BOM_ID equals BOM_ID, and the remark "from
            // CAD" reappears on the header built for SUB.
            DataTable oDt = new DataTable();
            foreach (string sCol in "BOM_ID,CHILD_PART_ID,CHILD_BOM_ID,BOM_USAGE_ID,BOM_ALT,BOM_REMARKS".Split(','))
                oDt.Columns.Add(sCol);
            oDt.Rows.Add(iBomId, iPartId, iBomId, 1, 1, "from CAD");
            DataSet oDs = new DataSet();
            oDs.Tables.Add(oDt);
            return oDs;
        }

        [Fact]
        public void BuildBomCreatesHeadersAndLinesFromTheCadStructure()
        {
            SeedCadStructure();
            // A line of SUB in an alternate-2 BOM, which a child BOM of alternate 1 does not fit.
            BomSeed.Parts(2, 9307, "CAD-OTHER", 1);
            BomSeed.Header(9308, 9307, 0, 0);
            // BOM 9308 is moved to alternate 2 before its line for SUB is added.
            Session.Sql("UPDATE BOM_HDR SET BOM_ALT = 2 WHERE BOM_ID = 9308");
            BomSeed.Line(9309, 9308, 9302, 10, "0", 0);
            string sStd = BomSeed.SubItem(0, 1);
            CBom oBom = new CBom(ref moTools);
            DataSet oDsStructure = null;
            string sErr = "";
            // Reads the relation tree of document 9310 at revision 0. Its first table is then
            // named XREFVIEW before the build.
            Assert.Equal(CEnum.ReturnCodes.Success, oBom.DocumentStructure(9310, 0, ref oDsStructure, ref sErr));
            oDsStructure.Tables[0].TableName = "XREFVIEW";
            DataSet oDsMaterials = new DataSet();
            DataTable oDtMaterial = oDsMaterials.Tables.Add("MATERIAL");
            // ITEM_ID is typed int so it can be compared with the item id read from BOM_DTL.
            oDtMaterial.Columns.Add("ITEM_ID", typeof(int));
            oDtMaterial.Columns.Add("MATERIAL_NAME");
            int iBomId = 0;

            // Returns 1 and reports the BOM it filled, 9305.
            Assert.Equal(1, oBom.BuildBOM(BomRow(9305, 9301), oDsStructure, ref oDsMaterials, ref iBomId, ref sErr));
            Assert.Equal(9305, iBomId);
            DataTable oDtSub = Session.Query("SELECT BOM_ID, BOM_CATEGORY_ID, BOM_USAGE_ID, BOM_ALT, STD_BOM_ID, IS_UNDER_REV, REMARKS FROM BOM_HDR WHERE PARENT_PART_ID = 9302");
            Assert.Single(oDtSub.Rows);
            int iSubBom = Convert.ToInt32(oDtSub.Rows[0]["BOM_ID"]);
            // Exactly one new header exists for SUB. It takes category 0, usage 1, alternate 1 and
            // standard BOM 9399, is not under revision, and carries the remark.
            Assert.Equal(new object[] { iSubBom, 0, 1, 1, 9399, 0, "from CAD" }, oDtSub.Rows[0].ItemArray);
            // The top BOM gets the bolt at item 1 and SUB at item 2, both with the standard sub
            // item. The drawing produces no line.
            Assert.Equal("9303:1/" + sStd + " 9302:2/" + sStd, BomSeed.Lines(9305));
            Assert.Equal(iSubBom, Convert.ToInt32(Session.Scalar("SELECT CHILD_BOM_ID FROM BOM_DTL WHERE BOM_ID = 9305 AND CHILD_PART_ID = 9302")));
            // The bolt line takes its quantity 4 from the document relation.
            Assert.Equal(4m, Session.Scalar("SELECT BASE_QTY FROM BOM_DTL WHERE BOM_ID = 9305 AND CHILD_PART_ID = 9303"));
            Assert.Equal("9304:1/" + sStd, BomSeed.Lines(iSubBom));
            // Item 9309 keeps a null CHILD_BOM_ID.
            Assert.Equal(DBNull.Value, Session.Scalar("SELECT CHILD_BOM_ID FROM BOM_DTL WHERE ITEM_ID = 9309"));
            // The new child BOM gets exactly one PLANT_OBJECTS row.
            Assert.Equal(1, Convert.ToInt32(Session.Scalar("SELECT COUNT(*) FROM PLANT_OBJECTS WHERE OBJECT_TYPE = 8 AND OBJECT_ID = " + iSubBom)));
            Assert.Single(oDtMaterial.Rows);
            Assert.Equal("Steel", oDtMaterial.Rows[0]["MATERIAL_NAME"]);
            // One material row is written, naming Steel against the item id of the bolt's line.
            Assert.Equal(Session.Scalar("SELECT ITEM_ID FROM BOM_DTL WHERE BOM_ID = 9305 AND CHILD_PART_ID = 9303"), oDtMaterial.Rows[0]["ITEM_ID"]);

            // The built parts are linked to their documents once.
            Assert.Equal(1, oBom.InsertPartDocuments(9303, 9360, 2, ref sErr));
            // A second call with the same part and document also returns 1. The checks below show
            // a single row with link type 1 and revision 2.
            Assert.Equal(1, oBom.InsertPartDocuments(9303, 9360, 2, ref sErr));
            Assert.Equal(new object[] { 1, 2 }, Session.Query("SELECT LINK_TYPE, DOC_REVNO FROM PART_DOCUMENTS WHERE PART_ID = 9303 AND IDOC_ID = 9360").Rows[0].ItemArray);
            Assert.Single(Session.Query("SELECT 1 FROM PART_DOCUMENTS WHERE PART_ID = 9303 AND IDOC_ID = 9360").Rows);
        }

        [Fact]
        public void BuildBomRefusesAFilledBomAndReportsWhatWentWrong()
        {
            BomSeed.Parts(2, 9371, "CAD2-TOP", 1, 9372, "CAD2-X", 0);
            // Header 9375 already holds a line, so it is not empty.
            BomSeed.Header(9375, 9371, 0, 0);
            BomSeed.Line(9376, 9375, 9372, 1, "0", 0);
            CBom oBom = new CBom(ref moTools);
            DataSet oDsMaterials = null, oDsStructure = new DataSet();
            oDsStructure.Tables.Add("STRUCTURE");
            int iBomId = 0;
            string sErr = "";

            // Building into a BOM that has lines fails with M_6625.
            Assert.Equal(-1, oBom.BuildBOM(BomRow(9375, 9371), oDsStructure, ref oDsMaterials, ref iBomId, ref sErr));
            Assert.Equal(MsgManager.GetMessage("M_6625"), sErr);

            DataSet oDsBom = BomRow(9375, 9371);
            oDsBom.Tables[0].Rows[0]["CHILD_BOM_ID"] = DBNull.Value;
            sErr = "";
            // With CHILD_BOM_ID null the build still fails, and only a non-empty message is
            // required.
            Assert.Equal(-1, oBom.BuildBOM(oDsBom, oDsStructure, ref oDsMaterials, ref iBomId, ref sErr));
            Assert.NotEqual("", sErr);
        }

        [Fact]
        public void BuildBomForAPartWithNoHeaderSaysWhatIsMissing()
        {
            BomSeed.Parts(2, 9381, "CAD3-TOP", 1);
            DataSet oDsBom = BomRow(9380, 9381), oDsMaterials = null, oDsStructure = new DataSet();
            // No header exists for part 9381. BOM_ID and CHILD_BOM_ID are nulled, and the
            // structure holds only the root part.
            oDsBom.Tables[0].Rows[0]["BOM_ID"] = oDsBom.Tables[0].Rows[0]["CHILD_BOM_ID"] = DBNull.Value;
            DataTable oDtRefs = oDsStructure.Tables.Add("XREFVIEW");
            foreach (string sCol in "PART_ID,PART_NO,IS_ROOT".Split(','))
                oDtRefs.Columns.Add(sCol);
            oDtRefs.Rows.Add(9381, "CAD3-TOP", 1);
            int iBomId = 0;
            string sErr = "";

            Assert.Equal(-1, new CBom(ref moTools).BuildBOM(oDsBom, oDsStructure, ref oDsMaterials, ref iBomId, ref sErr));
            // The message names the part number and shows usage and alternate as -1.
            Assert.Equal("No BOM header to build part CAD3-TOP from (BOM usage -1, alternate -1).", sErr);
        }
    }
}
