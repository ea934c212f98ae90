/*
 * Fills a panel of text boxes with the header of a loaded recording when the control loads,
 * finding the recording by GraphParent. Numeric header fields are shown as plain numbers.
 * Parameter and trigger-source codes are turned into mnemonic names through the controller message
 * table, and the trigger type is turned into a word. GraphParent must be set before the Loaded
 * event fires, since every lookup uses it as the key.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using GeneralServicesForTools;

namespace Charter
{
    /// <summary>
    /// Interaction logic for RecordingDataAbout.xaml
    /// </summary>
    public partial class RecordingDataAbout : UserControl
    {
        public RecordingDataAbout()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Key into LoadedGraphsData.Instance that names the loaded recording this panel describes.
        /// </summary>
        public string GraphParent { get; set; }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
			TBOX_ActualLengthOfRecordedData        .Text	= LoadedGraphsData.Instance[GraphParent].UploadedDataHeader.ActualLengthOfRecordedData     .ToString();
			TBOX_RecordedParameters1               .Text    = GetParameterDescription( LoadedGraphsData.Instance[GraphParent].UploadedDataHeader.RecordedParameters1 );
			TBOX_RecordedParameters2               .Text    = GetParameterDescription( LoadedGraphsData.Instance[GraphParent].UploadedDataHeader.RecordedParameters2 );
			TBOX_RecordedParameters3               .Text    = GetParameterDescription( LoadedGraphsData.Instance[GraphParent].UploadedDataHeader.RecordedParameters3 );
			TBOX_RecordedParameters4               .Text    = GetParameterDescription( LoadedGraphsData.Instance[GraphParent].UploadedDataHeader.RecordedParameters4 );
			TBOX_RequestedLengthOfRecordedData     .Text    = LoadedGraphsData.Instance[GraphParent].UploadedDataHeader.RequestedLengthOfRecordedData  .ToString();
			TBOX_RecordingGep			           .Text    = LoadedGraphsData.Instance[GraphParent].UploadedDataHeader.RecordingGep					.ToString();
			TBOX_TriggerSource			           .Text    = GetParameterDescription( LoadedGraphsData.Instance[GraphParent].UploadedDataHeader.TriggerSource );
			TBOX_TriggerMask			           .Text    = LoadedGraphsData.Instance[GraphParent].UploadedDataHeader.TriggerMask					.ToString();
			TBOX_TriggerType			           .Text    = GetTriggerType( LoadedGraphsData.Instance[GraphParent].UploadedDataHeader.TriggerType );
			TBOX_TriggerValue		  	           .Text    = LoadedGraphsData.Instance[GraphParent].UploadedDataHeader.TriggerValue					.ToString();
			TBOX_TriggerPosition		           .Text    = LoadedGraphsData.Instance[GraphParent].UploadedDataHeader.TriggerPosition				.ToString();
			TBOX_ControllerSamplePerSeconde        .Text    = LoadedGraphsData.Instance[GraphParent].UploadedDataHeader.ControllerSamplePerSeconde    .ToString();
			TBOX_IndexOfFirstElement		       .Text    = LoadedGraphsData.Instance[GraphParent].UploadedDataHeader.IndexOfFirstElement			.ToString();
			TBOX_IndexOfTriggerLocation			   .Text    = LoadedGraphsData.Instance[GraphParent].UploadedDataHeader.IndexOfTriggerLocation		.ToString();
			TBOX_IndexOfLastElement				   .Text    = LoadedGraphsData.Instance[GraphParent].UploadedDataHeader.IndexOfLastElement			.ToString();
			TBOX_UserUnitsForPara1				   .Text    = LoadedGraphsData.Instance[GraphParent].UploadedDataHeader.UserUnitsForPara1				.ToString();
			TBOX_UserUnitsForPara2				   .Text    = LoadedGraphsData.Instance[GraphParent].UploadedDataHeader.UserUnitsForPara2				.ToString();
			TBOX_UserUnitsForPara3				   .Text    = LoadedGraphsData.Instance[GraphParent].UploadedDataHeader.UserUnitsForPara3				.ToString();
			TBOX_UserUnitsForPara4				   .Text    = LoadedGraphsData.Instance[GraphParent].UploadedDataHeader.UserUnitsForPara4				.ToString();
        }

		/// <summary>
		/// Turns a packed code into text: the low nine bits pick the message entry, bits 16 to 27
		/// give an array index for array entries, and bits 10 to 12 give a letter suffix. For
		/// example, 0x00030805 yields entry 5, index 3 and event 2, giving the mnemonic plus
		/// "[3]-C".
		/// </summary>
		private string GetParameterDescription( int complexCanCode )
		{
			if  ( ( ControllerIdentityContainer.Instance != null ) && ( ControllerMessagesDataContainer.Instance.CanCodeToData != null ) )
			{
				// Masking with 0x1FF keeps only bits 0 to 8, so codes that differ only in their
				// index or event bits share one table entry.
				int reducedCanCode = complexCanCode & 0x1FF;
				if ( ControllerMessagesDataContainer.Instance.CanCodeToData.ContainsKey( reducedCanCode ) )
				{
					ControllerMessagesData messageData = ControllerMessagesDataContainer.Instance.CanCodeToData[ reducedCanCode ];

					string description = messageData.Mnemonic;
					// A mnemonic of "None" is returned as it is, with no index or suffix.
					if ( description != "None" )
					{
						if ( messageData.IsArray == ControllerMessagesData.BoolData.True )
						{
							// Casting to uint before shifting keeps the shift logical, and the
							// mask has already cleared the top bits, so the index ranges from 0 to
							// 4095.
							int arrayIndex = (int)( (uint)( complexCanCode & 0x0FFF0000 ) >> 16 );
							description += "[" + arrayIndex.ToString() + "]";
						}
				
						int eventCode = (int)( (uint)( complexCanCode & 0x00001C00 ) >> 10 );
						// Event codes 0 to 7 map to the letters A to H.
						char eventChar = Convert.ToChar( Convert.ToByte( 'A' ) + eventCode );
						description += "-" + eventChar;

						return description;
					}

					return description;
				}
			}

			// If the message table is missing, or the reduced code has no entry, the full code is
			// shown as a decimal number.
			return complexCanCode.ToString();
		}

		/// <summary>
		/// Maps trigger type codes 0 to 7 to fixed English labels; any other value gives "Unknown".
		/// </summary>
		private string GetTriggerType( int triggerType )
		{
			string typeDescription = "";
			switch ( triggerType )
			{
				case 0:
					typeDescription = "None";
					break;

				case 1:
					typeDescription = "Greater than";
					break;

				case 2:
					typeDescription = "Equal to";
					break;

				case 3:
					typeDescription = "Not equal to";
					break;

				case 4:
					typeDescription = "Smaller than";
					break;

				case 5:
					typeDescription = "Rising edge";
					break;

				case 6:
					typeDescription = "Falling edge";
					break;

				case 7:
					typeDescription = "Manually forced";
					break;

				default:
					typeDescription = "Unknown";
					break;
			}
 
			return typeDescription;
		}


		
		
    }

}
