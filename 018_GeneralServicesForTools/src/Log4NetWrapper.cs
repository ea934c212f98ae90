using System;
using log4net;

namespace GeneralServicesForTools
{
    /// <summary>
    /// One logger for the whole suite, on log4net. Every line is "class.method: text". It also
    /// carries the run-time flags that the tools share with each other.
    /// </summary>
    public class Log4NetWrapper
    {
        private static Log4NetWrapper m_Instance;

        public static Log4NetWrapper Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new Log4NetWrapper();
                }
                return m_Instance;
            }
        }

        private readonly ILog m_Log;

        private Log4NetWrapper()
        {
            // Takes the log4net section of the program's .config file when there is one;
            // without it log4net stays unconfigured and writes nothing.
            log4net.Config.XmlConfigurator.Configure();
            m_Log = LogManager.GetLogger(typeof(Log4NetWrapper));
        }

        #region Shared flags

        public bool OffLine;
        public bool OnLine;
        public bool F_Com;
        public bool Linear;
        public bool MotorON;
        public bool ParUpload;
        public bool Re_Com;
        public bool SaveFinish;
        public bool UploadErr;
        public bool err115;
        public bool CloseAll;
        public string OffLine_File = "";
        public string path;
        public string str2;
        public string str3;
        public string str4;
        public int Rec_Num;

        #endregion

        public void LogDebug(string className, string methodName, string text)
        {
            m_Log.Debug(className + "." + methodName + ": " + text);
        }

        public void LogInfo(string className, string methodName, string text)
        {
            m_Log.Info(className + "." + methodName + ": " + text);
        }

        public void LogError(string className, string methodName, string text)
        {
            m_Log.Error(className + "." + methodName + ": " + text);
        }
    }
}
