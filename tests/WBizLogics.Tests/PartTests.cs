/*
 * Drives CPartMaster through creating, validating, editing, renumbering, deleting and reading
 * parts. The static constructor seeds reference rows once for the class: units, two part types,
 * genealogy key 20 linked to key 70, a server, a vendor, document 900 and a visible attribute with
 * a default. NewPart asks GetPartDetails for a filter that matches no part, to get an empty table
 * in the list schema, then fills one row. Create and Load wrap the calls and fail the test with
 * the returned message. Each test then checks the stored rows with direct queries through Session.
 */
using System;
using System.Data;
using Shared;
using WBizLogics;
using Xunit;

namespace WBizLogics.Tests
{
    /// <summary>Parts: create, validate, edit, delete, read.</summary>
    public class PartTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this initializer starts a session for
        /// every test.
        /// </summary>
        private Shared.Tools moTools = Session.Start();
        private readonly CPartMaster moPart = new CPartMaster();

        /// <summary>
        /// Runs once, before the first instance, and starts its own session because the field
        /// initializers have not run yet.
        /// </summary>
        static PartTests()
        {
            Session.Start();
            // Key 20 is the genealogy every NewPart uses. Its DP_LEVEL_LINK_GENO row is why a
            // created part gets linked key 70, and the attribute default Blue is what the create
            // test expects in TEXT_1.
            Session.Sql("INSERT INTO UOM_MSTR (UOM_CODE, UOM) VALUES (N'PEA', N'Pieces'), (N'PKG', N'Kilograms')",
                        "INSERT INTO PART_TYPE_MASTER (PART_TYPE_ID, PART_TYPE_CODE, IS_ASSEMBLY) VALUES (1, N'STD', 0), (2, N'ASM', 1)",
                        "INSERT INTO GENEALOGY (GENO_KEY, PARENT_GENO_KEY, OBJECT, GENEALOGY_STRING) VALUES (20, 0, 2, N'Parts')",
                        "INSERT INTO SERVER_MST (SERVER_ID, SERVER_DESC) VALUES (1, N'Main plant')",
                        "INSERT INTO VENDOR_HDR_MST (VENDOR_CODE, VENDOR_NAME) VALUES (N'V1', N'Vendor one')",
                        "INSERT INTO DP_LEVEL_LINK_GENO (OBJECT_GENO_KEY, LINKED_GENO_KEY, OBJECT) VALUES (20, 70, 2)",
                        "INSERT INTO DOC_INFO (IDOC_ID, DOC_NO, DOC_STATUS) VALUES (900, N'DRW-900', 0)",
                        "INSERT INTO ATTRIBUTE_MASTER (ATTRIBUTE_ID, ATTRIBUTE_NAME, ATTRIBUTE_LABEL, DEFAULT_VALUE, DATA_TYPE, VISIBLE) VALUES (1, N'TEXT_1', N'Colour', N'Blue', 1, 1)");
        }

        /// <summary>A part row in the shape the caller edits: the list schema of GetPartDetails.</summary>
        private DataSet NewPart(string sPartNo, string sApprovalReqd = "1")
        {
            DataSet oDs = null;
            string sErr = "";
            // PART_ID = -1 matches no part, so only the table schema comes back.
            Assert.Equal(CEnum.ReturnCodes.Success, moPart.GetPartDetails(ref moTools, ref oDs, "PM.PART_ID = -1", ref sErr));
            DataRow oRow = oDs.Tables[0].NewRow();
            oRow["PART_NO"] = sPartNo;
            oRow["PART_DESC"] = "Bracket " + sPartNo;
            oRow["UOM"] = "Pieces";
            oRow["UOM_CODE"] = "PEA";
            oRow["PART_TYPE_CODE"] = "STD";
            // Type 1 is STD, seeded with IS_ASSEMBLY 0.
            oRow["PART_TYPE_ID"] = 1;
            oRow["GENO_KEY"] = 20;
            oRow["REV_SERIES_ID"] = 1;
            // The approval flag and the design-driven flag together decide whether Create leaves
            // the part pending or releases it.
            oRow["IS_APPROVAL_REQD"] = sApprovalReqd;
            oRow["IS_DESIGN_DRIVEN"] = 0;
            oRow["IS_ASSEMBLY_DRIVEN"] = 0;
            oRow["IS_CONFIGURABLE"] = 0;
            oRow["IS_ASSEMBLY"] = 0;
            oRow["INT_REV_NO"] = 0;
            oRow["INT_VER_NO"] = 0;
            oRow["IMAGE_ID"] = 0;
            oDs.Tables[0].Rows.Add(oRow);
            return oDs;
        }

        private int Create(DataSet oDs, ref int iStatus)
        {
            int iPartId = 0;
            string sMsg = "";
            // Assert.True is used so a failure shows sMsg; iStatus comes back holding the status
            // the part was given.
            Assert.True(moPart.Create(ref oDs, ref iPartId, ref iStatus, ref sMsg, moTools) == CEnum.ReturnCodes.Success, sMsg);
            return iPartId;
        }

        /// <summary>
        /// The columns are untyped, so they default to string and every value is stored as its
        /// string form; the table gets exactly one row.
        /// </summary>
        private static DataTable AddTable(DataSet oDs, string sName, string sColumns, params object[] aoValues)
        {
            DataTable oDt = oDs.Tables.Add(sName);
            foreach (string sColumn in sColumns.Split(','))
                oDt.Columns.Add(sColumn);
            oDt.Rows.Add(aoValues);
            return oDt;
        }

        [Fact]
        public void PartIsValidatedAndCreated()
        {
            DataSet oDs = NewPart("PRT-1000");
            // With approval required and design driven both set, this part is expected to stay
            // pending.
            oDs.Tables[0].Rows[0]["IS_DESIGN_DRIVEN"] = 1;
            // Validate and Create read these child tables by name: vendors, unit conversions,
            // plant attributes and linked documents.
            AddTable(oDs, "PART_VENDORS", "PRIORITY,VENDOR_CODE,VENDOR_REMARKS", 1, "V1", "First choice");
            AddTable(oDs, "Conv_Type_Details", "CON_ID,CON_TYPE,CON_UOM,CON_FACT", 3, "Weight", "PKG", "2.5");
            AddTable(oDs, "PartPlantDetails", "ATT1,ATT2,ATT3,ATT4,ATT5,ATT6,ATT7,ATT8,ATT9,ATT10,ATT11,ATT12,ATT13,ATT14,ATT15",
                      "Shelf 4", "", "", "", "", "", "", "", "", "", "", "", "", "", "");
            AddTable(oDs, "Doc_Details", "IDOC_ID,REVISION_NO,LINKED_REFERED_DESC,LR", 900, 0, "Drawing", "LINK");
            bool bValid = false;
            string sMsg = "";
            // The call succeeds and reports validity in bValid; sMsg is shown only if the part is
            // invalid.
            Assert.Equal(CEnum.ReturnCodes.Success, moPart.Validate(ref oDs, ref bValid, "ADD", ref sMsg));
            Assert.True(bValid, sMsg);

            // It starts at -1 so the check below proves Create wrote the status.
            int iStatus = -1;
            int iPartId = Create(oDs, ref iStatus);
            Assert.True(iPartId > 0);
            Assert.Equal((int)CEnum.ePartStatus.PartPendingForApproval, iStatus);
            DataRow oRow = Session.Query("SELECT PART_NO, PART_STATUS, UOM_CODE, GENO_KEY FROM PART_MASTER WHERE PART_ID = " + iPartId).Rows[0];
            Assert.Equal("PRT-1000", oRow["PART_NO"]);
            // A part pending approval is stored with PART_STATUS 0.
            Assert.Equal(0, Convert.ToInt32(oRow["PART_STATUS"]));
            Assert.Equal(1, Convert.ToInt32(Session.Scalar("SELECT COUNT(*) FROM PLANT_OBJECTS WHERE OBJECT_TYPE = 2 AND OPERATION_TYPE = 0 AND OBJECT_ID = " + iPartId)));
            Assert.Equal("Shelf 4", Session.Scalar("SELECT ATT1 FROM PART_PLANT WHERE PART_ID = " + iPartId));
            // The conversion factor string "2.5" is stored as a number and read back as 2.5.
            Assert.Equal(2.5m, Convert.ToDecimal(Session.Scalar("SELECT CON_FACT FROM PART_UOM_CONV_FACTOR WHERE CON_ID = 3 AND PART_ID = " + iPartId)));
            Assert.Equal(70, Convert.ToInt32(Session.Scalar("SELECT LINKED_GENO_KEY FROM DP_OBJECT_LINK_GENO WHERE OBJECT = 2 AND OBJECT_ID = " + iPartId)));
            Assert.Equal("V1", Session.Scalar("SELECT VENDOR_CODE FROM PART_SOURCE_VENDOR_DETAILS WHERE PART_ID = " + iPartId));
            // The LR value LINK is stored as LINK_TYPE 0.
            Assert.Equal(0, Convert.ToInt32(Session.Scalar("SELECT LINK_TYPE FROM PART_DOCUMENTS WHERE IDOC_ID = 900 AND PART_ID = " + iPartId)));
            Assert.Equal("Blue", Session.Scalar("SELECT TEXT_1 FROM OBJECT_ATTRIBUTE_VALUES WHERE OBJECT_TYPE = 2 AND OBJECT_ID = " + iPartId));

            // A part that needs no approval and is not design driven is released at once.
            iPartId = Create(NewPart("PRT-1001", "0"), ref iStatus);
            Assert.Equal((int)CEnum.ePartStatus.PartReleased, iStatus);
            // A released part is stored with PART_STATUS 2.
            Assert.Equal(2, Convert.ToInt32(Session.Scalar("SELECT PART_STATUS FROM PART_MASTER WHERE PART_ID = " + iPartId)));
        }

        [Fact]
        public void DuplicateNumbersAndMissingFieldsAreRefused()
        {
            int iStatus = 0;
            Create(NewPart("PRT-2000"), ref iStatus);
            bool bValid = true;
            string sMsg = "";
            DataSet oDs = NewPart("PRT-2000");
            // Only the message is checked here; the return code of this Validate call is not
            // asserted.
            moPart.Validate(ref oDs, ref bValid, "ADD", ref sMsg);
            Assert.Equal("Part Number already exists.", sMsg);

            oDs = NewPart("PRT-2001");
            // A description of only a space counts as missing.
            oDs.Tables[0].Rows[0]["PART_DESC"] = " ";
            Assert.Equal(CEnum.ReturnCodes.Error, moPart.Validate(ref oDs, ref bValid, "ADD", ref sMsg));
            Assert.Equal("Please enter Part Description.", sMsg);
            int iPartId = 0;
            // Create validates on its own and refuses the part, and no row is inserted.
            Assert.Equal(CEnum.ReturnCodes.Error, moPart.Create(ref oDs, ref iPartId, ref iStatus, ref sMsg, moTools));
            Assert.Equal(0, Convert.ToInt32(Session.Scalar("SELECT COUNT(*) FROM PART_MASTER WHERE PART_NO = N'PRT-2001'")));
        }
    
        /// <summary>
        /// Reloads one part in the list schema, ready to be edited and passed back.
        /// </summary>
        private DataSet Load(int iPartId)
        {
            DataSet oDs = null;
            string sErr = "";
            Assert.True(moPart.GetPartDetails(ref moTools, ref oDs, "PM.PART_ID = " + iPartId, ref sErr) == CEnum.ReturnCodes.Success, sErr);
            return oDs;
        }

        [Fact]
        public void PartIsEditedRenumberedAndDeleted()
        {
            int iStatus = 0;
            int iPartId = Create(NewPart("PRT-3000"), ref iStatus);
            DataSet oDs = Load(iPartId);
            oDs.Tables[0].Rows[0]["PART_DESC"] = "Bracket, bent";
            // An empty length string must be accepted by Edit.
            oDs.Tables[0].Rows[0]["PART_LENGTH"] = "";
            string sMsg = "";
            Assert.True(moPart.Edit(ref oDs, ref iStatus, 0, 0, ref sMsg) == CEnum.ReturnCodes.Success, sMsg);
            Assert.Equal("Bracket, bent", Session.Scalar("SELECT PART_DESC FROM PART_MASTER WHERE PART_ID = " + iPartId));

            // Replace keeps the old number in OLD_PART_NO.
            Assert.True(moPart.Replace(iPartId, "PRT-3000", "PRT-3000A", "renumbered", ref sMsg) == CEnum.ReturnCodes.Success, sMsg);
            DataRow oRow = Session.Query("SELECT PART_NO, OLD_PART_NO FROM PART_MASTER WHERE PART_ID = " + iPartId).Rows[0];
            Assert.Equal("PRT-3000A", oRow["PART_NO"]);
            Assert.Equal("PRT-3000", oRow["OLD_PART_NO"]);
            // Replacing a number with the same number is refused.
            Assert.Equal(CEnum.ReturnCodes.Error, moPart.Replace(iPartId, "PRT-3000A", "PRT-3000A", "", ref sMsg));

            Assert.True(moPart.Delete(iPartId, ref sMsg) == CEnum.ReturnCodes.Success, sMsg);
            Assert.Equal(0, Convert.ToInt32(Session.Scalar("SELECT COUNT(*) FROM PART_MASTER WHERE PART_ID = " + iPartId)));
            // Delete also removes the part's PLANT_OBJECTS rows.
            Assert.Equal(0, Convert.ToInt32(Session.Scalar("SELECT COUNT(*) FROM PLANT_OBJECTS WHERE OBJECT_TYPE = 2 AND OBJECT_ID = " + iPartId)));

            // A released part is neither edited nor deleted.
            iPartId = Create(NewPart("PRT-3001", "0"), ref iStatus);
            oDs = Load(iPartId);
            // A part created without approval is released at once, so Edit refuses it with this
            // message.
            Assert.Equal(CEnum.ReturnCodes.Error, moPart.Edit(ref oDs, ref iStatus, 0, 0, ref sMsg));
            Assert.Equal("Only Part in Work In Progress can be Edited.", sMsg);
            Assert.Equal(CEnum.ReturnCodes.Error, moPart.Delete(iPartId, ref sMsg));
            Assert.Equal(1, Convert.ToInt32(Session.Scalar("SELECT COUNT(*) FROM PART_MASTER WHERE PART_ID = " + iPartId)));
        }

        [Fact]
        public void PartDetailsAndListsAreRead()
        {
            int iStatus = 0;
            int iPartId = Create(NewPart("PRT-4000"), ref iStatus);
            DataSet oDs = null;
            string sErr = "";

            // This overload reads a single part by its id.
            Assert.True(moPart.GetPartDetails(iPartId, ref oDs, ref sErr) == CEnum.ReturnCodes.Success, sErr);
            Assert.Equal("PRT-4000", oDs.Tables[0].Rows[0]["PART_NO"]);

            // The weight unit is set directly, so the list below can resolve PKG to its name,
            // Kilograms.
            Session.Sql("UPDATE PART_MASTER SET UNIT_WEIGHT = 2, WEIGHT_UOM = N'PKG' WHERE PART_ID = " + iPartId);
            // An empty filter lists every part, so the part is picked out by number.
            Assert.Equal(CEnum.ReturnCodes.Success, moPart.GetPartDetails(ref moTools, ref oDs, "", ref sErr));
            Assert.Equal("Kilograms", oDs.Tables[0].Select("PART_NO = 'PRT-4000'")[0]["WEIGHT_UOM_DISPLAY"]);
            // Called with only the DataSet, this overload returns a PART table with no rows.
            Assert.Equal(CEnum.ReturnCodes.Success, moPart.GetPartDetails(ref oDs, ref sErr));
            Assert.Empty(oDs.Tables["PART"].Rows);
            // The text PRT-40 is not a full part number, yet exactly one part matches in column
            // PART_NO.
            Assert.Equal(CEnum.ReturnCodes.Success, moPart.GetPartDetails("PRT-40", "PART_NO", ref oDs, ref sErr));
            Assert.Single(oDs.Tables[0].Rows);

            oDs = Load(iPartId);
            Assert.Equal(CEnum.ReturnCodes.Success, moPart.SAVE_RECENT_ACCESSED_LIST(ref oDs, ref sErr));
            // The filter word Recent reads back the list just saved, which holds only this part.
            Assert.Equal(CEnum.ReturnCodes.Success, moPart.GetPartDetails(ref moTools, ref oDs, "Recent", ref sErr));
            Assert.Single(oDs.Tables[0].Rows);

            Enumerators.Part_Status eStatus = Enumerators.Part_Status.Released;
            Assert.Equal(CEnum.ReturnCodes.Success, moPart.GetPartStatus(iPartId, ref eStatus, ref sErr));
            // eStatus starts at Released so the check proves it was overwritten; a part pending
            // approval reads as WIP.
            Assert.Equal(Enumerators.Part_Status.WIP, eStatus);
            bool bFlag = true;
            Assert.Equal(CEnum.ReturnCodes.Success, moPart.IsPartUsed(iPartId, ref bFlag, ref sErr));
            Assert.False(bFlag);
            // The part has no linked documents yet, so the flag is true.
            Assert.Equal(CEnum.ReturnCodes.Success, moPart.IsAllDocsReleased(iPartId, ref bFlag, ref sErr));
            Assert.True(bFlag);
            // Document 901 has DOC_STATUS 0 and is linked with LINK_TYPE 1, and that turns the
            // flag false.
            Session.Sql("INSERT INTO DOC_INFO (IDOC_ID, DOC_NO, DOC_STATUS) VALUES (901, N'SPEC-901', 0)",
                        "INSERT INTO PART_DOCUMENTS (PART_ID, IDOC_ID, LINK_TYPE) VALUES (" + iPartId + ", 901, 1)");
            Assert.Equal(CEnum.ReturnCodes.Success, moPart.IsAllDocsReleased(iPartId, ref bFlag, ref sErr));
            Assert.False(bFlag);

            CEnum.ReturnCodes eRet = CEnum.ReturnCodes.Error;
            // This overload reports its result in eRet as well and returns 16 tables, among them
            // General_Details.
            Assert.True(moPart.GetPartDetails(iPartId, ref oDs, ref sErr, ref eRet) == CEnum.ReturnCodes.Success, sErr);
            Assert.Equal("PRT-4000", oDs.Tables["General_Details"].Rows[0]["PART_NO"]);
            Assert.Equal(16, oDs.Tables.Count);
        }
    
        [Fact]
        public void ReferenceDataAndDefaultsAreRead()
        {
            // Gives key 20 default settings, among them PART_LENGTH 8, which
            // GetDefaultPropAndSettings returns below.
            Session.Sql("INSERT INTO DP_LEVEL_PART (GENO_KEY, REVISION_SERIES_ID, UOM_CODE, PART_TYPE_ID, IS_APPROVAL_REQD, PART_LENGTH) VALUES (20, 1, N'PEA', 1, 1, 8)");
            int iStatus = 0;
            int iPartId = Create(NewPart("PRT-5000"), ref iStatus);
            DataSet oDs = null;
            string sErr = "";
            Assert.True(moPart.GetMasterData(ref oDs, ref sErr) == CEnum.ReturnCodes.Success, sErr);
            // The seeded kilogram unit appears in the table named IN.
            Assert.Contains(oDs.Tables["IN"].Select(), r => r["UOM"].Equals("Kilograms"));
            Assert.True(moPart.GetMasterAttributeData(ref oDs, ref sErr) == CEnum.ReturnCodes.Success, sErr);
            Assert.Contains(oDs.Tables["ATTRIBUTES"].Select(), r => r["ATTRIBUTE_LABEL"].Equals("Colour"));
            Assert.True(moPart.GetCustomProperty(ref oDs, ref sErr) == CEnum.ReturnCodes.Success, sErr);
            // Three calls share one DataSet, and four tables are expected after the last.
            Assert.Equal(4, oDs.Tables.Count);

            // DefProperties come from the key-20 defaults, while SavedProperties come from the
            // part's own row.
            Assert.True(moPart.GetDefaultPropAndSettings(iPartId, 20, ref oDs, ref sErr) == CEnum.ReturnCodes.Success, sErr);
            Assert.Equal(8, Convert.ToInt32(oDs.Tables["DefProperties"].Rows[0]["PART_LENGTH"]));
            Assert.Equal("Bracket PRT-5000", oDs.Tables["SavedProperties"].Rows[0]["PART_DESC"]);
            Assert.True(moPart.GetDefaultProperties(20, ref oDs, ref sErr) == CEnum.ReturnCodes.Success, sErr);
            Assert.Equal("PEA", oDs.Tables[0].Rows[0]["UOM_CODE"]);
            // An existing series gives 1, and an unknown series 99 gives -1.
            Assert.Equal(1, moPart.GetRevisionSeriesDetailsForPart(1, ref oDs, ref sErr));
            Assert.Equal(-1, moPart.GetRevisionSeriesDetailsForPart(99, ref oDs, ref sErr));
            Assert.True(moPart.GetPartUsedBOM(iPartId, 0, ref oDs, ref sErr) == CEnum.ReturnCodes.Success, sErr);

            DataSet oDsAttr = new DataSet();
            // MANDATORY is typed int, unlike the untyped columns built by AddTable.
            oDsAttr.Tables.Add().Columns.AddRange(new[] { new DataColumn("MANDATORY", typeof(int)), new DataColumn("CHAR_VALUE") });
            oDsAttr.Tables[0].Rows.Add(1, "x");
            Assert.Equal(1, moPart.CheckMandatoryAttributes(oDsAttr));
            oDsAttr.Tables[0].Rows.Add(1, "");
            // A single mandatory row with an empty value makes the whole check return -1.
            Assert.Equal(-1, moPart.CheckMandatoryAttributes(oDsAttr));

            Assert.Equal(1, moPart.SaveViewsforAddandUpdate(20, 2, 0, 7, Session.Login, ref moTools, ref sErr));
            Assert.Equal(1, moPart.SaveViewsforAddandUpdate(20, 2, 1, 8, Session.Login, ref moTools, ref sErr));
            // After the second call with view 8, the cached view for key 20 and object 2 reads 8.
            Assert.Equal(8, Convert.ToInt32(Session.Scalar("SELECT VIEW_ID FROM OBJECT_VIEWS_CACHE WHERE GENO_KEY = 20 AND CUSTOMIZE_OBJECT = 2")));
        }
    }
}
