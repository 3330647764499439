/*
 * Formats messages at three levels and writes each one both to System.Diagnostics.Trace and,
 * appended, to a log file. Every Info, Error and Critical overload funnels into Write, which
 * builds the text, stamps it with the local time and level, and appends it under one lock shared
 * by all threads so lines from different threads do not interleave. The log path is worked out
 * from Settings.ApplicationDataPath on first use unless LogFile was set before, and any exception
 * raised while formatting or writing is swallowed.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Framework
{
    /// <summary>
    /// The program's tracer. Every part writes through UTrace.TraceOut; lines go to the debug
    /// trace and to Log\trace.log under the application data folder. Tracing never throws.
    /// </summary>
    public static class UTrace
    {
        /// <summary>
        /// Printed after the level in brackets; None and the overloads without this argument add
        /// nothing to the line.
        /// </summary>
        public enum ETraceInfo
        {
            None = 0,
            Method = 1,
            Thread = 2
        }

        public static class TraceOut
        {
            /// <summary>
            /// Guards directory creation and the file append together, so concurrent writers append
            /// whole lines one after another.
            /// </summary>
            private static readonly object s_lock = new object();
            private static string s_logFile;

            /// <summary>Log file; defaults to Log\trace.log under the application data folder.</summary>
            public static string LogFile
            {
                get
                {
                    // Computed once and then cached, so changing ApplicationDataPath after the
                    // first trace line does not move the log.
                    if (s_logFile == null)
                        s_logFile = Path.Combine(Path.Combine(SettingsAndPrefs.Settings.ApplicationDataPath, "Log"), "trace.log");
                    return s_logFile;
                }
                set { s_logFile = value; }
            }

            public static void Info(string format, params object[] args) { Write("Info", null, format, args); }
            /// <summary>
            /// The object goes in as the single argument to "{0}", so braces inside its text are
            /// not read as format items.
            /// </summary>
            public static void Info(object obj) { Write("Info", null, "{0}", new object[] { obj }); }
            public static void Info(ETraceInfo info, string format, params object[] args) { Write("Info", info, format, args); }
            /// <summary>
            /// Formatting an exception through "{0}" calls its ToString, which includes the type,
            /// message and stack trace.
            /// </summary>
            public static void Info(ETraceInfo info, Exception ex) { Write("Info", info, "{0}", new object[] { ex }); }

            public static void Error(string format, params object[] args) { Write("Error", null, format, args); }
            public static void Error(object obj) { Write("Error", null, "{0}", new object[] { obj }); }
            public static void Error(ETraceInfo info, string format, params object[] args) { Write("Error", info, format, args); }
            public static void Error(ETraceInfo info, Exception ex) { Write("Error", info, "{0}", new object[] { ex }); }

            public static void Critical(string format, params object[] args) { Write("Critical", null, format, args); }
            public static void Critical(object obj) { Write("Critical", null, "{0}", new object[] { obj }); }
            public static void Critical(ETraceInfo info, string format, params object[] args) { Write("Critical", info, format, args); }
            public static void Critical(ETraceInfo info, Exception ex) { Write("Critical", info, "{0}", new object[] { ex }); }

            private static void Write(string level, ETraceInfo? info, string format, object[] args)
            {
                try
                {
                    // With no arguments the format is used verbatim, so a message holding braces
                    // is not parsed; with arguments a null format counts as empty.
                    string text = (args == null || args.Length == 0) ? format : String.Format(format ?? String.Empty, args);
                    // For Error(ETraceInfo.Thread, "x") the line reads as the timestamp, then
                    // "[Error] Thread x".
                    string line = String.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}]{2} {3}", DateTime.Now, level,
                        info.HasValue && info.Value != ETraceInfo.None ? " " + info.Value : String.Empty, text);
                    Trace.WriteLine(line);
                    lock (s_lock)
                    {
                        // AppendAllText does not create missing folders, so the Log folder is made
                        // first; this does nothing when it already exists.
                        Directory.CreateDirectory(Path.GetDirectoryName(LogFile));
                        File.AppendAllText(LogFile, line + Environment.NewLine);
                    }
                }
                catch (Exception)
                {
                    // tracing must never break the caller
                }
            }
        }
    }
}
