/*
 * MessageHandler is the base type that the factory creates by name; it stores that name. Its
 * HandleMessage does nothing, so a subclass changes the displayed text or brush only by overriding
 * it. The two subclasses here replace the text with "---" while the AutoGStatus_41 input is zero.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace StatusesLibrary.Messages
{
    public class MessageHandler
    {
        public string MessageName { get; set; }
        
        public MessageHandler(string messageName)
        {
            MessageName = messageName;
        }

        public MessageHandler()
        {
            MessageName = "";
        }

        /// <summary>
        /// The base version leaves both ref arguments as the caller passed them.
        /// </summary>
        public virtual void HandleMessage(string message, MessageHandlerFunInputs messageHandlerFunInputs, ref string textBoxData,ref Brush forground)
        {
        }
    }

    /// <summary>
    /// Created for names containing "AUTOGSTATUS[36]". Any nonzero AutoGStatus_41 leaves the
    /// caller's text unchanged.
    /// </summary>
    class AutoGStatus_36 : MessageHandler
    {
        public AutoGStatus_36(string messageName) : base(messageName)
        {
            
        }

        public override void HandleMessage(string message, MessageHandlerFunInputs messageHandlerFunInputs, ref string textBoxData, ref Brush forground)
        {

            if (messageHandlerFunInputs.AutoGStatus_41 == 0) textBoxData = "---";
        }
    }

    class AutoGStatus_25 : MessageHandler
    {
        public AutoGStatus_25(string messageName) : base(messageName)
        {

        }

        public override void HandleMessage(string message, MessageHandlerFunInputs messageHandlerFunInputs, ref string textBoxData, ref Brush forground)
        {

            if (messageHandlerFunInputs.AutoGStatus_41 == 0) textBoxData = "---";
        }
    }
}
