/*
 * These tests exercise the journal, inventory tabs, collectables, codex, chapter objectives,
 * investigations and tutorials through the live HUD. Helpers build ScriptableObject assets in
 * memory. Some helpers append them to asset arrays loaded from Resources, so they must run before
 * Hud() if the HUD is to list them. A scene launched through its load beacon starts the
 * interactions. Input is then driven through EngineLoop and the HUD helpers, and each test checks
 * UI state, the GuiViewController view state, save data and EngineLoop's exception and error
 * counts. Animator state callbacks are played by hand through PlayState, because the journal waits
 * on them to open, turn pages and close.
 */
using System;
using System.Linq;
using fenlarix.rip;
using fenlarix.rip.ui;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Area E: journal, inventory, collectables, codex, objectives and tutorial.</summary>
    public class AreaE_JournalInventoryTests : EngineTest
    {
        /// <summary>A game scene's camera director, then the HUD as the game brings it up, settled for a moment.</summary>
        static HUD Hud()
        {
            // The director is added while its object is inactive and switched on only afterwards.
            // Unity therefore runs its activation callbacks once the component exists. The HUD
            // singleton is read only after that point.
            Inactive("CameraDirector").AddComponent<CameraDirector>().gameObject.SetActive(true);
            var hud = HUD.Instance;
            // A fifth of a second of engine time lets the HUD finish its own setup before a test
            // reads its dialogues.
            EngineLoop.Run(0.2f);
            return hud;
        }

        /// <summary>A codex entry (project data the codex asset lists under its characters category).</summary>
        static CodexDataSO CodexEntry(string guid, string name = "Aldous", string description = "A sailor of the northern sea.")
        {
            var entry = ScriptableObject.CreateInstance<CodexDataSO>();
            // Name and description are the texts E4 later reads back from the codex browser. The
            // id restored next from the guid keys the entry's saved state, so a second entry built
            // with the same guid after a reload reads back the first one's state.
            Set(entry, "name", name);
            Set(entry, "description", description);
            ((EntityID)Get(entry, "id")).Restore(guid);
            // Append builds a new array, which replaces the category's list in the loaded asset,
            // so every HUD built later lists the new entry.
            var characters = Resources.Load<CodexCategorySO>("Data/UI/CodexCharacters");
            Set(characters, "codexDataItems", characters.CodexDataItems.Append(entry).ToArray());
            return entry;
        }

        /// <summary>A collectable listed in the collectables asset, with its inventory object (shown with the doll's model).</summary>
        static CollectableItemDataSO Collectable(string guid, string title = "Doll")
        {
            var inventoryObject = ScriptableObject.CreateInstance<InventoryObjectSO>();
            // Every collectable here shares the doll prefab; only the title differs. E3's cane
            // therefore differs from the doll by its texts and its lock state.
            Set(inventoryObject, "_3dObjectPrefab", Resources.Load<GameObject>("Prefabs/Collectables/Doll"));
            Set(inventoryObject, "_titleText", title);
            // The description is derived from the title, so "Cane" gives "CaneDescription".
            Set(inventoryObject, "descriptionText", title + "Description");
            var item = ScriptableObject.CreateInstance<CollectableItemDataSO>();
            Set(item, "inventoryObjectSO", inventoryObject);
            // Each item gets its own save data object, so unlocking one collectable leaves the
            // others locked.
            Set(item, "saveData", new CollectableItemSaveData());
            ((EntityID)Get(item, "id")).Restore(guid);
            var collectables = Resources.Load<CollectablesSO>("Data/UI/Collectables");
            // As with codex entries, the collectables asset's array is replaced with a longer
            // copy; the picker keys its items by the item's inventory object.
            Set(collectables, "collectableItems", collectables.CollectableItems.Append(item).ToArray());
            return item;
        }

        /// <summary>An interaction asset with the given dependency lists (empty lists as Unity serializes them).</summary>
        static InteractionSO So(InteractionSO[] pre = null, InteractionSO[] agg = null)
        {
            var so = ScriptableObject.CreateInstance<InteractionSO>();
            // Null means no dependencies, for example So(agg: new[] { searchSo }) has one
            // aggregate and empty prerequisite, termination and inhibitor lists.
            Set(so, "_preRequisites", pre ?? new InteractionSO[0]);
            Set(so, "_terminationRequisites", new InteractionSO[0]);
            Set(so, "_aggregates", agg ?? new InteractionSO[0]);
            Set(so, "_inhibitors", new InteractionSO[0]);
            return so;
        }

        /// <summary>A scene interaction that starts by itself and runs until another part notifies it, wrapped for its asset.</summary>
        static WaitUntilNotifiedInteraction Waiting(string name, Transform parent, InteractionSO so)
        {
            // The object stays inactive here; callers activate it once its parent level is ready,
            // so the interaction starts only inside a running level.
            var go = Inactive(name, parent);
            var waiting = go.AddComponent<WaitUntilNotifiedInteraction>();
            var wrapper = go.AddComponent<Interaction>();
            // Both components sit on one object: the wrapper points at the waiting interaction and
            // at the asset whose completion count other tests read.
            wrapper.interaction = waiting;
            wrapper.InteractionSo = so;
            return waiting;
        }

        /// <summary>
        /// Builds a task asset named after its title and bound to the interaction asset that drives
        /// it. Its texts derive from the title: "Open the chest" gives the to-do text "Open the
        /// chest..." (checked in E5) and the completed text "Open the chest: done".
        /// </summary>
        static TaskSO TaskData(string title, InteractionSO so)
        {
            var task = ScriptableObject.CreateInstance<TaskSO>();
            task.name = title;
            task.InteractionSO = so;
            task.UIData = new ObjectiveUI { title = title, todoDescription = title + "...", completedDescription = title + ": done" };
            return task;
        }

        /// <summary>The scene's load beacon: scene setup runs and the scene launches.</summary>
        static void LaunchScene()
        {
            // The helper then gives the stage coordinator up to five seconds of engine time to
            // report the scene launched, and fails the calling test if it does not.
            new GameObject("Beacon").AddComponent<SceneLoadBeacon>();
            Assert.True(EngineLoop.RunUntil(() => StageCoordinator.Instance.SceneLaunched, 5f));
        }

        /// <summary>A tutorial in a level: its notify-wait interaction starts it when the scene launches.</summary>
        static Tutorial TutorialInLevel(InteractionSO so, params string[] pages)
        {
            var level = Inactive("Interactions");
            // The manager is added while the level is inactive; the tutorial is activated first
            // and the level last, so every part exists when the level comes up.
            level.AddComponent<InteractionManager>();
            var tutorial = Waiting("Tutorial", level.transform, so).gameObject.AddComponent<Tutorial>();
            // The single tutorial text is emptied and the pages are given as a list; in E6 the
            // first list entry is the first page shown.
            Set(tutorial, "_tutorialText", "");
            Set(tutorial, "_tutorialTextList", pages);
            // No backdrops by default; the one-page test replaces this list with a single texture
            // after the tutorial is built.
            Set(tutorial, "_backdropList", new Texture2D[0]);
            tutorial.gameObject.SetActive(true);
            level.SetActive(true);
            return tutorial;
        }

        /// <summary>
        /// Builds a journal page whose texture is a 4×4 texture named for lookup. Tests identify
        /// pages only by that name, for example "Page3" on the left inside material after one turn.
        /// A null topLeft leaves the page without a hotspot.
        /// </summary>
        static JournalPageSO Page(string texture, JournalPageInteractionSO topLeft = null)
        {
            var page = ScriptableObject.CreateInstance<JournalPageSO>();
            Set(page, "pageTexture", new Texture2D(4, 4, TextureFormat.RGBA32, false) { name = texture });
            Set(page, "topLeftPageInteraction", topLeft);
            return page;
        }

        /// <summary>A four-page notebook (its prefab from Resources); page 3 has a hotspot on the given interaction.</summary>
        static JournalSO Notebook(InteractionSO hotspot)
        {
            var symbol = ScriptableObject.CreateInstance<JournalPageInteractionSO>();
            // The hotspot points at the interaction asset that clicking it should complete; E1
            // passes the asset of its examine interaction.
            symbol.Interaction = hotspot;
            // The text is combined with the journal's localisation path "Journal/", giving
            // "Journal/Symbol" in the inspection text E1 checks.
            symbol.Text = "Symbol";
            symbol.IconLocation = PageSection.None;
            var journal = ScriptableObject.CreateInstance<JournalSO>();
            Set(journal, "_name", "Notebook");
            Set(journal, "_journalPrefab", Resources.Load<GameObject>("Prefabs/Journals/Notebook"));
            Set(journal, "_localisationPath", "Journal/");
            Set(journal, "_journalOpenSound", "PLAY_JOURNAL_OPEN");
            Set(journal, "_closeButtonEnabled", true);
            Set(journal, "blankLeftPage", Page("BlankLeft"));
            Set(journal, "blankRightPage", Page("BlankRight"));
            // Pages are held by data index from 0, so the hotspot page "Page3" is index 2: the
            // left page of the second spread, reached with one forward turn.
            Set(journal, "journalPages", new[] { Page("Page1"), Page("Page2"), Page("Page3", symbol), Page("Page4") });
            return journal;
        }

        /// <summary>Plays Unity's animator: the state carrying the behaviour is entered, plays for half a second, then is left.</summary>
        static void PlayState<T>(Animator animator) where T : StateMachineBehaviour
        {
            // A fresh behaviour instance is used, not one read from the animator, and it gets
            // default state info on layer 0. The journal's reactions to entering and leaving the
            // state run whether or not the animator controller reaches that state by itself.
            var behaviour = ScriptableObject.CreateInstance<T>();
            behaviour.OnStateEnter(animator, default(AnimatorStateInfo), 0);
            // The half second between enter and exit gives the code started on entering time to
            // run before the exit callback.
            EngineLoop.Run(0.5f);
            behaviour.OnStateExit(animator, default(AnimatorStateInfo), 0);
        }

        /// <summary>
        /// Walks a journal through its whole in-game cycle: loading, opening, one page turn, a
        /// hotspot hover and click, and closing. It checks the HUD, sound and input state at each
        /// step.
        /// </summary>
        [Fact]
        public void E1_JournalLoadsOpensTurnsPagesShowsHotspotTextAndCloses()
        {
            var hud = Hud();
            var level = Inactive("Interactions");
            level.AddComponent<InteractionManager>();
            // symbolSo is shared by the hotspot interaction and the notebook's page-3 hotspot, so
            // clicking the page completes this interaction (TimesCompleted 1 below).
            var symbolSo = So();
            var hotspot = Inactive("ExamineSymbol", level.transform);
            var examine = hotspot.AddComponent<TriggerableInteraction>();
            // StartOnUI makes the examine interaction start from the journal's UI click rather
            // than by itself; its target is an empty triggerable.
            examine.startOn = InteractionTrigger.StartOnUI;
            examine.SetObjectToTrigger(hotspot.AddComponent<DumbTriggerable>());
            var wrapper = hotspot.AddComponent<Interaction>();
            wrapper.interaction = examine;
            wrapper.InteractionSo = symbolSo;
            hotspot.SetActive(true);
            level.SetActive(true);

            var config = ScriptableObject.CreateInstance<JournalConfigurationSO>();
            config.journal = Notebook(symbolSo);
            var load = Inactive("LoadJournal").AddComponent<LoadJournalTriggerable>();
            load.journalConfig = config;
            load.gameObject.SetActive(true);
            // Loading only builds the journal; it stays inactive until the examine trigger opens
            // it.
            Assert.True(((ITriggerable)load).OnTrigger());
            var journal = JournalLoadManager.Instance.InGameJournalViewController.Journal;
            Assert.Equal("Notebook", journal.name);
            Assert.False(journal.gameObject.activeSelf);
            LaunchScene();

            // Open: the HUD blurs, the journal plays its open state, then the dialogue shows.
            var examineJournal = Inactive("ExamineJournal").AddComponent<ExamineJournalTrigger>();
            examineJournal.gameObject.SetActive(true);
            examineJournal.OnTrigger();
            // One second lets the HUD blur and the journal become active before its animator is
            // read.
            EngineLoop.Run(1f);
            var animator = journal.GetComponentInChildren<Animator>();
            Assert.True(journal.gameObject.activeSelf);
            Assert.True(animator.GetBool("Open"));
            Assert.Contains("PLAY_JOURNAL_OPEN", AkSoundEngine.PostedEvents);
            // The dialogue and its buttons appear only after the open state has been entered and
            // left.
            PlayState<JournalOpenBehaviour>(animator);
            var dialogue = hud.InGameJournalDialogue;
            var buttons = (JournalButtonController)Get(dialogue, "_buttonController");
            Assert.True(journal.IsOpen);
            Assert.True(((GameObject)Get(dialogue, "_rootGO")).activeSelf);
            Assert.True(buttons.NextButton.Button.enabled);
            // On the first spread only Next is usable; Close shows because the notebook sets its
            // close button enabled.
            Assert.False(buttons.PrevButton.Button.enabled);
            Assert.True(buttons.CloseButton.gameObject.activeSelf);

            // Next page: the journal turns the leaf, and the next spread is shown when the turn ends.
            Click(buttons.NextButton.gameObject);
            // One short step lets the click reach the journal before its page-turn flag is read.
            EngineLoop.Step(0.02f);
            Assert.True(animator.GetBool("PageTurnForward"));
            PlayState<JournalPageTurnBehaviour>(animator);
            // The left page's data index moves by two per turn, from 0 to 2. With four pages that
            // is the last spread, so Next turns off below.
            Assert.Equal(2, journal.LeftPageDataIndex);
            // The material whose name contains "JournalPage1" shows the left inside page, and its
            // texture name tells which page data it shows.
            var leftInside = journal.GetComponentInChildren<SkinnedMeshRenderer>().materials.First(m => m.name.Contains("JournalPage1"));
            Assert.Equal("Page3", leftInside.GetTexture("_MainTex").name);
            Assert.True(buttons.PrevButton.Button.enabled);
            Assert.False(buttons.NextButton.Button.enabled);

            // The pointer over the page's top-left hotspot shows its icon; a click shows its text.
            var left = (PageCollisionController)Get(journal, "_leftPageCollisionController");
            // A faked ray hit on the left page's top-left collider stands in for the pointer
            // hovering that section.
            EngineLoop.SetRaycastHit(new RaycastHit { collider = left.PageColliderLut[PageSection.TopLeft].GetComponent<MeshCollider>() });
            EngineLoop.Run(0.1f);
            var icons = (System.Collections.IDictionary)Get(journal, "journalPageInteractionToIconControllerMap");
            // Only page 3 has a hotspot, so the map holds exactly one icon controller, and Single
            // fails otherwise.
            Assert.True(((JournalIconController)icons.Values.Cast<object>().Single()).gameObject.activeSelf);
            EngineLoop.PressMouseButton(0);
            EngineLoop.Run(0.5f);
            // The click shows the hotspot's text with the localisation path in front and completes
            // the shared interaction once.
            Assert.Equal("Journal/Symbol", ((Text)Get(dialogue, "_inspectionText")).text);
            Assert.Equal(1, symbolSo.TimesCompleted);
            // Clearing the hit keeps later clicks from reaching the page hotspot.
            EngineLoop.SetRaycastHit(null);

            // Close: the footer hides, the journal plays its close state, the HUD unblurs.
            Click(buttons.CloseButton.gameObject);
            EngineLoop.Run(1f);
            // Close first hides the footer and sets the animator's Close flag; the journal
            // deactivates only after the close state is played and a second of engine time passes.
            Assert.True(animator.GetBool("Close"));
            PlayState<JournalCloseBehaviour>(animator);
            EngineLoop.Run(1f);
            Assert.False(journal.gameObject.activeSelf);
            Assert.False(((GameObject)Get(dialogue, "_rootGO")).activeSelf);
            Assert.NotEqual(EGuiViewState.Journal, GuiViewController.Instance.CurrentState);
            // Leaving the journal view has to give input back to the player.
            Assert.True(InputManager.IsInputEnabled);
            Assert.Equal(0, EngineLoop.ExceptionCount);
            Assert.Equal(0, EngineLoop.ErrorCount);
        }

        /// <summary>
        /// Turn requests are not queued: a Back pressed during a forward turn is dropped, and the
        /// forward turn lands normally.
        /// </summary>
        [Fact]
        public void E1_APageAskedForWhileALeafIsTurningIsRefused()
        {
            var hud = Hud();
            var config = ScriptableObject.CreateInstance<JournalConfigurationSO>();
            config.journal = Notebook(So());
            // Six pages allow two forward turns, 0 to 2 and 2 to 4, so the second turn starts from
            // a spread that also has a previous one.
            Set(config.journal, "journalPages", new[] { Page("Page1"), Page("Page2"), Page("Page3"), Page("Page4"), Page("Page5"), Page("Page6") });
            var load = Inactive("LoadJournal").AddComponent<LoadJournalTriggerable>();
            load.journalConfig = config;
            load.gameObject.SetActive(true);
            Assert.True(((ITriggerable)load).OnTrigger());
            var journal = JournalLoadManager.Instance.InGameJournalViewController.Journal;
            LaunchScene();
            var examineJournal = Inactive("ExamineJournal").AddComponent<ExamineJournalTrigger>();
            examineJournal.gameObject.SetActive(true);
            examineJournal.OnTrigger();
            EngineLoop.Run(1f);
            var animator = journal.GetComponentInChildren<Animator>();
            PlayState<JournalOpenBehaviour>(animator);
            var buttons = (JournalButtonController)Get(hud.InGameJournalDialogue, "_buttonController");
            Click(buttons.NextButton.gameObject);
            EngineLoop.Step(0.02f);
            PlayState<JournalPageTurnBehaviour>(animator);
            Assert.Equal(2, journal.LeftPageDataIndex);

            // Back is asked for while the leaf turns forward: the forward turn finishes alone.
            Click(buttons.NextButton.gameObject);
            EngineLoop.Step(0.02f);
            Click(buttons.PrevButton.gameObject);
            EngineLoop.Step(0.02f);
            // Prev was pressed while the second forward turn ran, and the back flag stays unset.
            Assert.False(animator.GetBool("PageTurnBack"));
            PlayState<JournalPageTurnBehaviour>(animator);
            // The forward turn ends at index 4, and its left inside page shows "Page5", the fifth
            // page.
            Assert.Equal(4, journal.LeftPageDataIndex);
            var leftInside = journal.GetComponentInChildren<SkinnedMeshRenderer>().materials.First(m => m.name.Contains("JournalPage1"));
            Assert.Equal("Page5", leftInside.GetTexture("_MainTex").name);
            Assert.Equal(0, EngineLoop.ExceptionCount + EngineLoop.ErrorCount);
        }

        [Fact]
        public void E2_InventoryOpensWithIKeySwitchesTabsAndCloses()
        {
            var hud = Hud();
            var inventory = hud.InventoryScreen.transform;
            // These helpers find tab panels and picker labels by their paths in the inventory
            // prefab, so renaming those objects breaks this test.
            GameObject Tab(string name) => inventory.Find("Content/" + name + "Tab/Panel").gameObject;
            Text PickerText(string name) => inventory.Find("Header/Menu/Picker/Content/" + name + "/Text").GetComponent<Text>();

            EngineLoop.PressKey(KeyCode.I);
            // Two seconds cover the inventory's show transition; it opens on the objectives tab.
            EngineLoop.Run(2f);
            Assert.True(hud.InventoryScreen.Showing);
            Assert.Equal(EGuiViewState.Inventory, GuiViewController.Instance.CurrentState);
            Assert.True(Tab("Objectives").activeInHierarchy);

            // The picker carousel: a click scrolls to the item, selects it and shows its tab.
            Click(inventory.Find("Header/Menu/Picker/Content/Journal").gameObject);
            EngineLoop.Run(1f);
            Assert.True(Tab("Journal").activeInHierarchy);
            Assert.False(Tab("Objectives").activeInHierarchy);
            // The footer is hidden on the journal tab and comes back on the objectives tab.
            Assert.False(inventory.Find("Footer").gameObject.activeSelf);
            // The selected picker label is fully opaque and the others stay at half alpha.
            Assert.Equal(1f, PickerText("Journal").color.a);
            Assert.Equal(0.5f, PickerText("Objectives").color.a);

            // The header's tab button goes back to the objectives.
            var objectivesButton = inventory.Find("Header/Menu/ObjectivesTabButton").gameObject;
            // No engine time passes after this click: the header button switches the tab and
            // restyles itself within the click.
            Click(objectivesButton);
            Assert.True(Tab("Objectives").activeInHierarchy);
            Assert.True(inventory.Find("Footer").gameObject.activeSelf);
            Assert.Equal(Color.white, objectivesButton.GetComponentInChildren<Text>().color);

            // The collectables tab opens on the project's shipped collectables.
            Click(inventory.Find("Header/Menu/Picker/Content/Collectables").gameObject);
            EngineLoop.Run(0.5f);
            // The collectables tab brings up the object viewer dialogue alongside the tab.
            Assert.True(hud.CollectableObjectDialogue.Visible);

            Click(inventory.Find("Footer/CloseButton").gameObject);
            EngineLoop.Run(1f);
            Assert.False(hud.InventoryScreen.Showing);
            Assert.NotEqual(EGuiViewState.Inventory, GuiViewController.Instance.CurrentState);

            // Reopened, the inventory shows the tab it was closed on.
            EngineLoop.PressKey(KeyCode.I);
            EngineLoop.Run(2f);
            // The inventory remembers its last tab across a close, so reopening shows the
            // collectables again.
            Assert.True(hud.CollectableObjectDialogue.Visible);
            Assert.True(Tab("Collectables").activeInHierarchy);
            Assert.Equal(0, EngineLoop.ExceptionCount);
        }

        [Fact]
        public void E3_CollectableUnlocksShowsInViewerAndStaysUnlockedAfterReload()
        {
            // The "N" format gives 32 hex digits without hyphens, used as the collectable's id and
            // save key.
            string guid = Guid.NewGuid().ToString("N");
            // Both collectables are built before the HUD, so its picker lists them; only the doll
            // is unlocked below.
            var doll = Collectable(guid);
            var cane = Collectable(Guid.NewGuid().ToString("N"), "Cane");
            var hud = Hud();
            var dialogue = hud.CollectableObjectDialogue;

            var trigger = Inactive("UnlockDoll").AddComponent<UnlockCollectableTriggerable>();
            Set(trigger, "collectableDataSO", doll);
            trigger.gameObject.SetActive(true);
            // Unlocking also opens the inventory on the collectables tab with the new item in the
            // viewer.
            Assert.True(((ITriggerable)trigger).OnTrigger());
            EngineLoop.Run(2f);
            Assert.True(hud.InventoryScreen.Showing);

            // The inventory opens on the collectables tab: the viewer shows the doll and its texts.
            Assert.True(hud.InventoryScreen.transform.Find("Content/CollectablesTab/Panel").gameObject.activeInHierarchy);
            Assert.True(dialogue.Visible);
            // The viewer shows the inventory object's title as a localisation key with the
            // "InGame/Inventory/" prefix, so "Doll" is shown as "InGame/Inventory/Doll".
            Assert.Equal("InGame/Inventory/Doll", ((Text)Get(dialogue, "_titleText")).text);
            var model = dialogue.InventoryObjectViewer.GetComponentInChildren<ExaminableObject>();
            Assert.NotNull(model);
            var picker = hud.InventoryScreen.Inventory.CollectablesPickerController;
            Assert.True(picker.gameObject.activeInHierarchy);

            // The carousel: a click on the cane (still locked) shows it in the viewer, without its model.
            Click(picker.collectablePickerItem_LUT[cane.InventoryObjectSO].gameObject);
            EngineLoop.Run(0.5f);
            // A locked item shows the locked title and no model in the viewer.
            Assert.Equal("InGame/Inventory/ITEM_LOCKED", ((Text)Get(dialogue, "_titleText")).text);
            Assert.Null(dialogue.InventoryObjectViewer.GetComponentInChildren<ExaminableObject>());
            Assert.Equal(0, EngineLoop.ExceptionCount);

            // Reset and a fresh read of the save file stand in for a new session; the doll is
            // rebuilt with the same guid, so its unlock can only come from the saved state.
            EngineLoop.Reset();
            fenlarix.rip.savedata.SaveDataManager.Instance.ReadSaveData();
            var again = Collectable(guid);
            Hud();
            Assert.True(again.Unlocked);
            Assert.True(again.InventoryObjectSO.Unlocked);
        }

        [Fact]
        public void E4_CodexEntryUnlocksShowsAndStaysUnlockedAfterReload()
        {
            string guid = Guid.NewGuid().ToString("N");
            var entry = CodexEntry(guid);
            var hud = Hud();
            // FindObjectsOfTypeAll also returns inactive objects, so the menu item is found even
            // while the codex tab is closed; exactly one must match the entry.
            var item = Resources.FindObjectsOfTypeAll<CodexMenuItem>().Single(i => i.CodexData == entry);
            Assert.False(entry.IsUnlocked);

            var trigger = Inactive("UnlockCodex").AddComponent<UnlockCodexTriggerable>();
            Set(trigger, "codexDataSO", entry);
            trigger.gameObject.SetActive(true);
            // The unlock trigger opens the inventory on the codex tab with the entry's category
            // already expanded, so its item is active without further clicks.
            Assert.True(((ITriggerable)trigger).OnTrigger());
            EngineLoop.Run(2f);
            Assert.True(hud.InventoryScreen.Showing);

            // The inventory opens on the codex tab, with the entry's category open.
            Assert.True(hud.InventoryScreen.transform.Find("Content/CodexTab/Panel").gameObject.activeInHierarchy);
            Assert.True(item.gameObject.activeInHierarchy);
            // Clicking the item fills the browser with the entry's texts and marks it as read.
            Click(item.gameObject);
            var content = UnityEngine.Object.FindObjectOfType<CodexBrowserContent>();
            Assert.Equal("Aldous", ((Text)Get(content, "title")).text);
            Assert.Equal("A sailor of the northern sea.", ((Text)Get(content, "description")).text);
            Assert.False(entry.IsNew);
            Assert.Equal(0, EngineLoop.ExceptionCount);

            // A later session (Continue) reads the entry's state back from the save file.
            EngineLoop.Reset();
            fenlarix.rip.savedata.SaveDataManager.Instance.ReadSaveData();
            var again = CodexEntry(guid);
            Hud();
            // Rebuilt with the same guid after the reset and save read, the entry gets back both
            // its unlock and its read mark.
            Assert.True(again.IsUnlocked);
            Assert.False(again.IsNew);
        }

        /// <summary>
        /// A chapter with one objective of two chained tasks: finishing the first starts the
        /// second, and the notification, the save data and the objectives menu follow along.
        /// </summary>
        [Fact]
        public void E5_ChapterObjectiveTasksStartCompleteAndNotify()
        {
            var hud = Hud();
            var level = Inactive("Interactions");
            level.AddComponent<InteractionManager>();
            var searchSo = So();
            var search = Waiting("SearchDesk", level.transform, searchSo);
            search.gameObject.SetActive(true);
            // The search task's interaction aggregates searchSo, so ending the desk search
            // completes the task. The chest task's interaction requires the search task's
            // interaction, so it starts only after that.
            var searchTask = TaskData("Search the desk", So(agg: new[] { searchSo }));
            var chestTask = TaskData("Open the chest", So(pre: new[] { searchTask.InteractionSO }));
            var objective = ScriptableObject.CreateInstance<ObjectiveSO>();
            objective.UIData = new ObjectiveUI { title = "Find the key", todoDescription = "Somewhere in the hut.", completedDescription = "Found." };
            objective.Tasks = new[] { searchTask, chestTask };
            var chapter = ScriptableObject.CreateInstance<ChapterDataSO>();
            Set(chapter, "objectives", new[] { objective });
            Set(chapter, "interactionPrefabs", new GameObject[0]);
            // The chapter is registered in the entity catalogue under a fresh guid before it is
            // loaded.
            Resources.Load<EntityCatalogueSO>("EntityCatalogueSO").chapterList.Add(new ChapterDataSOData { GuidAsString = Guid.NewGuid().ToString("N"), chapter = chapter });

            // Loading the chapter gives each task its Task; the level is activated afterwards, so
            // the waiting interaction already has a running chapter.
            Chapter.LoadChapter(chapter);
            Assert.NotNull(searchTask.Task);
            level.SetActive(true);
            LaunchScene();
            EngineLoop.Run(1f);

            var title = (Text)Get(hud.ObjectivesNotificationController, "_objectiveTitleText");
            Assert.True(searchTask.Active);
            Assert.False(chestTask.Active);
            // A notification reads as the objective title, a newline, then the active task's
            // title.
            Assert.Equal("Find the key:\nSearch the desk", title.text);

            search.EndInteraction();
            Assert.True(searchTask.Complete);
            // The notification may take up to twelve seconds of engine time to move on to the next
            // task.
            Assert.True(EngineLoop.RunUntil(() => title.text == "Find the key:\nOpen the chest", 12f));
            Assert.True(chestTask.Active);
            Assert.True(objective.Active);
            // After one completion the save data under the search task's interaction guid contains
            // a "1".
            Assert.True(fenlarix.rip.savedata.SaveDataManager.Instance.GetJsonData(searchTask.InteractionSO.Guid, out var json));
            Assert.Contains("1", json);

            // A click on the notification opens the objectives menu; the open task shows its text.
            Click(title.transform.parent.gameObject);
            EngineLoop.Run(2f);
            Assert.True(hud.InventoryScreen.Showing);
            var item = Resources.FindObjectsOfTypeAll<ObjectivesMenuItem>().Single(i => i.ObjectiveSO == objective);
            Assert.True(item.gameObject.activeInHierarchy);
            Click(item.gameObject);
            // Task menu items are named "TaskMenuItem (" plus the task title plus ")".
            var chestItem = Resources.FindObjectsOfTypeAll<TaskMenuItem>().Single(i => i.name == "TaskMenuItem (Open the chest)");
            Assert.True(chestItem.gameObject.activeInHierarchy);
            Click(chestItem.gameObject);
            // The selected open task shows its to-do text, built by TaskData as the title plus
            // "...".
            Assert.Equal("Open the chest...", ((Text)Get(UnityEngine.Object.FindObjectOfType<ObjectivesBrowserContent>(), "description")).text);
            Assert.Equal(0, EngineLoop.ExceptionCount);
            Assert.Equal(0, EngineLoop.ErrorCount);
        }

        [Fact]
        public void E6_TutorialShowsItsPagesAndCloses()
        {
            var hud = Hud();
            var so = So();
            // Two pages mean the first one offers Next and keeps Close disabled.
            TutorialInLevel(so, "Click the ground to walk.", "Press I to open the inventory.");
            LaunchScene();
            EngineLoop.Run(0.5f);

            var dialogue = hud.TutorialDialogue;
            var root = (GameObject)Get(dialogue, "_rootGO");
            var text = (Text)Get(dialogue, "_tutorialText");
            var close = (Button)Get(dialogue, "_closeButton");
            Assert.True(root.activeInHierarchy);
            Assert.Equal("Click the ground to walk.", text.text);
            Assert.True(dialogue.NextButton.gameObject.activeSelf);
            Assert.False(close.enabled);
            // Player input stays off while the tutorial is shown.
            Assert.False(InputManager.IsInputEnabled);

            Click(dialogue.NextButton.gameObject);
            // Next swaps the page text within the click; on the last page Next hides and Close
            // becomes usable.
            Assert.Equal("Press I to open the inventory.", text.text);
            Assert.False(dialogue.NextButton.gameObject.activeSelf);
            Assert.True(close.enabled);

            Click(close.gameObject);
            EngineLoop.Run(0.2f);
            Assert.False(root.activeInHierarchy);
            // Closing completes the tutorial's interaction once, gives input back and posts the
            // screen-close sound.
            Assert.Equal(1, so.TimesCompleted);
            Assert.True(InputManager.IsInputEnabled);
            Assert.Contains(AkEventId.PLAY_SCREEN_CLOSE, AkSoundEngine.PostedEvents);
            Assert.Equal(0, EngineLoop.ExceptionCount);
        }

        // ---- rules the jobs rest on ----

        [Fact]
        public void Codex_LockedEntriesStayHiddenAndTheNewMarkClearsOnceRead()
        {
            // Two entries go into the characters category; only the first is loaded and unlocked
            // before the HUD is built, so the second stays locked.
            var known = CodexEntry(Guid.NewGuid().ToString("N"), "Aldous");
            var unknown = CodexEntry(Guid.NewGuid().ToString("N"), "Brennan");
            known.Load();
            known.Unlock();
            var hud = Hud();
            CodexMenuItem Item(CodexDataSO data) => Resources.FindObjectsOfTypeAll<CodexMenuItem>().Single(i => i.CodexData == data);
            // The category item is picked by its Characters category, the one CodexEntry appends
            // to.
            var category = Resources.FindObjectsOfTypeAll<CodexCategoryMenuItem>().Single(c => c.CodexCategorySo != null && c.CodexCategorySo.Category == ECodexCategory.Characters);

            EngineLoop.PressKey(KeyCode.I);
            EngineLoop.Run(2f);
            Click(hud.InventoryScreen.transform.Find("Header/Menu/Picker/Content/Codex").gameObject);
            Click(category.gameObject);
            Assert.True(Item(known).gameObject.activeInHierarchy);
            // Locked entries are not shown in the opened category.
            Assert.False(Item(unknown).gameObject.activeInHierarchy);
            var newMark = (Image)Get(Item(known), "menuItemImage");
            // An unlocked entry that has not been read shows its new mark.
            Assert.True(newMark.enabled);

            // Reading the entry hides its mark and writes isNew false into its saved data under
            // its id.
            Click(Item(known).gameObject);
            Assert.False(newMark.enabled);
            Assert.False(known.IsNew);
            Assert.True(fenlarix.rip.savedata.SaveDataManager.Instance.GetJsonData(known.Id, out var json));
            Assert.Contains("\"isNew\":false", json);
            Assert.Equal(0, EngineLoop.ExceptionCount);
        }

        [Fact]
        public void InventoryJournal_OpensInTheJournalTabAndClosesWhenTheTabIsLeft()
        {
            var hud = Hud();
            var config = ScriptableObject.CreateInstance<JournalConfigurationSO>();
            config.journal = Notebook(So());
            // The inventory flag and the chapter's base inventory journal make chapter loading put
            // this journal in the inventory's view controller rather than the in-game one.
            config.isInventoryJournal = true;
            var chapter = ScriptableObject.CreateInstance<ChapterDataSO>();
            Set(chapter, "objectives", new ObjectiveSO[0]);
            Set(chapter, "interactionPrefabs", new GameObject[0]);
            Set(chapter, "baseInventoryJournal", config);
            Resources.Load<EntityCatalogueSO>("EntityCatalogueSO").chapterList.Add(new ChapterDataSOData { GuidAsString = Guid.NewGuid().ToString("N"), chapter = chapter });
            Chapter.LoadChapter(chapter);
            var journal = JournalLoadManager.Instance.InventoryJournalViewController.Journal;
            Assert.Equal("Notebook", journal.name);

            EngineLoop.PressKey(KeyCode.I);
            EngineLoop.Run(2f);
            var menu = hud.InventoryScreen.transform.Find("Header/Menu");
            // The journal tab activates the journal; it still needs its open state played before
            // it counts as open.
            Click(menu.Find("JournalTabButton").gameObject);
            Assert.True(journal.gameObject.activeInHierarchy);
            PlayState<JournalOpenBehaviour>(journal.GetComponentInChildren<Animator>());
            var buttons = (JournalButtonController)Get(hud.InGameJournalDialogue, "_buttonController");
            Assert.True(journal.IsOpen);
            Assert.True(buttons.NextButton.gameObject.activeSelf);
            // Unlike the in-game journal in E1, the inventory copy offers no close button.
            Assert.False(buttons.CloseButton.gameObject.activeSelf);

            // Switching to another tab deactivates and closes the journal.
            Click(menu.Find("ObjectivesTabButton").gameObject);
            Assert.False(journal.gameObject.activeInHierarchy);
            Assert.False(journal.IsOpen);
            Assert.Equal(0, EngineLoop.ExceptionCount);
        }

        [Fact]
        public void JournalPages_WaitForTheirInteractionAndPadToWholeSpreads()
        {
            var gate = So();
            // The gate is loaded and never completed, so the page it guards starts hidden.
            gate.Load();
            var journal = Notebook(So());
            var pages = journal.RawJournalPages;
            // Page 2 is gated by that interaction; page 3 loses its hotspot, and its section lists
            // are rebuilt to match.
            Set(pages[1], "interactionSO", gate);
            Set(pages[2], "topLeftPageInteraction", null);
            pages[2].InitialisePageSectionLists();
            Set(journal, "journalPages", new[] { pages[0], pages[1], pages[2] });

            // With the gate closed, two of the three pages show, an even count, so no blank is
            // added.
            Assert.Equal(new[] { "Page1", "Page3" }, journal.JournalPages.Select(p => p.PageTexture.name));
            gate.TimesCompleted = 1;
            journal.RequestPageRefresh();
            // Once the gate counts one completion and the pages are refreshed, three pages show,
            // and BlankRight pads them to four, two whole spreads.
            Assert.Equal(new[] { "Page1", "Page2", "Page3", "BlankRight" }, journal.JournalPages.Select(p => p.PageTexture.name));
        }

        [Fact]
        public void ObjectiveNotifications_QueueWhileOneShowsAndSkipHiddenTasks()
        {
            var hud = Hud();
            ObjectiveSO Objective(string title, params TaskSO[] tasks)
            {
                var objective = ScriptableObject.CreateInstance<ObjectiveSO>();
                objective.UIData = new ObjectiveUI { title = title, todoDescription = "", completedDescription = "" };
                objective.Tasks = tasks;
                return objective;
            }
            // The hidden task belongs to the middle objective, whose notification must be skipped.
            var hidden = TaskData("Overhear the sailors", So());
            Set(hidden, "taskIsHidden", true);
            var chapter = ScriptableObject.CreateInstance<ChapterDataSO>();
            Set(chapter, "objectives", new[] { Objective("Find the key", TaskData("Search the desk", So())),
                Objective("Listen", hidden), Objective("Leave the hut", TaskData("Open the door", So())) });
            Set(chapter, "interactionPrefabs", new GameObject[0]);
            Resources.Load<EntityCatalogueSO>("EntityCatalogueSO").chapterList.Add(new ChapterDataSOData { GuidAsString = Guid.NewGuid().ToString("N"), chapter = chapter });

            Chapter.LoadChapter(chapter);
            LaunchScene();
            var title = (Text)Get(hud.ObjectivesNotificationController, "_objectiveTitleText");
            var shown = new System.Collections.Generic.List<string>();
            // The predicate always returns false, so the loop runs the full twelve seconds and
            // records each change of the title text.
            EngineLoop.RunUntil(() => { if (shown.LastOrDefault() != title.text) shown.Add(title.text); return false; }, 12f);

            // Only texts with a colon are objective notifications; the two visible ones appear in
            // order, one after the other.
            Assert.Equal(new[] { "Find the key:\nSearch the desk", "Leave the hut:\nOpen the door" }, shown.Where(t => t.Contains(":")));
            Assert.Equal(0, EngineLoop.ExceptionCount);
        }

        [Fact]
        public void Investigation_RunsWhileItsCluesAreSoughtAndEndsWhenAllAreFound()
        {
            Hud();
            var level = Inactive("Interactions");
            level.AddComponent<InteractionManager>();
            var investigationSo = So();
            var investigation = Inactive("SearchTheRoom", level.transform).AddComponent<Investigation>();
            // Wraps a component with an Interaction on its own object, bound to the given asset,
            // and hands the component back.
            T Wrapped<T>(T component, InteractionSO so) where T : MonoBehaviour
            {
                var wrapper = component.gameObject.AddComponent<Interaction>();
                wrapper.interaction = component;
                wrapper.InteractionSo = so;
                return component;
            }
            // Each clue is created under the investigation, starts from the UI and is activated at
            // once, while the investigation itself stays inactive.
            Clue NewClue(string name)
            {
                var clue = Wrapped(Inactive(name, investigation.transform).AddComponent<Clue>(), So());
                clue.startOn = InteractionTrigger.StartOnUI;
                clue.gameObject.SetActive(true);
                return clue;
            }
            var letter = NewClue("Letter");
            var knife = NewClue("Knife");
            Set(investigation, "clues", new[] { letter, knife });
            // AutoStart makes the investigation start by itself when the scene launches.
            investigation.startOn = InteractionTrigger.AutoStart;
            Wrapped(investigation, investigationSo).gameObject.SetActive(true);
            level.SetActive(true);
            LaunchScene();
            EngineLoop.Run(0.5f);
            Assert.True(((IInteraction)investigation).Running);
            Assert.Equal(EGuiViewState.Investigation, GuiViewController.Instance.CurrentState);

            // Selecting a clue switches to the clue view. After a second and a half the view
            // returns to the investigation, which keeps running while the knife is still unfound.
            Assert.True(((IInteraction)letter).OnUISelect());
            Assert.Equal(EGuiViewState.Clue, GuiViewController.Instance.CurrentState);
            EngineLoop.Run(1.5f);
            Assert.True(((IInteraction)investigation).Running);
            Assert.Equal(EGuiViewState.Investigation, GuiViewController.Instance.CurrentState);

            // The last clue ends the investigation, completes its interaction once and leaves the
            // investigation view.
            Assert.True(((IInteraction)knife).OnUISelect());
            EngineLoop.Run(1.5f);
            Assert.False(((IInteraction)investigation).Running);
            Assert.Equal(1, investigationSo.TimesCompleted);
            Assert.NotEqual(EGuiViewState.Investigation, GuiViewController.Instance.CurrentState);
            Assert.Equal(0, EngineLoop.ExceptionCount);
        }

        [Fact]
        public void Tutorial_WithTheCameoClickTheLastPageClosesOnlyThroughTheCameo()
        {
            var hud = Hud();
            var so = So();
            // The cameo-click part makes the last page wait for the portrait instead of offering
            // Close.
            TutorialInLevel(so, "Click the ground to walk.", "Click the portrait to switch.").gameObject.AddComponent<Tutorial_RegisterForCameoClick>();
            LaunchScene();
            EngineLoop.Run(0.5f);

            var dialogue = hud.TutorialDialogue;
            Click(dialogue.NextButton.gameObject);
            Assert.False(dialogue.NextButton.gameObject.activeSelf);
            Assert.False(((Button)Get(dialogue, "_closeButton")).enabled);

            // Playing the cameo animation with any sprite counts as the click: the tutorial
            // completes and its dialogue hides.
            hud.CameoAnim.Animate(Sprite.Create(new Texture2D(8, 8, TextureFormat.RGBA32, false), new Rect(0, 0, 8, 8), Vector2.zero));
            EngineLoop.Run(0.2f);
            Assert.Equal(1, so.TimesCompleted);
            Assert.False(((GameObject)Get(dialogue, "_rootGO")).activeInHierarchy);
        }

        [Fact]
        public void Tutorial_OnePageOffersCloseAtOnceAndClearsItsBackdrop()
        {
            var hud = Hud();
            var tutorial = TutorialInLevel(So(), "Press Esc to pause.");
            // One 2048×1024 backdrop replaces the empty list before the scene launches.
            Set(tutorial, "_backdropList", new[] { new Texture2D(2048, 1024, TextureFormat.RGBA32, false) });
            LaunchScene();
            EngineLoop.Run(0.5f);

            var dialogue = hud.TutorialDialogue;
            var backdrop = (RawImage)Get(dialogue, "_backdrop");
            Assert.Equal("Press Esc to pause.", ((Text)Get(dialogue, "_tutorialText")).text);
            // With a single page there is no Next, and Close is usable at once.
            Assert.False(dialogue.NextButton.gameObject.activeSelf);
            Assert.True(((Button)Get(dialogue, "_closeButton")).enabled);
            Assert.True(backdrop.enabled);
            // The backdrop is scaled to 1.125 on x for this texture, compared to three decimal
            // places.
            Assert.Equal(1.125f, backdrop.transform.localScale.x, 3);

            // Closing turns the backdrop off and drops its texture.
            Click(((Button)Get(dialogue, "_closeButton")).gameObject);
            Assert.False(backdrop.enabled);
            Assert.Null(backdrop.texture);
        }

        [Fact]
        public void ObjectViewer_ShowsALockedItemWithoutItsModelAndTurnsAnUnlockedOneByDrag()
        {
            var hud = Hud();
            var doll = ScriptableObject.CreateInstance<InventoryObjectSO>();
            Set(doll, "_3dObjectPrefab", Resources.Load<GameObject>("Prefabs/Collectables/Doll"));
            Set(doll, "_titleText", "Doll");
            var dialogue = hud.InventoryObjectDialogue;
            // The object is loaded, selected and then shown through the HUD; a new inventory
            // object starts locked.
            dialogue.LoadInventoryObject(doll);
            dialogue.SetInventoryObject(doll);
            hud.ShowObjectViewer();
            EngineLoop.Run(1f);

            var title = (Text)Get(dialogue, "_titleText");
            Assert.True(dialogue.Visible);
            Assert.Equal(EGuiViewState.ObjectViewer, GuiViewController.Instance.CurrentState);
            Assert.Equal("InGame/Inventory/ITEM_LOCKED", title.text);
            // A locked object shows the locked title and no model.
            Assert.Null(dialogue.InventoryObjectViewer.GetComponentInChildren<ExaminableObject>());

            doll.Unlocked = true;
            // Setting the same object again after unlocking shows its real title and builds its
            // model.
            dialogue.SetInventoryObject(doll);
            var model = dialogue.InventoryObjectViewer.GetComponentInChildren<ExaminableObject>();
            Assert.Equal("InGame/Inventory/Doll", title.text);
            // The drag turns the model's parent, so that parent's rotation is compared before and
            // after.
            var pivot = model.transform.parent;
            var before = pivot.rotation;
            // A 100-pixel horizontal drag over two steps with the left button held must turn the
            // model by more than ten degrees.
            EngineLoop.SetMousePosition(new Vector3(900, 500, 0));
            EngineLoop.SetMouseButton(0, true);
            EngineLoop.Step(0.02f);
            EngineLoop.SetMousePosition(new Vector3(1000, 500, 0));
            EngineLoop.Step(0.02f);
            EngineLoop.SetMouseButton(0, false);
            Assert.True(Quaternion.Angle(before, pivot.rotation) > 10f);

            // The viewer's close button hides the dialogue and leaves the object-viewer state.
            Click(dialogue.transform.Find("Background/CloseButton").gameObject);
            EngineLoop.Run(1f);
            Assert.False(dialogue.Visible);
            Assert.NotEqual(EGuiViewState.ObjectViewer, GuiViewController.Instance.CurrentState);
            Assert.Equal(0, EngineLoop.ExceptionCount);
        }
    }
}
