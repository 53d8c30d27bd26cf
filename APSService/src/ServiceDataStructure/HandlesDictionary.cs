/*
 * Keeps a single process-wide map from device serial number to the set of open USB, SPI and JTAG
 * handles for that device. Lookups of unknown serials throw APSException, while adding an existing
 * serial replaces its entry. The class has no locking of its own; the facade only calls it while
 * holding its static Mutex.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using APSCommon.General;
using FtcDrivers.Wrappers;
using SPICommon.Utils;

namespace APSService.ServiceDataStructure
{
    static class HandlesDictionary
    {
        private static readonly Dictionary<string, FtcHandles> InnerHandlesDictionary;

        static HandlesDictionary()
        {
            InnerHandlesDictionary = new Dictionary<string, FtcHandles>();
        }

        public static FtcHandles GetHandlesBySerialNumber(string serialNumber)
        {
            if (!InnerHandlesDictionary.ContainsKey(serialNumber))
            {
                throw new APSException("No FTC handles available for " + serialNumber);
            }
            return InnerHandlesDictionary[serialNumber];
        }


        public static List<string> GetAllHandlesSerialNumbers()
        {
            return InnerHandlesDictionary.Keys.ToList();
        }

        /// <summary>
        /// Replacing an entry does not close the handles of the entry it replaces.
        /// </summary>
        public static void AddHandle(string serialNumber, FtcHandles ftcHandles)
        {
            if (!InnerHandlesDictionary.ContainsKey(serialNumber))
            {
                InnerHandlesDictionary.Add(serialNumber, ftcHandles);
            }
            else
            {
                InnerHandlesDictionary[serialNumber] = ftcHandles;
            }
        }

        /// <summary>
        /// Returns false on an empty dictionary or an unknown serial; a null or empty serial
        /// removes the first entry in enumeration order.
        /// </summary>
        public static bool RemoveHandleBySerialNumber(string serialNumber)
        {
            if (IsEmpty())
            {
                return false;
            }
            if (String.IsNullOrEmpty(serialNumber))
            {
                return InnerHandlesDictionary.Remove(InnerHandlesDictionary.First().Key);
            }
            return InnerHandlesDictionary.ContainsKey(serialNumber) && InnerHandlesDictionary.Remove(serialNumber);
        }

        /// <summary>
        /// Throws APSException when empty, otherwise returns the first value in the dictionary's
        /// enumeration order.
        /// </summary>
        public static FtcHandles FirstValue()
        {
            if (InnerHandlesDictionary.Count <= 0)
            {
                throw new APSException("No FTC handles available");
            }
            return InnerHandlesDictionary.First().Value;
        }

        /// <summary>
        /// A null serial makes Dictionary.ContainsKey throw ArgumentNullException.
        /// </summary>
        public static bool IsExist(string serialNumber)
        {
            return InnerHandlesDictionary.ContainsKey(serialNumber);
        }

        public static bool IsEmpty()
        {
            return InnerHandlesDictionary.Count <= 0;
        }

        /// <summary>
        /// Holder of one device's handles; the properties have setters so CloseDevice can clear
        /// each handle after closing it.
        /// </summary>
        internal class FtcHandles
        {
            public FtcHandles(string deviceSn, string deviceName, SpiBurner spiHandle, FtcUsbWrapper.NETDeviceHandle usbHandle, FtcJtagWrapper.DeviceHandle jtagHandle)
            {
                DeviceSerialNumber = deviceSn;
                DeviceName = deviceName;
                SpiHandle = spiHandle;
                UsbHandle = usbHandle;
                JtagHandle = jtagHandle;
            }

            public string DeviceSerialNumber { get; set; }
            public string DeviceName { get; set; }
            public SpiBurner SpiHandle { get; set; }
            public FtcJtagWrapper.DeviceHandle JtagHandle { get; set; }
            public FtcUsbWrapper.NETDeviceHandle UsbHandle { get; set; }
        }

    }
}
