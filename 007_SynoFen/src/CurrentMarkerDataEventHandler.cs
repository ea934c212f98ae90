/*
 * Delegate for handlers that take a sender and marker-data arguments.
 */
namespace SynoFen
{
    public delegate void CurrentMarkerDataEventHandler(object sender, CurrentMarkerDataEvent_Args e);
}
