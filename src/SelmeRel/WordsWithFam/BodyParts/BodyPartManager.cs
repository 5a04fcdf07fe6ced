/*
 * Keeps the player's character as one index per body part, redraws the character from those
 * indexes and stores them as one '!'-separated string in WordWithFamSettings. Start registers the
 * singleton and loads the saved string or defaults, which fills BodyPartIndexes, shows the chosen
 * objects and colours and applies the builder layout. Index steps wrap around each list's length
 * and redraw at once. Three setup methods move and re-layer the same character for the builder,
 * gameplay and level-complete views. EyeController animates the pupils and blinking of whichever
 * eye set RefreshBodyRender last made active.
 */
namespace SelmeRel.WordsWithFam.BodyParts
{
    using System.Collections.Generic;
    using UnityEngine;

    public class BodyPartManager : MonoBehaviour
    {
        /// <summary>
        /// Keys for BodyPartIndexes; the five shape parts index GameObject lists and the two colour
        /// parts index Color lists.
        /// </summary>
        public enum BodyParts
        {
            Brow,
            Eye,
            Hair,
            Mouth,
            Nose,
            SkinColor,
            ShirtColor
        }
        
        /// <summary>
        /// Hidden in the builder and gameplay layouts; the level-complete layout shows them filled
        /// with distinct level words.
        /// </summary>
        public SuperTextMesh[] EndLevelWords;
        
        /// <summary>
        /// Candidate objects per part; after RefreshBodyRender exactly one entry of each list is
        /// active.
        /// </summary>
        public List<GameObject> Brows = new List<GameObject>();
        public List<GameObject> Eyes = new List<GameObject>();
        public List<GameObject> Hair = new List<GameObject>();
        public List<GameObject> Mouths = new List<GameObject>();
        public List<GameObject> Noses = new List<GameObject>();
        public List<Color> SkinColors = new List<Color>();
        public List<Color> ShirtColors = new List<Color>();

        /// <summary>
        /// Current selection per part, filled only by LoadBodyData. Each index must lie within its
        /// list's range, because every read indexes the lists directly.
        /// </summary>
        public Dictionary<BodyParts, int> BodyPartIndexes = new Dictionary<BodyParts, int>();

        public Transform EyeContainer;
        public SpriteRenderer BodyOutlineRenderer;
        public SpriteRenderer FaceSkinRenderer;
        public SpriteRenderer ShirtRenderer;
        public Transform ScalingContainer;

        public static BodyPartManager singleton;

        /// <summary>
        /// SaveBodyData and the index steps rely on all seven keys, which LoadBodyData adds here.
        /// </summary>
        private void Start()
        {
            singleton = this;

            LoadBodyData();
        }

        /// <summary>
        /// Writes seven indexes joined by '!' in the order Brow, Eye, Hair, Nose, Mouth, SkinColor,
        /// ShirtColor, which differs from the enum order; LoadBodyData reads positions in this same
        /// order. Brow 2, eye 0, hair 1, nose 3, mouth 0, skin 1, shirt 2 gives "2!0!1!3!0!1!2".
        /// </summary>
        public void SaveBodyData()
        {
            string config = "";

            config += BodyPartIndexes[BodyParts.Brow].ToString() + "!";
            config += BodyPartIndexes[BodyParts.Eye].ToString() + "!";
            config += BodyPartIndexes[BodyParts.Hair].ToString() + "!";
            config += BodyPartIndexes[BodyParts.Nose].ToString() + "!";
            config += BodyPartIndexes[BodyParts.Mouth].ToString() + "!";
            config += BodyPartIndexes[BodyParts.SkinColor].ToString() + "!";
            config += BodyPartIndexes[BodyParts.ShirtColor].ToString();

            WordWithFamSettings.PLAYERSAVE_BodyConfig = config;
        }
        public void LoadBodyData()
        {
            string config = WordWithFamSettings.PLAYERSAVE_BodyConfig;
            Debug.LogWarning("---- LOADED CONFIG: " + config);

            // With no saved string, every part starts at its first entry except Hair, which starts
            // at entry 1.
            if (string.IsNullOrEmpty(config))
            {
                BodyPartIndexes.Add(BodyParts.Brow, 0);
                BodyPartIndexes.Add(BodyParts.Eye, 0);
                BodyPartIndexes.Add(BodyParts.Hair, 1);
                BodyPartIndexes.Add(BodyParts.Nose, 0);
                BodyPartIndexes.Add(BodyParts.Mouth, 0);
                BodyPartIndexes.Add(BodyParts.SkinColor, 0);
                BodyPartIndexes.Add(BodyParts.ShirtColor, 0);
            }
            else
            {
                // Splitting "2!0!1!3!0!1!2" gives seven tokens, and token i goes back to the part
                // SaveBodyData wrote at position i. If there are fewer than seven tokens, or a
                // token isn't a number, the indexing or Convert.ToInt32 throws.
                string[] characterTokens = config.Split('!');

                BodyPartIndexes.Add(BodyParts.Brow, System.Convert.ToInt32(characterTokens[0]));
                BodyPartIndexes.Add(BodyParts.Eye, System.Convert.ToInt32(characterTokens[1]));
                BodyPartIndexes.Add(BodyParts.Hair, System.Convert.ToInt32(characterTokens[2]));
                BodyPartIndexes.Add(BodyParts.Nose, System.Convert.ToInt32(characterTokens[3]));
                BodyPartIndexes.Add(BodyParts.Mouth, System.Convert.ToInt32(characterTokens[4]));
                BodyPartIndexes.Add(BodyParts.SkinColor, System.Convert.ToInt32(characterTokens[5]));
                BodyPartIndexes.Add(BodyParts.ShirtColor, System.Convert.ToInt32(characterTokens[6]));
            }

            // Redrawing first makes the chosen eye set the active controller before the builder
            // layout is applied to the selected parts.
            RefreshBodyRender();
            SetupCharacterForCharacterBuilder();
        }
        /// <summary>
        /// Hides every shape object and then shows only the selected one per list, so switching
        /// parts never leaves two visible.
        /// </summary>
        public void RefreshBodyRender()
        {
            Brows.ForEach(s => s.SetActive(false));
            Eyes.ForEach(s => s.SetActive(false));
            Hair.ForEach(s => s.SetActive(false));
            Mouths.ForEach(s => s.SetActive(false));
            Noses.ForEach(s => s.SetActive(false));
            
            FaceSkinRenderer.color = SkinColors[BodyPartIndexes[BodyParts.SkinColor]];

            Brows[BodyPartIndexes[BodyParts.Brow]].SetActive(true);
            Eyes[BodyPartIndexes[BodyParts.Eye]].SetActive(true);
            Hair[BodyPartIndexes[BodyParts.Hair]].SetActive(true);
            Mouths[BodyPartIndexes[BodyParts.Mouth]].SetActive(true);
            Noses[BodyPartIndexes[BodyParts.Nose]].SetActive(true);

            // MakeActiveEyeController turns off the previous eye set's animation and lid; the lid
            // then takes the skin colour so blinks match the face.
            EyeController ec = Eyes[BodyPartIndexes[BodyParts.Eye]].GetComponent<EyeController>();
            ec.MakeActiveEyeController();
            ec.SetSkinColor(SkinColors[BodyPartIndexes[BodyParts.SkinColor]]);

            ShirtRenderer.color = ShirtColors[BodyPartIndexes[BodyParts.ShirtColor]];
        }

        /// <summary>
        /// Steps one part forward and wraps past the end: with 5 hair entries, index 4 becomes 5,
        /// which is ≥ 5, so it resets to 0.
        /// </summary>
        public void IncreaseEntryIdx(BodyParts inPart)
        {
            BodyPartIndexes[inPart]++;
            int partCount = 0;

            switch (inPart)
            {
                case BodyParts.Brow:
                    partCount = Brows.Count;
                    break;
                case BodyParts.Eye:
                    partCount = Eyes.Count;
                    break;
                case BodyParts.Hair:
                    partCount = Hair.Count;
                    break;
                case BodyParts.Mouth:
                    partCount = Mouths.Count;
                    break;
                case BodyParts.Nose:
                    partCount = Noses.Count;
                    break;
                case BodyParts.SkinColor:
                    partCount = SkinColors.Count;
                    break;
                case BodyParts.ShirtColor:
                    partCount = ShirtColors.Count;
                    break;
            }
            if (BodyPartIndexes[inPart] >= partCount)
            {
                BodyPartIndexes[inPart] = 0;
            }

            RefreshBodyRender();
        }
        /// <summary>
        /// Steps one part back and wraps below zero to the last entry: with 4 mouths, index 0
        /// becomes -1 and is set to 4 - 1 = 3. The list length is looked up only when wrapping.
        /// </summary>
        public void DecreaseEntryIdx(BodyParts inPart)
        {
            BodyPartIndexes[inPart]--;
            int partCount = 0;

            if (BodyPartIndexes[inPart] < 0 )
            {
                switch (inPart)
                {
                    case BodyParts.Brow:
                        partCount = Brows.Count;
                        break;
                    case BodyParts.Eye:
                        partCount = Eyes.Count;
                        break;
                    case BodyParts.Hair:
                        partCount = Hair.Count;
                        break;
                    case BodyParts.Mouth:
                        partCount = Mouths.Count;
                        break;
                    case BodyParts.Nose:
                        partCount = Noses.Count;
                        break;
                    case BodyParts.SkinColor:
                        partCount = SkinColors.Count;
                        break;
                    case BodyParts.ShirtColor:
                        partCount = ShirtColors.Count;
                        break;
                }

                BodyPartIndexes[inPart] = partCount - 1;
            }

            RefreshBodyRender();
        }

        /// <summary>
        /// Builder layout: the character sits on the Background layer, moved up and scaled by
        /// 0.4115531. Within that layer the face skin (-10) is under the outline (-9), which is
        /// under brow, hair, nose and mouth (-8).
        /// </summary>
        public void SetupCharacterForCharacterBuilder()
        {
            for (int i = 0; i < EndLevelWords.Length; i++)
            {
                EndLevelWords[i].gameObject.SetActive(false);
            }

            BodyOutlineRenderer.sortingLayerName = "Background";
            BodyOutlineRenderer.sortingOrder = -9;
            FaceSkinRenderer.sortingLayerName = "Background";
            FaceSkinRenderer.sortingOrder = -10;
            ScalingContainer.localPosition = new Vector3(-0.04f, 1.3f, 0);
            ScalingContainer.localScale = Vector3.one* 0.4115531f;

            EyeContainer.transform.localPosition = new Vector3(0,-.54f,0);
            // Only the currently selected brow, hair, nose and mouth get this sorting; other
            // entries keep what they last had until a setup method runs while they are selected.
            SpriteRenderer curBrow = Brows[BodyPartIndexes[BodyParts.Brow]].GetComponent<SpriteRenderer>();
            curBrow.sortingLayerName = "Background";
            curBrow.sortingOrder = -8;
            SpriteRenderer curHair = Hair[BodyPartIndexes[BodyParts.Hair]].GetComponent<SpriteRenderer>();
            curHair.sortingLayerName = "Background";
            curHair.sortingOrder = -8;
            SpriteRenderer curNose = Noses[BodyPartIndexes[BodyParts.Nose]].GetComponent<SpriteRenderer>();
            curNose.sortingLayerName = "Background";
            curNose.sortingOrder = -8;
            SpriteRenderer curMouth = Mouths[BodyPartIndexes[BodyParts.Mouth]].GetComponent<SpriteRenderer>();
            curMouth.sortingLayerName = "Background";
            curMouth.sortingOrder = -8;

            // The eye set's own sprites are layered by its EyeController.
            Eyes[BodyPartIndexes[BodyParts.Eye]].GetComponentInChildren<EyeController>().SetupForCharacterBuilder();
        }
        /// <summary>
        /// Gameplay layout: the same Background layering as the builder, but the character sits
        /// lower at -2.59 and is scaled by 1.219403, with the eyes at -0.8 instead of -0.54.
        /// </summary>
        public void SetupCharacterForGameplay()
        {
            for (int i = 0; i < EndLevelWords.Length; i++)
            {
                EndLevelWords[i].gameObject.SetActive(false);
            }

            BodyOutlineRenderer.sortingLayerName = "Background";
            BodyOutlineRenderer.sortingOrder = -9;
            FaceSkinRenderer.sortingLayerName = "Background";
            FaceSkinRenderer.sortingOrder = -10;
            ScalingContainer.localPosition = new Vector3(-0.04f, -2.59f, 0);
            ScalingContainer.localScale = Vector3.one * 1.219403f;

            EyeContainer.transform.localPosition = new Vector3(0, -.8f, 0);
            SpriteRenderer curBrow = Brows[BodyPartIndexes[BodyParts.Brow]].GetComponent<SpriteRenderer>();
            curBrow.sortingLayerName = "Background";
            curBrow.sortingOrder = -8;
            SpriteRenderer curHair = Hair[BodyPartIndexes[BodyParts.Hair]].GetComponent<SpriteRenderer>();
            curHair.sortingLayerName = "Background";
            curHair.sortingOrder = -8;
            SpriteRenderer curNose = Noses[BodyPartIndexes[BodyParts.Nose]].GetComponent<SpriteRenderer>();
            curNose.sortingLayerName = "Background";
            curNose.sortingOrder = -8;
            SpriteRenderer curMouth = Mouths[BodyPartIndexes[BodyParts.Mouth]].GetComponent<SpriteRenderer>();
            curMouth.sortingLayerName = "Background";
            curMouth.sortingOrder = -8;

            Eyes[BodyPartIndexes[BodyParts.Eye]].GetComponentInChildren<EyeController>().SetupForGameplay();
        }
        /// <summary>
        /// Level-complete layout: moves the character to the UI layer, where skin (7), outline (8)
        /// and parts (9) keep the same stacking order as in the Background layouts, and shows the
        /// end-level words.
        /// </summary>
        public void SetupCharacterForLevelComplete()
        {
            // Works on a copy of the level's valid words, so removing picks leaves the level data
            // unchanged. Each pick is removed so no two EndLevelWords show the same entry.
            // Random.Range with ints excludes the upper bound, so a pick indexes an existing word
            // while any remain.
            List<string> finalWords = new List<string>(WordWithFamSettings.GAMEPLAY_ActiveLevelData.ValidWords);
            for (int i = 0; i < EndLevelWords.Length; i++)
            {
                EndLevelWords[i].gameObject.SetActive(true);
                EndLevelWords[i].Text = finalWords[Random.Range(0, finalWords.Count)];

                finalWords.Remove(EndLevelWords[i].Text);
            }

            BodyOutlineRenderer.sortingLayerName = "UI";
            BodyOutlineRenderer.sortingOrder = 8;
            FaceSkinRenderer.sortingLayerName = "UI";
            FaceSkinRenderer.sortingOrder = 7;
            ScalingContainer.localPosition = new Vector3(-0.059f, 1.73f, 0);
            ScalingContainer.localScale = Vector3.one * 0.3051965f;

            EyeContainer.transform.localPosition = new Vector3(0, -.8f, 0);
            SpriteRenderer curBrow = Brows[BodyPartIndexes[BodyParts.Brow]].GetComponent<SpriteRenderer>();
            curBrow.sortingLayerName = "UI";
            curBrow.sortingOrder = 9;
            SpriteRenderer curHair = Hair[BodyPartIndexes[BodyParts.Hair]].GetComponent<SpriteRenderer>();
            curHair.sortingLayerName = "UI";
            curHair.sortingOrder = 9;
            SpriteRenderer curNose = Noses[BodyPartIndexes[BodyParts.Nose]].GetComponent<SpriteRenderer>();
            curNose.sortingLayerName = "UI";
            curNose.sortingOrder = 9;
            SpriteRenderer curMouth = Mouths[BodyPartIndexes[BodyParts.Mouth]].GetComponent<SpriteRenderer>();
            curMouth.sortingLayerName = "UI";
            curMouth.sortingOrder = 9;

            Eyes[BodyPartIndexes[BodyParts.Eye]].GetComponentInChildren<EyeController>().SetupForLevelComplete();
            
        }

        /// <summary>
        /// Forwards to the first EyeController under the selected eye object, which sends the
        /// pupils up at the quick speed.
        /// </summary>
        public void QuickLookUp()
        {
            Eyes[BodyPartIndexes[BodyParts.Eye]].GetComponentInChildren<EyeController>().QuickLookUp();
        }
    }

    /// <summary>
    /// Animates one eye set. While it is the active controller, FixedUpdate runs a blink timer and
    /// moves the pupils toward one of five local positions. After each arrival it rests for 1–3 s
    /// before picking the next.
    /// </summary>
    [System.Serializable]
    public class EyeController : MonoBehaviour
    {
        [SerializeField]
        public SpriteRenderer eyesSprite;
        [SerializeField]
        public Transform pupilsTransform;
        [SerializeField]
        public GameObject eyeLidObject;

        /// <summary>
        /// Local pupil positions that FixedUpdate and QuickLookUp choose their targets from.
        /// </summary>
        [SerializeField]
        public Vector3 localEyesCenter;
        [SerializeField]
        public Vector3 localEyesFarLeft;
        [SerializeField]
        public Vector3 localEyesFarRight;
        [SerializeField]
        public Vector3 localEyesUp;
        [SerializeField]
        public Vector3 localEyesDown;

        /// <summary>
        /// Seconds left before the next random target; it counts down only while the pupils are
        /// resting.
        /// </summary>
        public float nextMoveChangeTime;
        public bool IsActiveController;

        public bool isUpdatingPosition;
        public Vector3 currTargetPosition;
        /// <summary>
        /// The eye set made active last; MakeActiveEyeController uses it to switch the previous one
        /// off.
        /// </summary>
        public static EyeController singleton;

        private bool isQuickUpdate;
        /// <summary>
        /// Positive means seconds until the lid shows. Negative means time left with the lid shown,
        /// counting up to zero. It starts at 0, so the first active step shows the lid at once.
        /// </summary>
        private float countDownToBlink;

        /// <summary>
        /// Pupil speeds in local units per second; the quick speed is used only for a move started
        /// by QuickLookUp.
        /// </summary>
        private float normUpdateSpeed = .15f;
        private float quickUpdateSpeed = 2;

        /// <summary>
        /// Setting isUpdatingPosition skips the resting wait. The quick flag clears when the pupils
        /// reach the target, and random looks then resume at normal speed.
        /// </summary>
        public void QuickLookUp()
        {
            currTargetPosition = localEyesUp;
            isQuickUpdate = true;
            isUpdatingPosition = true;
        }

        /// <summary>
        /// Deactivates the previous active eye set and hides both lids. nextMoveChangeTime 0 makes
        /// the first resting step pick a target immediately.
        /// </summary>
        public void MakeActiveEyeController()
        {
            if (singleton != null)
            {
                singleton.eyeLidObject.SetActive(false);
                singleton.IsActiveController = false;
            }

            eyeLidObject.SetActive(false);

            singleton = this;
            IsActiveController = true;
            isUpdatingPosition = false;
            nextMoveChangeTime = 0;
        }

        void FixedUpdate()
        {
            if (!IsActiveController)
            {
                return;
            }

            // Blink cycle: the lid shows for 0.15 s, counting -0.15 up to 0, then hides for a
            // random 1–4 s.
            if (countDownToBlink < 0)
            {
                countDownToBlink += Time.fixedDeltaTime;

                if (countDownToBlink >= 0)
                {
                    eyeLidObject.SetActive(false);
                    countDownToBlink = Random.Range(1f, 4f);
                }
            }
            else
            {
                countDownToBlink -= Time.fixedDeltaTime;

                if (countDownToBlink <= 0)
                {
                    eyeLidObject.SetActive(true);
                    countDownToBlink = -0.15F;
                }
            }

            // While resting, the step ends here until the wait runs out. Random.Range(0, 5) then
            // yields 0–4, since the int upper bound is excluded, which selects one of the five
            // targets.
            if (!isUpdatingPosition)
            {
                nextMoveChangeTime -= Time.fixedDeltaTime;

                if (nextMoveChangeTime <= 0)
                {
                    isUpdatingPosition = true;
                    switch (Random.Range(0, 5))
                    {
                        case 0:
                            currTargetPosition = localEyesCenter;
                            break;
                        case 1:
                            currTargetPosition = localEyesUp;
                            break;
                        case 2:
                            currTargetPosition = localEyesDown;
                            break;
                        case 3:
                            currTargetPosition = localEyesFarLeft;
                            break;
                        case 4:
                            currTargetPosition = localEyesFarRight;
                            break;
                    }
                }
                else
                {
                    return;
                }
            }
            
            // MoveTowards never overshoots and returns the target exactly once within reach, so
            // the arrival check below is met. At 0.15 units/s, a 0.3-unit move takes 2 s.
            pupilsTransform.localPosition = Vector3.MoveTowards(pupilsTransform.localPosition, currTargetPosition, Time.fixedDeltaTime * (isQuickUpdate ? quickUpdateSpeed : normUpdateSpeed));
            if (pupilsTransform.localPosition == currTargetPosition)
            {
                isQuickUpdate = false;
                isUpdatingPosition = false;
                nextMoveChangeTime = Random.Range(1f, 3f);
            }
        }

        public void SetSkinColor(Color inCol)
        {
            eyeLidObject.GetComponent<SpriteRenderer>().color = inCol;
        }

        /// <summary>
        /// Whites (-9), pupils (-8) and lid (-7) stack so the lid covers the pupils during a blink;
        /// gameplay uses the same values.
        /// </summary>
        public void SetupForCharacterBuilder()
        {
            eyesSprite.sortingLayerName = "Background";
            eyesSprite.sortingOrder = -9;
            pupilsTransform.GetComponent<SpriteRenderer>().sortingLayerName = "Background";
            pupilsTransform.GetComponent<SpriteRenderer>().sortingOrder = -8;
            eyeLidObject.GetComponent<SpriteRenderer>().sortingLayerName = "Background";
            eyeLidObject.GetComponent<SpriteRenderer>().sortingOrder = -7;
        }
        public void SetupForGameplay()
        {
            eyesSprite.sortingLayerName = "Background";
            eyesSprite.sortingOrder = -9;
            pupilsTransform.GetComponent<SpriteRenderer>().sortingLayerName = "Background";
            pupilsTransform.GetComponent<SpriteRenderer>().sortingOrder = -8;
            eyeLidObject.GetComponent<SpriteRenderer>().sortingLayerName = "Background";
            eyeLidObject.GetComponent<SpriteRenderer>().sortingOrder = -7;
        }

        /// <summary>
        /// Keeps the whites, pupils, lid stacking order but moves it to the UI layer at 9, 10 and
        /// 11, above the parts at 9 set by SetupCharacterForLevelComplete.
        /// </summary>
        public void SetupForLevelComplete()
        {
            eyesSprite.sortingLayerName = "UI";
            eyesSprite.sortingOrder = 9;
            pupilsTransform.GetComponent<SpriteRenderer>().sortingLayerName = "UI";
            pupilsTransform.GetComponent<SpriteRenderer>().sortingOrder = 10;
            eyeLidObject.GetComponent<SpriteRenderer>().sortingLayerName = "UI";
            eyeLidObject.GetComponent<SpriteRenderer>().sortingOrder = 11;
        }
    }
}
