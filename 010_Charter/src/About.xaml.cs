/*
 * Shows a two-tab About panel, with a general view and a recording-data view, and swaps them
 * inside BORDER_Main when a tab is clicked. Both views are built once in the constructor and
 * reused. Tab labels are English when MainMenu.LanguageType is 0 and Chinese when it is 1; any
 * other value adds no tabs. GraphParent is passed on to both views. Insert restores the last
 * selected tab from the settings store, and Exit writes it back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using SelneNia;
using System.Windows.Markup;


namespace Charter
{
    /// <summary>
    /// Interaction logic for About.xaml
    /// </summary>
    public partial class About : UserControl, IComponentConnector
    {
        GraphAbout m_GraphAbout;
        RecordingDataAbout m_RecordingDataAbout;
        public About()
        {
            this.InitializeComponent();

            // Both views are created once and kept in fields, so switching tabs reattaches the
            // same instances rather than building new ones.
            m_RecordingDataAbout = new RecordingDataAbout();
            m_GraphAbout = new GraphAbout();
            
            if (MainMenu.LanguageType == 0)
            {
                TAB_Buttons.AddButton("General information");
                TAB_Buttons.AddButton("Recording data information");
                // The handler is subscribed before ClickButton, so a click raised by the next line
                // can already reach it.
                TAB_Buttons.ButtonClickedEvent += new GeneralServicesForTools.SimpleEvent(TAB_Buttons_Clicked);
                TAB_Buttons.ClickButton("General information");
            }
            else if (MainMenu.LanguageType == 1)
            {
                TAB_Buttons.AddButton("基本信息");
                TAB_Buttons.AddButton("采样数据信息");
                TAB_Buttons.ButtonClickedEvent += new GeneralServicesForTools.SimpleEvent(TAB_Buttons_Clicked);
                TAB_Buttons.ClickButton("基本信息");
            }
        }

        /// <summary>
        /// Compares e.Message with the labels added in the constructor for the current language;
        /// any other text leaves the border's child unchanged.
        /// </summary>
        private void TAB_Buttons_Clicked(object sender, GeneralServicesForTools.SimpleEvent_EventArgs e)
        {
            if (MainMenu.LanguageType == 0)
            {
                if (e.Message == "General information")
                {
                    BORDER_Main.Child = m_GraphAbout;
                }
                else if (e.Message == "Recording data information")
                {
                    BORDER_Main.Child = m_RecordingDataAbout;
                }
            }
            else if (MainMenu.LanguageType == 1)
            {
                if (e.Message == "基本信息")
                {
                    BORDER_Main.Child = m_GraphAbout;
                }
                else if (e.Message == "采样数据信息")
                {
                    BORDER_Main.Child = m_RecordingDataAbout;
                }
            }
        }

        /// <summary>
        /// Write-only; the same value goes to both views so each works on the same graph.
        /// </summary>
        public string GraphParent
        {
            set
            {
                m_GraphAbout.GraphParent = value;
                m_RecordingDataAbout.GraphParent = value;
            }
        }

        public void Insert()
        {
            String selectedTab;
            if (MainMenu.LanguageType == 0)
            {
                try
                {
                    // If the lookup throws, the default tab is used. The stored text is the label
                    // that was selected at Exit, so it matches only if the language has not
                    // changed since.
                    selectedTab = GeneralServicesForTools.SettingsHandler.Instance.GetSettingsData("ChartAbout_SelectedTab");
                }
                catch
                {
                    selectedTab = "General information";
                }
                TAB_Buttons.ClickButton(selectedTab);
            }
            else if (MainMenu.LanguageType == 1)
            {
                try
                {
                    selectedTab = GeneralServicesForTools.SettingsHandler.Instance.GetSettingsData("ChartAbout_SelectedTab");
                }
                catch
                {
                    selectedTab = "基本信息";
                }
                TAB_Buttons.ClickButton(selectedTab);
            }
        }

        public void Exit()
        {
            // Saves the visible label text, which Insert later passes back to ClickButton.
            GeneralServicesForTools.SettingsHandler.Instance.SetSettingsData("ChartAbout_SelectedTab", TAB_Buttons.SelectedText);
        }
    }
}
