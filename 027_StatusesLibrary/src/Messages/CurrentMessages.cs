/*
 * Phase, reference and error currents: shown like any ScaledCurrentMessage, the reply divided by
 * 1000 with three decimals.
 */
namespace StatusesLibrary.Messages
{
    /// <summary>
    /// Each of the seven classes here only passes its name to ScaledCurrentMessage and overrides
    /// nothing, so all format alike. For example, a reply of 1500 shows "1.500".
    /// </summary>
    public class Ia : ScaledCurrentMessage
    {
        public Ia(string messageName) : base(messageName) { }
    }

    public class Ib : ScaledCurrentMessage
    {
        public Ib(string messageName) : base(messageName) { }
    }

    public class IaRef : ScaledCurrentMessage
    {
        public IaRef(string messageName) : base(messageName) { }
    }

    public class IbRef : ScaledCurrentMessage
    {
        public IbRef(string messageName) : base(messageName) { }
    }

    /// <summary>
    /// The error currents use the same scaling as the measured and reference currents, so the three
    /// sets of values read in the same units.
    /// </summary>
    public class IaErr : ScaledCurrentMessage
    {
        public IaErr(string messageName) : base(messageName) { }
    }

    public class IbErr : ScaledCurrentMessage
    {
        public IbErr(string messageName) : base(messageName) { }
    }

    public class CurrRef : ScaledCurrentMessage
    {
        public CurrRef(string messageName) : base(messageName) { }
    }
}
