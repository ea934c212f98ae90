using System.Xml.Serialization;
using System.IO.Ports;

namespace Communication
{
/// <summary>
/// a generic class for sending and receiving messages
/// this is the base class for specific implementation of actual message carrier
/// can be for example a Socket, a Bluetooth device, or serial port, etc
/// </summary>
    public class BaseCommunicator
    {
        /// <summary>
        /// Does nothing here; a derived communicator overrides it to open its own carrier with the
        /// given settings.
        /// </summary>
        public virtual void Open (ConnectionData connData)
        {
        }

        public virtual void Write (string message)
        {
        }

        public virtual void Close ()
        {
        }
        
        /// <summary>
        /// Reports false unless a derived communicator overrides it.
        /// </summary>
        public virtual bool IsOpen ()
        {
            return false;	
        }
    }
}
