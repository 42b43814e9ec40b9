// Stand-in for Salto's web service (the server that commands the Salto locks), which can't be had here.
// POST /oauth/connect/token gives a bearer token for the API user and password of the hotel configuration;
// with that token, /rpc/DoHotelCheckInByJustINMobile checks a room in with a key on the guest's phone,
// /rpc/EditGuestCopyKeyByJustINMobile gives a checked-in room one more phone key, and /rpc/DoHotelCheckOut
// checks rooms out. A refused call gets 400 or 401 with {"Message":…}; a done one 200 with an empty body.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs
{
    public class SaltoWebService : HttpDevice
    {
        public readonly Dictionary<string, List<string>> Rooms = new Dictionary<string, List<string>>();
        public readonly List<string> Received = new List<string>();
        private readonly HashSet<string> tokens = new HashSet<string>();
        private readonly string user, password;

        public SaltoWebService(int port, string user, string password) : base(port)
        {
            this.user = user;
            this.password = password;
            Console.WriteLine("Salto web service stand-in: http://127.0.0.1:" + port + "/");
        }

        protected override string Answer(HttpListenerRequest request, string body, ref int status)
        {
            string path = request.Url.AbsolutePath;
            lock (this)
            {
                if (path == "/oauth/connect/token")
                {
                    var form = body.Split('&').Select(p => p.Split('=')).ToDictionary(p => p[0], p => p.Length > 1 ? Uri.UnescapeDataString(p[1].Replace('+', ' ')) : "");
                    bool known = form.ContainsKey("username") && form.ContainsKey("password") && form["username"] == user && form["password"] == password;
                    Print("token for " + (form.ContainsKey("username") ? form["username"] : "") + (known ? ": given" : ": refused"));
                    if (!known || !form.ContainsKey("grant_type") || form["grant_type"] != "password")
                    {
                        status = 400;
                        return "{\"error\":\"invalid_grant\"}";
                    }
                    string token = Guid.NewGuid().ToString("N");
                    tokens.Add(token);
                    return new JObject { ["access_token"] = token, ["refresh_token"] = Guid.NewGuid().ToString("N"), ["token_type"] = "Bearer", ["expires_in"] = 3600 }.ToString(Formatting.None);
                }
                string authorization = request.Headers["Authorization"] ?? "";
                if (!authorization.StartsWith("Bearer ") || !tokens.Contains(authorization.Substring(7)))
                {
                    status = 401;
                    return Refuse(path, "Authorization has been denied for this request.");
                }
                JObject call = PmsApi.Parse(body);
                string room = (string)call["roomName"];
                string phone = (string)call["phoneNumber"];
                if (path == "/rpc/DoHotelCheckInByJustINMobile")
                {
                    if (Rooms.ContainsKey(room) && (bool?)call["returnErrorIfAnyRoomOccupied"] == true)
                    {
                        status = 400;
                        return Refuse(path, "Room " + room + " is already checked in.");
                    }
                    Rooms[room] = new List<string> { phone };
                }
                else if (path == "/rpc/EditGuestCopyKeyByJustINMobile")
                {
                    if (!Rooms.ContainsKey(room))
                    {
                        status = 400;
                        return Refuse(path, "Room " + room + " is not checked in.");
                    }
                    Rooms[room].Add(phone);
                }
                else if (path == "/rpc/DoHotelCheckOut")
                {
                    var rooms = call["roomNameList"].Select(r => (string)r).ToList();
                    string empty = rooms.FirstOrDefault(r => !Rooms.ContainsKey(r));
                    if (empty != null)
                    {
                        status = 400;
                        return Refuse(path, "Room " + empty + " is not checked in.");
                    }
                    rooms.ForEach(r => Rooms.Remove(r));
                    room = string.Join(",", rooms);
                }
                else
                {
                    status = 404;
                    return Refuse(path, "No such call.");
                }
                Print(path + " room " + room + (phone == null ? "" : " phone " + phone) + ": done");
                return "";
            }
        }

        private void Print(string text)
        {
            Received.Add(text);
            Console.WriteLine("Salto <- " + text);
        }

        private string Refuse(string path, string message)
        {
            Print(path + ": " + message);
            return new JObject { ["Message"] = message }.ToString(Formatting.None);
        }
    }
}
