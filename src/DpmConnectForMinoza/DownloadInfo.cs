using System.Globalization;

namespace Zentevik.DpmConnectForMinoza
{
    /// <summary>
    /// Additional information for USB device.
    /// </summary>
    class DownloadInfo
    {
        /// <summary>
        /// No property is checked; each may stay null or default.
        /// </summary>
        public CultureInfo CurrentUICulture { get; set; }

        public DeviceType DeviceType { get; set; }

        public string DictationPath { get; set; }
    }
}
