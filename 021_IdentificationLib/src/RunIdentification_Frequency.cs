/*
 * Drives one frequency step of an axis identification as a chain of callbacks. Start builds the
 * setup commands and sends them. Their completion starts recording, and a finished recording turns
 * the motor off. The motor-off reply triggers a controller fault query, and a fault-free reply
 * triggers the identification calculation. When that completes, the output is read, and its
 * arrival raises RunSingleFrequencyHandlingEndedEvent. ServiceEndedEventHandler routes each
 * completed controller service by the text sent. Stop sets a shared flag that makes the other
 * handlers ignore late callbacks, then turns the motor off and lets that reply end the step.
 */
namespace IdentificationLib
{
    using SelneNia;
    using IxveDor;
    using DataRecordingLibrary;
    using GeneralServices;
    using GeneralServicesForTools;
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Windows;

    internal class RunIdentification_Frequency
    {
        private SimpleEvent m_ErrorEvent;
        private SingleFrequencyRuningEndEvent m_RunSingleFrequencyHandlingEndedEvent;
        private SimpleEvent m_StartOneFrequencyHandlingEvent;
        private SimpleEvent m_ShowConFltMessageEvent;
        private ExcitationTableData m_CurrentExcitationTableItem;
        private ExcitationTableData m_PreviouseExcitationTableItem;
        private IdentificationOutputData m_PreviouseOutputData;
        private GeneralSetupData m_GeneralSetupData;
        private ProtectionsData m_ProtectionsData;
        private AutomationData m_AutomationData;
        private string m_Axis;
        private int m_FrequencyIndex;
        private LogIdentificationForDebug m_LogIdentificationForDebug;
        private SendPreIdentification m_SendPreIdentification;
        private IdentGeneralServices m_IdentGeneralServices;
        private WaitForRecordingToEnd m_WaitForRecordingToEnd;
        private ReadIdentificationOutput m_ReadIdentificationOutput;
        /// <summary>
        /// Set by Stop and cleared by Start. While it is true the progression handlers do nothing,
        /// and only the motor-off reply in ServiceEndedEventHandler acts.
        /// </summary>
        private bool m_IsStopped;

        public event SimpleEvent ErrorEvent
        {
            // The add and remove accessors lock on the instance, but the raise sites read the
            // backing field without that lock.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.m_ErrorEvent = (SimpleEvent) Delegate.Combine(this.m_ErrorEvent, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m_ErrorEvent = (SimpleEvent) Delegate.Remove(this.m_ErrorEvent, value);
            }
        }

        public event SimpleEvent ShowConFltMessageEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.m_ShowConFltMessageEvent = (SimpleEvent) Delegate.Combine(this.m_ShowConFltMessageEvent, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m_ShowConFltMessageEvent = (SimpleEvent) Delegate.Remove(this.m_ShowConFltMessageEvent, value);
            }
        }

        public event SingleFrequencyRuningEndEvent RunSingleFrequencyHandlingEndedEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.m_RunSingleFrequencyHandlingEndedEvent = (SingleFrequencyRuningEndEvent) Delegate.Combine(this.m_RunSingleFrequencyHandlingEndedEvent, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m_RunSingleFrequencyHandlingEndedEvent = (SingleFrequencyRuningEndEvent) Delegate.Remove(this.m_RunSingleFrequencyHandlingEndedEvent, value);
            }
        }

        public event SimpleEvent StartOneFrequencyHandlingEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.m_StartOneFrequencyHandlingEvent = (SimpleEvent) Delegate.Combine(this.m_StartOneFrequencyHandlingEvent, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m_StartOneFrequencyHandlingEvent = (SimpleEvent) Delegate.Remove(this.m_StartOneFrequencyHandlingEvent, value);
            }
        }

        public void Start(string axis, ExcitationTableData currentExcitationTableItem, ExcitationTableData previouseExcitationTableItem, IdentificationOutputData previouseOutputData, GeneralSetupData generalSetupData, ProtectionsData protectionsData, AutomationData automationData, bool isAmplitudeCalculationNotNeeded, int frequencyIndex, LogIdentificationForDebug logIdentificationForDebug)
        {
            this.m_CurrentExcitationTableItem = currentExcitationTableItem;
            this.m_PreviouseExcitationTableItem = previouseExcitationTableItem;
            this.m_PreviouseOutputData = previouseOutputData;
            this.m_GeneralSetupData = generalSetupData;
            this.m_ProtectionsData = protectionsData;
            this.m_AutomationData = automationData;
            this.m_Axis = axis;
            this.m_FrequencyIndex = frequencyIndex;
            this.m_LogIdentificationForDebug = logIdentificationForDebug;
            this.m_IsStopped = false;
            // Fresh helpers are created and subscribed on every call. Stop uses them, so Stop is
            // only valid after Start has run.
            this.m_SendPreIdentification = new SendPreIdentification();
            this.m_SendPreIdentification.ErrorEvent += new SimpleEvent(this.ErrorEventHandler);
            this.m_SendPreIdentification.SendEndedEvent += new SimpleEvent(this.SendPreIdentificationEndedEventHandler);
            this.m_IdentGeneralServices = new IdentGeneralServices();
            this.m_IdentGeneralServices.ErrorEvent += new SimpleEvent(this.ErrorEventHandler);
            this.m_IdentGeneralServices.ServiceEndedEvent += new DalvaTroCommunicatorEvent(this.ServiceEndedEventHandler);
            this.m_ReadIdentificationOutput = new ReadIdentificationOutput();
            this.m_ReadIdentificationOutput.ErrorEvent += new SimpleEvent(this.ErrorEventHandler);
            this.m_ReadIdentificationOutput.OutputReceivedEndedEvent += new SimpleEvent(this.OutputReceivedEndedEventHandler);
            BuildPreIdentificationCommandsList list = new BuildPreIdentificationCommandsList();
            List<string> commandsList = null;
            // Only BuildPreIdentificationCommandsList_Exception is handled here; any other
            // exception from the builder propagates to the caller of Start.
            try
            {
                commandsList = list.GetPreIdentificationCommandsList(axis, currentExcitationTableItem, previouseExcitationTableItem, previouseOutputData, generalSetupData, protectionsData, automationData, isAmplitudeCalculationNotNeeded);
            }
            catch (BuildPreIdentificationCommandsList_Exception exception)
            {
                string messageText = exception.Message;
                try
                {
                    // A failure while logging is shown in a message box and does not stop the
                    // error handling that follows.
                    this.m_LogIdentificationForDebug.LogOnError(this.m_FrequencyIndex, this.m_CurrentExcitationTableItem, null);
                }
                catch (Exception logException)
                {
                    ShowLogException("ConFlt Exception on Log " + logException.Message);
                }
                // The user sees the builder's message in a modal dialog, then ErrorEvent is
                // raised, and nothing is sent to the controller.
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(0x10), messageText, EDialogTheme.INFO, "", "", false);
                if (this.m_ErrorEvent != null)
                {
                    this.m_ErrorEvent(this, new SimpleEvent_EventArgs());
                }
                return;
            }
            if (this.m_StartOneFrequencyHandlingEvent != null)
            {
                // The text joins the frequency, with two decimals in the current culture, and the
                // rounded amplitude with '|'. For example, 5 and 12.6 give "5.00|13". Adding 0.5
                // and truncating moves negatives toward zero, so -2.7 gives -2.
                this.m_StartOneFrequencyHandlingEvent(this, new SimpleEvent_EventArgs(currentExcitationTableItem.Frequency.ToString("F02") + "|" + ((int) (currentExcitationTableItem.Amplitude + 0.5)).ToString()));
            }
            // The chain continues when SendPreIdentification raises SendEndedEvent, handled in
            // SendPreIdentificationEndedEventHandler.
            this.m_SendPreIdentification.Send(commandsList);
        }

        /// <summary>
        /// Kept apart so the callers still run where WPF cannot load (the test host under Mono).
        /// </summary>
        private static void ShowLogException(string text)
        {
            MessageBox.Show(text);
        }

        /// <summary>
        /// Re-raises any helper error as this object's ErrorEvent with empty arguments, so
        /// subscribers see this object as sender and not the helper's arguments.
        /// </summary>
        private void ErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            if (this.m_ErrorEvent != null)
            {
                this.m_ErrorEvent(this, new SimpleEvent_EventArgs());
            }
        }

        /// <summary>
        /// Interprets the reply to the fault query. It returns true for code zero. Otherwise it
        /// logs, raises ShowConFltMessageEvent with the looked-up description and returns false,
        /// which halts the chain.
        /// </summary>
        private bool IsConFltNoFalt(string message)
        {
            int num;
            char[] trimChars = new char[] { '\r', '>' };
            // Both '\r' and '>' are trimmed from both ends, so "0\r>" becomes "0". A reply that
            // still fails to parse leaves num at 0 and counts as no fault.
            message = message.Trim(trimChars);
            int.TryParse(message, out num);
            if (num == 0)
            {
                return true;
            }
            string errorDescriptionByCode = ControllerErrorInterpreter.Instance.GetErrorDescriptionByCode(num);
            try
            {
                this.m_LogIdentificationForDebug.LogOnError(this.m_FrequencyIndex, this.m_CurrentExcitationTableItem, null);
            }
            catch (Exception exception)
            {
                ShowLogException("ConFlt Exception on Log " + exception.Message);
            }
            if (this.m_ShowConFltMessageEvent != null)
            {
                this.m_ShowConFltMessageEvent(this, new SimpleEvent_EventArgs(errorDescriptionByCode));
            }
            return false;
        }

        /// <summary>
        /// Last step of the normal chain: hands the current excitation item and the output just
        /// read to the end-of-step subscribers, unless Stop has run.
        /// </summary>
        private void OutputReceivedEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            if (!this.m_IsStopped && (this.m_RunSingleFrequencyHandlingEndedEvent != null))
            {
                this.m_RunSingleFrequencyHandlingEndedEvent(this, new SingleFrequencyRuningEndEvent_Args(this.m_CurrentExcitationTableItem, this.m_ReadIdentificationOutput.CycleIdentificationOutputData));
            }
        }

        /// <summary>
        /// Drops the recording waiter and turns the motor off. The motor-off reply returns to
        /// ServiceEndedEventHandler, which then asks for the fault code.
        /// </summary>
        private void RecordingEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            if (!this.m_IsStopped)
            {
                if (this.m_WaitForRecordingToEnd != null)
                {
                    this.m_WaitForRecordingToEnd.Stop();
                    this.m_WaitForRecordingToEnd = null;
                }
                this.m_IdentGeneralServices.MotorOff(this.m_Axis);
            }
        }

        /// <summary>
        /// The setup commands are done, so recording starts. Its completion returns through
        /// ServiceEndedEventHandler as a RecStart message.
        /// </summary>
        private void SendPreIdentificationEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            if (!this.m_IsStopped)
            {
                this.m_IdentGeneralServices.RecStart();
            }
        }

        /// <summary>
        /// Sets the flag first so callbacks from the helpers being stopped do nothing, then stops
        /// the helpers and turns the motor off.
        /// </summary>
        public void Stop()
        {
            this.m_IsStopped = true;
            if (this.m_WaitForRecordingToEnd != null)
            {
                this.m_WaitForRecordingToEnd.Stop();
                this.m_WaitForRecordingToEnd = null;
            }
            this.m_SendPreIdentification.Stop();
            this.m_ReadIdentificationOutput.Stop();
            // With the flag set, the reply to this motor-off raises
            // RunSingleFrequencyHandlingEndedEvent, so subscribers still learn the step ended.
            this.m_IdentGeneralServices.MotorOff(this.m_Axis);
        }

        /// <summary>
        /// Routes each completed service by a substring of the message sent. The checks run in
        /// order, so a message containing several keys takes the first matching branch.
        /// </summary>
        private void ServiceEndedEventHandler(object sender, DalvaTroCommunicatorEventArgs e)
        {
            if (this.m_IsStopped)
            {
                // After Stop only the motor-off reply matters. The end event then carries whatever
                // output data the reader holds at that moment.
                if (e.MessageSend.Contains("MotorOn=0") && (this.m_RunSingleFrequencyHandlingEndedEvent != null))
                {
                    this.m_RunSingleFrequencyHandlingEndedEvent(this, new SingleFrequencyRuningEndEvent_Args(this.m_CurrentExcitationTableItem, this.m_ReadIdentificationOutput.CycleIdentificationOutputData));
                }
            }
            else if (e.MessageSend.Contains("RecStart"))
            {
                // The waiter is kept in the field so that Stop and RecordingEndedEventHandler can
                // stop it.
                this.m_WaitForRecordingToEnd = new WaitForRecordingToEnd();
                this.m_WaitForRecordingToEnd.ErrorEvent += new SimpleEvent(this.ErrorEventHandler);
                this.m_WaitForRecordingToEnd.RecordingEndedEvent += new SimpleEvent(this.RecordingEndedEventHandler);
                this.m_WaitForRecordingToEnd.Start();
            }
            else if (e.MessageSend.Contains("MotorOn=0"))
            {
                this.m_IdentGeneralServices.GetConFlt();
            }
            else if (e.MessageSend.Contains("ConFlt"))
            {
                // Calculation starts only when the fault reply parses to zero; otherwise the
                // normal chain ends here without an end event.
                if (this.IsConFltNoFalt(e.MessageFromController))
                {
                    this.m_IdentGeneralServices.CalcIdent(this.m_Axis);
                }
            }
            else if (e.MessageSend.Contains("CalcIden"))
            {
                // Reading uses the protection and automation data stored by Start, and its end
                // arrives in OutputReceivedEndedEventHandler.
                this.m_ReadIdentificationOutput.Start(this.m_ProtectionsData, this.m_AutomationData);
            }
        }
    }
}
