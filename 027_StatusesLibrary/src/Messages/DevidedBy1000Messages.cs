/*
 * Shows a numeric controller reply divided by 1000 with three decimals, so "2500" becomes 2.500 in
 * the current culture's format.
 */
using System.Windows.Media;

namespace StatusesLibrary.Messages
{
    public class DevidedBy1000Messages : MessageHandler
    {
        public DevidedBy1000Messages(string messageName) : base(messageName){  }
        public override void HandleMessage(string message, MessageHandlerFunInputs messageHandlerFunInputs, ref string textBoxData, ref Brush forground)
        {
            double value;
            // An unparsable reply leaves zero and displays 0.000.
            double.TryParse(message, out value);
            textBoxData = (value / 1000).ToString("F03");
        }
    }
}
