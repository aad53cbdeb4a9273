using System;


namespace Siemens.SAF.Libraries.Infrastructure.BTrace
{
   public sealed class SLBTraceConfigurator
   {
      // signature from BTrace Manual 
      // void BTLib_ConfigSharedMem( const char * trace_name,            // name of the creator process or thread
      //                             const char * ini_file,              // file name of the trace configuration
      //                             const char * shm_name,              // file name of the shared memory segment
      //                             int            buffer_size,         // size of the shared memory buffer
      //                             int            attach,           // zero if no startup attach is allowed, nonzero otherwise
      //                             int            overwrite_mode,   // zero for "add_nocycle", nonzero for "cycle"
      //                             int            max_labels,         // max number of different trace labels
      //                             int            max_messages,       // max number of different trace messages
      //                             int            string_size,        // size of the text buffer
      //                             int            event_size,         // size of the event buffer
      //                             int            max_contexts,       // size of the thread context directory
      //                             const char * user_structs);      // list kind|size pairs terminated by zero

      public static void Init(string trace_name, string ini_file, string shm_name, int shm_size,
                                               int max_labels,  int max_messages,  int string_size,
                                               int event_size,  int max_contexts)
      {
         // Attach and overwrite mode are always passed as 0. The user_structs list is the
         // zero-terminated list from the manual, here "\0\0" plus the trailing zero.
         SLBTraceNativeMethods.BTLib_ConfigSharedMem(SLUniCodeToAsciiConverter.Char(trace_name), SLUniCodeToAsciiConverter.Char(ini_file), SLUniCodeToAsciiConverter.Char(shm_name),
                                                     shm_size, 0, 0, max_labels, max_messages, string_size, event_size, max_contexts, SLUniCodeToAsciiConverter.Char("\0\0"));
       }


      // signature from BTrace Manual 
      // void BTrace_RegisterContext ( const char * name,               // name of the thread context
      //                               int            isThread);       // 0 if process context, 1 if thread context	

      public static void SetProcessName(string name)
      {
         // Registers the process context (is_thread 0).
         SLBTraceNativeMethods.BTrace_RegisterContext(SLUniCodeToAsciiConverter.Char(name), 0);
      }
      public static void SetThreadName(string name)
      {
         // Registers a thread context (is_thread 1); only called for "main" at initialization.
         SLBTraceNativeMethods.BTrace_RegisterContext(SLUniCodeToAsciiConverter.Char(name), 1);
      }
   }
}
