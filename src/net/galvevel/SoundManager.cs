/*
 * Plays music and sound effects. Awake publishes the component in the static Instance and takes
 * the music AudioSource, while effects go through three more sources so up to three can overlap.
 * play and PlayBid are gated by DataManager flags, and ChangeSoundLevel cycles the effects volume,
 * restyles the sound button and previews a clip. Volume setters store values through DataManager2
 * and apply them to the live sources.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace net.galvevel
{
    public class SoundManager : MonoBehaviour
    {
        public static SoundManager Instance;

        AudioSource audioSrc;
        [SerializeField] AudioClip[] clip;

        [SerializeField] AudioClip[] BidClipEn;
        [SerializeField] AudioClip[] BidClipFr;
        [SerializeField] AudioClip[] BidClipAr;

        [SerializeField] GameObject SoundButton;

        void Awake()
        {
            // Whichever instance wakes last is the one Instance points to.
            Instance = this;
            audioSrc = GetComponent<AudioSource>();
        }

        void Start()
        {
            ChangeSoundLevel(true);
        }

        void Update()
        {

        }

        public void SetMusicVolume(float v)
        {
            DataManager2.SetMusicVolume(v);
            audioSrc.volume = v;
        }

        public void SetSoundsVolume(float v)
        {
            Debug.Log("SetMusicVolume V=" + v);
            DataManager2.SetSoundsVolume(v);
            FSXSource.volume = v;
            FSXSource2.volume = v;
            FSXSource3.volume = v;
        }

        [SerializeField] AudioSource FSXSource;
        [SerializeField] AudioSource FSXSource2;
        [SerializeField] AudioSource FSXSource3;

        public float play(int n)
        {
            // Effects are muted unless DataManager.isLastEvent is set or the game type is gameUno;
            // the 0 return reports no playback length.
            if (DataManager.isLastEvent == false && DataManager.typeGame != GameCode.gameUno)
            {
                return 0;
            }
            try
            {

                // The first two sources are used only when idle; the third takes whatever remains
                // and cuts off its current clip. A failing source is skipped by the empty catch.
                if (FSXSource.isPlaying == false)
                {
                    FSXSource.clip = clip[n];
                    FSXSource.Play();
                    return clip[n].length;
                }
            }
            catch {
            }

            try
            {
                if (FSXSource2.isPlaying == false)
                {
                    FSXSource2.clip = clip[n];
                    FSXSource2.Play();
                    return clip[n].length;
                }
            }
            catch
            {
            }
            try
            {
                FSXSource3.clip = clip[n];
                FSXSource3.Play();
            }
            catch
            {
            }

            // The clip length in seconds is returned whichever source played it.
            return clip[n].length;
        }

        public void PlayBid(int n)
        {
            if (DataManager.isLastEvent == false)
            {
                return;
            }
            try
            {

                
                // Bid codes start at 2, so code 5 selects index 3 of the language's clip array.
                n -= 2;

                
                

                // Arabic and French have their own clips, and any other language uses English;
                // bids always go to the first source, interrupting it.
                string lang = ProfileManager.language.ToLower();

                if (lang == "ar")
                {
                   

                    FSXSource.clip = BidClipAr[n];

                }
                else if (lang == "fr")
                {
                    

                    FSXSource.clip = BidClipFr[n];

                }
                else
                {
                    

                    FSXSource.clip = BidClipEn[n];

                }

                FSXSource.Play();

                    
            }
            catch
            {
            }
        }


        public void ChangeSoundLevel(bool init = false)
        {
            ProfileManager.ShowDebugInfoCount++;
            // Every call counts, the init call from Start included. A press that lifts the counter
            // past 7 raises the info-panel flag and resets the counter, and every other call
            // clears the flag.
            if (init == false && ProfileManager.ShowDebugInfoCount > 7)
            {
                ProfileManager.isInfoPanelShow = true;
                ProfileManager.ShowDebugInfoCount = 0;
            }
            else
            {
                ProfileManager.isInfoPanelShow = false;

            }

            float level = DataManager2.GetSoundsVolume();

            if (init == false)
            {

                // Presses step the volume 1, 0.5, 0.2, 0 and back to 1; any other stored value
                // jumps to 1, while the init call keeps the stored value.
                if (level == 1)
                {
                    level = 0.5f;
                }
                else
                {
                    if (level == 0.5f)
                    {
                        level = 0.2f;
                    }
                    else
                    {
                        if (level == 0.2f)
                        {
                            level = 0f;
                        }
                        else
                        {
                            level = 1;
                        }
                    }
                }

            }
            DataManager2.SetSoundsVolume(level);



            if (SoundButton != null)
            {
                // The label shows the level times ten (0.5 gives 5), and the alpha falls with it:
                // 1, 0.75, 0.5, then 0.3 for 0 or any other value.
                SoundButton.transform.Find("Text").GetComponent<Text>().text = "" + (level * 10);

                Color color = Color.white;

                if (level == 1)
                {
                    color.a = 1;
                }
                else
                {
                    if (level == 0.5f)
                    {
                        color.a = 0.75f;
                    }
                    else
                    {
                        if (level == 0.2f)
                        {
                            color.a = 0.5f;
                        }
                        else
                        {
                            color.a = 0.3f;
                        }
                    }
                }

                
                SoundButton.GetComponent<Image>().color = color;
            }

            try
            {

                FSXSource.volume = level;
                FSXSource2.volume = level;
                FSXSource3.volume = level;

                // Previews the new level with clip 16 through play, so the preview obeys play's
                // gate.
                play((16));

            }
            catch
            {
            }
        }

    }


}
