/*
 * Writes log lines both to the Unity console with rich-text colouring and to a per-scene text file
 * under a Logs folder. Init must run first to choose and empty that file; w then marks up each
 * message by level and appends it with a timestamp, opening and closing the file for every line.
 * On non-mobile platforms the folder comes from Config.GetDataDir, which also creates it.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace net.galvevel
{

	public static class Log
	{
		/// <summary>
		/// Null until Init runs; writes made before that fail inside AddToFile and are dropped.
		/// </summary>
		private static string LogFileName;

		private const bool isLogDebug = true;

        public static void Init() {

            string dir = "";
			if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {
				dir = Path.Combine (Application.persistentDataPath, "Logs");
				LogFileName = Path.Combine (dir, SceneManager.GetActiveScene().name+".log");
			} else {
				dir = Config.GetDataDir ("Logs");
				LogFileName = SceneManager.GetActiveScene().name+".log";
				
				if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor) {
					LogFileName = SceneManager.GetActiveScene().name+"_UNITY.log";
				}
				if (Application.platform == RuntimePlatform.WindowsPlayer) {
					// A Windows player adds the date, time and a random value from 100 to 998 so
					// each run gets its own file: scene name, yyyyMMdd, a space, HHmmssfff, then
					// the number.
					LogFileName = SceneManager.GetActiveScene().name + "_" + GetDateTime ("", "") + "_" + UnityEngine.Random.Range (100, 999) + ".log";
				}
				LogFileName = Path.Combine (dir, LogFileName);
			}

			if (!Directory.Exists(dir)) {
				Directory.CreateDirectory (dir);
			}
            // Creating and closing at once empties any earlier file with the same name.
            File.CreateText(LogFileName).Dispose();
            Debug.Log("LogFile="+LogFileName);
        }

		public static void Clear() {
			// Mobile log files are never emptied here.
			if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
				return;
			File.CreateText (LogFileName).Dispose ();
		}

		private static void AddToFile(string s) {
			// Any I/O failure is swallowed so logging cannot stop the caller.
			try {
	  			  using (StreamWriter w = File.AppendText(LogFileName)) {
		            w.WriteLine(s);
		          }
			}
			catch  {
			}
		}

		public static string GetTime(string SepTime = ":")
		{
			var system = System.DateTime.Now;
			// Milliseconds get three digits: 9:05:07 and 42 ms give "09:05:07:042" with the
			// default separator.
			return string.Format("{0:00}" + SepTime + "{1:00}" + SepTime + "{2:00}" + SepTime + "{3:000}", system.Hour, system.Minute, system.Second, system.Millisecond);
		}

		public static string GetDateTime(string SepDate = "", string SepTime = "") {
			System.DateTime system = System.DateTime.Now;
			return string.Format("{0:00}" + SepDate + "{1:00}" + SepDate + "{2:00}" + SepDate + " " + GetTime( SepTime), system.Year, system.Month, system.Day);
		}

		/// <summary> level de log 1:white, 2:yellow, 3:green, 4:orange, 5:red, 6:orange, 7:orange+grand, 8:white+grand</summary>
		public static void w(string s, int level = 1)
		{
			// s carries the console markup and decorated the file prefix; both start from the same
			// text.
			var decorated = s;
			switch (level) {
			case 2:
					decorated = "# " + decorated;
					s = "<color=yellow>" + s + "</color>";
					break;
			case 3:
					s = "<color=green>" + s + "</color>";
					decorated = "##    " + decorated;
					break;
			case 4:
					s = "<color=#F05A00ff>" + s + "</color>";
					decorated = "###   " + decorated;
					break;
			case 5:
					s = "<color=red>" + s + "</color>";
					decorated = "####   " + decorated;
					break;
			case 6:
					s = "<size=13><color=#FFA500ff>" + s + "</color></size>";
					decorated = "######   " + decorated;
					break;
			case 7:
					s = "<size=14><color=#FFA50fff>" + s + "</color></size>";
					decorated = "########   " + decorated;
					break;
			case 8:
					s = "<size=16><color=white>" + s + "</color></size>";
					decorated = "##########   " + decorated;
					break;
			// Level 9 reaches the console without markup; like the default case, it starts a blank
			// line in the file.
			case 9:
					decorated = "\n" + decorated ;
					break;
			// Covers level 1 and any unlisted value.
			default:
					s = "<color=white>" + s + "</color>";
					decorated = "\n" + decorated;
					break;
			}
			Debug.Log(s);
			try {
				AddToFile("["+GetTime()+"] "+decorated);
			}
			catch  {
			}
		}
	}
	
}
