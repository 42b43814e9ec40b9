// Stand-in for the Amadeus / Salto card encoder on TCP (a device, which can't be had here). Frames are STX,
// fields separated by the byte 0xB3, ETX and an LRC byte (XOR of every byte after STX up to and including ETX).
// CN, CNn and CC write a card (room in the fifth field), CO and CP blank the card of the room in the fourth
// field, LT reads the card on the encoder back; a bad LRC, an unknown command or a CO/CP for a room whose card
// is not on the encoder gets NAK.
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text.RegularExpressions;

namespace Stubs
{
    public class AmadeusEncoder : TcpDevice
    {
        public const byte Separator = 0xB3;
        public string[] Card;

        public AmadeusEncoder(int port) : base("Amadeus/Salto encoder", port)
        {
        }

        // XOR of every byte after STX up to and including ETX.
        private static byte Lrc(IEnumerable<byte> bytes)
        {
            return bytes.Aggregate((byte)0, (x, b) => (byte)(x ^ b));
        }

        protected override void Serve(NetworkStream stream)
        {
            byte[] body;
            while ((body = ReadFrame(stream)) != null)
            {
                int lrc = stream.ReadByte();
                string[] f = Fields(body, Separator);
                Print(string.Join("|", f));
                string command = f.Length > 1 ? f[1] : "";
                byte[] answer = { NAK };
                string text = "NAK";
                if (Lrc(body.Concat(new[] { ETX })) != lrc)
                {
                }
                else if (Regex.IsMatch(command, @"^C[NC]\d*$") && f.Length > 4)
                {
                    lock (this) Card = f;
                    answer = new[] { ACK };
                    text = "ACK";
                }
                else if (command == "CO" || command == "CP")
                {
                    lock (this)
                    {
                        if (f.Length > 3 && Card != null && Card[4] == f[3])
                        {
                            Card = null;
                            answer = new[] { ACK };
                            text = "ACK";
                        }
                    }
                }
                else if (command == "LT")
                {
                    string[] card;
                    lock (this) card = Card ?? new string[12];
                    string[] read = { "", "LT", f.Length > 2 ? f[2] : "", "E", card[4], card.ElementAtOrDefault(10), card.ElementAtOrDefault(11), "" };
                    text = string.Join("|", read);
                    var frame = Frame(Separator, read).ToList();
                    frame.Add(Lrc(frame.Skip(1)));
                    answer = frame.ToArray();
                }
                Send(stream, answer, text);
            }
        }
    }
}
