using System;
using System.Collections.Generic;
using System.Drawing;
using System.ServiceModel;
using APSCommon;
using APSCommonUtils;

namespace APSCommonUtils.Interfaces
{
    /// <summary>
    /// The service's contract: the host serves it, the UI's drivers call it.
    /// </summary>
    [ServiceContract]
    public interface IFTCWrappersFacade
    {
        [OperationContract]
        ServiceCommandStatus GetConnectedDevicesFullName(out string[] connectedDevices, ref string returnMessage);

        [OperationContract]
        ServiceCommandStatus ExecuteCommand(List<APSCommand> command, out byte[] retBytes, ref string returnMessage);
    }

    /// <summary>
    /// What the service calls back on a duplex client.
    /// </summary>
    public interface IAPSServiceDuplexCallback
    {
        [OperationContract(IsOneWay = true)]
        void WriteLogToClient(string message, Color color);

        [OperationContract(IsOneWay = true)]
        void UpdateProgress_D(int percentage);
    }

    public interface IReporter
    {
        void LogMessage(string message, ConsoleColor color, MessageSeverity.Severity messageSeverity, bool printTime);
        void LogMessage(string message);
        void LogMessageWithNewLine(string message, ConsoleColor color, MessageSeverity.Severity messageSeverity, bool printTime);
        void LogMessageWithNewLine(string message);
        void ReportProcessPercentage(int processPercentage);
    }

    /// <summary>
    /// The drawing colour that a reporter shows for a console colour.
    /// </summary>
    public static class ReporterColors
    {
        public static Color FromConsoleColor(ConsoleColor color)
        {
            // By name, except the console colours without a drawing colour of the same name and
            // brightness.
            switch (color)
            {
                case ConsoleColor.DarkYellow:
                    return Color.Olive;
                case ConsoleColor.Gray:
                    return Color.Silver;
                case ConsoleColor.DarkGray:
                    return Color.Gray;
            }
            return Color.FromName(color.ToString());
        }
    }

    public static class MessageSeverity
    {
        public enum Severity
        {
            Info,
            Warning,
            Error
        }
    }
}
