/*
 * Exercises CBom's BOM workflow against seeded rows in the test database. The areas covered are
 * status changes, redline and accessory lines, substitutes and vendors, circuit references, plant
 * extension and order status. Each test first puts the rows it needs into a known state with
 * Session.Sql, then calls moBom. It then checks the return code or the message left in msErr, and
 * reads the resulting table contents back with SQL. The Validate and Change helpers reload the
 * header and detail datasets before every call, so a change made in one step is visible to the
 * next. Steps inside a test run in a fixed order because each expected status depends on the step
 * before it.
 */
using System;
using System.Data;
using System.Linq;
using WBizLogics;
using WMsg;
using Xunit;
using Actions = Shared.Enumerators.BOM_Actions;

namespace WBizLogics.Tests
{
    /// <summary>BOMs (CBom): status changes, redlining, accessories, substitutes and vendors, circuit references, plants, order status.</summary>
    public partial class BomTests
    {
        /// <summary>
        /// Loads the BOM's detail dataset, then runs the standard-category header check for the
        /// given action as if the BOM were at status viStatus. Per-line reasons land in roReasons
        /// and the message lands in msErr. If the detail load fails, the test stops before
        /// ValidateHdr runs.
        /// </summary>
        private CEnum.ReturnCodes Validate(int viBom, int viStatus, Actions veAction, ref DataTable roReasons)
        {
            DataSet oDtl = null;
            Succeeds(moBom.GetBOMDetails(viBom, ref oDtl, true, ref msErr));
            return moBom.ValidateHdr(CEnum.BOMCategory.Standard, viBom, viStatus, veAction, oDtl, ref roReasons, ref msErr);
        }

        /// <summary>
        /// Performs a status change the way the application does. It reads the header by a
        /// BH.BOM_ID filter, reads the details, then calls ChangeStatus. ChangeStatus fills roUsers
        /// with the users to notify and rsSubject with the mail subject. The mail body goes into a
        /// local that no test checks. The integer result is returned as is, and the tests expect 1
        /// on success.
        /// </summary>
        private int Change(int viBom, Actions veAction, string vsComment, ref DataSet roUsers, ref string rsSubject)
        {
            DataSet oHdr = null, oDtl = null;
            string sBody = "";
            Succeeds(moBom.GetBOMHdrDetails("BH.BOM_ID = " + viBom, "", ref oHdr, ref msErr));
            Succeeds(moBom.GetBOMDetails(viBom, ref oDtl, true, ref msErr));
            return moBom.ChangeStatus(CEnum.BOMCategory.Standard, viBom, veAction, vsComment, oHdr, oDtl, ref roUsers, ref rsSubject, ref sBody, ref msErr);
        }

        [Fact]
        public void BomIsCompletedReleasedAndRevised()
        {
            // Resets the row linking BOM 7201 (object type 8) to WBS task 7501 at zero progress,
            // so the release later in this test can be seen to raise it.
            Session.Sql("DELETE FROM WBS_OBJECTS WHERE OBJECT_TYPE = 8 AND OBJECT_ID = 7201",
                "INSERT INTO WBS_OBJECTS (TASK_ID, OBJECT_ID, OBJECT_TYPE, PERCENTAGE_PROGRESS) VALUES (7501, 7201, 8, 0)");
            DataTable oReasons = null;
            DataSet oUsers = null;
            string sSubject = "";
            // Completing is allowed from status 0. The change then sets status 1 and records the
            // approving user and the comment.
            Succeeds(Validate(7201, 0, Actions.Complete, ref oReasons));
            Assert.Equal(1, Change(7201, Actions.Complete, "Checked", ref oUsers, ref sSubject));
            // The success message is compared exactly, including its doubled and trailing spaces.
            Assert.Equal("BOM  Completed  Successfully.   ", msErr);
            Assert.Equal("1 BT_USER Checked", Cells("SELECT BOM_STATUS, APPROVED_BY, COMMENT_ON_COMPLETE FROM BOM_HDR WHERE BOM_ID = 7201"));
            Assert.Equal(" BOM Completed", sSubject);
            // The notified users are checked by their ACTION values, and the first message names
            // the assembly part and its BOM usage.
            Assert.Equal("Created,Edited", Column(oUsers.Tables[0], "ACTION"));
            Assert.Contains("BT-ASSY  with  BOM Usage BT-PROD  has been  completed.", oUsers.Tables[0].Rows[0]["MESSAGE"].ToString());

            // Release is validated from status 1. Afterwards the header holds status 2 and the
            // releasing user, and IS_UNDER_REV is cleared.
            Succeeds(Validate(7201, 1, Actions.Release, ref oReasons));
            Assert.Equal(1, Change(7201, Actions.Release, "Go", ref oUsers, ref sSubject));
            Assert.Equal("2 BT_USER Go 0", Cells("SELECT BOM_STATUS, RELEASED_BY, COMMENT_ON_RELEASE, IS_UNDER_REV FROM BOM_HDR WHERE BOM_ID = 7201"));
            // Releasing the BOM sets the linked WBS task row to 100 percent.
            Assert.Equal("100.0000", Column("SELECT PERCENTAGE_PROGRESS FROM WBS_OBJECTS WHERE TASK_ID = 7501"));
            Assert.Equal("BOM (BT-ASSY) Released", sSubject);
            Assert.Equal("Completed,Created,Edited", Column(oUsers.Tables[0], "ACTION"));

            // Revise is called without a prior validation. It returns the BOM to status 0, raises
            // INT_REV_NO to 1 and sets IS_UNDER_REV.
            Assert.Equal(1, Change(7201, Actions.revise, "Longer arm", ref oUsers, ref sSubject));
            Assert.Equal("0 1 1 Longer arm", Cells("SELECT BOM_STATUS, INT_REV_NO, IS_UNDER_REV, COMMENT_ON_REVISE FROM BOM_HDR WHERE BOM_ID = 7201"));
            Assert.Equal("BOM (BT-ASSY) Revised", sSubject);
            // oReasons is still null after both successful validations, so a passing check leaves
            // the reasons table unset.
            Assert.Null(oReasons);
        }
        [Fact]
        public void WholeStructureIsCompletedAndRevoked()
        {
            // BOM 7202 goes back to status 0 and part 7004 becomes assembly-driven, so the
            // combined action has both a BOM to complete and a part to release.
            Session.Sql("UPDATE BOM_HDR SET BOM_STATUS = 0 WHERE BOM_ID = 7202", "UPDATE PART_MASTER SET IS_ASSEMBLY_DRIVEN = 1 WHERE PART_ID = 7004");
            DataSet oUsers = null;
            string sSubject = "";
            // Every BOM of the structure still in work is completed, and assembly-driven parts in it are released.
            Assert.Equal(1, Change(7201, Actions.CompleteAndRelease, "All", ref oUsers, ref sSubject));
            Assert.Equal("1,1", Column("SELECT BOM_STATUS FROM BOM_HDR WHERE BOM_ID IN (7201, 7202)"));
            // Part 7004 ends at part status 2, with the releasing user recorded.
            Assert.Equal("2 BT_USER", Cells("SELECT PART_STATUS, RELEASED_BY FROM PART_MASTER WHERE PART_ID = 7004"));
            Assert.Equal(" BOM Completed", sSubject);
            // Revoking from status 1 returns the BOM to 0 and records the user and the comment.
            Assert.Equal(1, Change(7201, Actions.Revoke, "Not yet", ref oUsers, ref sSubject));
            Assert.Equal("0 BT_USER Not yet", Cells("SELECT BOM_STATUS, REVOKED_BY, COMMENT_ON_REVOKE FROM BOM_HDR WHERE BOM_ID = 7201"));
            Assert.Equal("BOM  Revoke  Successfully.   ", msErr);
        }

        [Fact]
        public void StatusChangesTheRulesForbidAreRefused()
        {
            DataTable oReasons = null;
            // Release straight from status 0 is refused with message M_5419.
            Assert.Equal(CEnum.ReturnCodes.Error, Validate(7201, 0, Actions.Release, ref oReasons));
            Assert.Equal(MsgManager.GetMessage("M_5419"), msErr);
            // BOM 7202 starts this test at status 2, and releasing it again gives M_5414.
            Assert.Equal(CEnum.ReturnCodes.Error, Validate(7202, 2, Actions.Release, ref oReasons));
            Assert.Equal(MsgManager.GetMessage("M_5414"), msErr);
            // With child BOM 7202 back at status 0, releasing the parent fails. The reason row
            // names the child's part number.
            Session.Sql("UPDATE BOM_HDR SET BOM_STATUS = 0 WHERE BOM_ID = 7202");
            Assert.Equal(CEnum.ReturnCodes.Error, Validate(7201, 1, Actions.Release, ref oReasons));
            Assert.Equal("BT-SUB Child BOM not yet released.", oReasons.Rows[0]["PART_NO"] + " " + oReasons.Rows[0]["DESCRIPTION"]);
            // Cleared so that the row read at index 0 next comes from the following call alone.
            oReasons = null;
            // Completed_Released reports its reason by BOM_ID rather than by part number.
            Assert.Equal(CEnum.ReturnCodes.Error, Validate(7201, 1, Actions.Completed_Released, ref oReasons));
            Assert.Equal("7202 Child BOM not yet completed.", oReasons.Rows[0]["BOM_ID"] + " " + oReasons.Rows[0]["DESCRIPTION"]);
            Session.Sql("UPDATE BOM_HDR SET BOM_STATUS = 1 WHERE BOM_ID = 7202");
            // Once child 7202 is at status 1, the same check passes.
            Succeeds(Validate(7201, 1, Actions.Completed_Released, ref oReasons));

            // Configure fails at status 0 (M_6588) and passes at 1. ReConfigure fails at 1
            // (M_5420) and passes at 2.
            Assert.Equal(CEnum.ReturnCodes.Error, Validate(7201, 0, Actions.Configure, ref oReasons));
            Assert.Equal(MsgManager.GetMessage("M_6588"), msErr);
            Succeeds(Validate(7201, 1, Actions.Configure, ref oReasons));
            Assert.Equal(CEnum.ReturnCodes.Error, Validate(7201, 1, Actions.ReConfigure, ref oReasons));
            Assert.Equal(MsgManager.GetMessage("M_5420"), msErr);
            Succeeds(Validate(7201, 2, Actions.ReConfigure, ref oReasons));

            // An unreleased parent part blocks completing; with released child parts required, an obsolete child
            // part passes only when one of its substitutes is released.
            Session.Sql("UPDATE PART_MASTER SET PART_STATUS = 0 WHERE PART_ID = 7001");
            // Completing while parent part 7001 is at part status 0 gives M_6621.
            Assert.Equal(CEnum.ReturnCodes.Error, Validate(7201, 0, Actions.Complete, ref oReasons));
            Assert.Equal(MsgManager.GetMessage("M_6621"), msErr);
            // Parts 7001 and 7004 go to status 2 and child 7003 to status 3. The configuration
            // flag that requires released child parts is switched on, and the substitutes of item
            // 7302 are removed.
            Session.Sql("UPDATE PART_MASTER SET PART_STATUS = 2 WHERE PART_ID IN (7001, 7004)", "UPDATE PART_MASTER SET PART_STATUS = 3 WHERE PART_ID = 7003",
                "UPDATE CONFIG_BOM SET COMP_BOM_CHILD_PART_REL = 1", "DELETE FROM SUBSTITUTE_PARTS WHERE ITEM_ID = 7302");
            // The update to CONFIG_BOM has no WHERE clause. The finally block therefore switches
            // the flag off even when an assertion fails, so it does not stay set for later tests
            // on this database.
            try
            {
                oReasons = null;
                Assert.Equal(CEnum.ReturnCodes.Error, Validate(7201, 1, Actions.Validate, ref oReasons));
                Assert.Equal("BT-LEAF1 Child Part or any of it's substitute not yet released.", oReasons.Rows[0]["PART_NO"] + " " + oReasons.Rows[0]["DESCRIPTION"]);
                // Adding part 7005 as a substitute for item 7302 lets the same validation pass.
                Session.Sql("INSERT INTO SUBSTITUTE_PARTS (ITEM_ID, SUB_PART_ID) VALUES (7302, 7005)");
                Succeeds(Validate(7201, 1, Actions.Validate, ref oReasons));
            }
            finally
            {
                Session.Sql("UPDATE CONFIG_BOM SET COMP_BOM_CHILD_PART_REL = 0");
            }
        }

        [Fact]
        public void RejectedBomGoesBackToWorkInProgress()
        {
            // Puts 7201 at status 1 with an approver and a completion comment. The rejection mail
            // quotes that comment as its reason.
            Session.Sql("UPDATE BOM_HDR SET BOM_STATUS = 1, APPROVED_BY = N'BT_USER', COMMENT_ON_COMPLETE = N'Wrong arm' WHERE BOM_ID = 7201");
            DataSet oUsers = null;
            string sSubject = "";
            // Rejects with an empty comment. Afterwards the BOM is back at status 0 and
            // REJECTED_BY is set.
            Assert.Equal(1, Change(7201, Actions.reject, "", ref oUsers, ref sSubject));
            // The query returns no row unless REJECTED_ON was filled, so this also checks the
            // timestamp.
            Assert.Equal("0 BT_USER", Cells("SELECT BOM_STATUS, REJECTED_BY FROM BOM_HDR WHERE BOM_ID = 7201 AND REJECTED_ON IS NOT NULL"));
            Assert.Equal("BOM (BT-ASSY) Rejected", sSubject);
            Assert.Equal("Completed,Created,Edited", Column(oUsers.Tables[0], "ACTION"));
            Assert.Contains("Reason: Wrong arm", oUsers.Tables[0].Rows[0]["MESSAGE"].ToString());
        }
        /// <summary>A new line of change request 7601 in the redline shape (the BOM line list with CR, request and mode).</summary>
        private DataSet NewRedline(int viPart, int viItemNo)
        {
            // Starts from the ordinary line dataset and appends the three redline columns. Each is
            // added as a string column that holds its integer value.
            DataSet oLine = NewLine(7201, viPart, viItemNo);
            foreach (var oCell in new (string, int)[] { ("CR_ID", 7601), ("REQUEST_ID", 7602), ("ITEM_MODE", (int)CRedlineBOMDtl.ModeOfCall.Add) })
            {
                oLine.Tables[0].Columns.Add(oCell.Item1);
                oLine.Tables[0].Rows[0][oCell.Item1] = oCell.Item2;
            }
            return oLine;
        }

        [Fact]
        public void RedlineLinesAreSavedAndClashesRefused()
        {
            // Removes earlier redline rows of change request 7601, so item numbers 30, 40 and 60
            // start free.
            Session.Sql("DELETE FROM REDLINE_BOM_DTL WHERE CR_ID = 7601");
            DataSet oLine = NewRedline(7004, 30);
            int iRedline = 0;
            // The new BOM_REDLINE_ID comes back in iRedline. The stored row keeps the CR and
            // request, the Add mode stored as 0, ITEM_ID 0, and item number 30.
            Succeeds(moBom.CreateRedLine_BOMDtl(ref iRedline, ref oLine, ref msErr));
            Assert.Equal("7601 7602 0 0 7201 7004 30", Cells("SELECT CR_ID, REQUEST_ID, ITEM_MODE, ITEM_ID, BOM_ID, CHILD_PART_ID, ITEM_NO FROM REDLINE_BOM_DTL WHERE BOM_REDLINE_ID = " + iRedline));

            string sErr = "";
            // Each clash kind gives -1 with its own message. The first call repeats item, sub item
            // and indicator. The second repeats item 30 with sub item 1 and indicator 1. The third
            // uses item 20 with sub item 0, a combination the message reports as existing.
            Assert.Equal(-1, moBom.ValidateRedLineForAdd(7201, 7601, 30, "0", 0, -1, ref sErr));
            Assert.Equal("Item Number,sub item number and item indicator combination exists.", sErr);
            Assert.Equal(-1, moBom.ValidateRedLineForAdd(7201, 7601, 30, "1", 1, -1, ref sErr));
            Assert.Equal("Item number already exists.", sErr);
            Assert.Equal(-1, moBom.ValidateRedLineForAdd(7201, 7601, 20, "0", 0, -1, ref sErr));
            Assert.Equal("Item number and sub item number combination exists.", sErr);
            DataSet oCircuits = null;
            bool bValid = false;
            oLine = NewRedline(7004, 20);
            // The fuller RedlineValidateDtl reports the same item 20 clash through msErr and
            // returns Error.
            Assert.Equal(CEnum.ReturnCodes.Error, moBom.RedlineValidateDtl(false, 7001, CEnum.Action.Add, CEnum.BOMCategory.Standard, PartDetails(), 0, CEnum.BOM_Status.WORK_IN_PROGRESS, ref oLine, ref oCircuits, ref bValid, 7601, ref msErr));
            Assert.Equal("Item number and sub item number combination exists.", msErr);

            // A fractional quantity keeps its value under a culture that writes a decimal comma.
            oLine = NewRedline(7004, 60);
            oLine.Tables[0].Rows[0]["BASE_QTY"] = 2.5;
            // Session.InGerman runs the save under a culture with a decimal comma. The quantity
            // 2.5 must still read back as 2.5000.
            Succeeds(Session.InGerman(() => moBom.CreateRedLine_BOMDtl(ref iRedline, ref oLine, ref msErr)));
            Assert.Equal("2.5000", Column("SELECT BASE_QTY FROM REDLINE_BOM_DTL WHERE BOM_REDLINE_ID = " + iRedline));
        }

        [Fact]
        public void RedlineLineWithAFreeNumberIsAccepted()
        {
            // Item 40 is used by neither BOM 7201 nor request 7601. The quick check returns 1, and
            // the full line check succeeds and sets bValid.
            DataSet oLine = NewRedline(7004, 40), oCircuits = null;
            bool bValid = false;
            string sErr = "";
            Assert.Equal(1, moBom.ValidateRedLineForAdd(7201, 7601, 40, "0", 0, -1, ref sErr));
            Succeeds(moBom.RedlineValidateDtl(false, 7001, CEnum.Action.Add, CEnum.BOMCategory.Standard, PartDetails(), 0, CEnum.BOM_Status.WORK_IN_PROGRESS, ref oLine, ref oCircuits, ref bValid, 7601, ref msErr));
            Assert.True(bValid);
        }
        [Fact]
        public void AccessoriesAreAddedToBomItems()
        {
            // Gives part 7003 part 7006 with ACC_SUB_TOOL 0 and part 7005 with ACC_SUB_TOOL 1.
            Session.Sql("DELETE FROM PART_ACC_SUB_TOOLS WHERE PART_ID = 7003",
                "INSERT INTO PART_ACC_SUB_TOOLS (PART_ID, ACC_SUB_TOOL, ACC_SUB_TOOL_PART_ID) VALUES (7003, 0, 7006), (7003, 1, 7005)");
            DataSet oDs = null;
            Succeeds(moBom.GetAccessoriesForPart(7003, ref oDs, ref msErr));
            // The first accessory row comes back with IS_SELECTED 0 and its base unit code.
            Assert.Equal("BT-ACC 0 BT-EA", oDs.Tables[0].Rows[0]["PART_NO"] + " " + oDs.Tables[0].Rows[0]["IS_SELECTED"] + " " + oDs.Tables[0].Rows[0]["BASE_UOM_CODE"]);
            // Part 7004 has no such rows, so the call returns Empty rather than Success.
            Assert.Equal(CEnum.ReturnCodes.Empty, moBom.GetAccessoriesForPart(7004, ref oDs, ref msErr));
            Succeeds(moBom.GetExistingSubstitutePart(7003, "", ref oDs, ref msErr));
            Assert.Equal("7006", Column(oDs.Tables[0], "SUB_PART_ID"));
            // An extra filter that matches nothing still returns Success, with an empty table.
            Succeeds(moBom.GetExistingSubstitutePart(7003, "PM.PART_NO = N'BT-NONE'", ref oDs, ref msErr));
            Assert.Equal(0, oDs.Tables[0].Rows.Count);

            // An accessory line in the shape the validator reads: a new item (ITEM_ID 0) at item
            // number 21 for two of part 7006, with an empty ITEM_QTY.
            DataSet oItem = Row(("ITEM_ID", 0), ("BOM_ID", 7201), ("CHILD_PART_ID", 7006), ("ITEM_NO", 21), ("SUB_ITEM_NO", "0"), ("ITEM_CAT_ID", 0),
                ("ITEM_INDICATOR", 0), ("BASE_UOM_CODE", "BT-EA"), ("BASE_QTY", 2), ("ITEM_QTY", ""), ("IS_NON_MOUNTED", 0), ("QTY_AS_REQD", 0));
            bool bValid = false;
            // Validated as an Add on an Inwork BOM, the line passes and bValid is set.
            Succeeds(moBom.ValidateAccessoriesDtl(7001, CEnum.Action.Add, CEnum.BOMCategory.Standard, 0, CEnum.BOM_Status.Inwork, ref oItem, ref bValid, ref msErr));
            Assert.True(bValid);
            int iItem = 0;
            // The new item id comes back in iItem. The stored line has BASE_QTY 2.0000, is not
            // deleted, and takes the session's Plant.
            Succeeds(moBom.AddAccessoriesToBOMItem(ref iItem, ref oItem, ref msErr));
            Assert.Equal("7006 21 2.0000 0 " + Plant, Cells("SELECT CHILD_PART_ID, ITEM_NO, BASE_QTY, IS_DELETED, PLANT_ID FROM BOM_DTL WHERE BOM_ID = 7201 AND ITEM_ID = " + iItem));
            // Validating the same line again now clashes with the stored item 21.
            Assert.Equal(CEnum.ReturnCodes.Error, moBom.ValidateAccessoriesDtl(7001, CEnum.Action.Add, CEnum.BOMCategory.Standard, 0, CEnum.BOM_Status.Inwork, ref oItem, ref bValid, ref msErr));
            Assert.Equal("Item number already exists.", msErr);
            // Edit is refused for a Completed BOM, whatever the line holds.
            Assert.Equal(CEnum.ReturnCodes.Error, moBom.ValidateAccessoriesDtl(7001, CEnum.Action.Edit, CEnum.BOMCategory.Standard, 0, CEnum.BOM_Status.Completed, ref oItem, ref bValid, ref msErr));
            Assert.Equal("Only BOM in Work In Progress can be Edited.   ", msErr);
        }

        [Fact]
        public void SubstitutesAndVendorsAreSaved()
        {
            // Clears the substitutes, the deleted-substitute log and the vendors of item 7302.
            // Sets BOM 7201's internal revision to 4 so the log row can be checked against it.
            Session.Sql("DELETE FROM SUBSTITUTE_PARTS WHERE ITEM_ID = 7302", "DELETE FROM SUBSTITUTE_PARTS_DEL WHERE ITEM_ID = 7302",
                "DELETE FROM BOM_SOURCE_VENDOR_DETAILS WHERE ITEM_ID = 7302", "UPDATE BOM_HDR SET INT_REV_NO = 4 WHERE BOM_ID = 7201");
            DataSet oSubs = Row(("SUB_PART_ID", 7005), ("REMARKS", "Same thread"));
            // Saves substitute 7005 with its remark, then reads it back with the part number.
            Succeeds(moBom.SaveSubstituteParts(7302, oSubs, 7201, ref msErr));
            DataSet oDs = null;
            Succeeds(moBom.GetSubstituteParts(7302, ref oDs, ref msErr));
            Assert.Equal("BT-SUBST Same thread", oDs.Tables[0].Rows[0]["PART_NO"] + " " + oDs.Tables[0].Rows[0]["REMARKS"]);
            // A save that fails (a remark longer than its column) says so and keeps the substitutes.
            DataSet oLong = Row(("SUB_PART_ID", 7005), ("REMARKS", new string('x', 1001)));
            // A 1001-character remark makes the save return Error.
            Assert.Equal(CEnum.ReturnCodes.Error, moBom.SaveSubstituteParts(7302, oLong, 7201, ref msErr));
            Assert.Equal("7005", Column("SELECT SUB_PART_ID FROM SUBSTITUTE_PARTS WHERE ITEM_ID = 7302"));
            // Substitutes taken away are logged with the BOM's revision, also when none are left.
            oSubs.Tables[0].Rows.Clear();
            Succeeds(moBom.SaveSubstituteParts(7302, oSubs, 7201, ref msErr));
            Assert.Equal("", Column("SELECT SUB_PART_ID FROM SUBSTITUTE_PARTS WHERE ITEM_ID = 7302"));
            // The removed substitute is logged with revision 4 and its original remark.
            Assert.Equal("7005 4 Same thread", Cells("SELECT SUB_PART_ID, REVISION_NO, REMARKS FROM SUBSTITUTE_PARTS_DEL WHERE ITEM_ID = 7302"));

            // Vendor rows are priority, code and remarks, and the second row is added by position
            // in that column order.
            DataSet oVendors = Row(("PRIORITY", 1), ("VENDOR_CODE", "BT-V1"), ("VENDOR_REMARKS", "Main"));
            oVendors.Tables[0].Rows.Add(2, "BT-V2", "Spare");
            Succeeds(moBom.AssignVendorsToSource(7302, oVendors, ref msErr));
            Assert.Equal("BT-V1,BT-V2", Column("SELECT VENDOR_CODE FROM BOM_SOURCE_VENDOR_DETAILS WHERE ITEM_ID = 7302"));
            oVendors.Tables[0].Rows.RemoveAt(0);
            // Saving the list without its first row leaves only BT-V2, so the save replaces the
            // item's vendors rather than adding to them.
            Succeeds(moBom.AssignVendorsToSource(7302, oVendors, ref msErr));
            Assert.Equal("2 BT-V2 Spare", Cells("SELECT PRIORITY, VENDOR_CODE, VENDOR_REMARKS FROM BOM_SOURCE_VENDOR_DETAILS WHERE ITEM_ID = 7302"));
        }
        [Fact]
        public void CircuitReferencesAreExpandedAndSaved()
        {
            // Item 7301 of BOM 7201 already holds reference C1, which makes C1 a used reference
            // later in this test.
            Session.Sql("DELETE FROM BOM_CIRCUIT_REF WHERE BOM_ID = 7201", "INSERT INTO BOM_CIRCUIT_REF VALUES (7201, N'C1', 7301)");
            DataSet oRefs = null;
            // The text R1-R3, C5 expands to one row per reference: C5, R1, R2 and R3.
            Succeeds(moBom.CreateCircuitRefList(7201, 7302, "R1-R3, C5", ref oRefs, ref msErr));
            Assert.Equal("C5,R1,R2,R3", Column(oRefs.Tables[0], "CIRCUIT_REF"));
            Succeeds(moBom.SaveCircuitReference(7302, oRefs, ref msErr));
            Assert.Equal("C5,R1,R2,R3", Column("SELECT CIRCUIT_REF FROM BOM_CIRCUIT_REF WHERE ITEM_ID = 7302"));
            DataSet oDs = null;
            // Fetching by the BOM id, passed as a string, returns the references of every item of
            // 7201, including C1 from item 7301.
            Succeeds(moBom.GetCircuitReference("7201", ref oDs, ref msErr));
            Assert.Equal("C1,C5,R1,R2,R3", Column(oDs.Tables[0], "CIRCUIT_REF"));

            // A line's quantity must match its references; used, reversed or malformed references are refused.
            DataSet oLine = NewLine(7201, 7004, 30, 3);
            // D1-D2 names two references while the line's quantity is 3, so validation reports a
            // mismatch.
            oLine.Tables[0].Rows[0]["CIRCUIT_REF"] = "D1-D2";
            bool bValid = false;
            Assert.Equal(CEnum.ReturnCodes.Error, moBom.ValidateDtl(false, 7001, CEnum.Action.Add, CEnum.BOMCategory.Standard, PartDetails(), 0, CEnum.BOM_Status.WORK_IN_PROGRESS, ref oLine, ref oRefs, ref bValid, ref msErr));
            Assert.Equal("Mismatch between quantity specified and circuit reference.", msErr);
            // Each case pairs bad text with the expected message key. The inputs are the used C1,
            // a reversed range, a range without an end number, a range with a letter after its
            // number, and a 17-character reference.
            foreach (var oCase in new[] { ("C1", "M_6938"), ("R4-R2", "M_6720"), ("R1-R", "M_6720"), ("R1-5X", "M_6720"), ("RESISTOR123456789", "M_6585") })
            {
                Assert.Equal(CEnum.ReturnCodes.Error, moBom.CreateCircuitRefList(7201, 7302, oCase.Item1, ref oRefs, ref msErr));
                Assert.Equal(MsgManager.GetMessage(oCase.Item2), msErr);
            }
        }

        [Fact]
        public void BomIsExtendedToPlantsAndRemoved()
        {
            DataSet oDs = null;
            // Table 0 lists the plants the BOM is already in, at first only Plant. Table 1 lists
            // plants to choose from and carries a SELECTED column.
            Assert.Equal(1, moBom.GetBOMPlantDetails(7201, ref oDs, ref msErr));
            Assert.Equal(Plant + " BT plant one BT-ASSY", oDs.Tables[0].Rows[0]["PLANT_ID"] + " " + oDs.Tables[0].Rows[0]["PLANT_DESC"] + " " + oDs.Tables[0].Rows[0]["PART_NO"]);
            DataRow oOther = oDs.Tables[1].Select("PLANT_ID = 7102")[0];
            Assert.Equal(Plant.ToString(), Column(oDs.Tables[0], "PLANT_ID"));
            // With nothing selected, extending returns 0 and asks for a plant.
            Assert.Equal(0, moBom.ExtendAssignBOMToPlants(7201, ref oDs, 1, ref msErr));
            Assert.Equal(" Select Any Plant.   ", msErr);
            // Plant 7102 is marked selected in the same dataset, which is passed back in. The BOM
            // is recorded there with a PLANT_OBJECTS row of OPERATION_TYPE 0.
            oOther["SELECTED"] = 1;
            Assert.Equal(1, moBom.ExtendAssignBOMToPlants(7201, ref oDs, 1, ref msErr));
            Assert.Equal(" BOM Extended Successfully.   ", msErr);
            Assert.Equal("0", Column("SELECT OPERATION_TYPE FROM PLANT_OBJECTS WHERE OBJECT_TYPE = 8 AND OBJECT_ID = 7201 AND PLANT_ID = 7102"));
            Assert.Equal(1, moBom.GetBOMPlantDetails(7201, ref oDs, ref msErr));
            Assert.Equal("7101,7102", Column(oDs.Tables[0], "PLANT_ID"));

            // The plant the BOM was created in cannot be removed and the call returns 0. Removing
            // 7102 returns 1 and leaves only Plant in BOM_PLANT.
            Assert.Equal(0, moBom.DeleteBOMFromPlant(7201, Plant, ref msErr));
            Assert.Equal(" Cannot Remove. Its the same plant where it created.", msErr);
            Assert.Equal(1, moBom.DeleteBOMFromPlant(7201, 7102, ref msErr));
            Assert.Equal(Plant.ToString(), Column("SELECT PLANT_ID FROM BOM_PLANT WHERE BOM_ID = 7201"));
        }

        [Fact]
        public void ProjectOrderFollowsItsLineItems()
        {
            // Order 7401 starts at status 0 and revision 0, with BOM 7201 and part 7003 as line
            // items. BOM 7201 is attached to it at status 1.
            Session.Sql("DELETE FROM ORDER_MASTER WHERE ORDER_ID = 7401", "DELETE FROM ORDER_LINE_ITEMS WHERE ORDER_ID = 7401",
                "DELETE FROM ORDER_AMMENDMENT WHERE ORDER_ID = 7401",
                "INSERT INTO ORDER_MASTER (ORDER_ID, ORDER_NO, STATUS, INT_REV_NO, REV_SERIES_ID) VALUES (7401, N'BT-P1', 0, 0, 1)",
                "INSERT INTO ORDER_LINE_ITEMS (ORDER_ID, OBJECT_ID, OBJECT_TYPE) VALUES (7401, 7201, 8), (7401, 7003, 2)",
                "UPDATE BOM_HDR SET ORDER_ID = 7401, BOM_STATUS = 1 WHERE BOM_ID = 7201");
            // Approved only once every BOM and part of the order is released.
            moBom.UpdateOrderStatus(7201, (int)CEnum.BOM_Status.Approved);
            // With BOM 7201 only at status 1, the order stays at 0.
            Assert.Equal("0", Column("SELECT STATUS FROM ORDER_MASTER WHERE ORDER_ID = 7401"));
            Session.Sql("UPDATE BOM_HDR SET BOM_STATUS = 2 WHERE BOM_ID = 7201");
            // Once the BOM is at status 2, the same call moves the order to status 3.
            moBom.UpdateOrderStatus(7201, (int)CEnum.BOM_Status.Approved);
            Assert.Equal("3", Column("SELECT STATUS FROM ORDER_MASTER WHERE ORDER_ID = 7401"));
            // A rejected line item reopens the approved order under a new revision and records the amendment.
            moBom.UpdateOrderStatus(7003, (int)CEnum.BOM_Status.Rejected);
            // The order returns to status 0 with INT_REV_NO raised to 1.
            Assert.Equal("0 1", Cells("SELECT STATUS, INT_REV_NO FROM ORDER_MASTER WHERE ORDER_ID = 7401"));
            // The amendment row records revision 1, the fixed reason text, series 1, the previous
            // revision 0 and the user.
            Assert.Equal("A LINE ITEM REVISED 1 0 BT_USER", Cells("SELECT ORDER_REV_NO, AMMENDMENT_REASON, REV_SERIES_ID, INT_REV_NO, REVISED_BY FROM ORDER_AMMENDMENT WHERE ORDER_ID = 7401"));
        }
    }
}
