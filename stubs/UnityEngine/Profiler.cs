// Stand-in for Unity's Profiler: samples only need to pair up (an EndSample with none open is
// logged as an error, as Unity does); the used heap is the process's working set.
using System;

namespace UnityEngine
{
    public static class Profiler
    {
        static int open;

        public static uint usedHeapSize { get { return (uint)Math.Min(uint.MaxValue, Environment.WorkingSet); } }

        public static void BeginSample(string name) { open++; }

        public static void EndSample()
        {
            if (open == 0) { Debug.LogError("Non matching Profiler.EndSample (BeginSample and EndSample count must match)"); return; }
            open--;
        }
    }
}
