/*
 * Runs the character-builder screen. Opening it hides the clout hub, tells the dialog buttons a
 * dialog opened, and lays the shared character out for the builder. It then makes each active
 * sprite under this object and under BodyPartManager transparent, and FixedUpdate fades them back
 * in. The Left/Right handlers step one body-part index each through BodyPartManager. Button_Done
 * runs a timed close that saves the choice and hands control to the world-select director.
 */
using Mivevik.Tools.Director;
using Mivevik.Tools.UI.Buttons;
using SelmeRel.WordsWithFam.BodyParts;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterBuilderController : MonoBehaviour
{
    public List<UIButton> DialogButtonList = new List<UIButton>();

    public static CharacterBuilderController singleton;
    /// <summary>
    /// True from ShowCharacterBuilder until a FixedUpdate step finds no faded sprite below full
    /// alpha.
    /// </summary>
    private bool isDoingInitialFadeIn;

    void Start()
    {
        singleton = this;
    }

    public void ShowCharacterBuilder()
    {
        SelmeRel.WordsWithFam.CloutHub.HideCloutHub();

        DialogButtonList.ForEach(s => s.DialogOpened());
        BodyPartManager.singleton.SetupCharacterForCharacterBuilder();

        // Only alpha is zeroed and RGB is kept, so the fade in FixedUpdate starts from a known
        // value.
        SpriteRenderer[] allSprites = this.GetComponentsInChildren<SpriteRenderer>();
        foreach (SpriteRenderer sprite in allSprites)
        {
            Color col = sprite.color;
            col.a = 0;
            sprite.color = col;
        }
        allSprites = BodyPartManager.singleton.GetComponentsInChildren<SpriteRenderer>();
        foreach (SpriteRenderer sprite in allSprites)
        {
            Color col = sprite.color;
            col.a = 0;
            sprite.color = col;
        }

        isDoingInitialFadeIn = true;
    }

    void FixedUpdate()
    {
        // Alpha rises by 2.5 × fixedDeltaTime per step, so a sprite goes from 0 to 1 in 0.4 s,
        // which is 20 steps at a 0.02 s step.
        if (isDoingInitialFadeIn)
        {
            SpriteRenderer[] allSprites = this.GetComponentsInChildren<SpriteRenderer>();
            
            // Stays true only if no sprite was below 1 when this step began, so the flag clears
            // one step after the last sprite reaches 1.
            bool isComplete = true;
            foreach (SpriteRenderer sprite in allSprites)
            {
                // Sprites named Down Button are never raised, so they keep the zero alpha set on
                // open and don't hold the fade open.
                if (sprite.gameObject.name == "Down Button")
                {
                    continue;
                }

                Color col = sprite.color;
                if (col.a < 1f)
                {
                    isComplete = false;
                    col.a = Mathf.MoveTowards(col.a, 1, Time.fixedDeltaTime * 2.5F);
                    sprite.color = col;
                }
            }

            allSprites = BodyPartManager.singleton.GetComponentsInChildren<SpriteRenderer>();
            foreach (SpriteRenderer sprite in allSprites)
            {
                if (sprite.gameObject.name == "Down Button")
                {
                    continue;
                }

                Color col = sprite.color;
                if (col.a < 1f)
                {
                    isComplete = false;
                    col.a = Mathf.MoveTowards(col.a, 1, Time.fixedDeltaTime * 2.5F);
                    sprite.color = col;
                }
            }

            if (isComplete)
            {
                isDoingInitialFadeIn = false;
            }
        }
    }

    public void HideCharacterBuilder()
    {
        this.gameObject.SetActive(false);
    }
    public void Button_Done()
    {
        StartCoroutine(CloseDialogToLevelSelect());
    }
    /// <summary>
    /// After a 0.15 s wait the buttons close, the indexes are saved and the character is hidden;
    /// 1.5 s later this object hides and the world-select director takes over.
    /// </summary>
    private IEnumerator CloseDialogToLevelSelect()
    {
        yield return new WaitForSeconds(0.15F);
        DialogButtonList.ForEach(s => s.DialogClosed());

        BodyPartManager.singleton.SaveBodyData();

        ScreenshotObject.singleton.FreezeAndPulseOut();
        BodyPartManager.singleton.gameObject.SetActive(false);

        yield return new WaitForSeconds(1.5F);
        // No yield follows, so deactivating this object, which stops its coroutines, doesn't
        // prevent the director swap below.
        this.gameObject.SetActive(false);
        GameDirectorManager.SwapActiveDirector(typeof(WorldSelectDirector), null);
    }

    /// <summary>
    /// Each Left/Right pair steps one part's index down or up, with wrap-around, and
    /// BodyPartManager redraws at once.
    /// </summary>
    public void HairLeft()
    {
        BodyPartManager.singleton.DecreaseEntryIdx(BodyPartManager.BodyParts.Hair);
    }
    public void HairRight()
    {
        BodyPartManager.singleton.IncreaseEntryIdx(BodyPartManager.BodyParts.Hair);
    }

    public void BrowsLeft()
    {
        BodyPartManager.singleton.DecreaseEntryIdx(BodyPartManager.BodyParts.Brow);
    }
    public void BrowsRight()
    {
        BodyPartManager.singleton.IncreaseEntryIdx(BodyPartManager.BodyParts.Brow);
    }

    public void EyesLeft()
    {
        BodyPartManager.singleton.DecreaseEntryIdx(BodyPartManager.BodyParts.Eye);
    }
    public void EyesRight()
    {
        BodyPartManager.singleton.IncreaseEntryIdx(BodyPartManager.BodyParts.Eye);
    }

    public void NoseLeft()
    {
        BodyPartManager.singleton.DecreaseEntryIdx(BodyPartManager.BodyParts.Nose);
    }
    public void NoseRight()
    {
        BodyPartManager.singleton.IncreaseEntryIdx(BodyPartManager.BodyParts.Nose);
    }

    public void MouthLeft()
    {
        BodyPartManager.singleton.DecreaseEntryIdx(BodyPartManager.BodyParts.Mouth);
    }
    public void MouthRight()
    {
        BodyPartManager.singleton.IncreaseEntryIdx(BodyPartManager.BodyParts.Mouth);
    }

    public void SkinLeft()
    {
        BodyPartManager.singleton.DecreaseEntryIdx(BodyPartManager.BodyParts.SkinColor);
    }
    public void SkinRight()
    {
        BodyPartManager.singleton.IncreaseEntryIdx(BodyPartManager.BodyParts.SkinColor);
    }

    public void ShirtLeft()
    {
        BodyPartManager.singleton.DecreaseEntryIdx(BodyPartManager.BodyParts.ShirtColor);
    }
    public void ShirtRight()
    {
        BodyPartManager.singleton.IncreaseEntryIdx(BodyPartManager.BodyParts.ShirtColor);
    }

}
