/*
 * Plays the reveal of a newly found word block. A tattoo hand object moves to each letter of the
 * static WordBlockDiscovered in turn and reveals it. It then returns to where it started, and the
 * director closes itself. While the director is active, the clout hub refuses to open the shop. A
 * second coroutine starts a looping gun sound after half a second, and the end of the reveal stops
 * it.
 */
using System.Collections;
using Mivevik.Tools.AudioSystem;
using Mivevik.Tools.Director;
using Mivevik.Tools.Director.Types;
using SelmeRel.WordsWithFam;
using SelmeRel.WordsWithFam.BodyParts;
using SelmeRel.WordsWithFam.Level;
using UnityEngine;

public class DiscoverWordBlockDirector : GameDirector {
    /// <summary>
    /// Not set in this class, so it must hold the block to reveal before BeginDirectorActions runs.
    /// </summary>
    public static LevelWordBlock WordBlockDiscovered;
    private Vector3 gunStartPos;
    private float startTime;
    private Coroutine buzzRoutine;

    public override string DirectorID {
        get { return "DiscoverWordBlockDirector"; }
    }

    public override void TransitionToDirector() {
        CloutHub.CloutOpeningDenied = true;
        base.TransitionToDirector();
    }

    public override void TransitionFromDirector() {
        CloutHub.CloutOpeningDenied = false;
        base.TransitionFromDirector();
    }

    public override void BeginDirectorActions() {
        startTime = Time.time;
        // Remembered so the hand can move back here after the last letter.
        gunStartPos = LevelController.singleton.TattooHandObj.transform.position;

        // Both coroutines run on the WordsController singleton. The stored buzz handle lets
        // PerformAnimations stop the sound coroutine from there.
        WordsController.singleton.StartCoroutine(PerformAnimations());
        buzzRoutine = WordsController.singleton.StartCoroutine(WaitThenBuzz());
    }

    private IEnumerator PerformAnimations() {
        bool positionReached = false;

        for (int letterIdx = 0; letterIdx < WordBlockDiscovered.Letters.Length; letterIdx++) {
            Vector3 letterPos = WordBlockDiscovered.Letters[letterIdx].transform.position;
            positionReached = false;
            while (!positionReached) {
                // The hand moves at most 7 units per fixed step, which is 0.14 units with a 0.02 s
                // step. It keeps going until its position equals the letter's exactly.
                LevelController.singleton.TattooHandObj.transform.position = Vector3.MoveTowards(
                    LevelController.singleton.TattooHandObj.transform.position, letterPos, Time.fixedDeltaTime * 7);
                if (LevelController.singleton.TattooHandObj.transform.position == letterPos)
                    positionReached = true;

                yield return new WaitForFixedUpdate();
            }

            WordBlockDiscovered.Letters[letterIdx].RevealLetter();
            // The character looks up once, right after the first letter is revealed.
            if (letterIdx == 0) {
                BodyPartManager.singleton.QuickLookUp();
            }
        }

        // A reveal done within the half second also cancels the gun sound still waiting to start.
        WordsController.singleton.StopCoroutine(buzzRoutine);
        AudioSystem.StopAudio(AudioSystem.GetEntryByKey("TattooGun"));
        positionReached = false;
        while (!positionReached) {
            LevelController.singleton.TattooHandObj.transform.position = Vector3.MoveTowards(
                LevelController.singleton.TattooHandObj.transform.position, gunStartPos, Time.fixedDeltaTime * 10);
            if (LevelController.singleton.TattooHandObj.transform.position == gunStartPos)
                positionReached = true;

            yield return new WaitForFixedUpdate();
        }

        GameDirectorManager.CloseActiveDirector();
    }

    private IEnumerator WaitThenBuzz() {
        // Starts the looping gun sound half a second into the reveal; it is stopped, or never
        // started, after the last letter.
        yield return new WaitForSeconds(0.5f);
        AudioSystem.PlayAudio("TattooGun", true);
    }
}
