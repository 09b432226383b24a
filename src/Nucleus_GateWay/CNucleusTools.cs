using System;

namespace Nucleus_GateWay
{
    public static class CNucleusTools
    {
        /// <summary>
        /// The OBJECT_TYPE code of an object type name (Shared.Enumerators.Objects, e.g. "Parts" 2,
        /// case ignored); -1 for a name that is not an object type.
        /// </summary>
        public static int GetObjectTypeCode(string vsObjectType)
        {
            Shared.Enumerators.Objects eObject;
            return Enum.TryParse(vsObjectType.Trim(), true, out eObject) ? (int)eObject : -1;
        }
    }
}
