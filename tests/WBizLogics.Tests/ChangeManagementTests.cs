/*
 * Drives CChangeManagement through change-request checks, completion and release, revision,
 * approval and standard-to-material import against seeded database rows. Each test seeds parts,
 * BOM headers and lines through BomSeed and adds change request and redline rows through the
 * private helpers. It then calls one or more CChangeManagement methods and reads the tables back
 * with Session queries. The CONFIG_CR and CONFIG_PART flags are switched on only inside
 * WithConfig, which writes them back to off afterwards, so calls made outside it run with those
 * flags off. Each test seeds its own id range, for example 9401 to 9423 or 9501 to 9539.
 */
using System;
using System.Data;
using WBizLogics;
using Xunit;

namespace WBizLogics.Tests
{
    /// <summary>Checking and applying change requests, revising BOMs, material BOMs from standard BOMs (CChangeManagement).</summary>
    public class ChangeManagementTests
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so each test gets the tools from its
        /// own Session.Start call; the field is passed by ref to every CChangeManagement
        /// constructor.
        /// </summary>
        private Shared.Tools moTools = Session.Start();

        /// <summary>Runs a test body with CONFIG_CR / CONFIG_PART flags set, and puts them back afterwards.</summary>
        private static void WithConfig(string sConfigCr, string sConfigPart, Action oBody)
        {
            // Each argument is appended to an UPDATE with no WHERE clause, so it sets every row of
            // its table; for example "IS_CR_REQ_PART = 1" becomes UPDATE CONFIG_CR SET
            // IS_CR_REQ_PART = 1.
            Session.Sql("UPDATE CONFIG_CR SET " + sConfigCr, "UPDATE CONFIG_PART SET " + sConfigPart);
            try { oBody(); }
            finally
            {
                // The reset names all four flags that any test here sets, not just the ones passed
                // in, and writes each as off. It runs even when an assertion inside oBody throws,
                // so a failing test does not leave redlining or part revision switched on for the
                // next one.
                Session.Sql("UPDATE CONFIG_CR SET IS_BOM_REDLINE_ENABLED = 0, IS_CR_REQ_PART = 0",
                            "UPDATE CONFIG_PART SET REV_PART_ON_BOM_REV = '0', INCREASE_PART_REV_NO_ON_BOM_REV = 0");
            }
        }

        /// <summary>A change request on BOM iBomId with one request (in process) that redlines it.</summary>
        private static void ChangeRequest(int iCrId, int iRequestId, int iBomId)
        {
            // Three rows: the CR header with reference CR- plus the id (9420 gives CR-9420), the
            // BOM as a CR object with object type 8, and one request on that BOM with status 1 and
            // IS_GENERATED 0. Redline rows join this request through the same CR and request ids.
            Session.Sql("INSERT INTO CR_MST (CR_ID, CR_REF_NO) VALUES (" + iCrId + ", N'CR-" + iCrId + "')",
                "INSERT INTO CR_OBJECTS (CR_ID, OBJECT_ID, OBJECT_TYPE) VALUES (" + iCrId + ", " + iBomId + ", 8)",
                "INSERT INTO CR_REQUESTS (CR_ID, REQUEST_ID, OBJECT_ID, OBJECT_TYPE, REQUEST_STATUS, IS_GENERATED) VALUES (" + iCrId + ", " + iRequestId + ", " + iBomId + ", 8, 1, 0)");
        }

        /// <summary>A redlined line: id, CR, request, BOM, mode, item id, child part, item number, sub item number, indicator.</summary>
        private static void Redline(int iId, int iCrId, int iRequestId, int iBomId, CRedlineBOMDtl.ModeOfCall eMode, object oItemId, int iPartId, int iItemNo, string sSub, int iIndicator, string sMore = "", string sMoreValues = "")
        {
            // Builds one INSERT by string concatenation. oItemId is an object, so a test can pass
            // the text NULL for a line with no BOM item yet, or an int item id for a line that
            // changes one. The fixed tail sets category 0, base and item quantity 3, unit EA,
            // plant 1 and STD_BOM_ITEM_ID 0. sMore and sMoreValues each begin with a comma and add
            // columns, as ", OLD_CHILD_PART_ID" with ", 9504"; the enum goes in as its int value.
            Session.Sql("INSERT INTO REDLINE_BOM_DTL (BOM_REDLINE_ID, CR_ID, REQUEST_ID, BOM_ID, ITEM_MODE, ITEM_ID, CHILD_PART_ID, ITEM_NO, SUB_ITEM_NO, ITEM_INDICATOR,"
                + " ITEM_CAT_ID, BASE_QTY, ITEM_QTY, BASE_UOM_CODE, QTY_AS_REQD, IS_DELETED, PLANT_ID, STD_BOM_ITEM_ID" + sMore + ") VALUES (" + iId + ", " + iCrId + ", " + iRequestId + ", " + iBomId + ", "
                + (int)eMode + ", " + oItemId + ", " + iPartId + ", " + iItemNo + ", N'" + sSub + "', " + iIndicator + ", 0, 3, 3, N'EA', 0, 0, 1, 0" + sMoreValues + ")");
        }

        [Fact]
        public void ValidateBOMPartReturnsTheRedlinesAndPartsACrBreaks()
        {
            // CR1-TOP is the parent of header 9410, which starts with one line: CR1-X at item 10,
            // sub item 0.
            BomSeed.Parts(2, 9401, "CR1-TOP", 1, 9402, "CR1-X", 0, 9403, "CR1-Y", 0, 9404, "CR1-Z", 0);
            BomSeed.Header(9410, 9401, 0, 2);
            BomSeed.Line(9411, 9410, 9402, 10, "0", 0);
            ChangeRequest(9420, 9421, 9410);
            Redline(9422, 9420, 9421, 9410, CRedlineBOMDtl.ModeOfCall.Add, "NULL", 9403, 30, "0", 0);
            Redline(9423, 9420, 9421, 9410, CRedlineBOMDtl.ModeOfCall.Add, "NULL", 9404, 10, "0", 0);
            CChangeManagement oCm = new CChangeManagement(ref moTools);
            DataSet oDsErrors = null;
            string sErr = "";

            WithConfig("IS_BOM_REDLINE_ENABLED = 1, IS_CR_REQ_PART = 1", "REV_PART_ON_BOM_REV = '1'", () =>
            {
                // The error row holds parent part, child part, the item number padded to four
                // digits (10 becomes "0010"), the sub item number, the message and the redline id,
                // so a caller can point back at the failing redline.
                Assert.Equal(-1, oCm.ValidateBOMPart(9420, ref oDsErrors, ref sErr));
                Assert.Equal("Validation Failed. Item number and sub item number combination exists.", sErr);
                Assert.Single(oDsErrors.Tables[0].Rows);
                Assert.Equal(new object[] { "CR1-TOP", "CR1-Z", "0010", "0", "Item number and sub item number combination exists.", 9423 }, oDsErrors.Tables[0].Rows[0].ItemArray);

                // With the redlines in order, the released parent part of the BOM must be in the CR too.
                Session.Sql("DELETE FROM REDLINE_BOM_DTL WHERE BOM_REDLINE_ID = 9423");
                // Reset to null so that the Assert.Null below shows this failure leaves the error
                // set unfilled, rather than still holding the earlier one.
                oDsErrors = null;
                Assert.Equal(-1, oCm.ValidateBOMPart(9420, ref oDsErrors, ref sErr));
                Assert.Equal("Some BOM(s) can revise only along with its Parts.", sErr);
                Assert.Null(oDsErrors);

                // Adding parent part 9401 to the CR objects, with object type 2, is the only
                // change between the failing call and the passing one.
                Session.Sql("INSERT INTO CR_OBJECTS (CR_ID, OBJECT_ID, OBJECT_TYPE) VALUES (9420, 9401, 2)");
                Assert.Equal(1, oCm.ValidateBOMPart(9420, ref oDsErrors, ref sErr));
            });
        }

        [Fact]
        public void ValidateRedLineForAddReusesAnItemNumberOnlyWhenTheCrDeletesIt()
        {
            BomSeed.Parts(2, 9431, "CR2-TOP", 1, 9432, "CR2-X", 0, 9433, "CR2-Y", 0, 9434, "CR2-Z", 0);
            BomSeed.Header(9435, 9431, 0, 2);
            BomSeed.Line(9436, 9435, 9432, 10, "0", 0);
            BomSeed.Line(9437, 9435, 9433, 20, "1", 1);
            CChangeManagement oCm = new CChangeManagement(ref moTools);
            string sErr = "";

            Assert.Equal(-1, oCm.ValidateRedLineForAdd(9435, 9438, 20, "2", 2, 0, ref sErr));
            Assert.Equal("Item number already exists.", sErr);

            Redline(9439, 9438, 9440, 9435, CRedlineBOMDtl.ModeOfCall.Delete, 9437, 9433, 20, "1", 1);
            Assert.Equal(1, oCm.ValidateRedLineForAdd(9435, 9438, 20, "2", 2, 0, ref sErr));

            // A standard item number is not reused by a non-standard item even when it is deleted.
            Redline(9441, 9438, 9440, 9435, CRedlineBOMDtl.ModeOfCall.Delete, 9436, 9432, 10, "0", 0);
            Assert.Equal(-1, oCm.ValidateRedLineForAdd(9435, 9438, 10, "1", 1, 0, ref sErr));
            Assert.Equal("Item number already exists.", sErr);
        }
        [Fact]
        public void CompleteAndReleaseARedlinedBom()
        {
            // Header 9610 starts at status 0; the test walks it to 1 by completion and to 2 by
            // release.
            BomSeed.Parts(2, 9601, "CMP-TOP", 1, 9602, "CMP-X", 0, 9603, "CMP-Y", 0);
            BomSeed.Header(9610, 9601, 0, 0);
            BomSeed.Line(9611, 9610, 9602, 10, "0", 0);
            BomSeed.Line(9612, 9610, 9603, 20, "0", 0);
            CChangeManagement oCm = new CChangeManagement(ref moTools);
            string sStatus = "", sErr = "";

            // sErr is the assertion message, so a failing call shows the method's own error text.
            Assert.True(oCm.CompleteRedlinedBOM(9610, true, ref sStatus, ref sErr) == 1, sErr);
            Assert.Equal("Completed", sStatus);
            Assert.Equal(1, Convert.ToInt32(Session.Scalar("SELECT BOM_STATUS FROM BOM_HDR WHERE BOM_ID = 9610")));
            // A second completion of the BOM, now at status 1, returns 0 and sets sErr to message
            // M_5417.
            Assert.Equal(0, oCm.CompleteRedlinedBOM(9610, true, ref sStatus, ref sErr));
            Assert.Equal(WMsg.MsgManager.GetMessage("M_5417"), sErr);

            Assert.True(oCm.ReleaseRedlinedBOM(9610, Shared.Enumerators.BOM_Actions.Release, ref sStatus, ref sErr) == 1, sErr);
            Assert.Equal(2, Convert.ToInt32(Session.Scalar("SELECT BOM_STATUS FROM BOM_HDR WHERE BOM_ID = 9610")));
        }
        [Fact]
        public void CompleteRedlinedBOMLeavesDeletedLinesOut()
        {
            // DEL-Y is seeded on its own with first Parts value 0, unlike the 2 used for the other
            // two parts.
            BomSeed.Parts(2, 9861, "DEL-TOP", 1, 9862, "DEL-X", 0);
            BomSeed.Parts(0, 9863, "DEL-Y", 0);
            BomSeed.Header(9870, 9861, 0, 0);
            BomSeed.Line(9871, 9870, 9862, 10, "0", 0);
            BomSeed.Line(9872, 9870, 9863, 20, "0", 0);
            CChangeManagement oCm = new CChangeManagement(ref moTools);
            string sStatus = "", sErr = "";

            // The flag lives in CONFIG_BOM, outside WithConfig's reach, so it is switched on
            // around the two calls and reset to 0 in finally.
            Session.Sql("UPDATE CONFIG_BOM SET COMP_BOM_CHILD_PART_REL = 1");
            try
            {
                Assert.Equal(CEnum.ReturnCodes.Success, new CBom(ref moTools).DeleteBomItem(9872, ref sErr));
                Assert.True(oCm.CompleteRedlinedBOM(9870, true, ref sStatus, ref sErr) == 1, sErr);
            }
            finally { Session.Sql("UPDATE CONFIG_BOM SET COMP_BOM_CHILD_PART_REL = 0"); }
            Assert.Equal(1, Convert.ToInt32(Session.Scalar("SELECT BOM_STATUS FROM BOM_HDR WHERE BOM_ID = 9870")));
        }

        [Fact]
        public void CompleteRedlinedBOMCompletesTheChildBomsInWork()
        {
            // MLC-C is both a line of 9890 and the parent of header 9895; the line's CHILD_BOM_ID
            // ties the two, and both headers start at status 0.
            BomSeed.Parts(2, 9881, "MLC-TOP", 1, 9882, "MLC-C", 1, 9883, "MLC-Y", 0);
            BomSeed.Header(9890, 9881, 0, 0);
            BomSeed.Line(9891, 9890, 9882, 10, "0", 0, ", CHILD_BOM_ID", ", 9895");
            BomSeed.Header(9895, 9882, 0, 0);
            BomSeed.Line(9896, 9895, 9883, 10, "0", 0);
            CChangeManagement oCm = new CChangeManagement(ref moTools);
            string sStatus = "", sErr = "";

            // Completing only the parent, with false as the second argument, is expected to move
            // both headers to status 1, read back by BOM_ID as "1,1".
            Assert.True(oCm.CompleteRedlinedBOM(9890, false, ref sStatus, ref sErr) == 1, sErr);
            Assert.Equal("1,1", string.Join(",", Array.ConvertAll(Session.Query("SELECT BOM_STATUS FROM BOM_HDR WHERE BOM_ID IN (9890, 9895) ORDER BY BOM_ID").Select(), r => r[0].ToString())));
        }
        [Fact]
        public void ApproveBOMPartAppliesTheRedlinesToTheStandardAndMaterialBoms()
        {
            // Standard BOM 9510 holds X, Y and W at items 10, 20 and 30. Material BOM 9520 of
            // order 9529 mirrors it, each line pointing to its standard line through
            // STD_BOM_ITEM_ID.
            BomSeed.Parts(2, 9501, "APR-TOP", 1, 9502, "APR-X", 0, 9503, "APR-Y", 0, 9504, "APR-W", 0, 9505, "APR-Z", 0, 9506, "APR-V", 0);
            BomSeed.Header(9510, 9501, 0, 2);
            BomSeed.Line(9511, 9510, 9502, 10, "0", 0);
            BomSeed.Line(9512, 9510, 9503, 20, "0", 0);
            BomSeed.Line(9513, 9510, 9504, 30, "0", 0);
            BomSeed.Header(9520, 9501, 1, 2, ", ORDER_ID, STD_BOM_ID", ", 9529, 9510");
            BomSeed.Line(9521, 9520, 9502, 10, "0", 0, ", STD_BOM_ITEM_ID", ", 9511");
            BomSeed.Line(9522, 9520, 9503, 20, "0", 0, ", STD_BOM_ITEM_ID", ", 9512");
            BomSeed.Line(9523, 9520, 9504, 30, "0", 0, ", STD_BOM_ITEM_ID", ", 9513");
            ChangeRequest(9530, 9531, 9510);
            // REDLINE_CR_BOM_LINK ties material BOM 9520 to request 9531. The WBS row starts at
            // 100 percent progress, so the later reset to 0 can be seen.
            Session.Sql("INSERT INTO REDLINE_CR_BOM_LINK (BOM_ID, OBJECT_TYPE, REQUEST_ID) VALUES (9520, 8, 9531)",
                "INSERT INTO WBS_OBJECTS (OBJECT_ID, OBJECT_TYPE, TASK_ID, PERCENTAGE_PROGRESS, WORK_PERCENT) VALUES (9510, 8, 9539, 100, 100)");
            Redline(9532, 9530, 9531, 9510, CRedlineBOMDtl.ModeOfCall.Update, 9511, 9502, 10, "0", 0);
            Session.Sql("UPDATE REDLINE_BOM_DTL SET BASE_QTY = 5 WHERE BOM_REDLINE_ID = 9532");
            Redline(9533, 9530, 9531, 9510, CRedlineBOMDtl.ModeOfCall.Add, 0, 9505, 40, "0", 0);
            Redline(9534, 9530, 9531, 9510, CRedlineBOMDtl.ModeOfCall.Delete, 9512, 9503, 20, "0", 0);
            Redline(9535, 9530, 9531, 9510, CRedlineBOMDtl.ModeOfCall.Edit, 9513, 9506, 30, "0", 0, ", OLD_CHILD_PART_ID", ", 9504");
            CChangeManagement oCm = new CChangeManagement(ref moTools);
            string sErr = "";

            WithConfig("IS_BOM_REDLINE_ENABLED = 1", "INCREASE_PART_REV_NO_ON_BOM_REV = 0", () =>
                Assert.True(oCm.ApproveBOMPart(9530, 9510, 8, false, ref sErr) == 1, sErr));

            // Lines are listed in item order: X stays at 10, V replaces W at 30, Z is new at 40
            // and Y is gone, and the material BOM is expected to match the standard one exactly.
            Assert.Equal("9502:10/0 9506:30/0 9505:40/0", BomSeed.Lines(9510));
            Assert.Equal("9502:10/0 9506:30/0 9505:40/0", BomSeed.Lines(9520));
            Assert.Equal(5m, Session.Scalar("SELECT BASE_QTY FROM BOM_DTL WHERE ITEM_ID = 9521"));
            // The lines the CR added to the standard BOM come into the material BOM as its own (ConfigLocal) lines.
            Assert.Equal(2, Convert.ToInt32(Session.Scalar("SELECT COUNT(*) FROM BOM_DTL M JOIN BOM_DTL S ON S.ITEM_ID = M.STD_BOM_ITEM_ID AND S.BOM_ID = 9510"
                + " WHERE M.BOM_ID = 9520 AND M.IS_DELETED = 0 AND M.ITEM_INDICATOR = 3 AND M.CHILD_PART_ID = S.CHILD_PART_ID")));
            // Both BOMs move from internal revision 0 to 1 and end at status 2. The standard one
            // is no longer under revision, and the material one records standard revision 1.
            Assert.Equal(new object[] { 1, 2, 0 }, Session.Query("SELECT INT_REV_NO, BOM_STATUS, IS_UNDER_REV FROM BOM_HDR WHERE BOM_ID = 9510").Rows[0].ItemArray);
            Assert.Equal(new object[] { 1, 2, 1 }, Session.Query("SELECT INT_REV_NO, BOM_STATUS, STD_BOM_INT_REV_NO FROM BOM_HDR WHERE BOM_ID = 9520").Rows[0].ItemArray);
            // Revision 0 is kept in the history tables: one header row per BOM at status 2, and
            // the three original lines of each BOM, 2 × 3 = 6 detail rows.
            Assert.Equal(2, Convert.ToInt32(Session.Scalar("SELECT COUNT(*) FROM BOM_HDR_REV WHERE BOM_ID IN (9510, 9520) AND INT_REV_NO = 0 AND BOM_STATUS = 2")));
            Assert.Equal(6, Convert.ToInt32(Session.Scalar("SELECT COUNT(*) FROM BOM_DTL_REV WHERE BOM_ID IN (9510, 9520) AND BOM_REV_NO = 0")));
            // Approval resets the WBS progress seeded at 100.
            Assert.Equal(0m, Session.Scalar("SELECT PERCENTAGE_PROGRESS FROM WBS_OBJECTS WHERE OBJECT_ID = 9510"));

            // A linked material BOM that cannot be revised stops the approval before it is updated or released.
            ChangeRequest(9536, 9537, 9510);
            // Series 9538 defines only internal revisions 0 and 1, and 9520 is already at 1 after
            // the first approval, so no next value exists for it.
            Session.Sql("INSERT INTO REDLINE_CR_BOM_LINK (BOM_ID, OBJECT_TYPE, REQUEST_ID) VALUES (9520, 8, 9537)",
                "INSERT INTO REV_SERIES_HDR_MST (REV_SERIES_ID, DESCR) VALUES (9538, N'Two')",
                "INSERT INTO REV_SERIES_DTL_MSTR (REV_SERIES_ID, INTERNAL_REV_NO, EXTERNAL_REV_NO) VALUES (9538, 0, N'A'), (9538, 1, N'B')",
                "UPDATE BOM_HDR SET REV_SERIES_ID = 9538 WHERE BOM_ID = 9520");
            WithConfig("IS_BOM_REDLINE_ENABLED = 1", "INCREASE_PART_REV_NO_ON_BOM_REV = 0", () =>
                Assert.Equal(-1, oCm.ApproveBOMPart(9536, 9510, 8, false, ref sErr)));
            Assert.EndsWith("Next revision series values are not specified for the Two revision series.", sErr);
            // 9520 keeps revision 1, status 2 and standard revision 1, so the refused approval
            // leaves the material BOM as it was.
            Assert.Equal(new object[] { 1, 2, 1 }, Session.Query("SELECT INT_REV_NO, BOM_STATUS, STD_BOM_INT_REV_NO FROM BOM_HDR WHERE BOM_ID = 9520").Rows[0].ItemArray);
        }
        [Fact]
        public void ReviseBOMKeepsTheOldRevisionAndRevisesTheReleasedParentPart()
        {
            // REV-TOP (9541) is the parent of released header 9545, and its attribute row at
            // revision 0 holds the text blue.
            BomSeed.Parts(2, 9541, "REV-TOP", 1, 9542, "REV-X", 0);
            BomSeed.Header(9545, 9541, 0, 2);
            BomSeed.Line(9546, 9545, 9542, 10, "0", 0);
            Session.Sql("INSERT INTO OBJECT_ATTRIBUTE_VALUES (OBJECT_TYPE, OBJECT_ID, OBJECT_REV_NO, PLANT_ID, TEXT_1) VALUES (2, 9541, 0, 1, N'blue')");
            CChangeManagement oCm = new CChangeManagement(ref moTools);
            string sErr = "";

            // Both calls run with part revision on BOM revision switched on; the second call on
            // the same BOM is expected to return 1 as well.
            WithConfig("IS_CR_REQ_PART = 0", "INCREASE_PART_REV_NO_ON_BOM_REV = 1", () =>
            {
                Assert.True(oCm.ReviseBOM(9545, ref sErr) == 1, sErr);
                Assert.True(oCm.ReviseBOM(9545, ref sErr) == 1, sErr);
            });

            // After two calls the live header is at revision 1, not 2. It is back at status 0,
            // under revision and stamped with the session login.
            Assert.Equal(new object[] { 1, 0, 1, Session.Login }, Session.Query("SELECT INT_REV_NO, BOM_STATUS, IS_UNDER_REV, REVISED_BY FROM BOM_HDR WHERE BOM_ID = 9545").Rows[0].ItemArray);
            // The history keeps revision 0 as released (status 2) with part revision 0, and its
            // single line with child part revision 0.
            Assert.Equal(new object[] { 0, 2, 0 }, Session.Query("SELECT INT_REV_NO, BOM_STATUS, PART_REV_NO FROM BOM_HDR_REV WHERE BOM_ID = 9545").Rows[0].ItemArray);
            Assert.Equal(new object[] { 9542, 0, 0 }, Session.Query("SELECT CHILD_PART_ID, BOM_REV_NO, CHILD_PART_REV_NO FROM BOM_DTL_REV WHERE BOM_ID = 9545").Rows[0].ItemArray);
            // The parent part moves to revision 1 with revision 0 kept in PART_MASTER_REV, and its
            // attribute value is copied to the new revision, giving "0:blue 1:blue".
            Assert.Equal(1, Convert.ToInt32(Session.Scalar("SELECT INT_REV_NO FROM PART_MASTER WHERE PART_ID = 9541")));
            Assert.Equal(0, Convert.ToInt32(Session.Scalar("SELECT INT_REV_NO FROM PART_MASTER_REV WHERE PART_ID = 9541")));
            Assert.Equal("0:blue 1:blue", string.Join(" ", Array.ConvertAll(Session.Query("SELECT OBJECT_REV_NO, TEXT_1 FROM OBJECT_ATTRIBUTE_VALUES WHERE OBJECT_TYPE = 2 AND OBJECT_ID = 9541 ORDER BY OBJECT_REV_NO").Select(),
                r => r[0] + ":" + r[1])));

            // A series without a next revision refuses the revision.
            Session.Sql("INSERT INTO REV_SERIES_HDR_MST (REV_SERIES_ID, DESCR) VALUES (9547, N'Single')",
                "INSERT INTO REV_SERIES_DTL_MSTR (REV_SERIES_ID, INTERNAL_REV_NO, EXTERNAL_REV_NO) VALUES (9547, 0, N'A')");
            // A second released header for the same part uses series 9547, which holds only
            // revision 0. The call runs outside WithConfig, so every flag is off.
            BomSeed.Header(9548, 9541, 0, 2);
            Session.Sql("UPDATE BOM_HDR SET REV_SERIES_ID = 9547 WHERE BOM_ID = 9548");
            Assert.Equal(-1, oCm.ReviseBOM(9548, ref sErr));
            Assert.EndsWith("Next revision series values are not specified for the Single revision series.", sErr);
            // The refused revision leaves 9548 at revision 0.
            Assert.Equal(0, Convert.ToInt32(Session.Scalar("SELECT INT_REV_NO FROM BOM_HDR WHERE BOM_ID = 9548")));
        }

        [Fact]
        public void ApproveBOMPartRevisesAPartAndRecordsItsRevisionInReleasedMaterialBoms()
        {
            // APP-X (9551) is a line of header 9555 on APP-TOP. Request 9553 is on the part
            // itself, with object type 2, and reaches BOM 9555 through REDLINE_CR_BOM_LINK.
            BomSeed.Parts(2, 9551, "APP-X", 0, 9552, "APP-TOP", 1);
            BomSeed.Header(9555, 9552, 1, 2);
            BomSeed.Line(9556, 9555, 9551, 10, "0", 0);
            Session.Sql("INSERT INTO CR_MST (CR_ID, CR_REF_NO) VALUES (9550, N'CR-9550')",
                "INSERT INTO CR_REQUESTS (CR_ID, REQUEST_ID, OBJECT_ID, OBJECT_TYPE, REQUEST_STATUS, IS_GENERATED) VALUES (9550, 9553, 9551, 2, 1, 0)",
                "INSERT INTO REDLINE_CR_BOM_LINK (BOM_ID, OBJECT_TYPE, REQUEST_ID) VALUES (9555, 8, 9553)",
                "INSERT INTO WBS_OBJECTS (OBJECT_ID, OBJECT_TYPE, TASK_ID, PERCENTAGE_PROGRESS, WORK_PERCENT) VALUES (9551, 2, 9559, 100, 100)");
            CChangeManagement oCm = new CChangeManagement(ref moTools);
            string sErr = "";

            // The part id and object type 2 are passed where the BOM approval passed a BOM id and
            // 8.
            WithConfig("IS_BOM_REDLINE_ENABLED = 1", "INCREASE_PART_REV_NO_ON_BOM_REV = 0", () =>
                Assert.True(oCm.ApproveBOMPart(9550, 9551, 2, false, ref sErr) == 1, sErr));

            Assert.Equal(new object[] { 1, 1 }, Session.Query("SELECT INT_REV_NO, IS_UNDER_REV FROM PART_MASTER WHERE PART_ID = 9551").Rows[0].ItemArray);
            Assert.Equal("1", Session.Scalar("SELECT ITEM_PART_REV_NO_ON_RELEASE FROM BOM_DTL WHERE ITEM_ID = 9556"));
            Assert.Equal(0m, Session.Scalar("SELECT WORK_PERCENT FROM WBS_OBJECTS WHERE OBJECT_ID = 9551"));
        }
        [Fact]
        public void ImportBOMBringsTheMarkedStandardItemsIntoAMaterialBom()
        {
            BomSeed.Parts(2, 9701, "IMP-TOP", 1, 9702, "IMP-X", 0, 9703, "IMP-C", 1, 9704, "IMP-Y", 0, 9705, "IMP-Q", 0);
            BomSeed.Header(9710, 9701, 0, 2);
            BomSeed.Line(9711, 9710, 9702, 10, "0", 0);
            BomSeed.Line(9712, 9710, 9703, 20, "0", 0, ", CHILD_BOM_ID", ", 9720");
            BomSeed.Line(9713, 9710, 9705, 30, "0", 0);
            BomSeed.Header(9720, 9703, 0, 2, ", VALID_FROM", ", N'2026/01/01 00:00'");
            BomSeed.Line(9721, 9720, 9704, 10, "0", 0);
            BomSeed.Header(9730, 9701, 1, 0, ", ORDER_ID", ", 9739");
            BomSeed.Line(9731, 9730, 9705, 30, "0", 0, ", STD_BOM_ITEM_ID", ", 9713");
            // Another material BOM of the order uses the child part; it follows the new material child BOM.
            BomSeed.Header(9740, 9705, 1, 0, ", ORDER_ID", ", 9739");
            BomSeed.Line(9741, 9740, 9703, 10, "0", 0);
            BomSeed.SubItem(0, 1);
            CChangeManagement oCm = new CChangeManagement(ref moTools);
            DataSet oDsStd = null, oDsDeleted = new DataSet();
            string sErr = "";

            // With true, the returned table also carries child BOM lines. Marking only the rows of
            // 9710 is expected to tick Y from 9720 too, giving X, C, Y, Q in SL_NO order.
            Assert.Equal(1, oCm.GetStandardBOM(9710, true, ref oDsStd));
            DataTable oDtStd = oDsStd.Tables[0];
            oCm.MarkAllStandardItems(oDtStd.Select("BOM_ID = 9710"), CEnum.Selection.Check, ref oDsStd);
            Assert.Equal("9702 9703 9704 9705", string.Join(" ", Array.ConvertAll(oDtStd.Select("SELECT_ITEM = 1", "SL_NO"), r => r["CHILD_PART_ID"].ToString())));
            // The caller unticks Q, which the material BOM holds: it is deleted there.
            oDtStd.Select("CHILD_PART_ID = 9705")[0]["SELECT_ITEM"] = (int)CEnum.Selection.Uncheck;
            // The deleted set takes Q's row and the added set takes every row still ticked;
            // ImportBOM receives both as ref data sets.
            oDsDeleted.Merge(oDtStd.Select("CHILD_PART_ID = 9705"));
            DataSet oDsAdded = new DataSet();
            oDsAdded.Merge(oDtStd.Select("SELECT_ITEM = 1"));

            // The organisation key is a static field, so it is saved, set to 7 for the import, and
            // restored in finally so that later tests do not see 7.
            int iOrganisation = CAccessGateway.miOrganisationKey;
            CAccessGateway.miOrganisationKey = 7;
            try { Assert.True(oCm.ImportBOM(1, 9730, 9710, oDsStd, ref oDsAdded, ref oDsDeleted, ref sErr) == 1, sErr); }
            finally { CAccessGateway.miOrganisationKey = iOrganisation; }

            // Exactly one new header for IMP-C besides 9720 is expected: category 1, standard BOM
            // 9720, order 9739, BOM_ALT 2, status 1.
            DataTable oDtChild = Session.Query("SELECT BOM_ID, BOM_CATEGORY_ID, STD_BOM_ID, ORDER_ID, BOM_ALT, BOM_STATUS FROM BOM_HDR WHERE PARENT_PART_ID = 9703 AND BOM_ID <> 9720");
            Assert.Single(oDtChild.Rows);
            int iChild = Convert.ToInt32(oDtChild.Rows[0]["BOM_ID"]);
            Assert.Equal(new object[] { iChild, 1, 9720, 9739, 2, 1 }, oDtChild.Rows[0].ItemArray);
            Assert.Equal("9702:10/0 9703:20/0", BomSeed.Lines(9730));
            Assert.Equal("9711 9712", string.Join(" ", Array.ConvertAll(Session.Query("SELECT STD_BOM_ITEM_ID FROM BOM_DTL WHERE BOM_ID = 9730 ORDER BY ITEM_NO").Select(), r => r[0].ToString())));
            Assert.Equal(iChild, Convert.ToInt32(Session.Scalar("SELECT CHILD_BOM_ID FROM BOM_DTL WHERE BOM_ID = 9730 AND CHILD_PART_ID = 9703")));
            Assert.Equal("9704:10/0", BomSeed.Lines(iChild));
            Assert.Equal(iChild, Convert.ToInt32(Session.Scalar("SELECT CHILD_BOM_ID FROM BOM_DTL WHERE ITEM_ID = 9741")));
            // 9730 records standard BOM 9710 at revision 0 and moves from status 0 to 2.
            Assert.Equal(new object[] { 9710, 0, 2 }, Session.Query("SELECT STD_BOM_ID, STD_BOM_INT_REV_NO, BOM_STATUS FROM BOM_HDR WHERE BOM_ID = 9730").Rows[0].ItemArray);
        }
        [Fact]
        public void ApproveBOMPartAddsASubAssemblyWithItsMaterialChildBom()
        {
            BomSeed.Parts(2, 9901, "SUB-TOP", 1, 9902, "SUB-X", 0, 9903, "SUB-C", 1, 9904, "SUB-Y", 0);
            BomSeed.Header(9910, 9901, 0, 2);
            BomSeed.Line(9911, 9910, 9902, 10, "0", 0);
            BomSeed.Header(9920, 9903, 0, 2, ", VALID_FROM", ", N'2026/01/01 00:00'");
            BomSeed.Line(9921, 9920, 9904, 10, "0", 0);
            BomSeed.Header(9930, 9901, 1, 2, ", ORDER_ID, STD_BOM_ID", ", 9939, 9910");
            BomSeed.Line(9931, 9930, 9902, 10, "0", 0, ", STD_BOM_ITEM_ID", ", 9911");
            BomSeed.SubItem(0, 1);
            ChangeRequest(9940, 9941, 9910);
            Session.Sql("INSERT INTO REDLINE_CR_BOM_LINK (BOM_ID, OBJECT_TYPE, REQUEST_ID) VALUES (9930, 8, 9941)");
            // The Add redline brings SUB-C at item 20 with CHILD_BOM_ID 9920, so approval has a
            // standard child BOM to carry into material BOM 9930.
            Redline(9942, 9940, 9941, 9910, CRedlineBOMDtl.ModeOfCall.Add, 0, 9903, 20, "0", 0, ", CHILD_BOM_ID", ", 9920");
            CChangeManagement oCm = new CChangeManagement(ref moTools);
            string sErr = "";

            WithConfig("IS_BOM_REDLINE_ENABLED = 1", "INCREASE_PART_REV_NO_ON_BOM_REV = 0", () =>
                Assert.True(oCm.ApproveBOMPart(9940, 9910, 8, false, ref sErr) == 1, sErr));

            // Approval is expected to make exactly one new header for SUB-C besides 9920, holding
            // Y, and to point material BOM 9930's live SUB-C line at it.
            Assert.Equal("9902:10/0 9903:20/0", BomSeed.Lines(9910));
            DataTable oDtChild = Session.Query("SELECT BOM_ID FROM BOM_HDR WHERE PARENT_PART_ID = 9903 AND BOM_ID <> 9920");
            Assert.Single(oDtChild.Rows);
            Assert.Equal("9904:10/0", BomSeed.Lines(Convert.ToInt32(oDtChild.Rows[0][0])));
            Assert.Equal(oDtChild.Rows[0][0], Session.Scalar("SELECT CHILD_BOM_ID FROM BOM_DTL WHERE BOM_ID = 9930 AND CHILD_PART_ID = 9903 AND IS_DELETED = 0"));
        }

        [Fact]
        public void ImportBOMKeepsTheLinesOfAMaterialChildBomAnotherItemStillUses()
        {
            // Standard BOM 9810 nests three levels: C with child BOM 9820, which holds W and also
            // Y with child BOM 9850 holding Z.
            BomSeed.Parts(2, 9801, "IMS-TOP", 1, 9802, "IMS-C", 1, 9803, "IMS-Y", 1, 9804, "IMS-W", 0, 9805, "IMS-Z", 0);
            BomSeed.Header(9810, 9801, 0, 2);
            BomSeed.Line(9812, 9810, 9802, 10, "0", 0, ", CHILD_BOM_ID", ", 9820");
            BomSeed.Header(9820, 9802, 0, 2);
            BomSeed.Line(9821, 9820, 9803, 10, "0", 0, ", CHILD_BOM_ID", ", 9850");
            BomSeed.Line(9822, 9820, 9804, 20, "0", 0);
            BomSeed.Header(9850, 9803, 0, 2);
            BomSeed.Line(9851, 9850, 9805, 10, "0", 0);
            // Material BOM 9830 uses C twice, at items 10 and 20, and both lines point at material
            // child BOM 9840; only item 10 links to a standard line.
            BomSeed.Header(9830, 9801, 1, 0, ", ORDER_ID", ", 9839");
            BomSeed.Line(9831, 9830, 9802, 10, "0", 0, ", STD_BOM_ITEM_ID, CHILD_BOM_ID", ", 9812, 9840");
            BomSeed.Line(9832, 9830, 9802, 20, "0", 0, ", CHILD_BOM_ID", ", 9840");
            BomSeed.Header(9840, 9802, 1, 0, ", ORDER_ID", ", 9839");
            BomSeed.Line(9841, 9840, 9803, 10, "0", 0, ", STD_BOM_ITEM_ID", ", 9821");
            BomSeed.Line(9842, 9840, 9804, 20, "0", 0, ", STD_BOM_ITEM_ID", ", 9822");
            CChangeManagement oCm = new CChangeManagement(ref moTools);
            DataSet oDsStd = null, oDsDeleted = new DataSet(), oDsAdded = new DataSet();
            string sErr = "";

            // The caller unticks C with the whole standard structure under it.
            Assert.Equal(1, oCm.GetStandardBOM(9810, true, ref oDsStd));
            // Every row of the standard structure with a positive ITEM_ID goes into the deleted
            // set, and nothing is added.
            oDsDeleted.Merge(oDsStd.Tables[0].Select("ITEM_ID > 0"));
            Assert.True(oCm.ImportBOM(1, 9830, 9810, oDsStd, ref oDsAdded, ref oDsDeleted, ref sErr) == 1, sErr);
            // Only C's own line goes; its material child BOM, which item 20 still uses, keeps its lines.
            Assert.Equal("9802:20/0", BomSeed.Lines(9830));
            Assert.Equal("9803:10/0 9804:20/0", BomSeed.Lines(9840));
        }
    }
}
