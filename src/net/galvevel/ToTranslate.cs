using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace net.galvevel
{

/// <summary>
/// Keeps a per-language file of texts that are missing a translation, written when running in
/// the Windows editor or as a desktop Linux player.
/// </summary>
class ToTranslate
{
    public static void Add(string message)
    {

        string path = Config.GetDataPath();

        string destFile = System.IO.Path.Combine(path, "A_traduire_" + ProfileManager.language + ".txt");

        if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.LinuxPlayer)
        {
            if (!Directory.Exists(path)) { Directory.CreateDirectory(path); }

            if (!File.Exists(destFile)) { File.Create(destFile).Close(); }

            // The whole file is read and rewritten for each addition so that every entry appears
            // only once.
            List<string> lst = new List<string>(File.ReadAllLines(destFile));

            if (!lst.Contains(message))
            {
                lst.Add(message);
                File.WriteAllLines(destFile, lst.ToArray());
            }
        }
    }
}



}
