using Siemens.SAF.Libraries.Infrastructure.BTrace;

namespace Example
{
   /// <summary>
   /// A caller's part: initializes tracing into a 64 KB segment, gives this assembly a label that
   /// lets messages up to T1 through, and traces.
   /// </summary>
   public static class Program
   {
      public static void Main()
      {
         SLBTraceTool.CheckAndInitializeBTrace("Demo", "Demo Shm", 64);
         SLBTraceTool.CreateAssemblyBTraceLabel(SLBTraceLimitEnum.T1);

         SLBTracer.Trace(SLBTraceLevelProvider.Inf(), "count %d of %d", 1, 2);
         SLBTracer.TraceX(SLBTraceLevelProvider.Wrn(), "int %d, long %lld, double %.2f", 7, 1234567890123L, 2.5);
         SLBTracer.Text(SLBTraceLevelProvider.T1(), "text made by {0}", "String.Format");
         SLBTracer.Trace(SLBTraceLevelProvider.T2(), "dropped, since T2 is above the label's limit");
      }
   }
}
