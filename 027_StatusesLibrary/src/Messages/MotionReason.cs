/*
 * Turns a numeric motion-end code into text from StatusReport.LastMotionEndedDueTo_TextList, using
 * entries 0 to 14 directly and entry 15 for any other number.
 */
using System.Windows.Media;

namespace StatusesLibrary.Messages
{
    public class MotionReason : MessageHandler
    {
        public MotionReason(string messageName)
            :base(messageName)
        {

        }

        public override void HandleMessage(string message, MessageHandlerFunInputs messageHandlerFunInputs, ref string textBoxData, ref Brush forground)
        {
            int result;

            // A non-numeric reply parses as 0 and so shows entry 0, not entry 15.
            int.TryParse(message, out result);

            if ((result >= 0) && (result <= 14))
            {
                textBoxData = StatusReport.LastMotionEndedDueTo_TextList[result];
            }
            else
            {
                textBoxData = StatusReport.LastMotionEndedDueTo_TextList[15];
            }
        }
    }
}
