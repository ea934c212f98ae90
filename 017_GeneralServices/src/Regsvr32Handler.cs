/*
 * Runs Regsvr32.exe silently and with an elevation request to register or unregister a COM file.
 * Any failure is wrapped in a dedicated exception type. The sweep method walks
 * HKEY_CLASSES_ROOT\CLSID and unregisters every InprocServer32 path that contains a given text.
 * The process is only launched: nothing waits for it to exit or reads its exit code, so success
 * means only that Regsvr32 started.
 */
using System;
using System.Linq;
using System.Diagnostics;
using Microsoft.Win32;


namespace GeneralServices
{
    public class Regsvr32Handler
    {
        public class Regsvr32Handler_RegisterFailed_Exception : Exception
        {
            public Regsvr32Handler_RegisterFailed_Exception(string message) : base(message) { }
        }

        public class Regsvr32Handler_UnRegisterFailed_Exception : Exception
        {
            public Regsvr32Handler_UnRegisterFailed_Exception(string message) : base(message) { }
        }

        public class Regsvr32Handler_UnRegisterAllCynevexChartControlOcx_Exception : Exception
        {
            public Regsvr32Handler_UnRegisterAllCynevexChartControlOcx_Exception(string message) : base(message) { }
        }

        /// <summary>
        /// Returns an empty string for null. Otherwise it strips any leading and trailing quote
        /// characters and wraps the path in exactly one pair, so a path with spaces stays one
        /// argument whether or not it arrived quoted.
        /// </summary>
        private static string QuoteArgument(string path)
        {
            if (path == null) return string.Empty;
            return "\"" + path.Trim('"') + "\"";
        }
        
        /// <summary>
        /// The /u switch unregisters and /s suppresses dialogs. The runas verb takes effect only
        /// with UseShellExecute set to true. An exception from Start, such as one raised when the
        /// user declines elevation, reaches the catch below.
        /// </summary>
        public static void UnRegister(string fileToUnRegister)
        {
            try
            {
                using (Process p = new Process())
                {
                p.StartInfo.FileName = "Regsvr32.exe";
                p.StartInfo.Verb = "runas";
                p.StartInfo.Arguments = "/s /u " + QuoteArgument(fileToUnRegister);
                p.StartInfo.UseShellExecute = true;
                bool processStarted = p.Start();
                // This exception is caught by the block below and wrapped again, keeping only its
                // message.
                if (!processStarted) throw new Regsvr32Handler_UnRegisterFailed_Exception("Ret if false");
                }
            }
            catch (Exception ex)
            {
                throw new Regsvr32Handler_UnRegisterFailed_Exception(ex.Message);
            }
        }

        /// <summary>
        /// The file named by the parameter is registered, not unregistered. Errors are reported the
        /// same way as in UnRegister.
        /// </summary>
        public static void Register(string fileToUnRegister)
        {
            try
            {
               
                using (Process p = new Process())
                {
                p.StartInfo.FileName = "Regsvr32.exe";
                p.StartInfo.Verb = "runas";
                p.StartInfo.Arguments = "/s " + QuoteArgument(fileToUnRegister);
                p.StartInfo.UseShellExecute = true;
                bool processStarted = p.Start();
                if (!processStarted) throw new Regsvr32Handler_RegisterFailed_Exception("Ret if false");
                }
            }
            catch (Exception ex)
            {
                throw new Regsvr32Handler_RegisterFailed_Exception(ex.Message);
            }
        }


        /// <summary>
        /// The match is a case-sensitive substring test, so a short text such as a file name
        /// matches any full path that ends with it. Every matching value starts its own Regsvr32
        /// process, so a file listed under several CLSIDs is unregistered once per listing.
        /// </summary>
        public static void UnRegisterAllCynevexChartControlOcx(string fileToUnRegister)
        {
            try
            {
                RegistryKey rkRoot = Microsoft.Win32.Registry.ClassesRoot;
                using (RegistryKey rkCLSID = rkRoot.OpenSubKey("CLSID"))
                {

                string[] rkSubKeys = rkCLSID.GetSubKeyNames();
                foreach (string ssk in rkSubKeys)
                {
                    using (RegistryKey rkCLSIDsk = rkCLSID.OpenSubKey(ssk))
                    {
                    // Name is the full key path, so the brace test keeps only GUID-style subkeys.
                    if ((rkCLSIDsk != null) && (rkCLSIDsk.Name.Contains("{")) && (rkCLSIDsk.Name.Contains("}")))
                    {
                        using (RegistryKey rkInprocServer32 = rkCLSIDsk.OpenSubKey("InprocServer32"))
                        {
                        if (rkInprocServer32 != null)
                        {
                            string[] names = rkInprocServer32.GetValueNames();

                            foreach (string name in names)
                            {
                                // Get value
                                object value = rkInprocServer32.GetValue(name);

                                // Skips non-string registry values so that the cast and the
                                // Contains call only ever see strings.
                                if (((value != null) &&(value.GetType().Name == "String") && ((string)value).Contains(fileToUnRegister)))
                                {
                                    UnRegister((string)value);
                                 }
                            }
                        }
                        }
                    }
                    }
                }
                }
            }
            catch (Regsvr32Handler_UnRegisterFailed_Exception)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new Regsvr32Handler_UnRegisterAllCynevexChartControlOcx_Exception(ex.Message);
            }
        }

    }
}
