/*
 * Keeps a TCP connection open to the server at IP and Port on background threads, and reports each
 * received text line through the ReceiveData event. Open starts a connect thread that keeps trying
 * until it connects. It then starts a reader thread and sends a keep-alive string every second.
 * When the link drops, the connect thread tears down the connection and the reader, then connects
 * again. The connect thread, the reader thread and callers of Send all share the stream fields and
 * the _IsConnect and break flags. Close closes the connection and then waits for the connect
 * thread to end.
 */
using System;
using System.Linq;
using System.Text;
using System.Net.Sockets;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace CALLERIA
{
    /// <summary>
    /// Deriving from Component lets the designer place this on a form and lets a container dispose
    /// it.
    /// </summary>
    public class TcpIpClient : Component
    {
        #region Variable
        /// <summary>
        /// 向伺服端要求連線的TcpClient物件
        /// </summary>
        private TcpClient myTcpClient;
        /// <summary>
        /// 用來傳送資料給伺服端的NetworkStream物件
        /// </summary>
        protected NetworkStream myNetworkStream;
        /// <summary>
        /// 用來讀取伺服端傳回來資料的StreamReader物件
        /// </summary>
        private System.IO.StreamReader myStreamReader;

        /// <summary>
        /// 連線的執行緒
        /// </summary>
        private Thread Thread_Connect = null;
        /// <summary>
        /// 連線的狀態旗號
        /// </summary>
        private bool bBreakConnect = false;

        /// <summary>
        /// 讀取資料的執行緒
        /// </summary>
        private Thread Thread_ReadData = null;
        /// <summary>
        /// 讀取資料的狀態旗號
        /// </summary>
        private bool bBreakReadData = false;

        /// <summary>
        /// 傳回目前是否連線
        /// </summary>
        private bool _IsConnect = false;
        /// <summary>
        /// 傳回從伺服器接收到的資料
        /// </summary>
        private string _RecvData = "";

        /// <summary>
        /// 設計工具所需的變數。
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        #endregion

        #region Delegate
        /// <summary>
        /// Handlers receive null EventArgs and read RecvData to get the line. They run on the
        /// reader thread, not the UI thread.
        /// </summary>
        public delegate void ReceiveDataEven(object sender, EventArgs e);
        public event ReceiveDataEven ReceiveData = null;
        #endregion

        #region Constructor

        public TcpIpClient()
        {
            //
            // Windows.Forms 類別撰寫設備支援所需的。
            //
            InitializeComponent();

        }

        /// <summary>
        /// Once added to the container, this component is disposed with it, and that disposal runs
        /// Close.
        /// </summary>
        public TcpIpClient(System.ComponentModel.IContainer container)
        {
            ///
            /// Windows.Forms 類別撰寫設備支援所需的
            /// 
            container.Add(this);
            InitializeComponent();

            _IsConnect = false;
        }

        #endregion

        #region Thread
        /// <summary>
        /// 連線服務
        /// </summary>
        protected void ConnectHandle()
        {
            Reconnect:
            while (true)
            {
                try
                {
                    _IsConnect = false;
                    // The connection is closed before the reader is stopped because the reader
                    // sits blocked in ReadLine. Only closing the stream makes that call return or
                    // throw, which lets the Join in DisposeThread_ReadData finish.
                    DisposeConnect();
                    DisposeThread_ReadData();

                    // Close takes effect here, when the next connect cycle begins; the keep-alive
                    // loop below ends on bBreakConnect to reach it.
                    if (bBreakConnect) return;

                    // IP and Port are read again on every attempt, so a change takes effect from
                    // the next connect cycle.
                    myTcpClient = new TcpClient();

                    // A write that blocks longer than 1000 ms throws. That ends the keep-alive
                    // loop below and starts a reconnect.
                    myTcpClient.SendTimeout = 1000;
                    // Waits at most 1000 ms for the connect to finish. If the client is not
                    // connected by then, the loop starts a new attempt.
                    myTcpClient.BeginConnect(IP, Port, null, null).AsyncWaitHandle.WaitOne(1000, true);

                    if (myTcpClient.Connected == true)
                    {
                        myNetworkStream = myTcpClient.GetStream();
                        myStreamReader = new System.IO.StreamReader(myNetworkStream);

                        // The reader starts before _IsConnect becomes true, so an outside Send
                        // does nothing until the next line runs.
                        CreatThread_ReadData();
                        _IsConnect = true;

                        break;
                    }
                }
                catch
                {
                }
            }

            try
            {
                while (myTcpClient.Connected && !bBreakConnect) //連線狀態中
                {
                    // The keep-alive text is sent with no line break. A failed write throws out of
                    // this loop, and that is how this side notices a dropped link.
                    Send("TestLink");
                    Thread.Sleep(1000);
                }

            }
            catch
            {
            }
            // Once the keep-alive loop ends, a fresh connect cycle starts, so this thread only ends
            // through the bBreakConnect check.
            goto Reconnect;
        }

        /// <summary>
        /// 建立連線的執行緒
        /// </summary>
        private void CreatThread_Connect()
        {
            bBreakConnect = false;

            // As background threads, these do not keep the process running once the foreground
            // threads end.
            Thread_Connect = new Thread(ConnectHandle) { IsBackground = true };
            Thread_Connect.Start();
        }

        /// <summary>
        /// 建立接收資料的執行緒
        /// </summary>
        private void CreatThread_ReadData()
        {
            bBreakReadData = false;

            Thread_ReadData = new Thread(_ReceiveData) { IsBackground = true };
            Thread_ReadData.Start();
        }

        /// <summary>
        /// 連線與接收資料的中止
        /// </summary>
        private void DisposeThread_Connect()
        {
            // Close calls this after DisposeConnect, which makes the keep-alive loop end or throw.
            // Join then waits until the thread reaches its bBreakConnect check and returns.
            if (Thread_Connect != null && Thread_Connect.IsAlive == true)
            {
                bBreakConnect = true;
                Thread_Connect.Join();
                Thread_Connect.Abort();
                Thread_Connect = null;
            }
        }

        /// <summary>
        /// 讀取資料的中止
        /// </summary>
        private void DisposeThread_ReadData()
        {
            // ConnectHandle calls this only after DisposeConnect, so a blocked ReadLine has
            // already been released.
            if (Thread_ReadData != null && Thread_ReadData.IsAlive == true)
            {
                bBreakReadData = true;
                Thread_ReadData.Join();
                Thread_ReadData.Abort();
                Thread_ReadData = null;
            }
        }

        private void _ReceiveData()
        {
            while (bBreakReadData == false)
            {
                try
                {
                    // ReadLine blocks until a newline arrives and returns null once the server
                    // closes the stream, which ends this thread; the keep-alive then reconnects.
                    _RecvData = myStreamReader.ReadLine();
                    if (_RecvData == null) break;

                    if (ReceiveData != null)
                    {
                        // The event is raised synchronously on the reader thread, so a slow
                        // handler delays reading of the next line.
                        ReceiveData(this, null);
                    }
                }

                catch
                {
                    // A failed read loops back to check bBreakReadData, which
                    // DisposeThread_ReadData sets before joining.
                    continue;
                }
            }
        }

        #endregion

        #region Method

        /// <summary>
        /// 開啟連線伺服端
        /// </summary>
        public void Open()
        {
            try
            {
                // Calling Open while a connect thread exists does nothing. After Close,
                // Thread_Connect is null again, so Open starts a new connect thread.
                if (Thread_Connect == null) CreatThread_Connect();
            }
            catch
            { }
        }

        /// <summary>
        /// 關閉連線，中止相關長輩的執行緒
        /// </summary>
        public void Close()
        {
            DisposeConnect();
            DisposeThread_Connect();
            _IsConnect = false;
        }

        /// <summary>
        /// 傳送資料給伺服端
        /// </summary>
        /// <param name="Msg">要傳送的資料</param>
        public void Send(string Msg)
        {
            //再次檢查連線狀態
            if (_IsConnect == true)
            {
                // Encoding.ASCII turns every non-ASCII character into '?', so such text does not
                // reach the server intact.
                byte[] sendBytes = System.Text.Encoding.ASCII.GetBytes(Msg);
                // Write errors are not caught here. They reach the caller, and in the keep-alive
                // loop they trigger a reconnect.
                myNetworkStream.Write(sendBytes, 0, sendBytes.Length);
            }
        }
        #endregion

        #region Connect Object
        /// <summary>
        /// 斷開連線
        /// </summary>
        private void DisposeConnect()
        {
            if (myStreamReader != null)
            {
                myStreamReader.Close();
                myStreamReader = null;
            }
            if (myNetworkStream != null)
            {
                myNetworkStream.Close();
                myNetworkStream = null;
            }
            if (myTcpClient != null)
            {
                myTcpClient.Close();
                myTcpClient = null;
            }
        }

        #endregion

        /// <summary>
        /// The finalizer runs Close even when Dispose was never called.
        /// </summary>
        ~TcpIpClient()
        {
            Close();
        }

        #region 公開屬性
        [Browsable(true)]
        [Category("#參數設定")]
        [Description("IP Address")]
        public string IP { get; set; }

        [Browsable(true)]
        [Category("#參數設定")]
        [Description("Port")]
        public int Port { get; set; }

        [Browsable(true)]
        public bool IsConnect
        {
            get
            {
                // This is true only between a successful connect and the next teardown, since
                // every connect cycle first sets it to false.
                return _IsConnect;
            }
        }

        [Browsable(false)]
        public string RecvData { get { return _RecvData; } }

        #endregion

        /// <summary> 
        /// 清除任何使用中的資源。
        /// </summary>
        /// <param name="disposing">如果應該處置 Managed 資源則為 true，否則為 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Close runs here only on explicit disposal. The finalizer covers the case where
            // Dispose is never called.
            if (disposing) Close();
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// 設計工具支援所必須的方法 - 請勿使用原始碼編輯器修改這個方法的內容。
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
        #endregion

    }
}
