/*
 * Shows one main-menu icon and turns mouse actions on its border into events for the owner: button
 * release, enter, and leave with the pointer position. The SubMenu, IconeName, Index and
 * SubMenuDescription properties only carry data set by the owner. MainMenuMoreInfo opens a modal
 * information dialog naming the icon.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;


using GeneralServices;
using GeneralServicesForTools;

namespace SelneNia
{
	/// <summary>
	/// Interaction logic for MainMenuIcon.xaml
	/// </summary>
	public partial class MainMenuIcon : UserControl
	{
		public event SimpleEvent MainMenuIconMouseLeftButtonUpEvent;
		public event SimpleEvent MainMenuIconMouseEnterEvent;
		/// <summary>
		/// Leave passes the pointer position, so the owner can tell where the pointer went.
		/// </summary>
		public event PositionEvent MainMenuIconMouseLeaveEvent;

		public SubMenu SubMenu { get; set; }
		public string IconeName { get; set; }
		public int Index { get; set; }
		public SubMenuDescription SubMenuDescription { get; set; }

		public MainMenuIcon()
		{
			this.InitializeComponent();
		}

		public string Source
		{
			set
			{
				BitmapImage imsource = new BitmapImage();
				// UriSource must be set between BeginInit and EndInit. The path is resolved as a
				// relative URI.
				imsource.BeginInit();
				imsource.UriSource = new Uri(value, UriKind.Relative);
				imsource.EndInit();
				theIcon.Source = imsource;
			}
		}

		private void BRD_Icon_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			if (MainMenuIconMouseLeftButtonUpEvent != null)
				MainMenuIconMouseLeftButtonUpEvent(this, new SimpleEvent_EventArgs());
		}

		private void BRD_Icon_MouseEnter(object sender, MouseEventArgs e)
		{
			if (MainMenuIconMouseEnterEvent != null)
				MainMenuIconMouseEnterEvent(this, new SimpleEvent_EventArgs());
		}

		private void BRD_Icon_MouseLeave(object sender, MouseEventArgs e)
		{
			if (MainMenuIconMouseLeaveEvent != null)
			{
				// The coordinates are relative to this control, not to the window.
				Point pos = e.GetPosition(this);
				MainMenuIconMouseLeaveEvent(this, new PositionEventArgs(pos.X, pos.Y));
			}
		}

		private void MainMenuMoreInfo(object sender, RoutedEventArgs e)
		{
		    // The dialog text is description code 14 followed by the icon name in quotes.
		    ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode((int)MessBoxShowData.HeaderEnumCodes.Information),
		              MessBoxShowData.Instance.GetDataDescriptionByCode(14) + " \"" + this.IconeName + "\" ",
		              EDialogTheme.INFO, "", "", false);

		}


	}
}
