// The plain stand-in of the game's server: pictures. Images sent on port 52525
// (NetworkClient.SendBytes: a 50-byte header "I;type;filename" then the bytes) are kept under
// Data/ServerPictures/<type>/; FAFP answers the frame NetworkClient.MessageReceived writes under
// Data/<type>/ (a blank placeholder for a picture it holds no file for); FAFA answers FLA, the
// avatar list of a folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using net.galvevel;

namespace GameServer
{
    public partial class Server
    {
        private const int HeaderLength = 50;

        // The stand-in has no art: a picture it holds no file for (an avatar of its list, a flag,
        // a bot's "Auto" picture) is answered with this 1x1 PNG
        private static readonly byte[] Placeholder = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==");

        private static string PictureFile(string type, string file)
        {
            if (Path.GetExtension(file) == "")
                file += ".png";
            return Path.Combine(Config.GetDataPath(), "ServerPictures", Path.GetFileName(type), Path.GetFileName(file));
        }

        private void ImageReceived(byte[] data)
        {
            if (data.Length < HeaderLength)
                return;
            string[] header = Encoding.UTF8.GetString(data, 0, HeaderLength).TrimEnd().Split(';');
            if (header.Length < 3 || header[0] != "I" || header[1] == "" || header[2] == "")
                return;
            lock (Sync)
            {
                string path = PictureFile(header[1], header[2]);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllBytes(path, data.Skip(HeaderLength).ToArray());

                // A player's own picture (ProfileManager: "Pictures", "P_<id>.png") becomes its avatar
                int id;
                PlayerData p;
                if (header[1] == "Pictures" && header[2].StartsWith("P_")
                    && int.TryParse(Path.GetFileNameWithoutExtension(header[2]).Substring(2), out id) && Players.TryGetValue(id, out p))
                {
                    p.PlayerAvatarType = header[1];
                    p.PlayerAvatarFileName = header[2];
                    SrvPlayer.SavePlayerData(p);
                }
            }
        }

        // FLA: s1 the types, s2 the files, "/"-joined; ten avatars of the folder asked (those the seeded players carry)
        // ("F_Modern", "H_Modern", "F_BD", "H_BD")
        private MessageStruct AvatarList(string dir)
        {
            List<string> files = AvatarFiles(dir);
            return new MessageStruct
            {
                Dest = "F", CodeMsg = Consts.EV_PROFILE_LIST_AVATARS,
                s1 = string.Join("/", files.Select(f => dir)),
                s2 = string.Join("/", files)
            };
        }

        private static List<string> AvatarFiles(string dir)
        {
            List<string> files = new List<string>();
            if (!dir.EndsWith("_Modern") && !dir.EndsWith("_BD"))
                return files;
            string prefix = (dir.StartsWith("F") ? "Female_" : "Male_") + (dir.EndsWith("_BD") ? "BD_" : "");
            for (int i = 1; i <= 10; i++)
                files.Add(prefix + i.ToString("00#"));
            return files;
        }

        // The frame of a kept picture, or of the placeholder; null when none is named
        private byte[] PictureFrame(string type, string file)
        {
            if (type == "" || file == "")
                return null;
            string path = PictureFile(type, file);
            byte[] bytes = File.Exists(path) ? File.ReadAllBytes(path) : Placeholder;
            return Encoding.UTF8.GetBytes(DataManager.FixedLengthString("I;" + type + ";" + file, HeaderLength)).Concat(bytes).ToArray();
        }
    }
}
