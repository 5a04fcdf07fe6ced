/*
 * Shows the clout token count and a button that opens the clout shop. Start stores the instance in
 * a static field, and the static show and hide methods need that first. Update rewrites the label
 * only when the saved token count changes. The static CloutOpeningDenied flag lets other directors
 * block the shop button.
 */
using UnityEngine;
using Mivevik.Tools.Director;
using Mivevik.Tools.UI.Buttons;
using Mivevik.Tools.AudioSystem;

namespace SelmeRel.WordsWithFam
{
    public class CloutHub : MonoBehaviour
    {
        private static CloutHub singleton;
        public static bool CloutOpeningDenied = false;
        public SuperTextMesh CloutLabel;
        public Mivevik.Tools.UI.Buttons.UIButton targButton;

        /// <summary>
        /// Starts at -1, so the first Update with any other count writes the label.
        /// </summary>
        private int lastCloutCount = -1;

        void Start()
        {
            singleton = this;
        }

        public static void ShowCloutHub()
        {
            singleton.gameObject.SetActive(true);
            singleton.targButton.DialogOpened();
        }

        public static void HideCloutHub()
        {
            Mivevik.Tools.InputController.InputController.deRegisterInputListener(singleton, WordsController.GameCamera);
            singleton.targButton.DialogClosed();
            singleton.gameObject.SetActive(false);
        }

        void Update()
        {
            if (WordWithFamSettings.PLAYERSAVE_CloutTokens != lastCloutCount)
            {
                lastCloutCount = WordWithFamSettings.PLAYERSAVE_CloutTokens;
                CloutLabel.Text = lastCloutCount.ToString();
            }
        }

        public void Button_ShowCloutDialog()
        {
            // A press does nothing while a director, such as the word block reveal, has set the
            // flag.
            if (CloutOpeningDenied != false)
                return;

            CloutShopController.singleton.ShowCloutShopController();
        }
    }
}
