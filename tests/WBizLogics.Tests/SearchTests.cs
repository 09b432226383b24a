using System.Data;
using System.Linq;
using Xunit;
using Ids = Shared.Enumerators.SearchIds;

namespace WBizLogics.Tests
{
    public class SearchTests
    {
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

        private static CEnum.ReturnCodes Search(Ids eId, string sCriteria, ref DataSet oDsDisplay, ref DataSet oDsResults, ref string sErr)
        {
            CSearch oSearch = new CSearch();
            DataSet oDsWrench = null, oDsCust = null, oDsLov = null;
            Assert.Equal(CEnum.ReturnCodes.Success, oSearch.GetSearchCriteria(eId, ref oDsWrench, ref oDsCust, ref oDsLov, ref sErr));
            if (sCriteria != null)
                oDsWrench.Tables[0].Rows[0]["SEARCH_CRITERIA"] = oDsWrench.Tables[0].Rows[0]["SEARCH_DISPLAY"] = sCriteria;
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
            Assert.Equal(1, new CSearch().GetModules(ref oDsModules));
            Assert.Equal(8, oDsModules.Tables[0].Rows.Count);
            Assert.Equal("SearchBOM", oDsModules.Tables[0].Select("SEARCH_ID = 5")[0]["SEARCH_NAME"]);

            // Part number, description, weight and the UOM shown by its name.
            DataSet oDsDetails = Details(Ids.SearchCharge, "PART_NO", "PART_DESC", "WEIGHT", "UOM_CODE");
            oDsDetails.Tables[0].Rows.Find("UOM_CODE")["DISPLAY_TABLE_NAME"] = "UOM_MSTR";
            oDsDetails.Tables[0].Rows.Find("UOM_CODE")["DISPLAY_FIELD_NAME"] = "UOM";
            string sMsg = "";
            Assert.Equal(CEnum.ReturnCodes.Success, new CSearch().Create(ref oDsDetails, ref sMsg));
            DataTable oTemplate = Session.Query("SELECT FIELD_NAME, TABLE_NAME, DATA_TYPE FROM SEARCH_TEMPLATE WHERE SEARCH_ID = 1 ORDER BY DISPLAY_ORDER");
            Assert.Equal(new[] { "PART_NO|PART_MASTER|TEXT", "PART_DESC|PART_MASTER|TEXT", "WEIGHT|PART_MASTER|NUMERIC", "UOM_CODE|PART_MASTER|TEXT" },
                oTemplate.Rows.Cast<DataRow>().Select(r => r[0] + "|" + r[1] + "|" + r[2]).ToArray());

            // With a criterion: the parts whose number starts with it, a part without a UOM
            // included; the display row and the result row of one id are the same part.
            DataSet oDsDisplay = null, oDsResults = null;
            string sErr = "";
            Assert.Equal(CEnum.ReturnCodes.Success, Search(Ids.SearchCharge, "S13-", ref oDsDisplay, ref oDsResults, ref sErr));
            Assert.Equal(new object[] { "S13-A", "S13-B", "S13-C" }, oDsDisplay.Tables[0].Rows.Cast<DataRow>().Select(r => r["COL2"]).ToArray());
            Assert.Equal(new object[] { "Each", System.DBNull.Value, "Each" }, oDsDisplay.Tables[0].Rows.Cast<DataRow>().Select(r => r["COL5"]).ToArray());
            Assert.Equal(new object[] { "S13-A", "S13-B", "S13-C" }, oDsResults.Tables[0].Rows.Cast<DataRow>().Select(r => r["PART_NO"]).ToArray());
            Assert.Equal(new object[] { 1, 2, 3 }, oDsResults.Tables[0].Rows.Cast<DataRow>().Select(r => r["_W_SEARCH_RESULT_ID"]).ToArray());

            // Without one: every part, display and result rows still paired one to one.
            Assert.Equal(CEnum.ReturnCodes.Success, Search(Ids.SearchCharge, null, ref oDsDisplay, ref oDsResults, ref sErr));
            Assert.Equal(oDsResults.Tables[0].Rows.Count, oDsDisplay.Tables[0].Rows.Count);
            Assert.Equal(oDsResults.Tables[0].Rows.Cast<DataRow>().Select(r => r["PART_NO"]),
                oDsDisplay.Tables[0].Rows.Cast<DataRow>().Select(r => r["COL2"]));
            Assert.Contains("S13-B", oDsDisplay.Tables[0].Rows.Cast<DataRow>().Select(r => r["COL2"]));
        }
    }
}
