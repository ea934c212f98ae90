/*
 * Adds no behaviour; handling comes entirely from the DevidedBy1000Messages base class.
 */
namespace StatusesLibrary.Messages
{
    public class AInPort : DevidedBy1000Messages
    {
        public AInPort(string messageName)
            :base(messageName)
        {

        }
    }
}
