/*
 * Defines an Exception subtype whose only constructor passes a message to the base class.
 */
using System;

namespace IdentificationLib
{
    public class Ident_ExcitationTable_InvalidTableValue : Exception
    {
        public Ident_ExcitationTable_InvalidTableValue(string message)
            : base(message)
        {
        }
    }
}
