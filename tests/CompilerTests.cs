using System;
using System.Collections.Generic;
using System.IO;
using Compiler;
using GeneralServicesForTools;
using Xunit;

public class CompilerTests
{
    static readonly string DataDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CompilerData");

    static ControllerMessagesDataContainer LoadTable()
    {
        var container = new ControllerMessagesDataContainer();
        new ControllerMessagesDataHandler().InitCommandsList(
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PcSuiteData", "ControllerMessagesList.xml"), container);
        return container;
    }

    static List<string> ProjectFiles(params string[] names)
    {
        return new List<string>(Array.ConvertAll(names, n => Path.Combine(DataDir, n)));
    }

    static int CanDescription(ControllerMessagesDataContainer table, string mnemonic, int index)
    {
        var isArray = index < 0 ? ControllerMessagesData.BoolData.False : ControllerMessagesData.BoolData.True;
        return CanDescriptionBuilder.GetCanDescription("A", table.GetDataFromMnemonic(mnemonic).CANCode, isArray, index);
    }

    [Fact]
    public void ProjectCompile_IncludeDefinesLoopsAndFunction_GivesHeaderAndCode()
    {
        var table = LoadTable();
        var map = new Dictionary<int, LocationInHighCode>();
        string cup = new ProjectCompiler().Compile("Demo", DataDir, ProjectFiles("Demo.pup", "Lib.puh"), table, ref map);

        string counter = CanDescription(table, "GenData", 5).ToString();
        string expectedCode =
            "ASP=100\rreturn\r" +                                            // function(Start) at offset 0
            "AGenData[5]=0\r" +                                              // #definevar counter
            "APushParam, " + counter + "\rAPushConstant, 10\rACompare[5]\rAJump[8], 000175\r" +
            "APushParam, " + counter + "\rAPushConstant, 1\rAMath[1]\rAPopParam, " + counter + "\rAJump[1], 000029\r" +
            "APushParam, " + counter + "\rAPushConstant, 1\rACompare[4]\r" +  // counter>=1 && counter<=LIMIT
            "APushParam, " + counter + "\rAPushConstant, 10\rACompare[6]\rAMath[28]\rAJump[8], 000322\r" +
            "AMO=1\rAJump[1], 000328\rAMO=0\r" +
            "APushParam, " + CanDescription(table, "PX", -1) + "\rAPushConstant, 2\rAMath[3]\rAPushConstant, 3\rAMath[1]\r" +
            "APopParam, " + CanDescription(table, "GenData", 21) + "\r" +   // table[2] -> AGenData[21]
            "AJump[1], 000000\r";                                            // Start()

        string[] header = cup.Split('\r');
        Assert.Equal("% 000000", header[0]);
        Assert.Equal("% Demo", header[2]);
        Assert.Equal("Demo library v1", header[8]);
        Assert.Equal("OnStart Start", header[9]);
        Assert.Equal("% " + cup.Length.ToString("000000"), header[7]);
        int codeStart = int.Parse(header[6].Substring(2));
        Assert.Equal(expectedCode, cup.Substring(codeStart));
    }

    [Fact]
    public void ProjectCompile_IncludeNotInProject_ReportsFileAndLine()
    {
        var map = new Dictionary<int, LocationInHighCode>();
        var e = Assert.ThrowsAny<ProjectCompiler_Exception>(() =>
            new ProjectCompiler().Compile("Broken", DataDir, ProjectFiles("Broken.pup"), LoadTable(), ref map));
        Assert.StartsWith("@CompilerError: Missing.puh\r\n", e.ErrorDescription);
        Assert.Equal(1, e.FileLine);
        Assert.EndsWith("Broken.pup", e.FilePath);
    }

    [Fact]
    public void FileCompile_DefinesAndNotEquals_GivesCodeWithoutHeader()
    {
        var table = LoadTable();
        var map = new Dictionary<int, LocationInHighCode>();
        string code = new FileCompiler().Compile(table, Path.Combine(DataDir, "Single.pup"), ref map);

        string x = CanDescription(table, "GenData", 7).ToString();
        Assert.Equal("APushConstant, 10\rAPushConstant, 2\rAMath[3]\rAPopParam, " + x + "\r" +
                     "APushParam, " + x + "\rAPushConstant, 10\rACompare[7]\rAJump[8], 000134\rAMO=1\r", code);
    }

    [Theory]
    [InlineData("AXYZ=1\r\n", "@CompilerError: No data found for the messages \"AXYZ\"", 1)]
    [InlineData("#definevar a AGenData[3]\r\n#definevar b AGenData[3]\r\nAMO=1\r\n", "@CompilerError: Invalid definevar expression. The GenData array index is already in use", 2)]
    [InlineData("while (AMO==1)\r\nASP=1\r\n", "@CompilerError: While end not found", 1)]
    public void FileCompile_BadSource_ThrowsCompilerError(string source, string description, int line)
    {
        string path = Path.Combine(Path.GetTempPath(), "CompilerTests_" + Guid.NewGuid().ToString("N") + ".pup");
        File.WriteAllText(path, source);
        try
        {
            var map = new Dictionary<int, LocationInHighCode>();
            var e = Assert.ThrowsAny<ProjectCompiler_Exception>(() => new FileCompiler().Compile(LoadTable(), path, ref map));
            Assert.StartsWith(description, e.ErrorDescription);
            Assert.Equal(line, e.FileLine);
        }
        finally
        {
            File.Delete(path);
        }
    }
}
