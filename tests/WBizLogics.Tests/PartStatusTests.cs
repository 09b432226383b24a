/*
 * Exercises the part life cycle in CPartMaster, and the change-notice checks it shares with
 * cCommon, against a real database. The static constructor seeds the master rows once. The Part
 * and Notice helpers insert the rows each test starts from. Each test then calls the library and
 * reads the stored rows back through Session.Query, Scalar or Int. Change wraps ChangeStatus so
 * that the mail body it fills is left in msBody, and assertions on the body read that field after
 * the call. The tests use their own ids in the 51xx range so their rows do not collide.
 */
using System;
using System.Data;
using System.Linq;
using Shared;
using WBizLogics;
using Xunit;

namespace WBizLogics.Tests
{
    /// <summary>Parts: status changes, revisions, change notices, part documents; cCommon.</summary>
    public class PartStatusTests
    {
        /// <summary>
        /// xUnit builds a new instance for each fact, so every test gets its own Tools from
        /// Session.Start; it is passed by ref into each library call that takes it.
        /// </summary>
        private Shared.Tools moTools = Session.Start();
        /// <summary>
        /// Passed by ref to every ChangeStatus call made through Change, so after a call it holds
        /// whatever body that call left.
        /// </summary>
        private string msBody = "";

        /// <summary>
        /// Runs once, before the first instance is built and so before the moTools initialiser;
        /// Start is called first so the gateway is set up before Sql runs.
        /// </summary>
        static PartStatusTests()
        {
            Session.Start();
            // Master rows the other rows point at: Part uses genealogy 5201, unit PS and creator
            // PS_AUTHOR, and the later tests switch parts to genealogy 5202 and add vendor PSV.
            Session.Sql("INSERT INTO USER_MSTR (LOGIN_NAME, USER_NAME, EXT_MAIL_ID, USERDISABLED) VALUES (N'PS_AUTHOR', N'Part author', N'author@example.com', 0)",
                        "INSERT INTO GENEALOGY (GENO_KEY, PARENT_GENO_KEY, OBJECT, GENEALOGY_STRING) VALUES (5201, 0, 2, N'Brackets'), (5202, 0, 2, N'Hinges')",
                        "INSERT INTO GENEALOGY (GENO_KEY, PARENT_GENO_KEY, OBJECT, LEVEL_NUMBER, GENEALOGY_STRING) VALUES (5204, 0, 4, -1, N'Change notices')",
                        "INSERT INTO VENDOR_HDR_MST (VENDOR_CODE, VENDOR_NAME) VALUES (N'PSV', N'Hinge works')",
                        "INSERT INTO UOM_MSTR (UOM_CODE, UOM) VALUES (N'PS', N'Piece')");
        }

        /// <summary>A part row as the part screens leave it: status, approval and design flags, revision.</summary>
        private static void Part(int iPartId, Enumerators.Part_Status eStatus, int iApprovalReqd, int iDesignDriven = 0, int iRev = 0, int iUnderRev = 0)
        {
            // Values are concatenated into the SQL as numbers; INT_REV_NO and INT_REV_NO_INDEX
            // both get iRev. For example, Part(5104, WIP, 0, 0, 1, 1) stores revision 1 with
            // IS_UNDER_REV = 1.
            Session.Sql("INSERT INTO PART_MASTER (PART_ID, PART_NO, PART_DESC, GENO_KEY, REV_SERIES_ID, UOM_CODE, PART_TYPE_ID, PART_STATUS, IS_APPROVAL_REQD, IS_DESIGN_DRIVEN, " +
                        "INT_REV_NO, INT_REV_NO_INDEX, IS_UNDER_REV, CREATED_BY, REVISED_ON) VALUES (" + iPartId + ", N'PRT-" + iPartId + "', N'Bracket', 5201, 1, N'PS', 1, " +
                        (int)eStatus + ", " + iApprovalReqd + ", " + iDesignDriven + ", " + iRev + ", " + iRev + ", " + iUnderRev + ", N'PS_AUTHOR', GETDATE())");
        }

        /// <summary>An open change notice (from change request 1) over the part's revision, with CN_REL_TYPE set.</summary>
        private static void Notice(int iDcnId, int iPartId, int iRev, int iRelType)
        {
            // The CONFIG_CR update has no WHERE, so it changes CN_REL_TYPE and the attachment flag
            // on every row, not just for this notice. The notice is stored with STATUS 0 and
            // covers object type 2 at the given revision.
            Session.Sql("UPDATE CONFIG_CR SET CN_REL_TYPE = " + iRelType + ", CN_ATTACH_IS_MANDATORY = 0",
                        "INSERT INTO DCN_MST (DCN_ID, CR_ID, DCN_REF_NO, STATUS) VALUES (" + iDcnId + ", 1, N'DCN-" + iDcnId + "', 0)",
                        "INSERT INTO DCN_OBJECTS (DCN_ID, OBJECT_ID, OBJECT_TYPE, REVISION_NO) VALUES (" + iDcnId + ", " + iPartId + ", 2, " + iRev + ")");
        }

        /// <summary>
        /// Scalar reads Rows[0][0], so a query whose WHERE matches nothing throws. Filters such as
        /// RELEASED_BY = N'TESTER' therefore act as assertions too.
        /// </summary>
        private static int Int(string sSql)
        {
            return Convert.ToInt32(Session.Scalar(sSql));
        }

        /// <summary>
        /// Each call starts with status -1 and an empty comment; whatever ChangeStatus writes back
        /// to them is discarded, and only the return code, message, mail set, subject and msBody
        /// are kept.
        /// </summary>
        private CEnum.ReturnCodes Change(CPartMaster oPart, int iPartId, Enumerators.Part_Actions eAction, ref string sMsg, ref DataSet oDsMail, ref string sSubject)
        {
            int iStatus = -1;
            string sComment = "";
            return oPart.ChangeStatus(iPartId, ref iStatus, eAction, ref sComment, ref oDsMail, ref sSubject, ref msBody, ref sMsg, ref moTools);
        }

        [Fact]
        public void StatusChangesFollowTheLifeCycleRules()
        {
            // Part 5101 is WIP, needs approval and is design driven, and has no linked documents.
            Part(5101, Enumerators.Part_Status.WIP, 1, 1);
            CPartMaster oPart = new CPartMaster();
            DataSet oDsMail = null, oDsReason = null;
            string sMsg = "", sSubject = "";
            bool bValid = true;

            // Validate and ChangeStatus give the same refusal, so releasing through ChangeStatus
            // runs the approval check before any status change.
            Assert.Equal(CEnum.ReturnCodes.Error, oPart.Validate(5101, ref bValid, Enumerators.Part_Actions.Release, ref oDsReason, ref moTools, ref sMsg));
            Assert.Equal("Part cannot be released, part approval required.", sMsg);
            Assert.Equal(CEnum.ReturnCodes.Error, Change(oPart, 5101, Enumerators.Part_Actions.Release, ref sMsg, ref oDsMail, ref sSubject));
            Assert.Equal("Part cannot be released, part approval required.", sMsg);

            // A design-driven part without linked documents stops at Approved.
            Assert.True(Change(oPart, 5101, Enumerators.Part_Actions.Approve, ref sMsg, ref oDsMail, ref sSubject) == CEnum.ReturnCodes.Success, sMsg);
            // After Approve the status is 1, and APPROVED_BY is the Tools login, TESTER.
            DataRow oRow = Session.Query("SELECT PART_STATUS, APPROVED_BY FROM PART_MASTER WHERE PART_ID = 5101").Rows[0];
            Assert.Equal(1, Convert.ToInt32(oRow["PART_STATUS"]));
            Assert.Equal(Session.Login, oRow["APPROVED_BY"]);
            Assert.Equal(" Part (PRT-5101) Approved.", sSubject);
            Assert.StartsWith("Part PRT-5101 has been Approved\r\nApproved by : TESTER", msBody);
            // The mail set names the creator from CREATED_BY with the action Created.
            Assert.Contains(oDsMail.Tables[0].Select(), r => r["LOGIN_NAME"].Equals("PS_AUTHOR") && r["ACTION"].Equals("Created"));

            // From Approved, Obsolete is refused because the part is not Released. Release is now
            // refused for the missing documents, no longer for approval.
            Assert.Equal(CEnum.ReturnCodes.Error, Change(oPart, 5101, Enumerators.Part_Actions.Obsolete, ref sMsg, ref oDsMail, ref sSubject));
            Assert.Equal("You cannot Obsolete,Only Part which is Released can be Obsoleted.", sMsg);
            Assert.Equal(CEnum.ReturnCodes.Error, Change(oPart, 5101, Enumerators.Part_Actions.Release, ref sMsg, ref oDsMail, ref sSubject));
            Assert.Equal(" This Part is design driven,Please link Document(s).  ", sMsg);
            // Reject brings the part back to status 0 and records REJECTED_BY.
            Assert.True(Change(oPart, 5101, Enumerators.Part_Actions.Reject, ref sMsg, ref oDsMail, ref sSubject) == CEnum.ReturnCodes.Success, sMsg);
            oRow = Session.Query("SELECT PART_STATUS, REJECTED_BY FROM PART_MASTER WHERE PART_ID = 5101").Rows[0];
            Assert.Equal(0, Convert.ToInt32(oRow["PART_STATUS"]));
            Assert.Equal(Session.Login, oRow["REJECTED_BY"]);

            // Released (with the part's WBS progress at 100), obsoleted, revoked.
            Part(5102, Enumerators.Part_Status.WIP, 0);
            // A WBS row with progress 0 for the part; releasing the part is expected to raise it
            // to 100.
            Session.Sql("INSERT INTO WBS_OBJECTS (TASK_ID, OBJECT_TYPE, OBJECT_ID, PERCENTAGE_PROGRESS) VALUES (5102, 2, 5102, 0)");
            oPart = new CPartMaster();
            Assert.True(Change(oPart, 5102, Enumerators.Part_Actions.Release, ref sMsg, ref oDsMail, ref sSubject) == CEnum.ReturnCodes.Success, sMsg);
            // Status 2 is Released. The order Release, Obsolete, Revoke moves the part 2, then 3,
            // then 0. Obsolete sets END_OF_LIFE and Revoke clears it again.
            Assert.Equal(2, Int("SELECT PART_STATUS FROM PART_MASTER WHERE PART_ID = 5102 AND RELEASED_BY = N'TESTER'"));
            Assert.Equal(100, Int("SELECT PERCENTAGE_PROGRESS FROM WBS_OBJECTS WHERE TASK_ID = 5102"));
            Assert.Equal(" Part (PRT-5102) Released.", sSubject);
            Assert.True(Change(oPart, 5102, Enumerators.Part_Actions.Obsolete, ref sMsg, ref oDsMail, ref sSubject) == CEnum.ReturnCodes.Success, sMsg);
            Assert.Equal(3, Int("SELECT PART_STATUS FROM PART_MASTER WHERE PART_ID = 5102 AND OBSOLETED_BY = N'TESTER' AND END_OF_LIFE IS NOT NULL"));
            Assert.True(Change(oPart, 5102, Enumerators.Part_Actions.Revoke, ref sMsg, ref oDsMail, ref sSubject) == CEnum.ReturnCodes.Success, sMsg);
            Assert.Equal(0, Int("SELECT PART_STATUS FROM PART_MASTER WHERE PART_ID = 5102 AND REVOKED_BY = N'TESTER' AND END_OF_LIFE IS NULL"));
            Assert.Contains(oDsMail.Tables[0].Select(), r => r["LOGIN_NAME"].Equals("PS_AUTHOR"));

            // A part whose running workflow routing is held by someone is not approved.
            Part(5108, Enumerators.Part_Status.WIP, 1);
            // A running WF_RUN (status 0) for object type PRT with an open routing held by
            // PS_AUTHOR.
            Session.Sql("INSERT INTO WF_RUN (RUN_ID, OBJECT_ID, OBJECT_TYPE, STATUS) VALUES (5108, 5108, N'PRT', 0)",
                        "INSERT INTO WF_RUN_ROUTING_HISTORY (ROUTING_ID, RUN_ID, STATUS, HELD_BY) VALUES (5108, 5108, 0, N'PS_AUTHOR')");
            Assert.Equal(CEnum.ReturnCodes.Error, Change(new CPartMaster(), 5108, Enumerators.Part_Actions.Approve, ref sMsg, ref oDsMail, ref sSubject));
            Assert.Equal(" You cannot Approve,Part has an active workflow which is held by PS_AUTHOR", sMsg);
            // The refused Approve leaves PART_STATUS at 0.
            Assert.Equal(0, Int("SELECT PART_STATUS FROM PART_MASTER WHERE PART_ID = 5108"));
        }

        [Fact]
        public void RevisedPartIsReleasedWithItsChangeNotice()
        {
            // Released part 5103 at revision 0, with a linked document at document revision 4 and
            // an attribute value stored for revision 0.
            Part(5103, Enumerators.Part_Status.Released, 0);
            Session.Sql("INSERT INTO DOC_INFO (IDOC_ID, DOC_NO, DOC_STATUS, INT_REV_NO) VALUES (5103, N'DRW-5103', 1, 4)",
                        "INSERT INTO PART_DOCUMENTS (PART_ID, IDOC_ID, LINK_TYPE) VALUES (5103, 5103, 1)",
                        "INSERT INTO OBJECT_ATTRIBUTE_VALUES (OBJECT_TYPE, OBJECT_ID, OBJECT_REV_NO, PLANT_ID, TEXT_1) VALUES (2, 5103, 0, 1, N'Red')");
            CPartMaster oPart = new CPartMaster();
            DataSet oDsMail = null;
            string sMsg = "", sSubject = "";

            // Revise moves the part to status 0, under revision, revision 1. The revision-0 row is
            // copied to PART_MASTER_REV with status 2, its document links are copied with document
            // revision 4, and the attribute values are carried to revision 1.
            Assert.True(Change(oPart, 5103, Enumerators.Part_Actions.Revise, ref sMsg, ref oDsMail, ref sSubject) == CEnum.ReturnCodes.Success, sMsg);
            DataRow oRow = Session.Query("SELECT PART_STATUS, IS_UNDER_REV, INT_REV_NO, REVISED_BY FROM PART_MASTER WHERE PART_ID = 5103").Rows[0];
            Assert.Equal(new object[] { 0, 1, 1, Session.Login }, new[] { Convert.ToInt32(oRow[0]), Convert.ToInt32(oRow[1]), Convert.ToInt32(oRow[2]), oRow[3] });
            Assert.Equal(2, Int("SELECT PART_STATUS FROM PART_MASTER_REV WHERE PART_ID = 5103 AND INT_REV_NO = 0"));
            Assert.Equal(4, Int("SELECT INT_DOC_REV_NO FROM PART_DOCUMENTS_REV WHERE PART_ID = 5103 AND INT_PART_REV_NO = 0 AND LINK_TYPE = 1"));
            Assert.Equal("Red", Session.Scalar("SELECT TEXT_1 FROM OBJECT_ATTRIBUTE_VALUES WHERE OBJECT_TYPE = 2 AND OBJECT_ID = 5103 AND OBJECT_REV_NO = 1"));

            // The change is logged against the open notice, and the release releases the notice
            // and closes its workflow run.
            Notice(5103, 5103, 1, (int)cCNFilters.CNRelType.WARN);
            // The notice's workflow run is open (status 0), with a routing sent to TESTER, so the
            // release below can close it.
            Session.Sql("INSERT INTO WF_RUN (RUN_ID, OBJECT_ID, OBJECT_TYPE, STATUS) VALUES (5103, 5103, N'DCN', 0)",
                        "INSERT INTO WF_RUN_ROUTING_HISTORY (ROUTING_ID, RUN_ID, SENT_TO, STATUS) VALUES (5103, 5103, N'TESTER', 0)");
            string sErr = "";
            // UpdateCN returns 1 and stores the change text as a request line on the open notice
            // for the part.
            Assert.Equal(1, oPart.UpdateCN((int)Enumerators.CN_Operation.UPDATE, 5103, 2, 0, "Colour changed", ref moTools, ref sErr));
            Assert.Equal("Colour changed", Session.Scalar("SELECT DESC_OF_CHANGE_NEEDED FROM DCN_REQUEST_DET WHERE DCN_ID = 5103 AND OBJECT_ID = 5103 AND OBJECT_TYPE = 2"));

            // Releasing the revised part clears IS_UNDER_REV, sets the notice to status 2 approved
            // by TESTER, and marks the run 1 with the comment Work flow completed. The request
            // count stays at 1.
            Assert.True(Change(oPart, 5103, Enumerators.Part_Actions.Release, ref sMsg, ref oDsMail, ref sSubject) == CEnum.ReturnCodes.Success, sMsg);
            Assert.Equal(2, Int("SELECT PART_STATUS FROM PART_MASTER WHERE PART_ID = 5103 AND IS_UNDER_REV = 0"));
            Assert.Equal(2, Int("SELECT STATUS FROM DCN_MST WHERE DCN_ID = 5103 AND APPROVED_BY = N'TESTER'"));
            Assert.Equal(1, Int("SELECT STATUS FROM WF_RUN WHERE RUN_ID = 5103"));
            Assert.Equal("Work flow completed.", Session.Scalar("SELECT ROUTING_COMMENTS FROM WF_RUN_ROUTING_HISTORY WHERE ROUTING_ID = 5103 AND STATUS = 1"));
            Assert.Equal(1, Int("SELECT COUNT(*) FROM DCN_REQUEST_DET WHERE DCN_ID = 5103"));

            // Only a released part can be revised.
            Assert.Equal(CEnum.ReturnCodes.Success, Change(oPart, 5103, Enumerators.Part_Actions.Revise, ref sMsg, ref oDsMail, ref sSubject));
            Assert.Equal(CEnum.ReturnCodes.Error, Change(oPart, 5103, Enumerators.Part_Actions.Revise, ref sMsg, ref oDsMail, ref sSubject));
            Assert.Equal("You cannot Revise,Only Part which is Released  can be Revised. ", sMsg);
        }

        /// <summary>
        /// The notice checks of CPartMaster and cCommon on one notice: (result, DCN id, message)
        /// of each, the result as 1/-1.
        /// </summary>
        private string[] CheckNotice(int iPartId)
        {
            // Separate DCN id and message variables keep the two classes' outputs apart.
            int iRunId = 0, iDcnId = 0, iDcnId2 = 0;
            string sRefNo = "", sErr = "", sErr2 = "";
            // Both calls use object type 2 and pass null. Each result is formatted as "result
            // dcnId message", so a pass with no message reads "1 5104 " with a trailing space.
            int iPart = new CPartMaster().ValidateCN_Rel(iPartId, 2, ref iRunId, ref sRefNo, ref iDcnId, null, ref sErr);
            int iCommon = new cCommon(ref moTools).ValidateCN_Rel(iPartId, 2, ref iRunId, ref sRefNo, ref iDcnId2, null, ref sErr2);
            return new[] { iPart + " " + iDcnId + " " + sErr, iCommon + " " + iDcnId2 + " " + sErr2 };
        }

        [Fact]
        public void ChangeNoticeRulesAreTheSameInBothClasses()
        {
            // The part is at revision 1 and under revision, matching the notice's revision 1.
            Part(5104, Enumerators.Part_Status.WIP, 0, 0, 1, 1);
            Notice(5104, 5104, 1, (int)cCNFilters.CNRelType.WARN);
            // A request line with REQUEST_STATUS 0 counts as pending.
            Session.Sql("INSERT INTO DCN_REQUEST_DET (DCN_ID, REQUEST_ID, OBJECT_ID, OBJECT_TYPE, REQUEST_STATUS) VALUES (5104, 5104, 5104, 2, 0)");
            string sPending = "-1 5104 The change notice has pending requests. (CN Ref No : DCN-5104)";
            Assert.Equal(new[] { sPending, sPending }, CheckNotice(5104));

            // A request for the part exists: none is created automatically.
            CPartMaster oPart = new CPartMaster();
            int iRunId = 0, iDcnId = 0;
            string sErr = "";
            // This CPartMaster overload has no reference-number argument and also refuses here.
            // AutoCreateCNRequest then succeeds but adds nothing, because a request for the part
            // already exists.
            Assert.Equal(-1, oPart.ValidateCN_Rel(5104, 2, ref iRunId, ref iDcnId, null, ref sErr));
            DataSet oDs = null;
            Assert.Equal(CEnum.ReturnCodes.Success, oPart.AutoCreateCNRequest(5104, ref oDs, ref sErr));
            Assert.Equal(1, Int("SELECT COUNT(*) FROM DCN_REQUEST_DET WHERE DCN_ID = 5104"));

            // Status 2 on the request gives the not-accepted-or-cancelled refusal.
            Session.Sql("UPDATE DCN_REQUEST_DET SET REQUEST_STATUS = 2 WHERE DCN_ID = 5104");
            string sOpen = "-1 5104 There are objects in the change notice which are not accepted or cancelled; please complete their status. (CN Ref No : DCN-5104)";
            Assert.Equal(new[] { sOpen, sOpen }, CheckNotice(5104));

            // Accepted: the notice may be released with the part, and a request could be created.
            Session.Sql("UPDATE DCN_REQUEST_DET SET REQUEST_STATUS = 1 WHERE DCN_ID = 5104");
            Assert.Equal(new[] { "1 5104 ", "1 5104 " }, CheckNotice(5104));
            Session.Sql("DELETE FROM DCN_REQUEST_DET WHERE DCN_ID = 5104");
            Assert.Equal(1, oPart.ValidateCN_Rel(5104, 2, ref iRunId, ref iDcnId, null, ref sErr));
            Assert.Equal(5104, iDcnId);

            // Attaches a checklist with STATUS 1 to the notice; under the WARN setting both
            // classes refuse it.
            Session.Sql("INSERT INTO CHKL_TRN_HDR (CHKL_TRN_ID, STATUS) VALUES (5104, 1)", "UPDATE DCN_MST SET CHECKLIST_ID = 5104 WHERE DCN_ID = 5104");
            string sChecklist = "-1 5104 The checklist of the change notice is not approved. (CN Ref No : DCN-5104)";
            Assert.Equal(new[] { sChecklist, sChecklist }, CheckNotice(5104));
            // With CN_REL_TYPE 1 the refusal becomes the not-complete message. With 3, both checks
            // pass even though the checklist remains.
            Session.Sql("UPDATE CONFIG_CR SET CN_REL_TYPE = 1");
            string sBlocked = "-1 5104 The change notice is not complete; the object cannot be released. (CN Ref No : DCN-5104)";
            Assert.Equal(new[] { sBlocked, sBlocked }, CheckNotice(5104));
            Session.Sql("UPDATE CONFIG_CR SET CN_REL_TYPE = 3");
            Assert.Equal(new[] { "1 5104 ", "1 5104 " }, CheckNotice(5104));

            // cCommon releases the notice; a released notice no longer binds the part.
            Assert.Equal(1, new cCommon(ref moTools).ReleaseCN("DCN-5104", 5104, -1, ref sErr));
            Assert.Equal(2, Int("SELECT STATUS FROM DCN_MST WHERE DCN_ID = 5104 AND APPROVED_BY = N'TESTER'"));
            Assert.Equal(new[] { "1 0 ", "1 0 " }, CheckNotice(5104));
        }

        [Fact]
        public void RevisionHistoryAndItsChangesAreRead()
        {
            // Current row 5105 is revision 1, Bracket, genealogy 5201. The PART_MASTER_REV row is
            // revision 0, Plate, genealogy 5202, released. The change request and its notice are
            // tied to revision 1 through CR_OBJECTS.
            Part(5105, Enumerators.Part_Status.WIP, 0, 0, 1);
            Session.Sql("INSERT INTO PART_MASTER_REV (PART_ID, PART_NO, PART_DESC, GENO_KEY, REV_SERIES_ID, UOM_CODE, PART_TYPE_ID, INT_REV_NO, INT_REV_NO_INDEX, PART_STATUS, REVISED_ON) " +
                        "VALUES (5105, N'PRT-5105', N'Plate', 5202, 1, N'PS', 1, 0, 0, 2, GETDATE())",
                        "INSERT INTO CR_MST (CR_ID, CR_REF_NO) VALUES (5105, N'CR-5105')",
                        "INSERT INTO CR_OBJECTS (CR_ID, OBJECT_ID, OBJECT_TYPE, INT_REV_NO) VALUES (5105, 5105, 2, 1)",
                        "INSERT INTO DCN_MST (DCN_ID, CR_ID, DCN_REF_NO, STATUS) VALUES (5105, 5105, N'DCN-5105', 2)");
            CPartMaster oPart = new CPartMaster();
            DataSet oDs = null;
            string sErr = "";
            // Empty from/to strings give both revisions, labelled A and B. Only revision 1 (row 1)
            // carries the notice's reference number; revision 0 has no change request.
            Assert.True(oPart.GetPartRevDetails(5105, "", "", ref oDs, ref sErr) == CEnum.ReturnCodes.Success, sErr);
            DataTable oDt = oDs.Tables["RevDetails"];
            Assert.Equal(new[] { "A", "B" }, oDt.Select().Select(r => r["REVISION_NO"].ToString()));
            Assert.Equal("DCN-5105", oDt.Rows[1]["DCN_REF_NO"]);
            Assert.Equal(DBNull.Value, oDt.Rows[0]["CR_REF_NO"]);
            Assert.NotNull(oDs.Tables["RevDocDetails"]);

            // oDt was taken before this call and is read after it, so the CHANGES text is expected
            // in that same table object.
            Assert.True(oPart.GetChangesOnRevision(5105, ref oDs, ref sErr) == CEnum.ReturnCodes.Success, sErr);
            // Revision 1 is compared with revision 0: description Plate to Bracket, genealogy
            // Hinges to Brackets, numbered from 1.
            Assert.Equal("     1) Part  Description changed (Plate -->Bracket)      2) Genealogy changed (Hinges -->Brackets) ", oDt.Rows[1]["CHANGES"]);

            // Both rows were stamped with GETDATE, so a yesterday-to-tomorrow range keeps both and
            // a range of tomorrow alone keeps none.
            string sFrom = DateTime.Today.AddDays(-1).ToString("yyyy/MM/dd"), sTo = DateTime.Today.AddDays(1).ToString("yyyy/MM/dd");
            Assert.True(oPart.GetPartRevDetails(5105, sFrom, sTo, ref oDs, ref sErr) == CEnum.ReturnCodes.Success, sErr);
            Assert.Equal(2, oDs.Tables["RevDetails"].Rows.Count);
            Assert.True(oPart.GetPartRevDetails(5105, sTo, sTo, ref oDs, ref sErr) == CEnum.ReturnCodes.Success, sErr);
            Assert.Empty(oDs.Tables["RevDetails"].Rows);
        }

        [Fact]
        public void ChangeTextNamesGenealogyAndAddedVendors()
        {
            Part(5106, Enumerators.Part_Status.WIP, 0);
            CPartMaster oPart = new CPartMaster();
            DataSet oDsOld = null, oDsNew = null;
            string sErr = "";
            CEnum.ReturnCodes eRet = CEnum.ReturnCodes.Error;
            // Snapshot before the edit; the second read after changing genealogy and adding a
            // vendor gives the pair to compare.
            Assert.True(oPart.GetPartDetails(5106, ref oDsOld, ref sErr, ref eRet) == CEnum.ReturnCodes.Success, sErr);
            Session.Sql("UPDATE PART_MASTER SET GENO_KEY = 5202 WHERE PART_ID = 5106",
                        "INSERT INTO PART_SOURCE_VENDOR_DETAILS (PART_ID, PRIORITY, VENDOR_CODE) VALUES (5106, 1, N'PSV')");
            Assert.True(oPart.GetPartDetails(5106, ref oDsNew, ref sErr, ref eRet) == CEnum.ReturnCodes.Success, sErr);
            string sChanges = "";
            Assert.Equal(CEnum.ReturnCodes.Success, oPart.GetChangesofPart(oDsOld, oDsNew, ref sChanges));
            // The text names genealogy strings and the vendor name, not the keys 5201, 5202 or
            // PSV.
            Assert.Equal(" Genealogy changed (Brackets -->Hinges)  Vendor Added (Hinge works)", sChanges);
        }

        [Fact]
        public void PartDocumentsAreListedAndRenumbered()
        {
            Part(5107, Enumerators.Part_Status.WIP, 0);
            // Two documents: link type 0 is reported as Link and link type 1 as Refer in the LR
            // column.
            Session.Sql("INSERT INTO DOC_INFO (IDOC_ID, DOC_NO, SHEET_NO, DOC_STATUS) VALUES (5107, N'DRW-5107', N'1', 0), (5108, N'SPEC-5108', N'1', 0)",
                        "INSERT INTO PART_DOCUMENTS (PART_ID, IDOC_ID, LINK_TYPE) VALUES (5107, 5107, 0), (5107, 5108, 1)");
            CPartMaster oPart = new CPartMaster();
            DataSet oDs = null;
            string sMsg = "";
            Assert.True(oPart.GetPartDocDetails(5107, ref oDs, ref sMsg) == CEnum.ReturnCodes.Success, sMsg);
            // Sorted by DOC_NO so the comparison does not depend on the order the rows are
            // returned in.
            Assert.Equal(new[] { "DRW-5107 Link", "SPEC-5108 Refer" }, oDs.Tables[0].Select("", "DOC_NO").Select(r => r["DOC_NO"] + " " + r["LR"]));

            // Renumbering document 5107, sheet 1, succeeds. Giving document 5108 the same number
            // afterwards is refused as a duplicate.
            Assert.True(oPart.ReplaceDocNo(5107, "DRW-5107A", "1", "renumbered", ref sMsg, ref moTools) == CEnum.ReturnCodes.Success, sMsg);
            Assert.Equal("DRW-5107A", Session.Scalar("SELECT DOC_NO FROM DOC_INFO WHERE IDOC_ID = 5107"));
            Assert.Equal(CEnum.ReturnCodes.Error, oPart.ReplaceDocNo(5108, "DRW-5107A", "1", "", ref sMsg, ref moTools));
            Assert.Equal("This Document Number is already in use.", sMsg);
        }
    }
}
