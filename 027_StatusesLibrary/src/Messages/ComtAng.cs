/*
 * Shows the commutation angle in electrical degrees: the reply in encoder counts times
 * 360 * PolePrs / EncRes, within one electrical turn. Until EncRes and PolePrs are read the raw
 * count is shown.
 */
using System.Windows.Media;

namespace StatusesLibrary.Messages
{
    class ComtAng : MessageHandler
    {
        public ComtAng(string messageName) : base(messageName) { }

        public override void HandleMessage(string message, MessageHandlerFunInputs messageHandlerFunInputs, ref string textBoxData, ref Brush forground)
        {
            double counts;
            double.TryParse(message, out counts);
            if (messageHandlerFunInputs.EncRes == 0 || messageHandlerFunInputs.PolePrs == 0)
            {
                textBoxData = counts.ToString("F0");
                return;
            }
            double angle = (counts * 360 * messageHandlerFunInputs.PolePrs / messageHandlerFunInputs.EncRes) % 360;
            if (angle < 0)
                angle += 360;
            textBoxData = angle.ToString("F03");
        }
    }
}
