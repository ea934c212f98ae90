/*
 * Builds message handlers from message names. The constructor registers one name test per handler
 * type in a dictionary. GetMessage runs those tests against a name, creates an instance of the
 * first matching type and passes the name to its constructor. Most tests compare the whole name
 * without regard to case, while the later ones look for an upper-cased substring. Each handler
 * then sets the display text through HandleMessage; the two handlers here replace it with "---"
 * while the AutoGStatus_41 input is zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Windows.Media;

namespace StatusesLibrary.Messages
{
    public class MessageClassFactory
    {
        /// <summary>
        /// Maps each name test to the handler type created when it passes. The dictionary is only
        /// enumerated or checked for duplicates, never looked up by a name.
        /// </summary>
        private Dictionary<Func<string, bool>, Type> RegisteredMessages;

        public MessageClassFactory()
        {
            RegisteredMessages = new Dictionary<Func<string, bool>, Type>() ;

            var separator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            var pattern = Regex.Escape(separator);


            // These tests accept only the whole name, ignoring case. "IA" selects Ia, but "IaErr"
            // fails the Ia test and reaches its own entry.
            RegisterMessage<DInPort >(x => Match(x, "DInPort"));
            RegisterMessage<CurrRef >(x => Match(x, "CurrRef"));
            RegisterMessage<IaRef   >(x => Match(x, "IaRef"));
            RegisterMessage<IbRef   >(x => Match(x, "IbRef"));
            RegisterMessage<Ia      >(x => Match(x, "Ia"));
            RegisterMessage<Ib      >(x => Match(x, "Ib"));
            RegisterMessage<IaErr   >(x => Match(x, "IaErr"));
            RegisterMessage<IbErr   >(x => Match(x, "IbErr"));
            RegisterMessage<Va      >(x => Match(x, "Va"));
            RegisterMessage<Vb      >(x => Match(x, "Vb"));
            RegisterMessage<Vc      >(x => Match(x, "Vc"));
            RegisterMessage<AInPort >(x => Match(x, "AInPort"));
            RegisterMessage<MotorCurr >(x => Match(x, "MotorCurr"));
            RegisterMessage<VBus    >(x => Match(x, "VBus"));
            RegisterMessage<MotionStat >(x => Match(x, "MotionStat"));
            RegisterMessage<MotionReason >(x => Match(x, "MotionReason"));
            RegisterMessage<ConFlt >(x => Match(x, "ConFlt"));
            RegisterMessage<MotorOn >(x => Match(x, "MotorOn"));
            RegisterMessage<PwrTemp >(x => Match(x, "PwrTemp"));
            RegisterMessage<StatReg >(x => Match(x, "StatReg"));

            // Unlike the entries below, this name is not upper-cased, and Contains compares with
            // case kept. It accepts any name holding "ConFlt" in exactly that casing, including
            // the plain name that the ConFlt test above also accepts.
            RegisterMessage<SparkStatus>(x => x.Contains("ConFlt"));
            // These tests need the upper-cased name somewhere in the input, with case kept.
            // "MY_IGNITPOS" matches, but "IgnitPos" does not.
            RegisterMessage<SparkIgnitPos>(x => x.Contains("IgnitPos".ToUpper()));
            RegisterMessage<SparkInjectPos>(x => x.Contains("InjectPos".ToUpper()));
            RegisterMessage<ComtAng>(x => x.Contains("ComtAng".ToUpper()));

            RegisterMessage<AutoGOn>(x => x.Contains("AutoGOn".ToUpper()));
            RegisterMessage<AutoGMode>(x => x.Contains("AutoGMode".ToUpper()));
            // The closing bracket keeps the indices apart. "AUTOGSTATUS[15]" does not contain
            // "AUTOGSTATUS[1]", so it reaches only the [15] entry.
            RegisterMessage<AutoGStatus_1>(x => x.Contains("AutoGStatus[1]".ToUpper()));
            RegisterMessage<AutoGStatus_2>(x => x.Contains("AutoGStatus[2]".ToUpper()));
            RegisterMessage<AutoGStatus_3>(x => x.Contains("AutoGStatus[3]".ToUpper()));
            RegisterMessage<AutoGStatus_4>(x => x.Contains("AutoGStatus[4]".ToUpper()));
            RegisterMessage<AutoGStatus_5>(x => x.Contains("AutoGStatus[5]".ToUpper()));
            RegisterMessage<AutoGStatus_6>(x => x.Contains("AutoGStatus[6]".ToUpper()));
            RegisterMessage<AutoGStatus_7>(x => x.Contains("AutoGStatus[7]".ToUpper()));
            RegisterMessage<AutoGStatus_15>(x => x.Contains("AutoGStatus[15]".ToUpper()));
            RegisterMessage<AutoGStatus_16>(x => x.Contains("AutoGStatus[16]".ToUpper()));
            RegisterMessage<AutoGStatus_22>(x => x.Contains("AutoGStatus[22]".ToUpper()));
            RegisterMessage<AutoGStatus_23>(x => x.Contains("AutoGStatus[23]".ToUpper()));
            RegisterMessage<AutoGStatus_24>(x => x.Contains("AutoGStatus[24]".ToUpper()));
            RegisterMessage<AutoGStatus_25>(x => x.Contains("AutoGStatus[25]".ToUpper()));
            RegisterMessage<AutoGStatus_26>(x => x.Contains("AutoGStatus[26]".ToUpper()));
            RegisterMessage<AutoGStatus_27>(x => x.Contains("AutoGStatus[27]".ToUpper()));
            RegisterMessage<AutoGStatus_35>(x => x.Contains("AutoGStatus[35]".ToUpper()));
            RegisterMessage<AutoGStatus_36>(x => x.Contains("AutoGStatus[36]".ToUpper()));
            RegisterMessage<AutoGStatus_37>(x => x.Contains("AutoGStatus[37]".ToUpper()));
            RegisterMessage<AutoGStatus_38>(x => x.Contains("AutoGStatus[38]".ToUpper()));
            RegisterMessage<AutoGStatus_45>(x => x.Contains("AutoGStatus[45]".ToUpper()));

        }

        /// <summary>
        /// Returns null when no test accepts the name. When several tests accept it, the first one
        /// in the dictionary's enumeration order wins and the loop stops there.
        /// </summary>
        public MessageHandler GetMessage(string exact)
        {
            MessageHandler retValue = null;
            foreach (KeyValuePair<Func<string, bool>, Type> tokenPair in RegisteredMessages)
            {
                if (tokenPair.Key(exact))
                {
                    // The chosen type needs a public constructor that takes a single string. The
                    // name is passed to that constructor and becomes MessageName.
                    retValue = (MessageHandler)Activator.CreateInstance(tokenPair.Value, exact);
                    break;
                }
            }
            return retValue;
        }
        /// <summary>
        /// True when any given name equals the candidate under invariant-culture comparison that
        /// ignores case. With no names, or with a null candidate, it returns false.
        /// </summary>
        private bool Match(string cand, params string[] names)
        {
            foreach (var name in names)
            {
                if (name.Equals(cand, StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Delegate keys compare by target and method, so two separately written lambdas with the
        /// same body are different keys. The exception fires only for a delegate equal to one
        /// already registered.
        /// </summary>
        private void RegisterMessage<T>(Func<string, bool> match) where T : MessageHandler
        {
            if (RegisteredMessages.ContainsKey(match))
            {
                throw new NotSupportedException("Token for predicate already added");
            }
            RegisteredMessages[match] = typeof(T);
        }


    }

    /// <summary>
    /// Created for names containing "AUTOGSTATUS[35]".
    /// </summary>
    class AutoGStatus_35 : MessageHandler
    {
        public AutoGStatus_35(string messageName)
            : base(messageName)
        {

        }

        /// <summary>
        /// Leaves textBoxData as passed in unless AutoGStatus_41 is zero, in which case it shows
        /// "---". The foreground brush is not changed.
        /// </summary>
        public override void HandleMessage(string message, MessageHandlerFunInputs messageHandlerFunInputs, ref string textBoxData, ref Brush forground)
        {

            if (messageHandlerFunInputs.AutoGStatus_41 == 0) textBoxData = "---";
        }
    }

    /// <summary>
    /// Follows the same rule as AutoGStatus_35, for names containing "AUTOGSTATUS[24]".
    /// </summary>
    class AutoGStatus_24 : MessageHandler
    {
        public AutoGStatus_24(string messageName) : base(messageName)
        {

        }

        public override void HandleMessage(string message, MessageHandlerFunInputs messageHandlerFunInputs, ref string textBoxData, ref Brush forground)
        {

            if (messageHandlerFunInputs.AutoGStatus_41 == 0) textBoxData = "---";
        }
    }
}
