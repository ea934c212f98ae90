/*
 * Turns the controller fault code into text: 0 is LastMotorFault_TextList[0], any other code the
 * controller error description for that code, in red.
 */
using System.Windows.Media;
using GeneralServices;

namespace StatusesLibrary.Messages
{
    public class ConFlt : MessageHandler
    {
        public ConFlt(string messageName) : base(messageName) { }

        public override void HandleMessage(string message, MessageHandlerFunInputs messageHandlerFunInputs, ref string textBoxData, ref Brush forground)
        {
            int code;
            int.TryParse(message, out code);
            if (code == 0)
            {
                textBoxData = StatusReport.LastMotorFault_TextList[0];
                return;
            }
            string description = null;
            try
            {
                description = ControllerErrorInterpreter.Instance.GetErrorDescriptionByCode(code);
            }
            catch (System.FormatException)
            {
            }
            textBoxData = code + (string.IsNullOrEmpty(description) ? "" : " - " + description);
            forground = Brushes.Red;
        }
    }
}
