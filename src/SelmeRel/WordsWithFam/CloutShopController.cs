/*
 * Controls the clout shop dialog. Opening it activates the CloutShopDirector and slides the panel
 * in from just past the right screen edge. The slide-on is passed the name CloutShopDialogOpened,
 * which enables the dialog buttons. Closing disables the buttons, closes that director and slides
 * the panel back off. Each purchase button passes a fixed product slot to the in-app purchase
 * manager. Each social button grants 30 clout tokens on first use, tracked by a saved state flag,
 * before opening a link.
 */
using System;
using System.Collections.Generic;
using Mivevik.Tools.Director.Types;
using Mivevik.Tools.StateFlagSystem;
using Mivevik.Tools.UI.Buttons;
using UnityEngine;

namespace SelmeRel.WordsWithFam {
    public class CloutShopController : MonoBehaviour {
        public static CloutShopController singleton;

        public List<UIButton> DialogButtonList = new List<UIButton>();
        public GameObject ShopScreenWithNoAds;
        public GameObject ShopScreenNoAdsPurchased;

        /// <summary>
        /// The world x just past the camera's right edge: viewport x 1 mapped to world space, plus
        /// 3 units. An edge at 5 gives 8.
        /// </summary>
        float OffScreenPos;

        void Start() {
            singleton = this;
            // Registers as singleton, then hides itself, so the shop starts closed.
            gameObject.SetActive(false);

            OffScreenPos = WordsController.GameCamera.ViewportToWorldPoint(new Vector3(1f, 0f, 0f)).x;
            OffScreenPos += 3f;
        }

        public void ShowCloutShopController() {
            // Returns early while the shop director is active, so repeated taps don't start the
            // transition again.
            if (Mivevik.Tools.Director.GameDirectorManager.ActiveGameDirector.GetType() == typeof(Mivevik.Tools.Director.Types.CloutShopDirector))
                return;

            // The remove-ads setting picks which of the two shop screens shows, before the panel
            // appears.
            UpdateForNoAds();
            Mivevik.Tools.Director.GameDirectorManager.ToggleActiveDirector(typeof(CloutShopDirector));
            TransitionController.singleton.DoTransition_SlideOnScreen(gameObject, OffScreenPos, 0f, gameObject, "CloutShopDialogOpened");
        }

        public void UpdateForNoAds() {
            ShopScreenWithNoAds.SetActive(!WordWithFamSettings.PLAYERSETTINGS_RemoveAds);
            ShopScreenNoAdsPurchased.SetActive(WordWithFamSettings.PLAYERSETTINGS_RemoveAds);
        }

        public void CloutShopDialogOpened() {
            DialogButtonList.ForEach(s => s.DialogOpened());
        }

        public void HideCloutShopController() {
            // Buttons are disabled first; the slide-off is given no callback name.
            DialogButtonList.ForEach(s => s.DialogClosed());

            Mivevik.Tools.Director.GameDirectorManager.CloseActiveDirector(typeof(Mivevik.Tools.Director.Types.CloutShopDirector));
            TransitionController.singleton.DoTransition_SlideOffScreen(gameObject, OffScreenPos, gameObject, String.Empty);
        }

        public void Button_Close() {
            HideCloutShopController();
        }

        /// <summary>
        /// The index is a product slot resolved by GetPurchaseIdForPlatfom; the token buttons use 0
        /// to 4 and no-ads uses 5.
        /// </summary>
        public void Button_Purchase_1() {
            WordsWithFamIAPManager.singleton.BuyProductID(WordsWithFamIAPManager.singleton.GetPurchaseIdForPlatfom(0));
        }

        public void Button_Purchase_2() {
            WordsWithFamIAPManager.singleton.BuyProductID(WordsWithFamIAPManager.singleton.GetPurchaseIdForPlatfom(1));
        }

        public void Button_Purchase_3() {
            WordsWithFamIAPManager.singleton.BuyProductID(WordsWithFamIAPManager.singleton.GetPurchaseIdForPlatfom(2));
        }

        public void Button_Purchase_4() {
            WordsWithFamIAPManager.singleton.BuyProductID(WordsWithFamIAPManager.singleton.GetPurchaseIdForPlatfom(3));
        }

        public void Button_Purchase_5() {
            WordsWithFamIAPManager.singleton.BuyProductID(WordsWithFamIAPManager.singleton.GetPurchaseIdForPlatfom(4));
        }

        public void Button_Purchase_NoAds() {
            WordsWithFamIAPManager.singleton.BuyProductID(WordsWithFamIAPManager.singleton.GetPurchaseIdForPlatfom(5));
        }

        public void Button_Facebook() {
            // The reward is paid once per flag: after the first visit the flag stays true, and
            // later taps only open the link.
            State fb = StateManager.GetStateByStringId("FacebookVisited");
            if (fb.BoolValue != true) {
                fb.BoolValue = true;
                WordWithFamSettings.PLAYERSAVE_CloutTokens += 30;
            }

            Application.OpenURL("https://links.example/facebook");
        }

        public void Button_Instagram() {
            State inst = StateManager.GetStateByStringId("InstagramVisited");
            if (inst.BoolValue != true) {
                inst.BoolValue = true;
                WordWithFamSettings.PLAYERSAVE_CloutTokens += 30;
            }

            Application.OpenURL("https://links.example/instagram");
        }

        public void Button_YouTube() {
            State yt = StateManager.GetStateByStringId("YouTubeVisited");
            if (yt.BoolValue != true) {
                yt.BoolValue = true;
                WordWithFamSettings.PLAYERSAVE_CloutTokens += 30;
            }

            Application.OpenURL("https://www.youtube.com/c/examplestudio");
        }
    }
}
