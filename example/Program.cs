using System;
using System.Globalization;
using CALLERIA;

/// <summary>
/// A machine program in short: load the alarm table, create the controls, Initial once, Refresh
/// on the scan, DisposeObj at the end. Arguments: the motion card type (default AMP204C) and the
/// position to go to in mm (default 10).
/// </summary>
static class Program
{
    static void Main(string[] args)
    {
        SDKPara.Arm.Initial(AppDomain.CurrentDomain.BaseDirectory + "AlarmTable.xml");
        Motor motor = new Motor { Name = "AxisX", Port = "000", GearRatio = 1000, EncGearRatio = 1000, HomeDelay = 50 };
        motor.CardType = args.Length > 0 ? (MotionCardType)Enum.Parse(typeof(MotionCardType), args[0]) : MotionCardType.AMP204C;
        double target = args.Length > 1 ? double.Parse(args[1], CultureInfo.InvariantCulture) : 10.0;
        IO lamp = new IO { Name = "Lamp", CardType = IO.IOCardType.PCI1750_Output, Port = "00100" };
        IO door = new IO { Name = "Door", CardType = IO.IOCardType.PCI1750_Input, Port = "00100" };
        motor.Initial();
        lamp.Initial();
        door.Initial();

        motor.ServoOn();
        motor.Home();
        do
        {
            motor.Refresh();
            lamp.Refresh();
            door.Refresh();
        } while (motor.GetHomeing());
        motor.Goto(target);
        AxisIOState io = motor.GetAxisIOState();
        Console.WriteLine("GetPos={0} GetEncPos={1} ALM={2} PEL={3} MEL={4} ORG={5} SVON={6}",
            motor.GetPos().ToString(CultureInfo.InvariantCulture), motor.GetEncPos().ToString(CultureInfo.InvariantCulture),
            io.ALM, io.PEL, io.MEL, io.ORG, io.SVON);
        lamp.On();
        Console.WriteLine("Lamp={0} Door={1}", lamp.GetState(), door.GetState());
        foreach (Alarm.AlarmTableType alarm in SDKPara.Arm.ArmUIList)
        {
            Console.WriteLine("Alarm {0} {1}: {2}", alarm.Code, alarm.Type, alarm.Content);
        }

        motor.DisposeObj();
        lamp.DisposeObj();
        door.DisposeObj();
    }
}
