/*
 * Caches player pictures in a static list keyed by nickname, keeping only the first picture given
 * for each name. Every AddPicture call also writes its bytes to a file in the data folder and
 * decodes them once through DrawImage. GetPicture returns null for a name that was never added.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace net.galvevel
{
    public static class PlayerPicture
    {
        public struct PlayerPicture_struct
        {
            public string NickName;
            public byte[] Picture;
        }
        public static List<PlayerPicture_struct> List_PlayerPicture = new List<PlayerPicture_struct>();

        /// <summary>
        /// The file is overwritten before the duplicate check, so it always holds the latest bytes
        /// received, even for a known name.
        /// </summary>
        public static void AddPicture(string nickName, byte[] picture)
        {
            string filePath = System.IO.Path.Combine(Config.GetDataPath(), "received_file.png");
            File.WriteAllBytes(filePath, picture);
            Log.w("AddPicture for " + nickName, 4);
            Log.w("See " + filePath, 4);

            foreach (var p in List_PlayerPicture)
            {
                if (p.NickName.Equals(nickName))
                {
                    return;
                }
            }

            List_PlayerPicture.Add(new PlayerPicture_struct
            {
                NickName = nickName,
                Picture = picture
            });
            DrawImage(picture);
        }
        public static void TestPicture()
        {
            foreach (var p in List_PlayerPicture)
            {
                Log.w("TestPicture for " + p.NickName, 4);
                DrawImage(p.Picture);
            }
        }
        public static byte[] GetPicture(string nickName)
        {
            // On a miss, Find returns a default struct whose NickName is null, and that is how
            // absence is detected.
            var l = List_PlayerPicture.Find(p => p.NickName == nickName);
            if (l.NickName != null) return l.Picture;
            return null;
        }
        public static void reset()
        {
            List_PlayerPicture.Clear();
        }
        public static void DrawImage(byte[] imageData)
        {
            // LoadImage resizes the texture to fit the decoded image; the texture is destroyed
            // once it has decoded it.
            Texture2D texture = new Texture2D(2, 2);
            texture.LoadImage(imageData);
            Object.Destroy(texture);
        }
    }
}
