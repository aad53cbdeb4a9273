using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;


namespace Siemens.SAF.Libraries.Infrastructure.BTrace
{  
   /// <summary>
   /// One native trace label. The file and message caches are static and shared by every label,
   /// keyed only by file and line.
   /// </summary>
   public sealed class SLBTraceLabelHandler
   {
      private static SortedDictionary<string, int> FileCache;
      private static SortedDictionary<int, int> MsgCache;
      private int LabelID;

      public SLBTraceLabelHandler(string name, SLBTraceLimitEnum limit)
      {
         // Lazy creation under the file cache lock, which the trace methods take before they read
         // either cache.
         lock(_fileCacheLocker)
         {
            if (FileCache == null)
              { 
                  FileCache = new SortedDictionary<string,int>();
                  MsgCache = new SortedDictionary<int, int>();
                  
              }
         }

         LabelID = SLBTraceNativeMethods.BTraceScript_RegLabel(SLUniCodeToAsciiConverter.Char(name), (int)limit);
      }

      ////// traceing methods //////
      // for more information about the signature 
      // of NativeMethods.BTraceScript_taceing methods please see "BTrace for Shared Memory Manual 1.9 Rev A". 
      public void Trace(SLBTraceLevelProvider lvl, string fmt, params int[] args)
      {
         // Higher level values are more verbose; the message is dropped when its level exceeds the
         // label's current limit, read anew on every call.
         if (SLBTraceNativeMethods.BTraceScript_LabelLimit(LabelID) < lvl.Value) 
            return;

         int nFileID, nLineAndFileID, nMsgID  = 0;

         lock(_fileCacheLocker)
         {
            // Ist die Datei bereits registriert?
            if (!FileCache.TryGetValue(lvl.File, out nFileID))
            {
               nFileID = SLBTraceNativeMethods.BTraceScript_RegFile(SLUniCodeToAsciiConverter.Char(lvl.File));
               // vorgelegte Datei registrieren
               FileCache.Add(lvl.File, nFileID);
            }
         }

         // The key assumes the line fits in 16 bits; e.g. file 3, line 120 gives 0x30078. A line
         // of 65536 or more overlaps the file bits.
         nLineAndFileID = (nFileID << 16) | lvl.Line;
         lock(_msgCacheLocker)
         {  
            // Ist der Trace-Aufruf bereits registriert?
            if (!MsgCache.TryGetValue(nLineAndFileID, out nMsgID))
            {
               // vorgelegten Trace-Aufruf registrieren
               nMsgID = SLBTraceNativeMethods.BTraceScript_RegMsg(nFileID, lvl.Line, LabelID, lvl.Value, SLUniCodeToAsciiConverter.Char(fmt));
               // The first call at a file and line fixes the format and level; later calls from
               // the same place reuse that message ID even if fmt differs.
               MsgCache.Add(nLineAndFileID, nMsgID);
            }
         }
         // Four bytes per int32 argument. With no arguments, zero bytes are allocated and a count
         // of 0 is passed.
         IntPtr ptrArgs = Marshal.AllocHGlobal(args.Length * 4);
         // c# interpretiert 'int' als 'int 32'    
         Marshal.Copy(args, 0, ptrArgs, args.Length);

         // The buffer is freed only after the native call returns; if that call throws, the memory
         // leaks.
         SLBTraceNativeMethods.BTraceScript_Trace(nMsgID, args.Length, ptrArgs);

         Marshal.FreeHGlobal(ptrArgs);  
      }
       
        public void TraceX(SLBTraceLevelProvider lvl, string fmt, params object[] args)
        {
            if (SLBTraceNativeMethods.BTraceScript_LabelLimit(LabelID) < lvl.Value)
                return;

            int nFileID, nLineAndFileID, nMsgID = 0;

            lock (_fileCacheLocker)
            {
                // Ist die Datei bereits registriert?
                if (!FileCache.TryGetValue(lvl.File, out nFileID))
                {
                    nFileID = SLBTraceNativeMethods.BTraceScript_RegFile(SLUniCodeToAsciiConverter.Char(lvl.File));
                    // vorgelegte Datei registrieren
                    FileCache.Add(lvl.File, nFileID);
                }
            }

            nLineAndFileID = (nFileID << 16) | lvl.Line;
            lock (_msgCacheLocker)
            {
                // Ist der Trace-Aufruf bereits registriert?
                if (!MsgCache.TryGetValue(nLineAndFileID, out nMsgID))
                {
                    // vorgelegten Trace-Aufruf registrieren
                    nMsgID = SLBTraceNativeMethods.BTraceScript_RegMsg(nFileID, lvl.Line, LabelID, lvl.Value, SLUniCodeToAsciiConverter.Char(fmt));
                    MsgCache.Add(nLineAndFileID, nMsgID);
                }
            }

            // 64 bytes fit sixteen 32-bit slots; an Int64 or double takes two slots and an Int32
            // one.
            IntPtr ptrArgs = Marshal.AllocHGlobal(8 * 8);   // maximal 8 Paremeter mit je 8 Byte, so kann ein double Wert auf den Zeiger gelegt werden
            int[] val32 = new int[1];
            long[] val64 = new long[1];
            double[] valDouble = new double[1];

            int Offset = 0;
            for (int i = 0; i < args.Length; i++)
            {
                // Stops before a 64-bit value would pass slot 16. An Int32 that would fit the last
                // slot is also skipped.
                if (Offset + 2 > 16)    // Puffer voll, weitere Parameter werden ignoriert
                    break;

                if (args[i] is Int32)
                {
                    val32[0] = (Int32)args[i];
                    Marshal.Copy(val32, 0, ptrArgs + (Offset*4), 1);  // 1(32-Bit)-Argument wird ohne Casting in den String verarbeitet
                    Offset += 1;
                }
                else if (args[i] is Int64)
                {
                    val64[0] = (Int64)args[i];
                    Marshal.Copy(val64, 0, ptrArgs+(Offset*4), 1);       // 1(64-Bit)-Argument wird ohne Casting in den String verarbeitet
                    Offset += 2;                                                   // es wird ein Paremeter in 64 Bit an den BTRACE weitergegeben, 
                                                                                   // deshalb muss der Zeiger um 2 32-Bit-Bereiche verschoben werden
                }
                else if (args[i] is double)
                {
                    valDouble[0] = (Double)args[i];     // Cast fuer double
                    Marshal.Copy(valDouble, 0, ptrArgs + (Offset * 4), 1);
                    Offset += 2;
                }
                else if (args[i] is float)
                {
                    // A float is widened to double and takes two slots like a double.
                    valDouble[0] = (float)args[i];     // Cast fuer double
                    Marshal.Copy(valDouble, 0, ptrArgs + (Offset * 4), 1);
                    Offset += 2;
                }
            }

            // Passes the count of 32-bit slots used, not the number of arguments, e.g. one int and
            // one double give 3.
            SLBTraceNativeMethods.BTraceScript_Trace(nMsgID, Offset, ptrArgs);

            Marshal.FreeHGlobal(ptrArgs);
        }

        public void Text(
    SLBTraceLevelProvider lvl,
    string fmt,
    params object[] args)
        {
            if (SLBTraceNativeMethods.BTraceScript_LabelLimit(LabelID) < lvl.Value)
                return;

            Int32 nFileID = 0, nLineAndFileID, nMsgID = 0;

            lock (_fileCacheLocker)
            {
                // Ist die Datei bereits registriert?
                if (!FileCache.TryGetValue(lvl.File, out nFileID))
                {
                    nFileID = SLBTraceNativeMethods.BTraceScript_RegFile(SLUniCodeToAsciiConverter.Char(lvl.File));
                    // vorgelegte Datei registrieren
                    FileCache.Add(lvl.File, nFileID);
                }
            }

            nLineAndFileID = (nFileID << 16) | lvl.Line;
            lock (_msgCacheLocker)
            {
                // Ist der Trace-Aufruf bereits registriert?
                if (!MsgCache.TryGetValue(nLineAndFileID, out nMsgID))
                {
                    // vorgelegten Trace-Aufruf registrieren
                    nMsgID = SLBTraceNativeMethods.BTraceScript_RegTextMsg(nFileID, lvl.Line, LabelID, lvl.Value);
                    MsgCache.Add(nLineAndFileID, nMsgID);
                }
            }

            //text string
            byte[] buffer = SLUniCodeToAsciiConverter.Char(String.Format(fmt, args)); // specify format string
            // The length counts the trailing zero byte.
            SLBTraceNativeMethods.BTraceScript_Text(nMsgID, buffer, buffer.Length);
        }

        private static readonly object _fileCacheLocker = new object();
        private static readonly object _msgCacheLocker = new object();
    }
}
