/*
 * Talks to an encoder over TCP using text commands of the form <START>…<END> for login, check-in,
 * copy, checkout and read. Each public operation records the reservation and command IDs in ResId
 * and CmdId, then sends through SendText. A background task started by Connect runs ClientOnRead,
 * which hands each received chunk to BrasscoKartDurumIsle. That handler uses the current ResId and
 * CmdId to store the card number with UpdateResName and to report the command, so a reply is
 * applied to whichever operation set them last. SendText waits on answerHandled, which the reader
 * sets after each handled chunk, for up to 60 seconds.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.IO.Ports;

namespace KapiKart.Models
{
    internal class Brassco : DoorLockBase, IZentatorDoorLock
    {
        /// <summary>
        /// Background reader running ClientOnRead. Connect starts a new one only when none exists
        /// or the previous one has completed, so a live reader is not duplicated by a later
        /// Connect.
        /// </summary>
        private Task task;
        /// <summary>
        /// Starts unsignalled. SendText resets it before writing and then waits on it, and the
        /// reader sets it after each chunk has been handled; as an AutoResetEvent, one Set releases
        /// one waiting sender.
        /// </summary>
        private readonly AutoResetEvent answerHandled = new AutoResetEvent(false);
        public string EncoderId { get; set; }
        public string IpAdress { get; set; }
        public string Port { get; set; }
        /// <summary>
        /// Must be a TextBox or null, since every AddLog call casts it.
        /// </summary>
        public object WriteLog { get; set; }

        public string icKilitDurumu { get; set; }

        #region SeriPort

        /// <summary>
        /// Reservation and command IDs of the latest operation. The reply handler reads them when
        /// data arrives, not when the command was sent.
        /// </summary>
        private string ResId { get; set; }
        private string CmdId { get; set; }

        /// <summary>
        /// Records the IDs before CardWrite sends &lt;COPY&gt;; CardWrite records them again from
        /// the same row.
        /// </summary>
        public void CardCopy(JObject obj, int K)
        {
            ResId = obj["ResultSets"][0][K]["RESID"].ToString();
            CmdId = obj["ResultSets"][0][K]["ID"].ToString();
            CardWrite(obj, K, true);
        }

        /// <summary>
        /// Sends &lt;CHECKOUT&gt; with ROOMNO as given, keeping any leading zero that CardWrite
        /// would drop. It then clears the card number and reports OK without looking at the reply.
        /// The &lt;CHECKOUT&gt;&lt;OK&gt; handler does the same clear and report, usually while
        /// SendText is still waiting.
        /// </summary>
        public void CardDelete(JObject obj, int K)
        {
            ResId = obj["ResultSets"][0][K]["RESID"].ToString();
            CmdId = obj["ResultSets"][0][K]["ID"].ToString();
            string _startCmd = "<START><CHECKOUT><" + obj["ResultSets"][0][K]["ROOMNO"].ToString() + "><END>";
            // No connection check precedes this call, unlike CardRead and CardWrite; SendText
            // itself reconnects when the client is disconnected.
            SendText(Client, _startCmd, null, null);
            UpdateResName(obj["ResultSets"][0][K]["RESID"].ToString(), "", true);
            Hotel_Interface_Cmd_Update(CmdId, 1.ToString(), HotelId, "OK", loginToken);
        }

        /// <summary>
        /// Requests the card contents. The data is shown and stored by the READALL handler, while
        /// this method reports OK as soon as SendText returns, whether or not a reply came within
        /// its wait.
        /// </summary>
        public void CardRead(JObject obj, int K)
        {
            string _startCmd = "<START><READALL><END>";
            ResId = obj["ResultSets"][0][K]["RESID"].ToString();
            CmdId = obj["ResultSets"][0][K]["ID"].ToString();
            if (!Client.Connected)
            {
                Connect();
            }
            SendText(Client, _startCmd, null, null);
            Hotel_Interface_Cmd_Update(CmdId, 1.ToString(), HotelId, "OK", loginToken);
        }

        /// <summary>
        /// Sends a check-in or copy command for row K. It reports a failed connection itself but
        /// otherwise leaves the command status to the reader, which reports OK only on a
        /// &lt;CHECKIN&gt;&lt;OK&gt; or &lt;COPY&gt;&lt;OK&gt; reply carrying a card number.
        /// </summary>
        public void CardWrite(JObject obj, int K, bool CardCopy)
        {
            if (!Client.Connected)
            {
                AddLog("Tcp bağlantısı sağlanıyor...", (TextBox)WriteLog);
                bool isSucces = Connect();
                if (!isSucces)
                {
                    Hotel_Interface_Cmd_Update(obj["ResultSets"][0][K]["ID"].ToString(), 1.ToString(), HotelId, "Cihaz bağlantısı sağlanamadı.", loginToken);
                    AddLog("Cihaz bağlantısı sağlanamadı. Lütfen tekrar kart basım işlemini yapınız. Ip: " + IpAdress + " Port: " + Port, (TextBox)WriteLog);
                    return;
                }
                else
                {
                    AddLog("Cihaz bağlantısı sağlandı. Ip: " + IpAdress + " Port: " + Port, (TextBox)WriteLog);
                }
            }

            string _startCmd = "";
            string GuestName = obj["ResultSets"][0][K]["GUESTNAME"].ToString();
            string RoomNo = obj["ResultSets"][0][K]["ROOMNO"].ToString();
            // Both dates are parsed with the current culture and sent in yyyy.MM.dd HH:mm form, so
            // minutes are kept for check-out as well as check-in. A parse failure throws out of
            // CardWrite, which has no catch.
            DateTime cinDate = DateTime.Parse(obj["ResultSets"][0][K]["CIN"].ToString());
            string checkInTime = cinDate.ToString("yyyy.MM.dd HH:mm");

            DateTime outGuestDate = DateTime.Parse(obj["ResultSets"][0][K]["COUT"].ToString());
            string checkOutTime = outGuestDate.ToString("yyyy.MM.dd HH:mm");
            ResId = obj["ResultSets"][0][K]["RESID"].ToString();
            CmdId = obj["ResultSets"][0][K]["ID"].ToString();

            if (CardCopy) _startCmd = "<COPY>";
            else _startCmd = "<CHECKIN>";

            // Removes one leading zero only, so "0105" becomes "105" and "0015" becomes "015". An
            // empty ROOMNO makes RoomNo[0] throw.
            if (RoomNo[0].ToString() == "0")
            {
                RoomNo = RoomNo.Substring(1, RoomNo.Length - 1);
            }
            // Only check-in names are cut to 20 characters; a copy sends the full guest name.
            if (!CardCopy)
            {
                if (GuestName.Length > 20)
                {
                    GuestName = GuestName.Substring(0, 20);
                }
            }

            _startCmd += "<" + GuestName + ">";
            _startCmd += "<" + RoomNo + ">";
            _startCmd += "<" + checkInTime + ">";
            // The last two fields come from the "Ic Kilit Durumu" and "Ortak Kapilar" settings,
            // with "1" and "1-2-3-4" as ReadExeIni's last arguments. A check-in thus reads
            // <START><CHECKIN><name><room><in><out><setting><doors><END>.
            _startCmd += "<" + checkOutTime + ">" + "<" + ReadExeIni(HotelId, "EASYPMS", "Kapi Kart", "Ic Kilit Durumu", "1") + ">" + "<" + ReadExeIni(HotelId, "EASYPMS", "Kapi Kart", "Ortak Kapilar", "1-2-3-4") + ">";
            _startCmd = "<START>" + _startCmd + "<END>";

            // SendText encodes with ASCII, so guest-name characters outside ASCII reach the
            // encoder as '?'.
            SendText(Client, _startCmd, null, null);
        }

        /// <summary>
        /// Opens the TCP connection when there is none, starts the reader task and sends the login
        /// command. It returns false when the client is not connected or when an exception is
        /// caught and logged.
        /// </summary>
        public bool Connect()
        {
            try
            {
                if (Client == null || !Client.Connected)
                {
                    // The TcpClient(host, port) constructor connects synchronously and throws when
                    // it cannot, and Convert.ToInt32 throws for a non-numeric Port; both end in
                    // the catch and give false.
                    Client = new TcpClient(IpAdress, Convert.ToInt32(Port));
                }
                if (Client.Connected)
                {
                    // A completed task means the previous reader loop has ended, so a fresh reader
                    // is started for this connection.
                    if (task == null || task.IsCompleted)
                    {
                        task = new Task(() => ClientOnRead(Client));
                        task.Start();
                    }

                    // The login is sent on every successful Connect, including reconnects made
                    // from SendText or from the reader loop. SendText logs it with the password
                    // masked.
                    string _startCmd = "<START><LOGIN><" + ReadExeIni(HotelId, "EASYPMS", "Kapi Kart", "Login Sifre", "LOGIN_PASSWORD") + "><END>";
                    // When Connect is called from outside the reader, this send waits for a
                    // handled reply before Connect returns.
                    SendText(Client, _startCmd, null, null);
                    AddLog("Bağlantı komutu gönderildi.", (TextBox)WriteLog);
                    return true;
                }
                else return false;
            }
            catch (Exception ex)
            {
                AddLog("Bağlantı sağlanamadı.. Ip: " + IpAdress + " Port: " + Port, (TextBox)WriteLog);
                AddLog(ex.Message, (TextBox)WriteLog);
                return false;
            }
        }

        /// <summary>
        /// Writes one command to the stream and, unless running on the reader task, blocks until
        /// the reader has handled a chunk or 60 seconds pass. A timeout is not reported, so the
        /// method returns as if answered. Errors are logged and rethrown to the caller.
        /// </summary>
        private void SendText(TcpClient client = null, String message = null, byte[] buffer = null, SerialPort serialPort = null)
        {
            try
            {
                byte[] bf;
                // Reconnects through Connect, which sends the login through this method before the
                // requested command is written.
                if (!client.Connected)
                {
                    bool IsSucces = Connect();
                    if (IsSucces)
                        client = Client;
                }
                if (client.Connected)
                {
                    // Bytes come from message as ASCII when it is given, but a non-null buffer
                    // overrides them.
                    if (message == null) { bf = buffer; }
                    else bf = System.Text.Encoding.ASCII.GetBytes(message);

                    NetworkStream stream = client.GetStream();
                    if (buffer != null)
                    {
                        bf = buffer;
                    }
                    // Reset before writing so a Set left over from an earlier reply does not
                    // release this wait at once.
                    answerHandled.Reset();
                    string logText = System.Text.Encoding.ASCII.GetString(bf);
                    // Any payload containing <LOGIN> is logged as a fixed masked string, so the
                    // password is not written to the log.
                    if (logText.Contains("<LOGIN>"))
                        logText = "<START><LOGIN><***><END>";
                    AddLog("Tcp Request: " + logText, (TextBox)WriteLog);
                    stream.Write(bf, 0, bf.Length);
                    // The reader, logging in again from its own loop, does not wait for the answer that only it reads.
                    if (Task.CurrentId != task.Id)
                        answerHandled.WaitOne(60000);
                }
                else
                {
                    AddLog("Tcp Bağlantı Başarısız.  ", (TextBox)WriteLog);
                    throw new Exception("Tcp Bağlantı Başarısız.");
                }
            }
            catch (Exception ex)
            {
                AddLog("Hata. Hata kodu =" + ex.Message, (TextBox)WriteLog);
                // The connection failure thrown above is logged twice, once as a plain line and
                // once by this handler, before it reaches the caller.
                throw;
            }
        }

        /// <summary>
        /// Reader loop run on the task started by Connect. The TcpClient branch polls the client
        /// for available data, logs each chunk, passes it to BrasscoKartDurumIsle and then sets
        /// answerHandled. Any exception is logged and ends the loop, which lets the next Connect
        /// start a new reader.
        /// </summary>
        private void ClientOnRead(TcpClient client = null, SerialPort SP = null)
        {
            if (SP != null)
            {
            }
            else if (client != null)
            {
                if (!client.Connected)
                {
                    Connect();
                    client = Client;
                }
                try
                {
                    AddLog("ClientOnRead devrede", (TextBox)WriteLog);

                    NetworkStream stream;
                    if (client.GetStream() != null)
                    {
                        stream = client.GetStream();
                    }
                    else
                        return;

                    if (!stream.CanRead)
                        return;

                    while (true)
                    {
                        // Checks the shared Client, not the local copy, and reconnects when it has
                        // dropped. The new login is then sent from this task, which is why
                        // SendText skips its wait here.
                        if (!Client.Connected)
                        {
                            Connect();
                            client = Client;
                        }
                        stream = client.GetStream();
                        if (client.GetStream() != null)
                        {
                            if (client.ReceiveBufferSize > 0)
                            {
                                byte[] data = new byte[client.ReceiveBufferSize];

                                // DataAvailable does not block, so the loop keeps polling while no
                                // data is pending.
                                if (stream.DataAvailable)
                                {
                                    // One read takes up to ReceiveBufferSize bytes, so a chunk may
                                    // hold part of a reply or several replies, and it is handled
                                    // as one string.
                                    int bytes = stream.Read(data, 0, client.ReceiveBufferSize);
                                    string responseData = System.Text.Encoding.ASCII.GetString(data, 0, bytes);
                                    AddLog("Tcp Response: " + responseData, (TextBox)WriteLog);
                                    BrasscoKartDurumIsle(responseData);
                                    // Set only after the handler returns, so a sender waiting in
                                    // SendText is released only after any message box or
                                    // one-second pause in the handler.
                                    answerHandled.Set();
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    AddLog(ex.Message, (TextBox)WriteLog);
                }
            }
        }

        /// <summary>
        /// Handles one received chunk. The checks are independent, so a chunk containing several
        /// markers runs each matching branch. Error replies are only logged and do not update the
        /// command status.
        /// </summary>
        public void BrasscoKartDurumIsle(string s)
        {
            try
            {
                if (s.Contains("<ERR>"))
                    if (s.Contains("<ERR><-18>"))
                    {
                        AddLog(s, (TextBox)WriteLog);
                    }
                    else
                    {
                        AddLog("İşlem gerçekleşmedi. Hata = " + s, (TextBox)WriteLog);
                    }
                if (s.Contains("<CHECKIN><OK>"))
                {
                    // Strips the markers and brackets to leave the card number, so
                    // "<CHECKIN><OK><A1B2>" becomes "A1B2". Text beyond these markers stays in the
                    // result.
                    string newCardStr = s.Replace("<CHECKIN><OK>", "");
                    newCardStr = newCardStr.Replace("<CHECKIN<OK", "");
                    newCardStr = newCardStr.Replace("CHECKIN", "");
                    newCardStr = newCardStr.Replace("OK", "");
                    newCardStr = newCardStr.Replace("<", "");
                    newCardStr = newCardStr.Replace(">", "");
                    AddLog("New Card No: " + newCardStr, (TextBox)WriteLog);
                    // An empty result, such as a bare <CHECKIN><OK>, stores nothing and does not
                    // report the command.
                    if (newCardStr != "")
                    {
                        UpdateResName(ResId, newCardStr, false);
                        AddLog("Anahtar kullanıma hazır!", (TextBox)WriteLog);
                        Hotel_Interface_Cmd_Update(CmdId, 1.ToString(), HotelId, "OK", loginToken);
                        Thread.Sleep(1000);
                    }
                }
                // Same extraction as for check-in, using the COPY markers.
                if (s.Contains("<COPY><OK>"))
                {
                    string cstr = s.Replace("<COPY><OK>", "");
                    cstr = cstr.Replace("<COPY<OK", "");
                    cstr = cstr.Replace("COPY", "");
                    cstr = cstr.Replace("OK", "");
                    cstr = cstr.Replace("<", "");
                    cstr = cstr.Replace(">", "");
                    AddLog("Copy Card No: " + cstr, (TextBox)WriteLog);
                    if (cstr != "")
                    {
                        UpdateResName(ResId, cstr, false);
                        AddLog("Anahtar kullanıma hazır!", (TextBox)WriteLog);
                        Hotel_Interface_Cmd_Update(CmdId, 1.ToString(), HotelId, "OK", loginToken);
                        Thread.Sleep(1000);
                    }
                }
                if (s.Contains("<CHECKOUT><OK>"))
                {
                    AddLog("Kart silindi", (TextBox)WriteLog);
                    Hotel_Interface_Cmd_Update(CmdId, 1.ToString(), HotelId, "OK", loginToken);
                    UpdateResName(ResId, "", true);
                }
                if (s.Contains("<READALL><OK>"))
                {
                    string rdStr = "";
                    string rdGuest = "";
                    string rdIn = "";
                    string rdOut = "";
                    string rdRoomNo = "";
                    // Splits on '<' and numbers the parts from 1, so the first part is whatever
                    // precedes the first '<' (empty when the reply starts with it). Parts 4 to 8
                    // become the card number, guest, room, check-in and check-out.
                    string[] rslt = s.Split('<');
                    int sayac = 0;
                    string st = "";
                    // Fewer than 7 parts shows "Blank Card"; exactly 7 parts fills every field
                    // except check-out.
                    if (rslt.Count() >= 7)
                    {
                        foreach (string d in rslt)
                        {
                            sayac++;
                            if (sayac == 4)
                            {
                                rdStr = d.Replace(">", "").Replace("<", "");
                            }
                            if (sayac == 5)
                            {
                                rdGuest = d.Replace(">", "").Replace("<", "");
                            }
                            if (sayac == 6)
                            {
                                rdRoomNo = d.Replace(">", "").Replace("<", "");
                            }
                            if (sayac == 7)
                            {
                                rdIn = d.Replace(">", "").Replace("<", "");
                            }
                            if (sayac == 8)
                            {
                                rdOut = d.Replace(">", "").Replace("<", "");
                            }
                        }
                        st = "Oda No: " + rdRoomNo + "\r\n" + "------------------\r\n" + "Guest Name: " + rdGuest + "\r\n" + "------------------\r\n" + "CheckIn Time: " + rdIn + "\r\n" + "------------------\r\n" + "CheckOut Time:" + rdOut + "\r\n" + "------------------\r\n";
                    }
                    else
                    {
                        st = "Blank Card";
                    }

                    // The message box runs on the reader thread and blocks it, so no further
                    // replies are read and answerHandled stays unset until the user closes it.
                    MessageBox.Show(st);
                    AddLog("Read Card No: " + rdStr, (TextBox)WriteLog);
                    // The card number is stored only when one was found; the command is reported
                    // OK either way.
                    if (rdStr != "")
                    {
                        UpdateResName(ResId, rdStr, false);
                    }
                    Hotel_Interface_Cmd_Update(CmdId, 1.ToString(), HotelId, "OK", loginToken);
                }
            }
            catch (Exception ex)
            {
                // Exception text longer than 499 characters is cut to 499 and reported against the
                // current CmdId.
                string message = ex.Message.Length > 499 ? ex.Message.Substring(0, 499) : ex.Message;
                Hotel_Interface_Cmd_Update(CmdId, 1.ToString(), HotelId, message, loginToken);
            }
        }

        /// <summary>
        /// Looks up every RES_NAME row of the reservation and posts an update setting CARDNO on
        /// each. The ResId parameter hides the property of the same name, so the caller chooses the
        /// reservation. An empty response or a TotalCount of 0 ends the method without updates.
        /// </summary>
        public void UpdateResName(string ResId, string CardNO, bool delete = false)
        {
            // JsonConvert.ToString quotes and escapes ResId and CardNO, while loginToken is placed
            // between quotes as it stands. One page of up to 9999 rows is requested.
            string _getSELECTJson = post(@"{""Action"":""Select"",
                ""Object"":""RES_NAME"",
                ""Select"":[""ID"",""RESID"",""CARDNO""],
                ""Where"": [{ ""Column"":""RESID"", ""Operator"":""="" , ""Value"": " + JsonConvert.ToString(ResId) + @" }],         
                ""Paging"":{""Current"":1,""ItemsPerPage"":9999},
                ""TotalCount"": true,
                ""LoginToken"":""" + loginToken + @"""}", null, "", "application/json");

            JObject jo = JObject.Parse(_getSELECTJson);
            if (jo == null)
            {
                return;
            }
            if (jo.Count == 0)
            {
                return;
            }
            JToken totalCount = jo["TotalCount"];
            if ((int)totalCount == 0)
            {
                return;
            }

            string _getJson = "";
            // Runs TotalCount times, indexing rows of the first result set. A failed single update
            // is logged and the loop continues.
            for (int i = 0; i <= (int)totalCount - 1; i++)
            {
                // With delete set, every row gets an empty CARDNO whatever was passed.
                if (delete)
                {
                    CardNO = "";
                }
                // Values are cut to 50 characters before NUL characters are removed, so a
                // 60-character value keeps its first 50, minus any NULs among them.
                if (CardNO.Length > 50)
                {
                    CardNO = CardNO.Substring(0, 50);
                }
                CardNO = CardNO.Replace("\0", "");
                _getJson = post(@"{
                                      ""Action"":""Update"",
                                      ""Object"":""RES_NAME"",
                                      ""Row"":{""ID"":""" + jo["ResultSets"][0][i]["ID"].ToString() + @""", ""CARDNO"":" + JsonConvert.ToString(CardNO) + @"},
                                      ""SelectAfterUpdate"": [""HOTELID""],                       
                                      ""LoginToken"":""" + loginToken + @"""}", null, "", "application/json");
                JObject jjo = JObject.Parse(_getJson);
                if ((bool)jjo["Success"])
                {
                    AddLog(jo["ResultSets"][0][i]["ID"].ToString() + " Id'li kişi için kart bilgisi güncellendi", (TextBox)WriteLog);
                }
                else
                {
                    AddLog(jo["ResultSets"][0][i]["ID"].ToString() + " Id'li kişi için kart bilgisi güncellenemedi. Nedeni: " + jjo["Message"]?.ToString(), (TextBox)WriteLog);
                }
            }
        }
        #endregion SeriPort
    }
}
