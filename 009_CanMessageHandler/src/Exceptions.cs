/*
 * Defines the exception types this library throws: a base CanMessageHandler_Exception and four
 * subclasses for a bad array index, a bad assigned value, a message that fails validation and an
 * unknown mnemonic. Each constructor only passes its message text on to the base.
 */
using System;
namespace CanMessageHandler
{
     /// <summary>
     /// Base of the four types below, so catching this type covers all of them.
     /// </summary>
     public class CanMessageHandler_Exception : Exception
     {
         public CanMessageHandler_Exception(string message)
             : base(message)
         {

         }
     }

     public class CanMessageHandler_InvalidIndex_Exception : CanMessageHandler_Exception
     {
         public CanMessageHandler_InvalidIndex_Exception(string message)
             : base(message)
         {

         }
     }

     public class CanMessageHandler_InvalidAssignmentValue_Exception : CanMessageHandler_Exception
     {
         public CanMessageHandler_InvalidAssignmentValue_Exception(string message)
             : base(message)
         {

         }
     }

     public class CanMessageHandler_InvalidMessage_Exception : CanMessageHandler_Exception
     {
         public CanMessageHandler_InvalidMessage_Exception(string message)
             : base(message)
         {

         }
     }

     public class CanMessageHandler_UnknownMnemonic_Exception : CanMessageHandler_Exception
     {
         public CanMessageHandler_UnknownMnemonic_Exception(string message)
             : base(message)
         {

         }
     }
}
