/*
 * Handler shape shared by the suite's events, carrying SimpleEvent_EventArgs.
 */
namespace GeneralServicesForTools
{
    public delegate void SimpleEvent(object sender, SimpleEvent_EventArgs e);
}
