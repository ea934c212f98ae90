// Stand-in for the controller's user-program memory (part of the controller stand-in, see
// ControllerStandIn.cs): ADownloadUProg starts a download; the program lines then come as raw
// text frames (the suite's "@#Firmware:" lines, each ended by '\r'), each one acknowledged with
// the prompt, until the closing line "#123" stores the program. AProgRun[n]=v (or "AProgRun[n], v")
// starts the stored program: ERR 8 when no program was downloaded.
using System.Collections.Generic;
using System.Text;

namespace CanCommunicator
{
    public static class UserProgramStandIn
    {
        public const string END_OF_PROGRAM = "#123";
        public const short ERR_NO_PROGRAM = 8;

        /// <summary>The last program downloaded completely, one entry per line.</summary>
        public static List<string> Program;
        /// <summary>The ProgRun index of the last run, -1 while nothing runs.</summary>
        public static int RunningEntry = -1;

        private static bool s_IsDownloading;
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
                while ((end = text.IndexOf('\r')) >= 0)
                {
                    string line = text.Substring(0, end);
                    text = text.Substring(end + 1);
                    if (line == END_OF_PROGRAM)
                    {
                        s_IsDownloading = false;
                        Program = new List<string>(s_Lines);
                    }
                    else
                    {
                        s_Lines.Add(line);
                    }
                    controller.ReplyOk();
                }
                s_Text = new StringBuilder(text);
                return true;
            };

            controller.Handlers["DOWNLOADUPROG"] = request =>
            {
                s_IsDownloading = true;
                s_Lines.Clear();
                s_Text = new StringBuilder();
                RunningEntry = -1;
                controller.ReplyOk();
                return true;
            };

            controller.Handlers["PROGRUN"] = request =>
            {
                if (Program == null || Program.Count == 0)
                {
                    controller.ReplyError(ERR_NO_PROGRAM);
                    return true;
                }
                RunningEntry = request.Index;
                controller.ReplyOk();
                return true;
            };
        }
    }
}
