/*
 * Keeps a process-wide key/value settings store backed by a plain key=value text file, plus
 * helpers that resolve and create per-platform data folders. init must run first: it fixes the
 * settings file path once and loads every line into the shared dictionary, storing integer text as
 * int. GetInt and GetString read from that dictionary with fallbacks, while each Set call updates
 * it and then rewrites the whole file through SaveToFile. Set with an int also logs through Log.w,
 * so that message lands in whatever file Log.Init chose.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

namespace net.galvevel
{
	public static class Config
	{
		/// <summary>
		/// Values are only ever int or string; a key that appears twice in the file keeps its last
		/// value.
		/// </summary>
		private static Dictionary<string, object> settings = new Dictionary<string, object>();

		public static string filename = "";

		public static void init ()
		{
			// A non-empty filename marks init as done, so later calls neither recompute the path
			// nor reload the file.
			if (filename != "")
				return;
			filename = "ConfigFun52a.ini";
			// On platforms not matched below, the bare file name is kept, so it resolves against
			// the process working directory.
			if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {
				filename = Path.Combine (Application.persistentDataPath, filename);
			} else if (Application.platform == RuntimePlatform.WindowsEditor) {
				filename = Path.Combine (@"C:\ZENTEVIA\Data", filename);
			} else if (Application.platform == RuntimePlatform.OSXEditor)
					filename = Path.Combine ("/Users/devuser/Documents/ZENTEVIA/Data", filename);
			else if (Application.platform == RuntimePlatform.WindowsPlayer)
					filename = Path.Combine (Path.GetDirectoryName (Application.dataPath), filename);
			else if (Application.platform == RuntimePlatform.OSXPlayer)
					filename = Path.Combine (Path.GetDirectoryName (Application.dataPath), "ConfigFun52Mac.ini");
			
			Log.w ("** Config File " + filename, 2);
			if (File.Exists (filename)) {
				foreach (string line in File.ReadLines(filename)) {
					 // The limit of 2 splits only at the first '=', so "a=b=c" gives key "a" and
					 // value "b=c"; a line with no '=' yields one part and is skipped.
					 var split = line.Split (new[]{'='}, 2);
					 if (split.Length == 2) {
						var key = split [0].Trim ();
						var value = split [1].Trim ();
						int i;
						// Numeric values are stored as int so GetInt needs no parse; a text that is
						// not the int's own ("007") stays text, so it reads back as written.
						if (int.TryParse (value, out i) && i.ToString () == value) {
							settings [key] = i;
						} else {
							settings [key] = value;
						}
					 }
				}
			} else {
				 // With no file yet, this Set writes one, creating it with a single CreationDate
				 // entry.
				 Set ("CreationDate", DateTime.Now.ToString ("yyyyMMdd"));
			}
		}

		// dir no leading separator
		/// <summary> Chemin dir dans le dossier de l'application, cree le dir si necessaire </summary>
		public static string GetDataDir(string dir)
		{
			if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
					dir = Path.Combine (Application.persistentDataPath, dir);
			else if (Application.platform == RuntimePlatform.WindowsEditor)
					dir = Path.Combine (Path.GetDirectoryName (Application.dataPath), dir);
			else if (Application.platform == RuntimePlatform.OSXEditor)
					dir = Path.Combine (Path.GetDirectoryName (Application.dataPath), dir);
			else if (Application.platform == RuntimePlatform.WindowsPlayer)
					dir = Path.Combine (Path.GetDirectoryName (Application.dataPath), dir);
			else if (Application.platform == RuntimePlatform.OSXPlayer)
					dir = Path.Combine (Path.GetDirectoryName (Application.dataPath), dir);

			// CreateDirectory also builds any missing parent folders, so a nested dir works on
			// first use.
			if (!Directory.Exists (dir)) {
					Directory.CreateDirectory (dir);
			}
			return dir;
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			object value;
			if (settings.TryGetValue(key, out value)) {
				if (value is int)
					return (int)value;
				var strValue = value as string;
				if (strValue != null) {
					int intValue;
					if (int.TryParse(strValue, out intValue)) {
						return intValue;
					}
					// Reached only for text that does not parse as an int, such as "abc"; "007",
					// kept as text by init, parses to 7 here.
					throw new InvalidCastException($"The value for key '{key}' cannot be cast to type int.");
				}
				// Unreachable through Set and init, which store only int or string values.
				throw new InvalidCastException($"The value for key '{key}' is not of type int.");
			}
			return defaultValue;
		}

		public static string GetString(string key, string defaultValue = "")
		{
			object value;
			if (settings.TryGetValue(key, out value)) {
				// An int-valued entry gives its text.
				if (value is int)
					return value.ToString();
				var strValue = value as string;
				if (strValue != null) {
					return strValue;
				}
			}
			return defaultValue;
		}

		public static void Set(string key, int value)
		{
			settings[key] = value;
			Log.w ("Config Set " + key +" ="+ value.ToString(), 4);
			// Every Set rewrites the whole file, so init must have set filename first; with the
			// initial empty name the writer cannot open a path.
			SaveToFile ();
		}

		public static void Set(string key, string value)
		{
			settings[key] = value;
			SaveToFile ();
		}

		private static void SaveToFile() {
		        // Values are written in their default text form, so an int saved as 42 is read
		        // back as an int on the next init.
		        using (var writer = new StreamWriter(filename)) {
				foreach (var kvp in settings) {
					writer.WriteLine("{0}={1}", kvp.Key, kvp.Value);
				}
		        }
		}

		/// <summary> Chemin Data du jeu en cours, cree le répertoire si besoin </summary>
		public static string GetDataPath() {
			string dirName = "Data";
			
			// Same platform choice as GetDataDir, except that editors use fixed absolute folders;
			// unmatched platforms keep the relative "Data".
			if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
				dirName = Path.Combine(Application.persistentDataPath, dirName);
			else if (Application.platform == RuntimePlatform.WindowsEditor)
                dirName = Path.Combine(@"C:\ZENTEVIA", dirName);
			else if (Application.platform == RuntimePlatform.OSXEditor)
				dirName = Path.Combine("/Users/devuser/Documents/Galvevel", dirName);
			else if (Application.platform == RuntimePlatform.WindowsPlayer)
				dirName = Path.Combine(Path.GetDirectoryName(Application.dataPath), dirName);
			else if (Application.platform == RuntimePlatform.OSXPlayer)
				dirName = Path.Combine(Path.GetDirectoryName(Application.dataPath), dirName);

			if (!Directory.Exists(dirName)) {
				Log.w(dirName + " does no exists, it will be created", 5);
				Directory.CreateDirectory(dirName);
			}
			return dirName;
		}
	}
}
