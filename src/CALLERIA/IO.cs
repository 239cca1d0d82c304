/*
 * Wraps one digital input or output bit as a Label that can be set up in the designer. Initial
 * builds the card object matching CardType and opens Port on it; after that, GetState, On and Off
 * pass through to that object while Initial's result allows. If Initial runs in simulation, no
 * card object is made: On and Off then report success and GetState reports false. Refresh keeps
 * raising an alarm while the bit is not open.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
namespace CALLERIA
{
	/// <summary>
	/// A designer-configurable digital input or output bit. Initial creates the card class chosen
	/// by CardType and opens Port on it.
	/// </summary>
	public class IO : ControlBaseInterface
	{
		/// <summary>
		/// This stays null until Initial runs outside simulation.
		/// </summary>
		private IOBaseInterface dIO;

		/// <summary>
		/// Set only by Initial outside simulation, so it also guards every use of dIO.
		/// </summary>
		private bool bInitialSuccess = false;

		private string mPort;

		private IOCardType mCardType;

		[Browsable(true)]
		[Category("#參數設定")]
		[Description("共五碼, 前三碼板號, 後兩碼點號")]
		public string Port
		{
			get
			{
				return this.mPort;
			}
			set
			{
				this.mPort = value;
			}
		}

		/// <summary>
		/// A default of 0 is PCI1750_Input, the same value the constructor sets.
		/// </summary>
		[DefaultValue(0)]
		[Category("#參數設定")]
		[Description("使用IO卡片的類型")]
		[Browsable(true)]
		public IOCardType CardType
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

		public IO()
		{
			this.Port = "00000";
			this.CardType = IOCardType.PCI1750_Input;
			base.Text = "IO";
			base.TextAlign = ContentAlignment.MiddleCenter;
			base.BackColor = Color.Silver;
			base.Size = new Size(180, 30);
		}

		public override void DisposeObj()
		{
			// dIO is still null after a simulated Initial or when Initial was never called.
			if (this.dIO != null)
			{
				this.dIO.Dispose();
			}
		}

		public override void Initial()
		{
			base.SetToolTip("port:" + this.Port);
			if (!base.Simulation)
			{
				if (this.CardType == IOCardType.PCI1750_Input)
				{
					this.dIO = new PCI1750_Input();
				}
				else if (this.CardType == IOCardType.PCI1750_Output)
				{
					this.dIO = new PCI1750_Output();
				}
				else if (this.CardType == IOCardType.PCI1758_Input)
				{
					this.dIO = new PCI1758_Input();
				}
				else if (this.CardType == IOCardType.PCI1758_Output)
				{
					this.dIO = new PCI1758_Output();
				}
				else
				{
					// Any CardType not matched above, ContecInput or a value outside the enum,
					// ends up here.
					this.dIO = new ContecInput();
				}
				this.bInitialSuccess = this.dIO.Initial(this.Port);
			}
		}

		public override void Refresh()
		{
			// The alarm is raised on every call until Initial succeeds, including before Initial
			// has run.
			if (!this.bInitialSuccess && !base.Simulation)
			{
				SDKPara.Arm.ShowAlarm("1002", "IO initialization failed! Name=\"" + base.Name + "\" Port=\"" + this.Port + "\"");
			}
		}

		public bool GetState()
		{
			// The short circuit keeps a null dIO from being touched.
			return this.bInitialSuccess && this.dIO.GetState();
		}

		public bool On()
		{
			// In simulation this succeeds without touching a card; otherwise it needs a successful
			// Initial.
			return base.Simulation || (this.bInitialSuccess && this.dIO.On());
		}

		public bool Off()
		{
			return base.Simulation || (this.bInitialSuccess && this.dIO.Off());
		}

		/// <summary>
		/// The IO card classes, one per kind of card and direction.
		/// </summary>
		public enum IOCardType
		{
			PCI1750_Input = 0,
			PCI1750_Output = 1,
			PCI1758_Input = 2,
			PCI1758_Output = 3,
			ContecInput = 4
		}
	}
}
