using System.ComponentModel;
using System.Windows.Forms;

namespace CALLERIA
{
    /// <summary>
    /// The base of the machine controls: the program creates them, calls Initial once, Refresh on
    /// its scan and DisposeObj at the end. In Simulation no card is opened.
    /// </summary>
    public abstract class ControlBaseInterface : Label
    {
        private ToolTip toolTip = new ToolTip();

        [Browsable(true)]
        [Category("#參數設定")]
        [Description("模擬模式, 不開啟卡片")]
        [DefaultValue(false)]
        public bool Simulation { get; set; }

        public void SetToolTip(string Text)
        {
            this.toolTip.SetToolTip(this, Text);
        }

        public abstract void Initial();

        public abstract void DisposeObj();
    }
}
