// The plain stand-in of the game's server: the geo-IP request of ProfileManager.GetLocationFromIP
// (GET http://127.0.0.1:8080/geo/<ip>, the client's GEO_URL), answered from a small table of its own.
using System.Collections.Generic;
using System.Net;
using System.Text;
using net.galvevel;
using UnityEngine;

namespace GameServer
{
    public partial class Server
    {
        // Address prefix -> country code, country, city (documentation ranges and loopback)
        private static readonly Dictionary<string, string[]> GeoTable = new Dictionary<string, string[]>
        {
            { "127.", new[] { "FR", "France", "Paris" } },
            { "192.0.2.", new[] { "EG", "Egypt", "Cairo" } },
            { "198.51.100.", new[] { "LB", "Lebanon", "Beirut" } },
            { "203.0.113.", new[] { "SA", "Saudi Arabia", "Riyadh" } },
        };

        private void GeoIp(HttpListenerContext e)
        {
            string path = e.Request.RawUrl;
            if (!path.StartsWith("/geo/"))
            {
                e.Response.StatusCode = 404;
                e.Response.Close();
                return;
            }
            // An empty address asks for the caller's own
            string ip = System.Uri.UnescapeDataString(path.Substring(5));
            if (ip == "")
                ip = e.Request.RemoteEndPoint.Address.ToString();
            if (ip == "::1")
                ip = "127.0.0.1";

            GEO geo = new GEO { country_code = "", country = "", city = "" };
            foreach (KeyValuePair<string, string[]> row in GeoTable)
            {
                if (ip.StartsWith(row.Key))
                    geo = new GEO { country_code = row.Value[0], country = row.Value[1], city = row.Value[2] };
            }
            byte[] body = Encoding.UTF8.GetBytes(JsonUtility.ToJson(geo));
            e.Response.ContentType = "application/json";
            e.Response.ContentEncoding = Encoding.UTF8;
            e.Response.ContentLength64 = body.Length;
            e.Response.OutputStream.Write(body, 0, body.Length);
            e.Response.Close();
        }
    }
}
