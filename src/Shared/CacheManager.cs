using System.Data;

namespace Shared
{
    /// <summary>The caller's cache of master tables, read from the database on request.</summary>
    public class CacheManager
    {
        private Tools moTools;

        public CacheManager(ref Tools roTools)
        {
            moTools = roTools;
        }

        /// <summary>Fills roDs with the cached table (USER_MASTER: USER_MSTR); returns 1 on success, -1 on failure.</summary>
        public int GetFromCache(string vsCacheName, ref DataSet roDs, ref string rsErr)
        {
            string sTable = vsCacheName == "USER_MASTER" ? "USER_MSTR" : vsCacheName;
            return moTools.GetData(moTools.Native, new[] { "*,SELECT * FROM " + sTable }, ref roDs, ref rsErr);
        }
    }
}
