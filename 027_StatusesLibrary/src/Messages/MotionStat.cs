using System.Windows.Media;

namespace StatusesLibrary.Messages
{
    public class MotionStat : MessageHandler
    {
        public MotionStat(string messageName) : base(messageName)
        {
        }

        /// <summary>
        /// Bits 0–9 are flags; any bit from 10 to 31 set shows only the last text in the list.
        /// Example: 0x21 gives text [1] followed by ", " and text [6].
        /// </summary>
        string BuildMotionStatDisplay(string receivedMessage, MessageHandlerFunInputs messageHandlerFunInputs)
        {
            // Convert.ToUInt64 throws on text that is not an unsigned integer, and the caller's
            // catch handles that.
            var motionStatValue = System.Convert.ToUInt64(receivedMessage);

            var maskRedLed1 = (motionStatValue & (ulong)1);
            var maskRedLed2 = (motionStatValue & (ulong)0x02);
            var maskRedLed3 = (motionStatValue & (ulong)0x04);
            var maskRedLed4 = (motionStatValue & (ulong)0x08);
            var maskRedLed5 = (motionStatValue & (ulong)0x10);

            var maskYelLed1 = (motionStatValue & (ulong)0x20);
            var maskYelLed2 = (motionStatValue & (ulong)0x40);
            var maskYelLed3 = (motionStatValue & (ulong)0x80);
            var maskYelLed4 = (motionStatValue & (ulong)0x100);
            var maskYelLed5 = (motionStatValue & (ulong)0x200);

            var txt = "";
            // The mask covers only bits 10–31, so bits 32 and up are not checked here.
            long mask = 0xFFFFFC00;
            if ((((long)motionStatValue) & mask) != 0)// This means that reserved bits are non 0x00.
            {
                txt = StatusReport.MotionStatus_TextList[StatusReport.MotionStatus_TextList.Length - 1];

                return txt;
            }
            
            if (maskRedLed1 == 0)
            {
                txt += StatusReport.MotionStatus_TextList[0];// Motor Is ON and Ready to be "flipped" to servo
            }
            else
            {
                txt += StatusReport.MotionStatus_TextList[1];// Motor Is OFF. Use MO command
            }
            if (maskRedLed2 == 2)
                txt = txt + ", " + StatusReport.MotionStatus_TextList[2]; // Motor direction is negative
            if (maskRedLed3 == 4)
                txt = txt + ", " + StatusReport.MotionStatus_TextList[3]; // +Limit is ON
            if (maskRedLed4 == 8)
                txt = txt + ", " + StatusReport.MotionStatus_TextList[4]; // -Limit is ON
            if (maskRedLed5 == 16)
                txt = txt + ", " + StatusReport.MotionStatus_TextList[5]; // Position errors
            if (maskYelLed1 == 32)
                txt = txt + ", " + StatusReport.MotionStatus_TextList[6]; // We are in motion (until we reach set/spline point)
            if (maskYelLed2 == 64)
                txt = txt + ", " + StatusReport.MotionStatus_TextList[7]; // We are executing searchHall (or finish==false when the command UH is used)
            if (maskYelLed3 == 128)
                txt = txt + ", " + StatusReport.MotionStatus_TextList[8]; // MO=OFF through RS-232 port
            if (maskYelLed4 == 256)
                txt = txt + ", " + StatusReport.MotionStatus_TextList[9]; // Velocity target reached + DC
            if (maskYelLed5 == 512)
                txt = txt + ", " + StatusReport.MotionStatus_TextList[10]; // target position reached flag

            return txt;
        }
        
        public override void HandleMessage(string message, MessageHandlerFunInputs messageHandlerFunInputs, ref string textBoxData, ref Brush forground)
        {
            double nValue;
            double.TryParse(message, out nValue);
            textBoxData = BuildMotionStatDisplay(message,messageHandlerFunInputs);
            // Red when text [1] (bit 0 set) or the out-of-range text appears in the result.
            if(textBoxData.Contains(StatusReport.MotionStatus_TextList[1]) || textBoxData.Contains(StatusReport.MotionStatus_TextList[StatusReport.MotionStatus_TextList.Length - 1]))
            {
                forground = Brushes.Red;
            }
        }
    }
}
