// Stand-in for the controller's firmware boot loader (part of the controller stand-in, see
// ControllerStandIn.cs): ADownloadFW answers the password prompt ('?' frame, "PASSWORD:>"); the
// password and the hex file lines then come as raw text frames (the suite's "@#Firmware:" lines,
// each ended by '\r'). The right password gets "BOOT OK>" ('!','>' frame), a wrong one "BOOT ERR 1>".
// Each line must be an Intel HEX record with a right checksum ("OK>"), else "BOOT ERR 2>"; the
// end-of-file record ends the download and stores the lines. The version the controller then
// reports (AIdentity[4]) is its own, as after a real burn.
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace CanCommunicator
{
    public static class FirmwareStandIn
    {
        public const short BOOT_ERR_PASSWORD = 1;
        public const short BOOT_ERR_LINE = 2;

        /// <summary>The boot loader's password.</summary>
        public static string Password = "fw-1234";
        /// <summary>The lines of the last firmware downloaded completely.</summary>
        public static List<string> Firmware;

        private static bool s_IsDownloading;
        private static bool s_IsPasswordOk;
        private static List<string> s_Lines = new List<string>();
        private static StringBuilder s_Text = new StringBuilder();

        public static void RegisterHandlers(ControllerStandIn controller)
        {
            System.Func<byte[], bool> otherRawFrameHandler = controller.RawFrameHandler;
            controller.RawFrameHandler = frame =>
            {
                if (!s_IsDownloading)
                    return otherRawFrameHandler != null && otherRawFrameHandler(frame);
                s_Text.Append(Encoding.ASCII.GetString(frame));
                string text = s_Text.ToString();
                int end;
                while (s_IsDownloading && (end = text.IndexOf('\r')) >= 0)
                {
                    string line = text.Substring(0, end).Trim('\n');
                    text = text.Substring(end + 1);
                    if (!s_IsPasswordOk)
                    {
                        s_IsPasswordOk = line == Password;
                        if (s_IsPasswordOk)
                        {
                            controller.ReplyFrame(new byte[] { (byte)'!', (byte)'>' });
                        }
                        else
                        {
                            s_IsDownloading = false;
                            ReplyBootError(controller, BOOT_ERR_PASSWORD);
                        }
                    }
                    else if (!IsHexRecord(line))
                    {
                        s_IsDownloading = false;
                        ReplyBootError(controller, BOOT_ERR_LINE);
                    }
                    else
                    {
                        s_Lines.Add(line);
                        if (line.Substring(7, 2) == "01")
                        {
                            s_IsDownloading = false;
                            Firmware = new List<string>(s_Lines);
                        }
                        controller.ReplyOk();
                    }
                }
                s_Text = new StringBuilder(s_IsDownloading ? text : "");
                return true;
            };

            controller.Handlers["DOWNLOADFW"] = request =>
            {
                s_IsDownloading = true;
                s_IsPasswordOk = false;
                s_Lines.Clear();
                s_Text = new StringBuilder();
                controller.ReplyFrame(new byte[] { (byte)'?' });
                return true;
            };
        }

        private static void ReplyBootError(ControllerStandIn controller, short code)
        {
            controller.ReplyFrame(new byte[] { (byte)'!', (byte)(code >> 8), (byte)code, 0 });
        }

        /// <summary>":LLAAAATT" + LL data bytes + checksum, all bytes summing to 0 (mod 256).</summary>
        public static bool IsHexRecord(string line)
        {
            if (line.Length < 11 || line[0] != ':' || line.Length % 2 == 0)
                return false;
            int sum = 0;
            for (int i = 1; i < line.Length; i += 2)
            {
                int value;
                if (!int.TryParse(line.Substring(i, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
                    return false;
                sum += value;
            }
            int dataLength = int.Parse(line.Substring(1, 2), NumberStyles.HexNumber);
            return (sum & 0xFF) == 0 && line.Length == 11 + 2 * dataLength;
        }
    }
}
