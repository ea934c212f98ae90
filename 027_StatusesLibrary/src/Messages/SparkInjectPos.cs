/*
 * Shows the reply divided by 65536 to three decimals, e.g. 98304 as 1.500; an unparseable reply
 * shows 0.000, and the brush is never changed.
 */
using System.Windows.Media;


namespace StatusesLibrary.Messages
{
    class SparkInjectPos : MessageHandler
    {
        public SparkInjectPos(string messageName)
            : base(messageName)
        {

        }

        public override void HandleMessage(string message, MessageHandlerFunInputs messageHandlerFunInputs, ref string textBoxData, ref Brush forground)
        {
            double result;

            double.TryParse(message, out result);
            textBoxData = (result / 65536).ToString("F03");
        }
    }
}
