/*
 * Shows controller axes in a WPF combo box as items labelled "Axis " plus a letter or a given
 * name, and raises events when a connection finishes or the selection changes. Connect looks up
 * the current connection in the shared connection list, then rebuilds the items from the
 * controller's axis count and raises ConnectEndedEvent. SetAxisCombo and AddAxis write the "Axis "
 * prefix, and Text and GetAxisList strip it back off, so every item's content must start with it.
 * SetAxisCombo runs its work through the combo box's dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;
using GeneralServices;

using GeneralServicesForTools;

namespace SelneNia
{
    /// <summary>
    /// Interaction logic for AxisComboBox.xaml
    /// </summary>
    public partial class AxisComboBox : UserControl, CynevexPageCommunicationInterface
    {
        /// <summary>
        /// Thrown by SetAxisCombo in place of any exception raised while rebuilding the items; the
        /// caught exception is not attached.
        /// </summary>
        public class AxisComboBox_SetAxises_Exception : Exception
        {
	        public AxisComboBox_SetAxises_Exception()
	        {}
        }

        public event SimpleEvent AxisSelectionChangedEvent;
        public event SimpleEvent ConnectEndedEvent;

        public AxisComboBox()
        {
            InitializeComponent();
           
        }
        public void Connect()
        {
            int currentIndex = Communication.ConnHandlerList.Instance.CurrentConnectionIndex;
            Communication.CommHandler commHandler = Communication.ConnHandlerList.Instance.GetConnection(currentIndex);
            // With no connection at the current index, the items stay as they are and
            // ConnectEndedEvent is not raised.
            if (commHandler == null)
            {
                return;
            }
           
            SetAxisCombo(ControllerIdentityContainer.Instance.NumberOfAxes);

            if (ConnectEndedEvent != null)
            {
                // Notify everybody that connect is succeeded.
                ConnectEndedEvent(this, new SimpleEvent_EventArgs());
            }

        }


        public void Disconnect(bool isCommunicationError = false)
        {
            comboBox1.Dispatcher.Invoke(DispatcherPriority.Normal,
                    new Action(
                        delegate()
                        {
                  
                        }));
        }
public void SetAxisCombo(int numOfAxises)
{
    try
    {
        comboBox1.Dispatcher.Invoke(DispatcherPriority.Send,
                new Action(
                    delegate()
                    {
                        // The selection is read before Clear resets it, so the same position is
                        // chosen again after the rebuild; -1 (nothing selected) becomes 0, so the
                        // first axis is picked.
                        int selectedIndex = comboBox1.SelectedIndex;
                        comboBox1.Items.Clear();
                        if (selectedIndex < 0)
                        {
                            selectedIndex = 0;
                        }

                        byte addOffset = 0;
                        byte axisChar = Convert.ToByte('A');

                        // Letters follow on from 'A', so 3 axes give "Axis A", "Axis B" and "Axis
                        // C"; 0 axes leaves the list empty.
                        for (addOffset = 0; addOffset < numOfAxises; addOffset++)
                        {
                            byte byte_axisChar = (byte)(axisChar + addOffset);
                            char c_axisChar = Convert.ToChar(byte_axisChar);

                            ComboBoxItem item = new ComboBoxItem();

                            item.Content = "Axis " + c_axisChar;
                            item.Foreground = System.Windows.Media.Brushes.Black;

                            comboBox1.Items.Add(item);
                        }

                        comboBox1.SelectedIndex = selectedIndex;
                    }));


    }
    catch (Exception)
    {
        // Any failure inside the dispatcher call, including one passed back out by Invoke, reaches
        // the caller as this type.
        throw new AxisComboBox.AxisComboBox_SetAxises_Exception();
    }
}



        public int SelectedIndex
        {
            get
            {
                return this.comboBox1.SelectedIndex;
            }
            set
            {
                this.comboBox1.SelectedIndex = value;
            }
        }

        public string Text
        {
            get
            {
                // Returns an empty string when nothing is selected or the index is past the end of
                // the items.
                if (this.SelectedIndex < 0 || this.SelectedIndex >= this.comboBox1.Items.Count)
                {
                    return "";
                }
                ComboBoxItem boxItem = this.comboBox1.Items[this.SelectedIndex] as ComboBoxItem;
                // Content is cast to string, so every item must hold text; "Axis B" gives "B".
                string item_contents = (string)boxItem.Content;
                item_contents = item_contents.Substring("Axis ".Length);

                return item_contents;

            }
            set
            {
                // If no item matches "Axis " + value exactly (object.Equals, case-sensitive),
                // SelectedIndex becomes -1 and the selection is cleared.
                int foundIndex = -1;
                for (int i = 0; i < this.comboBox1.Items.Count; i++)
                {
                    ComboBoxItem boxItem = this.comboBox1.Items[i] as ComboBoxItem;
                    if (boxItem != null && object.Equals(boxItem.Content, "Axis " + value))
                    {
                        foundIndex = i;
                        break;
                    }
                }

                this.comboBox1.SelectedIndex = foundIndex;
            }
        }

        private void comboBox1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (AxisSelectionChangedEvent != null)
            {
                // Sends the axis name without its prefix, or an empty string when the selection
                // has been cleared.
                AxisSelectionChangedEvent(this, new SimpleEvent_EventArgs(this.Text));
            }
        }
        public List<string> GetAxisList()
        {
            List<string> axisList = new List<string>();
            foreach (ComboBoxItem item in comboBox1.Items)
            {
                // Content shorter than the prefix would make Substring throw.
                var content = item.Content.ToString();
                var axis = content.Substring("Axis ".Length);
                axisList.Add(axis);
            }
            return axisList;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Appends with the same label format that Text and GetAxisList strip. It is not sent
        /// through the dispatcher and does not check for duplicates.
        /// </summary>
        public void AddAxis(string axis)
        {
            ComboBoxItem item = new ComboBoxItem();

            item.Content = "Axis " + axis;
            item.Foreground = System.Windows.Media.Brushes.Black;

            comboBox1.Items.Add(item);
        }
    }
}
