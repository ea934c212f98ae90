/*
 * Delegate type for the socket message, error and receive events, carrying SocketReceiveEventArgs.
 */
namespace SocketServices
{
    public delegate void SocketReceiveEvent(object sender, SocketReceiveEventArgs e);
}
