/*
 * Builds a row of pooled letter tiles for one word and reports how much of the word has been
 * revealed. InitWithWord fills Letters, which both properties scan, and DeInitWordBlock hands
 * those same tiles back to the pool.
 */
using UnityEngine;

namespace SelmeRel.WordsWithFam.Level
{
    public class LevelWordBlock : MonoBehaviour
    {
        //PUBLIC//
        [SerializeField] public int LetterCount = 0;
        [SerializeField] public string WordString;
        [SerializeField] public LevelWordBlockLetter[] Letters;

        /// <summary>
        /// True only when every letter is revealed; an empty Letters array also gives true.
        /// </summary>
        public bool WordBlockDiscovered
        {
            get
            {
                for (int i = 0; i < Letters.Length; i++)
                {
                    if (Letters[i].LetterWasRevealed == false)
                        return false;
                }

                return true;
            }
        }
        /// <summary>
        /// Index of the leftmost hidden letter, or -1 once every letter is revealed.
        /// </summary>
        public int FirstUnrevealedLetterIdx
        {
            get
            {
                for (int i = 0; i < Letters.Length; i++)
                {
                    if (Letters[i].LetterWasRevealed == false)
                        return i;
                }

                return -1;
            }
        }
        //METHODS
        public void InitWithWord(string inWord)
        {
            WordString = inWord;
            char[] characters = inWord.ToCharArray();

            Letters = new LevelWordBlockLetter[characters.Length];
            LetterCount = characters.Length;

            // Tiles start at x = 0 and extend rightwards, so the word is left-aligned on this block.

            for (int i = 0; i < LetterCount; i++)
            {
                GameObject newLetterObj = Mivevik.Tools.SpawnSystem.MivevikSpawnPoolOverlord.singleton.getObjectFromPool("Word Block Letter");

                newLetterObj.transform.parent = this.transform;
                newLetterObj.transform.localScale = Vector3.one;

                Letters[i] = newLetterObj.GetComponent<LevelWordBlockLetter>();
                Letters[i].InitWithCharacter(characters[i]);

                // With a letter width of 1, "CAT" puts its tiles at x = 0, 1 and 2.
                newLetterObj.transform.localPosition = new Vector3((WordWithFamSettings.ADMINSETTING_Level_WordblockLetterWidth * i), 0, 0);
            }
        }
        public void DeInitWordBlock()
        {
            // Letters still holds references to the returned tiles after this runs; the next
            // InitWithWord replaces the array.
            for (int i = 0; i < Letters.Length; i++)
            {
                Mivevik.Tools.SpawnSystem.MivevikSpawnPoolOverlord.singleton.returnObjectToPool(Letters[i].gameObject);
            }
        }
    }
}
