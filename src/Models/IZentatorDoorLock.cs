/*
 * Declares what a door-lock encoder must expose: connection and login settings, and card write,
 * read, delete and copy calls that each take a JObject and a row index K.
 */
using Newtonsoft.Json.Linq;

namespace KapiKart.Models
{
    public interface IZentatorDoorLock
    {
        System.Net.Sockets.TcpClient Client { get; set; }
        string EncoderId { get; set; }
        string HotelId { get; set; }
        string IpAdress { get; set; }
        string Port { get; set; }
        string loginToken { get; set; }
        /// <summary>
        /// Typed as object, so each implementation decides what it must actually hold.
        /// </summary>
        object WriteLog { get; set; }
        string UserCode { get; set; }
        string Password { get; set; }
        void CardWrite(JObject obj, int K, bool CardCopy);
        void CardRead(JObject obj, int K);
        void CardDelete(JObject obj, int K);
        void CardCopy(JObject obj, int K);
        bool Connect();
        string ENDPOINTURL { get; set; }
    }
}
