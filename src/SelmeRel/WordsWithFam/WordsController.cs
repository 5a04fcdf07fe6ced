/*
 * Boots the game. As a coroutine, Start connects Tapjoy if needed, loads saved player settings and
 * applies the mute flags to the audio mixer. It then waits frame by frame until every other
 * controller has registered its singleton. Only then does it hide the character builder and world
 * selectors, load level data, make TitleScreenDirector active and fade in from black.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Mivevik.Tools.InputController;
using Mivevik.Tools.Director;
using Mivevik.Tools.Jukebox;
using Mivevik.Tools.AudioSystem;
using TapjoyUnity;
using SelmeRel.WordsWithFam.BodyParts;
using SelmeRel.WordsWithFam.LevelSelector;

namespace SelmeRel.WordsWithFam {

    public class WordsController : MonoBehaviour
    {
        static Camera _gameCamera;
        public static WordsController singleton;
        public GameObject TitleScreenObject;
        public GameObject CharacterBuilderScreenObject;

        /// <summary>
        /// Looked up by the name "Main Camera" on first use and cached in _gameCamera afterwards.
        /// </summary>
        public static Camera GameCamera
        {
            get
            {
                if (_gameCamera == null) _gameCamera = GameObject.Find("Main Camera").GetComponent<Camera>();
                return _gameCamera;
            }
        }

        // Use this for initialization
        IEnumerator Start()
        {
            singleton = this;

            if (!Tapjoy.IsConnected)
            {
                Tapjoy.Connect();
            }

            // In debug reset mode the in-memory settings are saved over the stored ones instead of
            // being loaded, and the mixer volumes are left untouched.
            if (WordWithFamSettings.DEBUG_ResetEverythingOnStart)
            {
                WordWithFamSettings.SavePlayerData();
            }
            else
            {
                WordWithFamSettings.LoadPlayerData();
                // -80 dB on the mixer parameter silences the group; 0 dB leaves it at full level.
                AudioSystem.mainAudioMixer.SetFloat("MusicVolume", WordWithFamSettings.PLAYERSETTINGS_MusicMute ? -80f : 0f);
                AudioSystem.mainAudioMixer.SetFloat("SFXVolume", WordWithFamSettings.PLAYERSETTINGS_SFXMute ? -80f : 0f);
            }

            // Start order across components is not fixed, so this loop polls at the end of each
            // frame until all seven singletons, each set in its own Start, exist. The screens
            // below are hidden only after that.
            while (InputController.singleton == null ||
                   TitleScreenController.singleton == null ||
                   BodyPartManager.singleton == null ||
                   WorldSelectorController.singleton == null ||
                   SubWorldSelectorController.singleton == null ||
                   CloutShopController.singleton == null ||
                   TransitionController.singleton == null)
            {
                yield return new WaitForEndOfFrame();
            }

            CharacterBuilderScreenObject.SetActive(false);
            WorldSelectorController.singleton.gameObject.SetActive(false);
            SubWorldSelectorController.singleton.gameObject.SetActive(false);

            WordWithFamSettings.LoadLevelData();
            GameDirectorManager.ToggleActiveDirector(typeof(TitleScreenDirector));
            TransitionController.singleton.DoTransition_FadeFromBlack();
        }
    }

}
