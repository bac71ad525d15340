/*
 * Serves one FTP control connection per instance on a background thread. The constructor listens
 * on a free loopback port. The thread accepts a single client and answers each command line with a
 * fixed reply code. PASV opens a new data listener, and STOR reads the upload to its end. Tests
 * connect through Port and then read StoredPath and Stored.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

/// <summary>
/// A minimal passive-mode FTP server on the loopback address: any login is let in, and the last
/// file sent by STOR is kept.
/// </summary>
sealed class LoopbackFtpServer : IDisposable
{
    /// <summary>
    /// Port 0 lets the operating system choose a free port; Port reports the port it chose.
    /// </summary>
    readonly TcpListener m_control = new TcpListener(IPAddress.Loopback, 0);

    /// <summary>
    /// Written by the server thread once a STOR's data connection has closed, before the 226 reply
    /// goes out.
    /// </summary>
    public string StoredPath;
    public byte[] Stored;

    public int Port { get { return ((IPEndPoint)m_control.LocalEndpoint).Port; } }

    public LoopbackFtpServer()
    {
        m_control.Start();
        // As a background thread it does not keep the test process alive while it blocks in
        // AcceptTcpClient or ReadLine.
        new Thread(serve) { IsBackground = true }.Start();
    }

    void serve()
    {
        // Only one client is accepted; the loop ends when that client closes its connection.
        TcpClient client = m_control.AcceptTcpClient();
        var reader = new StreamReader(client.GetStream());
        // FTP replies end in CRLF. AutoFlush sends each reply at once, so the client never waits
        // on a buffered line.
        var writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\r\n" };
        writer.WriteLine("220 ready");
        TcpListener data = null;
        string line;
        while ((line = reader.ReadLine()) != null)
        {
            // Splits into at most two parts, so a STOR path containing spaces stays whole.
            string[] words = line.Split(' ', 2);
            switch (words[0])
            {
                case "USER": writer.WriteLine("331 password"); break;
                case "PASS": writer.WriteLine("230 in"); break;
                case "PWD": writer.WriteLine("257 \"/\""); break;
                case "PASV":
                    data = new TcpListener(IPAddress.Loopback, 0);
                    data.Start();
                    int port = ((IPEndPoint)data.LocalEndpoint).Port;
                    // The port is sent as two bytes, high then low. For example, 51000 becomes
                    // 199,56, since 199*256+56 = 51000.
                    writer.WriteLine("227 Passive (127,0,0,1," + port / 256 + "," + port % 256 + ")");
                    break;
                case "STOR":
                    writer.WriteLine("150 send");
                    using (TcpClient dataClient = data.AcceptTcpClient())
                    {
                        var bytes = new MemoryStream();
                        // CopyTo reads until the client closes the data connection; that close is
                        // the only end-of-file signal.
                        dataClient.GetStream().CopyTo(bytes);
                        StoredPath = words[1];
                        Stored = bytes.ToArray();
                    }
                    data.Stop();
                    writer.WriteLine("226 stored");
                    break;
                case "QUIT": writer.WriteLine("221 bye"); break;
                // Any other command gets 200 and has no effect.
                default: writer.WriteLine("200 ok"); break;
            }
        }
    }

    public void Dispose()
    {
        // Stops only the control listener.
        m_control.Stop();
    }
}
