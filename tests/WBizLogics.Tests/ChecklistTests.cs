/*
 * Exercises CChecklist end to end: importing and creating checklists, browsing and editing their
 * items, weighting checkpoints, and linking them to genealogy classes. It also covers assigning
 * checklists to objects as transactions, filling those in and dropping them. Each test imports its
 * own uniquely described checklist through Import, finds it again by description, and passes ids
 * from the returned array to the calls under test. Input data sets are built with Rows, or taken
 * from a GetList result, cloned and filled with ImportRow. Results are read back with Session
 * queries, and msErr collects the error text each call writes.
 */
using System;
using System.Data;
using System.Linq;
using Xunit;

namespace WBizLogics.Tests
{
    /// <summary>CChecklist's jobs on the running stand-ins: header, item and user-group changes go
    /// through Nucleus_GateWay.cWebAPI to the web-service stand-in, the rest through SQL.</summary>
    public class ChecklistTests
    {
        /// <summary>
        /// Codes passed to or read from the calls. Create and Attach are mode arguments; Completed,
        /// PartiallyCompleted and Skipped are transaction statuses; Yes is written into CH_VALUE.
        /// In the group-link test, Attach is expected to remove the link that Create added.
        /// </summary>
        private const int Create = 1, Attach = 3, Completed = 2, PartiallyCompleted = 1, Skipped = 3, Yes = 2;
        private Shared.Tools moTools;
        /// <summary>
        /// A single CChecklist serves every call in a test; the tools are passed with each call
        /// rather than held by the object.
        /// </summary>
        private readonly CChecklist moChecklist = new CChecklist();
        private string msErr = "";

        public ChecklistTests()
        {
            // Runs before every test, because xUnit makes a new instance each time, and ON
            // CONFLICT DO NOTHING lets the inserts repeat without failing. It provides the session
            // login as a user, group 91 and checkpoints 901 and 902, which the imports and
            // weightings refer to.
            moTools = Session.Start();
            Session.Sql("INSERT INTO USER_MSTR (LOGIN_NAME) VALUES (N'" + Session.Login + "') ON CONFLICT DO NOTHING",
                "INSERT INTO USER_GROUP_MSTR (GROUP_CODE, GROUP_DESC) VALUES (91, N'Quality') ON CONFLICT DO NOTHING",
                "INSERT INTO CHKL_ITEMS_MASTER (CHK_PNT_ID, DESCR) VALUES (901, N'Drawing checked'), (902, N'Material certified') ON CONFLICT DO NOTHING");
        }

        /// <summary>A one-table data set; a column is typed from its value in the first row.</summary>
        private static DataSet Rows(string vsColumns, params object[][] vaoRows)
        {
            // At least one row is needed, because column types come from vaoRows[0]. A column past
            // the first row's end, or with a null there, is typed string; for example Rows("A,B",
            // new object[] { 5 }) gives an int column A and a string column B. Rows shorter than
            // the column list leave the remaining columns at their defaults.
            DataTable oTable = new DataTable();
            string[] asColumns = vsColumns.Split(',');
            for (int i = 0; i < asColumns.Length; i++)
                oTable.Columns.Add(asColumns[i], i >= vaoRows[0].Length || vaoRows[0][i] == null ? typeof(string) : vaoRows[0][i].GetType());
            foreach (object[] aoRow in vaoRows) oTable.Rows.Add(aoRow);
            DataSet oDs = new DataSet();
            oDs.Tables.Add(oTable);
            return oDs;
        }

        /// <summary>
        /// Ten columns. A row names its library checkpoint through CHECK_POINT_ID and its parent
        /// through PARENT_SLNO, which repeats the parent's SLNO as text.
        /// </summary>
        private const string ImportColumns = "ITEM_TYPE,ITEM_DESCRIPTION,CHECKLIST_TYPE,CHECK_POINT_ID,SLNO,PARENT_SLNO,HEADER,FOOTER,REFERENCE,LEVEL";

        /// <summary>Imports a checklist with a group and checkpoint 901 under it; its item ids: checklist, group, checkpoint.</summary>
        private int[] Import(string vsDescription)
        {
            // SLNO 1, 2 and 3 with PARENT_SLNO "1" and "2" chain checklist, group and checkpoint
            // into one tree, with levels 1, 1.1 and 1.1.1.
            DataSet oDs = Rows(ImportColumns,
                new object[] { "Checklist", vsDescription, "NonRecurring", null, 1, null, "Head", "Foot", null, "1" },
                new object[] { "Checklist Group", "Group of " + vsDescription, null, null, 2, "1", null, null, "ref", "1.1" },
                new object[] { "Checkpoint", "Drawing", null, "901", 3, "2", null, null, null, "1.1.1" });
            Assert.Equal(CEnum.ReturnCodes.Success, moChecklist.BulkImportCheckList(ref oDs, moTools, ref msErr));
            // Rows are read by ITEM_TYPE, and indexes 0, 2 and 1 give the checklist, group,
            // checkpoint order of the result. The lookup matches on description, so each import
            // needs a description that no other import uses.
            DataTable oItems = Session.Query("SELECT I.CHECKLIST_ITEM_ID FROM CHKL_ITEMS I JOIN CHKL_MST_HDR H ON H.CHKL_ID = I.CHECKLIST_ID WHERE H.DESCR = N'" + vsDescription + "' ORDER BY I.ITEM_TYPE");
            return new[] { ChecklistOf(vsDescription), Convert.ToInt32(oItems.Rows[0][0]), Convert.ToInt32(oItems.Rows[2][0]), Convert.ToInt32(oItems.Rows[1][0]) };
        }

        /// <summary>
        /// COUNT(*) is converted to long, so callers compare against long literals such as 1L.
        /// </summary>
        private static long Count(string vsFromWhere)
        {
            return Convert.ToInt64(Session.Scalar("SELECT COUNT(*) FROM " + vsFromWhere));
        }

        private static int ChecklistOf(string vsDescription)
        {
            return Convert.ToInt32(Session.Scalar("SELECT CHKL_ID FROM CHKL_MST_HDR WHERE DESCR = N'" + vsDescription + "'"));
        }

        /// <summary>
        /// The third argument is 9102 in every call. Success is asserted here, and the transaction
        /// id written through the ref is returned.
        /// </summary>
        private int Make(int viObjectType, int viObjectId, int viChecklistId)
        {
            int iTrnId = 0;
            Assert.Equal(CEnum.ReturnCodes.Success, moChecklist.MakeCheckList(viObjectType, viObjectId, 9102, viChecklistId, ref iTrnId, ref msErr));
            return iTrnId;
        }

        [Fact]
        public void LibraryIsBrowsedThroughTheWebService()
        {
            int[] aiIds = Import("Browse");
            DataSet oDs = null;

            // Rows.Find works only because GetList's table has a primary key on the item id;
            // without one, Find throws. The full list holds the checkpoint with ITEM_TYPE 2.
            Assert.Equal(CEnum.ReturnCodes.Success, moChecklist.GetList(ref oDs, ref moTools, ref msErr));
            Assert.Equal(2, (int)oDs.Tables[0].Rows.Find(aiIds[3])["ITEM_TYPE"]);
            // With the extra true argument, the list keeps the checklist row but leaves out the
            // checkpoint.
            Assert.Equal(CEnum.ReturnCodes.Success, moChecklist.GetList(ref oDs, ref moTools, ref msErr, true));
            Assert.NotNull(oDs.Tables[0].Rows.Find(aiIds[1]));
            Assert.Null(oDs.Tables[0].Rows.Find(aiIds[3]));

            // Three level values, 1, 2 and 3, each return one row here, checked by the description
            // Drawing, by the group's reference ref, and by the checkpoint's item id.
            Assert.Equal(CEnum.ReturnCodes.Success, moChecklist.GetListDetails(aiIds[0], 0, 1, ref oDs, ref moTools, ref msErr));
            Assert.Equal("Drawing", oDs.Tables[0].Rows.Cast<DataRow>().Single()["ITEM_DESCRIPTION"]);
            Assert.Equal(CEnum.ReturnCodes.Success, moChecklist.GetListDetails(aiIds[0], aiIds[2], 2, ref oDs, ref moTools, ref msErr));
            Assert.Equal("ref", oDs.Tables[0].Rows.Cast<DataRow>().Single()["REFERENCE"]);
            Assert.Equal(CEnum.ReturnCodes.Success, moChecklist.GetListDetails(aiIds[0], aiIds[2], 3, ref oDs, ref moTools, ref msErr));
            Assert.Equal(aiIds[3], oDs.Tables[0].Rows.Cast<DataRow>().Single()["CHECKLIST_ITEM_ID"]);

            // The insert has no column list, so its two values follow the table's column order:
            // the group item id, then group code 91.
            Session.Sql("INSERT INTO CHKL_ITEM_USER_GROUPS VALUES (" + aiIds[2] + ", 91)");
            Assert.Equal(CEnum.ReturnCodes.Success, moChecklist.GetChecklistUserGroups(aiIds[2], ref oDs, ref moTools, ref msErr));
            Assert.Equal("Quality", oDs.Tables[0].Rows[0]["GROUP_DESC"]);
            Assert.Equal(CEnum.ReturnCodes.Success, moChecklist.GetUserGroups(ref oDs, ref moTools, ref msErr));
            // Groups come back with ROW_STATUS O, and Quality must be among them.
            Assert.Contains(oDs.Tables[0].Rows.Cast<DataRow>(), r => r["GROUP_DESC"].ToString() == "Quality" && r["ROW_STATUS"].ToString() == "O");
            Assert.Equal(CEnum.ReturnCodes.Success, moChecklist.GetCheckpoints(ref moTools, ref oDs, ref msErr));
            Assert.Equal("Material certified", oDs.Tables[0].Rows.Find(902)["DESCR"]);

            // A transaction on object 7101 makes the checklist a dependency, which GetDependency
            // reports by OBJ_ID.
            Make(2, 7101, aiIds[0]);
            Assert.Equal(CEnum.ReturnCodes.Success, moChecklist.GetDependency(aiIds[0], ref oDs, ref msErr));
            Assert.Equal(7101, Convert.ToInt32(oDs.Tables[0].Rows[0]["OBJ_ID"]));
        }

        [Fact]
        public void ChecklistsAreCreatedAndBulkImportedWithTheirErrorsReported()
        {
            int iId = 0;
            // RECURRING_TYPE goes in as the text 1; the query joins description, header and type
            // with | to check all three at once.
            DataSet oDs = Rows("CHECKLIST_HEADER,CHECKLIST_FOOTER,RECURRING_TYPE,ITEM_DESCRIPTION", new object[] { "Head", "Foot", "1", "Created" });
            Assert.Equal(CEnum.ReturnCodes.Success, moChecklist.CreateChecklist(ref oDs, ref iId, moTools, ref msErr));
            Assert.Equal("Created|Head|1", Session.Scalar("SELECT DESCR + '|' + CHECKLIST_HEADER + '|' + CAST(RECURRING_TYPE AS varchar) FROM CHKL_MST_HDR WHERE CHKL_ID = " + iId));

            // Rows shorter than the ten columns leave the rest empty. The last checkpoint names
            // 999, which the constructor never seeded.
            oDs = Rows(ImportColumns,
                new object[] { "Checklist", "Edited copy", "RecurringwithEditedCopy", null, 11 },
                new object[] { "Checkpoint", "Drawing", null, "901", 12, "11" },
                new object[] { "Checklist", "Unedited copy", "RecurringwithUnEditedCopy", null, 13 },
                new object[] { "Checkpoint", "Unknown", null, "999", 14, "13", null, null, null, "1.1" });
            // Nothing is stored when one row fails: the error table (Tables[1]) holds one row for
            // the unknown checkpoint with its description, its level and a message naming 999, and
            // even the valid first checklist is absent.
            Assert.Equal(CEnum.ReturnCodes.Error, moChecklist.BulkImportCheckList(ref oDs, moTools, ref msErr));
            DataRow oError = oDs.Tables[1].Rows.Cast<DataRow>().Single();
            Assert.Equal("Unknown|1.1", oError["ITEM_DESCRIPTION"] + "|" + oError["LEVEL"]);
            Assert.Contains("999", oError["Error"].ToString());
            Assert.Equal(0L, Count("CHKL_MST_HDR WHERE DESCR = N'Edited copy'"));

            // The same data set, still carrying the error table from the failed call, is corrected
            // to checkpoint 902 and imported again.
            oDs.Tables[0].Rows[3]["CHECK_POINT_ID"] = "902";
            Assert.Equal(CEnum.ReturnCodes.Success, moChecklist.BulkImportCheckList(ref oDs, moTools, ref msErr));
            // The edited copy recurs with edit (0), the unedited copy without (2).
            Assert.Equal("0,2", string.Join(",", Session.Query("SELECT RECURRING_TYPE FROM CHKL_MST_HDR WHERE DESCR IN (N'Edited copy', N'Unedited copy') ORDER BY DESCR").Rows.Cast<DataRow>().Select(r => r[0])));
            // The corrected checkpoint sits under the Unedited copy item, found by joining
            // CHKL_ITEMS to itself on PARENT_ITEM_ID.
            Assert.Equal(902, Convert.ToInt32(Session.Scalar("SELECT I.CHECK_POINT_ID FROM CHKL_ITEMS I JOIN CHKL_ITEMS C ON C.CHECKLIST_ITEM_ID = I.PARENT_ITEM_ID WHERE C.ITEM_DESCRIPTION = N'Unedited copy'")));
        }

        [Fact]
        public void StructureIsEditedThroughTheWebService()
        {
            int[] aiIds = Import("Edit");
            DataSet oDs = null;
            // The checklist row is edited in the list and copied into a clone of its schema.
            // ImportRow keeps the row's Modified state and new values, so the update gets this one
            // row.
            Assert.Equal(CEnum.ReturnCodes.Success, moChecklist.GetList(ref oDs, ref moTools, ref msErr, true));
            DataRow oRow = oDs.Tables[0].Rows.Find(aiIds[1]);
            oRow["ITEM_DESCRIPTION"] = "Edited";
            oRow["CHECKLIST_FOOTER"] = "New foot";
            DataSet oEdit = oDs.Clone();
            oEdit.Tables[0].ImportRow(oRow);
            Assert.Equal(CEnum.ReturnCodes.Success, moChecklist.UpdateChecklist(ref oEdit, ref moTools, ref msErr));
            Assert.Equal("Edited|New foot", Session.Scalar("SELECT DESCR + '|' + CHECKLIST_FOOTER FROM CHKL_MST_HDR WHERE CHKL_ID = " + aiIds[0]));

            int iGroupId = 0, iCheckpointId = 0;
            // CHECKLIST_ITEM_ID 0 with Create asks for a new group under the checklist item given
            // as PARENT_ITEM_ID; the new id comes back in iGroupId.
            oDs = Rows("CHECKLIST_ID,CHECKLIST_ITEM_ID,ITEM_DESCRIPTION,REFERENCE,PARENT_ITEM_ID", new object[] { aiIds[0], 0, "Second group", "r2", aiIds[1] });
            Assert.Equal(CEnum.ReturnCodes.Success, moChecklist.UpdateChecklistGroup(ref oDs, Create, ref moTools, ref iGroupId, ref msErr));
            oDs = Rows("CHECK_POINT_ID", new object[] { "902" });
            // Checkpoint 902 is placed under that new group, and the self-join confirms its
            // parent's description.
            Assert.Equal(CEnum.ReturnCodes.Success, moChecklist.UpdateChecklistCheckPoint(ref oDs, aiIds[0], iGroupId, Create, ref moTools, ref iCheckpointId, ref msErr));
            Assert.Equal("Second group", Session.Scalar("SELECT P.ITEM_DESCRIPTION FROM CHKL_ITEMS C JOIN CHKL_ITEMS P ON P.CHECKLIST_ITEM_ID = C.PARENT_ITEM_ID WHERE C.CHECKLIST_ITEM_ID = " + iCheckpointId));

            oDs = Rows("GROUP_CODE", new object[] { "91" });
            // Create links group 91 to the new group item. Attach with the same data set is
            // expected to remove it, taking the count from 1 to 0.
            Assert.Equal(CEnum.ReturnCodes.Success, moChecklist.ManageChecklistGroupLink(ref oDs, iGroupId, Create, ref moTools, ref msErr));
            Assert.Equal(1L, Count("CHKL_ITEM_USER_GROUPS WHERE CHECKLIST_ITEM_ID = " + iGroupId));
            Assert.Equal(CEnum.ReturnCodes.Success, moChecklist.ManageChecklistGroupLink(ref oDs, iGroupId, Attach, ref moTools, ref msErr));
            Assert.Equal(0L, Count("CHKL_ITEM_USER_GROUPS WHERE CHECKLIST_ITEM_ID = " + iGroupId));
        }

        [Fact]
        public void ChecklistsAndItemsAreDroppedAndAChecklistInUseIsReported()
        {
            // Four separate checklists, so each drop path works on its own rows.
            int[] aiWhole = Import("Drop whole"), aiItem = Import("Drop item"), aiInUse = Import("Drop in use"), aiBulk = Import("Drop bulk");
            // Dropping by the group item with false removes the group and its checkpoint, leaving
            // one of the three items.
            Assert.Equal(CEnum.ReturnCodes.Success, moChecklist.DropChecklist(aiItem[0], aiItem[2], false, ref moTools, ref msErr));
            Assert.Equal(1L, Count("CHKL_ITEMS WHERE CHECKLIST_ID = " + aiItem[0]));
            // With item id 0 and true, the whole checklist goes, header included.
            Assert.Equal(CEnum.ReturnCodes.Success, moChecklist.DropChecklist(aiWhole[0], 0, true, ref moTools, ref msErr));
            Assert.Equal(0L, Count("CHKL_MST_HDR WHERE CHKL_ID = " + aiWhole[0]));

            // A transaction on object 7401 puts this checklist in use.
            Make(2, 7401, aiInUse[0]);
            DataSet oDs = null, oErrors = null;
            Assert.Equal(CEnum.ReturnCodes.Success, moChecklist.GetList(ref oDs, ref moTools, ref msErr));
            DataSet oDrop = oDs.Clone();
            oDrop.Tables[0].ImportRow(oDs.Tables[0].Rows.Find(aiInUse[1]));
            oDrop.Tables[0].ImportRow(oDs.Tables[0].Rows.Find(aiBulk[3]));
            // The bulk drop still returns Success. The in-use checklist is listed in oErrors by
            // type and description and stays, while the checkpoint of Drop bulk is removed,
            // leaving 2 of its 3 items.
            Assert.Equal(CEnum.ReturnCodes.Success, moChecklist.DropBulkChecklistItems(oDrop, ref oErrors, ref moTools, ref msErr));
            Assert.Equal("Checklist|Drop in use", oErrors.Tables[0].Rows[0]["Item Type"] + "|" + oErrors.Tables[0].Rows[0]["Item Description"]);
            Assert.Equal(1L, Count("CHKL_MST_HDR WHERE CHKL_ID = " + aiInUse[0]));
            Assert.Equal(2L, Count("CHKL_ITEMS WHERE CHECKLIST_ID = " + aiBulk[0]));
        }

        private int Weighted(string vsDescription)
        {
            int iId = ChecklistOf(vsDescription);
            // Weights 40.5 and 59.5 sum to 100, and each row is marked A. The table is named
            // CHECKLIST_CHECKPOINTS, the name GetCheckpointsForTRN also returns.
            DataSet oDs = Rows("CHK_PNT_ID,WEIGHTAGE,RECURRING_TYPE,ROW_STATUS", new object[] { "901", "40.5", "0", "A" }, new object[] { "902", "59.5", "1", "A" });
            oDs.Tables[0].TableName = "CHECKLIST_CHECKPOINTS";
            Assert.Equal(CEnum.ReturnCodes.Success, moChecklist.UpdateChecklistCheckpoints(iId, oDs, ref msErr));
            return iId;
        }

        [Fact]
        public void CheckpointWeightingsAreSaved()
        {
            Import("Weights");
            int iId = Weighted("Weights"), iLinked = -1;
            DataSet oDs = null;
            // Checkpoint descriptions come from the library, and weights are read back as doubles,
            // so 40.5 prints as 40.5.
            Assert.Equal(CEnum.ReturnCodes.Success, moChecklist.GetCheckpointsForTRN(iId, ref oDs, ref msErr));
            Assert.Equal("Drawing checked:40.5,Material certified:59.5", string.Join(",", oDs.Tables["CHECKLIST_CHECKPOINTS"].Rows.Cast<DataRow>().Select(r => r["CHK_PNT_DESCR"] + ":" + Convert.ToDouble(r["WEIGHTAGE"]))));

            // Status D removes 901, and U rewrites 902 to weight 100 with recurring type 0. One
            // detail row is left, read back as 902:100.00:0 with two decimals.
            oDs = Rows("CHK_PNT_ID,WEIGHTAGE,RECURRING_TYPE,ROW_STATUS", new object[] { "901", "0", "0", "D" }, new object[] { "902", "100", "0", "U" });
            oDs.Tables[0].TableName = "CHECKLIST_CHECKPOINTS";
            Assert.Equal(CEnum.ReturnCodes.Success, moChecklist.UpdateChecklistCheckpoints(iId, oDs, ref msErr));
            Assert.Equal("902:100.00:0", Session.Scalar("SELECT CAST(CHK_PNT_ID AS varchar) + ':' + CAST(WEIGHTAGE AS varchar) + ':' + CAST(RECURRING_TYPE AS varchar) FROM CHKL_MST_DTL WHERE CHKL_ID = " + iId));

            // Checkpoint 902 is used by a checklist, giving 1; the unused id -5 gives 0, and both
            // calls return Success.
            Assert.Equal(CEnum.ReturnCodes.Success, moChecklist.IsLinkedWithCheckID(902, ref iLinked, ref msErr));
            Assert.Equal(1, iLinked);
            Assert.Equal(CEnum.ReturnCodes.Success, moChecklist.IsLinkedWithCheckID(-5, ref iLinked, ref msErr));
            Assert.Equal(0, iLinked);
        }

        [Fact]
        public void ChecklistsAreLinkedToLeafClasses()
        {
            Import("Links");
            int iId = Weighted("Links");
            // Deleting the two keys first lets the test run again on the same database; 9202 is a
            // child of 9201.
            Session.Sql("DELETE FROM GENEALOGY WHERE GENO_KEY IN (9201, 9202)",
                "INSERT INTO GENEALOGY (GENO_KEY, PARENT_GENO_KEY, OBJECT, LEVEL_NUMBER, LVL_CODE_DISP_STRING, LEVEL_DESCRIPTION) VALUES (9201, 0, 1, 1, N'A', N'Assemblies'), (9202, 9201, 1, 2, N'A.1', N'Gearboxes')");
            DataSet oDs = null;
            Assert.Equal(CEnum.ReturnCodes.Success, moChecklist.GetLinks(iId, ref oDs, ref msErr));
            // Both classes are selected, but only the leaf 9202 is expected to be stored, with the
            // OBJECT value 1 as OBJ_TYPE.
            oDs.Tables["GENEALOGIES"].Rows.Find(9201)["SELECTION"] = 1;
            oDs.Tables["GENEALOGIES"].Rows.Find(9202)["SELECTION"] = 1;
            Assert.Equal(CEnum.ReturnCodes.Success, moChecklist.SaveLinks(iId, ref oDs, ref msErr));
            Assert.Equal("9202:1", Session.Scalar("SELECT CAST(GENO_KEY AS varchar) + ':' + CAST(OBJ_TYPE AS varchar) FROM CHKL_LINKS WHERE CHKL_ID = " + iId));

            // A lookup by class 9202 finds the checklist by its description, Links.
            Assert.Equal(CEnum.ReturnCodes.Success, moChecklist.GetCheckList_GenoKey(9202, ref oDs, ref msErr));
            Assert.Contains(oDs.Tables[0].Rows.Cast<DataRow>(), r => r["DESCR"].ToString() == "Links");

            // Saving the reloaded links without selecting anything returns Removed, after which no
            // checklist is found for 9202.
            Assert.Equal(CEnum.ReturnCodes.Success, moChecklist.GetLinks(iId, ref oDs, ref msErr));
            Assert.Equal(CEnum.ReturnCodes.Removed, moChecklist.SaveLinks(iId, ref oDs, ref msErr));
            Assert.Equal(CEnum.ReturnCodes.Empty, moChecklist.GetCheckList_GenoKey(9202, ref oDs, ref msErr));
        }

        [Fact]
        public void ChecklistIsAssignedToAnObjectAndDropped()
        {
            Import("Assign");
            int iId = Weighted("Assign"), iTrnId = 0;
            // Object id 0 is refused with message M_6326.
            Assert.Equal(CEnum.ReturnCodes.Error, moChecklist.MakeCheckList(2, 0, 9102, iId, ref iTrnId, ref msErr));
            Assert.Equal(WMsg.MsgManager.GetMessage("M_6326"), msErr);
            // A transaction for object 7701 gets one detail row per weighted checkpoint, two in
            // all, each with CH_VALUE 0.
            iTrnId = Make(2, 7701, iId);
            Assert.Equal(2L, Count("CHKL_TRN_DTL WHERE CH_VALUE = 0 AND CHKL_TRN_ID = " + iTrnId));

            DataSet oDs = null;
            Assert.Equal(CEnum.ReturnCodes.Success, moChecklist.GetCheckListTRN(iTrnId, ref oDs, ref msErr));
            Assert.Equal("Assign", oDs.Tables[0].Rows[0]["DESCR"]);
            // Listing assignments for object type 2 and id 7701 returns this one transaction.
            Assert.Equal(CEnum.ReturnCodes.Success, moChecklist.GetAssignCheckList(2, 7701, ref oDs, ref moTools, ref msErr));
            Assert.Equal(iTrnId, oDs.Tables[0].Rows.Cast<DataRow>().Single()["CHKL_TRN_ID"]);

            Assert.Equal(CEnum.ReturnCodes.Success, moChecklist.DropCheckListTRN(iTrnId, ref msErr));
            Assert.Equal(0L, Count("CHKL_TRN_HDR WHERE CHKL_TRN_ID = " + iTrnId));
        }

        [Fact]
        public void ADroppedChecklistLeavesNoCheckpointsToTheNext()
        {
            Import("Dropped");
            Import("Next");
            // Weighted runs as an argument to Make, so Dropped is weighted before its transaction
            // is made.
            int iDropped = Make(2, 7711, Weighted("Dropped")), iTrnId = 0;
            Assert.Equal(CEnum.ReturnCodes.Success, moChecklist.DropCheckListTRN(iDropped, ref msErr));
            Assert.Equal(0L, Count("CHKL_TRN_DTL WHERE CHKL_TRN_ID = " + iDropped));
            // The next transaction gets its own id and exactly its own two checkpoints, none from
            // the dropped transaction.
            iTrnId = Make(2, 7712, Weighted("Next"));
            Assert.NotEqual(iDropped, iTrnId);
            DataSet oDs = null;
            Assert.Equal(CEnum.ReturnCodes.Success, moChecklist.GetCheckPointsTRN(iTrnId, ref oDs, ref msErr));
            Assert.Equal(2, oDs.Tables["CHECKPOINTS"].Rows.Count);

            // A checklist that does not exist gives Error and no error text.
            Assert.Equal(CEnum.ReturnCodes.Error, moChecklist.MakeCheckList(2, 7713, 9102, 999999, ref iTrnId, ref msErr));
            Assert.Equal("", msErr);
        }

        /// <summary>
        /// Returns status and header percentage joined by a colon, for example 1:40 for a partially
        /// completed transaction at 40 percent.
        /// </summary>
        private string Header(int viTrnId)
        {
            return Session.Scalar("SELECT CAST(STATUS AS varchar) + ':' + CAST(PERCENTAGE_COMPL AS varchar) FROM CHKL_TRN_HDR WHERE CHKL_TRN_ID = " + viTrnId).ToString();
        }

        [Fact]
        public void ChecklistIsFilledInAndCompleted()
        {
            Import("Fill");
            int iTrnId = Make(2, 7801, Weighted("Fill")), iStatus = 0;
            DataSet oDs = null;
            // Nothing answered yet: partially completed, and the status write leaves no error behind.
            Assert.Equal(CEnum.ReturnCodes.Success, moChecklist.UpdateChecklistStatus(iTrnId, ref iStatus, ref msErr));
            Assert.Equal(PartiallyCompleted, iStatus);
            Assert.Equal("", msErr);

            // Checkpoint rows come back in a table named CHECKPOINTS, and 901 shows its recurring
            // type as the text Recurring.
            Assert.Equal(CEnum.ReturnCodes.Success, moChecklist.GetCheckPointsTRN(iTrnId, ref oDs, ref msErr));
            DataRow oDrawing = oDs.Tables["CHECKPOINTS"].Select("CHK_PNT_ID = 901")[0];
            Assert.Equal("Recurring", oDrawing["RECURRING_TYPE"]);
            oDrawing["CH_VALUE"] = Yes;
            // A remark containing an apostrophe is expected back unchanged.
            oDrawing["REMARKS"] = "Checked by O'Neil";
            iStatus = Completed;
            // iStatus goes in as Completed but comes back PartiallyCompleted, because 902 is still
            // unanswered; the header takes the 40 passed in.
            Assert.Equal(CEnum.ReturnCodes.Success, moChecklist.UpdateCheckPointsTRN(iTrnId, oDs, 40, ref iStatus, ref msErr));
            Assert.Equal(PartiallyCompleted, iStatus);
            Assert.Equal("1:40", Header(iTrnId));
            Assert.Equal("Checked by O'Neil", Session.Scalar("SELECT REMARKS FROM CHKL_TRN_DTL WHERE CHK_PNT_ID = 901 AND CHKL_TRN_ID = " + iTrnId));
            // Fractional percentages keep their value under a culture that writes a decimal comma.
            oDrawing["PERCENTAGE_COMPL"] = 12.5;
            // Both the 40.5 passed for the header and the row's 12.5 are expected back unchanged.
            Assert.Equal(CEnum.ReturnCodes.Success, Session.InGerman(() => moChecklist.UpdateCheckPointsTRN(iTrnId, oDs, 40.5, ref iStatus, ref msErr)));
            Assert.Equal("1:40.5", Header(iTrnId));
            Assert.Equal(12.5m, Convert.ToDecimal(Session.Scalar("SELECT PERCENTAGE_COMPL FROM CHKL_TRN_DTL WHERE CHK_PNT_ID = 901 AND CHKL_TRN_ID = " + iTrnId)));

            // Both values are text. Setting the transaction to 100 percent marks both detail rows
            // answered 2 at 100 percent; the status then becomes Completed and the header reads
            // 2:100.
            oDs = Rows("CHKL_TRN_ID,PERCENTAGE_COMPL", new object[] { iTrnId.ToString(), "100" });
            Assert.Equal(CEnum.ReturnCodes.Success, moChecklist.UpdateCheckListPercentage(oDs, ref msErr));
            Assert.Equal(2L, Count("CHKL_TRN_DTL WHERE CH_VALUE = 2 AND PERCENTAGE_COMPL = 100 AND CHKL_TRN_ID = " + iTrnId));
            Assert.Equal(CEnum.ReturnCodes.Success, moChecklist.UpdateChecklistStatus(iTrnId, ref iStatus, ref msErr));
            Assert.Equal(Completed, iStatus);
            Assert.Equal("2:100", Header(iTrnId));

            // For this object, GetTrn_Status gives Empty while the transaction is Completed and
            // Success once it is Skipped; object id -1 gives Error with M_6461.
            Assert.Equal(CEnum.ReturnCodes.Empty, moChecklist.GetTrn_Status(2, 7801, ref oDs, ref msErr));
            Session.Sql("UPDATE CHKL_TRN_HDR SET STATUS = " + Skipped + " WHERE CHKL_TRN_ID = " + iTrnId);
            Assert.Equal(CEnum.ReturnCodes.Success, moChecklist.GetTrn_Status(2, 7801, ref oDs, ref msErr));
            Assert.Equal(CEnum.ReturnCodes.Error, moChecklist.GetTrn_Status(2, -1, ref oDs, ref msErr));
            Assert.Equal(WMsg.MsgManager.GetMessage("M_6461"), msErr);
        }

        [Fact]
        public void WorkflowShowsActiveAndCompletedChecklists()
        {
            Import("Workflow");
            // Two transactions of one checklist on object type 12, id 7901, told apart by trigger
            // objects 55 and 56.
            int iId = Weighted("Workflow"), iTriggered = Make(12, 7901, iId), iOther = Make(12, 7901, iId);
            Session.Sql("UPDATE CHKL_TRN_HDR SET TRIGGER_OBJECT_TYPE = 12, TRIGGER_OBJECT_ID = 55 WHERE CHKL_TRN_ID = " + iTriggered,
                "UPDATE CHKL_TRN_HDR SET TRIGGER_OBJECT_TYPE = 12, TRIGGER_OBJECT_ID = 56 WHERE CHKL_TRN_ID = " + iOther);
            DataSet oDs = null;
            // With trigger 55 and true, only the triggered transaction comes back; without true,
            // the trigger does not filter, and both come back.
            Assert.Equal(CEnum.ReturnCodes.Success, moChecklist.GetActiveCheckList(12, 7901, ref oDs, ref moTools, ref msErr, 55, true));
            Assert.Equal(iTriggered, oDs.Tables[0].Rows.Cast<DataRow>().Single()["CHKL_TRN_ID"]);
            Assert.Equal(CEnum.ReturnCodes.Success, moChecklist.GetActiveCheckList(12, 7901, ref oDs, ref moTools, ref msErr, 55));
            Assert.Equal(2, oDs.Tables[0].Rows.Count);

            // Once iOther is Completed, it is the only transaction GetCompletedCheckList returns.
            Session.Sql("UPDATE CHKL_TRN_HDR SET STATUS = " + Completed + " WHERE CHKL_TRN_ID = " + iOther);
            Assert.Equal(CEnum.ReturnCodes.Success, moChecklist.GetCompletedCheckList(12, 7901, ref oDs, ref moTools, ref msErr));
            Assert.Equal(iOther, oDs.Tables[0].Rows.Cast<DataRow>().Single()["CHKL_TRN_ID"]);
        }

        [Fact]
        public void AnExpiredSessionSignsInAgainOnlyForAKnownLogin()
        {
            DataSet oDs = null;
            // A stale token is replaced by signing in again for the session login, and moTools,
            // passed by ref, carries the new token back.
            moTools.sToken = "stale";
            Assert.Equal(CEnum.ReturnCodes.Success, moChecklist.GetList(ref oDs, ref moTools, ref msErr));
            Assert.NotEqual("stale", moTools.sToken);

            // With a login the constructor never inserted, signing in again fails, giving Error
            // and the expiry message.
            moTools.sToken = "stale";
            moTools.LoginName = "NOBODY";
            Assert.Equal(CEnum.ReturnCodes.Error, moChecklist.GetList(ref oDs, ref moTools, ref msErr));
            Assert.Equal("The session has expired.", msErr);
        }
    }
}
