using System;

namespace IdentificationLib
{
    //Object that used for setting the excitation table to device
    public class ExcitationTableData
    {
        /// <summary>
        /// One row of the excitation table; amplitude in mA, settling time in ms.
        /// </summary>
        public double Frequency;
        public double Amplitude;
        public double SettingTime;

        public ExcitationTableData()
        {
        }

        public ExcitationTableData(ExcitationTableData source)
        {
            this.Frequency = source.Frequency;
            this.Amplitude = source.Amplitude;
            this.SettingTime = source.SettingTime;
        }
    }
}
