/*
 * Represents one motion axis as a Windows Forms control. Its configuration lives in
 * designer-visible properties, and its calls are forwarded to a card-specific driver object
 * created in Initial. Each property setter stores its value and, once the driver exists, pushes it
 * to the driver straight away; Initial copies every stored value into a new driver and then opens
 * it on Port. The motion and query methods check bInitialSuccess first, so before a successful
 * Initial they do nothing or return zero/default values, while in Simulation mode Home, Goto and
 * LinearMove report success without touching hardware. The expected order is: construct, set
 * properties, Initial, then Refresh and motion calls, and finally DisposeObj.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
namespace CALLERIA
{
	public class Motor : ControlBaseInterface
	{
		/// <summary>
		/// Card-specific driver that receives every forwarded call. It stays null until Initial
		/// runs outside Simulation, and Initial assigns it only when CardType matches one of its
		/// four branches.
		/// </summary>
		private MotorBaseInterface dMotor;

		/// <summary>
		/// Gate for every pass-through method. It is set to true only after the driver's
		/// Initial(Port) returns true and the soft limits have been applied.
		/// </summary>
		private bool bInitialSuccess = false;

		private string mPort;

		private MotionCardType mCardType;

		private Axis mAxisType;

		private bool mIsStepMotor;

		private double mSpeedRatio;

		private double mMaxSpeed;

		private double mWorkSpeed;

		private double mTacc;

		private double mTdec;

		private bool mMoveDir;

		private bool mHomeDir;

		private double mGearRatio;

		private double mEncGearRatio;

		private bool mInvertComPos;

		private bool mInvertEncPos;

		private PulseModeType mPulseMode;

		private double mTriggerStartPos;

		private double mTriggerEndPos;

		private double mTriggerDis;

		private double mSoftLimitP;

		private double mSoftLimitN;

		private bool mUseHomeSensor;

		private double mHomeHighSpd;

		private double mHomeLowSpd;

		private double mHomePos;

		private int mHomeDelay;

		private bool mInvertEL;

		private bool mInvertORG;

		private IContainer components = null;

		[Browsable(true)]
		[Category("#參數設定")]
		[Description("共三碼, 前兩碼站別, 後一碼軸號")]
		public string Port
		{
			get
			{
				return this.mPort;
			}
			set
			{
				// A null value passes this check and is stored. A non-null value that is not
				// exactly three characters shows the message and keeps the previous Port: "12" is
				// rejected, "123" is stored.
				if (value != null && value.Length != 3)
				{
					MessageBox.Show("參數共三碼, 前兩碼站別, 後一碼軸號");
				}
				else
				{
					this.mPort = value;
				}
			}
		}

		[DefaultValue(0)]
		[Category("#參數設定")]
		[Description("使用Motion卡片的類型")]
		[Browsable(true)]
		public MotionCardType CardType
		{
			get
			{
				return this.mCardType;
			}
			set
			{
				this.mCardType = value;
			}
		}

		[Description("馬達軸向")]
		[Category("#參數設定")]
		[Browsable(true)]
		[DefaultValue(0)]
		public Axis AxisType
		{
			get
			{
				return this.mAxisType;
			}
			set
			{
				this.mAxisType = value;
			}
		}

		[Category("#參數設定")]
		[Description("是否為步進馬達")]
		[DefaultValue(false)]
		[Browsable(true)]
		public bool IsStepMotor
		{
			get
			{
				return this.mIsStepMotor;
			}
			set
			{
				this.mIsStepMotor = value;
			}
		}

		[DefaultValue(100)]
		[Browsable(true)]
		[Category("#參數設定")]
		[Description("速度倍率(單位 %)")]
		public double SpeedRatio
		{
			get
			{
				return this.mSpeedRatio;
			}
			set
			{
				this.mSpeedRatio = value;
				// Before Initial the driver is null, so this setter and the ones like it only
				// record the value. Initial later copies the recorded values into the new driver,
				// and changes made after Initial reach the driver at once.
				if (this.dMotor != null)
				{
					this.dMotor.SetSpeedRatio(this.mSpeedRatio);
				}
			}
		}

		[DefaultValue(3000)]
		[Category("#參數設定")]
		[Browsable(true)]
		[Description("最大工作速度(單位 mm/sec)")]
		public double MaxSpeed
		{
			get
			{
				return this.mMaxSpeed;
			}
			set
			{
				this.mMaxSpeed = value;
				if (this.dMotor != null)
				{
					this.dMotor.SetMaxSpeed(this.mMaxSpeed);
				}
			}
		}

		[Description("工作速度(單位 mm/sec)")]
		[DefaultValue(100)]
		[Category("#參數設定")]
		[Browsable(true)]
		public double WorkSpeed
		{
			get
			{
				return this.mWorkSpeed;
			}
			set
			{
				this.mWorkSpeed = value;
				if (this.dMotor != null)
				{
					this.dMotor.SetSpeed(this.mWorkSpeed);
				}
			}
		}

		[DefaultValue(0.2)]
		[Browsable(true)]
		[Category("#參數設定")]
		[Description("工作加速度(單位 sec)")]
		public double Tacc
		{
			get
			{
				return this.mTacc;
			}
			set
			{
				this.mTacc = value;
				if (this.dMotor != null)
				{
					// The value is a time in seconds per the description, but it is passed to
					// SetAcceleration as-is with no conversion here.
					this.dMotor.SetAcceleration(this.mTacc);
				}
			}
		}

		[DefaultValue(0.2)]
		[Category("#參數設定")]
		[Description("工作減速度(單位 sec)")]
		[Browsable(true)]
		public double Tdec
		{
			get
			{
				return this.mTdec;
			}
			set
			{
				this.mTdec = value;
				if (this.dMotor != null)
				{
					this.dMotor.SetDeceleration(this.mTdec);
				}
			}
		}

		[DefaultValue(true)]
		[Category("#參數設定")]
		[Description("移動方向")]
		[Browsable(true)]
		public bool MoveDir
		{
			get
			{
				return this.mMoveDir;
			}
			set
			{
				this.mMoveDir = value;
				if (this.dMotor != null)
				{
					this.dMotor.SetMoveDir(this.mMoveDir);
				}
			}
		}

		[Category("#參數設定")]
		[DefaultValue(true)]
		[Description("復歸方向")]
		[Browsable(true)]
		public bool HomeDir
		{
			get
			{
				return this.mHomeDir;
			}
			set
			{
				this.mHomeDir = value;
				if (this.dMotor != null)
				{
					this.dMotor.SetHomeDir(this.mHomeDir);
				}
			}
		}

		[Browsable(true)]
		[Description("電子齒輪比")]
		[DefaultValue(1)]
		[Category("#參數設定")]
		public double GearRatio
		{
			get
			{
				return this.mGearRatio;
			}
			set
			{
				this.mGearRatio = value;
				if (this.dMotor != null)
				{
					this.dMotor.SetGearRatio(this.mGearRatio);
				}
			}
		}

		[DefaultValue(1)]
		[Browsable(true)]
		[Description("feedback 電子齒輪比")]
		[Category("#參數設定")]
		public double EncGearRatio
		{
			get
			{
				return this.mEncGearRatio;
			}
			set
			{
				this.mEncGearRatio = value;
				if (this.dMotor != null)
				{
					this.dMotor.SetEncoderGearRatio(this.mEncGearRatio);
				}
			}
		}

		[Description("回授反向")]
		[Category("#參數設定")]
		[DefaultValue(false)]
		[Browsable(true)]
		public bool InvertComPos
		{
			get
			{
				return this.mInvertComPos;
			}
			set
			{
				this.mInvertComPos = value;
				if (this.dMotor != null)
				{
					this.dMotor.SetInvertComPos(this.mInvertComPos);
				}
			}
		}

		[Browsable(true)]
		[Category("#參數設定")]
		[DefaultValue(false)]
		[Description("回授反向")]
		public bool InvertEncoder
		{
			get
			{
				return this.mInvertEncPos;
			}
			set
			{
				this.mInvertEncPos = value;
				if (this.dMotor != null)
				{
					this.dMotor.SetInvertEncPos(this.mInvertEncPos);
				}
			}
		}

		[DefaultValue(1)]
		[Category("#參數設定")]
		[Browsable(true)]
		[Description("輸出脈衝類型")]
		public PulseModeType PulseMode
		{
			get
			{
				return this.mPulseMode;
			}
			set
			{
				this.mPulseMode = value;
				if (this.dMotor != null)
				{
					this.dMotor.SetPulseMode(this.mPulseMode);
				}
			}
		}

		[DefaultValue(10)]
		[Description("歸零第一段速度(單位 mm/sec)")]
		[Category("#參數設定")]
		[Browsable(true)]
		public double HomeHighSpd
		{
			get
			{
				return this.mHomeHighSpd;
			}
			set
			{
				this.mHomeHighSpd = value;
				if (this.dMotor != null)
				{
					this.dMotor.SetHomeHighSpd(this.mHomeHighSpd);
				}
			}
		}

		[Category("#參數設定")]
		[Description("歸零第二段速度(單位 mm/sec)")]
		[DefaultValue(1)]
		[Browsable(true)]
		public double HomeLowSpd
		{
			get
			{
				return this.mHomeLowSpd;
			}
			set
			{
				this.mHomeLowSpd = value;
				if (this.dMotor != null)
				{
					this.dMotor.SetHomeLowSpd(this.mHomeLowSpd);
				}
			}
		}

		[DefaultValue(0)]
		[Browsable(true)]
		[Category("#參數設定")]
		[Description("歸零後，再移動多少距離設定為工作原點")]
		public double HomePos
		{
			get
			{
				return this.mHomePos;
			}
			set
			{
				this.mHomePos = value;
				if (this.dMotor != null)
				{
					this.dMotor.SetHomePos(this.mHomePos);
				}
			}
		}

		[Category("#參數設定")]
		[DefaultValue(300)]
		[Browsable(true)]
		[Description("歸零後，整定時間，將此位置設為工作原點")]
		public int HomeDelay
		{
			get
			{
				return this.mHomeDelay;
			}
			set
			{
				this.mHomeDelay = value;
				if (this.dMotor != null)
				{
					this.dMotor.SetHomeDelay(this.mHomeDelay);
				}
			}
		}

		[Category("#參數設定")]
		[Browsable(true)]
		[Description("極限sensor反向")]
		[DefaultValue(false)]
		public bool InvertEL
		{
			get
			{
				return this.mInvertEL;
			}
			set
			{
				this.mInvertEL = value;
				if (this.dMotor != null)
				{
					this.dMotor.SetInvertEL(this.mInvertEL);
				}
			}
		}

		[Browsable(true)]
		[Category("#參數設定")]
		[DefaultValue(false)]
		[Description("ORG sensor反向")]
		public bool InvertORG
		{
			get
			{
				return this.mInvertORG;
			}
			set
			{
				this.mInvertORG = value;
				if (this.dMotor != null)
				{
					this.dMotor.SetInvertORG(this.mInvertORG);
				}
			}
		}

		[DefaultValue(0)]
		[Category("#參數設定")]
		[Description("Trigger起始位置(單位 mm)")]
		[Browsable(true)]
		public double TriggerStartPos
		{
			get
			{
				return this.mTriggerStartPos;
			}
			set
			{
				this.mTriggerStartPos = value;
				if (this.dMotor != null)
				{
					this.dMotor.SetTriggerStartPos(this.mTriggerStartPos);
				}
			}
		}

		[Category("#參數設定")]
		[Description("Trigger相對距離(單位 mm)")]
		[DefaultValue(10)]
		[Browsable(true)]
		public double TriggerDis
		{
			get
			{
				return this.mTriggerDis;
			}
			set
			{
				this.mTriggerDis = value;
				if (this.dMotor != null)
				{
					this.dMotor.SetTriggerDis(this.mTriggerDis);
				}
			}
		}

		[Category("#參數設定")]
		[DefaultValue(10)]
		[Browsable(true)]
		[Description("Trigger總點數")]
		public double TriggerEndPos
		{
			get
			{
				return this.mTriggerEndPos;
			}
			set
			{
				this.mTriggerEndPos = value;
				if (this.dMotor != null)
				{
					this.dMotor.SetTriggerEndPos(this.mTriggerEndPos);
				}
			}
		}

		[DefaultValue(10)]
		[Category("#參數設定")]
		[Description("軟體極限(P)")]
		[Browsable(true)]
		public double SoftLimitP
		{
			get
			{
				return this.mSoftLimitP;
			}
			set
			{
				this.mSoftLimitP = value;
				if (this.dMotor != null)
				{
					// SetSoftLimit takes both limits together, so changing one limit resends the
					// pair with the current value of the other. SoftLimitN's setter does the same.
					this.dMotor.SetSoftLimit(this.mSoftLimitP, this.mSoftLimitN);
				}
			}
		}

		[Browsable(true)]
		[Description("軟體極限(N)")]
		[DefaultValue(10)]
		[Category("#參數設定")]
		public double SoftLimitN
		{
			get
			{
				return this.mSoftLimitN;
			}
			set
			{
				this.mSoftLimitN = value;
				if (this.dMotor != null)
				{
					this.dMotor.SetSoftLimit(this.mSoftLimitP, this.mSoftLimitN);
				}
			}
		}

		[Category("#參數設定")]
		[Browsable(true)]
		[Description("軟體極限(N)")]
		[DefaultValue(10)]
		public bool UseHomeSensor
		{
			get
			{
				return this.mUseHomeSensor;
			}
			set
			{
				this.mUseHomeSensor = value;
				if (this.dMotor != null)
				{
					this.dMotor.SetUseHomeSensor(this.mUseHomeSensor);
				}
			}
		}

		public Motor()
		{
			// Runs first, setting Name and a 159x64 size. The Size assignment at the end of the
			// constructor replaces that size with 180x30.
			this.InitializeComponent();
			// Port goes through its property, so "000" passes the three-character check. All of
			// these setters run while dMotor is null, so they only fill fields.
			this.Port = "000";
			this.CardType = MotionCardType.PCI7856;
			this.AxisType = Axis.AxisX;
			this.IsStepMotor = false;
			this.SpeedRatio = 100.0;
			this.MaxSpeed = 2000.0;
			this.WorkSpeed = 10.0;
			this.Tacc = 0.2;
			this.Tdec = 0.2;
			this.MoveDir = true;
			this.HomeDir = true;
			this.GearRatio = 1.0;
			this.EncGearRatio = 1.0;
			this.InvertEncoder = false;
			this.PulseMode = PulseModeType.CW_CCW;
			// The inversion flags and soft limits are written to their fields directly instead of
			// through properties. The soft limits start at -999 and 999, and Initial sends them
			// with SetSoftLimit only after the port opens.
			this.mInvertComPos = false;
			this.mInvertEncPos = false;
			this.mSoftLimitN = -999.0;
			this.mSoftLimitP = 999.0;
			this.HomeHighSpd = 5.0;
			this.HomeLowSpd = 0.5;
			this.HomePos = 0.1;
			this.HomeDelay = 300;
			this.InvertEL = false;
			this.InvertORG = false;
			this.UseHomeSensor = false;
			// Default look of the control on a form: caption "Motor", centered bold text on a
			// silver background.
			base.Text = "Motor";
			base.TextAlign = ContentAlignment.MiddleCenter;
			base.BackColor = Color.Silver;
			base.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Bold, GraphicsUnit.Point, 0);
			base.Size = new Size(180, 30);
		}

		/// <summary>
		/// Releases the driver at shutdown. The empty catch also absorbs the exception raised when
		/// dMotor is null, as it is in Simulation mode.
		/// </summary>
		public override void DisposeObj()
		{
			try
			{
				this.dMotor.Dispose();
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Builds the driver and opens the axis. In Simulation mode no driver is created and
		/// bInitialSuccess stays false, so only the Simulation checks in Home, Goto and LinearMove
		/// report success.
		/// </summary>
		public override void Initial()
		{
			base.SetToolTip("port:" + this.Port);
			if (!base.Simulation)
			{
				// Maps each of the four card types to its own driver class.
				if (this.CardType == MotionCardType.PCI7856)
				{
					this.dMotor = new _4XMOMotor();
				}
				else if (this.CardType == MotionCardType.DELTA_EcNaviMotor)
				{
					this.dMotor = new EcNaviMotor();
				}
				else if (this.CardType == MotionCardType.DELTA_DMCMotor)
				{
					this.dMotor = new DMCMotor();
				}
				else if (this.CardType == MotionCardType.AMP204C)
				{
					this.dMotor = new _204CMotor();
				}
				// The driver is a new object holding none of the configured settings, so every
				// property is copied before the driver's Initial is called with Port.
				this.dMotor.GearRatio = this.GearRatio;
				this.dMotor.EncGearRatio = this.EncGearRatio;
				this.dMotor.InvertEL = this.InvertEL;
				this.dMotor.InvertORG = this.InvertORG;
				this.dMotor.InvertComPos = this.InvertComPos;
				this.dMotor.InvertEncPos = this.InvertEncoder;
				this.dMotor.IsStepMotor = this.IsStepMotor;
				this.dMotor.Tacc = this.Tacc;
				this.dMotor.Tdec = this.Tdec;
				this.dMotor.WorkSpeed = this.WorkSpeed;
				this.dMotor.HomeDir = this.HomeDir;
				this.dMotor.MoveDir = this.MoveDir;
				this.dMotor.HomeHighSpd = this.HomeHighSpd;
				this.dMotor.HomeLowSpd = this.HomeLowSpd;
				this.dMotor.PulseMode = this.PulseMode;
				this.dMotor.MaxSpeed = this.MaxSpeed;
				this.dMotor.HomePos = this.HomePos;
				this.dMotor.HomeDelay = this.HomeDelay;
				this.dMotor.SpeedRatio = this.SpeedRatio;
				this.dMotor.UseHomeSensor = this.UseHomeSensor;
				try
				{
					// A false return leaves bInitialSuccess false and raises no alarm here;
					// Refresh reports it later as alarm "1002". An exception instead raises alarm
					// "1000" immediately.
					if (this.dMotor.Initial(this.Port))
					{
						this.dMotor.SetSoftLimit(this.SoftLimitP, this.SoftLimitN);
						this.bInitialSuccess = true;
					}
				}
				catch (Exception)
				{
					SDKPara.Arm.ShowAlarm("1000",null);
				}
			}
		}

		/// <summary>
		/// Polling entry point. While the axis is uninitialized and not simulated, every Refresh
		/// call raises alarm "1002" with the control's Name and Port in the message.
		/// </summary>
		public override void Refresh()
		{
			if (this.bInitialSuccess)
			{
				this.dMotor.Refresh();
			}
			else if (!base.Simulation)
			{
				SDKPara.Arm.ShowAlarm("1002", "Motor initialization failed! Name=\"" + base.Name + "\" Port=\"" + this.Port + "\"");
			}
		}

		public bool Home()
		{
			// Simulation short-circuits to true. Otherwise the result is false unless the axis
			// initialized and the driver's Home succeeds.
			return base.Simulation || (this.bInitialSuccess && this.dMotor.Home());
		}

		public void Stop()
		{
			if (this.bInitialSuccess)
			{
				this.dMotor.Stop();
			}
		}

		public void FastStop()
		{
			if (this.bInitialSuccess)
			{
				this.dMotor.FastStop();
			}
		}

		public bool Goto(double Pos)
		{
			return base.Simulation || (this.bInitialSuccess && this.dMotor.Goto(Pos));
		}

		public bool LinearMove(Motor SlaveMotor, double TargetPos, double SlaveTargetPos)
		{
			// Hands the slave's driver to this axis's driver, so the slave must have its own
			// driver from its own Initial. Only this axis's Simulation flag and init state are
			// checked.
			return base.Simulation || (this.bInitialSuccess && this.dMotor.LinearMove(SlaveMotor.dMotor, TargetPos, SlaveTargetPos));
		}

		/// <summary>
		/// Returns 0.0 when uninitialized, which cannot be told apart from a real position of zero.
		/// </summary>
		public double GetPos()
		{
			if (this.bInitialSuccess)
			{
				return this.dMotor.GetPos();
			}
			return 0.0;
		}

		public AxisIOState GetAxisIOState()
		{
			if (this.bInitialSuccess)
			{
				return this.dMotor.GetAxisIOState();
			}
			// Uninitialized axes report the all-default AxisIOState instead of reading the driver.
			return default(AxisIOState);
		}

		public double GetEncPos()
		{
			if (this.bInitialSuccess)
			{
				return this.dMotor.GetEncPos();
			}
			return 0.0;
		}

		public double GetWorkSpeed()
		{
			if (this.bInitialSuccess)
			{
				return this.dMotor.GetWorkSpeed();
			}
			// Unlike the other getters, this falls back to the configured WorkSpeed rather than
			// zero. For example, with WorkSpeed 10 it returns 10 before Initial.
			return this.WorkSpeed;
		}

		public MotionState GetMotionState()
		{
			if (this.bInitialSuccess)
			{
				return this.dMotor.GetMotionState();
			}
			return default(MotionState);
		}

		/// <summary>
		/// Forwards to the driver's HomeReset only after a successful Initial; otherwise the call
		/// does nothing.
		/// </summary>
		public void HomeReset()
		{
			if (this.bInitialSuccess)
			{
				this.dMotor.HomeReset();
			}
		}

		/// <summary>
		/// Overwrites the driver's command position; ignored before a successful Initial.
		/// </summary>
		public void SetPos(double Pos)
		{
			if (this.bInitialSuccess)
			{
				this.dMotor.SetPos(Pos);
			}
		}

		public void ServoOn()
		{
			if (this.bInitialSuccess)
			{
				this.dMotor.ServoOn();
			}
		}

		public void ServoOff()
		{
			if (this.bInitialSuccess)
			{
				this.dMotor.ServoOff();
			}
		}

		public void AlarmReset()
		{
			if (this.bInitialSuccess)
			{
				this.dMotor.AlarmReset();
			}
		}

		/// <summary>
		/// Returns false when uninitialized, so a loop waiting for the axis to stop being busy ends
		/// at once.
		/// </summary>
		public bool GetBusy()
		{
			return this.bInitialSuccess && this.dMotor.GetBusy();
		}

		/// <summary>
		/// Like GetBusy, this reports false while the axis is not initialized.
		/// </summary>
		public bool GetHomeing()
		{
			return this.bInitialSuccess && this.dMotor.GetHomeing();
		}

		public void TriggerManual()
		{
			if (this.bInitialSuccess)
			{
				this.dMotor.TriggerManual();
			}
		}

		/// <summary>
		/// bOn is passed unchanged to the driver. The call is ignored before a successful Initial.
		/// </summary>
		public void TriggerAuto(bool bOn)
		{
			if (this.bInitialSuccess)
			{
				this.dMotor.TriggerAuto(bOn);
			}
		}

		public void SetEncPos(double EncPos)
		{
			if (this.bInitialSuccess)
			{
				this.dMotor.SetEncPos(EncPos);
			}
		}

		/// <summary>
		/// JogP and JogN forward to the driver's jog calls only after a successful Initial.
		/// </summary>
		public void JogP()
		{
			if (this.bInitialSuccess)
			{
				this.dMotor.JogP();
			}
		}

		public void JogN()
		{
			if (this.bInitialSuccess)
			{
				this.dMotor.JogN();
			}
		}

		/// <summary>
		/// Disposes only the designer component container. The driver is released separately
		/// through DisposeObj.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			base.SuspendLayout();
			base.Name = "Motor";
			base.Size = new Size(159, 64);
			base.ResumeLayout(false);
		}

		/// <summary>
		/// Values 0–3 kept by AxisType. In this file the property only stores the value, and no
		/// method passes it to the driver.
		/// </summary>
		public enum Axis
		{
			AxisX = 0,
			AxisY = 1,
			AxisZ = 2,
			AxisU = 3
		}
	}
}
