/*
 * Exercises CProject's discipline, life-cycle status, area and resource calls against the
 * database. xUnit builds a new instance for each test, so the constructor runs before every test.
 * It starts the session, swaps the gateway's help window for a delegate that records what a
 * refused change would show, and reseeds users, disciplines, statuses, revision series and groups.
 * Each test then clears and recreates its own order with NewProject, so tests with different order
 * ids share no project rows. The Column helpers reduce a table to sorted, comma-joined values so
 * checks do not depend on row order.
 */
using System;
using System.Data;
using System.Linq;
using WBizLogics;
using WMsg;
using Xunit;

namespace WBizLogics.Tests
{
    /// <summary>Project disciplines, life-cycle statuses, areas and resources (CProject).</summary>
    public class ProjectTests
    {
        private const CEnum.ReturnCodes Ok = CEnum.ReturnCodes.Success;
        /// <summary>
        /// A fresh CProject per test instance. msErr is passed by ref to the calls, and the two
        /// help fields below are filled by the help window delegate.
        /// </summary>
        private readonly CProject moProject = new CProject();
        private string msErr = "";
        private string msHelpMessage;
        private DataTable moHelpList;

        /// <summary>
        /// Deletes by code prefix or id before inserting, so the seed can run before every test
        /// without key clashes. PRJ_I is an inside user (origin I) with discipline PCIV, and PRJ_E
        /// is an outside user (origin E) with PMEC.
        /// </summary>
        public ProjectTests()
        {
            Session.Start();
            // What a refused change shows in the modal help window is caught here instead.
            Nucleus_GateWay.cUtilities.HelpWindow = (oDs, sMessage, iTable) =>
            {
                // The delegate answers OK and keeps the message and the table at index iTable for
                // the asserts.
                msHelpMessage = sMessage;
                moHelpList = oDs.Tables[iTable];
                return System.Windows.Forms.DialogResult.OK;
            };
            Session.Sql("DELETE FROM USER_MSTR WHERE LOGIN_NAME LIKE 'PRJ_%'",
                "INSERT INTO USER_MSTR (LOGIN_NAME, USER_NAME, ORIGIN_CODE, DISPLN_CODE) VALUES ('PRJ_I', 'Inside User', 'I', 'PCIV'), ('PRJ_E', 'Outside User', 'E', 'PMEC')",
                "DELETE FROM DISCIPLINE_MSTR WHERE DISPLN_CODE LIKE 'P%'",
                "INSERT INTO DISCIPLINE_MSTR (DISPLN_CODE, DISPLN_NAME) VALUES ('PCIV', 'Civil'), ('PELE', 'Electrical'), ('PMEC', 'Mechanical')",
                "DELETE FROM LIFECYCLE_STATUS_MASTER WHERE STATUS_CODE LIKE 'P%'",
                "INSERT INTO LIFECYCLE_STATUS_MASTER (STATUS_CODE, STATUS_DESC, STATUS_TYPE) VALUES ('PIFR', 'For review', 0), ('PIFC', 'For construction', 1)",
                "DELETE FROM REV_SERIES_HDR_MST WHERE REV_SERIES_ID IN (71, 72)",
                "INSERT INTO REV_SERIES_HDR_MST (REV_SERIES_ID, DESCR) VALUES (71, 'A-Z'), (72, '0-9')",
                "DELETE FROM USER_GROUP_MSTR WHERE GROUP_CODE IN (81, 82)",
                "INSERT INTO USER_GROUP_MSTR (GROUP_CODE, GROUP_DESC) VALUES (81, 'Designers'), (82, 'Checkers')");
        }

        /// <summary>
        /// Deletes the order's rows from the master and its five child tables, then inserts the
        /// master row with ORDER_NO built from the id, e.g. 501 gives 'P501'.
        /// </summary>
        private static void NewProject(int viOrder)
        {
            Session.Sql(new[] { "ORDER_MASTER", "ORDER_RES_DISCIPLINE", "ORDER_LCS", "ORDER_RES_GROUP", "ORDER_AREA", "ORDER_AREA_RESOURCES" }
                .Select(t => "DELETE FROM " + t + " WHERE ORDER_ID=" + viOrder)
                .Concat(new[] { "INSERT INTO ORDER_MASTER (ORDER_ID, ORDER_NO) VALUES (" + viOrder + ", 'P" + viOrder + "')" }).ToArray());
        }

        /// <summary>
        /// Joins one column's values as text in sorted order, so rows PELE and PCIV give
        /// 'PCIV,PELE' and an empty table gives an empty string.
        /// </summary>
        private static string Column(DataTable voTable, string vsColumn)
        {
            return string.Join(",", voTable.Rows.Cast<DataRow>().Select(r => r[vsColumn].ToString()).OrderBy(s => s));
        }

        private static string Column(string vsSql)
        {
            // Runs the query twice, once for the rows and once for the name of its first column,
            // and compares on that column.
            return Column(Session.Query(vsSql), Session.Query(vsSql).Columns[0].ColumnName);
        }

        [Fact]
        public void DisciplinesAreAddedReadAndRemoved()
        {
            NewProject(501);
            DataSet oDs = null;
            // The default discipline added for PRJ_I is PCIV, the discipline in its USER_MSTR row,
            // as the table check below shows. PELE is then added beside it.
            Assert.Equal(Ok, moProject.AddProjDiscplineDefault("PRJ_I", 501, ref msErr));
            Assert.Equal(Ok, moProject.AddProjDiscpln("PRJ_I", "PELE", 501, ref msErr));
            Assert.Equal("PCIV,PELE", Column("SELECT DISCIPLINE_CODE FROM ORDER_RES_DISCIPLINE WHERE ORDER_ID=501 AND LOGIN_NAME='PRJ_I'"));
            // GetDiscpline returns discipline names rather than the codes stored on the order.
            Assert.Equal(Ok, moProject.GetDiscpline("PRJ_I", 501, ref oDs, ref msErr));
            Assert.Equal("Civil,Electrical", Column(oDs.Tables[0], "DISPLN_NAME"));

            Assert.Equal(Ok, moProject.RemoveSelectedDiscipline(501, "PRJ_I", "PCIV", ref msErr));
            Assert.Equal("PELE", Column("SELECT DISCIPLINE_CODE FROM ORDER_RES_DISCIPLINE WHERE ORDER_ID=501"));
            // RemoveAllDiscipline takes a where-clause fragment rather than an order id.
            Assert.Equal(Ok, moProject.RemoveAllDiscipline("ORDER_ID=501", ref msErr));
            Assert.Equal("", Column("SELECT DISCIPLINE_CODE FROM ORDER_RES_DISCIPLINE WHERE ORDER_ID=501"));
        }

        [Fact]
        public void DisciplineChangesThatDoNotFitAreRefused()
        {
            NewProject(502);
            // The default discipline is only given to inside users, and replaces what they had.
            Assert.Equal(Ok, moProject.AddProjDiscplineDefault("PRJ_E", 502, ref msErr));
            Assert.Equal(Ok, moProject.AddProjDiscpln("PRJ_I", "PELE", 502, ref msErr));
            Assert.Equal(Ok, moProject.AddProjDiscplineDefault("PRJ_I", 502, ref msErr));
            // PRJ_E still gets Ok, but nothing is added for it. PELE, added for PRJ_I, is then
            // replaced by PCIV, leaving a single row.
            Assert.Equal("PCIV", Column("SELECT DISCIPLINE_CODE FROM ORDER_RES_DISCIPLINE WHERE ORDER_ID=502"));

            // A refused change lists the gateway's reasons in the help window.
            Assert.Equal(CEnum.ReturnCodes.Error, moProject.AddProjDiscpln("PRJ_I", "PCIV", 502, ref msErr));
            Assert.Equal("Failed to add discipline.", msHelpMessage);
            Assert.Equal("Discipline PCIV of PRJ_I is already on the project.", Column(moHelpList, "ERROR_DESC"));
            // Order 599 is never created by NewProject, so adding a discipline to it is refused.
            Assert.Equal(CEnum.ReturnCodes.Error, moProject.AddProjDiscpln("PRJ_I", "PELE", 599, ref msErr));
            // PELE was replaced by the default, so removing it is refused with the reason listed
            // in the help table.
            Assert.Equal(CEnum.ReturnCodes.Error, moProject.RemoveSelectedDiscipline(502, "PRJ_I", "PELE", ref msErr));
            Assert.Equal("Failed to remove discipline.", msHelpMessage);
            Assert.Equal("Discipline PELE of PRJ_I is not on the project.", Column(moHelpList, "ERROR_DESC"));
            // Neither refusal wrote anything: 502 still holds only PCIV and 599 holds nothing.
            Assert.Equal("PCIV", Column("SELECT DISCIPLINE_CODE FROM ORDER_RES_DISCIPLINE WHERE ORDER_ID IN (502, 599)"));
        }

        /// <summary>The row a caller fills to add a status: the columns of GetLcsRevSeriesofProject's table.</summary>
        private static DataSet LcsRow(int viOrder, string vsStatus, object voRevSeries, int viStatusType, bool vbWithStatus)
        {
            // All columns are untyped. ORD_LCS_ID is left null so the add can fill it, and STATUS
            // is added only when vbWithStatus is set, matching a table read back from the project.
            DataTable oTable = new DataTable();
            foreach (string sColumn in new[] { "ORD_LCS_ID", "ORDER_ID", "STATUS_CODE", "STATUS_DESC", "STATUS_TYPE", "REV_SERIES_ID",
                "ESTIMATED_EFFORT", "TRANS_TYPE_CODE", "USE_EXISTING_REV_SERIES" }.Concat(vbWithStatus ? new[] { "STATUS" } : new string[0]))
                oTable.Columns.Add(sColumn);
            // An empty STATUS_DESC is stored as NULL, which the id lookup in the first status test
            // relies on. The effort is always 24.
            oTable.Rows.Add(null, viOrder, vsStatus, "", viStatusType, voRevSeries, 24, "", 0);
            DataSet oDs = new DataSet();
            oDs.Tables.Add(oTable);
            return oDs;
        }

        [Fact]
        public void LifeCycleStatusesAreAddedUpdatedReadAndRemoved()
        {
            NewProject(511);
            DataSet oDs = LcsRow(511, "PIFR", 71, 0, false);
            // The status and series are not yet on order 511, so the check passes, and after the
            // add the same check returns RESULT_DUPLICATE.
            Assert.Equal(Ok, moProject.ValidateDuplication("PIFR", 71, 511, ref msErr));
            Assert.Equal(Ok, moProject.AddLCSRevSeriesToProject(ref oDs, ref msErr));
            // The add writes the new ORD_LCS_ID back into the row and fills STATUS from
            // STATUS_TYPE. Type 0 gives 'Work In Progress' here, and type 1 gives 'Released' in
            // the next test.
            int iId = Convert.ToInt32(Session.Scalar("SELECT ORD_LCS_ID FROM ORDER_LCS WHERE ORDER_ID=511 AND STATUS_CODE='PIFR' AND REV_SERIES_ID=71 AND ESTIMATED_EFFORT=24 AND STATUS_DESC IS NULL"));
            Assert.Equal(iId.ToString(), oDs.Tables[0].Rows[0]["ORD_LCS_ID"].ToString());
            Assert.Equal("Work In Progress", oDs.Tables[0].Rows[0]["STATUS"]);
            Assert.Equal(CEnum.ReturnCodes.RESULT_DUPLICATE, moProject.ValidateDuplication("PIFR", 71, 511, ref msErr));

            // Moves the status to series 72 with effort 40, a description and a transition type.
            // In the read-back, the first table holds the status row and the second holds the
            // series description, '0-9' for series 72.
            Assert.Equal(Ok, moProject.UpdateLCSRevSeries(511, iId, 72, 40, "PIFR", "Review copy", "TT1", ref msErr));
            oDs = null;
            Assert.Equal(Ok, moProject.GetLcsRevSeriesofProject(511, ref oDs, ref msErr));
            DataRow oRow = oDs.Tables[0].Rows.Cast<DataRow>().Single();
            Assert.Equal(new object[] { "PIFR", 72, 40, "Review copy", "TT1", "Work In Progress" },
                new[] { "STATUS_CODE", "REV_SERIES_ID", "ESTIMATED_EFFORT", "STATUS_DESC", "TRANS_TYPE_CODE", "STATUS" }.Select(c => oRow[c]));
            Assert.Equal("0-9", oDs.Tables[1].Rows[0]["DESCR"]);

            Assert.Equal(Ok, moProject.RemoveProjectLcs(iId, 511, "PIFR", ref msErr));
            // COUNT(*) comes back as a long, hence 0L. With no statuses left, the read returns
            // Empty instead of Success.
            Assert.Equal(0L, Session.Scalar("SELECT COUNT(*) FROM ORDER_LCS WHERE ORDER_ID=511"));
            Assert.Equal(CEnum.ReturnCodes.Empty, moProject.GetLcsRevSeriesofProject(511, ref oDs, ref msErr));
        }

        [Fact]
        public void LifeCycleStatusChangesKeepRevisionSeriesAndRefuseWhatDoesNotFit()
        {
            NewProject(512);
            // A row that already carries the STATUS column (as GetLcsRevSeriesofProject gives it) still gets its id back.
            DataSet oDs = LcsRow(512, "PIFC", 71, 1, true);
            Assert.Equal(Ok, moProject.AddLCSRevSeriesToProject(ref oDs, ref msErr));
            Assert.Equal("", msErr);
            Assert.NotEqual("", oDs.Tables[0].Rows[0]["ORD_LCS_ID"].ToString());
            Assert.Equal("Released", oDs.Tables[0].Rows[0]["STATUS"]);

            // Revision series 0 keeps the one there, a negative one clears it.
            Assert.Equal(Ok, moProject.UpdateLCSRevSeries(512, 0, 0, 5, "PIFC", "", "", ref msErr));
            Assert.Equal(71, Session.Scalar("SELECT REV_SERIES_ID FROM ORDER_LCS WHERE ORDER_ID=512"));
            Assert.Equal(Ok, moProject.UpdateLCSRevSeries(512, 0, -1, 5, "PIFC", "", "", ref msErr));
            Assert.Equal(DBNull.Value, Session.Scalar("SELECT REV_SERIES_ID FROM ORDER_LCS WHERE ORDER_ID=512"));

            oDs = LcsRow(512, "PIFC", 72, 1, false);
            // PIFC is refused even with a different series. Removing PIFR, not yet on the project,
            // is refused too, and the count confirms neither call changed anything.
            Assert.Equal(CEnum.ReturnCodes.Error, moProject.AddLCSRevSeriesToProject(ref oDs, ref msErr));
            Assert.Contains("PIFC is already on the project", msErr);
            Assert.Equal(CEnum.ReturnCodes.Error, moProject.RemoveProjectLcs(0, 512, "PIFR", ref msErr));
            Assert.Contains("PIFR is not on the project", msErr);
            Assert.Equal(1L, Session.Scalar("SELECT COUNT(*) FROM ORDER_LCS WHERE ORDER_ID=512"));

            // A status with no revision series is added without one.
            oDs = LcsRow(512, "PIFR", "", 0, false);
            Assert.Equal(Ok, moProject.AddLCSRevSeriesToProject(ref oDs, ref msErr));
            Assert.Equal(DBNull.Value, Session.Scalar("SELECT REV_SERIES_ID FROM ORDER_LCS WHERE ORDER_ID=512 AND STATUS_CODE='PIFR'"));
        }

        /// <summary>An area row as GetProjectArea gives it.</summary>
        private DataSet AreaRow(int viOrder, string vsCode, string vsDescription)
        {
            // The table comes from GetProjectArea, so it has the real schema and the key that
            // Rows.Find relies on. Its rows are cleared and one new area is added with ORD_AREA_ID
            // 0.
            DataSet oDs = null;
            Assert.Equal(Ok, moProject.GetProjectArea(viOrder, ref oDs, ref msErr));
            oDs.Tables[0].Clear();
            oDs.Tables[0].Rows.Add(0, vsCode, vsDescription, 0);
            return oDs;
        }

        [Fact]
        public void AreasGetTheirResources()
        {
            NewProject(521);
            // PRJ_I is in group 81 and PRJ_E in 81 and 82, so the resources list one row per
            // membership and Outside User appears twice.
            Session.Sql("INSERT INTO ORDER_RES_GROUP (ORDER_ID, USER_GROUP_ID, LOGIN_NAME) VALUES (521, 81, 'PRJ_I'), (521, 81, 'PRJ_E'), (521, 82, 'PRJ_E')");
            DataSet oDs = null;
            Assert.Equal(Ok, moProject.GetAvailable_UserGroups(521, ref oDs, ref msErr));
            Assert.Equal("Checkers,Designers", Column(oDs.Tables[0], "GROUP_DESC"));
            Assert.Equal(Ok, moProject.GetProjectResources(521, ref oDs, ref msErr));
            Assert.Equal("Inside User,Outside User,Outside User", Column(oDs.Tables[0], "USER_NAME"));

            // The next area id is read from CONFIG_PROJ first. AddProject_Area writes it back into
            // the row, so the area's id equals this value.
            int iNext = Convert.ToInt32(Session.Scalar("SELECT PROJ_NEXT_AREACODE_ID FROM CONFIG_PROJ"));
            DataSet oArea = AreaRow(521, "A1", "Area one");
            Assert.Equal(Ok, moProject.AddProject_Area(521, ref oArea, ref msErr));
            Assert.Equal(iNext, oArea.Tables[0].Rows[0]["ORD_AREA_ID"]);
            oArea.Tables[0].Rows[0]["AREA_DESCRIPTION"] = "Area one, north";
            // UpdateProject_Area takes the DataSet by value and saves the edited description,
            // which is checked through Rows.Find on the area id.
            Assert.Equal(Ok, moProject.UpdateProject_Area(521, oArea, ref msErr));
            Assert.Equal(Ok, moProject.GetProjectArea(521, ref oDs, ref msErr));
            Assert.Equal("Area one, north", oDs.Tables[0].Rows.Find(iNext)["AREA_DESCRIPTION"]);

            DataSet oAssigned = null;
            Assert.Equal(Ok, moProject.GetAreaResources(521, iNext, ref oAssigned, ref msErr));
            // Clone copies the schema without rows. Both new resources are marked U and sent with
            // filter flag 1, after which their STATUS reads O and FILTER_TASK_RES_AREA is 1 on the
            // area.
            DataSet oSelected = oAssigned.Clone();
            oSelected.Tables[0].Rows.Add("PRJ_I", "Designers", "Inside User", "U", 81, 0);
            oSelected.Tables[0].Rows.Add("PRJ_E", "Checkers", "Outside User", "U", 82, 0);
            Assert.Equal(Ok, moProject.Assign_Area_Resources(521, iNext, oSelected, oAssigned, 1, ref msErr));
            Assert.Equal("O,O", Column(oSelected.Tables[0], "STATUS"));
            Assert.Equal(1, Session.Scalar("SELECT FILTER_TASK_RES_AREA FROM ORDER_AREA WHERE ORD_AREA_ID=" + iNext));

            Assert.Equal(Ok, moProject.GetAreaResources(521, iNext, ref oAssigned, ref msErr));
            // Worked case: the PRJ_E/82 row is marked D, PRJ_E/81 is added as U and PRJ_I/81 stays
            // O. The area therefore ends with PRJ_E and PRJ_I in group 81 only.
            oSelected.Tables[0].Rows[1]["STATUS"] = "D";
            oSelected.Tables[0].Rows.Add("PRJ_E", "Designers", "Outside User", "U", 81, 0);
            Assert.Equal(Ok, moProject.Assign_Area_Resources(521, iNext, oSelected, oAssigned, 0, ref msErr));
            Assert.Equal(Ok, moProject.GetAreaResources(521, iNext, ref oAssigned, ref msErr));
            Assert.Equal("81PRJ_E,81PRJ_I", string.Join(",", oAssigned.Tables[0].Rows.Cast<DataRow>()
                .Select(r => r["USER_GROUP_ID"] + r["LOGIN_NAME"].ToString()).OrderBy(s => s)));
        }

        [Fact]
        public void AreaCodesMustBeGivenAndUniqueInTheProject()
        {
            NewProject(522);
            DataSet oArea = AreaRow(522, "B1", "First"), oOther = AreaRow(522, "B2", "Second");
            // B1 and B2 are saved first, then a second B1 and a blank code are refused, each with
            // its own catalog message.
            Assert.Equal(Ok, moProject.AddProject_Area(522, ref oArea, ref msErr));
            Assert.Equal(Ok, moProject.AddProject_Area(522, ref oOther, ref msErr));

            DataSet oDuplicate = AreaRow(522, "B1", "Again"), oBlank = AreaRow(522, "", "No code");
            Assert.Equal(CEnum.ReturnCodes.Error, moProject.AddProject_Area(522, ref oDuplicate, ref msErr));
            Assert.Equal(MsgManager.GetMessage("M_5385"), msErr);
            Assert.Equal(CEnum.ReturnCodes.Error, moProject.AddProject_Area(522, ref oBlank, ref msErr));
            Assert.Equal(MsgManager.GetMessage("M_5386"), msErr);

            // Renaming B2 to B1 through an update is refused the same way as a duplicate add, and
            // the table keeps B1 and B2.
            oOther.Tables[0].Rows[0]["AREA_CODE"] = "B1";
            Assert.Equal(CEnum.ReturnCodes.Error, moProject.UpdateProject_Area(522, oOther, ref msErr));
            Assert.Equal(MsgManager.GetMessage("M_5385"), msErr);
            Assert.Equal("B1,B2", Column("SELECT AREA_CODE FROM ORDER_AREA WHERE ORDER_ID=522"));
        }
    }
}
