/*
 * Holds one player's profile and turns it into, or rebuilds it from, one "/"-separated line of 14
 * fields in a fixed order. PlayerCountry, PlayerCity, IP_port and isServerSingUpDone are not part
 * of that line, so after a round trip they hold their defaults. StringToPlayerData catches
 * nothing: fewer than 14 parts, or a non-numeric Id or PlayerMoney, throws.
 */
using System;
using System.Net.NetworkInformation;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace net.galvevel
{
    [Serializable]
    public class PlayerData
    {
        public int     Id=0;
        public string  NickName = "";
        public string  Password = "";

        public string  PlayerSex = "";
        public string  PlayerFirstName = "";
        public string  PlayerLastName = "";
        public string  PlayerCountryCode = "";
        public string  PlayerCountry = "";
        public string  PlayerCity = "";
        public string  PlayerEMAIL = "";

        public string  PlayerAvatarFileName = "";
        public string  PlayerAvatarType = "";
        /// <summary>
        /// Filled from the local clock whenever an instance is built; StringToPlayerData replaces
        /// it with the stored text.
        /// </summary>
        public string  DateFirstConnexion = DateTime.Now.ToString("yyyyMMdd HH:mm:ss");
        public string  IP_port = " ";

        public string PlayerLevels = "";
        public int PlayerMoney =0;
        public string LastUpdate= DateTime.Now.ToString("yyyyMMdd HH:mm:ss");
        public bool isServerSingUpDone;


        // Serialization

        // The free-text fields are escaped, so a "/" typed in them is no separator
        public static string PlayerDataToString(PlayerData data)
        {
            // PlayerSex, PlayerCountryCode, the avatar fields, the dates and PlayerLevels are
            // written without escaping, so none of them may contain "/". The date format used here
            // has none.
            string sep = "/";
            return data.Id.ToString() + sep
                + Uri.EscapeDataString(data.NickName) + sep
                + Uri.EscapeDataString(data.Password) + sep
                + data.PlayerSex + sep
                + Uri.EscapeDataString(data.PlayerFirstName) + sep
                + Uri.EscapeDataString(data.PlayerLastName) + sep
                + data.PlayerCountryCode + sep
                + Uri.EscapeDataString(data.PlayerEMAIL) + sep
                + data.PlayerAvatarFileName + sep
                + data.PlayerAvatarType + sep
                + data.DateFirstConnexion + sep
                + data.PlayerLevels.ToString()+ sep
                + data.PlayerMoney.ToString() + sep
                + data.LastUpdate;
        }

        public static PlayerData StringToPlayerData(string dataString)
        {
            string sep = "/";
            // Unescaping undoes the encoding: a nickname "a/b" travels as "a%2Fb" and comes back
            // as "a/b".
            string[] subStr = dataString.Split(sep);
            PlayerData data = new PlayerData
            {
                Id = int.Parse(subStr[0]),
                NickName = Uri.UnescapeDataString(subStr[1]),
                Password = Uri.UnescapeDataString(subStr[2]),
                PlayerSex = subStr[3],
                PlayerFirstName = Uri.UnescapeDataString(subStr[4]),
                PlayerLastName = Uri.UnescapeDataString(subStr[5]),
                PlayerCountryCode = subStr[6],
                PlayerEMAIL = Uri.UnescapeDataString(subStr[7]),
                PlayerAvatarFileName = subStr[8],
                PlayerAvatarType = subStr[9],
                DateFirstConnexion = subStr[10],
                PlayerLevels = subStr[11],
                PlayerMoney = int.Parse(subStr[12]),
                LastUpdate = subStr[13]
            };

            return data;
        }

    }
}
