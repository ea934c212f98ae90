namespace IdentificationLib
{
    /// <summary>
    /// Sends the filter definition commands and Calcfilters one after the other: the command list
    /// sender of GeneralServicesWithCommunication under the name the design page uses.
    /// </summary>
    public class SendFilterCalculation : GeneralServicesWithCommunication.CommandListSender
    {
    }
}
