/*
 * Holds the game's global static state: tuning constants, player save values kept in the StateFlag
 * StateManager and persisted as one PlayerPrefs string, the world, sub-world and level tree parsed
 * from LevelLayout, the active level's found words, and selection and input timing that must
 * outlive scene loads. Every save-backed setter writes its State and then calls SavePlayerData,
 * which rebuilds the whole save string. LoadPlayerData pushes the stored string back into
 * StateManager, and LoadLevelData fills SETTINGS_WorldData before any level lookup.
 */
using UnityEngine;
using Mivevik.Tools.StateFlagSystem;
using Mivevik.Tools.AudioSystem;
using System.Collections.Generic;
using SelmeRel.WordsWithFam.Data;

namespace SelmeRel.WordsWithFam
{	
	public class WordWithFamSettings 
	{
		// WorldIdx, SubworldIdx, LevelIdx
		public static List<WorldData> SETTINGS_WorldData = new List<WorldData>();
		public static float ADMINSETTING_Level_WordblockLetterWidth = 0.75f;
		public static float ADMINSETTING_Level_WordblockLetterHeight = 0.75f;
		public static int ADMINSETTING_Level_WordsPerColumn = 4;
		public static int ADMINSETTING_ExtraWordsToUnlockBonus = 5;
		public static int ADMINSETTING_ExtraWordsAwardsCloutAmount = 5;
		
		public static int ADMINSETTING_COST_BuyAHint = 2;

		private static State _STATE_foundExtraWords;
		/// <summary>
		/// Looks the State up by id on first access and caches it in the backing field, so later
		/// reads skip the lookup.
		/// </summary>
		private static State STATE_foundExtraWords {get { return _STATE_foundExtraWords ?? (_STATE_foundExtraWords= StateManager.GetStateByStringId("FoundExtraWords")); }}
		/// <summary>
		/// Found extra words live in one '-'-joined string, and matching is against whole pieces:
		/// for "dog-cat", "cat" is found but "ca" is not.
		/// </summary>
		public static bool PLAYERSAVE_WasExtraWordAlreadyFound(string inWord) {
			string[] foundExtraWords = STATE_foundExtraWords.StringValue.Split('-');
			return System.Array.IndexOf(foundExtraWords, inWord) > -1;
		}
		/// <summary>
		/// Appends with no duplicate check, so a repeated call stores the word twice;
		/// PLAYERSAVE_WasExtraWordAlreadyFound is the check for that.
		/// </summary>
		public static void PLAYERSAVE_ExtraWordWasFound(string inWord) {
			STATE_foundExtraWords.StringValue = STATE_foundExtraWords.StringValue + "-" + inWord;
			SavePlayerData();
		}
		private static State _STATE_ExtraWordsFoundForBonus;
		private static State STATE_ExtraWordsFoundForBonus {get { return _STATE_ExtraWordsFoundForBonus ?? (_STATE_ExtraWordsFoundForBonus = StateManager.GetStateByStringId("ExtraWordsFoundForBonus")); }}
		public static int PLAYERSAVE_ExtraWordCountFoundForBonus { 
			get { return STATE_ExtraWordsFoundForBonus.IntValue; } 
			set { STATE_ExtraWordsFoundForBonus.IntValue = value; SavePlayerData(); }
		}

		private static State _STATE_CloutTokens;
		private static State STATE_CloutTokens {get { return _STATE_CloutTokens ?? (_STATE_CloutTokens = StateManager.GetStateByStringId("CloutTokens")); }}
		public static int PLAYERSAVE_CloutTokens { 
			get { return STATE_CloutTokens.IntValue; } 
			set { STATE_CloutTokens.IntValue = value; SavePlayerData(); }
		}

		private static State _STATE_BodyConfig;
		private static State STATE_BodyConfig { get { return _STATE_BodyConfig ?? (_STATE_BodyConfig = StateManager.GetStateByStringId("BodyConfig")); } }
		public static string PLAYERSAVE_BodyConfig {
			get { return STATE_BodyConfig.StringValue; }
			set { STATE_BodyConfig.StringValue = value; SavePlayerData(); }
		}

		#region "Saved player state data Mivevik.StateFlag system is the save system"
		/// <summary>
		/// Unlike the cached properties above, these look the State up by id on every get and set.
		/// </summary>
		public static int PLAYERSAVE_CurrentWorldIdx { 
			get { return StateManager.GetStateByStringId("Current_WorldIdx").IntValue; } 
			set { StateManager.GetStateByStringId("Current_WorldIdx").IntValue = value; SavePlayerData(); }
		}
		public static int PLAYERSAVE_CurrentSubWorldIdx { 
			get { return StateManager.GetStateByStringId("Current_SubWorldIdx").IntValue; } 
			set { StateManager.GetStateByStringId("Current_SubWorldIdx").IntValue = value; SavePlayerData(); }
		}
		public static int PLAYERSAVE_CurrentStageIdx { 
			get { return StateManager.GetStateByStringId("Current_StageIdx").IntValue; } 
			set { StateManager.GetStateByStringId("Current_StageIdx").IntValue = value; SavePlayerData(); }
		}
		public static string PLAYERSAVE_LastCompletedLevel { 
			get {return StateManager.GetStateByStringId("LastComplete").StringValue;} 
			set { StateManager.GetStateByStringId("LastComplete").StringValue = value; SavePlayerData(); }
		}
		/// <summary>
		/// Serialises all player state under the "WordTatsSave" key; PlayerPrefs.Save is not called
		/// here, so Unity writes it to disk at its own time, such as on quit.
		/// </summary>
		public static void SavePlayerData() {
			string stateData = StateManager.BuildPlayerStateSaveData();
			PlayerPrefs.SetString("WordTatsSave", stateData);
		}
		public static void LoadPlayerData() {
			string stateData = PlayerPrefs.GetString("WordTatsSave");
			StateManager.LoadPlayerStateSaveData(stateData);
		}
		#endregion

		#region "Local player settings data Mivevik.StateFlag system is the save system"
		/// <summary>
		/// -80 dB silences the exposed mixer group and 0 dB restores full level; the mixer is
		/// changed only in this setter, so reading or loading the flag does not apply it.
		/// </summary>
		public static bool PLAYERSETTINGS_MusicMute { 
			get { return StateManager.GetStateByStringId("MusicMute").BoolValue; }
			set { StateManager.GetStateByStringId("MusicMute").BoolValue = value; AudioSystem.mainAudioMixer.SetFloat("MusicVolume", value ? -80 : 0); SavePlayerData(); }
		}
		public static bool PLAYERSETTINGS_SFXMute {
			get { return StateManager.GetStateByStringId("SFXMute").BoolValue; }
			set { StateManager.GetStateByStringId("SFXMute").BoolValue = value; AudioSystem.mainAudioMixer.SetFloat("SFXVolume", value ? -80 : 0); SavePlayerData(); }
		}
		public static bool PLAYERSETTINGS_RemoveAds {
			get { return StateManager.GetStateByStringId("RemoveAdsPurchased").BoolValue; }
			set { StateManager.GetStateByStringId("RemoveAdsPurchased").BoolValue = value; SavePlayerData(); }
		}
		public static int PLAYERSETTINGS_LevelCountSinceAdDisplay {
			get { return StateManager.GetStateByStringId("LevelCountSinceAdDisplay").IntValue; }
			set { StateManager.GetStateByStringId("LevelCountSinceAdDisplay").IntValue = value; SavePlayerData(); }
		}

		private static State _STATE_EverythingUnlocked;
		private static State STATE_EverythingUnlocked { get { return _STATE_EverythingUnlocked ?? (_STATE_EverythingUnlocked = StateManager.GetStateByStringId("UnlockEverything")); } }
		public static bool DEBUG_UnlockEverything { get { return STATE_EverythingUnlocked.BoolValue; } }
		public static bool DEBUG_ResetEverythingOnStart { get {return StateManager.GetStateByStringId("ResetEverything").BoolValue; }}
		#endregion

		/// <summary>
		/// Expected format per entry is "World&gt;Sub_Stage~ans|ans+extra|extra:Stage~...=Sub_...".
		/// For example, "Forest&gt;Pond_S1~cat|act+at" gives world "Forest", sub-world 0 "Pond" and
		/// level 0 "S1" with valid words cat and act and extra word at. The world index comes from
		/// the dictionary key, while sub-world and level indices are positions in the string.
		/// Clearing first keeps repeat calls from duplicating worlds.
		/// </summary>
		public static void LoadLevelData() {
			// Clear World Data
			SETTINGS_WorldData.Clear();

			foreach (var level in LevelLayout.WorldData) {
				string[] subLevels = level.Value.Split('>');
				string worldName = subLevels[0];

				WorldData newWorld = new WorldData(level.Key, worldName);
				SETTINGS_WorldData.Add(newWorld);

				string[] subWorlds = subLevels[1].Split('=');

				for (int j = 0; j < subWorlds.Length; j++) {					
					string[] swList = subWorlds[j].Split('_');

					SubWorldData newSubWorld = new SubWorldData(j, swList[0]);
					newWorld.SubWorldList.Add(newSubWorld);

					string[] stages = swList[1].Split(':');

					for (int k = 0; k < stages.Length; k++) {
						string[] answersAndExtras = stages[k].Split('~');
						string stageName = answersAndExtras[0];
						
						LevelData newLevel = new LevelData(newWorld.WorldIdx, newSubWorld.SubWorldIdx, k, stageName);
						newSubWorld.LevelList.Add(newLevel);

						// A stage with no '~' is still added as a level, but with no valid or
						// extra words.
						if (answersAndExtras.Length == 1) {
							Debug.LogWarning("--- Expected answersAndExtras but they're missing. Data was: " + stages[k]);
							continue;
						}
						string[] answerAndExtras = answersAndExtras[1].Split('+');
						string[] answers = answerAndExtras[0].Split('|');
						for (int l = 0; l < answers.Length; l++) {
							newLevel.ValidWords.Add(answers[l]);
						}

						// Extras are read only on an exact two-part split, so a section with two
						// '+' signs adds no extras.
						if (answerAndExtras.Length == 2) { // There were "extras" in this level
							string[] extras = answerAndExtras[1].Split('|');
							for (int l = 0; l < extras.Length; l++) {
								newLevel.ExtraWords.Add(extras[l]);
							}
						}
					}
				}
			}
		}
		public static LevelData GAMEPLAY_ActiveLevelData;
		public static List<string> GAMEPLAY_ValidWordsFoundInActiveLevel = new List<string>();
		/// <summary>
		/// Clearing the found list keeps words from the previous level from counting in the new
		/// one.
		/// </summary>
		public static void GAMEPLAY_SetupNewLevelDataForLevel(LevelData inLevel) {
			GAMEPLAY_ActiveLevelData = inLevel;
			GAMEPLAY_ValidWordsFoundInActiveLevel.Clear();
		}

		#region "Runtime state that matters more than it should because of scene loads etc"
		/// <summary>
		/// Static fields keep their values across scene loads, which is how the chosen world,
		/// sub-world and level reach the next scene.
		/// </summary>
		public static int RUNTIME_SelectedWorldIdx;
		public static int RUNTIME_SelectedSubWorldIdx;
		public static int RUNTIME_SelectedLevelIdx;

		static float _RUNTIME_LastInputTime;
		public static float RUNTIME_LastInputTime { get { return _RUNTIME_LastInputTime; } }
		/// <summary>
		/// Uses unscaled time so pausing or slowing timeScale does not stretch the 0.25 s window.
		/// If input was recorded at 10.0 s, the check is true at 10.2 s and false from 10.25 s.
		/// Before any record, the last time is 0, so the first 0.25 s of play also count as
		/// cooling.
		/// </summary>
		public static bool RUNTIME_InputIsCooling { get { return Time.unscaledTime - RUNTIME_LastInputTime < 0.25f; } }
		public static void RUNTIME_RecordInputTime() { _RUNTIME_LastInputTime = Time.unscaledTime; }
		#endregion
	}
}
