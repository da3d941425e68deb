// Stand-in for UnityEngine.Profiling.Profiler: memory figures of this process's managed heap.
using System;

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        public static uint usedHeapSize { get { return (uint)Math.Min(uint.MaxValue, GC.GetTotalMemory(false)); } }

        public static uint GetTotalAllocatedMemory() { return (uint)Math.Min(uint.MaxValue, GC.GetTotalMemory(false)); }

        public static long GetTotalReservedMemoryLong() { return GC.GetGCMemoryInfo().HeapSizeBytes; }
    }
}
