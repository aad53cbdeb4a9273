/*
 * Checks the tracing library by calling it and reading back the records it leaves in the shared
 * segment file. The fixture does the single initialization; each test then traces and searches
 * TraceFixture.Records for the exact line, whose place field NextPlace builds from the test's own
 * source position.
 */
using System.IO;
using System.Runtime.CompilerServices;
using Siemens.SAF.Libraries.Infrastructure.BTrace;
using Xunit;

namespace Tests
{
   /// <summary>
   /// One test a job of the library, each reading the records the stand-in left in the segment.
   /// </summary>
   public class TracingTests : IClassFixture<TraceFixture>
   {
      private readonly TraceFixture _fixture;

      public TracingTests(TraceFixture fixture)
      {
         _fixture = fixture;
      }

      /// <summary>
      /// The file and line of the line below the caller, as a record names them.
      /// </summary>
      private static string NextPlace([CallerFilePath] string file = "", [CallerLineNumber] int line = 0)
      {
         // Adding one gives the line of the trace call written directly after each NextPlace call
         // in the tests below.
         return file + ":" + (line + 1);
      }

      [Fact]
      public void InitializeRejectsBadArgumentsThenConfiguresTheSegment()
      {
         Assert.Equal(new[] { false, false, false }, _fixture.BadArgumentResults);
         Assert.True(_fixture.FirstResult);
         Assert.Equal(64 * 1024, new FileInfo(TraceFixture.Segment).Length);
         // The configuration record comes first, and its size field is 64 times 1024, which is
         // 65536.
         Assert.Equal("config Tests testsshm.ini Tests Shm 65536", TraceFixture.Records()[0]);
         // A repeated initialization with the same arguments still returns true.
         Assert.True(SLBTraceTool.CheckAndInitializeBTrace("Tests", "Tests Shm", 64));
      }

      [Fact]
      public void AssemblyLabelReplacesTheDefaultLimit()
      {
         // Raising this assembly's limit to T3 is what lets the T2 trace below be recorded.
         SLBTraceTool.CreateAssemblyBTraceLabel(SLBTraceLimitEnum.T3);
         string place = NextPlace();
         SLBTracer.Trace(SLBTraceLevelProvider.T2(), "assembly label lets T2 through");

         Assert.Contains("Tests/main tests 8 " + place + " assembly label lets T2 through", TraceFixture.Records());
      }

      [Fact]
      public void TraceFormatsIntsAndReusesTheMessageOfItsLine()
      {
         string place = "";
         // Both passes trace from one call line with different formats, yet both expected records
         // use the first format, so the message is tied to the line.
         for (int i = 1; i <= 2; i++)
         {
            place = NextPlace();
            SLBTracer.Trace(SLBTraceLevelProvider.Err(), i == 1 ? "trace %d of %d" : "another format %d", i, 2);
         }

         string[] records = TraceFixture.Records();
         Assert.Contains("Tests/main tests 4 " + place + " trace 1 of 2", records);
         Assert.Contains("Tests/main tests 4 " + place + " trace 2 of 2", records);
      }

      [Fact]
      public void TraceXLaysOutEachSupportedTypeAndSkipsOthers()
      {
         string place = NextPlace();
         // The string argument is skipped rather than filling a specifier, so the last %d takes 9.
         SLBTracer.TraceX(SLBTraceLevelProvider.Wrn(), "tracex %d %lld %.1f %.2f %d", 5, 6000000000L, 1.5, 0.25f, "skipped", 9);

         Assert.Contains("Tests/main tests 5 " + place + " tracex 5 6000000000 1.5 0.25 9", TraceFixture.Records());
      }

      [Fact]
      public void TextIsFormattedWithStringFormat()
      {
         string place = NextPlace();
         SLBTracer.Text(SLBTraceLevelProvider.Inf(), "text {0} and {1}", "words", 3);

         Assert.Contains("Tests/main tests 6 " + place + " text words and 3", TraceFixture.Records());
      }

      [Fact]
      public void LabelDropsLevelsAboveItsLimit()
      {
         // A label of its own with limit Wrn lets Err through and drops Inf, and its records carry
         // the name levels.
         SLBTraceLabelHandler label = new SLBTraceLabelHandler("levels", SLBTraceLimitEnum.Wrn);
         string place = NextPlace();
         label.Trace(SLBTraceLevelProvider.Err(), "level rule kept");
         label.Trace(SLBTraceLevelProvider.Inf(), "level rule dropped");

         string[] records = TraceFixture.Records();
         Assert.Contains("Tests/main levels 4 " + place + " level rule kept", records);
         // Only the ending is matched, since a dropped message leaves no record at all.
         Assert.DoesNotContain(records, r => r.EndsWith("level rule dropped"));
      }
   }
}
