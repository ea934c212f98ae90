/*
 * Message-only exception type: it passes its text to the base Exception and adds no fields or
 * behavior.
 */
using System;
using Charter;
using Communications;
using GeneralServicesForTools;
using StatusesLibrary;
using DataRecordingLibrary;

namespace IdentificationLib
{
    public class BuildPreIdentificationCommandsList_Exception : Exception
    {
        public BuildPreIdentificationCommandsList_Exception(string message)
            : base(message)
        {
        } 
    }
}
