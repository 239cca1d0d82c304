/*
 * Drives the Motor class against simulated axes for each of the four motion card types. It checks
 * homing, moves, encoder scaling, linear interpolation, jog, soft limits, alarms, servo state,
 * position triggers and port validation. Ready sets the gear ratios and homes a motor by calling
 * Refresh until homing ends. Axis finds the simulated axis behind a card type and port, so tests
 * can read commands and trigger counts or inject an alarm.
 */
using System.Diagnostics;
using System.Threading;
using CALLERIA;
using Stubs;
using Xunit;

public class MotorTests
{
    public MotorTests()
    {
        SDKPara.Arm.Initial("AlarmTable.xml");
    }

    /// <summary>The simulated axis behind a card type and port.</summary>
    private static SimAxis Axis(MotionCardType type, string port)
    {
        // Indexed by the enum value, so the names follow the order of MotionCardType. The first
        // two port characters give the card number and the third gives the axis, so "013" is card
        // 1, axis 3.
        string[] cards = { "MNET", "ECAT", "DMC", "AMP-204C" };
        return SimAxis.Get(cards[(int)type], int.Parse(port.Substring(0, 2)), port[2] - '0');
    }

    private static Motor Ready(MotionCardType type, string port)
    {
        // GearRatio 100 and an encoder at 0.5 of the command mean Goto(25) commands 2500 and the
        // encoder reads 1250. EncGearRatio 50 turns that back into 25.
        Motor motor = new Motor { CardType = type, Port = port, GearRatio = 100, EncGearRatio = 50, HomeDelay = 20, HomePos = 2 };
        Axis(type, port).EncoderRatio = 0.5;
        motor.Initial();
        motor.ServoOn();
        Assert.True(motor.Home());
        Stopwatch time = Stopwatch.StartNew();
        // Homing only advances through Refresh. The loop gives up after five seconds, and the 15
        // ms floor checks that the 20 ms HomeDelay was waited out.
        while (motor.GetHomeing() && time.ElapsedMilliseconds < 5000)
            motor.Refresh();
        Assert.False(motor.GetHomeing());
        Assert.True(time.ElapsedMilliseconds >= 15);
        return motor;
    }

    [Theory]
    [InlineData(MotionCardType.PCI7856)]
    [InlineData(MotionCardType.DELTA_EcNaviMotor)]
    [InlineData(MotionCardType.DELTA_DMCMotor)]
    [InlineData(MotionCardType.AMP204C)]
    public void EachCardHomesAndMoves(MotionCardType type)
    {
        Motor motor = Ready(type, "012");
        Assert.Equal(0, motor.GetPos());
        Assert.Equal(0, motor.GetEncPos());
        Assert.True(motor.GetAxisIOState().SVON);
        Assert.True(motor.Goto(25));
        Assert.Equal(25, motor.GetPos(), 6);
        Assert.Equal(25, motor.GetEncPos(), 6);
        Assert.Equal(2500, Axis(type, "012").Command);
        Assert.Equal(MotionState.Stop, motor.GetMotionState());
        motor.DisposeObj();
    }

    [Fact]
    public void LinearMoveTakesBothAxesOfOneCard()
    {
        // Master and slave are axes 0 and 1 of DMC card 0. The AMP-204C axis is on another card,
        // so a linear move with it is refused.
        Motor master = Ready(MotionCardType.DELTA_DMCMotor, "000");
        Motor slave = Ready(MotionCardType.DELTA_DMCMotor, "001");
        Motor other = Ready(MotionCardType.AMP204C, "001");
        Assert.True(master.LinearMove(slave, 10, -20));
        Assert.Equal(10, master.GetPos(), 6);
        Assert.Equal(-20, slave.GetPos(), 6);
        Assert.False(master.LinearMove(other, 0, 0));
    }

    [Fact]
    public void JogRunsUntilStopped()
    {
        Motor motor = Ready(MotionCardType.DELTA_EcNaviMotor, "010");
        motor.JogP();
        Thread.Sleep(50);
        Assert.Equal(MotionState.Jog, motor.GetMotionState());
        Assert.True(motor.GetBusy());
        motor.Stop();
        // Stop must halt at once: the position taken right after Stop is still the same 20 ms
        // later.
        double stopped = motor.GetPos();
        Assert.True(stopped > 0);
        Thread.Sleep(20);
        Assert.Equal(stopped, motor.GetPos());
        Assert.False(motor.GetBusy());
    }

    [Fact]
    public void SetPosServoOffSoftLimitsAndAlarm()
    {
        Motor motor = Ready(MotionCardType.PCI7856, "000");
        motor.SetPos(5);
        Assert.Equal(5, motor.GetPos(), 6);
        // Goto(1000) already fails here. The soft limits then allow -10 to 50, so 60 is refused
        // and 40 accepted.
        Assert.False(motor.Goto(1000));
        motor.SoftLimitN = -10;
        motor.SoftLimitP = 50;
        Assert.False(motor.Goto(60));
        Assert.True(motor.Goto(40));
        // An alarm set on the simulated axis blocks moves until AlarmReset. After ServoOff a move
        // is refused and the position stays at 30.
        Axis(MotionCardType.PCI7856, "000").ALM = true;
        Assert.True(motor.GetAxisIOState().ALM);
        Assert.False(motor.Goto(30));
        motor.AlarmReset();
        Assert.True(motor.Goto(30));
        motor.ServoOff();
        Assert.False(motor.Goto(10));
        Assert.Equal(30, motor.GetPos(), 6);
    }

    [Fact]
    public void TriggerAutoPulsesAtEachPointPassed()
    {
        Motor motor = Ready(MotionCardType.AMP204C, "013");
        SimAxis axis = Axis(MotionCardType.AMP204C, "013");
        // Points run from 10 to 30 every 5: 10, 15, 20, 25 and 30. The move from 0 to 40 passes
        // all five, and 40 to 22 passes 30 and 25. With auto off only the manual pulse counts,
        // giving 8 in all.
        motor.TriggerStartPos = 10;
        motor.TriggerDis = 5;
        motor.TriggerEndPos = 30;
        int before = axis.TriggerCount;
        motor.TriggerAuto(true);
        Assert.True(motor.Goto(40));
        Assert.Equal(before + 5, axis.TriggerCount);
        Assert.True(motor.Goto(22));
        Assert.Equal(before + 7, axis.TriggerCount);
        motor.TriggerAuto(false);
        motor.TriggerManual();
        Assert.True(motor.Goto(0));
        Assert.Equal(before + 8, axis.TriggerCount);
    }

    [Fact]
    public void BadPortsRaiseAlarms()
    {
        // Port 070 leaves the motor unusable. Goto fails, and Refresh raises 1002 with the motor's
        // name in its text.
        Motor motor = new Motor { CardType = MotionCardType.DELTA_DMCMotor, Port = "070", Name = "MotorX" };
        motor.Initial();
        Assert.False(motor.Goto(10));
        motor.Refresh();
        Assert.Equal("1002", SDKPara.Arm.ArmUIList[0].Code);
        Assert.Contains("MotorX", SDKPara.Arm.ArmUIList[0].Content);

        // A non-numeric card number raises 1000 during Initial, as the second alarm after 1002.
        new Motor { CardType = MotionCardType.AMP204C, Port = "0A1" }.Initial();
        Assert.Equal("1000", SDKPara.Arm.ArmUIList[1].Code);
    }

    [Fact]
    public void SimulationReportsDoneWithNoCard()
    {
        // With Simulation on, the same port homes and moves without raising any alarm.
        Motor motor = new Motor { CardType = MotionCardType.DELTA_DMCMotor, Port = "070", Simulation = true };
        motor.Initial();
        Assert.True(motor.Home());
        Assert.True(motor.Goto(10));
        motor.Refresh();
        Assert.Empty(SDKPara.Arm.ArmUIList);
    }
}
