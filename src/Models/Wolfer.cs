/*
 * Encodes a card by launching an external executable with command-line arguments built from one
 * reservation row. Connect reads the executable path from Credentials.txt into exeFileName, so it
 * should run before CardWrite; otherwise CardWrite uses its built-in default path. CardWrite
 * reports the outcome, OK or the error text, through Hotel_Interface_Cmd_Update for that row's ID.
 * The read, delete and copy calls do nothing for this lock.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Windows.Forms;

namespace KapiKart.Models
{
    public class Wolfer : DoorLockBase, IZentatorDoorLock
    {
        public string EncoderId { get; set; }

        public string IpAdress { get; set; }

        public string Port { get; set; }

        /// <summary>
        /// Must hold a TextBox, because every log call casts it; the first cast in CardWrite sits
        /// outside the try block, so any other type throws to the caller.
        /// </summary>
        public object WriteLog { get; set; }

        public string exeFileName { get; set; }

        /// <summary>
        /// Card read, delete and copy are no-ops for this lock.
        /// </summary>
        public void CardCopy(Newtonsoft.Json.Linq.JObject obj, int K)
        {
        }

        public void CardDelete(Newtonsoft.Json.Linq.JObject obj, int K)
        {
        }

        public void CardRead(Newtonsoft.Json.Linq.JObject obj, int K)
        {
        }

        public void CardWrite(Newtonsoft.Json.Linq.JObject obj, int K, bool CardCopy)
        {
            AddLog("Kart basım için hazırlanıyor...", (TextBox)WriteLog);
            try
            {
                // Takes row K of the first result set; a missing field makes ToString throw, and
                // the catch below reports that failure for the row's ID.
                string Person_Surname = obj["ResultSets"][0][K]["GUESTNAME"].ToString();
                string Person_Room = obj["ResultSets"][0][K]["ROOMNO"].ToString();
                // Dates are parsed with the current culture and re-emitted as dd.MM.yyyy.
                DateTime CIN_Date = DateTime.Parse(obj["ResultSets"][0][K]["CIN"].ToString());
                string Person_Cin = CIN_Date.ToString("dd.MM.yyyy");
                DateTime COUT_Date = DateTime.Parse(obj["ResultSets"][0][K]["COUT"].ToString());
                string Person_Cout = COUT_Date.ToString("dd.MM.yyyy");
                string Person_Knumber = obj["ResultSets"][0][K]["RESID"].ToString();
                string Person_InterfaceId = obj["ResultSets"][0][K]["ID"].ToString();

                // An empty exeFileName selects the fixed default path, as happens when Connect
                // found no Credentials.txt or no sixth line.
                string fileName = string.IsNullOrEmpty(exeFileName) ? @"\\192.168.1.100\WOLFER Cardlock XVI\Interface.exe" : exeFileName;
                // Each placeholder is replaced in turn below, and spaces separate the resulting
                // arguments.
                string parameter = @"[ODANO] [USER] [SOYAD] [CITARIHI] [COUTTARIHI] [COSAATI] [KNO]";
                AddLog($"File Name: {fileName} Params: {parameter}", (TextBox)WriteLog);
                if (string.IsNullOrEmpty(Person_Surname))
                {
                    Person_Surname = "NoName";
                }
                // Spaces, backslashes and quotes would split or re-quote the argument list, so
                // they are removed; for example, "Van Dyke" becomes VanDyke.
                Person_Surname = Person_Surname.Replace(" ", "");
                Person_Surname = Person_Surname.Replace(@"\", "");
                Person_Surname = Person_Surname.Replace("\"", "");
                Person_Room = StripArgumentSeparators(Person_Room);
                Person_Knumber = StripArgumentSeparators(Person_Knumber);
                parameter = parameter.Replace("[ODANO]", Person_Room);
                parameter = parameter.Replace("[SOYAD]", Person_Surname);
                parameter = parameter.Replace("[USER]", "Operator");
                parameter = parameter.Replace("[CITARIHI]", Person_Cin);
                parameter = parameter.Replace("[COUTTARIHI]", Person_Cout);
                // The checkout time is the only time value passed, taken from COUT as HH:mm.
                parameter = parameter.Replace("[COSAATI]", COUT_Date.ToString("HH:mm"));
                parameter = parameter.Replace("[KNO]", Person_Knumber);
                AddLog("Params: " + parameter, (TextBox)WriteLog);
                Process process = new Process();
                process.StartInfo.FileName = fileName;
                process.StartInfo.Arguments = parameter;
                process.StartInfo.UseShellExecute = false;
                // The process is started but not awaited, so success is reported once it launches,
                // whatever its exit code.
                process.Start();
                process.Dispose();
                Hotel_Interface_Cmd_Update(Person_InterfaceId, 1.ToString(), HotelId, "OK", loginToken);
                AddLog("Kart Hazırlandı!", (TextBox)WriteLog);
            }
            catch (Exception writeCardException)
            {
                string message = "Kart basımı yaparken hata oluştu. Hata detayı: " + writeCardException.Message;
                if (obj["ResultSets"][0][K] != null)
                {
                    // Cuts the error text to 499 characters before it is sent.
                    if (message.Length >= 500)
                    {
                        message = message.Substring(0, 499);
                    }
                    Hotel_Interface_Cmd_Update(obj["ResultSets"][0][K]["ID"].ToString(), 1.ToString(), HotelId, message, loginToken);
                }
            }
        }

        private static string StripArgumentSeparators(string value)
        {
            // Keeps every character except whitespace, backslash and double quote; for example, "1
            // 02" becomes 102.
            return new string(value.Where(c => !char.IsWhiteSpace(c) && c != '\\' && c != '"').ToArray());
        }

        public bool Connect()
        {
            // Credentials.txt is looked up in the current working directory.
            string credentialsFilePath = Environment.CurrentDirectory + @"\" + "Credentials.txt";
            if (File.Exists(credentialsFilePath))
            {
                string path = File.ReadAllText(credentialsFilePath);
                string[] credentials = path.Split('\n');
                // The sixth line holds the executable path; with fewer lines, FirstOrDefault
                // yields null and the path becomes empty.
                string filePath = credentials.Skip(5).FirstOrDefault() ?? "";
                // Splitting on '\n' leaves a trailing '\r', so it is stripped along with spaces
                // and any @; for example, "@D:\Lock\Interface.exe\r" becomes
                // D:\Lock\Interface.exe.
                filePath = filePath.Replace("\n", "");
                filePath = filePath.Replace("\r", "");
                filePath = filePath.Replace(" ", "");
                if (filePath.Contains("@"))
                {
                    filePath = filePath.Replace("@", "");
                }
                exeFileName = filePath;
            }
            // Always reports success, whether or not the file was found.
            return true;
        }
    }
}
