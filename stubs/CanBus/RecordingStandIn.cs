// Stand-in for the data recorder of the servo controller (part of the controller stand-in).
// ARecStart records ARecLength samples of the parameters set in ARecParam[1..8] (CAN descriptions:
// code in bits 0-8, axis in bits 10-12, index in bits 16-27); each sample is the parameter's stored
// value at the time of ARecStart. ARecStat then answers 4 (completed), ARecData[1] the length,
// ARecData[25] the samples saved, ARecUpload the 40 header values and the samples row by row.
using System;
using System.Collections.Generic;

namespace CanCommunicator
{
    public static class RecordingStandIn
    {
        private const int HEADER_LENGTH = 40;
        private const int RECORDING_COMPLETED = 4;

        public static void RegisterHandlers(ControllerStandIn controller)
        {
            List<int> samples = new List<int>();
            int recordedLength = 0;

            controller.Handlers["RECSTART"] = request =>
            {
                samples.Clear();
                int length = controller.GetValue(request.Axis, "RECLENGTH", -1);
                // The values are taken once: a long recording (8000 rows) must be answered
                // before the suite's reply timeout.
                List<int> row = RecordedParameters(controller, request.Axis).ConvertAll(description => StoredValue(controller, description));
                for (int i = 0; i < length; i++)
                {
                    samples.AddRange(row);
                }
                recordedLength = length;
                controller.SetValue(request.Axis, "RECSTAT", -1, RECORDING_COMPLETED);
                controller.ReplyOk();
                return true;
            };

            controller.Handlers["RECDATA"] = request =>
            {
                if (request.IsWrite || (request.Index != 1 && request.Index != 25))
                {
                    return false;
                }
                controller.ReplyValue(request.Index == 1 ? controller.GetValue(request.Axis, "RECLENGTH", -1) : recordedLength);
                return true;
            };

            controller.Handlers["RECUPLOAD"] = request =>
            {
                List<int> values = new List<int>(Header(controller, request.Axis, recordedLength));
                values.AddRange(samples);
                for (int i = 0; i < values.Count; i++)
                {
                    controller.ReplyValue(values[i], i == values.Count - 1);
                }
                return true;
            };
        }

        private static List<int> RecordedParameters(ControllerStandIn controller, int axis)
        {
            List<int> parameters = new List<int>();
            for (int i = 1; i <= 8; i++)
            {
                int description = controller.GetValue(axis, "RECPARAM", i);
                if (description != 0)
                {
                    parameters.Add(description);
                }
            }
            return parameters;
        }

        private static int StoredValue(ControllerStandIn controller, int description)
        {
            Dictionary<string, string> row;
            if (!controller.CanCodeToRow.TryGetValue(description & 0x1FF, out row))
            {
                return 0;
            }
            int axis = (description >> 10) & 7;
            int index = (description >> 16) & 0xFFF;
            return controller.GetValue(axis, row["Mnemonic"], index == 0 ? -1 : index);
        }

        /// <summary>
        /// 0 length, 1-8 ARecParam[1..8], 9 requested length, 10 gap, 11-14 trigger source, mask,
        /// type, value, 15 samples per second, 16-18 first, trigger and last index, the rest 0.
        /// </summary>
        private static int[] Header(ControllerStandIn controller, int axis, int recordedLength)
        {
            int[] header = new int[HEADER_LENGTH];
            header[0] = recordedLength;
            for (int i = 1; i <= 8; i++)
            {
                header[i] = controller.GetValue(axis, "RECPARAM", i);
            }
            header[9] = controller.GetValue(axis, "RECLENGTH", -1);
            header[10] = controller.GetValue(axis, "RECGAP", -1);
            header[11] = controller.GetValue(axis, "RECTRIGSRC", -1);
            header[12] = controller.GetValue(axis, "RECTRIGMASK", -1);
            header[13] = controller.GetValue(axis, "RECTRIGTYP", -1);
            header[14] = controller.GetValue(axis, "RECTRIGVAL", -1);
            int samplesPerSecond;
            controller.Identity.TryGetValue(13, out samplesPerSecond);
            header[15] = samplesPerSecond;
            header[17] = recordedLength * controller.GetValue(axis, "RECTRIGPOS", -1) / 100;
            header[18] = Math.Max(recordedLength - 1, 0);
            return header;
        }
    }
}
