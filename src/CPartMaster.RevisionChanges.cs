/*
 * Builds a readable change summary for each revision of a part held in the caller's dataset. Each
 * row is paired with the row whose INT_REV_NO is one higher, and the two rows are compared column
 * by column. The numbered summary is written into the CHANGES column of the newer row. Lookup
 * tables loaded at the start turn stored ids into display names for genealogy, revision series,
 * UOM, source, part type, workflow team and shape. The dataset is changed in place, any failure is
 * reported through the returned code and the ref message, and AcceptChanges runs after a complete
 * pass.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using WMsg;
namespace WBizLogics
{
    public partial class CPartMaster
    {

        #region public member method

        /// <summary>
        /// USED TO GET PART Changes on revision for print views
        /// <returns>returns Success, if success otherwise Error</returns>
        /// </summary>
        public CEnum.ReturnCodes GetChangesOnRevision(int PartId, ref DataSet oDsChanges, ref string GetChangesOnRevisionMsg)
        {
            // The return code starts as Error and becomes Success only after the data load and the
            // full comparison loop finish without an exception. Any throw inside the try leaves it
            // at Error.
            CEnum.ReturnCodes oRetCode = CEnum.ReturnCodes.Error;

            string[] Params = new string[1];

            // Only element [0] of each Select result is compared. If several rows share a revision
            // number, only the first row Select returns for that number is used. Each of those
            // duplicate rows also triggers the same comparison and writes the same summary again.
            DataRow[] oResRow1;
            DataRow[] oResRow2;

            // newRev is always PrevRev + 1, so a revision is compared only with the revision
            // numbered directly after it. For revisions 1 and 3 with no 2, neither row is paired.
            int newRev = 0;
            int PrevRev = 0;
            CEnum.ReturnCodes oRtnCd = CEnum.ReturnCodes.Error;
            // Numbers the entries within one revision's summary. It is reset for every row, so
            // each summary starts at 1.
            int ichangeCount = 0;
            // Collects the summary for the current pair. It is written to the newer row and then
            // cleared at the end of each loop pass.
            string sChanges = string.Empty;
            // Receives lookup tables addressed by name below: PART_GENEALOGY, REV_SERIES_HDR_MST,
            // UOM_MSTR, SOURCE_MASTER, PART_TYPE_MASTER, WF_TEAM_MST and SHAPE_MASTER. Rows.Find
            // needs a primary key on each table and throws if none is set. A missing table name
            // yields null, and using it throws. Both failures end in the catch block.
            DataSet oDsResult2 = new DataSet();
            // Results of the primary-key lookups, shared by every lookup block. Each block sets
            // both to null before searching so a match from an earlier column cannot leak into its
            // decision.
            DataRow oresROW1;
            DataRow oresROW2;

            try
            {

                // The lookup data must be loaded before the loop, because every id-to-name
                // translation below reads from oDsResult2. On failure the text from this call is
                // replaced by message M_5934 and thrown, and the catch copies that message into
                // GetChangesOnRevisionMsg.
                oRtnCd = GetDataToValidateBulckImport(ref oDsResult2, ref sErr);
                if (!(oRtnCd == CEnum.ReturnCodes.Success))
                {
                    sErr = MsgManager.GetMessage("M_5934");
                    throw new Exception(sErr);
                }

                // A null dataset, a dataset with no tables, or an empty first table is not an
                // error. The loop and AcceptChanges are skipped, and the method still returns
                // Success.
                if ((oDsChanges != null) && (oDsChanges.Tables.Count > 0) && (oDsChanges.Tables[0].Rows.Count > 0))
                {


                    // Only column values are assigned during the loop and no rows are added or
                    // removed, so the enumeration over the same Rows collection stays valid.
                    foreach (DataRow drows in oDsChanges.Tables[0].Rows)
                    {

                        // The revision number goes through ToString and then Convert.ToInt32. A
                        // DBNull value gives an empty string, and that empty string or any
                        // non-integer text throws a FormatException. The exception is caught, and
                        // the method returns Error with the exception text.
                        PrevRev = Convert.ToInt32(drows["INT_REV_NO"].ToString());
                        newRev = Convert.ToInt32(drows["INT_REV_NO"].ToString()) + 1;
                        // The counter restarts for every row. It is redundant with the initial
                        // value only on the first pass.
                        ichangeCount = 0;

                        // For Label Details and Values
                        oResRow1 = oDsChanges.Tables[0].Select("INT_REV_NO = " + PrevRev);

                        // The filter is built by concatenation, for example "INT_REV_NO = 4".
                        // Worked example with revisions 1, 2 and 3: the row for 1 compares 1 with
                        // 2 and writes to the row for 2. The row for 2 compares 2 with 3 and
                        // writes to the row for 3. The row for 3 finds no 4 and writes nothing.
                        // The lowest revision therefore never receives a summary from this method.
                        oResRow2 = oDsChanges.Tables[0].Select("INT_REV_NO = " + newRev);
                        // Both sides of the pair must exist. Otherwise every comparison is
                        // skipped, sChanges stays empty, and nothing is written for this row.
                        if ((oResRow1.Length >= 1) && (oResRow2.Length >= 1))
                        {
                            if (sChanges != string.Empty)
                                sChanges = sChanges + ",    ";

                            // Part Description
                            if (oResRow2[0]["PART_DESC"].ToString() != oResRow1[0]["PART_DESC"].ToString())
                            {
                                // Values are compared as text, and DBNull.ToString() is an empty
                                // string, so a change between DBNull and "" does not count. The
                                // three branches cover every differing case: both non-empty gives
                                // "changed (old -->new)", only the old value gives "Deleted", and
                                // only the new value gives "added (new)".
                                ichangeCount++;
                                // Each entry is five spaces, the running number, ") " and the
                                // text. For example, old "" and new "Bolt" appends "     1) Part
                                // Description  added (Bolt) ".
                                if (oResRow2[0]["PART_DESC"].ToString() != string.Empty && oResRow1[0]["PART_DESC"].ToString() != string.Empty)
                                {
                                    sChanges = sChanges + "     " + ichangeCount + ") " + "Part  Description changed (" + oResRow1[0]["PART_DESC"].ToString() + " -->" + oResRow2[0]["PART_DESC"].ToString() + ") ";
                                }
                                else if (oResRow1[0]["PART_DESC"].ToString() != string.Empty && oResRow2[0]["PART_DESC"].ToString() == string.Empty)
                                {
                                    sChanges = sChanges + "     " + ichangeCount + ") " + "Part  Description  Deleted";
                                }
                                else if (oResRow2[0]["PART_DESC"].ToString() != string.Empty)
                                {
                                    sChanges = sChanges + "     " + ichangeCount + ") " + "Part  Description  added (" + oResRow2[0]["PART_DESC"].ToString() + ") ";
                                }

                            }
                            // Part Long Description
                            if (oResRow2[0]["PART_LONG_DESC"].ToString() != oResRow1[0]["PART_LONG_DESC"].ToString())
                            {
                                // Follows the same three-way changed, deleted or added pattern as
                                // the part description. The number assigned depends on how many
                                // earlier columns in this pair differed.
                                ichangeCount++;
                                if (oResRow2[0]["PART_LONG_DESC"].ToString() != string.Empty && oResRow1[0]["PART_LONG_DESC"].ToString() != string.Empty)
                                {
                                    sChanges = sChanges + "     " + ichangeCount + ") " + "Part Long Description changed (" + oResRow1[0]["PART_LONG_DESC"].ToString() + " -->" + oResRow2[0]["PART_LONG_DESC"].ToString() + ") ";
                                }
                                else if (oResRow1[0]["PART_LONG_DESC"].ToString() != string.Empty && oResRow2[0]["PART_LONG_DESC"].ToString() == string.Empty)
                                {
                                    sChanges = sChanges + "     " + ichangeCount + ") " + "Part Long Description  Deleted";
                                }
                                else if (oResRow2[0]["PART_LONG_DESC"].ToString() != string.Empty)
                                {
                                    sChanges = sChanges + "     " + ichangeCount + ") " + "Part Long Description  added (" + oResRow2[0]["PART_LONG_DESC"].ToString() + ") ";
                                }
                            }
                            // Genealogy
                            if (oResRow2[0]["GENO_KEY"].ToString() != oResRow1[0]["GENO_KEY"].ToString())
                            {
                                // The keys are compared, but the message shows GENEALOGY_STRING
                                // from the lookup table instead of the raw keys.
                                ichangeCount++;
                                oresROW1 = null;
                                oresROW2 = null;

                                // Only a non-empty key is looked up, so an absent key leaves the
                                // matching row reference null.
                                if (oResRow1[0]["GENO_KEY"].ToString() != string.Empty)
                                    oresROW1 = oDsResult2.Tables["PART_GENEALOGY"].Rows.Find(oResRow1[0]["GENO_KEY"].ToString());

                                if (oResRow2[0]["GENO_KEY"].ToString() != string.Empty)
                                    oresROW2 = oDsResult2.Tables["PART_GENEALOGY"].Rows.Find(oResRow2[0]["GENO_KEY"].ToString());

                                // Text is appended only when both keys resolve. If genealogy was
                                // added, removed or does not resolve, no entry appears, but
                                // ichangeCount has already advanced, so the next entry's number is
                                // one higher.
                                if ((oresROW1 != null) && (oresROW2 != null))
                                    sChanges = sChanges + "     " + ichangeCount + ") " + "Genealogy changed (" + oresROW1["GENEALOGY_STRING"].ToString() + " -->" + oresROW2["GENEALOGY_STRING"].ToString() + ") ";

                            }
                            // Revision Series
                            if (oResRow2[0]["REV_SERIES_ID"].ToString() != oResRow1[0]["REV_SERIES_ID"].ToString())
                            {
                                // Works like genealogy, against REV_SERIES_HDR_MST, and shows the
                                // REV_SERIES text of each side. Entries appear only when both
                                // sides resolve.
                                ichangeCount++;
                                oresROW1 = null;
                                oresROW2 = null;

                                if (oResRow1[0]["REV_SERIES_ID"].ToString() != string.Empty)
                                    oresROW1 = oDsResult2.Tables["REV_SERIES_HDR_MST"].Rows.Find(oResRow1[0]["REV_SERIES_ID"].ToString());

                                if (oResRow2[0]["REV_SERIES_ID"].ToString() != string.Empty)
                                    oresROW2 = oDsResult2.Tables["REV_SERIES_HDR_MST"].Rows.Find(oResRow2[0]["REV_SERIES_ID"].ToString());

                                if ((oresROW1 != null) && (oresROW2 != null))
                                    sChanges = sChanges + "     " + ichangeCount + ") " + "Revision series changed (" + oresROW1["REV_SERIES"].ToString() + " -->" + oresROW2["REV_SERIES"].ToString() + ") ";
                            }
                            // UOM
                            if (oResRow2[0]["UOM_CODE"].ToString() != oResRow1[0]["UOM_CODE"].ToString())
                            {
                                // Works like genealogy, against UOM_MSTR, and shows the UOM column
                                // instead of UOM_CODE.
                                ichangeCount++;
                                oresROW1 = null;
                                oresROW2 = null;

                                if (oResRow1[0]["UOM_CODE"].ToString() != string.Empty)
                                    oresROW1 = oDsResult2.Tables["UOM_MSTR"].Rows.Find(oResRow1[0]["UOM_CODE"].ToString());

                                if (oResRow2[0]["UOM_CODE"].ToString() != string.Empty)
                                    oresROW2 = oDsResult2.Tables["UOM_MSTR"].Rows.Find(oResRow2[0]["UOM_CODE"].ToString());

                                if ((oresROW1 != null) && (oresROW2 != null))
                                    sChanges = sChanges + "     " + ichangeCount + ") " + "UOM changed (" + oresROW1["UOM"].ToString() + " -->" + oresROW2["UOM"].ToString() + ") ";

                            }
                            // Unit Weight
                            if (oResRow2[0]["UNIT_WEIGHT"].ToString() != oResRow1[0]["UNIT_WEIGHT"].ToString())
                            {
                                // The weights are compared and printed in their default string
                                // form, so the text shown is whatever ToString produces for the
                                // stored value.
                                ichangeCount++;
                                if (oResRow2[0]["UNIT_WEIGHT"].ToString() != string.Empty && oResRow1[0]["UNIT_WEIGHT"].ToString() != string.Empty)
                                {
                                    sChanges = sChanges + "     " + ichangeCount + ") " + "Unit weight changed (" + oResRow1[0]["UNIT_WEIGHT"].ToString() + " -->" + oResRow2[0]["UNIT_WEIGHT"].ToString() + ") ";
                                }
                                else if (oResRow1[0]["UNIT_WEIGHT"].ToString() != string.Empty && oResRow2[0]["UNIT_WEIGHT"].ToString() == string.Empty)
                                {
                                    sChanges = sChanges + "     " + ichangeCount + ") " + "Unit weight  Deleted";
                                }
                                else if (oResRow2[0]["UNIT_WEIGHT"].ToString() != string.Empty)
                                {
                                    sChanges = sChanges + "     " + ichangeCount + ") " + "Unit weight  added (" + oResRow2[0]["UNIT_WEIGHT"].ToString() + ") ";
                                }

                            }
                            // Weight UOM
                            if (oResRow2[0]["WEIGHT_UOM"].ToString() != oResRow1[0]["WEIGHT_UOM"].ToString())
                            {
                                // Unlike UOM_CODE, the weight unit is printed as stored, with no
                                // lookup.
                                ichangeCount++;
                                if (oResRow2[0]["WEIGHT_UOM"].ToString() != string.Empty && oResRow1[0]["WEIGHT_UOM"].ToString() != string.Empty)
                                {
                                    sChanges = sChanges + "     " + ichangeCount + ") " + "Weight UOM changed (" + oResRow1[0]["WEIGHT_UOM"].ToString() + " -->" + oResRow2[0]["WEIGHT_UOM"].ToString() + ") ";
                                }
                                else if (oResRow1[0]["WEIGHT_UOM"].ToString() != string.Empty && oResRow2[0]["WEIGHT_UOM"].ToString() == string.Empty)
                                {
                                    sChanges = sChanges + "     " + ichangeCount + ") " + "Weight UOM  Deleted";
                                }
                                else if (oResRow2[0]["WEIGHT_UOM"].ToString() != string.Empty)
                                {
                                    sChanges = sChanges + "     " + ichangeCount + ") " + "Weight UOM  added (" + oResRow2[0]["WEIGHT_UOM"].ToString() + ") ";
                                }

                            }
                            // Valid From
                            if (oResRow2[0]["VALID_FROM"].ToString() != oResRow1[0]["VALID_FROM"].ToString())
                            {
                                // The date is compared and shown through ToString, so the printed
                                // text follows the default formatting of the stored value and its
                                // column type.
                                ichangeCount++;
                                if (oResRow2[0]["VALID_FROM"].ToString() != string.Empty && oResRow1[0]["VALID_FROM"].ToString() != string.Empty)
                                {
                                    sChanges = sChanges + "     " + ichangeCount + ") " + "'Valid from' changed (" + oResRow1[0]["VALID_FROM"].ToString() + " -->" + oResRow2[0]["VALID_FROM"].ToString() + ") ";
                                }
                                else if (oResRow1[0]["VALID_FROM"].ToString() != string.Empty && oResRow2[0]["VALID_FROM"].ToString() == string.Empty)
                                {
                                    sChanges = sChanges + "     " + ichangeCount + ") " + "'Valid from'  Deleted";
                                }
                                else if (oResRow2[0]["VALID_FROM"].ToString() != string.Empty)
                                {
                                    sChanges = sChanges + "     " + ichangeCount + ") " + "'Valid from' added (" + oResRow2[0]["VALID_FROM"].ToString() + ") ";
                                }


                            }
                            // Source

                            if (oResRow2[0]["SOURCE_ID"].ToString() != oResRow1[0]["SOURCE_ID"].ToString())
                            {
                                // The branches here test the looked-up rows, not the raw keys. A
                                // key that does not resolve in SOURCE_MASTER is treated as absent.
                                // For example, an old key that resolves and an empty new key
                                // append "Source Deleted".
                                ichangeCount++;
                                oresROW1 = null;
                                oresROW2 = null;

                                if (oResRow1[0]["SOURCE_ID"].ToString() != string.Empty)
                                    oresROW1 = oDsResult2.Tables["SOURCE_MASTER"].Rows.Find(oResRow1[0]["SOURCE_ID"].ToString());

                                if (oResRow2[0]["SOURCE_ID"].ToString() != string.Empty)
                                    oresROW2 = oDsResult2.Tables["SOURCE_MASTER"].Rows.Find(oResRow2[0]["SOURCE_ID"].ToString());

                                if (((oresROW1 != null) && (oresROW2 != null)))
                                {
                                    sChanges = sChanges + "     " + ichangeCount + ") " + "Source changed (" + oresROW1["SOURCE_NAME"].ToString() + " -->" + oresROW2["SOURCE_NAME"].ToString() + ") ";
                                }
                                else if ((oresROW1 != null) && (oresROW2 == null))
                                {
                                    sChanges = sChanges + "     " + ichangeCount + ") " + "Source Deleted";
                                }
                                else if ((oresROW2 != null))
                                {
                                    sChanges = sChanges + "     " + ichangeCount + ") " + "Source added (" + oresROW2["SOURCE_NAME"].ToString() + ") ";
                                }


                            }
                            // Part type

                            if (oResRow2[0]["PART_TYPE_ID"].ToString() != oResRow1[0]["PART_TYPE_ID"].ToString())
                            {
                                // Uses the same four-way logic as Source, against
                                // PART_TYPE_MASTER, and shows PART_TYPE_CODE.
                                ichangeCount++;
                                oresROW1 = null;
                                oresROW2 = null;

                                if (oResRow1[0]["PART_TYPE_ID"].ToString() != string.Empty)
                                    oresROW1 = oDsResult2.Tables["PART_TYPE_MASTER"].Rows.Find(oResRow1[0]["PART_TYPE_ID"].ToString());

                                if (oResRow2[0]["PART_TYPE_ID"].ToString() != string.Empty)
                                    oresROW2 = oDsResult2.Tables["PART_TYPE_MASTER"].Rows.Find(oResRow2[0]["PART_TYPE_ID"].ToString());

                                if (((oresROW1 != null) && (oresROW2 != null)))
                                {
                                    sChanges = sChanges + "     " + ichangeCount + ") " + "Part type changed (" + oresROW1["PART_TYPE_CODE"].ToString() + " -->" + oresROW2["PART_TYPE_CODE"].ToString() + ") ";
                                }
                                else if ((oresROW1 != null) && (oresROW2 == null))
                                {
                                    sChanges = sChanges + "     " + ichangeCount + ") " + "Part type Deleted";
                                }
                                else if ((oresROW2 != null))
                                {
                                    sChanges = sChanges + "     " + ichangeCount + ") " + "Part type added (" + oresROW2["PART_TYPE_CODE"].ToString() + ") ";
                                }



                            }
                            // Design Driven

                            if (oResRow2[0]["IS_DESIGN_DRIVEN"].ToString() != oResRow1[0]["IS_DESIGN_DRIVEN"].ToString())
                            {
                                // Flag columns produce text only when the new value's text is
                                // exactly "1" or "0". Any other text, including the empty text of
                                // DBNull, still uses up a number but appends nothing.
                                ichangeCount++;
                                if (oResRow2[0]["IS_DESIGN_DRIVEN"].ToString() == "1")
                                    sChanges = sChanges + "     " + ichangeCount + ") " + "Part changed as " + " design driven .";
                                else if (oResRow2[0]["IS_DESIGN_DRIVEN"].ToString() == "0")
                                    sChanges = sChanges + "     " + ichangeCount + ") " + "Part changed as " + " non design driven.";

                            }
                            // Configurable
                            if (oResRow2[0]["IS_CONFIGURABLE"].ToString() != oResRow1[0]["IS_CONFIGURABLE"].ToString())
                            {
                                // Follows the same rule as the design-driven flag: only "1" or "0"
                                // on the newer revision produce an entry.
                                ichangeCount++;

                                if (oResRow2[0]["IS_CONFIGURABLE"].ToString() == "1")
                                    sChanges = sChanges + "     " + ichangeCount + ") " + "Part changed as " + " configurable. ";
                                else if (oResRow2[0]["IS_CONFIGURABLE"].ToString() == "0")
                                    sChanges = sChanges + "     " + ichangeCount + ") " + "Part changed as " + " non configurable.";
                            }

                            // Approval Required

                            if (oResRow2[0]["IS_APPROVAL_REQD"].ToString() != oResRow1[0]["IS_APPROVAL_REQD"].ToString())
                            {
                                // Same flag rule applies. The message describes only the new
                                // state, not the old one.
                                ichangeCount++;

                                if (oResRow2[0]["IS_APPROVAL_REQD"].ToString() == "1")
                                    sChanges = sChanges + "     " + ichangeCount + ") " + "Part changed as " + " approval required.";
                                else if (oResRow2[0]["IS_APPROVAL_REQD"].ToString() == "0")
                                    sChanges = sChanges + "     " + ichangeCount + ") " + "Part changed as " + " non approval required.";
                            }
                            // Circuit Reference Required

                            if (oResRow2[0]["IS_CIR_REF_REQD"].ToString() != oResRow1[0]["IS_CIR_REF_REQD"].ToString())
                            {
                                // Same flag rule, applied to the circuit reference requirement.
                                ichangeCount++;

                                if (oResRow2[0]["IS_CIR_REF_REQD"].ToString() == "1")
                                    sChanges = sChanges + "     " + ichangeCount + ") " + "Part changed as " + " circuit reference required ";
                                else if (oResRow2[0]["IS_CIR_REF_REQD"].ToString() == "0")
                                    sChanges = sChanges + "     " + ichangeCount + ") " + "Part changed as " + " non circuit reference required";
                            }
                            // Assembly 

                            if (oResRow2[0]["IS_ASSEMBLY"].ToString() != oResRow1[0]["IS_ASSEMBLY"].ToString())
                            {
                                // Same flag rule, applied to the assembly indicator.
                                ichangeCount++;

                                if (oResRow2[0]["IS_ASSEMBLY"].ToString() == "1")
                                    sChanges = sChanges + "     " + ichangeCount + ") " + "Part changed as " + " assembly ";
                                else if (oResRow2[0]["IS_ASSEMBLY"].ToString() == "0")
                                    sChanges = sChanges + "     " + ichangeCount + ") " + "Part changed as " + " non assembly";
                            }
                            // Workflow Required
                            if (oResRow2[0]["IS_WF_REQD"].ToString() != oResRow1[0]["IS_WF_REQD"].ToString())
                            {
                                // Same flag rule, applied to the workflow requirement.
                                ichangeCount++;

                                if (oResRow2[0]["IS_WF_REQD"].ToString() == "1")
                                    sChanges = sChanges + "     " + ichangeCount + ") " + "Part changed as " + " workflow required ";
                                else if (oResRow2[0]["IS_WF_REQD"].ToString() == "0")
                                    sChanges = sChanges + "     " + ichangeCount + ") " + "Part changed as " + " non workflow required";
                            }

                            // Workflow team
                            if (oResRow2[0]["WORK_FLOW_TEAM_ID"].ToString() != oResRow1[0]["WORK_FLOW_TEAM_ID"].ToString())
                            {
                                // Uses the same four-way resolved-row logic as Source, against
                                // WF_TEAM_MST, and shows WF_TEAM_NAME.
                                ichangeCount++;
                                oresROW1 = null;
                                oresROW2 = null;

                                if (oResRow1[0]["WORK_FLOW_TEAM_ID"].ToString() != string.Empty)
                                    oresROW1 = oDsResult2.Tables["WF_TEAM_MST"].Rows.Find(oResRow1[0]["WORK_FLOW_TEAM_ID"].ToString());

                                if (oResRow2[0]["WORK_FLOW_TEAM_ID"].ToString() != string.Empty)
                                    oresROW2 = oDsResult2.Tables["WF_TEAM_MST"].Rows.Find(oResRow2[0]["WORK_FLOW_TEAM_ID"].ToString());

                                if (((oresROW1 != null) && (oresROW2 != null)))
                                {
                                    sChanges = sChanges + "     " + ichangeCount + ") " + "Workflow team changed (" + oresROW1["WF_TEAM_NAME"].ToString() + " -->" + oresROW2["WF_TEAM_NAME"].ToString() + ") ";
                                }
                                else if ((oresROW1 != null) && (oresROW2 == null))
                                {
                                    sChanges = sChanges + "     " + ichangeCount + ") " + "Workflow team Deleted";
                                }
                                else if ((oresROW2 != null))
                                {
                                    sChanges = sChanges + "     " + ichangeCount + ") " + "Workflow team added (" + oresROW2["WF_TEAM_NAME"].ToString() + ") ";
                                }
                            }

                            // Part no
                            if (oResRow2[0]["PART_NO"].ToString() != oResRow1[0]["PART_NO"].ToString())
                            {
                                // An entry is appended only when the newer revision has a
                                // non-empty OLD_PART_NO. Even then, both printed numbers come from
                                // PART_NO of the two revisions, not from OLD_PART_NO.
                                ichangeCount++;
                                if (oResRow2[0]["OLD_PART_NO"].ToString() != string.Empty)
                                {
                                    sChanges = sChanges + "     " + ichangeCount + ") " + " part no changed (" + oResRow1[0]["PART_NO"].ToString() + " -->" + oResRow2[0]["PART_NO"].ToString() + ") ";
                                }
                            }
                            // End Of Life
                            if (oResRow2[0]["END_OF_LIFE"].ToString() != oResRow1[0]["END_OF_LIFE"].ToString())
                            {
                                // Follows the three-way text pattern. The added case is worded
                                // "New end  of life  added".
                                ichangeCount++;

                                if (oResRow2[0]["END_OF_LIFE"].ToString() != string.Empty && oResRow1[0]["END_OF_LIFE"].ToString() != string.Empty)
                                {
                                    sChanges = sChanges + "     " + ichangeCount + ") " + "End of life changed (" + oResRow1[0]["END_OF_LIFE"].ToString() + " -->" + oResRow2[0]["END_OF_LIFE"].ToString() + ") ";
                                }
                                else if (oResRow1[0]["END_OF_LIFE"].ToString() != string.Empty && oResRow2[0]["END_OF_LIFE"].ToString() == string.Empty)
                                {
                                    sChanges = sChanges + "     " + ichangeCount + ") " + "End of life  Deleted";
                                }
                                else if (oResRow2[0]["END_OF_LIFE"].ToString() != string.Empty)
                                {
                                    sChanges = sChanges + "     " + ichangeCount + ") " + "New end  of life  added (" + oResRow2[0]["END_OF_LIFE"].ToString() + ") ";
                                }

                            }

                            // Collaborator Part No
                            if (oResRow2[0]["CLBTR_PART_NO"].ToString() != oResRow1[0]["CLBTR_PART_NO"].ToString())
                            {
                                // Three-way text pattern applied to the collaborator part number.
                                // The added message has no space before the parenthesis.
                                ichangeCount++;
                                if (oResRow2[0]["CLBTR_PART_NO"].ToString() != string.Empty && oResRow1[0]["CLBTR_PART_NO"].ToString() != string.Empty)
                                {
                                    sChanges = sChanges + "     " + ichangeCount + ") " + "Collaborator part no changed (" + oResRow1[0]["CLBTR_PART_NO"].ToString() + " -->" + oResRow2[0]["CLBTR_PART_NO"].ToString() + ") ";
                                }
                                else if (oResRow1[0]["CLBTR_PART_NO"].ToString() != string.Empty && oResRow2[0]["CLBTR_PART_NO"].ToString() == string.Empty)
                                {
                                    sChanges = sChanges + "     " + ichangeCount + ") " + "Collaborator part no Deleted";
                                }
                                else if (oResRow2[0]["CLBTR_PART_NO"].ToString() != string.Empty)
                                {
                                    sChanges = sChanges + "     " + ichangeCount + ") " + "Collaborator part no added(" + oResRow2[0]["CLBTR_PART_NO"].ToString() + ") ";
                                }

                            }


                            // Manufacturer Part No

                            if (oResRow2[0]["MANUFACTURER_PART_NO"].ToString() != oResRow1[0]["MANUFACTURER_PART_NO"].ToString())
                            {
                                // Three-way text pattern applied to the manufacturer part number.
                                ichangeCount++;
                                if (oResRow2[0]["MANUFACTURER_PART_NO"].ToString() != string.Empty && oResRow1[0]["MANUFACTURER_PART_NO"].ToString() != string.Empty)
                                {
                                    sChanges = sChanges + "     " + ichangeCount + ") " + "Manufacturer part no changed (" + oResRow1[0]["MANUFACTURER_PART_NO"].ToString() + " -->" + oResRow2[0]["MANUFACTURER_PART_NO"].ToString() + ") ";
                                }
                                else if (oResRow1[0]["MANUFACTURER_PART_NO"].ToString() != string.Empty && oResRow2[0]["MANUFACTURER_PART_NO"].ToString() == string.Empty)
                                {
                                    sChanges = sChanges + "     " + ichangeCount + ") " + "Manufacturer part no  Deleted";
                                }
                                else if (oResRow2[0]["MANUFACTURER_PART_NO"].ToString() != string.Empty)
                                {
                                    sChanges = sChanges + "     " + ichangeCount + ") " + "Manufacturer part no  added(" + oResRow2[0]["MANUFACTURER_PART_NO"].ToString() + ") ";
                                }

                            }
                            // Cost

                            if (oResRow2[0]["COST"].ToString() != oResRow1[0]["COST"].ToString())
                            {
                                // Three-way text pattern. The cost is printed in its default
                                // string form.
                                ichangeCount++;
                                if (oResRow2[0]["COST"].ToString() != string.Empty && oResRow1[0]["COST"].ToString() != string.Empty)
                                {
                                    sChanges = sChanges + "     " + ichangeCount + ") " + "Cost changed (" + oResRow1[0]["COST"].ToString() + " -->" + oResRow2[0]["COST"].ToString() + ") ";
                                }
                                else if (oResRow1[0]["COST"].ToString() != string.Empty && oResRow2[0]["COST"].ToString() == string.Empty)
                                {
                                    sChanges = sChanges + "     " + ichangeCount + ") " + "Cost  Deleted";
                                }
                                else if (oResRow2[0]["COST"].ToString() != string.Empty)
                                {
                                    sChanges = sChanges + "     " + ichangeCount + ") " + "Cost  added (" + oResRow2[0]["COST"].ToString() + ") ";
                                }
                            }
                            // Image ID
                            if (oResRow2[0]["IMAGE_ID"].ToString() != oResRow1[0]["IMAGE_ID"].ToString())
                            {
                                // Only the image ids are compared, and no values are printed: the
                                // entry just says changed, Deleted or added.
                                ichangeCount++;

                                if (oResRow2[0]["IMAGE_ID"].ToString() != string.Empty && oResRow1[0]["IMAGE_ID"].ToString() != string.Empty)
                                {
                                    sChanges = sChanges + "     " + ichangeCount + ") " + "Image  changed ";
                                }
                                else if (oResRow1[0]["IMAGE_ID"].ToString() != string.Empty && oResRow2[0]["IMAGE_ID"].ToString() == string.Empty)
                                {
                                    sChanges = sChanges + "     " + ichangeCount + ") " + "Image  Deleted";
                                }
                                else if (oResRow2[0]["IMAGE_ID"].ToString() != string.Empty)
                                {
                                    sChanges = sChanges + "     " + ichangeCount + ") " + "Image  added ";
                                }

                            }

                            // Shape
                            if (oResRow2[0]["SHAPE_ID"].ToString() != oResRow1[0]["SHAPE_ID"].ToString())
                            {
                                // Uses the same four-way resolved-row logic as Source, against
                                // SHAPE_MASTER, and shows SHAPE_CODE.
                                ichangeCount++;
                                oresROW1 = null;
                                oresROW2 = null;

                                if (oResRow1[0]["SHAPE_ID"].ToString() != string.Empty)
                                    oresROW1 = oDsResult2.Tables["SHAPE_MASTER"].Rows.Find(oResRow1[0]["SHAPE_ID"].ToString());

                                if (oResRow2[0]["SHAPE_ID"].ToString() != string.Empty)
                                    oresROW2 = oDsResult2.Tables["SHAPE_MASTER"].Rows.Find(oResRow2[0]["SHAPE_ID"].ToString());

                                if (((oresROW1 != null) && (oresROW2 != null)))
                                {
                                    sChanges = sChanges + "     " + ichangeCount + ") " + "Shape changed (" + oresROW1["SHAPE_CODE"].ToString() + " -->" + oresROW2["SHAPE_CODE"].ToString() + ") ";
                                }
                                else if ((oresROW1 != null) && (oresROW2 == null))
                                {
                                    sChanges = sChanges + "     " + ichangeCount + ") " + "Shape Deleted";
                                }
                                else if ((oresROW2 != null))
                                {
                                    sChanges = sChanges + "     " + ichangeCount + ") " + "Shape added (" + oresROW2["SHAPE_CODE"].ToString() + ") ";
                                }



                            }

                            // Shape Details
                            if ((oResRow2[0]["DIM_VALUE_1"].ToString() != oResRow1[0]["DIM_VALUE_1"].ToString()) || (oResRow2[0]["DIM_VALUE_2"].ToString() != oResRow1[0]["DIM_VALUE_2"].ToString()) || (oResRow2[0]["DIM_VALUE_3"].ToString() != oResRow1[0]["DIM_VALUE_3"].ToString()))
                            {
                                // The nine dimension values are checked in three groups joined by
                                // else-if, so at most one "Shape details changed" entry is
                                // appended per pair. For example, if DIM_VALUE_2 and DIM_VALUE_8
                                // both differ, only this first branch runs and the count rises by
                                // one.
                                ichangeCount++;
                                sChanges = sChanges + "     " + ichangeCount + ") " + "Shape details changed ";
                            }
                            else if ((oResRow2[0]["DIM_VALUE_4"].ToString() != oResRow1[0]["DIM_VALUE_4"].ToString()) || (oResRow2[0]["DIM_VALUE_5"].ToString() != oResRow1[0]["DIM_VALUE_5"].ToString()) || (oResRow2[0]["DIM_VALUE_6"].ToString() != oResRow1[0]["DIM_VALUE_6"].ToString()))
                            {
                                // Reached only when dimensions 1 to 3 all match, and it appends
                                // the same text as the first group.
                                ichangeCount++;
                                sChanges = sChanges + "     " + ichangeCount + ") " + "Shape details changed ";
                            }
                            else if ((oResRow2[0]["DIM_VALUE_7"].ToString() != oResRow1[0]["DIM_VALUE_7"].ToString()) || (oResRow2[0]["DIM_VALUE_8"].ToString() != oResRow1[0]["DIM_VALUE_8"].ToString()) || (oResRow2[0]["DIM_VALUE_9"].ToString() != oResRow1[0]["DIM_VALUE_9"].ToString()))
                            {
                                // Reached only when dimensions 1 to 6 all match. These nine
                                // columns must exist, or the indexer throws and the method returns
                                // Error.
                                ichangeCount++;
                                sChanges = sChanges + "     " + ichangeCount + ") " + "Shape details changed ";
                            }

                            // Assembly driven

                            if (oResRow2[0].Table.Columns.Contains("IS_ASSEMBLY_DRIVEN") && oResRow1[0].Table.Columns.Contains("IS_ASSEMBLY_DRIVEN"))
                            {
                                // IS_ASSEMBLY_DRIVEN is optional and is compared only when
                                // present. Unlike the other flags, the counter is incremented
                                // inside the "1" and "0" branches. Any other value therefore uses
                                // up no number and appends nothing.
                                if (oResRow2[0]["IS_ASSEMBLY_DRIVEN"].ToString() != oResRow1[0]["IS_ASSEMBLY_DRIVEN"].ToString())
                                {
                                    if (oResRow2[0]["IS_ASSEMBLY_DRIVEN"].ToString() == "1")
                                    {
                                        ichangeCount++;
                                        sChanges = sChanges + "     " + ichangeCount + ") " + "Part changed as " + " assembly driven. ";
                                    }
                                    else if (oResRow2[0]["IS_ASSEMBLY_DRIVEN"].ToString() == "0")
                                    {
                                        ichangeCount++;
                                        sChanges = sChanges + "     " + ichangeCount + ") " + "Part changed as " + " non assembly driven.";
                                    }

                                }

                            }

                        }
                        // The summary goes onto the newer revision's row, not onto the row being
                        // iterated. It is written only when text was appended, so a row with no
                        // differences or no successor keeps its existing CHANGES value. The
                        // CHANGES column must exist, or the assignment throws and the method
                        // returns Error.
                        if (sChanges != string.Empty)
                            oResRow2[0]["CHANGES"] = sChanges;

                        // Clearing here keeps each pair's summary separate. Without it, later rows
                        // would carry every earlier revision's text.
                        sChanges = string.Empty;

                    }
                    // Marks every row unchanged, so the CHANGES values written above become the
                    // rows' current original values. A later adapter update would not see them as
                    // modifications.
                    oDsChanges.AcceptChanges();

                }
                // Reached after a complete loop, and also when the dataset was null or empty.
                oRetCode = CEnum.ReturnCodes.Success;
            }
            catch (Exception exc)
            {
                // Only the message is passed back, and the return code stays Error. CHANGES values
                // already written for earlier rows remain in the caller's dataset, and
                // AcceptChanges has not run for them.
                GetChangesOnRevisionMsg = exc.Message;
            }
            finally
            {
                Params = null;
            }
            return oRetCode;

        }
        #endregion

    }
}
