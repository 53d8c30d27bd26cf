/*
 * Implements IReporter by forwarding log text and progress percentages to subscribers of its
 * WriteToUI and UpdateProgress events. With no subscriber, the message or percentage is dropped.
 */
using APSCommonUtils.Interfaces;
using System;
using System.Text;
using System.Drawing;

namespace APS_UI
{
    class GUI_Logger : IReporter
    {
        StringBuilder msg = new StringBuilder();
        internal event WriteToUI_D WriteToUI;
        internal event UpdateProgress_D UpdateProgress;
        public void LogMessage(string message, ConsoleColor color, APSCommonUtils.Interfaces.MessageSeverity.Severity messageSeverity, bool printTime)
        {
            msg = null;

            string time = string.Empty;
            if (printTime)
            {
                time = DateTime.Now.ToShortTimeString() + " - ";
            }

            // The text is an optional time prefix, the severity name, a colon and the message. For
            // example, "Warning:Low voltage", or with printTime the short local time followed by "
            // - Warning:Low voltage".
            string message2Print = time + messageSeverity + ":" + message;
            if (WriteToUI != null)
                WriteToUI(message2Print, this.ConvertConsoleColor(color));
        }

        private Color ConvertConsoleColor(ConsoleColor color)
        {
            // Uses the console color's name as a Color name, for example ConsoleColor.Red becomes
            // Color.Red, but for the colours without a drawing colour of that name and brightness.
            return ReporterColors.FromConsoleColor(color);
        }

        /// <summary>
        /// The overloads without a colour write in black and add no time or severity prefix.
        /// </summary>
        public void LogMessage(string message)
        {
            if (WriteToUI != null)
                WriteToUI(message, this.ConvertConsoleColor(ConsoleColor.Black));
        }

        public void LogMessageWithNewLine(string message, ConsoleColor color, APSCommonUtils.Interfaces.MessageSeverity.Severity messageSeverity, bool printTime)
        {
           // Delegates unchanged; no newline is appended here.
           this.LogMessage(message,color,messageSeverity,printTime);
        }

        public void LogMessageWithNewLine(string message)
        {
            if (WriteToUI != null)
                WriteToUI(message,this.ConvertConsoleColor(ConsoleColor.Black));
        }

        public void ReportProcessPercentage(int processPercentage)
        {
            if (UpdateProgress != null)
                UpdateProgress(processPercentage);
        }
    }
}
