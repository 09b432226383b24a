/*
 * Business-layer operations for checklists, their items, user-group links, genealogy links and
 * per-object checklist transactions. Most methods build a request that carries the session token
 * from the caller's Shared.Tools and post it through cWebAPI to a checklist/ route. If the reply's
 * token is empty they retry once after Relogin, then either convert the reply's DataList into the
 * caller's DataSet or read the first ProcessDetails status. The other methods send SQL text
 * through CAccessGateway, GetData for reads and ExecuteSQL for statement batches, and pass data
 * through shared table names: GetLinks feeds SaveLinks, GetCheckpointsForTRN feeds
 * UpdateChecklistCheckpoints, and GetCheckPointsTRN feeds UpdateCheckPointsTRN and
 * UpdateChecklistStatus. Each method catches its own exceptions, returns a CEnum.ReturnCodes value
 * and reports failure text through a ref string, and the class keeps no state between calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Nucleus_GateWay;
using CEnum = WBizLogics.CEnum;
using System.Linq;
using System.Globalization;

namespace WBizLogics
{
  public class CChecklist
  {

    /// <summary>
    /// To Get the checklist list 
    /// </summary>
    /// <param name="roDsChecklist"></param>
    /// <returns></returns>
    public CEnum.ReturnCodes GetList(ref DataSet roDsChecklist, ref Shared.Tools oTools, ref string rsErr, bool bChklistOnly = false)
    {
      // The result starts as Error and becomes Success only in the success branch. A null
      // response, a non-success first status or an exception each return Error, and the reason is
      // in rsErr when one was available.
      CEnum.ReturnCodes lReturnCode = CEnum.ReturnCodes.Error;
      string[] lsSQL = new string[1];
      // cWebAPI receives the caller's Tools by reference; the same Tools is asked for a fresh
      // token through Relogin further down.
      Nucleus_GateWay.cWebAPI oWebAPI = new Nucleus_GateWay.cWebAPI(ref oTools);
      try
      {
        Nucleus_GateWay.Utilities.DataRequest oRequest = new Nucleus_GateWay.Utilities.DataRequest();
        Nucleus_GateWay.Utilities.DataResponse oResponse = new Nucleus_GateWay.Utilities.DataResponse();

        // The current session token goes into the request before the first post; it is copied
        // again after a successful Relogin, because the same request object is reused for the
        // retry.
        oRequest.Token = oTools.sToken;
        // With bChklistOnly set, one filter is sent: ITEM_TYPE equal to the value "1", with
        // DATA_TYPE Number. Without the flag no filterCriteria list is created and the request
        // carries no filter at all.
        if (bChklistOnly)
        {
          oRequest.filterCriteria = new List<Nucleus_GateWay.Utilities.FilterCriteria>();
          Nucleus_GateWay.Utilities.FilterCriteria oFilterCriteria = null;
          oFilterCriteria = new Nucleus_GateWay.Utilities.FilterCriteria();
          oFilterCriteria.PROPERTY = "ITEM_TYPE";
          oFilterCriteria.OPERATOR = (int)Nucleus_GateWay.Utilities.Enumerations.COMPARISION_OPERATOR.Equal;
          oFilterCriteria.DATA_TYPE = (int)Nucleus_GateWay.Utilities.Enumerations.DATA_TYPE.Number;
          // SL_NO numbers the filter within the list; GetActiveCheckList shows the pattern for a
          // second filter, which takes SL_NO 2 and is joined with CONDITION_START1 "AND".
          oFilterCriteria.SL_NO = 1;
          oFilterCriteria.PROPERTY_VALUE = "1";
          oRequest.filterCriteria.Add(oFilterCriteria);
        }
        // checklist/GetChecklists receives the generic DataRequest, and the reply is read as a
        // DataResponse whose DataList becomes the caller's DataSet on success.
        oResponse = oWebAPI.Post<Nucleus_GateWay.Utilities.DataRequest, Nucleus_GateWay.Utilities.DataResponse>("checklist/GetChecklists", oRequest);

        // A reply whose Token is empty is taken as an expired session. Relogin is tried once, and
        // only when it returns 1 is the new token copied in and the identical request posted
        // again; otherwise the first reply is judged as it stands. The same retry block recurs in
        // every method here that posts to a checklist/ route.
        if (oResponse != null && oResponse.Token.ToString().Length == 0)
        {
          var session = string.Empty;
          if (oTools.Relogin(ref session) == 1)
          {
            oRequest.Token = oTools.sToken;
            oResponse = oWebAPI.Post<Nucleus_GateWay.Utilities.DataRequest, Nucleus_GateWay.Utilities.DataResponse>("checklist/GetChecklists", oRequest);
          }
        }

        // Success is decided from the first ProcessDetails entry alone; later entries are not
        // consulted on this path.
        if (oResponse != null && oResponse.ProcessDetails[0].ProcessStatus == (int)Nucleus_GateWay.Utilities.Enumerations.RESPONSE_RESULT.SUCCESS)
        {
          // ConvertDataListToDataSet replaces the caller's DataSet with a new one built from the
          // DataList; its first table holds the checklist rows keyed below.
          roDsChecklist = oWebAPI.ConvertDataListToDataSet(oResponse.DataList);
          lReturnCode = CEnum.ReturnCodes.Success;
          // CHECKLIST_ITEM_ID becomes the primary key so callers can use Rows.Find on an item id.
          // AcceptChanges then marks every row Unchanged, so a later GetChanges on this table
          // reports only edits made after loading.
          roDsChecklist.Tables[0].PrimaryKey = new DataColumn[1] { roDsChecklist.Tables[0].Columns["CHECKLIST_ITEM_ID"] };
          roDsChecklist.Tables[0].AcceptChanges();
        }
        else if (oResponse != null && oResponse.ProcessDetails != null && oResponse.ProcessDetails.Count > 0)
        {
          var entityItems = oResponse.ProcessDetails.Where(x => !(x.ProcessStatus == (int)Nucleus_GateWay.Utilities.Enumerations.RESPONSE_RESULT.SUCCESS)).ToList();
          if (oResponse.ProcessDetails[0].ErrorDetails != null && oResponse.ProcessDetails[0].ErrorDetails.Count > 0 && !string.IsNullOrWhiteSpace(oResponse.ProcessDetails[0].ErrorDetails[0].ErrorMsg))
            rsErr = oResponse.ProcessDetails[0].ErrorDetails[0].ErrorMsg;
        }
      }
      catch (Exception oException)
      {
        // Any exception, whether from the post, the conversion or the key assignment, ends up as
        // its message in rsErr.
        rsErr = oException.Message;
      }
      finally
      {
        lsSQL = null;
      }
      return lReturnCode;
    }
    /// <summary>
    /// To Get the checklist Details
    /// </summary>
    /// <param name="roDsChecklist"></param>
    /// <returns></returns>
    public CEnum.ReturnCodes GetListDetails(Int32 iCheckListId, Int32 iCheckListItemId,Int32 iItemType, ref DataSet roDsChecklist,ref Shared.Tools oTools,ref string rsErr)
    {
      // Result and error handling follow the same rules as GetList; unlike GetList, no primary key
      // is set on the returned table.
      CEnum.ReturnCodes lReturnCode = CEnum.ReturnCodes.Error;
      string[] lsSQL = new string[1];
      Nucleus_GateWay.cWebAPI oWebAPI = new Nucleus_GateWay.cWebAPI(ref oTools);
      try
      {
        Nucleus_GateWay.Utilities.DataRequest oRequest = new Nucleus_GateWay.Utilities.DataRequest();
        Nucleus_GateWay.Utilities.DataResponse oResponse = new Nucleus_GateWay.Utilities.DataResponse();

        oRequest.Token = oTools.sToken;
        oRequest.objectProperties = new List<Nucleus_GateWay.Utilities.ObjectProperty>();
        // The first ObjectProperty is created here and filled in whichever branch runs. Each later
        // property gets a new instance because the list stores references; reusing one object
        // would leave every entry showing the last values written.
        Nucleus_GateWay.Utilities.ObjectProperty oObjectProperty = new Nucleus_GateWay.Utilities.ObjectProperty();
        
        // iItemType picks how much is requested. Value 1 sends CHECKLIST_ID with
        // INCLUDE_ALL_CHECKPOINTS, 0 or 2 add CHECKLIST_ITEM_ID with INCLUDE_SPECIFIC_CHECKPOINT,
        // and any other value sends both ids with INCLUDE_CHILD_CHECKPOINTS. For example,
        // iItemType 2 with checklist 5 and item 17 yields CHECKLIST_ID 5, CHECKLIST_ITEM_ID 17 and
        // CHECKLIST_PROPERTIES INCLUDE_SPECIFIC_CHECKPOINT.
        if (iItemType == 1)
        {
          // With item type 1 the item id is not sent, so any iCheckListItemId passed in has no
          // effect on the request.
          oObjectProperty.PROPERTY = "CHECKLIST_ID";
          oObjectProperty.PROPERTY_VALUE = iCheckListId;
          oRequest.objectProperties.Add(oObjectProperty);

          oObjectProperty = new Nucleus_GateWay.Utilities.ObjectProperty();
          oObjectProperty.PROPERTY = "CHECKLIST_PROPERTIES";
          oObjectProperty.PROPERTY_VALUE = (int)Nucleus_GateWay.Utilities.Enumerations.CHECKLIST_DETAILS.INCLUDE_ALL_CHECKPOINTS;
          oRequest.objectProperties.Add(oObjectProperty);

        }
        else if (iItemType == 0|| iItemType == 2)
        {
          oObjectProperty.PROPERTY = "CHECKLIST_ID";
          oObjectProperty.PROPERTY_VALUE = iCheckListId;
          oRequest.objectProperties.Add(oObjectProperty);

          oObjectProperty = new Nucleus_GateWay.Utilities.ObjectProperty();
          oObjectProperty.PROPERTY = "CHECKLIST_ITEM_ID";
          oObjectProperty.PROPERTY_VALUE = iCheckListItemId;
          oRequest.objectProperties.Add(oObjectProperty);

          oObjectProperty = new Nucleus_GateWay.Utilities.ObjectProperty();
          oObjectProperty.PROPERTY = "CHECKLIST_PROPERTIES";
          oObjectProperty.PROPERTY_VALUE = (int)Nucleus_GateWay.Utilities.Enumerations.CHECKLIST_DETAILS.INCLUDE_SPECIFIC_CHECKPOINT;
          oRequest.objectProperties.Add(oObjectProperty);
        }
        else
        {
          // Any iItemType other than 0, 1 or 2, such as 3 or -1, lands in this branch and asks for
          // child checkpoints of the given item.
          oObjectProperty.PROPERTY = "CHECKLIST_ID";
          oObjectProperty.PROPERTY_VALUE = iCheckListId;
          oRequest.objectProperties.Add(oObjectProperty);

          oObjectProperty = new Nucleus_GateWay.Utilities.ObjectProperty();
          oObjectProperty.PROPERTY = "CHECKLIST_ITEM_ID";
          oObjectProperty.PROPERTY_VALUE = iCheckListItemId;
          oRequest.objectProperties.Add(oObjectProperty);

          oObjectProperty = new Nucleus_GateWay.Utilities.ObjectProperty();
          oObjectProperty.PROPERTY = "CHECKLIST_PROPERTIES";
          oObjectProperty.PROPERTY_VALUE = (int)Nucleus_GateWay.Utilities.Enumerations.CHECKLIST_DETAILS.INCLUDE_CHILD_CHECKPOINTS;
          oRequest.objectProperties.Add(oObjectProperty);
        }


        // Across the three branches, the request differs only in the CHECKLIST_PROPERTIES value
        // and in whether the item id is present.
        oResponse = oWebAPI.Post<Nucleus_GateWay.Utilities.DataRequest, Nucleus_GateWay.Utilities.DataResponse>("checklist/GetCheckListDetails", oRequest);

        if (oResponse != null && oResponse.Token.ToString().Length == 0)
        {
          var session = string.Empty;
          if (oTools.Relogin(ref session) == 1)
          {
            oRequest.Token = oTools.sToken;
            oResponse = oWebAPI.Post<Nucleus_GateWay.Utilities.DataRequest, Nucleus_GateWay.Utilities.DataResponse>("checklist/GetCheckListDetails", oRequest);
          }
        }

        // As in GetList, only the first process detail decides success, and the converted DataList
        // replaces the ref DataSet.
        if (oResponse != null && oResponse.ProcessDetails[0].ProcessStatus == (int)Nucleus_GateWay.Utilities.Enumerations.RESPONSE_RESULT.SUCCESS)
        {
          roDsChecklist = oWebAPI.ConvertDataListToDataSet(oResponse.DataList);
          lReturnCode = CEnum.ReturnCodes.Success;
        }
        else if (oResponse != null && oResponse.ProcessDetails != null && oResponse.ProcessDetails.Count > 0)
        {
          var entityItems = oResponse.ProcessDetails.Where(x => !(x.ProcessStatus == (int)Nucleus_GateWay.Utilities.Enumerations.RESPONSE_RESULT.SUCCESS)).ToList();
          // The error text is the first message of the first detail and is copied only when it is
          // not blank.
          if (oResponse.ProcessDetails[0].ErrorDetails != null && oResponse.ProcessDetails[0].ErrorDetails.Count > 0 && !string.IsNullOrWhiteSpace(oResponse.ProcessDetails[0].ErrorDetails[0].ErrorMsg))
          {
            if (oResponse.ObjectInfo != null)
            {
            }
            rsErr = oResponse.ProcessDetails[0].ErrorDetails[0].ErrorMsg;
          }
        }
      }
      catch (Exception oException)
      {
        rsErr = oException.Message;
      }
      finally
      {
        lsSQL = null;
      }
      return lReturnCode;
    }
    
    /// <summary>
    /// Get the user Groups
    /// </summary>
    /// <param name="iCheckListId"></param>
    /// <param name="roDsChecklist"></param>
    /// <param name="oTools"></param>
    /// <param name="rsErr"></param>
    /// <returns></returns>
    public CEnum.ReturnCodes GetChecklistUserGroups(Int32 iCheckListId, ref DataSet roDsChecklist, ref Shared.Tools oTools, ref string rsErr)
    {
      // One property is posted, under the shared token-retry and first-status rules; roDsChecklist
      // is replaced only on success and otherwise keeps the caller's DataSet.
      CEnum.ReturnCodes lReturnCode = CEnum.ReturnCodes.Error;
      string[] lsSQL = new string[1];
      Nucleus_GateWay.cWebAPI oWebAPI = new Nucleus_GateWay.cWebAPI(ref oTools);
      try
      {
        Nucleus_GateWay.Utilities.DataRequest oRequest = new Nucleus_GateWay.Utilities.DataRequest();
        Nucleus_GateWay.Utilities.DataResponse oResponse = new Nucleus_GateWay.Utilities.DataResponse();

        oRequest.Token = oTools.sToken;
        oRequest.objectProperties = new List<Nucleus_GateWay.Utilities.ObjectProperty>();
        Nucleus_GateWay.Utilities.ObjectProperty oObjectProperty = new Nucleus_GateWay.Utilities.ObjectProperty();
        // The value passed as iCheckListId is sent under the property name CHECKLIST_ITEM_ID, the
        // same property ManageChecklistGroupLink uses when it links groups to an item, so callers
        // pass the item id here.
        oObjectProperty.PROPERTY = "CHECKLIST_ITEM_ID";
        oObjectProperty.PROPERTY_VALUE = iCheckListId;
        oRequest.objectProperties.Add(oObjectProperty);

        oResponse = oWebAPI.Post<Nucleus_GateWay.Utilities.DataRequest, Nucleus_GateWay.Utilities.DataResponse>("checklist/GetChecklistUserGroups", oRequest);

        if (oResponse != null && oResponse.Token.ToString().Length == 0)
        {
          var session = string.Empty;
          if (oTools.Relogin(ref session) == 1)
          {
            oRequest.Token = oTools.sToken;
            oResponse = oWebAPI.Post<Nucleus_GateWay.Utilities.DataRequest, Nucleus_GateWay.Utilities.DataResponse>("checklist/GetChecklistUserGroups", oRequest);
          }
        }

        if (oResponse != null && oResponse.ProcessDetails[0].ProcessStatus == (int)Nucleus_GateWay.Utilities.Enumerations.RESPONSE_RESULT.SUCCESS)
        {
          roDsChecklist = oWebAPI.ConvertDataListToDataSet(oResponse.DataList);
            lReturnCode = CEnum.ReturnCodes.Success;
        }
        else if (oResponse != null && oResponse.ProcessDetails != null && oResponse.ProcessDetails.Count > 0)
        {
          var entityItems = oResponse.ProcessDetails.Where(x => !(x.ProcessStatus == (int)Nucleus_GateWay.Utilities.Enumerations.RESPONSE_RESULT.SUCCESS)).ToList();
          if (oResponse.ProcessDetails[0].ErrorDetails != null && oResponse.ProcessDetails[0].ErrorDetails.Count > 0 && !string.IsNullOrWhiteSpace(oResponse.ProcessDetails[0].ErrorDetails[0].ErrorMsg))
          {
            if (oResponse.ObjectInfo != null)
            {
            }
            rsErr = oResponse.ProcessDetails[0].ErrorDetails[0].ErrorMsg;
          }
        }
      }
      catch (Exception oException)
      {
        rsErr = oException.Message;
      }
      finally
      {
        lsSQL = null;
      }
      return lReturnCode;
    }
    /// <summary>
    /// To Get the Sub Group
    /// </summary>
    /// <param name="roDsChecklist"></param>
    /// <returns></returns>
    public CEnum.ReturnCodes GetUserGroups(ref DataSet roDsChecklist,ref Shared.Tools oTools, ref string rsErr)
    {
      // Reads user groups straight from the database through CAccessGateway.GetData; no web
      // request, token or relogin is involved.
      string[] lsSQL = new string[1];
      CEnum.ReturnCodes lReturnCode = CEnum.ReturnCodes.Error;

      try
      {
        // Like every GetData query in this class, the text starts with "*,". Each row gets a
        // constant ROW_STATUS of 'O'; the letters D, A, U and O are also what
        // UpdateChecklistCheckpoints reads on its own table to choose delete, insert or update.
        lsSQL[0] = "*,SELECT UGM.GROUP_CODE,UGM.GROUP_DESC,'O' AS ROW_STATUS FROM USER_GROUP_MSTR UGM";

        // The gateway's return code is passed through unchanged; if an exception occurs the result
        // stays Error and the message goes to rsErr.
        lReturnCode = CAccessGateway.GetData(lsSQL, ref roDsChecklist, ref rsErr);
      }
      catch (Exception err)
      {
        rsErr = err.Message;
      }
      finally
      {
        lsSQL = null;
      }
      return lReturnCode;
    }
    /// <summary>
    /// Get the completed checklist which are completed in the workflow
    /// </summary>
    /// <param name="iObjectType"></param>
    /// <param name="iObjectId"></param>
    /// <param name="roDsCompletedChecklist"></param>
    /// <param name="oTools"></param>
    /// <param name="rsErr"></param>
    /// <returns></returns>
    public CEnum.ReturnCodes GetCompletedCheckList(Int32 iObjectType,Int32 iObjectId, ref DataSet roDsCompletedChecklist, ref Shared.Tools oTools, ref string rsErr)
    {
      // Sends OBJECT_ID and OBJECT_TYPE to checklist/GetCheckListHistory and, on success, replaces
      // roDsCompletedChecklist with the converted DataList. GetAssignCheckList and
      // GetActiveCheckList use the same object-keyed request and differ in route and, for the
      // latter, optional filters.
      CEnum.ReturnCodes lReturnCode = CEnum.ReturnCodes.Error;
      string[] lsSQL = new string[1];
      Nucleus_GateWay.cWebAPI oWebAPI = new Nucleus_GateWay.cWebAPI(ref oTools);
      try
      {
        Nucleus_GateWay.Utilities.DataRequest oRequest = new Nucleus_GateWay.Utilities.DataRequest();
        Nucleus_GateWay.Utilities.DataResponse oResponse = new Nucleus_GateWay.Utilities.DataResponse();

        oRequest.Token = oTools.sToken;
        oRequest.objectProperties = new List<Nucleus_GateWay.Utilities.ObjectProperty>();
        oRequest.objectProperties.Add(new Nucleus_GateWay.Utilities.ObjectProperty { PROPERTY = "OBJECT_ID", PROPERTY_VALUE = iObjectId });
        oRequest.objectProperties.Add(new Nucleus_GateWay.Utilities.ObjectProperty {PROPERTY = "OBJECT_TYPE", PROPERTY_VALUE = iObjectType });
        oResponse = oWebAPI.Post<Nucleus_GateWay.Utilities.DataRequest, Nucleus_GateWay.Utilities.DataResponse>("checklist/GetCheckListHistory", oRequest);

        if (oResponse != null && oResponse.Token.ToString().Length == 0)
        {
          var session = string.Empty;
          if (oTools.Relogin(ref session) == 1)
          {
            oRequest.Token = oTools.sToken;
            oResponse = oWebAPI.Post<Nucleus_GateWay.Utilities.DataRequest, Nucleus_GateWay.Utilities.DataResponse>("checklist/GetCheckListHistory", oRequest);
          }
        }

        // Only the first process detail decides success; on failure the first non-blank message of
        // that detail becomes rsErr.
        if (oResponse != null && oResponse.ProcessDetails[0].ProcessStatus == (int)Nucleus_GateWay.Utilities.Enumerations.RESPONSE_RESULT.SUCCESS)
        {
          roDsCompletedChecklist = oWebAPI.ConvertDataListToDataSet(oResponse.DataList);
          lReturnCode = CEnum.ReturnCodes.Success;
        }
        else if (oResponse != null && oResponse.ProcessDetails != null && oResponse.ProcessDetails.Count > 0)
        {
          var entityItems = oResponse.ProcessDetails.Where(x => !(x.ProcessStatus == (int)Nucleus_GateWay.Utilities.Enumerations.RESPONSE_RESULT.SUCCESS)).ToList();
          if (oResponse.ProcessDetails[0].ErrorDetails != null && oResponse.ProcessDetails[0].ErrorDetails.Count > 0 && !string.IsNullOrWhiteSpace(oResponse.ProcessDetails[0].ErrorDetails[0].ErrorMsg))
          {
            if (oResponse.ObjectInfo != null)
            {
            }
            rsErr = oResponse.ProcessDetails[0].ErrorDetails[0].ErrorMsg;
          }
        }
      }
      catch (Exception oException)
      {
        rsErr = oException.Message;
      }
      finally
      {
        lsSQL = null;
      }
      return lReturnCode;
    }
    /// <summary>
    /// Get the assign checklist which are not triggered in the workflow
    /// </summary>
    /// <param name="iObjectType"></param>
    /// <param name="iObjectId"></param>
    /// <param name="roDsAssignChecklist"></param>
    /// <param name="oTools"></param>
    /// <param name="rsErr"></param>
    /// <returns></returns>
    public CEnum.ReturnCodes GetAssignCheckList(Int32 iObjectType, Int32 iObjectId, ref DataSet roDsAssignChecklist, ref Shared.Tools oTools, ref string rsErr)
    {
      // Same request shape as GetCompletedCheckList, posted to checklist/GetAssignedCheckLists;
      // roDsAssignChecklist is replaced only when the first process status is success.
      CEnum.ReturnCodes lReturnCode = CEnum.ReturnCodes.Error;
      string[] lsSQL = new string[1];
      Nucleus_GateWay.cWebAPI oWebAPI = new Nucleus_GateWay.cWebAPI(ref oTools);
      try
      {
        Nucleus_GateWay.Utilities.DataRequest oRequest = new Nucleus_GateWay.Utilities.DataRequest();
        Nucleus_GateWay.Utilities.DataResponse oResponse = new Nucleus_GateWay.Utilities.DataResponse();

        oRequest.Token = oTools.sToken;
        oRequest.objectProperties = new List<Nucleus_GateWay.Utilities.ObjectProperty>();
        oRequest.objectProperties.Add(new Nucleus_GateWay.Utilities.ObjectProperty { PROPERTY = "OBJECT_ID", PROPERTY_VALUE = iObjectId });
        oRequest.objectProperties.Add(new Nucleus_GateWay.Utilities.ObjectProperty { PROPERTY = "OBJECT_TYPE", PROPERTY_VALUE = iObjectType });
        oResponse = oWebAPI.Post<Nucleus_GateWay.Utilities.DataRequest, Nucleus_GateWay.Utilities.DataResponse>("checklist/GetAssignedCheckLists", oRequest);

        if (oResponse != null && oResponse.Token.ToString().Length == 0)
        {
          var session = string.Empty;
          if (oTools.Relogin(ref session) == 1)
          {
            oRequest.Token = oTools.sToken;
            oResponse = oWebAPI.Post<Nucleus_GateWay.Utilities.DataRequest, Nucleus_GateWay.Utilities.DataResponse>("checklist/GetAssignedCheckLists", oRequest);
          }
        }

        if (oResponse != null && oResponse.ProcessDetails[0].ProcessStatus == (int)Nucleus_GateWay.Utilities.Enumerations.RESPONSE_RESULT.SUCCESS)
        {
          roDsAssignChecklist = oWebAPI.ConvertDataListToDataSet(oResponse.DataList);
          lReturnCode = CEnum.ReturnCodes.Success;
        }
        else if (oResponse != null && oResponse.ProcessDetails != null && oResponse.ProcessDetails.Count > 0)
        {
          var entityItems = oResponse.ProcessDetails.Where(x => !(x.ProcessStatus == (int)Nucleus_GateWay.Utilities.Enumerations.RESPONSE_RESULT.SUCCESS)).ToList();
          if (oResponse.ProcessDetails[0].ErrorDetails != null && oResponse.ProcessDetails[0].ErrorDetails.Count > 0 && !string.IsNullOrWhiteSpace(oResponse.ProcessDetails[0].ErrorDetails[0].ErrorMsg))
          {
            if (oResponse.ObjectInfo != null)
            {
            }
            rsErr = oResponse.ProcessDetails[0].ErrorDetails[0].ErrorMsg;
          }
        }
      }
      catch (Exception oException)
      {
        rsErr = oException.Message;
      }
      finally
      {
        lsSQL = null;
      }
      return lReturnCode;
    }
    /// <summary>
    /// Get the active checklist which are triggered in the workflow
    /// </summary>
    /// <param name="iObjectType"></param>
    /// <param name="iObjectId"></param>
    /// <param name="roDsActiveChecklist"></param>
    /// <param name="oTools"></param>
    /// <param name="rsErr"></param>
    /// <returns></returns>
    public CEnum.ReturnCodes GetActiveCheckList(Int32 iObjectType, Int32 iObjectId, ref DataSet roDsActiveChecklist, ref Shared.Tools oTools, ref string rsErr,Int32 iRouting_ID,bool  bFRomWorkflow=false)
    {
      // Posts to checklist/GetTriggeredCheckLists; iRouting_ID is read only when bFRomWorkflow is
      // true.
      CEnum.ReturnCodes lReturnCode = CEnum.ReturnCodes.Error;
      string[] lsSQL = new string[1];
      Nucleus_GateWay.cWebAPI oWebAPI = new Nucleus_GateWay.cWebAPI(ref oTools);
      try
      {
        Nucleus_GateWay.Utilities.DataRequest oRequest = new Nucleus_GateWay.Utilities.DataRequest();
        Nucleus_GateWay.Utilities.DataResponse oResponse = new Nucleus_GateWay.Utilities.DataResponse();

        oRequest.Token = oTools.sToken;
        // From a workflow, two filters narrow the result: TRIGGER_OBJECT_TYPE equal to "12" and
        // TRIGGER_OBJECT_ID equal to the routing id, both typed Number. With iRouting_ID 345, the
        // second filter carries PROPERTY_VALUE "345".
        if(bFRomWorkflow)
        {
          oRequest.filterCriteria = new List<Nucleus_GateWay.Utilities.FilterCriteria>();
          Nucleus_GateWay.Utilities.FilterCriteria oFilterCriteria = null;
          oFilterCriteria = new Nucleus_GateWay.Utilities.FilterCriteria();
          oFilterCriteria.PROPERTY = "TRIGGER_OBJECT_TYPE";
          oFilterCriteria.OPERATOR = (int)Nucleus_GateWay.Utilities.Enumerations.COMPARISION_OPERATOR.Equal;
          oFilterCriteria.DATA_TYPE = (int)Nucleus_GateWay.Utilities.Enumerations.DATA_TYPE.Number;
          oFilterCriteria.SL_NO = 1;
          oFilterCriteria.PROPERTY_VALUE = "12";
          oRequest.filterCriteria.Add(oFilterCriteria);

          oFilterCriteria = new Nucleus_GateWay.Utilities.FilterCriteria();
          // CONDITION_START1 "AND" joins this second filter to the first, and SL_NO 2 orders it
          // after the filter numbered 1.
          oFilterCriteria.CONDITION_START1 = "AND";
          oFilterCriteria.PROPERTY = "TRIGGER_OBJECT_ID";
          oFilterCriteria.OPERATOR = (int)Nucleus_GateWay.Utilities.Enumerations.COMPARISION_OPERATOR.Equal;
          oFilterCriteria.DATA_TYPE = (int)Nucleus_GateWay.Utilities.Enumerations.DATA_TYPE.Number;
          oFilterCriteria.SL_NO = 2;
          oFilterCriteria.PROPERTY_VALUE = iRouting_ID.ToString();
          oRequest.filterCriteria.Add(oFilterCriteria);
        }
        // The object properties are added whether or not filters were, so the object id and type
        // travel with every request from this method.
        oRequest.objectProperties = new List<Nucleus_GateWay.Utilities.ObjectProperty>();
        oRequest.objectProperties.Add(new Nucleus_GateWay.Utilities.ObjectProperty { PROPERTY = "OBJECT_ID", PROPERTY_VALUE = iObjectId });
        oRequest.objectProperties.Add(new Nucleus_GateWay.Utilities.ObjectProperty { PROPERTY = "OBJECT_TYPE", PROPERTY_VALUE = iObjectType });
        oResponse = oWebAPI.Post<Nucleus_GateWay.Utilities.DataRequest, Nucleus_GateWay.Utilities.DataResponse>("checklist/GetTriggeredCheckLists", oRequest);

        if (oResponse != null && oResponse.Token.ToString().Length == 0)
        {
          var session = string.Empty;
          if (oTools.Relogin(ref session) == 1)
          {
            oRequest.Token = oTools.sToken;
            oResponse = oWebAPI.Post<Nucleus_GateWay.Utilities.DataRequest, Nucleus_GateWay.Utilities.DataResponse>("checklist/GetTriggeredCheckLists", oRequest);
          }
        }

        if (oResponse != null && oResponse.ProcessDetails[0].ProcessStatus == (int)Nucleus_GateWay.Utilities.Enumerations.RESPONSE_RESULT.SUCCESS)
        {
          roDsActiveChecklist = oWebAPI.ConvertDataListToDataSet(oResponse.DataList);
          lReturnCode = CEnum.ReturnCodes.Success;
        }
        else if (oResponse != null && oResponse.ProcessDetails != null && oResponse.ProcessDetails.Count > 0)
        {
          var entityItems = oResponse.ProcessDetails.Where(x => !(x.ProcessStatus == (int)Nucleus_GateWay.Utilities.Enumerations.RESPONSE_RESULT.SUCCESS)).ToList();
          if (oResponse.ProcessDetails[0].ErrorDetails != null && oResponse.ProcessDetails[0].ErrorDetails.Count > 0 && !string.IsNullOrWhiteSpace(oResponse.ProcessDetails[0].ErrorDetails[0].ErrorMsg))
          {
            if (oResponse.ObjectInfo != null)
            {
            }
            rsErr = oResponse.ProcessDetails[0].ErrorDetails[0].ErrorMsg;
          }
        }
      }
      catch (Exception oException)
      {
        rsErr = oException.Message;
      }
      finally
      {
        lsSQL = null;
      }
      return lReturnCode;
    }


    /// <summary>
    /// Reads the master checklist header behind one checklist transaction through SQL, with the
    /// transaction id appended as an integer. Because of the LEFT JOIN, a transaction whose master
    /// row is missing still yields a row with every CM column null; an unknown transaction id
    /// yields no rows.
    /// </summary>
    public CEnum.ReturnCodes GetCheckListTRN(int iChecklistTrnID, ref System.Data.DataSet roDsChecklist,ref string rsErr)
    {
      CEnum.ReturnCodes returnValue = CEnum.ReturnCodes.Error;
      CEnum.ReturnCodes lReturnValue = CEnum.ReturnCodes.Error;

      string[] sSql = new string[1];

      try
      {
        sSql[0] = "*,SELECT CM.* FROM CHKL_TRN_HDR CT LEFT JOIN CHKL_MST_HDR CM ON CT.CHKL_ID=CM.CHKL_ID WHERE CHKL_TRN_ID=" + iChecklistTrnID;
        returnValue = CAccessGateway.GetData(sSql, ref roDsChecklist,ref rsErr);

        // GetData's code lands in returnValue and is mapped to lReturnValue, so the caller sees
        // Success only when GetData reported Success and Error for any other code.
        if (returnValue == CEnum.ReturnCodes.Success)
        {
            lReturnValue = CEnum.ReturnCodes.Success;
        }
      }

      catch (Exception e)
      {
        rsErr = e.Message;
      }
      finally
      {
        sSql = null;
      }
      return lReturnValue;




    }

    /// <summary>
    /// To Check dependent exisit for checklist
    /// </summary>
    /// <param name="iChecklistID"></param>
    /// <param name="roDsDependents"></param>
    /// <param name="rsErr"></param>
    /// <returns></returns>
    public CEnum.ReturnCodes GetDependency(int iChecklistID, ref System.Data.DataSet roDsDependents, ref string rsErr)
    {
      CEnum.ReturnCodes returnValue = CEnum.ReturnCodes.Error;
      CEnum.ReturnCodes lReturnValue = CEnum.ReturnCodes.Error;
      string[] sSql = new string[1];
      try
      {
        // Lists every checklist transaction header that uses this checklist, ordered by OBJ_TYPE
        // so rows for the same object type come together.
        sSql[0] = "*,Select * from CHKL_TRN_HDR Where CHKL_ID = " + iChecklistID + " order by OBJ_TYPE";
        lReturnValue = CAccessGateway.GetData(sSql, ref roDsDependents, ref rsErr);
        if (lReturnValue == CEnum.ReturnCodes.Success)
        {
          // Success needs only a returned table. Zero rows still count as Success, so callers must
          // look at the row count to learn whether dependents exist.
          if (roDsDependents != null && roDsDependents.Tables.Count > 0)
          {
            returnValue = CEnum.ReturnCodes.Success;
          }
        }
      }
      catch (Exception e)
      {
        rsErr = e.Message;
      }
      finally
      {
        sSql = null;
      }
      return returnValue;
    }


    /// <summary>
    /// To Delete the Checklist structure
    /// </summary>
    /// <param name="iCheckListID"></param>
    /// <param name="iChecklistItemId"></param>
    /// <param name="bChecklist"></param>
    /// <param name="rsErr"></param>
    /// <returns></returns>
    public CEnum.ReturnCodes DropChecklist(Int32 iCheckListID, Int32 iChecklistItemId, bool bChecklist, ref Shared.Tools oTools, ref string rsErr)
    {
      // Removes either a whole checklist or one of its items through the web API; bChecklist
      // chooses both the request content and the route.
      CEnum.ReturnCodes lReturncode = CEnum.ReturnCodes.Error;
      string[] lsSQL = new string[3];
      string[] lasErrorSql = new string[3];
      DataSet lodsErrorTable = new DataSet();

      Nucleus_GateWay.cWebAPI oWebAPI = new Nucleus_GateWay.cWebAPI(ref oTools);

      try
      {
        Nucleus_GateWay.CheckList.ChecklistRequest oRequest = new Nucleus_GateWay.CheckList.ChecklistRequest();
        Nucleus_GateWay.Utilities.DataResponse oResponse = new Nucleus_GateWay.Utilities.DataResponse();

        oRequest.Token = oTools.sToken;
        oRequest.checklist = new List<Nucleus_GateWay.CheckList.Checklist>();
        Nucleus_GateWay.CheckList.Checklist oChecklist = new Nucleus_GateWay.CheckList.Checklist();
        oChecklist.PROCESS_ID = 1;
        // For a whole checklist only the header is sent, with OPERATION Attach, and the request
        // goes to checklist/RemoveChecklist.
        if (bChecklist)
        {
          oChecklist.checklistHeader = new Nucleus_GateWay.CheckList.ChecklistHeader();
          oChecklist.checklistHeader.CHECKLIST_ID = iCheckListID;
          oChecklist.checklistHeader.OPERATION_ID = (int)Nucleus_GateWay.Utilities.Enumerations.OPERATION.Attach;
          oRequest.checklist.Add(oChecklist);

        }
        else
        {
          // For a single item, the header carries OPERATION Modify and one item detail with the
          // item id and OPERATION Attach, and the request goes to checklist/UpdateChecklist.
          // iChecklistItemId is read only on this path.
          oChecklist.checklistHeader = new Nucleus_GateWay.CheckList.ChecklistHeader();
          oChecklist.checklistHeader.CHECKLIST_ID = iCheckListID;
          oChecklist.checklistHeader.OPERATION_ID = (int)Nucleus_GateWay.Utilities.Enumerations.OPERATION.Modify;

          oChecklist.checklistItemDetails = new List<Nucleus_GateWay.CheckList.ChecklistItemDetail>();
          Nucleus_GateWay.CheckList.ChecklistItemDetail oChecklistItemDetail = new Nucleus_GateWay.CheckList.ChecklistItemDetail();
          oChecklistItemDetail.CHECKLIST_ITEM_ID = iChecklistItemId;
          oChecklistItemDetail.OPERATION_ID = (int)Nucleus_GateWay.Utilities.Enumerations.OPERATION.Attach;
          oChecklist.checklistItemDetails.Add(oChecklistItemDetail);
          oRequest.checklist.Add(oChecklist);
        }

        if (bChecklist)
          oResponse = oWebAPI.Post<Nucleus_GateWay.CheckList.ChecklistRequest, Nucleus_GateWay.Utilities.DataResponse>("checklist/RemoveChecklist", oRequest);
        else
          oResponse = oWebAPI.Post<Nucleus_GateWay.CheckList.ChecklistRequest, Nucleus_GateWay.Utilities.DataResponse>("checklist/UpdateChecklist", oRequest);

        // The retry after Relogin re-posts to the same route as the first post, chosen again from
        // bChecklist.
        if (oResponse != null && oResponse.Token.ToString().Length == 0)
        {
          var session = string.Empty;
          if (oTools.Relogin(ref session) == 1)
          {
            oRequest.Token = oTools.sToken;
            if (bChecklist)
              oResponse = oWebAPI.Post<Nucleus_GateWay.CheckList.ChecklistRequest, Nucleus_GateWay.Utilities.DataResponse>("checklist/RemoveChecklist", oRequest);
            else
              oResponse = oWebAPI.Post<Nucleus_GateWay.CheckList.ChecklistRequest, Nucleus_GateWay.Utilities.DataResponse>("checklist/UpdateChecklist", oRequest);
          }
        }

        // Only the code and rsErr go back to the caller; the reply's DataList is not read here.
        if (oResponse != null && oResponse.ProcessDetails[0].ProcessStatus == (int)Nucleus_GateWay.Utilities.Enumerations.RESPONSE_RESULT.SUCCESS)
        {
          lReturncode = CEnum.ReturnCodes.Success;
        }
        else if (oResponse != null && oResponse.ProcessDetails != null && oResponse.ProcessDetails.Count > 0)
        {
          var entityItems = oResponse.ProcessDetails.Where(x => !(x.ProcessStatus == (int)Nucleus_GateWay.Utilities.Enumerations.RESPONSE_RESULT.SUCCESS)).ToList();
          if (oResponse.ProcessDetails[0].ErrorDetails != null && oResponse.ProcessDetails[0].ErrorDetails.Count > 0 && !string.IsNullOrWhiteSpace(oResponse.ProcessDetails[0].ErrorDetails[0].ErrorMsg))
          {
            if (oResponse.ObjectInfo != null)
            {
            }
            rsErr = oResponse.ProcessDetails[0].ErrorDetails[0].ErrorMsg;
          }
        }
      }
      catch (Exception e)
      {
        rsErr = e.Message;
      }
      finally
      {
        lsSQL = null;
        lasErrorSql = null;
      }
      return lReturncode;
    }
    /// <summary>
    /// To Delete the Checklist structure
    /// </summary>
    /// <param name="oDsChecklistItem"></param>
    /// <param name="rsErr"></param>
    /// <returns></returns>
    public CEnum.ReturnCodes DropBulkChecklistItems(DataSet oDsChecklistItem,ref DataSet oDsErrors, ref Shared.Tools oTools, ref string rsErr)
    {
      // Removes many checklist rows in two posts. Rows of type CHECKLIST are removed as whole
      // checklists first, then the remaining items are detached checklist by checklist. Item
      // failures from either post are collected in oDsErrors.
      CEnum.ReturnCodes lReturncode = CEnum.ReturnCodes.Error;
      
      Nucleus_GateWay.cWebAPI oWebAPI = new Nucleus_GateWay.cWebAPI(ref oTools);

      try
      {
        // oDsErrors is replaced with an empty DataSet at the start, so whatever the caller passed
        // in is discarded.
        oDsErrors = new DataSet();
        Nucleus_GateWay.CheckList.ChecklistRequest oRequest = new Nucleus_GateWay.CheckList.ChecklistRequest();
        Nucleus_GateWay.CheckList.ChecklistRequest  oChklstItemDtlsRequest= new Nucleus_GateWay.CheckList.ChecklistRequest();
        Nucleus_GateWay.Utilities.DataResponse oResponse = new Nucleus_GateWay.Utilities.DataResponse();

        oRequest.Token = oTools.sToken;
        oRequest.checklist = new List<Nucleus_GateWay.CheckList.Checklist>();
        oChklstItemDtlsRequest.Token = oTools.sToken;
        oChklstItemDtlsRequest.checklist = new List<Nucleus_GateWay.CheckList.Checklist>();

        Nucleus_GateWay.CheckList.Checklist oChecklist = new Nucleus_GateWay.CheckList.Checklist();

        DataRow[] lodrs = null;
        string lsChecklistIds = string.Empty;
        // Phase one selects rows whose ITEM_TYPE equals the CHECKLIST enum value; the filter uses
        // the enum's integer, so ITEM_TYPE must hold that integer, not a label such as
        // "Checklist".
        lodrs = oDsChecklistItem.Tables[0].Select("ITEM_TYPE=" + (int)Nucleus_GateWay.Utilities.Enumerations.ChecklistItemType.CHECKLIST);
        if (lodrs != null && lodrs.Length > 0)
        {
          // The CHECKLIST_ID values are joined with commas, for example "10,20", for phase two's
          // NOT IN filter. Field<int> needs non-null Int32 values in that column; anything else
          // throws and the method goes to its catch.
          lsChecklistIds = string.Join(",", lodrs.CopyToDataTable().AsEnumerable().Select(r => r.Field<int>("CHECKLIST_ID")));
          for (var i=0;i< lodrs.Length;i++)
          {
            oChecklist = new Nucleus_GateWay.CheckList.Checklist();
            // Each removed checklist becomes its own Checklist entry with PROCESS_ID 1, 2, 3 and
            // so on and header OPERATION Attach, and all entries go in one RemoveChecklist
            // request.
            oChecklist.PROCESS_ID = i + 1;
           oChecklist.checklistHeader = new Nucleus_GateWay.CheckList.ChecklistHeader();
            oChecklist.checklistHeader.CHECKLIST_ID = oTools.ConvertToInt(lodrs[i]["CHECKLIST_ID"].ToString());
            oChecklist.checklistHeader.OPERATION_ID = (int)Nucleus_GateWay.Utilities.Enumerations.OPERATION.Attach;
            oRequest.checklist.Add(oChecklist);
          }
          oResponse = oWebAPI.Post<Nucleus_GateWay.CheckList.ChecklistRequest, Nucleus_GateWay.Utilities.DataResponse>("checklist/RemoveChecklist", oRequest);
          if (oResponse != null && oResponse.Token.ToString().Length == 0)
          {
            var session = string.Empty;
            if (oTools.Relogin(ref session) == 1)
            {
              oRequest.Token = oTools.sToken;
              oResponse = oWebAPI.Post<Nucleus_GateWay.CheckList.ChecklistRequest, Nucleus_GateWay.Utilities.DataResponse>("checklist/RemoveChecklist", oRequest);
            }
          }

          // Both phases share one return code. A successful post sets Success, and a later failing
          // post does not reset it, so oDsErrors is where item failures show.
          if (oResponse != null && oResponse.ProcessDetails[0].ProcessStatus == (int)Nucleus_GateWay.Utilities.Enumerations.RESPONSE_RESULT.SUCCESS)
          {
            lReturncode = CEnum.ReturnCodes.Success;
          }
          else if (oResponse != null && oResponse.ProcessDetails != null && oResponse.ProcessDetails.Count > 0)
          {
            var entityItems = oResponse.ProcessDetails.Where(x => !(x.ProcessStatus == (int)Nucleus_GateWay.Utilities.Enumerations.RESPONSE_RESULT.SUCCESS)).ToList();
            // The error table is built only when the first process detail carries a non-blank
            // message; then every detail is examined, not just the first.
            if (oResponse.ProcessDetails[0].ErrorDetails != null && oResponse.ProcessDetails[0].ErrorDetails.Count > 0 && !string.IsNullOrWhiteSpace(oResponse.ProcessDetails[0].ErrorDetails[0].ErrorMsg))
            {
              //Manage error table
              if (oResponse.ProcessDetails.Count > 0)
              {
                // The table is recreated only when it has no rows. Rows already recorded by phase
                // one are kept for phase two, while an empty table is replaced; each of the three
                // string columns is added only if missing.
                if (oDsErrors == null || oDsErrors.Tables.Count == 0 || oDsErrors.Tables[0].Rows.Count == 0)
                {
                  oDsErrors = new DataSet();
                  oDsErrors.Tables.Add();
                }
                if (!(oDsErrors.Tables[0].Columns.Contains("Item Type")))
                  oDsErrors.Tables[0].Columns.Add("Item Type", typeof(string));
                if (!(oDsErrors.Tables[0].Columns.Contains("Item Description")))
                  oDsErrors.Tables[0].Columns.Add("Item Description", typeof(string));
                if (!(oDsErrors.Tables[0].Columns.Contains("Error")))
                  oDsErrors.Tables[0].Columns.Add("Error", typeof(string));

                DataRow[] dr = null;
                DataRow drDest = null;
                for (int i=0; i< oResponse.ProcessDetails.Count;i++)
                {
                  dr = null;
                  // Each detail's ObjectId is matched against CHECKLIST_ITEM_ID in the input
                  // table; a detail with no matching row adds nothing.
                  dr = oDsChecklistItem.Tables[0].Select("CHECKLIST_ITEM_ID = " + oResponse.ProcessDetails[i].ObjectId);
                  if (dr != null && dr.Length > 0)
                  {
                    // A row is written only when the detail's first error is present and its
                    // message is not empty; the matching input row supplies the item type and
                    // description.
                    if ((oResponse.ProcessDetails[i].ErrorDetails[0] != null) && (oResponse.ProcessDetails[i].ErrorDetails[0].ErrorMsg != ""))
                    {
                      drDest = oDsErrors.Tables[0].NewRow();
                      // ITEM_TYPE is mapped to the labels Checklist, Checkpoint or Checklist
                      // Group; any other value leaves Item Type empty in the error row.
                      if (oTools.ConvertToInt(dr[0]["ITEM_TYPE"].ToString()) == (int)Nucleus_GateWay.Utilities.Enumerations.ChecklistItemType.CHECKLIST)
                        drDest["Item Type"] = "Checklist";
                      else if (oTools.ConvertToInt(dr[0]["ITEM_TYPE"].ToString()) == (int)Nucleus_GateWay.Utilities.Enumerations.ChecklistItemType.CHECKPOINT)
                        drDest["Item Type"] = "Checkpoint";
                      else if (oTools.ConvertToInt(dr[0]["ITEM_TYPE"].ToString()) == (int)Nucleus_GateWay.Utilities.Enumerations.ChecklistItemType.CHECKLISTGROUP)
                        drDest["Item Type"] = "Checklist Group";

                      drDest["Item Description"] = dr[0]["ITEM_DESCRIPTION"].ToString();
                      drDest["Error"] = oResponse.ProcessDetails[i].ErrorDetails[0].ErrorMsg.ToString();

                      oDsErrors.Tables[0].Rows.Add(drDest);
                    }
                  }
                }
                // AcceptChanges marks the collected error rows Unchanged before the caller reads
                // them.
                oDsErrors.Tables[0].AcceptChanges();
              }
            }
          }
        }

        lodrs = null;
        // Phase two skips items of a checklist already removed in phase one. With rows checklist
        // 10, checkpoint 55 in checklist 10 and checkpoint 77 in checklist 20, lsChecklistIds is
        // "10", so only item 77 is selected here.
        if (lsChecklistIds != String.Empty && lsChecklistIds != "")
          lodrs = oDsChecklistItem.Tables[0].Select("ITEM_TYPE <> " + (int)Nucleus_GateWay.Utilities.Enumerations.ChecklistItemType.CHECKLIST + " AND CHECKLIST_ID NOT IN(" + lsChecklistIds + ")");
        else
          lodrs = oDsChecklistItem.Tables[0].Select("ITEM_TYPE <> " + (int)Nucleus_GateWay.Utilities.Enumerations.ChecklistItemType.CHECKLIST + "");
             
        if (lodrs != null && lodrs.Length > 0)
        {
          // Items are grouped by distinct CHECKLIST_ID; on each pass the filtered rows are copied
          // into a table so Select can run on them.
          var chkLstIds = lodrs.Select(x => x.Field<int>("CHECKLIST_ID")).Distinct();
          int j = 0;
          DataRow[] lodrsitemids = null;
          foreach (int checklistId in chkLstIds)
          {
            lodrsitemids = null;
            lodrsitemids = lodrs.CopyToDataTable().Select("CHECKLIST_ID = " + checklistId +"");

            if (lodrsitemids != null && lodrsitemids.Length > 0)
            {
              // Each item gets its own Checklist entry: the header has the checklist id with
              // OPERATION Modify, plus one item detail with OPERATION Attach. PROCESS_ID counts
              // from 1 within each checklist id, so items of two different checklists both start
              // at 1.
              for (var i = 0; i < lodrsitemids.Length; i++)
              {
                oChecklist = new Nucleus_GateWay.CheckList.Checklist();
                oChecklist.PROCESS_ID = i + 1;
                oChecklist.checklistHeader = new Nucleus_GateWay.CheckList.ChecklistHeader();
                oChecklist.checklistHeader.CHECKLIST_ID = checklistId;
                oChecklist.checklistHeader.OPERATION_ID = (int)Nucleus_GateWay.Utilities.Enumerations.OPERATION.Modify;
                Nucleus_GateWay.CheckList.ChecklistItemDetail oChecklistItemDetail = new Nucleus_GateWay.CheckList.ChecklistItemDetail();
                oChecklistItemDetail.CHECKLIST_ITEM_ID = oTools.ConvertToInt(lodrsitemids[i]["CHECKLIST_ITEM_ID"].ToString());
                oChecklistItemDetail.OPERATION_ID = (int)Nucleus_GateWay.Utilities.Enumerations.OPERATION.Attach;
                oChecklist.checklistItemDetails = new List<Nucleus_GateWay.CheckList.ChecklistItemDetail>();
                oChecklist.checklistItemDetails.Add(oChecklistItemDetail);
                oChklstItemDtlsRequest.checklist.Add(oChecklist);
              }
            }
          }

          // All item entries go in one checklist/UpdateChecklist post. They are built on the
          // second request object, so phase one's entries are not sent again.
          oResponse = oWebAPI.Post<Nucleus_GateWay.CheckList.ChecklistRequest, Nucleus_GateWay.Utilities.DataResponse>("checklist/UpdateChecklist", oChklstItemDtlsRequest);
          if (oResponse != null && oResponse.Token.ToString().Length == 0)
          {
            var session = string.Empty;
            if (oTools.Relogin(ref session) == 1)
            {
              oChklstItemDtlsRequest.Token = oTools.sToken;
              oResponse = oWebAPI.Post<Nucleus_GateWay.CheckList.ChecklistRequest, Nucleus_GateWay.Utilities.DataResponse>("checklist/UpdateChecklist", oChklstItemDtlsRequest);
            }
          }

          if (oResponse != null && oResponse.ProcessDetails[0].ProcessStatus == (int)Nucleus_GateWay.Utilities.Enumerations.RESPONSE_RESULT.SUCCESS)
          {
            lReturncode = CEnum.ReturnCodes.Success;
          }
          else if (oResponse != null && oResponse.ProcessDetails != null && oResponse.ProcessDetails.Count > 0)
          {
            var entityItems = oResponse.ProcessDetails.Where(x => !(x.ProcessStatus == (int)Nucleus_GateWay.Utilities.Enumerations.RESPONSE_RESULT.SUCCESS)).ToList();
            if (oResponse.ProcessDetails[0].ErrorDetails != null && oResponse.ProcessDetails[0].ErrorDetails.Count > 0 && !string.IsNullOrWhiteSpace(oResponse.ProcessDetails[0].ErrorDetails[0].ErrorMsg))
            {
              //Manage error table
              if (oResponse.ProcessDetails.Count > 0)
              {
                // Error handling here mirrors phase one and appends to the same oDsErrors table
                // when phase one already added rows.
                if (oDsErrors == null || oDsErrors.Tables.Count == 0 || oDsErrors.Tables[0].Rows.Count == 0)
                {
                  oDsErrors = new DataSet();
                  oDsErrors.Tables.Add();
                }
                if (!(oDsErrors.Tables[0].Columns.Contains("Item Type")))
                  oDsErrors.Tables[0].Columns.Add("Item Type", typeof(string));
                if (!(oDsErrors.Tables[0].Columns.Contains("Item Description")))
                  oDsErrors.Tables[0].Columns.Add("Item Description", typeof(string));
                if (!(oDsErrors.Tables[0].Columns.Contains("Error")))
                  oDsErrors.Tables[0].Columns.Add("Error", typeof(string));

                DataRow[] dr = null;
                DataRow drDest = null;
                for (int i = 0; i < oResponse.ProcessDetails.Count; i++)
                {
                  dr = null;
                  dr = oDsChecklistItem.Tables[0].Select("CHECKLIST_ITEM_ID = " + oResponse.ProcessDetails[i].ObjectId);
                  if (dr != null && dr.Length > 0)
                  {
                    if ((oResponse.ProcessDetails[i].ErrorDetails[0] != null) && (oResponse.ProcessDetails[i].ErrorDetails[0].ErrorMsg != ""))
                    {
                      drDest = oDsErrors.Tables[0].NewRow();
                      if (oTools.ConvertToInt(dr[0]["ITEM_TYPE"].ToString()) == (int)Nucleus_GateWay.Utilities.Enumerations.ChecklistItemType.CHECKLIST)
                        drDest["Item Type"] = "Checklist";
                      else if (oTools.ConvertToInt(dr[0]["ITEM_TYPE"].ToString()) == (int)Nucleus_GateWay.Utilities.Enumerations.ChecklistItemType.CHECKPOINT)
                        drDest["Item Type"] = "Checkpoint";
                      else if (oTools.ConvertToInt(dr[0]["ITEM_TYPE"].ToString()) == (int)Nucleus_GateWay.Utilities.Enumerations.ChecklistItemType.CHECKLISTGROUP)
                        drDest["Item Type"] = "Checklist Group";

                      drDest["Item Description"] = dr[0]["ITEM_DESCRIPTION"].ToString();
                      drDest["Error"] = oResponse.ProcessDetails[i].ErrorDetails[0].ErrorMsg.ToString();

                      oDsErrors.Tables[0].Rows.Add(drDest);
                    }
                  }
                }
                oDsErrors.Tables[0].AcceptChanges();
              }
            }
          }
        }
      }
      catch (Exception e)
      {
        // The catch does not change lReturncode, so the code still reflects the last post that
        // succeeded before the exception, while rsErr gets the exception message.
        rsErr = e.Message;
        }
      finally
      {
        
      }
      return lReturncode;
    }


    /// <summary>
    /// Create the checklist master 
    /// </summary>
    /// <param name="oDsChecklist"></param>
    /// <param name="iCheckListId"></param>
    /// <param name="rsErr"></param>
    /// <returns></returns>
    public CEnum.ReturnCodes CreateChecklist(ref DataSet oDsChecklist, ref Int32 iCheckListId, Shared.Tools oTools, ref string rsErr)
    {
      // Creates one checklist from row 0 of the first table. Header text, footer text and
      // recurring type go into the header, and ITEM_DESCRIPTION becomes a single item of type
      // CHECKLIST, all with OPERATION Create; other rows are not read.
      CEnum.ReturnCodes returnValue = CEnum.ReturnCodes.Error;
      string[] lsSQL = new string[1];
      string[] lasErrorSql = new string[1];

      Nucleus_GateWay.cWebAPI oWebAPI = new Nucleus_GateWay.cWebAPI(ref oTools);
      try
      {
        Nucleus_GateWay.CheckList.Checklist oChecklist = null;
        Nucleus_GateWay.CheckList.ChecklistRequest oRequest = new Nucleus_GateWay.CheckList.ChecklistRequest();
        Nucleus_GateWay.Utilities.DataResponse oResponse = new Nucleus_GateWay.Utilities.DataResponse();

        oRequest.Token = oTools.sToken;
        oRequest.checklist = new List<Nucleus_GateWay.CheckList.Checklist>();

        oChecklist = new Nucleus_GateWay.CheckList.Checklist();
        oChecklist.PROCESS_ID = 1;
        oChecklist.checklistHeader = new Nucleus_GateWay.CheckList.ChecklistHeader();
        oChecklist.checklistHeader.CHECKLIST_HEADER = oDsChecklist.Tables[0].Rows[0]["CHECKLIST_HEADER"].ToString();
        oChecklist.checklistHeader.CHECKLIST_FOOTER = oDsChecklist.Tables[0].Rows[0]["CHECKLIST_FOOTER"].ToString();
        oChecklist.checklistHeader.RECURRING_TYPE = oTools.ConvertToInt(oDsChecklist.Tables[0].Rows[0]["RECURRING_TYPE"].ToString());
        oChecklist.checklistHeader.OPERATION_ID = (int)Nucleus_GateWay.Utilities.Enumerations.OPERATION.Create;
        oChecklist.checklistItemDetails = new List<Nucleus_GateWay.CheckList.ChecklistItemDetail>();
        // The checklist's own description travels as an item detail typed CHECKLIST rather than as
        // a header field; UpdateChecklist edits it the same way through CHECKLIST_ITEM_ID.
        oChecklist.checklistItemDetails.Add(new Nucleus_GateWay.CheckList.ChecklistItemDetail()
        {
          OPERATION_ID = (int)Nucleus_GateWay.Utilities.Enumerations.OPERATION.Create,
          ITEM_DESCRIPTION = oDsChecklist.Tables[0].Rows[0]["ITEM_DESCRIPTION"].ToString(),
          ITEM_TYPE = (int)Nucleus_GateWay.Utilities.Enumerations.ChecklistItemType.CHECKLIST
        });
        oRequest.checklist.Add(oChecklist);

        oResponse = oWebAPI.Post<Nucleus_GateWay.CheckList.ChecklistRequest, Nucleus_GateWay.Utilities.DataResponse>("checklist/CreateChecklist", oRequest);

        if (oResponse != null && oResponse.Token.ToString().Length == 0)
        {
          var session = string.Empty;
          if (oTools.Relogin(ref session) == 1)
          {
            oRequest.Token = oTools.sToken;
            oResponse = oWebAPI.Post<Nucleus_GateWay.CheckList.ChecklistRequest, Nucleus_GateWay.Utilities.DataResponse>("checklist/CreateChecklist", oRequest);
          }
        }

        if (oResponse != null && oResponse.ProcessDetails[0].ProcessStatus == (int)Nucleus_GateWay.Utilities.Enumerations.RESPONSE_RESULT.SUCCESS)
        {
          // The new checklist id is taken from the first ObjectInfo entry into the ref parameter;
          // on any failure iCheckListId keeps the value passed in.
          iCheckListId = oResponse.ObjectInfo[0].ObjectId;
          returnValue = CEnum.ReturnCodes.Success;
        }
        else if (oResponse != null && oResponse.ProcessDetails != null && oResponse.ProcessDetails.Count > 0)
        {
          var entityItems = oResponse.ProcessDetails.Where(x => !(x.ProcessStatus == (int)Nucleus_GateWay.Utilities.Enumerations.RESPONSE_RESULT.SUCCESS)).ToList();
          if (oResponse.ProcessDetails[0].ErrorDetails != null && oResponse.ProcessDetails[0].ErrorDetails.Count > 0 && !string.IsNullOrWhiteSpace(oResponse.ProcessDetails[0].ErrorDetails[0].ErrorMsg))
          {
            if (oResponse.ObjectInfo != null)
            {
            }
            rsErr = oResponse.ProcessDetails[0].ErrorDetails[0].ErrorMsg;
          }
        }
      }
      catch (Exception e)
      {
        rsErr = e.Message;
      }
      finally
      {
        lsSQL = null;
        lasErrorSql = null;
      }
      return returnValue;
    }


    /// <summary>
    /// To Import a bulk checklist 
    /// </summary>
    /// <param name="oDsChecklist"></param>
    /// <param name="rsErr"></param>
    /// <returns></returns>
    public CEnum.ReturnCodes BulkImportCheckList(ref DataSet oDsChecklist,Shared.Tools oTools, ref string rsErr)
    {
      // Turns a flat, ordered import table into one request with one Checklist entry per
      // "Checklist" row and posts it to checklist/BulkImportChecklist. Row failures come back in a
      // second table of the same DataSet, not in rsErr, which only an exception sets.
      CEnum.ReturnCodes returnValue = CEnum.ReturnCodes.Error;
      Nucleus_GateWay.cWebAPI oWebAPI = new Nucleus_GateWay.cWebAPI(ref oTools);
      try
      {
        Nucleus_GateWay.CheckList.ChecklistRequest oRequest = new Nucleus_GateWay.CheckList.ChecklistRequest();
        oRequest.checklist = new List<Nucleus_GateWay.CheckList.Checklist>();
        Nucleus_GateWay.Utilities.DataResponse oResponse = new Nucleus_GateWay.Utilities.DataResponse();
        oRequest.Token = oTools.sToken;
        Nucleus_GateWay.CheckList.Checklist oChecklist = new Nucleus_GateWay.CheckList.Checklist();
        Nucleus_GateWay.CheckList.ChecklistItemDetail oChecklistItem = new Nucleus_GateWay.CheckList.ChecklistItemDetail();
        int iProcessId = 0;
        // An Error column is added to the input table when it has rows and lacks one; the row
        // errors themselves are written to Tables[1] further down.
        if (oDsChecklist != null && oDsChecklist.Tables.Count > 0 && oDsChecklist.Tables[0].Rows.Count > 0)
        {
         if (!(oDsChecklist.Tables[0].Columns.Contains("Error")))
            oDsChecklist.Tables[0].Columns.Add("Error", typeof(string));
         
        }
        for (var i = 0; i < oDsChecklist.Tables[0].Rows.Count; i++)
        {
          // A row whose ITEM_TYPE text is "Checklist" opens a new entry; the rows after it, up to
          // the next "Checklist" row, become its items.
          if (oDsChecklist.Tables[0].Rows[i]["ITEM_TYPE"].ToString() == "Checklist")
          {
             oChecklist = new Nucleus_GateWay.CheckList.Checklist();
            
            oChecklist.checklistItemDetails = new List<Nucleus_GateWay.CheckList.ChecklistItemDetail>();
            oChecklist.checklistHeader = new Nucleus_GateWay.CheckList.ChecklistHeader();
            // PROCESS_ID runs 1, 2, 3 across the checklists in file order, because iProcessId is
            // incremented after each use.
            oChecklist.PROCESS_ID = iProcessId + 1;
            oChecklist.checklistHeader.OPERATION_ID = (int)Nucleus_GateWay.Utilities.Enumerations.OPERATION.Create;
            if (!(oDsChecklist.Tables[0].Rows[i]["HEADER"] is System.DBNull))
              oChecklist.checklistHeader.CHECKLIST_HEADER = oDsChecklist.Tables[0].Rows[i]["HEADER"].ToString();
            if (!(oDsChecklist.Tables[0].Rows[i]["FOOTER"] is System.DBNull))
              oChecklist.checklistHeader.CHECKLIST_FOOTER = oDsChecklist.Tables[0].Rows[i]["FOOTER"].ToString();
            // CHECKLIST_TYPE text is mapped to a RECURRING_TYPE value for RecurringwithEditedCopy,
            // RecurringwithUnEditedCopy or NonRecurring; any other text, or DBNull, leaves
            // RECURRING_TYPE at its default.
            if (!(oDsChecklist.Tables[0].Rows[i]["CHECKLIST_TYPE"] is System.DBNull))
            {
              if (oDsChecklist.Tables[0].Rows[i]["CHECKLIST_TYPE"].ToString() == "RecurringwithEditedCopy")
                oChecklist.checklistHeader.RECURRING_TYPE = (int)Nucleus_GateWay.Utilities.Enumerations.RECURRING_TYPE.Recurringwithedit;
              if (oDsChecklist.Tables[0].Rows[i]["CHECKLIST_TYPE"].ToString() == "RecurringwithUnEditedCopy")
                oChecklist.checklistHeader.RECURRING_TYPE = (int)Nucleus_GateWay.Utilities.Enumerations.RECURRING_TYPE.Recurringwithoutedit;
              if (oDsChecklist.Tables[0].Rows[i]["CHECKLIST_TYPE"].ToString() == "NonRecurring")
                oChecklist.checklistHeader.RECURRING_TYPE = (int)Nucleus_GateWay.Utilities.Enumerations.RECURRING_TYPE.NonRecurring;
            }
            iProcessId++;
          }
          

          oChecklistItem = new Nucleus_GateWay.CheckList.ChecklistItemDetail();

          // Items are added only while the current entry has an item list, and that list is
          // created when a "Checklist" row opens an entry.
          if (oChecklist.checklistItemDetails != null)
          {
            // The "Checklist" row itself is also added, typed CHECKLIST, as the first item of its
            // own entry.
            oChecklistItem.ITEM_DESCRIPTION = oDsChecklist.Tables[0].Rows[i]["ITEM_DESCRIPTION"].ToString();
            if (oDsChecklist.Tables[0].Rows[i]["ITEM_TYPE"].ToString() == "Checkpoint")
            {
              oChecklistItem.ITEM_TYPE = (int)Nucleus_GateWay.Utilities.Enumerations.ChecklistItemType.CHECKPOINT;
              // Checkpoint rows need numeric CHECK_POINT_ID text. Convert.ToInt32 throws on empty
              // or non-numeric text, and the catch then ends the whole import before anything is
              // posted.
              oChecklistItem.CHECK_POINT_ID = Convert.ToInt32(oDsChecklist.Tables[0].Rows[i]["CHECK_POINT_ID"].ToString());
            }
            else if (oDsChecklist.Tables[0].Rows[i]["ITEM_TYPE"].ToString() == "Checklist")
              oChecklistItem.ITEM_TYPE = (int)Nucleus_GateWay.Utilities.Enumerations.ChecklistItemType.CHECKLIST;
            else if (oDsChecklist.Tables[0].Rows[i]["ITEM_TYPE"].ToString() == "Checklist Group")
              oChecklistItem.ITEM_TYPE = (int)Nucleus_GateWay.Utilities.Enumerations.ChecklistItemType.CHECKLISTGROUP;
            if (!(oDsChecklist.Tables[0].Rows[i]["REFERENCE"] is System.DBNull))
              oChecklistItem.ITEM_REMARKS = oDsChecklist.Tables[0].Rows[i]["REFERENCE"].ToString();
            // SLNO is required and numeric; it is also what each reply's ObjectId is matched
            // against when errors are collected.
            oChecklistItem.SL_NO = Convert.ToInt32(oDsChecklist.Tables[0].Rows[i]["SLNO"].ToString());
            oChecklistItem.ITEM_LEVEL_CODE = oDsChecklist.Tables[0].Rows[i]["LEVEL"].ToString();
            // PARENT_ITEM_ID comes from PARENT_SLNO. When that is DBNull, Checkpoint and Checklist
            // Group rows point at their own SLNO, and Checklist rows keep the default.
            if (!(oDsChecklist.Tables[0].Rows[i]["PARENT_SLNO"] is System.DBNull))
              oChecklistItem.PARENT_ITEM_ID = Convert.ToInt32(oDsChecklist.Tables[0].Rows[i]["PARENT_SLNO"].ToString());
            else if (oDsChecklist.Tables[0].Rows[i]["ITEM_TYPE"].ToString() == "Checkpoint" || oDsChecklist.Tables[0].Rows[i]["ITEM_TYPE"].ToString() == "Checklist Group")
              oChecklistItem.PARENT_ITEM_ID = Convert.ToInt32(oDsChecklist.Tables[0].Rows[i]["SLNO"].ToString());
            oChecklistItem.OPERATION_ID = (int)Nucleus_GateWay.Utilities.Enumerations.OPERATION.Create;
            
            oChecklist.checklistItemDetails.Add(oChecklistItem);

            // The entry joins the request when the next row is a "Checklist" row or this is the
            // last row. Rows Checklist 1, Group 2 (parent 1), Checkpoint 3 (parent 2), Checklist 4
            // and Checkpoint 5 (no parent) give PROCESS_ID 1 with three items and PROCESS_ID 2
            // with two, the last using parent 5.
            if(((i+1) < oDsChecklist.Tables[0].Rows.Count && oDsChecklist.Tables[0].Rows[i + 1]["ITEM_TYPE"].ToString() == "Checklist") || (i + 1) == oDsChecklist.Tables[0].Rows.Count)
            {
              oRequest.checklist.Add(oChecklist);
            }
          }
        }

        oResponse = oWebAPI.Post<Nucleus_GateWay.CheckList.ChecklistRequest, Nucleus_GateWay.Utilities.DataResponse>("checklist/BulkImportChecklist", oRequest);

        if (oResponse != null && oResponse.Token.ToString().Length == 0)
        {
          var session = string.Empty;
          if (oTools.Relogin(ref session) == 1)
          {
            oRequest.Token = oTools.sToken;
            oResponse = oWebAPI.Post<Nucleus_GateWay.CheckList.ChecklistRequest, Nucleus_GateWay.Utilities.DataResponse>("checklist/BulkImportChecklist", oRequest);
          }
        }

        if (oResponse != null && oResponse.ProcessDetails[0].ProcessStatus == (int)Nucleus_GateWay.Utilities.Enumerations.RESPONSE_RESULT.SUCCESS)
        {
          returnValue = CEnum.ReturnCodes.Success;
        }
        else if (oResponse != null && oResponse.ProcessDetails != null && oResponse.ProcessDetails.Count > 0)
        {
          var entityItems = oResponse.ProcessDetails.Where(x => !(x.ProcessStatus == (int)Nucleus_GateWay.Utilities.Enumerations.RESPONSE_RESULT.SUCCESS)).ToList();
          if (oResponse.ProcessDetails.Count > 0)
          {
            // Tables[1] is reused after its rows and columns are cleared, or added when only the
            // input table exists. It then gets the four string columns ITEM_TYPE,
            // ITEM_DESCRIPTION, LEVEL and Error.
            if (oDsChecklist.Tables.Count > 1)
            {
              oDsChecklist.Tables[1].Rows.Clear();
              oDsChecklist.Tables[1].Columns.Clear();
            }
            else if (oDsChecklist.Tables.Count == 1)
              oDsChecklist.Tables.Add();
            if (!(oDsChecklist.Tables[1].Columns.Contains("ITEM_TYPE")))
              oDsChecklist.Tables[1].Columns.Add("ITEM_TYPE", typeof(string));
            if (!(oDsChecklist.Tables[1].Columns.Contains("ITEM_DESCRIPTION")))
              oDsChecklist.Tables[1].Columns.Add("ITEM_DESCRIPTION", typeof(string));
            if (!(oDsChecklist.Tables[1].Columns.Contains("LEVEL")))
              oDsChecklist.Tables[1].Columns.Add("LEVEL", typeof(string));
            if (!(oDsChecklist.Tables[1].Columns.Contains("Error")))
              oDsChecklist.Tables[1].Columns.Add("Error", typeof(string));


            DataRow[] dr = null;
            DataRow drDest = null;
            for (var i = 0; i < oResponse.ProcessDetails.Count; i++)
            {
              dr = null;
              // Each reply's ObjectId is looked up as an SLNO in the input table. The matching
              // row's type, description and level are copied next to the first error message;
              // replies with no matching row or an empty message add nothing.
              dr = oDsChecklist.Tables[0].Select("SLNO = " + oResponse.ProcessDetails[i].ObjectId);
              if (dr != null && dr.Length > 0)
              {
                if ((oResponse.ProcessDetails[i].ErrorDetails[0] != null) && (oResponse.ProcessDetails[i].ErrorDetails[0].ErrorMsg != ""))
                {
                  drDest = oDsChecklist.Tables[1].NewRow();
                  drDest["ITEM_TYPE"] = dr[0]["ITEM_TYPE"].ToString();
                  drDest["ITEM_DESCRIPTION"] = dr[0]["ITEM_DESCRIPTION"].ToString();
                  drDest["LEVEL"] = dr[0]["LEVEL"].ToString();
                  drDest["Error"] = oResponse.ProcessDetails[i].ErrorDetails[0].ErrorMsg.ToString();
                  oDsChecklist.Tables[1].Rows.Add(drDest);
                }
              }
            }
            oDsChecklist.Tables[1].AcceptChanges();
          }
        }
      }
      catch (Exception e)
      {
        rsErr = e.Message;
      }
      finally
      {
    
      }
      return returnValue;
    }
    /// <summary>
    /// To Update a Checklist
    /// </summary>
    /// <param name="oDsChecklist"></param>
    /// <param name="rsErr"></param>
    /// <returns></returns>
    public CEnum.ReturnCodes UpdateChecklist(ref DataSet oDsChecklist, ref Shared.Tools oTools, ref string rsErr)
    {
      // Edits a checklist's header and its own description from row 0. CHECKLIST_ID, header,
      // footer and recurring type go in a Modify header, and CHECKLIST_ITEM_ID with
      // ITEM_DESCRIPTION goes in a Modify item typed CHECKLIST. Both ids must hold integer text,
      // since Convert.ToInt32 throws on empty or DBNull values.
      CEnum.ReturnCodes returnValue = CEnum.ReturnCodes.Error;
      CEnum.ReturnCodes lReturnValue = CEnum.ReturnCodes.Error;
      string[] lsSQL = new string[1];
      string[] lasErrorSql = new string[1];
      Nucleus_GateWay.cWebAPI oWebAPI = new Nucleus_GateWay.cWebAPI(ref oTools);
      
      
      try
      {
        Nucleus_GateWay.CheckList.Checklist oChecklist = null;
        Nucleus_GateWay.CheckList.ChecklistRequest oRequest = new Nucleus_GateWay.CheckList.ChecklistRequest();
        Nucleus_GateWay.Utilities.ProcessResponse oResponse = new Nucleus_GateWay.Utilities.ProcessResponse();

        oRequest.Token = oTools.sToken;
        oRequest.checklist = new List<Nucleus_GateWay.CheckList.Checklist>();

        oChecklist = new Nucleus_GateWay.CheckList.Checklist();
        oChecklist.PROCESS_ID = 1;
        oChecklist.checklistHeader = new Nucleus_GateWay.CheckList.ChecklistHeader();
        oChecklist.checklistHeader.CHECKLIST_ID = Convert.ToInt32(oDsChecklist.Tables[0].Rows[0]["CHECKLIST_ID"].ToString());
        oChecklist.checklistHeader.CHECKLIST_HEADER = oDsChecklist.Tables[0].Rows[0]["CHECKLIST_HEADER"].ToString();
        oChecklist.checklistHeader.CHECKLIST_FOOTER = oDsChecklist.Tables[0].Rows[0]["CHECKLIST_FOOTER"].ToString();
        oChecklist.checklistHeader.RECURRING_TYPE = oTools.ConvertToInt(oDsChecklist.Tables[0].Rows[0]["RECURRING_TYPE"].ToString());
        oChecklist.checklistHeader.OPERATION_ID = (int)Nucleus_GateWay.Utilities.Enumerations.OPERATION.Modify;
        
        oChecklist.checklistItemDetails = new List<Nucleus_GateWay.CheckList.ChecklistItemDetail>();
        Nucleus_GateWay.CheckList.ChecklistItemDetail oChecklistItemDetail = new Nucleus_GateWay.CheckList.ChecklistItemDetail();
        oChecklistItemDetail.ITEM_TYPE = (int)Nucleus_GateWay.Utilities.Enumerations.ChecklistItemType.CHECKLIST;
        oChecklistItemDetail.OPERATION_ID = (int)Nucleus_GateWay.Utilities.Enumerations.OPERATION.Modify;
        oChecklistItemDetail.CHECKLIST_ITEM_ID = Convert.ToInt32(oDsChecklist.Tables[0].Rows[0]["CHECKLIST_ITEM_ID"].ToString());
        oChecklistItemDetail.ITEM_DESCRIPTION = oDsChecklist.Tables[0].Rows[0]["ITEM_DESCRIPTION"].ToString();

        oChecklist.checklistItemDetails.Add(oChecklistItemDetail);
        oRequest.checklist.Add(oChecklist);

        oResponse = oWebAPI.Post<Nucleus_GateWay.CheckList.ChecklistRequest, Nucleus_GateWay.Utilities.DataResponse>("checklist/UpdateChecklist", oRequest);

        if (oResponse != null && oResponse.Token.ToString().Length == 0)
        {
          var session = string.Empty;
          if (oTools.Relogin(ref session) == 1)
          {
            oRequest.Token = oTools.sToken;
            oResponse = oWebAPI.Post<Nucleus_GateWay.CheckList.ChecklistRequest, Nucleus_GateWay.Utilities.DataResponse>("checklist/UpdateChecklist", oRequest);
          }
        }

        // Success needs only the first process status; the reply's ObjectInfo is not read in this
        // method.
        if (oResponse != null && oResponse.ProcessDetails[0].ProcessStatus == (int)Nucleus_GateWay.Utilities.Enumerations.RESPONSE_RESULT.SUCCESS)
        {
            returnValue = CEnum.ReturnCodes.Success;
        }
        else if (oResponse != null && oResponse.ProcessDetails != null && oResponse.ProcessDetails.Count > 0)
        {
          var entityItems = oResponse.ProcessDetails.Where(x => !(x.ProcessStatus == (int)Nucleus_GateWay.Utilities.Enumerations.RESPONSE_RESULT.SUCCESS)).ToList();
          if (oResponse.ProcessDetails[0].ErrorDetails != null && oResponse.ProcessDetails[0].ErrorDetails.Count > 0 && !string.IsNullOrWhiteSpace(oResponse.ProcessDetails[0].ErrorDetails[0].ErrorMsg))
          {
            rsErr = oResponse.ProcessDetails[0].ErrorDetails[0].ErrorMsg;
          }
        }
      }
      catch (Exception e)
      {
        rsErr = e.Message;
      }
      finally
      {
        lsSQL = null;
        lasErrorSql = null;
      }
      return returnValue;
    }

    /// <summary>
    /// To Update CheckList Group
    /// </summary>
    /// <param name="oDsChecklist"></param>
    /// <param name="rsErr"></param>
    /// <returns></returns>
    public CEnum.ReturnCodes UpdateChecklistGroup(ref DataSet oDsChecklist,int iOpeartion, ref Shared.Tools oTools,ref int iChecklistItemId, ref string rsErr)
    {
      // Creates or edits one checklist group under a checklist. The header is always OPERATION
      // Modify, while the caller's iOpeartion sets the group item's own operation.
      CEnum.ReturnCodes returnValue = CEnum.ReturnCodes.Error;
      string[] lsSQL = new string[1];
      string[] lasErrorSql = new string[1];

      Nucleus_GateWay.cWebAPI oWebAPI = new Nucleus_GateWay.cWebAPI(ref oTools);

      try
      {
        Nucleus_GateWay.CheckList.Checklist oChecklist = null;
        Nucleus_GateWay.CheckList.ChecklistRequest oRequest = new Nucleus_GateWay.CheckList.ChecklistRequest();
        Nucleus_GateWay.Utilities.ProcessResponse oResponse = new Nucleus_GateWay.Utilities.ProcessResponse();

        oRequest.Token = oTools.sToken;
        oRequest.checklist = new List<Nucleus_GateWay.CheckList.Checklist>();

        oChecklist = new Nucleus_GateWay.CheckList.Checklist();
        oChecklist.PROCESS_ID = 1;
        oChecklist.checklistHeader = new Nucleus_GateWay.CheckList.ChecklistHeader();
        oChecklist.checklistHeader.OPERATION_ID = (int)Nucleus_GateWay.Utilities.Enumerations.OPERATION.Modify;
        oChecklist.checklistHeader.CHECKLIST_ID = Convert.ToInt32(oDsChecklist.Tables[0].Rows[0]["CHECKLIST_ID"].ToString());
        oChecklist.checklistItemDetails = new List<Nucleus_GateWay.CheckList.ChecklistItemDetail>();
        Nucleus_GateWay.CheckList.ChecklistItemDetail oChecklistItemDetail = new Nucleus_GateWay.CheckList.ChecklistItemDetail();
        oChecklistItemDetail.ITEM_TYPE = (int)Nucleus_GateWay.Utilities.Enumerations.ChecklistItemType.CHECKLISTGROUP;
        oChecklistItemDetail.OPERATION_ID = iOpeartion;
        oChecklistItemDetail.CHECKLIST_ITEM_ID = Convert.ToInt32(oDsChecklist.Tables[0].Rows[0]["CHECKLIST_ITEM_ID"].ToString());
        oChecklistItemDetail.ITEM_DESCRIPTION = oDsChecklist.Tables[0].Rows[0]["ITEM_DESCRIPTION"].ToString();
        // REFERENCE is optional, and ITEM_REMARKS is left unset when the column is absent.
        // PARENT_ITEM_ID must be present and hold integer text.
        if (oDsChecklist.Tables[0].Columns.Contains("REFERENCE"))
            oChecklistItemDetail.ITEM_REMARKS = oDsChecklist.Tables[0].Rows[0]["REFERENCE"].ToString();
        oChecklistItemDetail.PARENT_ITEM_ID = Convert.ToInt32(oDsChecklist.Tables[0].Rows[0]["PARENT_ITEM_ID"].ToString());
        oChecklist.checklistItemDetails.Add(oChecklistItemDetail);
        oRequest.checklist.Add(oChecklist);

        oResponse = oWebAPI.Post<Nucleus_GateWay.CheckList.ChecklistRequest, Nucleus_GateWay.Utilities.DataResponse>("checklist/UpdateChecklist", oRequest);

        if (oResponse != null && oResponse.Token.ToString().Length == 0)
        {
          var session = string.Empty;
          if (oTools.Relogin(ref session) == 1)
          {
            oRequest.Token = oTools.sToken;
            oResponse = oWebAPI.Post<Nucleus_GateWay.CheckList.ChecklistRequest, Nucleus_GateWay.Utilities.DataResponse>("checklist/UpdateChecklist", oRequest);
          }
        }

        if (oResponse != null && oResponse.ProcessDetails[0].ProcessStatus == (int)Nucleus_GateWay.Utilities.Enumerations.RESPONSE_RESULT.SUCCESS)
        {
          // When the reply has a first ObjectInfo entry, its id overwrites iChecklistItemId;
          // without one, the caller's value is left in place.
          if (oResponse.ObjectInfo != null && oResponse.ObjectInfo.Count > 0 && oResponse.ObjectInfo[0] != null)
                iChecklistItemId = oResponse.ObjectInfo[0].ObjectId;
          returnValue = CEnum.ReturnCodes.Success;
        }
        else if (oResponse != null && oResponse.ProcessDetails != null && oResponse.ProcessDetails.Count > 0)
        {
          var entityItems = oResponse.ProcessDetails.Where(x => !(x.ProcessStatus == (int)Nucleus_GateWay.Utilities.Enumerations.RESPONSE_RESULT.SUCCESS)).ToList();
          if (oResponse.ProcessDetails[0].ErrorDetails != null && oResponse.ProcessDetails[0].ErrorDetails.Count > 0 && !string.IsNullOrWhiteSpace(oResponse.ProcessDetails[0].ErrorDetails[0].ErrorMsg))
          {
            rsErr = oResponse.ProcessDetails[0].ErrorDetails[0].ErrorMsg;
          }
        }
      }
      catch (Exception e)
      {
        rsErr = e.Message;
      }
      finally
      {
        lsSQL = null;
        lasErrorSql = null;
      }
      return returnValue;
    }

    /// <summary>
    /// To Update CheckpointDetails
    /// </summary>
    /// <param name="oDsChecklist"></param>
    /// <param name="rsErr"></param>
    /// <returns></returns>
    public CEnum.ReturnCodes UpdateChecklistCheckPoint(ref DataSet oDsChecklist,Int32 iCheckListId,Int32 iParentItemId, int iOpeartion, ref Shared.Tools oTools, ref int iChecklistItemId, ref string rsErr)
    {
      // Adds checkpoints under one parent item of a checklist, or attaches existing items, in a
      // single request; iOpeartion is applied to the header and to every item.
      CEnum.ReturnCodes returnValue = CEnum.ReturnCodes.Error;
      string[] lsSQL = new string[1];
      string[] lasErrorSql = new string[1];
      Nucleus_GateWay.cWebAPI oWebAPI = new Nucleus_GateWay.cWebAPI(ref oTools);
      try
      {
        Nucleus_GateWay.CheckList.Checklist oChecklist = null;
        Nucleus_GateWay.CheckList.ChecklistRequest oRequest = new Nucleus_GateWay.CheckList.ChecklistRequest();
        Nucleus_GateWay.Utilities.ProcessResponse oResponse = new Nucleus_GateWay.Utilities.ProcessResponse();

        oRequest.Token = oTools.sToken;
        oRequest.checklist = new List<Nucleus_GateWay.CheckList.Checklist>();

        oChecklist = new Nucleus_GateWay.CheckList.Checklist();
        oChecklist.PROCESS_ID = 1;
        oChecklist.checklistHeader = new Nucleus_GateWay.CheckList.ChecklistHeader();
        oChecklist.checklistHeader.OPERATION_ID = iOpeartion;
        oChecklist.checklistHeader.CHECKLIST_ID =iCheckListId;
        oChecklist.checklistItemDetails = new List<Nucleus_GateWay.CheckList.ChecklistItemDetail>();
        Nucleus_GateWay.CheckList.ChecklistItemDetail oChecklistItemDetail = new Nucleus_GateWay.CheckList.ChecklistItemDetail();
        // Each row becomes one CHECKPOINT item. With no rows, the request still carries the header
        // with an empty item list.
        if (oDsChecklist != null && oDsChecklist.Tables.Count > 0 && oDsChecklist.Tables[0].Rows.Count > 0)
        {
          for (var i = 0; i < oDsChecklist.Tables[0].Rows.Count; i++)
          {
            oChecklistItemDetail = new Nucleus_GateWay.CheckList.ChecklistItemDetail();
            oChecklistItemDetail.ITEM_TYPE = (int)Nucleus_GateWay.Utilities.Enumerations.ChecklistItemType.CHECKPOINT;
            oChecklistItemDetail.OPERATION_ID = iOpeartion;
            // One column feeds different fields. For Create, CHECK_POINT_ID is sent as
            // CHECK_POINT_ID; for Attach, it is sent as CHECKLIST_ITEM_ID; for any other operation
            // neither is set. All items share iParentItemId.
            if (iOpeartion == (int)Nucleus_GateWay.Utilities.Enumerations.OPERATION.Create)
              oChecklistItemDetail.CHECK_POINT_ID = Convert.ToInt32(oDsChecklist.Tables[0].Rows[i]["CHECK_POINT_ID"].ToString());
            else if (iOpeartion == (int)Nucleus_GateWay.Utilities.Enumerations.OPERATION.Attach)
              oChecklistItemDetail.CHECKLIST_ITEM_ID = Convert.ToInt32(oDsChecklist.Tables[0].Rows[i]["CHECK_POINT_ID"].ToString());
            oChecklistItemDetail.PARENT_ITEM_ID = iParentItemId;
            oChecklist.checklistItemDetails.Add(oChecklistItemDetail);
          }
        }
        oRequest.checklist.Add(oChecklist);

        oResponse = oWebAPI.Post<Nucleus_GateWay.CheckList.ChecklistRequest, Nucleus_GateWay.Utilities.DataResponse>("checklist/UpdateChecklist", oRequest);

        if (oResponse != null && oResponse.Token.ToString().Length == 0)
        {
          var session = string.Empty;
          if (oTools.Relogin(ref session) == 1)
          {
            oRequest.Token = oTools.sToken;
            oResponse = oWebAPI.Post<Nucleus_GateWay.CheckList.ChecklistRequest, Nucleus_GateWay.Utilities.DataResponse>("checklist/UpdateChecklist", oRequest);
          }
        }

        if (oResponse != null && oResponse.ProcessDetails[0].ProcessStatus == (int)Nucleus_GateWay.Utilities.Enumerations.RESPONSE_RESULT.SUCCESS)
        {
          // The new item id is returned only for Create and comes from the first ObjectInfo entry,
          // so with several rows only that first id reaches the caller.
          if (iOpeartion == (int)Nucleus_GateWay.Utilities.Enumerations.OPERATION.Create)
          {
            if (oResponse.ObjectInfo != null && oResponse.ObjectInfo.Count > 0 && oResponse.ObjectInfo[0] != null)
              iChecklistItemId = oResponse.ObjectInfo[0].ObjectId;
          }
          returnValue = CEnum.ReturnCodes.Success;
        }
        else if (oResponse != null && oResponse.ProcessDetails != null && oResponse.ProcessDetails.Count > 0)
        {
          var entityItems = oResponse.ProcessDetails.Where(x => !(x.ProcessStatus == (int)Nucleus_GateWay.Utilities.Enumerations.RESPONSE_RESULT.SUCCESS)).ToList();
          if (oResponse.ProcessDetails[0].ErrorDetails != null && oResponse.ProcessDetails[0].ErrorDetails.Count > 0 && !string.IsNullOrWhiteSpace(oResponse.ProcessDetails[0].ErrorDetails[0].ErrorMsg))
          {
            rsErr = oResponse.ProcessDetails[0].ErrorDetails[0].ErrorMsg;
          }
        }
      }
      catch (Exception e)
      {
        rsErr = e.Message;
      }
      finally
      {
        lsSQL = null;
        lasErrorSql = null;
      }
      return returnValue;
    }

    /// <summary>
    /// Save user group on finally the group comes under 
    /// </summary>
    /// <param name="oDsChecklist"></param>
    /// <param name="iChecklistItemId"></param>
    /// <param name="iOperation"></param>
    /// <param name="rsErr"></param>
    /// <returns></returns>
    public CEnum.ReturnCodes ManageChecklistGroupLink(ref DataSet oDsChecklist, Int32 iChecklistItemId, int iOperation, ref Shared.Tools oTools, ref string rsErr)
    {
      // Links or unlinks user groups to one checklist item. Each row's GROUP_CODE becomes a header
      // carrying iOperation and iChecklistItemId, all inside one ChecklistUserGroup with
      // PROCESS_ID 1, posted to checklist/ManageChecklistUserGroupLink.
      CEnum.ReturnCodes returnValue = CEnum.ReturnCodes.Error;
      string[] lsSQL = new string[1];
      string[] lasErrorSql = new string[1];
      Nucleus_GateWay.cWebAPI oWebAPI = new Nucleus_GateWay.cWebAPI(ref oTools);
      try
      {
        Nucleus_GateWay.CheckList.ChecklistUserGroup oChecklistUserGroup = null;
        Nucleus_GateWay.CheckList.ChecklistUserGroupRequest oRequest = new Nucleus_GateWay.CheckList.ChecklistUserGroupRequest();
        Nucleus_GateWay.Utilities.DataResponse oResponse = new Nucleus_GateWay.Utilities.DataResponse();

        oRequest.Token = oTools.sToken;
        oRequest.checklistUserGroups = new List<Nucleus_GateWay.CheckList.ChecklistUserGroup>();

        oChecklistUserGroup = new Nucleus_GateWay.CheckList.ChecklistUserGroup();
        oChecklistUserGroup.PROCESS_ID = 1;
        oChecklistUserGroup.checklistUserGroups = new List<Nucleus_GateWay.CheckList.ChecklistUserGroupHeader>();
        Nucleus_GateWay.CheckList.ChecklistUserGroupHeader oChecklistHeader = new Nucleus_GateWay.CheckList.ChecklistUserGroupHeader();
        // Empty or missing input still posts a request whose group list is empty. GROUP_CODE must
        // be integer text, or Convert.ToInt32 throws before anything is sent.
        if (oDsChecklist != null && oDsChecklist.Tables.Count > 0 && oDsChecklist.Tables[0].Rows.Count > 0)
        {
          for (var i = 0; i < oDsChecklist.Tables[0].Rows.Count; i++)
          {
            oChecklistHeader = new Nucleus_GateWay.CheckList.ChecklistUserGroupHeader();
            oChecklistHeader.OPERATION_ID = iOperation;
            oChecklistHeader.CHECKLIST_ITEM_ID = iChecklistItemId;
            oChecklistHeader.GROUP_CODE = Convert.ToInt32(oDsChecklist.Tables[0].Rows[i]["GROUP_CODE"].ToString());
            oChecklistUserGroup.checklistUserGroups.Add(oChecklistHeader);
          }
        }
        oRequest.checklistUserGroups.Add(oChecklistUserGroup);

        oResponse = oWebAPI.Post<Nucleus_GateWay.CheckList.ChecklistUserGroupRequest, Nucleus_GateWay.Utilities.DataResponse>("checklist/ManageChecklistUserGroupLink", oRequest);

        if (oResponse != null && oResponse.Token.ToString().Length == 0)
        {
          var session = string.Empty;
          if (oTools.Relogin(ref session) == 1)
          {
            oRequest.Token = oTools.sToken;
            oResponse = oWebAPI.Post<Nucleus_GateWay.CheckList.ChecklistUserGroupRequest, Nucleus_GateWay.Utilities.DataResponse>("checklist/ManageChecklistUserGroupLink", oRequest);
          }
        }

        if (oResponse != null && oResponse.ProcessDetails[0].ProcessStatus == (int)Nucleus_GateWay.Utilities.Enumerations.RESPONSE_RESULT.SUCCESS)
        {
          returnValue = CEnum.ReturnCodes.Success;
        }
        else if (oResponse != null && oResponse.ProcessDetails != null && oResponse.ProcessDetails.Count > 0)
        {
          var entityItems = oResponse.ProcessDetails.Where(x => !(x.ProcessStatus == (int)Nucleus_GateWay.Utilities.Enumerations.RESPONSE_RESULT.SUCCESS)).ToList();
          if (oResponse.ProcessDetails[0].ErrorDetails != null && oResponse.ProcessDetails[0].ErrorDetails.Count > 0 && !string.IsNullOrWhiteSpace(oResponse.ProcessDetails[0].ErrorDetails[0].ErrorMsg))
          {
            rsErr = oResponse.ProcessDetails[0].ErrorDetails[0].ErrorMsg;
          }
        }
      }
      catch (Exception e)
      {
        rsErr = e.Message;
      }
      finally
      {
        lsSQL = null;
        lasErrorSql = null;
      }
      return returnValue;
    }


    /// <summary>
    /// Get Check Points
    /// </summary>
    /// <param name="oDsCheckpoints"></param>
    /// <param name="rsErr"></param>
    /// <returns></returns>
    public CEnum.ReturnCodes GetCheckpoints(ref Shared.Tools oTools, ref DataSet oDsCheckpoints, ref string rsErr)
    {
      // Fetches the checkpoint master list through Master/GetMasterData with MasterId
      // CHECKPOINT_MASTER; this route has no Relogin retry.
      CEnum.ReturnCodes returnValue = CEnum.ReturnCodes.Error;
      try
      {
        Nucleus_GateWay.Masters.GetMasterDataRequest oRequest = new Nucleus_GateWay.Masters.GetMasterDataRequest();
        Nucleus_GateWay.Utilities.DataResponse oResponse = new Nucleus_GateWay.Utilities.DataResponse();

        string _sCountString = string.Empty;
        string _sSearchFldList = string.Empty;

        oRequest.MasterId = (int)Nucleus_GateWay.Utilities.Enumerations.MasterIdEnum.CHECKPOINT_MASTER;
        oRequest.Token = oTools.sToken;
        Nucleus_GateWay.cWebAPI oWebAPI = new Nucleus_GateWay.cWebAPI(ref oTools);
        oResponse = oWebAPI.Post<Nucleus_GateWay.Masters.GetMasterDataRequest, Nucleus_GateWay.Utilities.DataResponse>("Master/GetMasterData", oRequest);

        // A non-success reply with a message sets rsErr and throws, and the catch writes the same
        // text again, so the result is Error with that message. A non-success reply without a
        // message, or a null reply, returns Error with rsErr untouched.
        if (oResponse != null && oResponse.ProcessDetails != null && oResponse.ProcessDetails.Count > 0 && oResponse.ProcessDetails[0].ProcessStatus != (int)Nucleus_GateWay.Utilities.Enumerations.RESPONSE_RESULT.SUCCESS)
        {
          if (oResponse.ProcessDetails[0].ErrorDetails != null && oResponse.ProcessDetails[0].ErrorDetails.Count > 0 && !string.IsNullOrWhiteSpace(oResponse.ProcessDetails[0].ErrorDetails[0].ErrorMsg))
          {
            rsErr = oResponse.ProcessDetails[0].ErrorDetails[0].ErrorMsg;
            throw new Exception(oResponse.ProcessDetails[0].ErrorDetails[0].ErrorMsg);
          }
        }
        else if (oResponse != null && oResponse.ProcessDetails != null && oResponse.ProcessDetails.Count > 0 && oResponse.ProcessDetails[0].ProcessStatus == (int)Nucleus_GateWay.Utilities.Enumerations.RESPONSE_RESULT.SUCCESS)
        {
          oDsCheckpoints = oWebAPI.ConvertDataListToDataSet(oResponse.DataList);
          returnValue = CEnum.ReturnCodes.Success;
          // CHECK_POINT_ID becomes the primary key so rows can be found by checkpoint id with
          // Rows.Find; AcceptChanges clears the row states left by loading.
          if (oDsCheckpoints != null && oDsCheckpoints.Tables.Count > 0)
          {
            oDsCheckpoints.Tables[0].PrimaryKey = new DataColumn[1] { oDsCheckpoints.Tables[0].Columns["CHECK_POINT_ID"] };
            oDsCheckpoints.Tables[0].AcceptChanges();
          }
        }
      }
      catch (Exception e)
      {
        rsErr = e.Message;
      }
      return returnValue;
    }
    /// <summary>
    /// Get Check Points for TRN
    /// </summary>
    /// <param name="oDsCheckpoints"></param>
    /// <param name="rsErr"></param>
    /// <returns></returns>
    public CEnum.ReturnCodes GetCheckpointsForTRN(int iChecklistID, ref System.Data.DataSet oDsCheckpoints, ref string rsErr)
    {
      CEnum.ReturnCodes returnValue = CEnum.ReturnCodes.Error;
      CEnum.ReturnCodes lReturnValue = CEnum.ReturnCodes.Error;

      string[] sSql = new string[2];
      try
      {
        // Lists each checkpoint attached to a checklist with its weightage and its description
        // renamed CHK_PNT_DESCR, ordered by description. Every row also gets constant columns
        // PERCENTAGE_COMPL 0 and REMARKS ''. Only the first of the two array slots holds a query.
        sSql[0] = "*,Select CHKL_MST_DTL.CHK_PNT_ID, DESCR AS CHK_PNT_DESCR ,CHKL_MST_DTL.WEIGHTAGE,0 AS PERCENTAGE_COMPL,'' AS REMARKS from CHKL_MST_DTL " +
                    " inner join CHKL_ITEMS_MASTER on CHKL_MST_DTL.CHK_PNT_ID = CHKL_ITEMS_MASTER. CHK_PNT_ID " +
                    " where CHKL_ID = " + iChecklistID + " order by DESCR";

        lReturnValue = CAccessGateway.GetData(sSql, ref oDsCheckpoints, ref rsErr);
        if (lReturnValue == CEnum.ReturnCodes.Success)
        {
          if (oDsCheckpoints != null && oDsCheckpoints.Tables.Count > 0)
          {
            // The name CHECKLIST_CHECKPOINTS matters: UpdateChecklistCheckpoints looks the table
            // up by that name and ends in Error when it is absent.
            oDsCheckpoints.Tables[0].TableName = "CHECKLIST_CHECKPOINTS";
            oDsCheckpoints.AcceptChanges();
            returnValue = CEnum.ReturnCodes.Success;
          }
        }
      }
      catch (Exception e)
      {
        rsErr = e.Message;
      }
      finally
      {
        sSql = null;
      }

      return returnValue;
    }
    /// <summary>
    /// Update Checklist Check points
    /// </summary>
    /// <param name="iCheckListID"></param>
    /// <param name="oDsCheckList"></param>
    /// <param name="rsErr"></param>
    /// <returns></returns>
    public CEnum.ReturnCodes UpdateChecklistCheckpoints(Int32 iCheckListID, DataSet oDsCheckList, ref string rsErr)
    {
      // Writes the edits of a CHECKLIST_CHECKPOINTS table back to CHKL_MST_DTL for one checklist
      // in three batches chosen by ROW_STATUS. D rows are deleted, A rows inserted, and U or O
      // rows updated; rows with any other status are ignored.
      CEnum.ReturnCodes returnValue = CEnum.ReturnCodes.Error;
      CEnum.ReturnCodes lReturnValue = CEnum.ReturnCodes.Error;
      string[] lsSQL = null;
      string[] lasErrorSql = null;
      DataRow[] lodrs = null;

      ArrayList loArraylist = new ArrayList();
      string lsSql = string.Empty;

      try
      {

        //Checking for the empty values
        if (oDsCheckList != null && oDsCheckList.Tables.Count > 0 && oDsCheckList.Tables["CHECKLIST_CHECKPOINTS"].Rows.Count > 0)
        {
          lodrs = oDsCheckList.Tables["CHECKLIST_CHECKPOINTS"].Select("ROW_STATUS ='D'");
          if (lodrs.Length > 0)
          {
            foreach (DataRow lodr in lodrs)
            {
              lsSql = "Delete from CHKL_MST_DTL where CHK_PNT_ID = " + System.Convert.ToInt32(lodr["CHK_PNT_ID"].ToString()) + " AND CHKL_ID =" + iCheckListID;
              loArraylist.Add(lsSql);
            }
            // Each batch goes to ExecuteSQL as one array. A batch that reports Error throws, so
            // later batches do not run, while batches already executed stay applied; the fixed
            // message replaces any text the gateway put in rsErr.
            if (loArraylist.Count > 0)
            {
              lsSQL = new string[loArraylist.Count];
              lasErrorSql = new string[loArraylist.Count];
              loArraylist.CopyTo(lsSQL);
              lReturnValue = CAccessGateway.ExecuteSQL(lsSQL, ref lasErrorSql, ref rsErr);
              if (lReturnValue == CEnum.ReturnCodes.Error)
              {
                throw new Exception("Failed to remove the detached checkpoints.");
              }
            }
          }
          // The list is cleared between batches so statements of one status are not sent again
          // with the next.
          loArraylist.Clear();
          lodrs = oDsCheckList.Tables["CHECKLIST_CHECKPOINTS"].Select("ROW_STATUS='A'");
          if (lodrs.Length > 0)
          {
            foreach (DataRow lodr in lodrs)
            {
              lsSql = "INSERT into CHKL_MST_DTL (CHKL_ID, CHK_PNT_ID,WEIGHTAGE,RECURRING_TYPE ) VALUES  (" + iCheckListID + " ," + System.Convert.ToInt32(lodr["CHK_PNT_ID"].ToString()) + "," + System.Convert.ToDouble(lodr["WEIGHTAGE"].ToString()).ToString(CultureInfo.InvariantCulture) + "," + System.Convert.ToInt32(lodr["RECURRING_TYPE"].ToString()) + ")";
              loArraylist.Add(lsSql);
            }
            if (loArraylist.Count > 0)
            {
              lsSQL = new string[loArraylist.Count];
              lasErrorSql = new string[loArraylist.Count];
              loArraylist.CopyTo(lsSQL);
              lReturnValue = CAccessGateway.ExecuteSQL(lsSQL, ref lasErrorSql, ref rsErr);
              if (lReturnValue == CEnum.ReturnCodes.Error)
              {
                throw new Exception("Failed to assign new checkpoints.");
              }
            }
          }
          loArraylist.Clear();
          // Rows marked O are updated too, so unchanged rows are rewritten with their current
          // weightage and recurring type.
          lodrs = oDsCheckList.Tables["CHECKLIST_CHECKPOINTS"].Select("ROW_STATUS='U' OR ROW_STATUS='O'");
          if (lodrs.Length > 0)
          {
            foreach (DataRow lodr in lodrs)
            {
              lsSql = "UPDATE CHKL_MST_DTL SET WEIGHTAGE=" + System.Convert.ToDouble(lodr["WEIGHTAGE"].ToString()).ToString(CultureInfo.InvariantCulture) + ",RECURRING_TYPE=" + System.Convert.ToInt32(lodr["RECURRING_TYPE"].ToString()) +  " WHERE CHKL_ID=" + iCheckListID + " AND CHK_PNT_ID=" + System.Convert.ToInt32(lodr["CHK_PNT_ID"].ToString());
              loArraylist.Add(lsSql);
            }
            if (loArraylist.Count > 0)
            {
              lsSQL = new string[loArraylist.Count];
              lasErrorSql = new string[loArraylist.Count];
              loArraylist.CopyTo(lsSQL);
              lReturnValue = CAccessGateway.ExecuteSQL(lsSQL, ref lasErrorSql, ref rsErr);
              if (lReturnValue == CEnum.ReturnCodes.Error)
              {
                throw new Exception("Failed to assign new checkpoints.");
              }
            }
          }
          returnValue = CEnum.ReturnCodes.Success;
        }
        else
        {
          throw new Exception("Failed to assign new checkpoints.");
        }
      }
      catch (Exception e)
      {
        rsErr = e.Message;
      }
      finally
      {
        lodrs = null;
        lsSQL = null;
        lasErrorSql = null;
        lsSql = null;
        loArraylist = null;
      }
      return returnValue;
    }
    /// <summary>
    /// To Get Check List Links
    /// </summary>
    /// <param name="iCheckListId"></param>
    /// <param name="oDsGenealogy"></param>
    /// <param name="rsErr"></param>
    /// <returns></returns>
    public CEnum.ReturnCodes GetLinks(Int32 iCheckListId, ref System.Data.DataSet oDsGenealogy, ref string rsErr)
    {
      CEnum.ReturnCodes returnValue = CEnum.ReturnCodes.Error;
      CEnum.ReturnCodes lReturnValue = CEnum.ReturnCodes.Error;

      string[] sSql = new string[2];

      try
      {
        // The first query lists genealogy nodes whose OBJECT is 0, 1, 3 or 4, with a constant
        // SELECTION of 0 and SUB_COUNT, the number of nodes whose parent is this node; SaveLinks
        // reads both columns.
        sSql[0] = "*,SELECT 0 SELECTION, GENEALOGY.GENO_KEY, GENEALOGY.PARENT_GENO_KEY, GENEALOGY.OBJECT,  GENEALOGY.LEVEL_NUMBER,GENEALOGY.LVL_CODE_DISP_STRING AS LEVEL_CODE,  GENEALOGY.LEVEL_DESCRIPTION,  (SELECT COUNT(*) FROM GENEALOGY A WHERE A.PARENT_GENO_KEY=GENEALOGY.GENO_KEY ) AS SUB_COUNT  FROM GENEALOGY LEFT OUTER JOIN LEVEL_MASTER  ON GENEALOGY.OBJECT = LEVEL_MASTER.OBJECT AND  GENEALOGY.LEVEL_NUMBER = LEVEL_MASTER.LEVEL_NUMBER  WHERE  (GENEALOGY.OBJECT= " + 0 + " OR GENEALOGY.OBJECT= " + 1 + " OR GENEALOGY.OBJECT= " + 3 + " OR GENEALOGY.OBJECT= " + 4 + ")";
        
        // The second query returns this checklist's current links. Both queries run in one GetData
        // call and are read back as Tables[0] and Tables[1].
        sSql[1] = "*,Select * from CHKL_LINKS WHERE CHKL_ID = " + iCheckListId;
        lReturnValue = CAccessGateway.GetData(sSql, ref oDsGenealogy, ref rsErr);
        if (lReturnValue == CEnum.ReturnCodes.Success)
        {
          if (oDsGenealogy != null && oDsGenealogy.Tables.Count > 0)
          {
            // The tables are renamed GENEALOGIES and CHKL_LINKS, the names SaveLinks uses. If only
            // one table returns, CHKL_LINKS is missing and SaveLinks writes nothing for that
            // DataSet.
            if (oDsGenealogy.Tables.Count == 2)
            {
              oDsGenealogy.Tables[1].TableName = "CHKL_LINKS";
            }
            oDsGenealogy.Tables[0].TableName = "GENEALOGIES";
            oDsGenealogy.AcceptChanges();
            // GENO_KEY is the primary key of GENEALOGIES, so a node can be found with Rows.Find on
            // its key.
            oDsGenealogy.Tables["GENEALOGIES"].PrimaryKey = new DataColumn[1] { oDsGenealogy.Tables["GENEALOGIES"].Columns["GENO_KEY"] };
            oDsGenealogy.Tables["GENEALOGIES"].AcceptChanges();
            oDsGenealogy.AcceptChanges();
            returnValue = CEnum.ReturnCodes.Success;
          }
        }
      }
      catch (Exception e)
      {
        rsErr = e.Message;
      }
      finally
      {
        sSql = null;
      }

      return returnValue;
    }

    /// <summary>
    /// TO Save Check List Links
    /// </summary>
    /// <param name="iCheckListId"></param>
    /// <param name="oDsGenealogy"></param>
    /// <param name="rsErr"></param>
    /// <returns></returns>
    public CEnum.ReturnCodes SaveLinks(Int32 iCheckListId, ref System.Data.DataSet oDsGenealogy, ref string rsErr)
    {
      // Compares the leaves the user selected in a GetLinks result with the checklist's existing
      // links, deletes links no longer selected and inserts new ones. Success means something was
      // inserted, Removed means links were only deleted, Empty means nothing changed, and Error
      // covers failures.
      CEnum.ReturnCodes returnValue = CEnum.ReturnCodes.Error;
      CEnum.ReturnCodes lReturnValue = CEnum.ReturnCodes.Error;
      string[] lsSQL = null;
      string[] lasErrorSql = null;
      DataRow[] lodrs = null;
      DataRow[] lodrExistingLinks = null;
      DataRow[] lodrNewLinks = null;
      DataSet loNewLinks = new DataSet();
      ArrayList loArraylist = new ArrayList();
      string lsSql = string.Empty;
      Boolean isLinksCreated = false;
      Boolean isLinksRemoved = false;

      try
      {

        if (oDsGenealogy != null && oDsGenealogy.Tables.Count > 0)
        {
          // Clone copies the schema of every table without rows, so loNewLinks.Tables[0] has the
          // GENEALOGIES columns and receives the selected rows.
          loNewLinks = oDsGenealogy.Clone();
          loNewLinks.AcceptChanges();
          // The caller must have set SELECTION to 1 on chosen rows; SUB_COUNT 0 means no node
          // names this one as its parent.
          lodrs = oDsGenealogy.Tables["GENEALOGIES"].Select("SELECTION =1 AND SUB_COUNT =0");//Only leaf level can be mapped with checklist.

          foreach (DataRow loDr in lodrs)
          {
            //manage newly created links
            loNewLinks.Tables[0].ImportRow(loDr);
            loNewLinks.AcceptChanges();
          }
          // All writes happen only when the CHKL_LINKS table is present; without it the method
          // returns Error and leaves rsErr alone.
          if (oDsGenealogy.Tables.Count == 2)
          {
            foreach (DataRow loDr in oDsGenealogy.Tables["CHKL_LINKS"].Rows)
            {
              //Retrieve the existing links, which is to be removed while saving now
              lodrExistingLinks = loNewLinks.Tables[0].Select("GENO_KEY= " + Convert.ToInt32(loDr["GENO_KEY"].ToString()));
              // An existing link whose GENO_KEY is not among the selected leaves is deleted,
              // including a link on a node that is selected but has children.
              if (lodrExistingLinks.Length == 0)
              {
                lsSql = "Delete from CHKL_LINKS where GENO_KEY = " + Convert.ToInt32(loDr["GENO_KEY"].ToString()) + " AND CHKL_ID =" + iCheckListId;
                loArraylist.Add(lsSql);
              }
            }

            // Deletes run as one batch before any insert; if they fail the method throws and
            // nothing is inserted.
            if (loArraylist.Count > 0)
            {
              lsSQL = new string[loArraylist.Count];
              lasErrorSql = new string[loArraylist.Count];
              loArraylist.CopyTo(lsSQL);
              lReturnValue = CAccessGateway.ExecuteSQL(lsSQL, ref lasErrorSql, ref rsErr);
              if (lReturnValue == CEnum.ReturnCodes.Error)
              {
                throw new Exception("Failed to remove the existing links.");
              }
              isLinksRemoved = true;
            }
            loArraylist.Clear();
            foreach (DataRow loDr in loNewLinks.Tables[0].Rows)
            {
              lodrNewLinks = oDsGenealogy.Tables["CHKL_LINKS"].Select("GENO_KEY= " + Convert.ToInt32(loDr["GENO_KEY"].ToString()));
              if (lodrNewLinks.Length == 0) //Execute Insert if it is available in new datset and not available in existing Dataset
              {
                // OBJ_TYPE is taken from the node's OBJECT column. With existing links {5, 8} and
                // selected leaves {8, 9}, 5 is deleted and 9 inserted, giving Success. Selected
                // {8} only deletes 5, giving Removed, and selected {5, 8} gives Empty.
                lsSql = "INSERT into CHKL_LINKS (CHKL_ID, OBJ_TYPE , GENO_KEY)  VALUES (" + iCheckListId + "," + Convert.ToInt32(loDr["OBJECT"].ToString()) + "," + Convert.ToInt32(loDr["GENO_KEY"].ToString()) + ")";
                loArraylist.Add(lsSql);
              }
            }
            if (loArraylist.Count > 0)
            {
              lsSQL = new string[loArraylist.Count];
              lasErrorSql = new string[loArraylist.Count];
              loArraylist.CopyTo(lsSQL);
              lReturnValue = CAccessGateway.ExecuteSQL(lsSQL, ref lasErrorSql, ref rsErr);
              if (lReturnValue == CEnum.ReturnCodes.Error)
              {
                throw new Exception("Failed to create links.");
              }
              isLinksCreated = true;
            }
            // Inserts take precedence, so a save that both deletes and inserts reports Success
            // rather than Removed.
            if (isLinksCreated) returnValue = CEnum.ReturnCodes.Success;
            else if (isLinksRemoved) returnValue = CEnum.ReturnCodes.Removed;
            else returnValue = CEnum.ReturnCodes.Empty;
          }
        }
      }
      catch (Exception e)
      {
        rsErr = e.Message;
      }
      finally
      {
        lsSQL = null;
      }
      return returnValue;
    }

    /// <summary>
    /// TO Make Check List
    /// </summary>
    /// <param name="iObjectType"></param>
    /// <param name="iObjectID"></param>
    /// <param name="iGenoKey"></param>
    /// <param name="iChecklistID"></param>
    /// <param name="iCheckListTrans_Id"></param>
    /// <param name="rsErr"></param>
    /// <returns></returns>
    public CEnum.ReturnCodes MakeCheckList(int iObjectType, int iObjectID, int iGenoKey, int iChecklistID, ref int iCheckListTrans_Id, ref string rsErr)
    {
      // Creates a checklist transaction for one object through the stored procedure
      // MAKECHECKLIST_TRANS and returns its id in iCheckListTrans_Id.
      CEnum.ReturnCodes returnValue = CEnum.ReturnCodes.Error;
      CEnum.ReturnCodes lReturnValue = CEnum.ReturnCodes.Error;
      string[] lsSQL = new string[1];
      string strCreatedDate = string.Empty;
      string strlogin = string.Empty;
      DataSet oDsOut = new DataSet();
      try
      {
        // Object type, object id, genealogy key and checklist id must each be at least 1.
        // Otherwise only message M_6326 is set and the result stays Error without any database
        // call.
        if (!(iObjectType >= 1 && iObjectID >= 1 && iGenoKey >= 1) || iChecklistID < 1)
        {
          rsErr = WMsg.MsgManager.GetMessage("M_6326");
        }
        else
        {
          // The timestamp comes from CAccessGateway.GetDate, not the local clock; if that fails,
          // message M_5692 is set and nothing is created.
          lReturnValue = CAccessGateway.GetDate(ref strCreatedDate, ref rsErr);
          if (lReturnValue == CEnum.ReturnCodes.Error)
          {
            rsErr = WMsg.MsgManager.GetMessage("M_5692");
          }
          else
          {
            // The login name and date pass through CompileSQL before they are placed inside N'...'
            // literals of the command text.
            strlogin = CAccessGateway.CompileSQL(CAccessGateway.msLoginName);
            strCreatedDate = CAccessGateway.CompileSQL(strCreatedDate);
            // The date is rewritten as yyyy/MM/dd hh:mm:ss tt with en-US designators, a 12-hour
            // clock with AM/PM, so a time of 14:05:09 becomes 02:05:09 PM.
            strCreatedDate = System.Convert.ToDateTime(strCreatedDate).ToString("yyyy/MM/dd hh:mm:ss tt", CultureInfo.CreateSpecificCulture("en-US"));

            // Arguments go in this order: object type, object id, genealogy key, checklist id,
            // login, date and a final 0.
            lsSQL[0] = "*, MAKECHECKLIST_TRANS " + iObjectType + "," + iObjectID + "," + iGenoKey + "," + iChecklistID + ",N'" + strlogin + "',N'" + strCreatedDate + "',0";
            lReturnValue = CAccessGateway.GetData(lsSQL, ref oDsOut, ref rsErr);

            if (lReturnValue == CEnum.ReturnCodes.Success)
            {
              if (oDsOut != null && oDsOut.Tables.Count > 0 && oDsOut.Tables[0].Rows.Count > 0)
              {
                // The new transaction id is the first column of the first returned row; Success
                // requires that row to exist.
                iCheckListTrans_Id = Convert.ToInt32(oDsOut.Tables[0].Rows[0][0].ToString());
                returnValue = CEnum.ReturnCodes.Success;
              }
            }
          }
        }
      }
      catch (Exception e)
      {
        rsErr = e.Message;
      }
      finally
      {
        lsSQL = null;
        strCreatedDate = null;
        strlogin = null;
      }
      return returnValue;
    }

    /// <summary>
    /// To Drop checklist TRN
    /// </summary>
    /// <param name="iCheckListTrnID"></param>
    /// <param name="rsErr"></param>
    /// <returns></returns>
    public CEnum.ReturnCodes DropCheckListTRN(int iCheckListTrnID, ref string rsErr)
    {
      CEnum.ReturnCodes returnValue = CEnum.ReturnCodes.Error;
      CEnum.ReturnCodes lReturnValue = CEnum.ReturnCodes.Error;

      string[] sSql = new string[1];
      string[] rasErrCde = new string[1];

      try
      {
        // Only the header row is deleted here; the database deletes its detail rows with it.
        sSql[0] = "DELETE FROM CHKL_TRN_HDR WHERE CHKL_TRN_ID=" + iCheckListTrnID;
        lReturnValue = CAccessGateway.ExecuteSQL(sSql, ref rasErrCde, ref rsErr);


        // The result mirrors ExecuteSQL's code: Success only when it reports Success, Error
        // otherwise.
        if (lReturnValue == CEnum.ReturnCodes.Success)
        {
          returnValue = CEnum.ReturnCodes.Success;
        }
      }
      catch (Exception e)
      {
        rsErr = e.Message;

      }
      finally
      {
        sSql = null;
        rasErrCde = null;
      }
      return returnValue;
    }

    /// <summary>
    /// To Get Checklist status
    /// </summary>
    /// <param name="iObjectType"></param>
    /// <param name="iObjectID"></param>
    /// <param name="oDsChecklists"></param>
    /// <param name="rsERr"></param>
    /// <returns></returns>
    public CEnum.ReturnCodes GetTrn_Status(int iObjectType, int iObjectID, ref DataSet oDsChecklists, ref string rsERr)
    {
      // Loads the status, description and id of every checklist transaction of one object, ordered
      // by description, into a table renamed CHECKLISTS.
      CEnum.ReturnCodes returnValue = CEnum.ReturnCodes.Error;
      CEnum.ReturnCodes lReturnValue = CEnum.ReturnCodes.Error;
      string[] sSql = new string[1];
      System.Data.DataRow[] lodrs = null;
      try
      {
        sSql[0] = "*,Select  STATUS, DESCR, CHKL_TRN_ID from CHKL_TRN_HDR WHERE  OBJ_ID = " + iObjectID + " AND OBJ_TYPE= " + iObjectType + " order by DESCR";
        lReturnValue = CAccessGateway.GetData(sSql, ref oDsChecklists, ref rsERr);
        if (lReturnValue == CEnum.ReturnCodes.Success)
        {
          if (oDsChecklists != null && oDsChecklists.Tables.Count > 0)
          {
            oDsChecklists.Tables[0].TableName = "CHECKLISTS";
            oDsChecklists.AcceptChanges();
            if (oDsChecklists.Tables["CHECKLISTS"].Rows.Count > 0)
            {
              // The result tells whether any transaction is Skipped. Success means at least one
              // Skipped row, Empty means rows exist but none is skipped, and Error with message
              // M_6461 means the object has no transactions; the DataSet holds the rows in all
              // three cases.
              lodrs = oDsChecklists.Tables["CHECKLISTS"].Select(" STATUS = " + (int)Nucleus_GateWay.Utilities.Enumerations.CHECKLIST_STATUS.Skipped);

              if (lodrs.Length == 0)
              {
                returnValue = CEnum.ReturnCodes.Empty;
              }
              else
              {
                returnValue = CEnum.ReturnCodes.Success;
              }
            }
            else
            {
              rsERr = WMsg.MsgManager.GetMessage("M_6461");
            }
          }
        }
      }
      catch (Exception e)
      {
        rsERr = e.Message;
      }
      finally
      {
        sSql = null;
      }
      return returnValue;
    }

    /// <summary>
    /// To Get Checkpoints TRN
    /// </summary>
    /// <param name="iChecklistTrnID"></param>
    /// <param name="oDsCheckPoints"></param>
    /// <param name="rsErr"></param>
    /// <returns></returns>
    public CEnum.ReturnCodes GetCheckPointsTRN(Int32 iChecklistTrnID, ref DataSet oDsCheckPoints, ref string rsErr)
    {
      CEnum.ReturnCodes returnValue = CEnum.ReturnCodes.Error;
      CEnum.ReturnCodes lReturnValue = CEnum.ReturnCodes.Error;

      string[] sSql = new string[1];
      try
      {
        // Joins each transaction detail to its header and, through the header's checklist id, to
        // the master detail row for the same checkpoint, giving remarks, value, percentage and
        // master weightage. RECURRING_TYPE becomes 'Recurring' when 0 and 'Non Recurring'
        // otherwise, including when no master row matched.
        sSql[0] = "*,SELECT CHK_PNT_DESCR, REMARKS,CH_VALUE,TD.CHK_PNT_ID,CM.WEIGHTAGE,TD.PERCENTAGE_COMPL,TD.RECURRING_ENTRY,CASE RECURRING_TYPE WHEN 0 THEN 'Recurring' ELSE 'Non Recurring' END AS RECURRING_TYPE FROM CHKL_TRN_DTL TD LEFT JOIN CHKL_TRN_HDR TH ON TD.CHKL_TRN_ID=TH.CHKL_TRN_ID LEFT JOIN CHKL_MST_DTL CM ON TH.CHKL_ID=CM.CHKL_ID AND TD.CHK_PNT_ID=CM.CHK_PNT_ID WHERE TD.CHKL_TRN_ID=" + iChecklistTrnID + " ORDER BY RECURRING_TYPE DESC";

        lReturnValue = CAccessGateway.GetData(sSql, ref oDsCheckPoints, ref rsErr);

        if (lReturnValue == CEnum.ReturnCodes.Success)
        {
          if (oDsCheckPoints != null && oDsCheckPoints.Tables.Count > 0)
          {
            // The table is named CHECKPOINTS, the name UpdateCheckPointsTRN iterates. Success
            // means detail rows were found, and Empty means the transaction has none.
            oDsCheckPoints.Tables[0].TableName = "CHECKPOINTS";
            if (oDsCheckPoints.Tables["CHECKPOINTS"].Rows.Count > 0)
            {
              returnValue = CEnum.ReturnCodes.Success;
            }
            else
            {
              returnValue = CEnum.ReturnCodes.Empty;
            }
          }
        }
      }
      catch (Exception e)
      {
        rsErr = e.Message;
      }
      finally
      {
        sSql = null;
      }

      return returnValue;
    }
    /// <summary>
    /// To Get checkpoints which is mapped to checklist 
    /// </summary>
    /// <param name="iCheckPointID"></param>
    /// <param name="isLinked"></param>
    /// <param name="rsErr"></param>
    /// <returns></returns>
    public CEnum.ReturnCodes IsLinkedWithCheckID(Int32 iCheckPointID, ref int isLinked, ref string rsErr)
    {
      CEnum.ReturnCodes returnValue = CEnum.ReturnCodes.Error;
      CEnum.ReturnCodes lReturnValue = CEnum.ReturnCodes.Error;

      string[] sSql = new string[1];
      DataSet oDscheckdata = new DataSet();
      // isLinked is reset to 0 first, so on any failure the caller sees 0.
      isLinked = 0;
      try
      {
        sSql[0] = "*, SELECT COUNT(*) AS CNT FROM CHKL_MST_DTL WHERE CHK_PNT_ID=" + iCheckPointID;
        returnValue = CAccessGateway.GetData(sSql, ref oDscheckdata, ref rsErr);
        if (returnValue == CEnum.ReturnCodes.Success)
        {
          if (oDscheckdata != null && oDscheckdata.Tables.Count > 0)
          {
            if (oDscheckdata.Tables[0].Rows.Count > 0)
            {
              // Any positive count, such as a checkpoint used in 3 checklists, sets isLinked to 1.
              if (Convert.ToInt32(oDscheckdata.Tables[0].Rows[0]["CNT"].ToString()) > 0)
              {
                isLinked = 1;
              }
            }
            // lReturnValue is what gets returned, not GetData's code: Success only when the query
            // succeeded and produced a table.
            lReturnValue = CEnum.ReturnCodes.Success;
          }
        }
      }
      catch (Exception e)
      {
        rsErr = e.Message;
      }
      finally
      {
        sSql = null;
        oDscheckdata = null;
      }
      return lReturnValue;
    }

    /// <summary>
    /// Update Check points of TRn
    /// </summary>
    /// <param name="iChecklistTrnID"></param>
    /// <param name="oDsCheckPoints"></param>
    /// <param name="iChklistPercentage"></param>
    /// <param name="iStatus"></param>
    /// <param name="rsErr"></param>
    /// <returns></returns>
    public CEnum.ReturnCodes UpdateCheckPointsTRN(int iChecklistTrnID, DataSet oDsCheckPoints, double iChklistPercentage, ref int iStatus, ref string rsErr)
    {
      CEnum.ReturnCodes returnValue = CEnum.ReturnCodes.Error;
      CEnum.ReturnCodes lReturnValue = CEnum.ReturnCodes.Error;

      string[] sSql = null;
      string[] rasCodes = null;

      ArrayList loArraylist = new ArrayList();
      string lsSql = string.Empty;
      string strCreatedDate = string.Empty;
      string strlogin = string.Empty;
      System.Data.DataRow[] lodrs = null;

      try
      {

        //Getting current date.
        lReturnValue = CAccessGateway.GetDate(ref strCreatedDate, ref rsErr);

        // Without a server date nothing is written; message M_5692 is set and the result stays
        // Error.
        if (lReturnValue == CEnum.ReturnCodes.Error)
        {
          rsErr = WMsg.MsgManager.GetMessage("M_5692");
        }
        else
        {
          strlogin = CAccessGateway.CompileSQL(CAccessGateway.msLoginName);
          strCreatedDate = CAccessGateway.CompileSQL(strCreatedDate);
          strCreatedDate = System.Convert.ToDateTime(strCreatedDate).ToString("yyyy/MM/dd hh:mm:ss tt", CultureInfo.CreateSpecificCulture("en-US"));

          double lPercentageCompl = 0;
          if (oDsCheckPoints != null && oDsCheckPoints.Tables.Count > 0)
          {

            foreach (DataRow lodr in oDsCheckPoints.Tables["CHECKPOINTS"].Rows)
            {


              // One UPDATE per CHECKPOINTS row sets REMARKS (escaped with CompileSQL inside an N''
              // literal), CH_VALUE and PERCENTAGE_COMPL for that checkpoint of this transaction.
              // The percentage is written with the invariant culture, so 62,5 parsed under a comma
              // culture is sent as 62.5.
              lsSql = "update CHKL_TRN_DTL set " +
                        " REMARKS = N'" + CAccessGateway.CompileSQL(lodr["REMARKS"].ToString()) + "'" +
                        ",CH_VALUE = " + Convert.ToInt32(lodr["CH_VALUE"].ToString()) +
                        ",PERCENTAGE_COMPL = " + Convert.ToDouble(lodr["PERCENTAGE_COMPL"].ToString()).ToString(CultureInfo.InvariantCulture) +
                        " where CHKL_TRN_ID = " + iChecklistTrnID + " and CHK_PNT_ID = " + Convert.ToInt32(lodr["CHK_PNT_ID"].ToString() + "");

              loArraylist.Add(lsSql);

            }
            // An empty CHECKPOINTS table produces no statements, and the result stays Error with
            // no message.
            if (loArraylist.Count > 0)
            {
              sSql = new string[loArraylist.Count];
              rasCodes = new string[loArraylist.Count];
              loArraylist.CopyTo(sSql);
              lReturnValue = CAccessGateway.ExecuteSQL(sSql, ref rasCodes, ref rsErr);

              if (lReturnValue == CEnum.ReturnCodes.Success)
              {


                sSql = new string[1];
                rasCodes = new string[1];
                // When the caller asks for Completed but any row has CH_VALUE other than 2, the
                // status is lowered to PARTIALLY_COMPLETED and written back through iStatus. Any
                // other requested status passes through as given.
                lodrs = oDsCheckPoints.Tables[0].Select("CH_VALUE <> 2");
                if (iStatus == (int)Nucleus_GateWay.Utilities.Enumerations.CHECKLIST_STATUS.Completed)
                {
                  if (lodrs.Length != 0)
                  {
                    iStatus = (int)Nucleus_GateWay.Utilities.Enumerations.CHECKLIST_STATUS.PARTIALLY_COMPLETED;
                  }
                }
                // The header gets the caller's iChklistPercentage, not a value computed from the
                // rows, along with the status, the login and the server time.
                sSql[0] = "update CHKL_TRN_HDR set PERCENTAGE_COMPL=" + iChklistPercentage.ToString(CultureInfo.InvariantCulture) +
                          ",STATUS=" + iStatus +
                          ",LAST_EDITED_BY=N'" + strlogin + "',LAST_EDITED_ON=N'" + strCreatedDate + "' where CHKL_TRN_ID=" + iChecklistTrnID;

                // The detail rows are already saved here; if this header update fails, the result
                // is Error but the detail changes stay.
                lReturnValue = CAccessGateway.ExecuteSQL(sSql, ref rasCodes, ref rsErr);
                if (lReturnValue == CEnum.ReturnCodes.Success)
                {
                  returnValue = CEnum.ReturnCodes.Success;
                }
              }
              else
              {
                throw new Exception("Failed to Save the existing checkPoints.");
              }
            }
          }
        }
      }

      catch (Exception e)
      {
        rsErr = e.Message;
      }
      finally
      {
        sSql = null;
      }

      return returnValue;
    }

    /// <summary>
    /// To update checkpoints status and percentage
    /// </summary>
    /// <param name="oDsChk"></param>
    /// <param name="rsErr"></param>
    /// <returns></returns>
    public CEnum.ReturnCodes UpdateCheckListPercentage(DataSet oDsChk, ref string rsErr)
    {
      CEnum.ReturnCodes returnValue = CEnum.ReturnCodes.Error;
      CEnum.ReturnCodes lReturnValue = CEnum.ReturnCodes.Error;

      string[] sSql = null;
      string[] rasCodes = null;

      ArrayList loArraylist = new ArrayList();
      string lsSql = string.Empty;
      string strCreatedDate = string.Empty;
      string strlogin = string.Empty;
      DataRow[] lodrs = null;

      try
      {
        lReturnValue = CAccessGateway.GetDate(ref strCreatedDate, ref rsErr);

        if (lReturnValue == CEnum.ReturnCodes.Error)
        {
          rsErr = WMsg.MsgManager.GetMessage("M_5692");
        }
        else
        {
          strlogin = CAccessGateway.CompileSQL(CAccessGateway.msLoginName);
          int iCheckListTrnId = 0;
          double dPercentage = 0;

          // Each row adds two statements to one batch. CHKL_TRN_ID and PERCENTAGE_COMPL carry over
          // from the previous row when blank and start at 0, so rows (101, 80) then ("", "") write
          // percentage 80 for transaction 101 twice.
          foreach (DataRow dr in oDsChk.Tables[0].Rows)
          {
            if (dr["CHKL_TRN_ID"].ToString() != String.Empty) iCheckListTrnId = Convert.ToInt32(dr["CHKL_TRN_ID"].ToString());
            if (dr["PERCENTAGE_COMPL"].ToString() != String.Empty) dPercentage = Convert.ToDouble(dr["PERCENTAGE_COMPL"].ToString());
            // The detail update turns every NotAnswered checkpoint of the transaction into Yes,
            // keeps other values, and sets the same percentage on all its details.
            lsSql = "UPDATE CHKL_TRN_DTL SET CH_VALUE=CASE CH_VALUE WHEN " + (int)Nucleus_GateWay.Utilities.Enumerations.CHECKPOINT_STATUS.NotAnswered + " THEN " + (int)Nucleus_GateWay.Utilities.Enumerations.CHECKPOINT_STATUS.Yes + " ELSE CH_VALUE END, PERCENTAGE_COMPL = " + dPercentage.ToString(CultureInfo.InvariantCulture) + " WHERE CHKL_TRN_ID = " + iCheckListTrnId + "" ?? "";
            loArraylist.Add(lsSql);

            // The header gets the same percentage plus the login and the time text as GetDate
            // returned it.
            lsSql = "UPDATE CHKL_TRN_HDR SET PERCENTAGE_COMPL=" + dPercentage.ToString(CultureInfo.InvariantCulture) +
                      ",LAST_EDITED_BY=N'" + strlogin +
                      "',LAST_EDITED_ON=N'" + strCreatedDate + "' WHERE CHKL_TRN_ID=" + iCheckListTrnId;
            loArraylist.Add(lsSql);

          }
          if (loArraylist.Count > 0)
          {
            sSql = new string[loArraylist.Count];
            rasCodes = new string[loArraylist.Count];
            loArraylist.CopyTo(sSql);
            // All statements go in one ExecuteSQL call. An Error code throws with a fixed message,
            // which replaces any text the gateway wrote to rsErr.
            lReturnValue = CAccessGateway.ExecuteSQL(sSql, ref rasCodes, ref rsErr);

            if (lReturnValue == CEnum.ReturnCodes.Success)
            {

              returnValue = CEnum.ReturnCodes.Success;
            }
            else
            {
              throw new Exception("Failed to Save the existing checkPoints.");
            }
          }
        }
      }

      catch (Exception e)
      {
        rsErr = e.Message;
      }
      finally
      {
        sSql = null;
      }

      return returnValue;
    }

    /// <summary>
    /// TO Get Checklist with the genokey.
    /// </summary>
    /// <param name="iGenoKey"></param>
    /// <param name="oDsCheckGenoKey"></param>
    /// <param name="rsErr"></param>
    /// <returns></returns>
    public CEnum.ReturnCodes GetCheckList_GenoKey(int iGenoKey, ref System.Data.DataSet oDsCheckGenoKey, ref string rsErr)
    {
      CEnum.ReturnCodes returnValue = CEnum.ReturnCodes.Error;
      CEnum.ReturnCodes lReturnValue = CEnum.ReturnCodes.Error;
      string[] sSql = new string[1];

      try
      {
        // Returns each checklist, by id and description, that is linked to the genealogy key and
        // has at least one row in CHKL_MST_DTL. The inner join drops checklists without
        // checkpoints, and DISTINCT removes the duplicates the join creates.
        sSql[0] = "*,SELECT DISTINCT CMH.CHKL_ID,DESCR " +
                    " FROM CHKL_MST_HDR CMH INNER JOIN " +
                    " CHKL_LINKS CL " +
                    " ON CMH.CHKL_ID=CL.CHKL_ID " +
                    " INNER JOIN CHKL_MST_DTL CMD " +
                    " ON CMH.CHKL_ID=CMD.CHKL_ID " +
                    " WHERE GENO_KEY=" + iGenoKey;
        lReturnValue = CAccessGateway.GetData(sSql, ref oDsCheckGenoKey, ref rsErr);
        // Success when at least one checklist is found, Empty when the query succeeds with no
        // rows.
        if (lReturnValue == CEnum.ReturnCodes.Success)
        {
          if (oDsCheckGenoKey != null && oDsCheckGenoKey.Tables.Count > 0)
          {
            if (oDsCheckGenoKey.Tables[0].Rows.Count > 0)
            {
              returnValue = CEnum.ReturnCodes.Success;
            }
            else
            {
              returnValue = CEnum.ReturnCodes.Empty;
            }
          }
        }
      }
      catch (Exception e)
      {
        rsErr = e.Message;
      }
      finally
      {
        sSql = null;
      }
      return returnValue;
    }

    /// <summary>
    /// TO Update CheckLists Status
    /// </summary>
    /// <param name="iChecklistTrnID"></param>
    /// <param name="riStatus"></param>
    /// <param name="rsErr"></param>
    /// <returns></returns>
    public CEnum.ReturnCodes UpdateChecklistStatus(int iChecklistTrnID, ref int riStatus, ref string rsErr)
    {
      // Derives a transaction's status from its checkpoints and stores it in the header: Completed
      // when no checkpoint is NotAnswered, PARTIALLY_COMPLETED otherwise.
      CEnum.ReturnCodes returnValue = CEnum.ReturnCodes.Error;
      CEnum.ReturnCodes lReturnValue = CEnum.ReturnCodes.Error;
      System.Data.DataSet oDsCheckGenoKey = new System.Data.DataSet();
      string lsSQl = string.Empty;
      string strlogin = string.Empty;
      string[] rasCode = new string[1];
      string strCreatedDate = string.Empty;
      string[] sSql = new string[1];
      int iStatus = -1;
      System.Data.DataRow[] lodrs = null;

      try
      {
        lReturnValue = CAccessGateway.GetDate(ref strCreatedDate, ref rsErr);

        if (lReturnValue == CEnum.ReturnCodes.Error)
        {
          rsErr = WMsg.MsgManager.GetMessage("M_5692");
        }
        else
        {
          strlogin = CAccessGateway.CompileSQL(CAccessGateway.msLoginName);
          strCreatedDate = CAccessGateway.CompileSQL(strCreatedDate);
          strCreatedDate = System.Convert.ToDateTime(strCreatedDate).ToString("yyyy/MM/dd hh:mm:ss tt", CultureInfo.CreateSpecificCulture("en-US"));

        }




        // GetCheckPointsTRN writes its own error text into lsSQl, so a failure there does not
        // reach rsErr directly.
        lReturnValue = GetCheckPointsTRN(iChecklistTrnID, ref oDsCheckGenoKey, ref lsSQl);
        if (!(oDsCheckGenoKey.Tables[0].Rows.Count > 0))//Checking for empty checkpoints wether it exist on checklist
        {
          // With no checkpoint rows the result is set to Empty before the throw, so the caller
          // gets Empty with "No checkpoints available" in rsErr.
          returnValue = CEnum.ReturnCodes.Empty;
          throw new Exception("No checkpoints available");
        }
        if (lReturnValue == CEnum.ReturnCodes.Success)
        {
          // With checkpoint values Yes, NotAnswered and Yes, one row matches and the status
          // becomes PARTIALLY_COMPLETED; with no match it becomes Completed.
          lodrs = oDsCheckGenoKey.Tables[0].Select("CH_VALUE = " + (int)Nucleus_GateWay.Utilities.Enumerations.CHECKPOINT_STATUS.NotAnswered);
          if (lodrs.Length == 0)
          {
            iStatus = (int)Nucleus_GateWay.Utilities.Enumerations.CHECKLIST_STATUS.Completed;// It should change to complete only when no checkpoint is left not answered
          }

          else if (lodrs.Length != 0)//To check wether any checkpoint is still not answered
          {
            iStatus = (int)Nucleus_GateWay.Utilities.Enumerations.CHECKLIST_STATUS.PARTIALLY_COMPLETED;// It should change to partially completed while some of the checkpoints are not answered
          }


          // riStatus is set before the header update, so the caller sees the derived status even
          // when that update then fails.
          riStatus = iStatus;
          sSql[0] = "update CHKL_TRN_HDR set STATUS=" + iStatus +
                      ",LAST_EDITED_BY=N'" + strlogin + "',LAST_EDITED_ON=N'" + strCreatedDate +
                      "' where CHKL_TRN_ID=" + iChecklistTrnID;


          lReturnValue = CAccessGateway.ExecuteSQL(sSql, ref rasCode, ref rsErr);
          if (lReturnValue == CEnum.ReturnCodes.Error)
          {
            returnValue = CEnum.ReturnCodes.Error;
            // The gateway's message is rethrown and lands back in rsErr unchanged, with the result
            // Error.
            throw new Exception(rsErr);
          }

          returnValue = CEnum.ReturnCodes.Success;
        }
        else
        {
          returnValue = CEnum.ReturnCodes.Error;
        }
      }
      catch (Exception e)
      {
        rsErr = e.Message;
      }
      finally
      {


        sSql = null;

        strlogin = null;
        lsSQl = null;
        rasCode = null;
        strCreatedDate = null;
        oDsCheckGenoKey = null;

      }
      return returnValue;
    }
  }
}
