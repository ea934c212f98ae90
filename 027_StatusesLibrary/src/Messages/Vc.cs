/*
 * Adds nothing of its own to the divide-by-1000 display.
 */
namespace StatusesLibrary.Messages
{
    public class Vc : DevidedBy1000Messages
    {
        public Vc(string messageName) : base(messageName) {  }
    }
}
