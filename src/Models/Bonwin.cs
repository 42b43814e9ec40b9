/*
 * Drives a USB card encoder through native functions in bwusbapi.dll to write, read and cancel key
 * cards for command rows taken from obj["ResultSets"][0][K]. Each operation gets its card-type
 * numbers from the hotel's INI settings, calls one native function and logs the status as text
 * from ShowWrInfo. It then reports the outcome for the row's ID through
 * Hotel_Interface_Cmd_Update. Connect has to run before CardWrite, because it caches the lock card
 * type in getLockType, which CardWrite passes to the encoder and CardRead uses to choose its
 * display layout.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace KapiKart.Models
{
    /// <summary>
    /// Implements the door-lock operations for this encoder synchronously on the caller's thread.
    /// Each outcome is both logged to the WriteLog text box and reported for the command row.
    /// </summary>
    internal class Bonwin : DoorLockBase, IZentatorDoorLock
    {
        public string EncoderId { get; set; }
        public string IpAdress { get; set; }
        public string Port { get; set; }
        /// <summary>
        /// Lock card type cached by Connect from the "Bonwin Lock Card Type" setting. CardWrite
        /// passes it to st_wrkeycard, and CardRead shows room data only when it equals 30. It stays
        /// 0 until Connect runs.
        /// </summary>
        public int getLockType { get; set; }
        /// <summary>
        /// Card type text cached by Connect; CardWrite does not read this property but calls
        /// getCardType again.
        /// </summary>
        public string _getCardType { get; set; }
        /// <summary>
        /// Must hold a TextBox or null, because every AddLog call casts it with (TextBox) and any
        /// other object makes that cast throw InvalidCastException.
        /// </summary>
        public object WriteLog { get; set; }

        /// <summary>
        /// Native encoder entry points, each returning an int status that ShowWrInfo turns into
        /// text, with 0 meaning success. Byte arrays are passed for the native code to read or
        /// fill. Only st_wrkeycard, st_rdkeycard and st_cancelkey are called in this class.
        /// </summary>
        [DllImport("bwusbapi.dll", EntryPoint = "dev_openbuzz", CharSet = CharSet.Auto)]
        public static extern int dev_openbuzz(int cardType);
        [DllImport("bwusbapi.dll", EntryPoint = "st_wrkeycard", CharSet = CharSet.Auto)]
        public static extern int st_wrkeycard(int cardType, byte[] Buff);
        [DllImport("bwusbapi.dll", EntryPoint = "st_rdkeycard", CharSet = CharSet.Auto)]
        public static extern int st_rdkeycard(int cardType, byte[] Buff);
        [DllImport("bwusbapi.dll", EntryPoint = "st_cancelkey", CharSet = CharSet.Auto)]
        public static extern int st_cancelkey(int cardType, int cAddress);
        [DllImport("bwusbapi.dll", EntryPoint = "bw50x_wrcard", CharSet = CharSet.Auto)]
        public static extern int bw50x_wrcard(int cardType, byte[] Buff, byte[] CID);
        [DllImport("bwusbapi.dll", EntryPoint = "bw50x_rdcard", CharSet = CharSet.Auto)]
        public static extern int bw50x_rdcard(int cardType, byte[] Buff, byte[] CID);
        [DllImport("bwusbapi.dll", EntryPoint = "bw50x_getid", CharSet = CharSet.Auto)]
        public static extern int bw50x_getid(int cardType, byte[] CID);
        [DllImport("bwusbapi.dll", EntryPoint = "bw50x_cancel_card", CharSet = CharSet.Auto)]
        public static extern int bw50x_cancel_card(int cardType, byte[] CID);
        [DllImport("bwusbapi.dll", EntryPoint = "bw803_rdkey", CharSet = CharSet.Auto)]
        public static extern int bw803_rdkey(int f_sec, byte[] crdinfo, byte[] rooms);
        [DllImport("bwusbapi.dll", EntryPoint = "bw803_wrkey", CharSet = CharSet.Auto)]
        public static extern int bw803_wrkey(int f_sec, byte[] crdinfo, byte[] rooms);
        [DllImport("bwusbapi.dll", EntryPoint = "bw403_rdkey", CharSet = CharSet.Auto)]
        public static extern int bw403_rdkey(int f_sec, byte[] crdinfo, byte[] rooms);
        [DllImport("bwusbapi.dll", EntryPoint = "bw403_wrkey", CharSet = CharSet.Auto)]
        public static extern int bw403_wrkey(int f_sec, byte[] crdinfo, byte[] rooms);
        [DllImport("bwusbapi.dll", EntryPoint = "bw423_rdkey", CharSet = CharSet.Auto)]
        public static extern int bw423_rdkey(int f_sec, byte[] crdinfo, byte[] rooms);
        [DllImport("bwusbapi.dll", EntryPoint = "bw423_wrkey", CharSet = CharSet.Auto)]
        public static extern int bw423_wrkey(int f_sec, byte[] crdinfo, byte[] rooms);
        [DllImport("bwusbapi.dll", EntryPoint = "bw823_wrcard", CharSet = CharSet.Auto)]
        public static extern int bw823_wrcard(byte[] CardData, byte[] CardID);
        [DllImport("bwusbapi.dll", EntryPoint = "bw823_rdcard", CharSet = CharSet.Auto)]
        public static extern int bw823_rdcard(byte[] CardData, byte[] CardID);
        [DllImport("bwusbapi.dll", EntryPoint = "bw893_rdkey", CharSet = CharSet.Auto)]
        public static extern int bw893_rdkey(int f_sec, byte[] crdinfo, byte[] rooms);
        [DllImport("bwusbapi.dll", EntryPoint = "bw893_wrkey", CharSet = CharSet.Auto)]
        public static extern int bw893_wrkey(int f_sec, byte[] crdinfo, byte[] rooms);
        /// <summary>
        /// Scratch buffers shared by the operations. CardRead replaces both and CardWrite replaces
        /// Buff with freshly encoded strings, so their length then follows that text rather than
        /// staying at 100 bytes.
        /// </summary>
        byte[] Buff = new byte[100];
        byte[] CID = new byte[100];
        #region Logic

        /// <summary>
        /// Maps an encoder status code to a message. Only 0 yields plain "Success"; each other
        /// listed code gets a fixed text ending in "Error Code:" and the number. So 4 gives
        /// "Communications overtime,check cables and equipment.Error Code:4", while the unlisted
        /// 236 gives "Other Error.Error Code:236". Codes 250 and 232 share the same text.
        /// </summary>
        public string ShowWrInfo(int Bak)
        {
            string BakInfo = string.Empty;
            switch (Bak)
            {
                case 0:
                    BakInfo = "Success";
                    break;

                case 1:
                    BakInfo = "Failure,please try again.Error Code:" + Bak.ToString();
                    break;

                case 2:
                    BakInfo = "Card type error, please check.Error Code:" + Bak.ToString();
                    break;

                case 3:
                    BakInfo = "No cards,please correct place cards.Error Code:" + Bak.ToString();
                    break;

                case 4:
                    BakInfo = "Communications overtime,check cables and equipment.Error Code:" + Bak.ToString();
                    break;

                case 5:
                    BakInfo = "Address wrong.Error Code:" + Bak.ToString();
                    break;

                case 6:
                    BakInfo = "Length wrong.Error Code:" + Bak.ToString();
                    break;

                case 7:
                    BakInfo = "Data format error,please try again.Error Code:" + Bak.ToString();
                    break;

                case 8:
                    BakInfo = "Certification cards wrong,please use carefully.Error Code:" + Bak.ToString();
                    break;

                case 9:
                    BakInfo = "Cards have been damaged or the system does not support it.Error Code:" + Bak.ToString();
                    break;

                case 10:
                    BakInfo = "Data checksum error,please try again.Error Code:" + Bak.ToString();
                    break;

                case 11:
                    BakInfo = "Hotel cipher incorrect,please use carefully.Error Code:" + Bak.ToString();
                    break;

                case 12:
                    BakInfo = "USB device parameters was wrong, the need to install equipment and drive.Error Code:" + Bak.ToString();
                    break;

                case 13:
                    BakInfo = "USB device parameters wrong.Error Code:" + Bak.ToString();
                    break;

                case 14:
                    BakInfo = "Open USB devices wrong.Error Code:" + Bak.ToString();
                    break;

                case 40:
                    BakInfo = "Not Disabled Card,Can not to Write.Error Code:" + Bak.ToString();
                    break;

                case 41:
                    BakInfo = "Disabled Card.Error Code:" + Bak.ToString();
                    break;

                case 51:
                    BakInfo = "Not blank Card.Error Code:" + Bak.ToString();
                    break;

                case 52:
                    BakInfo = "Blank Card.Error Code:" + Bak.ToString();
                    break;

                case 55:
                    BakInfo = "No registration document.Error Code:" + Bak.ToString();
                    break;

                case 56:
                    BakInfo = "Registration information error.Error Code:" + Bak.ToString();
                    break;

                case 57:
                    BakInfo = "AVG Anti-Spyware.Error Code:" + Bak.ToString();
                    break;

                case 255:
                    BakInfo = "No card or password verification wrong.Error Code:" + Bak.ToString();
                    break;

                case 254:
                    BakInfo = "CRC wrong.Error Code:" + Bak.ToString();
                    break;

                case 253:
                    BakInfo = "Value overflow error.Error Code:" + Bak.ToString();
                    break;

                case 252:
                    BakInfo = "Certification failure.Error Code:" + Bak.ToString();
                    break;

                case 251:
                    BakInfo = "Parity wrong.Error Code:" + Bak.ToString();
                    break;

                case 250:
                    BakInfo = "Communications module failure.Error Code:" + Bak.ToString();
                    break;

                case 248:
                    BakInfo = "Serial numbers wrong.Error Code:" + Bak.ToString();
                    break;

                case 247:
                    BakInfo = "Loading the wrong password.Error Code:" + Bak.ToString();
                    break;

                case 246:
                    BakInfo = "No password verification.Error Code:" + Bak.ToString();
                    break;

                case 245:
                    BakInfo = "Receiving the data bits error.Error Code:" + Bak.ToString();
                    break;

                case 244:
                    BakInfo = "Receiving the data byte error.Error Code:" + Bak.ToString();
                    break;

                case 242:
                    BakInfo = "Transfer orders wrong.Error Code:" + Bak.ToString();
                    break;

                case 241:
                    BakInfo = "Write card failure.Error Code:" + Bak.ToString();
                    break;

                case 240:
                    BakInfo = "Failure to increase operating.Error Code:" + Bak.ToString();
                    break;

                case 239:
                    BakInfo = "Failure to reduce operating.Error Code:" + Bak.ToString();
                    break;

                case 238:
                    BakInfo = "Readers failure.Error Code:" + Bak.ToString();
                    break;

                case 237:
                    BakInfo = "Module FIFO overflow.Error Code:" + Bak.ToString();
                    break;

                case 235:
                    BakInfo = "Data frames wrong.Error Code:" + Bak.ToString();
                    break;

                case 232:
                    BakInfo = "Communications module failure.Error Code:" + Bak.ToString();
                    break;

                case 231:
                    BakInfo = "Initialization module wrong.Error Code:" + Bak.ToString();
                    break;

                case 230:
                    BakInfo = "Module interface errors.Error Code:" + Bak.ToString();
                    break;

                // Any code without its own case lands here, including the gaps 15–39 and 249.
                default:
                    BakInfo = "Other Error.Error Code:" + Bak.ToString();
                    break;
            }

            return BakInfo;
        }

        /// <summary>
        /// A copy goes through the same write path. CardWrite does not branch on its flag, so a
        /// copy is encoded with the same data as a new card.
        /// </summary>
        public void CardCopy(JObject obj, int K)
        {
            CardWrite(obj, K, true);
        }

        /// <summary>
        /// Cancels the card on the encoder and reports the status. Unlike CardWrite, it reads the
        /// lock card type from settings on each call instead of using the value cached by Connect.
        /// </summary>
        public void CardDelete(JObject obj, int K)
        {
            try
            {
                int cardKind = getLckCardType();
                // 15 is passed as the cAddress argument. The returned status becomes "OK" when it
                // is 0 and the ShowWrInfo text otherwise in the report below.
                int BakInfo = st_cancelkey(cardKind, 15);
                AddLog(ShowWrInfo(BakInfo), (TextBox)WriteLog);
                Hotel_Interface_Cmd_Update(obj["ResultSets"][0][K]["ID"].ToString(), 1.ToString(), HotelId, BakInfo == 0 ? "OK" : ShowWrInfo(BakInfo), loginToken);
            }
            catch (Exception ex)
            {
                // Any exception, such as an unparsable card type setting, is reported against the
                // command instead of propagating. Messages longer than 500 characters are cut to
                // their first 499.
                string message = "";

                if (ex.Message != null)
                {
                    message = ex.Message;
                }
                else
                {
                    message = "Hata. Kart basım işlemi başarısız.";
                }
                if (message.Length > 500)
                {
                    message = message.Substring(0, 499);
                }
                Hotel_Interface_Cmd_Update(obj["ResultSets"][0][K]["ID"].ToString(), 1.ToString(), HotelId, message, loginToken);
            }
        }

        /// <summary>
        /// Reads a card into Buff and, on success, shows its contents in a message box before
        /// reporting the status. The box is modal, so the report is sent only after the user closes
        /// it.
        /// </summary>
        public void CardRead(JObject obj, int K)
        {
            try
            {
                string ReadText, _getKeyType;
                int BakInfo = 0;
                int cardKind = getLckCardType();
                // Request pattern encoded into Buff. st_rdkeycard receives this buffer, and its
                // bytes are read back afterwards.
                _getKeyType = "1111111100000000000000000000000000000000000000000000000000000000000000000000000000000000000000";
                // gb2312 encodes these digit strings as one byte per character, so indexes into
                // Buff line up with character positions.
                Encoding encoding = System.Text.Encoding.GetEncoding("gb2312");
                Buff = encoding.GetBytes(_getKeyType);
                CID = encoding.GetBytes("00000000000000000000000000000000000000000000000000000000000000000000000000000000000000000");
                BakInfo = st_rdkeycard(cardKind, Buff);
                // The status is logged before it is checked, so every read leaves a log line even
                // when it fails.
                AddLog(ShowWrInfo(BakInfo), (TextBox)WriteLog);
                if (BakInfo == 0)
                {
                    ReadText = "";
                    // Lock type 30 shows 35 data characters plus room data taken from CID. Any
                    // other type shows the first 41 characters of Buff.
                    if (getLockType == 30)
                    {
                        string strCID;
                        int iLen;
                        for (int I = 0; I < 35; I++)
                        {
                            ReadText = ReadText + Convert.ToChar(Buff[I]);
                        }

                        strCID = "";
                        // Only the first 49 characters of CID are considered, so the room field
                        // decoded below fits at most eight six-character rooms after the count
                        // digit (1 + 8 × 6 = 49).
                        for (int I = 0; I < 49; I++)
                        {
                            strCID = strCID + Convert.ToChar(CID[I]);
                        }
                        // The first CID character is a room count n, and the next n*6 characters
                        // are kept, six per room; a leading "2" keeps 12 characters. A non-digit
                        // first character makes Convert.ToInt16 throw, which goes to the catch
                        // below.
                        iLen = Convert.ToInt16(strCID.Substring(0, 1));
                        strCID = strCID.Substring(1, iLen * 6);
                        MessageBox.Show("Read data:" + "\r\n" + "Card data:" + ReadText + "\r\n" + "room data" + strCID);
                    }
                    else
                    {
                        // This layout reads 41 characters, so Buff must hold at least 41 bytes
                        // after the read.
                        for (int I = 0; I < 41; I++)
                        {
                            ReadText = ReadText + Convert.ToChar(Buff[I]);
                        }
                        MessageBox.Show("\r\n" + "Read data:" + ReadText);
                    }
                }
                // Reported on both success and failure. A failed read shows no message box, but
                // its ShowWrInfo text goes into the report.
                Hotel_Interface_Cmd_Update(obj["ResultSets"][0][K]["ID"].ToString(), 1.ToString(), HotelId, BakInfo == 0 ? "OK" : ShowWrInfo(BakInfo), loginToken);
            }
            catch (Exception ex)
            {
                // Same reporting as in CardDelete: the exception text replaces the status and is
                // cut to 499 characters when it exceeds 500.
                string message = "";

                if (ex.Message != null)
                {
                    message = ex.Message;
                }
                else
                {
                    message = "Hata. Kart basım işlemi başarısız.";
                }
                if (message.Length > 500)
                {
                    message = message.Substring(0, 499);
                }
                Hotel_Interface_Cmd_Update(obj["ResultSets"][0][K]["ID"].ToString(), 1.ToString(), HotelId, message, loginToken);
            }
        }

        /// <summary>
        /// Reads the "Bonwin Lock Card Type" setting, with "7" as ReadExeIni's last argument, and
        /// parses it after trimming. Text that is not an integer makes Convert.ToInt32 throw
        /// FormatException, which surfaces from Connect or lands in the catch of CardRead or
        /// CardDelete.
        /// </summary>
        private int getLckCardType()
        {
            return Convert.ToInt32(ReadExeIni(HotelId, "EASYPMS", "Kapı Kilit", "Bonwin Lock Card Type", "7").Trim());
        }

        /// <summary>
        /// Builds the card payload from command row K and writes it with st_wrkeycard. Dates come
        /// from CIN and COUT and the room from ROOMNO, while LOCKNO is only logged. On success the
        /// report says "Kart Hazırlandı"; otherwise it carries the ShowWrInfo text.
        /// </summary>
        public void CardWrite(JObject obj, int K, bool CardCopy)
        {
            try
            {
                // DateTime.Parse uses the current culture, so CIN and COUT must be in a form it
                // accepts; a failure goes to the catch and is reported.
                DateTime cinDate = DateTime.Parse(obj["ResultSets"][0][K]["CIN"].ToString());
                AddLog("cinDate: " + cinDate.ToString(), (TextBox)WriteLog);
                DateTime coutDate = DateTime.Parse(obj["ResultSets"][0][K]["COUT"].ToString());
                AddLog("coutDate: " + coutDate.ToString(), (TextBox)WriteLog);

                string lockNo = obj["ResultSets"][0][K]["LOCKNO"].ToString();
                AddLog("IslenecekOdano: " + lockNo, (TextBox)WriteLog);
                string _getRoomNo = obj["ResultSets"][0][K]["ROOMNO"].ToString();
                string _getKeyType;
                // lockType is the value cached by Connect, not a fresh settings read, so it is 0
                // if Connect has not run.
                int iRecord, lockType = getLockType;

                // Check-in keeps its minutes as yyyyMMddHHmm (12 digits). Check-out keeps only the
                // day and always ends in 1200, so any time of day in COUT is replaced.
                string cDate = string.Format("{0:yyyyMMddHHmm}", cinDate);
                string outDate = string.Format("{0:yyyyMMdd}", coutDate) + "1200";
                // The room number is written twice: once after the eight 1s and again after the
                // two dates.
                string loopNo = _getRoomNo;
                _getKeyType = getCardType();
                // Room numbers must be exactly six characters so the fields keep fixed positions.
                // For example, "101" throws "Oda numarası 6 haneli olmalıdır: 101", which the
                // catch reports as the command's result.
                if (_getRoomNo != null)
                {
                    if (_getRoomNo.Length != 6)
                        throw new Exception("Oda numarası 6 haneli olmalıdır: " + _getRoomNo);
                }
                Encoding encoding = System.Text.Encoding.GetEncoding("gb2312");
                // Field order is the card type text from settings, eight 1s, the room (6),
                // check-out (12), check-in (12), the room again (6), then zero padding. The card
                // type text is not length-checked, so its length shifts every later field.
                _getKeyType =
                        _getKeyType + "11111111" + _getRoomNo + outDate + cDate + loopNo + "0000000000000000000000000000000000000000000";
                Buff = encoding.GetBytes(_getKeyType);
                // The encoder receives lockType as its card type argument, while the card type
                // setting travels inside the payload.
                iRecord = st_wrkeycard(lockType, Buff);
                if (iRecord == 0)
                    AddLog("Write data:" + _getKeyType, (TextBox)WriteLog);
                string ret = ShowWrInfo(iRecord);
                AddLog(ret, (TextBox)WriteLog);
                Hotel_Interface_Cmd_Update(obj["ResultSets"][0][K]["ID"].ToString(), 1.ToString(), HotelId, iRecord == 0 ? "Kart Hazırlandı" : ret, loginToken);
                if (iRecord == 0)
                    AddLog("Anahtar hazırlandı!", (TextBox)WriteLog);
            }
            catch (Exception ex)
            {
                // Same reporting as in CardDelete.
                string message = "";

                if (ex.Message != null)
                {
                    message = ex.Message;
                }
                else
                {
                    message = "Hata. Kart basım işlemi başarısız.";
                }
                if (message.Length > 500)
                {
                    message = message.Substring(0, 499);
                }
                Hotel_Interface_Cmd_Update(obj["ResultSets"][0][K]["ID"].ToString(), 1.ToString(), HotelId, message, loginToken);
            }
        }

        /// <summary>
        /// Caches the two card type settings used by the other operations and returns true whenever
        /// it returns. A non-integer lock card type setting throws out of this method instead of
        /// returning false.
        /// </summary>
        public bool Connect()
        {
            getLockType = getLckCardType();
            _getCardType = getCardType();
            return true;
        }

        /// <summary>
        /// Returns the trimmed "Bonwin Card Type" setting, read with an empty string as
        /// ReadExeIni's last argument. CardWrite puts it at the front of the payload.
        /// </summary>
        public string getCardType()
        {
            return ReadExeIni(HotelId, "EASYPMS", "Kapı Kilit", "Bonwin Card Type", "").Trim();
        }

        #endregion Logic
    }
}
