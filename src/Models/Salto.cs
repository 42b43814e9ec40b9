/*
 * Runs hotel door-lock card jobs. Each job is one JSON record at ResultSets[0][K]. A job goes out
 * either as a framed text command over a TCP connection to an encoder, or, for mobile keys, as
 * HTTP calls to a lock web service that uses bearer tokens. Each Card* method reads its record,
 * builds and sends the request, then reports the outcome for that record ID through
 * Hotel_Interface_Cmd_Update. Connect must run first: it decides between TCP and web service from
 * configuration and opens the TcpClient that SendText uses. The date fields, key count, URLs and
 * tokens are shared instance state, and each call overwrites them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.IO.Ports;
using System.Net;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;

namespace KapiKart.Models
{
    public class Salto : DoorLockBase, IZentatorDoorLock
    {
        /// <summary>
        /// CardWrite fills these from the record's CIN and COUT on every call. They hold the time
        /// and date parts as text: hour and minute as two digits, day and month padded to two
        /// digits, and the year cut to its last two digits.
        /// </summary>
        private string cinMonth;
        private string cinYear;
        private string cinDay;
        private string cinHour;
        private string cinMinute;

        /// <summary>
        /// This is a field, not a local, so it keeps its value from one CardWrite call to the next
        /// until it is assigned again.
        /// </summary>
        private string ResponseMessage;

        private string coutHour;
        private string coutMinute;
        private string coutYear;
        private string coutMont;
        private string coutDay;

        Task tsk; 

        /// <summary>
        /// Only Connect sets this, from whether the web-service URL is configured. CardWrite and
        /// CardDelete read it to choose between the web service and TCP, so until Connect runs it
        /// stays false and every job goes over TCP.
        /// </summary>
        private bool UseWebService;

        public Salto()
        {
             
        }

        /// <summary>
        /// Each log call casts this to TextBox, so it must hold a TextBox or be null.
        /// </summary>
        public object WriteLog { get; set; }

        /// <summary>
        /// Holds the check-in date as ddMMyy text. CardWrite builds it and passes it into the
        /// command as part of [CIN].
        /// </summary>
        public string CinStr { get; private set; }

        public string CoutStr { get; private set; }

        /// <summary>
        /// Holds the number of keys to encode for the current CardWrite job. The value is 1 when
        /// KEYCOUNT is empty or not an integer.
        /// </summary>
        public int IslenecekAnahtarSayisi { get; private set; }

        public string EncoderId { get; set; }

        public string IpAdress { get; set; }

        public string Port { get; set; }

        public string SaltoWebServiceAdress { get; set; }
        public string SaltoWebServiceCinAdress { get; set; }
        public string SaltoWebServiceCoutAdress { get; set; }

        public string SaltoWebServiceCopyCardAdress { get; set; }

        public string SaltoWebServiceConnectAdress { get; set; }

        public string SaltoUserName { get; set; }

        public string SaltoPassword { get; set; }

        /// <summary>
        /// SaltoWebServiceConnect sets these from the token response. The phone check-in and
        /// check-out calls send access_token as a Bearer header.
        /// </summary>
        private string access_token { get; set; }

        private string expires_in { get; set; }

        private string token_type { get; set; }

        private string refresh_token { get; set; }

        
        
        /// <summary>
        /// A copy runs the same path as a write. The flag turns the TCP command into its copy form,
        /// or sends the web-service request to the copy endpoint.
        /// </summary>
        public void CardCopy(JObject obj, int K)
        {
            CardWrite(obj, K, true);
        }

        /// <summary>
        /// Deletes or checks out a room's key. With the web service on, this is a room check-out;
        /// otherwise a delete frame goes to the encoder and the reply is judged by its first
        /// character.
        /// </summary>
        public void CardDelete(JObject obj, int K)
        {
            string CMD = obj["ResultSets"][0][K]["CMD"].ToString();
            string ID = obj["ResultSets"][0][K]["ID"].ToString();
            string ROOMNO = obj["ResultSets"][0][K]["ROOMNO"].ToString();
            string INTERFACENAME = obj["ResultSets"][0][K]["INTERFACENAME"].ToString();

            // The web-service path reports its own result through SaltoPhoneCout, so it makes no
            // update of its own here.
            if (UseWebService) 
            {
                AddLog("Cout komutu gönderildi...", (TextBox)WriteLog);
                SaltoPhoneCout(obj["ResultSets"][0][K]["ROOMNO"].ToString(), obj["ResultSets"][0][K]["ID"].ToString());
            }
            else
            {
                string res = SendText(Client, CinCmd(
                            LOdaNO: ROOMNO,
                            DeviceId: INTERFACENAME,
                            Cmd: CMD,
                            KeyCount: null,
                            cmdtype: "DELETECARD"
                            )) ?? "";

                // Success means the reply starts with ACK (0x06). A null reply becomes "" through
                // ??, so it counts as a failure. On failure, any NAK (0x15) characters in the
                // stored text are written out as "NAK".
                Hotel_Interface_Cmd_Update(ID, "1", HotelId, res.StartsWith("\x06") ? "OK" : "Kart Silinemedi! " + res.Replace("\x15", "NAK"), loginToken);
            }
        }

        /// <summary>
        /// Sends a read-card frame and stores the encoder's reply, with framing control characters
        /// taken out, as the job's result.
        /// </summary>
        public void CardRead(JObject obj, int K)
        {
            string CMD = obj["ResultSets"][0][K]["CMD"].ToString();
            string ID = obj["ResultSets"][0][K]["ID"].ToString();
            string ROOMNO = obj["ResultSets"][0][K]["ROOMNO"].ToString();
            string INTERFACENAME = obj["ResultSets"][0][K]["INTERFACENAME"].ToString();

            string res = SendText(Client, CinCmd(
                            LOdaNO: ROOMNO,
                            DeviceId: INTERFACENAME,
                            Cmd: CMD,
                            KeyCount: null,
                            cmdtype: "READCARD"
                            ));
            AddLog("Card Read Response = " + res, (TextBox)WriteLog);

            // Takes out ACK, STX, ETX, ENQ and NAK, so that only the readable card data reaches
            // the stored result.
            res = res.Replace("\x06", "");
            res = res.Replace("\x02", "");
            res = res.Replace("\x03", "");
            res = res.Replace("\x05", "");
            res = res.Replace("\x15", "");

            for (int i = 0; i < res.Length; i++)
            {
                if (res[i].ToString() == "")
                {
                    res = res.Remove(i, 1);
                }
            }

            Hotel_Interface_Cmd_Update(ID, "1", HotelId, res, loginToken);

        }

        /// <summary>
        /// Turns a check-in record into a key-encoding job. The job becomes a phone key when the
        /// record has a phone number and the web service is on; otherwise it becomes a TCP encoder
        /// command.
        /// </summary>
        public void CardWrite(JObject obj, int K, bool CardCopy = false)
        {
            string Phone = obj["ResultSets"][0][K]["PHONE"].ToString();

            // DateTime.Parse uses the current culture, so CIN and COUT must be in a form that
            // culture accepts, or the method throws.
            DateTime CIN = DateTime.Parse(obj["ResultSets"][0][K]["CIN"].ToString());
            DateTime COUT = DateTime.Parse(obj["ResultSets"][0][K]["COUT"].ToString());
            string roomNo = obj["ResultSets"][0][K]["ROOMNO"].ToString();
            string interfaceName = obj["ResultSets"][0][K]["INTERFACENAME"].ToString();
            string CMD = obj["ResultSets"][0][K]["CMD"].ToString();
            string CMDTYPE = obj["ResultSets"][0][K]["CMDTYPE"].ToString();
            cinMonth = CIN.Month.ToString();
            cinYear = CIN.Year.ToString();
            cinDay = CIN.Day.ToString();
            cinHour = CIN.Hour.ToString("00");
            cinMinute = CIN.Minute.ToString("00");

            // For example, day 5 and month 3 of a year ending in 31 become "05", "03" and "31", so
            // CinStr is "050331". A check-in hour of 9 and minute of 7 give cinHour + cinMinute =
            // "0907".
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

            CinStr = cinDay + cinMonth + cinYear;

            coutHour = COUT.Hour.ToString("00");
            coutMinute = COUT.Minute.ToString("00");
            coutYear = COUT.Year.ToString();
            coutMont = COUT.Month.ToString();
            coutDay = COUT.Day.ToString();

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

            CoutStr = coutDay + coutMont + coutYear;

            string res="";

            // A missing or empty KEYCOUNT defaults to one key. Text that does not parse as an
            // integer, such as "two", also falls back to 1 through TryParse.
            if (obj["ResultSets"][0][K]["KEYCOUNT"].ToString() == null || obj["ResultSets"][0][K]["KEYCOUNT"].ToString() =="")
            {
                this.IslenecekAnahtarSayisi = 1;
            }
            else
            {
                int keyCount;
                this.IslenecekAnahtarSayisi = int.TryParse(obj["ResultSets"][0][K]["KEYCOUNT"].ToString(), out keyCount) ? keyCount : 1;
            }

            // The web service gets the raw CIN and COUT strings and formats them itself. The
            // ddMMyy fields built above are only used by the TCP command.
            if (!string.IsNullOrEmpty(Phone) && UseWebService)
            {
                SaltoPhoneCin(roomNo, Phone,  obj["ResultSets"][0][K]["CIN"].ToString(),
                    obj["ResultSets"][0][K]["COUT"].ToString(), 
                    obj["ResultSets"][0][K]["ID"].ToString(),
                    CardCopy);
            }
            else
            {
                // The [CIN] placeholder gets time then date: "0907" + "050331" becomes
                // "0907050331".
                res = SendText(Client, CinCmd(CardCopy, roomNo, cinHour + cinMinute,
                coutHour + coutMinute, this.CinStr, this.CoutStr, interfaceName, CMD, this.IslenecekAnahtarSayisi.ToString(), CMDTYPE));

                // CinCmd joins fields with byte 179 rather than '|'. Turning '³' back into '|'
                // lets the reply be split into fields the same way the command was built.
                res = res.Replace('³', '|');

                string[] Answer = res.Split('|');

                // The reply counts as an answer when it has more than three fields, when it is
                // exactly ACK, or when its first field is ACK. Anything else is stored as a
                // failure along with the raw reply.
                bool ResponseIfAny = Answer.Count() > 3 && res != null || 
                    (res == "\x06") || Answer[0] == "\x06";
                string CmdId = obj["ResultSets"][0][K]["ID"].ToString();

                if (ResponseIfAny)
                {
                    if (res == "\x06")
                    {
                        ResponseMessage = "Kart Hazırlandı!";
                    }
                    else if (res.Length > 1)
                    {
                        ResponseMessage = "Kart Hazırlandı! Response = " + res;

                        // For read and delete jobs the raw reply itself is the useful result, so
                        // it replaces the success text.
                        if (CMDTYPE == "READCARD" || CMDTYPE == "DELETECARD")
                        {
                            ResponseMessage = res;
                        }
                    }

                    res = res.Replace("\x06", "ACK");
                    res = res.Replace("\x02", "STX");
                    res = res.Replace("\x03", "ETX");
                    res = res.Replace("\x05", "ENQ");
                    res = res.Replace("\x15", "NAK");

                    // The stored message is capped at 500 characters.
                    if (ResponseMessage.Length > 500)
                    {
                        ResponseMessage = ResponseMessage.Substring(0, 500);
                    }

                    

                    Hotel_Interface_Cmd_Update(CmdId, "1", HotelId,ResponseMessage , loginToken);
                }
                else
                {
                    // The raw reply is cut to 480 characters when it exceeds 500, which keeps the
                    // "Kart Hazırlanamadı! " prefix plus reply within about 500 characters.
                    if (res.Length > 500)
                    {
                        res = res.Substring(0, 480);
                    }

                    Hotel_Interface_Cmd_Update(CmdId, "1", HotelId, "Kart Hazırlanamadı! "+res, loginToken);
                }
            }
            
        }

        
        /// <summary>
        /// Builds one encoder frame from a '|'-separated template: STX, then the fields joined by
        /// byte 179, then ETX, then the byte Lrc returns. Returns null after logging when any step
        /// throws, for example when KeyCount is non-numeric text.
        /// </summary>
        public byte[] CinCmd(bool CopyCard = false, string LOdaNO = "", string cintime = "",
            string couttime = "", string cindate = "", string coutdate = "", string DeviceId = "", string Cmd = "", string KeyCount = "", string cmdtype = "")
        {
            // The write template comes from per-hotel configuration, with a built-in default.
            // [CLIENTID], [ODANO], [CIN] and [COUT] are the placeholders filled in below.
            string CinCommand = ReadExeIni(HotelId.ToString(), "EASYPMS", "Kapı Kilit", "Kart Yazma Komutu", "|CN|[CLIENTID]|E|[ODANO]||||||[CIN]|[COUT]|||||1|"); 

            try
            {
                // For any cmdtype other than "CIN", a non-empty CMD from the record takes the
                // place of the configured template.
                if (cmdtype != "CIN")
                {
                    if(Cmd != "" && Cmd != null)
                    {
                        CinCommand = Cmd;
                    }
                }

                // An empty device ID falls back to the configured Client ID, whose default is "1".
                if (DeviceId != "")
                {
                    CinCommand = CinCommand.Replace("[CLIENTID]", DeviceId);
                }
                else
                {
                    CinCommand = CinCommand.Replace("[CLIENTID]", ReadExeIni(HotelId.ToString(), "EASYPMS", "Kapı Kilit", "Client ID", "1"));

                }

                // Convert.ToInt32 turns null into 0, so reads and deletes leave the template
                // alone, while "" throws and lands in the catch. With KeyCount "3", every "CN" in
                // the template becomes "CN3".
                if (Convert.ToInt32(KeyCount) > 1)
                {
                    CinCommand = CinCommand.Replace("CN", "CN" + KeyCount);
                }

                // Copy mode renames the command code: "CN" becomes "CC", and a count set above
                // turns "CN3" into "CC3".
                if (CopyCard)
                {
                    CinCommand = CinCommand.Replace("CN", "CC");

                    if (Convert.ToInt32(KeyCount) > 1)
                    {
                        CinCommand = CinCommand.Replace("CN", "CC" + KeyCount);
                    }
                }


                CinCommand = CinCommand.Replace("[ODANO]", LOdaNO);
                // Time comes before date here, so [CIN] becomes HHmm followed by ddMMyy, which is
                // ten digits.
                CinCommand = CinCommand.Replace("[CIN]", cintime + cindate);
                CinCommand = CinCommand.Replace("[COUT]", couttime + coutdate);

                // Delete and read jobs throw away everything built above and start from their own
                // configured templates. Those templates use DeviceId as it was passed in, with no
                // Client ID fallback.
                if (cmdtype == "DELETECARD")
                {
                    CinCommand = ReadExeIni(HotelId.ToString(), "EASYPMS", "Kapı Kilit", "Kart Silme Komutu", "|CP|[CLIENTID]|[ODANO]|");
                    CinCommand = CinCommand.Replace("[CLIENTID]", DeviceId);
                    CinCommand = CinCommand.Replace("[ODANO]", LOdaNO);
                }
                if (cmdtype == "READCARD")
                {
                    CinCommand = ReadExeIni(HotelId.ToString(), "EASYPMS", "Kapı Kilit", "Kart Okuma Komutu", "|LT|[CLIENTID]|E|");
                    CinCommand = CinCommand.Replace("[CLIENTID]", DeviceId);
                }

                List<byte> command = new List<byte>();
                // For example, "|CN|7|E|101|" splits into "", "CN", "7", "E", "101" and "". The
                // empty first and last fields mean the frame both starts and ends its field list
                // with a 179 separator.
                byte[][] ToSend = CinCommand.Split('|').Select(s => Encoding.UTF8.GetBytes(s)).ToArray();

                for (int i = 0; i < ToSend.Length; i++)
                {
                    if (i != 0)
                    {
                        command.Add(179);
                    }
                    for (int j = 0; j < ToSend[i].Length; j++)
                    {
                        command.Add(ToSend[i][j]);

                    }

                }
                // ETX is added before the checksum, so Lrc covers everything from the first field
                // byte through ETX.
                command.Add(3);

                command.Add(Lrc(command.ToArray()));

                // STX goes in only after the checksum has been computed, so it is left out of the
                // checksum.
                command.Insert(0, 2);

                AddLog("CMD= " + CinCommand, (TextBox)WriteLog);
                return command.ToArray();

            }
            catch (Exception E)
            {
                AddLog("Hata. Lütfen bildirin: " + E.Message + " CinCmd: " + CinCommand, (TextBox)WriteLog);
            }

            return null;
        }

        /// <summary>
        /// Sets the transport mode from configuration and makes sure a TCP connection to the
        /// encoder is open. Returns whether the client is connected, or false when any step throws.
        /// </summary>
        public bool Connect()
        {
            try
            {
                AddLog("Bağlantı sağlanıyor...", (TextBox)WriteLog);
                // A non-empty configured URL switches card writes with a phone number, and all
                // deletes, to the web service.
                UseWebService = !string.IsNullOrEmpty(ReadExeIni(HotelId, "EASYPMS", "DOORLOCK", "Salto Web Service Url", ""));
                this.SaltoWebServiceAdress = null;
                if (!string.IsNullOrEmpty(this.SaltoWebServiceAdress))
                {
                    if (SaltoWebServiceConnect("",""))
                        return true;
                    return false;
                }
                else
                {
                    // Without both an address and a port no connection is tried. A port that is
                    // not numeric makes Convert.ToInt32 throw, and the catch then returns false.
                    if (string.IsNullOrEmpty(this.IpAdress) || string.IsNullOrEmpty(this.Port))
                        return false;

                    // A client that exists but is disconnected is replaced with a new one rather
                    // than reconnected, since a TcpClient that has been closed cannot be reused.
                    if (this.Client == null || !Client.Connected)
                    {
                        this.Client = new TcpClient();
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

                    return this.Client.Connected;
                }
                
            }
            catch (Exception e)
            {
                AddLog("Bağlantı Hatası " + e.Message, (TextBox)WriteLog);
                return false;
            }
        }

        

        /// <summary>
        /// Issues a mobile key through the web service. It normalises the phone number, gets a
        /// fresh token, posts check-in or copy-key JSON, and reports "OK" on an empty response or
        /// the service's Message text otherwise.
        /// </summary>
        public void SaltoPhoneCin(string RoomNo, string PhoneNumber, string CinTime,
            string CoutTime, string CmdId, bool Copy = false)
        {
            // A number that the phone library cannot parse ends the job at once with a stored
            // error. No request is sent.
            try{
                PhoneNumber = ParsePhoneNumber(PhoneNumber);
            }
            catch(Exception e)
            {
                AddLog("Telefon numarası formatı geçersiz! " + e.Message, (TextBox)WriteLog);
                Hotel_Interface_Cmd_Update(CmdId, "1", HotelId, "Telefon numarası formatı geçersiz! Telefon numarası: "+ PhoneNumber, loginToken);
                return;
            }

            // A new token is fetched on every call, and the thread then waits two seconds before
            // the request.
            SaltoWebServiceConnect("", "");
            Thread.Sleep(2000);

            // Times are sent as yyyy-MM-ddTHH:mm with the seconds forced to ":00", so any seconds
            // in the record are dropped.
            CinTime = DateTime.Parse(CinTime).ToString("yyyy-MM-ddTHH:mm") + ":00";
            CoutTime = DateTime.Parse(CoutTime).ToString("yyyy-MM-ddTHH:mm")+":00";

            string posJsonData =
                        $@"{{
                        ""arrivalDateTime"": ""{ CinTime}"", 
                        ""departureDateTime"": ""{ CoutTime}"",
                        ""displayText"": """",
                        ""gpf"": """",
                        ""onlineAuthorizationCodes"": [],
                        ""optionalPermissionList"": [],
                        ""phoneNumber"": ""{ PhoneNumber}"",
                        ""returnErrorIfAnyRoomOccupied"": true,
                        ""returnErrorIfConflictWithPreeditedKey"": true,
                        ""roomName"": ""{ RoomNo}"",
                        ""secondaryRoomList"": []
                        }}";



            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Authorization", "Bearer " + access_token);

            // The base URL comes from configuration only when it is not already set. The endpoint
            // path is then appended to it.
            if (this.SaltoWebServiceAdress == null || this.SaltoWebServiceAdress == ""){
                this.SaltoWebServiceAdress = ReadExeIni(HotelId, "EASYPMS", "DOORLOCK", "Salto Web Service Url", "http://192.168.1.10:8100");
            }
            SaltoWebServiceCinAdress = this.SaltoWebServiceAdress + "/rpc/DoHotelCheckInByJustINMobile";

            if (string.IsNullOrEmpty(this.SaltoWebServiceAdress))
            {
                AddLog("Salto Web Service Adresi dolu olmalıdır!",(TextBox)WriteLog);
                return;
            }
             

            // The copy request uses a smaller payload, without gpf or the two returnError flags,
            // and is posted to the copy-key endpoint instead.
            if (Copy)
            {
                posJsonData =
                   $@"{{""roomName"":""{ RoomNo}"",
                ""secondaryRoomList"":[],
                ""optionalPermissionList"":[],
                ""arrivalDateTime"":""{ CinTime }"",
                ""departureDateTime"":""{ CoutTime }"",
                ""phoneNumber"":""{ PhoneNumber}"",
                ""displayText"":"""",
                ""onlineAuthorizationCodes"":[]
                    }}";
                this.SaltoWebServiceCopyCardAdress = this.SaltoWebServiceAdress + "/rpc/EditGuestCopyKeyByJustINMobile";
            }

            string jsonstring = "";

            if (Copy == true)
            {
                jsonstring = post(posJsonData, headers, this.SaltoWebServiceCopyCardAdress, "application/json");
            }
            else
            {
                jsonstring = post(posJsonData, headers, this.SaltoWebServiceCinAdress, "application/json");
            }
            
            // Success is read as an empty body. Any body is treated as an error object, and its
            // Message is stored as the result.
            if (jsonstring == null || jsonstring == "")
            {
                Hotel_Interface_Cmd_Update(CmdId, "1", HotelId, "OK", loginToken);
            }
            else
            {
                // JObject.Parse throws on a body that is not JSON. Nothing here catches that, so
                // the exception goes up to the caller.
                dynamic result = JObject.Parse(jsonstring);
                string mesaj = result.Message ?? "";
                AddLog("Cin Error Message: " + mesaj, (TextBox)WriteLog);
                AddLog("Cin Error Content: " + jsonstring, (TextBox)WriteLog);
                AddLog("SaltoWebServiceAdress: " + SaltoWebServiceAdress,(TextBox)WriteLog);
                AddLog("Hata access_token: " + (string.IsNullOrEmpty(access_token) ? "" : "****"), (TextBox)WriteLog);
                Hotel_Interface_Cmd_Update(CmdId, "1", HotelId, mesaj, loginToken);
            }
        }

        /// <summary>
        /// Checks a room out through the web service with the same token, wait and result rules as
        /// SaltoPhoneCin.
        /// </summary>
        public void SaltoPhoneCout(string RoomNo, string CmdId)
        {
            if (this.SaltoWebServiceAdress == null || this.SaltoWebServiceAdress == "")
            {
                this.SaltoWebServiceAdress = ReadExeIni(HotelId, "EASYPMS", "DOORLOCK",  "Salto Web Service Url", "http://192.168.1.10:8100");
            }
            SaltoWebServiceCoutAdress = this.SaltoWebServiceAdress + "/rpc/DoHotelCheckOut";

            SaltoWebServiceConnect("", "");
            Thread.Sleep(2000);


            Dictionary<string, string> headers = new Dictionary<string, string>();

            headers.Add("Authorization", "Bearer " + access_token);

            // The request body is a list holding just this one room name.
            string posJsonData =
                        $@"{{
                            ""roomNameList"": [""{ RoomNo}""]
                            }}";

            string jsonstring = post(posJsonData, headers, this.SaltoWebServiceCoutAdress, "application/json");

            if(jsonstring == null || jsonstring == "")
            {
                AddLog("Cout İşlemi başarılı", (TextBox)WriteLog);
                Hotel_Interface_Cmd_Update(CmdId, "1", HotelId, "OK", loginToken);
            }
            else
            {
                dynamic result = JObject.Parse(jsonstring);

                string mesaj = result.Message ?? "";
                AddLog("SaltoWebService Error:" + mesaj, (TextBox)WriteLog);
                AddLog("Cout Error:" + jsonstring, (TextBox)WriteLog);
                AddLog("SaltoWebServiceAdress: " + SaltoWebServiceAdress,(TextBox)WriteLog);
                AddLog("Hata access_token: " + (string.IsNullOrEmpty(access_token) ? "" : "****"), (TextBox)WriteLog);
                Hotel_Interface_Cmd_Update(CmdId, "1", HotelId, mesaj, loginToken);
            }
        }

        /// <summary>
        /// Gets an OAuth token with the password grant. The user name and password come from
        /// configuration, and the parameters passed in are not used. It returns true only when both
        /// an access token and a refresh token come back.
        /// </summary>
        public bool SaltoWebServiceConnect(string UserName, string Password)
        {
            if (this.SaltoWebServiceAdress == null || this.SaltoWebServiceAdress == "")
            {
                this.SaltoWebServiceAdress = ReadExeIni(HotelId, "EASYPMS","DOORLOCK", "Salto Web Service Url", "http://192.168.1.10:8100");
            }
            SaltoUserName = ReadExeIni(HotelId, "EASYPMS", "DOORLOCK", "Salto Api User Name", "<SALTO_API_USER_NAME>");

            SaltoPassword = ReadExeIni(HotelId, "EASYPMS", "DOORLOCK",
                "Salto Api Password", "<SALTO_API_PASSWORD>");

            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Content-Type", "application/x-www-form-urlencoded");

            SaltoWebServiceConnectAdress = this.SaltoWebServiceAdress + "/oauth/connect/token";

            // Both credentials are URI-escaped so that characters such as '&' or '=' cannot break
            // the form-encoded body.
            string posJsonData =
                    $@"client_id=webapp&grant_type=password&password={ Uri.EscapeDataString(SaltoPassword)}&scope=offline_access+global&username={ Uri.EscapeDataString(SaltoUserName)}";

            // The body is sent as form data, and no bearer header is needed yet.
            string tokenResponse = post(posJsonData, null, this.SaltoWebServiceConnectAdress , "application/x-www-form-urlencoded");

            // A response that is not JSON makes JObject.Parse throw out of this method.
            dynamic result = JObject.Parse(tokenResponse);

            access_token = result.access_token;
            refresh_token = result.refresh_token;
            expires_in = result.expires_in;
            token_type = result.token_type;

            if(access_token != null && refresh_token != null)
            {
                AddLog("Salto Web Service Token Refresh Success", (TextBox)WriteLog);
                return true;
            }
            else
            {
                return false;
            }
             
        }

        public string SaltoRefreshToken()
        {
            if (this.SaltoWebServiceAdress == null || this.SaltoWebServiceAdress == "")
            {
                this.SaltoWebServiceAdress = ReadExeIni(HotelId, "EASYPMS", "DOORLOCK", "Salto Web Service Url", "http://192.168.1.10:8100");
            }

            return null;
        }

        public static string Base64Encode(string plainText)
        {
            var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
            return Convert.ToBase64String(plainTextBytes);
        }

        /// <summary>
        /// Parses with "TR" as the default region, so a number with no leading + is read as a
        /// Turkish national number. The result is in E.164 form: "+90" followed by the national
        /// digits. An invalid number makes the library throw, which SaltoPhoneCin catches.
        /// </summary>
        public string ParsePhoneNumber(string phonenumber)
        {
            var phoneNumberUtil = PhoneNumbers.PhoneNumberUtil.GetInstance();
            return phoneNumberUtil.Format(phoneNumberUtil.Parse(phonenumber, "TR"), PhoneNumbers.PhoneNumberFormat.E164);
        }

        /// <summary>
        /// Reads one reply from the TCP stream. Every path in the loop returns on its first pass,
        /// so it reads at most once and does not wait: it returns null when no data is waiting.
        /// </summary>
        private string ClientOnRead(TcpClient client = null, SerialPort SP = null)
        {
            if (SP != null)
            {
                return null;
            }
            else
            {
                if (client == null)
                    return null;
                try
                {

                    NetworkStream NWS;

                    if (client.GetStream() != null)
                        NWS = client.GetStream();
                    else
                        return null;

                    if (!NWS.CanRead)
                        return null;

                    byte[] myReadBuffer;

                    while (true)
                    {
                        NWS = client.GetStream();
                        if (client.GetStream() != null)
                        {
                            if (client.ReceiveBufferSize > 0)
                            {
                                myReadBuffer = new byte[client.ReceiveBufferSize];
                                if (NWS.DataAvailable)
                                {

                                    NWS.Read(myReadBuffer, 0, client.ReceiveBufferSize);

                                    // The whole buffer is decoded, so the string has the buffer's
                                    // full length, and bytes after those actually received come
                                    // through as '\0' characters.
                                    string encoderRes = Encoding.ASCII.GetString(myReadBuffer);

                                    AddLog("Encoder Response: " + encoderRes, (TextBox)WriteLog);

                                    return encoderRes;
                                }
                            }
                        }
                        return null;
                    }
                }
                catch (Exception E)
                {
                    AddLog(E.Message, (TextBox)WriteLog);
                    return null;
                }

            }
        }

        private void ReadEncoder()
        {
            ClientOnRead();
        }
    }
}
