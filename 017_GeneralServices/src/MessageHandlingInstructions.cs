/*
 * Groups an upload factor and a download factor, each paired with a
 * MessageHandlingInstructionsFactorTypes value, together with a format string. The constructor
 * copies all five arguments unchanged into public fields that callers can also overwrite later.
 */
namespace GeneralServices
{
	public class MessageHandlingInstructions
	{
		public double				  UploadFactor;
		public MessageHandlingInstructionsFactorTypes UploadFactorInstructions;

        public double DownloadFactor;
        public MessageHandlingInstructionsFactorTypes DownloadFactorInstructions;

		public string Format;
        
        public MessageHandlingInstructions(double uploadFactor, MessageHandlingInstructionsFactorTypes uploadFactorInstructions, double downloadFactor, MessageHandlingInstructionsFactorTypes downloadFactorInstructions ,
                                                                                          string format)
		{
			UploadFactor = uploadFactor;
			UploadFactorInstructions = uploadFactorInstructions;

            DownloadFactor = downloadFactor;
            DownloadFactorInstructions = downloadFactorInstructions;

			Format = format;
		}
	}
}
