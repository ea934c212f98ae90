using System;
using System.Collections.Generic;
using Charter;
using DataRecordingLibrary;

namespace TuningLib
{
    /// <summary>
    /// A tuning page's predefined recording (its Display template) handed to the host's graphic
    /// viewer: GraphicViewerControl.StartAutoRecording(DisplayData, ChartDataList, ChartsOrder).
    /// </summary>
    public class RecordingDataEvent_Args : EventArgs
    {
        public RcordingDataContainer DisplayData;
        public List<ChartData> ChartDataList;
        public ChartListPropertiesHandler.ChartsOrder ChartsOrder;

        public RecordingDataEvent_Args(RcordingDataContainer displayData, List<ChartData> chartDataList, ChartListPropertiesHandler.ChartsOrder chartsOrder)
        {
            DisplayData = displayData;
            ChartDataList = chartDataList;
            ChartsOrder = chartsOrder;
        }
    }

    public delegate void RecordingDataEvent(object sender, RecordingDataEvent_Args e);
}
