/*
 * Phase voltages are shown like Vc, the reply divided by 1000 with three decimals. The bus
 * voltage is shown the same way and is red below MinVBus or, when MaxVBus has been read, above it.
 */
using System.Windows.Media;

namespace StatusesLibrary.Messages
{
    public class Va : ScaledVoltageMessage
    {
        public Va(string messageName) : base(messageName) { }
    }

    public class Vb : ScaledVoltageMessage
    {
        public Vb(string messageName) : base(messageName) { }
    }

    public class VBus : ScaledVoltageMessage
    {
        public VBus(string messageName) : base(messageName) { }

        public override void HandleMessage(string message, MessageHandlerFunInputs messageHandlerFunInputs, ref string textBoxData, ref Brush forground)
        {
            base.HandleMessage(message, messageHandlerFunInputs, ref textBoxData, ref forground);

            double value;
            double.TryParse(message, out value);
            if (value < messageHandlerFunInputs.MinVBus ||
                (messageHandlerFunInputs.MaxVBusAbs > 0 && value > messageHandlerFunInputs.MaxVBusAbs))
            {
                forground = Brushes.Red;
            }
        }
    }
}
