namespace WBizLogics
{
    /// <summary>
    /// The CEnum members of the document where-used lists. Their numbers are the STATUS, OBJECT_TYPE
    /// and TRANS_* values the tables hold.
    /// </summary>
    public static partial class CEnum
    {
        /// <summary>CR_MST.STATUS.</summary>
        public enum ChangeRequestStatus { Open = 0, Forwarded = 1, Approved = 2, Rejected = 3, Submitted = 4, Closed = 5 }

        /// <summary>CR_OBJECTS / DCN_OBJECTS.OBJECT_TYPE: a document is object type 0.</summary>
        public enum CR_OBJECT_TYPE { DOCUMENT = 0 }

        /// <summary>DCN_MST.STATUS: 0 working copy, 1 open for review, 2 approved, 3 rejected.</summary>
        public enum DCNStatus { D_WORKINGCOPY = 0, D_OPEN = 1, D_APPROVED = 2, D_REJECTED = 3 }

        /// <summary>TRANSMITTAL_MST.TRANS_STATUS of a transmittal not yet released.</summary>
        public enum ToBeStatus { WorkInProcess = 0 }

        /// <summary>TRANSMITTAL_MST.TRANS_CATEGORY: 0 is a client transmittal, which gets return data.</summary>
        public enum ToBeCategory { EXTERNAL_TRANSMITTAL = 1, INTER_OFFICE_TRANSMITTAL = 2 }
    }
}
