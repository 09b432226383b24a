namespace WBizLogics
{
    /// <summary>A redlined BOM line of a change request (REDLINE_BOM_DTL).</summary>
    public class CRedlineBOMDtl
    {
        /// <summary>REDLINE_BOM_DTL.ITEM_MODE; the order is the order the lines are applied in.</summary>
        public enum ModeOfCall { Add = 0, Edit = 1, Update = 2, Delete = 3 }
    }
}
