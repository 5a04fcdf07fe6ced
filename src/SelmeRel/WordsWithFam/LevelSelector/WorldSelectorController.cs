/*
 * Runs the world selection screen. ShowWorldSelector activates it, opens the dialog buttons and
 * lays out one binder per world. It then starts scroll input and fades in from black.
 * CloseWorldSelector reverses this and moves the binders back into the available pool. Binders are
 * not created here; they are taken from AvailableBinderList, and their layout sets the scroll
 * bounds on worldScroller. The static singleton set in Start is read by the binders and the
 * scroller.
 */
using UnityEngine;
using System.Collections.Generic;
using Mivevik.Tools;
using Mivevik.Tools.Director;
using Mivevik.Tools.InputController;
using Mivevik.Tools.UI.Buttons;
using Mivevik.Tools.AudioSystem;

namespace SelmeRel.WordsWithFam.LevelSelector
{
    public class WorldSelectorController : MonoBehaviour
    {
        [Header("Interactives")]
        public List<UIButton> DialogButtonList = new List<UIButton>();
        public WorldBinderScroller worldScroller = null;

        [Header("Binders")]
        public GameObject BinderPrefab = null;
        public Transform BinderContainer = null;
        public Transform BinderGenPosition = null;
        public List<WorldSelectorBinder> AvailableBinderList = new List<WorldSelectorBinder>();
        public List<WorldSelectorBinder> InUseBinderList = new List<WorldSelectorBinder>();

        public bool CanSelectSubworld = true;
        /// <summary>
        /// Assigned in Start; the binders and the scroller read it, so they need Start to have run
        /// first.
        /// </summary>
        public static WorldSelectorController singleton = null;

        void Start()
        {
            singleton = this;
        }

        public void ShowWorldSelector()
        {
            gameObject.SetActive(true);
            CloutHub.ShowCloutHub();
            DialogButtonList.ForEach(s => s.DialogOpened());
            PopulateBinders();
            worldScroller.InitScroller();
            TransitionController.singleton.DoTransition_FadeFromBlack(null, string.Empty);
        }

        public void CloseWorldSelector()
        {
            DialogButtonList.ForEach(s => s.DialogClosed());
            InUseBinderList.ForEach(s => s.DeInitBinder());
            // Every in-use binder goes back to the pool in order and stays parented under
            // BinderGenPosition until it is reused.
            while (InUseBinderList.Count > 0)
            {
                AvailableBinderList.Add(InUseBinderList[0]);
                InUseBinderList.RemoveAt(0);
            }
            worldScroller.DeInitScroller();
            gameObject.SetActive(false);
        }

        public void Button_Back()
        {
            CloseWorldSelector();
            // The selector is closed before the director swap to the title screen.
            GameDirectorManager.SwapActiveDirector(typeof(TitleScreenDirector), null);
        }

        public void Button_FaceCreator()
        {
            GameDirectorManager.SwapActiveDirector(typeof(CreateCharacterDirector), null);
        }

        public void PopulateBinders()
        {
            Vector3 camMin = WordsController.GameCamera.ViewportToWorldPoint(Vector3.zero);
            Vector3 camMax = WordsController.GameCamera.ViewportToWorldPoint(Vector3.one);
            float camWidth = camMax.x - camMin.x;
            float binderOffset = 0;
            foreach(Data.WorldData worldData in WordWithFamSettings.SETTINGS_WorldData)
            {
                // Binders come from the front of the pool, so the pool must hold at least one
                // binder per world, or indexing [0] throws.
                WorldSelectorBinder selectorBinder = AvailableBinderList[0];
                AvailableBinderList.RemoveAt(0);
                InUseBinderList.Add(selectorBinder);
                selectorBinder.PopulateBinderWithWorldData(worldData);
                selectorBinder.transform.parent = BinderGenPosition;
                // Binders sit one camera width apart, for example at 0, 10 and 20 for a width of
                // 10.
                selectorBinder.transform.localPosition = new Vector3(binderOffset*camWidth, 0, 0);
                if (binderOffset == 0)
                {
                    // The bounds come from the first binder, whose local x is 0, so min is a
                    // quarter width and max is 5.5 widths less. For a width of 8, min is 2 and max
                    // is -42, whatever the number of worlds.
                    worldScroller.minXBinderPos = BinderGenPosition.InverseTransformPoint(selectorBinder.transform.position).x + camWidth / 4;
                    worldScroller.maxXBinderPos = worldScroller.minXBinderPos - (camWidth * 5 + camWidth / 2);
                }
                binderOffset += 1;
            }
        }
    }
}
