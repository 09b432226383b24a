/*
 * Tests CPartMaster against a database that the static constructor seeds once, with ids in the
 * 6000 range. The tests cover extending a part to plants, accessory, substitute and tool links,
 * sheet-based bulk part import with its validation, the lookup of an open WBS import, and
 * attribute import into plants. Every call takes msMsg by ref, and each assertion uses it as the
 * failure text. Within a test the order of calls matters: validation rewrites sheet cells in place
 * before BulckImport reads them, and the attribute import relies on parts that earlier steps
 * placed in plants.
 */
using System;
using System.Data;
using System.Linq;
using Shared;
using WBizLogics;
using Xunit;

namespace WBizLogics.Tests
{
    /// <summary>Parts: plants, accessories/substitutes/tools, bulk import of parts and attributes.</summary>
    public class PartImportTests
    {
        /// <summary>
        /// xUnit builds a new test-class instance for each test, so each test works with its own
        /// CPartMaster while all tests share the seeded database rows.
        /// </summary>
        private readonly CPartMaster moPart = new CPartMaster();
        /// <summary>
        /// Receives the message of the most recent CPartMaster call; error texts are checked
        /// against it verbatim, leading and trailing spaces included.
        /// </summary>
        private string msMsg = "";

        /// <summary>
        /// A static constructor runs once before the class is first used, so the seed is inserted a
        /// single time and every test reads and writes the same rows.
        /// </summary>
        static PartImportTests()
        {
            Session.Start();
            // PI-PLANT is created with SRV_ID 6001 and appears in PART_PLANT for 6001, which is
            // why removing it from that plant is refused later. ATTRIBUTE_MASTER gives NUMBER_2 a
            // default of '7', which an empty cell falls back to. The WBS_IMPORT_HDR row with
            // status 0 for WBS 6000 is what GetOpenImportScript finds.
            Session.Sql("INSERT INTO PART_MASTER (PART_ID, PART_NO, PART_DESC, PART_STATUS, SRV_ID) VALUES " +
                            "(60001, N'PI-PLANT', N'Plate', 0, 6001), (60011, N'PI-A', N'Pump', 0, 1), (60012, N'PI-B', N'Hose', 0, 1), " +
                            "(60013, N'PI-C', N'Seal', 0, 1), (60014, N'PI-D', N'Spanner', 0, 1), (60015, N'PI-E', N'Skid', 0, 1), " +
                            "(60031, N'PI-A1', N'Valve', 0, 1), (60032, N'PI-A2', N'Gauge', 0, 1)",
                        "INSERT INTO SERVER_MST (SERVER_ID, SERVER_DESC) VALUES (6001, N'PI north'), (6002, N'PI south'), (6003, N'PI east')",
                        "INSERT INTO PART_PLANT (PART_ID, PLANT_ID) VALUES (60001, 6001)",
                        // PI-E's BOM holds PI-A in the current plant, so PI-E can't become an accessory of PI-A.
                        "INSERT INTO BOM_HDR (BOM_ID, PARENT_PART_ID, PLANT_ID) VALUES (60020, 60015, 1)",
                        "INSERT INTO BOM_DTL (ITEM_ID, BOM_ID, CHILD_PART_ID, IS_DELETED) VALUES (60021, 60020, 60011, 0)",
                        "INSERT INTO GENEALOGY (GENO_KEY, PARENT_GENO_KEY, OBJECT, GENEALOGY_STRING) VALUES (6000, 0, 2, N'PI Fasteners')",
                        "INSERT INTO REV_SERIES_HDR_MST (REV_SERIES_ID, DESCR) VALUES (6000, N'PI numeric')",
                        "INSERT INTO UOM_MSTR (UOM_CODE, UOM) VALUES (N'PIB', N'PI Box')",
                        "INSERT INTO PART_TYPE_MASTER (PART_TYPE_ID, PART_TYPE_CODE, IS_ASSEMBLY) VALUES (6000, N'PI-STD', 0)",
                        "INSERT INTO SOURCE_MASTER (SOURCE_ID, SOURCE_NAME) VALUES (6000, N'PI Bought')",
                        "INSERT INTO WF_TEAM_MST (WF_TEAM_ID, WF_TEAM_NAME) VALUES (6000, N'PI team')",
                        "INSERT INTO SHAPE_MASTER (SHAPE_ID, SHAPE_CODE) VALUES (6000, N'PI-ROD')",
                        "INSERT INTO VENDOR_HDR_MST (VENDOR_CODE, VENDOR_NAME) VALUES (N'PIV', N'PI Vendor')",
                        "INSERT INTO PLANT_MASTER (PLANT_ID, PLANT_CODE) VALUES (6001, N'PI-P1'), (6002, N'PI-P2')",
                        "INSERT INTO PLANT_OBJECTS (OBJECT_TYPE, OPERATION_TYPE, OBJECT_ID, PLANT_ID) VALUES (2, 0, 60031, 6001), (2, 0, 60032, 6001)",
                        "INSERT INTO OBJECT_ATTRIBUTE_VALUES (OBJECT_TYPE, OBJECT_ID, OBJECT_REV_NO, PLANT_ID, TEXT_2) VALUES (2, 60031, 0, 6001, N'Old')",
                        "INSERT INTO ATTRIBUTE_MASTER (ATTRIBUTE_ID, ATTRIBUTE_NAME, ATTRIBUTE_LABEL, DATA_TYPE, DEFAULT_VALUE) VALUES " +
                            "(6001, N'TEXT_2', N'Finish', 1, NULL), (6002, N'NUMBER_2', N'Pressure', 0, N'7')",
                        "INSERT INTO WBS_IMPORT_HDR (IMPORT_ID, FILE_ID, WBS_ID, STATUS, CREATED_BY) VALUES (6001, 6002, 6000, 0, N'" + Session.Login + "')");
        }

        /// <summary>
        /// The argument is a table name plus its WHERE clause. For example, Count("PART_PLANT WHERE
        /// PART_ID = 60001") runs "SELECT COUNT(*) FROM PART_PLANT WHERE PART_ID = 60001".
        /// </summary>
        private static int Count(string vsSql)
        {
            return Convert.ToInt32(Session.Scalar("SELECT COUNT(*) FROM " + vsSql));
        }

        [Fact]
        public void PartIsExtendedToPlantsAndRemoved()
        {
            // Table 0 is an empty placeholder. ExtendPartToPlant reads the plant choices from
            // table 1, and only rows with SELECTED = 1 are added, as the counts for 6002 and 6003
            // show.
            DataSet oDs = new DataSet();
            oDs.Tables.Add();
            oDs.Tables.Add().Columns.AddRange(new[] { new DataColumn("PLANT_ID"), new DataColumn("SELECTED") });
            oDs.Tables[1].Rows.Add(6002, 1);
            oDs.Tables[1].Rows.Add(6003, 0);
            Assert.True(moPart.ExtendPartToPlant(60001, ref oDs, ref msMsg) == CEnum.ReturnCodes.Success, msMsg);
            Assert.Equal(1, Count("PART_PLANT WHERE PART_ID = 60001 AND PLANT_ID = 6002"));
            Assert.Equal(0, Count("PART_PLANT WHERE PART_ID = 60001 AND PLANT_ID = 6003"));

            // The same DataSet is refilled. Table 0 lists the plants holding the part, with its
            // PART_NO, and table 1 lists the plants it is not yet in.
            Assert.True(moPart.GetPartPlantDetails(60001, ref oDs, ref msMsg) == CEnum.ReturnCodes.Success, msMsg);
            // Select with an empty filter and a "PLANT_ID" sort fixes the row order, so the
            // comparison with { 6001, 6002 } does not depend on query order.
            Assert.Equal(new[] { 6001, 6002 }, Array.ConvertAll(oDs.Tables[0].Select("", "PLANT_ID"), r => Convert.ToInt32(r["PLANT_ID"])));
            Assert.Equal("PI-PLANT", oDs.Tables[0].Rows[0]["PART_NO"]);
            Assert.Single(oDs.Tables[1].Select("PLANT_ID = 6003"));
            Assert.Empty(oDs.Tables[1].Select("PLANT_ID = 6002"));

            // Plant 6002 was only added by extension, so removing the part from it succeeds.
            Assert.True(moPart.DeletePartFromPlant(60001, 6002, ref msMsg) == CEnum.ReturnCodes.Success, msMsg);
            Assert.Equal(0, Count("PART_PLANT WHERE PART_ID = 60001 AND PLANT_ID = 6002"));

            // The plant where the part was created is kept; extending with no plant selected sends nothing.
            Assert.Equal(CEnum.ReturnCodes.Error, moPart.DeletePartFromPlant(60001, 6001, ref msMsg));
            Assert.Equal(" Cannot Remove, Its the same plant where it created.", msMsg);
            Assert.Equal(1, Count("PART_PLANT WHERE PART_ID = 60001 AND PLANT_ID = 6001"));
            oDs.Tables[1].Rows[0]["SELECTED"] = 0;
            Assert.Equal(CEnum.ReturnCodes.Error, moPart.ExtendPartToPlant(60001, ref oDs, ref msMsg));
            Assert.Equal(" Select Any Plant. ", msMsg);
        }

        /// <summary>
        /// Wraps AddPartAccSubTools with a one-row table holding the single part to attach; the
        /// result code is returned and any message lands in msMsg.
        /// </summary>
        private CEnum.ReturnCodes Link(int iPartId, int iLinked, Enumerators.Part_Asso_Type eType)
        {
            DataSet oDs = new DataSet();
            oDs.Tables.Add().Columns.Add("PART_ID", typeof(int));
            oDs.Tables[0].Rows.Add(iLinked);
            return moPart.AddPartAccSubTools(iPartId, oDs, eType, ref msMsg);
        }

        [Fact]
        public void AccessoriesSubstitutesAndToolsAreLinkedAndRemoved()
        {
            Assert.True(Link(60011, 60012, Enumerators.Part_Asso_Type.ACC) == CEnum.ReturnCodes.Success, msMsg);
            Assert.True(Link(60011, 60013, Enumerators.Part_Asso_Type.SUB) == CEnum.ReturnCodes.Success, msMsg);
            Assert.True(Link(60011, 60014, Enumerators.Part_Asso_Type.TOOL) == CEnum.ReturnCodes.Success, msMsg);
            // The stored ACC_SUB_TOOL codes, in order of linked part id 60012, 60013, 60014, are
            // 0, 1 and 2 for ACC, SUB and TOOL. The < 60015 filter leaves out the 60011 to 60015
            // tool link that another test in this class adds to the same shared rows.
            Assert.Equal(new[] { 0, 1, 2 }, Array.ConvertAll(Session.Query("SELECT ACC_SUB_TOOL FROM PART_ACC_SUB_TOOLS WHERE PART_ID = 60011 AND ACC_SUB_TOOL_PART_ID < 60015 ORDER BY ACC_SUB_TOOL_PART_ID").Select(),
                                                             r => Convert.ToInt32(r[0])));

            // Passed as null; GetAccSubParts supplies the DataSet, with tables named Accessories,
            // Substitutes and Tools.
            DataSet oDs = null;
            Assert.True(moPart.GetAccSubParts(60011, ref oDs, ref msMsg) == CEnum.ReturnCodes.Success, msMsg);
            Assert.Equal("PI-B", oDs.Tables["Accessories"].Rows[0]["PART_NO"]);
            Assert.Equal("PI-C", oDs.Tables["Substitutes"].Rows[0]["PART_NO"]);
            Assert.Equal("PI-D", oDs.Tables["Tools"].Rows[0]["PART_NO"]);

            // Removing under another association type leaves the link.
            Assert.True(moPart.RemovePartAccSubTools(60011, 60013, Enumerators.Part_Asso_Type.TOOL, ref msMsg) == CEnum.ReturnCodes.Success, msMsg);
            // The link stays because the removal matches the association type as well as the pair
            // of parts.
            Assert.Equal(1, Count("PART_ACC_SUB_TOOLS WHERE PART_ID = 60011 AND ACC_SUB_TOOL_PART_ID = 60013"));
            Assert.True(moPart.RemovePartAccSubTools(60011, 60013, Enumerators.Part_Asso_Type.SUB, ref msMsg) == CEnum.ReturnCodes.Success, msMsg);
            Assert.Equal(0, Count("PART_ACC_SUB_TOOLS WHERE PART_ID = 60011 AND ACC_SUB_TOOL_PART_ID = 60013"));
        }

        [Fact]
        public void OwnRepeatedAndCyclicAccessoriesAreRefused()
        {
            // Linking a part to itself is refused. StartsWith checks only the fixed start of the
            // message.
            Assert.Equal(CEnum.ReturnCodes.Error, Link(60015, 60015, Enumerators.Part_Asso_Type.ACC));
            Assert.StartsWith("Faild to add part. You cannot add same part as Tool/Substitute/Accessory.", msMsg);

            Assert.True(Link(60015, 60014, Enumerators.Part_Asso_Type.SUB) == CEnum.ReturnCodes.Success, msMsg);
            // 60014 is already a substitute of 60015, so adding it again as a tool is refused: a
            // pair may hold only one association, whatever the type.
            Assert.Equal(CEnum.ReturnCodes.Error, Link(60015, 60014, Enumerators.Part_Asso_Type.TOOL));
            Assert.Equal("This Part is already added as Accessory,Substitute or Tool.", msMsg);

            // PI-A sits in PI-E's BOM (BOM_INTEGRAL): PI-E is refused as PI-A's accessory, not as its tool.
            Assert.Equal(CEnum.ReturnCodes.Error, Link(60011, 60015, Enumerators.Part_Asso_Type.ACCESSORY));
            Assert.Equal(" Adding this BOM may cause recursive. ", msMsg);
            Assert.True(Link(60011, 60015, Enumerators.Part_Asso_Type.Tool) == CEnum.ReturnCodes.Success, msMsg);
            // The successful link is stored with code 2, the same code TOOL produced above.
            Assert.Equal(1, Count("PART_ACC_SUB_TOOLS WHERE PART_ID = 60011 AND ACC_SUB_TOOL_PART_ID = 60015 AND ACC_SUB_TOOL = 2"));
        }

        /// <summary>The field map of FillWrenchDefaultFields with each field linked to its sheet column.</summary>
        private DataView FieldMap()
        {
            // FillWrenchDefaultFields returns the map of 32 importable fields. Each field is given
            // a LINK value from 1 to 32 in row order, and LINK becomes the key. The returned view
            // serves as both map arguments of ValidateBulckImport.
            DataSet oDs = new DataSet();
            Assert.True(moPart.FillWrenchDefaultFields(ref oDs, ref msMsg) == CEnum.ReturnCodes.Success, msMsg);
            DataTable oMap = oDs.Tables[0];
            Assert.Equal(32, oMap.Rows.Count);
            for (int i = 0; i < oMap.Rows.Count; i++)
                oMap.Rows[i]["LINK"] = i + 1;
            oMap.PrimaryKey = new[] { oMap.Columns["LINK"] };
            return oMap.DefaultView;
        }

        /// <summary>A sheet as the caller reads it: the mapped fields in map order, then the columns it carries besides.</summary>
        private static DataTable Sheet(DataView oMap)
        {
            // Each sheet column is named after a field's ORGINAL value in view order, followed by
            // five extra columns that ValidateBulckImport receives beyond the mapped fields.
            DataTable oSheet = new DataTable("Sheet1");
            foreach (DataRowView oField in oMap)
                oSheet.Columns.Add(oField["ORGINAL"].ToString());
            foreach (string sColumn in new[] { "VENDOR_CODE", "VENDOR_NAME", "IS_UNDER_REV", "SRV_ID", "UNIT_WEIGHT" })
                oSheet.Columns.Add(sColumn);
            return oSheet;
        }

        private static DataRow SheetRow(DataTable oSheet, string sPartNo, string sUom)
        {
            // Every cell starts as "" so that no column is left as DBNull. The lookup columns are
            // then filled with display names (genealogy string, series description, UOM text,
            // source name, team name, shape code, vendor name), which validation converts into
            // ids.
            DataRow oRow = oSheet.NewRow();
            foreach (DataColumn oColumn in oSheet.Columns)
                oRow[oColumn] = "";
            oRow["PART_NO"] = sPartNo;
            oRow["PART_DESC"] = "Hex bolt " + sPartNo;
            oRow["GENO_KEY"] = "PI Fasteners";
            oRow["REV_SERIES_ID"] = "PI numeric";
            oRow["UOM_CODE"] = sUom;
            oRow["SOURCE_ID"] = "PI Bought";
            oRow["WORK_FLOW_TEAM_ID"] = "PI team";
            oRow["SHAPE_ID"] = "PI-ROD";
            oRow["VENDOR_NAME"] = "PI Vendor";
            oRow["IS_DESIGN_DRIVEN"] = "Yes";
            oRow["CREATED_BY"] = Session.Login;
            oRow["CREATED_ON"] = "2026-12-01";
            oRow["END_OF_LIFE"] = "2030-12-31";
            oRow["COST"] = "1.25";
            oSheet.Rows.Add(oRow);
            return oRow;
        }

        [Fact]
        public void PartsAreImportedFromASheetAndBadRowsReported()
        {
            DataSet oDsMaster = null;
            // Passed as null and filled with 17 lookup tables; validation then matches the sheet's
            // names against them.
            Assert.True(moPart.GetDataToValidateBulckImport(ref oDsMaster, ref msMsg) == CEnum.ReturnCodes.Success, msMsg);
            Assert.Equal(17, oDsMaster.Tables.Count);
            DataView oMap = FieldMap();
            DataSet oDsSheet = new DataSet();
            oDsSheet.Tables.Add(Sheet(oMap));
            SheetRow(oDsSheet.Tables[0], "PI-101", "PI Box");
            // An empty cell as a sheet reader hands it over: a string of its own, not the "" literal.
            DataRow oEmpty = SheetRow(oDsSheet.Tables[0], "PI-102", "PI Box");
            oEmpty["COST"] = string.Copy("");
            oEmpty["END_OF_LIFE"] = string.Copy("");
            // "Crate" matches no UOM in UOM_MSTR, so this row yields the single error row.
            DataRow oBad = SheetRow(oDsSheet.Tables[0], "PI-103", "Crate");
            DataTable oDtError = new DataTable();
            oDtError.Columns.Add("SL_NO", typeof(int));
            oDtError.Columns.Add("ERROR");

            // The whole sheet is checked. The call returns Error when any row fails, but rows that
            // pass are still converted in place, as the checks on row 0 below show.
            Assert.Equal(CEnum.ReturnCodes.Error, moPart.ValidateBulckImport(ref oDsMaster, ref oDsSheet, ref oMap, ref oMap, ref oDtError, ref msMsg));
            Assert.Equal("Failed to Import. For details see the error list.", msMsg);
            Assert.Equal("Invalid UOM of part no : PI-103 (Crate) ", oDtError.Rows.Cast<DataRow>().Single()["ERROR"]);
            DataRow oGood = oDsSheet.Tables[0].Rows[0];
            // After validation the good row holds ids as strings in place of names: "PI Box"
            // became "PIB", "Yes" became "1", and the empty IS_WF_REQD became "0".
            Assert.Equal(new object[] { "6000", "6000", "PIB", "6000", "6000", "6000", "1", "0" },
                         new[] { oGood["GENO_KEY"], oGood["REV_SERIES_ID"], oGood["UOM_CODE"], oGood["SOURCE_ID"], oGood["WORK_FLOW_TEAM_ID"], oGood["SHAPE_ID"], oGood["IS_DESIGN_DRIVEN"], oGood["IS_WF_REQD"] });

            // The failed row is removed so that BulckImport receives only rows that validation
            // converted.
            oDsSheet.Tables[0].Rows.Remove(oBad);
            // The part counter stands where the parts already there leave it.
            Session.Sql("UPDATE SYS_COUNTERS SET NEXT_PART_ID = (SELECT MAX(PART_ID) + 1 FROM PART_MASTER)");
            Assert.True(moPart.BulckImport(ref oDsSheet, ref msMsg) == CEnum.ReturnCodes.Success, msMsg);
            DataTable oParts = Session.Query("SELECT PART_NO, PART_DESC, GENO_KEY, REV_SERIES_ID, UOM_CODE, PART_STATUS, IS_DESIGN_DRIVEN, WORK_FLOW_TEAM_ID, COST " +
                                             "FROM PART_MASTER WHERE PART_NO LIKE N'PI-10%' ORDER BY PART_NO");
            Assert.Equal(2, oParts.Rows.Count);
            DataRow oPart = oParts.Rows[0];
            // The imported part is stored with PART_STATUS 2 and IS_DESIGN_DRIVEN 1, the seeded
            // ids and a decimal COST of 1.25.
            Assert.Equal(new object[] { "PI-101", "Hex bolt PI-101", 6000, 6000, "PIB", 2, 1, 6000, 1.25m },
                         new[] { oPart[0], oPart[1], Convert.ToInt32(oPart[2]), Convert.ToInt32(oPart[3]), oPart[4], Convert.ToInt32(oPart[5]),
                                 Convert.ToInt32(oPart[6]), Convert.ToInt32(oPart[7]), Convert.ToDecimal(oPart[8]) });
            // Cells that were empty strings for COST and END_OF_LIFE are stored as NULL, not as
            // zero or a default date.
            Assert.Equal(new object[] { DBNull.Value, DBNull.Value }, Session.Query("SELECT COST, END_OF_LIFE FROM PART_MASTER WHERE PART_NO = N'PI-102'").Rows[0].ItemArray);

            // The imported parts stand in the session's plant, where the attribute import finds them.
            DataSet oDsAttributes = new DataSet();
            oDsAttributes.Tables.Add("PART_ATTRIBUTE").Columns.AddRange(new[] { new DataColumn("OBJECT_ID"), new DataColumn("PLANT_ID"), new DataColumn("TEXT_2") });
            // The attribute row names the part by PART_NO and the plant by code. PI-P2 resolves to
            // plant 6002 through PLANT_MASTER.
            oDsAttributes.Tables[0].Rows.Add("PI-101", "PI-P2", "Zinc");
            Assert.True(moPart.BulkImportAttributes(ref oDsAttributes, ref msMsg) == CEnum.ReturnCodes.Success, msMsg);
            int iImported = Convert.ToInt32(Session.Scalar("SELECT PART_ID FROM PART_MASTER WHERE PART_NO = N'PI-101'"));
            // The import places the part in plant 1 with OPERATION_TYPE 0; plant 1 is also the
            // plant the BOM seed treats as current.
            Assert.Equal(1, Count("PLANT_OBJECTS WHERE OBJECT_TYPE = 2 AND OPERATION_TYPE = 0 AND PLANT_ID = 1 AND OBJECT_ID = " + iImported));
            Assert.Equal("Zinc", Session.Scalar("SELECT TEXT_2 FROM OBJECT_ATTRIBUTE_VALUES WHERE PLANT_ID = 6002 AND OBJECT_ID = " + iImported));

            // A part created after the import takes a free id.
            Tools oTools = Session.Start();
            DataSet oDsNew = null;
            int iPartId = 0, iStatus = 0;
            // The filter is an SQL condition on the PM alias. The fetched row of the imported part
            // serves as a template, and only PART_NO, PART_TYPE_CODE and IMAGE_ID are changed
            // before Create.
            Assert.True(moPart.GetPartDetails(ref oTools, ref oDsNew, "PM.PART_ID = " + iImported, ref msMsg) == CEnum.ReturnCodes.Success, msMsg);
            DataRow oNew = oDsNew.Tables[0].Rows[0];
            oNew["PART_NO"] = "PI-105";
            oNew["PART_TYPE_CODE"] = "PI-STD";
            oNew["IMAGE_ID"] = 0;
            Assert.True(moPart.Create(ref oDsNew, ref iPartId, ref iStatus, ref msMsg, oTools) == CEnum.ReturnCodes.Success, msMsg);

            // A row not validated (names where the ids go) stops the import with the error's text.
            oDsSheet.Tables[0].Rows.Clear();
            SheetRow(oDsSheet.Tables[0], "PI-104", "PIB");
            // This row still carries names such as "PI Fasteners" where ids are expected, so the
            // import fails. The next checks show that a message is set and that no PART_MASTER row
            // is written.
            Assert.Equal(CEnum.ReturnCodes.Error, moPart.BulckImport(ref oDsSheet, ref msMsg));
            Assert.NotEqual("", msMsg);
            Assert.Equal(0, Count("PART_MASTER WHERE PART_NO = N'PI-104'"));
        }

        [Fact]
        public void OpenImportOfAWbsIsFound()
        {
            int iImportId = -1, iFileId = -1;
            // Returns 1 and fills both ids (6001, 6002) from the status-0 header seeded for WBS
            // 6000.
            Assert.Equal(1, moPart.GetOpenImportScript(6000, ref iImportId, ref iFileId, ref msMsg));
            Assert.Equal(new[] { 6001, 6002 }, new[] { iImportId, iFileId });
            // WBS 6009 has no header, so the call returns 0 and resets the import id to 0,
            // overwriting the previous 6001.
            Assert.Equal(0, moPart.GetOpenImportScript(6009, ref iImportId, ref iFileId, ref msMsg));
            Assert.Equal(0, iImportId);
        }

        [Fact]
        public void AttributesAreImportedIntoPlants()
        {
            DataSet oDs = null;
            // The lookup set pairs each part number with its plant in PART_MASTER and gives
            // PLANT_OBJECTS rows with their PLANT_CODE; these are the tables the import resolves
            // names with.
            Assert.True(moPart.GetDataToValidateBulkAttributeImport(ref oDs, ref msMsg) == CEnum.ReturnCodes.Success, msMsg);
            Assert.Single(oDs.Tables["PART_MASTER"].Select("PART_NO = 'PI-A1' AND PLANT_ID = 6001"));
            Assert.Single(oDs.Tables["PLANT_OBJECTS"].Select("PLANT_CODE = 'PI-P1' AND OBJECT_ID = 60031"));

            oDs = new DataSet();
            // The table must be named PART_ATTRIBUTE. Apart from OBJECT_ID and PLANT_ID, the
            // column names are ATTRIBUTE_NAME values from ATTRIBUTE_MASTER.
            DataTable oSheet = oDs.Tables.Add("PART_ATTRIBUTE");
            foreach (string sColumn in new[] { "OBJECT_ID", "PLANT_ID", "TEXT_2", "NUMBER_2" })
                oSheet.Columns.Add(sColumn);
            oSheet.Rows.Add("PI-A1", "PI-P1", "Red", "2.5");
            // The empty NUMBER_2 cell takes the attribute's default of 7, as the later check on
            // this row expects.
            oSheet.Rows.Add("PI-A2", "PI-P2", "Green", "");
            // A part number that is not found must not write onto the row before's part.
            oSheet.Rows.Add("PI-NONE", "PI-P1", "Lost", "1");
            Assert.True(moPart.BulkImportAttributes(ref oDs, ref msMsg) == CEnum.ReturnCodes.Success, msMsg);

            DataTable oValues = Session.Query("SELECT OBJECT_ID, PLANT_ID, TEXT_2, NUMBER_2 FROM OBJECT_ATTRIBUTE_VALUES WHERE OBJECT_ID IN (60031, 60032) ORDER BY OBJECT_ID");
            // There are two rows, not three. The seeded 'Old' row of 60031 in 6001 is updated in
            // place to "Red", 60032 gets a new row for 6002, and PI-NONE writes nothing.
            Assert.Equal(2, oValues.Rows.Count);
            Assert.Equal(new object[] { 6001, "Red", 2.5m }, new[] { Convert.ToInt32(oValues.Rows[0][1]), oValues.Rows[0][2], Convert.ToDecimal(oValues.Rows[0][3]) });
            Assert.Equal(new object[] { 6002, "Green", 7m }, new[] { Convert.ToInt32(oValues.Rows[1][1]), oValues.Rows[1][2], Convert.ToDecimal(oValues.Rows[1][3]) });
            // Writing PI-A2 into plant 6002, where it had no PLANT_OBJECTS row, adds one with
            // OPERATION_TYPE 1. Plant 6001, where both parts were already held with OPERATION_TYPE
            // 0, gets none.
            Assert.Equal(1, Count("PLANT_OBJECTS WHERE OBJECT_TYPE = 2 AND OPERATION_TYPE = 1 AND OBJECT_ID = 60032 AND PLANT_ID = 6002"));
            Assert.Equal(0, Count("PLANT_OBJECTS WHERE OBJECT_TYPE = 2 AND OPERATION_TYPE = 1 AND PLANT_ID = 6001 AND OBJECT_ID IN (60031, 60032)"));

            // A value that is not a number stops the import with its reason.
            oSheet.Rows.Clear();
            oSheet.Rows.Add("PI-A1", "PI-P1", "Blue", "lots");
            Assert.Equal(CEnum.ReturnCodes.Error, moPart.BulkImportAttributes(ref oDs, ref msMsg));
            Assert.Equal("Invalid numeric value (lots).", msMsg);
            // The failed row wrote nothing, so the value from the earlier import is still there.
            Assert.Equal("Red", Session.Scalar("SELECT TEXT_2 FROM OBJECT_ATTRIBUTE_VALUES WHERE OBJECT_ID = 60031"));

            // Values of another object type with the part's id in that plant are not the part's.
            Session.Sql("INSERT INTO OBJECT_ATTRIBUTE_VALUES (OBJECT_TYPE, OBJECT_ID, OBJECT_REV_NO, PLANT_ID, TEXT_2) VALUES (4, 60031, 0, 6002, N'Other object')");
            oSheet.Rows.Clear();
            oSheet.Rows.Add("PI-A1", "PI-P2", "Amber", "1");
            Assert.True(moPart.BulkImportAttributes(ref oDs, ref msMsg) == CEnum.ReturnCodes.Success, msMsg);
            // The type-4 row with the same id and plant keeps its text; only the OBJECT_TYPE 2 row
            // for plant 6002 receives "Amber".
            Assert.Equal("Other object", Session.Scalar("SELECT TEXT_2 FROM OBJECT_ATTRIBUTE_VALUES WHERE OBJECT_TYPE = 4 AND OBJECT_ID = 60031"));
            Assert.Equal("Amber", Session.Scalar("SELECT TEXT_2 FROM OBJECT_ATTRIBUTE_VALUES WHERE OBJECT_TYPE = 2 AND OBJECT_ID = 60031 AND PLANT_ID = 6002"));
        }
    }
}
