/*
 * Describes one test motion and moves it between two forms: a one-line text that ToString builds
 * and FromString parses back, and a MotionData XML element that WriteToFile writes and
 * ReadFromFile reads. Both forms format and parse numbers with the invariant culture, so a value
 * saved under one regional setting reads back the same under another. The text form leaves out
 * Name, while the XML form carries every field. The two delegates declared first carry a motion's
 * end result and a test's start to the page that runs the list.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace PtpPerformanceLib
{
    /// <summary>
    /// Raised when a motion (all its repetitions) has ended, with its passed/failed result.
    /// </summary>
    public delegate void MotionEndedEvent(object sender, MotionEndedEvent_Args e);

    /// <summary>
    /// Raised when a test of the list starts running.
    /// </summary>
    public delegate void StartRuningTestEvent(object sender, StartRuningTestEvent_Args e);

    /// <summary>
    /// One test motion: a relative move on one axis, done back and forth for a number of
    /// repetitions, with its profile, in-target window and the maximal allowed motion time [ms].
    /// ToString gives the list description, which FromString parses back (the name is kept apart).
    /// </summary>
    public class MotionData
    {
        /// <summary>
        /// Only the XML form writes Name; ToString leaves it out, so an object built by FromString
        /// has Name null.
        /// </summary>
        public string Name;
        public string Axis;
        public int RelativeDistanceToMove;
        public int Velocity;
        public int Acceleration;
        public int Deceleration;
        public int Jerk;
        public int TargetTolerance;
        /// <summary>
        /// TargetTime and MaximalAllowedMotionTime are the only doubles; the other numbers are
        /// ints, so "1.5" in an int field makes FromString return null and makes ReadFromFile keep
        /// the old value.
        /// </summary>
        public double TargetTime;
        public double MaximalAllowedMotionTime;
        public int NumberOfRepetitions;
        public int WaitTimeBetweenRepetitions;

        public override string ToString()
        {
            // The invariant culture keeps a '.' decimal point, e.g. TargetTime 1.5 gives "1.5"
            // even where the local separator is a comma, which is what the invariant double.Parse
            // in FromString expects.
            CultureInfo c = CultureInfo.InvariantCulture;
            // Each label must match a key FromString looks up ("Acc", "Target time", "Max time"
            // and so on); if a label changes here but not there, every parse returns null.
            return "Axis: " + Axis +
                   "; Distance: " + RelativeDistanceToMove.ToString(c) +
                   "; Velocity: " + Velocity.ToString(c) +
                   "; Acc: " + Acceleration.ToString(c) +
                   "; Dec: " + Deceleration.ToString(c) +
                   "; Jerk: " + Jerk.ToString(c) +
                   "; Tolerance: " + TargetTolerance.ToString(c) +
                   "; Target time: " + TargetTime.ToString(c) +
                   "; Max time: " + MaximalAllowedMotionTime.ToString(c) +
                   "; Repetitions: " + NumberOfRepetitions.ToString(c) +
                   "; Wait: " + WaitTimeBetweenRepetitions.ToString(c);
        }

        /// <summary>
        /// Parses a ToString text. Returns null when a value is missing or is not a number.
        /// </summary>
        public static MotionData FromString(string text)
        {
            // A null text gives null instead of throwing on Split.
            if (text == null)
            {
                return null;
            }
            Dictionary<string, string> values = new Dictionary<string, string>();
            // Trace: "Axis: X; Distance: 1000" splits into "Axis: X" and " Distance: 1000". Each
            // part is cut at its first colon and both sides are trimmed, giving "Axis"→"X" and
            // "Distance"→"1000".
            foreach (string part in text.Split(';'))
            {
                int index = part.IndexOf(':');
                // A part with no colon, or with the colon first (an empty key), is skipped. A
                // repeated key keeps its last value.
                if (index > 0)
                {
                    values[part.Substring(0, index).Trim()] = part.Substring(index + 1).Trim();
                }
            }
            // A missing key throws KeyNotFoundException, and a bad or out-of-range number throws
            // FormatException or OverflowException. The catch turns each of these into a null
            // result, so callers must check for null.
            try
            {
                MotionData motionData = new MotionData();
                motionData.Axis = values["Axis"];
                motionData.RelativeDistanceToMove = ParseInt(values["Distance"]);
                motionData.Velocity = ParseInt(values["Velocity"]);
                motionData.Acceleration = ParseInt(values["Acc"]);
                motionData.Deceleration = ParseInt(values["Dec"]);
                motionData.Jerk = ParseInt(values["Jerk"]);
                motionData.TargetTolerance = ParseInt(values["Tolerance"]);
                motionData.TargetTime = double.Parse(values["Target time"], CultureInfo.InvariantCulture);
                motionData.MaximalAllowedMotionTime = double.Parse(values["Max time"], CultureInfo.InvariantCulture);
                motionData.NumberOfRepetitions = ParseInt(values["Repetitions"]);
                motionData.WaitTimeBetweenRepetitions = ParseInt(values["Wait"]);
                return motionData;
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        private static int ParseInt(string text)
        {
            return int.Parse(text, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reads the child elements WriteToFile writes, matched by name. A value that does not
        /// parse keeps the field's old value.
        /// </summary>
        public void ReadFromFile(XmlElement xmlElement)
        {
            // Elements are matched by name in any order. Nodes with other names, such as the
            // whitespace nodes WriteToFile writes, fall through the switch. A missing element
            // leaves its field unchanged, so reading into a reused object can keep values from
            // before.
            foreach (XmlNode xmlNode in xmlElement.ChildNodes)
            {
                string text = xmlNode.InnerText;
                int intValue;
                double doubleValue;
                // Both parses run on every node so that one switch can pick the one it needs; an
                // int field rejects "1.5", while a double field accepts "1.5" or "1e3".
                bool isInt = int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out intValue);
                bool isDouble = double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out doubleValue);
                switch (xmlNode.Name)
                {
                    case "Name": Name = text; break;
                    case "Axis": Axis = text; break;
                    case "RelativeDistanceToMove": if (isInt) RelativeDistanceToMove = intValue; break;
                    case "Velocity": if (isInt) Velocity = intValue; break;
                    case "Acceleration": if (isInt) Acceleration = intValue; break;
                    case "Deceleration": if (isInt) Deceleration = intValue; break;
                    case "Jerk": if (isInt) Jerk = intValue; break;
                    case "TargetTolerance": if (isInt) TargetTolerance = intValue; break;
                    case "TargetTime": if (isDouble) TargetTime = doubleValue; break;
                    case "MaximalAllowedMotionTime": if (isDouble) MaximalAllowedMotionTime = doubleValue; break;
                    case "NumberOfRepetitions": if (isInt) NumberOfRepetitions = intValue; break;
                    case "WaitTimeBetweenRepetitions": if (isInt) WaitTimeBetweenRepetitions = intValue; break;
                }
            }
        }

        /// <summary>
        /// Writes one MotionData element, laid out like StartPositionData.WriteToFile.
        /// </summary>
        public void WriteToFile(XmlTextWriter textWriter)
        {
            CultureInfo c = CultureInfo.InvariantCulture;
            // The whitespace puts the element on its own line three tabs deep and each child four
            // tabs deep; the end tag goes back to its own line.
            textWriter.WriteWhitespace("\r\n\t\t\t");
            // The child element names must stay equal to the case labels in ReadFromFile, or those
            // fields are silently not read back.
            textWriter.WriteStartElement("MotionData");
            WriteElement(textWriter, "Name", Name);
            WriteElement(textWriter, "Axis", Axis);
            WriteElement(textWriter, "RelativeDistanceToMove", RelativeDistanceToMove.ToString(c));
            WriteElement(textWriter, "Velocity", Velocity.ToString(c));
            WriteElement(textWriter, "Acceleration", Acceleration.ToString(c));
            WriteElement(textWriter, "Deceleration", Deceleration.ToString(c));
            WriteElement(textWriter, "Jerk", Jerk.ToString(c));
            WriteElement(textWriter, "TargetTolerance", TargetTolerance.ToString(c));
            WriteElement(textWriter, "TargetTime", TargetTime.ToString(c));
            WriteElement(textWriter, "MaximalAllowedMotionTime", MaximalAllowedMotionTime.ToString(c));
            WriteElement(textWriter, "NumberOfRepetitions", NumberOfRepetitions.ToString(c));
            WriteElement(textWriter, "WaitTimeBetweenRepetitions", WaitTimeBetweenRepetitions.ToString(c));
            textWriter.WriteWhitespace("\r\n\t\t\t");
            textWriter.WriteEndElement();
        }

        /// <summary>
        /// Each child is a text-only element. WriteString escapes characters such as '&lt;' and
        /// '&amp;', and InnerText returns them unescaped when the file is read.
        /// </summary>
        private static void WriteElement(XmlTextWriter textWriter, string name, string value)
        {
            textWriter.WriteWhitespace("\r\n\t\t\t\t");
            textWriter.WriteStartElement(name);
            textWriter.WriteString(value);
            textWriter.WriteEndElement();
        }
    }
}
