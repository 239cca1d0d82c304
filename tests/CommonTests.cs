/*
 * Exercises the shared helpers against real files, real time and a loopback TCP server: the
 * XML-driven alarm table, DES string and XML-file encryption, the millisecond timer, and the TCP
 * client's connect, receive, send, reconnect and dispose behaviour. The TCP tests pair a
 * TcpListener on an OS-chosen port with the client. They poll the client's state through WaitFor,
 * because that state changes after Open returns.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml;
using CALLERIA;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class CommonTests
{
    [Fact]
    public void AlarmTableRaisesKnownCodesOnceAndClears()
    {
        Alarm arm = new Alarm();
        Assert.True(arm.Initial("AlarmTable.xml"));
        // Code 1000 is shown twice, and 4242, which the table does not list, is shown once. The
        // single-entry assertion requires that the repeat adds nothing and the unknown code adds
        // nothing either.
        arm.ShowAlarm("1000");
        arm.ShowAlarm("1000");
        arm.ShowAlarm("4242");
        Assert.True(arm._ErrorNow);
        Assert.True(arm.DoStop);
        Assert.Single(arm.ArmUIList);
        Assert.Equal("1000", arm.ArmUIList[0].Code);
        arm.ClearAll();
        Assert.False(arm._ErrorNow);
        Assert.Empty(arm.ArmUIList);
        // A missing table file makes Initial return false rather than throw.
        Assert.False(arm.Initial("NoSuchTable.xml"));

        string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
        // The table may hold comment nodes. Code 7 is found through the element A7, and its Type W
        // makes _WarningNow true.
        File.WriteAllText(path, "<AlarmTable><!-- door --><A7 Type=\"W\" Content=\"Door\" DoStop=\"False\"/></AlarmTable>");
        Assert.True(arm.Initial(path));
        arm.ShowAlarm("7");
        Assert.True(arm._WarningNow);
    }

    [Fact]
    public void DesEncryptsStringsAndXmlFiles()
    {
        Assert.Equal("Machine 7 ready", DESEncryption.StringDecrypt(DESEncryption.StringEncrypt("Machine 7 ready")));

        // The GUID names a directory that does not exist yet, so XmlSaveEncrypt has to create it
        // before writing.
        string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + "/para.xml");
        XmlDocument doc = new XmlDocument();
        doc.LoadXml("<Para><Speed>12.5</Speed></Para>");
        DESEncryption.XmlSaveEncrypt(doc, path);
        // The element name must not appear in the saved file, which shows the XML is not stored as
        // plain text.
        Assert.DoesNotContain("Speed", File.ReadAllText(path));
        Assert.Equal(doc.OuterXml, DESEncryption.XmlLoadDecrypt(path).OuterXml);
    }

    [Fact]
    public void JTimerIsOnAfterItsTime()
    {
        JTimer timer = new JTimer();
        timer.Restart();
        // Right after Restart, 200 ms has not passed. The 250 ms sleep leaves a 50 ms margin
        // before the second check.
        Assert.False(timer.On(200));
        Thread.Sleep(250);
        Assert.True(timer.On(200));
    }

    /// <summary>
    /// Polls a condition every 10 ms up to 500 times, about five seconds, then checks once more so
    /// the result reflects the state at the end.
    /// </summary>
    private static bool WaitFor(Func<bool> done)
    {
        for (int i = 0; i < 500 && !done(); i++)
            Thread.Sleep(10);
        return done();
    }

    [Fact]
    public void TcpIpClientConnectsReceivesSendsAndCloses()
    {
        // Port 0 lets the OS pick a free port, which is read back from LocalEndpoint.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        TcpIpClient client = new TcpIpClient { IP = "127.0.0.1", Port = ((IPEndPoint)listener.LocalEndpoint).Port };
        string received = null;
        // Keeps only the first line delivered. The server sends "START 3" with a trailing newline,
        // and the assertion expects it without the newline.
        client.ReceiveData += (s, e) => received = received ?? client.RecvData;
        client.Open();
        using (TcpClient server = listener.AcceptTcpClient())
        {
            NetworkStream stream = server.GetStream();
            Assert.True(WaitFor(() => client.IsConnect));
            byte[] line = System.Text.Encoding.ASCII.GetBytes("START 3\n");
            stream.Write(line, 0, line.Length);
            Assert.True(WaitFor(() => received != null));
            Assert.Equal("START 3", received);

            client.Send("DONE");
            string got = "";
            byte[] buffer = new byte[256];
            // TCP may split the reply, so reads are appended until DONE appears.
            while (!got.Contains("DONE"))
                got += System.Text.Encoding.ASCII.GetString(buffer, 0, stream.Read(buffer, 0, buffer.Length));
            client.Close();
            // Close must clear IsConnect at once, without any wait.
            Assert.False(client.IsConnect);
        }
        listener.Stop();
    }

    [Fact]
    public void TcpIpClientWithNoServerStaysDisconnected()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        // Takes a free port and stops the listener, so nothing listens on it. Open must not throw,
        // and the client stays disconnected.
        listener.Stop();
        TcpIpClient client = new TcpIpClient { IP = "127.0.0.1", Port = port };
        client.Open();
        Thread.Sleep(500);
        Assert.False(client.IsConnect);
        client.Close();
    }

    [Fact]
    public void TcpIpClientReconnectsWhenTheServerClosesAndStopsOnDispose()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        TcpIpClient client = new TcpIpClient { IP = "127.0.0.1", Port = ((IPEndPoint)listener.LocalEndpoint).Port };
        int lines = 0, nulls = 0;
        // Counts data events with and without RecvData, to show that losing the connection does
        // not fire an event with null data.
        client.ReceiveData += (s, e) => { if (client.RecvData == null) nulls++; else lines++; };
        client.Open();
        using (TcpClient server = listener.AcceptTcpClient())
        {
            byte[] line = System.Text.Encoding.ASCII.GetBytes("START 3\n");
            server.GetStream().Write(line, 0, line.Length);
            Assert.True(WaitFor(() => lines == 1));
        }
        // Leaving the using block closes the server side. A new pending connection proves that the
        // client reconnected by itself.
        Assert.True(WaitFor(() => listener.Pending()));
        Assert.Equal(0, nulls);
        using (TcpClient server = listener.AcceptTcpClient())
        {
            NetworkStream stream = server.GetStream();
            Assert.True(WaitFor(() => client.IsConnect));
            client.Dispose();
            Thread.Sleep(200);
            byte[] buffer = new byte[256];
            // Drains anything already sent, so the next Read sees only the close.
            while (stream.DataAvailable)
                stream.Read(buffer, 0, buffer.Length);
            // A Read returning 0 means the client closed its end on Dispose. The timeout makes a
            // still-open socket fail the test instead of hanging it.
            stream.ReadTimeout = 3000;
            Assert.Equal(0, stream.Read(buffer, 0, buffer.Length));
        }
        listener.Stop();
    }
}
