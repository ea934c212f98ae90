/*
 * Adds no behaviour; all message handling is inherited from DevidedBy1000Messages.
 */
namespace StatusesLibrary.Messages
{
    public class ScaledVoltageMessage : DevidedBy1000Messages
    {
        public ScaledVoltageMessage(string messageName)
            :base(messageName)
        {

        }
    }
}
