/*
 * Runs one level screen of the word game. It shows and hides the level UI, lays out and scales the
 * word blocks for the active level's valid words, and passes drag input on the letter pan to
 * FamLevelDirector. It also opens and closes the extra-words, pause-menu, how-to-play and
 * level-complete popups, and moves to the next level or back to world select. Control goes through
 * GameDirectorManager: the in-level buttons act only while the active director's ID is
 * "FamLevelDirector", and each popup toggles its own director and closes it when dismissed.
 * Transitions call back by method-name strings, so those methods must keep their names. Save data,
 * admin settings and the selected world, subworld and level indices are shared through the static
 * WordWithFamSettings fields.
 */
using Mivevik.Tools.Director;
using Mivevik.Tools.Director.Types;
using Mivevik.Tools.InputController;
using Mivevik.Tools.Jukebox;
using Mivevik.Tools.SpawnSystem;
using Mivevik.Tools.UI.Buttons;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Video;
using SelmeRel.WordsWithFam.BodyParts;
using SelmeRel.WordsWithFam.Data;

namespace SelmeRel.WordsWithFam.Level
{
	/// <summary>
	/// The static singleton is assigned in Start, so it stays null until this component's Start has
	/// run.
	/// </summary>
	public class LevelController : MonoBehaviour
	{
		// Singleton
		public static LevelController singleton;


		public LetterPan LetterPanObject;
		public LineRenderer LetterSelectionLine;
		public BoxCollider2D myBoxCollider;

		public SuperTextMesh BuildingWordLabel;
		public GameObject TattooHandObj;

		public GameObject MainDataContainer;
		public Transform WordBlockContainerTrans;

		// Extra Button Literal
		public GameObject XtraWordsObject;
		/// <summary>
		/// Direction flag for the bonus pulse in FixedUpdate: true while growing toward 1.25, false
		/// while shrinking back to 1.
		/// </summary>
		bool isScalingExtraWordsUp;

		// Menu Literal
		float pauseMenuOffScreenPos;

		// UI ELements
		[Header("UI Elements")]
		public List<UIButton> DialogButtonList = new List<UIButton>();
		public Transform WordBlocksContainer;

		public List<LevelWordBlock> WordBlockList = new List<LevelWordBlock>();

		// Extra Words Popup
		[Header("Extra Words Popup")]
		public GameObject ExtraWordsContainer;
		public Transform ProgressMask;
		public GameObject CollectTokensButton;
		/// <summary>
		/// Local positions of ProgressMask at zero extra words found and at the full bonus count;
		/// ExtraWords_ShowDialog interpolates linearly between their x values and keeps the zero
		/// end's y and z.
		/// </summary>
		public Vector3 localZeroWordsTransform;
		public Vector3 localFiveWordsTransform;

		// Menu Popup
		[Header("Menu Popup")]
		public GameObject MenuContainer;

		public GameObject SFXMuteObj, SFXNotMuteObj;
		public GameObject MusicMuteObj, MusicNotMuteObj;

		// How To Play
		[Header("How To Play Popup")]
		public GameObject HowToPlayContainer;

		// Level Complete Popup
		[Header("Level Complete Popup")]
		public GameObject LevelCompleteContainer;
		/// <summary>
		/// Each entry needs a Renderer and a VideoPlayer; one is picked at random every time a
		/// level is completed.
		/// </summary>
		public GameObject[] LevelCompleteVideoObjects;
		public Transform LevelCompleteAnimContainer;
		public Transform LevelCompleteNextLevelButton;
		public Transform LevelCompleteLevelsButton;
		public Vector3 LevelCompleteNextLevelButtonOnScreenPos;
		public Vector3 LevelCompleteLevelsButtonOnScreenPos;
		/// <summary>
		/// Only one of these two flags is set before a fade to black, to pick the branch in
		/// fadeToBlackLevelCompleted. That method clears both afterwards.
		/// </summary>
		bool fadeToBlack_LevelSelect;
		bool fadeToBlack_NextLevel;


		public Transform ExtraWordsBookTransform;
		/// <summary>
		/// Captured on the first PrepareLevelObject call while it is still zero. The label is
		/// snapped back here before every new result, because the success and extra-word tweens
		/// move or shrink it.
		/// </summary>
		Vector3 baseConstructedWordPosition;
		/// <summary>
		/// Name given to the label's tweens, so iTween.StopByName can cancel a running shrink or
		/// move before the next word is shown.
		/// </summary>
		string WordAnimName = "ConstructedWordPulseOutTween";

		/* 
		 * 
		 * General Methods
		 * 
		 */
		void Start(){
			singleton = this;

			// Kept hidden until PrepareLevelObject activates the level.
			MainDataContainer.SetActive(false);

			// Level Complete Video Settings
			for (int i = 0; i < LevelCompleteVideoObjects.Length; i++) {
				Renderer renderer = LevelCompleteVideoObjects [i].GetComponent<Renderer> ();
				// Each video renderer is put on the "UI" sorting layer at order 53, so it is
				// sorted within that layer together with the popup sprites.
				renderer.sortingLayerName = "UI";
				renderer.sortingOrder = 53;

				// Each video is prepared ahead of time and then deactivated, so the clip chosen at
				// level complete has already loaded.
				LevelCompleteVideoObjects [i].GetComponent<VideoPlayer> ().Prepare ();
				LevelCompleteVideoObjects [i].SetActive (false);
			}


			// Off-screen x for the sliding pause-menu and how-to-play panels: the world x of the
			// camera's right edge plus 3 units.
			pauseMenuOffScreenPos = WordsController.GameCamera.ViewportToWorldPoint (new Vector3 (1f, 0f, 0f)).x;
			pauseMenuOffScreenPos += 3f;
		}


		void FixedUpdate(){
			// The pulse runs only once the bonus threshold is reached. Scale moves 1.25 units per
			// second per axis, so with a fixedDeltaTime of 0.02 each step is 0.025 and each half
			// of the pulse takes 10 steps. Below the threshold the scale is held at 1.
			if (WordWithFamSettings.PLAYERSAVE_ExtraWordCountFoundForBonus >= WordWithFamSettings.ADMINSETTING_ExtraWordsToUnlockBonus) {

				if (isScalingExtraWordsUp) {
					XtraWordsObject.transform.localScale = Vector3.MoveTowards (XtraWordsObject.transform.localScale, 
						Vector3.one * 1.25f, Time.fixedDeltaTime * 1.25f);
					if (XtraWordsObject.transform.localScale.x >= 1.25f) {
						isScalingExtraWordsUp = false;
					}
				} else {
					XtraWordsObject.transform.localScale = Vector3.MoveTowards (XtraWordsObject.transform.localScale, 
						Vector3.one, Time.fixedDeltaTime * 1.25f);
					if (XtraWordsObject.transform.localScale.x <= 1f) {
						isScalingExtraWordsUp = true;
					}
				}
			} else {
				XtraWordsObject.transform.localScale = Vector3.one;
			}
		}


		/// <summary>
		/// Order matters: activate the container, capture the label's base position, hide all
		/// popups, reset the label and line, build the letters and then the blocks, register input,
		/// and finally fade in.
		/// </summary>
		public void PrepareLevelObject(){
			MainDataContainer.SetActive (true);
			// A zero position means nothing has been captured yet, so later calls keep the first
			// captured position.
			if (baseConstructedWordPosition == Vector3.zero) {
				baseConstructedWordPosition = BuildingWordLabel.transform.position;
			}

			ExtraWordsContainer.SetActive (false);
			MenuContainer.SetActive (false);
			LevelCompleteContainer.SetActive (false);
			HowToPlayContainer.SetActive (false);


			Vector3 onRightScreen = WordsController.GameCamera.ViewportToWorldPoint (new Vector3 (1f, 0f, 0f));
			// The hand is parked 3 units past the right screen edge, at y and z of 0.
			Vector3 onRightScreenFarenuf = new Vector3(onRightScreen.x + 3f, 0f, 0f);
			TattooHandObj.transform.position = onRightScreenFarenuf;



			// Dialog buttons are told a dialog opened here; ShutdownListeners sends the matching
			// DialogClosed.
			DialogButtonList.ForEach (s => s.DialogOpened ());
			CloutHub.ShowCloutHub ();

			BuildingWordLabel.Text = string.Empty;
			LetterSelectionLine.positionCount = 0;
			LetterPanObject.GenerateLevelWord (WordWithFamSettings.GAMEPLAY_ActiveLevelData.LevelWord);
			WordBlocks_GenerateBlocks ();

			// Input through myBoxCollider reaches inputActionUpdate until ShutdownListeners
			// deregisters it.
			InputController.registerInputListener (this, myBoxCollider, WordsController.GameCamera, false);
			// "fadeFromBlackFinished" is invoked by name when the fade completes.
			TransitionController.singleton.DoTransition_FadeFromBlack (this.gameObject, "fadeFromBlackFinished");

			AdsManager.singleton.ShowBannerAd ();
			JukeboxController.PlayTrackByKey("Gameplay", true);
		}

		public void fadeFromBlackFinished(){
			// The tutorial opens by itself only on world 0, subworld 0, level 0. This bypasses the
			// pause-menu check in HowToPlay_Show.
			if (WordWithFamSettings.RUNTIME_SelectedWorldIdx == 0 &&
				WordWithFamSettings.RUNTIME_SelectedSubWorldIdx == 0 &&
				WordWithFamSettings.RUNTIME_SelectedLevelIdx == 0) {

				ShowHowToPlay ();
			}
		}

		/// <summary>
		/// Does not deregister input. The exit paths call ShutdownListeners first and run this only
		/// after the fade to black.
		/// </summary>
		public void ShutDownLevelObject(){
			LetterPanObject.ShutDownLetterPan ();
			WordBlocks_DeInitWordBlocks ();
			MainDataContainer.SetActive (false);
		}

		public void ShutdownListeners(){
			DialogButtonList.ForEach (s => s.DialogClosed ());
			InputController.deRegisterInputListener (this, WordsController.GameCamera);
		}



		/* 
		 * 
		 * HooK Up Methods
		 * 
		 */

		public void Button_ShuffleLetters(){
			if (GameDirectorManager.ActiveGameDirector.DirectorID == "FamLevelDirector") {
				// Analytics event sent before the shuffle director is toggled.
				TapjoyUnity.Tapjoy.TrackEvent ("Features", "Shuffled Letters", 1);

				GameDirectorManager.ToggleActiveDirector (typeof(ShuffleWordPanDirector));
			}
		}

		public void Button_Hint(){
			if (GameDirectorManager.ActiveGameDirector.DirectorID == "FamLevelDirector") {
				// With enough tokens the cost is deducted and a letter revealed (for example, 30
				// tokens and a cost of 25 leave 5). Otherwise the clout shop opens and nothing is
				// deducted.
				if (WordWithFamSettings.PLAYERSAVE_CloutTokens >= WordWithFamSettings.ADMINSETTING_COST_BuyAHint) {

					TapjoyUnity.Tapjoy.TrackEvent ("Features", "Got a Hint", 1);

					WordWithFamSettings.PLAYERSAVE_CloutTokens -= WordWithFamSettings.ADMINSETTING_COST_BuyAHint;
					FamLevelDirector.singleton.Hint_RandomlyShowALetter ();
				} else {
					CloutShopController.singleton.ShowCloutShopController ();
				}
			}
		}


		public void Button_ExtraWords(){
			if (GameDirectorManager.ActiveGameDirector.DirectorID == "FamLevelDirector") {
				ExtraWords_ShowDialog ();
			}
		}


		public void Button_Menu(){
			if (GameDirectorManager.ActiveGameDirector.DirectorID == "FamLevelDirector") {
				Menu_ShowMenu ();
			}
		}

		// logic for dragging over the letter pan
		public void inputActionUpdate(InputAction inAction){
			// Only drag-moved-over, drag-entered and down-over states forward the touch's world
			// position to the line builder. Every other state is ignored here.
			switch (inAction.inputState) {
			case InputListeners.inputStates.DragMovedOver:
			case InputListeners.inputStates.DragEntered:
			case InputListeners.inputStates.DownOver:
				FamLevelDirector.singleton.BuildLine_UpdateTouchPosition (inAction.positionData.touchWorldPosition);
				break;
			}
		}




		public void WordBlocks_GenerateBlocks(){
			// Generate Blocks in list
			foreach (string aWord in WordWithFamSettings.GAMEPLAY_ActiveLevelData.ValidWords) {
				// Empty or null entries get no block.
				if (string.IsNullOrEmpty (aWord)) {
					continue;
				}

				// Blocks come from the spawn pool and are reparented with unit scale;
				// WordBlocks_DeInitWordBlocks returns them.
				GameObject wordBlockObj = MivevikSpawnPoolOverlord.singleton.getObjectFromPool ("Word Block Word");
				wordBlockObj.transform.parent = WordBlocksContainer;
				wordBlockObj.transform.localScale = Vector3.one;

				LevelWordBlock wordBlockRef = wordBlockObj.GetComponent<LevelWordBlock>();
				wordBlockRef.InitWithWord (aWord);

				WordBlockList.Add (wordBlockRef);
			}

			// Order by length
			WordBlockList = WordBlockList.OrderBy(s => s.WordString.Length).ToList();


			// Organize manually
			int wordCount = WordWithFamSettings.GAMEPLAY_ActiveLevelData.ValidWords.Count;
			int totalWordLength = 0;
			int tallestColumnCount = 0;

			// Single-column case: blocks are stacked with each one letter height above the one
			// before. With a height of 1 and 3 words, startY is 2.75, so blocks land at y -2.75,
			// -1.75 and -0.75, longest at the top. totalWordLength becomes the longest word's
			// length.
			if (wordCount <= WordWithFamSettings.ADMINSETTING_Level_WordsPerColumn) {
				tallestColumnCount = WordBlockList.Count;
				WordBlockList.ForEach (s => {
					float verticalSpan = WordWithFamSettings.ADMINSETTING_Level_WordblockLetterHeight * wordCount;
					float startY = verticalSpan / 2f + 1.25f;
					for (int i = 0; i < WordBlockList.Count; i++) {
						WordBlockList[i].transform.localPosition = new Vector3 (0f, -(startY - (WordWithFamSettings.ADMINSETTING_Level_WordblockLetterHeight * i)), 0f);

						if (WordBlockList[i].WordString.Length > totalWordLength) {
							totalWordLength = WordBlockList [i].WordString.Length;
						}
					}
				});
			} else {
				// we need some sort of grid positioning down here
				Dictionary<int, int> WordSizeCount = new Dictionary<int, int> ();
				WordBlockList.ForEach (s => {
					int letterCount = s.WordString.Length;
					if (WordSizeCount.ContainsKey (letterCount)) {
						WordSizeCount [letterCount]++;
					} else {
						WordSizeCount.Add (letterCount, 1);
					}
				});

				foreach (KeyValuePair<int, int> kvp in WordSizeCount) {
					if (kvp.Value > tallestColumnCount) {
						tallestColumnCount = kvp.Value;
					}
				}

				// Control minimum and maximum column lengths
				if (tallestColumnCount < 4) {
					tallestColumnCount = Mathf.CeilToInt (wordCount / 2f);
				} else if (tallestColumnCount > 9){
					tallestColumnCount = 9;
				}

				// Position in the column
				float currStartX = 0f;
				float verticalSpan = WordWithFamSettings.ADMINSETTING_Level_WordblockLetterHeight * wordCount;

				// Reads the first block unguarded, so this branch expects at least one block.
				int currWordSize = WordBlockList [0].WordString.Length;
				int currWordsInColumn = 0;
				totalWordLength = currWordSize;

				// Columns fill top-down. When one is full, x moves right by the widest word in
				// that column (in letter heights) plus a quarter-letter gap, and totalWordLength
				// adds that width. Example with height 1, lengths 3,3,3,3,4,4 and a column height
				// of 4: the first four go to x 0. The fifth starts x 3.25, and the total goes 3 to
				// 6 and then to 7 for the wider word.
				WordBlockList.ForEach (s => {
					if (currWordsInColumn == tallestColumnCount) {
						currStartX += currWordSize * WordWithFamSettings.ADMINSETTING_Level_WordblockLetterHeight;
						currStartX += WordWithFamSettings.ADMINSETTING_Level_WordblockLetterHeight / 4f;

						currWordsInColumn = 0;
						totalWordLength += currWordSize;
					}
						
					if (s.WordString.Length > currWordSize) {
						totalWordLength += s.WordString.Length - currWordSize;
						currWordSize = s.WordString.Length;
					}

					s.transform.localPosition = new Vector3(currStartX, -(WordWithFamSettings.ADMINSETTING_Level_WordblockLetterHeight * currWordsInColumn), 0f);
					currWordsInColumn++;
				});
			}

			//float scales
			float baseScale_WordBlock = 0f;
			float offsetX_WordBlockS = 0f;
			float offsetY_WordBlockS = 0f;

			// Picks a hand-tuned container scale and offset, first by the summed column width in
			// letters and then by column height. Unlisted column heights keep the case's base
			// values, and widths above 14 (or 0) fall to the default scale of 0.41 with an error
			// log.
			switch (totalWordLength) {
			case 1:
				baseScale_WordBlock = 1f;
				offsetX_WordBlockS = 1.1f;
				break;
			case 2:
			case 3:
				baseScale_WordBlock = 1f;
				offsetX_WordBlockS = 1.1f;

				if (tallestColumnCount == 2) {
					offsetY_WordBlockS = 0.55f;
				} else if (tallestColumnCount == 3) {
					offsetY_WordBlockS = 0.55f;
				}
				break;
			case 4:
				baseScale_WordBlock = 1f;
				offsetX_WordBlockS = 0.77f;
				if (tallestColumnCount == 3) {
					offsetY_WordBlockS = 0.57f;
				}
				break;
			case 5:
				baseScale_WordBlock = 1f;
				offsetX_WordBlockS = 0.48f;
				if (tallestColumnCount == 4) {
					offsetY_WordBlockS = 0.43f;
				}
				break;
			case 6:
				baseScale_WordBlock = 0.91f;
				offsetX_WordBlockS = 0.26f;
				if (tallestColumnCount == 3) {
					offsetX_WordBlockS = 0.26f;
					offsetY_WordBlockS = 0.48f;
				}
				break;
			case 7:
				baseScale_WordBlock = 0.81f;
				offsetX_WordBlockS = 0.06f;
				break;
			case 8:
				baseScale_WordBlock = 0.71f;

				switch (tallestColumnCount) {
				case 3:
					offsetY_WordBlockS = -0.51f;
					break;
				case 4:
					offsetY_WordBlockS = -0.19f;
					break;
				case 6:
					offsetY_WordBlockS = 0f;
					break;
				case 7:
					baseScale_WordBlock = 0.5433478f;
					offsetX_WordBlockS = 0.53f;
					break;
				case 8:
					baseScale_WordBlock = 0.5433478f;
					offsetX_WordBlockS = 0.53f;
					break;
				case 9:
					baseScale_WordBlock = 0.4900422f;
					offsetX_WordBlockS = 0.7f;
					offsetY_WordBlockS = 0.1f;
					break;
				}
				break;
			case 9:
				baseScale_WordBlock = 0.4939135f;

				switch (tallestColumnCount) {
				case 3:
					baseScale_WordBlock = 0.6116053f;
					offsetX_WordBlockS = 0.04f;
					offsetY_WordBlockS = -0.5f;
					break;
				case 4:
					baseScale_WordBlock = 0.6478741f;
					offsetX_WordBlockS = -0.06f;
					offsetY_WordBlockS = -0.37f;
					break;
				case 5:
					baseScale_WordBlock = 0.631251f;
					break;
				case 6:
					baseScale_WordBlock = 0.6203609f;
					break;
				case 7:
					baseScale_WordBlock = 0.614759f;
					offsetX_WordBlockS = 0.05f;
					offsetY_WordBlockS = 0.03f;
					break;
				case 9:
					offsetY_WordBlockS = 0.42f;
					break;
				}
				break;
			case 10:
				baseScale_WordBlock = 0.57f;
				offsetX_WordBlockS = 0f;
				if (tallestColumnCount == 4) {
					offsetY_WordBlockS = -0.41f;
				}
				if (tallestColumnCount == 5) {
					offsetY_WordBlockS = -0.22f;
				}
				break;
			case 11:
				baseScale_WordBlock = 0.35f;
				break;
			case 12:
				baseScale_WordBlock = 0.4597279f;
				if (tallestColumnCount == 4) {
					offsetX_WordBlockS = -0.03f;
					offsetY_WordBlockS = -0.5f;
				}
				break;
			case 13:
				baseScale_WordBlock = 0.41f;
				break;
			case 14:
				baseScale_WordBlock = 0.41f;
				if (tallestColumnCount == 4) {
					offsetX_WordBlockS = -0.14f;
					offsetY_WordBlockS = -0.62f;
				}
				break;
			default:
				baseScale_WordBlock = 0.41f;
				Debug.LogError ("--- No scale available for letter count " + totalWordLength);
				break;
			}

			// Scale and offset apply to the whole container, not to individual blocks.
			WordBlockContainerTrans.localScale = Vector3.one * baseScale_WordBlock;
			WordBlockContainerTrans.localPosition = new Vector3 (offsetX_WordBlockS, offsetY_WordBlockS, 0f);
			Debug.LogError ("Final Counts... Total Length: " + totalWordLength + " / X Offset: " + offsetX_WordBlockS + " / Tallest Column: " + tallestColumnCount);
		}

		void WordBlocks_DeInitWordBlocks(){
			// Blocks are taken from the front until the list is empty, each deinitialised before
			// it goes back to the pool; an empty list makes this a no-op.
			while (WordBlockList.Count > 0) {
				WordBlockList [0].DeInitWordBlock ();
				MivevikSpawnPoolOverlord.singleton.returnObjectToPool (WordBlockList [0].gameObject);
				WordBlockList.RemoveAt (0);
			}
		}

		public void WordBlocks_ShowBlocksBeingDiscoveredInLevel(string inWord){
			// Takes the first block whose word matches, or null if none matches. The block is
			// handed over through a static field before the discover director is toggled.
			LevelWordBlock myBlock = WordBlockList.Find (s => s.WordString == inWord);
			DiscoverWordBlockDirector.WordBlockDiscovered = myBlock;
			GameDirectorManager.ToggleActiveDirector (typeof(DiscoverWordBlockDirector));
		}

		public void ExtraWords_ShowDialog(){
			WordWithFamSettings.RUNTIME_RecordInputTime ();
			// Mask x = zero x + (full x - zero x) / threshold * found. For example, zero -2, full
			// 3, threshold 5 and 2 found give a step of 1 and an x of 0.
			float progressSpanX = localFiveWordsTransform.x - localZeroWordsTransform.x;
			float divvyedUpX = progressSpanX / WordWithFamSettings.ADMINSETTING_ExtraWordsToUnlockBonus;
			float finalActualX = divvyedUpX * WordWithFamSettings.PLAYERSAVE_ExtraWordCountFoundForBonus;
			float localWordsX = localZeroWordsTransform.x + finalActualX;
			ProgressMask.localPosition = new Vector3 (localWordsX, localZeroWordsTransform.y, localZeroWordsTransform.z);
			// The collect button appears only once the found count reaches the threshold.
			CollectTokensButton.SetActive ((WordWithFamSettings.PLAYERSAVE_ExtraWordCountFoundForBonus >= WordWithFamSettings.ADMINSETTING_ExtraWordsToUnlockBonus));

			// show container
			ExtraWordsContainer.SetActive (true);
			GameDirectorManager.ToggleActiveDirector (typeof(ExtraWordsPopupDirector));
		}

		public void ExtraWords_HideDialog(){
			// Closes the popup director before hiding the container and fading out the screenshot
			// overlay.
			GameDirectorManager.CloseActiveDirector (null);
			ExtraWordsContainer.SetActive (false);
			ScreenshotObject.singleton.FadeOut ();
		}

		public void Button_CollectExtraWordTokens(){
			TapjoyUnity.Tapjoy.TrackEvent ("Features", "Collected Extra Word Clout", 1);

			// Awards the clout and resets the counter. The mask is moved back by hand because
			// hiding the dialog does not reposition it.
			WordWithFamSettings.PLAYERSAVE_CloutTokens += WordWithFamSettings.ADMINSETTING_ExtraWordsAwardsCloutAmount;
			WordWithFamSettings.PLAYERSAVE_ExtraWordCountFoundForBonus = 0;

			ExtraWords_HideDialog ();

			ProgressMask.localPosition = localZeroWordsTransform;
		}



		// Menu Methods
		public void Menu_ShowMenu(){
			// Slides the menu in from the off-screen x to x 0, then syncs the mute icons with the
			// saved flags.
			GameDirectorManager.ToggleActiveDirector (typeof(PauseMenuDirector));
			TransitionController.singleton.DoTransition_SlideOnScreen(MenuContainer, pauseMenuOffScreenPos, 0f, this.gameObject, string.Empty);
			UpdateAudioButtonDisplays ();
		}

		public void Menu_Button_Continue(){
			// The pause director stays active during the slide and is closed in PauseMenuClosed
			// once it ends.
			TransitionController.singleton.DoTransition_SlideOffScreen (MenuContainer, pauseMenuOffScreenPos, this.gameObject, "PauseMenuClosed");
		}

		public void PauseMenuClosed(){
			GameDirectorManager.CloseActiveDirector (null);
		}


		public void Menu_Button_Music(){
			// Flips the saved flag, then refreshes the icons so exactly one of each icon pair is
			// visible.
			WordWithFamSettings.PLAYERSETTINGS_MusicMute = !WordWithFamSettings.PLAYERSETTINGS_MusicMute;
			UpdateAudioButtonDisplays ();
		}

		public void Menu_Button_SFX(){
			WordWithFamSettings.PLAYERSETTINGS_SFXMute = !WordWithFamSettings.PLAYERSETTINGS_SFXMute;
			UpdateAudioButtonDisplays ();
		}

		void UpdateAudioButtonDisplays(){
			SFXMuteObj.SetActive (WordWithFamSettings.PLAYERSETTINGS_SFXMute);
			SFXNotMuteObj.SetActive (!WordWithFamSettings.PLAYERSETTINGS_SFXMute);

			MusicMuteObj.SetActive (WordWithFamSettings.PLAYERSETTINGS_MusicMute);
			MusicNotMuteObj.SetActive (!WordWithFamSettings.PLAYERSETTINGS_MusicMute);
		}

		public void Menu_Button_Help(){
		}

		public void Menu_Button_ToMenu(){
			// Input stops before the fade. The LevelSelect flag sends fadeToBlackLevelCompleted
			// down the world-select branch.
			ShutdownListeners ();

			fadeToBlack_LevelSelect = true;
			TransitionController.singleton.DoTransition_FadeToBlack (this.gameObject, "fadeToBlackLevelCompleted");

			JukeboxController.FadeOutTrackByKey ("Gameplay", 3f);
		}

		/* 
		 * 
		 * How to play
		 * 
		 */

		public void HowToPlay_Show(){
			// Opens the tutorial only while the pause menu's director is active.
			if (GameDirectorManager.ActiveGameDirector.GetType() != typeof(PauseMenuDirector)) {
				return;
			}
			ShowHowToPlay ();
		}

		/// <summary>
		/// Blurs the screen, toggles the tutorial director and slides the panel in. The banner is
		/// removed while the panel is open and restored in HowToPlayMenuClosed.
		/// </summary>
		public void ShowHowToPlay(){
			ScreenshotObject.singleton.BlurScreen ();
			GameDirectorManager.ToggleActiveDirector (typeof(HowToPlayMenuDirector));
			TransitionController.singleton.DoTransition_SlideOnScreen(HowToPlayContainer, pauseMenuOffScreenPos, 0f, this.gameObject, string.Empty);

			AdsManager.singleton.DestroyBannerAd ();
		}



		public void HowToPlayMenuClosed(){
			GameDirectorManager.CloseActiveDirector (null);
			AdsManager.singleton.ShowBannerAd ();
		}

		public void Button_Close_HowToPlay(){
			// The director is closed and the banner shown only after the slide-off finishes,
			// through the named callback.
			ScreenshotObject.singleton.FadeOut ();
			TransitionController.singleton.DoTransition_SlideOffScreen (HowToPlayContainer, pauseMenuOffScreenPos, 
				this.gameObject, "HowToPlayMenuClosed");
		}




		/* 
		 * 
		 * Level Complete
		 * 
		 */

		public void LevelComplete_ShowDialog(){
			// Stays true until the Next or Levels button is pressed.
			CloutHub.CloutOpeningDenied = true;


			JukeboxController.StopTrackByKey ("Gameplay");
			JukeboxController.PlayTrackByKey ("StageCompleted", true);

			AdsManager.singleton.DestroyBannerAd ();

			StartCoroutine (LevelCompleteSequence());
		}

		IEnumerator LevelCompleteSequence(){
			// setup positions
			Vector3 screenLeft = WordsController.GameCamera.ViewportToWorldPoint (new Vector3 (0f, 0f, 0f));
			Vector3 screenRight = WordsController.GameCamera.ViewportToWorldPoint (new Vector3 (1f, 0f, 0f));
			LevelCompleteAnimContainer.transform.localScale = Vector3.zero;

			screenRight.x += 2f;
			LevelCompleteNextLevelButton.transform.position = screenRight;
			screenLeft.x -= 2f;
			LevelCompleteLevelsButton.transform.position = screenLeft;

			// actualized level completing stuff
			ScreenshotObject.singleton.BlurScreen ();
			// Blocks are returned to the pool here, so the later ShutDownLevelObject finds an
			// empty list.
			WordBlocks_DeInitWordBlocks ();



			// container
			Hashtable tweenhash = new Hashtable ();
			// Timeline: the container grows to full size over 0.5 s after a 0.5 s delay, then both
			// buttons slide to their on-screen positions over 0.25 s after 1.2 s.
			tweenhash.Add ("delay", 0.5f);
			tweenhash.Add ("time", 0.5f);
			tweenhash.Add ("scale", Vector3.one);
			tweenhash.Add ("easetype", iTween.EaseType.linear);
			tweenhash.Add ("islocal", true);
			iTween.ScaleTo (LevelCompleteAnimContainer.gameObject, tweenhash);


			// next button
			tweenhash.Clear ();
			tweenhash.Add ("delay", 1.2f);
			tweenhash.Add ("time", 0.25f);
			tweenhash.Add ("position", LevelCompleteNextLevelButtonOnScreenPos);
			tweenhash.Add ("easetype", iTween.EaseType.linear);
			tweenhash.Add ("islocal", true);
			iTween.MoveTo (LevelCompleteNextLevelButton.gameObject, tweenhash);


			// levels button
			tweenhash.Clear ();
			tweenhash.Add ("delay", 1.2f);
			tweenhash.Add ("time", 0.25f);
			tweenhash.Add ("position", LevelCompleteLevelsButtonOnScreenPos);
			tweenhash.Add ("easetype", iTween.EaseType.linear);
			tweenhash.Add ("islocal", true);
			iTween.MoveTo (LevelCompleteLevelsButton.gameObject, tweenhash);

			LevelCompleteContainer.SetActive (true);

			// The integer Random.Range excludes its upper bound, so any entry can be chosen.
			GameObject selectedVideoObj = LevelCompleteVideoObjects [UnityEngine.Random.Range (0, LevelCompleteVideoObjects.Length)];
			selectedVideoObj.SetActive (true);

			// The character is set up 0.75 s into the sequence.
			yield return new WaitForSeconds (0.75f);
			BodyPartManager.singleton.SetupCharacterForLevelComplete ();

			VideoPlayer vidPlayer = selectedVideoObj.GetComponent<VideoPlayer> ();
			// Waits for the clip to start and then to finish. It re-prepares the clip for the next
			// completion and waits until that is done before hiding it.
			while (!vidPlayer.isPlaying) {
				yield return new WaitForFixedUpdate ();
			}
			while (vidPlayer.isPlaying) {
				yield return new WaitForFixedUpdate ();
			}

			vidPlayer.Prepare ();
			while (!vidPlayer.isPrepared) {
				yield return new WaitForFixedUpdate ();
			}
				
			selectedVideoObj.SetActive (false);
		}

		public void LevelComplete_Button_Next(){
			// Next and Levels differ only in which flag they set before the same fade.
			CloutHub.CloutOpeningDenied = false;
			ShutdownListeners ();

			fadeToBlack_NextLevel = true;
			TransitionController.singleton.DoTransition_FadeToBlack (this.gameObject, "fadeToBlackLevelCompleted");
			JukeboxController.FadeOutTrackByKey ("StageCompleted", 3f);
		}

		public void LevelComplete_Button_Levels(){
			CloutHub.CloutOpeningDenied = false;
			ShutdownListeners ();

			fadeToBlack_LevelSelect = true;
			TransitionController.singleton.DoTransition_FadeToBlack (this.gameObject, "fadeToBlackLevelCompleted");
			JukeboxController.FadeOutTrackByKey ("StageCompleted", 3f);
		}


		public void fadeToBlackLevelCompleted(){
			// Level select shuts the level down, hides the character, swaps to world select and
			// fades in the front-page music.
			if (fadeToBlack_LevelSelect) {
				ShutDownLevelObject ();
				BodyPartManager.singleton.gameObject.SetActive (false);
				GameDirectorManager.SwapActiveDirector (typeof(WorldSelectDirector), null);

				JukeboxController.FadeInTrackByKey ("FrontPage", 3f, true);
			} else if (fadeToBlack_NextLevel) {
				// Every fourth advance shows an interstitial. The count goes from 3 to 4, is reset
				// to 0, and the next level starts when the ad's completion event fires.
				WordWithFamSettings.PLAYERSETTINGS_LevelCountSinceAdDisplay++;
				if (WordWithFamSettings.PLAYERSETTINGS_LevelCountSinceAdDisplay == 4) {
					WordWithFamSettings.PLAYERSETTINGS_LevelCountSinceAdDisplay = 0;
					AdsManager.singleton.InterstitialViewCompleteEvent.AddListener (Finish_AdCompleted);
					AdsManager.singleton.ShowInterstitial ();
				} else {
					Finish_DoNextLevel ();
				}
			}

			// Both flags are cleared so the next fade starts with no destination chosen.
			fadeToBlack_LevelSelect = false;
			fadeToBlack_NextLevel = false;
		}

		void Finish_AdCompleted(){
			// Removing the listener first makes it fire once per ad.
			AdsManager.singleton.InterstitialViewCompleteEvent.RemoveListener (Finish_AdCompleted);
			Finish_DoNextLevel ();
		}

		void Finish_DoNextLevel(){
			// The current level is torn down before the indices change.
			ShutDownLevelObject ();
			// cache reference to current data
			WorldData currWorldData = WordWithFamSettings.SETTINGS_WorldData [WordWithFamSettings.RUNTIME_SelectedWorldIdx];
			SubWorldData currSubWorldData = WordWithFamSettings.SETTINGS_WorldData [WordWithFamSettings.RUNTIME_SelectedWorldIdx].SubWorldList [WordWithFamSettings.RUNTIME_SelectedSubWorldIdx];

			// Set Next SubSWorld / Next Level Idx
			if (currSubWorldData.isLastLevelInSubwold (WordWithFamSettings.RUNTIME_SelectedLevelIdx)) {
				// Set Next World Idx / Next SubWorld Idx
				if (currWorldData.isLastSubworldInWorld (WordWithFamSettings.RUNTIME_SelectedSubWorldIdx)) {
					// After the last level of the last world, the game returns to world select and
					// no new level data is set.
					if (WordWithFamSettings.RUNTIME_SelectedWorldIdx == WordWithFamSettings.SETTINGS_WorldData.Count - 1) {
						// no more worlds, done with the game
						BodyPartManager.singleton.gameObject.SetActive(false);
						GameDirectorManager.SwapActiveDirector (typeof(WorldSelectDirector), null);
						return;
					} else {
						WordWithFamSettings.RUNTIME_SelectedWorldIdx++;
						WordWithFamSettings.RUNTIME_SelectedSubWorldIdx = 0;
						WordWithFamSettings.RUNTIME_SelectedLevelIdx = 0;
					}
				} else {
					WordWithFamSettings.RUNTIME_SelectedSubWorldIdx++;
					WordWithFamSettings.RUNTIME_SelectedLevelIdx = 0;
				}
			} else {
				// Otherwise the next level is the next index, the first level of the next
				// subworld, or the first subworld of the next world.
				WordWithFamSettings.RUNTIME_SelectedLevelIdx++;
			}

			// Set New Active Level Data
			WorldData newWorldData = WordWithFamSettings.SETTINGS_WorldData.Find (s => s.WorldIdx == WordWithFamSettings.RUNTIME_SelectedWorldIdx);
			SubWorldData newSubworldData = newWorldData.SubWorldList.Find (s => s.SubWorldIdx == WordWithFamSettings.RUNTIME_SelectedSubWorldIdx);
			LevelData newLevelData = newSubworldData.LevelList.Find (s => s.LevelIdx == WordWithFamSettings.RUNTIME_SelectedLevelIdx);

			// The character is set up and the level data installed before FamLevelDirector becomes
			// active.
			BodyPartManager.singleton.SetupCharacterForGameplay ();
			WordWithFamSettings.GAMEPLAY_SetupNewLevelDataForLevel (newLevelData);
			GameDirectorManager.SwapActiveDirector (typeof(FamLevelDirector), null);
		}


		public void UpdateConstructedWord(string inWord){
			// Cancels any success or extra-word tween and restores position and scale before
			// showing the partial word.
			iTween.StopByName (WordAnimName);
			BuildingWordLabel.transform.position = baseConstructedWordPosition;
			BuildingWordLabel.transform.localScale = Vector3.one;

			BuildingWordLabel.Text = inWord;
		}

		public void ConstructedWordSuccess(){
			Debug.Log ("--- IS SUCCESS WORD");
			iTween.StopByName (WordAnimName);
			BuildingWordLabel.transform.position = baseConstructedWordPosition;
			BuildingWordLabel.transform.localScale = Vector3.one;

			Hashtable tweenhash = new Hashtable ();
			// Shrinks the label to almost zero over 0.5 s, keeping its text until the next
			// UpdateConstructedWord resets it.
			tweenhash.Add ("time", 0.5f);
			tweenhash.Add ("easetype", iTween.EaseType.easeInBack);
			tweenhash.Add ("scale", Vector3.one * 0.0001f);
			tweenhash.Add ("name", WordAnimName);
			iTween.ScaleTo (BuildingWordLabel.gameObject, tweenhash);
		}

		public void ConstructedWordNotSuccess(){
			Debug.Log ("--- NOT SUCCESS WORD");
			// Clears the text and restores the label's base position and scale.
			BuildingWordLabel.Text = string.Empty;
			BuildingWordLabel.transform.position = baseConstructedWordPosition;
			BuildingWordLabel.transform.localScale = Vector3.one;
		}

		public void ConstructedWordIsExtraWord(){
			Debug.Log ("--- EXTRA WORD");
			iTween.StopByName (WordAnimName);
			BuildingWordLabel.transform.position = baseConstructedWordPosition;
			BuildingWordLabel.transform.localScale = Vector3.one;

			Hashtable tweenhash = new Hashtable ();
			tweenhash.Add ("time", 0.5f);
			// Moves the label toward the extra-words book over 0.5 s, named so the next word
			// cancels it.
			tweenhash.Add ("position", ExtraWordsBookTransform.position);
			tweenhash.Add ("name", WordAnimName);
			iTween.MoveTo (BuildingWordLabel.gameObject, tweenhash);
		}
	}
}
