/*
 * Lays out a word's letters evenly on a unit circle around this object and later shuffles them
 * among the same slots. GenerateLevelWord moves letter objects from LetterPool into
 * InUseLetterPool, places them, and registers them for input; ShutDownLetterPan hands them back
 * and deregisters them. RandomizeLetterPositions relies on the wordChars and positions stored by
 * GenerateLevelWord, and only sets movement targets, which LettersArePositioning tracks until each
 * letter arrives.
 */
using System;
using System.Collections.Generic;
using Mivevik.Tools;
using Mivevik.Tools.AudioSystem;
using Mivevik.Tools.Director;
using Mivevik.Tools.InputController;
using UnityEngine;

namespace SelmeRel.WordsWithFam.Level {
	public class LetterPan : MonoBehaviour {
		public float RadialOffset = 1f;

		public List<LetterPanLetter> LetterPool = new List<LetterPanLetter>();

		List<LetterPanLetter> InUseLetterPool = new List<LetterPanLetter>();

		List<Vector3> LevelLetterPositions = new List<Vector3>();

		char[] wordChars;

		/// <summary>
		/// True while at least one in-use letter is still moving toward its shuffled target.
		/// </summary>
		public bool LettersArePositioning {
			get {
				return InUseLetterPool.Find(delegate(LetterPanLetter s) {
					return s.isPositioning;
				}) != null;
			}
		}

		void Start() {
			LetterPool.ForEach(delegate(LetterPanLetter s) {
				s.gameObject.SetActive(false);
			});
		}

		public void ShutDownLetterPan() {
			while (InUseLetterPool.Count > 0) {
				LetterPanLetter letter = InUseLetterPool[0];
				InUseLetterPool.RemoveAt(0);
				InputController.deRegisterInputListener(letter, WordsController.GameCamera);
				letter.gameObject.SetActive(false);
				LetterPool.Add(letter);
			}

			LevelLetterPositions.Clear();
		}

		public void GenerateLevelWord(string inWord) {
			wordChars = inWord.ToCharArray();

			LevelLetterPositions.Clear();
			for (int i = 0; i < wordChars.Length; i++) {
				// Evenly spaced angles in radians, for example 4 letters give 0, π/2, π and 3π/2,
				// each then shifted by RadialOffset.
				float angle = (i * 2f * Mathf.PI) / wordChars.Length;
				LevelLetterPositions.Add(new Vector3(Mathf.Cos(RadialOffset + angle), Mathf.Sin(RadialOffset + angle), 0f));
			}

			for (int i = 0; i < wordChars.Length; i++) {
				char aChar = wordChars[i];
				// The pool must hold at least as many inactive letters as the word has characters,
				// or this index fails.
				LetterPanLetter letter = LetterPool[0];
				LetterPool.RemoveAt(0);
				InUseLetterPool.Add(letter);

				letter.transform.localPosition = LevelLetterPositions[i];
				letter.gameObject.SetActive(true);

				letter.AssignChar(aChar);

				InputController.registerInputListener(letter, letter.myBoxCollider, WordsController.GameCamera, false);
			}
		}

		public void RandomizeLetterPositions() {
			List<int> choosablePositions = new List<int>();
			for (int i = 0; i < LevelLetterPositions.Count; i++) {
				choosablePositions.Add(i);
			}

			for (int i = 0; i < wordChars.Length; i++) {
				int randomLetter = 0;
				// Every letter but the last is redrawn until its slot differs from where it stands
				// now; the last takes whatever slot remains, which may be its own.
				if (i < wordChars.Length - 1) {
					bool foundIt = false;
					while (!foundIt) {
						randomLetter = choosablePositions[UnityEngine.Random.Range(0, choosablePositions.Count)];
						if (InUseLetterPool[i].transform.localPosition != LevelLetterPositions[randomLetter]) {
							foundIt = true;
						}
					}
				} else {
					randomLetter = choosablePositions[UnityEngine.Random.Range(0, choosablePositions.Count)];
				}
				// Removing the chosen slot keeps any two letters from sharing a target.
				choosablePositions.Remove(randomLetter);

				InUseLetterPool[i].targetPosition = LevelLetterPositions[randomLetter];
				InUseLetterPool[i].isPositioning = true;
			}
		}
	}
}
