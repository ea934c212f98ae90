/*
 * Shows the reply as a grouped integer, or three dashes without reading the reply when
 * AutoGStatus_41 is 0.
 */
using System.Windows.Media;


namespace StatusesLibrary.Messages
{
    class AutoGStatusHandler : MessageHandler
    {
        public AutoGStatusHandler(string messageName)
            : base(messageName)
        {

        }

        public override void HandleMessage(string message, MessageHandlerFunInputs messageHandlerFunInputs, ref string textBoxData, ref Brush forground)
        {
            if (messageHandlerFunInputs.AutoGStatus_41 == 0)
            {
                textBoxData = "---";
                return;
            }

            int result;

            int.TryParse(message, out result);
            // The current culture's separator is used, e.g. 12345 gives 12,345 in en-US; a
            // non-integer reply gives 0.
            textBoxData = result.ToString("#,#0");
        }
    }
}
