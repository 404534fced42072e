/*
 * Collects untranslated texts in a per-language file, A_traduire_<language>.txt, under
 * Config.GetDataPath(), keeping each text once. This happens only when running in the Windows
 * editor; elsewhere Add does nothing.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace net.galvevel
{

class ToTranslate
{
    public static void Add(string message)
    {

        string path = Config.GetDataPath();

        string destFile = System.IO.Path.Combine(path, "A_traduire_" + ProfileManager.language + ".txt");

        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            if (!Directory.Exists(path)) { Directory.CreateDirectory(path); }

            // File.Create returns an open stream, and closing it frees the file before
            // ReadAllLines.
            if (!File.Exists(destFile)) { File.Create(destFile).Close(); }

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
