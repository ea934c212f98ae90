/*
 * Adds no behaviour; all message handling is inherited from DevidedBy1000Messages.
 */
namespace StatusesLibrary.Messages
{
    public class ScaledCurrentMessage : DevidedBy1000Messages
    {
        public ScaledCurrentMessage(string messageName)
            :base(messageName)
        {

        }
    }
}
