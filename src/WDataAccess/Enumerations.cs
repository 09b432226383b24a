namespace WDataAccess
{
    /// <summary>OBJECT_TYPE of DCN_OBJECTS: documents 0, parts 2, BOMs 8 (Shared.Enumerators.Objects).</summary>
    public enum EnumObjectType { PRODUCT_DOC = 0, PRODUCT_STRUCTURE = 2, BOM = 8 }

    /// <summary>Status of a checklist instance; 2 is approved.</summary>
    public enum EnumCheckOutStatus { APPROVED = 2 }
}
