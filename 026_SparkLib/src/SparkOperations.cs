/*
 * Two operation pages, plus a shared row builder, that turn the spark outputs on and off.
 * IgnitionOperation and InjectionOperation each own a SparkServices, re-raise its errors as their
 * own ErrorEvent, and stay disabled until Connect. Ignition has only on/off rows, so its Apply and
 * Cancel just raise the ended events. Injection also holds two configuration grids, which it
 * initializes on the first Connect, uploads on every Connect and Cancel, and downloads on Apply,
 * forwarding each grid's ended events. SparkOperationButtons builds each on/off row with buttons
 * bound directly to the service commands.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using GeneralServicesForTools;

namespace SparkLib
{
    /// <summary>
    /// Ignition operation page hosted by the Spark Operation page: switches ignition outputs 1
    /// and 2 on and off through SparkServices. It holds no parameters, so Apply and Cancel only
    /// report that they have ended.
    /// </summary>
    public class IgnitionOperation : UserControl
    {
        public event SimpleEvent UploadEndedEvent;
        public event SimpleEvent DownloadEndedEvent;
        public event SimpleEvent ErrorEvent;

        private readonly SparkServices m_SparkServices = new SparkServices();

        public IgnitionOperation()
        {
            // Errors are re-raised with the page as sender, so the host sees the page and not the
            // service.
            m_SparkServices.ErrorEvent += (s, e) => { if (ErrorEvent != null) ErrorEvent(this, e); };
            StackPanel panel = new StackPanel();
            SparkOperationButtons.Add(panel, "Ignition 1", m_SparkServices.EnableIgnition_1, m_SparkServices.DisableIgnition_1);
            SparkOperationButtons.Add(panel, "Ignition 2", m_SparkServices.EnableIgnition_2, m_SparkServices.DisableIgnition_2);
            Content = panel;
            // The buttons stay unusable until Connect.
            IsEnabled = false;
        }

        public void Connect()
        {
            IsEnabled = true;
        }

        public void Disconnect(bool isCommunicationError = false)
        {
            // Both kinds of disconnect only disable the page.
            IsEnabled = false;
        }

        public bool IsCanExitPage()
        {
            // There is nothing to save, so this page never blocks leaving and never reports
            // changes.
            return true;
        }

        public bool IsDataChanged()
        {
            return false;
        }

        public void BTN_ApplyChanges_Click()
        {
            if (DownloadEndedEvent != null)
            {
                // Raised at once because there is nothing to download, so the host's end-of-apply
                // handling still runs.
                DownloadEndedEvent(this, new SimpleEvent_EventArgs());
            }
        }

        public void BTN_CancelChanges_Click()
        {
            if (UploadEndedEvent != null)
            {
                UploadEndedEvent(this, new SimpleEvent_EventArgs());
            }
        }
    }

    /// <summary>
    /// Injection operation page hosted by the Spark Operation page: switches injection outputs 1
    /// and 2 on and off, and edits the injection pulse width and pulse position tables (with the
    /// throttle row) in two Spark_InjectionConfigurationGrid controls: uploaded on Connect and
    /// Cancel, downloaded on Apply.
    /// </summary>
    public class InjectionOperation : UserControl
    {
        public event SimpleEvent UploadEndedEvent;
        public event SimpleEvent DownloadEndedEvent;
        public event SimpleEvent ErrorEvent;

        private readonly SparkServices m_SparkServices = new SparkServices();
        /// <summary>
        /// One control type is used for both tables; IsPulseWidth sets whether it holds the pulse
        /// width or the pulse position table.
        /// </summary>
        private readonly Spark_InjectionConfigurationGrid m_PulseWidthGrid = new Spark_InjectionConfigurationGrid { IsPulseWidth = true, Height = 200 };
        private readonly Spark_InjectionConfigurationGrid m_PulsePositionGrid = new Spark_InjectionConfigurationGrid { IsPulseWidth = false, Height = 200 };
        /// <summary>
        /// Limits Init to the first Connect, so a reconnect does not initialize the grids again.
        /// </summary>
        private bool m_IsInitialized;

        public InjectionOperation()
        {
            m_SparkServices.ErrorEvent += ForwardError;
            StackPanel panel = new StackPanel();
            SparkOperationButtons.Add(panel, "Injection 1", m_SparkServices.EnableInjection_1, m_SparkServices.DisableInjection_1);
            SparkOperationButtons.Add(panel, "Injection 2", m_SparkServices.EnableInjection_2, m_SparkServices.DisableInjection_2);
            foreach (Spark_InjectionConfigurationGrid grid in new[] { m_PulseWidthGrid, m_PulsePositionGrid })
            {
                grid.ErrorEvent += ForwardError;
                // Events are forwarded per grid, so one Apply or Cancel raises the matching ended
                // event twice, once for each grid.
                grid.UploadEndedEvent += (s, e) => { if (UploadEndedEvent != null) UploadEndedEvent(this, e); };
                grid.DownloadEndedEvent += (s, e) => { if (DownloadEndedEvent != null) DownloadEndedEvent(this, e); };
                panel.Children.Add(grid);
            }
            Content = panel;
            IsEnabled = false;
        }

        private void ForwardError(object sender, SimpleEvent_EventArgs e)
        {
            if (ErrorEvent != null)
            {
                ErrorEvent(this, e);
            }
        }

        public void Connect()
        {
            if (!m_IsInitialized)
            {
                List<string> commandsList = new List<string>();
                Dictionary<string, Control> commandStringToControl = new Dictionary<string, Control>();
                // Both grids fill one shared command list and map; the two are locals and are not
                // kept after these calls.
                m_PulseWidthGrid.Init(ref commandsList, ref commandStringToControl);
                m_PulsePositionGrid.Init(ref commandsList, ref commandStringToControl);
                m_IsInitialized = true;
            }
            IsEnabled = true;
            // Calling Cancel starts an upload in both grids on every connect, reconnects included.
            BTN_CancelChanges_Click();
        }

        public void Disconnect(bool isCommunicationError = false)
        {
            IsEnabled = false;
            // Before the first Connect the grids have not had Init, so clearing is skipped.
            if (m_IsInitialized)
            {
                m_PulseWidthGrid.ClearTables();
                m_PulsePositionGrid.ClearTables();
            }
        }

        public bool IsCanExitPage()
        {
            // With && the second grid is not asked if the first one already refuses.
            return m_PulseWidthGrid.IsCanExit() && m_PulsePositionGrid.IsCanExit();
        }

        public bool IsDataChanged()
        {
            return m_PulseWidthGrid.IsDataChanged() || m_PulsePositionGrid.IsDataChanged();
        }

        public void BTN_ApplyChanges_Click()
        {
            m_PulseWidthGrid.StartDownloadingData();
            // Both downloads start one after the other, and each grid reports its own end.
            m_PulsePositionGrid.StartDownloadingData();
        }

        public void BTN_CancelChanges_Click()
        {
            m_PulseWidthGrid.StartUploadingData();
            m_PulsePositionGrid.StartUploadingData();
        }
    }

    /// <summary>
    /// Holds no state: each row's buttons only call the actions they were given, so nothing tracks
    /// whether an output is currently on.
    /// </summary>
    internal static class SparkOperationButtons
    {
        /// <summary>
        /// Adds a row "caption: On / Off" whose buttons call the given SparkServices commands.
        /// </summary>
        public static void Add(Panel panel, string caption, Action on, Action off)
        {
            StackPanel row = new StackPanel { Orientation = Orientation.Horizontal };
            row.Children.Add(new Label { Content = caption, Width = 100 });
            Button onButton = new Button { Content = "On", MinWidth = 60, Margin = new Thickness(2) };
            // The lambda adapts the action to the Click handler signature, and the click arguments
            // are ignored.
            onButton.Click += (s, e) => on();
            Button offButton = new Button { Content = "Off", MinWidth = 60, Margin = new Thickness(2) };
            offButton.Click += (s, e) => off();
            row.Children.Add(onButton);
            row.Children.Add(offButton);
            panel.Children.Add(row);
        }
    }
}
