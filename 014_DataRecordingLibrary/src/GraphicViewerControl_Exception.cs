/*
 * Exception carrying only a message; it adds no members of its own.
 */
using System;

namespace DataRecordingLibrary
{
    public class GraphicViewerControl_Exception:Exception
    {
        public GraphicViewerControl_Exception(String message) : base(message) { }
         
    
    }
}
