/*
 * One status LED: the controller command (or status-register bit) that feeds it, how its value
 * maps to a colour, and the Led control that shows it.
 */
using System;
using System.Windows.Media;
using SelneNia;

namespace StatusesLibrary
{
    public class GeneralLedsData
    {
        public enum GeneralLedsTypes
        {
            /// <summary>0 white, otherwise green.</summary>
            WhiteGreen,
            /// <summary>0 white, otherwise yellow.</summary>
            WhiteYellow,
            /// <summary>0 white, otherwise red.</summary>
            WhiteRed,
            /// <summary>A two-bit value: 0 white, 1 yellow, 2 orange, 3 red.</summary>
            WhiteYellowOrengeRed
        }

        public string ControllerCommand { get; set; }
        public GeneralLedsTypes TheType { get; set; }
        public Led TheLed { get; set; }
        /// <summary>
        /// The lowest status-register bit of this LED (StatRegLedsHandler only).
        /// </summary>
        public int TheBit { get; set; }

        public GeneralLedsData()
        {
        }

        public GeneralLedsData(string controllerCommand, GeneralLedsTypes theType, Led theLed, int theBit = 0)
        {
            ControllerCommand = controllerCommand;
            TheType = theType;
            TheLed = theLed;
            TheBit = theBit;
        }

        /// <summary>
        /// Turns the LED white, as when nothing has been read.
        /// </summary>
        public void Clear()
        {
            LedsServices.SetColor(TheLed, Brushes.White);
        }
    }

    public static class LedsServices
    {
        /// <summary>
        /// Gives the LED the colour its type assigns to the value.
        /// </summary>
        public static void Handle(GeneralLedsData.GeneralLedsTypes theType, uint value, Led led)
        {
            SetColor(led, GetColor(theType, value));
        }

        public static Brush GetColor(GeneralLedsData.GeneralLedsTypes theType, uint value)
        {
            if (value == 0)
                return Brushes.White;

            switch (theType)
            {
                case GeneralLedsData.GeneralLedsTypes.WhiteYellow:
                    return Brushes.Yellow;
                case GeneralLedsData.GeneralLedsTypes.WhiteRed:
                    return Brushes.Red;
                case GeneralLedsData.GeneralLedsTypes.WhiteYellowOrengeRed:
                    return value == 1 ? Brushes.Yellow : (value == 2 ? (Brush)Brushes.Orange : Brushes.Red);
                default:
                    return Brushes.Green;
            }
        }

        /// <summary>
        /// Sets the colour on the LED's own dispatcher, since replies arrive on other threads.
        /// </summary>
        public static void SetColor(Led led, Brush color)
        {
            if (led == null)
                return;

            led.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                led.LedColor = color;
                led.InvalidateVisual();
            }));
        }
    }
}
