/*
 * Builds the input table for document-number updates and writes those numbers to DOC_INFO. A
 * caller gets an empty INPUT_MAIN from GetSchemaUpdateDocument and adds one row per document. It
 * then passes the DataSet to UpdateDocument, which turns each row into a parameterised UPDATE
 * keyed by IDOC_ID. All the statements go to CAccessGateway.ExecuteSQL in a single call.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Shared;
using WBizLogics;

namespace Nucleus_GateWay
{
    /// <summary>Document updates of the application's gateway: the caller fills INPUT_MAIN rows of the schema.</summary>
    public class cDocument
    {
        public cDocument(ref Tools roTools)
        {
        }

        /// <summary>INPUT_MAIN (PROCESS_ID, IDOC_ID, DOC_NO): one row per document to update.</summary>
        public NucleusEnumerators.ReturnCode_Nucleus GetSchemaUpdateDocument(ref DataSet roDs, ref string rsErr)
        {
            roDs = new DataSet();
            DataTable oMain = roDs.Tables.Add("INPUT_MAIN");
            oMain.Columns.Add("PROCESS_ID", typeof(int));
            oMain.Columns.Add("IDOC_ID", typeof(int));
            oMain.Columns.Add("DOC_NO", typeof(string));
            return NucleusEnumerators.ReturnCode_Nucleus.Success;
        }

        /// <summary>Writes each INPUT_MAIN row's DOC_NO to DOC_INFO, all in one transaction.</summary>
        public NucleusEnumerators.ReturnCode_Nucleus UpdateDocument(ref DataSet roDs, ref string rsErr, bool vbShowProgress)
        {
            DataRowCollection oRows = roDs.Tables["INPUT_MAIN"].Rows;
            string[] asSql = new string[oRows.Count];
            SqlParameter[][] aoValues = new SqlParameter[oRows.Count][];
            for (int i = 0; i < oRows.Count; i++)
            {
                asSql[i] = "UPDATE DOC_INFO SET DOC_NO = @DOC_NO WHERE IDOC_ID = @IDOC_ID";
                // DOC_NO is trimmed. An IDOC_ID that is DBNull or not numeric makes
                // Convert.ToInt32 throw, and nothing in this method catches it.
                aoValues[i] = new[] { new SqlParameter("@DOC_NO", oRows[i]["DOC_NO"].ToString().Trim()), new SqlParameter("@IDOC_ID", Convert.ToInt32(oRows[i]["IDOC_ID"])) };
            }
            string[] asStatus = new string[1];
            // Every result other than Success maps to Failure. With no rows, the empty arrays are
            // still passed on.
            return CAccessGateway.ExecuteSQL(asSql, aoValues, ref asStatus, ref rsErr) == CEnum.ReturnCodes.Success
                ? NucleusEnumerators.ReturnCode_Nucleus.Success : NucleusEnumerators.ReturnCode_Nucleus.Failure;
        }
    }
}
