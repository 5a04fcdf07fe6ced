// The game's scene, built in code as the engine would load it from the scene file: every object
// and field that the game's code looks up or is wired to, and nothing else. Art is a blank
// placeholder: renderers without sprites, silent clips, placeholder videos. Markers that stand for
// a picture (a lock, a mute icon, an avatar piece) carry a one-word TextMesh so that `screen` can
// say what is shown. Everything a player touches has a unique name without spaces.
using System.Collections.Generic;
using System.Linq;
using Mivevik.Tools.Director;
using Mivevik.Tools.InputController;
using Mivevik.Tools.SpawnSystem;
using Mivevik.Tools.UI.Buttons;
using SelmeRel;
using SelmeRel.WordsWithFam;
using SelmeRel.WordsWithFam.BodyParts;
using SelmeRel.WordsWithFam.Level;
using SelmeRel.WordsWithFam.LevelSelector;
using UnityEngine;
using UnityEngine.Video;

namespace Host
{
    /// <summary>
    /// Keeps no state of its own: each builder creates its objects, stores them in the component
    /// fields that need them and lets its locals go, so afterwards the objects are reached through
    /// those fields or by lookup. Object names double as the host's command words, which are split
    /// on spaces and resolved with GameObject.Find, so a touchable name must be a single word, and
    /// Find returns only one active match.
    /// </summary>
    static class Scene
    {
        /// <summary>
        /// Lays the scene out as the editor would (not playing, so pools are generated the editor's
        /// way), then starts play. Returns the game camera.
        /// </summary>
        public static Camera Build()
        {
            // The flag stays false through every builder and through pool pre-generation, and
            // flips to true only as the last step before returning.
            Application.isPlaying = false;

            // Created first, so its Start loads the save before anything else reads it.
            WordsController game = Obj("Game", null).AddComponent<WordsController>();

            // Both cameras sit 10 units behind the z = 0 plane, where Obj places every other
            // object, so the whole layout lies in front of them.
            GameObject cameraObj = Obj("Main Camera", null);
            cameraObj.transform.localPosition = new Vector3(0, 0, -10);
            Camera camera = cameraObj.AddComponent<Camera>();
            GameObject shotCameraObj = Obj("ScreenshotCamera", null);
            shotCameraObj.transform.localPosition = new Vector3(0, 0, -10);
            Camera shotCamera = shotCameraObj.AddComponent<Camera>();
            // Unity draws cameras in ascending depth order, so this camera draws before any camera
            // whose depth is higher.
            shotCamera.depth = -1;

            Obj("Director", null).AddComponent<GameDirectorControlObject>();
            // This is the camera that Build returns and that the host uses with WorldToScreenPoint
            // to turn object positions into touch points.
            Obj("Input", null).AddComponent<InputController>().sourceInputCameras.Add(camera);

            TransitionController transitions = Obj("Transitions", null).AddComponent<TransitionController>();
            transitions.BlackFaderSprite = Sprite("BlackFader", transitions.transform, 0, 0);
            transitions.BlackFaderSprite.color = Color.black;
            transitions.BlackFaderSprite.transform.localScale = new Vector3(6, 11, 1);

            GameObject shot = Obj("Screenshot", null);
            shot.AddComponent<MeshFilter>();
            shot.AddComponent<MeshRenderer>();
            // The screenshot object gets its MeshFilter and MeshRenderer before this component is
            // added, and both cameras built above are handed to it.
            ScreenshotObject screenshot = shot.AddComponent<ScreenshotObject>();
            screenshot.mainCam = camera;
            screenshot.ScreenshotCamera = shotCamera;
            // Both materials are created new and only named; no shader or texture is set on them
            // here.
            screenshot.BlurFadeMat = new Material { name = "BlurFade" };
            screenshot.SolidMat = new Material { name = "Solid" };
            // The four parts are the corners of a unit square: (0,0) and (1,0) along the bottom,
            // (0,1) and (1,1) along the top.
            screenshot.PartA = new Vector2(0, 0);
            screenshot.PartB = new Vector2(1, 0);
            screenshot.PartC = new Vector2(0, 1);
            screenshot.PartD = new Vector2(1, 1);

            Obj("Ads", null).AddComponent<AdsManager>();
            WordsWithFamIAPManager store = Obj("Store", null).AddComponent<WordsWithFamIAPManager>();
            // Six product identifiers. The Apple list is filled by copying the Google Play list's
            // elements, so the Google Play list must be filled first.
            store.GooglePlayShopData.AddRange(new[] { "tokens_10", "tokens_25", "tokens_60", "tokens_150", "tokens_400", "remove_ads" });
            store.AppleShopData.AddRange(store.GooglePlayShopData);
            // Five amounts against six identifiers: by position they line up with tokens_10
            // through tokens_400, and remove_ads, the sixth, has no amount. The shop's button
            // labels repeat these numbers in their own array, so keep the two in step or the
            // labels will show other amounts.
            store.CloutPurchaseAmounts.AddRange(new[] { 10, 25, 60, 150, 400 });

            // Of all these builders' results, only the title and avatar-builder screens are handed
            // to the game controller; every other screen is reached through its own component.
            BuildTokenHub();
            BuildShop();
            game.TitleScreenObject = BuildTitle();
            game.CharacterBuilderScreenObject = BuildAvatarBuilder();
            BuildAvatar();
            BuildWorldMap();
            BuildStageList();
            BuildLevel();
            // The overlord is returned so that pre-generation can run only after every other
            // object, including the pooled prefabs, already exists.
            MivevikSpawnPoolOverlord pools = BuildSpawnPools();

            pools.preGenerateSpawnPools();
            Application.isPlaying = true;
            return camera;
        }

        static void BuildTokenHub()
        {
            // Placed at (1.9, 4.5), the top right of the layout.
            GameObject hubObj = Obj("TokenHub", null, 1.9f, 4.5f);
            UIButton button = hubObj.AddComponent<UIButton>();
            // The hub's own object is the button. SetUpButton sizes a BoxCollider2D it expects to
            // find already on that object, gives it a 1.4 by 0.6 area and points it at this same
            // object with Button_ShowCloutDialog.
            SetUpButton(button, hubObj, "Button_ShowCloutDialog", 1.4f, 0.6f);
            CloutHub hub = hubObj.AddComponent<CloutHub>();
            // The token count label sits at the hub's centre and starts empty, so the host's
            // screen listing skips it until some code gives it text.
            hub.CloutLabel = Label("TokenCount", hubObj.transform, 0, 0);
            hub.targButton = button;
        }

        static void BuildShop()
        {
            GameObject shopObj = Obj("TokenShop", null);
            CloutShopController shop = shopObj.AddComponent<CloutShopController>();
            Label("ShopTitle", shopObj.transform, 0, 3.6f, "Token shop");
            int[] amounts = { 10, 25, 60, 150, 400 };
            // CloseShop goes into the list first, then the five buy buttons, the remove-ads button
            // and the three social links; all ten target the shop object.
            var buttons = new List<UIButton> { Button("CloseShop", shopObj.transform, 2.2f, 3.6f, shopObj, "Button_Close", 0.9f, 0.6f) };
            for (int i = 0; i < 5; i++)
            {
                // Rows step down by 0.8 from 2.6: Buy1 sits at 2.6 and Buy5 at -0.6, which leaves
                // -1.4 free for the ads row. The method name counts from 1, so i = 0 gives
                // Button_Purchase_1.
                UIButton buy = Button("Buy" + (i + 1), shopObj.transform, 0, 2.6f - 0.8f * i, shopObj, "Button_Purchase_" + (i + 1), 2.4f, 0.6f);
                Label("Buy" + (i + 1) + "Text", buy.transform, 0, 0, amounts[i] + " tokens");
                buttons.Add(buy);
            }
            // Two alternative layouts share the y = -1.4 row: the remove-ads button under
            // WithAdsLayout and the note under AdFreeLayout. Neither layout is hidden here.
            shop.ShopScreenWithNoAds = Obj("WithAdsLayout", shopObj.transform);
            UIButton removeAds = Button("RemoveAds", shop.ShopScreenWithNoAds.transform, 0, -1.4f, shopObj, "Button_Purchase_NoAds", 2.4f, 0.6f);
            Label("RemoveAdsText", removeAds.transform, 0, 0, "Remove ads");
            buttons.Add(removeAds);
            shop.ShopScreenNoAdsPurchased = Obj("AdFreeLayout", shopObj.transform);
            Label("AdFreeNote", shop.ShopScreenNoAdsPurchased.transform, 0, -1.4f, "Ads removed");
            buttons.Add(Button("ShopFacebook", shopObj.transform, -1.6f, -2.4f, shopObj, "Button_Facebook", 1.3f, 0.6f));
            buttons.Add(Button("ShopInstagram", shopObj.transform, 0f, -2.4f, shopObj, "Button_Instagram", 1.3f, 0.6f));
            buttons.Add(Button("ShopYouTube", shopObj.transform, 1.6f, -2.4f, shopObj, "Button_YouTube", 1.3f, 0.6f));
            // DialogButtonList receives every button of this screen at once, collected first in
            // the local list.
            shop.DialogButtonList.AddRange(buttons);
        }

        static GameObject BuildTitle()
        {
            GameObject title = Obj("TitleScreen", null);
            TitleScreenController controller = title.AddComponent<TitleScreenController>();
            // The title art is a renderer with no sprite, no text and no collider, so the host's
            // screen listing never shows it.
            Sprite("TitleArt", title.transform, 0, 1.5f);
            // Play, Shop and Facebook go straight into the list. Music and Sfx are kept in locals
            // first because their markers are parented to them.
            controller.DialogButtonList.Add(Button("Play", title.transform, 0, -3.3f, title, "Button_Play", 2f, 0.7f));
            controller.DialogButtonList.Add(Button("Shop", title.transform, -2f, -4.4f, title, "Button_Shop", 1.1f, 0.6f));
            controller.DialogButtonList.Add(Button("Facebook", title.transform, -0.7f, -4.4f, title, "Button_Facebook", 1.1f, 0.6f));
            UIButton music = Button("Music", title.transform, 0.6f, -4.4f, title, "Button_ToggleMusic", 1.1f, 0.6f);
            UIButton sfx = Button("Sfx", title.transform, 1.9f, -4.4f, title, "Button_ToggleSfx", 1.1f, 0.6f);
            controller.DialogButtonList.Add(music);
            controller.DialogButtonList.Add(sfx);
            // Each on and off pair sits at the same spot, 0.45 above its button, and both markers
            // are active when built.
            controller.MusicMuteObj = Mark("MusicOff", music.transform, 0, 0.45f, "music off");
            controller.MusicNotMuteObj = Mark("MusicOn", music.transform, 0, 0.45f, "music on");
            controller.SFXMuteObj = Mark("SfxOff", sfx.transform, 0, 0.45f, "sfx off");
            controller.SFXNotMuteObj = Mark("SfxOn", sfx.transform, 0, 0.45f, "sfx on");
            return title;
        }

        static GameObject BuildAvatarBuilder()
        {
            GameObject builder = Obj("AvatarBuilder", null);
            CharacterBuilderController controller = builder.AddComponent<CharacterBuilderController>();
            // Seven parts, each with a label row and a left and a right button. The method name is
            // the part name plus Left or Right, with no Button_ prefix, and it equals the button's
            // object name.
            string[] parts = { "Hair", "Brows", "Eyes", "Nose", "Mouth", "Skin", "Shirt" };
            for (int i = 0; i < parts.Length; i++)
            {
                // Rows step down by 0.55 from -0.6: Hair sits at -0.6 and Shirt (i = 6) at -3.9,
                // clear of the Done button at -4.6.
                float y = -0.6f - 0.55f * i;
                Label(parts[i] + "Label", builder.transform, 0, y, parts[i].ToLower());
                controller.DialogButtonList.Add(Button(parts[i] + "Left", builder.transform, -2.1f, y, builder, parts[i] + "Left", 0.9f, 0.45f));
                controller.DialogButtonList.Add(Button(parts[i] + "Right", builder.transform, 2.1f, y, builder, parts[i] + "Right", 0.9f, 0.45f));
            }
            controller.DialogButtonList.Add(Button("Done", builder.transform, 0, -4.6f, builder, "Button_Done", 1.6f, 0.5f));
            return builder;
        }

        static void BuildAvatar()
        {
            GameObject avatar = Obj("Avatar", null);
            BodyPartManager manager = avatar.AddComponent<BodyPartManager>();
            Transform body = Obj("AvatarBody", avatar.transform).transform;
            // Every feature is a child of AvatarBody, which is stored as the scaling container, so
            // scaling it scales the face, features and shirt together.
            manager.ScalingContainer = body;
            manager.FaceSkinRenderer = Sprite("Face", body, 0, 0);
            manager.BodyOutlineRenderer = Sprite("Outline", body, 0, 0);
            manager.ShirtRenderer = Sprite("Shirt", body, 0, -2.5f);
            manager.EyeContainer = Obj("Eyes", body).transform;
            // Three variants of each feature are created at the same spot, so they overlap;
            // nothing here hides any of them.
            for (int i = 1; i <= 3; i++)
            {
                manager.Hair.Add(Mark("Hair" + i, body, 0, 1.6f, "hair " + i));
                manager.Brows.Add(Mark("Brow" + i, body, 0, 0.9f, "brows " + i));
                manager.Noses.Add(Mark("Nose" + i, body, 0, -0.2f, "nose " + i));
                manager.Mouths.Add(Mark("Mouth" + i, body, 0, -0.9f, "mouth " + i));

                // Each eye variant is made with Mark, so its SpriteRenderer already exists and is
                // fetched rather than added; the pupils and lid are children of that eye.
                GameObject eye = Mark("Eye" + i, manager.EyeContainer, 0, 0.8f, "eyes " + i);
                EyeController eyes = eye.AddComponent<EyeController>();
                eyes.eyesSprite = eye.GetComponent<SpriteRenderer>();
                eyes.pupilsTransform = Sprite("Eye" + i + "Pupils", eye.transform, 0, 0).transform;
                eyes.eyeLidObject = Sprite("Eye" + i + "Lid", eye.transform, 0, 0).gameObject;
                // Pupil offsets are 0.1 in each direction from the eye's centre, in the eye's
                // local space.
                eyes.localEyesUp = new Vector3(0, 0.1f, 0);
                eyes.localEyesDown = new Vector3(0, -0.1f, 0);
                eyes.localEyesFarLeft = new Vector3(-0.1f, 0, 0);
                eyes.localEyesFarRight = new Vector3(0.1f, 0, 0);
                manager.Eyes.Add(eye);
            }
            // Three skin colours and three shirt colours, the same count as the variants of each
            // drawn feature.
            manager.SkinColors.AddRange(new[] { new Color(1f, 0.87f, 0.77f), new Color(0.78f, 0.58f, 0.43f), new Color(0.45f, 0.3f, 0.2f) });
            manager.ShirtColors.AddRange(new[] { Color.red, Color.green, Color.blue });
            // Two empty end-of-level word labels, one on each side of the avatar at x = ±1.3.
            manager.EndLevelWords = new[] { Label("EndWord1", avatar.transform, -1.3f, -0.6f), Label("EndWord2", avatar.transform, 1.3f, -0.6f) };
        }

        static void BuildWorldMap()
        {
            GameObject map = Obj("WorldMap", null);
            WorldSelectorController controller = map.AddComponent<WorldSelectorController>();
            controller.DialogButtonList.Add(Button("Back", map.transform, -2.2f, 4.5f, map, "Button_Back", 1f, 0.6f));
            controller.DialogButtonList.Add(Button("Face", map.transform, -0.9f, 4.5f, map, "Button_FaceCreator", 1f, 0.6f));

            GameObject scrollerObj = Obj("MapScroller", map.transform);
            controller.worldScroller = scrollerObj.AddComponent<WorldBinderScroller>();
            // The scroller's touch area of 5.6 by 7.6 is centred on the map's origin, because the
            // scroller object sits there.
            controller.worldScroller.boxCol = Box(scrollerObj, 5.6f, 7.6f);

            controller.BinderContainer = Obj("BinderContainer", map.transform).transform;
            // BinderGenPosition sits at the container's origin, as do all six binders created
            // below.
            controller.BinderGenPosition = Obj("BinderGenPosition", controller.BinderContainer).transform;
            for (int w = 1; w <= 6; w++)
            {
                GameObject binderObj = Obj("Binder" + w, controller.BinderContainer);
                WorldSelectorBinder binder = binderObj.AddComponent<WorldSelectorBinder>();
                binder.WorldNameLabel = Label("World" + w + "Name", binderObj.transform, 0, 3.2f);
                // The arrays are sized 5 to match the inner loop; index s holds the slot numbered
                // s + 1.
                binder.SubWorldContainers = new GameObject[5];
                binder.SubWorldNames = new SuperTextMesh[5];
                binder.SubWorldProgress = new SuperTextMesh[5];
                for (int s = 0; s < 5; s++)
                {
                    string slot = "World" + w + "Sub" + (s + 1);
                    // Slots step down by 1.1 from 2.2, so Sub1 sits at 2.2 and Sub5 at -2.2. Each
                    // slot targets its own binder object, and the slot's button object also serves
                    // as its container.
                    UIButton button = Button(slot, binderObj.transform, 0, 2.2f - 1.1f * s, binderObj, "Button_SelectBinderSubworld" + (s + 1), 4f, 0.9f);
                    binder.SubWorldContainers[s] = button.gameObject;
                    // The name and progress labels sit 0.15 above and 0.25 below the slot's
                    // centre, and both start empty.
                    binder.SubWorldNames[s] = Label(slot + "Name", button.transform, 0, 0.15f);
                    binder.SubWorldProgress[s] = Label(slot + "Progress", button.transform, 0, -0.25f);
                }
                controller.AvailableBinderList.Add(binder);
            }
        }

        static void BuildStageList()
        {
            GameObject list = Obj("StageList", null);
            SubWorldSelectorController controller = list.AddComponent<SubWorldSelectorController>();
            controller.DialogButtonList.Add(Button("StageBack", list.transform, -2.2f, -4.5f, list, "Button_Back", 1f, 0.6f));

            GameObject scrollerObj = Obj("StageScroller", list.transform);
            controller.subWorldScroller = scrollerObj.AddComponent<SubWorldSelectorScroller>();
            // The touch box is 8 high and centred on the list's origin, so it spans y = -4 to 4,
            // the same span as the top and bottom borders set next.
            controller.subWorldScroller.boxCol = Box(scrollerObj, 5.6f, 8f);
            controller.subWorldScroller.TopBorder = Obj("TopBorder", list.transform, 0, 4f).transform;
            controller.subWorldScroller.BottomBorder = Obj("BottomBorder", list.transform, 0, -4f).transform;

            controller.StageContainer = Obj("StageContainer", list.transform).transform;
            // Only the first position and the 1.8 by 1.6 spacing are stored; every entry below is
            // created at the container's origin.
            controller.FirstStagePosition = Obj("FirstStagePosition", list.transform, -1.8f, 3f).transform;
            controller.spaceBetweenEntries = new Vector2(1.8f, 1.6f);
            for (int i = 1; i <= 20; i++)
            {
                GameObject entryObj = Obj("Stage" + i, controller.StageContainer);
                StageEntry entry = entryObj.AddComponent<StageEntry>();
                entry.boxCol = Box(entryObj, 1.5f, 1.4f);
                entry.LevelNumberLabel = Label("Stage" + i + "Number", entryObj.transform, 0, 0);
                Transform ring = Obj("Stage" + i + "Ring", entryObj.transform).transform;
                // The ring is halved in scale, so its seven letter labels get a lossy scale of
                // 0.5, well above the 0.01 the screen listing uses to skip shrunken text.
                ring.localScale = Vector3.one * 0.5f;
                for (int k = 1; k <= 7; k++) entry.LetterPool.Add(Label("Stage" + i + "Letter" + k, ring, 0, 0));
                // The current, complete and locked marks share one spot 0.55 below the number, and
                // all three are active when built.
                entry.CurrentStageSprite = Mark("Stage" + i + "Current", entryObj.transform, 0, -0.55f, "current");
                entry.StageCompleteSprite = Mark("Stage" + i + "Complete", entryObj.transform, 0, -0.55f, "complete");
                entry.StageLockedSprite = Mark("Stage" + i + "Locked", entryObj.transform, 0, -0.55f, "locked");
                // The two down sprites are plain renderers with no word, so the screen listing
                // never shows them.
                entry.CurrentStageDownSprite = Sprite("Stage" + i + "CurrentDown", entryObj.transform, 0, 0);
                entry.StageCompleteDownSprite = Sprite("Stage" + i + "CompleteDown", entryObj.transform, 0, 0);
                controller.AvailableStageEntryList.Add(entry);
            }
        }

        static void BuildLevel()
        {
            GameObject levelObj = Obj("Level", null);
            LevelController level = levelObj.AddComponent<LevelController>();
            GameObject contents = Obj("LevelContents", levelObj.transform);
            // Every level object below is parented under LevelContents, which is stored as the
            // main data container, rather than under the Level root that the buttons target.
            level.MainDataContainer = contents;

            GameObject panObj = Obj("LetterPan", contents.transform, 0, -1.9f);
            level.LetterPanObject = panObj.AddComponent<LetterPan>();
            // Eight pan letters, all at the pan's centre, each with a 0.5 square collider and an
            // empty text label.
            for (int i = 1; i <= 8; i++)
            {
                GameObject letterObj = Obj("Letter" + i, panObj.transform);
                LetterPanLetter letter = letterObj.AddComponent<LetterPanLetter>();
                letter.myBoxCollider = Box(letterObj, 0.5f, 0.5f);
                letter.letterMesh = Label("Letter" + i + "Text", letterObj.transform, 0, 0);
                level.LetterPanObject.LetterPool.Add(letter);
            }
            GameObject panArea = Obj("PanArea", contents.transform, 0, -1.9f);
            // The pan area shares the pan's centre at y = -1.9, so its 2.4 square covers x = -1.2
            // to 1.2 and y = -3.1 to -0.7.
            level.myBoxCollider = Box(panArea, 2.4f, 2.4f);
            level.LetterSelectionLine = Obj("SelectionLine", contents.transform).AddComponent<LineRenderer>();
            level.BuildingWordLabel = Label("WordLabel", contents.transform, 0, -0.2f);
            level.TattooHandObj = Mark("TattooHand", contents.transform, 0, 0, "tattoo hand");

            GameObject anchor = Obj("WordBlockAnchor", contents.transform, -1.6f, 4.2f);
            level.WordBlockContainerTrans = Obj("WordBlockArea", anchor.transform).transform;
            // Word blocks sit two containers deep under the anchor at (-1.6, 4.2), and both inner
            // containers are at the anchor's origin.
            level.WordBlocksContainer = Obj("WordBlocks", level.WordBlockContainerTrans).transform;

            // The local is the level's own list object, so each Add below goes straight into
            // DialogButtonList.
            List<UIButton> buttons = level.DialogButtonList;
            buttons.Add(Button("Menu", contents.transform, -2.2f, 4.5f, levelObj, "Button_Menu", 1f, 0.6f));
            buttons.Add(Button("Shuffle", contents.transform, -2.2f, -4.5f, levelObj, "Button_ShuffleLetters", 1f, 0.6f));
            buttons.Add(Button("Hint", contents.transform, 2.2f, -4.5f, levelObj, "Button_Hint", 1f, 0.6f));
            UIButton extraWords = Button("ExtraWords", contents.transform, 2.2f, -0.2f, levelObj, "Button_ExtraWords", 1f, 0.6f);
            buttons.Add(extraWords);
            level.XtraWordsObject = extraWords.gameObject;
            // The extra-words button fills three roles: it is a dialog button, its object is
            // stored as XtraWordsObject, and its transform is stored as the book.
            level.ExtraWordsBookTransform = extraWords.transform;

            // Extra-words popup; the popups and the pause menu start hidden, inside the level's contents.
            GameObject popup = Obj("ExtraWordsPopup", contents.transform, 0, 0.5f);
            // Deactivating the parent before adding children leaves all of them inactive in the
            // hierarchy. GameObject.Find, which the host uses for names, skips inactive objects,
            // so Collect and CloseExtraWords cannot be tapped until the popup is shown.
            popup.SetActive(false);
            level.ExtraWordsContainer = popup;
            Label("ExtraWordsTitle", popup.transform, 0, 2f, "Extra words");
            level.localZeroWordsTransform = new Vector3(-1.5f, 1.2f, 0);
            level.localFiveWordsTransform = new Vector3(1.5f, 1.2f, 0);
            // The progress mask starts at (-1.5, 1.2), the same point as localZeroWordsTransform;
            // localFiveWordsTransform lies 3 units to its right.
            level.ProgressMask = Mark("ProgressMask", popup.transform, -1.5f, 1.2f, "progress").transform;
            UIButton collect = Button("Collect", popup.transform, 0, 0.2f, levelObj, "Button_CollectExtraWordTokens", 1.8f, 0.6f);
            level.CollectTokensButton = collect.gameObject;
            buttons.Add(collect);
            // Every popup and menu button targets levelObj, not the panel it sits under.
            buttons.Add(Button("CloseExtraWords", popup.transform, 1.8f, 1.8f, levelObj, "ExtraWords_HideDialog", 0.8f, 0.6f));

            // Pause menu
            GameObject pause = Obj("PauseMenu", contents.transform);
            // Hidden like the popup, so no pause button can be found by name until this menu is
            // active.
            pause.SetActive(false);
            level.MenuContainer = pause;
            buttons.Add(Button("Continue", pause.transform, 0, 2.6f, levelObj, "Menu_Button_Continue", 1.6f, 0.6f));
            UIButton music = Button("PauseMusic", pause.transform, -1f, 1.6f, levelObj, "Menu_Button_Music", 1.2f, 0.6f);
            UIButton sfx = Button("PauseSfx", pause.transform, 1f, 1.6f, levelObj, "Menu_Button_SFX", 1.2f, 0.6f);
            buttons.Add(music);
            buttons.Add(sfx);
            buttons.Add(Button("Help", pause.transform, 0, 0.6f, levelObj, "HowToPlay_Show", 1.6f, 0.6f));
            buttons.Add(Button("ToMenu", pause.transform, 0, -0.3f, levelObj, "Menu_Button_ToMenu", 1.6f, 0.6f));
            // These markers repeat the title screen's layout, 0.45 above each button, under their
            // own Pause-prefixed names so that they do not clash with the title's markers on
            // lookup.
            level.MusicMuteObj = Mark("PauseMusicOff", music.transform, 0, 0.45f, "music off");
            level.MusicNotMuteObj = Mark("PauseMusicOn", music.transform, 0, 0.45f, "music on");
            level.SFXMuteObj = Mark("PauseSfxOff", sfx.transform, 0, 0.45f, "sfx off");
            level.SFXNotMuteObj = Mark("PauseSfxOn", sfx.transform, 0, 0.45f, "sfx on");

            // How to play
            GameObject help = Obj("HowToPlay", contents.transform);
            help.SetActive(false);
            level.HowToPlayContainer = help;
            Label("HelpText", help.transform, 0, 1f, "Drag across the letters to form words");
            buttons.Add(Button("CloseHelp", help.transform, 1.8f, 2.8f, levelObj, "Button_Close_HowToPlay", 0.8f, 0.6f));

            // Level complete
            GameObject complete = Obj("LevelComplete", contents.transform);
            complete.SetActive(false);
            level.LevelCompleteContainer = complete;
            Label("LevelCompleteText", complete.transform, 0, 3.2f, "Level complete");
            level.LevelCompleteAnimContainer = Obj("LevelCompleteAnim", complete.transform, 0, 1f).transform;
            // Next and Levels are both created at the panel's centre. The on-screen positions
            // stored below are (1.3, -3.7) for Next and (-1.3, -3.7) for Levels.
            UIButton next = Button("Next", complete.transform, 0, 0, levelObj, "LevelComplete_Button_Next", 1.4f, 0.5f);
            UIButton levels = Button("Levels", complete.transform, 0, 0, levelObj, "LevelComplete_Button_Levels", 1.4f, 0.5f);
            buttons.Add(next);
            buttons.Add(levels);
            level.LevelCompleteNextLevelButton = next.transform;
            level.LevelCompleteLevelsButton = levels.transform;
            level.LevelCompleteNextLevelButtonOnScreenPos = new Vector3(1.3f, -3.7f, 0);
            level.LevelCompleteLevelsButtonOnScreenPos = new Vector3(-1.3f, -3.7f, 0);
            // The array is sized to the loop's two passes. Each video object gets a MeshRenderer
            // and a VideoPlayer whose clip is 2.0 seconds long.
            level.LevelCompleteVideoObjects = new GameObject[2];
            for (int v = 0; v < 2; v++)
            {
                GameObject video = Obj("Video" + (v + 1), level.LevelCompleteAnimContainer);
                video.AddComponent<MeshRenderer>();
                video.AddComponent<VideoPlayer>().clip = new VideoClip { name = "celebration" + (v + 1), length = 2.0 };
                level.LevelCompleteVideoObjects[v] = video;
            }
        }

        static MivevikSpawnPoolOverlord BuildSpawnPools()
        {
            // Prefabs are not part of a running scene: kept under an inactive holder.
            GameObject prefabs = Obj("Prefabs", null);
            // The holder is deactivated before its children are added, so both prefabs stay
            // inactive in the hierarchy and cannot be found by name.
            prefabs.SetActive(false);
            GameObject wordBlock = Obj("WordBlock", prefabs.transform);
            wordBlock.AddComponent<LevelWordBlock>();
            GameObject blockLetter = Obj("BlockLetter", prefabs.transform);
            LevelWordBlockLetter letter = blockLetter.AddComponent<LevelWordBlockLetter>();
            // The letter prefab's parchment sprite and text label are its children, both at its
            // origin.
            letter.ParchmentSprite = Sprite("Parchment", blockLetter.transform, 0, 0);
            letter.LetterLabel = Label("BlockLetterText", blockLetter.transform, 0, 0);

            GameObject overlordObj = Obj("SpawnPools", null);
            MivevikSpawnPoolOverlord overlord = overlordObj.AddComponent<MivevikSpawnPoolOverlord>();
            MivevikSpawnPool pool = Obj("WordBlockPool", overlordObj.transform).AddComponent<MivevikSpawnPool>();
            pool.poolId = "WordBlocks";
            // One pool with two entries: generation count 10 for the word prefab and 50 for the
            // letter prefab, each under its own prefabId string.
            pool.entryArray = new[]
            {
                new MivevikSpawnPoolEntry { prefabId = "Word Block Word", myPrefab = wordBlock, generationCount = 10 },
                new MivevikSpawnPoolEntry { prefabId = "Word Block Letter", myPrefab = blockLetter, generationCount = 50 }
            };
            return overlord;
        }

        // PIECES ---------------------------------------------------------------------------

        static GameObject Obj(string name, Transform parent, float x = 0, float y = 0)
        {
            // The local position is set with z = 0, so every object starts in the z = 0 plane; the
            // two cameras change theirs afterwards.
            var g = new GameObject(name);
            // Passing false keeps local values as given rather than holding the world position, so
            // the x and y set next are relative to the parent.
            if (parent != null) g.transform.SetParent(parent, false);
            g.transform.localPosition = new Vector3(x, y, 0);
            return g;
        }

        static SpriteRenderer Sprite(string name, Transform parent, float x, float y)
        {
            return Obj(name, parent, x, y).AddComponent<SpriteRenderer>();
        }

        static SuperTextMesh Label(string name, Transform parent, float x, float y, string text = "")
        {
            SuperTextMesh label = Obj(name, parent, x, y).AddComponent<SuperTextMesh>();
            // The text is empty by default, and the screen listing skips labels with empty text.
            label.Text = text;
            return label;
        }

        /// <summary>A blank picture with a word saying what it stands for.</summary>
        static GameObject Mark(string name, Transform parent, float x, float y, string word)
        {
            GameObject mark = Sprite(name, parent, x, y).gameObject;
            // The word is a TextMesh on the same object as the blank sprite; the screen listing
            // reads TextMesh alongside SuperTextMesh labels.
            mark.AddComponent<TextMesh>().text = word;
            return mark;
        }

        static BoxCollider2D Box(GameObject owner, float width, float height)
        {
            BoxCollider2D box = owner.AddComponent<BoxCollider2D>();
            box.size = new Vector2(width, height);
            return box;
        }

        static UIButton Button(string name, Transform parent, float x, float y, GameObject target, string method, float width, float height)
        {
            // No BoxCollider2D is added here, yet SetUpButton reads one, so the object must have
            // one once UIButton is added.
            UIButton button = Obj(name, parent, x, y).AddComponent<UIButton>();
            SetUpButton(button, target, method, width, height);
            return button;
        }

        static void SetUpButton(UIButton button, GameObject target, string method, float width, float height)
        {
            // The GetComponent result is used without a check, so an object with no BoxCollider2D
            // throws here.
            button.GetComponent<BoxCollider2D>().size = new Vector2(width, height);
            // The up sprite is a new renderer on the button's own object; for the token hub, that
            // object is the hub itself.
            button.ButtonUpSprite = button.gameObject.AddComponent<SpriteRenderer>();
            button.ButtonTarget = target;
            button.ButtonMethod = method;
        }
    }
}
