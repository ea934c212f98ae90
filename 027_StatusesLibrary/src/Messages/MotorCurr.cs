/*
 * Shows a motor-current reply divided by 1000 to three decimals and colours it by its magnitude
 * against PeakCL: yellow above 50%, orange above 75% and red above 85%.
 */
using System;
using System.Windows.Media;

namespace StatusesLibrary.Messages
{
    public class MotorCurr : MessageHandler
    {
        public MotorCurr(string messageName)
            :base(messageName)
        {

        }

        public override void HandleMessage(string message, MessageHandlerFunInputs messageHandlerFunInputs, ref string textBoxData, ref Brush forground)
        {
            double result;

            // A reply that does not parse leaves result at 0, which is shown as 0.000.
            double.TryParse(message, out result);
            textBoxData = (result / 1000).ToString("F03");

            double result2 = System.Math.Abs(result);
            double YellowThreshold = (50 * messageHandlerFunInputs.PeakCL) / 100;
            double OrangeThreshold = (75 * messageHandlerFunInputs.PeakCL) / 100;
            double RedThreshold = (85 * messageHandlerFunInputs.PeakCL) / 100;

            // At or below half of PeakCL the brush is left as it was passed in; e.g. PeakCL 10000
            // and reply -8000 give the text -8.000 and orange, since 8000 lies above 7500 and at
            // or below 8500.
            if(result2 > YellowThreshold && result2 <= OrangeThreshold)
            {
                forground = Brushes.Yellow;
            }
            else if (result2 > OrangeThreshold && result2 <= RedThreshold)
            {
                forground = Brushes.Orange;
            }
            else if (result2 > RedThreshold)
            {
                forground = Brushes.Red;
            }
        }
        
    }
}
