/*
 * Serializable location record whose defaults stay until a caller sets other values.
 */
using UnityEngine;

namespace net.galvevel
{
    [System.Serializable]
    public class GEO
    {
        public string country_code = "FR";
        public string country = "France";
        public string city = "";
    }
}
