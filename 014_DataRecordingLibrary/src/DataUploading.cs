/*
 * Asks the controller on the current connection to upload a recording and turns its single
 * comma-separated reply into chart series. Start sends the upload command through the
 * DalvaTroCommunicator singleton. Its callback passes replies to HandleReceivedMessage. Error
 * replies go to HandleError, and data replies go to ParssRecordedData, which reads the header,
 * builds a time series plus one series per used parameter slot, fills them from field 40 onward
 * and raises UploadingEndedEvent. Parse failures and timeouts raise ErrorEvent, and Stop makes
 * later replies be ignored.
 */
using System.Collections.Generic;
using System;
using SelneNia;
using IxveDor;
using Charter;
using Communication;
using GeneralServices;
using GeneralServicesForTools;
namespace DataRecordingLibrary
{
    public class DataUploading
    {
        #region Data Members
        /// <summary>
        /// Payload of UploadingEndedEvent: the filled series list, with the time series first, and
        /// the header parsed from the same reply.
        /// </summary>
        public class DataSourceEvent_EventArgs : EventArgs
        {
            public List<ChartDataSource>     DataSourceList     { get; set; }
            public UploadedDataHeader        UploadedDataHeader { get; set; }

            public DataSourceEvent_EventArgs(List<ChartDataSource> dataSourceList,  UploadedDataHeader uploadedDataHeader)
            {
                DataSourceList = dataSourceList;
                UploadedDataHeader = uploadedDataHeader;
            }
        }
        /// <summary>
        /// Position in the split reply where sample values begin; shorter replies are rejected,
        /// which also guarantees that header fields 0 to 22 and parameter slots 1 to 8 exist.
        /// </summary>
        private const    int INDEX_OF_RECRODED_DATA = 40;
        /// <summary>
        /// Filled by Register through the ref argument; Send passes it so that replies come back to
        /// this instance's handler.
        /// </summary>
        private          ulong m_CommunicatorId;
        /// <summary>
        /// Set by Stop and never cleared by Start, so once stopped, received replies are dropped
        /// for good, though timeouts still raise ErrorEvent.
        /// </summary>
        private          bool  m_IsStoped;
        /// <summary>
        /// Samples between recorded rows; Start sets it, but ParssRecordedData replaces it with
        /// field 10 of the reply before any row time is computed.
        /// </summary>
        private          int   m_RecGap;

        #endregion Data Memebers

        public delegate void DataSourceEvent(object sender, DataSourceEvent_EventArgs e);
        public event SimpleEvent     ErrorEvent;
        public event DataSourceEvent UploadingEndedEvent;
        public DataUploading()
        {
            m_IsStoped = false;
            // Registration happens here, so this instance gets communicator callbacks before Start
            // is ever called.
            DalvaTroCommunicator.Instance.Register(DalvaTroCommunicatorEvent, ref m_CommunicatorId);
        }
        #region Public Methodes
        public void Start(int recGap)
        {
            m_RecGap = recGap;
            
             // With no connection the method returns silently: nothing is sent and no event is
             // raised.
             int    connIndex = ConnHandlerList.Instance.CurrentConnectionIndex;
            CommHandler commHand  = ConnHandlerList.Instance.GetConnection(connIndex);
            if(commHand == null)
            {
                return;
            }
           
            string sendString = ""; 
            // CAN connections need the continuous prefix, giving "@#Continuous:ARecUpload\r";
            // other connection types send "ARecUpload\r" alone.
            if(CommHandler.CommTypes.CAN == commHand.CommType)
            { 
                sendString = "@#Continuous:";
            }            
            sendString += "ARecUpload\r";
            // The reply or a timeout arrives later through DalvaTroCommunicatorEvent, not as a
            // result of this call.
            DalvaTroCommunicator.Instance.Send(m_CommunicatorId, sendString, commHand, 10000d);

            
        }
        #endregion Public Methodes
        #region Private Methodes
        private void HandleReceivedMessage(String message)
        {
            // The stop flag is checked first and the error text second, so an error reply that
            // also contains '>' goes to HandleError and never reaches the parser.
            if(m_IsStoped)
            {
                return;
            }
            if(message.Contains("ERR "))
            {
                HandleError(message);
                return;
            }
            // Messages without '>' are dropped with no event.
            if(!message.Contains(">"))
            {
                return;
            }
            ParssRecordedData(message);      
            
           
        }
        private void HandleError(String message)
        {
            char[] chArray = new[] { '>', '\r' };
            message = message.Trim(chArray);


            string description = message;
            // This overwrites the previous assignment at once; from here on the raw message is
            // used only in the text built below.
            description = "Error occured on Upload\r\n";
            // Only the description lookup sits inside the try, and only FormatException is caught;
            // anything else thrown here leaves before the dialog and ErrorEvent.
            int errorCode = ControllerErrorInterpreter.Instance.GetErrorCodeFromErrorString(message);

            try
            {
                description += ControllerErrorInterpreter.Instance.GetErrorDescriptionByCode(errorCode);
            }
            catch(FormatException formatException)
            {
                description = null;
            }
            // On a failed lookup the dialog shows only the trimmed message between line breaks;
            // otherwise it shows the message, then the fixed heading, then the looked-up
            // description.
            if(description == null)
            {
                description = "\r\n" + message + "\r\n";
            }
            else
            {
                description = message + "\r\n" + description;
            }
            ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(34), description, EDialogTheme.INFO, "");
            if(ErrorEvent != null)
            {
                ErrorEvent(this, new SimpleEvent_EventArgs());
            }
           
        }
        
        #endregion Private Methodes
        #region Events Hendlers
        private void DalvaTroCommunicatorEvent(object sender, DalvaTroCommunicatorEventArgs e)
        {
            switch(e.TheEventType)
            {
                case DalvaTroCommunicatorEventArgs.EventType.MessageReceived :
                    HandleReceivedMessage(e.MessageFromController);
                    break;

                // Timeouts skip the stop flag check, and unlike the other error paths they pass
                // the text "Timeout" in the event args.
                case DalvaTroCommunicatorEventArgs.EventType.Timeout:
                    if(ErrorEvent != null)
                    {
                        ErrorEvent(this, new SimpleEvent_EventArgs("Timeout"));
                    }
                    break;
            }
        }
        #endregion Events Hendlers
        #region Tools
        /// <summary>
        /// Fields 1 to 8 hold parameter descriptions; a zero or unparsable field means the slot is
        /// unused and gets no series. The time series is always at index 0.
        /// </summary>
        private List<ChartDataSource> InitiateDataSources(String[] recordedDataValues)
        {
            var returnValue = new List<ChartDataSource>();
            var time = new ChartDataSource { Title = "Recording Time", Data = new List<double>() };
            returnValue.Add(time);
            // Bounded by both slot 8 and the array length, although ParssRecordedData already
            // ensures at least 40 fields.
            for(int i = 1; i <= 8 && i < recordedDataValues.Length; i++)
            {
                int parameterDescription;
                // TryParse leaves 0 when it fails, so an unparsable slot takes the same skip as a
                // zero slot.
                Int32.TryParse(recordedDataValues[i], out parameterDescription);
                if (parameterDescription == 0)
                {
                    continue;
                }

                var parameter   = new ChartDataSource { Data = new List<double>() };
                // A CAN code missing from the table or with an empty mnemonic gives null here; the
                // ToString call then throws, and ParssRecordedData's catch reports it.
                ParameterData parameterData = ParameterCanDescriptionHandler.ParameterDataFromCanDescription(parameterDescription);
                parameter.Title = parameterData.ToString();
                returnValue.Add(parameter);
            }
            return returnValue;
        }
        private double CalculateRowTime(int rowIndex)
        {
            // Example: row 5 with a gap of 2 at a sample rate of 1000 gives 5 * 2 / 1000 = 0.01.
            var returnValue = (rowIndex*(double)m_RecGap)/ControllerIdentityContainer.Instance.CurrentLoopSampleRate;
            return returnValue;
        }
        private void GetRecordedData(string[] recordedDataValues , ref List<ChartDataSource> dataSourceList)
        {

            // Values are dealt round-robin across the parameter series, and each row starts with a
            // time point; with time plus two parameters, values 40, 41, 42, 43 go to series 1, 2,
            // 1, 2 while rows 0 and 1 get time points.
            try
            {

                int setIndex = 0;
                int rowIndex = 0;
          
                for(int i = INDEX_OF_RECRODED_DATA; i < recordedDataValues.Length; i++)
                {
                    int theValue = 0;
                    if(setIndex == 0)
                    {
                        // If no parameter slot is used, the list holds only the time series, so
                        // the index below runs past it and the catch handles the exception.
                        dataSourceList[setIndex].Data.Add(CalculateRowTime(rowIndex++));
                        setIndex++;
                    }

                    // An unparsable value is stored as 0 rather than skipped, keeping the series
                    // aligned row by row.
                    Int32.TryParse(recordedDataValues[i], out theValue);
                        dataSourceList[setIndex].Data.Add(theValue); 

                   setIndex++;

                   // Wrapping to 0 starts a new row, so the next value first appends the next time
                   // point.
                   if(setIndex == dataSourceList.Count)
                   {
                       setIndex = 0;
                   }
                }
            }
            catch(Exception ex)
            {
                // This catch returns normally, so ParssRecordedData still raises
                // UploadingEndedEvent with whatever was filled before the failure.
                ModalDialogHandler.Instance.ShowModalWindow( MessBoxShowData .Instance.GetHeaderDescriptionByCode(5),  MessBoxShowData .Instance.GetDataDescriptionByCode(104) + "\r\n" + ex.Message + "\r\n" + MessBoxShowData .Instance .GetDataDescriptionByCode (23), EDialogTheme.INFO, "");
                if(ErrorEvent != null)
                {
                    ErrorEvent(this, new SimpleEvent_EventArgs());
                }
            }
        }
        private UploadedDataHeader GetUploadedDataHeader(string[] recordedDataValues)
        {
           // Fields are read by fixed position: 0 to 4, then 9 to 22. Fields 5 to 8 are skipped
           // here, although InitiateDataSources reads fields 1 to 8 as parameter slots.
           var  returnValue = new UploadedDataHeader();
           int theResult = 0;
           int recDataIndex = 0;

           // TryParse sets theResult to 0 on failure, so reusing the variable never carries a
           // previous field's value forward.
           Int32.TryParse(recordedDataValues[recDataIndex++], out theResult);
           returnValue.ActualLengthOfRecordedData = theResult;
           Int32.TryParse(recordedDataValues[recDataIndex++], out theResult);
           returnValue.RecordedParameters1        = theResult;
           Int32.TryParse(recordedDataValues[recDataIndex++], out theResult);
           returnValue.RecordedParameters2        = theResult;
           Int32.TryParse(recordedDataValues[recDataIndex++], out theResult);
           returnValue.RecordedParameters3        = theResult;
           Int32.TryParse(recordedDataValues[recDataIndex++], out theResult);
           returnValue.RecordedParameters4        = theResult;
           recDataIndex++;
           recDataIndex++;
           recDataIndex++;
           recDataIndex++;
           Int32.TryParse(recordedDataValues[recDataIndex++], out theResult);
           returnValue.RequestedLengthOfRecordedData = theResult;
           Int32.TryParse(recordedDataValues[recDataIndex++], out theResult);
           // Field 10 is the same field that ParssRecordedData parses into m_RecGap.
           returnValue.RecordingGep               = theResult;
           Int32.TryParse(recordedDataValues[recDataIndex++], out theResult);
           returnValue.TriggerSource              = theResult;
           Int32.TryParse(recordedDataValues[recDataIndex++], out theResult);
           returnValue.TriggerMask                = theResult;
           Int32.TryParse(recordedDataValues[recDataIndex++], out theResult);
           returnValue.TriggerType= theResult;
           Int32.TryParse(recordedDataValues[recDataIndex++], out theResult);
           returnValue.TriggerValue          = theResult;
           Int32.TryParse(recordedDataValues[recDataIndex++], out theResult);
           returnValue.ControllerSamplePerSeconde = theResult;
           Int32.TryParse(recordedDataValues[recDataIndex++], out theResult);
           returnValue.IndexOfFirstElement        = theResult;
           Int32.TryParse(recordedDataValues[recDataIndex++], out theResult);
           returnValue.IndexOfTriggerLocation     = theResult;
           Int32.TryParse(recordedDataValues[recDataIndex++], out theResult);
           returnValue.IndexOfLastElement         = theResult;
           Int32.TryParse(recordedDataValues[recDataIndex++], out theResult);
           returnValue.UserUnitsForPara1          = theResult;
           Int32.TryParse(recordedDataValues[recDataIndex++], out theResult);
           returnValue.UserUnitsForPara2          = theResult;
           Int32.TryParse(recordedDataValues[recDataIndex++], out theResult);
           returnValue.UserUnitsForPara3          = theResult;
           Int32.TryParse(recordedDataValues[recDataIndex++], out theResult);
           returnValue.UserUnitsForPara4           = theResult;
           return returnValue;
        }
        private void ParssRecordedData(string recordedData)
        {
            try
            {
                char[] chArray = new[] { '>', '\r' };
                // Both '>' and '\r' are trimmed from each end before splitting, so the first and
                // last fields parse as plain numbers.
                recordedData = recordedData.Trim(chArray);
                char[] chArraySep = new[] { ',' };
                string[] splitedRecordedDataValues = recordedData.Split(chArraySep);
                if(splitedRecordedDataValues.Length < INDEX_OF_RECRODED_DATA)
                {
                     ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData .Instance.GetHeaderDescriptionByCode(34),  MessBoxShowData .Instance .GetDataDescriptionByCode (105) + "\r\n" + MessBoxShowData .Instance .GetDataDescriptionByCode (23), EDialogTheme.INFO, "");
                    if(ErrorEvent != null)
                    {
                        ErrorEvent(this, new SimpleEvent_EventArgs());
                    }
                    return;
                }

                // This must run before GetRecordedData, because CalculateRowTime reads m_RecGap;
                // an unparsable field sets it to 0, which makes every row time 0.
                string recGap = splitedRecordedDataValues[10] ;
                Int32.TryParse(recGap ,out m_RecGap );
                UploadedDataHeader uploadedDataHeader = GetUploadedDataHeader(splitedRecordedDataValues);

                List<ChartDataSource> dataSourceList = InitiateDataSources(splitedRecordedDataValues);
                GetRecordedData(splitedRecordedDataValues, ref dataSourceList);
                // This is reached even after GetRecordedData reported its own failure, but not
                // when an exception lands in the catch below.
                if(UploadingEndedEvent != null)
                {
                    UploadingEndedEvent(this, new DataSourceEvent_EventArgs(dataSourceList, uploadedDataHeader));
                }
                

            }
            catch( Exception ex) 
            {
                // This covers failures in header reading and series creation, for example a null
                // parameter lookup in InitiateDataSources.
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(34),  MessBoxShowData .Instance .GetDataDescriptionByCode (106) + "\r\n" + ex.Message + MessBoxShowData .Instance .GetDataDescriptionByCode (23), EDialogTheme.INFO, "");
                if(ErrorEvent != null)
                {
                    ErrorEvent(this, new SimpleEvent_EventArgs());
                }
            }
        }

        /// <summary>
        /// Only sets the flag; the communicator registration stays in place and no event is raised.
        /// </summary>
        public void Stop()
        {
            m_IsStoped = true;
        }
        #endregion Tools
    }
}
