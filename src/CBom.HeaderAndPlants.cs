/*
 * Holds the bill-of-materials header and plant-assignment operations of CBom: deleting a header,
 * listing and changing the plants a BOM is assigned to, checking whether a BOM or part is already
 * in use, collecting per-row failure reasons, and validating a header before it is added or
 * edited. Every method builds SQL text from its arguments and hands it to CAccessGateway or
 * oTools. Results come back through ref parameters and a status code or int. Several methods set
 * class-level fields (sErr, sFilterQuery, iCount, iRet), so each call overwrites what the previous
 * call left there.
 */
using System;
using System.Data;
using System.Globalization;

namespace WBizLogics
{
    public partial class CBom
    {
        /// <summary>
        /// Removes a BOM header and its WBS_OBJECTS entry in one ExecuteSQL call. Returns Error by
        /// default and Success only when that call does not report Error. rsErr is cleared first,
        /// so on success it comes back empty, and on failure it carries the gateway or exception
        /// message.
        /// </summary>
        public CEnum.ReturnCodes DeleteHdr(int iBOMId, ref string rsErr)
        {
            // delete the BOM Header
            string[] sDtResult = new string[1];
            CEnum.ReturnCodes retVal = CEnum.ReturnCodes.Error;

            try
            {
                rsErr = "";

                // Both statements are keyed on the same id and go out as one array, so the header
                // row and the object-tree row are deleted in a single gateway request.
                ssql = new string[2];
                ssql[0] = "DELETE FROM BOM_HDR WHERE BOM_ID=" + iBOMId;
                ssql[1] = "DELETE FROM WBS_OBJECTS WHERE OBJECT_ID= " + iBOMId + " AND OBJECT_TYPE=" + 3;
                if (CAccessGateway.ExecuteSQL(ssql, ref sDtResult, ref rsErr) == CEnum.ReturnCodes.Error)
                {
                    throw new Exception(rsErr);
                }
                // Reached only when neither the gateway call nor the throw above failed; every
                // other path leaves retVal at Error.
                retVal = CEnum.ReturnCodes.Success;

            }
            catch (Exception oEx)
            {
                rsErr = oEx.Message;
            }
            return retVal;
        }

        /// <summary>
        /// Loads two result sets for one BOM into oDs. The first lists the plants already linked to
        /// the BOM in BOM_PLANT. The second lists every plant in SERVER_MST not yet linked. Both
        /// carry PLANT_ID, PLANT_DESC, the parent PART_NO and a SELECTED column fixed at 0, so a
        /// caller can tick rows and pass the dataset to ExtendAssignBOMToPlants. Returns 1 on
        /// success; on failure it returns the value GetData gave (or 0) and puts the message in
        /// BOMPlantDetailMsg.
        /// </summary>
        public int GetBOMPlantDetails(int riBOMId, ref DataSet oDs, ref string BOMPlantDetailMsg)
        {
            string[] sDtResult = new string[1];
            string[] oDSTableArray = new string[2];
            string[] strRowFIlter = new string[1];
            int iRet = 0;
            try
            {
                // The joins go from BOM_PLANT to the plant master for descriptions, and through
                // BOM_HDR to PART_MASTER for the parent part number.
                oDSTableArray[0] = " *, SELECT  distinct SM.SERVER_ID as PLANT_ID,SM.SERVER_DESC as PLANT_DESC,PM.PART_NO ,0 as SELECTED " +
                               " FROM BOM_PLANT BP,SERVER_MST SM ,BOM_HDR BH,PART_MASTER PM  where " +
                               "BP.PLANT_ID=SM.SERVER_ID and " +
                               "BH.BOM_ID= BP.BOM_ID and " +
                                  "PM.PART_ID = BH.PARENT_PART_ID and   " +
                                        "BP.BOM_ID=" + riBOMId;
                // For unassigned plants there is no BOM_PLANT row to join through, so the part
                // number comes from a scalar subquery on the BOM header. The NOT IN excludes
                // plants already returned by the first query.
                oDSTableArray[1] = "  SELECT   distinct SM.SERVER_ID  as PLANT_ID,SM.SERVER_DESC as PLANT_DESC,   " +
                                    "(select PART_NO from Part_Master,BOM_HDR  where Part_Master.PART_ID=BOM_HDR.parent_part_id and BOM_HDR.bom_id =" + riBOMId + ")" + 
                                        "as PART_NO,   0 as SELECTED " +
                                        "FROM SERVER_MST SM    where  SM.SERVER_ID not in ( SELECT BP.PLANT_ID FROM BOM_PLANT BP where BP.BOM_ID=" + riBOMId + ")";
                // Both queries travel in one string separated by a semicolon, so oDs receives them
                // as Tables[0] and Tables[1] in that order.
                sDtResult[0] = oDSTableArray[0] + " ; " + oDSTableArray[1];   
                iRet = oTools.GetData(oTools.Native, sDtResult, ref oDs, ref sErr);

                // A negative result is turned into an exception so that the catch block returns
                // that negative value together with the message.
                if (iRet < 0)
                {
                    throw new Exception(sErr);

                }
            }
            catch (Exception oEx)
            {                
                BOMPlantDetailMsg = oEx.Message;
                return iRet;
            }
            // Any non-negative GetData result is collapsed to 1, so callers see only 1 for
            // success.
            iRet = 1;
            return iRet;
        }




        /// <summary>
        /// Inserts one PLANT_OBJECTS row per ticked plant in Tables[1] of the dataset, the same
        /// shape as the second table from GetBOMPlantDetails. Returns 0 with "Select Any Plant."
        /// when nothing is ticked, and 1 after the batch runs. The closing message is chosen from
        /// the first value ExecuteSQL wrote into strResults.
        /// </summary>
        public int ExtendAssignBOMToPlants(int riBOMId, ref DataSet oDsPartExtendAssign, int ExtendAssign, ref string ExtendAssignToPlantMsg)
        {
            string[] sDtResult = new string[1];

            string strIns;
            string[] strResults =new string[1];
            int iRet = 0;
            try
            {
                // Only the second table is read. A dataset with fewer than two tables, or an empty
                // second table, runs no SQL and returns 0.
                if (oDsPartExtendAssign.Tables.Count > 1 && oDsPartExtendAssign.Tables[1].Rows.Count != 0)            
                {
                    foreach (DataRow row in oDsPartExtendAssign.Tables[1].Rows)
                    {
                        // SELECTED must hold an integer string; only the value 1 counts as ticked,
                        // and a non-numeric value throws and lands in the catch.
                        if (Convert.ToInt32(row["SELECTED"].ToString()) == 1)
                        {
                            // For example, BOM 12 with plants 5 and 7 ticked gives two INSERTs,
                            // each with the BOM object type, object id 12, its own plant id and
                            // operation type 0.
                            strIns = "INSERT INTO PLANT_OBJECTS(OBJECT_TYPE, OBJECT_ID, PLANT_ID, OPERATION_TYPE) VALUES(" + (int)CEnum.ObjectTypes.BOM + "," + riBOMId + "," + Convert.ToInt32(row["PLANT_ID"]) + ",0)";

                            // Statements are chained with ";" into the single slot sDtResult[0]. A
                            // null slot marks the first statement, so it gets no leading
                            // separator.
                            if (sDtResult[0] != null)
                            {
                                sDtResult[0] = sDtResult[0] + ";" + strIns;
                            }

                            else
                            {
                                sDtResult[0] = strIns;
                            }
                        }
                    }
                    // Still null after the loop means no row had SELECTED = 1.
                    if (sDtResult[0] == null)
                    {                        
                        ExtendAssignToPlantMsg = " Select Any Plant." + "   ";
                        return 0;
                    }
                    // The whole chain is executed as one native SQL call, and strResults[0]
                    // receives the result used for the message below.
                    iRet = oTools.ExecuteSQL(oTools.Native, sDtResult, ref strResults, ref sErr);
                    if (iRet < 0)
                    {
                        throw new Exception(sErr);
                    }
                    iRet = 1;
                }

            }
            catch (Exception oEx)
            {
                ExtendAssignToPlantMsg = oEx.Message;
            }

            // Convert.ToInt32 turns a null string into 0. When no SQL ran, strResults[0] is still
            // null, so the "Failed to Extend BOM" message is set. A positive value selects the
            // success message instead.
            if (Convert.ToInt32(strResults[0]) > 0)
            {
                ExtendAssignToPlantMsg = " BOM Extended Successfully." + "   ";

            }
            if (Convert.ToInt32(strResults[0]) == 0)
            {
                ExtendAssignToPlantMsg = " Failed to Extend BOM " + " .   ";

            }
            return iRet;
        }

        /// <summary>
        /// Unlinks one plant from a BOM by deleting its BOM_PLANT row. The plant stored as PLANT_ID
        /// on the BOM header cannot be removed: that case returns 0 with an explanatory message.
        /// Returns 1 after the delete runs, and the final message depends on strResults[0] as in
        /// ExtendAssignBOMToPlants.
        /// </summary>
        public int DeleteBOMFromPlant(int riBOMId, int riPlantId, ref string DeletePartFromPlantMsg )
        {
            string[] sDtResult = new string[1];
            string strResult = "0";
            string[] strResults = new string[1];
            int iRet = 0;
            CEnum.ReturnCodes retVal = CEnum.ReturnCodes.Error;
            try
            {
                    sFilterQuery = "BOM_ID= " + riBOMId;
                    // strResult starts as "0" and is replaced by the header's PLANT_ID. That
                    // header plant is the one the refusal message calls the plant where the BOM
                    // was created.
                    retVal = CAccessGateway.GetFieldValue("PLANT_ID", "BOM_HDR",sFilterQuery, ref strResult, ref sErr);
                    if (retVal == CEnum.ReturnCodes.Error)
                    {
                        throw new Exception(sErr);
                    }
                    // For example, if BOM 12's header holds plant 3, a request for plant 3 stops
                    // here with 0, while a request for plant 5 goes on to the delete.
                    if ( Convert.ToInt32(strResult) == riPlantId)
                    {
                            DeletePartFromPlantMsg = " Cannot Remove. Its the same plant where it created.";
                            iRet = 0;
                            return iRet;
                    }


                    sDtResult[0] = " Delete  FROM BOM_PLANT  where  BOM_ID  =" + riBOMId + " and  PLANT_ID= " + riPlantId;
                    // strResults[0] is filled by this call only. On every earlier exit it stays
                    // null, which Convert.ToInt32 reads as 0 below.
                    iRet = oTools.ExecuteSQL(oTools.Native, sDtResult, ref strResults, ref sErr);
                    if (iRet < 0)
                    {
                        throw new Exception(sErr);
                    }
                    iRet = 1;

            }
            catch (Exception oEx)
            {
                DeletePartFromPlantMsg = oEx.Message;
            }
          // A positive result selects the success text and 0 selects the failure text. These
          // assignments replace any message set in the catch block.
          if (Convert.ToInt32(strResults[0]) > 0)
            {
                DeletePartFromPlantMsg = " Part Removed From Plant Successfully." + "   ";

            }
            if (Convert.ToInt32(strResults[0]) == 0)
            {
                DeletePartFromPlantMsg = "  Failed to Remove Part From Plant ." + "   ";

            }
            return iRet;

        }

        /// <summary>
        /// Reports whether any BOM_DTL line uses this BOM as its child, meaning it is a
        /// sub-assembly of another BOM. bBOMUsed is reset to false first, so it is true only when
        /// the count is positive. The return is Error only when an exception occurs, and
        /// IsBOMUsedMsg is left untouched when the BOM is not used.
        /// </summary>
        public CEnum.ReturnCodes IsBOMUsed(int iBOMId, ref bool bBOMUsed, ref string IsBOMUsedMsg)
        {
            string[] sDtResult = new string[1];
            CEnum.ReturnCodes retVal = CEnum.ReturnCodes.Error;
            bBOMUsed = false;
            iCount = 0;
            string sTable=string.Empty;
            

            try
            {
                sFilterQuery = "CHILD_BOM_ID =" + iBOMId; 
                sTable = "BOM_DTL";
                // The count lands in the class field iCount, which was zeroed just above.
                retVal = CAccessGateway.GetCount(sTable, sFilterQuery, ref iCount, ref  sErr);
                if (retVal == CEnum.ReturnCodes.Error)
                {
                    throw new Exception(sErr);
                }
                
                
                

                if (iCount > 0)
                {
                    IsBOMUsedMsg = " BOM used as sub assembly.";
                    bBOMUsed = true;
                }
            }
            catch (Exception oEx)
            {
                IsBOMUsedMsg = oEx.Message;
                return CEnum.ReturnCodes.Error;
            }

            return CEnum.ReturnCodes.Success;
        }


        /// <summary>
        /// Sets IsMatConfigurPart when the part is the parent of BOMs in both the Standard and
        /// Generated categories.
        /// </summary>
        public CEnum.ReturnCodes IsMatConfigurPart(int iPart_id, ref bool IsMatConfigurPart)
        { 
            string[] sDtResult = new string[1];
            string[] sResult = new string[1];
            CEnum.ReturnCodes retVal = CEnum.ReturnCodes.Error;
            DataSet oDsTemp = new DataSet();

            int iRet = 0;
            iCount = 0;
            string sTable = string.Empty;
            IsMatConfigurPart = false;

            try
            {
                
                // DISTINCT over a category list of two values yields at most two rows. A part with
                // three Standard BOMs and no Generated ones yields one row.
                sResult[0] = "*,SELECT DISTINCT BOM_CATEGORY_ID FROM BOM_HDR WHERE BOM_CATEGORY_ID IN (" + (int)CEnum.BOMCategory.Standard +"," +(int)CEnum.BOMCategory.Generated + ") AND PARENT_PART_ID =" + iPart_id;
               
                retVal = CAccessGateway.GetData(sResult, ref oDsTemp, ref sErr); 
                // A non-Success result from GetData is not reported: the flag stays false and the
                // method still returns Success. Only an exception produces Error.
                if (retVal==CEnum.ReturnCodes.Success)
                {
                if (!(oDsTemp == null))
                {
                    if (oDsTemp.Tables.Count > 0)
                    {
                        // Two distinct rows can only mean one Standard and one Generated category
                        // are both present.
                        if (oDsTemp.Tables[0].Rows.Count == 2)
                            IsMatConfigurPart = true;
                      
                    }
                }
                }
            }
            catch (Exception)
            {
                return CEnum.ReturnCodes.Error;
            }
            return CEnum.ReturnCodes.Success;
        }
       

        /// <summary>
        /// Appends one reason row to oDtReason for each row in oDrsSelected, copying its
        /// identifying columns and stamping the same status and description on every row. The table
        /// is created on first use, so a caller can start with null and keep passing the same
        /// reference across calls to collect reasons.
        /// </summary>
        public void DefineErrors(ref DataTable oDtReason, DataRow[] oDrsSelected, string sStatus, string sErr)
        {
            // The columns are added without a type, so they are string columns, and the copied
            // values are converted to text on assignment.
            if (oDtReason == null)
            {
                oDtReason = new DataTable();
                oDtReason.Columns.Add("ITEM_ID");
                oDtReason.Columns.Add("BOM_ID");
                oDtReason.Columns.Add("CHILD_PART_ID");
                oDtReason.Columns.Add("PART_NO");
                oDtReason.Columns.Add("GENEALOGY_STRING");
                oDtReason.Columns.Add("ITEM_NO_DESC");
                oDtReason.Columns.Add("SUB_ITEM_NO");
                oDtReason.Columns.Add("STATUS");
                oDtReason.Columns.Add("DESCRIPTION");
                oDtReason.AcceptChanges();
            }

            DataRow oDr;
            // Each source row must contain ITEM_ID, CHILD_BOM_ID, CHILD_PART_ID, PART_NO,
            // GENEALOGY_STRING, ITEM_NO_DESC and SUB_ITEM_NO. A missing column throws, and nothing
            // here catches it.
            foreach (DataRow drSel in oDrsSelected)
            {
                oDr = oDtReason.NewRow();
                oDr["ITEM_ID"] = drSel["ITEM_ID"];
                // When CHILD_BOM_ID is DBNull, BOM_ID is left unset on the new row rather than
                // copied.
                if (drSel["CHILD_BOM_ID"] != System.DBNull.Value) oDr["BOM_ID"] = drSel["CHILD_BOM_ID"];
                oDr["CHILD_PART_ID"] = drSel["CHILD_PART_ID"];
                oDr["PART_NO"] = drSel["PART_NO"];
                oDr["GENEALOGY_STRING"] = drSel["GENEALOGY_STRING"];
                oDr["ITEM_NO_DESC"] = drSel["ITEM_NO_DESC"];
                oDr["SUB_ITEM_NO"] = drSel["SUB_ITEM_NO"];
                oDr["STATUS"] = sStatus;
                oDr["DESCRIPTION"] = sErr;
                oDtReason.Rows.Add(oDr);
                // Committing after each add leaves every reason row Unchanged, so the table
                // reports no pending changes to the caller.
                oDtReason.AcceptChanges();
            }


        }

        /// <summary>
        /// Validates the first row of oDsBOM.Tables[0] as a BOM header. Returns 0 with ValidateMsg
        /// for the first rule broken, and 1 with rIsValid true when all rules pass. Returns 2 when
        /// bGenerateMaterialFromStandard is set and a matching header already exists, with its id
        /// in iExistingBOMId. For Add and Edit, the field checks also look up ids and write
        /// PART_ID, REV_SERIES_ID and BOM_USAGE_ID back into the row. The later duplicate queries
        /// for Add read those written values.
        /// </summary>
        public int ValidateHdr(ref int iExistingBOMId, CEnum.Action eAction, CEnum.BOMCategory eBOMCategory, bool bGenerateMaterialFromStandard, ref DataSet oDsBOM, ref bool rIsValid, ref string ValidateMsg)
        {
            CEnum.ReturnCodes retVal = CEnum.ReturnCodes.Error;


            try
            {
                // iRet is a class field. Its value at the moment of an exception is what the catch
                // block returns.
                iRet = 0;
                string[] sDsResult = new string[1];  //Stores number of rows returned by procedure
                iExistingBOMId = 0;
                string sBOMId = string.Empty;
                int iBOMStatus = 0;

                string sFilter = string.Empty;

                // A null dataset, or one with no tables or no rows, skips every check and falls
                // through to the valid result of 1.
                if (oDsBOM != null)
                {
                    if (oDsBOM.Tables.Count > 0)
                    {
                        if (oDsBOM.Tables[0].Rows.Count > 0)
                        {
                            //Validations - BOM hdr
                            if (eAction == CEnum.Action.Add || eAction == CEnum.Action.Edit)
                            {
                                // Checks run in a fixed order (part, type, alternate, group,
                                // usage, revision series, quantity, date), so only the first
                                // failing rule is reported.
                                if (CAccessGateway.CompileSQL(oDsBOM.Tables[0].Rows[0]["PART_NO"].ToString()) == "")
                                {
                                ValidateMsg = "Part Number not specified.";
                                return 0;
                                }

                                // IS_VARIANT is parsed as an integer here and below. An empty or
                                // non-numeric value throws and is reported through the catch.
                                if ((Convert.ToInt32(oDsBOM.Tables[0].Rows[0]["IS_VARIANT"].ToString())) < 0)
                                {
                                ValidateMsg = "BOM Type not specified.";
                                return 0;
                                }
                                // This rule reads the category from the row's BOM_CATEGORY_ID. The
                                // part and duplicate checks further down use the eBOMCategory
                                // parameter instead.
                                if (Convert.ToInt32(oDsBOM.Tables[0].Rows[0]["BOM_CATEGORY_ID"].ToString()) == Convert.ToInt32(CEnum.BOMCategory.Generated))
                                {
                                if (Convert.ToInt32(oDsBOM.Tables[0].Rows[0]["BOM_ALT"].ToString()) == 0)
                                {

                                    if (Convert.ToInt32(oDsBOM.Tables[0].Rows[0]["IS_VARIANT"].ToString()) == 0)
                                    {
                                        ValidateMsg = "Please specify valid Alternate Number.";
                                    }
                                    else
                                    {
                                        ValidateMsg = "Please specify valid Variant Number.";
                                    }
                                    return 0;
                                }
                                }
                                if (Convert.ToInt32(oDsBOM.Tables[0].Rows[0]["IS_VARIANT"].ToString()) == 1)
                                {
                                // The empty-string test comes first so that Convert.ToInt32 is
                                // never reached with "". A group id of 0 or less is also rejected.
                                if (oDsBOM.Tables[0].Rows[0]["BOM_GROUP_ID"].ToString() == "" || Convert.ToInt32(oDsBOM.Tables[0].Rows[0]["BOM_GROUP_ID"].ToString()) < 1)
                                {
                                    ValidateMsg = "BOM Group not specified.";
                                    return 0;
                                }
                                }
                                if (CAccessGateway.CompileSQL(oDsBOM.Tables[0].Rows[0]["BOM_USAGE"].ToString()) == "")
                                {
                                ValidateMsg = "BOM Usage not specified. ";
                                return 0;
                                }
                                if (CAccessGateway.CompileSQL(oDsBOM.Tables[0].Rows[0]["REV_SERIES_DESCR"].ToString()) == "")
                                {
                                ValidateMsg = "Revision Series not specified.";
                                return 0;
                                }


                                if (CAccessGateway.CompileSQL(oDsBOM.Tables[0].Rows[0]["QTY"].ToString()) == "")
                                {
                                ValidateMsg = "Quantity not specified.";
                                return 0;
                                }
                                DataSet oDsPart;
                                if (oDsBOM.Tables[0].Rows[0]["VALID_FROM"].ToString() != "")
                                {
                                // Both dates are formatted to day precision and parsed back, so
                                // the time of day is dropped. A VALID_FROM later today passes, and
                                // only an earlier day fails.
                                string BOMDate = System.DateTime.Now.ToString("yyyy/MM/dd", CultureInfo.CreateSpecificCulture("en-US"));

                                string BOMDateSel = Convert.ToDateTime(oDsBOM.Tables[0].Rows[0]["VALID_FROM"].ToString()).ToString("yyyy/MM/dd", CultureInfo.CreateSpecificCulture("en-US"));
                                if (Convert.ToDateTime(BOMDateSel) < Convert.ToDateTime(BOMDate))
                                {
                                    ValidateMsg = "Valid From cannot be less than current date. ";
                                    return 0;
                                }
                                }
                                oDsPart = new DataSet();
                                sDsResult = new string[3];
                                // Three lookups go out in one call and come back as Tables[0]
                                // (part), Tables[1] (revision series) and Tables[2] (usage). The
                                // code below depends on that order.
                                sDsResult[0] = "*,select PART_ID,IS_ASSEMBLY,IS_CONFIGURABLE ,PART_STATUS from PART_MASTER where PART_NO =N'" + CAccessGateway.CompileSQL(oDsBOM.Tables[0].Rows[0]["PART_NO"].ToString()) + "'";
                                sDsResult[1] = "*,select REV_SERIES_ID from REV_SERIES_HDR_MST where DESCR =N'" + CAccessGateway.CompileSQL(oDsBOM.Tables[0].Rows[0]["REV_SERIES_DESCR"].ToString()) + "'";
                                sDsResult[2] = "*,select BOM_USAGE_ID from BOM_USAGE_MASTER where BOM_USAGE =N'" + CAccessGateway.CompileSQL(oDsBOM.Tables[0].Rows[0]["BOM_USAGE"].ToString()) + "'";
                                if (CAccessGateway.GetData(sDsResult, ref oDsPart, ref sErr) == CEnum.ReturnCodes.Error)
                                {
                                ValidateMsg = sErr;
                                return 0;
                                }
                                // An unknown part number gives no row. Only the first matching row
                                // is used when there are several.
                                if (oDsPart.Tables[0].Rows.Count == 0)
                                {
                                ValidateMsg = "Invalid  Parent Part No ";
                                return 0;
                                }
                                else
                                {
                                if (Convert.ToInt32((oDsPart.Tables[0].Rows[0]["PART_ID"].ToString())) > 0)
                                {
                                    // A Standard BOM needs a parent that is both an assembly and
                                    // configurable. Other categories only need an assembly. Either
                                    // way an obsolete part is refused.
                                    if (eBOMCategory == CEnum.BOMCategory.Standard)
                                    {
                                        if (!(Convert.ToInt32((oDsPart.Tables[0].Rows[0]["IS_ASSEMBLY"].ToString())) == 1 && Convert.ToInt32((oDsPart.Tables[0].Rows[0]["IS_CONFIGURABLE"].ToString())) == 1) || Convert.ToInt32((oDsPart.Tables[0].Rows[0]["PART_STATUS"].ToString())) == (int)Shared.Enumerators.Part_Status.Obsolete) 
                                            {
                                            ValidateMsg = "Invalid  Parent Part No ";
                                            return 0;
                                        }
                                    }
                                    else
                                    {
                                        if (!(Convert.ToInt32((oDsPart.Tables[0].Rows[0]["IS_ASSEMBLY"].ToString())) == 1) || Convert.ToInt32((oDsPart.Tables[0].Rows[0]["PART_STATUS"].ToString())) == (int)Shared.Enumerators.Part_Status.Obsolete)
                                        {
                                        ValidateMsg = "Invalid  Parent Part No ";
                                        return 0;
                                            }
                                    }

                                    // The resolved id replaces whatever PART_ID the caller
                                    // supplied, and the Add duplicate filter below is built from
                                    // it.
                                    oDsBOM.Tables[0].Rows[0]["PART_ID"] = oDsPart.Tables[0].Rows[0]["PART_ID"].ToString();
                                }
                                else
                                {
                                    ValidateMsg = "Invalid  Parent Part No ";
                                    return 0;
                                }
                                }

                                //rev series 
                                if (oDsPart.Tables[1].Rows.Count == 0)
                                {
                                ValidateMsg = "Invalid  Revision Series";
                                return 0;
                                }
                                // The description is swapped for its numeric id on the caller's
                                // row, which the ref dataset carries back out.
                                oDsBOM.Tables[0].Rows[0]["REV_SERIES_ID"] = Convert.ToInt32(oDsPart.Tables[1].Rows[0]["REV_SERIES_ID"].ToString());

                                //usage 
                                if (oDsPart.Tables[2].Rows.Count == 0)
                                {
                                ValidateMsg = "Invalid  BOM Usage";
                                return 0;
                                }
                                // The same write-back applies to usage; BOM_USAGE_ID is part of
                                // every duplicate filter below.
                                oDsBOM.Tables[0].Rows[0]["BOM_USAGE_ID"] = Convert.ToInt32(oDsPart.Tables[2].Rows[0]["BOM_USAGE_ID"].ToString());
                            }
                            // Actions other than Add and Edit pass straight through to the valid
                            // result.
                            switch (eAction)
                            {
                                case CEnum.Action.Add:
                                    {
                                        iCount = 0;
                                    if (eBOMCategory == CEnum.BOMCategory.Standard)
                                    {
                                        // For Standard BOMs the duplicate key is parent part,
                                        // usage, alternate (compared as text) and the current
                                        // plant from CAccessGateway.miPlantID.
                                        sFilterQuery = " PARENT_PART_ID=" + oDsBOM.Tables[0].Rows[0]["PART_ID"] + " and BOM_USAGE_ID= " + oDsBOM.Tables[0].Rows[0]["BOM_USAGE_ID"] 
                                            + " and BOM_ALT = N'" + CAccessGateway.CompileSQL(oDsBOM.Tables[0].Rows[0]["BOM_ALT"].ToString()) + "' and PLANT_ID = " + CAccessGateway.miPlantID;
                                        retVal = CAccessGateway.GetCount("BOM_HDR", sFilterQuery, ref iCount, ref sErr);
                                        if (retVal == CEnum.ReturnCodes.Error)
                                        {
                                            throw new Exception(sErr);
                                        }
                                        if (iCount != 0)
                                        {
                                            ValidateMsg = "BOM with same usage already exists. ";
                                            return 0;
                                        }
                                    }
                                    else
                                    {
                                        // A variant header is matched on its group as well. A
                                        // non-variant header is matched on part, usage, IS_VARIANT
                                        // and alternate only.
                                        if (Convert.ToInt32(oDsBOM.Tables[0].Rows[0]["IS_VARIANT"].ToString()) == 1)
                                        {
                                            sFilterQuery = " PARENT_PART_ID=" + oDsBOM.Tables[0].Rows[0]["PART_ID"] + " AND BOM_USAGE_ID= " + oDsBOM.Tables[0].Rows[0]["BOM_USAGE_ID"]
                                            + " AND IS_VARIANT =" + Convert.ToInt32(oDsBOM.Tables[0].Rows[0]["IS_VARIANT"].ToString())
                                            + " AND BOM_GROUP_ID=" + Convert.ToInt32(oDsBOM.Tables[0].Rows[0]["BOM_GROUP_ID"].ToString())
                                            + " AND BOM_ALT = " + Convert.ToInt32(oDsBOM.Tables[0].Rows[0]["BOM_ALT"].ToString())
                                            + " AND PLANT_ID = " + CAccessGateway.miPlantID;
                                        }
                                        else
                                        {
                                            sFilterQuery = " PARENT_PART_ID=" + oDsBOM.Tables[0].Rows[0]["PART_ID"] + " AND BOM_USAGE_ID= " + oDsBOM.Tables[0].Rows[0]["BOM_USAGE_ID"]
                                            + " AND IS_VARIANT =" + Convert.ToInt32(oDsBOM.Tables[0].Rows[0]["IS_VARIANT"].ToString())
                                            + " AND BOM_ALT = " + Convert.ToInt32(oDsBOM.Tables[0].Rows[0]["BOM_ALT"].ToString())
                                            + " AND PLANT_ID = " + CAccessGateway.miPlantID;
                                        
                                        }
                                        retVal = CAccessGateway.GetCount("BOM_HDR", sFilterQuery, ref iCount, ref sErr);
                                        if (retVal == CEnum.ReturnCodes.Error)
                                        {
                                            throw new Exception(sErr);
                                        }
                                        // A match sets a message that depends on IS_VARIANT.
                                        // Without bGenerateMaterialFromStandard it returns 0.
                                        if (iCount != 0)
                                        {
                                            if (Convert.ToInt32(oDsBOM.Tables[0].Rows[0]["IS_VARIANT"].ToString()) == 0)
                                            {
                                            ValidateMsg = "BOM with same alternate and usage already exists. ";
                                        }
                                        else
                                        {
                                            ValidateMsg = "BOM with same group and usage already exists. ";
                                            }
                                            if (bGenerateMaterialFromStandard)
                                            {

                                                // With bGenerateMaterialFromStandard, the existing
                                                // header's BOM_ID is fetched with the same filter. A
                                                // positive id is returned to the caller as result 2.
                                                retVal = CAccessGateway.GetFieldValue("BOM_ID", "BOM_HDR", sFilterQuery, ref sBOMId, ref sErr);
                                                if (retVal == CEnum.ReturnCodes.Error)
                                                {
                                                    throw new Exception(sErr);
                                                }
                                                // If no positive id comes back, execution continues
                                                // to the second check instead of returning.
                                                if (sBOMId != "" && Convert.ToInt32(sBOMId) > 0)
                                                {
                                                    iExistingBOMId = Convert.ToInt32(sBOMId);
                                                    return 2;
                                                }
                                            }
                                            else
                                            {
                                                return 0;
                                            }
                                        }


                                        


                                            // For a variant, the second filter drops
                                            // PARENT_PART_ID, so it catches the same alternate,
                                            // usage and group on any part at this plant. For a
                                            // non-variant, sFilterQuery still holds the earlier
                                            // filter, so this count repeats that query.
                                            if (Convert.ToInt32(oDsBOM.Tables[0].Rows[0]["IS_VARIANT"].ToString()) == 1)
                                            {

                                                sFilterQuery = " BOM_ALT =" + Convert.ToInt32(oDsBOM.Tables[0].Rows[0]["BOM_ALT"].ToString())
                                            + " AND BOM_USAGE_ID= " + oDsBOM.Tables[0].Rows[0]["BOM_USAGE_ID"]
                                            + " AND IS_VARIANT =" + Convert.ToInt32(oDsBOM.Tables[0].Rows[0]["IS_VARIANT"].ToString())
                                            + " AND BOM_GROUP_ID=" + Convert.ToInt32(oDsBOM.Tables[0].Rows[0]["BOM_GROUP_ID"].ToString())
                                                + " AND PLANT_ID = " + CAccessGateway.miPlantID;
                                            }

                                            retVal = CAccessGateway.GetCount("BOM_HDR", sFilterQuery, ref iCount, ref sErr);
                                            if (retVal == CEnum.ReturnCodes.Error)
                                            {
                                                throw new Exception(sErr);
                                            }
                                            if (iCount != 0)
                                            {
                                                ValidateMsg = "Variant number already exists with the selected BOM group and BOM usage . ";
                                                // Same handling as above: return 2 with the existing
                                                // id when generating from standard, otherwise 0.
                                                if (bGenerateMaterialFromStandard)
                                                {
                                                    retVal = CAccessGateway.GetFieldValue("BOM_ID", "BOM_HDR", sFilterQuery, ref sBOMId, ref sErr);
                                                    if (retVal == CEnum.ReturnCodes.Error)
                                                    {
                                                        throw new Exception(sErr);
                                                    }
                                                    if (sBOMId != "" && Convert.ToInt32(sBOMId) > 0)
                                                    {
                                                        iExistingBOMId = Convert.ToInt32(sBOMId);
                                                        return 2;
                                                    }
                                                }
                                                else
                                                {
                                                    return 0;
                                                }
                                            }
                                    }
                                    }
                                    break;
                                case CEnum.Action.Edit:
                                    {
                                        iCount = 0;
                                        Shared.Enumerators.BOM_Status eBOMStatus = new Shared.Enumerators.BOM_Status();

                                        // Editing is allowed only while the stored BOM status is
                                        // Work In Progress. A negative result from GetBOMStatus
                                        // becomes an exception.
                                        iRet = GetBOMStatus(Convert.ToInt32(oDsBOM.Tables[0].Rows[0]["BOM_ID"]), ref eBOMStatus, ref sErr);
                                        if (iRet < 0)
                                        {
                                            throw new Exception(sErr);
                                        }
                                        if (eBOMStatus != Shared.Enumerators.BOM_Status.WorkInProgress)
                                        {
                                            ValidateMsg = "Only BOM in Work In Progress can be Edited.   ";
                                            return 0;
                                        }
                                    }
                                    break; 
                            }
                        }
                    }
                }
                // Reached when no rule returned early. rIsValid is only ever set to true here; a
                // failed validation does not reset it to false.
                iRet = 1;
                rIsValid = true;
              
            }
            catch (Exception oEx)
            {
                // The value returned is whatever iRet held when the exception occurred, for
                // example a negative value from GetBOMStatus or 0 from the start.
                ValidateMsg = oEx.Message;
                return iRet;
            }
            return iRet;
        }
    }
}
