/*
 * Holds table and column names as string constants, each equal to its own name. SQL built from
 * them spells the BOM, redline BOM, part, document and change-request names one way for all
 * callers.
 */
namespace WBizLogics
{
    /// <summary>Names of the tables and columns the SQL is built from.</summary>
    public static partial class CConstants
    {
        public const string BOM_DTL = "BOM_DTL";
        public const string BOM_STATUS = "BOM_STATUS";
        public const string CHILD_PART_ID = "CHILD_PART_ID";
        public const string COMP_BOM_CHILD_BOM_REL = "COMP_BOM_CHILD_BOM_REL";
        public const string COMP_BOM_CHILD_PART_REL = "COMP_BOM_CHILD_PART_REL";
        public const string COMP_BOM_PARENT_PART_NOT_REL = "COMP_BOM_PARENT_PART_NOT_REL";
        public const string DOC_INFO = "DOC_INFO";
        public const string DOC_STATUS = "DOC_STATUS";
        public const string HAS_DOC = "HAS_DOC";
        public const string IDOC_ID = "IDOC_ID";
        public const string IS_APPROVAL_REQD = "IS_APPROVAL_REQD";
        public const string IS_ASSEMBLY_DRIVEN = "IS_ASSEMBLY_DRIVEN";
        public const string IS_DESIGN_DRIVEN = "IS_DESIGN_DRIVEN";
        public const string LINK_TYPE = "LINK_TYPE";
        public const string PART_DOCUMENTS = "PART_DOCUMENTS";
        public const string PART_ID = "PART_ID";
        public const string PART_NO = "PART_NO";
        public const string PART_STATUS = "PART_STATUS";
        public const string REDLINE_BOM_DTL = "REDLINE_BOM_DTL";
    }
}
