using UnityEngine;

namespace net.galvevel
{
    /// <summary>
    /// The player's settings on this device, kept with PlayerPrefs: background, sound and music
    /// volumes, play level. Also the text colours of the overlays.
    /// </summary>
    internal static class DataManager2
    {
        private const string KEY_BACKGROUND = "BackgroundId";
        private const string KEY_SOUNDS_VOLUME = "SoundsVolume";
        private const string KEY_MUSIC_VOLUME = "MusicVolume";
        private const string KEY_PLAY_LEVEL = "PlayLevel";

        // Background ids run 1 to the number of sprites; 1 until one is chosen.
        public static int GetBackgroundId()
        {
            return PlayerPrefs.GetInt(KEY_BACKGROUND, 1);
        }

        public static void SetBackgroundId(int id)
        {
            PlayerPrefs.SetInt(KEY_BACKGROUND, id);
            PlayerPrefs.Save();
        }

        // 1 (full), 0.5, 0.2 or 0 (mute) as the sound button cycles; full until changed.
        public static float GetSoundsVolume()
        {
            return PlayerPrefs.GetFloat(KEY_SOUNDS_VOLUME, 1f);
        }

        public static void SetSoundsVolume(float volume)
        {
            PlayerPrefs.SetFloat(KEY_SOUNDS_VOLUME, volume);
            PlayerPrefs.Save();
        }

        public static void SetMusicVolume(float volume)
        {
            PlayerPrefs.SetFloat(KEY_MUSIC_VOLUME, volume);
            PlayerPrefs.Save();
        }

        // Options level slider: 1 easy, 2 medium, 3 hard
        public static void SetPlayLevel(int level)
        {
            PlayerPrefs.SetInt(KEY_PLAY_LEVEL, level);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Overlay text colour by number: 0 white, 1 blue, 2 orange, 3 red, 4 green, 5 purple,
        /// 6 yellow, 7 cyan; any other number is white.
        /// </summary>
        public static Color GetColor(int n)
        {
            switch (n)
            {
                case 1: return Color.blue;
                case 2: return new Color(1f, 0.55f, 0f);
                case 3: return Color.red;
                case 4: return Color.green;
                case 5: return new Color(0.6f, 0.2f, 0.8f);
                case 6: return Color.yellow;
                case 7: return Color.cyan;
                default: return Color.white;
            }
        }
    }
}
