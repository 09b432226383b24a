namespace Shared
{
    /// <summary>
    /// Enumerations of the application's shared assembly. The values are the ones the tables hold;
    /// where the callers use several names for one state or action, each is a name of that value.
    /// </summary>
    public partial class Enumerators
    {
        public enum ReturnCodes { Empty = 0, Success = 1, Error = -1 }

        /// <summary>OBJECT_TYPE of the object tables (parts 2, BOMs 8).</summary>
        public enum Objects
        {
            Doc = 0, Tasks = 1, Parts = 2, Change = 3, Dcn = 4, ProjectOrder = 5, Systems = 6, List = 7, Bom = 8,
            Corr = 9, Mail = 10, Orders = 11, Projects = 12, FIXED_201 = 201, FIXED_300 = 300,
            OrderLine = 500, ProjectOrderPageLevel = 503, SystemPageLevel = 504
        }
        public enum Object_Type { PART = 2, Part = PART, BOM = 8 }
        public enum ObjectType { PART = 2 }
        public enum Object { PART = 2 }

        /// <summary>PART_STATUS: 0 work in progress, 1 approved, 2 released, 3 obsoleted.</summary>
        public enum Part_Status
        {
            WIP = 0, WORK_IN_PROGRESS = WIP, Modified = WIP, Rejected = WIP, Active = WIP, Updated = WIP,
            Approved = 1, APPROVED = Approved, Completed = Approved,
            Released = 2, RELEASED = Released, Release = Released,
            Obsoleted = 3, OBSOLETED = Obsoleted, Obsolete = Obsoleted, Inactive = Obsoleted, Outdated_Prod = Obsoleted
        }
        public enum Part_Actions
        {
            Approve = 0, APPROVE = Approve, Reject = 1, REJECT = Reject, Release = 2, RELEASE = Release,
            Revise = 3, REVISE = Revise, Obsolete = 4, OBSOLETE = Obsolete, Revoke = 5, REVOKE = Revoke
        }
        /// <summary>PART_ACC_SUB_TOOLS.ACC_SUB_TOOL.</summary>
        public enum Part_Asso_Type { ACC = 0, ACCESSORY = ACC, Acc = ACC, SUB = 1, Sub = SUB, TOOL = 2, Tool = TOOL }
        /// <summary>The USEDAS texts of a part's where-used list.</summary>
        public enum Part_Used_In { BOM, WBS, FO, FollowOrder, ACC, ACCESSORIES, SUB, SUBSTITUTES, TOOL, TOOLS }
        public enum Part_IsUnderRevision { NotUnderRevision = 0, UnderRevision = 1 }
        public enum PartProperty { Configurable = 1, Assemble = 1 }
        public enum PartOnRelease { ReleaseOnRelOfDoc = 1 }
        public enum DesignDriven { No = 0, Yes = 1 }
        public enum ApprovalReq { No = 0, Yes = 1 }
        public enum AssemblyDriven { No = 0, Yes = 1 }
        public enum Edit_Type { ADD, EDIT }
        /// <summary>PLANT_OBJECTS.OPERATION_TYPE: 0 created in the plant, 1 extended to it.</summary>
        public enum OperationType { ADD = 0, EXTEND = 1 }
        /// <summary>PART_DOCUMENTS.LINK_TYPE: 0 link (design), 1 refer.</summary>
        public enum DocumentLinkType { Design = 0, Refer = 1 }
        /// <summary>DOC_INFO.DOC_STATUS.</summary>
        public enum Status { WorkInProgress = 0, Released = 1 }

        /// <summary>BOM_HDR.BOM_STATUS: 0 work in progress, 1 completed, 2 released.</summary>
        public enum BOM_Status { WorkInProgress = 0, WIP = WorkInProgress, Complete = 1, Completed = Complete, Released = 2 }
        /// <summary>BOM_HDR.BOM_STATUS of a child BOM as the status checks read it; a child still at Config is not yet completed.</summary>
        public enum Prod_BOM_Status { WIP = 0, Complete = 1, Release = 2, Config = WIP }
        /// <summary>BOM_DTL.ITEM_CAT_ID.</summary>
        public enum ItemCategories { Fasteners = 4 }
        public enum DocLink_Ref { Part = DocumentLinkType.Design }
        public enum DocumentStatus { WorkInProgress = 0, Released = 1 }
        /// <summary>
        /// Actions on a BOM. CompleteAndRelease completes a structure with its child BOMs in work
        /// (approveall in ChangeStatus, checked as a completion); Completed_Released checks a
        /// completed structure for its release.
        /// </summary>
        public enum BOM_Actions
        {
            approve = 0, Complete = approve, reject = 1, release = 2, Release = release, revise = 3, Revoke = 4,
            approveall = 5, CompleteAndRelease = approveall,
            Validate = 6, Configure = 7, ReConfigure = 8, Completed_Released = 9
        }

        /// <summary>WF_RUN_ROUTING_HISTORY / WF_RUN_STAGE_STATUS / WF_RUN status.</summary>
        public enum HandedOverStatus { New = 0, Completed = 1 }
        public enum RunStatus { Completed = 0, Running = 1 }
        /// <summary>DCN_MST.STATUS: working and submitted may still take changes; 2 is released.</summary>
        public enum DCN_Status { Working = 0, Submitted = 1, Released = 2 }
        /// <summary>The operation of a change line: 0 delete, 1 add, 2 update.</summary>
        public enum CN_Operation { DELETE = 0, ADD = 1, UPDATE = 2 }

        /// <summary>SEARCH_TEMPLATE / SEARCH_LOV.SEARCH_ID.</summary>
        public enum SearchIds
        {
            SearchCharge = 1, SearchParttype = 2, SearchShape = 3, SearchUOM = 4, SearchBOM = 5,
            SearchSpareInd = 6, SearchProcess = 7, SearchSource = 8
        }
        public enum SearchSelection { SingleSelect = 0, MultiSelect = 1 }
        public enum FileIdentifier { File_Id, Doc_Id }

        public class Mail
        {
            /// <summary>CONFIG_EXTERNAL_MAIL.OPERATION_ID.</summary>
            public enum ExternalMailList { }
        }
    }

    public partial class NucleusEnumerators
    {
        public enum ReturnCode_Nucleus { NoData = 0, Success = 1, Failure = -1, Error = Failure }
    }
}
