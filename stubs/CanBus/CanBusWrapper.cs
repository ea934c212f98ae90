// Stand-in for the CAN adapter driver wrapper (the vendor CAN library can't be had here).
// It carries frames to and from the controller stand-in (ControllerStandIn) in this process.
using System;

namespace CanCommunicator
{
    public class CanBusWrapper
    {
        public class CanBusWrapper_Disconnected_Exception : Exception { }
        public class CanBusWrapper_ReceiveMessageError_Exception : Exception { }
        public class CanBusWrapper_SendFailed_Exception : Exception { }

        private bool m_IsOpen;

        public CanBusWrapper(int channel, int baudRate, int sendAddress, int receiveAddress)
        {
            m_IsOpen = true;
        }

        public void Send(byte[] data, int len)
        {
            if (!m_IsOpen)
                throw new CanBusWrapper_SendFailed_Exception();
            ControllerStandIn.Instance.ReceiveFrame(data, len);
        }

        /// <summary>
        /// Gives the next reply frame; len 0 when there is none.
        /// </summary>
        public void Read(ref byte[] data, ref int len)
        {
            if (!m_IsOpen)
                throw new CanBusWrapper_Disconnected_Exception();
            data = ControllerStandIn.Instance.TakeReplyFrame();
            len = data == null ? 0 : data.Length;
        }

        public void Close()
        {
            m_IsOpen = false;
        }
    }
}
