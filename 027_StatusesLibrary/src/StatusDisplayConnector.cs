/*
 * What the status controls and pages share: the status items they show (a controller command and
 * the read-only text box for its value) and the StatusHandler that polls them. Connect builds the
 * command list of the items the controller supports and starts polling on Axis; Disconnect stops.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using UIDataControlsInteractionWithController;

namespace StatusesLibrary
{
    internal class StatusDisplayConnector
    {
        private readonly List<KeyValuePair<string, Control>> m_Items = new List<KeyValuePair<string, Control>>();
        private readonly string m_UpdateRateSetting;
        private readonly TextBox m_ErrorLog;
        private StatusHandler m_StatusHandler;
        private string m_Axis;

        /// <summary>
        /// The axis letter; a change while polling applies from the next command on.
        /// </summary>
        public string Axis
        {
            get { return m_Axis; }
            set
            {
                m_Axis = value;
                if (m_StatusHandler != null)
                    m_StatusHandler.Axis = value;
            }
        }
        public bool IsConnected { get; private set; }

        /// <param name="updateRateSetting">The settings key holding the poll period in seconds.</param>
        /// <param name="errorLog">A box for the controller's error log, or null not to read it.</param>
        public StatusDisplayConnector(string updateRateSetting, TextBox errorLog = null)
        {
            m_UpdateRateSetting = updateRateSetting;
            m_ErrorLog = errorLog;
        }

        public void AddItem(string command, TextBox textBox)
        {
            textBox.IsReadOnly = true;
            m_Items.Add(new KeyValuePair<string, Control>(command, textBox));
        }

        /// <summary>
        /// Adds a labelled read-only text box for the command to the panel.
        /// </summary>
        public void AddItem(Panel panel, string label, string command)
        {
            var row = new DockPanel { Margin = new Thickness(2) };
            var text = new TextBlock { Text = label, Width = 120, VerticalAlignment = VerticalAlignment.Center };
            DockPanel.SetDock(text, Dock.Left);
            var textBox = new TextBox();
            row.Children.Add(text);
            row.Children.Add(textBox);
            panel.Children.Add(row);
            AddItem(command, textBox);
        }

        public void Connect()
        {
            var commandsList = new List<string>();
            var commandStringToControl = new Dictionary<string, Control>();
            var services = new Services();
            foreach (var item in m_Items)
            {
                services.AddToMessagesList(item.Key, item.Value, true, ref commandsList, ref commandStringToControl);
            }

            if (m_StatusHandler == null)
            {
                m_StatusHandler = new StatusHandler(commandsList, commandStringToControl, null, m_ErrorLog, m_UpdateRateSetting);
            }
            else
            {
                m_StatusHandler.UpdateCommandList(commandsList, commandStringToControl);
            }
            m_StatusHandler.Axis = Axis;
            m_StatusHandler.Connect();
            IsConnected = true;
        }

        public void Disconnect(bool isCommunicationError = false)
        {
            if (m_StatusHandler != null)
            {
                m_StatusHandler.Disconnect(isCommunicationError);
            }
            IsConnected = false;
        }

        public void Pause()
        {
            if (m_StatusHandler != null && IsConnected)
                m_StatusHandler.Pause();
        }

        public void Resume()
        {
            if (m_StatusHandler != null && IsConnected)
                m_StatusHandler.Resume();
        }
    }
}
