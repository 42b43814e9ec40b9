/*
 * Drives a lock encoder over TCP. CardWrite, CardRead and CardDelete read the row of
 * obj["ResultSets"][0] chosen by K, get framed bytes from CinCmd and send them over the shared
 * Client with SendText. They then record the outcome with Hotel_Interface_Cmd_Update against the
 * row's ID. CinCmd takes its template from the row's CMD field or from a ReadExeIni default, fills
 * in placeholders, joins fields with a 0xB3 byte, appends 3 and the Lrc byte, and prefixes 2. None
 * of the card methods calls Connect, so Client has to be connected beforehand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;

namespace KapiKart.Models
{
    public class Amadeus : DoorLockBase, IZentatorDoorLock
    {
        public string EncoderId { get; set; }
        public string IpAdress { get; set; }
        public string Port { get; set; }
        public object WriteLog { get; set; }

        /// <summary>
        /// These date parts belong to the current CardWrite call. They are overwritten on every
        /// call and used only to build CinStr, CoutStr and the HHmm time strings.
        /// </summary>
        private string cinMonth;
        private string cinYear;
        private string cinDay;
        private string cinHour;
        private string cinMinute;
        /// <summary>
        /// Holds the last success message built by CardWrite and keeps it between calls.
        /// </summary>
        private string ResponseMessage;
        private string coutHour;
        private string coutMinute;
        private string coutYear;
        private string coutMont;
        private string coutDay;
        public string CinStr { get; private set; }
        public string CoutStr { get; private set; }

        /// <summary>
        /// Number of keys for the last CardWrite, read from KEYCOUNT with 1 as the fallback.
        /// </summary>
        public int IslenecekAnahtarSayisi { get; private set; }

        /// <summary>
        /// A copy sends the write command with CopyCard set, so CinCmd swaps the CN marker for CC.
        /// </summary>
        public void CardCopy(Newtonsoft.Json.Linq.JObject obj, int K)
        {
            CardWrite(obj, K, true);
        }

        public void CardDelete(Newtonsoft.Json.Linq.JObject obj, int K)
        {
            string Command = obj["ResultSets"][0][K]["CMD"].ToString();
            string Id = obj["ResultSets"][0][K]["ID"].ToString();
            string RoomNo = obj["ResultSets"][0][K]["ROOMNO"].ToString();
            string DeviceId = obj["ResultSets"][0][K]["INTERFACENAME"].ToString();

            // CinCmd returns the delete template with the client and room filled in. A null reply
            // becomes empty text and so fails the check. Success is a reply that starts with the 6
            // byte; otherwise the reply, with 0x15 shown as NAK, is stored after a fixed failure
            // message.
            string DoorLockResponse = SendText(Client, CinCmd(false, RoomNo, null, null, null, null, DeviceId, Command, null, "DELETECARD")) ?? "";
            Hotel_Interface_Cmd_Update(Id, 1.ToString(), HotelId, DoorLockResponse.StartsWith("\x06") ? "OK" : "Kart Silinemedi! " + DoorLockResponse.Replace("\x15", "NAK"), loginToken);
        }

        public void CardRead(Newtonsoft.Json.Linq.JObject obj, int K)
        {
            string Command = obj["ResultSets"][0][K]["CMD"].ToString();
            string Id = obj["ResultSets"][0][K]["ID"].ToString();
            string DeviceId = obj["ResultSets"][0][K]["INTERFACENAME"].ToString();

            // With cmdtype READCARD, CinCmd uses only the read template and the device ID.
            string ResponseCardRead = SendText(Client, CinCmd(false, null, null, null, null, null, DeviceId, Command, null, "READCARD"));
            AddLog("Card Read Response = " + ResponseCardRead, (TextBox)WriteLog);
            // Control bytes 6, 2, 3, 5 and 0x15 are removed so that only the card data text is
            // stored.
            ResponseCardRead = ResponseCardRead.Replace('\x06'.ToString(), "");
            ResponseCardRead = ResponseCardRead.Replace('\x02'.ToString(), "");
            ResponseCardRead = ResponseCardRead.Replace('\x03'.ToString(), "");
            ResponseCardRead = ResponseCardRead.Replace('\x05'.ToString(), "");
            ResponseCardRead = ResponseCardRead.Replace('\x15'.ToString(), "");
            for (int i = 0; i < ResponseCardRead.Length; i++)
            {
                if (ResponseCardRead[i].ToString() == "")
                {
                    ResponseCardRead = ResponseCardRead.Remove(i, 1);
                }
            }
            Hotel_Interface_Cmd_Update(Id, 1.ToString(), HotelId, ResponseCardRead, loginToken);
        }

        /// <summary>
        /// Turns a row's check-in and check-out into the encoder's time and date fields, picks a
        /// key count, and sends a write or a copy. CMDTYPE is passed through, so a row whose type
        /// is READCARD or DELETECARD produces that command instead.
        /// </summary>
        public void CardWrite(Newtonsoft.Json.Linq.JObject obj, int K, bool CardCopy)
        {

            #region Vars
            


            // CIN and COUT must be text that DateTime.Parse accepts; nothing in this method
            // catches a parse failure.
            DateTime Cin = DateTime.Parse(obj["ResultSets"][0][K]["CIN"].ToString());

            DateTime Cout = DateTime.Parse(obj["ResultSets"][0][K]["COUT"].ToString());

            string RoomNo = obj["ResultSets"][0][K]["ROOMNO"].ToString();
            string DeviceId = obj["ResultSets"][0][K]["INTERFACENAME"].ToString();
            
            string Command = obj["ResultSets"][0][K]["CMD"].ToString();

            string CommandType = obj["ResultSets"][0][K]["CMDTYPE"].ToString();
            #endregion

            #region CIN

            // Month and day are padded to two digits and the year is cut to its last two, while
            // hour and minute are padded by the format string. For day 5 of month 3 this gives 05
            // and 03 plus the two year digits, and 9:07 becomes 0907.
            cinMonth = Cin.Month.ToString();

            cinYear = Cin.Year.ToString();

            cinDay = Cin.Day.ToString();

            cinHour = Cin.Hour.ToString("00");
            cinMinute = Cin.Minute.ToString("00");

            // A year shorter than four digits is kept as it is.
            if (cinYear.Length == 4)
            {
                cinYear = cinYear.Substring(2, 2);
            }
            if (cinMonth.Length == 1)
            {
                cinMonth = "0" + cinMonth;
            }

            if (cinDay.Length == 1)
            {
                cinDay = "0" + cinDay;
            }

            // The date is ordered day, month, year, six digits in all.
            CinStr = cinDay + cinMonth + cinYear;

            #endregion

            #region COUT

            coutHour = Cout.Hour.ToString("00");

            coutMinute = Cout.Minute.ToString("00");

            coutYear = Cout.Year.ToString();

            coutMont = Cout.Month.ToString();

            coutDay = Cout.Day.ToString();



            if (coutYear.Length == 4)
            {
                coutYear = coutYear.Substring(2, 2);
            }
            if (coutMont.Length == 1)
            {
                coutMont = "0" + coutMont;
            }

            if (coutDay.Length == 1)
            {
                coutDay = "0" + coutDay;
            }

            // Check-out uses the same day, month, year layout as check-in.
            CoutStr = coutDay + coutMont + coutYear;

            #endregion

            // An empty or non-numeric KEYCOUNT falls back to one key; a value such as 3 is used as
            // it is.
            if (string.IsNullOrEmpty(obj["ResultSets"][0][K]["KEYCOUNT"].ToString()))
            {
                IslenecekAnahtarSayisi = 1;
            }
            else
            {
                int keyCount;
                IslenecekAnahtarSayisi = int.TryParse(obj["ResultSets"][0][K]["KEYCOUNT"].ToString(), out keyCount) ? keyCount : 1;
            }

            // Times are passed as HHmm and dates as ddMMyy. CinCmd uses only the check-out pair,
            // for the [COUT] placeholder.
            string DoorLockResponse = SendText(Client, CinCmd(CardCopy, RoomNo, cinHour + cinMinute, coutHour + coutMinute, CinStr, CoutStr, DeviceId, Command, IslenecekAnahtarSayisi.ToString(), CommandType));

            // Any '³' characters in the reply are turned into '|' before it is split into fields.
            DoorLockResponse = DoorLockResponse.Replace('³', '|');

            string[] DoorResponseArr = DoorLockResponse.Split('|');

            // A reply counts as success when it splits into more than three fields, when it is
            // exactly the 6 byte, or when its first field is the 6 byte.
            bool SuccessFlag = (DoorResponseArr.Count() > 3 && DoorLockResponse != null)
                || (DoorLockResponse == '\x06'.ToString()) || (DoorResponseArr[0] == '\x06'.ToString());

            string id = obj["ResultSets"][0][K]["ID"].ToString();

            if (SuccessFlag)
            {
                // A bare 6 byte gives a plain success message; a longer reply is appended to that
                // message.
                if (DoorLockResponse == "\x06")
                {
                    ResponseMessage = "Kart Hazırlandı!";
                }
                else if (DoorLockResponse.Length > 1)
                {
                    ResponseMessage = "Kart Hazırlandı! Response = " + DoorLockResponse;
                }
                DoorLockResponse = DoorLockResponse.Replace('\x06'.ToString(), "ACK");
                DoorLockResponse = DoorLockResponse.Replace("\x02", "STX");
                DoorLockResponse = DoorLockResponse.Replace("\x03", "ETX");
                DoorLockResponse = DoorLockResponse.Replace("\x05", "ENQ");
                DoorLockResponse = DoorLockResponse.Replace('\x15'.ToString(), "NAK");

                // For read and delete commands, the converted reply itself is stored instead of
                // the success message.
                if (CommandType == "READCARD" || CommandType == "DELETECARD")
                {
                    ResponseMessage = DoorLockResponse;
                }
                // The stored message is cut to 500 characters.
                if (ResponseMessage.Length > 500)
                {
                    ResponseMessage =ResponseMessage.Substring(0, 500);
                }

                Hotel_Interface_Cmd_Update(id, 1.ToString(), HotelId, ResponseMessage, loginToken);

            }
            else
            {

                DoorLockResponse = DoorLockResponse.Replace('\x06'.ToString(), "ACK");
                DoorLockResponse = DoorLockResponse.Replace("\x02", "STX");
                DoorLockResponse = DoorLockResponse.Replace("\x03", "ETX");
                DoorLockResponse = DoorLockResponse.Replace("\x05", "ENQ");
                DoorLockResponse = DoorLockResponse.Replace('\x15'.ToString(), "NAK");

                // A failure reply longer than 500 characters is cut to its first 480 before the
                // failure prefix is added.
                if (DoorLockResponse.Length > 500)
                {
                    DoorLockResponse = DoorLockResponse.Substring(0, 480);
                }

                Hotel_Interface_Cmd_Update(id, 1.ToString(), HotelId, "Kart Hazırlanamadı! " + DoorLockResponse, loginToken);

            }
        }


        /// <summary>
        /// Returns false at once when IpAdress or Port is empty. Otherwise a missing or
        /// disconnected Client is replaced by a new TcpClient that connects to them. A non-numeric
        /// Port or a refused connection throws, is logged, and yields false.
        /// </summary>
        public bool Connect()
        {
            try
            {
                AddLog("Bağlantı sağlanıyor...", (TextBox)WriteLog);
                if (string.IsNullOrEmpty(IpAdress) || string.IsNullOrEmpty(Port))
                {
                    return false;
                }

                if (Client == null || !Client.Connected)
                {
                    Client = new TcpClient();
                    Client.Connect(IpAdress, Convert.ToInt32(Port));
                }

                if (!Client.Connected) Client.Connect(IpAdress, Convert.ToInt32(Port));

                if (Client.Connected)
                {
                    AddLog("Bağlantı sağlandı. Ip: " + IpAdress + " Port: " + Port, (TextBox)WriteLog);
                }
                else
                {
                    AddLog("Bağlantı sağlanamadı! Ip: " + IpAdress + " Port: " + Port, (TextBox)WriteLog);
                }

                return Client.Connected;
            }
            catch (Exception ex)
            {
                AddLog("Bağlantı Hatası " + ex.Message, (TextBox)WriteLog);
                return false;
            }
        }
        /// <summary>
        /// Builds the framed command bytes. The starting template comes from ReadExeIni with a
        /// built-in default, and for any cmdtype other than CIN a non-empty Cmd from the row
        /// replaces it. If any step throws, the current template is logged and null is returned.
        /// </summary>
        public byte[] CinCmd(bool CopyCard = false, string LOdaNO = "", string cintime = "", string couttime = "", string cindate = "", string coutdate = "", string DeviceId = "", string Cmd = "", string KeyCount = "", string cmdtype = "")
        {
            string result = ReadExeIni(HotelId.ToString(), "EASYPMS", "Kapı Kilit", "Kart Yazma Komutu", "|CN|[CLIENTID]||[ODANO]||||6|||[COUT]||||");

            try
            {
                if (cmdtype != "CIN")
                {
                    if (Cmd != "" && Cmd != null)
                    {
                        result = Cmd;
                    }
                }
                if (DeviceId != "")
                {
                    result = result.Replace("[CLIENTID]", DeviceId);
                }
                // KeyCount is parsed here. Null parses as 0, so no count is added, while text that
                // is not a number throws and ends in the null return. With KeyCount 3, the CN
                // marker becomes CN3.
                if (Convert.ToInt32(KeyCount) > 1)
                {
                    result = result.Replace("CN", "CN" + KeyCount);
                }
                // A copy changes the marker to CC, so CN3 from the step above becomes CC3.
                if (CopyCard)
                {
                    result = result.Replace("CN", "CC");
                    if (Convert.ToInt32(KeyCount) > 1)
                    {
                        result = result.Replace("CN", "CC" + KeyCount);
                    }
                }
                result = result.Replace("[ODANO]", LOdaNO);
                // [COUT] gets the time followed by the date, so 11:00 on day 7 of month 3 gives
                // 1100, then 0703, then the two year digits.
                result = result.Replace("[COUT]", couttime + coutdate);
                // Delete and read throw away the template built so far and load their own, so only
                // the client and, for delete, the room are filled in.
                if (cmdtype == "DELETECARD")
                {
                    result = ReadExeIni(HotelId.ToString(), "EASYPMS", "Kapı Kilit", "Kart Silme Komutu", "|CO|[CLIENTID]|[ODANO]|");
                    result = result.Replace("[CLIENTID]", DeviceId);
                    result = result.Replace("[ODANO]", LOdaNO);
                }
                if (cmdtype == "READCARD")
                {
                    result = ReadExeIni(HotelId.ToString(), "EASYPMS", "Kapı Kilit", "Kart Okuma Komutu", "|LT|[CLIENTID]|E|");
                    result = result.Replace("[CLIENTID]", DeviceId);
                }


                List<byte> cmds = new List<byte>();

                // Each '|'-separated field is UTF-8 encoded, and the fields are joined with a 0xB3
                // byte. A template that starts with '|' has an empty first field, so its bytes
                // start with 0xB3.
                byte[][] barr = result.Split('|').Select(s => Encoding.UTF8.GetBytes(s)).ToArray();
                for (int i = 0; i < barr.Length; i++)
                {
                    //ara karakterlerin eklenmesi gerekiyor
                    if (i != 0)
                    {
                        cmds.Add(0xB3);
                    }

                    for (int j = 0; j < barr[i].Length; j++)
                    {
                        cmds.Add(barr[i][j]);
                    }
                }

                // The order matters. The end byte 3 is added first, then Lrc is computed over
                // everything so far, including that 3 but not the start byte, and then 2 is
                // inserted at the front. The frame is 2, fields, 3, Lrc byte.
                cmds.Add(Convert.ToByte(3));
                cmds.Add(Lrc(cmds.ToArray()));
                cmds.Insert(0, Convert.ToByte(2));
                AddLog("CMD= " + result, (TextBox)WriteLog);
                return cmds.ToArray();

            }

            catch (Exception ex)
            {
                AddLog("Hata. Lütfen bildirin: " + ex.Message + " CinCmd: " + result, (TextBox)WriteLog);
            }
            return null;
        }
    }
}
