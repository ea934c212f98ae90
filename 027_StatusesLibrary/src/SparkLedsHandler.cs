/*
 * Reads one controller command per spark LED, in list order, and colours each LED from its reply.
 * An error reply stops the round and is reported as "reply;sent" through SparkErrorEvent;
 * otherwise SparkLedsUpdatedEvent tells that every LED is up to date.
 */
using System.Collections.Generic;
using GeneralServicesForTools;
using GeneralServicesWithCommunication;
using IxveDor;

namespace StatusesLibrary
{
    public class SparkLedsHandler
    {
        public event SimpleEvent SparkLedsUpdatedEvent;
        public event SimpleEvent SparkErrorEvent;

        public string Axis { get; set; }

        private List<GeneralLedsData> m_SparkLeds;
        private List<GeneralLedsData> m_SentLeds;
        private int m_LedIndex;
        private CommandListSender m_CommandListSender;

        public SparkLedsHandler(List<GeneralLedsData> sparkLeds)
        {
            m_SparkLeds = sparkLeds;
            m_CommandListSender = new CommandListSender();
            m_CommandListSender.ReplyReceivedEvent += ReplyReceivedEventHandler;
            m_CommandListSender.SendEndedEvent += SendEndedEventHandler;
        }

        public void Start()
        {
            string axis = string.IsNullOrEmpty(Axis) ? "A" : Axis;
            var commandsList = new List<string>();
            m_SentLeds = new List<GeneralLedsData>();
            foreach (var led in m_SparkLeds)
            {
                if (string.IsNullOrEmpty(led.ControllerCommand))
                    continue;
                commandsList.Add(axis + led.ControllerCommand + "\r");
                m_SentLeds.Add(led);
            }
            m_LedIndex = 0;
            // Error replies come back as ordinary replies, so this handler reports them itself.
            m_CommandListSender.Send(commandsList, false);
        }

        public void Clear()
        {
            foreach (var led in m_SparkLeds)
            {
                led.Clear();
            }
        }

        private void ReplyReceivedEventHandler(object sender, DalvaTroCommunicatorEventArgs e)
        {
            if (m_LedIndex >= m_SentLeds.Count)
                return;

            var currentLed = m_SentLeds[m_LedIndex++];
            if (e.MessageFromController.Contains("ERR"))
            {
                m_CommandListSender.Stop();
                if (SparkErrorEvent != null)
                    SparkErrorEvent(this, new SimpleEvent_EventArgs(e.MessageFromController + ";" + e.MessageSend));
                return;
            }

            uint value;
            uint.TryParse(e.MessageFromController.Trim('>', '\r'), out value);
            LedsServices.Handle(currentLed.TheType, value, currentLed.TheLed);
        }

        private void SendEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            if (SparkLedsUpdatedEvent != null)
                SparkLedsUpdatedEvent(this, new SimpleEvent_EventArgs());
        }
    }
}
