/*
 * Tests the settings, message-box text, controller error and command table services, a temperature
 * conversion and a CSV-to-XLS conversion. The data files come from the PcSuiteData folder under
 * the test program's base directory. The settings test works on a temp copy, so the shipped
 * Settings.xml is not changed. One test scans every .cs file under the source tree for mnemonics
 * passed to AddToMessagesList and AddItem, then checks that the command table holds each one under
 * exactly that spelling. The tests that write files use fixed temp names and delete them in
 * finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using GeneralServices;
using GeneralServicesForTools;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Jobs of 018 GeneralServicesForTools and 017 GeneralServices, run on the data files that ship
    /// in PcSuiteData next to the program.
    /// </summary>
    public class GeneralServicesTests
    {
        private static string DataFile(string name)
        {
            // Only builds the path and does not check that the file exists. A missing file fails
            // in the code that opens it.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PcSuiteData", name);
        }

        [Fact]
        public void Settings_ChangeSaveAndReload_MissingKeyThrows()
        {
            string file = Path.Combine(Path.GetTempPath(), "GeneralServicesTests_Settings.xml");
            // Overwrite is true, so a file left at this path does not make the copy throw.
            File.Copy(DataFile("Settings.xml"), file, true);
            // Rates are written as Preferences writes them, on a comma-decimal machine.
            System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
            // Setting CurrentCulture changes the culture of the current thread. The finally block
            // restores it.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                SettingsHandler settings = new SettingsHandler(file);
                Assert.Equal("BasicStatuses", settings.GetSettingsData("Statuses"));
                settings.SetSettingsData("Statuses", "StatusesLargeTerminal");
                // Under de-DE this stores "2,5". Reading it back as 2.5 below shows that
                // GetDoubleSettingsData parses this form.
                settings.SetSettingsData("StatusesCollectPeriodSec", 2.5.ToString());
                settings.SetSettingsData("LastToolIndex", "7");
                // The key is not in the shipped file. SetSettingsData adds it, and the reload
                // shows that Save wrote it.
                settings.SetSettingsData("GeneralServicesTests_NewKey", "new");
                settings.Save();

                SettingsHandler reloaded = new SettingsHandler(file);
                Assert.Equal("StatusesLargeTerminal", reloaded.GetSettingsData("Statuses"));
                Assert.Equal(2.5, reloaded.GetDoubleSettingsData("StatusesCollectPeriodSec"));
                Assert.Equal(7, reloaded.GetInt32SettingsData("LastToolIndex"));
                Assert.Equal("new", reloaded.GetSettingsData("GeneralServicesTests_NewKey"));
                // A key the test did not touch keeps its shipped value through Save and reload.
                Assert.Equal(100000000L, reloaded.GetInt64SettingsData("RecordingData_NumberOfFiles"));
                // A missing key throws. It does not return null or a default.
                Assert.Throws<CynevexXmlHandler.CynevexXmlHandler_TagNotFound_Exception>(() => reloaded.GetSettingsData("NoSuchKey"));
            }
            finally
            {
                System.Globalization.CultureInfo.CurrentCulture = culture;
                File.Delete(file);
            }
        }

        /// <summary>
        /// Makes no assertions: the test passes only if every listed key exists and the double keys
        /// parse.
        /// </summary>
        [Fact]
        public void Settings_KeysTheCodeReadsWithoutFallbackAreShipped()
        {
            // Read outside any try: the report-folder browse (Preferences, tester), the views, the
            // tester's data and the statuses' read rates.
            SettingsHandler settings = new SettingsHandler(DataFile("Settings.xml"));
            // The keys must match the file character for character, so they are written exactly as
            // the reading code spells them.
            foreach (string key in new[] { "BROWSE_ReportFileDerectory", "ApplicationData_Path", "Statuses", "Terminal", "SparkOperation",
                                           "TestData_BurnFilePackage", "TestData_DriverBurnInTime", "TestData_ReportFilesDirectory", "TestData_SerialNumber" })
                settings.GetSettingsData(key);
            foreach (string key in new[] { "StatusesCollectPeriodSec", "StatusesEmbeddedInTools", "Tune_Commutation_StatusItemsUpdate", "WaitTimeBetweenAutoRecordings" })
                settings.GetDoubleSettingsData(key);
        }

        [Fact]
        public void MessageBoxTexts_ByCode_UnknownCodeThrows()
        {
            MessBoxShowData texts = MessBoxShowData.Instance;
            // The enum value is cast to the int code that the lookup takes.
            Assert.Equal("Error", texts.GetHeaderDescriptionByCode((int)MessBoxShowData.HeaderEnumCodes.ERROR));
            Assert.Equal("Some changes were not saved. Leave without saving?",
                         texts.GetDataDescriptionByCode((int)MessBoxShowData.DataEnumCodes.DoYouAcceptToLosData));
            // A code with no entry in the text file throws
            // MessBoxShowData_NoMessageDataFound_Exception.
            Assert.Throws<MessBoxShowData_NoMessageDataFound_Exception>(() => texts.GetHeaderDescriptionByCode(126));
            Assert.Throws<MessBoxShowData_NoMessageDataFound_Exception>(() => texts.GetDataDescriptionByCode(210));
        }

        [Fact]
        public void MessageBoxTexts_DownloadTexts_AreDataAndLeaveTheHeaders()
        {
            MessBoxShowData texts = MessBoxShowData.Instance;
            // The download texts are looked up as data descriptions through
            // SelneNia.EModalWinodwCodes.
            Assert.Equal("The file was not found.", texts.GetDataDescriptionByCode(SelneNia.EModalWinodwCodes.MSG_FileNotFound_DataDescriptionCode));
            Assert.Equal("The file was sent.", texts.GetDataDescriptionByCode(SelneNia.EModalWinodwCodes.MSG_EndOfSendingFile_DataDescriptionCode));
            // The header with this code still has its own text, so the download texts did not take
            // the header codes.
            Assert.Equal("Error Mapping Table", texts.GetHeaderDescriptionByCode(37));
        }

        [Fact]
        public void MessageBoxTexts_CodeNotANumber_Throws()
        {
            string file = Path.Combine(Path.GetTempPath(), "GeneralServicesTests_Texts.xml");
            // The Code attribute is "x", which cannot be parsed as a number.
            File.WriteAllText(file, "<MessBoxShowData><Headers><Text Code=\"x\">Error</Text></Headers></MessBoxShowData>");
            try
            {
                // The constructor that takes a path reads the file at once, so the bad code throws
                // during construction.
                Assert.Throws<MessBoxShowData_InvalidDataInFile_Exception>(() => new MessBoxShowData(file));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void ControllerError_CodeAndReplyToDescription()
        {
            ControllerErrorInterpreter errors = ControllerErrorInterpreter.Instance;
            // The number after "ERR" is taken whether a ">" follows it or some text comes before
            // it.
            Assert.Equal(13, errors.GetErrorCodeFromErrorString("ERR 13>"));
            Assert.Equal(6, errors.GetErrorCodeFromErrorString("PC Suite: ERR 6"));
            // A reply without "ERR" gives -1.
            Assert.Equal(-1, errors.GetErrorCodeFromErrorString("OK>"));
            Assert.Equal("Unknown command", errors.GetErrorDescriptionByCode(errors.GetErrorCodeFromErrorString("ERR 13>")));
            Assert.Equal(8, errors.GetErrorCodeByName("ASSIGNED_VALUE_INVALID"));
            // A code with no description throws FormatException.
            Assert.Throws<FormatException>(() => errors.GetErrorDescriptionByCode(999));
        }

        [Fact]
        public void CommandTable_HoldsEveryMnemonicTheCodeRegisters_SpelledAsTheCodeSpellsIt()
        {
            ControllerMessagesDataContainer container = new ControllerMessagesDataContainer();
            new ControllerMessagesDataHandler().InitCommandsList(DataFile("ControllerMessagesList.xml"), container);
            // The pages' AddToMessagesList, the status items' AddItem and the vector the vibration tools record.
            List<string> names = new List<string> { VibrationLib.ObtainingDataForFFT.PARAMETER_FRO_RECORDING.Split('[')[0] };
            // Four levels up from the base directory is taken as the source root, and all
            // subfolders are searched.
            string root = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..");
            foreach (string file in Directory.GetFiles(root, "*.cs", SearchOption.AllDirectories))
            {
                // Group 1 is the first quoted word after AddToMessagesList( or AddItem(. For
                // AddItem, an optional identifier, comma, quoted label and comma may come first,
                // so AddItem(x, "Label", "Vel" captures Vel.
                foreach (Match match in Regex.Matches(File.ReadAllText(file), "(?:AddToMessagesList\\(|AddItem\\((?:\\w+, \"[^\"]*\", )?)\"(\\w+)"))
                {
                    names.Add(match.Groups[1].Value);
                }
            }

            // Proves the scan found source files. Otherwise an empty list would let Assert.All
            // pass with nothing checked.
            Assert.Contains("ReturnCount", names);
            // An unknown mnemonic gives null, which is replaced by a new ControllerMessagesData so
            // the assertion compares its Mnemonic without dereferencing null. String equality is
            // case-sensitive, so the spelling must match exactly.
            Assert.All(names, name => Assert.Equal(name, (container.GetDataFromMnemonic(name) ?? new ControllerMessagesData()).Mnemonic));
        }

        [Fact]
        public void CommandTable_LoadFromDataFile_LookUpMnemonic()
        {
            ControllerMessagesDataContainer container = new ControllerMessagesDataContainer();
            new ControllerMessagesDataHandler().InitCommandsList(DataFile("ControllerMessagesList.xml"), container);

            ControllerMessagesData vel = container.GetDataFromMnemonic("Vel");
            Assert.NotNull(vel);
            Assert.Equal(ControllerMessagesData.BoolData.True, vel.IsArray);
            Assert.Equal(ControllerMessagesData.BoolData.True, vel.ReadOnly);
            // CanCodeToData maps the CAN code to the same object that the mnemonic lookup returns.
            Assert.Same(vel, container.CanCodeToData[vel.CANCode]);
            Assert.Contains("IDENTITY", container.AllMessagesMnemonic);
            Assert.Equal(ControllerMessagesData.BoolData.True, container.GetDataFromMnemonic("Begin").IsCommand);
            // Unlike the text and error lookups, an unknown mnemonic here gives null instead of
            // throwing.
            Assert.Null(container.GetDataFromMnemonic("NoSuchCommand"));
            Assert.Contains(container.CategoriesList, c => c.CategoryName == "Recording" && c.MessagesList.Contains("RecStart"));
        }

        [Fact]
        public void CommandTable_MissingFile_Throws()
        {
            // The missing file surfaces as FileNotFoundException from InitCommandsList.
            Assert.Throws<FileNotFoundException>(() =>
                new ControllerMessagesDataHandler().InitCommandsList(DataFile("NoSuchFile.xml"), new ControllerMessagesDataContainer()));
        }

        [Fact]
        public void Temperature_DegreesToSamplesAndBack_GivesTheSameDegrees()
        {
            double samples = TemperatureValuesConverter.DegreesToControllerSamples(25.0);
            // The final argument compares the round trip to six decimal places.
            Assert.Equal(25.0, TemperatureValuesConverter.ControllerSamplesToDegrees(samples), 6);
        }

        [Fact]
        public void Excel_CsvToXls_WritesTheCells()
        {
            string csv = Path.Combine(Path.GetTempPath(), "GeneralServicesTests_Graph.csv");
            string xls = Path.ChangeExtension(csv, ".xls");
            // The file uses LF line endings and has a header row and one data row.
            File.WriteAllText(csv, "Time,Vel\n1,2.5\n");
            try
            {
                // The .xls is written beside the CSV, under the same name with its extension
                // changed.
                new CynevexExcelHandler().ConvertCsvToXls(csv);
                // Commas become tabs. Carriage returns are removed, so the writer's line endings
                // do not affect the comparison.
                Assert.Equal("Time\tVel\n1\t2.5\n", File.ReadAllText(xls).Replace("\r", ""));
            }
            finally
            {
                File.Delete(csv);
                File.Delete(xls);
            }
        }
    }
}
