using System;

namespace Shared
{
    /// <summary>Requests to the caller's user interface; the caller subscribes to carry them out.</summary>
    public static class UIOperations
    {
        public enum ExpViewOprTypes { REFRESH_EXPLORER }

        public static event Action<ExpViewOprTypes> ExplorerViewRequested;

        public static void ExplorerViewOperations(ExpViewOprTypes eOperation)
        {
            ExplorerViewRequested?.Invoke(eOperation);
        }
    }
}
