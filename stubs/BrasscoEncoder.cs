// Stand-in for the Brassco card encoder on TCP (a device, which can't be had here). It takes the text frames
// <START><command><field>...<END> and answers: LOGIN -> <LOGIN><OK>; CHECKIN and COPY write a card with a new
// card number -> <CHECKIN><OK><card no> / <COPY><OK><card no>; CHECKOUT of the card's room blanks it ->
// <CHECKOUT><OK>; READALL -> <READALL><OK><card no><guest><room><from><to>, or <READALL><OK> for a blank card;
// anything else <ERR><-1>.
using System;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;

namespace Stubs
{
    public class BrasscoEncoder : TcpDevice
    {
        public string[] Card;
        private int lastCardNo;

        public BrasscoEncoder(int port) : base("Brassco encoder", port)
        {
        }

        protected override void Serve(NetworkStream stream)
        {
            var text = new StringBuilder();
            var buffer = new byte[1024];
            int read;
            while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
            {
                text.Append(Encoding.ASCII.GetString(buffer, 0, read));
                int end;
                while ((end = text.ToString().IndexOf("<END>", StringComparison.Ordinal)) >= 0)
                {
                    string frame = text.ToString(0, end + 5);
                    text.Remove(0, end + 5);
                    Print(frame);
                    string answer = Answer(Regex.Matches(frame, "<([^<>]*)>").Cast<Match>().Select(m => m.Groups[1].Value).Skip(1).ToArray());
                    Send(stream, Encoding.ASCII.GetBytes(answer), answer);
                }
            }
        }

        private string Answer(string[] f)
        {
            lock (this)
            {
                switch (f[0])
                {
                    case "LOGIN":
                        return "<LOGIN><OK>";
                    case "CHECKIN":
                    case "COPY":
                        Card = new[] { (++lastCardNo).ToString("D8") }.Concat(f.Skip(1).Take(4)).ToArray();
                        return "<" + f[0] + "><OK><" + Card[0] + ">";
                    case "CHECKOUT":
                        if (Card != null && Card[2] == f[1]) Card = null;
                        return "<CHECKOUT><OK>";
                    case "READALL":
                        return "<READALL><OK>" + (Card == null ? "" : string.Concat(Card.Select(c => "<" + c + ">")));
                    default:
                        return "<ERR><-1>";
                }
            }
        }
    }
}
