/*
 * Declares the handler signature for events carrying EventTableUploader_EventArgs.
 */
namespace FeedbackLib
{
    public delegate void EventTableUploaderEvent(object sender, EventTableUploader_EventArgs e);
}
