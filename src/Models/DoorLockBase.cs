/*
 * Shared plumbing for door-lock integrations. It sends JSON POSTs to a configurable HTTP endpoint,
 * logs in and keeps the returned token, reads hotel configuration values, updates interface
 * command rows, does TCP request/response exchanges and appends log lines to a WinForms TextBox.
 * Every HTTP call goes through post. login has to succeed before ReadExeIni or TcpBaglan, because
 * configuration requests carry loginToken and TcpBaglan takes its server address and port from
 * that configuration. A string extension produces UTF-8 bytes, and Lrc computes an XOR checksum
 * for framing messages.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace KapiKart.Models
{
    public class DoorLockBase
    {
        public TextBox TxtBox { get; set; }
        public String ServerIp { get; private set; }
        public String ServerPort { get; private set; }
        public TcpClient Client { get; set; }
        public String HotelId { get; set; }
        public String UserCode { get; set; }
        public String Password { get; set; }
        /// <summary>
        /// Set to true only by a successful login and never reset here.
        /// </summary>
        public bool Islogin { get; private set; }
        public NotifyIcon notifyIcon { get; set; }
        /// <summary>
        /// Filled by login and spliced into ReadExeIni requests, so it is empty until login
        /// succeeds.
        /// </summary>
        public String loginToken { get; set; }
        /// <summary>
        /// Target that post uses whenever the caller passes no URL.
        /// </summary>
        public String ENDPOINTURL { get; set; } = "http://10.18.0.11:4001";
        /// <summary>
        /// Returns false on any exception: a null HotelId, a null or non-numeric configured value,
        /// or a refused connection.
        /// </summary>
        public bool TcpBaglan()
        {
            try
            {
                ServerIp = ReadExeIni(HotelId.ToString(), "EASYPMS", "Kapı Kilit", "Server Ip Adress", "0");
                // The port comes from the "Com Port Number" key under the "DOORLOCK" section,
                // while the address comes from a different section; both default to "0" when the
                // stored value is empty.
                ServerPort = ReadExeIni(HotelId.ToString(), "EASYPMS", "DOORLOCK", "Com Port Number", "0");

                Client = new TcpClient();
                Client.Connect(ServerIp, Convert.ToInt32(ServerPort));
                if (Client.Connected)
                {
                    return true;
                }
                else
                    return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Returns the response body as text. When the server answers with an error status that has
        /// a body, that body is returned instead of an exception, so callers must inspect the JSON.
        /// Failures with no response, including those while writing the request stream, propagate
        /// to the caller.
        /// </summary>
        public string post(string requestBody, Dictionary<string, string> Headers = null, string Url = "", string ContentType = "application/json")
        {
            string responseFromServer = null;

            var endpoint = Url;

            if (endpoint == "" || endpoint == null)
            {
                endpoint = ENDPOINTURL;
            }
            // These ServicePointManager settings are process-wide, so they stay in effect for
            // every later request in the process, not only this one.
            if (endpoint.StartsWith("https"))
            {
                ServicePointManager.Expect100Continue = true;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                ServicePointManager.DefaultConnectionLimit = 9999;
            }

            // Every call is delayed by one second before the request is built.
            Thread.Sleep(1000);

            WebRequest request = WebRequest.Create(endpoint);

            HttpWebRequest webrequest = (HttpWebRequest)request;
            webrequest.Host = endpoint.Replace("https://", "").Replace("http://", "").Split('/')[0];

            if (Headers != null)
            {
                foreach (var header in Headers)
                {
                    webrequest.Headers.Add(header.Key, header.Value);
                }
            }
            webrequest.AutomaticDecompression = DecompressionMethods.GZip;
            webrequest.AllowAutoRedirect = true;
            webrequest.MaximumAutomaticRedirections = int.MaxValue;
            webrequest.Method = "POST";
            // A caller passing null explicitly still gets application/json.
            webrequest.ContentType = ContentType ?? "application/json";
            webrequest.Accept = "application/json";
            // Both timeouts at int.MaxValue let a stalled server block the calling thread almost
            // indefinitely.
            webrequest.Timeout = int.MaxValue;
            webrequest.ReadWriteTimeout = int.MaxValue;

            byte[] byteArray = Encoding.UTF8.GetBytes(requestBody);

            Stream dataStream = webrequest.GetRequestStream();
            // Write the data to the request stream.
            dataStream.Write(byteArray, 0, byteArray.Length);
            // Close the Stream object.
            dataStream.Close();

            Encoding enc = Encoding.GetEncoding("utf-8");
            try
            {

                HttpWebResponse webresponse = (HttpWebResponse)webrequest.GetResponse();
                responseFromServer = new StreamReader(webresponse.GetResponseStream(), enc).ReadToEnd();
                webresponse.Close();

            }
            catch (WebException e) when (e.Response != null)
            {
                // Reads the error body so the server's failure JSON reaches the caller.
                using (WebResponse response = e.Response)
                {
                    using (Stream data = response.GetResponseStream())
                    {
                        using (var reader = new StreamReader(data))
                        {
                            responseFromServer = reader.ReadToEnd();
                        }
                    }

                }
            }
            return responseFromServer;
        }
        /// <summary>
        /// JsonConvert.ToString yields a quoted, escaped JSON literal, and the outer quotes are
        /// dropped so the result can go inside hand-built JSON. For example, a"b becomes "a\"b" and
        /// then a\"b. Null becomes an empty string.
        /// </summary>
        private static String JsonEscape(String value)
        {
            if (value == null)
            {
                return "";
            }
            String quoted = JsonConvert.ToString(value);
            return quoted.Substring(1, quoted.Length - 2);
        }
        /// <summary>
        /// A body that is not a JSON object, such as a null or non-JSON error page, makes
        /// JObject.Parse throw to the caller. A false Success leaves the earlier token and hotel id
        /// in place.
        /// </summary>
        public Boolean login(String _hotelid, string user, string password)
        {
            String body = post("{ \"Action\":\"Login\", \"Tenant\":\"" + JsonEscape(_hotelid) + "\", \"Usercode\":\"" + JsonEscape(user) + "\", \"Password\":\"" + JsonEscape(password) + "\" }", null, "", "application/json");
            dynamic serv = JObject.Parse(body);
            if ((Boolean)serv["Success"] == true)
            {
                this.loginToken = serv["LoginToken"];
                this.HotelId = _hotelid;
                Islogin = true;
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// The response is expected to be an array whose first element is a row array, and
        /// CURRENTVALUE is taken from the first row. An empty value returns DEFAULTVALUE. Any parse
        /// or index failure shows a message box with the request details and returns null.
        /// </summary>
        public String ReadExeIni(String HOTELID, String PROGNAME, String SECTIONSTR, String KEYSTR = null, String DEFAULTVALUE = null)
        {

            String SelectResponse = "";

            try
            {
                SelectResponse = post("{\r\n                \"Action\":\"Execute\",\r\n                \"Object\":\"SP_READHOTELCONFIG\",                                                                                                                      \r\n                \"Parameters\": { \"HOTELID\": \"" + JsonEscape(HOTELID) + "\", \"PROGNAME\": \"" + JsonEscape(PROGNAME) + "\",  \"SECTIONSTR\": \"" + JsonEscape(SECTIONSTR) + "\", \"KEYSTR\": \"" + JsonEscape(KEYSTR) + "\",  \"DEFAULTVALUE\": \"" + JsonEscape(DEFAULTVALUE) + "\",  \"CURRENTVALUE\": \"\" ,  \"SELECT\": \"1\" }, \r\n                \"Paging\":{\"Current\":1,\"ItemsPerPage\":10},\r\n                \"LoginToken\":\"" + JsonEscape(loginToken) + "\"}");
                dynamic result = JArray.Parse(SelectResponse);
                if (result[0][0]["CURRENTVALUE"].ToString() == "")
                {
                    return DEFAULTVALUE;
                }
                return result[0][0]["CURRENTVALUE"].ToString();
            }
            catch (Exception)
            {
                MessageBox.Show("PROGNAME: " + PROGNAME + "SECTIONSTR: " + SECTIONSTR + " KEYSTR: " + KEYSTR + " HOTELID : " + HOTELID + " ENDPOINT: " + ENDPOINTURL + " Response: " + SelectResponse + " loginToken: " + loginToken);
                return null;



            }
        }
        /// <summary>
        /// When called off the UI thread, the method re-invokes itself synchronously on the
        /// control's thread through Invoke, then returns.
        /// </summary>
        public void AddLog(String txt, System.Windows.Forms.TextBox textBox)
        {
            if (textBox.InvokeRequired)
            {
                textBox.Invoke(new Action<String, TextBox>(AddLog), txt, textBox);
                return;
            }


            textBox.Text += DateTime.Now.ToString() + "--> " + txt + "\r\n";


            // Moving the caret to the end before ScrollToCaret keeps the newest line visible.
            textBox.SelectionStart = textBox.Text.Length;
            textBox.ScrollToCaret();


        }
        /// <summary>
        /// Uses the LoginToken argument rather than the stored field and returns the raw server
        /// response.
        /// </summary>
        public String Hotel_Interface_Cmd_Update(String Id, String success, String HotelId, String message, String LoginToken)
        {
            return post("{\r\n                           \"Action\":\"Update\",\r\n                           \"Object\":\"HOTEL_INTERFACE_CMD\",\r\n                           \"Row\":{\"ID\":\"" + JsonEscape(Id) + "\", \"SUCCESS\": \"" + JsonEscape(success) + "\",\"HOTELID\": \"" + JsonEscape(HotelId) + "\",\"RESPONSE\": \"" + JsonEscape(message) + "\"},\r\n                           \"SelectAfterUpdate\": [\"HOTELID\"],                       \r\n                           \"LoginToken\":\"" + JsonEscape(LoginToken) + "\"}");

        }
        /// <summary>
        /// A non-null serialPort returns null without sending anything, and a null client returns
        /// an empty string. Otherwise the method writes message once and returns the ASCII text of
        /// a single read. Exceptions inside the exchange fall through to the final null.
        /// </summary>
        public String SendText(TcpClient client = null, Byte[] message = null, Byte[] buffer = null, SerialPort serialPort = null)
        {
            try
            {
                if (serialPort != null)
                {
                    return null;
                }
                if (client == null)
                {
                    return "";
                }
                if (client.Connected)
                {
                    try
                    {
                        Byte[] data;
                        if (message == null)
                        {
                            data = buffer;
                        }
                        NetworkStream stream = client.GetStream();
                        stream.ReadTimeout = int.MaxValue;

                        if (buffer != null)
                        {
                            data = buffer;
                        }

                        stream.Write(message, 0, message.Length);
                        data = new Byte[256];
                        string responseData = string.Empty;

                        stream.ReadTimeout = 9000;
                        // A single read of at most 256 bytes within 9 seconds, so a longer or
                        // fragmented reply yields only its first chunk. A closed connection
                        // returns 0 bytes and therefore an empty string.
                        int bytes = stream.Read(data, 0, data.Length);
                        responseData = System.Text.Encoding.ASCII.GetString(data, 0, bytes);
                        return responseData;
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    return null;
                }
            }
            catch (Exception)
            {
                return null;
            }
            return null;

        }
        /// <summary>
        /// XORs every byte together, so an empty array gives 0. For example, {0x02, 0x31, 0x03}
        /// gives 0x02^0x31=0x33, then 0x33^0x03=0x30.
        /// </summary>
        public Byte Lrc(Byte[] S)
        {

            int i;
            int LrcByte;

            LrcByte = 0;
            for (i = 0; i <= S.Length - 1; i++)
            {
                LrcByte = LrcByte ^ Convert.ToInt32(S[i]);
            }

            return (Byte)LrcByte;


        }
    }
    public static class DoorLockExtension
    {
        /// <summary>
        /// Encodes each character on its own and concatenates the bytes, so "Aç" gives 41 C3 A7,
        /// the same as encoding the whole string. A surrogate pair is split, however, and each half
        /// becomes the replacement bytes EF BF BD. A null string throws ArgumentNullException.
        /// </summary>
        public static Byte[] ConvertByte(this String str)
        {

            List<Byte> send = new List<Byte>();
            var result = str.Select(s => Encoding.UTF8.GetBytes(s.ToString())).ToArray();
            for (int i = 0; i < result.Length; i++)
            {
                for (int j = 0; j < result[i].Length; j++)
                {
                    send.Add(result[i][j]);
                }
            }

            return send.ToArray();

        }


    }
}
