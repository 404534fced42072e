using System.Net.Sockets;
using System.Net.NetworkInformation;
using UnityEngine;
using UnityEngine.Networking;

using WatsonTcp;

namespace net.galvevel
{
    //  ===============================================
    //  N E T W O R K   S E R V E R 
    //  ===============================================
    
    static class NetworkServer
    {
        public static string NetworkTCP_start()
        {
            return "";
        }

        // -------------------------------
        // Send to participants
        // -------------------------------

        public static void SendStrMsg(string ip, string s)
        {
        }
    }
}
