/*
 * Checks the document queries of cDocument against one set of seeded rows. SeedDocuments puts
 * document 13100 (internal revision 1) in a project, a task, correspondence, a part, a BOM,
 * transmittals, a meeting record, a reference, a change request and a change notice. It also seeds
 * document 13101, which links to 13100, and 13102 and 13103, which hang below it. The static flag
 * makes the inserts run only on the first call, so both tests share the same rows whichever runs
 * first. The where-used test checks every named table of the returned DataSet. The metadata test
 * checks display properties, genealogy keys, release templates and dependent files.
 */
using System.Data;
using System.Linq;
using Xunit;

namespace WBizLogics.Tests
{
    public class DocumentTests
    {
        /// <summary>
        /// Returns the values of one column in row order as boxed objects, so they can be compared
        /// with an object[] of expected values; an unknown column name makes the DataRow indexer
        /// throw.
        /// </summary>
        private static object[] Column(DataTable oTable, string sColumn)
        {
            return oTable.Rows.Cast<DataRow>().Select(r => r[sColumn]).ToArray();
        }

        /// <summary>Document 13100 (rev 1) used in every kind of place; 13101 links to it, 13102 and 13103 hang below it.</summary>
        private static bool mbSeeded;

        private static void SeedDocuments()
        {
            // The flag is static, so it is shared by every test in the class and keeps the rows
            // from being inserted twice in one run.
            if (mbSeeded)
                return;
            mbSeeded = true;
            // Key relations: 13100 is in project 13300 through ORDER_DOCUMENTS and in project
            // 13301 through task 13700 of WBS 13600. File 13201 of document 13101 has COUT_BY set.
            // The links 13100→13102→13103 give two levels of dependents, and DOC_REF_DOC makes
            // 13103 refer to 13100. Transmittal 13130 has status 1 and category 0, while 13131 has
            // status 0 and category 2.
            Session.Sql(
                "INSERT INTO FILE_INDEX (FILE_ID, ORIGINAL_F_NAME, FILE_TYPE, DOC_TYPE, COUT_BY) VALUES (13200, N'spec.pdf', N'.pdf', N'SPEC', NULL), " +
                "(13201, N'frame.dwg', N'.dwg', N'DRG', N'TESTER'), (13202, N'part.dwg', N'.dwg', N'DRG', NULL), (13203, N'ref.dwg', N'', N'DRG', NULL)",
                "INSERT INTO DOC_INFO (IDOC_ID, INT_REV_NO, FILE_ID, ORDER_ID, DOC_NO, DOC_DESCRIPTION, GENO_KEY, REV_SERIES_ID, REV_NO_VALUE, USER_REV_NO_VALUE, IS_DEPENDENT) VALUES " +
                "(13100, 1, 13200, 13300, N'D-13100', N'Spec', 13400, 13500, N'B', N'', 0), (13101, 0, 13201, NULL, N'D-13101', N'Frame', 13401, 13500, N'A', N'A1', 0), " +
                "(13102, 0, 13202, NULL, N'D-13102', N'Part', 13401, 13500, N'A', NULL, 1), (13103, 0, 13203, NULL, N'D-13103', N'Ref', 13401, 13500, N'A', NULL, 1)",
                "INSERT INTO ORDER_MASTER (ORDER_ID, ORDER_NO, ORDER_DESCRIPTION) VALUES (13300, N'P-13300', N'Plant upgrade'), (13301, N'P-13301', N'Pump line')",
                "INSERT INTO ORDER_DOCUMENTS (ORDER_ID, IDOC_ID) VALUES (13300, 13100)",
                "INSERT INTO WBS_HEADER (WBS_ID, ORDER_ID, WBS_REF_NO) VALUES (13600, 13301, N'W-13600')",
                "INSERT INTO WBS_DETAILS (TASK_ID, WBS_ID, TASK_NAME) VALUES (13700, 13600, N'Review spec')",
                "INSERT INTO WBS_OBJECTS (TASK_ID, OBJECT_ID, OBJECT_TYPE, LINK_TYPE) VALUES (13700, 13100, 0, 0)",
                "INSERT INTO WBS_DETAILS_REV (TASK_ID, WBS_ID, TASK_NAME) VALUES (13701, 13600, N'Check spec')",
                "INSERT INTO WBS_OBJECTS_REV (TASK_ID, OBJECT_ID, OBJECT_TYPE, LINK_TYPE, REVISION_NO) VALUES (13701, 13100, 0, 0, 1)",
                "INSERT INTO DOC_CORRESPONDENCE (CORR_ID, IDOC_ID, MAIL_SUBJECT, MAIL_DIRECTION, REPLY_REQUIRED, TO_BE_REPLIED_BY) VALUES " +
                "(13800, 13100, N'Spec sent', 1, 1, NULL), (13801, 13101, N'Frame received', 0, 0, N'CLIENT')",
                "INSERT INTO DOC_CORRESPONDENCE_DET (CORR_ID, OBJECT_ID, OBJECT_REVNO, PARENT_CORR_ID, GROUP_CORR_ID) VALUES (13800, 13300, 1, NULL, 13800), (13801, 13300, 0, 13800, 13800)",
                "INSERT INTO PART_MASTER (PART_ID, PART_NO, PART_DESC) VALUES (13110, N'D13-DOCPART', N'Pump')",
                "INSERT INTO PART_DOCUMENTS (PART_ID, IDOC_ID, DOC_REVNO) VALUES (13110, 13100, 1)",
                "INSERT INTO DOC_INFO_LINKS (IDOC_ID, INT_REV_NO, X_IDOC_ID, X_INT_REV_NO) VALUES (13101, 0, 13100, 1), (13100, 1, 13102, 0), (13102, 0, 13103, 0)",
                "INSERT INTO BOM_USAGE_MASTER (BOM_USAGE_ID, BOM_USAGE) VALUES (13121, N'Production')",
                "INSERT INTO BOM_HDR (BOM_ID, PARENT_PART_ID, BOM_USAGE_ID, BOM_STATUS, IS_VARIANT) VALUES (13120, 13110, 13121, 1, 0)",
                "INSERT INTO TRANSMITTAL_MST (TRANS_ID, TRANS_REF_NO, TRANS_STATUS, TRANS_CATEGORY, PROJECT_ID, ORDER_ID, LCS_CODE) VALUES " +
                "(13130, N'T-1', 1, 0, 13300, 13300, N'S13A'), (13131, N'T-2', 0, 2, 13300, 13300, N'S13A')",
                "INSERT INTO TRANS_DOC_DET (TRANS_ID, IDOC_ID, INT_REV_NO, REV_NO_VALUE, USER_REV_NO_VALUE, RECIVE_BACK_ON, APP_STAT_CODE, CLIENT_REF) VALUES " +
                "(13130, 13100, 1, N'B', N'', N'2026-01-05', N'A', N'C-1'), (13131, 13100, 1, N'B', N'B1', N'2026-01-06', N'B', N'C-2')",
                "INSERT INTO ORDER_LCS (ORD_LCS_ID, ORDER_ID, STATUS_CODE, STATUS_DESC) VALUES (13300, 13300, N'S13A', N'For approval')",
                "INSERT INTO LIFECYCLE_STATUS_MASTER (STATUS_CODE, STATUS_DESC) VALUES (N'S13A', N'Approval')",
                "INSERT INTO MOM_MASTER (MOM_ID, MOM_REF_NO, OBJECT_TYPE, OBJECT_ID, OBJECT_REVNO) VALUES (13140, N'MOM-1', N'DOCUMENT', 13100, 1)",
                "INSERT INTO DOC_REF_DOC (IDOC_ID, DOC_INT_REV_NO, REF_IDOC_ID, REF_INT_REV_NO) VALUES (13103, 1, 13100, 1)",
                "INSERT INTO REV_SERIES_DTL_MSTR (REV_SERIES_ID, INTERNAL_REV_NO, EXTERNAL_REV_NO) VALUES (13500, 1, N'B')",
                "INSERT INTO CR_MST (CR_ID, CR_REF_NO, STATUS) VALUES (13150, N'CR-1', 2)",
                "INSERT INTO CR_OBJECTS (CR_ID, OBJECT_TYPE, OBJECT_ID, INT_REV_NO, DCN_ID) VALUES (13150, 0, 13100, 1, 13160)",
                "INSERT INTO DCN_MST (DCN_ID, DCN_REF_NO, STATUS, CR_ID) VALUES (13160, N'CN-1', 1, 13150)",
                "INSERT INTO DCN_OBJECTS (DCN_ID, OBJECT_TYPE, OBJECT_ID, REVISION_NO) VALUES (13160, 0, 13100, 1)",
                "INSERT INTO GENEALOGY (GENO_KEY, OBJECT, LEVEL_NUMBER, GENEALOGY_STRING) VALUES (13400, 0, 1, N'DOC/SPEC')",
                "INSERT INTO DP_LEVEL_DOC (GENO_KEY, TRANSMITTAL_NEEDED) VALUES (13400, 1)");
        }

        [Fact]
        public void WhereUsedListsEveryPlaceTheDocumentIsUsed()
        {
            Session.Start();
            SeedDocuments();
            DataSet oDs = null;
            string sErr = "";

            // The call takes the document id and internal revision and fills oDs by ref with
            // eleven named tables.
            Assert.Equal(CEnum.ReturnCodes.Success, new cDocument().GetUsageInformation(13100, 1, ref oDs, ref sErr));
            // The error text is passed as the assertion message, so it appears only when the table
            // count is wrong.
            Assert.True(oDs.Tables.Count == 11, sErr);
            // 13300 comes from ORDER_DOCUMENTS, and 13301 comes through task 13700, WBS 13600 and
            // that WBS's order; the values are sorted because the order of the two rows is not
            // asserted.
            Assert.Equal(new object[] { 13300, 13301 }, Column(oDs.Tables["PROJECTS"], "ORDER_ID").OrderBy(o => o).ToArray());
            // Only the task found through WBS_OBJECTS is listed; task 13701 sits in
            // WBS_OBJECTS_REV and is read only by the revision-scoped variant further down.
            Assert.Equal(new object[] { "Review spec" }, Column(oDs.Tables["TASKS"], "TASK_NAME"));
            // Row 13800 has REPLY_REQUIRED 1 and MAIL_DIRECTION 1, and row 13801 has 0 and 0. Row
            // 13801 belongs to document 13101 yet is listed; both rows share group 13800 in
            // DOC_CORRESPONDENCE_DET.
            Assert.Equal(new object[] { "Yes|Outgoing", "No|Incoming" }, oDs.Tables["CORRESPONDENCE"].Rows.Cast<DataRow>().Select(r => r["REPLAY_REQ"] + "|" + r["MAIL_DIR"]).ToArray());
            // The part is found through PART_DOCUMENTS, whose DOC_REVNO 1 matches the revision
            // asked for.
            Assert.Equal(new object[] { "D13-DOCPART" }, Column(oDs.Tables["PART"], "PART_NO"));
            // Only 13101 is listed, because its link in DOC_INFO_LINKS points at 13100 rev 1;
            // 13102 is reached in the other direction and is absent. Its file is checked out, so
            // the expected icon is .CHECKOUTICON and not the file's .dwg type.
            Assert.Equal(new object[] { "13101|.CHECKOUTICON" }, oDs.Tables["XREF"].Rows.Cast<DataRow>().Select(r => r["IDOC_ID"] + "|" + r["FILE_ICONS"]).ToArray());
            // BOM 13120 belongs to part 13110, which uses the document; the expected status and
            // type text is what the method derives from BOM_STATUS 1 and IS_VARIANT 0.
            Assert.Equal(new object[] { "Production|COMPLETED|ALTERNATE" }, oDs.Tables["BOM"].Rows.Cast<DataRow>().Select(r => r["BOM_USAGE"] + "|" + r["BOM_STATUS_DESC"] + "|" + r["BOM_TYPE"]).ToArray());
            // A released client transmittal keeps its return data, a work-in-process one loses it;
            // an empty user revision shows the revision.
            DataRow[] oTrans = oDs.Tables["TRANSMITTAL"].Select("", "TRANS_ID");
            // 13130 has an empty USER_REV_NO_VALUE, so its REV_NO_VALUE B is shown. Its status
            // S13A takes the ORDER_LCS description of order 13300, For approval, not the Approval
            // text in LIFECYCLE_STATUS_MASTER.
            Assert.Equal(new object[] { "B", "For approval", "C-1" }, new[] { oTrans[0]["USER_REV_NO_VALUE"], oTrans[0]["STATUS_DESC"], oTrans[0]["CLIENT_REF"] });
            // 13131 keeps its own user revision B1. Its status description comes back null even
            // though it carries the same LCS_CODE S13A as 13130.
            Assert.Equal(new object[] { "B1", System.DBNull.Value, System.DBNull.Value, System.DBNull.Value },
                new[] { oTrans[1]["USER_REV_NO_VALUE"], oTrans[1]["STATUS_DESC"], oTrans[1]["RECIVE_BACK_ON"], oTrans[1]["APP_STAT_CODE"] });
            // The meeting record is found through MOM_MASTER with object type DOCUMENT, id 13100
            // and revision 1.
            Assert.Equal(new object[] { "MOM-1" }, Column(oDs.Tables["MOM"], "MOM_REF_NO"));
            // Lists the documents that refer to 13100 (13103 through DOC_REF_DOC), not the
            // documents 13100 refers to.
            Assert.Equal(new object[] { 13103 }, Column(oDs.Tables["REFERENCEDDOCUMENTS"], "IDOC_ID"));
            // CR_OBJECTS gives the change notice CN-1 through DCN_ID. The revision is shown as the
            // external number B, looked up in REV_SERIES_DTL_MSTR for series 13500 and internal
            // revision 1.
            Assert.Equal(new object[] { "CR-1|APPROVED|CN-1|B" }, oDs.Tables["CR"].Rows.Cast<DataRow>().Select(r => r["CR_REF_NO"] + "|" + r["STATUS"] + "|" + r["DCN_REF_NO"] + "|" + r["REVISION_NO"]).ToArray());
            // The change notice reaches its change request through the CR_ID column of DCN_MST.
            Assert.Equal(new object[] { "CN-1|OPEN|CR-1" }, oDs.Tables["CN"].Rows.Cast<DataRow>().Select(r => r["DCN_REF_NO"] + "|" + r["STATUS"] + "|" + r["CR_REF_NO"]).ToArray());

            // The revision-scoped variant also reads the tasks of the revision history.
            Assert.Equal(CEnum.ReturnCodes.Success, new cDocument().GetUsageInformationOld(13100, 1, ref oDs, ref sErr));
            Assert.True(oDs.Tables.Count == 11, sErr);
            // Both tasks are returned: 13700 from WBS_OBJECTS and 13701 from WBS_OBJECTS_REV with
            // REVISION_NO 1.
            Assert.Equal(new object[] { "Check spec", "Review spec" }, Column(oDs.Tables["TASKS"], "TASK_NAME").OrderBy(o => o).ToArray());
            Assert.Equal(new object[] { "D13-DOCPART" }, Column(oDs.Tables["PART"], "PART_NO"));
        }

        [Fact]
        public void DocumentMetadataIsRead()
        {
            Session.Start();
            cDocument oDoc = new cDocument();
            DataSet oDs = null;
            string sErr = "";
            // No display properties configured yet: an error, not an empty success.
            Assert.Equal(CEnum.ReturnCodes.Error, oDoc.GetDocPropertiesToDisplay(ref oDs, ref sErr));
            SeedDocuments();
            // The rows are inserted out of order on purpose; the next check expects SEQUENCE to
            // decide the order, so Title (1) comes before Number (2).
            Session.Sql("INSERT INTO DOC_PROPERTIES_DISPLAY (FIELD_NAME, FIELD_DESC, SEQUENCE) VALUES (N'DOC_NO', N'Number', 2), (N'DOC_DESCRIPTION', N'Title', 1)");
            Assert.Equal(CEnum.ReturnCodes.Success, oDoc.GetDocPropertiesToDisplay(ref oDs, ref sErr));
            Assert.Equal(new object[] { "Title", "Number" }, Column(oDs.Tables[0], "FIELD_DESC"));

            // A file id finds the document of that file, a document id the document itself.
            int iGenoKey = 0;
            // A file id is resolved through DOC_INFO.FILE_ID: file 13200 belongs to document
            // 13100, whose GENO_KEY is 13400.
            Assert.Equal(CEnum.ReturnCodes.Success, oDoc.GetGenoKey(Shared.Enumerators.FileIdentifier.File_Id, 13200, ref iGenoKey, ref sErr));
            Assert.Equal(13400, iGenoKey);
            // iGenoKey already holds 13400 from the first call, so 13401 proves the second call
            // overwrote it.
            Assert.Equal(CEnum.ReturnCodes.Success, oDoc.GetGenoKey(Shared.Enumerators.FileIdentifier.Doc_Id, 13101, ref iGenoKey, ref sErr));
            Assert.Equal(13401, iGenoKey);

            // Only documents with genealogy and release settings are listed; none is an error.
            Assert.Equal(CEnum.ReturnCodes.Success, oDoc.GetDocReleaseTemplate(" 13100, 13101", ref oDs, ref sErr));
            // 13100's key 13400 has both a GENEALOGY row and a DP_LEVEL_DOC row, while 13101's key
            // 13401 has neither, so one row is returned. Its LCS_REV_USER_NO equals REV_NO_VALUE
            // B, because the user revision of 13100 is empty.
            Assert.Equal(new object[] { "D-13100|P-13300|B|DOC/SPEC|1" }, oDs.Tables[0].Rows.Cast<DataRow>()
                .Select(r => r["DOC_NO"] + "|" + r["ORDER_NO"] + "|" + r["LCS_REV_USER_NO"] + "|" + r["GENEALOGY_STRING"] + "|" + r["TRANSMITTAL_NEEDED"]).ToArray());
            // With only 13101 in the list, no row qualifies, and the call reports Error rather
            // than an empty success.
            Assert.Equal(CEnum.ReturnCodes.Error, oDoc.GetDocReleaseTemplate("13101", ref oDs, ref sErr));

            // Dependent files through two levels of links, deepest first.
            DataSet oDsDep = null;
            // Cleared because the next check reads the error text; the return code of
            // GetDependentFiles is not asserted.
            sErr = "";
            oDoc.GetDependentFiles(13100, ref oDsDep, ref sErr);
            Assert.Equal("", sErr);
            // 13100 links to 13102 at level 1, and 13102 links to 13103 at level 2. Rows come
            // deepest level first, and 13101 is not a dependent because its link points at 13100,
            // not from it.
            Assert.Equal(new object[] { "13103|ref.dwg|2", "13102|part.dwg|1" }, oDsDep.Tables[0].Rows.Cast<DataRow>()
                .Select(r => r["X_IDOC_ID"] + "|" + r["ORIGINAL_F_NAME"] + "|" + r["LEVEL"]).ToArray());
        }
    }
}
