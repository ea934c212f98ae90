/*
 * Edits a set of communication connection definitions kept as entries in LBOX_Connections, with
 * the name, type and serial-port controls showing the selected entry. The add, update, delete,
 * move and load buttons change only the list box. Save Changes copies the list box into the shared
 * ConnHandlerList and saves it, while Cancel Changes reloads that shared list and refills the box.
 * m_IsCanExit records whether there are unsaved edits: edits clear it, saving sets it, and
 * IsCanExitPage asks before leaving while it is false. The control event handlers mark edits only
 * after Page_Loaded sets m_IsInitEnded, and they set the flag back to true while a list selection
 * is being copied into the controls.
 */
using SelneNia;
using GeneralServices;
using GeneralServicesForTools;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace DalvaTro
{
	/// <summary>
	/// Interaction logic for CommunicationConnection.xaml
	/// </summary>
	public partial class CommunicationConnection : Page, CynevexPageBaseInterface
	{
		/// <summary>
		/// True when there are no unsaved edits; IsDataChanged returns its inverse.
		/// </summary>
		private bool m_IsCanExit;
		/// <summary>
		/// Stays false until Page_Loaded has filled the controls, and IsCanExitPage clears it
		/// again, so the control filling on the next load is not counted as an edit.
		/// </summary>
		private bool m_IsInitEnded;
		/// <summary>
		/// True only while LBOX_Connections_SelectionChanged copies the selected entry into the
		/// controls.
		/// </summary>
		private bool m_IsListSelectionChanged;

		public CommunicationConnection()
		{
			InitializeComponent();

			// The controller type, baud and communication type combos start hidden.
			CBOX_ControllerType.Visibility	= Visibility.Hidden;

			CBOX_RSBoud.Visibility			= Visibility.Hidden;
			CBOX_RSBoud.SelectedIndex		= 4;

			CBOX_CommType.Visibility		= Visibility.Hidden;
			CBOX_CommType.SelectedIndex		= 1; // 0-RS232, 1-CAN

			// A new page starts with no unsaved edits and with initialisation not yet ended.
			m_IsCanExit						= true;
			m_IsInitEnded					= false;
			m_IsListSelectionChanged		= false;
		}

		public void Close()
		{
			
		}

		public bool IsCanExitPage()
		{
			// With unsaved edits, a Yes/No dialog (message code 11) decides, and answering No
			// keeps the page open.
			if(!m_IsCanExit)
			{
				bool p_OperationEndWithOk = ModalDialogHandler.Instance.ShowModalWindow(
						MessBoxShowData.Instance.GetHeaderDescriptionByCode( 11 ),
						MessBoxShowData.Instance.GetDataDescriptionByCode( 11 ),
						SelneNia.EDialogTheme.ERROR, "Yes", "No") ;

				if( !p_OperationEndWithOk )
				{
					return false;
				}
			}


			// Resetting the flag makes the control filling in the next Page_Loaded run without
			// marking edits.
			m_IsInitEnded = false;
			return true;
		}

		public bool IsDataChanged()
		{
			return !m_IsCanExit;
		}

		/// <summary>
		/// These interface answers are constants: no connection is allowed, and the communication
		/// combo, general buttons and axis combo are not shown.
		/// </summary>
		public bool IsAllowedConnected()
		{
			return false;
		}

		public bool DoShowCommunicationCombo()
		{
			return false;
		}

		public bool DoShowGeneralButtons()
		{
			return false;
		}

		public bool DoShowAxisCombo()  
		{
			return false;
		}

		public void AxisChanged(  string axis        )
		{
		}

		public void ViewChanged( string newView )
		{
		}


		/// <summary>
		/// Always answers true for this page.
		/// </summary>
		public bool CynevexWindoDoHandleCommunicationError()
		{
			return true;
		}


		private void BTN_Add_Click(object sender, RoutedEventArgs e)
		{
			// The duplicate name check asks the shared connection list, not the entries already in
			// the list box.
			bool p_IsConnExist = Communication.ConnHandlerList.Instance.IsNameExistInList(TBOX_ConnName.Text);

			if (p_IsConnExist)
			{
				ModalDialogHandler.Instance.ShowModalWindow(
					MessBoxShowData.Instance.GetHeaderDescriptionByCode( 9 ),
					MessBoxShowData.Instance.GetDataDescriptionByCode( 27 ), EDialogTheme.ERROR ) ;
				return;
			}

			// Sets the name, communication type, port and baud controls back to black.
			SetAllControlsForgroundColor(Brushes.Black);

			Communication.ConnectionData p_ConnectionData = GetControlsConnectionData();

			LBOX_Connections.Items.Add(p_ConnectionData);
			// Selecting the new last entry raises the list selection handler, which copies it back
			// into the controls.
			LBOX_Connections.SelectedIndex = LBOX_Connections.Items.Count - 1;
			m_IsCanExit = false;
		}


		private void BTN_Update_Click(object sender, RoutedEventArgs e)
		{
			// Without a selected entry there is nothing to replace.
			if (LBOX_Connections.SelectedIndex <= -1)
			{
				return;
			}

			int p_Ind = LBOX_Connections.SelectedIndex;

			Communication.ConnectionData p_ConnectionData_New = GetControlsConnectionData();
			Communication.ConnectionData p_ConnectionData_Old = (Communication.ConnectionData)LBOX_Connections.Items[p_Ind];

			// Only a renamed entry is checked, so updating an entry under its own name is not
			// rejected as a duplicate.
			if (p_ConnectionData_Old.m_Name != p_ConnectionData_New.m_Name)
			{
				// Check if name exist
				bool p_IsConnExist = Communication.ConnHandlerList.Instance.IsNameExistInList(p_ConnectionData_New.m_Name);

				if (p_IsConnExist)
				{
					ModalDialogHandler.Instance.ShowModalWindow(
						MessBoxShowData.Instance.GetHeaderDescriptionByCode( 9 ),
						MessBoxShowData.Instance.GetDataDescriptionByCode( 27 ), EDialogTheme.ERROR ) ;
					return;
				}
			}

			// The entry is replaced in place and then selected again, so the controls keep showing
			// the same slot.
			LBOX_Connections.Items[p_Ind] = p_ConnectionData_New;
			LBOX_Connections.SelectedIndex = p_Ind;
			m_IsCanExit = false;
		}

		private void BTN_Delete_Click(object sender, RoutedEventArgs e)
		{
			if (LBOX_Connections.SelectedIndex == -1)
			{
				return;
			}

			int p_Ind = LBOX_Connections.SelectedIndex;

			LBOX_Connections.Items.RemoveAt(p_Ind);


			// The new selection keeps the position where possible: with three entries, deleting
			// index 2 leaves a count of 2, which equals p_Ind, so index 1 is selected, while
			// deleting index 1 selects index 1, now the entry that followed.
			if (p_Ind == 0)
			{
				LBOX_Connections.SelectedIndex = 0;
			}
			else if (p_Ind == LBOX_Connections.Items.Count)
			{
				LBOX_Connections.SelectedIndex = LBOX_Connections.Items.Count - 1;
			}
			else
			{
				LBOX_Connections.SelectedIndex = p_Ind;
			}

			m_IsCanExit = false;
		}

		private void BTN_Load_Click(object sender, RoutedEventArgs e)
		{
			// Asks for Yes/No confirmation (message code 28) first, because the load replaces
			// every entry in the list box.
			bool p_OperationEndWithOk = ModalDialogHandler.Instance.ShowModalWindow(
				MessBoxShowData.Instance.GetHeaderDescriptionByCode( 9 ),
				MessBoxShowData.Instance.GetDataDescriptionByCode( 28 ),
				SelneNia.EDialogTheme.ERROR, "Yes", "No") ;

			if( !p_OperationEndWithOk )
			{
				return;
			}


			System.Windows.Forms.OpenFileDialog p_OpenFileDialog = new System.Windows.Forms.OpenFileDialog();
			p_OpenFileDialog.Filter = "Xml file|*.xml";

			// If no start folder has been stored yet, the missing tag is ignored and the dialog
			// keeps its default folder.
			try
			{
				p_OpenFileDialog.InitialDirectory = SettingsHandler.Instance.GetSettingsData("CommunicationConnection_Load_StartDirectory");
			}
			catch( CynevexXmlHandler.CynevexXmlHandler_TagNotFound_Exception )
			{
			}

			System.Windows.Forms.DialogResult p_DialogResult = p_OpenFileDialog.ShowDialog();
			if( p_DialogResult != System.Windows.Forms.DialogResult.OK )
			{
				return;
			}

			// Save directory
			string p_InitibalDirectory = System.IO.Path.GetDirectoryName(p_OpenFileDialog.FileName);
			// The chosen folder is stored as the start folder for the next load.
			SettingsHandler.Instance.SetSettingsData("CommunicationConnection_Load_StartDirectory", p_InitibalDirectory);

			string p_FilePath = p_OpenFileDialog.FileName;

			List<Communication.CommHandler> p_List = Communication.ConnHandlerList.ReadListFromFile(p_FilePath);

			// The file's entries replace the whole list, and null handlers are skipped.
			LBOX_Connections.Items.Clear();

			for (int i = 0; i < p_List.Count; i++)
			{
				Communication.CommHandler p_CommHandler = p_List[i];

				if (p_CommHandler != null)
				{
					LBOX_Connections.Items.Add(p_CommHandler.ConnectionData);
				}
			}

			LBOX_Connections.SelectedIndex = 0;
		}

		private void BTN_LoadAppend_Click(object sender, RoutedEventArgs e)
		{
			System.Windows.Forms.OpenFileDialog p_OpenFileDialog = new System.Windows.Forms.OpenFileDialog();
			p_OpenFileDialog.Filter = "Xml file|*.xml";

			try
			{
				p_OpenFileDialog.InitialDirectory = SettingsHandler.Instance.GetSettingsData("CommunicationConnection_LoadAppend_StartDirectory");
			}
			catch( CynevexXmlHandler.CynevexXmlHandler_TagNotFound_Exception )
			{
			}

			System.Windows.Forms.DialogResult p_DialogResult = p_OpenFileDialog.ShowDialog();
			if( p_DialogResult != System.Windows.Forms.DialogResult.OK )
			{
				return;
			}

			// Save directory
			string p_InitibalDirectory = System.IO.Path.GetDirectoryName(p_OpenFileDialog.FileName);
			SettingsHandler.Instance.SetSettingsData("CommunicationConnection_LoadAppend_StartDirectory", p_InitibalDirectory);

			string p_FilePath = p_OpenFileDialog.FileName;

			List<Communication.CommHandler> p_List = Communication.ConnHandlerList.ReadListFromFile(p_FilePath);

			// Every loaded name is checked before any entry is added, so a single clash (message
			// code 29) adds nothing at all.
			foreach (Communication.CommHandler currCommHandler in p_List)
			{
				if (currCommHandler != null && currCommHandler.ConnectionData != null)
				{
					bool p_IsConnExist = Communication.ConnHandlerList.Instance.IsNameExistInList(currCommHandler.ConnectionData.m_Name);
					if (p_IsConnExist)
					{
						ModalDialogHandler.Instance.ShowModalWindow(
							MessBoxShowData.Instance.GetHeaderDescriptionByCode( 9 ),
							MessBoxShowData.Instance.GetDataDescriptionByCode( 29 ), EDialogTheme.ERROR ) ;
						return;
					}
				}
			}

			for (int i = 0; i < p_List.Count; i++)
			{
				Communication.CommHandler p_CommHandler = p_List[i];

				if (p_CommHandler != null && p_CommHandler.ConnectionData != null)
				{
					// As in the check above, a handler whose ConnectionData is null is skipped.
					LBOX_Connections.Items.Add(p_CommHandler.ConnectionData);
				}
			}

			// Selects the first entry, which refills the controls.
			LBOX_Connections.SelectedIndex = 0;
		}

		private void BTN_SaveAs_Click(object sender, RoutedEventArgs e)
		{
			System.Windows.Forms.SaveFileDialog p_SaveFileDialog = new System.Windows.Forms.SaveFileDialog();
			p_SaveFileDialog.Filter = "Xml file|*.xml";

			try
			{
				p_SaveFileDialog.InitialDirectory = SettingsHandler.Instance.GetSettingsData("CommunicationConnection_SaveAs_StartDirectory");
			}
			catch( CynevexXmlHandler.CynevexXmlHandler_TagNotFound_Exception )
			{
			}

			System.Windows.Forms.DialogResult p_DialogResult = p_SaveFileDialog.ShowDialog();
			if( p_DialogResult != System.Windows.Forms.DialogResult.OK )
			{
				return;
			}

			// Save directory
			string p_InitibalDirectory = System.IO.Path.GetDirectoryName(p_SaveFileDialog.FileName);
			SettingsHandler.Instance.SetSettingsData("CommunicationConnection_SaveAs_StartDirectory", p_InitibalDirectory);

			string p_FilePath = p_SaveFileDialog.FileName;

			// Create list
			List<Communication.CommHandler> p_List = new List<Communication.CommHandler>();
			Communication.CommHandler p_CommHandler;

			// Each list box entry is wrapped in a new CommHandler for writing, and only the file
			// is written; the shared connection list is not changed.
			foreach (Communication.ConnectionData connectionData in LBOX_Connections.Items)
			{
				p_CommHandler = new Communication.CommHandler(connectionData);
				p_List.Add(p_CommHandler);
			}

			Communication.ConnHandlerList.WriteList(p_List, p_FilePath);
			// Writing the file counts as saving, so leaving the page no longer asks for
			// confirmation.
			m_IsCanExit = true;
		}

		//*******************************************************
		private void CBOX_CommType_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Builds default connection data that carries only the chosen type, and the call below
			// updates just the communication part of the controls.
			Communication.ConnectionData p_ConnectionData = new Communication.ConnectionData(0);

			if (CBOX_CommType.SelectedIndex == 0)
			{
				BRDR_RS_Params.Visibility = Visibility.Visible;
				p_ConnectionData.m_CommType = Communication.CommHandler.CommTypes.RS_232;
			}
			else if (CBOX_CommType.SelectedIndex == 1)
			{
				BRDR_RS_Params.Visibility = Visibility.Hidden;
				p_ConnectionData.m_CommType = Communication.CommHandler.CommTypes.CAN;
			}

			SetConnectionDataToControls(p_ConnectionData, true);

			// After loading, a change of type counts as an edit, except while a list selection is
			// being shown, when the second check sets the flag back to true.
			if (m_IsInitEnded)
			{
				m_IsCanExit = false;
			}

			if (m_IsListSelectionChanged)
			{
				m_IsCanExit = true;
			}
		}

		private void TBOX_KeyUp(object sender, KeyEventArgs e)
		{
			// Uses the same two-flag rule as the communication type handler: an edit after
			// loading, but no edit while a list selection is being copied into the controls.
			if (m_IsInitEnded)
			{
				m_IsCanExit = false;
			}

			if (m_IsListSelectionChanged)
			{
				m_IsCanExit = true;
			}
		}

		private void CBOX_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Uses the same two-flag rule for the other combo boxes.
			if (m_IsInitEnded)
			{
				m_IsCanExit = false;
			}

			if (m_IsListSelectionChanged)
			{
				m_IsCanExit = true;
			}
		}

		private void LBOX_Connections_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// A cleared selection, or an item that is not ConnectionData, leaves the controls as
			// they are.
			if (LBOX_Connections.SelectedIndex < 0)
			{
				return;
			}

			Communication.ConnectionData p_ConnectionData = LBOX_Connections.SelectedItem as Communication.ConnectionData;

			if (p_ConnectionData == null)
			{
				return;
			}

			// Raised during the copy so that the control handlers fired by it do not count as
			// edits.
			m_IsListSelectionChanged = true;

			SetConnectionDataToControls(p_ConnectionData);
			SetAllControlsForgroundColor(Brushes.Black);
			m_IsListSelectionChanged = false;
		}


		private void BTN_MoveUp_Click(object sender, RoutedEventArgs e)
		{
			if (LBOX_Connections.SelectedIndex < 0)
			{
				return;
			}

			// The first entry cannot move up.
			if (LBOX_Connections.SelectedIndex == 0)
			{
				// Do nothing
				return;
			}

			int p_Ind = LBOX_Connections.SelectedIndex;
			int p_NewInd = p_Ind - 1;

			Communication.ConnectionData p_ConnectionData = (Communication.ConnectionData)LBOX_Connections.SelectedItem;

			// Removing and reinserting the entry moves it one place up in the list box, and the
			// shared list gets a matching move by index p_Ind + 1.
			LBOX_Connections.Items.RemoveAt(p_Ind);
			LBOX_Connections.Items.Insert(p_NewInd, p_ConnectionData);

			Communication.ConnHandlerList.Instance.MoveItemUp(p_Ind + 1);
			// Selecting the entry again at its new position keeps it shown in the controls.
			LBOX_Connections.SelectedIndex = p_NewInd;
		}


		private void BTN_MoveDown_Click(object sender, RoutedEventArgs e)
		{
			if (LBOX_Connections.SelectedIndex < 0)
			{
				return;
			}

			// The last entry cannot move down.
			if (LBOX_Connections.SelectedIndex == LBOX_Connections.Items.Count - 1)
			{
				// Do nothing
				return;
			}

			int p_Ind = LBOX_Connections.SelectedIndex;
			int p_NewInd = p_Ind + 1;

			Communication.ConnectionData p_ConnectionData = (Communication.ConnectionData)LBOX_Connections.SelectedItem;

			// Moves the entry one place down in the list box, with the matching call on the shared
			// list, and then selects it again.
			LBOX_Connections.Items.RemoveAt(p_Ind);
			LBOX_Connections.Items.Insert(p_NewInd, p_ConnectionData);

			Communication.ConnHandlerList.Instance.MoveItemDown(p_Ind + 1);
			LBOX_Connections.SelectedIndex = p_NewInd;
		}

		//*************************************************************************
		private void BTN_TestConn_Click(object sender, RoutedEventArgs e)
		{
			// Tests the values currently in the controls, which may not be saved or even added to
			// the list yet.
			Communication.ConnectionData p_ConnectionData = GetControlsConnectionData();


			Communication.CommHandler p_CommHandler = null;

			// Any type other than RS-232 gets a CAN handler.
			if (p_ConnectionData.m_CommType == Communication.CommHandler.CommTypes.RS_232)
			{
				p_CommHandler = new Communication.CommHandler_RS_232(p_ConnectionData);
			}
			else
			{
				p_CommHandler = new Communication.CommHandler_CAN(p_ConnectionData);
			}

			bool p_RetVal = IxveDor.DalvaTroCommunicator.Instance.Connect(p_CommHandler, true);

			if (p_RetVal)
			{
				ModalDialogHandler.Instance.ShowModalWindow(
					MessBoxShowData.Instance.GetHeaderDescriptionByCode( 10 ),
					MessBoxShowData.Instance.GetDataDescriptionByCode( 30 ),
					SelneNia.EDialogTheme.INFO) ;
			}
			else
			{
				// On failure, the communicator's FailMessage is added on a new line after the
				// standard text.
				ModalDialogHandler.Instance.ShowModalWindow(
					MessBoxShowData.Instance.GetHeaderDescriptionByCode( 8 ),
					MessBoxShowData.Instance.GetDataDescriptionByCode( 31 ) +
					"\r\n" + IxveDor.DalvaTroCommunicator.Instance.FailMessage, EDialogTheme.ERROR) ;
			}
		}

		private void Page_Loaded(object sender, RoutedEventArgs e)
		{
			// Lists the serial ports present on this machine.
			string[] p_SerialPortNames = SerialPort.GetPortNames();
			CBOX_RSCom.Items.Clear();

			foreach (string currPortName in p_SerialPortNames)
			{
				CBOX_RSCom.Items.Add(currPortName);
			}


			CBOX_ControllerType.Items.Clear();
			// Products are shown as "1 - name", "2 - name" and so on in the order of
			// ProductIdToName, and GetControlsConnectionData removes this prefix again.
			int index1 = 1;

			foreach (string currProduct in GeneralServicesForTools.ProductsContainer.Instance.ProductIdToName.Values)
			{
				CBOX_ControllerType.Items.Add(index1.ToString() + " - " + currProduct);
				index1++;
			}

			// Filling the list selects entry 0 while m_IsInitEnded is still false, so that fill is
			// not counted as an edit.
			InitConnectionsList();	
			m_IsInitEnded = true;
		}

		private void SetAllControlsForgroundColor(Brush color)
		{
			TBOX_ConnName.Foreground			= color;

			CBOX_CommType.Foreground			= color;
			CBOX_RSCom.Foreground				= color;
			CBOX_RSBoud.Foreground			= color;
		}
		//------------------------------------------------
		private Communication.ConnectionData GetControlsConnectionData()
		{
			Communication.ConnectionData p_ConnectionData = new Communication.ConnectionData( 0 );

			p_ConnectionData.m_Name = TBOX_ConnName.Text;

			// The text "2 - Alpha" has " - " at index 1, which leaves "Alpha" to look up by name,
			// while text without the separator is looked up whole.
			if (CBOX_ControllerType.Text != "")
			{
				int index1 = CBOX_ControllerType.Text.IndexOf(" - ");
				string product = CBOX_ControllerType.Text;

				if (index1 >= 0)
				{
					product = product.Substring(index1 + " - ".Length);
				}
				p_ConnectionData.m_ControllerType = GeneralServicesForTools.ProductsContainer.Instance.ProductNameToId[product];
			}

			// Only RS-232 fills in the baud rate and port, so CAN data carries just the name,
			// controller type and type.
			if (CBOX_CommType.SelectedIndex == 0)
			{
				p_ConnectionData.m_CommType = Communication.CommHandler.CommTypes.RS_232;

				// A baud text such as "3 - 19,200" becomes "3 - 19200" and then "19200", and text
				// that does not parse leaves the baud rate at 0.
				string p_BaudRate = CBOX_RSBoud.Text.Replace(",", "");

				int index1 = p_BaudRate.IndexOf(" - ");
				if (index1 >= 0)
				{
					p_BaudRate = p_BaudRate.Substring(index1 + " - ".Length);
				}

				Int32.TryParse(p_BaudRate, out p_ConnectionData.m_Rs232_BaudRate);
				p_ConnectionData.m_Rs232_PortName = CBOX_RSCom.Text;
			}

			return p_ConnectionData;
		}

		//------------------------------------------------
		private void SetDefaultValuesToControls()
		{
			// With entries named "New Connection 2" and "New Connection 5", the highest number
			// found is 5, so the default name is "New Connection 6".
			TBOX_ConnName.Text				= "New Connection " + (GetLatestNewConnectionIndex() + 1).ToString();
			CBOX_ControllerType.SelectedIndex = 1;
			CBOX_CommType.SelectedIndex		= 0;
			
		}
	//*****************************************************************


		private void SetConnectionDataToControls(  Communication.ConnectionData connectionData, bool setCommunicationDataOnly = false)
		{
			// With setCommunicationDataOnly set, the name, controller type and communication type
			// are left as they are, and only the serial settings are refreshed.
			if (!setCommunicationDataOnly)
			{
				TBOX_ConnName.Text = connectionData.m_Name;
				// The controller type is shown at the position of its id in the product list.
				int p_TypeIndex = 0;
				foreach (var currId in GeneralServicesForTools.ProductsContainer.Instance.ProductIdToName.Keys)
				{
					if (currId.Equals(connectionData.m_ControllerType))
					{
						CBOX_ControllerType.SelectedIndex = p_TypeIndex;
						break;
					}
					p_TypeIndex++;
				}
				// The enum value is used directly as the combo index, matching the order 0 for
				// RS-232 and 1 for CAN.
				CBOX_CommType.SelectedIndex = (int)connectionData.m_CommType;
			}

			// Decided by the combo's current index, so in the communication-only path the type
			// shown already decides whether the serial settings are set.
			if (CBOX_CommType.SelectedIndex == 0)
			{
				CBOX_RSBoud.SelectedIndex = Communication.ConnectionData.FromRsBaudToIndex(connectionData.m_Rs232_BaudRate);

				// A stored port that is not among the detected ports is added so that it can still
				// be shown.
				int index1 = CBOX_RSCom.Items.IndexOf(connectionData.m_Rs232_PortName);
				if (index1 < 0)
				{
					CBOX_RSCom.Items.Add(connectionData.m_Rs232_PortName);
				}

				CBOX_RSCom.Text = connectionData.m_Rs232_PortName;
			}
		}
		// ******************************************
		private void InitConnectionsList()
		{
			// Rebuilds the list box from the shared connection list, skipping missing handlers and
			// missing data, and then selects the first entry.
			LBOX_Connections.Items.Clear();
			
			for (int i = 0; i < Communication.ConnHandlerList.Instance.NumOfConnections; i++)
			{
				Communication.CommHandler p_CommHandler = Communication.ConnHandlerList.Instance.GetConnection(i);

				if (p_CommHandler != null)
				{
					Communication.ConnectionData p_ConnectionData = p_CommHandler.ConnectionData;

					if (p_ConnectionData != null)
					{
						LBOX_Connections.Items.Add(p_ConnectionData);
					}
				}
			}

			LBOX_Connections.SelectedIndex = 0;
		}

		private int GetLatestNewConnectionIndex()
		{
			int retVal = 0;

			foreach (Communication.ConnectionData connectionData in LBOX_Connections.Items)
			{
				// Reads the text after the first "New Connection ", and a suffix that does not
				// parse counts as 0.
				if (connectionData.m_Name.Contains("New Connection "))
				{
					int index1 = connectionData.m_Name.IndexOf("New Connection ");
					string indexStr = connectionData.m_Name.Substring(index1 + "New Connection ".Length);

					int ind;
					Int32.TryParse(indexStr, out ind);
					if (ind > retVal)
					{
						retVal = ind;
					}
				}
			}

			return retVal;
		}
		//----------------------------------------------
		private void SaveList()
		{
			Communication.ConnHandlerList.Instance.SaveCon = true;

			// The shared list is cleared and rebuilt in list box order, so the order and any
			// deletions made on the page carry over before it is saved.
			Communication.ConnHandlerList.Instance.Clear();

			foreach (Communication.ConnectionData connectionData in LBOX_Connections.Items)
			{
				Communication.ConnHandlerList.Instance.AddConnection(connectionData);
			}

			Communication.ConnHandlerList.Instance.SaveList();
		}

		private void BTN_CancelChanges_Click(object sender, RoutedEventArgs e)
		{
			// Reloads the shared list first so that the list box is rebuilt from its stored state,
			// dropping the page's edits.
			Communication.ConnHandlerList.Instance.InitList();

			InitConnectionsList();

			m_IsCanExit = true;
		}

		private void BTN_SaveChanges_Click(object sender, RoutedEventArgs e)
		{
			// Copies the list box into the shared list and saves it, after which leaving the page
			// no longer asks for confirmation.
			SaveList();
			
			m_IsCanExit = true;
		}
	}
}
