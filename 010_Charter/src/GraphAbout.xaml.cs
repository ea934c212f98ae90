/*
 * Loaded copies the texts of the GraphAboutData loaded under GraphParent into the boxes, or empty
 * texts when nothing is loaded. After that, each text change writes the four editable boxes back
 * into that same object.
 */
using System.Windows;
using System.Windows.Controls;

namespace Charter
{
    /// <summary>
    /// Shows the texts about the graph loaded under GraphParent; the user, client, project and
    /// comment are edited in place and saved with the graph.
    /// </summary>
    public partial class GraphAbout : UserControl
    {
        private bool m_IsFilling;

        public GraphAbout()
        {
            InitializeComponent();
        }

        public string GraphParent { get; set; }

        private GraphAboutData AboutData
        {
            get
            {
                LoadedGraphsData.GraphData graphData = LoadedGraphsData.Instance[GraphParent];
                return graphData == null ? null : graphData.GraphAboutData;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            GraphAboutData about = AboutData ?? new GraphAboutData();
            // Filling the boxes raises TextChanged; without this flag, each write would store
            // boxes that are not filled yet over the loaded values.
            m_IsFilling = true;
            TBOX_RecordingTime.Text = about.RecordingTime;
            TBOX_ControllerType.Text = about.ControllerType;
            TBOX_ControllerFwVersion.Text = about.ControllerFwVersion;
            TBOX_UserName.Text = about.UserName;
            TBOX_ClientName.Text = about.ClientName;
            TBOX_ProjectName.Text = about.ProjectName;
            TBOX_GraphComment.Text = about.GraphComment;
            m_IsFilling = false;
        }

        private void TBOX_TextChanged(object sender, TextChangedEventArgs e)
        {
            GraphAboutData about = AboutData;
            // When no graph is loaded under GraphParent, edits are shown but kept nowhere.
            if (m_IsFilling || about == null)
            {
                return;
            }
            // Recording time and controller texts are not written back.
            about.UserName = TBOX_UserName.Text;
            about.ClientName = TBOX_ClientName.Text;
            about.ProjectName = TBOX_ProjectName.Text;
            about.GraphComment = TBOX_GraphComment.Text;
        }
    }
}
