// The example: a caller that sets up its session, creates a part and reads it back.
using System;
using System.Data;
using WBizLogics;

class Program
{
    static int Main()
    {
        Shared.Tools oTools = new Shared.Tools
        {
            LoginName = "EXAMPLE", UserName = "Example user", ApplicationName = "WBizLogics example",
            ApplicationPath = AppDomain.CurrentDomain.BaseDirectory, LocalUserAppDataPath = System.IO.Path.GetTempPath(),
            ServerID = 1, miPlantID = 1
        };
        // Initialise runs first, so the gateway is set up for the Local location before the seed
        // statements and part calls below use it.
        CAccessGateway.Initialise(CEnum.AppLocation.Local, ref oTools);

        // The master data a new part refers to.
        string sErr = "";
        string[] asStatus = new string[1];
        // Each statement inserts only when its key row is missing, so running the example again
        // leaves the existing master rows alone. The three keys are the UOM_CODE, GENO_KEY and
        // PART_TYPE_ID that the new part row uses below.
        string[] asSeed =
        {
            "IF NOT EXISTS (SELECT 1 FROM UOM_MSTR WHERE UOM_CODE = N'EA') BEGIN INSERT INTO UOM_MSTR (UOM_CODE, UOM) VALUES (N'EA', N'Each') END",
            "IF NOT EXISTS (SELECT 1 FROM GENEALOGY WHERE GENO_KEY = 20) BEGIN INSERT INTO GENEALOGY (GENO_KEY, PARENT_GENO_KEY, OBJECT, GENEALOGY_STRING) VALUES (20, 0, 2, N'Parts') END",
            "IF NOT EXISTS (SELECT 1 FROM PART_TYPE_MASTER WHERE PART_TYPE_ID = 1) BEGIN INSERT INTO PART_TYPE_MASTER (PART_TYPE_ID, PART_TYPE_CODE, IS_ASSEMBLY) VALUES (1, N'STD', 0) END"
        };
        if (CAccessGateway.ExecuteSQL(asSeed, ref asStatus, ref sErr) != CEnum.ReturnCodes.Success)
            return Fail(sErr);

        CPartMaster oPart = new CPartMaster();
        DataSet oDsPart = null;
        // The filter PART_ID = -1 serves only to get the result table's columns, which NewRow
        // below needs in order to hold PART_NO, UOM_CODE and the rest.
        if (oPart.GetPartDetails(ref oTools, ref oDsPart, "PM.PART_ID = -1", ref sErr) != CEnum.ReturnCodes.Success)
            return Fail(sErr);
        DataRow oRow = oDsPart.Tables[0].NewRow();
        // The part number comes from the clock: 14:05:09 gives EX-140509, so runs in different
        // seconds make different numbers.
        oRow["PART_NO"] = "EX-" + DateTime.Now.ToString("HHmmss");
        oRow["PART_DESC"] = "Example bracket";
        oRow["UOM"] = "Each";
        oRow["UOM_CODE"] = "EA";
        oRow["PART_TYPE_CODE"] = "STD";
        oRow["PART_TYPE_ID"] = 1;
        oRow["GENO_KEY"] = 20;
        oRow["REV_SERIES_ID"] = 1;
        oRow["IS_APPROVAL_REQD"] = 1;
        oRow["INT_REV_NO"] = 0;
        oRow["INT_VER_NO"] = 0;
        oRow["IMAGE_ID"] = 0;
        oDsPart.Tables[0].Rows.Add(oRow);

        int iPartId = 0, iStatus = 0;
        string sMsg = "";
        // Create returns the new id and status through its ref arguments. On failure its text is
        // in sMsg, not sErr.
        if (oPart.Create(ref oDsPart, ref iPartId, ref iStatus, ref sMsg, oTools) != CEnum.ReturnCodes.Success)
            return Fail(sMsg);
        Console.WriteLine("Created part " + iPartId + " with status " + iStatus + ": " + sMsg);

        DataSet oDsRead = null;
        // Reads the part back by id through the other overload. Rows[0] assumes the part was
        // found.
        if (oPart.GetPartDetails(iPartId, ref oDsRead, ref sErr) != CEnum.ReturnCodes.Success)
            return Fail(sErr);
        DataRow oRead = oDsRead.Tables[0].Rows[0];
        Console.WriteLine("Read back: " + oRead["PART_NO"] + " \"" + oRead["PART_DESC"] + "\", UOM " + oRead["UOM"]
            + ", revision " + oRead["EXTERNAL_REV_NO"] + ", created by " + oRead["CREATED_BY"] + " on " + oRead["CREATED_ON"]);
        return 0;
    }

    /// <summary>
    /// The 1 returned here becomes Main's exit code; success returns 0.
    /// </summary>
    static int Fail(string sErr)
    {
        Console.WriteLine("Failed: " + sErr);
        return 1;
    }
}
