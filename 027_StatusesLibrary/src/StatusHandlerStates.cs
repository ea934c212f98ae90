/*
 * Declares the status handler's states as a plain enum, numbered implicitly from zero in the order
 * listed.
 */
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Controls;

namespace StatusesLibrary
{
    public enum StatusHandlerStates
    {
        /// <summary>
        /// Listed first, so it is the value of any unset field of this type.
        /// </summary>
        None,
        Start,
        CommandList,
        ErrorLog,
        DigitalIO,
        StatRegLeds,
        GeneralLeds,
        Spark,
        TimerWait,
        Pause
    }
}
