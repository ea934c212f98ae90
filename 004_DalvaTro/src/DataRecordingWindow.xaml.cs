/*
 * A WPF window whose button click makes the embedded viewer control call Connect on that control's
 * dispatcher thread.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace DalvaTro
{
    /// <summary>
    /// Interaction logic for DataRecordingWindow.xaml
    /// </summary>
    public partial class DataRecordingWindow : Window
    {
        public DataRecordingWindow()
        {
            InitializeComponent();
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // Invoke is synchronous, so the click handler waits until Connect finishes at Normal
            // priority.
            DRECORD_GraphicViewerControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                        delegate()
                        {
                            DRECORD_GraphicViewerControl.Connect();
                        }));
        }
    }
}
