/*
 * Lets the user pick a controller message by choosing a category, then a mnemonic, from two combo
 * boxes. Assigning MessagesDataContainer fills the category box, and selecting a category refills
 * the message box through the container's mnemonic-to-data lookup, filtered by IsParametersList.
 * Each new message selection is reported through MessageSelectionChangedEvent as the mnemonic
 * string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using GeneralServices;
using GeneralServicesForTools;

namespace SelneNia
{
	/// <summary>
	/// Interaction logic for ControllerMessagesList.xaml
	/// </summary>
	public partial class ControllerMessagesList : UserControl
	{
		/// <summary>
		/// When true, only messages whose IsParameter is True are listed; when false, NA messages
		/// are listed too. A change applies only on the next refill.
		/// </summary>
		private bool m_IsParametersList = false;
		private ControllerMessagesDataContainer m_MessagesDataContainer = null;

		public event SimpleEvent MessageSelectionChangedEvent;
		
		public ControllerMessagesList()
		{
			this.InitializeComponent();
		}

		public void InitCategories()
		{
			CBOX_SelectMessagesCategory.Items.Clear();
			if(m_MessagesDataContainer == null)
				return;

			if(m_MessagesDataContainer.CategoriesList == null)
				return;

			ComboBoxItem  comboContainerItem;

			foreach (MessageCategory msgCat in m_MessagesDataContainer.CategoriesList )
			{
				// Categories whose names contain "*", "FIFO" or "Auto Gain" are left out of the
				// box.
				if (msgCat.CategoryName.Contains ("*") || msgCat.CategoryName.Contains ("FIFO") || msgCat.CategoryName.Contains ("Auto Gain"))
					continue;

				comboContainerItem = new ComboBoxItem();
				comboContainerItem.Content = msgCat;
				CBOX_SelectMessagesCategory.Items.Add(comboContainerItem);	
			}
			// Selecting the first category lets the category selection handler fill the message
			// box.
			CBOX_SelectMessagesCategory.SelectedIndex = 0;
		}

		private void CBOX_SelectMessagesCategory_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Clearing the box drops the selection to -1, which is ignored.
			if(CBOX_SelectMessagesCategory.SelectedIndex < 0)
			    return;

			ComboBoxItem  comboContainerItem = (ComboBoxItem)CBOX_SelectMessagesCategory.SelectedItem;
			MessageCategory msgCat = (MessageCategory)comboContainerItem.Content;
			this.CBOX_SelectMessages.Items.Clear();

		    List<string> msgsToShow;
		    ControllerMessagesData mData;

			// A category whose only entry is "All" stands for every known mnemonic.
			if(msgCat.MessagesList.Count == 1 && msgCat.MessagesList[0] == "All")
			{
                this.CBOX_SelectMessages.Items.Clear();
			    ControllerMessagesData message;
			
				msgsToShow = m_MessagesDataContainer.AllMessagesMnemonic;
				
				// Only the "All" view gets a leading "None" entry, so index 0 selects it rather
				// than a real message.
				this.CBOX_SelectMessages.Items.Add("None");
				msgsToShow.Sort();
				foreach(string mn in msgsToShow)
				{
                    message = m_MessagesDataContainer.MnemonicToData[mn.ToUpper()];
					// For example, an NA message is dropped when IsParametersList is true, and a
					// False one is always dropped.
					if(message.IsParameter == ControllerMessagesData.BoolData.True || ((message.IsParameter == ControllerMessagesData.BoolData.NA) && (m_IsParametersList == false)))
					{
						this.CBOX_SelectMessages.Items.Add(message.Mnemonic);
					}
				}
			}
			else
			{
                foreach (string mn in msgCat.MessagesList)
                {
                    // This uses the same filter, but it lists the category's own spelling of the
                    // mnemonic, not the stored one.
                    mData = m_MessagesDataContainer.MnemonicToData[mn.ToUpper()];
                    if (mData.IsParameter == ControllerMessagesData.BoolData.True || ((mData.IsParameter == ControllerMessagesData.BoolData.NA) && (m_IsParametersList == false)))
                    {
                        this.CBOX_SelectMessages.Items.Add(mn);
                    }
                }
			}

			// This selection raises the message selection handler, with "None" in the "All" view.
			this.CBOX_SelectMessages.SelectedIndex = 0;
		}

		private void CBOX_SelectMessages_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if(this.CBOX_SelectMessages.SelectedIndex < 0)
				return;

			if (MessageSelectionChangedEvent != null)
				MessageSelectionChangedEvent(this, new SimpleEvent_EventArgs((string)this.CBOX_SelectMessages.SelectedItem));
		}


		public bool IsParametersList
		{
			get
			{
				return m_IsParametersList;
			}
			set
			{
				m_IsParametersList = value;
			}
		}

		public string SelectedMessage 
		{
			get
			{
				string message = "";
				if (this.CBOX_SelectMessages.SelectedIndex >= 0)
					message = (string)this.CBOX_SelectMessages.SelectedItem;
				return message;
			}
			set
			{
                ControllerMessagesData data = m_MessagesDataContainer.MnemonicToData[value.ToUpper()];

				for (int i = 0; i < this.CBOX_SelectMessagesCategory.Items.Count; i++)
				{
					ComboBoxItem comboContainerItem = this.CBOX_SelectMessagesCategory.Items[i] as ComboBoxItem;
					if (comboContainerItem == null)
						continue;
					MessageCategory msgCat = comboContainerItem.Content as MessageCategory;
					if (msgCat == null)
						continue;

					// There is no break, so the last category named "All" wins. Switching category
					// refills the message box before the search below.
					if(msgCat.CategoryName == "All")
					{
						this.CBOX_SelectMessagesCategory.SelectedIndex = i;
					}
				}
				// IndexOf gives -1 when the mnemonic was filtered out, which leaves no message
				// selected.
				this.CBOX_SelectMessages.SelectedIndex = this.CBOX_SelectMessages.Items.IndexOf(data.Mnemonic);
			}
		}

		public void Clear()
		{

		}

        public ControllerMessagesDataContainer MessagesDataContainer
        {
            set
            {
                this.m_MessagesDataContainer = value;
                // The categories are rebuilt at once, so the container must be set before
                // SelectedMessage or SetCategoryToAll are used.
                InitCategories();
            }
        }

		public void SetCategoryToAll()
		{
			for (int i = 0; i < this.CBOX_SelectMessagesCategory.Items.Count; i++)
			{
				ComboBoxItem comboContainerItem = this.CBOX_SelectMessagesCategory.Items[i] as ComboBoxItem;
				if (comboContainerItem == null)
					continue;
				MessageCategory msgCat = comboContainerItem.Content as MessageCategory;
				if (msgCat == null)
					continue;

				// Unlike the SelectedMessage setter, this stops at the first category named "All".
				if (msgCat.CategoryName == "All")
				{
					this.CBOX_SelectMessagesCategory.SelectedIndex = i;
					return;
				}
			}

		}
	}
}
