using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Nucleus_GateWay.Utilities
{
    /// <summary>A read request: the session token, optional filters and the properties that name the object.</summary>
    public class DataRequest
    {
        public string Token;
        public List<FilterCriteria> filterCriteria;
        public List<ObjectProperty> objectProperties;
    }

    /// <summary>One filter condition; CONDITION_START1 joins it to the one before (AND/OR).</summary>
    public class FilterCriteria
    {
        public string PROPERTY;
        public int OPERATOR;
        public int DATA_TYPE;
        public int SL_NO;
        public string PROPERTY_VALUE;
        public string CONDITION_START1;
    }

    public class ObjectProperty
    {
        public string PROPERTY;
        public object PROPERTY_VALUE;
    }

    /// <summary>The answer to every call: an empty Token means the session has expired.</summary>
    public class ProcessResponse
    {
        public string Token;
        public List<ProcessDetail> ProcessDetails;
        public List<ObjectInfo> ObjectInfo;
    }

    public class ProcessDetail
    {
        public int ProcessStatus;
        public int ObjectId;
        public List<ErrorDetail> ErrorDetails;
    }

    public class ErrorDetail
    {
        public string ErrorMsg;
    }

    public class ObjectInfo
    {
        public int ObjectId;
    }

    /// <summary>A process response with the rows read.</summary>
    public class DataResponse : ProcessResponse
    {
        public JArray DataList;
    }

    public static class Enumerations
    {
        public enum COMPARISION_OPERATOR { Equal = 1 }
        public enum DATA_TYPE { Number = 1 }
        public enum RESPONSE_RESULT { SUCCESS = 1 }
        public enum OPERATION { Create = 1, Modify = 2, Attach = 3 }
        public enum ChecklistItemType { CHECKLIST = 1, CHECKPOINT = 2, CHECKLISTGROUP = 3 }
        public enum CHECKLIST_DETAILS { INCLUDE_ALL_CHECKPOINTS = 1, INCLUDE_SPECIFIC_CHECKPOINT = 2, INCLUDE_CHILD_CHECKPOINTS = 3 }
        /// <summary>0 reads "Recurring", 1 "Non Recurring" (CHKL_MST_DTL.RECURRING_TYPE).</summary>
        public enum RECURRING_TYPE { Recurringwithedit = 0, NonRecurring = 1, Recurringwithoutedit = 2 }
        public enum MasterIdEnum { CHECKPOINT_MASTER = 1 }
        /// <summary>CHKL_TRN_HDR.STATUS; a new instance starts at 0.</summary>
        public enum CHECKLIST_STATUS { PARTIALLY_COMPLETED = 1, Completed = 2, Skipped = 3 }
        /// <summary>CHKL_TRN_DTL.CH_VALUE; a new instance's checkpoints start NotAnswered.</summary>
        public enum CHECKPOINT_STATUS { NotAnswered = 0, Yes = 2 }
    }
}
