/*
 * Formats a second AutoG status reply the same way. A zero AutoGStatus_41 shows "---". Otherwise
 * the reply is parsed as an int, with 0 on failure, and turns red when below AutoGMinLen.
 */
using System.Windows.Media;

namespace StatusesLibrary.Messages
{
    class AutoGStatus_5 : MessageHandler
    {
        public AutoGStatus_5(string messageName) : base(messageName)
        {
        }

        public override void HandleMessage(string message, MessageHandlerFunInputs messageHandlerFunInputs, ref string textBoxData, ref Brush forground)
        {
            if (messageHandlerFunInputs.AutoGStatus_41 == 0)
            {
                textBoxData = "---";
                return;
            }
            int nValue;
            int.TryParse(message, out nValue);

            // Example: reply "3" with AutoGMinLen 5 gives red text that still reads "3".
            if (nValue < messageHandlerFunInputs.AutoGMinLen)
                forground = Brushes.Red;
        }
    }
}
