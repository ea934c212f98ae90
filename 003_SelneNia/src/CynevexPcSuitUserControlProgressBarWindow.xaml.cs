/*
 * Window whose code only loads its markup-defined content through InitializeComponent.
 */
namespace SelneNia
{
    public partial class ProgressBarWindow : System.Windows.Window
    {
        public ProgressBarWindow()
        {
            InitializeComponent();
        }
    }
}
