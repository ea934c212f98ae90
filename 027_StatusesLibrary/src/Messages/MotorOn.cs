/*
 * Builds the motor status text from a reply of "0" or "1". It appends an operation-mode phrase
 * from the shared inputs and a simulation hint when MotorType is 5. A "1" reply turns the text
 * red.
 */
using System.Windows.Media;

namespace StatusesLibrary.Messages
{
    public class MotorOn : MessageHandler
    {
        public MotorOn(string messageName) : base(messageName)
        {
        }

        string GetOperationModeDescription(MessageHandlerFunInputs messageHandlerFunInputs)
        {
            if (messageHandlerFunInputs == null)
                return "";

            var operationModeDescription = "";
            // A negative OperationMode adds no phrase. Any value other than 1, 2 or 3 from zero up
            // gives ", Unknown".
            if (messageHandlerFunInputs.OperationMode >= 0)
            {
                if (1 == messageHandlerFunInputs.OperationMode)
                    operationModeDescription = ", Current (Torque) control";
                else if (2 == messageHandlerFunInputs.OperationMode)
                    operationModeDescription = ", Velocity control";
                else if(3 == messageHandlerFunInputs.OperationMode)
                    operationModeDescription = ", Position control";
                else
                {
                    operationModeDescription = ", Unknown";
                }
            }

            return operationModeDescription;
        }

        public override void HandleMessage(string message, MessageHandlerFunInputs messageHandlerFunInputs, ref string textBoxData, ref Brush forground)
        {
            // The returned description is appended to the displayed text after the status.
            var operationModeDescription = GetOperationModeDescription(messageHandlerFunInputs);
            // Any reply other than "0" or "1" keeps the text the caller passed in, then gets the
            // suffixes.
            if(message == "0")
            {
                textBoxData = StatusReport.DriverStatus_TextList[0];
            }

            if(message == "1")
            {
                textBoxData = StatusReport.DriverStatus_TextList[1];
                forground = Brushes.Red;
            }

            // Example: reply "1" with OperationMode 2 gives DriverStatus_TextList[1] followed by
            // ", Velocity control", in red.
            textBoxData += operationModeDescription;

            // If this is simulation, add a hint.
            if (messageHandlerFunInputs.MotorType == 5)
            {
                textBoxData += ", Simulation";
            }
        }
    }
}
