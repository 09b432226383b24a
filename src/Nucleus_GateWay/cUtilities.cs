using System;
using System.Data;
using System.Windows.Forms;
using Shared;

namespace Nucleus_GateWay
{
    /// <summary>Shows the errors that a gateway update listed in its COMMON_ERRORS table.</summary>
    public class cUtilities
    {
        private Tools moTools;

        public cUtilities(ref Tools roTools)
        {
            moTools = roTools;
        }

        /// <summary>
        /// Turns the COMMON_ERRORS table of roDs into the numbered list the help window shows
        /// (ERROR_NO, ERROR_DESC). Returns the number of errors, or -1 with rsErr when there is none.
        /// </summary>
        public int CreateErrorTable(ref DataSet roDs, ref string rsErr)
        {
            if (roDs == null || !roDs.Tables.Contains("COMMON_ERRORS"))
            {
                rsErr = "No error list was given.";
                return -1;
            }
            DataTable oList = new DataTable("ERROR_LIST");
            oList.Columns.Add("ERROR_NO", typeof(int));
            oList.Columns.Add("ERROR_DESC", typeof(string));
            foreach (DataRow oRow in roDs.Tables["COMMON_ERRORS"].Rows)
                oList.Rows.Add(oList.Rows.Count + 1, oRow["ERROR_DESC"]);
            roDs = new DataSet();
            roDs.Tables.Add(oList);
            return oList.Rows.Count;
        }

        /// <summary>
        /// Where a caller that lists the errors its own way puts its window (list, message, table; it
        /// returns the DialogResult). When none is set, ShowHelpWindow shows its own modal form.
        /// </summary>
        public static Func<DataSet, string, int, DialogResult> HelpWindow;

        /// <summary>A modal window with the message above the rows of table viTable; riResult is the DialogResult.</summary>
        public void ShowHelpWindow(DataSet voDs, string vsMessage, int viTable, ref int riResult)
        {
            if (HelpWindow != null)
            {
                riResult = (int)HelpWindow(voDs, vsMessage, viTable);
                return;
            }
            using (Form oForm = new Form())
            {
                oForm.Text = moTools.ApplicationName;
                oForm.Width = 600;
                oForm.Height = 400;
                oForm.StartPosition = FormStartPosition.CenterParent;
                DataGridView oGrid = new DataGridView
                {
                    Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false,
                    AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill, DataSource = voDs.Tables[viTable]
                };
                Button oOk = new Button { Text = "OK", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
                oForm.Controls.Add(oGrid);
                oForm.Controls.Add(new Label { Text = vsMessage, Dock = DockStyle.Top, Height = 40 });
                oForm.Controls.Add(oOk);
                oForm.AcceptButton = oOk;
                riResult = (int)oForm.ShowDialog();
            }
        }
    }
}
