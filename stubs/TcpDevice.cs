// What the encoder stand-ins share: a TCP listener on 127.0.0.1 that serves each connection on its own thread,
// reads STX ... ETX frames, and prints and keeps what it receives. Stop ends its connections too, as an encoder
// that is switched off.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Stubs
{
    public abstract class TcpDevice
    {
        public const byte STX = 0x02, ETX = 0x03, ACK = 0x06, NAK = 0x15;
        public readonly List<string> Received = new List<string>();
        private readonly TcpListener listener;
        private readonly List<TcpClient> clients = new List<TcpClient>();
        private readonly string name;

        protected TcpDevice(string name, int port)
        {
            this.name = name;
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
            Console.WriteLine(name + " stand-in: 127.0.0.1:" + port);
        }

        public void Stop()
        {
            listener.Stop();
            lock (clients) clients.ForEach(c => c.Close());
        }

        protected abstract void Serve(NetworkStream stream);

        protected void Print(string text)
        {
            lock (Received) Received.Add(text);
            Console.WriteLine(name + " <- " + text);
        }

        protected void Send(NetworkStream stream, byte[] answer, string text)
        {
            Console.WriteLine(name + " -> " + text);
            stream.Write(answer, 0, answer.Length);
        }

        // The bytes between STX and ETX of the next frame, or null when the connection ends.
        protected static byte[] ReadFrame(Stream stream)
        {
            int b;
            while ((b = stream.ReadByte()) != STX)
            {
                if (b < 0) return null;
            }
            var body = new List<byte>();
            while ((b = stream.ReadByte()) != ETX)
            {
                if (b < 0) return null;
                body.Add((byte)b);
            }
            return body.ToArray();
        }

        protected static string[] Fields(byte[] body, byte separator)
        {
            var fields = new List<string>();
            int start = 0;
            for (int i = 0; i <= body.Length; i++)
            {
                if (i == body.Length || body[i] == separator)
                {
                    fields.Add(Encoding.UTF8.GetString(body, start, i - start));
                    start = i + 1;
                }
            }
            return fields.ToArray();
        }

        protected static byte[] Frame(byte separator, IEnumerable<string> fields)
        {
            var bytes = new List<byte> { STX };
            foreach (string field in fields)
            {
                if (bytes.Count > 1) bytes.Add(separator);
                bytes.AddRange(Encoding.UTF8.GetBytes(field ?? ""));
            }
            bytes.Add(ETX);
            return bytes.ToArray();
        }

        private void Listen()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                lock (clients) clients.Add(client);
                new Thread(() =>
                {
                    try
                    {
                        Serve(client.GetStream());
                    }
                    catch (Exception)
                    {
                    }
                    client.Close();
                }) { IsBackground = true }.Start();
            }
        }
    }
}
