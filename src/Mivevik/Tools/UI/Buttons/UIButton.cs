/*
 * Drives a sprite button clicked through the input controller. While its dialog is open, the
 * button is registered as a listener on its collider, and a release over it (UpOver) plays a click
 * sound and sends ButtonMethod to ButtonTarget. A second down sprite, kept transparent above the
 * up sprite, turns opaque on press and fades out in Update. Presses closer than 0.15 seconds apart
 * are ignored.
 */
using Mivevik.Tools.AudioSystem;
using Mivevik.Tools.InputController;
using UnityEngine;

namespace Mivevik.Tools.UI.Buttons
{
    [RequireComponent(typeof(BoxCollider2D))]
    public class UIButton : MonoBehaviour {
        [Header("Display Values")]
        public SpriteRenderer ButtonUpSprite;
        public SpriteRenderer ButtonDownSprite;
        public bool SpritesOnSameObject;

        [Header("Action Values")]
        public GameObject ButtonTarget;
        public string ButtonMethod;
        public bool SendSelfOnAction;
        private bool wasPressed;

        private BoxCollider2D _targetCollider;
        public BoxCollider2D TargetCollider
        {
            get
            {
                if (_targetCollider == null) _targetCollider = GetComponent<BoxCollider2D>();
                return _targetCollider;
            }
        }

        /// <summary>
        /// A value of -1 means no release is pending. SetButtonDown sets a time 0.15 s ahead, and
        /// Update resets it to -1 once that time is reached.
        /// </summary>
        private float SetToUpAtTime = -1;
        private Color ClearButton = new Color(1,1,1,0);
        protected float lastInputTime;


        void Start()
        {
            if (ButtonDownSprite != null && ButtonUpSprite != null)
            {
                ButtonDownSprite.sortingLayerName = ButtonUpSprite.sortingLayerName;
                // Drawn one order above the up sprite in the same layer, so the flash covers it.
                ButtonDownSprite.sortingOrder = ButtonUpSprite.sortingOrder + 1;
                ButtonDownSprite.color = ClearButton;

                Debug.Log("--- BUTTON START TO CLEAR");
            }
        }

        void Update()
        {
            if (SetToUpAtTime > -1 && Time.time >= SetToUpAtTime)
            {
                SetToUpAtTime = -1;
                SetButtonUp();
            }
            
            if (ButtonDownSprite != null)
            {
                if(!wasPressed)
                {
                    ButtonDownSprite.color = ClearButton;
                }
                else
                {
                    Color downColor = ButtonDownSprite.color;
                    // The step is per frame, not per second: with a fixed timestep of 0.02, alpha
                    // drops by 0.04 each frame and reaches 0 after 25 frames.
                    downColor.a = Mathf.MoveTowards(downColor.a, 0, Time.fixedDeltaTime*2);
                    ButtonDownSprite.color = downColor;
                    if (downColor.a <= 0)
                    {
                        wasPressed = false;
                    }
                }
            }
        }

        private void OnEnable()
        {
        }

        private void OnDisable()
        {
        }

        public void DialogOpened()
        {
            // Registration lasts as long as the dialog is open, so DialogClosed must run to undo
            // it.
            InputController.InputController.registerInputListener(this, TargetCollider, SelmeRel.WordsWithFam.WordsController.GameCamera, false);
            SetButtonUp();
        }

        public void DialogClosed ()
        {
            SetButtonUp();
            InputController.InputController.deRegisterInputListener(this, SelmeRel.WordsWithFam.WordsController.GameCamera);
        }

        protected void SetButtonUp()
        {
        }

        protected void SetButtonDown()
        {
            SetToUpAtTime = Time.time + 0.15f;
        }

        protected virtual void PressButton ()
        {
            AudioSystem.AudioSystem.PlayAudio("ClickButton", Random.Range(0.75f, 1.25f));
            if (SendSelfOnAction)
            {
                // With SendSelfOnAction set, the target method receives this button as its
                // argument.
                ButtonTarget.SendMessage(ButtonMethod, this);
            }
            else
            {
                ButtonTarget.SendMessage(ButtonMethod);
            }
            if(ButtonDownSprite!=null)
            {
                ButtonDownSprite.color = Color.white;
                wasPressed = true;
            }
        }

        public void inputActionUpdate(InputAction inAction)
        {
            // Input within 0.15 s of the last accepted press is dropped, and only an accepted
            // UpOver moves lastInputTime.
            if (Time.time - lastInputTime < 0.15f)
                return;

            switch (inAction.inputState)
            {
                case InputListeners.inputStates.UpOver:
                    lastInputTime = Time.time;
                    PressButton();
                    break;
            }
        }
    }
}
