/*
 * Named test bundling its motions and start positions; ToString returns the name, which is what a
 * list control displays.
 */
using System.Collections.Generic;
using GeneralServicesForTools;

namespace PtpPerformanceLib
{
    public class PtpPerformanceTestData
    {
        public string m_Name;
        public List<MotionData> m_MotionDataList;
        public List<StartPositionData> m_StartPositionDataList;


        public override string ToString()
        {
            return m_Name;
        }
    }
}
