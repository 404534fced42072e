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
        public static WatsonTcpServer server;

        // Listens on the text port of this machine (its clients reach it with IP= of ConfigFun52a.ini)
        public static string NetworkTCP_start()
        {
            // Bound to loopback, so only clients on this machine can connect.
            string ip = "127.0.0.1";
            // Reuses the client's text port, so a local client connects on its usual port, 52520.
            server = new WatsonTcpServer(ip, NetworkClient.SERVER_PORT_TXT);
            server.Start();
            // Returns "ip:port".
            return ip + ":" + NetworkClient.SERVER_PORT_TXT;
        }

        // -------------------------------
        // Send to participants
        // -------------------------------

        public static void SendStrMsg(string ip, string s)
        {
            // The client reads a message's first letter: nothing to say is not sent
            if (s.Length > 0)
            {
                server.Send(ip, s);
            }
        }
    }
}
