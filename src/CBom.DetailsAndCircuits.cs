/*
 * Builds and runs the SQL that reads bills of materials (BOMs) and their circuit references,
 * returning rows in DataSets together with a CEnum.ReturnCodes result or an int status. The three
 * header overloads assemble one long join of BOM_HDR onto part, usage, group, revision-series and
 * related tables, with the caller's filter text spliced in. GetBOMDetails walks a BOM depth-first
 * through the recursive AddBOMLines, numbering rows as it appends them to one shared table.
 * CreateCircuitRefList checks and expands a typed circuit-reference list against the references
 * the BOM's other items already hold, and GetCircuitReference supplies that lookup. Failures are
 * reported through rsErr instead of being thrown to the caller.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;

using WMsg;
using CEnum = WBizLogics.CEnum;



namespace WBizLogics
{
    public partial class CBom
    {
        #region Get BOM Header Details
        /// <summary>
        /// Get BOM header details
        /// </summary>
        public CEnum.ReturnCodes GetBOMHdrDetails(string sFilter, string sDocPersonalFolder, int iPersonalFolderId, string sWhere, string sSummaryFilter, string sMaxRecords, ref   System.Data.DataSet oDsBOMHdr, bool IsFromCR, ref string rsErr)
        {
            // ReturnCode stays Error unless the data read succeeds and the BOM_ID key is set, so
            // every early exit and every exception reports Error.
            CEnum.ReturnCodes ReturnCode = CEnum.ReturnCodes.Error;
            CEnum.ReturnCodes retCode = CEnum.ReturnCodes.Error;
            string[] sqlQuery = new string[2];

            try
            {
                // A non-empty sFilter builds a filtered row query plus a filtered count query; an
                // empty one builds an unfiltered row query and a count over all headers.
                if (sFilter != "")
                {
                    // sMaxRecords is spliced in verbatim between DISTINCT and the column list, so
                    // it must be empty or a row-limit clause such as "TOP 500". In this overload
                    // the revision joins match on INT_REV_NO_INDEX.
                    sqlQuery[0] = "*,SELECT DISTINCT " + sMaxRecords + " BH.*,BUM.BOM_USAGE,BGM.BOM_GROUP,RSHM.DESCR as REV_SERIES_DESCR, CASE BOM_STATUS WHEN 0 THEN 'Work-In-Progress' WHEN 1 THEN 'Completed' ELSE 'Released' END BOM_STATUS_DESC, CASE BOM_ERP_STATUS WHEN 0 THEN 'No' WHEN 1 THEN 'Yes' END BOM_ERP_STATUS_DESC, "
                        + "PM.PART_ID,PM.PART_NO,PM.PART_DESC,RSDM.EXTERNAL_REV_NO,UM.UOM ,  PM.PART_STATUS,PLANT_MASTER.PLANT_DESC,PART_RSDM.EXTERNAL_REV_NO PART_REV_NO,"
                        + " PM.GENO_KEY,GENEALOGY.GENEALOGY_STRING,GENEALOGY.PARENT_GENO_KEY, " //Machine Genealogy
                        + "CASE PM.PART_STATUS when 0  then 'Work-In-Progress' when 1 then 'Approved' when 2 then 'Released' ELSE 'Obsoleted' END PART_STATUS_DESC, CASE BH.IS_VARIANT WHEN 0 THEN 'ALTERNATE' ELSE 'VARIANT' END BOM_TYPE,"
                        //Product logistics
                        + "PM.UOM_CODE , OM.ORDER_NO,"
                        + "CASE BH.BOM_ERP_STATUS WHEN 0 then 'Created in Wrench' when 1 then 'Available in Wrench and ERP' when 2 then 'Available in Interface Tables' else 'Data Error' END AS BOM_ERP_STATUS_DESCRIPTION "
                        + "  FROM PART_MASTER PM  INNER JOIN "
                        + "BOM_HDR BH ON  PM.PART_ID= BH.PARENT_PART_ID  LEFT OUTER JOIN "
                        + "UOM_MSTR UM ON UM.UOM_CODE=PM.UOM_CODE  LEFT OUTER JOIN "
                        + "BOM_USAGE_MASTER BUM ON BH.BOM_USAGE_ID = BUM.BOM_USAGE_ID LEFT OUTER JOIN "
                        + "BOM_GROUP_MASTER BGM ON BH.BOM_GROUP_ID = BGM.BOM_GROUP_ID LEFT OUTER JOIN "
                        + "PLANT_MASTER ON BH.PLANT_ID = PLANT_MASTER.PLANT_ID  LEFT OUTER JOIN "
                        + "REV_SERIES_HDR_MST RSHM ON  RSHM.REV_SERIES_ID=BH.REV_SERIES_ID   LEFT OUTER JOIN "
                        + "REV_SERIES_DTL_MSTR RSDM ON    RSDM.REV_SERIES_ID=RSHM.REV_SERIES_ID  AND BH.INT_REV_NO_INDEX= RSDM.INTERNAL_REV_NO  LEFT OUTER JOIN "
                        + "REV_SERIES_HDR_MST PART_RSHM ON  PART_RSHM.REV_SERIES_ID=PM.REV_SERIES_ID   LEFT OUTER JOIN "
                        + "REV_SERIES_DTL_MSTR PART_RSDM ON    PART_RSDM.REV_SERIES_ID=PART_RSHM.REV_SERIES_ID  AND PM.INT_REV_NO_INDEX= PART_RSDM.INTERNAL_REV_NO  "
                        + "LEFT OUTER JOIN GENEALOGY ON PM.GENO_KEY = GENEALOGY.GENO_KEY "
                        //Product logistics
                        + " LEFT OUTER JOIN ORDER_MASTER OM ON BH.ORDER_ID=OM.ORDER_ID ";

                    // Only the length of sDocPersonalFolder is tested. When it is set, the inner
                    // join to the derived table PF keeps only BOM_IDs that PF returns. sWhere
                    // follows the EXPLORER_PF_SEND_TO join condition directly, so it must begin
                    // with its own AND or WHERE.
                    if (sDocPersonalFolder.Length > 0)
                        sqlQuery[0] += "INNER JOIN (SELECT DISTINCT BOM_ID AS OBJECT_ID " +
                                        " FROM BOM_HDR BH " +
                                        "INNER JOIN PART_MASTER PM ON BH.PARENT_PART_ID = PM.PART_ID " +
                                          " LEFT JOIN BOM_USAGE_MASTER BUM ON BH.BOM_USAGE_ID= BUM.BOM_USAGE_ID  " +
                                          "  LEFT JOIN BOM_GROUP_MASTER BGM ON BH.BOM_GROUP_ID= BGM.BOM_GROUP_ID " +
                                        " LEFT JOIN REV_SERIES_DTL_MSTR RM ON BH.REV_SERIES_ID= RM.REV_SERIES_ID AND BH.INT_REV_NO=RM.INTERNAL_REV_NO "
                                        + " LEFT " +
                                         "JOIN EXPLORER_PF_SEND_TO EPS ON EPS.FOLDER_ID= " + iPersonalFolderId + " AND " +
                                        "EPS.FOLDER_TYPE= 8 AND EPS.OBJECT_ID=  BOM_ID  " + sWhere + " )PF " +
                                        " ON PF.OBJECT_ID=BH.BOM_ID ";

                    // sFilter becomes the whole WHERE clause and must refer to the aliases used
                    // above (BH, PM, BUM, BGM, RSHM, RSDM, OM and so on).
                    sqlQuery[0] += " WHERE " + sFilter;

                    // The count uses DISTINCT BH.BOM_ID in a derived table, so a header that the
                    // left joins turn into several rows is still counted once.
                    sqlQuery[1] = "*,SELECT  COUNT(*) AS ICOUNT FROM (SELECT DISTINCT BH.BOM_ID "
                        + " FROM PART_MASTER PM  INNER JOIN "
                    + "BOM_HDR BH ON  PM.PART_ID= BH.PARENT_PART_ID  LEFT OUTER JOIN "
                    + "UOM_MSTR UM ON UM.UOM_CODE=PM.UOM_CODE  LEFT OUTER JOIN "
                    + "BOM_USAGE_MASTER BUM ON BH.BOM_USAGE_ID = BUM.BOM_USAGE_ID LEFT OUTER JOIN "
                    + "BOM_GROUP_MASTER BGM ON BH.BOM_GROUP_ID = BGM.BOM_GROUP_ID LEFT OUTER JOIN "
                    + "REV_SERIES_HDR_MST RSHM ON  RSHM.REV_SERIES_ID=BH.REV_SERIES_ID   LEFT OUTER JOIN "
                    + "REV_SERIES_DTL_MSTR RSDM ON    RSDM.REV_SERIES_ID=RSHM.REV_SERIES_ID  AND BH.INT_REV_NO_INDEX= RSDM.INTERNAL_REV_NO  LEFT OUTER JOIN "
                    + "REV_SERIES_HDR_MST PART_RSHM ON  PART_RSHM.REV_SERIES_ID=PM.REV_SERIES_ID   LEFT OUTER JOIN "
                    + "GENEALOGY ON PM.GENO_KEY = GENEALOGY.GENO_KEY  LEFT OUTER JOIN "
                    + "REV_SERIES_DTL_MSTR PART_RSDM ON    PART_RSDM.REV_SERIES_ID=PART_RSHM.REV_SERIES_ID  AND PM.INT_REV_NO_INDEX= PART_RSDM.INTERNAL_REV_NO "
                    //Product logistics
                        + "LEFT OUTER JOIN ORDER_MASTER OM ON BH.ORDER_ID=OM.ORDER_ID ";

                    // The count takes sSummaryFilter rather than sFilter, and it has no
                    // personal-folder join, so the two results can count different sets of
                    // headers.
                    sqlQuery[1] = sqlQuery[1] + " WHERE " + sSummaryFilter + " )A";

                }
                else
                {
                    // Without a filter the row query gets no WHERE clause at all; only sMaxRecords
                    // and the personal-folder join below limit it.
                    sqlQuery[0] = "*,SELECT DISTINCT " + sMaxRecords + " BH.*,BUM.BOM_USAGE,BGM.BOM_GROUP,RSHM.DESCR as REV_SERIES_DESCR, CASE BOM_STATUS WHEN 0 THEN 'Work-In-Progress' WHEN 1 THEN 'Completed' ELSE 'Released' END BOM_STATUS_DESC, CASE BOM_ERP_STATUS WHEN 0 THEN 'No' WHEN 1 THEN 'Yes' END BOM_ERP_STATUS_DESC, "
                      + "PM.PART_ID,PM.PART_NO,PM.PART_DESC,RSDM.EXTERNAL_REV_NO,UM.UOM ,  PM.PART_STATUS,PLANT_MASTER.PLANT_DESC, PART_RSDM.EXTERNAL_REV_NO PART_REV_NO,"
                      + " PM.GENO_KEY,GENEALOGY.GENEALOGY_STRING,GENEALOGY.PARENT_GENO_KEY, " //Machine Genealogy
                      + "CASE PM.PART_STATUS when 0  then 'Work-In-Progress' when 1 then 'Approved' when 2 then 'Released' ELSE 'Obsoleted' END PART_STATUS_DESC, CASE BH.IS_VARIANT WHEN 0 THEN 'ALTERNATE' ELSE 'VARIANT' END BOM_TYPE ," +
                      "OM.ORDER_NO," + //Product logistics
                      "CASE BH.BOM_ERP_STATUS WHEN 0 then 'Created in Wrench' when 1 then 'Available in Wrench and ERP' when 2 then 'Available in Interface Tables' else 'Data Error' END AS BOM_ERP_STATUS_DESCRIPTION "
                      + " FROM PART_MASTER PM  INNER JOIN "
                      + "BOM_HDR BH ON  PM.PART_ID= BH.PARENT_PART_ID  LEFT OUTER JOIN "
                      + "UOM_MSTR UM ON UM.UOM_CODE=PM.UOM_CODE  LEFT OUTER JOIN "
                      + "PLANT_MASTER ON BH.PLANT_ID = PLANT_MASTER.PLANT_ID  LEFT OUTER JOIN "
                      + "BOM_USAGE_MASTER BUM ON BH.BOM_USAGE_ID = BUM.BOM_USAGE_ID LEFT OUTER JOIN "
                      + "BOM_GROUP_MASTER BGM ON BH.BOM_GROUP_ID = BGM.BOM_GROUP_ID LEFT OUTER JOIN "
                      + "REV_SERIES_HDR_MST RSHM ON  RSHM.REV_SERIES_ID=BH.REV_SERIES_ID   LEFT OUTER JOIN "
                      + "REV_SERIES_DTL_MSTR RSDM ON    RSDM.REV_SERIES_ID=RSHM.REV_SERIES_ID  AND BH.INT_REV_NO_INDEX= RSDM.INTERNAL_REV_NO  LEFT OUTER JOIN "
                      + "REV_SERIES_HDR_MST PART_RSHM ON  PART_RSHM.REV_SERIES_ID=PM.REV_SERIES_ID   LEFT OUTER JOIN "
                      + "REV_SERIES_DTL_MSTR PART_RSDM ON    PART_RSDM.REV_SERIES_ID=PART_RSHM.REV_SERIES_ID  AND PM.INT_REV_NO_INDEX= PART_RSDM.INTERNAL_REV_NO  " +
                      " LEFT OUTER JOIN GENEALOGY ON PM.GENO_KEY = GENEALOGY.GENO_KEY  " +
                       " LEFT OUTER JOIN ORDER_MASTER OM ON BH.ORDER_ID=OM.ORDER_ID ";//Product logistics

                    // In this branch the folder subquery selects TOP 1500 BOM_IDs without
                    // DISTINCT, while the filtered branch uses DISTINCT with no cap.
                    if (sDocPersonalFolder.Length > 0)
                        sqlQuery[0] += "INNER JOIN (SELECT TOP 1500  BOM_ID AS OBJECT_ID " +
                                        " FROM BOM_HDR BH " +
                                        "INNER JOIN PART_MASTER PM ON BH.PARENT_PART_ID = PM.PART_ID " +
                                          " LEFT JOIN BOM_USAGE_MASTER BUM ON BH.BOM_USAGE_ID= BUM.BOM_USAGE_ID  "
                                          + "  LEFT JOIN BOM_GROUP_MASTER BGM ON BH.BOM_GROUP_ID= BGM.BOM_GROUP_ID " +
                                        " LEFT JOIN REV_SERIES_DTL_MSTR RM ON BH.REV_SERIES_ID= RM.REV_SERIES_ID AND BH.INT_REV_NO=RM.INTERNAL_REV_NO "
                                        + " LEFT " +
                                         "JOIN EXPLORER_PF_SEND_TO EPS ON EPS.FOLDER_ID= " + iPersonalFolderId + " AND " +
                                        "EPS.FOLDER_TYPE= 8 AND EPS.OBJECT_ID=  BOM_ID  " + sWhere + " )PF " +
                                        " ON PF.OBJECT_ID=BH.BOM_ID ";

                    // This count has no WHERE clause and no ORDER_MASTER join, so it totals every
                    // header that has a parent part.
                    sqlQuery[1] = "*,SELECT  COUNT(*) AS ICOUNT FROM (SELECT DISTINCT BH.BOM_ID FROM PART_MASTER PM  INNER JOIN "
                    + "BOM_HDR BH ON  PM.PART_ID= BH.PARENT_PART_ID  LEFT OUTER JOIN "
                    + "UOM_MSTR UM ON UM.UOM_CODE=PM.UOM_CODE  LEFT OUTER JOIN "
                    + "BOM_USAGE_MASTER BUM ON BH.BOM_USAGE_ID = BUM.BOM_USAGE_ID LEFT OUTER JOIN "
                    + "BOM_GROUP_MASTER BGM ON BH.BOM_GROUP_ID = BGM.BOM_GROUP_ID LEFT OUTER JOIN "
                    + "REV_SERIES_HDR_MST RSHM ON  RSHM.REV_SERIES_ID=BH.REV_SERIES_ID   LEFT OUTER JOIN "
                    + "REV_SERIES_DTL_MSTR RSDM ON    RSDM.REV_SERIES_ID=RSHM.REV_SERIES_ID  AND BH.INT_REV_NO_INDEX= RSDM.INTERNAL_REV_NO  LEFT OUTER JOIN "
                    + "REV_SERIES_HDR_MST PART_RSHM ON  PART_RSHM.REV_SERIES_ID=PM.REV_SERIES_ID   LEFT OUTER JOIN "
                    + "REV_SERIES_DTL_MSTR PART_RSDM ON    PART_RSDM.REV_SERIES_ID=PART_RSHM.REV_SERIES_ID  AND PM.INT_REV_NO_INDEX= PART_RSDM.INTERNAL_REV_NO LEFT OUTER JOIN "
                    + "GENEALOGY ON PM.GENO_KEY = GENEALOGY.GENO_KEY )A";
                }

                // GetData is given both statements. A result other than 1 is turned into a fixed
                // message in rsErr; the text GetData places in sErr is not copied to rsErr.
                iRet = oTools.GetData(oTools.Native, sqlQuery, ref oDsBOMHdr, ref sErr);
                if (iRet != 1)
                            throw new Exception("Unable to fetch BOM details.");

                if (iRet == 1)
                {
                    // Setting BOM_ID as the primary key throws if two returned rows share a
                    // BOM_ID, for example when a joined table matches twice. The catch then
                    // reports Error with that exception's message.
                    oDsBOMHdr.Tables[0].PrimaryKey = new DataColumn[] { oDsBOMHdr.Tables[0].Columns["BOM_ID"] };
                    oDsBOMHdr.Tables[0].AcceptChanges();
                    ReturnCode = CEnum.ReturnCodes.Success;
                }
            }
            catch (Exception ex)
            {
                // rsErr is written only on failure; on success it keeps whatever the caller passed
                // in.
                rsErr = ex.Message;
            }
            finally
            {
                sqlQuery = null;
            }

            return ReturnCode;

        }


        //Overload that accepts a custom join and where clause to fetch fields from other tables.
        public CEnum.ReturnCodes GetBOMHdrDetails(string sFilter, string sCustomJoinQuery, string sCustomWhereQuery, string sMaxRecords, ref   System.Data.DataSet oDsBOMHdr, bool IsFromCR, ref string rsErr)
        {
            CEnum.ReturnCodes ReturnCode = CEnum.ReturnCodes.Error;
            CEnum.ReturnCodes retCode = CEnum.ReturnCodes.Error;
            string[] sqlQuery = new string[1];

            try
            {
                // The main query names BOM_HDR as BH, so a custom join written against
                // BOM_HDR.BOM_ID is rewritten to BH.BOM_ID. Only that exact text is replaced.
                if (sCustomJoinQuery.Length > 0)
                {
                    sCustomJoinQuery = sCustomJoinQuery.Replace("BOM_HDR.BOM_ID", "BH.BOM_ID");
                }

                // A single statement is built here with no count query, and this overload has no
                // plant, genealogy or order columns.
                if (sFilter != "")
                {
                    // The revision joins here match on INT_REV_NO, where the first overload uses
                    // INT_REV_NO_INDEX, so EXTERNAL_REV_NO and PART_REV_NO can differ between the
                    // overloads. sCustomWhereQuery is appended after sFilter with only a space, so
                    // a non-empty value must begin with AND or OR.
                    sqlQuery[0] = "*,SELECT DISTINCT " + sMaxRecords + " BH.*,BUM.BOM_USAGE,BGM.BOM_GROUP,RSHM.DESCR as REV_SERIES_DESCR, CASE BOM_STATUS WHEN 0 THEN 'Work-In-Progress' WHEN 1 THEN 'Completed' ELSE 'Released' END BOM_STATUS_DESC, CASE BOM_ERP_STATUS WHEN 0 THEN 'No' WHEN 1 THEN 'Yes' END BOM_ERP_STATUS_DESC, "
                        + "PM.PART_ID,PM.PART_NO,PM.PART_DESC,RSDM.EXTERNAL_REV_NO,UM.UOM ,  PM.PART_STATUS, PART_RSDM.EXTERNAL_REV_NO PART_REV_NO, "
                        + "CASE PM.PART_STATUS when 0  then 'Work-In-Progress' when 1 then 'Approved' WHEN 2 then 'Released' ELSE 'Obsoleted' END PART_STATUS_DESC, CASE BH.IS_VARIANT WHEN 0 THEN 'ALTERNATE' ELSE 'VARIANT' END BOM_TYPE,PM.UOM_CODE  "
                        + "  FROM PART_MASTER PM  INNER JOIN "
                        + "BOM_HDR BH ON  PM.PART_ID= BH.PARENT_PART_ID  LEFT OUTER JOIN "
                        + "UOM_MSTR UM ON UM.UOM_CODE=PM.UOM_CODE  LEFT OUTER JOIN "
                        + "BOM_USAGE_MASTER BUM ON BH.BOM_USAGE_ID = BUM.BOM_USAGE_ID LEFT OUTER JOIN "
                        + "BOM_GROUP_MASTER BGM ON BH.BOM_GROUP_ID = BGM.BOM_GROUP_ID LEFT OUTER JOIN "
                        + "REV_SERIES_HDR_MST RSHM ON  RSHM.REV_SERIES_ID=BH.REV_SERIES_ID   LEFT OUTER JOIN "
                        + "REV_SERIES_DTL_MSTR RSDM ON    RSDM.REV_SERIES_ID=RSHM.REV_SERIES_ID  AND BH.INT_REV_NO= RSDM.INTERNAL_REV_NO  LEFT OUTER JOIN "
                        + "REV_SERIES_HDR_MST PART_RSHM ON  PART_RSHM.REV_SERIES_ID=PM.REV_SERIES_ID   LEFT OUTER JOIN "
                        + "REV_SERIES_DTL_MSTR PART_RSDM ON    PART_RSDM.REV_SERIES_ID=PART_RSHM.REV_SERIES_ID  AND PM.INT_REV_NO= PART_RSDM.INTERNAL_REV_NO  "
                        + sCustomJoinQuery
                        + " WHERE " + sFilter + " " + sCustomWhereQuery;
                }
                else
                {
                    // In this branch sCustomJoinQuery is appended right after the last join, and
                    // it may be empty.
                    sqlQuery[0] = "*,SELECT DISTINCT " + sMaxRecords + " BH.*,BUM.BOM_USAGE,BGM.BOM_GROUP,RSHM.DESCR as REV_SERIES_DESCR, CASE BOM_STATUS WHEN 0 THEN 'Work-In-Progress' WHEN 1 THEN 'Completed' ELSE 'Released' END BOM_STATUS_DESC, CASE BOM_ERP_STATUS WHEN 0 THEN 'No' WHEN 1 THEN 'Yes' END BOM_ERP_STATUS_DESC, "
                      + "PM.PART_ID,PM.PART_NO,PM.PART_DESC,RSDM.EXTERNAL_REV_NO,UM.UOM ,  PM.PART_STATUS, PART_RSDM.EXTERNAL_REV_NO PART_REV_NO, "
                      + "CASE PM.PART_STATUS when 0  then 'Work-In-Progress' when 1 then 'APPROVED' when 2 then 'Released' ELSE 'Obsoleted' END PART_STATUS_DESC, CASE BH.IS_VARIANT WHEN 0 THEN 'ALTERNATE' ELSE 'VARIANT' END BOM_TYPE "
                      + " FROM PART_MASTER PM  INNER JOIN "
                      + "BOM_HDR BH ON  PM.PART_ID= BH.PARENT_PART_ID  LEFT OUTER JOIN "
                      + "UOM_MSTR UM ON UM.UOM_CODE=PM.UOM_CODE  LEFT OUTER JOIN "
                      + "BOM_USAGE_MASTER BUM ON BH.BOM_USAGE_ID = BUM.BOM_USAGE_ID LEFT OUTER JOIN "
                      + "BOM_GROUP_MASTER BGM ON BH.BOM_GROUP_ID = BGM.BOM_GROUP_ID LEFT OUTER JOIN "
                      + "REV_SERIES_HDR_MST RSHM ON  RSHM.REV_SERIES_ID=BH.REV_SERIES_ID   LEFT OUTER JOIN "
                      + "REV_SERIES_DTL_MSTR RSDM ON    RSDM.REV_SERIES_ID=RSHM.REV_SERIES_ID  AND BH.INT_REV_NO= RSDM.INTERNAL_REV_NO  LEFT OUTER JOIN "
                      + "REV_SERIES_HDR_MST PART_RSHM ON  PART_RSHM.REV_SERIES_ID=PM.REV_SERIES_ID   LEFT OUTER JOIN "
                      + "REV_SERIES_DTL_MSTR PART_RSDM ON    PART_RSDM.REV_SERIES_ID=PART_RSHM.REV_SERIES_ID  AND PM.INT_REV_NO= PART_RSDM.INTERNAL_REV_NO " + sCustomJoinQuery;

                    // With no sFilter, sCustomWhereQuery becomes the whole WHERE clause, so here
                    // it must not begin with AND or OR.
                    if (sCustomWhereQuery != string.Empty)
                    {
                        sqlQuery[0] += " WHERE " + sCustomWhereQuery;
                    }
                }

                // Only 1 from GetData counts as success; any other value throws, and the catch
                // reports a fixed message.
                iRet = oTools.GetData(oTools.Native, sqlQuery, ref oDsBOMHdr, ref sErr);

                if (iRet != 1)
                            throw new Exception("Unable to fetch BOM details.");

                if (iRet == 1)
                {
                    // The same BOM_ID key rule applies as in the first overload: duplicate BOM_IDs
                    // make this line throw and the method return Error.
                    oDsBOMHdr.Tables[0].PrimaryKey = new DataColumn[] { oDsBOMHdr.Tables[0].Columns["BOM_ID"] };
                    oDsBOMHdr.Tables[0].AcceptChanges();
                    ReturnCode = CEnum.ReturnCodes.Success;
                }
            }
            catch (Exception ex)
            {
                rsErr = ex.Message;
            }
            finally
            {
                sqlQuery = null;
            }

            return ReturnCode;
        }

        /// <summary>Headers that match the filter, as the overload with a custom join and where clause gives them.</summary>
        public CEnum.ReturnCodes GetBOMHdrDetails(string sFilter, string sMaxRecords, ref System.Data.DataSet oDsBOMHdr, ref string rsErr)
        {
            // Passing an empty join and an empty where means an empty sFilter returns every
            // header, limited only by sMaxRecords.
            return GetBOMHdrDetails(sFilter, "", "", sMaxRecords, ref oDsBOMHdr, false, ref rsErr);
        }

        /// <summary>
        /// A BOM and its lines with their parts and the status of their child BOMs. The first row
        /// stands for the BOM itself: no BOM_ID, LEVEL 0, its own id as CHILD_BOM_ID and
        /// ORIGINAL_BOM_ID, its part as CHILD_PART_ID and the standard sub item number. With
        /// bFullStructure the lines of each child BOM follow the line that holds it; deleted lines
        /// are left out. SL_NO numbers the rows in order and P_SL_NO is the SL_NO of the parent row.
        /// </summary>
        public CEnum.ReturnCodes GetBOMDetails(int iBOMId, ref System.Data.DataSet oDsBOMDtl, bool bFullStructure, ref string rsErr)
        {
            try
            {
                // Clearing the reference makes AddBOMLines create a fresh DataSet from the first
                // query's schema instead of appending to the caller's rows. If an exception occurs
                // partway, oDsBOMDtl keeps the rows added so far.
                oDsBOMDtl = null;
                // The walk starts at level 0 with parent serial 0, so the root row gets P_SL_NO 0.
                AddBOMLines(iBOMId, 0, 0, bFullStructure, ref oDsBOMDtl);
                return CEnum.ReturnCodes.Success;
            }
            catch (Exception ex)
            {
                rsErr = ex.Message;
                return CEnum.ReturnCodes.Error;
            }
        }

        /// <summary>
        /// Appends the rows for one BOM to oDsBOMDtl.Tables[0] and recurses into each row that
        /// carries a CHILD_BOM_ID. Rows are appended in depth-first pre-order, so each row's
        /// children come right after it.
        /// </summary>
        private void AddBOMLines(int iBOMId, int iLevel, int iParentSlNo, bool bFullStructure, ref System.Data.DataSet oDsBOMDtl)
        {
            System.Data.DataSet oDsLines = null;
            string sError = string.Empty;
            // At level 0 the query reads the header with BOM_DTL joined on 1 = 0, so every BD
            // column is present but NULL; this gives the root row the same columns as a line row.
            // CBH is the BOM itself at level 0 and the child BOM on lines, which supplies
            // BOM_STATUS. LEVEL and P_SL_NO come back as constants, and SL_NO is a 0 placeholder
            // filled in below.
            string[] asSql = { "*,SELECT BD.*, BH.PARENT_PART_ID, PM.PART_NO, PM.PART_DESC, PM.PART_STATUS, PM.IS_CONFIGURABLE, PM.IS_ASSEMBLY_DRIVEN,"
                + " PM.IS_DESIGN_DRIVEN, PM.IS_APPROVAL_REQD, PM.HAS_DOCUMENTS AS HAS_DOC, GENO.GENEALOGY_STRING, CAST(BD.ITEM_NO AS varchar(10)) AS ITEM_NO_DESC,"
                + " BD.BOM_ID AS ORIGINAL_BOM_ID, BD.BASE_QTY AS DISPLAY_QTY, PM.UOM_CODE AS PART_UOM_CODE, CBH.BOM_STATUS, @LEVEL AS LEVEL, 0 AS SL_NO, @P_SL_NO AS P_SL_NO FROM "
                + (iLevel == 0
                    ? "BOM_HDR BH INNER JOIN PART_MASTER PM ON PM.PART_ID = BH.PARENT_PART_ID LEFT OUTER JOIN BOM_DTL BD ON 1 = 0 LEFT OUTER JOIN BOM_HDR CBH ON CBH.BOM_ID = BH.BOM_ID"
                    : "BOM_DTL BD INNER JOIN BOM_HDR BH ON BH.BOM_ID = BD.BOM_ID INNER JOIN PART_MASTER PM ON PM.PART_ID = BD.CHILD_PART_ID LEFT OUTER JOIN BOM_HDR CBH ON CBH.BOM_ID = BD.CHILD_BOM_ID")
                + " LEFT OUTER JOIN GENEALOGY GENO ON GENO.GENO_KEY = PM.GENO_KEY WHERE BH.BOM_ID = @BOM_ID"
                + (iLevel == 0 ? "" : " AND BD.IS_DELETED = 0 ORDER BY BD.ITEM_NO, BD.SUB_ITEM_NO") };
            // The level, the parent serial and the BOM id are sent as parameters rather than
            // spliced into the SQL text.
            SqlParameter[] aoValues = { new SqlParameter("@LEVEL", iLevel), new SqlParameter("@P_SL_NO", iParentSlNo), new SqlParameter("@BOM_ID", iBOMId) };
            // A gateway failure throws sError, which ends the whole recursive walk and is reported
            // by GetBOMDetails as Error.
            if (CAccessGateway.GetData(asSql, aoValues, ref oDsLines, ref sError) != CEnum.ReturnCodes.Success)
                throw new Exception(sError);
            // Only the first call creates the result set, by cloning the schema of the first
            // query, so later levels must return the same columns.
            if (oDsBOMDtl == null)
            {
                oDsBOMDtl = new System.Data.DataSet();
                oDsBOMDtl.Tables.Add(oDsLines.Tables[0].Clone());
            }
            DataTable oDtAll = oDsBOMDtl.Tables[0];
            foreach (DataRow oLine in oDsLines.Tables[0].Rows)
            {
                // SL_NO is the running row count plus one, taken before the import. Example: BOM
                // 10 (row 1, P_SL_NO 0) has line A with child BOM 20, which has two lines, and
                // then line B. A is row 2, BOM 20's lines are rows 3 and 4 with P_SL_NO 2, and B
                // is row 5 with P_SL_NO 1.
                oLine["SL_NO"] = oDtAll.Rows.Count + 1;
                // The root row is reshaped into a line for the BOM itself. Setting CHILD_BOM_ID to
                // iBOMId is what lets the check below recurse into its lines.
                if (iLevel == 0)
                {
                    oLine["CHILD_BOM_ID"] = iBOMId;
                    oLine["ORIGINAL_BOM_ID"] = iBOMId;
                    oLine["SUB_ITEM_NO"] = StandardSubItemNo();
                    // The header's parent part becomes the root row's child part, and
                    // PARENT_PART_ID is cleared so the root row has no parent part.
                    oLine["CHILD_PART_ID"] = oLine["PARENT_PART_ID"];
                    oLine["PARENT_PART_ID"] = DBNull.Value;
                }
                oDtAll.ImportRow(oLine);
                // The level-0 row always recurses, which fetches the BOM's own lines at level 1.
                // Deeper recursion happens only with bFullStructure; without it the result is the
                // root row plus its direct lines. If the header is not found, nothing is appended
                // and the table stays empty.
                if ((bFullStructure || iLevel == 0) && oLine["CHILD_BOM_ID"] != DBNull.Value)
                    AddBOMLines(Convert.ToInt32(oLine["CHILD_BOM_ID"]), iLevel + 1, Convert.ToInt32(oLine["SL_NO"]), bFullStructure, ref oDsBOMDtl);
            }
            // This runs at the end of every nested call, so all imported rows end up Unchanged.
            oDsBOMDtl.AcceptChanges();
        }

        /// <summary>The sub item number of a standard item (position 1 of its series; empty without one), which the row of the BOM itself carries.</summary>
        private string StandardSubItemNo()
        {
            DataSet oDsSeries = null;
            string sSubItemNo = string.Empty, sError = string.Empty;
            // Only an Error result from GetSubItemSeries aborts the walk; any other result goes on
            // to SetSubItemNo.
            if (GetSubItemSeries(ref oDsSeries, ref sError) == CEnum.ReturnCodes.Error)
                throw new Exception(sError);
            SetSubItemNo(CEnum.ItemIndicator.Standard, 1, oDsSeries, ref sSubItemNo);
            return sSubItemNo;
        }

        /// <summary>BOM_HDR.BOM_STATUS of a BOM; 1 on success, -1 when it can't be read.</summary>
        public int GetBOMStatus(int iBOMId, ref Shared.Enumerators.BOM_Status eBOMStatus, ref string rsErr)
        {
            DataSet oDs = null;
            string[] asSql = { "*,SELECT BOM_STATUS FROM BOM_HDR WHERE BOM_ID = @BOM_ID" };
            // A failed read and a missing BOM both return -1 and leave eBOMStatus unchanged. Only
            // a failed read fills rsErr.
            if (CAccessGateway.GetData(asSql, new[] { new SqlParameter("@BOM_ID", iBOMId) }, ref oDs, ref rsErr) != CEnum.ReturnCodes.Success || oDs.Tables[0].Rows.Count == 0)
                return -1;
            // The first column of the first row is cast to the enum. A NULL BOM_STATUS makes
            // Convert.ToInt32 throw, and that exception reaches the caller.
            eBOMStatus = (Shared.Enumerators.BOM_Status)Convert.ToInt32(oDs.Tables[0].Rows[0][0]);
            return 1;
        }

        #endregion



        /// <summary>
        /// Reads the CONFIG_BOM settings. The result is Success only when the read works and
        /// returns at least one row; an empty table gives Error, and rsErr may then be left empty.
        /// </summary>
        public CEnum.ReturnCodes GetControlSetting(ref System.Data.DataSet oDsControlSetting, ref string rsErr)
        {
            string[] asSql = new string[1];
            CEnum.ReturnCodes retCode = CEnum.ReturnCodes.Error;
            try
            {

                asSql[0] = "*,SELECT REV_SERIES_ID,COMP_BOM_CHILD_BOM_REL,COMP_BOM_CHILD_PART_REL, COMP_BOM_PARENT_PART_NOT_REL," +
                            "ALLOW_PART_NO_DUPLICATE_BOM,  RESTRICT_DELETED_ITEM_IN_BOM," +
                            "BOM_ROUTING FROM CONFIG_BOM";

                // When oTools is set, the read goes through it and counts only 1 as success;
                // otherwise it goes through CAccessGateway.
                if (this.oTools != null)
                {

                    if (oTools.GetData(oTools.Native, asSql, ref oDsControlSetting, ref rsErr) == 1)
                    {
                        if (oDsControlSetting != null && oDsControlSetting.Tables.Count > 0 && oDsControlSetting.Tables[0].Rows.Count > 0)
                        {
                            retCode = CEnum.ReturnCodes.Success;
                        }
                    }
                }
                else
                {
                    if (CAccessGateway.GetData(asSql, ref oDsControlSetting, ref rsErr) == CEnum.ReturnCodes.Success)
                    {
                        if (oDsControlSetting != null && oDsControlSetting.Tables.Count > 0 && oDsControlSetting.Tables[0].Rows.Count > 0)
                        {
                            retCode = CEnum.ReturnCodes.Success;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                rsErr = ex.Message;
            }
            return retCode;
        }

        #region Circuit Reference
        /// <summary>
        /// Checks a typed list such as "R1, R5-R8" and expands it into rows of CIRCUIT_REF, BOM_ID
        /// and ITEM_ID for viITem_id. It returns Success with those rows, or Error with rsErr set
        /// and the output table emptied. Any rejected token discards every reference accepted
        /// before it.
        /// </summary>
        public CEnum.ReturnCodes  CreateCircuitRefList(int viBomId,int viITem_id, string sCircuitRef, ref DataSet roDsOriginalCircuitRef, ref string rsErr)
        {
            CEnum.ReturnCodes retCode = CEnum.ReturnCodes.Error;
            String str1 = string.Empty;
            String str2 = string.Empty;
            int iStartLen = 0;
            int iEndLen=0;
            int iStartIndex = 0;
            int iEndIndex=0;

            string sStrInital = string.Empty;
            string sStrEnd = string.Empty;
            string sStringFinal = string.Empty;
            bool isBasicPartNo = true;
            DataRow dr = null;
            DataSet roDsAllCircuitRef = new DataSet();
            roDsOriginalCircuitRef = new DataSet();
            string sCriteria = string.Empty;

            try
            {
                // GetCircuitReference appends this after "BD.BOM_ID=", giving for example
                // "BD.BOM_ID=12 AND BCR.ITEM_ID <>5". This loads the references held by the BOM's
                // other non-deleted items, so the item's own current references never count as
                // duplicates.
                sCriteria = viBomId.ToString() + " AND BCR.ITEM_ID <>"+ viITem_id.ToString();
                if (this.GetCircuitReference(sCriteria, ref roDsAllCircuitRef, ref rsErr) == CEnum.ReturnCodes.Error)
                {
                    throw new Exception(rsErr);
                }

                // CIRCUIT_REF is made the key so Rows.Find can detect a reference already in use.
                // If two existing items share a reference, setting the key throws and the catch
                // returns Error. By default DataTable lookups ignore case, so "r1" matches "R1".
                if (roDsAllCircuitRef != null && roDsAllCircuitRef.Tables.Count > 0)
                {
                    //This is used to count occurance of string using find
                    roDsAllCircuitRef.Tables[0].PrimaryKey = new DataColumn[] { roDsAllCircuitRef.Tables[0].Columns["CIRCUIT_REF"] };
                    roDsAllCircuitRef.AcceptChanges();


                    //Initialize Final Circut reference dataset
                    if (roDsOriginalCircuitRef == null || roDsOriginalCircuitRef.Tables.Count == 0)
                    {
                        // The output is an empty clone of the lookup table, so the rows it
                        // receives have the same three columns.
                        roDsOriginalCircuitRef = roDsAllCircuitRef.Clone() ;
                        roDsOriginalCircuitRef.AcceptChanges() ;
                    }


                    if (roDsOriginalCircuitRef == null || roDsOriginalCircuitRef.Tables.Count == 0)
                    {
                        rsErr = MsgManager.GetMessage("M_5585");
                        return retCode;
                    }


                    // A leading or trailing '-' is rejected for the whole input. An empty
                    // sCircuitRef makes Substring throw, which the catch reports as Error with the
                    // exception's message.
                    if (sCircuitRef.Substring(0, 1) == "-")
                    {
                        rsErr = MsgManager.GetMessage("M_6720");//Invalid Circuit Reference    
                        roDsOriginalCircuitRef .Tables[0].Rows.Clear();
                        return retCode;
                    }

                    if (sCircuitRef.Substring(sCircuitRef.Length-1, 1) == "-")
                    {
                        rsErr = MsgManager.GetMessage("M_6720");//Invalid Circuit Reference    
                        roDsOriginalCircuitRef.Tables[0].Rows.Clear();
                        return retCode;
                    }

                    // Empty entries are dropped, so "R1,,R2" gives two tokens. A token of spaces
                    // is kept, and after trimming its empty text makes Substring throw.
                    string[] strCRList = sCircuitRef.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                    // Each token is split on '-': one part is a single reference and two parts are
                    // a range. More than one '-' in a token is rejected.
                    roDsOriginalCircuitRef.Tables[0].Rows.Clear();
                    //Variable to hold circut referance value, seperated by ','
                    foreach (string srt in strCRList)
                    {
                        //Split cirict reference by '-' that is like 23 - 35 in this case
                        string[] strCR = srt.Trim().Split('-');
                        //validations for Circuit Ref by user
                        if (strCR.Length > 2) //Only two , we need set min max
                        {

                            rsErr = MsgManager.GetMessage("M_6720"); //"Invalid Circuit Reference number."                                            
                            roDsOriginalCircuitRef.Tables[0].Rows.Clear();
                            return retCode;                            
                        }
                        else
                        {
                            // The per-token state is reset so that a range's end, prefix and
                            // numbers do not carry over into the next token.
                            str1 = string.Empty;                   
                            str2 = string.Empty;                   
                            sStrInital = string.Empty;                   
                            sStrEnd = string.Empty;                      
                            iEndLen = 0;
                            iStartLen = 0;
                            iStartIndex = 0;
                            iEndIndex=0 ;
                            isBasicPartNo = true;

                            foreach (string s in strCR)
                            {
                                // Only the first part is checked for being wholly numeric, so "5"
                                // and "5-9" are rejected but "R5-9" is accepted.
                                if (isBasicPartNo && CAccessGateway.IsNumeric(s.Trim()) == true)
                                {
                                    rsErr = MsgManager.GetMessage("M_6720");//Invalid Circuit Reference number                    
                                    roDsOriginalCircuitRef.Tables[0].Rows.Clear();
                                    return retCode;
                                };

                                if (isBasicPartNo)
                                {
                                    // The first part must start with an ASCII letter per
                                    // IsAlphabet. The end of a range gets no letter check.
                                    str1 = s.Trim().Substring(0, 1);
                                    if (IsAlphabet(str1.Trim()) == -1)//Check Basic Part No must start from alphabet
                                    {
                                        rsErr = MsgManager.GetMessage("M_6720");                                                          
                                        roDsOriginalCircuitRef.Tables[0].Rows.Clear();
                                        return retCode;
                                    };
                                }
                                
                                // The 14-character limit applies to each side of a range
                                // separately, not to the token as a whole.
                                if (s.Trim().Length > 14)
                                {
                                    rsErr = MsgManager.GetMessage("M_6585");//Circuit reference length
                                    roDsOriginalCircuitRef.Tables[0].Rows.Clear();
                                    return retCode;
                                }

                                if (isBasicPartNo)
                                {
                                    //For validation Purpose
                                    iEndLen = GetCharPos(s.Trim());
                                    // The first part is split at its first digit: "R12" gives the
                                    // prefix "R" and the start "12". A part with no digit is
                                    // rejected. iEndLen is computed but not read.
                                    iStartLen = GetNumPos(s.Trim());
                                    if (iStartLen < 0)
                                    {
                                        rsErr = MsgManager.GetMessage("M_6720");//Invalid Circuit Reference number                    
                                        roDsOriginalCircuitRef.Tables[0].Rows.Clear();
                                        return retCode;
                                    }
                                    // Everything from the first digit on is kept as str1, so "R1A"
                                    // gives "1A", which the numeric check below rejects only when
                                    // a range end is present.
                                    sStrInital = s.Trim().Substring(0, iStartLen);                   
                                    str1 = s.Trim().Substring(iStartLen);                                        
                       
                                }
                                else
                                {
                                    //For validation Purpose
                                    iStartIndex = GetCharPos(s.Trim());
                                    // The end is split the same way: "R8" gives str2 "R" and
                                    // sStrEnd "8", while "8" alone gives an empty str2 and is
                                    // accepted.
                                    iEndIndex = GetNumPos(s.Trim());
                                    if (iEndIndex > -1)
                                        str2 = s.Trim().Substring(0, iEndIndex);
                                    if (iEndIndex < 0)
                                    {
                                        rsErr = MsgManager.GetMessage("M_6720");                                        
                                        roDsOriginalCircuitRef.Tables[0].Rows.Clear();
                                        return retCode;
                                    }

                                    sStrEnd = s.Trim().Substring(iEndIndex);

                                }
                           
                                isBasicPartNo = false;

                            }
                      

                            // When the end has a prefix it must exactly match the start's prefix,
                            // so "R5-R8" passes and "R5-S8" fails.
                            if (str2 != "")
                            {
                                if (sStrInital.CompareTo(str2) != 0)
                                {
                                    rsErr = MsgManager.GetMessage("M_6720");//Invalid Circuit Reference number                    
                                    roDsOriginalCircuitRef.Tables[0].Rows.Clear();
                                    return retCode;
                                }
                            }

                            // A non-empty sStrEnd means the token is a range. TryParse returning 0
                            // for text other than "0" marks a bound that is not a whole number.
                            if (sStrEnd != "")
                            {
                                int iRangeStart = 0;
                                int iRangeEnd = 0;
                                int.TryParse(str1, out iRangeStart);
                                int.TryParse(sStrEnd, out iRangeEnd);

                                // Example: "R5-R8x" gives sStrEnd "8x", which does not parse and
                                // is not "0", so the token is rejected.
                                if (iRangeStart == 0 && str1 != "0" || iRangeEnd == 0 && sStrEnd != "0")
                                {
                                    rsErr = MsgManager.GetMessage("M_6720");//Invalid Circuit Reference number  
                                    roDsOriginalCircuitRef.Tables[0].Rows.Clear();
                                    return retCode;
                                }

                                // The start must not exceed the end, so "R9-R5" is rejected while
                                // "R5-R5" yields one reference. The size of a range is not capped
                                // here.
                                if (iRangeStart > iRangeEnd)
                                {
                                    rsErr = MsgManager.GetMessage("M_6720");//Invalid Circuit Reference number                    
                                    roDsOriginalCircuitRef.Tables[0].Rows.Clear();
                                    return retCode;
                                }
                           
                                //Expand the range into individual references
                                for (int i = System.Convert.ToInt32(str1); i <= System.Convert.ToInt32(sStrEnd); i++)
                                {
                                    // The number is rebuilt with ToString, so leading zeros are
                                    // lost in ranges: "R05-R07" gives R5, R6 and R7. A single
                                    // "R05" stays "R05".
                                    sStringFinal = sStrInital + i.ToString();                           
                                       
                                    //Found Matching from ALL Circuit Reference Dataset
                                    if (roDsAllCircuitRef.Tables[0].Rows.Find(sStringFinal) == null)
                                    {
                                        // A new reference goes into the lookup table as well, so a
                                        // repeat later in the same input, such as "R1,R1" or
                                        // "R1-R3,R2", is reported as a duplicate.
                                        dr = roDsAllCircuitRef.Tables[0].NewRow();
                                        dr["CIRCUIT_REF"] = sStringFinal;
                                        dr["BOM_ID"] = viBomId;
                                        dr["ITEM_ID"] = viITem_id;

                                        //Added Values In All Circuit ref
                                        roDsAllCircuitRef.Tables[0].Rows.Add(dr);
                                        roDsAllCircuitRef.AcceptChanges();
                                     
                                        // Only references created in this call go into the output.
                                        // ImportRow copies the row, so the lookup table keeps its
                                        // own copy.
                                        roDsOriginalCircuitRef.Tables[0].ImportRow(dr);
                                        roDsOriginalCircuitRef.AcceptChanges();
                                    }
                                    //Same circuit ref already used for another item
                                    else
                                    {
                                        // The reference is already held by another item of this
                                        // BOM or earlier in this input, so all results so far are
                                        // cleared.
                                        rsErr = MsgManager.GetMessage("M_6938");//Duplicate circuit reference
                                        roDsOriginalCircuitRef.Tables[0].Rows.Clear();                                      
                                        return retCode;                                  
                                    }
                                }

                            }
                            else
                            {
                                // Without an end, the reference is the prefix plus the digit part
                                // exactly as typed, including any leading zeros.
                                sStringFinal = sStrInital + str1;

                                //Found Matching from ALL Circuit Reference Dataset
                                if (roDsAllCircuitRef.Tables[0].Rows.Find(sStringFinal) == null)
                                {

                                    dr = roDsAllCircuitRef.Tables[0].NewRow();
                                    dr["CIRCUIT_REF"] = sStringFinal;
                                    dr["BOM_ID"] = viBomId;
                                    dr["ITEM_ID"] = viITem_id;

                                    roDsAllCircuitRef.Tables[0].Rows.Add(dr);
                                    roDsAllCircuitRef.AcceptChanges();


                                    //Only added current values
                                    roDsOriginalCircuitRef.Tables[0].ImportRow(dr);
                                    roDsOriginalCircuitRef.AcceptChanges();
                                }
                                else
                                {    
                                    rsErr = MsgManager.GetMessage("M_6938");//Duplicate circuit reference
                                    roDsOriginalCircuitRef.Tables[0].Rows.Clear();
                                    return retCode;
                                }
                            }
                        }
                    }
                    // Success is reached only after every token has been accepted.
                    retCode = CEnum.ReturnCodes.Success;
                }
            }
            catch (Exception ex)
            {
                // Exceptions, such as Substring on empty text or a failed lookup, end here with
                // Error, and the output may hold partial rows.
                rsErr = ex.Message;
            }
            return retCode;
        }

        /// <summary>
        /// Returns 1 only when every character is one of the ASCII letters A to Z or a to z, and -1
        /// otherwise. An empty string returns 1 because the loop never runs.
        /// </summary>
        private int IsAlphabet(string sString)
        {
            try
            {
                int iLen = sString.Length;
                string sStr = string.Empty;
                string sConstAlphaBet = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";

                for (int i = 0; i < iLen; i++)
                {
                    sStr = string.Empty;
                    sStr = sString.Substring(i, 1);
                    if (sConstAlphaBet.IndexOf(sStr) == -1)
                    {
                        return -1;
                    }
                }
                return 1;
            }
            catch (Exception ex)
            {
                // On an unexpected exception the method shows a message box, tries to log through
                // oTools.ErrorLog while ignoring any logging failure, and returns -1 so the caller
                // rejects the input.
                System.Windows.Forms.MessageBox.Show(ex.Message, oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                try
                {
                    oTools.ErrorLog(ex.ToString(), ex.Message, "IsAlphaNumeric", "CBom.cs", "Document");
                }
                catch (Exception exError)
                { }
                return -1;
            }

        }
        /// <summary>
        /// Returns the index of the first character that char.IsLetter accepts, or -1. This counts
        /// any Unicode letter, wider than IsAlphabet's list. IndexOf finds that same position,
        /// since no earlier character matched.
        /// </summary>
        private int GetCharPos(string sValue)
        {
            foreach (char myChar in sValue)
            {
                if (char.IsLetter(myChar))
                {
                    return sValue.IndexOf(myChar);
                }
            }
            return -1;
        }
        /// <summary>
        /// Returns the index of the first character that char.IsDigit accepts, or -1.
        /// CreateCircuitRefList uses this to split a prefix from its number, as in "AB12", which
        /// gives 2.
        /// </summary>
        private int GetNumPos(string sValue)
        {
            foreach (char myChar in sValue)
            {
                if (char.IsDigit(myChar))
                {
                    return sValue.IndexOf(myChar);
                }
            }
            return -1;
        }
        /// <summary>
        /// The result is Success when the read works and returns at least one table, even if that
        /// table has no rows.
        /// </summary>
        public CEnum.ReturnCodes GetCircuitReference(string sCriteria, ref System.Data.DataSet oDsCircuitRef, ref string rsErr)
        {
            string[] asSql = new string[1];
            CEnum.ReturnCodes retCode = CEnum.ReturnCodes.Error;
            try
            {
                // sCriteria is appended right after "BD.BOM_ID=", so it must begin with a BOM id
                // and may add further AND conditions. The join to BOM_DTL with IS_DELETED=0 drops
                // references of deleted lines.
                asSql[0] = "*,SELECT BCR.BOM_ID,BCR.ITEM_ID,BCR.CIRCUIT_REF FROM BOM_CIRCUIT_REF BCR " +
                        " INNER JOIN BOM_DTL BD ON BD.BOM_ID=BCR.BOM_ID AND BD.ITEM_ID=BCR.ITEM_ID AND IS_DELETED=0 " +
                        " WHERE BD.BOM_ID=" + sCriteria;

                if (CAccessGateway.GetData(asSql, ref oDsCircuitRef, ref rsErr) == CEnum.ReturnCodes.Success)
                {
                    if (oDsCircuitRef != null && oDsCircuitRef.Tables.Count > 0)
                    {
                        retCode = CEnum.ReturnCodes.Success;
                    }
                }
            }
            catch (Exception ex)
            {
                rsErr = ex.Message;
            }
            return retCode;
        }


        #endregion


    }
}
