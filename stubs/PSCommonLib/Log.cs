/*
 * Stand-in for WeldeMex.PSCommonLib.Log and WeldeMex.PSCommonLib.ErrorManager (the maker's
 * logging, not to be had): entries are appended to a log file, appSettings "logFile" or
 * WelleRix.log in the application folder.
 */
using System;
using System.Configuration;
using System.IO;

namespace WeldeMex.PSCommonLib.Log
{
    public enum MessageType { DEBUG_INFO, ERROR, EXCEPTION, Error, Exception, Exclamation, Fail }

    public enum Media { Colorful, DBLOG }

    public static class LogController
    {
        private static readonly object Gate = new object();

        public static string LogFilePath => ConfigurationManager.AppSettings["logFile"]
            ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WelleRix.log");

        public static void LogFileLog(string message, string details, MessageType messageType)
            => Write($"{messageType}\t{message}\t{details}");

        public static void LogMessage(string source, string message, MessageType messageType, Media media)
            => Write($"{messageType}\t{source}\t{message}\t{media}");

        public static void Write(string entry)
        {
            lock (Gate)
            {
                File.AppendAllText(LogFilePath, $"{DateTime.Now:O}\t{entry}{Environment.NewLine}");
            }
        }
    }
}

namespace WeldeMex.PSCommonLib.ErrorManager
{
    using WeldeMex.PSCommonLib.Log;

    public static class ErrorManager
    {
        public static string SMTPServer { get; set; }
        public static Media LogMedia { get; set; }
        public static string WebMasterEmailAddress { get; set; }
        public static string CriticalErrorEmailAddress { get; set; }

        public static void LogError(Exception ex) => LogController.LogFileLog(ex.Message, ex.ToString(), MessageType.EXCEPTION);
    }
}
