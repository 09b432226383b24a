namespace WBizLogics
{
    /// <summary>Names of the tables and columns the SQL is built from.</summary>
    public static partial class CConstants
    {
    }
}
