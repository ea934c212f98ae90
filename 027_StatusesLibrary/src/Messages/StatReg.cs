/*
 * Shows one of two general status register texts chosen by bit 0 of the reply. An unparsable reply
 * parses to 0 and shows the first text.
 */
using System.Windows.Media;

namespace StatusesLibrary.Messages
{
    public class StatReg : MessageHandler
    {
        public StatReg(string messageName) : base(messageName)
        {
        }

        public override void HandleMessage(string message, MessageHandlerFunInputs messageHandlerFunInputs, ref string textBoxData, ref Brush forground)
        {
            int nValue;
            int.TryParse(message, out nValue);
            // Example: "5" has bit 0 set and shows the second text.
            if ((nValue & 1) == 0)
                textBoxData = StatusReport.GeneralStatusRegister_TextList[0];
            if ((nValue & 1) == 1)
                textBoxData = StatusReport.GeneralStatusRegister_TextList[1];
        }
    }
}
