/*
 * One letter tile: its character stays hidden behind an opaque parchment sprite until RevealLetter
 * shows the text and makes the parchment fully transparent.
 */
using UnityEngine;

namespace SelmeRel.WordsWithFam.Level
{
    public class LevelWordBlockLetter : MonoBehaviour
    {
        //PUBLIC//
        [SerializeField] public SpriteRenderer ParchmentSprite;
        [SerializeField] public SuperTextMesh LetterLabel;
        [SerializeField] public string LetterString;
        [SerializeField] public bool LetterWasRevealed;

        //METHODS//
        public void InitWithCharacter(char inChar)
        {
            // Resets the parchment's world position, rotation and color, since tiles are reused
            // from a pool.
            ParchmentSprite.transform.position = Vector3.zero;
            ParchmentSprite.transform.localEulerAngles = Vector3.zero;
            ParchmentSprite.color = Color.white;

            LetterString = inChar.ToString();
            LetterWasRevealed = false;
            LetterLabel.Text = string.Empty;
        }
        public void RevealLetter()
        {
            LetterLabel.Text = LetterString;
            ParchmentSprite.color = Color.clear;
            LetterWasRevealed = true;
        }
    }
}
