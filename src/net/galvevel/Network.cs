/*
 * Routes game messages and tracks connection state for the client. SendMsg and SendStrMsg hand a
 * message either to the in-process game (single mode, destinations S, R and P) or to the TCP or
 * WebSocket transport chosen by NETWORK_TYPE, which ConnectServer sets and starts.
 * ConnectionStatus, the ready flags and the received-message list and queue are static state
 * written by the transports and read by the menu and game. XorEncrypt and XorDecrypt wrap text in
 * a marked base64 form and reverse it, and the adapter helpers inspect local network interfaces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using UnityEngine;

namespace net.galvevel
{
    //  ========================================
    //  N E T W O R K
    //  ========================================

    static class Network
    {
        public const int NETWORK_TCP = 5;
        public const int NETWORK_WEBSOCKET = 6;

        private const string XOR_KEY = "XOR_KEY_PLACEHOLDER";
        private const string XOR_PREFIX = "[{723";
        private const string XOR_SUFFIX = "}]";

        public static int NETWORK_TYPE = NETWORK_TCP;
        public static bool isNetworkHost = false;
        public static bool isNetworkClient = false;
        public static NetworkStatus ConnectionStatus = NetworkStatus.Offline;
        public static bool isServerReady = false;
        public static bool isLocalServer = false;
        public static bool isRoomJoined = false;
        public static List<string> listReceivedMessage = new List<string>();
        // Filled by the network threads, moved into listReceivedMessage on the main thread (ProfileManager)
        public static System.Collections.Concurrent.ConcurrentQueue<string> queueReceivedMessage = new System.Collections.Concurrent.ConcurrentQueue<string>();

        /// <summary>
        /// Order matters: callers test &gt;= Connected, which takes in Connected, GameToUpdate and
        /// ConnectedAuthentificated, while isConnected uses &gt; Offline, which leaves out
        /// Initiating.
        /// </summary>
        public enum NetworkStatus
        {
            Initiating = -1,
            Offline = 0,
            Connected = 1,
            GameToUpdate = 2,
            ConnectedAuthentificated = 3,
        }

        public static void StartClient()
        {
        }

        public static void ConnectServer()
        {
            // Already Connected or beyond, so no second client is started.
            if (ConnectionStatus >= NetworkStatus.Connected) return;

            // WebGL builds cannot open raw TCP sockets, so they use the WebSocket client.
            if (Application.platform == RuntimePlatform.WebGLPlayer)
            {
                NETWORK_TYPE = NETWORK_WEBSOCKET;
            }

            if (NETWORK_TYPE == NETWORK_TCP)
            {
                try
                {
                    NetworkClient.StartClient();
                    ProfileManager.InternetTestDelay = 0f;
                }
                catch (Exception)
                {
                    // A failed start flags isLastEvent and moves to the next listed server for the
                    // next attempt; isServerReady is still set below.
                    DataManager.isLastEvent = true;
                    NetworkClient.ChangeServerInd();
                }
            }
            else if (NETWORK_TYPE == NETWORK_WEBSOCKET)
            {
                WebSocket_Client.StartClient();
            }

            isServerReady = true;
        }

        public static string XorEncrypt(string text)
        {
            // Text already between the markers is returned unchanged, so encrypting twice gives
            // the same result as once.
            if (text.StartsWith(XOR_PREFIX) && text.EndsWith(XOR_SUFFIX))
            {
                return text;
            }

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                // Each char is XORed with the key char at i mod key length, so the key repeats
                // along the text.
                sb.Append((char)(text[i] ^ XOR_KEY[i % XOR_KEY.Length]));
            }
            // XOR can produce control characters, so the result travels as UTF-8 then base64
            // between the markers.
            string encoded = Convert.ToBase64String(Encoding.UTF8.GetBytes(sb.ToString()));
            return XOR_PREFIX + encoded + XOR_SUFFIX;
        }

        public static string XorDecrypt(string encryptedText)
        {
            // Text without both markers is returned as it is, so plain messages pass through.
            if (!encryptedText.StartsWith(XOR_PREFIX)) return encryptedText;
            if (!encryptedText.EndsWith(XOR_SUFFIX)) return encryptedText;

            // Strips the 5-char prefix and 2-char suffix: for "[{723QQ==}]" (11 chars),
            // Substring(5, 4) gives "QQ==". Invalid base64 throws FormatException.
            string encoded = encryptedText.Substring(5, encryptedText.Length - 7);
            string decoded = Encoding.UTF8.GetString(Convert.FromBase64String(encoded));

            StringBuilder sb = new StringBuilder();
            // XOR with the same key undoes itself, so this loop mirrors XorEncrypt.
            for (int i = 0; i < decoded.Length; i++)
            {
                sb.Append((char)(decoded[i] ^ XOR_KEY[i % XOR_KEY.Length]));
            }
            return sb.ToString();
        }

        public static void DisConnectServer(bool flag_send_to_server = true)
        {
            // Status goes Offline before the server is told, and an Offline status returns at
            // once, so a second call does nothing.
            if (ConnectionStatus == NetworkStatus.Offline) return;

            ConnectionStatus = NetworkStatus.Offline;
            // Passing false changes local state only and sends no disconnect to the server.
            if (flag_send_to_server)
            {
                NetworkClient.ServerDisconnect();
            }
            isServerReady = false;
        }

        public static void SendMsg(MessageStruct m)
        {
            // Single-mode routing: with no GameManager the message is dropped; S goes straight to
            // the room's DoMsgGame during this call, while R and P are serialized into
            // listReceivedMessage as if they had arrived from the network.
            if (isLocalNetworkServer(m.Dest))
            {
                if (GameManager.Instance == null)
                {
                    Log.w("Msg Ignored:" + m.CodeMsg, 5);
                    return;
                }

                if (m.Dest == "S")
                {
                    GameManager.Instance.srvRoom.DoMsgGame(m);
                    return;
                }

                listReceivedMessage.Add(m.Serialize());
                return;
            }

            if (NETWORK_TYPE == NETWORK_TCP)
            {
                NetworkClient.SendMsg(m);
            }
            else if (NETWORK_TYPE == NETWORK_WEBSOCKET)
            {
                WebSocket_Client.SendMessage(m.Serialize());
            }
        }

        public static void SendStrMsg(string s, string dest)
        {
            // A locally routed string is parsed back into a MessageStruct so it follows SendMsg's
            // local rules.
            if (isLocalNetworkServer(dest))
            {
                MessageStruct m = new MessageStruct();
                m.DeSerialize(s);
                SendMsg(m);
                return;
            }

            if (NETWORK_TYPE == NETWORK_TCP)
            {
                NetworkClient.SendStrMsg(s);
            }
            else if (NETWORK_TYPE == NETWORK_WEBSOCKET)
            {
                WebSocket_Client.SendMessage(s);
            }
        }

        public static bool isLocalNetworkServer(string dest)
        {
            // F and L are checked first, so they go to the server even in single mode.
            if (dest == "F" || dest == "L") return false;

            if (DataManager.isSingleMode)
            {
                if (dest == "S" || dest == "R" || dest == "P") return true;
            }
            return false;
        }

        public static bool isConnected()
        {
            return ConnectionStatus > NetworkStatus.Offline;
        }

        public static bool IsInternetAvailable()
        {
            bool available = false;
            try
            {
                foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
                {
                    // True once any adapter that is neither loopback nor unknown has a gateway;
                    // whether the adapter is up is not checked. Any exception reports false.
                    if (ni.NetworkInterfaceType != NetworkInterfaceType.Loopback
                        && ni.NetworkInterfaceType != NetworkInterfaceType.Unknown
                        && ni.GetIPProperties().GatewayAddresses.Count > 0)
                    {
                        available = true;
                        break;
                    }
                }
            }
            catch
            {
                available = false;
            }
            return available;
        }

        public static string GetGlobalIP()
        {
            // Returns the first IPv4 gateway of the first up adapter that has one, which is a
            // gateway address rather than this device's own; an empty string when none is found.
            foreach (NetworkInterface n in NetworkInterface.GetAllNetworkInterfaces().Where(i => i.OperationalStatus == OperationalStatus.Up).ToArray())
            {
                foreach (IPAddress address in n.GetIPProperties().GatewayAddresses.Select(g => g.Address).Where(a => a.AddressFamily == AddressFamily.InterNetwork))
                {
                    Log.w(string.Format("Adresse-IP-globale: {0}", address), 6);
                    return address.ToString();
                }
            }
            return "";
        }
    }
}
