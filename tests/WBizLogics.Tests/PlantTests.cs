/*
 * Drives cPlant against the database through the Session helpers and checks both the return values
 * and the rows left behind. The first test creates two plants, edits one and lists them. It then
 * links both plants to the session login so the current-plant and user-plant queries can be
 * checked, and the ids from the creates feed every later step. The second test seeds attributes
 * and a category by SQL, then reads and saves one object's values twice. The third renames the
 * values table so a save fails, and restores it in a finally block.
 */
using System.Data;
using System.Linq;
using WMsg;
using Xunit;

namespace WBizLogics.Tests
{
    public class PlantTests
    {
        /// <summary>
        /// Builds a one-table, one-row DataSet with the four plant columns for CreatePlant and
        /// UpdatePlant. PLANT_ID is typed int so the id written back after a create can be unboxed
        /// with a plain (int) cast. Callers pass DBNull.Value for a plant not yet saved.
        /// </summary>
        private static DataSet PlantRow(object oId, string sCode, string sDesc, string sLocation)
        {
            DataTable oTable = new DataTable();
            oTable.Columns.Add("PLANT_ID", typeof(int));
            oTable.Columns.Add("PLANT_CODE");
            oTable.Columns.Add("PLANT_DESC");
            oTable.Columns.Add("LOCATION");
            oTable.Rows.Add(oId, sCode, sDesc, sLocation);
            DataSet oDs = new DataSet();
            oDs.Tables.Add(oTable);
            return oDs;
        }

        [Fact]
        public void PlantsAreCreatedUpdatedAndListedForTheUser()
        {
            Shared.Tools oTools = Session.Start();
            cPlant oPlant = new cPlant(ref oTools);
            string sErr = "";

            // The counter is read before the refused create. This lets the test show that a
            // rejected plant leaves it unchanged and that the next accepted create takes exactly
            // this value as its id.
            int iNext = System.Convert.ToInt32(Session.Scalar("SELECT NEXT_PLANT_ID FROM SYS_COUNTERS"));
            DataSet oDsNew = PlantRow(System.DBNull.Value, "", "Pune works", "Pune");
            // An empty code is refused with Error and the catalog message compared below, and no
            // id is taken.
            Assert.Equal(CEnum.ReturnCodes.Error, oPlant.CreatePlant(ref oDsNew, ref sErr));
            Assert.Equal(MsgManager.GetMessage("M_6630"), sErr);
            Assert.Equal(iNext, System.Convert.ToInt32(Session.Scalar("SELECT NEXT_PLANT_ID FROM SYS_COUNTERS")));

            oDsNew = PlantRow(System.DBNull.Value, "S13P1", "Pune works", "Pune");
            Assert.Equal(CEnum.ReturnCodes.Success, oPlant.CreatePlant(ref oDsNew, ref sErr));
            // CreatePlant writes the new id back into the row of the DataSet it was passed by ref.
            int iPlant = (int)oDsNew.Tables[0].Rows[0]["PLANT_ID"];
            Assert.Equal(iNext, iPlant);
            DataSet oDsOther = PlantRow(System.DBNull.Value, "S13P2", "Chennai works", "Chennai");
            Assert.Equal(CEnum.ReturnCodes.Success, oPlant.CreatePlant(ref oDsOther, ref sErr));
            int iOther = (int)oDsOther.Tables[0].Rows[0]["PLANT_ID"];

            // The edit reuses the first plant's id and code and changes only the description
            // checked in the table afterwards.
            DataSet oDsEdit = PlantRow(iPlant, "S13P1", "Pune works, line 2", "Pune");
            Assert.Equal(CEnum.ReturnCodes.Success, oPlant.UpdatePlant(ref oDsEdit, ref sErr));
            Assert.Equal("Pune works, line 2", Session.Scalar("SELECT PLANT_DESC FROM PLANT_MASTER WHERE PLANT_ID = " + iPlant));

            DataSet oDs = null;
            // GetPlantList reports success as 1 rather than a ReturnCodes value and fills the null
            // DataSet. The filter keeps only this test's codes, since other plants may exist, and
            // sorts them so the comparison has a fixed order.
            Assert.Equal(1, oPlant.GetPlantList(ref oDs, ref sErr));
            Assert.Equal(new object[] { "S13P1", "S13P2" }, oDs.Tables[0].Select("PLANT_CODE LIKE 'S13P*'", "PLANT_CODE").Select(r => r["PLANT_CODE"]).ToArray());

            // Both plants are linked to the session login, the first as default (IS_DEFAULT 1).
            // GetCurrentPlant must therefore return the first plant and not the second, while
            // UserPlants must list both.
            Session.Sql("INSERT INTO USER_PLANTS (LOGIN_NAME, PLANT_ID, IS_DEFAULT) VALUES (N'" + Session.Login + "', " + iPlant + ", 1), (N'" + Session.Login + "', " + iOther + ", 0)");
            Assert.Equal(1, oPlant.GetCurrentPlant(ref oDs, ref sErr));
            Assert.Contains(iPlant, oDs.Tables[0].Rows.Cast<DataRow>().Select(r => (int)r["PLANT_ID"]));
            Assert.DoesNotContain(iOther, oDs.Tables[0].Rows.Cast<DataRow>().Select(r => (int)r["PLANT_ID"]));
            Assert.Equal(1, oPlant.UserPlants(ref oDs, ref sErr));
            // Assert.Subset requires both new ids to be among the returned ones, and other plants
            // linked to the login may also come back.
            Assert.Subset(new System.Collections.Generic.HashSet<int>(oDs.Tables[0].Rows.Cast<DataRow>().Select(r => (int)r["PLANT_ID"])),
                new System.Collections.Generic.HashSet<int> { iPlant, iOther });
        }

        [Fact]
        public void ObjectsAreLinkedToPlantsAndTheirAttributesSaved()
        {
            Shared.Tools oTools = Session.Start();
            cPlant oPlant = new cPlant(ref oTools);
            string sErr = "";
            // Seeds two plants and three attributes, the third with VISIBLE 0. It also seeds a
            // category holding the first two attributes, linked only to plant 13901.
            Session.Sql("INSERT INTO PLANT_MASTER (PLANT_ID, PLANT_CODE, PLANT_DESC, LOCATION) VALUES (13901, N'S13L1', N'Link one', N'A'), (13902, N'S13L2', N'Link two', N'B')",
                "INSERT INTO ATTRIBUTE_MASTER (ATTRIBUTE_ID, ATTRIBUTE_NAME, ATTRIBUTE_LABEL, DEFAULT_VALUE, MANDATORY, DATA_TYPE, VISIBLE) VALUES " +
                "(13001, N'ATTR1', N'Storage bin', N'BIN-0', 1, 1, 1), (13002, N'ATTR2', N'Inspected on', NULL, 0, 3, 1), (13003, N'ATTR3', N'Hidden', NULL, 0, 1, 0)",
                "INSERT INTO ATTRIBUTE_CATEGORY_LINK (ATTRIBUTE_CATEGORY_ID, ATTRIBUTE_ID) VALUES (13050, 13001), (13050, 13002)",
                "INSERT INTO PLANT_ATTRIBUTE_CATEGORY_LINK (PLANT_ID, ATTRIBUTE_CATEGORY_ID) VALUES (13901, 13050)");

            // Part 13010 is created in the first plant; only there can its attributes be edited.
            Assert.Equal(1, oPlant.LinkToPlant(2, 13010, 13901, 0, ref sErr));
            DataSet oDs = null;
            // For object type 2, id 13010, the linked plant shows IS_AVAILABLE 1 and CREATED. The
            // other plant shows 0 with an empty status, and both carry the same ERP status text.
            Assert.Equal(CEnum.ReturnCodes.Success, oPlant.GetPlantData(2, 13010, ref oDs, ref sErr));
            Assert.Equal(new[] { "1|CREATED|Created in Wrench", "0||Created in Wrench" }, oDs.Tables[0].Select("PLANT_ID IN (13901, 13902)", "PLANT_ID")
                .Select(r => r["IS_AVAILABLE"] + "|" + r["CREATED_STATUS"] + "|" + r["OBJECT_ERP_STATUS"]).ToArray());
            // The current plant is set on the Tools object given to the constructor before the
            // edit checks. Object 13011 was never linked, so it gets 0.
            oTools.miPlantID = 13901;
            int iCanEdit = -1;
            Assert.Equal(1, oPlant.checkCanEditAttribute(2, 13010, ref iCanEdit, ref sErr));
            Assert.Equal(1, iCanEdit);
            Assert.Equal(1, oPlant.checkCanEditAttribute(2, 13011, ref iCanEdit, ref sErr));
            Assert.Equal(0, iCanEdit);

            // Visible attributes, mandatory ones marked, defaults until values are saved.
            DataSet oDsAttr = null;
            Assert.Equal(1, oPlant.GetAttributes(ref oDsAttr, ref sErr));
            // Of the three seeded attributes only the two visible ones come back.
            Assert.Equal(2, oDsAttr.Tables[0].Select("ATTRIBUTE_ID >= 13001 AND ATTRIBUTE_ID <= 13003").Length);
            Assert.Equal(1, oPlant.GetAttributeValues(13010, 2, 0, 13901, ref oDsAttr, ref sErr));
            DataRow oBin = oDsAttr.Tables[0].Select("ATTRIBUTE_ID = 13001")[0];
            // The mandatory attribute's label gets a trailing asterisk, and with nothing saved yet
            // CHAR_VALUE holds DEFAULT_VALUE.
            Assert.Equal("Storage bin*|BIN-0", oBin["ATTRIBUTE_LABEL"] + "|" + oBin["CHAR_VALUE"]);

            // Saved once (insert), then again (update); a date is stored in one layout.
            DataSet oDsValues = oDsAttr.Copy();
            // Rows outside the seeded range are deleted, and AcceptChanges removes them for good.
            // The save then sees only the three test attributes, all as unchanged rows.
            foreach (DataRow oRow in oDsValues.Tables[0].Select("ATTRIBUTE_ID < 13001 OR ATTRIBUTE_ID > 13003"))
                oRow.Delete();
            oDsValues.AcceptChanges();
            // ATTR2 has DATA_TYPE 3, and its ISO-style value is read back below in a
            // year/month/day hour:minute layout.
            oDsValues.Tables[0].Select("ATTRIBUTE_ID = 13002")[0]["CHAR_VALUE"] = "2026-02-01";
            Assert.Equal(1, oPlant.SaveAttributeValues(13010, 2, 0, 13901, ref oDsValues, ref sErr));
            oDsValues.Tables[0].Select("ATTRIBUTE_ID = 13001")[0]["CHAR_VALUE"] = "BIN-7";
            Assert.Equal(1, oPlant.SaveAttributeValues(13010, 2, 0, 13901, ref oDsValues, ref sErr));
            // A single row for the object after two saves shows the second save updated rather
            // than inserted. The values table holds one column per attribute name.
            Assert.Equal("1|BIN-7|2026/02/01 00:00", Session.Query("SELECT COUNT(*) AS N, MAX(ATTR1) AS A1, MAX(ATTR2) AS A2 FROM OBJECT_ATTRIBUTE_VALUES WHERE OBJECT_ID = 13010")
                .Rows.Cast<DataRow>().Select(r => r[0] + "|" + r[1] + "|" + r[2]).Single());
            Assert.Equal(1, oPlant.GetAttributeValues(13010, 2, 0, 13901, ref oDsAttr, ref sErr));
            Assert.Equal("BIN-7", oDsAttr.Tables[0].Select("ATTRIBUTE_ID = 13001")[0]["CHAR_VALUE"]);

            // AttrHasValue matches the name without regard to case. It gives 1 once a value is
            // saved, 0 for an attribute with none and -1 for a name not in the master.
            Assert.Equal(1, oPlant.AttrHasValue("attr1", ref sErr));
            Assert.Equal(0, oPlant.AttrHasValue("ATTR3", ref sErr));
            Assert.Equal(-1, oPlant.AttrHasValue("NO_SUCH_ATTR", ref sErr));

            DataSet oDsAssigned = null;
            // Category 13050 holds two attributes. Because it is linked to a plant, the check
            // returns 1 with a catalog message, and it returns 0 for an unlinked category.
            Assert.Equal(1, oPlant.ListAllAssignedAttribute(13050, ref oDsAssigned, ref sErr));
            Assert.Equal(2, oDsAssigned.Tables[0].Rows.Count);
            Assert.Equal(1, oPlant.CheckAttrCategoryIsAssigned(13050, ref sErr));
            Assert.Equal(MsgManager.GetMessage("M_6841"), sErr);
            Assert.Equal(0, oPlant.CheckAttrCategoryIsAssigned(13051, ref sErr));
        }

        [Fact]
        public void AttributeValuesAreNotReportedSavedWhenTheirRowCannotBeRead()
        {
            Shared.Tools oTools = Session.Start();
            DataTable oTable = new DataTable();
            oTable.Columns.Add("ATTRIBUTE_NAME");
            oTable.Columns.Add("DATA_TYPE");
            oTable.Columns.Add("CHAR_VALUE");
            oTable.Rows.Add("ATTR1", "1", "BIN-9");
            DataSet oDs = new DataSet();
            oDs.Tables.Add(oTable);
            string sErr = "";

            // Renaming the values table makes the save fail. The finally block renames it back so
            // tests that run afterwards on the same database still find it.
            Session.Sql("ALTER TABLE OBJECT_ATTRIBUTE_VALUES RENAME TO S13_OAV");
            try
            {
                // A failed save must return -1 and leave a message in sErr rather than report
                // success.
                Assert.Equal(-1, new cPlant(ref oTools).SaveAttributeValues(13020, 2, 0, 13901, ref oDs, ref sErr));
                Assert.NotEqual("", sErr);
            }
            finally
            {
                Session.Sql("ALTER TABLE S13_OAV RENAME TO OBJECT_ATTRIBUTE_VALUES");
            }
        }
    }
}
