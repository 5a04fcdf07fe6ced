/*
 * Base component for a dialog, holding its id, panel, layer, and stacking and blocking settings,
 * and timing how long it has been open. Closing goes through the UIManager singleton by DialogID.
 */
using UnityEngine;
using Mivevik.Tools.UI.Buttons;

namespace Mivevik.Tools.UI
{
    public class UIDialog : MonoBehaviour
    {
        [Header("Core Dialog Properties")]
        public string DialogID;
        public UIPanel TargetPanel;
        public UIManager.UILayers DialogLayer;
        public bool DialogCanStack;
        public bool DialogBlocksBackSceneInteractions; //So no way to touch things

        [HideInInspector]
        public float timeDialogOpened;
        [HideInInspector]
        public float timeSinceDialogOpened { get { return Time.time - timeDialogOpened; } }

        public int PoolCountToGenerate = 1;

        public virtual void DialogOpened ()
        {
            // Overrides should call this base method, or timeSinceDialogOpened will measure from
            // an old open time.
            timeDialogOpened = Time.time;
        }

        public virtual void DialogClosed ()
        {
            return;
        }

        public void CloseThisDialog ()
        {
            UIManager.GetSingleton.CloseDialog(DialogID);
        }
    }
}
