/*
 * MasterId picks the master list to read for the session Token.
 */
namespace Nucleus_GateWay.Masters
{
    public class GetMasterDataRequest
    {
        public int MasterId;
        public string Token;
    }
}
