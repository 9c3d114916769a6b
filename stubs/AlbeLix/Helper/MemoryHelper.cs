// Stand-in for the vendor's common library: gives unused memory back.
using System;

namespace AlbeLix.Helper
{
    public static class MemoryHelper
    {
        /// <summary>Collects all garbage, finalizers included, so the freed memory can be returned.</summary>
        public static void UseMemoryTrick()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }
    }
}
