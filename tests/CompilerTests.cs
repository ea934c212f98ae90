using System;
using System.Collections.Generic;
using System.IO;
using Compiler;
using GeneralServicesForTools;
using Xunit;

public class CompilerTests
{
    static readonly string DataDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CompilerData");

    /// <summary>
    /// Builds a fresh message table from PcSuiteData/ControllerMessagesList.xml on every call, so
    /// no test depends on a table loaded by another.
    /// </summary>
    static ControllerMessagesDataContainer LoadTable()
    {
        var container = new ControllerMessagesDataContainer();
        new ControllerMessagesDataHandler().InitCommandsList(
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PcSuiteData", "ControllerMessagesList.xml"), container);
        return container;
    }

    static List<string> ProjectFiles(params string[] names)
    {
        // Names resolve inside DataDir and keep the order given, which is the order the compiler
        // receives them in.
        return new List<string>(Array.ConvertAll(names, n => Path.Combine(DataDir, n)));
    }

    static int CanDescription(ControllerMessagesDataContainer table, string mnemonic, int index)
    {
        // A negative index marks the parameter as not an array, but the index is still passed on
        // unchanged (-1 in the callers); the axis is always "A".
        var isArray = index < 0 ? ControllerMessagesData.BoolData.False : ControllerMessagesData.BoolData.True;
        return CanDescriptionBuilder.GetCanDescription("A", table.GetDataFromMnemonic(mnemonic).CANCode, isArray, index);
    }

    [Fact]
    public void ProjectCompile_IncludeDefinesLoopsAndFunction_GivesHeaderAndCode()
    {
        var table = LoadTable();
        var map = new Dictionary<int, LocationInHighCode>();
        // The map comes back by ref with high-code locations; these tests do not inspect it.
        string cup = new ProjectCompiler().Compile("Demo", DataDir, ProjectFiles("Demo.pup", "Lib.puh"), table, ref map);

        string counter = CanDescription(table, "GenData", 5).ToString();
        // Jump offsets count characters from the start of the code section: 000029 is 8 for
        // "ASP=100\r" plus 7 for "return\r" plus 14 for "AGenData[5]=0\r", so the back jump lands
        // on the loop's first APushParam line. The 000175 and 000322 values shift with the digit
        // count of the counter description.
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

        // Splitting on '\r' makes each header entry a separate line, indexed below.
        string[] header = cup.Split('\r');
        Assert.Equal("% 000000", header[0]);
        Assert.Equal("% Demo", header[2]);
        Assert.Equal("Demo library v1", header[8]);
        Assert.Equal("OnStart Start", header[9]);
        Assert.Equal("% " + cup.Length.ToString("000000"), header[7]);
        int codeStart = int.Parse(header[6].Substring(2));
        Assert.Equal(expectedCode, cup.Substring(codeStart));
    }

    // Each jump as "line>target line" (0-based lines of the code).
    static string Jumps(string code)
    {
        string[] lines = code.Split('\r');
        string jumps = "";
        for (int i = 0; i < lines.Length; i++)
            if (lines[i].StartsWith("AJump["))
                jumps += " " + i + ">" + (code.Substring(0, int.Parse(lines[i].Substring(10))).Split('\r').Length - 1);
        return jumps.Trim();
    }

    [Fact]
    public void ProjectCompile_NestedBlocks_JumpsLandAtOwnEndAndOffsetsAtSections()
    {
        var map = new Dictionary<int, LocationInHighCode>();
        string cup = new ProjectCompiler().Compile("Cutter", DataDir, ProjectFiles("Cutter.pup", "Motion.puh"), LoadTable(), ref map);

        string[] header = cup.Split('\r');
        Assert.Equal(cup.IndexOf("Cutter v2 by test bench"), int.Parse(header[3].Substring(2)));
        Assert.Equal(cup.IndexOf("OnInput1 Retract"), int.Parse(header[4].Substring(2)));  // no labels: labels start where events start
        Assert.Equal(cup.IndexOf("OnInput1 Retract"), int.Parse(header[5].Substring(2)));
        // while exit (11) past the loop's back jump (31) to 32; if (19) to the elseif test 22, elseif (25) to else 28,
        // both branch ends (21, 27) to the if's end 29; for: 33 to its test 38, exit 41 past its back jump 48; Retract() 49.
        Assert.Equal("11>32 19>22 21>29 25>28 27>29 31>8 33>38 41>49 48>34 49>0", Jumps(cup.Substring(int.Parse(header[6].Substring(2)))));
    }

    static string CompileText(string source)
    {
        // The GUID keeps runs from sharing a file. The finally deletes the file even when
        // compiling throws, which the error tests rely on.
        string path = Path.Combine(Path.GetTempPath(), "CompilerTests_" + Guid.NewGuid().ToString("N") + ".pup");
        File.WriteAllText(path, source);
        try
        {
            var map = new Dictionary<int, LocationInHighCode>();
            return new FileCompiler().Compile(LoadTable(), path, ref map);
        }
        finally
        {
            File.Delete(path);
        }
    }

    // Compiles the source after code already in the output, as files are chained.
    static string CompileAfter(string output, string source)
    {
        // The file record only names the file; PreProcess fills it in by ref before
        // CompileToLowLevel reads it.
        var file = new FileDependencyData() { FilePath = "Chained.pup" };
        var names = new Dictionary<string, int>();
        var map = new Dictionary<int, LocationInHighCode>();
        int line = 0;
        // PreProcess receives a fresh, all-false 1001-entry array by ref.
        var occupied = new bool[1001];
        var compiler = new FileCompiler();
        compiler.PreProcess(source, new FilePreProcessor(), ref file, ref occupied);
        // output already holds the earlier code and is appended to by ref, so jump offsets must
        // count its characters; the line counter starts at 0.
        compiler.CompileToLowLevel(source, file, LoadTable(), ref output, ref names, ref map, ref line);
        return output;
    }

    [Theory]
    // exit (5) past the back jump to 11; back jump (10) to the test at 2
    [InlineData("for (i=0;i<4;)\r\ni=i+1\r\nend\r\n", "5>11 10>2")]
    // jump (2) over the increment to the test at 7; continue (15) and back jump (18) to the increment at 3
    [InlineData("for (i=0;i<4;i=i+1)\r\nif (i==2)\r\ncontinue\r\nend\r\nASP=i\r\nend\r\n", "2>7 10>19 14>16 15>3 18>3")]
    public void FileCompile_ForLoopAfterEarlierCode_JumpsLandInItsOwnLines(string loop, string jumps)
    {
        Assert.Equal(jumps, Jumps(CompileAfter("AMO=1\r", "#definevar i AGenData[3]\r\n" + loop)));
    }

    [Fact]
    public void FileCompile_IfClosedInsideOuterElse_LeavesOuterThenJumpToOuterEnd()
    {
        // then-branch end (5) to the outer end 12, not to the inner end 11
        Assert.Equal("3>6 5>12 9>11", Jumps(CompileText("if (AMO==1)\r\nASP=1\r\nelse\r\nif (ASP==1)\r\nASP=2\r\nend\r\nASP=3\r\nend\r\n")));
    }

    [Fact]
    public void FileCompile_OneDigitDefineAndUnaryMinus_Compile()
    {
        var table = LoadTable();
        // The -1 indexes make PX and RelTrgt non-array descriptions; the one-digit define TURNS is
        // substituted as the constant 3.
        Assert.Equal("ASP=3\rAPushParam, " + CanDescription(table, "PX", -1) + "\rAMath[30]\rAPopParam, " + CanDescription(table, "RelTrgt", -1) + "\r",
                     CompileText("#define TURNS 3\r\nASP=TURNS\r\nARelTrgt=-APX\r\n"));
    }

    [Fact]
    public void ProjectCompile_UnaryMinusOnDefineAndUnknownName_NegatesValueAndReportsOwnLine()
    {
        var map = new Dictionary<int, LocationInHighCode>();
        string cup = new ProjectCompiler().Compile("MinusDef", DataDir, ProjectFiles("MinusDef.pup"), LoadTable(), ref map);
        // In MinusDef.pup the negated define folds into the constant -2500 rather than becoming an
        // AMath step.
        Assert.Equal("AMO=1\rARelTrgt=-2500\r", cup.Substring(int.Parse(cup.Split('\r')[6].Substring(2))));

        map = new Dictionary<int, LocationInHighCode>();
        var e = Assert.ThrowsAny<ProjectCompiler_Exception>(() =>
            new ProjectCompiler().Compile("BadMinus", DataDir, ProjectFiles("BadMinus.pup"), LoadTable(), ref map));
        Assert.StartsWith("@CompilerError: No data found for the messages \"APY\"", e.ErrorDescription);
        // FileLine is the source line of the unknown name.
        Assert.Equal(3, e.FileLine);
    }

    [Fact]
    public void ProjectCompile_IncludeNotInProject_ReportsFileAndLine()
    {
        var map = new Dictionary<int, LocationInHighCode>();
        var e = Assert.ThrowsAny<ProjectCompiler_Exception>(() =>
            new ProjectCompiler().Compile("Broken", DataDir, ProjectFiles("Broken.pup"), LoadTable(), ref map));
        // The description starts with the missing include's name followed by CRLF, while FilePath
        // names the file that includes it.
        Assert.StartsWith("@CompilerError: Missing.puh\r\n", e.ErrorDescription);
        Assert.Equal(1, e.FileLine);
        Assert.EndsWith("Broken.pup", e.FilePath);
    }

    [Fact]
    public void DependencyOrgenize_CommentedInclude_IsNoDependency()
    {
        // Lib.puh must come first and be the only dependency of Commented.pup, so the commented
        // include adds nothing.
        var files = new DependencyOrgenizer().Orgenize(DataDir, ProjectFiles("Commented.pup", "Lib.puh"));
        Assert.EndsWith("Lib.puh", files[0].FilePath);
        Assert.Same(files[0], Assert.Single(files[1].FilesThisFileDependsOn));
    }

    [Fact]
    public void FileCompile_DefinesAndNotEquals_GivesCodeWithoutHeader()
    {
        var table = LoadTable();
        var map = new Dictionary<int, LocationInHighCode>();
        string code = new FileCompiler().Compile(table, Path.Combine(DataDir, "Single.pup"), ref map);

        string x = CanDescription(table, "GenData", 7).ToString();
        // x is both the pop target and the compared parameter; the offset 000134 depends on the
        // digit count of x.
        Assert.Equal("APushConstant, 10\rAPushConstant, 2\rAMath[3]\rAPopParam, " + x + "\r" +
                     "APushParam, " + x + "\rAPushConstant, 10\rACompare[7]\rAJump[8], 000134\rAMO=1\r", code);
    }

    [Theory]
    [InlineData("AXYZ=1\r\n", "@CompilerError: No data found for the messages \"AXYZ\"", 1)]
    [InlineData("#definevar a AGenData[3]\r\n#definevar b AGenData[3]\r\nAMO=1\r\n", "@CompilerError: Invalid definevar expression. The GenData array index is already in use", 2)]
    [InlineData("while (AMO==1)\r\nASP=1\r\n", "@CompilerError: While end not found", 1)]
    [InlineData("ASP=1\r\nAXYZ=1", "@CompilerError: No data found for the messages \"AXYZ\"", 2)]
    public void FileCompile_BadSource_ThrowsCompilerError(string source, string description, int line)
    {
        var e = Assert.ThrowsAny<ProjectCompiler_Exception>(() => CompileText(source));
        Assert.StartsWith(description, e.ErrorDescription);
        Assert.Equal(line, e.FileLine);
    }
}
