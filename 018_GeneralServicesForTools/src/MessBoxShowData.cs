using System;

namespace GeneralServicesForTools
{
    #region ExceptionsClasses

    /// <summary>
    /// Exception types with no message, told apart only by their type.
    /// </summary>
    public class MessBoxShowData_NoMessageDataFound_Exception : Exception
    {
        public MessBoxShowData_NoMessageDataFound_Exception()
            : base()
        {
        }
    }

    public class MessBoxShowData_InvalidDataInFile_Exception : Exception
    {
        public MessBoxShowData_InvalidDataInFile_Exception()
            : base()
        {
        }
    }

    public class MessBoxShowData_NoCommunication_Exception : Exception
    {
        public MessBoxShowData_NoCommunication_Exception()
            : base()
        {
        }
    }

    #endregion
}
