/*
 * Names the native library for all imports and the trace limits; a message is traced only if its
 * value is at most its label's limit.
 */
namespace Siemens.SAF.Libraries.Infrastructure.BTrace
{
   internal static class SLBTraceDefinitions
   {
      public const string BTraceDllName = "btrace32.dll";    
   }


   public enum SLBTraceLimitEnum
   { 
      Off     = 0,
      SysErr  = 1,
      SysWrn  = 2,
      SysMsg  = 3,
      Err     = 4,
      Wrn     = 5,
      Inf     = 6,
      T1      = 7,
      T2      = 8,
      T3      = 9
   }   
}
