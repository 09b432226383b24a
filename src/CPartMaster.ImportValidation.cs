/*
 * Checks spreadsheet rows mapped for a bulk part import against master lookup data, and writes
 * per-part attribute values to the database as SQL batches. ValidateBulckImport first confirms
 * every spreadsheet field is mapped and renames the columns of oDsLoc's first table to the mapped
 * field names. It then walks each row, swapping display values for ids, turning YES/NO flags into
 * 1/0 and checking dates and numbers, and collects every problem in oDtError. BulkImportAttributes
 * loads attribute definitions, plants and plant-linked parts in one query call, builds one
 * insert-or-update batch per PART_ATTRIBUTE row, and sends all batches in a single ExecuteSQL
 * call, using NumericLiteral to format numeric cells. Neither public method lets an exception
 * escape: each returns Error and puts the message in its string ref parameter.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Globalization;
using Shared;
using WMsg;

namespace WBizLogics
{
    public partial class CPartMaster
    {
        /// <summary>
        /// Returns Success only when the mapping is complete and no row produced an error. oDsLoc's
        /// first table is changed in place, so on success its rows hold ids and 0/1 flags ready for
        /// saving. Structural problems such as no file, an unmapped field or a missing required
        /// column stop at once with a message in ValidateMappingMsg. Per-row problems are all
        /// gathered into oDtError first and then reported as one summary message. oDtError needs
        /// SL_NO and ERROR columns, and oDsMasterData must hold every lookup table named below.
        /// </summary>
        public CEnum.ReturnCodes ValidateBulckImport(ref DataSet oDsMasterData, ref DataSet oDsLoc, ref DataView oViewExcel, ref DataView oViewExcelCustProperty, ref DataTable oDtError, ref string ValidateMappingMsg)
        {
            DataRow orw;
            DataRow orw1 = null;
            DataRow[] orws;
            // Set to 1 by any recorded error and read only after all rows are checked, so one bad
            // cell does not stop the rest of the sheet from being checked.
            int flag = 0;
            DataRow newRow;
            // Running serial for the SL_NO column. It starts at 1 and goes up by one for every
            // error row added, so errors are numbered in the order found, across the column
            // renaming step and all data rows.
            int i = 1;
            string ErrorString = string.Empty;
            // Stays Error unless the try block reaches its end with no errors.
            CEnum.ReturnCodes ReturnCode =CEnum.ReturnCodes.Error;


            CEnum.ReturnCodes ReturnCodeError = CEnum.ReturnCodes.Error;

            try
            {
                if (oDsMasterData != null && oDsMasterData.Tables.Count > 0 && oDsMasterData.Tables[0].Rows.Count > 0)
                    orw1 = oDsMasterData.Tables[0].Rows[0];

                // Checks the underlying table's row count, not the view's, so a view filtered down
                // to nothing still passes here.
                if (oViewExcel == null || oViewExcel.Table.Rows.Count == 0)
                {
                    throw new Exception("Please select an excel file.");
                }


                // Each mapping row must have a LINK value; the first empty one ends validation
                // with this message.
                foreach (DataRowView drow in oViewExcel)
                {
                    if (drow["LINK"].ToString().Equals(string.Empty))
                        throw new Exception("Please map all the wrench fields with excel.");
                }

                foreach (DataRowView drow in oViewExcelCustProperty)
                {

                    // Rows.Find searches by the primary key of the view's table, so that table
                    // needs a key set. A LINK with no matching key means the sheet lacks a mapped
                    // column.
                    orw = oViewExcel.Table.Rows.Find(drow["LINK"]);
                    if (orw == null)
                        throw new Exception("Selected Excel file sheet does not contains required columns. Please select different file/sheet to continue.");

                    // Renaming only happens when oDsLoc has a first table with columns; otherwise
                    // the mapping rows are only checked against the excel table.
                    if (oDsLoc != null && oDsLoc.Tables.Count > 0 && oDsLoc.Tables[0].Columns.Count > 0)
                    {
                        try
                        {

                            // LINK holds a 1-based column position, so "3" renames index 2 of
                            // oDsLoc's first table to the field name in ORGINAL. A non-numeric
                            // LINK, a position past the last column, or a name already used by
                            // another column throws. The catch logs any of these as a name
                            // conflict instead of stopping.
                            oDsLoc.Tables[0].Columns[Convert.ToInt32(drow["LINK"].ToString()) - 1].ColumnName = drow["ORGINAL"].ToString();

                        }
                        catch
                        {
                            ErrorString = "Column name conflicts with Wrecnch field name. (" + drow["ORGINAL"].ToString() + ") ";
                            newRow = oDtError.NewRow();
                            newRow["SL_NO"] = i;
                            newRow["ERROR"] = ErrorString;
                            oDtError.Rows.Add(newRow);
                            i++;
                            flag = 1;
                        }
                    }
                }





                // These four fields must exist after renaming, and a missing one ends validation
                // before any row is read. The optional fields read below (source, vendor, team,
                // shape, flags, dates, cost and dimensions) are read by name with no such check,
                // so a missing one throws from the indexer and its message is what the caller
                // gets.
                if (!oDsLoc.Tables[0].Columns.Contains("PART_NO"))
                    throw new Exception("Please map Part Number.");
                if (!oDsLoc.Tables[0].Columns.Contains("REV_SERIES_ID"))
                    throw new Exception("Please map Revision series.");
                if (!oDsLoc.Tables[0].Columns.Contains("UOM_CODE"))
                    throw new Exception("Please map Unit of Measurement.");
                if (!oDsLoc.Tables[0].Columns.Contains("GENO_KEY"))
                    throw new Exception("Please map genealogy.");
                // Values written for YES and NO in IS_DESIGN_DRIVEN; the other flag columns write
                // the same 0 and 1 as literals.
                int iNo = 0;
                int iYes = 1;
                foreach (DataRow dr in oDsLoc.Tables[0].Rows)
                {
                    try
                    {
                        orws = new DataRow[1];
                        string part_nos = string.Empty;
                        part_nos = dr["PART_NO"].ToString();
                        // A match means the part number already exists in PART_MASTER, so the row
                        // is logged as a duplicate. Checking continues with the row's other fields
                        // so that all of its errors are listed.
                        orws = oDsMasterData.Tables["PART_MASTER"].Select("PART_NO = '" + CAccessGateway.CompileSQL(dr["PART_NO"].ToString()) + "'");
                        if (orws.Length != 0)
                        {
                            ErrorString = "Invalid Part,Number Duplictes (" + part_nos + ") ";
                            newRow = oDtError.NewRow();
                            newRow["SL_NO"] = i;
                            newRow["ERROR"] = ErrorString;
                            oDtError.Rows.Add(newRow);
                            i++;
                            flag = 1;
                        }

                        orws = new DataRow[1];
                        // GENO_KEY arrives as the genealogy text. When it matches GENEALOGY_STRING
                        // it is overwritten with that genealogy's key, so after this step the
                        // column holds a key rather than text; with several matches the first is
                        // used.
                        orws = oDsMasterData.Tables["PART_GENEALOGY"].Select("GENEALOGY_STRING = '" + CAccessGateway.CompileSQL(dr["GENO_KEY"].ToString()) + "'");
                        if (orws.Length != 0)
                        {
                            dr["GENO_KEY"] = orws[0]["GENO_KEY"];
                        }
                        else
                        {
                            // An unmatched genealogy stays as its original text; the flag set here
                            // keeps the method from returning Success.
                            ErrorString = "Invalid Geneology of part no : " + part_nos + " (" + dr["GENO_KEY"].ToString() + ") ";
                            newRow = oDtError.NewRow();
                            newRow["SL_NO"] = i;
                            newRow["ERROR"] = ErrorString;
                            oDtError.Rows.Add(newRow);
                            i++;
                            flag = 1;
                        }

                        orws = new DataRow[1];
                        // Same pattern as genealogy: the revision series name is looked up and
                        // replaced by its REV_SERIES_ID.
                        orws = oDsMasterData.Tables["REV_SERIES_HDR_MST"].Select("REV_SERIES = '" + CAccessGateway.CompileSQL(dr["REV_SERIES_ID"].ToString()) + "' ");
                        if (orws.Length != 0)
                        {
                            dr["REV_SERIES_ID"] = orws[0]["REV_SERIES_ID"];
                        }
                        else
                        {
                            ErrorString = "Invalid Revision Series of part no: " + part_nos + " (" + dr["REV_SERIES_ID"].ToString() + ") ";
                            newRow = oDtError.NewRow();
                            newRow["SL_NO"] = i;
                            newRow["ERROR"] = ErrorString;
                            oDtError.Rows.Add(newRow);
                            i++;
                            flag = 1;
                        }
                        // UOM is optional per row even though the column itself is required: an
                        // empty cell skips the lookup and stays empty.
                        if(dr["UOM_CODE"].ToString() != string.Empty)
                        {
                            orws = new DataRow[1];
                            orws = oDsMasterData.Tables["UOM_MSTR"].Select("UOM = '" + CAccessGateway.CompileSQL(dr["UOM_CODE"].ToString()) + "'");
                            if (orws.Length != 0)
                            {
                                // The stored UOM_CODE text is passed through CompileSQL before it
                                // is written back into the row.
                                dr["UOM_CODE"] = CAccessGateway.CompileSQL(orws[0]["UOM_CODE"].ToString());
                            }
                            else
                            {
                                ErrorString = "Invalid UOM of part no : " + part_nos + " (" + dr["UOM_CODE"].ToString() + ") ";
                                newRow = oDtError.NewRow();
                                newRow["SL_NO"] = i;
                                newRow["ERROR"] = ErrorString;
                                oDtError.Rows.Add(newRow);
                                i++;
                                flag = 1;
                            }
                        }
                       
                        // Source, vendor, workflow team and shape share one rule. An empty cell is
                        // accepted and left empty; a filled cell must match its master table by
                        // name or code, and is then replaced by the master's value.
                        if(dr["SOURCE_ID"].ToString() != string.Empty)
                        {
                            orws = new DataRow[1];
                            orws = oDsMasterData.Tables["SOURCE_MASTER"].Select("SOURCE_NAME = '" + CAccessGateway.CompileSQL(dr["SOURCE_ID"].ToString()) + "'");
                            if (orws.Length != 0)
                            {
                                dr["SOURCE_ID"] = orws[0]["SOURCE_ID"];
                            }
                            else
                            {
                                ErrorString = "Invalid Source of part no : " + part_nos + " (" + dr["SOURCE_ID"].ToString() + ") ";
                                newRow = oDtError.NewRow();
                                newRow["SL_NO"] = i;
                                newRow["ERROR"] = ErrorString;
                                oDtError.Rows.Add(newRow);
                                i++;
                                flag = 1;
                            }
                        }

                        // DataTable filter comparisons follow the table's CaseSensitive setting,
                        // which is off by default, so a cell differing only in letter case can
                        // match. Writing back the master's VENDOR_NAME then stores the master's
                        // spelling, since the vendor name itself is kept rather than an id.
                        if (dr["VENDOR_NAME"].ToString() != string.Empty)
                        {
                            orws = new DataRow[1];
                            orws = oDsMasterData.Tables["VENDOR_HDR_MST"].Select("VENDOR_NAME = '" + CAccessGateway.CompileSQL(dr["VENDOR_NAME"].ToString()) + "'");
                            if (orws.Length != 0)
                            {
                                dr["VENDOR_NAME"] = orws[0]["VENDOR_NAME"];
                            }
                            else
                            {
                                ErrorString = "Invalid Vendor of part no : " + part_nos + " (" + dr["VENDOR_NAME"].ToString() + ") ";
                                newRow = oDtError.NewRow();
                                newRow["SL_NO"] = i;
                                newRow["ERROR"] = ErrorString;
                                oDtError.Rows.Add(newRow);
                                i++;
                                flag = 1;
                            }
                        }

                        if (dr["WORK_FLOW_TEAM_ID"].ToString() != string.Empty)
                        {
                            orws = new DataRow[1];
                            // Matched on team name, stored as WF_TEAM_ID.
                            orws = oDsMasterData.Tables["WF_TEAM_MST"].Select("WF_TEAM_NAME = '" + CAccessGateway.CompileSQL(dr["WORK_FLOW_TEAM_ID"].ToString()) + "'");
                            if (orws.Length != 0)
                            {
                                dr["WORK_FLOW_TEAM_ID"] = orws[0]["WF_TEAM_ID"];
                            }
                            else
                            {

                                ErrorString = "Invalid  Work flow team of part no : " + part_nos + " (" + dr["WORK_FLOW_TEAM_ID"].ToString() + ") ";
                                newRow = oDtError.NewRow();
                                newRow["SL_NO"] = i;
                                newRow["ERROR"] = ErrorString;
                                oDtError.Rows.Add(newRow);
                                i++;
                                flag = 1;
                            }
                        }


                        if (dr["SHAPE_ID"].ToString() != string.Empty)
                        {
                            orws = new DataRow[1];
                            // Matched on SHAPE_CODE, stored as SHAPE_ID.
                            orws = oDsMasterData.Tables["SHAPE_MASTER"].Select("SHAPE_CODE = '" + CAccessGateway.CompileSQL(dr["SHAPE_ID"].ToString()) + "'");
                            if (orws.Length != 0)
                            {
                                dr["SHAPE_ID"] = orws[0]["SHAPE_ID"];
                            }
                            else
                            {

                                ErrorString = "Invalid  Shape of part no : " + part_nos + " (" + dr["SHAPE_ID"].ToString() + ") ";
                                newRow = oDtError.NewRow();
                                newRow["SL_NO"] = i;
                                newRow["ERROR"] = ErrorString;
                                oDtError.Rows.Add(newRow);
                                i++;
                                flag = 1;
                            }
                        }                       

                        // Flags accept YES or NO in any letter case because the value is
                        // upper-cased before comparing. "yes" and "Yes" give 1 and "No" gives 0,
                        // while "Y" or "true" is logged as invalid and left unchanged. An empty
                        // cell defaults to 0.
                        if (dr["IS_DESIGN_DRIVEN"].ToString() != string.Empty)
                        {
                            if (dr["IS_DESIGN_DRIVEN"].ToString().ToUpper() == "YES")
                            {
                                dr["IS_DESIGN_DRIVEN"] = iYes;

                            }
                            else if (dr["IS_DESIGN_DRIVEN"].ToString().ToUpper() == "NO")
                            {
                                dr["IS_DESIGN_DRIVEN"] = iNo;

                            }
                            else
                            {

                                ErrorString = "Invalid  Input 'Is Design Driven' of part no : " + part_nos;
                                newRow = oDtError.NewRow();
                                newRow["SL_NO"] = i;
                                newRow["ERROR"] = ErrorString;
                                oDtError.Rows.Add(newRow);
                                i++;
                                flag = 1;
                            }
                        }
                        else
                        {
                            dr["IS_DESIGN_DRIVEN"] = iNo;
                        }


                        // Same YES/NO rule as above, writing 1 or 0 directly; the approval,
                        // circuit reference, assembly and workflow flags below repeat it.
                        if (dr["IS_CONFIGURABLE"].ToString() != string.Empty)
                        {
                            if (dr["IS_CONFIGURABLE"].ToString().ToUpper() == "YES")
                            {
                                dr["IS_CONFIGURABLE"] = 1;

                            }
                            else if (dr["IS_CONFIGURABLE"].ToString().ToUpper() == "NO")
                            {
                                dr["IS_CONFIGURABLE"] = 0;

                            }
                            else
                            {

                                ErrorString = "Invalid  Input 'Is Configurable' of part no : " + part_nos;
                                newRow = oDtError.NewRow();
                                newRow["SL_NO"] = i;
                                newRow["ERROR"] = ErrorString;
                                oDtError.Rows.Add(newRow);
                                i++;
                                flag = 1;
                            }
                        }
                        else
                        {
                            dr["IS_CONFIGURABLE"] = 0;
                        }

                        if (dr["IS_APPROVAL_REQD"].ToString() != string.Empty)
                        {
                            if (dr["IS_APPROVAL_REQD"].ToString().ToUpper() == "YES")
                            {
                                dr["IS_APPROVAL_REQD"] = 1;

                            }
                            else if (dr["IS_APPROVAL_REQD"].ToString().ToUpper() == "NO")
                            {
                                dr["IS_APPROVAL_REQD"] = 0;

                            }
                            else
                            {

                                ErrorString = "Invalid  Input 'Is Approval Required' of part no : " + part_nos;
                                newRow = oDtError.NewRow();
                                newRow["SL_NO"] = i;
                                newRow["ERROR"] = ErrorString;
                                oDtError.Rows.Add(newRow);
                                i++;
                                flag = 1;
                            }
                        }
                        else
                        {
                            dr["IS_APPROVAL_REQD"] = 0;
                        }

                        if (dr["IS_CIR_REF_REQD"].ToString() != string.Empty)
                        {
                            if (dr["IS_CIR_REF_REQD"].ToString().ToUpper() == "YES")
                            {
                                dr["IS_CIR_REF_REQD"] = 1;

                            }
                            else if (dr["IS_CIR_REF_REQD"].ToString().ToUpper() == "NO")
                            {
                                dr["IS_CIR_REF_REQD"] = 0;

                            }
                            else
                            {

                                ErrorString = "Invalid  Input 'Is Circuit Ref Required' of part no : " + part_nos;
                                newRow = oDtError.NewRow();
                                newRow["SL_NO"] = i;
                                newRow["ERROR"] = ErrorString;
                                oDtError.Rows.Add(newRow);
                                i++;
                                flag = 1;
                            }
                        }
                        else
                        {
                            dr["IS_CIR_REF_REQD"] = 0;
                        }

                        if (dr["IS_ASSEMBLY"].ToString() != string.Empty)
                        {
                            if (dr["IS_ASSEMBLY"].ToString().ToUpper() == "YES")
                            {
                                dr["IS_ASSEMBLY"] = 1;

                            }
                            else if (dr["IS_ASSEMBLY"].ToString().ToUpper() == "NO")
                            {
                                dr["IS_ASSEMBLY"] = 0;

                            }
                            else
                            {

                                ErrorString = "Invalid  Input 'Is Assembly' of part no : " + part_nos;
                                newRow = oDtError.NewRow();
                                newRow["SL_NO"] = i;
                                newRow["ERROR"] = ErrorString;
                                oDtError.Rows.Add(newRow);
                                i++;
                                flag = 1;
                            }
                        }
                        else
                        {
                            dr["IS_ASSEMBLY"] = 0;
                        }

                        if (dr["IS_WF_REQD"].ToString() != string.Empty)
                        {
                            if (dr["IS_WF_REQD"].ToString().ToUpper() == "YES")
                            {
                                dr["IS_WF_REQD"] = 1;

                            }
                            else if (dr["IS_WF_REQD"].ToString().ToUpper() == "NO")
                            {
                                dr["IS_WF_REQD"] = 0;

                            }
                            else
                            {

                                ErrorString = "Invalid  Input 'Is Workflow required' of part no : " + part_nos;
                                newRow = oDtError.NewRow();
                                newRow["SL_NO"] = i;
                                newRow["ERROR"] = ErrorString;
                                oDtError.Rows.Add(newRow);
                                i++;
                                flag = 1;
                            }
                        }
                        else
                        {
                            dr["IS_WF_REQD"] = 0;
                        }
                        DateTime dtTime;
                        // End of life and created-on dates are only checked, not converted, so the
                        // row keeps its original text. DateTime.TryParse uses the current culture,
                        // so whether a day-first or month-first text passes depends on the
                        // machine's settings.
                        if (dr["END_OF_LIFE"].ToString() != string.Empty)
                        {
                            if (!DateTime.TryParse(dr["END_OF_LIFE"].ToString(), out dtTime))
                            {
                                ErrorString = "Invalid  End of Life  of part no : " + part_nos;
                                newRow = oDtError.NewRow();
                                newRow["SL_NO"] = i;
                                newRow["ERROR"] = ErrorString;
                                oDtError.Rows.Add(newRow);
                                i++;
                                flag = 1;

                            }

                        }

                        if (dr["CREATED_ON"].ToString() != string.Empty)
                        {
                            if (!DateTime.TryParse(dr["CREATED_ON"].ToString(), out dtTime))
                            {
                                ErrorString = "Invalid Created On  of part no : " + part_nos;
                                newRow = oDtError.NewRow();
                                newRow["SL_NO"] = i;
                                newRow["ERROR"] = ErrorString;
                                oDtError.Rows.Add(newRow);
                                i++;
                                flag = 1;

                            }

                        }

                        // dPrice only receives the parsed number to satisfy TryParse. The value is
                        // discarded and the cell keeps its text. Cost and the nine dimension
                        // values are each checked only when non-empty, using the current culture's
                        // number format.
                        double dPrice = 0;
                        if (dr["COST"].ToString() != string.Empty)
                        {
                            if (!Double.TryParse(dr["COST"].ToString(), out dPrice))
                            {
                                ErrorString = "Invalid Cost of part no : " + part_nos;
                                newRow = oDtError.NewRow();
                                newRow["SL_NO"] = i;
                                newRow["ERROR"] = ErrorString;
                                oDtError.Rows.Add(newRow);
                                i++;
                                flag = 1;
                            }
                        }

                        // Dimension values 1 to 9 each repeat the cost check, with their own
                        // message.
                        if (dr["DIM_VALUE_1"].ToString() != string.Empty)
                        {
                            if (!Double.TryParse(dr["DIM_VALUE_1"].ToString(), out dPrice))
                            {
                                ErrorString = "Invalid  Shape Dimension Value 1 of part no : " + part_nos;
                                newRow = oDtError.NewRow();
                                newRow["SL_NO"] = i;
                                newRow["ERROR"] = ErrorString;
                                oDtError.Rows.Add(newRow);
                                i++;
                                flag = 1;
                            }
                        }

                        if (dr["DIM_VALUE_2"].ToString() != string.Empty)
                        {
                            if (!Double.TryParse(dr["DIM_VALUE_2"].ToString(), out dPrice))
                            {
                                ErrorString = "Invalid  Shape Dimension Value 2  of part no : " + part_nos;
                                newRow = oDtError.NewRow();
                                newRow["SL_NO"] = i;
                                newRow["ERROR"] = ErrorString;
                                oDtError.Rows.Add(newRow);
                                i++;
                                flag = 1;
                            }
                        }

                        if (dr["DIM_VALUE_3"].ToString() != string.Empty)
                        {
                            if (!Double.TryParse(dr["DIM_VALUE_3"].ToString(), out dPrice))
                            {
                                ErrorString = "Invalid Shape Dimension Value 3  of part no : " + part_nos;
                                newRow = oDtError.NewRow();
                                newRow["SL_NO"] = i;
                                newRow["ERROR"] = ErrorString;
                                oDtError.Rows.Add(newRow);
                                i++;
                                flag = 1;
                            }
                        }

                        if (dr["DIM_VALUE_4"].ToString() != string.Empty)
                        {
                            if (!Double.TryParse(dr["DIM_VALUE_4"].ToString(), out dPrice))
                            {
                                ErrorString = "Invalid  Shape Dimension Value 4  of part no : " + part_nos;
                                newRow = oDtError.NewRow();
                                newRow["SL_NO"] = i;
                                newRow["ERROR"] = ErrorString;
                                oDtError.Rows.Add(newRow);
                                i++;
                                flag = 1;
                            }
                        }

                        if (dr["DIM_VALUE_5"].ToString() != string.Empty)
                        {
                            if (!Double.TryParse(dr["DIM_VALUE_5"].ToString(), out dPrice))
                            {
                                ErrorString = "Invalid  Shape Dimension Value 5 of part no : " + part_nos;
                                newRow = oDtError.NewRow();
                                newRow["SL_NO"] = i;
                                newRow["ERROR"] = ErrorString;
                                oDtError.Rows.Add(newRow);
                                i++;
                                flag = 1;
                            }
                        }

                        if (dr["DIM_VALUE_6"].ToString() != string.Empty)
                        {
                            if (!Double.TryParse(dr["DIM_VALUE_6"].ToString(), out dPrice))
                            {
                                ErrorString = "Invalid  Shape Dimension Value 6 of part no : " + part_nos;
                                newRow = oDtError.NewRow();
                                newRow["SL_NO"] = i;
                                newRow["ERROR"] = ErrorString;
                                oDtError.Rows.Add(newRow);
                                i++;
                                flag = 1;
                            }
                        }

                        if (dr["DIM_VALUE_7"].ToString() != string.Empty)
                        {
                            if (!Double.TryParse(dr["DIM_VALUE_7"].ToString(), out dPrice))
                            {
                                ErrorString = "Invalid  Shape Dimension Value 7  of part no : " + part_nos;
                                newRow = oDtError.NewRow();
                                newRow["SL_NO"] = i;
                                newRow["ERROR"] = ErrorString;
                                oDtError.Rows.Add(newRow);
                                i++;
                                flag = 1;
                            }
                        }

                        if (dr["DIM_VALUE_8"].ToString() != string.Empty)
                        {
                            if (!Double.TryParse(dr["DIM_VALUE_8"].ToString(), out dPrice))
                            {
                                ErrorString = "Invalid  Shape Dimension Value 8  of part no : " + part_nos;
                                newRow = oDtError.NewRow();
                                newRow["SL_NO"] = i;
                                newRow["ERROR"] = ErrorString;
                                oDtError.Rows.Add(newRow);
                                i++;
                                flag = 1;
                            }
                        }

                        if (dr["DIM_VALUE_9"].ToString() != string.Empty)
                        {
                            if (!Double.TryParse(dr["DIM_VALUE_9"].ToString(), out dPrice))
                            {
                                ErrorString = "Invalid  Shape Dimension Value 9  of part no : " + part_nos;
                                newRow = oDtError.NewRow();
                                newRow["SL_NO"] = i;
                                newRow["ERROR"] = ErrorString;
                                oDtError.Rows.Add(newRow);
                                i++;
                                flag = 1;
                            }
                        }
                        // Sets the class field iRet to 0 after each row finishes its checks.
                        iRet = 0;
                    }
                    catch (Exception ex)
                    {
                        // Any exception inside one row's checks, such as a missing column or
                        // lookup table, is rethrown with its message only and ends the whole loop.
                        // The outer catch then puts that message into ValidateMappingMsg.
                        throw new Exception(ex.Message);
                    }
                }
                // Raised only after every row is checked, so oDtError already lists all problems
                // when this summary message is set.
                if (flag == 1)
                {
                    throw new Exception("Failed to Import. For details see the error list.");
                }
                ReturnCode = CEnum.ReturnCodes.Success;
            }
            catch (Exception ex)
            {
                // Every failure path lands here: the message goes to the caller through
                // ValidateMappingMsg and Error is returned. Rows already added to oDtError and
                // changes already made to oDsLoc are kept.
                ValidateMappingMsg = ex.Message;
            }
            finally
            {

            }
            return ReturnCode;
        }

        /// <summary>
        /// Turns a cell or default value into a plain number for SQL text, or throws. The value is
        /// read as invariant text, trimmed, parsed as a decimal with NumberStyles.Float, then
        /// written back in invariant form. Float allows a sign, a decimal point and an exponent but
        /// no thousands separator. So " 3.50 " gives "3.50" and "1e3" gives "1000", while "1,000"
        /// or "abc" throws with the text in the message. Because this runs while batches are being
        /// built, a throw stops BulkImportAttributes before any SQL is sent.
        /// </summary>
        private static string NumericLiteral(object value)
        {
            decimal number;
            string text = Convert.ToString(value, CultureInfo.InvariantCulture).Trim();
            if (!decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                throw new Exception("Invalid numeric value (" + text + ").");
            return number.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Writes the attribute values in oDsPart's PART_ATTRIBUTE table to
        /// OBJECT_ATTRIBUTE_VALUES, one row per part and plant. Each source row gives a plant code
        /// in PLANT_ID and a part number in OBJECT_ID. Every column from index 2 on whose name
        /// matches an ATTRIBUTE_NAME becomes a column of the insert or update. Returns Success with
        /// a fixed message, or Error with the failure text in CreateMsg. With a null oDsPart or an
        /// empty PART_ATTRIBUTE table nothing is written and Success is still returned.
        /// </summary>
        public CEnum.ReturnCodes BulkImportAttributes(ref DataSet oDsPart, ref string CreateMsg)
        {
            string rData = null;
            string Sql = "";
            int PlantID = 0;
            int Update = 0;
            int Ext = 0;
            string sqLFields = "";
            string sqlValues = "";
            string[] strSQL = new string[1];
            bool CanSelect = false;
            DataSet dsDest = new DataSet();
            string sMsg = "";
            string[] strQry = null;
            string[] strArySql = new string[3];
            int iPartID = 0;
            iRet = 0;
            CEnum.ReturnCodes retCode = CEnum.ReturnCodes.Error;
            CEnum.ReturnCodes ret = CEnum.ReturnCodes.Error;
            try
            {
                // Shows a status message and a wait cursor while the import runs.
                oTools.Msg("Importing Attributes, please wait...");
                Cursor.Current = Cursors.WaitCursor;
                // The three queries go to GetData in one call and come back as tables in array
                // order. The table names set below depend on that order, so adding or moving a
                // query means changing both places.
                strArySql[0] = "*,Select ATTRIBUTE_NAME,DATA_TYPE,DEFAULT_VALUE FROM ATTRIBUTE_MASTER";
                strArySql[1] = "*,SELECT PLANT_ID,PLANT_CODE FROM PLANT_MASTER";
                // Only parts that are already linked to some plant as object type 2 are loaded. A
                // part number without such a link finds no id, and the row is written for id 0.
                strArySql[2] = "*,select PM.PART_NO AS PART_NO,PM.PART_ID AS PART_ID,PO.PLANT_ID,PO.OPERATION_TYPE AS IS_EXTENDED FROM PART_MASTER PM INNER JOIN PLANT_OBJECTS PO ON PM.PART_ID = PO.OBJECT_ID AND PO.OBJECT_TYPE = 2 ";
                ret = CAccessGateway.GetData(strArySql, ref dsDest, ref sMsg);
                if (ret == CEnum.ReturnCodes.Error)
                {
                    throw new Exception(sMsg);
                }
                dsDest.Tables[0].TableName = "ATTRIBUTE_MASTER";
                dsDest.Tables[1].TableName = "PLANT_MASTER";
                dsDest.Tables[2].TableName = "PART_MASTER";
                if (oDsPart != null && oDsPart.Tables.Count > 0 && oDsPart.Tables["PART_ATTRIBUTE"].Rows.Count > 0)
                {
                                int rCount = 0;
                                // One batch string per source row; rCount walks the array in step
                                // with the rows.
                                strQry = new string[oDsPart.Tables["PART_ATTRIBUTE"].Rows.Count];
                                iRet = 0;
                                foreach (DataRow dr in oDsPart.Tables["PART_ATTRIBUTE"].Rows)
                                {
                                    // The field list and the values list both start with the four
                                    // key columns in the same order. Each attribute appends to
                                    // both in the same step, which keeps them aligned for the
                                    // INSERT.
                                    sqLFields = "OBJECT_TYPE,OBJECT_ID,OBJECT_REV_NO,PLANT_ID";
                                    PlantID = 0;
                                    iPartID = 0;
                                    // The PLANT_ID cell holds a plant code, turned here into the
                                    // numeric id. With no match, or an id that does not parse,
                                    // PlantID stays 0; with several matches the last one wins.
                                    foreach (DataRow dr1 in dsDest.Tables["PLANT_MASTER"].Select("PLANT_CODE= '" + oTools.CompileSQL(dr["PLANT_ID"].ToString()) + "'"))
                                    {
                                        int.TryParse(dr1["PLANT_ID"].ToString(), out PlantID);
                                    }
                                    // The OBJECT_ID cell holds a part number; the last matching
                                    // row supplies PART_ID and its IS_EXTENDED value.
                                    foreach (DataRow dr2 in dsDest.Tables["PART_MASTER"].Select("PART_NO= '" + oTools.CompileSQL(dr["OBJECT_ID"].ToString()) + "'"))
                                    {
                                        int.TryParse(dr2["PART_ID"].ToString(), out iPartID);
                                        int.TryParse(dr2["IS_EXTENDED"].ToString(), out Ext);
                                    }
                                    // For part id 15 and plant id 3 the values start as
                                    // "2,15,0,3", matching OBJECT_TYPE, OBJECT_ID, OBJECT_REV_NO
                                    // and PLANT_ID.
                                    sqlValues = "2," + iPartID.ToString() + ",0," + PlantID.ToString() + "" ?? "";                                    
                                    // The update rewrites the key columns with the same values it
                                    // filters on, so each attribute only needs to add a ",
                                    // name=value" pair.
                                    Sql = " UPDATE OBJECT_ATTRIBUTE_VALUES SET OBJECT_TYPE =2,OBJECT_REV_NO = 0" + ",OBJECT_ID =" + iPartID + ",PLANT_ID=" + PlantID;

                                    // Starts at index 2, so the first two columns are never
                                    // treated as attributes. A column whose name is not in
                                    // ATTRIBUTE_MASTER is skipped and not written.
                                    for (int iColumn = 2; iColumn < oDsPart.Tables["PART_ATTRIBUTE"].Columns.Count; iColumn++)
                                    {
                                        // The trimmed column name goes into both statements as the
                                        // target column name, so it must also be a column of
                                        // OBJECT_ATTRIBUTE_VALUES or the batch fails when run.
                                        rData = oDsPart.Tables["PART_ATTRIBUTE"].Columns[iColumn].ColumnName.ToString().Trim();
                                        foreach (DataRow dr1 in dsDest.Tables["ATTRIBUTE_MASTER"].Select("ATTRIBUTE_NAME ='" + oTools.CompileSQL(rData) + "'"))
                                        {
                                            // DATA_TYPE 0 and 2 are written as bare numbers. A
                                            // filled cell is formatted by NumericLiteral: " 3.50 "
                                            // gives ",3.50" in the values and "=3.50" in the
                                            // update. An empty cell falls back to the attribute's
                                            // DEFAULT_VALUE, or to null when that is empty too.
                                            if (dr1["DATA_TYPE"].ToString() == "0" || dr1["DATA_TYPE"].ToString() == "2")
                                            {
                                                sqLFields += "," + rData;
                                            Sql += ",";
                                            Sql += rData + "=";
                                            if (dr[rData].ToString() != "")
                                                {
                                                    sqlValues += "," + NumericLiteral(dr[rData]);
                                                Sql += NumericLiteral(dr[rData]);
                                            }
                                            else
                                                {
                                                    if (dr1["DEFAULT_VALUE"].ToString() == "")
                                                    {
                                                        sqlValues += ",null";
                                                    Sql += "null";
                                                }
                                                    else
                                                    {
                                                        sqlValues += "," + NumericLiteral(dr1["DEFAULT_VALUE"]);
                                                    Sql += NumericLiteral(dr1["DEFAULT_VALUE"]);
                                                }
                                                }
                                            }
                                            // DATA_TYPE 1 is written as a Unicode string literal,
                                            // using the cell first, then the default, then null.
                                            if (dr1["DATA_TYPE"].ToString() == "1")
                                            {
                                                sqLFields += "," + rData;
                                                Sql += ",";
                                                Sql += rData + "=";
                                                if (dr[rData].ToString() != "")
                                                {
                                                    // Text goes through oTools.CompileSQL before it is
                                                    // placed between the quotes.
                                                    sqlValues += ",N'" + oTools.CompileSQL(dr[rData].ToString()) + "'";
                                                    Sql += "N'" + oTools.CompileSQL(dr[rData].ToString()) + "'";
                                                }
                                                else
                                                {
                                                    if (dr1["DEFAULT_VALUE"].ToString() == "")
                                                    {
                                                        sqlValues += ",null";
                                                        Sql += "null";
                                                    }
                                                    else
                                                    {
                                                        sqlValues += ",N'" + oTools.CompileSQL(dr1["DEFAULT_VALUE"].ToString()) + "'";
                                                        Sql += "N'" + oTools.CompileSQL(dr1["DEFAULT_VALUE"].ToString()) + "'";
                                                    }
                                                }
                                            }
                                            //Date time
                                            if (dr1["DATA_TYPE"].ToString() == "3")
                                            {

                                                // DATA_TYPE 3 values are read with
                                                // Convert.ToDateTime, which uses the current culture
                                                // for text. They are written in the "yyyy/MMM/dd
                                                // HH:mm" pattern with en-US month abbreviations. A
                                                // cell that cannot be read as a date throws and
                                                // stops the whole import. A DATA_TYPE other than 0
                                                // to 3 matches no branch, so that attribute is left
                                                // out.
                                                sqLFields += "," + rData;
                                                Sql += ",";
                                                Sql += rData + "=";
                                                if (dr[rData].ToString() != "")
                                                {
                                                    sqlValues += ",N'" + Convert.ToDateTime(dr[rData]).ToString("yyyy/MMM/dd HH:mm", CultureInfo.CreateSpecificCulture("en-US")) + "'";
                                                    Sql += "N'" + Convert.ToDateTime(dr[rData]).ToString("yyyy/MMM/dd HH:mm", CultureInfo.CreateSpecificCulture("en-US")) + "'";
                                                }
                                                else
                                                {
                                                    if (dr1["DEFAULT_VALUE"].ToString() == "")
                                                    {
                                                        sqlValues += ",null";
                                                        Sql += "null";
                                                    }
                                                    else
                                                    {
                                                        sqlValues += ",N'" + Convert.ToDateTime(dr1["DEFAULT_VALUE"]).ToString("yyyy/MMM/dd HH:mm", CultureInfo.CreateSpecificCulture("en-US")) + "'";
                                                        Sql += "N'" + Convert.ToDateTime(dr1["DEFAULT_VALUE"]).ToString("yyyy/MMM/dd HH:mm", CultureInfo.CreateSpecificCulture("en-US")) + "'";
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // The update and the existence check are keyed by the part's
                                    // OBJECT_TYPE 2, OBJECT_ID and PLANT_ID.
                                    Sql += " WHERE OBJECT_TYPE = 2 AND OBJECT_ID =" + iPartID + " AND PLANT_ID = " + PlantID;
                                    // Each batch first checks for an existing attribute row for
                                    // this part and plant. If there is none, it inserts one, and
                                    // adds a PLANT_OBJECTS link of type 2 with OPERATION_TYPE 1
                                    // when the part has none for that plant. Otherwise it runs the
                                    // UPDATE built above.
                                    strQry[rCount] = "IF NOT EXISTS(SELECT * FROM OBJECT_ATTRIBUTE_VALUES WHERE OBJECT_TYPE = 2 AND OBJECT_ID = " + iPartID + " AND PLANT_ID = " + PlantID + ")";
                                    strQry[rCount] += " BEGIN INSERT INTO OBJECT_ATTRIBUTE_VALUES (" + sqLFields + ") VALUES (" + sqlValues + ");  ";
                                    strQry[rCount] += " IF NOT EXISTS(SELECT * FROM PLANT_OBJECTS WHERE OBJECT_TYPE = 2 AND  OBJECT_ID=" + iPartID + " AND PLANT_ID= " + PlantID + ") BEGIN ";
                                    strQry[rCount] += " INSERT INTO PLANT_OBJECTS (OBJECT_TYPE,OPERATION_TYPE,OBJECT_ID,PLANT_ID) VALUES (2,1," + iPartID + "," + PlantID + ") END END";
                                    strQry[rCount] += " ELSE BEGIN ";
                                    strQry[rCount] += Sql + " END";
                                    rCount++;

                                }
                                // All batches go in one ExecuteSQL call after the loop, so any
                                // error while building them means none is sent.
                                ret = CAccessGateway.ExecuteSQL(strQry, ref strSQL, ref sMsg);
                        if (ret == CEnum.ReturnCodes.Error)
                        {
                            throw new Exception(sMsg);
                        }
                    }
                retCode = CEnum.ReturnCodes.Success;
                if (retCode == CEnum.ReturnCodes.Success)
                {
                    // The incoming CreateMsg is replaced with this fixed text.
                    CreateMsg = "Part Imported successfully. ";
                }
                else
                {
                    CreateMsg = "Failed to Import Part." + CreateMsg;
                }
            }
            catch (Exception ex)
            {
                // Any failure, whether in loading, building or executing, replaces CreateMsg with
                // the exception's message.
                retCode = CEnum.ReturnCodes.Error;
                CreateMsg = ex.Message;
            }
            finally
            {

            }
            return retCode;
        }      
    }
}
