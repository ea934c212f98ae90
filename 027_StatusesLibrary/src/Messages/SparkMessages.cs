/*
 * Spark statuses: the ignition position is shown like SparkInjectPos (divided by 65536), and the
 * spark status, asked with ConFlt, like the controller fault code.
 */
namespace StatusesLibrary.Messages
{
    class SparkIgnitPos : SparkInjectPos
    {
        public SparkIgnitPos(string messageName) : base(messageName) { }
    }

    class SparkStatus : ConFlt
    {
        public SparkStatus(string messageName) : base(messageName) { }
    }
}
