using System.Windows;
using System.Windows.Controls;

namespace SelneNia
{
	/// <summary>
	/// Interaction logic for StatusDisplayDisableNotice.xaml
	/// </summary>
	public partial class StatusDisplayDisableNotice : UserControl
	{
		/// <summary>
		/// Static notice only; it has no behaviour beyond its two labels.
		/// </summary>
		public StatusDisplayDisableNotice()
		{
			this.InitializeComponent();
		}
	}
}
