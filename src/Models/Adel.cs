/*
 * Drives a card encoder over a TCP socket. Each card operation first makes sure the shared Client
 * is connected, then builds a text command from the row of obj["ResultSets"][0] selected by K. It
 * frames that command as bytes and sends it with SendText. Fields written with '|' in a template
 * go on the wire separated by a single 0xAE byte, and the frame is wrapped in a leading 2 byte and
 * a trailing 3 byte. The reply, with those two bytes shown as STX and ETX, is stored through
 * Hotel_Interface_Cmd_Update against the row's ID, and progress and errors are written to the
 * TextBox held in WriteLog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;

namespace KapiKart.Models
{
    public class Adel : DoorLockBase, IZentatorDoorLock
    {
        public string EncoderId { get; set; }
        public string IpAdress { get; set; }
        public string Port { get; set; }
        /// <summary>
        /// Every AddLog call here casts this to TextBox, so holding any other type makes that cast
        /// throw.
        /// </summary>
        public object WriteLog { get; set; }


        /// <summary>
        /// A copy runs the normal write path with CardCopy set, which swaps in the copy template;
        /// CardWrite calls Connect again, and that call returns true when the link is already up.
        /// </summary>
        public void CardCopy(Newtonsoft.Json.Linq.JObject obj, int K)
        {
            if (!Connect()) return;

            CardWrite(obj, K, true);
        }

        public void CardDelete(Newtonsoft.Json.Linq.JObject obj, int K)
        {
            try
            {
                if (!Connect()) return;

                // The template has two fields: the command code, and the room number prefixed with
                // R and taken as text from the row's ROOMNO.
                string Cmd = "0000B|R[ROOMNO]";

                Cmd = Cmd.Replace("[ROOMNO]", obj["ResultSets"][0][K]["ROOMNO"].ToString());

                List<byte> cmds = new List<byte>();

                // Splitting on '|' gives one UTF-8 byte array per field, and the loop joins them
                // with a 0xAE byte between fields, never before the first; "0000B|R101" becomes
                // the bytes of 0000B, then 0xAE, then the bytes of R101.
                byte[][] barr = Cmd.Split('|').Select(s => Encoding.UTF8.GetBytes(s)).ToArray();

                AddLog("Card Delete Cmd: " + Cmd, (TextBox)WriteLog);

                for (int i = 0; i < barr.Length; i++)
                {
                    //ara karakterlerin eklenmesi gerekiyor
                    if (i != 0)
                    {
                        cmds.Add(0xAE);
                    }

                    for (int j = 0; j < barr[i].Length; j++)
                    {
                        cmds.Add(barr[i][j]);
                    }
                }

                // The end byte 3 is appended before the start byte 2 is inserted at index 0, so
                // the finished frame reads 2, fields, 3.
                cmds.Add(Convert.ToByte(3));
                cmds.Insert(0, Convert.ToByte(2));

                string deleteCard = SendText(Client, cmds.ToArray());

                // The control bytes are spelled out so the stored reply shows them as readable
                // text.
                deleteCard = deleteCard.Replace("\x02", "STX");
                deleteCard = deleteCard.Replace("\x03", "ETX");

                Hotel_Interface_Cmd_Update(obj["ResultSets"][0][K]["ID"].ToString(), 1.ToString(), HotelId, deleteCard, loginToken);

            }
            catch (Exception ex)
            {
                // Any failure, such as a missing row field or a socket error, is only logged, and
                // the command row then gets no status update.
                AddLog(ex.Message, (TextBox)WriteLog);

            }
        }

        /// <summary>
        /// Sends a fixed read command that has a single field, so no separator bytes are added;
        /// nothing here catches exceptions, so they reach the caller.
        /// </summary>
        public void CardRead(Newtonsoft.Json.Linq.JObject obj, int K)
        {
            if (!Connect()) return;

            string Cmd = "0103E";

            AddLog("Card Read Cmd: " + Cmd, (TextBox)WriteLog);

            List<byte> cmds = new List<byte>();

            // Each character is encoded on its own and the pieces are concatenated, which for this
            // ASCII command gives the same bytes as encoding the whole string.
            byte[][] barr = Cmd.ToCharArray().Select(s => Encoding.UTF8.GetBytes(s.ToString())).ToArray();
            for (int i = 0; i < barr.Length; i++)
            {
                for (int j = 0; j < barr[i].Length; j++)
                {
                    cmds.Add(barr[i][j]);
                }
            }

            cmds.Add(Convert.ToByte(3));
            cmds.Insert(0, Convert.ToByte(2));

            string readCard = SendText(Client, cmds.ToArray());

            readCard = readCard.Replace("\x02", "STX");
            readCard = readCard.Replace("\x03", "ETX");

            AddLog("Card Read Response: " + readCard, (TextBox)WriteLog);

            string id = obj["ResultSets"][0][K]["ID"].ToString();
            Hotel_Interface_Cmd_Update(id, 1.ToString(), HotelId, readCard, loginToken);
        }

        /// <summary>
        /// Builds either the write command, with room, fixed P00, guest name, check-in, check-out
        /// and key count fields, or, when CardCopy is true, the copy command, which has no P00 or
        /// key count field.
        /// </summary>
        public void CardWrite(Newtonsoft.Json.Linq.JObject obj, int K, bool CardCopy = false)
        {
            try
            {
                if (!Connect()) return;

                string Cmd = "0103I|R[ROOMNO]|P00|N[GUESTNAME]|D[CINTIME]|O[COUTTIME]|C[KEYCOUNT]";

                string ROOMNO = obj["ResultSets"][0][K]["ROOMNO"].ToString();
                string GuestName = obj["ResultSets"][0][K]["GUESTNAME"].ToString();

                // Dates are parsed from the row text and rewritten as twelve digits: year, month,
                // day, hour, minute. Text that DateTime.Parse cannot read throws and is caught
                // below.
                string CinTime = DateTime.Parse(obj["ResultSets"][0][K]["CIN"].ToString()).ToString("yyyyMMddHHmm");
                string CoutTime = DateTime.Parse(obj["ResultSets"][0][K]["COUT"].ToString()).ToString("yyyyMMddHHmm");

                string KeyCount = obj["ResultSets"][0][K]["KEYCOUNT"].ToString();

                Cmd = Cmd.Replace("[ROOMNO]", ROOMNO);
                // If GuestName is null, the fixed name ZENTATOR takes its place.
                Cmd = Cmd.Replace("[GUESTNAME]", GuestName ?? "ZENTATOR");
                Cmd = Cmd.Replace("[CINTIME]", CinTime);
                Cmd = Cmd.Replace("[COUTTIME]", CoutTime);
                Cmd = Cmd.Replace("[KEYCOUNT]", KeyCount);

                if (CardCopy)
                {
                    //Kart kopyalama komutu var...
                    Cmd = "0103G<RS>R[ROOMNO]<RS>N[GUESTNAME]<RS>D[CINTIME]<RS>O[COUTTIME]";
                    // The copy template marks its fields with <RS>, which is turned into '|' so
                    // that the split and framing below work the same for both templates.
                    Cmd = Cmd.Replace("[ROOMNO]", ROOMNO);
                    Cmd = Cmd.Replace("[GUESTNAME]", GuestName ?? "ZENTATOR");
                    Cmd = Cmd.Replace("[CINTIME]", CinTime);
                    Cmd = Cmd.Replace("[COUTTIME]", CoutTime);
                    Cmd = Cmd.Replace("<RS>", "|");
                }


                List<byte> cmds = new List<byte>();

                byte[][] barr = Cmd.Split('|').Select(s => Encoding.UTF8.GetBytes(s)).ToArray();
                for (int i = 0; i < barr.Length; i++)
                {
                    //ara karakterlerin eklenmesi gerekiyor
                    if (i != 0)
                    {
                        cmds.Add(0xAE);
                    }

                    for (int j = 0; j < barr[i].Length; j++)
                    {
                        cmds.Add(barr[i][j]);
                    }
                }

                cmds.Add(Convert.ToByte(3));
                cmds.Insert(0, Convert.ToByte(2));

                byte[] bytesSent = cmds.ToArray();

                string CardInsert = SendText(Client, bytesSent);

                string CalSonuc = "";

                // A reply containing 03010 counts as success, and only OK is stored. Any other
                // reply is stored in full with STX and ETX spelled out. On success the log shows
                // the raw reply.
                if (CardInsert.Contains("03010"))
                {
                    CalSonuc = "OK";
                }
                else
                {
                    CardInsert = CardInsert.Replace("\x02", "STX");
                    CardInsert = CardInsert.Replace("\x03", "ETX");
                    CalSonuc = CardInsert;
                }

                AddLog("Card Write Response: " + CardInsert, (TextBox)WriteLog);
                string id = obj["ResultSets"][0][K]["ID"].ToString();
                Hotel_Interface_Cmd_Update(id, 1.ToString(), HotelId, CalSonuc, loginToken);
            }
            catch (Exception ex)
            {
                AddLog(ex.Message, (TextBox)WriteLog);
            }
        }

        /// <summary>
        /// Returns whether the shared Client is connected. A new TcpClient is created from IpAdress
        /// and Port when there is no client or the existing one reports disconnected; that
        /// constructor connects at once. A non-numeric Port or a refused connection throws inside
        /// the try, which logs it and yields false.
        /// </summary>
        public bool Connect()
        {
            try
            {
                AddLog("Bağlantı sağlanıyor...", (TextBox)WriteLog);
                if (Client == null)
                {
                    Client = new TcpClient(IpAdress, Convert.ToInt32(Port));
                    if (Client.Connected)
                    {
                        AddLog("Bağlantı sağlandı.", (TextBox)WriteLog);
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    if (!Client.Connected)
                    {
                        Client = new TcpClient(IpAdress, Convert.ToInt32(Port));
                        if (Client.Connected) AddLog("Bağlantı sağlandı.", (TextBox)WriteLog);
                        return Client.Connected;
                    }
                    else
                    {
                        if (Client.Connected) AddLog("Bağlantı sağlandı.", (TextBox)WriteLog);
                        return Client.Connected;
                    }
                }
            }
            catch (Exception ex)
            {
                AddLog("Bağlantı Hatası. " + ex.Message, (TextBox)WriteLog);
                return false;
            }
        }

        /// <summary>
        /// Reconnects only when the current Client reports disconnected, and logs its own message
        /// when that fails. Client must already be set, because its Connected property is read
        /// first.
        /// </summary>
        public bool TcpConnectControl()
        {
            if (!Client.Connected)
            {
                bool SocketFlag = Connect();
                if (SocketFlag == false)
                {
                    AddLog("Bağlantı hatası kayıt işlenemedi.", (TextBox)WriteLog);
                    return false;
                }
                else return true;
            }
            else return true;
        }
    }
}
