namespace WBizLogics
{
    /// <summary>
    /// The CEnum members of the part, BOM and change-notice code. Values are the ones the tables
    /// hold; several names of one state share its value.
    /// </summary>
    public static partial class CEnum
    {
        /// <summary>The result tables of CPartMaster.GetPartDetails, in the order of its batch.</summary>
        public enum GeneralInfoDs
        {
            General, DocDetails, ACC, SUB, TOOL, AVAIL, NAVAIL, PLNTATTR, USEDLIST, ControllSettings, ConConId,
            BOM, PCM, PARTVENDORS, USEDLISTNEW, USEDLIST_WBSTEMPLATE
        }

        /// <summary>PART_STATUS a new part starts in.</summary>
        public enum ePartStatus { PartPendingForApproval = 0, PartApproved = 1, PartReleased = 2 }
        public enum eObjType { Part = 2 }
        public enum eINCLDocRelObject { Parts = 2 }
        public enum ACC_SUB_TOOL { ACC = 0, SUB = 1, TOOL = 2 }

        /// <summary>OBJECT_TYPE of a BOM in PLANT_OBJECTS and GENEALOGY.OBJECT.</summary>
        public enum ObjectTypes { BOM = 8 }
        public enum PARAM_TYPE { BOM_TYPE = 8 }
        public enum GenoKeyConst { BOM = 8 }
        /// <summary>BOM_HDR.IS_VARIANT.</summary>
        public enum BOMType { Alternate = 0, Variant = 1 }

        /// <summary>DCN_MST.STATUS: 0 under creation, 1 completed (in review), 2 accepted (released), 3 cancelled.</summary>
        public enum EnumCNStatus { UnderCreation = 0, Completed = 1, Accepted = 2, Cancelled = 3 }
        /// <summary>DCN_REQUEST_DET.REQUEST_STATUS: 0 pending, 1 accepted (cCommon's twin query reads 1 for released and approved).</summary>
        public enum EnumPartCNReqStatus { Pending = 0, Accepted = 1, Approved = Accepted, Released = Accepted }
        /// <summary>WF_RUN_ROUTING_HISTORY.STATUS of an open step.</summary>
        public enum EnumWFStatus { ActiveRunning = 0, ActiveNotRunning = 1 }
        public enum EnumStageTypes { Start = 0 }
        public enum EnumAssociationType { REQUEST = 1 }
        public enum EnumStatus { Obsolete = 3 }
        public enum WFType { GUIDED = 1 }
    }

    /// <summary>Change-notice states under the names cCommon uses; the values are CEnum's.</summary>
    public class cCNFilters
    {
        public enum DCNStatus
        {
            Active = CEnum.EnumCNStatus.UnderCreation, InReview = CEnum.EnumCNStatus.Completed,
            Released = CEnum.EnumCNStatus.Accepted, Rejected = CEnum.EnumCNStatus.Cancelled
        }
        public enum enmObject
        {
            Doc = WDataAccess.EnumObjectType.PRODUCT_DOC, Part = WDataAccess.EnumObjectType.PRODUCT_STRUCTURE,
            BOM = WDataAccess.EnumObjectType.BOM, DCN = Shared.Enumerators.Objects.Dcn
        }
        /// <summary>CONFIG_CN.CN_REL_TYPE: release blocked, warned, or no action without a DCN.</summary>
        public enum CNRelType { BLOCK = 1, WARN = 2, NO_ACTION = 3 }
        public enum ObjectRequestStatus { Active = CEnum.EnumPartCNReqStatus.Pending }
        public enum CNAttachMand { NO = 0, YES = 1 }
        public enum StageType { MST_DCN = CEnum.EnumStageTypes.Start }
    }

    public class cCommonFilters
    {
        public enum AssociationType { DCN = CEnum.EnumAssociationType.REQUEST }
    }

    public class cWorkFlows
    {
        public enum enmWorkFlowModes { GUIDED = CEnum.WFType.GUIDED }
    }

    /// <summary>Ids of the message catalogue (WMsg.xml) that the BOM checks report.</summary>
    public static class CMsgIds
    {
        public const string M_5414 = "M_5414", M_5419 = "M_5419", M_5420 = "M_5420", M_5957 = "M_5957",
            M_5958 = "M_5958", M_5965 = "M_5965", M_6588 = "M_6588", M_6620 = "M_6620", M_6621 = "M_6621";
    }
}
