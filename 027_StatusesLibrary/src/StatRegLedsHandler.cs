/*
 * Reads the controller's status register for the selected axis and sets a list of LEDs from its
 * bits. Start stores the LED list and reads the axis letter from the combo box on its UI thread.
 * It then sends the query over the current connection with a 3500 timeout. The reply comes back
 * through the callback registered in the constructor. A numeric reply is split into one or two
 * bits per LED, then GeneralLedsHandleEndedEvent fires. Controller errors and timeouts raise
 * ErrorEvent instead.
 */
using Communication;
using GeneralServicesForTools;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using SelneNia;
using IxveDor;
using UIDataControlsInteractionWithController;

namespace StatusesLibrary
{    
    public class StatRegLedsHandler
    {
        public AxisComboBox CBOX_SelectAxis { get; set; }
        /// <summary>
        /// Set by Start and read when the reply arrives, so Start must run first.
        /// </summary>
        private List<GeneralLedsData> m_GeneralLeds = null;
        public event SimpleEvent GeneralLedsHandleEndedEvent = null;
        public event SimpleEvent ErrorEvent = null;
        ulong m_CommunicatorId = 0;
        public StatRegLedsHandler()
        {
            // Registers once per instance; replies for this id arrive in
            // DalvaTroCommunicatorEvent.
            DalvaTroCommunicator.Instance.Register(DalvaTroCommunicatorEvent, ref m_CommunicatorId);
        }
        public void Start(List<GeneralLedsData> generalLeds)
        {
            m_GeneralLeds = generalLeds;
            CommHandler com = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            // With no connection nothing is sent, and neither event fires for this call.
            if (com == null)
                return;
            
            string axisLetter = "A";
            if (CBOX_SelectAxis != null) {
                // Invoke blocks until the delegate runs, so axisLetter is set before the message
                // is built. When nothing is selected, the letter stays "A".
                CBOX_SelectAxis.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                    delegate(){
                        if (CBOX_SelectAxis.SelectedIndex < 0)
                        {
                            axisLetter = "A";
                            return;
                        }
                        else
                        {
                            axisLetter = CBOX_SelectAxis.Text;
                            return;
                        }
                    }));
            }
            // For example, axis "B" gives "BStatReg\r".
            string message = axisLetter + "StatReg" + "\r";
            DalvaTroCommunicator.Instance.Send(m_CommunicatorId, message, com, 3500);
        }
        private void GetGeneralLedsValues(DalvaTroCommunicatorEventArgs e)
        {
            // A reply before any Start still ends the cycle, so listeners are not left waiting.
            if (m_GeneralLeds == null)
            {
                if (GeneralLedsHandleEndedEvent != null)
                {
                    GeneralLedsHandleEndedEvent(this, new SimpleEvent_EventArgs());
                }
                return; 
            }
            string message = e.MessageFromController;
            // Any reply containing "ERR" goes to the shared controller-error handler and is
            // reported, and no LED changes.
            if (message.Contains("ERR"))
            {
                Services uiDataControlsInteractionWithControllerServices = new Services();
                uiDataControlsInteractionWithControllerServices.HandlerErrorFromController(e, null);
                if (ErrorEvent != null)
                {
                    ErrorEvent(this, new SimpleEvent_EventArgs(e.MessageFromController));
                }
                return;
            }
            // Trim strips only the ends, so ">1234\r" becomes "1234".
            message = message.Trim(new char[] { '>', '\r' });
            uint valueFromController;
            bool isConvertedToUint = uint.TryParse(message, out valueFromController);
            // After the dialog, processing continues with valueFromController at 0, so every LED
            // gets flag 0.
            if (!isConvertedToUint)
            {
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(44),
                    MessBoxShowData.Instance.GetDataDescriptionByCode(176) + message, EDialogTheme.ERROR, "", "", false);
            }
            HandleReplayForStatReg(valueFromController);
        }
        private void HandleReplayForStatReg(UInt32 valueFromController)
        {
            foreach (var generalLed in m_GeneralLeds)
            {
                Int32 bitToShift = generalLed.TheBit;

                // For example, value 13 (binary 1101) with TheBit 2 shifts to 3. A two-bit LED
                // then gets 3, and the others get 1.
                UInt32 shiftedMessage = (valueFromController >> bitToShift);
                UInt32 flag = 0;
                if (generalLed.TheType == GeneralLedsData.GeneralLedsTypes.WhiteYellowOrengeRed)
                {
                    flag = (shiftedMessage & 0x03);
                }
                else
                {
                    flag = (shiftedMessage & 0x01);
                }
                LedsServices.Handle(generalLed.TheType, flag, generalLed.TheLed);
            }
            // Fires once, after every LED in the list has been handled.
            if (GeneralLedsHandleEndedEvent != null)
            {
                GeneralLedsHandleEndedEvent(this, new SimpleEvent_EventArgs());
            }
        }

        private void DalvaTroCommunicatorEvent(object sender, DalvaTroCommunicatorEventArgs e)
        {
            // Event types other than these two are ignored.
            switch (e.TheEventType)
            {
                case DalvaTroCommunicatorEventArgs.EventType.MessageReceived:
                    GetGeneralLedsValues(e);
                    break;
                // A timed-out query is reported, so the status cycle moves on.
                case DalvaTroCommunicatorEventArgs.EventType.Timeout:
                    if (ErrorEvent != null)
                    {
                        ErrorEvent(this, new SimpleEvent_EventArgs("Timeout"));
                    }
                    break;
                default:
                    break;
            }
        }
    }
}
