/*
 * Shows the digital input word as its bits, input 1 rightmost; e.g. 5 shows "101".
 */
using System;
using System.Windows.Media;

namespace StatusesLibrary.Messages
{
    public class DInPort : MessageHandler
    {
        public DInPort(string messageName) : base(messageName) { }

        public override void HandleMessage(string message, MessageHandlerFunInputs messageHandlerFunInputs, ref string textBoxData, ref Brush forground)
        {
            uint value;
            uint.TryParse(message, out value);
            textBoxData = Convert.ToString(value, 2);
        }
    }
}
