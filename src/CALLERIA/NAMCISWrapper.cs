using System;
using System.Windows.Forms;

namespace CALLERIA
{
    #region PMC3指令
    /// <summary>
    /// Values are fixed at 0, 1 and 2, so the enum can be cast straight to an integer mode
    /// argument; reordering or renumbering members changes the mode sent.
    /// </summary>
    public enum PulseModeType
    {
        /// <summary>
        /// Pulse output plus a separate direction signal.
        /// </summary>
        OUT_DIR = 0,
        /// <summary>
        /// Separate pulse lines for clockwise and counterclockwise motion.
        /// </summary>
        CW_CCW = 1,
        /// <summary>
        /// Two phase-shifted pulse trains whose phase order gives the direction.
        /// </summary>
        AB_Pulse = 2
    }
    

    /// <param name="Id">板卡ID</param>
    /// <param name="wParam">轴号</param>
    /// <param name="lParam">信号方向</param>
    /// <param name="Param">回调时提供的用户数据</param>
    public unsafe delegate void PDMCOUNTCALLBACK(Int16 Id, int wParam, int lParam, void* Param);

    /// <param name="Id">板卡ID</param>
    /// <param name="wParam">轴号</param>
    /// <param name="lParam">停止原因</param>
    /// <param name="Param">回调时提供的用户数据</param>
    public unsafe delegate void PDMSTOPCALLBACK(Int16 Id, int wParam, int lParam, void* Param);

    /// <param name="Id">板卡ID</param>
    /// <param name="wParam">轴号</param>
    /// <param name="lParam">中断事件</param>
    /// <param name="Param">回调时提供的用户数据</param>
    public unsafe delegate void PINTCALLBACK(Int16 Id, int wParam, int lParam, void* Param);

    /// <param name="Id">板卡ID</param>
    /// <param name="wParam">轴号</param>
    /// <param name="lParam">触发类型,0：当定位点=当前指令位置;1：当定位点=当前反馈位置</param>
    /// <param name="Param">回调时提供的用户数据</param>
    public unsafe delegate void PTRGCALLBACK(Int16 Id, int wParam, int lParam, void* Param);

    #endregion
}
