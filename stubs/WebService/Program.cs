// Stand-in for the product's web service, the other end of Nucleus_GateWay.cWebAPI, for the tests
// and the example: a small HTTP service on 127.0.0.1 that answers the checklist calls
// (checklist/*), the checkpoint master (Master/GetMasterData) and the sign-in (user/Login), doing
// the work on the same PostgreSQL database as the SQL Server stand-in (tables of db/40_checklist.sql).
//   WebServiceStandIn --urls http://127.0.0.1:PORT --pg "Host=...;Database=wbiz"
// Sign-in is plain: a login found in USER_MSTR gets a token. A call with an unknown token is
// answered with an empty Token (an expired session). Every answer has ProcessDetails, one per
// process (ProcessStatus 1 success, 0 failure; ErrorDetails[0].ErrorMsg), ObjectInfo (new ids) and,
// for reads, DataList (rows). A write runs in one transaction: if any part fails nothing is kept
// and the answer lists the failures only.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Npgsql;

sealed class Outcome
{
    public List<object> Details = new List<object>(), Failures = new List<object>(), Info = new List<object>();
    public List<Dictionary<string, object>> Rows;
    public string Token; // of a sign-in
}

static class Program
{
    const int Success = 1, Failure = 0;
    const int Create = 1, Modify = 2, Attach = 3; // OPERATION_ID
    const int ChecklistItem = 1, CheckpointItem = 2; // ITEM_TYPE
    const int CheckpointMaster = 1; // MasterId
    static readonly ConcurrentDictionary<string, string> Tokens = new ConcurrentDictionary<string, string>();
    static string ConnectString;

    const string ItemColumns = "SELECT I.CHECKLIST_ID, I.CHECKLIST_ITEM_ID, I.ITEM_TYPE, COALESCE(I.ITEM_DESCRIPTION, M.DESCR) AS ITEM_DESCRIPTION, " +
        "I.ITEM_REMARKS AS REFERENCE, I.PARENT_ITEM_ID, I.CHECK_POINT_ID, I.ITEM_LEVEL_CODE, I.SL_NO, H.CHECKLIST_HEADER, H.CHECKLIST_FOOTER, H.RECURRING_TYPE " +
        "FROM CHKL_ITEMS I JOIN CHKL_MST_HDR H ON H.CHKL_ID = I.CHECKLIST_ID LEFT JOIN CHKL_ITEMS_MASTER M ON M.CHK_PNT_ID = I.CHECK_POINT_ID";
    const string InstanceColumns = "SELECT CHKL_TRN_ID, CHKL_ID AS CHECKLIST_ID, DESCR, STATUS, PERCENTAGE_COMPL, OBJ_TYPE, OBJ_ID, GENO_KEY, " +
        "TRIGGER_OBJECT_TYPE, TRIGGER_OBJECT_ID, LAST_EDITED_BY, LAST_EDITED_ON FROM CHKL_TRN_HDR WHERE OBJ_ID = @p0 AND OBJ_TYPE = @p1";

    static void Main(string[] args)
    {
        WebApplicationBuilder builder = WebApplication.CreateSlimBuilder(args);
        ConnectString = builder.Configuration["pg"];
        WebApplication app = builder.Build();
        var calls = new Dictionary<string, Func<NpgsqlConnection, JsonNode, Outcome>>(StringComparer.OrdinalIgnoreCase)
        {
            ["checklist/GetChecklists"] = (db, req) => Read(db, req, ItemColumns, "CHECKLIST_ID, CHECKLIST_ITEM_ID"),
            ["checklist/GetCheckListDetails"] = GetDetails,
            ["checklist/GetChecklistUserGroups"] = (db, req) => Read(db, req, "SELECT L.CHECKLIST_ITEM_ID, L.GROUP_CODE, G.GROUP_DESC FROM CHKL_ITEM_USER_GROUPS L " +
                "JOIN USER_GROUP_MSTR G ON G.GROUP_CODE = L.GROUP_CODE WHERE L.CHECKLIST_ITEM_ID = @p0", "GROUP_CODE", Int(Prop(req, "CHECKLIST_ITEM_ID"))),
            ["checklist/GetAssignedCheckLists"] = (db, req) => Read(db, req, InstanceColumns + " AND TRIGGER_OBJECT_TYPE IS NULL", "CHKL_TRN_ID", Int(Prop(req, "OBJECT_ID")), Int(Prop(req, "OBJECT_TYPE"))),
            ["checklist/GetTriggeredCheckLists"] = (db, req) => Read(db, req, InstanceColumns + " AND TRIGGER_OBJECT_TYPE IS NOT NULL AND STATUS <> 2", "CHKL_TRN_ID", Int(Prop(req, "OBJECT_ID")), Int(Prop(req, "OBJECT_TYPE"))),
            ["checklist/GetCheckListHistory"] = (db, req) => Read(db, req, InstanceColumns + " AND STATUS = 2", "CHKL_TRN_ID", Int(Prop(req, "OBJECT_ID")), Int(Prop(req, "OBJECT_TYPE"))),
            ["checklist/CreateChecklist"] = (db, req) => Write(db, tx => CreateChecklists(db, tx, req, false)),
            ["checklist/BulkImportChecklist"] = (db, req) => Write(db, tx => CreateChecklists(db, tx, req, true)),
            ["checklist/UpdateChecklist"] = (db, req) => Write(db, tx => UpdateChecklists(db, tx, req)),
            ["checklist/RemoveChecklist"] = (db, req) => Write(db, tx => RemoveChecklists(db, tx, req)),
            ["checklist/ManageChecklistUserGroupLink"] = (db, req) => Write(db, tx => ManageUserGroupLinks(db, tx, req)),
            ["Master/GetMasterData"] = (db, req) => Int(req["MasterId"]) == CheckpointMaster
                ? Read(db, req, "SELECT CHK_PNT_ID AS CHECK_POINT_ID, DESCR FROM CHKL_ITEMS_MASTER", "CHECK_POINT_ID")
                : Failed("Unknown master " + Int(req["MasterId"]))
        };

        app.MapPost("/{area}/{call}", async (string area, string call, HttpContext context) =>
        {
            JsonNode req = await JsonNode.ParseAsync(context.Request.Body);
            string token = (string)req["Token"] ?? "";
            Func<NpgsqlConnection, JsonNode, Outcome> handler;
            bool signIn = string.Equals(area + "/" + call, "user/Login", StringComparison.OrdinalIgnoreCase);
            if (signIn)
                handler = Login;
            else if (!calls.TryGetValue(area + "/" + call, out handler))
                return Results.NotFound();
            else if (!Tokens.ContainsKey(token))
                return Answer("", Failed("The session has expired."));
            Outcome outcome;
            try
            {
                using (var db = new NpgsqlConnection(ConnectString))
                {
                    db.Open();
                    outcome = handler(db, req);
                }
            }
            catch (Exception e)
            {
                outcome = Failed(e.Message);
            }
            if (signIn) token = outcome.Token ?? "";
            return Answer(token, outcome);
        });
        app.Lifetime.ApplicationStarted.Register(() => Console.WriteLine("listening"));
        app.Run();
    }

    static IResult Answer(string token, Outcome outcome)
    {
        var answer = new Dictionary<string, object> { ["Token"] = token, ["ProcessDetails"] = outcome.Details, ["ObjectInfo"] = outcome.Info, ["DataList"] = outcome.Rows };
        return Results.Json(answer, new JsonSerializerOptions());
    }

    static object Detail(int status, int objectId, string error = "")
    {
        return new Dictionary<string, object> { ["ProcessStatus"] = status, ["ObjectId"] = objectId, ["ErrorDetails"] = new[] { new Dictionary<string, object> { ["ErrorMsg"] = error } } };
    }

    static Outcome Failed(string error)
    {
        var outcome = new Outcome();
        outcome.Details.Add(Detail(Failure, 0, error));
        return outcome;
    }

    static Outcome Login(NpgsqlConnection db, JsonNode req)
    {
        string login = Prop(req, "LOGIN_NAME")?.ToString();
        if (Query(db, null, "SELECT 1 FROM USER_MSTR WHERE LOGIN_NAME = @p0", login).Count == 0) return Failed("Unknown login " + login);
        string token = Guid.NewGuid().ToString("N");
        Tokens[token] = login;
        Outcome outcome = new Outcome();
        outcome.Details.Add(Detail(Success, 0));
        outcome.Token = token;
        return outcome;
    }

    // ---- reading

    static JsonNode Prop(JsonNode req, string name)
    {
        return (req["objectProperties"] as JsonArray ?? new JsonArray()).FirstOrDefault(p => (string)p["PROPERTY"] == name)?["PROPERTY_VALUE"];
    }

    static int Int(JsonNode value)
    {
        return value == null ? 0 : int.Parse(value.ToString());
    }

    static string Text(JsonNode value)
    {
        return value?.ToString();
    }

    static IEnumerable<JsonNode> List(JsonNode value)
    {
        return value as JsonArray ?? new JsonArray();
    }

    /// <summary>The rows of the query, narrowed by the request's filterCriteria (property = value, joined by CONDITION_START1).</summary>
    static Outcome Read(NpgsqlConnection db, JsonNode req, string sql, string orderBy, params object[] values)
    {
        var all = values.ToList();
        string where = "";
        foreach (JsonNode filter in List(req["filterCriteria"]).OrderBy(f => Int(f["SL_NO"])))
        {
            string property = (string)filter["PROPERTY"], join = where == "" ? "WHERE" : ((string)filter["CONDITION_START1"] ?? "AND").Trim().ToUpperInvariant();
            if (!Regex.IsMatch(property ?? "", "^[A-Za-z_][A-Za-z0-9_]*$") || Int(filter["OPERATOR"]) != 1 || (join != "WHERE" && join != "AND" && join != "OR"))
                throw new ArgumentException("Unsupported filter on " + property);
            string value = Text(filter["PROPERTY_VALUE"]);
            all.Add(Int(filter["DATA_TYPE"]) == 1 ? decimal.Parse(value) : value);
            where += " " + join + " " + property + " = @p" + (all.Count - 1);
        }
        Outcome outcome = new Outcome();
        outcome.Rows = Query(db, null, "SELECT * FROM (" + sql + ") Q" + where + " ORDER BY " + orderBy, all.ToArray());
        outcome.Details.Add(Detail(Success, 0));
        return outcome;
    }

    /// <summary>CHECKLIST_PROPERTIES 1: all checkpoints of the checklist; 2: the item itself; 3: the checkpoints under the item.</summary>
    static Outcome GetDetails(NpgsqlConnection db, JsonNode req)
    {
        int scope = Int(Prop(req, "CHECKLIST_PROPERTIES"));
        string where = scope == 1 ? "I.CHECKLIST_ID = @p0 AND I.ITEM_TYPE = 2" : scope == 2 ? "I.CHECKLIST_ID = @p0 AND I.CHECKLIST_ITEM_ID = @p1"
            : "I.CHECKLIST_ID = @p0 AND I.PARENT_ITEM_ID = @p1 AND I.ITEM_TYPE = 2";
        return Read(db, req, ItemColumns + " WHERE " + where, "CHECKLIST_ITEM_ID", Int(Prop(req, "CHECKLIST_ID")), Int(Prop(req, "CHECKLIST_ITEM_ID")));
    }

    // ---- writing

    static Outcome Write(NpgsqlConnection db, Func<NpgsqlTransaction, Outcome> work)
    {
        using (NpgsqlTransaction tx = db.BeginTransaction())
        {
            Outcome outcome = work(tx);
            if (outcome.Failures.Count > 0)
            {
                tx.Rollback();
                outcome.Details = outcome.Failures;
                outcome.Info.Clear();
            }
            else tx.Commit();
            return outcome;
        }
    }

    /// <summary>Why the item can't be stored, or null.</summary>
    static string CheckItem(NpgsqlConnection db, NpgsqlTransaction tx, JsonNode item)
    {
        if (Int(item["ITEM_TYPE"]) == CheckpointItem && Query(db, tx, "SELECT 1 FROM CHKL_ITEMS_MASTER WHERE CHK_PNT_ID = @p0", Int(item["CHECK_POINT_ID"])).Count == 0)
            return "Checkpoint " + Int(item["CHECK_POINT_ID"]) + " is not in the checkpoint master.";
        return null;
    }

    static int AddItem(NpgsqlConnection db, NpgsqlTransaction tx, int checklistId, JsonNode item, int parentId)
    {
        return Convert.ToInt32(Query(db, tx, "INSERT INTO CHKL_ITEMS (CHECKLIST_ID, ITEM_TYPE, ITEM_DESCRIPTION, ITEM_REMARKS, PARENT_ITEM_ID, CHECK_POINT_ID, ITEM_LEVEL_CODE, SL_NO) " +
            "VALUES (@p0, @p1, @p2, @p3, NULLIF(@p4, 0), NULLIF(@p5, 0), @p6, NULLIF(@p7, 0)) RETURNING CHECKLIST_ITEM_ID",
            checklistId, Int(item["ITEM_TYPE"]), Text(item["ITEM_DESCRIPTION"]), Text(item["ITEM_REMARKS"]), parentId, Int(item["CHECK_POINT_ID"]),
            Text(item["ITEM_LEVEL_CODE"]), Int(item["SL_NO"]))[0]["CHECKLIST_ITEM_ID"]);
    }

    /// <summary>The header's DESCR follows the description of the checklist's own item.</summary>
    static void SyncDescription(NpgsqlConnection db, NpgsqlTransaction tx, int checklistId)
    {
        Query(db, tx, "UPDATE CHKL_MST_HDR SET DESCR = COALESCE((SELECT ITEM_DESCRIPTION FROM CHKL_ITEMS WHERE CHECKLIST_ID = @p0 AND ITEM_TYPE = 1 LIMIT 1), DESCR) WHERE CHKL_ID = @p0", checklistId);
    }

    /// <summary>New checklists with their items (ObjectInfo: the new CHECKLIST_IDs). In a bulk import a
    /// failing row is reported by its SL_NO, and PARENT_ITEM_ID names the parent row's SL_NO (none or
    /// its own: under the checklist's item).</summary>
    static Outcome CreateChecklists(NpgsqlConnection db, NpgsqlTransaction tx, JsonNode req, bool bulk)
    {
        Outcome outcome = new Outcome();
        foreach (JsonNode checklist in List(req["checklist"]))
        {
            JsonNode header = checklist["checklistHeader"];
            int id = Convert.ToInt32(Query(db, tx, "INSERT INTO CHKL_MST_HDR (CHECKLIST_HEADER, CHECKLIST_FOOTER, RECURRING_TYPE) VALUES (@p0, @p1, @p2) RETURNING CHKL_ID",
                Text(header["CHECKLIST_HEADER"]), Text(header["CHECKLIST_FOOTER"]), Int(header["RECURRING_TYPE"]))[0]["CHKL_ID"]);
            var itemsBySlNo = new Dictionary<int, int>();
            int checklistItemId = 0;
            foreach (JsonNode item in List(checklist["checklistItemDetails"]))
            {
                int slNo = Int(item["SL_NO"]), givenParent = Int(item["PARENT_ITEM_ID"]), parent = checklistItemId;
                string error = CheckItem(db, tx, item);
                if (bulk && givenParent != 0 && givenParent != slNo && !itemsBySlNo.TryGetValue(givenParent, out parent))
                    error = error ?? "Parent row " + givenParent + " is not in the checklist.";
                else if (!bulk && givenParent != 0)
                    parent = givenParent;
                if (error != null)
                {
                    outcome.Failures.Add(Detail(Failure, bulk ? slNo : Int(checklist["PROCESS_ID"]), error));
                    continue;
                }
                int itemId = AddItem(db, tx, id, item, Int(item["ITEM_TYPE"]) == ChecklistItem ? 0 : parent);
                if (Int(item["ITEM_TYPE"]) == ChecklistItem) checklistItemId = itemId;
                itemsBySlNo[slNo] = itemId;
            }
            SyncDescription(db, tx, id);
            outcome.Details.Add(Detail(Success, id));
            outcome.Info.Add(new Dictionary<string, object> { ["ObjectId"] = id });
        }
        return outcome;
    }

    /// <summary>Header fields when given; items: Create (ObjectInfo: the new CHECKLIST_ITEM_ID), Modify,
    /// Attach (removes the item with the items under it).</summary>
    static Outcome UpdateChecklists(NpgsqlConnection db, NpgsqlTransaction tx, JsonNode req)
    {
        Outcome outcome = new Outcome();
        foreach (JsonNode checklist in List(req["checklist"]))
        {
            JsonNode header = checklist["checklistHeader"];
            int id = Int(header["CHECKLIST_ID"]);
            if (Query(db, tx, "SELECT 1 FROM CHKL_MST_HDR WHERE CHKL_ID = @p0", id).Count == 0)
            {
                outcome.Failures.Add(Detail(Failure, id, "Checklist " + id + " does not exist."));
                continue;
            }
            if (header["CHECKLIST_HEADER"] != null)
                Query(db, tx, "UPDATE CHKL_MST_HDR SET CHECKLIST_HEADER = @p1, CHECKLIST_FOOTER = @p2, RECURRING_TYPE = @p3 WHERE CHKL_ID = @p0",
                    id, Text(header["CHECKLIST_HEADER"]), Text(header["CHECKLIST_FOOTER"]), Int(header["RECURRING_TYPE"]));
            foreach (JsonNode item in List(checklist["checklistItemDetails"]))
            {
                int itemId = Int(item["CHECKLIST_ITEM_ID"]), operation = Int(item["OPERATION_ID"]);
                string error = null;
                if (operation == Create)
                {
                    error = CheckItem(db, tx, item);
                    if (error == null)
                        outcome.Info.Add(new Dictionary<string, object> { ["ObjectId"] = AddItem(db, tx, id, item, Int(item["PARENT_ITEM_ID"])) });
                }
                else if (operation == Modify && Query(db, tx, "UPDATE CHKL_ITEMS SET ITEM_DESCRIPTION = COALESCE(@p2, ITEM_DESCRIPTION), ITEM_REMARKS = COALESCE(@p3, ITEM_REMARKS), " +
                        "PARENT_ITEM_ID = COALESCE(NULLIF(@p4, 0), PARENT_ITEM_ID) WHERE CHECKLIST_ID = @p0 AND CHECKLIST_ITEM_ID = @p1 RETURNING 1",
                        id, itemId, Text(item["ITEM_DESCRIPTION"]), Text(item["ITEM_REMARKS"]), Int(item["PARENT_ITEM_ID"])).Count == 0)
                    error = "Item " + itemId + " is not in checklist " + id + ".";
                else if (operation == Attach && Query(db, tx, "WITH RECURSIVE T AS (SELECT CHECKLIST_ITEM_ID FROM CHKL_ITEMS WHERE CHECKLIST_ID = @p0 AND CHECKLIST_ITEM_ID = @p1 " +
                        "UNION SELECT C.CHECKLIST_ITEM_ID FROM CHKL_ITEMS C JOIN T ON C.PARENT_ITEM_ID = T.CHECKLIST_ITEM_ID), " +
                        "G AS (DELETE FROM CHKL_ITEM_USER_GROUPS WHERE CHECKLIST_ITEM_ID IN (SELECT CHECKLIST_ITEM_ID FROM T)) " +
                        "DELETE FROM CHKL_ITEMS WHERE CHECKLIST_ITEM_ID IN (SELECT CHECKLIST_ITEM_ID FROM T) RETURNING 1", id, itemId).Count == 0)
                    error = "Item " + itemId + " is not in checklist " + id + ".";
                if (error != null) outcome.Failures.Add(Detail(Failure, itemId, error));
            }
            SyncDescription(db, tx, id);
            outcome.Details.Add(Detail(Success, id));
        }
        return outcome;
    }

    /// <summary>Removes whole checklists not in use by an object; a failure names the checklist's own item.</summary>
    static Outcome RemoveChecklists(NpgsqlConnection db, NpgsqlTransaction tx, JsonNode req)
    {
        Outcome outcome = new Outcome();
        foreach (JsonNode checklist in List(req["checklist"]))
        {
            int id = Int(checklist["checklistHeader"]["CHECKLIST_ID"]);
            var item = Query(db, tx, "SELECT CHECKLIST_ITEM_ID FROM CHKL_ITEMS WHERE CHECKLIST_ID = @p0 AND ITEM_TYPE = 1", id);
            int itemId = item.Count > 0 ? Convert.ToInt32(item[0]["CHECKLIST_ITEM_ID"]) : 0;
            if (Query(db, tx, "SELECT 1 FROM CHKL_MST_HDR WHERE CHKL_ID = @p0", id).Count == 0)
                outcome.Failures.Add(Detail(Failure, itemId, "Checklist " + id + " does not exist."));
            else if (Query(db, tx, "SELECT 1 FROM CHKL_TRN_HDR WHERE CHKL_ID = @p0", id).Count > 0)
                outcome.Failures.Add(Detail(Failure, itemId, "Checklist " + id + " is in use."));
            else
            {
                Query(db, tx, "DELETE FROM CHKL_ITEM_USER_GROUPS WHERE CHECKLIST_ITEM_ID IN (SELECT CHECKLIST_ITEM_ID FROM CHKL_ITEMS WHERE CHECKLIST_ID = @p0); " +
                    "DELETE FROM CHKL_ITEMS WHERE CHECKLIST_ID = @p0; DELETE FROM CHKL_MST_DTL WHERE CHKL_ID = @p0; DELETE FROM CHKL_LINKS WHERE CHKL_ID = @p0; " +
                    "DELETE FROM CHKL_MST_HDR WHERE CHKL_ID = @p0", id);
                outcome.Details.Add(Detail(Success, itemId));
            }
        }
        return outcome;
    }

    /// <summary>Links (Create) or unlinks (Attach) user groups and checklist items.</summary>
    static Outcome ManageUserGroupLinks(NpgsqlConnection db, NpgsqlTransaction tx, JsonNode req)
    {
        Outcome outcome = new Outcome();
        foreach (JsonNode process in List(req["checklistUserGroups"]))
        {
            foreach (JsonNode link in List(process["checklistUserGroups"]))
            {
                int itemId = Int(link["CHECKLIST_ITEM_ID"]), group = Int(link["GROUP_CODE"]), operation = Int(link["OPERATION_ID"]);
                if (operation == Create && Query(db, tx, "SELECT 1 FROM USER_GROUP_MSTR WHERE GROUP_CODE = @p0", group).Count == 0)
                    outcome.Failures.Add(Detail(Failure, group, "User group " + group + " does not exist."));
                else if (operation == Create && Query(db, tx, "SELECT 1 FROM CHKL_ITEMS WHERE CHECKLIST_ITEM_ID = @p0", itemId).Count == 0)
                    outcome.Failures.Add(Detail(Failure, itemId, "Checklist item " + itemId + " does not exist."));
                else if (operation == Create)
                    Query(db, tx, "INSERT INTO CHKL_ITEM_USER_GROUPS (CHECKLIST_ITEM_ID, GROUP_CODE) SELECT @p0, @p1 " +
                        "WHERE NOT EXISTS (SELECT 1 FROM CHKL_ITEM_USER_GROUPS WHERE CHECKLIST_ITEM_ID = @p0 AND GROUP_CODE = @p1)", itemId, group);
                else if (operation == Attach)
                    Query(db, tx, "DELETE FROM CHKL_ITEM_USER_GROUPS WHERE CHECKLIST_ITEM_ID = @p0 AND GROUP_CODE = @p1", itemId, group);
            }
            outcome.Details.Add(Detail(Success, Int(process["PROCESS_ID"])));
        }
        return outcome;
    }

    static List<Dictionary<string, object>> Query(NpgsqlConnection db, NpgsqlTransaction tx, string sql, params object[] values)
    {
        using (var command = new NpgsqlCommand(sql, db, tx))
        {
            for (int i = 0; i < values.Length; i++)
                command.Parameters.AddWithValue("p" + i, values[i] ?? DBNull.Value);
            var rows = new List<Dictionary<string, object>>();
            using (NpgsqlDataReader reader = command.ExecuteReader())
            {
                do
                {
                    while (reader.Read())
                    {
                        var row = new Dictionary<string, object>();
                        for (int c = 0; c < reader.FieldCount; c++)
                            row[reader.GetName(c).ToUpperInvariant()] = reader.IsDBNull(c) ? null : reader.GetValue(c);
                        rows.Add(row);
                    }
                } while (reader.NextResult());
            }
            return rows;
        }
    }
}
