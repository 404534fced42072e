using System;
using System.Net.Http;
using UnityEngine;

namespace net.galvevel
{
    // Second part of ProfileManager: the player's location.
    internal static partial class ProfileManager
    {
        // Geo-IP service asked for a location: GEO_URL + ip gives the JSON of a GEO,
        // e.g. {"country_code":"FR","country":"France","city":"Paris"}. An empty ip asks for
        // the caller's own address.
        private const string GEO_URL_DEFAULT = "http://127.0.0.1:8080/geo/";

        /// <summary>
        /// Asks the geo-IP service of the config (key GEO_URL) where ip is. Waits for the answer
        /// (at most 5 s); with no answer the GEO defaults are given.
        /// </summary>
        public static void GetLocationFromIP(string ip, out string countryCode, out string country, out string city)
        {
            GEO geo = new GEO();
            string url = Config.GetString("GEO_URL", GEO_URL_DEFAULT) + ip;
            try
            {
                using (HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) })
                {
                    string json = client.GetStringAsync(url).Result;
                    GEO answer = JsonUtility.FromJson<GEO>(json);
                    if (answer != null)
                    {
                        geo = answer;
                    }
                }
            }
            catch (Exception e)
            {
                Log.w("GetLocationFromIP no answer from " + url + " : " + e.Message, 5);
            }

            Log.w("GetLocationFromIP " + ip + " = " + geo.country_code + " " + geo.country + " " + geo.city, 3);
            countryCode = geo.country_code;
            country = geo.country;
            city = geo.city;
        }
    }
}
