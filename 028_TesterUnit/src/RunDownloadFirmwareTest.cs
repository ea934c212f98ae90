/*
 * The "Download Controller Firmware" function test: downloads the burn package's firmware hex
 * file through DownloadFirmware (download command, password, file lines, version check) and relays
 * its events as the parameters test does (SendLineEvent per line, ProcessEndedEvent at a matching
 * version, ErrorEvent otherwise). The password is the one the technician saved in the settings
 * (key Tester_FirmwarePassword); the controller checks it.
 */
using System;
using Communication;
using GeneralServicesForTools;

namespace TesterUnit
{
    public class RunDownloadFirmwareTest
    {
        public const string PASSWORD_SETTINGS_KEY = "Tester_FirmwarePassword";

        public event SimpleEvent ErrorEvent;
        public event SimpleEvent ProcessEndedEvent;
        public event SimpleEvent SendLineEvent;

        private DownloadFirmware m_DownloadFirmware;

        public void Start(CommHandler commHandler, string firmwareFile, int testEstimatedTime, int timeToWaitForRegularAction)
        {
            Log4NetWrapper.Instance.LogInfo("RunDownloadFirmwareTest", "Start()", firmwareFile);
            m_DownloadFirmware = new DownloadFirmware();
            m_DownloadFirmware.ErrorEvent += (sender, e) => { if (ErrorEvent != null) ErrorEvent(this, e); };
            m_DownloadFirmware.ProcessStopedEvent += (sender, e) => { if (ProcessEndedEvent != null) ProcessEndedEvent(this, e); };
            m_DownloadFirmware.LineSendEvent += (sender, e) => { if (SendLineEvent != null) SendLineEvent(this, e); };

            string password = "";
            try
            {
                password = SettingsHandler.Instance.GetSettingsData(PASSWORD_SETTINGS_KEY);
            }
            catch (CynevexXmlHandler.CynevexXmlHandler_TagNotFound_Exception)
            {
            }

            try
            {
                m_DownloadFirmware.ReadFileData(firmwareFile);
            }
            catch (Exception error)
            {
                Log4NetWrapper.Instance.LogError("RunDownloadFirmwareTest", "Start()", error.Message);
                if (ErrorEvent != null)
                    ErrorEvent(this, new SimpleEvent_EventArgs(error.Message));
                return;
            }
            m_DownloadFirmware.StartDownload(commHandler, password, timeToWaitForRegularAction);
        }

        public void Stop()
        {
            if (m_DownloadFirmware != null)
                m_DownloadFirmware.Stop();
        }
    }
}
