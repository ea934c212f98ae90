/*
 * The tester's run panel (hosted by the program's Tester page): Start and Cancel, the text shown
 * to the user for the running test (instruction, warning, image), the Confirm / Failed buttons of
 * a user test, and the total Passed / Failed mark. Every method may be called from any thread.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace TesterUnit
{
    public class AutomaticTestRunning : UserControl
    {
        public event EventHandler StartEvent;
        public event EventHandler CancelEvent;
        /// <summary>The user confirmed the running user test.</summary>
        public event EventHandler ConfirmEvent;
        /// <summary>The user marked the running user test as failed.</summary>
        public event EventHandler FailedEvent;

        private Button BTN_Start, BTN_Cancel, BTN_Confirm, BTN_Failed;
        private StackPanel PANEL_TestManageButtons;
        private TextBox TBOX_DataForUser;
        private TextBlock TBLOCK_Warning;
        private Image IMAGE_Test;
        private Label LABEL_PassedFailed;

        public AutomaticTestRunning()
        {
            StackPanel main = new StackPanel();
            StackPanel startCancel = new StackPanel { Orientation = Orientation.Horizontal };
            BTN_Start = new Button { Content = "Start", Width = 90, Margin = new Thickness(2) };
            BTN_Cancel = new Button { Content = "Cancel", Width = 90, Margin = new Thickness(2), IsEnabled = false };
            BTN_Start.Click += (s, e) => { if (StartEvent != null) StartEvent(this, EventArgs.Empty); };
            BTN_Cancel.Click += (s, e) => { if (CancelEvent != null) CancelEvent(this, EventArgs.Empty); };
            startCancel.Children.Add(BTN_Start);
            startCancel.Children.Add(BTN_Cancel);
            main.Children.Add(startCancel);

            TBOX_DataForUser = new TextBox { TextWrapping = TextWrapping.Wrap, MinHeight = 60, AcceptsReturn = true };
            TBLOCK_Warning = new TextBlock { Foreground = Brushes.Red, TextWrapping = TextWrapping.Wrap, Visibility = Visibility.Hidden };
            IMAGE_Test = new Image { MaxHeight = 200, Visibility = Visibility.Hidden };
            PANEL_TestManageButtons = new StackPanel { Orientation = Orientation.Horizontal, Visibility = Visibility.Hidden };
            BTN_Confirm = new Button { Content = "Confirm", Width = 90, Margin = new Thickness(2) };
            BTN_Failed = new Button { Content = "Failed", Width = 90, Margin = new Thickness(2) };
            BTN_Confirm.Click += (s, e) => { if (ConfirmEvent != null) ConfirmEvent(this, EventArgs.Empty); };
            BTN_Failed.Click += (s, e) => { if (FailedEvent != null) FailedEvent(this, EventArgs.Empty); };
            PANEL_TestManageButtons.Children.Add(BTN_Confirm);
            PANEL_TestManageButtons.Children.Add(BTN_Failed);
            main.Children.Add(TBOX_DataForUser);
            main.Children.Add(TBLOCK_Warning);
            main.Children.Add(IMAGE_Test);
            main.Children.Add(PANEL_TestManageButtons);

            LABEL_PassedFailed = new Label { FontSize = 20, Content = "", Visibility = Visibility.Hidden };
            main.Children.Add(LABEL_PassedFailed);
            Content = main;
        }

        private void OnUi(Action action)
        {
            if (Dispatcher.CheckAccess()) action(); else Dispatcher.Invoke(action);
        }

        public void SetStartBtnEnabled(bool isEnabled) { OnUi(() => BTN_Start.IsEnabled = isEnabled); }
        public void SetCancelBtnEnabled(bool isEnabled) { OnUi(() => BTN_Cancel.IsEnabled = isEnabled); }

        public void SetPassed() { OnUi(() => { LABEL_PassedFailed.Content = "Passed"; LABEL_PassedFailed.Foreground = Brushes.Green; }); }
        public void SetFailed() { OnUi(() => { LABEL_PassedFailed.Content = "Failed"; LABEL_PassedFailed.Foreground = Brushes.Red; }); }

        /// <summary>"Passed", "Failed", or "" before a run ended.</summary>
        public string GetPassedFailed()
        {
            string result = "";
            OnUi(() => result = LABEL_PassedFailed.Content as string ?? "");
            return result;
        }

        /// <summary>Hiding the mark (a run starts) also clears it, so an unfinished run reads "".</summary>
        public void SetPassedFailedVisibility(Visibility visibility)
        {
            OnUi(() => { LABEL_PassedFailed.Visibility = visibility; if (visibility != Visibility.Visible) LABEL_PassedFailed.Content = ""; });
        }
        public void SetTestImageVisibility(Visibility visibility) { OnUi(() => IMAGE_Test.Visibility = visibility); }
        public void SetWarningVisibility(Visibility visibility) { OnUi(() => TBLOCK_Warning.Visibility = visibility); }
        public void SetDataForUserVisibility(Visibility visibility) { OnUi(() => TBOX_DataForUser.Visibility = visibility); }
        /// <summary>
        /// The running test's warning, image and Confirm / Failed buttons (hidden when a run ends);
        /// each is shown again on its own by the next run's tests.
        /// </summary>
        public void SetControlsVisibility(Visibility visibility)
        {
            OnUi(() => { TBLOCK_Warning.Visibility = visibility; IMAGE_Test.Visibility = visibility; PANEL_TestManageButtons.Visibility = visibility; });
        }
        public void TestManageBtnsVisibility(Visibility visibility) { OnUi(() => PANEL_TestManageButtons.Visibility = visibility); }
        public void SetDataForUserIsReadOnly(bool isReadOnly) { OnUi(() => TBOX_DataForUser.IsReadOnly = isReadOnly); }

        public void SetDataForUserRegularFormat()
        {
            OnUi(() => { TBOX_DataForUser.Foreground = Brushes.Black; TBOX_DataForUser.FontWeight = FontWeights.Normal; TBOX_DataForUser.Text = ""; });
        }

        /// <summary>The running test's name and instruction, shown to the user.</summary>
        public void SetDataForUser(string text) { OnUi(() => TBOX_DataForUser.Text = text); }

        /// <summary>The text the user typed (the report's user comment at the end of a run).</summary>
        public string GetDataForUser()
        {
            string text = "";
            OnUi(() => text = TBOX_DataForUser.Text);
            return text;
        }

        public void SetWarning(string text)
        {
            OnUi(() => { TBLOCK_Warning.Text = text ?? ""; TBLOCK_Warning.Visibility = string.IsNullOrEmpty(text) ? Visibility.Hidden : Visibility.Visible; });
        }

        /// <summary>Shows the test's image file, if it exists.</summary>
        public void SetTestImage(string imageFile)
        {
            OnUi(() =>
            {
                IMAGE_Test.Visibility = Visibility.Hidden;
                if (string.IsNullOrEmpty(imageFile) || !System.IO.File.Exists(imageFile))
                    return;
                IMAGE_Test.Source = new BitmapImage(new Uri(System.IO.Path.GetFullPath(imageFile)));
                IMAGE_Test.Visibility = Visibility.Visible;
            });
        }
    }
}
