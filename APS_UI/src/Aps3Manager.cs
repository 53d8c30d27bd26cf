/*
 * Manages an APS3 fixture on top of the shared manager base. It reports the APS3 version and
 * driver description, and builds a readable configuration summary from the current settings. It
 * adds APS3-only operations: FPGA update over JTAG, LED control, device naming and a
 * blink-to-identify routine. GetConnectedDevices creates the APS3 driver when none exists yet. The
 * other APS3 operations use the driver already held by the base class, so that driver must be
 * created first, either by GetConnectedDevices or by the base class's configure step.
 */
using System;
using System.Text;
using APSCommon.General;
using APSCommon.Drivers;
using System.Collections;
using System.Threading;
using log4net;
using APSCommon.Utils;
using System.IO;

namespace APS_UI
{
    class Aps3Manager : ApsManagerBase, IAps3FuncManger
    {
        #region Ctors
        public Aps3Manager(GuiEventManager guiEventManager)
            : base(guiEventManager)
        {
        }
        /// <summary>
        /// Mask written by IdentifyConnectedDeviceIfAvailable on even passes; ALL_LEDS_OFF is
        /// written on odd passes.
        /// </summary>
        private const uint ALL_LEDS_ON = 0x3FF;
        private const uint ALL_LEDS_OFF = 0x000;
        #endregion

        #region Properties
        /// <summary>
        /// Describe the current type of APS fixture by using static enum class
        /// </summary>
        public override APSCommon.General.APSVersion Version
        {
            get
            {
                return APSVersion.APS3;
            }
        }

        /// <summary>
        /// Describe the APS fixture end user instructions
        /// </summary>
        public override string Description
        {
            get
            {
                return ConfigurationUtils.GetDriverDescription(typeof(APSCommon.Drivers.APS3Driver));
            }
        }

        public override string ConfigurationString
        {
            get
            {
                StringBuilder result = new StringBuilder();
                result.AppendLine("Current device configuration:");
                result.AppendLine("=============================");
                result.AppendLine("Device version: " + Version);
                result.AppendLine(string.Format("Device Name: {0}", Settings.DeviceFullName));

                // The settings' own text follows the header, version and name lines, with no
                // separator added.
                result.Append(Settings.ToString());
                return result.ToString();
            }
        }
        #endregion

        #region Methods
        public override string[] GetConnectedDevices()
        {
            VerifyNullDriver();
            return _apsDriver.GetConnectedDevices();
        }

        private void VerifyNullDriver()
        {
            // Creates the driver only when none is held, so a driver already set up by the base
            // class's configure step is kept.
            if (_apsDriver == null)
                _apsDriver = APSDriverFactory.GetAPS3Driver();
        }

        public string GetCodeVersion()
        {
            return _apsDriver.GetCodeVersion();
        }

        public Boolean UpdateApsFpgaVersion(string svfFile)
        {
            // The path is checked before the JTAG call so a missing file surfaces as an
            // APSException. The device is addressed by DeviceFullName from the current settings.
            if (!System.IO.File.Exists(svfFile))
            {
                throw new APSException("The file not exists");
            }

            return JTAGDriver.UpdateFpgaVersion(_settings.DeviceFullName, svfFile);
        }

        
        public void UpdateLedsIfAvailable(BitArray platformSignals)
        {
            _apsDriver.UpdateLeds(platformSignals);
        }

        public void UpdateHwNameIfAvailable(String devName)
        {
            _apsDriver.SetDeviceName(devName);
        }
        
        /// <summary>
        /// Blink the APS LEDs for 10 seconds 
        /// </summary>
        public void IdentifyConnectedDeviceIfAvailable()
        {
            uint value;
            // Twenty passes of 500 ms take about 10 seconds. Passes 0, 2, 4 and so on write the on
            // mask and passes 1, 3, 5 and so on write the off mask, so pass 19 leaves the LEDs
            // off. The calling thread is blocked throughout.
            for (int iteration = 0; iteration < 20; iteration++)
            {
                value = iteration % 2 == 0 ? ALL_LEDS_ON : ALL_LEDS_OFF;
                _apsDriver.SetLeds(value);
                Thread.Sleep(500);
            }
        }
    }
        #endregion
    }
