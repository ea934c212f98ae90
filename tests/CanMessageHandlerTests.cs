/*
 * Checks the conversion of command text to CAN frame bytes (FromStringToByte) and of reply frames
 * back to controller text (FromBytesToString). The static constructor loads the controller command
 * list once, before any test runs. Both the converters and the Code helper look up CAN codes in
 * that list.
 */
using System;
using System.IO;
using CanMessageHandler;
using GeneralServicesForTools;
using Xunit;

public class CanMessageHandlerTests
{
    static CanMessageHandlerTests()
    {
        new ControllerMessagesDataHandler().InitCommandsList(
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PcSuiteData", "ControllerMessagesList.xml"),
            ControllerMessagesDataContainer.Instance);
    }

    /// <summary>
    /// ConvertString fills the buffer and length through ref. Only the first length bytes are
    /// formatted as dash-separated hex pairs.
    /// </summary>
    static string ToCan(int axes, string command)
    {
        byte[] bytes = null;
        int length = 0;
        new FromStringToByte().ConvertString(axes, command, ref bytes, ref length);
        return BitConverter.ToString(bytes, 0, length);
    }

    static string Code(string mnemonic)
    {
        return ControllerMessagesDataContainer.Instance.GetDataFromMnemonic(mnemonic).CANCode.ToString("X2");
    }

    [Fact]
    public void FromStringToByte_AxisIndexAndValue_AreLaidOutBigEndian()
    {
        // The value goes out big-endian over four bytes: 500 = 0x000001F4 gives 00-00-01-F4, and
        // -2 gives FF-FF-FF-FE. The index 300 gives 01-2C. In these cases the first byte is 00 for
        // axis A and 04 for axis B.
        Assert.Equal("00-" + Code("SP") + "-00-00-01-F4", ToCan(1, "ASP=500\r"));
        Assert.Equal("04-" + Code("VEL") + "-00-03", ToCan(2, "BVEL[3]\r"));
        Assert.Equal("00-" + Code("GenData") + "-01-2C-FF-FF-FF-FE", ToCan(1, "A GenData[300],-2\r"));
    }

    [Theory]
    [InlineData("AXYZ\r", "PC Suite: ERR 13")]   // unknown mnemonic
    [InlineData("CMO=1\r", "PC Suite: ERR 2")]   // axis C with two axes
    [InlineData("AMO=x\r", "PC Suite: ERR 8")]   // value not a number
    [InlineData("AVEL[2\r", "PC Suite: ERR 5")]  // closing bracket missing
    public void FromStringToByte_BadCommand_ThrowsWithControllerErrorCode(string command, string error)
    {
        var e = Assert.ThrowsAny<CanMessageHandler_Exception>(() => ToCan(2, command));
        Assert.Equal(error, e.Message);
    }

    [Theory]
    [InlineData("62,1", "OK>\r")]
    [InlineData("0-0-1-244-62,5", "500>\r")]
    [InlineData("255-255-255-254-62,5", "-2>\r")]
    [InlineData("0-13-0,3", "ERR 13>\r")]
    [InlineData("63,1", "PASSWORD:>\r")]
    [InlineData("65-98-111-117-116-62-0-0,8", "About>\r")]
    public void FromBytesToString_ReplyFrames_GiveControllerText(string frame, string text)
    {
        // In each frame, the number after the comma equals the count of bytes listed before it.
        Assert.Equal(text, new FromBytesToString().ConvertString(frame));
    }

    [Fact]
    public void FromBytesToString_ContinuousReplyOverTwoCalls_IsJoined()
    {
        var converter = new FromBytesToString();
        // The first frame gives no text yet. Its part is held in this converter instance and
        // joined with the next frame's part, so both calls must use the same instance.
        Assert.Equal("", converter.ConvertString("0-0-0-1-44,5"));
        Assert.Equal("1,2>\r", converter.ConvertString("0-0-0-2-62,5"));
    }
}
