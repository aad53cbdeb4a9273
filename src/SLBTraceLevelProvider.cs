/*
 * Builds the level argument for every trace call: each factory pairs a fixed limit value with the
 * caller's source file and line, which the compiler supplies through caller-info attributes. The
 * label handler skips the call when the label's current limit is below Value. Otherwise it uses
 * File and Line to register and cache the message once per call site.
 */
using System;
using System.Runtime.CompilerServices;

namespace Siemens.SAF.Libraries.Infrastructure.BTrace
{
    public sealed class SLBTraceLevelProvider
    {
        public Int32 Value;
        public String File;
        public Int32 Line;
        /// <summary>
        /// Private, so instances come only from the factories below.
        /// </summary>
        private SLBTraceLevelProvider(SLBTraceLimitEnum value, String file, Int32 line)
        {
            this.Value = (Int32)value;
            this.File = file;
            this.Line = line;
        }

        /// <summary>
        /// When called without arguments, the compiler inserts this call site's path and line.
        /// </summary>
        public static SLBTraceLevelProvider SysErr([CallerFilePath] String file = "", [CallerLineNumber] Int32 line = 0)
        {
            return new SLBTraceLevelProvider(SLBTraceLimitEnum.SysErr, file, line);
        }

        public static SLBTraceLevelProvider SysWrn([CallerFilePath] String file = "", [CallerLineNumber] Int32 line = 0)
        {
            return new SLBTraceLevelProvider(SLBTraceLimitEnum.SysWrn, file, line);
        }

        public static SLBTraceLevelProvider SysMsg([CallerFilePath] String file = "", [CallerLineNumber] Int32 line = 0)
        {
            return new SLBTraceLevelProvider(SLBTraceLimitEnum.SysMsg, file, line);
        }
        public static SLBTraceLevelProvider Err([CallerFilePath] String file = "", [CallerLineNumber] Int32 line = 0)
        {
            return new SLBTraceLevelProvider(SLBTraceLimitEnum.Err, file, line);
        }

        public static SLBTraceLevelProvider Wrn([CallerFilePath] String file = "", [CallerLineNumber] Int32 line = 0)
        {
            return new SLBTraceLevelProvider(SLBTraceLimitEnum.Wrn, file, line);
        }

        public static SLBTraceLevelProvider Inf([CallerFilePath] String file = "", [CallerLineNumber] Int32 line = 0)
        {
            return new SLBTraceLevelProvider(SLBTraceLimitEnum.Inf, file, line);
        }

        /// <summary>
        /// T1 to T3 carry the values 7 to 9, so they pass only when the label's limit reaches that
        /// value.
        /// </summary>
        public static SLBTraceLevelProvider T1([CallerFilePath] String file = "", [CallerLineNumber] Int32 line = 0)
        {
            return new SLBTraceLevelProvider(SLBTraceLimitEnum.T1, file, line);
        }

        public static SLBTraceLevelProvider T2([CallerFilePath] String file = "", [CallerLineNumber] Int32 line = 0)
        {
            return new SLBTraceLevelProvider(SLBTraceLimitEnum.T2, file, line);
        }

        public static SLBTraceLevelProvider T3([CallerFilePath] String file = "", [CallerLineNumber] Int32 line = 0)
        {
            return new SLBTraceLevelProvider(SLBTraceLimitEnum.T3, file, line);
        }
    }
}
