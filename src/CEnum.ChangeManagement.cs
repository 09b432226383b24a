namespace WBizLogics
{
    /// <summary>The CEnum members of the change-management code (CChangeManagement).</summary>
    public static partial class CEnum
    {
        /// <summary>OBJECT_TYPE of CR_OBJECTS, CR_REQUESTS, REDLINE_CR_BOM_LINK and WBS_OBJECTS: parts 2, BOMs 8.</summary>
        public enum CMWF_TYPE { OBJECT_TYPE_PARTS = 2, OBJECT_TYPE_BOM = 8 }
        /// <summary>PART_STATUS / BOM_STATUS.</summary>
        public enum ObjectStatus { WIP = 0, Completed = 1, Released = 2 }
        public enum BomStatus { WIP = 0, Completed = 1, Released = 2 }
        /// <summary>CR_REQUESTS.REQUEST_STATUS of a request whose change request is being applied.</summary>
        public enum MetaRequestStatus { InProcess = 1 }
        /// <summary>CONFIG_CR.IS_BOM_REDLINE_ENABLED.</summary>
        public enum ConfigBOMRedlining { Disabled = 0, Enabled = 1 }
        /// <summary>The yes/no flags of CONFIG_CR and CONFIG_PART.</summary>
        public enum ConfigPart { No = 0, Yes = 1 }
        /// <summary>WBS_HEADER.STATUS of a WBS whose approval is running.</summary>
        public enum WorkFlowStatus { ApprovalInProcess = 1 }
        public enum BOMCategoryMode { Standard = BOMCategory.Standard, Material = BOMCategory.Material }
        public enum MetaCanProceed { No = 0, Yes = 1 }
        /// <summary>OBJECT_ATTRIBUTE_VALUES.OBJECT_TYPE.</summary>
        public enum OAVTypes { PART = 2 }
    }
}
