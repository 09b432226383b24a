/*
 * Tests CSearch end to end against the database: field details are marked required and saved as a
 * template, then searches are run and their two outputs compared. The Search helper reads the
 * criteria rows with GetSearchCriteria and optionally fills the first standard and first custom
 * criterion. It then passes all three DataSets back to CSearch.Search, so template rows must exist
 * before a search. Each check compares, row for row, the display table, whose COLn columns hold
 * the shown text, with the result table, which keeps the raw field values. The second test repeats
 * this across several master searches in one loop.
 */
using System.Data;
using System.Linq;
using Xunit;
using Ids = Shared.Enumerators.SearchIds;

namespace WBizLogics.Tests
{
    public class SearchTests
    {
        /// <summary>
        /// GetDetails gives a table keyed by field name. Each named field is marked required and
        /// given a string display order in argument order, e.g. PART_NO gets '1' and UOM_CODE gets
        /// '4'. A name not in the table makes Find return null and the assignment throw.
        /// </summary>
        private static DataSet Details(Ids eId, params string[] vsFields)
        {
            DataSet oDs = new DataSet();
            string sMsg = "";
            Assert.Equal(CEnum.ReturnCodes.Success, new CSearch().GetDetails(eId, ref oDs, ref sMsg));
            int iOrder = 1;
            foreach (string sField in vsFields)
            {
                DataRow oRow = oDs.Tables[0].Rows.Find(sField);
                oRow["IS_REQD"] = 1;
                oRow["DISPLAY_ORDER"] = (iOrder++).ToString();
            }
            return oDs;
        }

        /// <summary>Searches with the criterion on the template's first field and the custom one on its first custom field.</summary>
        private static CEnum.ReturnCodes Search(Ids eId, string sCriteria, ref DataSet oDsDisplay, ref DataSet oDsResults, ref string sErr, string sCustCriteria = null)
        {
            CSearch oSearch = new CSearch();
            DataSet oDsWrench = null, oDsCust = null, oDsLov = null;
            Assert.Equal(CEnum.ReturnCodes.Success, oSearch.GetSearchCriteria(eId, ref oDsWrench, ref oDsCust, ref oDsLov, ref sErr));
            // A criterion is written to both SEARCH_CRITERIA and SEARCH_DISPLAY. Null leaves the
            // first row as read, so the search runs without a criterion.
            if (sCriteria != null)
                oDsWrench.Tables[0].Rows[0]["SEARCH_CRITERIA"] = oDsWrench.Tables[0].Rows[0]["SEARCH_DISPLAY"] = sCriteria;
            if (sCustCriteria != null)
                oDsCust.Tables[0].Rows[0]["SEARCH_CRITERIA"] = sCustCriteria;
            // Single selection is requested for every search in these tests.
            return oSearch.Search(eId, oDsWrench, oDsCust, oDsLov, ref oDsDisplay, ref oDsResults,
                Shared.Enumerators.SearchSelection.SingleSelect, "", "", ref sErr);
        }

        [Fact]
        public void TemplatesAreSavedAndPartsAreFoundWithAndWithoutCriteria()
        {
            Session.Start();
            Session.Sql("INSERT INTO UOM_MSTR (UOM_CODE, UOM, UOM_DESC) VALUES (N'S13EA', N'Each', N'Each piece')",
                "INSERT INTO PART_MASTER (PART_ID, PART_NO, PART_DESC, UOM_CODE, WEIGHT) VALUES " +
                "(13001, N'S13-A', N'Bolt', N'S13EA', 1.5), (13002, N'S13-B', N'Nut', NULL, 0.2), (13003, N'S13-C', N'Nut', N'S13EA', 0.2)");

            DataSet oDsModules = new DataSet();
            // GetModules reports success as 1 and lists eight search modules, id 5 being
            // SearchBOM.
            Assert.Equal(1, new CSearch().GetModules(ref oDsModules));
            Assert.Equal(8, oDsModules.Tables[0].Rows.Count);
            Assert.Equal("SearchBOM", oDsModules.Tables[0].Select("SEARCH_ID = 5")[0]["SEARCH_NAME"]);

            // Part number, description, weight and the UOM shown by its name.
            DataSet oDsDetails = Details(Ids.SearchCharge, "PART_NO", "PART_DESC", "WEIGHT", "UOM_CODE");
            // UOM_CODE is shown through UOM_MSTR.UOM, so the display holds the unit name 'Each'
            // rather than the code.
            oDsDetails.Tables[0].Rows.Find("UOM_CODE")["DISPLAY_TABLE_NAME"] = "UOM_MSTR";
            oDsDetails.Tables[0].Rows.Find("UOM_CODE")["DISPLAY_FIELD_NAME"] = "UOM";
            string sMsg = "";
            Assert.Equal(CEnum.ReturnCodes.Success, new CSearch().Create(ref oDsDetails, ref sMsg));
            // The template is read back in DISPLAY_ORDER, so its order is the argument order given
            // to Details. WEIGHT is saved as NUMERIC and the text fields as TEXT.
            DataTable oTemplate = Session.Query("SELECT FIELD_NAME, TABLE_NAME, DATA_TYPE FROM SEARCH_TEMPLATE WHERE SEARCH_ID = 1 ORDER BY DISPLAY_ORDER");
            Assert.Equal(new[] { "PART_NO|PART_MASTER|TEXT", "PART_DESC|PART_MASTER|TEXT", "WEIGHT|PART_MASTER|NUMERIC", "UOM_CODE|PART_MASTER|TEXT" },
                oTemplate.Rows.Cast<DataRow>().Select(r => r[0] + "|" + r[1] + "|" + r[2]).ToArray());

            // With a criterion: the parts whose number starts with it, a part without a UOM
            // included; the display row and the result row of one id are the same part.
            DataSet oDsDisplay = null, oDsResults = null;
            string sErr = "";
            Assert.Equal(CEnum.ReturnCodes.Success, Search(Ids.SearchCharge, "S13-", ref oDsDisplay, ref oDsResults, ref sErr));
            // A field with display order n appears in COL(n+1): PART_NO, order 1, is in COL2 and
            // UOM_CODE, order 4, is in COL5. S13-B has no UOM and is still listed, with DBNull in
            // COL5.
            Assert.Equal(new object[] { "S13-A", "S13-B", "S13-C" }, oDsDisplay.Tables[0].Rows.Cast<DataRow>().Select(r => r["COL2"]).ToArray());
            Assert.Equal(new object[] { "Each", System.DBNull.Value, "Each" }, oDsDisplay.Tables[0].Rows.Cast<DataRow>().Select(r => r["COL5"]).ToArray());
            Assert.Equal(new object[] { "S13-A", "S13-B", "S13-C" }, oDsResults.Tables[0].Rows.Cast<DataRow>().Select(r => r["PART_NO"]).ToArray());
            // _W_SEARCH_RESULT_ID numbers the result rows from 1 in the order they are returned.
            Assert.Equal(new object[] { 1, 2, 3 }, oDsResults.Tables[0].Rows.Cast<DataRow>().Select(r => r["_W_SEARCH_RESULT_ID"]).ToArray());

            // Without one: every part, display and result rows still paired one to one.
            Assert.Equal(CEnum.ReturnCodes.Success, Search(Ids.SearchCharge, null, ref oDsDisplay, ref oDsResults, ref sErr));
            // Other parts may exist, so only the pairing of display and result rows and the
            // presence of S13-B are checked.
            Assert.Equal(oDsResults.Tables[0].Rows.Count, oDsDisplay.Tables[0].Rows.Count);
            Assert.Equal(oDsResults.Tables[0].Rows.Cast<DataRow>().Select(r => r["PART_NO"]),
                oDsDisplay.Tables[0].Rows.Cast<DataRow>().Select(r => r["COL2"]));
            Assert.Contains("S13-B", oDsDisplay.Tables[0].Rows.Cast<DataRow>().Select(r => r["COL2"]));

            // A custom-property criterion keeps the parts whose custom value matches.
            Session.Sql("INSERT INTO SEARCH_TEMPLATE (SEARCH_ID, FIELD_NAME, TABLE_NAME, DATA_TYPE, IS_REQD, WRENCH_PROP) VALUES (1, N'CHAR_1', N'PART_MASTER', N'TEXT', 1, 0)",
                "INSERT INTO CUSTOM_OBJECT_CHAR_DETAILS (OBJECT_ID, OBJECT_TYPE, CHAR_1) VALUES (13001, 2, N'Red'), (13003, 2, N'Blue')");
            Assert.Equal(CEnum.ReturnCodes.Success, Search(Ids.SearchCharge, "S13-", ref oDsDisplay, ref oDsResults, ref sErr, "Bl"));
            Assert.Equal(new object[] { "S13-C" }, oDsResults.Tables[0].Rows.Cast<DataRow>().Select(r => r["PART_NO"]).ToArray());
            Assert.Equal(new object[] { "S13-C" }, oDsDisplay.Tables[0].Rows.Cast<DataRow>().Select(r => r["COL2"]).ToArray());
        }

        [Fact]
        public void EachMasterIsSearchedWithAndWithoutCriteria()
        {
            Session.Start();
            // Seeds two S13-prefixed rows in each master and two BOM headers with status 0 and 2
            // on new parent parts. It also adds list-of-values texts for those two status values
            // in search 5.
            Session.Sql("INSERT INTO UOM_MSTR (UOM_CODE, UOM) VALUES (N'S13KG', N'kg'), (N'S13M', N'm')",
                "INSERT INTO PART_TYPE_MASTER (PART_TYPE_ID, PART_TYPE_CODE) VALUES (13001, N'S13PT1'), (13002, N'S13PT2')",
                "INSERT INTO SHAPE_MASTER (SHAPE_ID, SHAPE_CODE, UOM_CODE) VALUES (13001, N'S13SH1', N'S13KG'), (13002, N'S13SH2', NULL)",
                "INSERT INTO SOURCE_MASTER (SOURCE_ID, SOURCE_CODE) VALUES (13001, N'S13SRC1'), (13002, N'S13SRC2')",
                "INSERT INTO SPARE_PART_IND_MASTER (SPARE_PART_IND_ID, SPARE_PART_IND) VALUES (13001, N'S13SP1'), (13002, N'S13SP2')",
                "INSERT INTO PROCESS_MASTER (PROCESS_ID, PROCESS) VALUES (13001, N'S13PR1'), (13002, N'S13PR2')",
                "INSERT INTO PART_MASTER (PART_ID, PART_NO, PART_DESC) VALUES (13011, N'S13BOM-A', N'Frame'), (13012, N'S13BOM-B', N'Wheel')",
                "INSERT INTO BOM_HDR (BOM_ID, PARENT_PART_ID, BOM_STATUS) VALUES (13001, 13011, 0), (13002, 13012, 2)",
                "INSERT INTO SEARCH_LOV (SEARCH_ID, FIELD_NAME, LOV_TYPE, FILTER_FIELD, DISPLAY_FIELD) VALUES (5, N'BOM_STATUS', 1, N'0', N'Work in progress'), (5, N'BOM_STATUS', 1, N'2', N'Released')");

            // Each case names the search, the table and field its template row uses, and the
            // values an 'S13' criterion must return, in order.
            var oCases = new[]
            {
                new { Id = Ids.SearchUOM, Table = "UOM_MSTR", Field = "UOM_CODE", Found = new[] { "S13KG", "S13M" } },
                new { Id = Ids.SearchParttype, Table = "PART_TYPE_MASTER", Field = "PART_TYPE_CODE", Found = new[] { "S13PT1", "S13PT2" } },
                new { Id = Ids.SearchShape, Table = "SHAPE_MASTER", Field = "SHAPE_CODE", Found = new[] { "S13SH1", "S13SH2" } },
                new { Id = Ids.SearchSource, Table = "SOURCE_MASTER", Field = "SOURCE_CODE", Found = new[] { "S13SRC1", "S13SRC2" } },
                new { Id = Ids.SearchBOM, Table = "PART_MASTER", Field = "PART_NO", Found = new[] { "S13BOM-A", "S13BOM-B" } },
                new { Id = Ids.SearchSpareInd, Table = "SPARE_PART_IND_MASTER", Field = "SPARE_PART_IND", Found = new[] { "S13SP1", "S13SP2" } },
                new { Id = Ids.SearchProcess, Table = "PROCESS_MASTER", Field = "PROCESS", Found = new[] { "S13PR1", "S13PR2" } },
            };
            foreach (var oCase in oCases)
            {
                int iId = (int)oCase.Id;
                // Adds one required standard field per search, with LOV_TYPE 0 and display order
                // '1', so its value appears in COL2.
                Session.Sql("INSERT INTO SEARCH_TEMPLATE (SEARCH_ID, FIELD_NAME, TABLE_NAME, DATA_TYPE, IS_REQD, WRENCH_PROP, LOV_TYPE, DISPLAY_FIELD_NAME, DISPLAY_TABLE_NAME, DISPLAY_ORDER) " +
                    "VALUES (" + iId + ", N'" + oCase.Field + "', N'" + oCase.Table + "', N'TEXT', 1, 1, 0, N'', N'', N'1')");
                DataSet oDsDisplay = null, oDsResults = null;
                string sErr = "";

                // Assert.True with a message names the failing search and its error text, since
                // one loop covers all cases.
                Assert.True(CEnum.ReturnCodes.Success == Search(oCase.Id, "S13", ref oDsDisplay, ref oDsResults, ref sErr), oCase.Id + ": " + sErr);
                Assert.Equal(oCase.Found, oDsDisplay.Tables[0].Rows.Cast<DataRow>().Select(r => r["COL2"].ToString()).ToArray());
                Assert.Equal(oCase.Found, oDsResults.Tables[0].Rows.Cast<DataRow>().Select(r => r[oCase.Field].ToString()).ToArray());

                // Without a criterion other rows may come back, so only the pairing is checked and
                // the expected values must be among those shown.
                Assert.True(CEnum.ReturnCodes.Success == Search(oCase.Id, null, ref oDsDisplay, ref oDsResults, ref sErr), oCase.Id + ": " + sErr);
                Assert.Equal(oDsResults.Tables[0].Rows.Cast<DataRow>().Select(r => r[oCase.Field].ToString()),
                    oDsDisplay.Tables[0].Rows.Cast<DataRow>().Select(r => r["COL2"].ToString()));
                Assert.Subset(new System.Collections.Generic.HashSet<string>(oDsDisplay.Tables[0].Rows.Cast<DataRow>().Select(r => r["COL2"].ToString())),
                    new System.Collections.Generic.HashSet<string>(oCase.Found));
            }

            // A list-of-values field shows its display text.
            Session.Sql("INSERT INTO SEARCH_TEMPLATE (SEARCH_ID, FIELD_NAME, TABLE_NAME, DATA_TYPE, IS_REQD, WRENCH_PROP, LOV_TYPE, DISPLAY_FIELD_NAME, DISPLAY_TABLE_NAME, DISPLAY_ORDER) " +
                "VALUES (5, N'BOM_STATUS', N'BOM_HDR', N'NUMERIC', 1, 1, 1, N'', N'', N'2')");
            DataSet oDsBomDisplay = null, oDsBomResults = null;
            string sBomErr = "";
            Assert.Equal(CEnum.ReturnCodes.Success, Search(Ids.SearchBOM, "S13", ref oDsBomDisplay, ref oDsBomResults, ref sBomErr));
            Assert.Equal(new[] { "Work in progress", "Released" }, oDsBomDisplay.Tables[0].Rows.Cast<DataRow>().Select(r => r["COL3"].ToString()).ToArray());
        }
    }
}
