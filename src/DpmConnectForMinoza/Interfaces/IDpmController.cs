/*
 * Describes the connected DPM recorder: Initialize takes the control, DeviceReady and
 * IsDeviceReady report readiness, and the properties give its drive letter, third-party status and
 * download filter settings.
 */
using System;
using PIA.DpmCtrlLib;

namespace Zentevik.DpmConnectForMinoza.Interfaces
{
    /// <summary>
    /// The connected DPM recorder and the settings read from it.
    /// </summary>
    internal interface IDpmController
    {
        event Action DeviceReady;

        void Initialize(DPMControlClass dpmControl);

        bool IsDeviceReady { get; }

        string DriveLetter { get; }

        bool IsThirdPartyDeviceConnected { get; }

        DownloadFilter DownloadFilter { get; }

        string DownloadFilterKeyword1 { get; }

        string GetDpmInfoForAboutBox();

        void DeleteFileIfSettingIsEnabled(string filePath);

        void DisplaySymbol(Symbol symbolToShow);
    }
}
