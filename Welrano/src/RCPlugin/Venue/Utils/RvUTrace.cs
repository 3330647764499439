/*
 * Writes trace messages to an optional local log file and passes each one on to UTrace.TraceOut at
 * the same level. The static constructor reads the on/off switch and the file path from
 * Settings.Registry. Each Critical, Error and Info overload first hands the exception message or
 * formatted text to Write, which opens the file on first use while logging is enabled, and then
 * forwards its original arguments. Changing LogFile closes and deletes an open file, and the next
 * Write opens the new path.
 */
using System;
using System.Reflection;
using System.Diagnostics;
using System.IO;
using System.Security;

using UTrace = Framework;
using SettingsAndPrefs;

namespace Welrano.RCPlugin.Venue.Utils
{
    internal class RvUTrace
    {

        protected static bool m_LogEnabled;
        protected static string m_LogFile;
        /// <summary>
        /// Shared by every caller; stays null until the first enabled Write, and again after Close
        /// or a failed Open.
        /// </summary>
        protected static StreamWriter m_LogWriter;

        public static bool LogEnabled
        {
            get { return RvUTrace.m_LogEnabled; }
            set { RvUTrace.m_LogEnabled = value; }
        }
        public static string LogFile
        {
            get { return RvUTrace.m_LogFile; }
            set
            {
                // Setting the same path does nothing, so an open writer keeps its file.
                if (RvUTrace.m_LogFile.Equals(value))
                    return;

                //Remove the text listner to allow the log file to be used.
                Debug.Listeners.Remove(RvUTrace.m_LogFile);
                // The old file is deleted only when a writer had it open; a failed delete is
                // logged as info and the path still changes.
                if (RvUTrace.m_LogWriter != null)
                {
                    Close();
                    try
                    {
                        File.Delete(RvUTrace.m_LogFile);
                    }
                    catch (IOException ioEx)
                    {
                        UTrace.UTrace.TraceOut.Info(ioEx);
                    }
                    catch (UnauthorizedAccessException uaEx)
                    {
                        UTrace.UTrace.TraceOut.Info(uaEx);
                    }

                }
                // Nothing is reopened here; the next Write opens the new path.
                RvUTrace.m_LogFile = value;
            }

        }

        /// <summary>
        /// Creates a missing parent folder and an empty file, then opens a writer with
        /// StreamWriter(path), which overwrites any earlier content; AutoFlush sends each line to
        /// disk at once. Each caught exception is logged to TraceOut and swallowed, leaving
        /// m_LogWriter null.
        /// </summary>
        private static void Open()
        {
            try
            {
                if (!File.Exists(RvUTrace.m_LogFile))
                {
                    DirectoryInfo dir = Directory.GetParent(RvUTrace.m_LogFile);
                    if (!dir.Exists)
                        dir.Create();
                    FileStream fs = File.Create(RvUTrace.m_LogFile);
                    fs.Close();
                }
                RvUTrace.m_LogWriter = new StreamWriter(RvUTrace.m_LogFile);
                RvUTrace.m_LogWriter.AutoFlush = true;
            }
            catch (UnauthorizedAccessException uaEx)
            {
                UTrace.UTrace.TraceOut.Error(uaEx);
            }
            catch (ArgumentNullException argNulEx)
            {
                UTrace.UTrace.TraceOut.Error(argNulEx);
            }
            catch (DirectoryNotFoundException dirNotFoundEx)
            {
                UTrace.UTrace.TraceOut.Error(dirNotFoundEx);
            }
            catch (PathTooLongException path2LongEx)
            {
                UTrace.UTrace.TraceOut.Error(path2LongEx);
            }
            catch (IOException ioEx)
            {
                UTrace.UTrace.TraceOut.Error(ioEx);
            }
            catch (SecurityException securEx)
            {
                UTrace.UTrace.TraceOut.Error(securEx);
            }

        }

        /// <summary>
        /// Does nothing when no writer is open; afterwards the next enabled Write reopens the file.
        /// </summary>
        private static void Close()
        {
            if (RvUTrace.m_LogWriter != null)
            {
                RvUTrace.m_LogWriter.Close();
                RvUTrace.m_LogWriter = null;
            }

        }

        /// <summary>
        /// Does nothing while logging is off; a failed Open drops only this line and is retried on
        /// the next call. Each line starts with the executing assembly's simple name, the part of
        /// FullName before the first comma, then " : " and the text.
        /// </summary>
        private static void Write(string trace)
        {
            if (LogEnabled)
            {
                if (RvUTrace.m_LogWriter == null)
                    Open();
                if (RvUTrace.m_LogWriter != null)
                {
                    RvUTrace.m_LogWriter.WriteLine(Assembly.GetExecutingAssembly().FullName.Split(',')[0] +
                                                       " : " + trace);
                }
            }
        }

        static RvUTrace()
        {
            // Any nonzero EnableErrorLog turns logging on; the file waits until something is
            // written.
            RvUTrace.m_LogEnabled = (Settings.Registry.EnableErrorLog != 0) ? true : false;
            RvUTrace.m_LogFile = Settings.Registry.ErrorLogFile;
        }

        /// <summary>
        /// Each level writes to the file before forwarding, and the exception overloads put only
        /// ex.Message in the file.
        /// </summary>
        public static void Critical(Exception ex)
        {
            RvUTrace.Write(ex.Message);
            UTrace.UTrace.TraceOut.Critical(ex);
        }
        public static void Critical(UTrace.UTrace.ETraceInfo eLogInfo, Exception ex)
        {
            RvUTrace.Write(ex.Message);
            UTrace.UTrace.TraceOut.Critical(eLogInfo, ex);
        }

        /// <summary>
        /// String.Format runs here, so the file gets the filled-in text, while TraceOut receives
        /// the format and arguments separately; a format string it rejects throws before anything
        /// is forwarded.
        /// </summary>
        public static void Critical(string format, params object[] arg)
        {
            RvUTrace.Write(String.Format(format, arg));
            UTrace.UTrace.TraceOut.Critical(format, arg);
        }
        public static void Critical(UTrace.UTrace.ETraceInfo eLogInfo, string format, params object[] arg)
        {
            RvUTrace.Write(String.Format(format, arg));
            UTrace.UTrace.TraceOut.Critical(eLogInfo, format, arg);
        }

        public static void Error(Exception ex)
        {
            RvUTrace.Write(ex.Message);
            UTrace.UTrace.TraceOut.Error(ex);
        }
        public static void Error(UTrace.UTrace.ETraceInfo eLogInfo, Exception ex)
        {
            RvUTrace.Write(ex.Message);
            UTrace.UTrace.TraceOut.Error(eLogInfo, ex);
        }

        public static void Error(string format, params object[] arg)
        {
            RvUTrace.Write(String.Format(format, arg));
            UTrace.UTrace.TraceOut.Error(format, arg);
        }

        public static void Error(UTrace.UTrace.ETraceInfo eLogInfo, string format, params object[] arg)
        {
            RvUTrace.Write(String.Format(format, arg));
            UTrace.UTrace.TraceOut.Error(eLogInfo, format, arg);
        }


        /// <summary>
        /// Info follows the same order as Critical and Error: file first, then the matching
        /// TraceOut.Info call.
        /// </summary>
        public static void Info(Exception ex)
        {
            RvUTrace.Write(ex.Message);
            UTrace.UTrace.TraceOut.Info(ex);
        }
        public static void Info(UTrace.UTrace.ETraceInfo eLogInfo, Exception ex)
        {
            RvUTrace.Write(ex.Message);
            UTrace.UTrace.TraceOut.Info(eLogInfo, ex);
        }

        public static void Info(string format, params object[] arg)
        {
            RvUTrace.Write(String.Format(format, arg));
            UTrace.UTrace.TraceOut.Info(format, arg);
        }
        public static void Info(UTrace.UTrace.ETraceInfo eLogInfo, string format, params object[] arg)
        {
            RvUTrace.Write(String.Format(format, arg));
            UTrace.UTrace.TraceOut.Info(eLogInfo, format, arg);
        }
    }
}
