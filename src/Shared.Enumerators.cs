#region "NameSpace Imports"

using System;

#endregion

namespace WBizLogics
{
    #region "Enumerators"

    /// <summary>
    /// Names of the server config file, its database section and its connection-string key. Callers
    /// look these up by exact text.
    /// </summary>
    public static class CConfigConstants
    {
        public const string CONFIG_FILE_NAME_SERVER = "EPCSysConfig.XML";
        public const string CONFIG_FILE_SECTION_NAME_DB = "OPTIONS";
        public const string CONFIG_DB_CONNECTION_STRING_KEY = "Native DB Connect String";
    }

    /// <summary>
    /// The values are not in declaration order. Each name keeps its own code, so renumbering
    /// changes what every stored value means.
    /// </summary>
    public enum CustomObject
    {
        Document = 0,
        Project = 5,
        Task = 1,
        Part = 2,
        ChangeRequest = 3,
        ChangeNote = 4,
        ProjectLineItem = 500,
        PartGroup = 501,
        BomUsage = 502
    }

    public static partial class CEnum
    {
        /// Information pertaining document publish status
        /// </summary>
        public enum DocumentPublish
        {
            published = 1,
            unpublished = 0
        }

        /// Information pertaining edit /add /view action.
        /// </summary>
        public enum Action
        {
            Edit = 0,
            Add = 1,
            View = 2
        }

        /// <summary>
        /// Information pertaining to operation performed on the item masters.
        /// </summary>
        public enum Operation
        {
            Addition = 0,
            Deletion = 1
        }

        /// <summary>
        /// Access Mode (CheckIn/CheckOut) for Correspondence
        /// </summary>
        public enum MultipleDocumentAccessMode
        {
            MyDocuments = 0,
            WorkSpace = 1,
            Wbs = 2,
            Project = 3,
            Explorer = 4,
            Correspondence = 5,
            TaskCorrespondence = 6,
            projectCorrespondence = 7,
            Transmittal = 8
        }

        /// <summary>
        /// Access Mode (CheckIn/CheckOut) for Correspondence
        /// </summary>
        public enum MultipleDocumentOperationMode
        {
            Adding = 0,
            Editing = 1
        }

        public enum RevisionSeries
        {
            Document = 0,
            PartOrBOM = 1,
            Project = 2
        }

        public enum ItemCategory
        {
            Stock_Item = 0,
            Variable_Item = 1,
            Text_Item = 2,
            Z_Item = 3,
            ITEM_BOM = 1,
            ITEM_TEXT = 2
        }

        public enum ItemIndicator
        {
            Standard = 0,
            Alternate = 1,
            Optional = 2,
            MAIN_ITEM = 0,
            // Material-BOM lines: added in the material BOM itself, or standard lines copied in.
            ConfigLocal = 3,
            StdMounted = 4,
            StdNonMounted = 5
        }

        public enum BOMGenoKey
        {
            /// <summary>
            /// Uses 10 and 11, unlike BOMCategory's 0 and 1, so casts between the two enums do not
            /// line up.
            /// </summary>
            Standard = 10,
            Material = 11
        }
        public enum BOMCategory
        {
            Standard = 0,
            Material = 1,
            /// <summary>
            /// AllCategory shares the value 10 with BOMGenoKey.Standard, so the bare number does
            /// not say which enum it came from.
            /// </summary>
            AllCategory = 10,
            /// <summary>Material BOMs generated from a standard BOM.</summary>
            Generated = 1,
            // BOM_HDR.BOM_STATUS values and the object type of a BOM, as the status changes use them.
            BOM_ModifiedStatus = 0,
            BOM_RevisedStatus = 0,
            BOM_CompletedStatus = 1,
            BOM_ReleasedStatus = 2,
            /// <summary>The work-in-progress status that approve completes.</summary>
            BOM_VariantStatus = 0,
            BOM_NCTaskStatus = 8
        }

        public enum DocumentStatus
        {
            WorkInProgress = 0,
            Released = 1,
            WorkflowCompleted = 2,
            Approved = 3,
            Cancelled = 4
        }

        public enum ChecklistGetMode
        {
            AssignedToDocuments = 0,
            AssignedToTasks = 1,
            AssignedToParts = 2,
            AssignedToCR = 3,
            AssignedToCN = 4,
            AllChecklists = 100,
            // used to get valid checklist collection ex: while assigning [checklist has atleast 1 checkpoint]
            AllHavingCheckpoints = 99
        }

        /// <summary>SELECT_ITEM / SAVE_STATUS of a row: the rows are selected and saved as 1.</summary>
        public enum Selection
        {
            Check = 1,
            Uncheck = 0
        }

        public enum LCSSearchAccessMode
        {
            LCSRevSeriesLink = 0,
            Transmittal = 1
        }

        /// <summary>
        /// Error is -1 and Empty is 0, so a plain "less than 1" test treats both as non-success.
        /// </summary>
        public enum ReturnCodes
        {
            Empty = 0,
            Success = 1,
            Error = -1,
            AlreadyExisting = 2,
            Removed = 3,
            RESULT_DUPLICATE = 4
        }

        public enum CNAttachmentFile
        {
            CN_Report = 0,
            CommentFile = 2,
            /// <summary>
            /// There is no member with value 1, so casting 1 gives an unnamed value.
            /// </summary>
            MarkUp = 3
        }

        public enum TimeLimit_Mode
        {
            Weekly = 0,
            Monthly = 1,
            Timespan = 2
        }

        public enum DBTransaction
        {
            Begin = 1,
            Commit = 2,
            Rollback = 3
        }

        public enum BOM_Status
        {
            WIP = 0,
            Completed = 1,
            Released = 2,
            WORK_IN_PROGRESS = 0,
            Inwork = 0,
            Created = 0,
            /// <summary>ORDER_MASTER.STATUS of an approved project order, which CBom.UpdateOrderStatus compares with this value.</summary>
            Approved = 3,
            Rejected = 6
        }

        public enum ShowUserListCallFrom
        {
            ReplyExpectedFrom = 1, // call from correspondence
            RepliedBy = 2, // call from correspondence
            InTobeRepliedBy = 3, // call from correspondence
            OutRetoReceivedBy = 4, // call from correspondence
            OutRExFrom = 5 // call from correspondence
        }

        //Explorer related constants
        public enum ViewType
        {
            NormalView = 0,
            GroupedView = 1
        }

        public enum FetchMailFrom
        {
            frmWrenchExplorer = 0,
            frmTaskDetails = 1,
            frmOrder = 2
        }

        public enum FileOptions
        {
            Selectfileorfolder = 0,
            WrenchDocuments = 1,
            OutlooksMails = 2,
            WrenchTemplates = 3
        }

        public enum AppLocation
        {
            Local = 1,
            Remote = 2
        }

        //Template related constants
        public enum GenerateTemplate
        {
            Normal = 0,
            CustomBased = 1
        }
        public enum DatabaseType
        {
            SQLServer = 0,
            Oracle = 1
        }

        #region "CR related constants"
        /// <summary>
        /// for ch.code. bombased, documentbased and partbased len of it code is 2
        /// </summary>
        public enum CRObjectType
        {
            NOT_SEL = 0,
            BOM = 1,
            DOCUMENT = 2,
            PART = 3
        }
        #endregion

        #region "CP related constants"
        /// <summary>
        /// for ch.code. bombased, documentbased and partbased len of it code is 2
        /// </summary>
        public enum CPObjectType
        {
            Document = 0,
            BOM = 1,
            Part = 2
        }
        #endregion

        #region "Workflow related constants"
        /// <summary>
        /// Workflow Action Values
        /// </summary>
        public enum WorkflowAction
        {
            ERROR = 0,
            SUCCESS = 1,
            CANSHOWWF = 2,
            CANROUTE = 3,
            CANFLUSHWF = 4,
            CANASSIGNWF = 5
        }

        public enum CRRoutingType
        {
            No_Routing = 0,
            Workflow_Routing = 1,
            Manual_Routing = 2,
            Board_Routing = 3
        }

        #endregion

        #region "TimeSheet related constants"

        /// <summary>
        /// Timesheet privileges Mode
        /// </summary>
        public enum TimesheetAccessMode
        {
            /// <summary>
            /// Normal user and it will openes TimeLogs Report
            /// </summary>
            Report = 0,

            /// <summary>
            /// Private User i.e. one's own.
            /// </summary>
            Private = 1,

            /// <summary>
            /// Approver 
            /// </summary>
            Approver = 2,
            /// <summary>
            /// Error Occured 
            /// </summary>
            Error = -1
        }

        public enum TimesheetProjectMandatory
        {
            ProjectNonMandatory = 0,
            ProjectMandatory = 1
        }
        public enum TimesheetDisallowHoliday
        {
            AllowHolidayLog = 0,
            DisallowHolidayLog = 1
        }
        public enum TimesheetEditDuration
        {
            NonEditDuration = 0,
            DurationOnly = 1
        }
       


        /// <summary>
        /// Timesheet actions
        /// </summary>

        public enum TimesheetAction
        {
            Created = 0,
            Submitted = 1,
            Approved = 2,
            /// <summary>
            /// Reject is negative, so ordering by value does not follow the timesheet's progress.
            /// </summary>
            Reject = -1,
            Booked = 3,
        }


        #endregion



        #region "ERP Interface Related Constants"
        /// <summary>
        /// ERP item status based on the INKdb type of object, 2 chars used for code (00-99)
        /// </summary>
        public enum ERPStatus
        {
            CreateInWrench = 0,
            AvalilabeInWrenchAndERP = 1,
            AvalilabeInInterface = 2,
            DataError = 3
        }
        #endregion
    }

    /// <summary>
    /// A separate enum from CEnum.Operation, with different members and values.
    /// </summary>
    public enum Operations
    {
        Delete = 0,
        Add = 1,
        Modify = 2
    } 

    #endregion
}
