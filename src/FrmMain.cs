/*
 * Runs a Windows Forms front end that signs in through a login dialog, reads hotel settings from a
 * JSON web endpoint and then polls that endpoint for pending door-card commands. FrmMain_Load
 * collects credentials and calls login, which stores loginToken and HotelId. FrmMain_Shown then
 * reads configuration through ReadExeIni and starts KartYazWaitMode on a background task. That
 * loop queries HOTEL_INTERFACE_CMD rows through post, parses them with Newtonsoft JObject and
 * hands each row to a door lock object created from a configured class name. loginToken, HotelId
 * and DeviceId are shared between the UI thread and the worker, and AddLog moves log writes back
 * onto the UI thread. Every post except the login itself needs a valid loginToken, so login must
 * succeed before configuration is read.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Net;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Threading;
using System.Threading.Tasks;
using KapiKart.Models;
using System.Net.Sockets;

namespace KapiKart
{
    public partial class FrmMain : Form
    {
        #region değişkenler

        /// <summary>
        /// Filled from the login dialog in FrmMain_Load. Both are reused whenever login runs again:
        /// when the polling loop refreshes the token, and when post receives an Unauthorized
        /// status.
        /// </summary>
        public string UserCode = "";
        public string Password = "";

        /// <summary>
        /// KartYazWaitMode sets this to "4" on every pass and sends it as the WaitMode field of the
        /// command query.
        /// </summary>
        private string WaitMode = "";
        

        /// <summary>
        /// Starts false. When true, post writes every request body to the log before sending it.
        /// </summary>
        private bool DebugModeAktif = false;


        private short[] ArrSmallInt0_7 = new short[7];
        private StringBuilder EtsRoom = new StringBuilder();

        /// <summary>
        /// Set only by login on a successful response. Every request body except the login embeds
        /// it. The lock object gets its own copy, which the polling loop refreshes after each
        /// re-login.
        /// </summary>
        private String loginToken;
        /// <summary>
        /// Built from the process's current working directory, which is not always the executable's
        /// folder. FrmMain_Shown checks whether this file exists before reading it.
        /// </summary>
        String startupPath = System.Environment.CurrentDirectory+"\\Credentials.txt";
        /// <summary>
        /// Set from the dialog's Tenant and set again by login. FrmMain_Shown calls
        /// HotelId.ToString(), so HotelId must be non-null by the time the form is shown.
        /// </summary>
        private string HotelId;
        /// <summary>
        /// Read once from application settings. post decides from its "https" prefix whether to
        /// configure TLS, and derives the Host header from it.
        /// </summary>
        private String ENDPOINTURL = Properties.Settings.Default.ENDPOINTURL;



        
        /// <summary>
        /// Handed unchanged to the lock instance in KartYazWaitMode, and checked for a connection
        /// in btnKartOku_Click.
        /// </summary>
        private TcpClient client;

        #endregion
        /// <summary>
        /// Set to true only by a successful login. FrmMain_Shown stops before loading settings or
        /// starting the polling task while this is false.
        /// </summary>
        public bool Islogin = false;
        /// <summary>
        /// Loaded in FrmMain_Shown as configuration strings, with "0" as the default.
        /// </summary>
        public string NefLockAktif = "";
        public string MakfaAktif = "";

        public bool Baglandi;

        /// <summary>
        /// btnKartOku_Click acts only when this equals "1". The value is loaded in FrmMain_Shown.
        /// </summary>
        public string SaltoAktif = "0";
        /// <summary>
        /// KartYazWaitMode first fills these from configuration. It then overwrites them when the
        /// encoder lookup returns a host:port pair.
        /// </summary>
        public string ServerIp = "";
        public string ServerPort = "";
        /// <summary>
        /// Comes from the login dialog. When non-empty, it is used to look up the encoder's address
        /// and to restrict polled commands to rows whose INTERFACENAME matches it.
        /// </summary>
        public string DeviceId = "";
        public string exeFileName = "";
        /// <summary>
        /// Lock brand read from configuration in FrmMain_Shown. KartYazWaitMode resolves it as a
        /// type name inside the KapiKart.Models namespace.
        /// </summary>
        public string ClassName = "";

        /// <summary>
        /// Only builds the controls. Login, configuration loading and the polling task all start
        /// later, from the Load and Shown events.
        /// </summary>
        public FrmMain()
        {
            InitializeComponent();
        }


        #region methodlar

        #region HtHataIsle
        /// <param name="HataKodu">Hata Kodu</param>
        /// <param name="HataFonksiyon">Hatanın İlgili Metodu</param>
        public void HataIsle(short HataKodu, string HataFonksiyon)
        {
            // The message is built by appending every case that matches, so several texts can
            // combine. For example, HataKodu -3 with "ReadRom" matches the ReadRom rule and also
            // the 65533 rule, because (ushort)-3 is 65533, so "Cihazda Kart Yok!" appears twice.
            string Message = "";

            if (HataFonksiyon == "MakeCardOpenPort" && HataKodu == -2) Message += "Cihaza Bağlanılamadı!";
            if (HataFonksiyon == "ReadRom" && HataKodu == -3) Message += "Cihazda Kart Yok!";
            if ((ushort)HataKodu == 65533) Message += "Cihazda Kart Yok!";
            if (HataFonksiyon == "ReadCardInfoStr" && HataKodu == 253) Message += "Cihazda Kart Yok!";
            if (HataFonksiyon == "SystemInitialization" && HataKodu == 41) Message += "USB Dongle Takılı Değil!";
            if (HataFonksiyon == "Lisans") Message += " Lisans Bilgisi Hatalı!";
            if (HataFonksiyon == "ReadCard") Message += " Kart Numarası Okunamadı!";
            if (HataFonksiyon == "MakeGuestCard") Message += " Kart Yapılamadı!";

            // Throws on every call, so callers never get control back normally. When no case
            // matches, the exception carries an empty message.
            throw new Exception(Message);

        }

        /// <summary>
        /// Applies the same matching rules as HataIsle but returns the text instead of throwing.
        /// The result is an empty string when nothing matches.
        /// </summary>
        public string HataIsle2(short HataKodu, string HataFonksiyon)
        {
            string Message = "";

            if (HataFonksiyon == "MakeCardOpenPort" && HataKodu == -2) Message += "Cihaza Bağlanılamadı!";
            if (HataFonksiyon == "ReadRom" && HataKodu == -3) Message += "Cihazda Kart Yok!";
            if ((ushort)HataKodu == 65533) Message += "Cihazda Kart Yok!";
            if (HataFonksiyon == "ReadCardInfoStr" && HataKodu == 253) Message += "Cihazda Kart Yok!";
            if (HataFonksiyon == "SystemInitialization" && HataKodu == 41) Message += "USB Dongle Takılı Değil!";
            if (HataFonksiyon == "Lisans") Message += " Lisans Bilgisi Hatalı!";
            if (HataFonksiyon == "ReadCard") Message += " Kart Numarası Okunamadı!";
            if (HataFonksiyon == "MakeGuestCard") Message += " Kart Yapılamadı!";

            return Message;

        }
        #endregion

        #region HtKartOkuCmd

        public string KartOkuCmd()
        {
            // Each ReadExeIni call is a separate HTTP round trip. The command template falls back
            // to "|RC|P|T|3|RP|", and any "[CLIENTID]" placeholder is replaced by the "Client ID"
            // setting, which defaults to "1".
            string Cmd = ReadExeIni(HotelId.ToString(), "EASYPMS", "Kapı Kilit", "Kart Okuma Komutu", "|RC|P|T|3|RP|");
            Cmd = Cmd.Replace("[CLIENTID]", ReadExeIni(HotelId.ToString(), "EASYPMS", "Kapı Kilit", "Client ID", "1"));

            // Every '|' becomes '³', and the character with code 3 is appended at the end. The
            // default template therefore becomes "³RC³P³T³3³RP³" followed by that control
            // character.
            Cmd = Cmd.Replace('|','³') + "\x0003";

            return Cmd;
        }
        #endregion

        #region HtKartYazWaitMode
        public void KartYazWaitMode()
        {
            #region
            // Configuration values come first. The encoder lookup below replaces them only when it
            // yields both parts.
            ServerIp = ReadExeIni(HotelId, "EASYPMS", "Kapı Kart", "Server Ip", ""); ;
            ServerPort = ReadExeIni(HotelId, "EASYPMS", "Kapı Kart", "Server Port", ""); ;

            try
            {
                // If the lookup or the split throws, the error is logged and the configured
                // ServerIp and ServerPort stay in effect.
                string remoteIpAdress = null;

                if (!String.IsNullOrEmpty(DeviceId))
                    remoteIpAdress = GetEncoderIp(DeviceId);
                if (!String.IsNullOrEmpty(remoteIpAdress))
                {
                    // A value "X:Y" sets ServerIp to X and ServerPort to Y. A value with no colon,
                    // or with an empty part, leaves the configured values. A value with more
                    // colons uses only its first two parts.
                    var splittedData = remoteIpAdress.Split(':');
                    if (splittedData != null)
                    {
                        if (splittedData.Count() > 1)
                            if (!String.IsNullOrEmpty(splittedData[0]) && !String.IsNullOrEmpty(splittedData[1]))
                            {
                                this.ServerIp = splittedData[0];
                                this.ServerPort = splittedData[1];
                            }
                    }
                }
             }
            catch (Exception ex)
            {
               AddLog(ex.Message);
            }
            #endregion

            string DeviceIdKosul = "";


            #region DiyerClasslar

            // Type.GetType with a namespace-qualified but not assembly-qualified name searches
            // only the calling assembly and the core library. An empty ClassName gives
            // "KapiKart.Models.", which resolves to null.
            Type tipNesnesi = Type.GetType("KapiKart.Models."+ClassName);

            
            AddLog("Class name: " + ClassName);
            if (tipNesnesi == null)
            {
                // Returning here ends the background task, so no commands are polled until the
                // program is restarted.
                AddLog("Kapı kilit markası bulunamadı: " + ClassName);
                return;
            }

            // Needs a public parameterless constructor and an IZentatorDoorLock implementation.
            // Otherwise this line throws outside any try block, which ends the task.
            IZentatorDoorLock zentatorDoorLock = (IZentatorDoorLock)Activator.CreateInstance(tipNesnesi);
            zentatorDoorLock.Client = client;
            zentatorDoorLock.EncoderId = DeviceId;
            zentatorDoorLock.IpAdress = ServerIp;
            zentatorDoorLock.Port = ServerPort;
            zentatorDoorLock.WriteLog = txtLog;
            zentatorDoorLock.HotelId = HotelId;
            zentatorDoorLock.UserCode = UserCode;
            zentatorDoorLock.Password = Password;
            zentatorDoorLock.ENDPOINTURL = ENDPOINTURL;
            // The token is copied once here. The loop below copies it again after each re-login so
            // that the lock's own requests stay valid.
            zentatorDoorLock.loginToken = loginToken;

            #endregion

            AddLog("zentatorDoorLock.ENDPOINTURL: "+ zentatorDoorLock.ENDPOINTURL);
            AddLog("Cihaz Id / Port: " + DeviceId);

            
            
            if (DeviceId != "")
            {
                // Adds a third Where condition to the JSON array in the query. When DeviceId is
                // empty, commands for every interface of the hotel are polled.
                DeviceIdKosul = ",{ \"Column\":\"INTERFACENAME\", \"Operator\":\"=\" , \"Value\": \"" + DeviceId + "\" }";
            }
            AddLog("DeviceIdKosul: "+ DeviceIdKosul);

            // If Connect reports failure, the method returns and polling never starts.
            if (!zentatorDoorLock.Connect())
            {
                AddLog("Bağlantı sağlanamadı... ");
                return;
            }
            else
                AddLog("Bağlantı sağlandı");

            // Has no exit condition and runs on the task thread for the life of the process. An
            // empty result goes straight on to the next request.
            while (true)
            {

                JObject commandResult = new JObject();
                int i = 0;

                try
                {
                        
                    AddLog("Check-in olan misafirler taranıyor...");
                        
                #region Tarama
                    string Data = "";

                    bool isAccessTokenError = false;

                    WaitMode = "4";
                        if (WaitMode != null || WaitMode != "")
                        {
                            // Selects every command row of this hotel with SUCCESS = 0, plus the
                            // optional device condition. It asks for up to 9999 rows in one page
                            // and requests TotalCount.
                            Data = post(@"{
                                          ""Action"":""Select"",
                                          ""Object"":""HOTEL_INTERFACE_CMD"",
                                          ""Select"":[""ID"",""HOTELID"",""INTERFACE_TYPE"",""INTERFACE_BRAND"",""CMDDATE"",""RESID"",""ROOMNO"",""LOCKNO"",""GUESTNAME"",""CIN"",""COUT"",""KEYCOUNT"",""INTERFACENAME"",""CMDTYPE"",""CMD"",""CMDSTATE"",""SUCCESS"",""RESPONSE"",""PHONE""],
                                          ""Where"": [{ ""Column"":""HOTELID"", ""Operator"":""="" , ""Value"": """ + HotelId.ToString() + @""" },{ ""Column"":""SUCCESS"", ""Operator"":""="" , ""Value"": """ + 0.ToString() + @""" }"+ DeviceIdKosul +@"], 
                                          ""WaitMode"":""" + WaitMode + @""",
                                          ""Paging"":{""Current"":1,""ItemsPerPage"":9999},
                                          ""TotalCount"": true,
                                          ""LoginToken"":""" + loginToken + @"""}");


                            // The response counts as a token error when post returned "401", when
                            // the text contains "not found" or "LoginToken", or when it is not
                            // wrapped in braces. An empty string therefore triggers a re-login,
                            // while "{}" does not.
                            isAccessTokenError = Data == "401" || Data.Contains("not found")|| Data.Contains("LoginToken")  || (!(Data.StartsWith("{") && Data.EndsWith("}")) || Data== "LoginToken is invalid");

                            if (isAccessTokenError)
                            {
                                AddLog("Lütfen bekleyin. LoginToken yenileniyor...");
                                // The return value of login is ignored. The retry below uses
                                // whatever loginToken holds afterwards.
                                login(HotelId, UserCode, Password);
                                Thread.Sleep(1000);

                                zentatorDoorLock.loginToken = loginToken;

                                AddLog("LoginToken yenilendi.");

                                Data = post(@"{
                                                ""Action"":""Select"",
                                                ""Object"":""HOTEL_INTERFACE_CMD"",
                                                ""Select"":[""ID"",""HOTELID"",""INTERFACE_TYPE"",""INTERFACE_BRAND"",""CMDDATE"",""RESID"",""ROOMNO"",""LOCKNO"",""GUESTNAME"",""CIN"",""COUT"",""KEYCOUNT"",""INTERFACENAME"",""CMDTYPE"",""CMD"",""CMDSTATE"",""SUCCESS"",""RESPONSE"",""PHONE""],
                                                ""Where"": [{ ""Column"":""HOTELID"", ""Operator"":""="" , ""Value"": """ + HotelId.ToString() + @""" },{ ""Column"":""SUCCESS"", ""Operator"":""="" , ""Value"": """ + 0.ToString() + @""" }"+ DeviceIdKosul + @"],         
                                                ""WaitMode"":""" + WaitMode + @""",
                                                ""Paging"":{""Current"":1,""ItemsPerPage"":9999},
                                                ""TotalCount"": true,
                                                ""LoginToken"":""" + loginToken + @"""}");
                            }
                        }

                    // JObject.Parse throws for any text that is not a JSON object, such as a
                    // failed retry. The catch below then logs the error and the loop continues.
                    commandResult = JObject.Parse(Data);

                    if (commandResult == null)
                    {
                        continue;
                    }

                    if (commandResult.Count == 0)
                    {
                        continue;
                    }

                    // TotalCount is treated as the number of rows in ResultSets[0].
                    var maxDataRow = commandResult["TotalCount"];
                    if ((int)maxDataRow == 0)
                    {
                        continue;
                    }


                    int KEYCOUNTDEGERI = 0;
                    i = 0;

                    // Visits indexes 0 through TotalCount-1. With a TotalCount of 3, rows 0, 1 and
                    // 2 are handled.
                    while (i <= (int)maxDataRow-1)
                    {
                        // A missing or empty KEYCOUNT counts as 1. Non-numeric text makes
                        // Convert.ToInt32 throw, which ends this pass through the catch.
                        if (commandResult["ResultSets"][0][i]["KEYCOUNT"].ToString() == null || commandResult["ResultSets"][0][i]["KEYCOUNT"].ToString() == "")
                        {
                            KEYCOUNTDEGERI = 1;
                        }
                        else
                        {
                            KEYCOUNTDEGERI = Convert.ToInt32(commandResult["ResultSets"][0][i]["KEYCOUNT"].ToString());
                        }

                        string Cmd = commandResult["ResultSets"][0][i]["CMD"].ToString();
                        // CMDTYPE picks the handler. The whole parsed result and the row index are
                        // passed, so the lock reads its own fields from that row. Rows of any
                        // other type are skipped without being updated here.
                        string CmdType = commandResult["ResultSets"][0][i]["CMDTYPE"].ToString();

                        if (CmdType == "CIN")
                        {                            
                            // Waits two seconds after each card write before moving to the next
                            // row.
                            zentatorDoorLock.CardWrite(commandResult, i, false);
                            Thread.Sleep(2000);
                        }

                        else if (CmdType == "COPYCARD" || CmdType == "COPY")
                        {
                            zentatorDoorLock.CardCopy(commandResult, i);
                        }                        

                        else if (CmdType == "DELETECARD")
                        {
                            zentatorDoorLock.CardDelete(commandResult, i);
                        }
                        else if (CmdType == "READCARD")
                        {
                            zentatorDoorLock.CardRead(commandResult, i);
                        }
                        // An exception in any row jumps to the catch, so the rows after it are not
                        // processed in this pass.
                        i++;
                    }
                    #endregion

                }
                catch (Exception Hata)
                {
                    AddLog("Hata Lütfen Bildiriniz: " + Hata.Message);
                    // Line breaks are removed and the text is cut to 499 characters before it is
                    // stored as the row's RESPONSE.
                    var message = ("Beklenmedik bir hata oluştu.Hata içeriği: " + Hata.Message).Replace("\r\n", "");

                    if (message.Length >= 500)
                    {
                        message = message.Substring(0, 499);
                    }

                    // i still points at the row that failed. The null-conditional indexing returns
                    // null instead of throwing again when the response had no ResultSets, because
                    // commandResult starts each pass as an empty JObject.
                    var hataliSatir = commandResult["ResultSets"]?[0]?[i];
                    if (hataliSatir != null)
                    {
                        // Sets SUCCESS to "1" with the error text, so the SUCCESS = 0 query no
                        // longer returns this row.
                        Hotel_Interface_Cmd_Update(hataliSatir["ID"]?.ToString(), 1.ToString(), HotelId, message, loginToken);
                    }
                }
                
                
                
            }
        }
        #endregion
        /// <summary>
        /// Returns IPADRESS from the first HOTEL_ENCODER_DEVICE row matching this hotel and
        /// encoder. It returns null for an empty id, an empty response or a TotalCount of 0. Parse
        /// errors reach the caller.
        /// </summary>
        public string GetEncoderIp(string encoderId)
        {
            if (String.IsNullOrEmpty(encoderId))
            {
                return null;
            }
            var Data = post(@"{
                          ""Action"":""Select"",
                          ""Object"":""HOTEL_ENCODER_DEVICE"",
                          ""Select"":[""ID"",""IPADRESS""],
                          ""Where"": [{ ""Column"":""HOTELID"", ""Operator"":""="" , ""Value"": """ + HotelId.ToString() + @""" },{ ""Column"":""ENCODERID"", ""Operator"":""="" , ""Value"": """ + encoderId + @""" }],
                          ""Paging"":{""Current"":1,""ItemsPerPage"":10},
                          ""TotalCount"": true,
                          ""LoginToken"":""" + loginToken + @"""}");

            JObject encoderResult = JObject.Parse(Data);

            if (encoderResult == null)
            {
                return null;
            }

            if (encoderResult.Count == 0)
            {
                return null;
            }

            var maxDataRow = encoderResult["TotalCount"];
            if ((int)maxDataRow == 0)
            {
                return null;
            }

            return encoderResult["ResultSets"][0][0]["IPADRESS"].ToString();
        }

        #region HtResNameUpdate
        /// <param name="ResId">Res_Name Te ait ResId Id bilgisi</param>
        /// <param name="KartNo">Oluşturulan veya okunan kart numarası</param>
        /// <param name="HotelId">tesis bilgisi</param>
        /// <param name="LoginToken">Login Token </param>
        public string ResNameUpdate(string ResId, string KartNo, string HotelId, string LoginToken)
        {
            // Returns the raw response text from post without parsing it, so success is left for
            // the caller to judge.
            return post(@"{
                            ""Action"":""Update"",
                            ""Object"":""RES_NAME"",
                            ""Row"":{""ID"":""" + ResId + @""", ""CARDNO"": """ + KartNo + @""",""HOTELID"": """ + HotelId + @"""},
                            ""SelectAfterUpdate"": [""HOTELID""],                       
                            ""LoginToken"":""" + LoginToken + @"""}");
        }
        #endregion


        public string Hotel_Interface_Cmd_Update(string Id, string success, string HotelId, string message, string LoginToken)
        {
            // JsonConvert.ToString wraps each value as a quoted, escaped JSON string, so quotes or
            // line breaks inside message keep the body valid. success is sent as a string, for
            // example "1".
            return post(@"{
                           ""Action"":""Update"",
                           ""Object"":""HOTEL_INTERFACE_CMD"",
                           ""Row"":{""ID"":" + JsonConvert.ToString(Id) + @", ""SUCCESS"": " + JsonConvert.ToString(success) + @",""HOTELID"": " + JsonConvert.ToString(HotelId) + @",""RESPONSE"": " + JsonConvert.ToString(message) + @"},
                           ""SelectAfterUpdate"": [""HOTELID""],                       
                           ""LoginToken"":""" + LoginToken + @"""}");
        }

        public void AddLog(string txt)
        {
            // The polling loop calls this from a worker thread. Invoke re-enters AddLog on the UI
            // thread and blocks the worker until the text has been appended.
            if (txtLog.InvokeRequired)
            {
                txtLog.Invoke(new Action<string>(AddLog), txt);
                return;
            }
            // Appends a timestamped line and scrolls to the end. The text box keeps every line for
            // as long as the window lives.
            txtLog.Text += System.DateTime.Now.ToString() + "--> " + txt + "\r\n";
            txtLog.SelectionStart = txtLog.Text.Length;
            txtLog.ScrollToCaret();
        }

        #region KapiKartIniOku
        /// <summary>
        /// Runs SP_READHOTELCONFIG through post and takes CURRENTVALUE from the first row of the
        /// first result set. An empty value returns DEFAULTVALUE, and a null KEYSTR or DEFAULTVALUE
        /// is sent as an empty string. JArray.Parse throws when post returns "{}", and that
        /// exception reaches the caller.
        /// </summary>
        public string ReadExeIni(string HOTELID, string PROGNAME, string SECTIONSTR, string KEYSTR = null, string DEFAULTVALUE = null)
        {
            var data = post(@"{
                ""Action"":""Execute"",
                ""Object"":""SP_READHOTELCONFIG"",                                                                                                                      
                ""Parameters"": { ""HOTELID"": """ + HOTELID + @""", ""PROGNAME"": """ + PROGNAME + @""",  ""SECTIONSTR"": """ + SECTIONSTR + @""", ""KEYSTR"": """ + KEYSTR + @""",  ""DEFAULTVALUE"": """ + DEFAULTVALUE + @""",  ""CURRENTVALUE"": """" ,  ""SELECT"": ""1"" }, 
                ""Paging"":{""Current"":1,""ItemsPerPage"":10},
                ""LoginToken"":""" + loginToken + @"""}");


            JArray returnResult = JArray.Parse(data);
            if (returnResult[0][0]["CURRENTVALUE"].ToString()=="")
            {
                return DEFAULTVALUE;
            }
            return returnResult[0][0]["CURRENTVALUE"].ToString();
        }
        #endregion

        #region HtPost
        /// <summary>
        /// Returns the response body on success, and the error body when the server answered with
        /// an error status. It returns "{}" when no body was read and "401" after an Unauthorized
        /// status.
        /// </summary>
        private string post(string requestBody)
        {
            var dataError = true;
            String r = null;
            try
            {
                if (DebugModeAktif)
                {
                    AddLog(requestBody);
                }

                if (ENDPOINTURL.StartsWith("https"))
                {
                    // ServicePointManager settings are process-wide, so they affect every later
                    // request. They are applied only for https endpoints.
                    System.Net.ServicePointManager.Expect100Continue = true;
                    System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12
                        | System.Net.SecurityProtocolType.Tls11
                        | System.Net.SecurityProtocolType.Tls;
                    // For ssl
                    ServicePointManager.DefaultConnectionLimit = 9999;
                }

                WebRequest req = WebRequest.Create(ENDPOINTURL);

                HttpWebRequest http = (HttpWebRequest)req;
                http.Host = ENDPOINTURL.Replace("https://", "").Replace("http://", "").Split('/')[0];
                http.AutomaticDecompression = DecompressionMethods.GZip;
                http.AllowAutoRedirect = true;
                http.MaximumAutomaticRedirections = Int32.MaxValue;

                http.Method = "POST";
                http.ContentType = "application/json";
                http.Accept = "application/json";
                // Timeout limits the wait for the response to 10 seconds. ReadWriteTimeout limits
                // each stream read or write to 60 seconds.
                http.Timeout = 10000;
                http.ReadWriteTimeout = 60000;
                http.ContinueTimeout = 60000;

                var byteData = Encoding.UTF8.GetBytes(requestBody);
                var stream = http.GetRequestStream();
                stream.Write(byteData, 0, byteData.Length);
                stream.Close();

                Encoding enc = Encoding.GetEncoding("utf-8");

                try
                {
                    HttpWebResponse hresponse = (HttpWebResponse)http.GetResponse();

                    StreamReader sr = new StreamReader(hresponse.GetResponseStream(), enc);

                    r = sr.ReadToEnd();


                    dataError = false;

                    // On an Unauthorized status, it logs in again and returns "401", which the
                    // polling loop recognises as a token error. login itself calls post.
                    if(hresponse.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        login(HotelId, UserCode, Password);
                        return "401";
                    }

                    hresponse.Close();
                }
                catch (WebException ex) when (ex.Response != null)
                {
                    // When the server answered with an error status, its body becomes the result.
                    // The caller can then parse the server's error text.
                    using (WebResponse response = ex.Response)
                    {
                        using (Stream data = response.GetResponseStream())
                        using (var reader = new StreamReader(data))
                        {
                            r = reader.ReadToEnd();
                        }
                    }
                    AddLog("Http Post Error: " + ex.Message);
                }
                return r;
            }
            catch (Exception e)
            {

                AddLog("Http Post Error: " + e.Message);
                // dataError is cleared only after a response body has been read. A connection
                // failure before that returns "{}", which JObject.Parse accepts and the polling
                // loop skips.
                if (dataError)
                {
                    return "{}";
                }
                return r;
            }

        }
        #endregion

        #endregion
        #region Events


        private void FrmMain_Load(object sender, EventArgs e)
        {

            // Keeps the main window hidden while the modal login dialog is open. Cancelling the
            // dialog closes the form and exits the application.
            this.Hide();

            var frmLogin = new FrmLogin();
            frmLogin.ShowDialog();
            if (frmLogin.confirmed == false)
            {
                Close();
                Application.Exit();
                return;
            }
            UserCode = frmLogin.user;
            Password = frmLogin.password;
            HotelId = frmLogin.Tenant;
            DeviceId = frmLogin.deviceId;
            exeFileName = frmLogin.exeFileName;
            // The result is ignored here. A failed login leaves Islogin false, and FrmMain_Shown
            // checks that flag.
            login(frmLogin.Tenant, frmLogin.user, frmLogin.password);
            
            this.Show();
        }



        /// <summary>
        /// Credentials are escaped with JsonConvert.ToString. Only a response whose Success is true
        /// updates loginToken and HotelId. Any other response returns false and leaves the previous
        /// token in place.
        /// </summary>
        public  bool login(string _hotelid, string user, string password, string __Endpoint = null)
        {
            string Data = post(@"{ ""Action"":""Login"", ""Tenant"":" + JsonConvert.ToString(_hotelid) + @", ""Usercode"":" + JsonConvert.ToString(user) + @", ""Password"":" + JsonConvert.ToString(password) + @" }");

            JObject resultData = JObject.Parse(Data);

            
            // The cast yields null when Success is missing, and null compared with true is false.
            if ((bool?)resultData["Success"] == true)
            {
                loginToken = (string)resultData["LoginToken"];
                HotelId = _hotelid;
                Islogin = true;
                return true;
            }
            else
            {
                return false;
            }
        }

        private void btnKartYaz_Click(object sender, EventArgs e)
        {
        }

        #region btnKartNoSil_Click
        /// <summary>
        /// Calls KartNoSil without a card number, so only the txtKarNo check decides whether to
        /// continue.
        /// </summary>
        private void btnKartNoSil_Click_1(object sender, EventArgs e)
        {
            KartNoSil();
        }

        /// <summary>
        /// Returns without prompting when both txtKarNo and Kartno are empty. On Yes, it clears
        /// CARDNO on the RES_NAME row whose ID is in txtSiraNo, whatever Kartno holds, and then
        /// shows the server's Message if the update fails.
        /// </summary>
        public void KartNoSil(string Kartno="")
        {
            if ((txtKarNo.Text == "")&&(Kartno=="")) return;
            DialogResult dialogResult = MessageBox.Show("Odanın kart numarası silenecek. Emin misiniz?", "ZentatorKapıKart", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);

            if (dialogResult == DialogResult.Yes)
            {
            
            string Data = post(@"{
                        ""Action"":""Update"",
                        ""Object"":""RES_NAME"",
                        ""Row"":{""ID"":""" + txtSiraNo.Text + @""", ""CARDNO"": """",""HOTELID"": """+HotelId.ToString()+ @"""},
                        ""SelectAfterUpdate"": [""HOTELID""],                       
                        ""LoginToken"":""" + loginToken + @"""}");

            // Throws when post returns text that is not a JSON object.
            JObject response = JObject.Parse(Data);
            
            if ((bool?)response["Success"] == true)
            {
                MessageBox.Show("Kart bilgisi silindi.", "ZentatorKapıKart", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

            }
            else
            {
                MessageBox.Show("Kart bilgisi silinemedi. Nedeni: " + response["Message"]?.ToString(),"ZentatorKapıKart", MessageBoxButtons.OK);
            }
            }
        }

        #endregion

        private void FrmMain_Shown(object sender, EventArgs e)
        {
            // Load may already have closed and disposed the form after a cancelled login, and this
            // stops the rest of the handler.
            if (IsDisposed) return;
            #region oku
            if (System.IO.File.Exists(startupPath))
            {
                string fileText = System.IO.File.ReadAllText(startupPath);
                string[] values = fileText.Split('\n');

                if(ENDPOINTURL =="" || ENDPOINTURL == null)
                {
                }
            }
            #endregion



                // Without a successful login, no settings are read and the polling task never
                // starts.
                if (!Islogin)
            {
                MessageBox.Show("login bilgileri hatalı");
                return;
            }

            // Each read is a synchronous HTTP call on the UI thread. ClassName must be loaded
            // before the task starts, because KartYazWaitMode reads it straight away.
            ClassName = ReadExeIni(HotelId.ToString(), "EASYPMS", "DOORLOCK", "Lock Brand", "");

            SaltoAktif = ReadExeIni(HotelId.ToString(), "EASYPMS", "Kapı Kilit", "Salto Aktif", "0");
            NefLockAktif = ReadExeIni(HotelId.ToString(), "EASYPMS", "Kapı Kilit", "NefLock Aktif", "0");
            MakfaAktif = ReadExeIni(HotelId.ToString(), "EASYPMS", "Kapı Kilit", "Makfa Aktif", "0");
            string EtsAktif = ReadExeIni(HotelId.ToString(), "EASYPMS", "Kapı Kilit", "Server Ip Adress", "0");
            string EtsComAktif = ReadExeIni(HotelId.ToString(), "EASYPMS", "DOORLOCK", "Com Port Number", "0");


            // Runs the endless polling loop on a thread-pool thread. The Task is not awaited, so
            // an exception that escapes the loop is kept only on the Task and never shown.
            Task t = new Task(() => KartYazWaitMode());
            t.Start();
        }

        #region DGVGuests_RowStateChanged
        /// <summary>
        /// Copies the selected row's cells by column position, in the order the grid's columns were
        /// added. Column 8 (key count) is not copied.
        /// </summary>
        private void DGVGuests_RowStateChanged(object sender, DataGridViewRowStateChangedEventArgs e)
        {
            if (e.StateChanged == DataGridViewElementStates.Selected)
            {
                if (DGVGuests.SelectedRows.Count > 0)
                {
                    txtOdaNo.Text = DGVGuests.SelectedRows[0].Cells[0].Value?.ToString()??"";
                    txtSiraNo.Text = DGVGuests.SelectedRows[0].Cells[1].Value?.ToString()??"";
                    txtGuestName.Text = DGVGuests.SelectedRows[0].Cells[2].Value?.ToString() ?? "";
                    // Keeps at most the first 10 characters of the value. For example, "abc" is
                    // padded to 10 characters, cut to 10 and trimmed back to "abc", while a
                    // 19-character value keeps its first 10.
                    txtCIN.Text = (DGVGuests.SelectedRows[0].Cells[3].Value?.ToString() ?? "").PadRight(10).Substring(0,10).Trim();
                    txtCOUT.Text = (DGVGuests.SelectedRows[0].Cells[4].Value?.ToString() ?? "").PadRight(10).Substring(0, 10).Trim();
                    txtCINTIME.Text = DGVGuests.SelectedRows[0].Cells[5].Value?.ToString() ?? "";
                    txtCOUTTIME.Text = DGVGuests.SelectedRows[0].Cells[6].Value?.ToString() ?? "";
                    txtKarNo.Text = DGVGuests.SelectedRows[0].Cells[7].Value?.ToString() ?? "";
                }
            }
        }
        #endregion DGVGuests_RowSateChanged

        /// <summary>
        /// Wired to the checkbox's Click event. Both filter checkboxes only clear the grid.
        /// </summary>
        private void cbKnklyn_CheckedChanged(object sender, EventArgs e)
        {
            DGVGuests.Rows.Clear();
        }

        private void cbRez_CheckedChanged(object sender, EventArgs e)
        {
            DGVGuests.Rows.Clear();
        }

        private void FrmMain_SizeChanged(object sender, EventArgs e)
        {
            return;
        }

        #region Salto
        private void btnKartOku_Click(object sender, EventArgs e)
        {
            if (SaltoAktif == "1")
            {
               if (!client.Connected)
                {
                }

                String cmd = "";



                // Blocks the UI thread for one second before showing the command text.
                Thread.Sleep(1000);
                MessageBox.Show(cmd);
            }
        }

        #endregion

        #region btnKartSil
        private void btnKartSil_Click(object sender, EventArgs e)
        {
             
        }
        #endregion

        private void button1_Click(object sender, EventArgs e)
        {
             
        }
        #endregion


    }
}
