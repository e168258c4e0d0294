// Stands in for: the SMTP relay that IDMailer (and the debug engine's help mail) hand their
// messages to. A small SMTP server on 127.0.0.1 that accepts every message and records it
// (sender, recipients, the raw DATA), so that a test can read what was sent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Stubs
{
    public class SmtpMessage
    {
        public string From = "";
        public List<string> To = new List<string>();
        public string Data = "";
    }

    public sealed class SmtpStandIn : IDisposable
    {
        private readonly TcpListener Listener;
        private readonly List<SmtpMessage> Received = new List<SmtpMessage>();

        /// <summary>
        /// Port 0 takes a free one; Port tells which
        /// </summary>
        public SmtpStandIn(int port = 0)
        {
            Listener = new TcpListener(IPAddress.Loopback, port);
            Listener.Start();
            new Thread(AcceptLoop) { IsBackground = true }.Start();
        }

        public int Port { get { return ((IPEndPoint)Listener.LocalEndpoint).Port; } }

        public List<SmtpMessage> Messages
        {
            get { lock (Received) return new List<SmtpMessage>(Received); }
        }

        public void Dispose()
        {
            Listener.Stop();
        }

        private void AcceptLoop()
        {
            try
            {
                while (true)
                {
                    TcpClient c = Listener.AcceptTcpClient();
                    new Thread(() => Serve(c)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream ns = client.GetStream())
            {
                StreamReader r = new StreamReader(ns, Encoding.ASCII);
                StreamWriter w = new StreamWriter(ns, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
                w.WriteLine("220 localhost SMTP stand-in");
                SmtpMessage msg = new SmtpMessage();
                string line;
                while ((line = r.ReadLine()) != null)
                {
                    string cmd = line.Length >= 4 ? line.Substring(0, 4).ToUpperInvariant() : line.ToUpperInvariant();
                    if (cmd == "EHLO" || cmd == "HELO" || cmd == "NOOP")
                        w.WriteLine("250 localhost");
                    else if (cmd == "RSET")
                    {
                        msg = new SmtpMessage();
                        w.WriteLine("250 OK");
                    }
                    else if (cmd == "MAIL")
                    {
                        msg.From = Address(line);
                        w.WriteLine("250 OK");
                    }
                    else if (cmd == "RCPT")
                    {
                        msg.To.Add(Address(line));
                        w.WriteLine("250 OK");
                    }
                    else if (cmd == "DATA")
                    {
                        // Commands are taken in any order: RCPT before MAIL, or DATA with no
                        // recipients, is accepted here, where an SMTP server answers 503 for a bad
                        // sequence.
                        w.WriteLine("354 End data with <CR><LF>.<CR><LF>");
                        StringBuilder data = new StringBuilder();
                        while ((line = r.ReadLine()) != null && line != ".")
                            data.Append(line.StartsWith(".") ? line.Substring(1) : line).Append("\r\n");
                        msg.Data = data.ToString();
                        lock (Received) Received.Add(msg);
                        msg = new SmtpMessage();
                        w.WriteLine("250 OK queued");
                    }
                    else if (cmd == "QUIT")
                    {
                        w.WriteLine("221 Bye");
                        break;
                    }
                    else
                        w.WriteLine("502 Command not implemented");
                }
            }
        }

        private static string Address(string line)
        {
            int a = line.IndexOf('<'), b = line.IndexOf('>');
            return a >= 0 && b > a ? line.Substring(a + 1, b - a - 1) : line.Substring(line.IndexOf(':') + 1).Trim();
        }
    }
}
