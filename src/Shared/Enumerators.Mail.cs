namespace Shared
{
    public partial class NucleusEnumerators
    {
        public class Mail
        {
            /// <summary>The operations of the mail gateway (Nucleus_GateWay.cMail).</summary>
            public enum Operations { Add, Modify }
        }
    }
}
