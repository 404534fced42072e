using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using WatsonTcp;

namespace net.galvevel
{
    //  ========================================
    //  N E T W O R K   C L I E N T 
    //  ========================================

    static class NetworkClient
    {
        private static WatsonTcpClient client;
        private static WatsonTcpClient client_img;
        /// <summary>
        /// Grows by one entry per StartClient call; SERVER_IND picks the entry in use.
        /// </summary>
        private static List<string> ListIPServers = new List<string>();
        public static int SERVER_PORT_TXT = 52520;
        public static int SERVER_PORT_IMG = 52525;
        public static int SERVER_IND = 0;
        public static bool ImageReceived = false;


        public static void StartClient()
        {
            // The configured address, or the built-in default, is appended each time, so repeated
            // calls list the same address again.
            string ip = Config.GetString("IP", "203.0.113.10");
            ListIPServers.Add(ip);

            Log.w("Trying to connect " + ListIPServers[SERVER_IND] + ":" + SERVER_PORT_TXT + "  ...", 6);

            // Both clients use the same listed address; only the text client gets the connect and
            // disconnect callbacks.
            client = new WatsonTcpClient(ListIPServers[SERVER_IND], SERVER_PORT_TXT);
            client_img = new WatsonTcpClient(ListIPServers[SERVER_IND], SERVER_PORT_IMG);

            client.Events.ServerConnected += ServerConnected;
            client.Events.ServerDisconnected += ServerDisconnected;
            client.Events.MessageReceived += MessageReceived;

            client.Connect();

            // On failure the index moves to the next entry; on success the working address is
            // saved back to Config.
            if (!client.Connected)
            {
                ChangeServerInd();
                Log.w("SERVER_IND=" + SERVER_IND, 3);
            }
            else
            {
                Config.Set("IP", ListIPServers[SERVER_IND]);
            }

            client_img.Events.MessageReceived += MessageReceivedImg;
            client_img.Connect();

            Log.w("Server connected=" + client.Connected, 2);
        }

        public static void ChangeServerInd()
        {
            // Cycles through the list: with 3 entries 0→1→2→0, and with one entry it stays 0.
            if (SERVER_IND < ListIPServers.Count - 1)
            {
                SERVER_IND++;
            }
            else
            {
                SERVER_IND = 0;
            }
        }

        private static void MessageReceived(object sender, MessageReceivedEventArgs args)
        {
            // Only the first byte is decoded to choose the branch.
            if (Encoding.UTF8.GetString(args.Data, 0, 1)[0] == 'I')   // Image/Photo received
            {
                Log.w("************* ImgReceived ", 2);
                // The layout matches SendBytes: 50 header bytes holding "I;type;filename", then
                // the image bytes.
                byte[] header = new byte[50];
                Array.Copy(args.Data, header, 50);

                String msg = Encoding.UTF8.GetString(header);
                byte[] imageBytes = new byte[args.Data.Length-50];
                Array.Copy(args.Data, 50, imageBytes, 0, imageBytes.Length);

                // TrimEnd drops trailing white space before splitting; parts[1] is the folder and
                // parts[2] the file name.
                string[] msgParts = msg.TrimEnd().Split(new string[] { ";" }, StringSplitOptions.None);
                string type = msgParts[1];
                string filename = msgParts[2];
                Log.w("Type=" + type + "  Filename="+ filename, 2);

                string path = ProfileManager.PictureFolderPath;

                path = Path.Combine(path, type);
                // The picture is kept inside the picture folder, whatever the header names
                string root = Path.TrimEndingDirectorySeparator(Path.GetFullPath(ProfileManager.PictureFolderPath)) + Path.DirectorySeparatorChar;
                // root ends with a separator so a sibling folder sharing the prefix fails: with
                // folder /data/pics, type ../pics2 resolves to /data/pics2/, which does not start
                // with /data/pics/, so the message is dropped.
                if (!(Path.GetFullPath(path) + Path.DirectorySeparatorChar).StartsWith(root) || !Path.GetFullPath(Path.Combine(path, filename)).StartsWith(root)) return;

                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                    Log.w("ImgReceived folder created: " + path, 2);
                }

                string pathFile = Path.Combine(path, filename);
                // A name without an extension is saved as PNG, so avatar becomes avatar.png; an
                // existing file is overwritten.
                if (Path.GetExtension(pathFile) == "")
                {
                    pathFile += ".png";
                }

                File.WriteAllBytes(pathFile, imageBytes);
                Log.w("ImgReceived file received: " + pathFile, 2);

                ImageReceived = true;
            }
            else
            {
                byte[] bytes = args.Data;

                // One packet can hold several messages separated by #; empty pieces, as after a
                // trailing #, are skipped, so "A#B#" queues A and B.
                string[] arrMsg = Encoding.UTF8.GetString(bytes).Split(new string[] { "#" }, StringSplitOptions.None);

                for (int i = 0; i < arrMsg.Length; i++)
                {
                    if (arrMsg[i].Length > 0)
                    {
                        Network.queueReceivedMessage.Enqueue(arrMsg[i]);
                    }
                }
            }
        }

        // Callback methods

        private static void ServerConnected(object sender, ConnectionEventArgs args)
        {
            Log.w("Server " + args.IpPort + " connected", 2);

            // Status is set before the login is sent, so it already reads Connected when the login
            // goes out.
            Network.ConnectionStatus = Network.NetworkStatus.Connected;
            ProfileManager.SendMsgConnectionLogin(ProfileManager.player.profile.NickName, ProfileManager.player.profile.Password);
        }


        public static string GetCurrentServerIP()
        {
            // Empty until StartClient has listed an address; a negative index is logged and a
            // masked value returned.
            if (ListIPServers.Count <= SERVER_IND)
            {
                return "";
            }
            else if (SERVER_IND < 0)
            {
                Log.w("SERVER_IND=" + SERVER_IND, 5);
                return "************";
            }
            else
            {
                return ListIPServers[SERVER_IND];
            }
        }

        private static void ServerDisconnected(object sender, DisconnectionEventArgs args)
        {
            Log.w("Server " + args.IpPort + " disconnected", 5);
            

            // Every drop, including one started by DisConnectServer, sends the app back to the
            // Menu scene.
            Network.ConnectionStatus = Network.NetworkStatus.Offline;
            ProfileManager.GoToScene("Menu");
        }

        public static void ServerDisconnect()
        {
            client.Disconnect(true);
        }

        public static void SendMsg(MessageStruct m)
        {
            string s = m.Serialize();
            Log.w("TCP SendMsg: " + s, 2);

            client.Send(s);
        }

        public static void SendStrMsg(string s)
        {
            client.Send(s);
        }

        
        public static void SendBytes(string type, string filename, byte[] imageBytes)
        {
            // An empty file name sends nothing.
            if (filename == "") return;
            Log.w("Sending Picture " + type+ " / "+filename, 4);
            string data = "I;"+type+";"+filename;
            // The header is padded or cut to 50 characters so the receiver can split header and
            // image at byte 50.
            data = DataManager.FixedLengthString(data, 50);
            byte[] dataBytes = Encoding.UTF8.GetBytes(data);

            byte[] finalBytes = new byte[dataBytes.Length + imageBytes.Length];
            Array.Copy(dataBytes, finalBytes, dataBytes.Length);
            Array.Copy(imageBytes, 0, finalBytes, dataBytes.Length, imageBytes.Length);

            // Goes on the image connection, not the text one.
            client_img.Send(finalBytes);
        }


        // Callback methods

        private static void MessageReceivedImg(object sender, MessageReceivedEventArgs args)
        {
            byte[] bytes = args.Data;
            Log.w("MessageReceivedImg from " + args.IpPort, 5);
            byte[] header = new byte[50];
            Array.Copy(bytes, header, 50);

            string msg = Encoding.ASCII.GetString(header);

            if (string.IsNullOrEmpty(msg)) return;
            if (msg[0] != 'I') return;

            // The player id is the rest of the header, trimmed: "I42" plus padding gives "42".
            string playerId = msg.Substring(1).TrimEnd();
            Log.w("   for " + playerId, 5);

            byte[] imageBytes = new byte[bytes.Length - 50];
            Array.Copy(bytes, 50, imageBytes, 0, imageBytes.Length);

            PlayerPicture.AddPicture(playerId, imageBytes);
        }

    }
}
