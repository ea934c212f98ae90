/*
 * Code-behind for an empty WPF user control; the constructor only loads its XAML content.
 */
using System.Windows.Controls;
using System.Windows;
using BraroFen;
using GeneralServicesForTools;

namespace DrawLib
{
    public partial class TabelData : UserControl
    {
        public TabelData()
        {
            InitializeComponent();
        }
    }
}
