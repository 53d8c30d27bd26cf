using System.Collections.Generic;
using APSCommon.General;
using APSCommonUtils;
using APSCommonUtils.Interfaces;
using System.ServiceModel;

namespace APSCommon.Drivers
{
    public static class APSDriverFactory
    {
        public static IAPSDriver GetDriver(APSVersion apsVersion)
        {
            if (apsVersion != APSVersion.APS3)
            {
                throw new APSException("No driver for " + apsVersion);
            }
            return GetAPS3Driver();
        }

        public static IAPSDriver GetAPS3Driver()
        {
            return new APS3Driver();
        }
    }

    public static class JTAGDriver
    {
        /// <summary>
        /// Plays the SVF file into the board's FPGA through the service.
        /// </summary>
        public static bool UpdateFpgaVersion(string deviceFullName, string svfFile)
        {
            byte[] retBytes;
            ServiceClient.Execute(new List<APSCommand> { new JTAGCommand { APSId = deviceFullName, JTAGOp = JTAGOptions.FPGA_UPDATE, FileName = svfFile } }, out retBytes);
            return true;
        }
    }

    /// <summary>
    /// Calls the service through the client endpoint "APSService" of the program's config, one call
    /// at a time over one channel that the process keeps: Mono's net.tcp listener now and then loses a
    /// connection that comes right after another one closed. A failed call drops the channel (and
    /// the factory, which Mono's Abort disposes), so the next call connects anew.
    /// </summary>
    internal static class ServiceClient
    {
        private static readonly object Lock = new object();
        private static IFTCWrappersFacade _channel;

        private static T Call<T>(System.Func<IFTCWrappersFacade, T> call)
        {
            lock (Lock)
            {
                try
                {
                    if (_channel == null)
                    {
                        _channel = new ChannelFactory<IFTCWrappersFacade>("APSService").CreateChannel();
                    }
                    return call(_channel);
                }
                catch
                {
                    if (_channel != null)
                    {
                        ((IClientChannel)_channel).Abort();
                    }
                    _channel = null;
                    throw;
                }
            }
        }

        public static void Execute(List<APSCommand> commands, out byte[] retBytes)
        {
            byte[] bytes = null;
            string message = null;
            var status = Call(facade => facade.ExecuteCommand(commands, out bytes, ref message));
            if (status != ServiceCommandStatus.Success)
            {
                throw new APSException(message);
            }
            retBytes = bytes;
        }

        public static string[] GetConnectedDevices()
        {
            string[] devices = null;
            string message = null;
            if (Call(facade => facade.GetConnectedDevicesFullName(out devices, ref message)) != ServiceCommandStatus.Success)
            {
                throw new APSException(message);
            }
            return devices;
        }
    }
}
