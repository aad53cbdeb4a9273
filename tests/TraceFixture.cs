/*
 * Initializes tracing once for the test class: three calls, each with one empty or zero argument,
 * keep their results before the real call, and Records reads the segment file back as lines.
 */
using System.IO;
using Siemens.SAF.Libraries.Infrastructure.BTrace;

namespace Tests
{
   /// <summary>
   /// Tracing is initialized once per process: first with each bad argument, then for real.
   /// </summary>
   public sealed class TraceFixture
   {
      public const string Segment = "/dev/shm/Tests Shm";

      public readonly bool[] BadArgumentResults;
      public readonly bool FirstResult;

      public TraceFixture()
      {
         BadArgumentResults = new[] { SLBTraceTool.CheckAndInitializeBTrace("", "Tests Shm", 64),
                                      SLBTraceTool.CheckAndInitializeBTrace("Tests", "", 64),
                                      SLBTraceTool.CheckAndInitializeBTrace("Tests", "Tests Shm", 0) };
         FirstResult = SLBTraceTool.CheckAndInitializeBTrace("Tests", "Tests Shm", 64);
      }

      public static string[] Records()
      {
         // Zero bytes fill the unwritten rest of the segment, so they are trimmed before
         // splitting.
         return File.ReadAllText(Segment).TrimEnd('\0').Split('\n');
      }
   }
}
