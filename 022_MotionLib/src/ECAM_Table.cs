using System;
using System.Collections.Generic;
using System.Windows.Controls;
using GeneralServicesForTools;
using StatusesLibrary;
using UIDataControlsInteractionWithController;

namespace MotionLib
{
    /// <summary>
    /// The ECAM table data of one cam table: where the table lies in the general data array
    /// (start and end index, ECAMStart[n] / ECAMEnd[n]) and, on the ECAM page, the cycle range
    /// (ECAMCycStart[n] / ECAMCycEnd[n]) with the running cycle counter (ECAMCycCnt[n]) polled
    /// through a StatusHandler. The owner uploads and downloads the boxes through InitCommandList.
    /// </summary>
    public class ECAM_Table : UserControl
    {
        private readonly TextBox TBOX_StartIndex = new TextBox { Width = 120 };
        private readonly TextBox TBOX_EndIndex = new TextBox { Width = 120 };
        private readonly TextBox TBOX_CycleStartIndex = new TextBox { Width = 120 };
        private readonly TextBox TBOX_CycleEndIndex = new TextBox { Width = 120 };
        private readonly TextBox TBOX_CycleCounter = new TextBox { Width = 120, IsReadOnly = true };
        private readonly List<System.Windows.UIElement> m_CycleControls = new List<System.Windows.UIElement>();
        private StatusHandler m_StatusHandler;
        private bool m_IsShowCycleCounter = true;
        private bool m_IsConnected;

        public ECAM_Table()
        {
            StackPanel panel = new StackPanel();
            AddRow(panel, "Table start index", TBOX_StartIndex, false);
            AddRow(panel, "Table end index", TBOX_EndIndex, false);
            AddRow(panel, "Cycle start index", TBOX_CycleStartIndex, true);
            AddRow(panel, "Cycle end index", TBOX_CycleEndIndex, true);
            AddRow(panel, "Cycle counter", TBOX_CycleCounter, true);
            Content = panel;
        }

        private void AddRow(Panel panel, string label, TextBox textBox, bool isCycleRow)
        {
            StackPanel row = new StackPanel { Orientation = Orientation.Horizontal };
            row.Children.Add(new Label { Content = label, Width = 150 });
            row.Children.Add(textBox);
            textBox.KeyUp += (s, e) => textBox.Foreground = System.Windows.Media.Brushes.RoyalBlue;
            panel.Children.Add(row);
            if (isCycleRow)
            {
                m_CycleControls.Add(row);
            }
        }

        public string Axis { get; set; }

        /// <summary>
        /// Shows or hides the cycle range and counter rows (the ECAM page shows them; the table
        /// editor does not).
        /// </summary>
        public bool IsShowCycleCounter
        {
            get { return m_IsShowCycleCounter; }
            set
            {
                m_IsShowCycleCounter = value;
                foreach (System.Windows.UIElement control in m_CycleControls)
                {
                    control.Visibility = value ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                }
            }
        }

        public string StartIndex
        {
            get { return TBOX_StartIndex.Text; }
        }

        public string EndIndex
        {
            get { return TBOX_EndIndex.Text; }
        }

        public void Connect()
        {
            m_IsConnected = true;
            if (m_StatusHandler != null)
            {
                m_StatusHandler.Connect();
            }
        }

        public void Disconnect(bool isCommunicationError = false)
        {
            m_IsConnected = false;
            if (m_StatusHandler != null)
            {
                m_StatusHandler.Disconnect(isCommunicationError);
            }
        }

        /// <summary>
        /// Adds the table's boxes, for table number tableNumber, to the owner's command list.
        /// </summary>
        public void InitCommandList(int tableNumber, ref List<string> commandsList, ref Dictionary<string, Control> commandStringToControl)
        {
            Services services = new Services();
            string index = "[" + tableNumber + "]";
            services.AddToMessagesList("ECAMStart" + index, TBOX_StartIndex, false, ref commandsList, ref commandStringToControl);
            services.AddToMessagesList("ECAMEnd" + index, TBOX_EndIndex, false, ref commandsList, ref commandStringToControl);
            if (IsShowCycleCounter)
            {
                services.AddToMessagesList("ECAMCycStart" + index, TBOX_CycleStartIndex, false, ref commandsList, ref commandStringToControl);
                services.AddToMessagesList("ECAMCycEnd" + index, TBOX_CycleEndIndex, false, ref commandsList, ref commandStringToControl);
            }
        }

        /// <summary>
        /// The table range in the boxes, or null when the start or end index is not a number.
        /// The cycle range falls back to the table range.
        /// </summary>
        public ECAM_TableDataEvent_Args GetDownloadedTable()
        {
            int start, end, cycleStart, cycleEnd;
            if (!int.TryParse(TBOX_StartIndex.Text.Trim(), out start) || !int.TryParse(TBOX_EndIndex.Text.Trim(), out end))
            {
                return null;
            }
            if (!int.TryParse(TBOX_CycleStartIndex.Text.Trim(), out cycleStart))
            {
                cycleStart = start;
            }
            if (!int.TryParse(TBOX_CycleEndIndex.Text.Trim(), out cycleEnd))
            {
                cycleEnd = end;
            }
            return new ECAM_TableDataEvent_Args(start, end, cycleStart, cycleEnd, 0);
        }

        /// <summary>
        /// Points the cycle counter poll at table tableNumber; it polls while the page is
        /// connected, or once the owner's connect reply (isConnecting) names the active table.
        /// </summary>
        public void InitStatusHandler(int tableNumber, bool isConnecting)
        {
            if (!IsShowCycleCounter)
            {
                return;
            }
            Dispatcher.Invoke(new Action(() =>
            {
                if (m_StatusHandler != null)
                {
                    m_StatusHandler.Disconnect(false);
                }
                string command = ("ECAMCycCnt[" + tableNumber + "]").ToUpper();
                m_StatusHandler = new StatusHandler(new List<string> { command },
                                                   new Dictionary<string, Control> { { command, TBOX_CycleCounter } },
                                                   null, null, "StatusesEmbeddedInTools");
                m_StatusHandler.Axis = string.IsNullOrEmpty(Axis) ? "A" : Axis;
                if (isConnecting || m_IsConnected)
                {
                    m_StatusHandler.Connect();
                }
            }));
        }
    }
}
