/*
 * Runs one vibration-measurement cycle on a motion controller: it records a velocity signal while
 * a test signal is injected into an axis, and then uploads the recorded samples. Start builds a
 * command list that configures the recorder and arms a trigger, then sends the list. When the send
 * finishes, a waiter watches for the end of the recording. The motor is then switched off through
 * the general services. That service's reply starts the upload, whose result is passed on through
 * UploadingEndedEvent. Stop and any error end the chain, and the flags checked in each handler
 * keep later steps from running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GeneralServicesForTools;
using DataRecordingLibrary;
using MotionLib;
using IxveDor;
using GeneralServicesWithCommunication;

namespace VibrationLib
{
    public class ObtainingDataForFFT
    {
        /// <summary>
        /// Raised at most once per run, by whichever helper reports an error first.
        /// </summary>
        public event SimpleEvent ErrorEvent;
        public event SimpleEvent WorkEndedEvent;
        public event SimpleEvent UploadingStartedEvent;
        /// <summary>
        /// Passes on the arguments from DataUploading unchanged, including its sender.
        /// </summary>
        public event DataUploading.DataSourceEvent UploadingEndedEvent;

        /// <summary>
        /// Recorded mnemonic with its index in brackets, which is split off before the lookup.
        /// </summary>
        public const string PARAMETER_FRO_RECORDING = "Vel[3]";

        /// <summary>
        /// Set by Stop; every later handler checks it so that a stopped run neither continues nor
        /// uploads.
        /// </summary>
        private bool m_IsStopPressed;
        private WaitForRecordingToEnd m_WaitForRecordingToEnd;

        private MotionGeneralServices m_MotionGeneralServices;
        private CommandListSender m_CommandListSender;

        private string m_Axis;
        /// <summary>
        /// Samples are taken once every this many controller loop cycles; the same value is handed
        /// to the upload.
        /// </summary>
        private int m_RecGap;
        /// <summary>
        /// Lets ErrorEventHandler react only to the first error from any of the helpers that share
        /// it.
        /// </summary>
        private bool m_ErrorReceived;

        public void Start(double samplingTime, string axis)
        {
            m_Axis = axis;
            m_IsStopPressed = false;
            m_ErrorReceived = false;

            // Rounds to the nearest whole number of loop cycles. For example, samplingTime 0.5
            // with a loop rate of 16000 gives 8 + 0.5, which truncates to 8.
            m_RecGap = (int)(samplingTime / 1000.0 * ControllerIdentityContainer.Instance.CurrentLoopSampleRate + 0.5);

            //Setup general service
            //
            m_MotionGeneralServices = new MotionGeneralServices();
            // The general services are later used for RecStop and MotorOff, and their
            // ServiceEndedEvent starts the upload.
            m_MotionGeneralServices.ErrorEvent += new SimpleEvent(ErrorEventHandler);
            m_MotionGeneralServices.ServiceEndedEvent += new DalvaTroCommunicatorEvent(ServiceEndedEvent);

            //Setup command list sender
            //
            m_CommandListSender = new CommandListSender();
            m_CommandListSender.ErrorEvent += new SimpleEvent(ErrorEventHandler);
            m_CommandListSender.SendEndedEvent += new SimpleEvent(CommandsSendEndedEventHandler);

            //Setup commands
            //
            List<string> commandsList = new List<string>();

            // An unknown mnemonic throws here, before anything is sent to the controller.
            int recordInt = GetComplexCanCodeForParameter(m_Axis, PARAMETER_FRO_RECORDING.ToUpper());
            commandsList.Add("ARecParam[1]=" + recordInt.ToString() + "\r");
            // Only recorder slot 1 carries a signal; slots 2 to 4 are set to 0.
            commandsList.Add("ARecParam[2]=0\r");
            commandsList.Add("ARecParam[3]=0\r");
            commandsList.Add("ARecParam[4]=0\r");

            string temp = "ARecLength=8000\r";
            commandsList.Add(temp);

            temp = "ARecGap=" + m_RecGap.ToString() + "\r";
            commandsList.Add(temp);

            // The trigger settings are added before ARecStart so that the recorder is armed with
            // them.
            AddTriggerDataToCommandList(m_Axis, ref commandsList);

            // The recorder starts before the axis is enabled and InjectType=5 is written. The
            // trigger watches InjectType and waits for the value 5, so this last write starts the
            // capture.
            commandsList.Add("ARecStart\r");
            commandsList.Add(axis + "InjectPoint=0\r");
            commandsList.Add(m_Axis + "MotorOn=1\r");
            commandsList.Add(m_Axis + "InjectType=5\r");

            m_CommandListSender.Send(commandsList, true);
        }

        /// <summary>
        /// Turns a mnemonic such as "VEL[3]" into its CAN code by splitting it into "VEL" and index
        /// 3. Without brackets, or when the index does not parse, the index is 0. The axis comes
        /// from m_Axis.
        /// </summary>
        private int GetComplexCanCodeForParameter(string axis, string mnemonic)
        {
            int index = 0;
            int iOfOpenBrace = mnemonic.IndexOf("[");
            if (iOfOpenBrace >= 0)
            {
                int iOfCloseBrace = mnemonic.IndexOf("]");
                string indexString = mnemonic.Substring(iOfOpenBrace + 1, iOfCloseBrace - iOfOpenBrace - 1);
                int.TryParse(indexString, out index);
                mnemonic = mnemonic.Substring(0, iOfOpenBrace);
            }

            //Check if mnemonic exist
            //
            if (!ControllerMessagesDataContainer.Instance.MnemonicToData.ContainsKey(mnemonic))
            {
                // Shows the error to the user before throwing, so the caller of Start receives a
                // plain exception with no message.
                SelneNia.ModalDialogHandler.Instance.ShowModalWindow(
                    MessBoxShowData.Instance.GetHeaderDescriptionByCode(125),
                    "Mnemonic " + mnemonic + MessBoxShowData.Instance.GetDataDescriptionByCode(30), SelneNia.EDialogTheme.ERROR);

                throw new Exception();
            }

            //Create parameter
            //
            ControllerMessagesData controllerMesData = ControllerMessagesDataContainer.Instance.MnemonicToData[mnemonic];
            ParameterData oneParameterData = new ParameterData
            {
                ParameterAxis = m_Axis,
                ParameterFullData = controllerMesData,
                ParameterIndex = index
            };

            int result = ParameterCanDescriptionHandler.CanDescriptionFromParameterData(oneParameterData);

            return result;
        }

        /// <summary>
        /// Points the recorder trigger at InjectType index 0 of the axis, with mask -1 so that all
        /// bits are compared against the value 5.
        /// </summary>
        private void AddTriggerDataToCommandList(string axis, ref List<string> commandsList)
        {
            ControllerMessagesData controllerMesData;
            controllerMesData = ControllerMessagesDataContainer.Instance.MnemonicToData["InjectType".ToUpper()];
            ParameterData triggerParameterData = new ParameterData
            {
                ParameterAxis = axis,
                ParameterFullData = controllerMesData,
                ParameterIndex = 0
            };

            int trigSourceInt = ParameterCanDescriptionHandler.CanDescriptionFromParameterData(triggerParameterData);
            commandsList.Add("ARecTrigSrc=" + trigSourceInt.ToString() + "\r");
            commandsList.Add("ARecTrigMask=-1\r");
            commandsList.Add("ARecTrigTyp=2\r");
            commandsList.Add("ARecTrigVal=5\r");
            commandsList.Add("ARecTrigPos=0\r");
        }

        /// <summary>
        /// Stops the recorder on the first error only; later errors are dropped.
        /// </summary>
        private void ErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            if (m_ErrorReceived)
                return;
            m_ErrorReceived = true;

            m_MotionGeneralServices.RecStop();

            if (ErrorEvent != null)
                ErrorEvent(sender, e);
        }

        private void CommandsSendEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // While stopping, the list that just finished sending is the one from Stop, so the run
            // is reported as ended.
            if (m_IsStopPressed)
            {
                if (WorkEndedEvent != null)
                    WorkEndedEvent(this, new SimpleEvent_EventArgs());
                return;
            }

            if (!m_IsStopPressed)
            {
                // A new waiter is created for each run; Stop or the end of the recording disposes
                // of it.
                m_WaitForRecordingToEnd = new WaitForRecordingToEnd();
                m_WaitForRecordingToEnd.ErrorEvent += new SimpleEvent(ErrorEventHandler);
                m_WaitForRecordingToEnd.RecordingEndedEvent += new SimpleEvent(RecordingEndedEventHandler);
                m_WaitForRecordingToEnd.Start();
            }
            else
                if (WorkEndedEvent != null)
                    WorkEndedEvent(this, new SimpleEvent_EventArgs());
        }

        /// <summary>
        /// When the recording is complete, the waiter is released and the motor is turned off,
        /// which leads on to ServiceEndedEvent.
        /// </summary>
        private void RecordingEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            if (m_IsStopPressed)
                return;

            if (m_WaitForRecordingToEnd != null)
            {
                m_WaitForRecordingToEnd.Stop();
                m_WaitForRecordingToEnd = null;
            }
          
            m_MotionGeneralServices.MotorOff(m_Axis);
        }

        private void ServiceEndedEvent(object sender, DalvaTroCommunicatorEventArgs e)
        {
            if (m_IsStopPressed)
                return;

            // Only the reply to the motor-off message continues the chain; other service replies
            // are ignored.
            if (e.MessageSend.Contains("MotorOn=0"))
            {
                if (UploadingStartedEvent != null)
                    UploadingStartedEvent(this, new SimpleEvent_EventArgs());

                DataUploading uploading = new DataUploading();
                uploading.ErrorEvent += new SimpleEvent(ErrorEventHandler);
                uploading.UploadingEndedEvent += new DataUploading.DataSourceEvent(UploadingRecordedDataEndedEventHandler);
                uploading.Start(m_RecGap);
            }
        }

        private void UploadingRecordedDataEndedEventHandler(object sender, DataUploading.DataSourceEvent_EventArgs e)
        {
            if (UploadingEndedEvent != null)
                UploadingEndedEvent(sender, e);
        }

        /// <summary>
        /// Sets the flag first so that replies still in flight are ignored. It then stops the
        /// recorder and the motor through the command sender, and the end of that send raises
        /// WorkEndedEvent.
        /// </summary>
        public void Stop()
        {
            m_IsStopPressed = true;
            
            if (m_WaitForRecordingToEnd != null)
            {
                m_WaitForRecordingToEnd.Stop();
                m_WaitForRecordingToEnd = null;
            }

            List<string> commandsList = new List<string>();
            commandsList.Add("ARecStop\r");
            commandsList.Add(m_Axis + "MotorOn=0\r");
            m_CommandListSender.Send(commandsList, true);
        }
    }
}
