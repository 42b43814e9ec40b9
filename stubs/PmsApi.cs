// Stand-in for the hotel's PMS API (the server behind KapiKart's ENDPOINTURL), which can't be had here.
// It answers the JSON POSTs the program makes at the endpoint root (Login, Execute SP_READHOTELCONFIG,
// Select, Update) from the tables of a data file, and prints each request so a run can be read.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs
{
    public class PmsApi : HttpDevice
    {
        private readonly JObject data;
        private readonly HashSet<string> tokens = new HashSet<string>();

        public PmsApi(JObject data, int port) : base(port)
        {
            this.data = data;
        }

        public static JObject Parse(string json)
        {
            var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None };
            return JObject.Load(reader);
        }

        public static string Config(JObject data, string section, string key, string hotelId = null)
        {
            var row = Table(data, "HotelConfig").FirstOrDefault(r => (hotelId == null || (string)r["HOTELID"] == hotelId)
                && (string)r["PROGNAME"] == "EASYPMS" && (string)r["SECTIONSTR"] == section && (string)r["KEYSTR"] == key);
            return row == null ? "" : (string)row["CURRENTVALUE"];
        }

        private static IEnumerable<JObject> Table(JObject data, string name)
        {
            return (data[name] as JArray ?? new JArray()).OfType<JObject>();
        }

        protected override string Answer(HttpListenerRequest http, string body, ref int status)
        {
            JObject request = Parse(body);
            string action = (string)request["Action"];
            string name = (string)request["Object"];
            Console.WriteLine("PMS: " + action + " " + name);

            if (action == "Login")
            {
                bool known = Table(data, "Users").Any(u => (string)u["Tenant"] == (string)request["Tenant"]
                    && (string)u["Usercode"] == (string)request["Usercode"] && (string)u["Password"] == (string)request["Password"]);
                if (!known)
                {
                    return new JObject { ["Success"] = false, ["Message"] = "Kullanıcı adı veya şifre hatalı" }.ToString(Formatting.None);
                }
                string token = Guid.NewGuid().ToString("N");
                lock (tokens) tokens.Add(token);
                return new JObject { ["Success"] = true, ["LoginToken"] = token }.ToString(Formatting.None);
            }

            lock (tokens)
            {
                if (!tokens.Contains((string)request["LoginToken"] ?? ""))
                {
                    status = 401;
                    return "LoginToken is invalid";
                }
            }

            if (action == "Execute" && name == "SP_READHOTELCONFIG")
            {
                JToken p = request["Parameters"];
                string value;
                lock (data) value = Config(data, (string)p["SECTIONSTR"], (string)p["KEYSTR"], (string)p["HOTELID"]);
                return new JArray { new JArray { new JObject { ["CURRENTVALUE"] = value } } }.ToString(Formatting.None);
            }
            if (action == "Select")
            {
                return Select(request, name);
            }
            if (action == "Update")
            {
                return Update(request, name);
            }
            return new JObject { ["Success"] = false, ["Message"] = "Bilinmeyen işlem: " + action }.ToString(Formatting.None);
        }

        private string Select(JObject request, string name)
        {
            var where = (request["Where"] as JArray ?? new JArray()).OfType<JObject>().ToList();
            int wait;
            int.TryParse((string)request["WaitMode"], out wait);
            DateTime deadline = DateTime.Now.AddSeconds(wait);
            lock (data)
            {
                List<JObject> rows;
                while (true)
                {
                    rows = Table(data, name).Where(r => where.All(w => (r[(string)w["Column"]] ?? "").ToString() == w["Value"].ToString())).ToList();
                    TimeSpan left = deadline - DateTime.Now;
                    if (rows.Count > 0 || left <= TimeSpan.Zero)
                    {
                        break;
                    }
                    Monitor.Wait(data, left);
                }
                JToken paging = request["Paging"];
                int page = paging == null ? 1 : (int)paging["Current"];
                int perPage = paging == null ? rows.Count : (int)paging["ItemsPerPage"];
                var columns = (request["Select"] as JArray ?? new JArray()).Select(c => (string)c).ToList();
                var result = new JArray(rows.Skip((page - 1) * perPage).Take(perPage)
                    .Select(r => new JObject(columns.Select(c => new JProperty(c, r[c] ?? JValue.CreateNull())))));
                return new JObject { ["Success"] = true, ["TotalCount"] = rows.Count, ["ResultSets"] = new JArray { result } }.ToString(Formatting.None);
            }
        }

        private string Update(JObject request, string name)
        {
            JObject values = (JObject)request["Row"];
            Console.WriteLine("PMS: " + name + " " + values.ToString(Formatting.None));
            lock (data)
            {
                JObject row = Table(data, name).FirstOrDefault(r => (r["ID"] ?? "").ToString() == values["ID"].ToString());
                if (row == null)
                {
                    return new JObject { ["Success"] = false, ["Message"] = name + " içinde " + values["ID"] + " ID'li kayıt yok" }.ToString(Formatting.None);
                }
                foreach (var value in values.Properties().Where(v => v.Name != "ID"))
                {
                    row[value.Name] = value.Value;
                }
                Monitor.PulseAll(data);
                var columns = (request["SelectAfterUpdate"] as JArray ?? new JArray()).Select(c => (string)c);
                var after = new JObject(columns.Select(c => new JProperty(c, row[c] ?? JValue.CreateNull())));
                return new JObject { ["Success"] = true, ["ResultSets"] = new JArray { new JArray { after } } }.ToString(Formatting.None);
            }
        }
    }
}
