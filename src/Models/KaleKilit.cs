/*
 * Drives a card encoder through native LV3_ functions and links it to the hotel service's
 * interface-command rows. Connect or KaleKilit_L3_Baglan sets up the encoder from ini settings and
 * sets the static Baglandi flag. CardWrite, CardDelete and KartOku check that flag and reconnect
 * first when it is false. CardWrite reads the card ID, builds room and stay-time parameters from
 * the row obj["ResultSets"][0][K], issues a guest card and posts the card number and a status back
 * to the service. CardRead and CardDelete read or blank a card and then report the command. Native
 * return codes become exceptions through HataIsle or Turkish log text through HataIsle2, and
 * progress goes through AddLog to the control held in WriteLog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace KapiKart.Models
{
    /// <summary>
    /// Instance fields hold scratch state for one card operation. CardWrite sets IslenecekOdano and
    /// RtCode, and LockNoControl and Hotel_InterFace_Cmd_Update read them afterwards, so those two
    /// methods see the values left by the most recent CardWrite.
    /// </summary>
    public class KaleKilit : DoorLockBase, IZentatorDoorLock
    {

        /// <summary>
        /// Every import resolves its entry point from DLL_FilePath. This one and both
        /// LV3_SetAuthCode overloads declare StdCall explicitly; the others use the DllImport
        /// default.
        /// </summary>
        [DllImport(DLL_FilePath, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern Int16 LV3_InitializeSystem(Int16 LockType);

        [DllImport(DLL_FilePath, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern Int16 LV3_SetAuthCode(string RegCode, Int16 WorkSector, Int16 ShowSectorMain, Int16 ShowExtSector1, Int16 ShowExtSector2, Int16 PubDoorSector, Int16 ExtendSector1, Int16 ExtendSector2);

        /// <summary>
        /// Private overload taking ref byte. KaleKilit_L3_Baglan passes ref RegCodeBytes[0], so the
        /// native side gets a pointer to the start of the 16-byte code buffer instead of a
        /// marshalled string.
        /// </summary>
        [DllImport(DLL_FilePath, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        static extern Int16 LV3_SetAuthCode(ref byte RegCode, Int16 WorkSector, Int16 ShowSectorMain, Int16 ShowExtSector1, Int16 ShowExtSector2, Int16 PubDoorSector, Int16 ExtendSector1, Int16 ExtendSector2);
        /// <summary>
        /// Fills the caller's byte array with the card ID. CardWrite passes the 7-byte CardNumber
        /// field and reads exactly 7 bytes back.
        /// </summary>
        [DllImport(DLL_FilePath)]
        public static extern Int16 LV3_ReadCardID(byte[] CardID);

        [DllImport(DLL_FilePath)]
        public static extern Int16 LV3_BeepOk();

        /// <summary>
        /// CardType and CardInfo are passed by reference. KartOku hands over the first element of a
        /// 5000-byte buffer that receives the card description text.
        /// </summary>
        [DllImport(DLL_FilePath)]
        static extern Int16 LV3_ReadCardInfo(Int16 lang, ref byte CardType, ref byte CardInfo);

        [DllImport(DLL_FilePath)]
        public static extern Int16 LV3_IssueBlankCard();

        [DllImport(DLL_FilePath)]
        public static extern Int16 LV3_IssueChiefCard();

        /// <summary>
        /// Takes the room, suite, public-door, option and operation arrays plus start and end time
        /// strings. CardWrite fills all of them before each call.
        /// </summary>
        [DllImport(DLL_FilePath)]
        public static extern Int16 LV3_IssueGuestCard(byte[] RoomPara, byte[] Suite, Int16[] PubDoor, byte[] OptionNO, string StartTime, string EndTime, byte[] OpPara, Int16 ExtRoomAmt);


        private const string DLL_FilePath = "LevelLock.dll";

        private Int16[] ArrSmallInt0_7 = new Int16[7];

        /// <summary>
        /// Static, so one connection flag is shared by every KaleKilit instance in the process. A
        /// successful connect on any instance makes the others skip reconnecting.
        /// </summary>
        public static Boolean Baglandi { get; private set; } = false;
        public String EncoderId { get; set; }
        public String IpAdress { get; set; }
        public String Port { get; set; }
        /// <summary>
        /// Declared as Object but cast to TextBox at every AddLog call. Assigning anything other
        /// than a TextBox or null makes those casts throw InvalidCastException.
        /// </summary>
        public Object WriteLog { get; set; }
        public String WaitMode { get; set; } = "";

        String IslenecekCiTarihi, IslenecekCoTarihi, KartNoStr;
        Int16 i;
        Int16 BinaNo;
        /// <summary>
        /// RtCode here is the field used by CardWrite and the response text of
        /// Hotel_InterFace_Cmd_Update. The methods that declare a local RtCode do not touch it.
        /// </summary>
        int Sn, Sl, RtCode;

        Boolean Klima, MasterKart;

        private string cinHour = "";
        private string cinMinute = "";
        private string cinDate = "";
        private string coutHour = "";
        private string coutMinute = "";
        private string coutDate = "";
        private string cinMonth = "";
        private string cinDay = "";
        private string cinYear = "";
        private string coutMont = "";
        private string coutDay = "";
        private string coutYear = "";
        /// <summary>
        /// Lock number of the room being written, with any "S" removed and left-padded to at least
        /// four characters by CardWrite. LockNoControl checks it.
        /// </summary>
        private string IslenecekOdano = "";
        private string KartNo = "";
        private Int16[] Rom = new Int16[7];
        private Int16[] CardID = new Int16[7];
        private Int16[] OdaNo = new Int16[6];
        private char[] OdaNoChr = new char[5];
        private Int16[] CiDateTime = new Int16[4];
        private Int16[] CoDateTime = new Int16[4];
        private char[] CiDateTimeChr = new char[11];
        private char[] CoDateTimeChr = new char[11];
        private int Yil = 0;
        private int Ay = 0;
        private int Gun = 0;
        private int Saat = 0;
        private int Dakika = 0;
        private string RoomNo = "";
        /// <summary>
        /// Four room-number bytes for LV3_IssueGuestCard, one per digit. With a five-character lock
        /// number, the last byte holds the final two digits together.
        /// </summary>
        private byte[] RoomNumber = new byte[4];
        private byte[] Suite = new byte[8];
        private byte[] OptionNO = new byte[3];
        private byte[] CiDate = new byte[11];
        private byte[] CoDate = new byte[11];
        private byte[] OpPara = new byte[8];
        private byte[] CardNumber = new byte[7];
        private Int16[] PubDoor = new Int16[7];
        private string CinStr = "";
        private string CoutStr = "";
        private byte[] StartTime = new byte[12];
        private byte[] EndTime = new byte[12];

        /// <summary>
        /// Connects and authorizes the encoder and returns true only when it reaches the end of the
        /// try block. Any exception, including the ones HataIsle throws for nonzero native codes,
        /// is logged, clears Baglandi and returns false.
        /// </summary>
        public Boolean KaleKilit_L3_Baglan()
        {
            try
            {
                Int16 RtCode;
                Int16 PortNo = 0, j = 0, k = 0, m = 0;
                String RegCode;
                char[] RegChr = new char[16];
                byte[] RegCodeBytes = new byte[16];
                Int16[] ArrSmallInt0_7 = new Int16[7];

                // The ini value defaults to "5". Convert.ToInt16 throws on non-numeric text, which
                // ends in the catch block and returns false.
                PortNo = Convert.ToInt16(ReadExeIni(HotelId, "EASYPMS", "DOORLOCK", "Com Port Number", "5"));
                AddLog("Port No: " + PortNo.ToString(), (TextBox)WriteLog);

                // PortNo is passed as the LockType argument of LV3_InitializeSystem.
                RtCode = LV3_InitializeSystem(PortNo);

                // HataIsle always throws, so a nonzero code here skips the rest of the method and
                // lands in the catch block.
                if (RtCode != 0)
                {
                    HataIsle(RtCode, "Lisans");
                }

                RegCode = ReadExeIni(HotelId, "EASYPMS", "KaleKilit", "Lisans Kodu", "xxxx-xxxx-xxxx-xxxx");
                // Dashes are removed so a code stored as four groups of four, like the default
                // pattern, becomes 16 characters.
                RegCode = RegCode.Replace("-", "");

                // Copies the first 16 characters. A code shorter than 16 after dash removal throws
                // IndexOutOfRangeException here, before the explicit length check below.
                for (j = 0; j < 16; j++)
                {
                    RegChr[j] = RegCode[j];
                }

                // Reads the seven sector settings named "Yazilacak Track 0." to "Yazilacak Track
                // 6.", each defaulting to 0. Int16.Parse throws on non-numeric text.
                for (k = 0; k < 7; k++)
                {
                    ArrSmallInt0_7[k] = Int16.Parse(ReadExeIni(HotelId, "EASYPMS", "KaleKilit", "Yazilacak Track " + k.ToString() + ".", "0"));
                    AddLog("Yazilacak Track " + k.ToString() + " " + ArrSmallInt0_7[k].ToString(), (TextBox)WriteLog);
                }
                // Checks the ASCII byte length, so a code longer than 16 characters is rejected
                // with a log line and false, without an exception.
                if (Encoding.ASCII.GetBytes(RegCode).Length != 16)
                {
                    AddLog("Registration Code Error", (TextBox)WriteLog);
                    return false;
                }

                for (m = 0; m < Encoding.ASCII.GetBytes(RegCode).Length; m++)
                {
                    RegCodeBytes[m] = Encoding.ASCII.GetBytes(RegCode)[m];
                }


                // The seven values are passed in order as WorkSector, ShowSectorMain,
                // ShowExtSector1, ShowExtSector2, PubDoorSector, ExtendSector1 and ExtendSector2.
                RtCode = LV3_SetAuthCode(ref RegCodeBytes[0], ArrSmallInt0_7[0], ArrSmallInt0_7[1], ArrSmallInt0_7[2], ArrSmallInt0_7[3], ArrSmallInt0_7[4], ArrSmallInt0_7[5], ArrSmallInt0_7[6]);
                AddLog("LV3_SetAuthCode: " + RtCode.ToString(),(TextBox)WriteLog);

                // Baglandi is set only after both native calls have returned 0, because a nonzero
                // code throws through HataIsle first.
                if (RtCode != 0) HataIsle(RtCode, "SystemInitialization");

                Baglandi = true;

                AddLog("Bağlantı sağlandı.", (TextBox)WriteLog);
                return true;
            }
            catch (Exception ex)
            {
                AddLog("Hata. Hata Kodu= " + ex.Message, (TextBox)WriteLog);
                Baglandi = false;
                return false;

            }
        }

        /// <summary>
        /// Maps a native return code to an English message and throws it as an Exception. It throws
        /// on every path, with an empty message for codes the switch does not list. HataFonksiyon
        /// is not read.
        /// </summary>
        public void HataIsle(Int16 HataKodu, string HataFonksiyon)
        {
            string Sonuc = "";
            switch (HataKodu)
            {
                case 80:
                    Sonuc = "Error in request for the card reader";
                    break;
                case 81:
                    Sonuc = "Fail to read the card code!";
                    break;
                case 82:
                    Sonuc = "Fail to choose card!";
                    break;
                case 83:
                    Sonuc = "Fail to verify the key for card data. ";
                    break;
                case 84:
                    Sonuc = "Fail to write data into the card!";
                    break;
                case 86:
                    Sonuc = "Fail to read data from the card!";
                    break;
                case 89:
                    Sonuc = "No card exists";
                    break;
                case 90:
                    Sonuc = "Card reader can not be detected.";
                    break;
                case 91:
                    Sonuc = "Invalid card";
                    break;
                case 92:
                    Sonuc = "Incorrect card type";
                    break;
                case 93:
                    Sonuc = "Read-write error.";
                    break;
                case 94:
                    Sonuc = "The communication port still close.";
                    break;
                case 95:
                    Sonuc = "End of reading data card.(finish receiving data)";
                    break;
                case 98:
                    Sonuc = "Other error";
                    break;
                case 99:
                    Sonuc = "The port have been took up";
                    break;

                case 100:
                    Sonuc = "Communication error";
                    break;
                case 101:
                    Sonuc = "Dongle authority is not allowed to operate this function. Please redo it";
                    break;
                case 102:
                    Sonuc = "Fail to write data to dongle!";
                    break;
                case 103:
                    Sonuc = "Fail to verify the password of dongle!";
                    break;
                case 104:
                    Sonuc = "This dongle has been locked up and can’t be used any more!";
                    break;
                case 105:
                    Sonuc = "Dongle parameter Error!";
                    break;
                case 106:
                    Sonuc = "Error in operating this dongle!";
                    break;
                case 107:
                    Sonuc = "Fail to send data to this dongle!";
                    break;
                case 108:
                    Sonuc = "Fail to receive data from this dongle!";
                    break;
                case 109:
                    Sonuc = "Fail to encrypt the dongle!";
                    break;
                case 110:
                    Sonuc = "Fail to decrypt the dongle!";
                    break;
                case 111:
                    Sonuc = "Error to read data from the dongle!";
                    break;
                case 112:
                    Sonuc = "Dongle is running!";
                    break;
                case 113:
                    Sonuc = "Dongle is not running!";
                    break;
                case 114:
                    Sonuc = "Error in the dongle password!";
                    break;
                case 115:
                    Sonuc = "Can not find the dongle!";
                    break;
                case 116:
                    Sonuc = "Fail to run the dongle!";
                    break;
                case 117:
                    Sonuc = "Verifying time of dongle password is 0.";
                    break;
                case 118:
                    Sonuc = "Error in format of the dongle password!";
                    break;
                case 119:
                    Sonuc = "Data written into the dongle is too long!";
                    break;
                case 120:
                    Sonuc = "Error in dongle password!";
                    break;

                case 126:
                    Sonuc = "Some system file is missing.";
                    break;
                case 127:
                    Sonuc = "Fail to save file.";
                    break;
                case 128:
                    Sonuc = "Fail to read file.";
                    break;

                case 148:
                    Sonuc = "The version of backup file does not match this application!";
                    break;
                case 149:
                    Sonuc = "Structure of the backup file is not completed or error in verifying error!";
                    break;
                case 150:
                    Sonuc = "Software types do not match.";
                    break;
                case 151:
                    Sonuc = "The name has already existed!";
                    break;
                case 153:
                    Sonuc = "The data is not found or it is not the only existence.";
                    break;
                case 155:
                    Sonuc = "This data has associated data!";
                    break;
                case 156:
                    Sonuc = "Cannot find file(picture)in the specified path";
                    break;
                case 164:
                    Sonuc = "Dongle does not match the software.";
                    break;
                case 165:
                    Sonuc = "The system is expired.";
                    break;
                case 166:
                    Sonuc = "Please insert an initialized card from our company.";
                    break;
                case 167:
                    Sonuc = "Registration code will be out of use soon, please contact the dealer to renew it!";
                    break;
                case 168:
                    Sonuc = "Issuing time parameter is out of the valid period of the software!";
                    break;

                case 171:
                    Sonuc = "Error in executing initialization!";
                    break;
                case 172:
                    Sonuc = "Error in unknown encrypted device!";
                    break;
                case 173:
                    Sonuc = "Unknown error in issuing card!";
                    break;
                case 174:
                    Sonuc = "Error in encrypting or decrypting!";
                    break;

                case 10:
                    Sonuc = "Error in system initialization!";
                    break;
                case 11:
                    Sonuc = "Have not initialize system yet!";
                    break;
                case 12:
                    Sonuc = "Format error in card parameters";
                    break;
                case 13:
                    Sonuc = "System does not support this type of card";
                    break;
                case 14:
                    Sonuc = "Card-issuing parameter is out of permission";
                    break;
                case 15:
                    Sonuc = "System does not support this kind of port for Issuer";
                    break;
                case 16:
                    Sonuc = "Can not issue cards which lap over";
                    break;
                case 17:
                    Sonuc = "Error in card data verification";
                    break;
                case 18:
                    Sonuc = "Current card type is different from the card which the system read";
                    break;
                case 19:
                    Sonuc = "Error in card data format";
                    break;

                case 23:
                    Sonuc = "This card has been initialized already";
                    break;
                case 24:
                    Sonuc = "This card is not suit for this system!  (Different Authorization code)";
                    break;
                case 25:
                    Sonuc = "Password from this card is not suit for this system! （different time password）";
                    break;
                case 26:
                    Sonuc = "This card is the Authorization card for this system. Can not be issued as other kinds of card!";
                    break;
                case 27:
                    Sonuc = "Error in recognizing card type!";
                    break;
                case 28:
                    Sonuc = "System is not in the state of completing this action!";
                    break;
                case 30:
                    Sonuc = "System time is earlier than the replace time!";
                    break;
                case 31:
                    Sonuc = "This card is not a blank card. Please recycle it first";
                    break;
                case 32:
                    Sonuc = "Error in format of the card code!";
                    break;
                case 33:
                    Sonuc = "Error in Registration Code format";
                    break;
                case 34:
                    Sonuc = "Dongle language does not match the system language";
                    break;
                case 35:
                    Sonuc = "Error in code format in the system";
                    break;
                case 36:
                    Sonuc = "Unmatched Authorized Code";
                    break;
                case 37:
                    Sonuc = "Authorized Parameter or Authorized Parameter Format Error";
                    break;
                case 38:
                    Sonuc = "Card type error";
                    break;

                case 51:
                    Sonuc = "Parameters is out of permission";
                    break;
                case 52:
                    Sonuc = "Format error in parameters";
                    break;

                case 40:
                    Sonuc = "Fail to start encryption system";
                    break;
                case 41:
                    Sonuc = "Fail to locate encryption system";
                    break;
                case 42:
                    Sonuc = "Parameter Format Error";
                    break;
                case 43:
                    Sonuc = "Address for the encrypted data is incorrect";
                    break;
                case 44:
                    Sonuc = "Communication Error";
                    break;
                case 45:
                    Sonuc = "Password of encryption system is incorrect";
                    break;
                case 46:
                    Sonuc = "Fail to apply the access to the encryption system";
                    break;
                case 47:
                    Sonuc = "Already start up the encryption system";
                    break;
                case 48:
                    Sonuc = "Location memory block error";
                    break;
                case 49:
                    Sonuc = "Data of Upgrade Package is invalid";
                    break;
                case 50:
                    Sonuc = "Synchronous Data Error";
                    break;

                case 202:
                    Sonuc = "Error in registration code format";
                    break;
                case 203:
                    Sonuc = "Error in new registration code format";
                    break;
                case 204:
                    Sonuc = "The two registration code are not from the same authorization code";
                    break;
                case 205:
                    Sonuc = "Error in date format of old registration code";
                    break;
                case 206:
                    Sonuc = "Error in date format of new registration code";
                    break;
                case 207:
                    Sonuc = "The deadline of new registration code is earlier then old one";
                    break;
                case 208:
                    Sonuc = "New registration code has been out of use";
                    break;
                case 209:
                    Sonuc = "New registration code will be out of use in one week";
                    break;
            }
            throw new Exception(Sonuc);
        }

        /// <summary>
        /// Builds Turkish text from the code and the caller's function name, appending each
        /// matching phrase. The result can repeat a phrase or be empty. It returns the text and
        /// never throws.
        /// </summary>
        public string HataIsle2(Int16 HataKodu, string HataFonksiyon)
        {
            var Sonuc = "";

            if ((HataFonksiyon == "MakeCardOpenPort") && (HataKodu == -2)) Sonuc += "Cihaza Bağlanılamadı!";

            if ((HataFonksiyon == "ReadRom") && (HataKodu == -3)) Sonuc += "Cihazda Kart Yok!";

            // A code of -3 read as UInt16 is 65533, so any -3 adds "Cihazda Kart Yok!". With
            // "ReadRom" and -3, the phrase is appended twice.
            if ((UInt16)HataKodu == 65533) Sonuc += "Cihazda Kart Yok!";

            if ((HataFonksiyon == "ReadCardInfoStr") && (HataKodu == 253)) Sonuc += "Cihazda Kart Yok!";

            if ((HataFonksiyon == "SystemInitialization") && (HataKodu == 41)) Sonuc += "USB Dongle Takılı Değil!";

            if (HataFonksiyon == "Lisans") Sonuc += " Lisans Bilgisi Hatalı!";

            if (HataFonksiyon == "ReadCard") Sonuc += " Kart Numarası Okunamadı!";

            if (HataFonksiyon == "MakeGuestCard") Sonuc += " Kart Yapılamadı!";

            return Sonuc;
        }

        /// <summary>
        /// Passes straight through to LV3_ReadCardID and returns its native code without logging or
        /// translation.
        /// </summary>
        public Int16 ReadCard(byte[] cardnumber)
        {
            return LV3_ReadCardID(cardnumber);
        }


        public Boolean Islogin = false;

        /// <summary>
        /// Marks command row K as handled by posting SUCCESS "1" with a response that quotes the
        /// current RtCode field. It then logs whether the service's Success flag was true. It
        /// always ends with a "Kart Hazırlanamadı" log line, so it is meant only for failures.
        /// </summary>
        public void Hotel_InterFace_Cmd_Update(JObject obj, int K)
        {
            string Id;
            string d = "";
            Id = obj["ResultSets"][0][K]["ID"].ToString();
            d = post("{\r\n" +
                                     "\"Action\":\"Update\",\r\n" +
                                     "\"Object\":\"HOTEL_INTERFACE_CMD\",\r\n" +
                                     "\"Row\":{\"ID\":\"" + Id + "\", \"SUCCESS\": \"" + "1" + "\",\"HOTELID\": \"" + HotelId.ToString() + "\",\"RESPONSE\": \"" + "Kart Hazırlanamadı. Result: " + RtCode.ToString() + "\"},\r\n" +
                                     "\"SelectAfterUpdate\": [\"HOTELID\"],                       \r\n" +
                                     "\"LoginToken\":\"" + loginToken + "\"}", null, "", "application/json");
            // JObject.Parse throws if post returns text that is not JSON, and the (bool) cast
            // throws if Success is missing.
            JObject Obj = JObject.Parse(d);
            if ((bool)Obj["Success"] == true)
            {
                AddLog(obj["ResultSets"][0][K]["ROOMNO"].ToString() + "  Nolu oda için kart durumu(cmd) güncellendi", (TextBox)WriteLog);
            }
            else
            {
                AddLog(obj["ResultSets"][0][K]["ROOMNO"].ToString() + " Nolu oda için kart durumu(cmd) güncellenemedi. Nedeni: " + Obj["Message"]?.ToString(), (TextBox)WriteLog);
            }


            AddLog("Kart Hazırlanamadı! Lütfen Tekrar Deneyin. Oda No: " + obj["ResultSets"][0][K]["ROOMNO"].ToString(), (TextBox)WriteLog);

        }

        /// <summary>
        /// Returns false and marks command row K with a failure response when the IslenecekOdano
        /// field is empty. It does not read the lock number from obj itself, so CardWrite has to
        /// set that field first.
        /// </summary>
        public Boolean LockNoControl(JObject obj, int K)
        {
            if ((((IslenecekOdano != null) | (IslenecekOdano.Length != 0)) == false) || (IslenecekOdano == ""))
            {
                AddLog(obj["ResultSets"][0][K]["ROOMNO"].ToString() + " Nolu Oda Kapı Kilit Oda Tanımlarında Yok! ", (TextBox)WriteLog);
                string Id = obj["ResultSets"][0][K]["ID"].ToString();

                string d = post("{\r\n" +
                                             "\"Action\":\"Update\",\r\n" +
                                             "\"Object\":\"HOTEL_INTERFACE_CMD\",\r\n" +
                                             "\"Row\":{\"ID\":\"" + Id + "\", \"SUCCESS\": \"" + "1" + "\",\"HOTELID\": \"" + HotelId.ToString() + "\",\"RESPONSE\": \"" + "Kart Hazırlanamadı. Result: " + RtCode.ToString() + "\"},\r\n" +
                                             "\"SelectAfterUpdate\": [\"HOTELID\"],                       \r\n" +
                                             "\"LoginToken\":\"" + loginToken + "\"}", null, "", "application/json");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes a guest card for row K. It reads the card ID, converts LOCKNO, CIN and COUT into
        /// the native parameters, and calls LV3_IssueGuestCard. On success it stores the card
        /// number on the reservation. Every outcome is reported to the command row, and the method
        /// returns without throwing for native failures.
        /// </summary>
        public void CardWrite(JObject obj, int K, Boolean CardCopy)
        {
            if (Baglandi == false)
            {
                AddLog("Bağlantı başarısız!", (TextBox)WriteLog);
                AddLog("Yeniden bağlantı kuruluyor...", (TextBox)WriteLog);

                // The result of the reconnect is stored but not checked. The card read below runs
                // either way, and its nonzero code is what stops the method.
                Baglandi = KaleKilit_L3_Baglan();
            }

            RtCode = LV3_ReadCardID(CardNumber);
            if (RtCode != 0)
            {
                AddLog(HataIsle2((Int16)RtCode, "ReadCard"), (TextBox)WriteLog);
                Hotel_Interface_Cmd_Update(obj["ResultSets"][0][K]["ID"].ToString(), "1", HotelId, HataIsle2((Int16)RtCode, "ReadCard"), loginToken);
                return;
            }
            KartNo = "";
            // Each of the 7 ID bytes becomes one char of KartNo. This is the value later posted as
            // CARDNO.
            for (i = 0; i < 7; i++)
            {
                KartNo += ((Char)CardNumber[i]).ToString();
            }

            AddLog("Kart No: " + KartNo, (TextBox)WriteLog);

            // Removes every "S" from LOCKNO, so "S101" becomes "101".
            IslenecekOdano = obj["ResultSets"][0][K]["LOCKNO"].ToString().Replace("S", "");
            RoomNo = obj["ResultSets"][0][K]["ROOMNO"].ToString();



            // An empty lock number after "S" removal counts as an undefined room. The row is
            // marked as failed and no card is issued.
            if ((((IslenecekOdano != null) | (IslenecekOdano.Length != 0)) == false) || (IslenecekOdano == ""))
            {
                AddLog(obj["ResultSets"][0][K]["ROOMNO"].ToString() + " Nolu Oda Kapı Kilit Oda Tanımlarında Yok! ", (TextBox)WriteLog);
                Hotel_InterFace_Cmd_Update(obj, K);
            }
            else if (IslenecekOdano == "")
            {
                AddLog(obj["ResultSets"][0][K]["ROOMNO"].ToString() + " Nolu Oda Kapı Kilit Oda Tanımlarında Yok! ", (TextBox)WriteLog);
                Hotel_InterFace_Cmd_Update(obj, K);
            }
            else
            {
                // Left-pads to four characters, so "101" becomes "0101" and gives RoomNumber
                // {0,1,0,1}. Each character must be a digit, or Int32.Parse throws.
                while (IslenecekOdano.Length < 4)
                {
                    IslenecekOdano = "0" + IslenecekOdano;
                }
                // For five characters, the first three digits go into single bytes and the last
                // two form one number. For example, "12305" gives {1,2,3,5} because "05" parses to
                // 5. Six or more characters use only the first four.
                if (IslenecekOdano.Length == 5)
                {
                    RoomNumber[0] = (byte)Int32.Parse(IslenecekOdano[0].ToString());
                    RoomNumber[1] = (byte)Int32.Parse(IslenecekOdano[1].ToString());
                    RoomNumber[2] = (byte)Int32.Parse(IslenecekOdano[2].ToString());
                    RoomNumber[3] = (byte)Int32.Parse(IslenecekOdano.Substring(3, 2));
                }
                else
                {
                    RoomNumber[0] = (byte)Int32.Parse(IslenecekOdano[0].ToString());
                    RoomNumber[1] = (byte)Int32.Parse(IslenecekOdano[1].ToString());
                    RoomNumber[2] = (byte)Int32.Parse(IslenecekOdano[2].ToString());
                    RoomNumber[3] = (byte)Int32.Parse(IslenecekOdano[3].ToString());
                }

                

                // CIN is read by position: year at 0-3, month at 5-6, day at 8-9, hour at 11-12
                // and minute at 14-15. This means a "yyyy-MM-dd HH:mm" text layout, and a shorter
                // string makes Substring throw.
                cinDate = obj["ResultSets"][0][K]["CIN"].ToString();
                AddLog("CIN DATE = " + cinDate, (TextBox)WriteLog);

                cinMonth = cinDate.Substring(5, 2);
                cinYear = cinDate.Substring(0, 4);
                cinDay = cinDate.Substring(8, 2);
                cinHour = cinDate.Substring(11, 2);
                if (cinHour.Length == 1)
                {
                    cinHour = "0" + cinHour;
                }
                if (cinMinute.Length == 1)
                {
                    cinMinute = "0" + cinMinute;
                }
                cinMinute = cinDate.Substring(14, 2);
                // A check-in time of exactly 12:00 is moved back to 11:30. Any other time is kept.
                if (cinHour == "12" && cinMinute == "00")
                {
                    cinHour = 11.ToString();
                    cinMinute = 30.ToString();
                }
                // Concatenates into a 12-character yyyyMMddHHmm string. The Replace calls remove
                // any colon or space taken in by the fixed positions.
                CinStr = cinYear + cinMonth + cinDay + cinHour + cinMinute;
                CinStr = CinStr.Replace(":", "");
                CinStr = CinStr.Replace(" ", "");

                coutDate = obj["ResultSets"][0][K]["COUT"].ToString();
                AddLog("Cout Date = " + coutDate, (TextBox)WriteLog);
                coutMont = coutDate.Substring(5, 2);
                coutYear = coutDate.Substring(0, 4);
                coutDay = coutDate.Substring(8, 2);
                // Hour and minute are taken again from the JSON value rather than coutDate, but
                // both come from the same COUT text.
                coutHour = obj["ResultSets"][0][K]["COUT"].ToString().Substring(11, 2);
                coutMinute = obj["ResultSets"][0][K]["COUT"].ToString().Substring(14, 2);

                if (coutMinute.Length == 1)
                {
                    coutMinute = "0" + coutMinute;
                }
                if (coutHour.Length == 1)
                {
                    coutHour = "0" + coutHour;
                }
                // A check-out hour before 12 is raised to 12 while the minute is kept. For
                // example, 09:45 becomes 12:45.
                if (Convert.ToInt32(coutHour) < 12)
                {
                    coutHour = "12";
                }
                // A minute of 00 becomes 15, applied after the hour rule. For example, 09:00
                // becomes 12:15 and 14:00 becomes 14:15.
                if (coutMinute == "00")
                {
                    coutMinute = "15";
                }

                CoutStr = coutYear + coutMont + coutDay + coutHour + coutMinute;
                CoutStr = CoutStr.Replace(":", "");
                CoutStr = CoutStr.Replace(" ", "");

                AddLog("CIN  STR: " + CinStr, (TextBox)WriteLog);
                AddLog("COUT STR: " + CoutStr, (TextBox)WriteLog);
                AddLog("RESID: " + obj["ResultSets"][0][K]["RESID"].ToString(), (TextBox)WriteLog);






                for (int n = 0; n < StartTime.Length; n++) StartTime[n] = Encoding.ASCII.GetBytes(CinStr)[n];
                for (int n = 0; n < EndTime.Length; n++) EndTime[n] = Encoding.ASCII.GetBytes(CoutStr)[n];


                // The array fields persist between calls, so they are zeroed each time to avoid
                // carrying values from an earlier card. The extra indexed assignment clears the
                // last slot that the 7-step loop does not reach.
                for (i = 0; i < 7; i++)
                {
                    Suite[i] = 0;
                }

                Suite[Suite.Count() - 1] = 0;

                for (i = 0; i < 2; i++)
                {
                    OptionNO[i] = 0;
                }

                for (i = 0; i < 7; i++)
                {
                    PubDoor[i] = 0;
                }

                for (i = 0; i < 7; i++)
                {
                    OpPara[i] = 0;
                }
                OpPara[OpPara.Count() - 1] = 0;

                // When the ini setting "Kartlari Master Olarak Yap" is "1", option byte 4 is set
                // to 16. Otherwise all OpPara bytes stay 0.
                if (ReadExeIni(HotelId, "EASYPMS", "KaleKilit", "Kartlari Master Olarak Yap", "0") == "1")
                {
                    OpPara[4] = 16;
                }
                for (i = 0; i < 11; i++)
                {
                    CiDate[i] = (byte)(Convert.ToInt32(CinStr[i]) + 48);
                }
                for (i = 0; i < 11; i++)
                {
                    CoDate[i] = (byte)(Convert.ToInt32(CoutStr[i]) + 48);
                }


                // CinStr and CoutStr go to the native call as strings. The final argument passes 0
                // as ExtRoomAmt.
                RtCode = LV3_IssueGuestCard(RoomNumber, Suite, PubDoor, OptionNO, CinStr, CoutStr, OpPara, 0);
                if (RtCode != 0)
                {

                    AddLog(obj["ResultSets"][0][K]["ROOMNO"].ToString() + " Nolu oda içinkart yapılamadı. Hata kodu = " + RtCode.ToString(), (TextBox)WriteLog);
                    Hotel_Interface_Cmd_Update(obj["ResultSets"][0][K]["ID"].ToString(), "1", HotelId.ToString(), "Kart Hazırlanamadı. Result: " + RtCode.ToString(), loginToken);
                }
                else if (RtCode == 0)
                {
                    // On success the encoder beeps, and CARDNO on the reservation row RESID is
                    // updated with KartNo. A failed update is only logged, and the command row is
                    // still marked "Kart Hazırlandı".
                    LV3_BeepOk();


                    string x = post("{\r\n" +
                                      "\"Action\":\"Update\",\r\n" +
                                      "\"Object\":\"RES_NAME\",\r\n" +
                                      "\"Row\":{\"ID\":\"" + obj["ResultSets"][0][K]["RESID"].ToString() + "\", \"CARDNO\": \"" + KartNo + "\",\"HOTELID\": \"" + HotelId.ToString() + "\"},\r\n" +
                                      "\"SelectAfterUpdate\": [\"HOTELID\"],                       \r\n" +
                                      "\"LoginToken\":\"" + loginToken + "\"}", null, "", "application/json");
                    JObject Obj = JObject.Parse(x);

                    if ((bool)Obj["Success"] == true)
                    {
                        AddLog(obj["ResultSets"][0][K]["ROOMNO"].ToString() + "  Nolu oda için kart bilgisi güncellendi", (TextBox)WriteLog);
                    }
                    else
                    {
                        AddLog(obj["ResultSets"][0][K]["ROOMNO"].ToString() + " Nolu oda için kart bilgisi güncellenemedi. Nedeni: " + Obj["Message"]?.ToString(), (TextBox)WriteLog);
                    }


                    Hotel_Interface_Cmd_Update(obj["ResultSets"][0][K]["ID"].ToString(), "1", HotelId.ToString(), "Kart Hazırlandı", loginToken);

                    AddLog("Kart Hazırlandı! Lütfen kartı çıkartın. Oda No: " + obj["ResultSets"][0][K]["ROOMNO"].ToString(), (TextBox)WriteLog);
                }
                else if (RtCode != 0)
                {
                    Hotel_Interface_Cmd_Update(obj["ResultSets"][0][K]["ID"].ToString(), "1", HotelId.ToString(), "Kart Hazırlanamadı. Hata Kodu = " + RtCode.ToString(), loginToken);
                }

            }

        }

        /// <summary>
        /// Shows the card's contents through KartOku, then reports command row K as "OK". An
        /// exception from KartOku propagates and skips the report.
        /// </summary>
        public void CardRead(JObject obj, int K)
        {
            KartOku();

            var d = Hotel_Interface_Cmd_Update(obj["ResultSets"][0][K]["ID"].ToString(), "1", HotelId, "OK", loginToken);

            // Treats the reply as an expired session if it equals "401", contains "not found" or
            // "LoginToken", or is not wrapped in braces. In that case it logs in with the stored
            // credentials and sends the same update once more.
            var LockLogin = d == "401" || d.Contains("not found") || d.Contains("LoginToken") || (!(d.StartsWith("{") && d.EndsWith("}")));


            if (LockLogin)
            {
                login(HotelId, UserCode, Password);
                Hotel_Interface_Cmd_Update(obj["ResultSets"][0][K]["ID"].ToString(), "1", HotelId, "OK", loginToken);

                AddLog("Kart okuma başarılı", (TextBox)WriteLog);

            }
        }

        /// <summary>
        /// Blanks the card on the encoder with LV3_IssueBlankCard and reports row K as "OK". Any
        /// failure, including the exception HataIsle throws for a nonzero code, is caught and
        /// reported to the row as a deletion error instead of being rethrown.
        /// </summary>
        public void CardDelete(JObject obj, int K)
        {
            try
            {
                if (!Baglandi)
                    KaleKilit_L3_Baglan();
                Int16 RtCode;
                RtCode = LV3_IssueBlankCard();
                AddLog("Card Delete RtCode: " + RtCode.ToString(), (TextBox)WriteLog);
                if (RtCode != 0)
                {
                    HataIsle(RtCode, "MakeBlankCard");
                }

                LV3_BeepOk();
                AddLog("Kart silindi!", (TextBox)WriteLog);
                var d = Hotel_Interface_Cmd_Update(obj["ResultSets"][0][K]["ID"].ToString(), "1", HotelId, "OK", loginToken);

                // Same session-expiry test as in CardRead. Here it waits 4 seconds before logging
                // in and retrying the update once.
                var LockLogin = d == "401" || d.Contains("not found") || d.Contains("LoginToken") || (!(d.StartsWith("{") && d.EndsWith("}")));


                if (LockLogin)
                {
                    AddLog("Login olunuyor...", (TextBox)WriteLog);

                    System.Threading.Thread.Sleep(4000);

                    login(HotelId, UserCode, Password);
                    Hotel_Interface_Cmd_Update(obj["ResultSets"][0][K]["ID"].ToString(), "1", HotelId, "OK", loginToken);
                }
            }
            catch (Exception ex)
            {
                Hotel_Interface_Cmd_Update(obj["ResultSets"][0][K]["ID"].ToString(), "1", HotelId, "Kart Silinirken Hata Oluştu! " + ex.Message, loginToken);

                AddLog("Kart Silinirken Hata Oluştu! " + ex.Message, (TextBox)WriteLog);
            }
        }

        /// <summary>
        /// Issues a fresh guest card for the row through the same path as CardWrite.
        /// </summary>
        public void CardCopy(JObject obj, int K)
        {
            CardWrite(obj, K, true);
        }

        /// <summary>
        /// Logs the attempt and returns the result of KaleKilit_L3_Baglan, which also sets
        /// Baglandi.
        /// </summary>
        public Boolean Connect()
        {
            AddLog("Cihaz bağlantısı kuruluyor...", (TextBox)WriteLog);
            return KaleKilit_L3_Baglan();
        }


        /// <summary>
        /// Reads the card in the encoder and shows its room and times in a message box. It parses
        /// "key:value" lines from the native text, looks up the matching ROOMNO in HOTEL_ROOM by
        /// lock number, and shows nothing more when no room matches. Exceptions are logged and
        /// rethrown.
        /// </summary>
        public void KartOku()
        {
            short RtCode;
            string RetVal;
            byte CardType;
            byte[] CardInfoChr;
            string[] arr;
            string infoText;

            RetVal = "";
            CardInfoChr = new byte[5000];
            try
            {
                if (!Baglandi)
                {
                    Connect();
                }
                if (!Baglandi) KaleKilit_L3_Baglan();

                CardType = 0;
                // The 5000-byte buffer is decoded with Encoding.Default, so the trailing zero
                // bytes left after the text stay in the decoded string.
                RtCode = LV3_ReadCardInfo(0, ref CardType, ref CardInfoChr[0]);
                AddLog("Card Read RtCode: " + RtCode.ToString(), (TextBox)WriteLog);
                if (RtCode != 0)
                {
                    HataIsle(RtCode, "");
                }
                else
                {
                    LV3_BeepOk();

                    infoText = Encoding.Default.GetString(CardInfoChr);
                    arr = infoText.Split(new string[] { "\r\n" }, StringSplitOptions.None);

                    // A text containing "Blank" is shown as-is and the method returns without
                    // looking up a room.
                    if (infoText.Contains("Blank"))
                    {
                        System.Windows.Forms.MessageBox.Show(infoText);
                        return;
                    }
                    Dictionary<string, string> dict = new Dictionary<string, string>();
                    string OdaNo;
                    string Saat = "Start Time";
                    string Saat2 = "End Time";
                    string Alan = "Area";
                    string Bina = "Building";
                    string Kat = "Floor";
                    string Oda = "Room";
                    string Baslangic;
                    string Bitis;
                    OdaNo = "";
                    Baslangic = "";
                    Bitis = "";


                    for (int g = 0; g < arr.Length; g++)
                    {
                        if (arr[g].ToString().Length > 1)
                        {
                            // Each line is split only at its first colon, so a value such as a
                            // time keeps its own colons. A line without a colon becomes a key with
                            // an empty value.
                            dict = arr[g].Split(new string[] { "\r\n" }, StringSplitOptions.None).Where(x => x != null).Select(x => x.Split(new[] { ':' }, 2)).ToDictionary(x => x[0], x => x.ElementAtOrDefault(1) ?? "");
                            // Parsing stops at the first line containing "Open Kith Room Amount",
                            // so later lines are ignored.
                            if (arr[g].ToString().Contains("Open Kith Room Amount"))
                            {
                                break;
                            }
                            foreach (var KeyValue in dict)
                            {
                                if (KeyValue.Key == null)
                                {

                                }
                                else
                                {
                                    // Area replaces OdaNo while Building, Floor and Room append to
                                    // it, so the lock number is built in line order. For example,
                                    // values 1, 2, 3 and 04 give "12304".
                                    if (KeyValue.Key == Alan) { OdaNo = KeyValue.Value; }
                                    if (KeyValue.Key == Bina) { OdaNo += KeyValue.Value; }
                                    if (KeyValue.Key == Kat) { OdaNo += KeyValue.Value; }
                                    if (KeyValue.Key == Oda) { OdaNo += KeyValue.Value; }
                                    if (KeyValue.Key == Saat) { Baslangic = KeyValue.Value; }
                                    if (KeyValue.Key == Saat2) { Bitis = KeyValue.Value; }
                                    if (KeyValue.Key.Contains("Open Kith Room Amount")) { break; }
                            }
                            }
                        }
                       
                    }
                    AddLog("Okunan Lock No:" + OdaNo, (TextBox)WriteLog);



                    // Spaces are removed from OdaNo before the LOCKNO match, so values with spaces
                    // after the colon still match.
                    string d = post("{\r\n" +
                    "\"Action\":\"Select\",\r\n" +
                    "\"Object\":\"HOTEL_ROOM\",\r\n" +
                    "\"Select\":[\"HOTELID\",\"LOCKNO\",\"ROOMNO\"],\r\n" +
                    "\"Where\": [{ \"Column\":\"HOTELID\", \"Operator\":\"=\" , \"Value\": \"" + HotelId.ToString() + "\" },{ \"Column\":\"LOCKNO\", \"Operator\":\"=\" , \"Value\": \"" + OdaNo.Trim().Replace(" ", "") + "\"}],         \r\n" +
                    "\"Paging\":{\"Current\":1,\"ItemsPerPage\":9999},\r\n" +
                    "\"TotalCount\": true,           \r\n" +
                   "\"LoginToken\":\"" + loginToken + "\"}", null, "", "application/json");
                    JObject obj = JObject.Parse(d);

                    JToken TotalCount = obj["TotalCount"];
                    // A lock number with no room row ends the method silently, with no message
                    // box.
                    if ((int)TotalCount == 0) 
                    {
                        return;
                    }

                    // Uses the first matching row's ROOMNO for the message, together with the
                    // start and end times and the lock number parsed from the card.
                    RetVal = obj["ResultSets"][0][0]["ROOMNO"].ToString();
                    infoText = "Oda No: " + RetVal + "\r\n------------------\r\nCheckIn Time: " + Baslangic + "\r\n------------------\r\nCheckOut Time:" + Bitis + "\r\n------------------\r\nLock No: " + OdaNo;
                    System.Windows.Forms.MessageBox.Show(infoText);
                    
                    System.Threading.Thread.Sleep(1000);
                }

                if (RtCode == 80)
                {
                    AddLog("Lütfen Kartı Takınız!", (TextBox)WriteLog);
                }
                if (RtCode != 0)
                {
                    AddLog("Kart okuma hata! Hata kodu: " + RtCode.ToString(), (TextBox)WriteLog);
                }
            }
            catch (Exception ex)
            {
                // The error is logged here and then rethrown, so CardRead sees it too.
                AddLog("Kart okunurken hata oluştu " + ex.Message, (TextBox)WriteLog);
                throw;
            }

        }
    }
}
