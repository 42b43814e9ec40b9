// Stand-in for the Adel card encoder on TCP (a device, which can't be had here). Frames are STX, fields separated
// by the byte 0xAE, ETX. The first field is two 2-digit addresses and a command: I (new guest card: R room,
// P, N name, D from, O to, C key count), G (copy: R, N, D, O), B (check-out of room R), E (read the card).
// The answer is STX, the addresses swapped, 0 (done) or 1 (refused), ETX; E's answer carries the card's fields.
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;

namespace Stubs
{
    public class AdelEncoder : TcpDevice
    {
        public const byte Separator = 0xAE;
        public readonly Dictionary<string, string[]> Rooms = new Dictionary<string, string[]>();
        public string[] Card;

        public AdelEncoder(int port) : base("Adel encoder", port)
        {
        }

        protected override void Serve(NetworkStream stream)
        {
            byte[] body;
            while ((body = ReadFrame(stream)) != null)
            {
                string[] f = Fields(body, Separator);
                Print(string.Join("|", f));
                string head = f[0].PadRight(5);
                string room = f.Where(x => x.StartsWith("R")).Select(x => x.Substring(1)).FirstOrDefault() ?? "";
                bool done = false;
                var read = new string[0];
                lock (this)
                {
                    if (head[4] == 'I' || (head[4] == 'G' && Rooms.ContainsKey(room)))
                    {
                        Rooms[room] = Card = f.Skip(1).ToArray();
                        done = true;
                    }
                    else if (head[4] == 'B' && Rooms.Remove(room))
                    {
                        if (Card != null && Card[0] == "R" + room) Card = null;
                        done = true;
                    }
                    else if (head[4] == 'E' && Card != null)
                    {
                        read = Card.Where(x => x.Length > 0 && "RNDO".Contains(x[0])).ToArray();
                        done = true;
                    }
                }
                var answer = new[] { head.Substring(2, 2) + head.Substring(0, 2) + (done ? "0" : "1") }.Concat(read).ToList();
                Send(stream, Frame(Separator, answer), string.Join("|", answer));
            }
        }
    }
}
