/*
 * Shows the power-stage temperature as replied, in red once it reaches MaxPwrTemp (when that
 * limit has been read).
 */
using System.Windows.Media;

namespace StatusesLibrary.Messages
{
    public class PwrTemp : MessageHandler
    {
        public PwrTemp(string messageName) : base(messageName) { }

        public override void HandleMessage(string message, MessageHandlerFunInputs messageHandlerFunInputs, ref string textBoxData, ref Brush forground)
        {
            double value;
            double.TryParse(message, out value);
            textBoxData = value.ToString();
            if (messageHandlerFunInputs.MaxPwrTemp > 0 && value >= messageHandlerFunInputs.MaxPwrTemp)
            {
                forground = Brushes.Red;
            }
        }
    }
}
