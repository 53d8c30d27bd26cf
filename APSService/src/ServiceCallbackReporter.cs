/*
 * Sends the messages and progress of an IReporter to a WCF duplex client through its callback
 * channel. The channel is taken from OperationContext.Current at construction, so an instance must
 * be created while a service operation is running, and each call does nothing if the channel is
 * null. Messages with a severity carry the APS id and an optional time; console colors are
 * converted to System.Drawing colors.
 */
using APSCommonUtils.Interfaces;
using System;
using System.Drawing;
using System.ServiceModel;

namespace APSService
{
    class ServiceCallbackReporter : IReporter
    {
        private IAPSServiceDuplexCallback callback;
        private string _apsid;

        public ServiceCallbackReporter(string ApsId)
        {
            callback = OperationContext.Current.GetCallbackChannel<IAPSServiceDuplexCallback>();
            _apsid = ApsId;
        }

        #region IReporter Members

        public void LogMessage(string message, ConsoleColor color, MessageSeverity.Severity messageSeverity, bool printTime)
        {
            var time = string.Empty;
            if (printTime)
            {
                time = DateTime.Now.ToShortTimeString() + " - ";
            }
            // Example: "10:15 AM - Info - AB12:Burn done", where the time part appears only when
            // printTime is true.
            var msg = time + messageSeverity + " - " + _apsid + ":" + message;
            if (callback != null)
            {
                callback.WriteLogToClient(msg, ConvertConsoleColor(color));
            }
        }

        public void LogMessage(string message)
        {
            if (callback != null)
            {
                callback.WriteLogToClient(message, ConvertConsoleColor(ConsoleColor.Black));
            }
        }

        /// <summary>
        /// Adds no newline of its own; it forwards to LogMessage unchanged.
        /// </summary>
        public void LogMessageWithNewLine(string message, ConsoleColor color, MessageSeverity.Severity messageSeverity, bool printTime)
        {
            LogMessage(message, color, messageSeverity, printTime);
        }

        /// <summary>
        /// Sends the text as is, with no severity, id or time, in the color mapped from
        /// ConsoleColor.Black.
        /// </summary>
        public void LogMessageWithNewLine(string message)
        {
            if (callback != null)
            {
                callback.WriteLogToClient(message, ConvertConsoleColor(ConsoleColor.Black));
            }
        }

        public void ReportProcessPercentage(int processPercentage)
        {
            if (callback != null)
            {
                callback.UpdateProgress_D(processPercentage);
            }
        }
        #endregion

        private Color ConvertConsoleColor(ConsoleColor color)
        {
            return ReporterColors.FromConsoleColor(color);
        }
    }
}
