/*
 * Reads the digital input word (DInPort) of the axis and lights LedsList[i] green when input bit
 * i is set, white when clear; then reports the end so the status poll moves on.
 */
using System.Collections.Generic;
using GeneralServicesForTools;
using GeneralServicesWithCommunication;
using IxveDor;
using SelneNia;

namespace StatusesLibrary
{
    /// <summary>
    /// One round is a call to SendRequestForDigitalIOs, followed by either
    /// DigitalIOHandleEndedEvent or ErrorEvent. Axis and LedsList are read when the request goes
    /// out and when the reply comes back, so they can be changed between rounds.
    /// </summary>
    public class StatusHandler_DigitalIO
    {
        public event SimpleEvent DigitalIOHandleEndedEvent;
        public event SimpleEvent ErrorEvent;

        public string Axis { get; set; }
        public List<Led> LedsList { get; set; }

        /// <summary>
        /// Created once and reused for every request, with both handlers attached for the object's
        /// whole lifetime.
        /// </summary>
        private SendOneMessage m_SendOneMessage;

        public StatusHandler_DigitalIO()
        {
            m_SendOneMessage = new SendOneMessage();
            m_SendOneMessage.ServiceEndedEvent += ServiceEndedEventHandler;
            m_SendOneMessage.ErrorEvent += ErrorEventHandler;
        }

        public void SendRequestForDigitalIOs()
        {
            // A null or empty Axis falls back to axis A.
            string axis = string.IsNullOrEmpty(Axis) ? "A" : Axis;
            m_SendOneMessage.SendMessage(axis, "DInPort");
        }

        private void ServiceEndedEventHandler(object sender, DalvaTroCommunicatorEventArgs e)
        {
            uint inputs;
            // A reply such as ">5\r" trims to "5". A reply that is not an unsigned integer leaves
            // inputs at 0, so every LED turns white.
            uint.TryParse(e.MessageFromController.Trim('>', '\r'), out inputs);
            // With no LED list the reply is dropped, but the end event still fires so the poll
            // goes on.
            if (LedsList != null)
            {
                for (int i = 0; i < LedsList.Count; i++)
                {
                    // Bit i drives LED i. For example, inputs 5 (binary 101) light LEDs 0 and 2
                    // green and leave LED 1 white.
                    LedsServices.Handle(GeneralLedsData.GeneralLedsTypes.WhiteGreen, (inputs >> i) & 1, LedsList[i]);
                }
            }

            if (DigitalIOHandleEndedEvent != null)
                DigitalIOHandleEndedEvent(this, new SimpleEvent_EventArgs());
        }

        private void ErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // The error arguments are passed on unchanged, with this handler as the sender.
            if (ErrorEvent != null)
                ErrorEvent(this, e);
        }
    }
}
