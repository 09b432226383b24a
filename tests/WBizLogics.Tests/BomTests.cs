/*
 * Tests CBom's BOM logic against a live database through the Session helpers. xUnit builds a new
 * instance for each fact, so the constructor runs first every time: it clears rows in the
 * 7000–7099 ranges and plants 7101/7102, then reinserts reference data, six parts, two BOMs and
 * three lines. Bom and Line insert headers and lines directly, Row and NewLine build the DataSets
 * that CBom methods take by ref, and Column and Cells flatten query results to comparable strings.
 * Steps inside a fact depend on their order, since later checks read rows that earlier calls
 * wrote.
 */
using System;
using System.Data;
using System.Linq;
using WBizLogics;
using WMsg;
using Xunit;

namespace WBizLogics.Tests
{
    /// <summary>BOMs (CBom): reference lists, finding BOMs, headers and lines.</summary>
    public partial class BomTests
    {
        /// <summary>
        /// The success code Succeeds compares against; several CBom methods return plain ints
        /// instead, which the tests check with Assert.Equal on 1, 0, 2 or -1.
        /// </summary>
        protected const CEnum.ReturnCodes Ok = CEnum.ReturnCodes.Success;
        /// <summary>
        /// Used as the session plant, as every inserted header's and line's PLANT_ID and in
        /// BOM_PLANT; the constructor also clears plant 7102.
        /// </summary>
        protected const int Plant = 7101;
        /// <summary>
        /// Passed by ref to CAccessGateway and CBom, so the login and plant set in the constructor
        /// are what they see.
        /// </summary>
        protected Shared.Tools moTools = Session.Start();
        protected readonly CBom moBom;
        /// <summary>
        /// Shared message buffer passed by ref into each call; tests compare its exact text,
        /// trailing spaces included, so it must be read right after the call that set it.
        /// </summary>
        protected string msErr = "";

        /// <summary>Parts 7001 BT-ASSY, 7002 BT-SUB (assemblies), 7003/7005/7006 (released) and 7004 (WIP);
        /// BOM 7201 of BT-ASSY holds 7002 (with its BOM 7202, which holds 7004) and 7003.</summary>
        public BomTests()
        {
            // Login and plant must be set before Initialise and before CBom is built; CBom later
            // writes BT_USER as CREATED_BY and LAST_EDITED_BY and this plant as PLANT_ID.
            moTools.LoginName = "BT_USER";
            moTools.miPlantID = Plant;
            CAccessGateway.Initialise(CEnum.AppLocation.Local, ref moTools);
            moBom = new CBom(ref moTools);
            // Deletes run before inserts, and lines before headers. The first delete also removes
            // lines of any header whose parent part is in range, so BOMs and lines that earlier
            // runs created with new ids are gone too. Part 7004 is the only part inserted with
            // status 0, and part 7003 gets the 2.5 conversion factor read back in
            // ReferenceListsAreRead.
            Session.Sql("DELETE FROM BOM_DTL WHERE BOM_ID IN (SELECT BOM_ID FROM BOM_HDR WHERE PARENT_PART_ID BETWEEN 7000 AND 7099) OR CHILD_PART_ID BETWEEN 7000 AND 7099",
                "DELETE FROM BOM_HDR WHERE PARENT_PART_ID BETWEEN 7000 AND 7099",
                "DELETE FROM PLANT_OBJECTS WHERE PLANT_ID IN (7101, 7102)", "DELETE FROM WF_RUN WHERE RUN_ID IN (7501, 7502)",
                "DELETE FROM WBS_OBJECTS WHERE TASK_ID = 7501", "DELETE FROM PART_DOCUMENTS WHERE PART_ID = 7001", "DELETE FROM BOM_PLANT WHERE PLANT_ID IN (7101, 7102)",
                "DELETE FROM PART_MASTER WHERE PART_ID BETWEEN 7000 AND 7099",
                "INSERT INTO PART_MASTER (PART_ID, PART_NO, PART_DESC, PART_TYPE_ID, IS_ASSEMBLY, PART_STATUS, GENO_KEY, UOM_CODE) VALUES"
                + " (7001, N'BT-ASSY', N'Frame', 7001, 1, 2, 7001, N'BT-EA'), (7002, N'BT-SUB', N'Arm', 7001, 1, 2, 7001, N'BT-EA'),"
                + " (7003, N'BT-LEAF1', N'Bolt', 7002, 0, 2, 7001, N'BT-EA'), (7004, N'BT-LEAF2', N'Nut', 7002, 0, 0, 7001, N'BT-EA'),"
                + " (7005, N'BT-SUBST', N'Screw', 7002, 0, 2, 7001, N'BT-EA'), (7006, N'BT-ACC', N'Washer', 7002, 0, 2, 7001, N'BT-EA')",
                "DELETE FROM PART_TYPE_MASTER WHERE PART_TYPE_ID IN (7001, 7002)",
                "INSERT INTO PART_TYPE_MASTER (PART_TYPE_ID, PART_TYPE_CODE, IS_ASSEMBLY, CAN_HAVE_BOM) VALUES (7001, N'BT-ASM', 1, 1), (7002, N'BT-STD', 0, 0)",
                "DELETE FROM GENEALOGY WHERE GENO_KEY IN (7001, 7010, 7011)",
                "INSERT INTO GENEALOGY (GENO_KEY, PARENT_GENO_KEY, OBJECT, OBJECT_CATEGORY, GENEALOGY_STRING) VALUES (7001, 0, 2, 0, N'BT parts'), (7010, 0, 8, 0, N'Standard BOMs'), (7011, 0, 8, 1, N'Material BOMs')",
                "DELETE FROM BOM_USAGE_MASTER WHERE BOM_USAGE_ID IN (7001, 7002)",
                "INSERT INTO BOM_USAGE_MASTER VALUES (7001, N'BT-PROD'), (7002, N'BT-ENG')",
                "DELETE FROM BOM_GROUP_MASTER WHERE BOM_GROUP_ID IN (7001, 7002)",
                "INSERT INTO BOM_GROUP_MASTER VALUES (7001, N'BT-G1', 1), (7002, N'BT-G2', 0)",
                "DELETE FROM SUB_ITEM_SERIES_MASTER WHERE EXTERNAL_SERIES_ID BETWEEN 7000 AND 7099",
                "INSERT INTO SUB_ITEM_SERIES_MASTER VALUES (7010, 1, 0), (7020, 2, 0), (7011, 1, 1)",
                "DELETE FROM BOM_CAT_MASTER WHERE BOM_CAT_ID = 7001", "INSERT INTO BOM_CAT_MASTER VALUES (7001, N'BT-CAT')",
                "DELETE FROM CIRCUIT_DEPENDENCY_MASTER WHERE CIRCUIT_DEPENDENCY_ID = 7001", "INSERT INTO CIRCUIT_DEPENDENCY_MASTER VALUES (7001, N'BT-DEP')",
                "DELETE FROM CONVERSION_TYPE_MASTER WHERE CON_ID = 7001", "DELETE FROM PART_UOM_CONV_FACTOR WHERE CON_ID = 7001",
                "INSERT INTO CONVERSION_TYPE_MASTER (CON_ID, CON_TYPE, CON_FORMULA, CON_UOM) VALUES (7001, N'BT-LEN', N'L*F', N'M')",
                "INSERT INTO PART_UOM_CONV_FACTOR (PART_ID, CON_ID, CON_FACT) VALUES (7003, 7001, 2.5)",
                "DELETE FROM SERVER_MST WHERE SERVER_ID IN (7101, 7102)", "INSERT INTO SERVER_MST VALUES (7101, N'BT plant one'), (7102, N'BT plant two')",
                "DELETE FROM USER_MSTR WHERE LOGIN_NAME = N'BT_USER'",
                "INSERT INTO USER_MSTR (LOGIN_NAME, USER_NAME, EXT_MAIL_ID, USERDISABLED) VALUES (N'BT_USER', N'BOM tester', N'bt@example.com', 0)");
            // Headers must exist before the lines that point at them; 7201 gets status 0 and 7202
            // status 2.
            Bom(7201, 7001, 0);
            Bom(7202, 7002, 2);
            Line(7301, 7201, 7002, 10, 7202);
            Line(7302, 7201, 7003, 20);
            Line(7303, 7202, 7004, 10);
        }

        /// <summary>
        /// Inserts a header with usage 7001, quantity 1, revision 0 and series 1, plus its
        /// BOM_PLANT row. vsGroup and vsStd go into the SQL as literal text, so callers pass "7201"
        /// or "7001" as strings and the default "NULL" leaves them empty.
        /// </summary>
        protected static void Bom(int viBom, int viPart, int viStatus, int viAlt = 0, int viCategory = 0, int viVariant = 0, string vsGroup = "NULL", string vsStd = "NULL")
        {
            Session.Sql("INSERT INTO BOM_HDR (BOM_ID, PARENT_PART_ID, BOM_STATUS, BOM_ALT, BOM_CATEGORY_ID, IS_VARIANT, BOM_GROUP_ID, STD_BOM_ID, BOM_USAGE_ID,"
                + " PLANT_ID, QTY, INT_REV_NO, REV_SERIES_ID, CREATED_BY, LAST_EDITED_BY) VALUES (" + viBom + "," + viPart + "," + viStatus + "," + viAlt + ","
                + viCategory + "," + viVariant + "," + vsGroup + "," + vsStd + ", 7001, " + Plant + ", 1, 0, 1, N'BT_USER', N'BT_USER')",
                "INSERT INTO BOM_PLANT VALUES (" + viBom + ", " + Plant + ")");
        }

        /// <summary>
        /// A child BOM of 0 is written as SQL NULL; every line gets sub item "0", base quantity 1
        /// and is not deleted.
        /// </summary>
        protected static void Line(int viItem, int viBom, int viPart, int viItemNo, int viChildBom = 0)
        {
            Session.Sql("INSERT INTO BOM_DTL (ITEM_ID, BOM_ID, CHILD_PART_ID, ITEM_NO, SUB_ITEM_NO, CHILD_BOM_ID, ITEM_CAT_ID, ITEM_INDICATOR, BASE_QTY, IS_DELETED, PLANT_ID)"
                + " VALUES (" + viItem + "," + viBom + "," + viPart + "," + viItemNo + ", N'0', " + (viChildBom == 0 ? "NULL" : viChildBom.ToString()) + ", 0, 0, 1, 0, " + Plant + ")");
        }

        /// <summary>
        /// Values are sorted as strings before joining, so results do not depend on row order, for
        /// example "7010,7011,7020". An empty table gives "", and a DBNull cell becomes "".
        /// </summary>
        protected static string Column(DataTable voTable, string vsColumn)
        {
            return string.Join(",", voTable.Rows.Cast<DataRow>().Select(r => r[vsColumn].ToString()).OrderBy(s => s));
        }

        /// <summary>The first row's values, space-separated.</summary>
        protected static string Cells(string vsSql)
        {
            // Decimal columns come back with their stored scale, so a quantity of 2 reads
            // "2.0000"; a query with no rows fails at Rows[0].
            return string.Join(" ", Session.Query(vsSql).Rows[0].ItemArray);
        }

        /// <summary>
        /// Reads the first column whatever its name; tests use the "" it returns for no rows to
        /// show that a row is gone.
        /// </summary>
        protected static string Column(string vsSql)
        {
            DataTable oTable = Session.Query(vsSql);
            return Column(oTable, oTable.Columns[0].ColumnName);
        }

        /// <summary>A one-row table with the given columns, as a caller's edit form hands it over.</summary>
        protected static DataSet Row(params (string Name, object Value)[] vaCells)
        {
            // Columns added by name only are string columns, so every value is converted to text
            // when the row is added: PART_ID 7002 is stored as "7002".
            DataTable oTable = new DataTable();
            foreach (var oCell in vaCells)
                oTable.Columns.Add(oCell.Name);
            oTable.Rows.Add(vaCells.Select(c => c.Value).ToArray());
            DataSet oDs = new DataSet();
            oDs.Tables.Add(oTable);
            return oDs;
        }

        /// <summary>A new line in the shape of the BOM line list (GetBOMDetails of no BOM).</summary>
        protected DataSet NewLine(int viBom, int viPart, int viItemNo, double vdQty = 1)
        {
            DataSet oDs = null;
            // Asking for the lines of BOM 0 gives the line list's columns with no rows, so the new
            // row has every column CBom expects.
            Succeeds(moBom.GetBOMDetails(0, ref oDs, false, ref msErr));
            DataRow oRow = oDs.Tables[0].NewRow();
            // ITEM_ID 0 marks a new line; CreateBOMDtl replaces it with the id it assigns, and a
            // test puts 7302 here instead to make the line a copy.
            oRow["ITEM_ID"] = 0; oRow["BOM_ID"] = viBom; oRow["CHILD_PART_ID"] = viPart; oRow["ITEM_NO"] = viItemNo; oRow["SUB_ITEM_NO"] = "0";
            oRow["STD_BOM_ITEM_ID"] = 0; oRow["ITEM_CAT_ID"] = 0; oRow["ITEM_INDICATOR"] = 0; oRow["BASE_QTY"] = vdQty; oRow["BASE_UOM_CODE"] = "BT-EA";
            oRow["QTY_AS_REQD"] = 0; oRow["IS_NON_MOUNTED"] = 0; oRow["IS_DELETED"] = 0;
            oDs.Tables[0].Rows.Add(oRow);
            oDs.Tables[0].PrimaryKey = new[] { oDs.Tables[0].Columns["ITEM_ID"] };
            return oDs;
        }

        /// <summary>Asserts success and shows the message the call left.</summary>
        protected void Succeeds(CEnum.ReturnCodes veRet)
        {
            // msErr is the failure message, so a failing call shows the text it left.
            Assert.True(veRet == Ok, msErr);
        }

        protected static DataSet PartDetails()
        {
            // Always describes part 7003 with an empty formula, whatever part the line being
            // checked uses.
            return Row(("PART_ID", 7003), ("FORMULA", ""));
        }

        [Fact]
        public void ReferenceListsAreRead()
        {
            DataSet oDs = null;
            Succeeds(moBom.GetBOMUsages(ref oDs, ref msErr));
            // Contains rather than Equal, because these reference tables can hold rows besides the
            // fixture's.
            Assert.Contains("BT-ENG,BT-PROD", Column(oDs.Tables[0], "BOM_USAGE"));
            Succeeds(moBom.GetBOMGroup(ref oDs, ref msErr));
            Assert.Contains("BT-G1,BT-G2", Column(oDs.Tables[0], "BOM_GROUP"));
            // Groups were inserted with 1 for BT-G1 and 0 for BT-G2 in their third column; asking
            // with 1 keeps only BT-G1.
            Succeeds(moBom.GetBOMGroup(1, ref oDs, ref msErr));
            Assert.Contains("BT-G1", Column(oDs.Tables[0], "BOM_GROUP"));
            Assert.DoesNotContain("BT-G2", Column(oDs.Tables[0], "BOM_GROUP"));
            Succeeds(moBom.GetSubItemSeries(ref oDs, ref msErr));
            Assert.Contains("7010,7011,7020", Column(oDs.Tables[0], "EXTERNAL_SERIES_ID"));
            Assert.Equal(1, moBom.GetBOMCategory(ref oDs, ref msErr));
            Assert.Contains("BT-CAT", Column(oDs.Tables[0], "BOM_CAT"));
            Assert.Equal(1, moBom.GetCircuitDependency(ref oDs, ref msErr));
            Assert.Contains("BT-DEP", Column(oDs.Tables[0], "CIRCUIT_DEPENDENCY"));
            // Only one conversion type is linked to part 7003, and its factor comes back as a
            // decimal, hence the comparison with 2.5m.
            Succeeds(moBom.GetConversionTypes(7003, ref oDs, ref msErr));
            Assert.Equal("BT-LEN", Column(oDs.Tables[0], "CON_TYPE"));
            Assert.Equal(2.5m, oDs.Tables[0].Rows[0]["CON_FACT"]);
            Succeeds(moBom.GetControlSetting(ref oDs, ref msErr));
            Assert.Equal(0, Convert.ToInt32(oDs.Tables[0].Rows[0]["ALLOW_PART_NO_DUPLICATE_BOM"]));
            // The assemblies are the parts of a BOM-capable type that have a BOM in this plant.
            Assert.Equal(1, moBom.GetAssemblies(ref oDs, ref msErr));
            // Equal, because of the two parts of type 7001 only BT-ASSY and BT-SUB have BOMs in
            // plant 7101: 7201 and 7202.
            Assert.Equal("BT-ASSY,BT-SUB", Column(oDs.Tables[0], "PART_NO"));
        }
        [Fact]
        public void BomsAreFoundAndLookedUp()
        {
            // 7203 is a second header for part 7001 with status 1, alternate 1, category 1 and
            // standard BOM 7201, so it shows up as a BOM generated from 7201.
            Bom(7203, 7001, 1, 1, 1, 0, "NULL", "7201");
            // 7204 is a variant of part 7002 in group 7001, which GetAlternatesVariants returns in
            // its second table.
            Bom(7204, 7002, 0, 1, 1, 1, "7001");
            // Gives 7203 the order and revision that GetBomHdrIntRevNo reads back.
            Session.Sql("UPDATE BOM_HDR SET ORDER_ID = 7401, INT_REV_NO = 3 WHERE BOM_ID = 7203");
            DataSet oDs = null;
            // The first table lists 7201 and 7203, status 0 reading Work-In-Progress and status 1
            // Completed, in alphabetical order after the sort; the second table holds their count.
            Succeeds(moBom.GetBOMHdrDetails("BH.PARENT_PART_ID = 7001", "", 0, "", "BH.PARENT_PART_ID = 7001", "TOP 10", ref oDs, false, ref msErr));
            Assert.Equal("7201,7203", Column(oDs.Tables[0], "BOM_ID"));
            Assert.Equal("Completed,Work-In-Progress", Column(oDs.Tables[0], "BOM_STATUS_DESC"));
            Assert.Equal(2, Convert.ToInt32(oDs.Tables[1].Rows[0]["ICOUNT"]));
            Succeeds(moBom.GetBOMHdrDetails("BH.BOM_ID = 7204", "", ref oDs, ref msErr));
            // The variant flag shows as BOM type VARIANT, and the group id resolves to the group
            // code.
            Assert.Equal("BT-SUB VARIANT BT-G1", oDs.Tables[0].Rows[0]["PART_NO"] + " " + oDs.Tables[0].Rows[0]["BOM_TYPE"] + " " + oDs.Tables[0].Rows[0]["BOM_GROUP"]);

            // Only 7203 names 7201 as its standard BOM.
            Succeeds(moBom.GetGeneratedBOMDetails(7201, ref oDs, ref msErr));
            Assert.Equal("7203", Column(oDs.Tables[0], "BOM_ID"));
            // Alternates of the part and variants of the group, in the plant of the part's BOMs.
            Succeeds(moBom.GetAlternatesVariants(7001, 7001, ref oDs, ref msErr));
            Assert.Equal("7201,7203", Column(oDs.Tables[0], "BOM_ID"));
            Assert.Equal("7204", Column(oDs.Tables[1], "BOM_ID"));

            int iRevNo = 0, iOrder = 0, iGeno = 0, iCategory = 0, iPart = 0;
            string sGenoString = "";
            Succeeds(moBom.GetBomHdrIntRevNo(7203, ref iRevNo, ref iOrder, ref msErr));
            Assert.Equal((3, 7401), (iRevNo, iOrder));
            // Category 1 maps to genealogy 7011, the one inserted with object category 1; BOM 7299
            // has no header and gives Error.
            Succeeds(moBom.GetBOMCategoryGenoKey(7203, ref iCategory, ref iGeno, ref msErr));
            Assert.Equal((1, 7011), (iCategory, iGeno));
            Assert.Equal(CEnum.ReturnCodes.Error, moBom.GetBOMCategoryGenoKey(7299, ref iCategory, ref iGeno, ref msErr));
            Succeeds(moBom.GetBOMCategoryGenoKey(ref iGeno, CEnum.BOMCategory.Standard, ref msErr));
            Assert.Equal(7010, iGeno);
            // With 7011 gone the Material lookup has no genealogy row left and returns Error.
            Session.Sql("DELETE FROM GENEALOGY WHERE GENO_KEY = 7011");
            Assert.Equal(CEnum.ReturnCodes.Error, moBom.GetBOMCategoryGenoKey(ref iGeno, CEnum.BOMCategory.Material, ref msErr));
            // BOM 7202 belongs to part 7002, whose GENO_KEY 7001 carries the string "BT parts".
            Succeeds(moBom.GetPartGenokeyByBOM(7202, ref iGeno, ref sGenoString, ref msErr));
            Assert.Equal((7001, "BT parts"), (iGeno, sGenoString));
            Succeeds(moBom.GetPartGenokeyByBOM(7202, ref iPart, ref iGeno, ref sGenoString, ref msErr));
            Assert.Equal(7002, iPart);
            Succeeds(moBom.GetPartDetailsByBOM(7201, ref iGeno, ref iPart, ref sGenoString, ref msErr));
            Assert.Equal(7001, iPart);
            Succeeds(moBom.GetPartIDByBOM(7202, ref iPart, ref sGenoString, ref msErr));
            Assert.Equal(7002, iPart);
            Succeeds(moBom.GetPartGenokey(7004, ref iGeno, ref sGenoString, ref msErr));
            Assert.Equal(7001, iGeno);

            // The parts below the selected ones in a structure: the leaves only, or with the assemblies.
            DataTable oTree = new DataTable();
            // An in-memory structure of 7001 over 7002 and 7003, and 7002 over 7004; no database
            // is read here.
            foreach (string sColumn in new[] { "PARENT_PART_ID", "CHILD_PART_ID", "PART_ID" })
                oTree.Columns.Add(sColumn, typeof(int));
            oTree.Rows.Add(7001, 7002, 7002); oTree.Rows.Add(7001, 7003, 7003); oTree.Rows.Add(7002, 7004, 7004);
            DataTable oSelected = oTree.Clone();
            // The selected row is the top part with no parent.
            oSelected.Rows.Add(DBNull.Value, 7001, 7001);
            oDs = new DataSet();
            oDs.Tables.Add(oTree);
            // Without assemblies only the leaves 7003 and 7004 come back; with them, the selected
            // 7001 and the sub-assembly 7002 are included too.
            Assert.Equal("7003,7004", Column(moBom.GetAllChildParts(oSelected, oDs, false), "PART_ID"));
            Assert.Equal("7001,7002,7003,7004", Column(moBom.GetAllChildParts(oSelected, oDs, true), "PART_ID"));
        }
        [Fact]
        public void BomHeaderIsCreatedEditedAndDeleted()
        {
            // The header as an edit form gives it: names filled and ids blank, which ValidateHdr
            // resolves; VALID_FROM is tomorrow and standard BOM 7202 is named.
            DataSet oDs = Row(("PART_NO", "BT-SUB"), ("PART_ID", ""), ("IS_VARIANT", 0), ("BOM_CATEGORY_ID", 1), ("BOM_ALT", 1), ("BOM_GROUP_ID", ""),
                ("BOM_USAGE", "BT-PROD"), ("BOM_USAGE_ID", ""), ("REV_SERIES_DESCR", "Default series"), ("REV_SERIES_ID", ""), ("QTY", 2), ("VALID_FROM", DateTime.Today.AddDays(1)),
                ("UOM_CODE", "BT-EA"), ("STD_BOM_ID", 7202), ("STD_BOM_INT_REV_NO", 0), ("BOM_STATUS", 0), ("INT_REV_NO", 0), ("IS_UNDER_REV", 0),
                ("ORDER_ID", ""), ("REMARKS", "New"), ("BOM_ID", ""));
            int iExisting = 0, iBom = 0;
            bool bValid = false;
            // 1 means valid; the call writes back part 7002, usage 7001 and series 1 from the
            // names.
            Assert.Equal(1, moBom.ValidateHdr(ref iExisting, CEnum.Action.Add, CEnum.BOMCategory.Material, false, ref oDs, ref bValid, ref msErr));
            Assert.True(bValid);
            Assert.Equal("7002 7001 1", oDs.Tables[0].Rows[0]["PART_ID"] + " " + oDs.Tables[0].Rows[0]["BOM_USAGE_ID"] + " " + oDs.Tables[0].Rows[0]["REV_SERIES_ID"]);
            // The new id comes back in iBom and in the row's BOM_ID; status 0, the session user
            // and the plant are stored with it.
            Succeeds(moBom.CreateBOMHdr(ref oDs, ref msErr, ref iBom));
            Assert.Equal("7002 1 1 2.0000 0 BT_USER " + Plant, Cells("SELECT PARENT_PART_ID, BOM_CATEGORY_ID, BOM_ALT, QTY, BOM_STATUS, CREATED_BY, PLANT_ID FROM BOM_HDR WHERE BOM_ID = " + iBom));
            // The new BOM is also registered in PLANT_OBJECTS under object type 8 for this plant.
            Assert.Equal(Plant.ToString(), Column("SELECT PLANT_ID FROM PLANT_OBJECTS WHERE OBJECT_TYPE = 8 AND OBJECT_ID = " + iBom));
            Assert.Equal(iBom.ToString(), oDs.Tables[0].Rows[0]["BOM_ID"].ToString());

            // The same part, usage and alternate again: refused, or handed back when generating from a standard BOM.
            Assert.Equal(0, moBom.ValidateHdr(ref iExisting, CEnum.Action.Add, CEnum.BOMCategory.Material, false, ref oDs, ref bValid, ref msErr));
            Assert.Equal("BOM with same alternate and usage already exists. ", msErr);
            Assert.Equal(2, moBom.ValidateHdr(ref iExisting, CEnum.Action.Add, CEnum.BOMCategory.Material, true, ref oDs, ref bValid, ref msErr));
            Assert.Equal(iBom, iExisting);

            oDs.Tables[0].Rows[0]["QTY"] = 3;
            oDs.Tables[0].Rows[0]["REMARKS"] = "Three";
            // Writes the changed row back to the header.
            Succeeds(moBom.UpdateBOMHdr(iBom, oDs, ref msErr));
            Assert.Equal("3.0000 Three", Cells("SELECT QTY, REMARKS FROM BOM_HDR WHERE BOM_ID = " + iBom));
            // EditHdr takes ids rather than names, a quantity as text and an empty VALID_FROM; it
            // moves the header to usage 7002 and alternate 2 and records the session login as
            // editor.
            DataSet oEdit = Row(("BOM_ID", iBom), ("PARENT_PART_ID", 7002), ("BOM_USAGE_ID", 7002), ("BOM_ALT", 2), ("STD_BOM_ID", 7202), ("REV_SERIES_ID", 1),
                ("QTY", "4.5"), ("REMARKS", "Edited"), ("VALID_FROM", ""));
            Assert.Equal(1, moBom.EditHdr(ref oEdit, ref msErr));
            Assert.Equal("BOM Edited Successfully.  ", msErr);
            Assert.Equal("7002 2 4.5000 Edited BT_USER", Cells("SELECT BOM_USAGE_ID, BOM_ALT, QTY, REMARKS, LAST_EDITED_BY FROM BOM_HDR WHERE BOM_ID = " + iBom));
            // Editing is allowed while the status is 0 and refused once it is 1.
            Assert.Equal(1, moBom.ValidateHdr(ref iExisting, CEnum.Action.Edit, CEnum.BOMCategory.Material, false, ref oDs, ref bValid, ref msErr));
            Session.Sql("UPDATE BOM_HDR SET BOM_STATUS = 1 WHERE BOM_ID = " + iBom);
            Assert.Equal(0, moBom.ValidateHdr(ref iExisting, CEnum.Action.Edit, CEnum.BOMCategory.Material, false, ref oDs, ref bValid, ref msErr));
            Assert.Equal("Only BOM in Work In Progress can be Edited.   ", msErr);

            bool bUsed = true;
            Succeeds(moBom.IsBOMUsed(iBom, ref bUsed, ref msErr));
            Assert.False(bUsed);
            Succeeds(moBom.IsBOMUsed(7202, ref bUsed, ref msErr));
            Assert.True(bUsed);
            Succeeds(moBom.DeleteHdr(iBom, ref msErr));
            Assert.Equal("", Column("SELECT BOM_ID FROM BOM_HDR WHERE BOM_ID = " + iBom));
        }
        [Fact]
        public void BomLinesAreAddedEditedAndRemoved()
        {
            // Part 7004 as item 30 with quantity 2 on BOM 7201, where items 10 and 20 already
            // exist and part 7004 is not yet a line; the circuit set starts null.
            DataSet oLine = NewLine(7201, 7004, 30, 2), oCircuits = null;
            bool bValid = false;
            Succeeds(moBom.ValidateDtl(false, 7001, CEnum.Action.Add, CEnum.BOMCategory.Standard, PartDetails(), 0, CEnum.BOM_Status.WORK_IN_PROGRESS, ref oLine, ref oCircuits, ref bValid, ref msErr));
            Assert.True(bValid);
            int iItem = 0;
            // The new item id comes back in iItem and in the line's ITEM_ID.
            Succeeds(moBom.CreateBOMDtl(ref iItem, ref oLine, ref msErr));
            Assert.Equal("7004 30 2.0000 0 " + Plant, Cells("SELECT CHILD_PART_ID, ITEM_NO, BASE_QTY, IS_DELETED, PLANT_ID FROM BOM_DTL WHERE BOM_ID = 7201 AND ITEM_ID = " + iItem));
            Assert.Equal(iItem, Convert.ToInt32(oLine.Tables[0].Rows[0]["ITEM_ID"]));

            oLine.Tables[0].Rows[0]["BASE_QTY"] = 5;
            oLine.Tables[0].Rows[0]["TEXT_ITEM1"] = "Torque 5 Nm";
            Succeeds(moBom.UpdateBomDtl(iItem, ref oLine, "", ref msErr));
            Assert.Equal("5.0000 Torque 5 Nm", Cells("SELECT BASE_QTY, TEXT_ITEM1 FROM BOM_DTL WHERE ITEM_ID = " + iItem));
            // Live lines on 7201 have item numbers 10, 20 and 30, so with step 10 the next is 40,
            // padded to four digits.
            Assert.Equal("0040", moBom.GetNextItemNo(10, 7201));

            // Set so the deletion below can be seen to store the header's revision 2 on the line.
            Session.Sql("UPDATE BOM_HDR SET INT_REV_NO = 2 WHERE BOM_ID = 7201");
            // Deletion only flags the line, and GetNextItemNo then ignores it: the highest live
            // item is 20, giving "0030".
            Succeeds(moBom.DeleteBomItem(iItem, ref msErr));
            Assert.Equal("1 2", Cells("SELECT IS_DELETED, PARENT_BOM_INT_REV_NO FROM BOM_DTL WHERE ITEM_ID = " + iItem));
            Assert.Equal("0030", moBom.GetNextItemNo(10, 7201));
            // Revoking clears the flag; the permanent deletion then removes the row itself.
            Succeeds(moBom.RevokeBomItem(iItem, ref msErr));
            Assert.Equal("0", Column("SELECT IS_DELETED FROM BOM_DTL WHERE ITEM_ID = " + iItem));
            Succeeds(moBom.PermanentDeletion_BomItem(iItem, ref msErr));
            Assert.Equal("", Column("SELECT ITEM_ID FROM BOM_DTL WHERE ITEM_ID = " + iItem));

            // A fractional quantity keeps its value under a culture that writes a decimal comma.
            DataSet oHalf = NewLine(7201, 7004, 50, 2.5);
            int iHalf = 0;
            // Runs the insert under a German culture, where 2.5 is written "2,5"; the stored value
            // must still be 2.5000.
            Succeeds(Session.InGerman(() => moBom.CreateBOMDtl(ref iHalf, ref oHalf, ref msErr)));
            Assert.Equal("2.5000", Column("SELECT BASE_QTY FROM BOM_DTL WHERE ITEM_ID = " + iHalf));
            Succeeds(moBom.PermanentDeletion_BomItem(iHalf, ref msErr));

            // Lines that use a part get the part's BOM as their child BOM: in the plant's BOMs, or in an order's BOMs.
            Bom(7205, 7003, 0);
            Succeeds(moBom.UpdateChildBOMID(0, 0, 7001, 0, 7205, 7003, ref msErr));
            Assert.Equal("7205", Column("SELECT CHILD_BOM_ID FROM BOM_DTL WHERE ITEM_ID = 7302"));
            // With order 7401 on header 7201, the order-based update points the same line at 7202
            // instead.
            Session.Sql("UPDATE BOM_HDR SET ORDER_ID = 7401 WHERE BOM_ID = 7201");
            Succeeds(moBom.UpdateMATBOMChildBOMID(0, 7001, 0, 7202, Plant, 7003, 7401, ref msErr));
            Assert.Equal("7202", Column("SELECT CHILD_BOM_ID FROM BOM_DTL WHERE ITEM_ID = 7302"));

            DataSet oSeries = null;
            string sSubItemNo = "";
            Succeeds(moBom.GetSubItemSeries(ref oSeries, ref msErr));
            // With a main item and 2, the number comes from series 7020, the one inserted with 2
            // in its second column.
            moBom.SetSubItemNo(CEnum.ItemIndicator.MAIN_ITEM, 2, oSeries, ref sSubItemNo);
            Assert.Equal("7020", sSubItemNo);
            // A child BOM fits when usage, type, alternate and plant match its parent's.
            Assert.Equal(1, moBom.CanAddChildBOM(7201, 7205, ref msErr));
            Session.Sql("UPDATE BOM_HDR SET BOM_ALT = 3 WHERE BOM_ID = 7205");
            Assert.Equal(-1, moBom.CanAddChildBOM(7201, 7205, ref msErr));
        }

        [Fact]
        public void BomLinesThatDoNotFitAreRefused()
        {
            DataSet oCircuits = null;
            bool bValid = false;
            var aCases = new (int Parent, DataSet Line, string Message)[]
            {
                (7001, NewLine(7201, 7001, 30), "Both parent and child Part Numbers are same."),
                (7002, NewLine(7202, 7001, 30), " Adding this BOM may cause recursive. "),
                (7001, NewLine(7201, 7004, 20), "Item Number already exists or you might have tried to import multiple parts with same item number subitem number combination."),
                (7001, NewLine(7201, 7003, 30), "Part already exists "),
                (7001, NewLine(7201, 7004, 30, 0), "Please specify the quantity."),
            };
            // The circuit set and the valid flag carry over from case to case; each line is a
            // fresh DataSet.
            foreach (var oCase in aCases)
            {
                DataSet oLine = oCase.Line;
                Assert.Equal(CEnum.ReturnCodes.Error, moBom.ValidateDtl(false, oCase.Parent, CEnum.Action.Add, CEnum.BOMCategory.Standard, PartDetails(), 0, CEnum.BOM_Status.WORK_IN_PROGRESS, ref oLine, ref oCircuits, ref bValid, ref msErr));
                Assert.Equal(oCase.Message, msErr);
            }
            // A part under a workflow task with documents takes no child that has a workflow of its own.
            Session.Sql("INSERT INTO WF_RUN (RUN_ID, OBJECT_ID, OBJECT_TYPE, STATUS) VALUES (7501, 7501, N'TSK', 1), (7502, 7004, N'PRT', 0)",
                "INSERT INTO WBS_OBJECTS (TASK_ID, OBJECT_ID, OBJECT_TYPE, LINK_TYPE) VALUES (7501, 7001, 2, 0)",
                "INSERT INTO PART_DOCUMENTS (PART_ID, IDOC_ID, LINK_TYPE) VALUES (7001, 7501, 0)");
            DataSet oWorkflow = null;
            Succeeds(moBom.getBOM_WF(ref oWorkflow, 7001, ref msErr));
            // The row read for part 7001 must be "0 1 1" before the refusal below is checked.
            Assert.Equal("0 1 1", string.Join(" ", oWorkflow.Tables[0].Rows[0].ItemArray));
            DataSet oWorkflowLine = NewLine(7201, 7004, 30);
            // Part 7004 passes every other rule (item 30, quantity 1) and is refused only because
            // of its own workflow.
            Assert.Equal(CEnum.ReturnCodes.Error, moBom.ValidateDtl(false, 7001, CEnum.Action.Add, CEnum.BOMCategory.Standard, PartDetails(), 0, CEnum.BOM_Status.WORK_IN_PROGRESS, ref oWorkflowLine, ref oCircuits, ref bValid, ref msErr));
            Assert.Equal("Failed to add Item(s) to BOM, Parent BOM is linked to a task having workflow, some of the selected item(s) part/BOM or related documents has independent workflow.", msErr);
            Assert.False(bValid);
        }
        [Fact]
        public void CopiedLinesAndChildBomsKeepTheirData()
        {
            // A copied line takes the source line's custom characteristics once, however many characteristic tables exist.
            Session.Sql("DELETE FROM CUSTOM_CHAR_MSTR WHERE CHAR_ID = 7001", "INSERT INTO CUSTOM_CHAR_MSTR (CHAR_ID, CHAR_NAME, TABLE_ID) VALUES (7001, N'BT finish', 3)",
                "DELETE FROM CUSTOM_PRODUCT_STRUCTURE_CHAR_DETAILS WHERE OBJECT_TYPE = 8 AND OBJECT_ID = 7302",
                "INSERT INTO CUSTOM_PRODUCT_STRUCTURE_CHAR_DETAILS (ITEM_ID, OBJECT_ID, OBJECT_TYPE) VALUES (7302, 7302, 8)");
            // The finally removes the master row even when an assertion fails.
            try
            {
                DataSet oLine = NewLine(7202, 7003, 20);
                oLine.Tables[0].Rows[0]["ITEM_ID"] = 7302;
                int iItem = 0;
                Succeeds(moBom.CreateBOMDtl(ref iItem, ref oLine, ref msErr));
                Assert.Equal("1", Column("SELECT COUNT(*) FROM CUSTOM_PRODUCT_STRUCTURE_CHAR_DETAILS WHERE OBJECT_TYPE = 8 AND OBJECT_ID = " + iItem));
            }
            finally
            {
                Session.Sql("DELETE FROM CUSTOM_CHAR_MSTR WHERE CHAR_ID = 7001");
            }
            // A child BOM without a header plant points no lines at it, and does not fail.
            Succeeds(moBom.UpdateChildBOMID(0, 0, 7001, 0, 7299, 7003, ref msErr));
            Assert.Equal("", Column("SELECT CHILD_BOM_ID FROM BOM_DTL WHERE ITEM_ID = 7302"));
            // A part is mapped for configuration only when it has both a standard and a generated BOM.
            bool bMapped = true;
            Succeeds(moBom.IsMatConfigurPart(7002, ref bMapped));
            Assert.False(bMapped);
            // Adding a generated-category header for 7002 gives it both kinds, and the part now
            // counts as mapped.
            Bom(7206, 7002, 0, 1, (int)CEnum.BOMCategory.Generated);
            Succeeds(moBom.IsMatConfigurPart(7002, ref bMapped));
            Assert.True(bMapped);
        }
    }
}
