using System;
using System.ComponentModel;

namespace APSCommon.Utils
{
    public static class ConfigurationUtils
    {
        /// <summary>
        /// The Description attribute of a driver type, or its name.
        /// </summary>
        public static string GetDriverDescription(Type driverType)
        {
            var attributes = driverType.GetCustomAttributes(typeof(DescriptionAttribute), false);
            return attributes.Length > 0 ? ((DescriptionAttribute)attributes[0]).Description : driverType.Name;
        }
    }
}
