using System.Collections.Generic;

namespace Nucleus_GateWay.CheckList
{
    /// <summary>Checklists to create, change or remove; each is one process of the answer.</summary>
    public class ChecklistRequest
    {
        public string Token;
        public List<Checklist> checklist;
    }

    public class Checklist
    {
        public int PROCESS_ID;
        public ChecklistHeader checklistHeader;
        public List<ChecklistItemDetail> checklistItemDetails;
    }

    public class ChecklistHeader
    {
        public int CHECKLIST_ID;
        public string CHECKLIST_HEADER;
        public string CHECKLIST_FOOTER;
        public int RECURRING_TYPE;
        public int OPERATION_ID;
    }

    /// <summary>One item (checklist, group or checkpoint) of a checklist's outline.</summary>
    public class ChecklistItemDetail
    {
        public int CHECKLIST_ITEM_ID;
        public int ITEM_TYPE;
        public string ITEM_DESCRIPTION;
        public string ITEM_REMARKS;
        public int PARENT_ITEM_ID;
        public int CHECK_POINT_ID;
        public int SL_NO;
        public string ITEM_LEVEL_CODE;
        public int OPERATION_ID;
    }

    public class ChecklistUserGroupRequest
    {
        public string Token;
        public List<ChecklistUserGroup> checklistUserGroups;
    }

    public class ChecklistUserGroup
    {
        public int PROCESS_ID;
        public List<ChecklistUserGroupHeader> checklistUserGroups;
    }

    /// <summary>A user group linked to (Create) or unlinked from (Attach) a checklist item.</summary>
    public class ChecklistUserGroupHeader
    {
        public int OPERATION_ID;
        public int CHECKLIST_ITEM_ID;
        public int GROUP_CODE;
    }
}
