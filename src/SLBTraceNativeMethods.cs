using System;
using System.Runtime.InteropServices;

namespace Siemens.SAF.Libraries.Infrastructure.BTrace
{
   /// <summary>
   /// All entry points use Cdecl and take byte arrays holding zero-terminated single-byte strings.
   /// </summary>
   internal static class SLBTraceNativeMethods
   {        
      [DllImport(SLBTraceDefinitions.BTraceDllName, CallingConvention = CallingConvention.Cdecl)]
      public static extern int BTraceScript_LabelLimit(Int32 label_id);

      [DllImport(SLBTraceDefinitions.BTraceDllName, CallingConvention = CallingConvention.Cdecl)]
      public static extern int BTraceScript_RegFile(byte[] file);

      [DllImport(SLBTraceDefinitions.BTraceDllName, CallingConvention = CallingConvention.Cdecl)]
      public static extern int BTraceScript_RegLabel(byte[] name, Int32 limit);

      [DllImport(SLBTraceDefinitions.BTraceDllName, CallingConvention = CallingConvention.Cdecl)]
      public static extern int BTraceScript_RegMsg(Int32 file_id, Int32 line, Int32 label_id, Int32 level, byte[] fmt);
        
      [DllImport(SLBTraceDefinitions.BTraceDllName, CallingConvention = CallingConvention.Cdecl)]
      public static extern int BTraceScript_RegTextMsg(Int32 file_id, Int32 line, Int32 label_id, Int32 level);

      [DllImport(SLBTraceDefinitions.BTraceDllName, CallingConvention = CallingConvention.Cdecl)]
      public static extern void BTraceScript_Trace(Int32 msg_id, Int32 cnt, IntPtr args);

      [DllImport(SLBTraceDefinitions.BTraceDllName, CallingConvention = CallingConvention.Cdecl)]
      public static extern void BTraceScript_Text(int msg_id, byte[] text, int len);
    
      /// <summary>
      /// Parameter order must match the native signature exactly, since all middle parameters are
      /// plain Int32.
      /// </summary>
      [DllImport(SLBTraceDefinitions.BTraceDllName, CallingConvention = CallingConvention.Cdecl)]
      public static extern void BTLib_ConfigSharedMem(
                                                byte[]   trace_name,       // name of the creator process or thread, max 30 Zeichen
                                                byte[]   ini_file,         // file name of the trace configuration
                                                byte[]   shm_name,         // file name of the shared memory segment
                                                Int32      buffer_size,    // size of the shared memory buffer
                                                Int32      attach,         // zero if no startup attach is allowed, nonzero otherwise
                                                Int32      overwrite_mode, // zero for "add_nocycle", nonzero for "cycle"
                                                Int32      max_labels,     // max number of different trace labels
                                                Int32      max_messages,   // max number of different trace messages
                                                Int32      string_size,    // size of the text buffer
                                                Int32      event_size,     // size of the event buffer
                                                Int32      max_contexts,   // size of the thread context directory
                                                byte[]   user_structs);  // list kind|size pairs terminated by zero
        
      [DllImport(SLBTraceDefinitions.BTraceDllName, CallingConvention = CallingConvention.Cdecl)]
      public static extern void BTrace_RegisterContext(byte[] name,       // name of the thread context
                                                       Int32 is_thread);  // 0 if process context, 1 if thread context
   }      
}
