using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// Patches of content T, each in force during its timings. GetOngoingPatches lists, in file
    /// order, the patches with a timing that holds the given time.
    /// </summary>
    public class PatchingSchedule<T>
    {
        public List<Patch<T>> patches = new List<Patch<T>>();

        public class Patch<TContent>
        {
            public List<Timing> timings;
            public TContent patchContent;
        }

        public class OngoingPatch
        {
            public T patchContent;
            public Timing.Range timeRange;
        }

        public List<OngoingPatch> GetOngoingPatches(DateTime utcNow)
        {
            var result = new List<OngoingPatch>();
            foreach (var patch in patches)
            {
                foreach (var timing in patch.timings)
                {
                    DateTime end;
                    if (timing.IsOngoing(utcNow, out end))
                    {
                        result.Add(new OngoingPatch { patchContent = patch.patchContent, timeRange = new Timing.Range { end = end } });
                        break;
                    }
                }
            }
            return result;
        }
    }
}
