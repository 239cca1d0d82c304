/*
 * Checks that the IO class maps a port string to one bit of a digital card, and that an On or Off
 * changes only that bit. The stub card classes keep static tables that the tests fill and read
 * directly.
 */
using Automation.BDaq;
using CALLERIA;
using Xunit;

public class IOTests
{
    public IOTests()
    {
        // xUnit builds a new instance per test, so every test reloads the shared alarm table
        // before it runs.
        SDKPara.Arm.Initial("AlarmTable.xml");
    }

    private static IO Open(IO.IOCardType type, string port)
    {
        IO io = new IO { CardType = type, Port = port };
        io.Initial();
        return io;
    }

    [Fact]
    public void Pci1750InputReadsItsBit()
    {
        // Only the 0x20 bit of the second byte is set. The assertions require port 00113 to read
        // it, while 00112 and 00105 miss it.
        InstantDiCtrl.Inputs["PCI-1750,BID#1"] = new byte[] { 0x00, 0x20 };
        Assert.True(Open(IO.IOCardType.PCI1750_Input, "00113").GetState());
        Assert.False(Open(IO.IOCardType.PCI1750_Input, "00112").GetState());
        Assert.False(Open(IO.IOCardType.PCI1750_Input, "00105").GetState());
    }

    [Fact]
    public void Pci1758OutputSwitchesOnlyItsBit()
    {
        InstantDoCtrl.Outputs["PCI-1758UDIO,BID#2"] = new byte[16];
        // On and Off must change only the 0x20 bit of byte 1, leaving the 0x81 bits as they were.
        InstantDoCtrl.Outputs["PCI-1758UDIO,BID#2"][1] = 0x81;
        IO output = Open(IO.IOCardType.PCI1758_Output, "00213");
        Assert.True(output.On());
        Assert.Equal(0xA1, InstantDoCtrl.Outputs["PCI-1758UDIO,BID#2"][1]);
        Assert.True(output.GetState());
        Assert.True(output.Off());
        Assert.Equal(0x81, InstantDoCtrl.Outputs["PCI-1758UDIO,BID#2"][1]);
        Assert.False(output.GetState());
    }

    [Fact]
    public void ContecInputReadsItsBit()
    {
        Cdio.Inputs["DIO001"] = 1 << 3;
        IO input = Open(IO.IOCardType.ContecInput, "00103");
        Assert.True(input.GetState());
        Assert.False(Open(IO.IOCardType.ContecInput, "00104").GetState());
        input.DisposeObj();
    }

    [Fact]
    public void BadPortIsNotUsableAndRaisesAlarm1002()
    {
        // A four-character port is rejected: On returns false and the next Refresh raises alarm
        // 1002.
        IO io = Open(IO.IOCardType.PCI1750_Output, "0011");
        Assert.False(io.On());
        io.Refresh();
        Assert.Equal("1002", SDKPara.Arm.ArmUIList[0].Code);
    }
}
