/*
 * Shows the difference between the caller's Time value and the integer in the controller reply;
 * for example, Time 500 and reply 120 display 380.
 */
using System;
using System.Windows.Media;

namespace StatusesLibrary.Messages
{
    class AutoGStatus_22 : MessageHandler
    {
        public AutoGStatus_22(string messageName) : base(messageName) { }

        public override void HandleMessage(string message, MessageHandlerFunInputs messageHandlerFunInputs, ref string textBoxData, ref Brush forground)
        {
            Int32 valueFromController;
            // An unparsable reply leaves zero, so the box then shows Time itself.
            Int32.TryParse(message, out valueFromController);
            Int32 calculatedValue = (Int32)messageHandlerFunInputs.Time - valueFromController;
            textBoxData = calculatedValue.ToString();
        }
    }
}
