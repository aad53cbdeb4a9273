using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;

namespace Siemens.SAF.Libraries.Infrastructure.BTrace
{
   public static class SLBTraceTool
   {
      /// <summary>
      /// Both name fields are captured here so the stack walk can skip frames that belong to this
      /// library.
      /// </summary>
      static SLBTraceTool()
      {
         _s_bHasBeenInitialized      = false;
         _defaultBTraceLabel         = null;
         _assemblyBTraceLabelDict    = new Dictionary<string, SLBTraceLabelHandler>();
         _strNameOfThisTracingClass = MethodBase.GetCurrentMethod().DeclaringType.FullName;
         _strNameOfThisAssembly = MethodBase.GetCurrentMethod().DeclaringType.Assembly.GetName().Name;
      }

      /// <summary>
      /// Returns true at once if already initialized; on bad arguments nothing is configured and
      /// false is returned. Not guarded by a lock, so concurrent first calls may both initialize.
      /// </summary>
      public static bool CheckAndInitializeBTrace(string traceName, string shmName, int shmKbSize)
      {
         if(IsInitialized())
            { return true; }

         // The default label is created only after the shared memory is configured, because
         // registering a label needs it.
         if(false == InitBTrace(traceName, shmName, shmKbSize))
         { return false; }
        
         CreateDefaultBTraceLabel();
         MarkAsInitialized();

         return true;
      }

      /// <summary>
      /// Before initialization and without a registered label for the caller, the label is null and
      /// the call does nothing.
      /// </summary>
      public static void Trace(SLBTraceLevelProvider lvl, string fmt, params int[] args)
      {
         SLBTraceLabelHandler label = GetBTraceLabel();
         if (label != null)
            label.Trace(lvl, fmt, args);
      }

        public static void TraceX(SLBTraceLevelProvider lvl, string fmt, params object[] args)
        {
            SLBTraceLabelHandler label = GetBTraceLabel();
            if (label != null)
                label.TraceX(lvl, fmt, args);
        }

        public static void Text(SLBTraceLevelProvider lvl, string fmt, params object[] args)
        {
            SLBTraceLabelHandler label = GetBTraceLabel();
            if (label != null)
                label.Text(lvl, fmt, args);
        }


        /// <summary>
        /// This function initializes the shared memory.
        /// The name of the trace server must not exceed 30 characters.
        /// The trace name is registered as process context and "main" as thread context.
        /// </summary>
        /// <param name="strTraceName">
        /// name of the creator process
        /// </param>
        /// <param name="strShmName"> 
        /// name of the shared memory segment, also used for the trace configuration ini file
        /// </param>
        /// <param name="nShmKbSize">
        /// size of the shared memory in KB
        /// </param>
        private static bool InitBTrace(string strTraceName, string strShmName, int nShmKbSize)
        {
            // verification of arguments
            if(string.IsNullOrEmpty(strTraceName) || string.IsNullOrEmpty(strShmName) || nShmKbSize <= 0)
            {
                return false;
            }

            // Because we use more than one shared memory each SHM gets its actual trace configuration file 
            string strPathAndNameOfIniFile = strShmName + ".ini";

            // The ini name is lowercased and stripped of spaces, e.g. "My Shm" becomes
            // "myshm.ini".
            strPathAndNameOfIniFile = strPathAndNameOfIniFile.ToLower();
            strPathAndNameOfIniFile = strPathAndNameOfIniFile.Replace(" ", string.Empty);

            // the function takes the size of the SHM in bytes 
            nShmKbSize = nShmKbSize * 1024;

            // Zero for max labels, messages, string, event and contexts; what zero means is up to
            // the DLL.
            SLBTraceConfigurator.Init(strTraceName, strPathAndNameOfIniFile, strShmName, nShmKbSize, 0, 0, 0, 0, 0);
            SLBTraceConfigurator.SetProcessName(strTraceName);
            SLBTraceConfigurator.SetThreadName("main");

            return true;
        }   
  
        private static bool IsInitialized()
        {
            return _s_bHasBeenInitialized;
        }

        private static void MarkAsInitialized()
        {
            _s_bHasBeenInitialized = true;
        }

        private static void CreateDefaultBTraceLabel()
        {
            if(null == _defaultBTraceLabel)
            {
                // The default label is named after the first assembly that initializes tracing and
                // has limit Inf, so T1 to T3 are skipped there.
                _defaultBTraceLabel = new SLBTraceLabelHandler(GetNameOfCallingAssembly(), SLBTraceLimitEnum.Inf);
            }
        }

        /// <summary>
        /// Registers a label only once per assembly; a later call with another limit is ignored.
        /// The dictionary is locked, as the trace methods read it from other threads.
        /// </summary>
        public static void CreateAssemblyBTraceLabel(SLBTraceLimitEnum defaultLimit)
        {
            string assemblyName = GetNameOfCallingAssembly();

            lock(_assemblyBTraceLabelDictLocker)
            {
                if(false == _assemblyBTraceLabelDict.ContainsKey(assemblyName))
                {
                    _assemblyBTraceLabelDict.Add(assemblyName, new SLBTraceLabelHandler(assemblyName, defaultLimit));
                }
            }
        }

        private static SLBTraceLabelHandler GetBTraceLabel()
        {
            string assemblyName   = GetNameOfCallingAssembly();
            SLBTraceLabelHandler label      = null; 

            lock(_assemblyBTraceLabelDictLocker)
            {
                if(false == _assemblyBTraceLabelDict.TryGetValue(assemblyName, out label))
                {
                    label = _defaultBTraceLabel;
                }
            }
            
            return label;
        }

        /// <summary>
        /// Walks the stack from the innermost frame and returns the first frame whose type is
        /// neither this class nor in this assembly. Returns "???" if none is found.
        /// </summary>
        private static string GetNameOfCallingAssembly()
        {
            StackTrace stackTrace = new StackTrace(true);
            	
            for (int iFrame = 0; iFrame <  stackTrace.FrameCount;  iFrame++)
            {
            	MethodBase methodBase = stackTrace.GetFrame(iFrame).GetMethod();
            	// DeclaringType can be null for dynamic or global methods, which would throw here.
            	String     classNameWithNameSpace = methodBase.DeclaringType.FullName;
            	String     currentAssemblyName = methodBase.DeclaringType.Assembly.GetName().Name;

            	if ((classNameWithNameSpace !=  _strNameOfThisTracingClass) && 
                (currentAssemblyName != _strNameOfThisAssembly))
            	{
            		return methodBase.DeclaringType.Assembly.GetName().Name;       
            	}
            }

            return "???"; 
        }


        private static SLBTraceLabelHandler _defaultBTraceLabel;
        private static Dictionary<string, SLBTraceLabelHandler> _assemblyBTraceLabelDict;
        private static readonly object _assemblyBTraceLabelDictLocker = new object();

        private static string _strNameOfThisTracingClass;
        private static string _strNameOfThisAssembly;

        private static bool _s_bHasBeenInitialized;

   }
}
