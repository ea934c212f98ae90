/*
 * Adds no behaviour; all handling is inherited from DevidedBy1000Messages unchanged.
 */
namespace StatusesLibrary.Messages
{
    public class ScaledInputBMessage : DevidedBy1000Messages
    {
        public ScaledInputBMessage(string messageName)
            :base(messageName)
        {

        }
    }
}
