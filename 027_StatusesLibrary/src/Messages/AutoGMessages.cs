/*
 * Auto-gain statuses. AutoGOn shows Off or On. AutoGMode shows the mode number, marked HFI when
 * the poller was built for that mode type (1). The AutoGStatus entries below show like
 * AutoGStatusHandler: "---" while AutoGStatus[41] is 0, else the grouped integer.
 */
using System.Windows.Media;

namespace StatusesLibrary.Messages
{
    class AutoGOn : MessageHandler
    {
        public AutoGOn(string messageName) : base(messageName) { }

        /// <summary>
        /// The foreground is left as it was passed in; only the text changes.
        /// </summary>
        public override void HandleMessage(string message, MessageHandlerFunInputs messageHandlerFunInputs, ref string textBoxData, ref Brush forground)
        {
            // A reply that is not an integer parses to 0, so it shows Off, the same as a real 0.
            int value;
            int.TryParse(message, out value);
            textBoxData = value == 0 ? "Off" : "On";
        }
    }

    class AutoGMode : MessageHandler
    {
        public AutoGMode(string messageName) : base(messageName) { }

        /// <summary>
        /// The foreground is left untouched here too.
        /// </summary>
        public override void HandleMessage(string message, MessageHandlerFunInputs messageHandlerFunInputs, ref string textBoxData, ref Brush forground)
        {
            int value;
            // A reply that is not an integer shows "0".
            int.TryParse(message, out value);
            textBoxData = value.ToString();
            // The suffix depends on the mode type that the poller read, not on this reply. For
            // example, reply "2" shows "2, HFI" when AutoGModeType is 1, and just "2" for any
            // other type.
            if (messageHandlerFunInputs.AutoGModeType == 1)
                textBoxData += ", HFI";
        }
    }

    /// <summary>
    /// Each of these thirteen classes only passes its message name to AutoGStatusHandler and
    /// overrides nothing. So every one of them formats its reply in exactly the same way, and the
    /// only difference between them is the number carried in the class name.
    /// </summary>
    class AutoGStatus_1 : AutoGStatusHandler { public AutoGStatus_1(string messageName) : base(messageName) { } }
    class AutoGStatus_2 : AutoGStatusHandler { public AutoGStatus_2(string messageName) : base(messageName) { } }
    class AutoGStatus_3 : AutoGStatusHandler { public AutoGStatus_3(string messageName) : base(messageName) { } }
    class AutoGStatus_6 : AutoGStatusHandler { public AutoGStatus_6(string messageName) : base(messageName) { } }
    class AutoGStatus_7 : AutoGStatusHandler { public AutoGStatus_7(string messageName) : base(messageName) { } }
    class AutoGStatus_15 : AutoGStatusHandler { public AutoGStatus_15(string messageName) : base(messageName) { } }
    class AutoGStatus_16 : AutoGStatusHandler { public AutoGStatus_16(string messageName) : base(messageName) { } }
    class AutoGStatus_23 : AutoGStatusHandler { public AutoGStatus_23(string messageName) : base(messageName) { } }
    class AutoGStatus_26 : AutoGStatusHandler { public AutoGStatus_26(string messageName) : base(messageName) { } }
    class AutoGStatus_27 : AutoGStatusHandler { public AutoGStatus_27(string messageName) : base(messageName) { } }
    class AutoGStatus_37 : AutoGStatusHandler { public AutoGStatus_37(string messageName) : base(messageName) { } }
    class AutoGStatus_38 : AutoGStatusHandler { public AutoGStatus_38(string messageName) : base(messageName) { } }
    class AutoGStatus_45 : AutoGStatusHandler { public AutoGStatus_45(string messageName) : base(messageName) { } }
}
