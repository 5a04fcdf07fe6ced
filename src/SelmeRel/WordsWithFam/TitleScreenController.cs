/*
 * Drives the title screen. Showing it resets every sprite under the title-screen object to full
 * opacity, opens the dialog buttons, and shows the clout hub, the banner ad and the front-page
 * music; closing hides the hub and the ad and closes the buttons. The play button then takes one
 * of two paths. With no saved body config, FixedUpdate fades the sprites out and switches to
 * CreateCharacterDirector. Otherwise TransitionController fades to black and calls back
 * fadeToBlackCompleted, which switches to WorldSelectDirector. Each button handler acts only while
 * TitleScreenDirector is the active director.
 */
using System.Collections.Generic;
using UnityEngine;
using Mivevik.Tools.UI.Buttons;
using Mivevik.Tools.Jukebox;
using Mivevik.Tools.AudioSystem;
using SelmeRel.WordsWithFam.BodyParts;
using SelmeRel.WordsWithFam.LevelSelector;
using Mivevik.Tools.Director;

namespace SelmeRel.WordsWithFam {
    public class TitleScreenController : MonoBehaviour
    {
        /// <summary>
        /// Set in Start; WordsController.Start waits until this is non-null before it enters the
        /// title screen.
        /// </summary>
        public static TitleScreenController singleton;
        public List<UIButton> DialogButtonList = new List<UIButton>();
        /// <summary>
        /// Set by Button_Play and cleared by FixedUpdate once every title sprite has reached zero
        /// alpha.
        /// </summary>
        bool isFadingOutAllSpritesForClose = false;

        /// <summary>
        /// Each mute/not-mute pair is kept mutually exclusive by UpdateAudioButtonDisplays.
        /// </summary>
        public GameObject MusicMuteObj;
        public GameObject MusicNotMuteObj;
        public GameObject SFXMuteObj;
        public GameObject SFXNotMuteObj;

        void Start()
        {
            singleton = this;
        }

        public void ShowTitleScreen()
        {
            BodyPartManager.singleton.gameObject.SetActive(false);
            CloutHub.ShowCloutHub();

            DialogButtonList.ForEach((UIButton s) =>
            {
                s.DialogOpened();
            });

            // Restores full opacity because the close fade in FixedUpdate leaves these sprites at
            // alpha 0.
            SpriteRenderer[] allSpriteObjs = WordsController.singleton.TitleScreenObject.GetComponentsInChildren<SpriteRenderer>();
            foreach (SpriteRenderer srObj in allSpriteObjs) {
                Color oColor = srObj.color;
                oColor.a = 1f;
                srObj.color = oColor;
            }
            
            AdsManager.singleton.ShowBannerAd();

            JukeboxController.PlayTrackByKey("FrontPage", true);
            UpdateAudioButtonDisplays();
        }

        public void CloseTitleScreen()
        {
            DialogButtonList.ForEach((UIButton s) =>
            {
                s.DialogClosed();
            });

            CloutHub.HideCloutHub();
            AdsManager.singleton.DestroyBannerAd();
        }

        void FixedUpdate()
        {
            if (isFadingOutAllSpritesForClose)
            {
                // Fetched again every step; only active renderers are returned, so sprites on
                // inactive children keep their alpha.
                SpriteRenderer[] allSpriteObjs = WordsController.singleton.TitleScreenObject.GetComponentsInChildren<SpriteRenderer>();

                // Stays true only if every sprite was already at zero when this step began, so
                // completion lands one step after the last sprite hits zero; with no sprites it
                // completes on the first step.
                bool isComplete = true;

                foreach (SpriteRenderer srObj in allSpriteObjs)
                {
                    Color oColor = srObj.color;

                    if (oColor.a > 0f)
                    {
                        isComplete = false;
                        // Fades 2.5 alpha per second: from 1, with a 0.02 s fixed step each step
                        // subtracts 0.05, and the sprite reaches zero after 20 steps, or 0.4 s.
                        oColor.a = Mathf.MoveTowards(oColor.a, 0f, Time.fixedDeltaTime * 2.5f);
                        srObj.color = oColor;
                    }
                }

                if (isComplete)
                {
                    isFadingOutAllSpritesForClose = false;
                    WordsController.singleton.TitleScreenObject.SetActive(false);

                    // Once the director changes, the TitleScreenDirector checks in the button
                    // handlers ignore further input.
                    GameDirectorManager.SwapActiveDirector(typeof(CreateCharacterDirector));

                }

            }
        }

        public void Button_Play()
        {
            // Ignores clicks unless the title screen's director is active.
            if (GameDirectorManager.ActiveGameDirector.GetType() != typeof(TitleScreenDirector)) {
                return;
            }

            singleton.CloseTitleScreen();
            // An empty saved body config sends the player to character creation through the sprite
            // fade; otherwise a fade to black leads to the world selector.
            if (string.IsNullOrEmpty(WordWithFamSettings.PLAYERSAVE_BodyConfig))
            {
                isFadingOutAllSpritesForClose = true;
            }
            else
            {
                // The callback is found by name through SendMessage, so renaming
                // fadeToBlackCompleted breaks this path.
                TransitionController.singleton.DoTransition_FadeToBlack(this.gameObject, "fadeToBlackCompleted");
            }
        }

        /// <summary>
        /// Called by TransitionController once the black fader reaches full alpha.
        /// </summary>
        public void fadeToBlackCompleted()
        {
            WordsController.singleton.TitleScreenObject.SetActive(false);
            GameDirectorManager.SwapActiveDirector(typeof(WorldSelectDirector));
        }

        public void Button_ToggleMusic ()
        {
            if (GameDirectorManager.ActiveGameDirector.GetType() != typeof(TitleScreenDirector))
            {
                return;
            }

            WordWithFamSettings.PLAYERSETTINGS_MusicMute = !WordWithFamSettings.PLAYERSETTINGS_MusicMute;
            UpdateAudioButtonDisplays();
        }

        public void Button_ToggleSfx()
        {
            if (GameDirectorManager.ActiveGameDirector.GetType() != typeof(TitleScreenDirector))
            {
                return;
            }

            WordWithFamSettings.PLAYERSETTINGS_SFXMute = !WordWithFamSettings.PLAYERSETTINGS_SFXMute;
            UpdateAudioButtonDisplays();
        }

        /// <summary>
        /// Shows the mute icon when the flag is true and the not-mute icon otherwise, for both
        /// sound effects and music.
        /// </summary>
        void UpdateAudioButtonDisplays ()
        {
            SFXMuteObj.SetActive(WordWithFamSettings.PLAYERSETTINGS_SFXMute);
            SFXNotMuteObj.SetActive(!WordWithFamSettings.PLAYERSETTINGS_SFXMute);

            MusicMuteObj.SetActive(WordWithFamSettings.PLAYERSETTINGS_MusicMute);
            MusicNotMuteObj.SetActive(!WordWithFamSettings.PLAYERSETTINGS_MusicMute);
        }


        public void Button_Shop()
        {
            if (GameDirectorManager.ActiveGameDirector.GetType() != typeof(TitleScreenDirector))
            {
                return;
            }

            CloutShopController.singleton.ShowCloutShopController();
        }

        public void Button_Facebook()
        {
            if (GameDirectorManager.ActiveGameDirector.GetType() != typeof(TitleScreenDirector))
            {
                return;
            }

            // Opens an external web page through the platform's URL handler.
            Application.OpenURL("https://www.facebook.com/examplegamestudio/");
        }
    }
}
