using System;
using Siemens.SAF.Libraries.Infrastructure.BTrace;
/// <summary>
/// The SLBTracer class is a static facade for tracing via btrace32.dll.
/// It forwards all calls to SLBTraceTool, which selects the trace label
/// of the calling assembly.
/// </summary>
namespace Siemens.SAF.Libraries.Infrastructure.BTrace
{
    public static class SLBTracer
    {
       /// <summary>  
       /// This function sends the message and formats a given text string   
       /// with additional format specifications.
       /// SLBTracer.Trace(SLBTraceLevelProvider.Inf(),"This is my error message",ex.ErrorCode);
       /// </summary>  
       /// <param name="lvl">Trace Warnings, Errors, Void, etc </param>  
       /// <param name="fmt">Text of formatted message With, format specifications </param>  

       public static void Trace(SLBTraceLevelProvider lvl, string fmt, params int[] args)
       {
          // The calling assembly is found by walking the stack, so extra wrapper layers in other
          // assemblies would change which label is used.
          SLBTraceTool.Trace(lvl,fmt, args);
       }

        /// <summary>
        /// Accepts Int32, Int64, double and float arguments; other types are silently dropped.
        /// </summary>
        public static void TraceX(SLBTraceLevelProvider lvl, string fmt, params object[] args)
        {
            SLBTraceTool.TraceX(lvl,fmt, args);
        }

        /// <summary>
        /// Formats the text in managed code with String.Format and sends it as a plain text
        /// message.
        /// </summary>
        public static void Text(SLBTraceLevelProvider lvl, string fmt, params object[] args)
        {
            SLBTraceTool.Text(lvl, fmt, args);
        }
             

    }
}
