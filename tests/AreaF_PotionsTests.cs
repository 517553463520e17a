/*
 * Tests for the potion minigames. One group runs the V1 and V2 potion stages inside an encounter
 * through the scene's HUD panel. The other runs the stand-alone follow-recipe game and the
 * UI-version shop. Helpers build assets and UI objects, fill private fields by name through Set,
 * activate them and drive frames with EngineLoop.Step or Run. Tests then click UI objects and
 * assert on the text shown or on which waiting stage is running. Random.InitState seeds fix what
 * the games draw, so exact names and prices can be asserted, and every test ends by checking that
 * the engine loop logged no exceptions or errors.
 */
using System;
using System.Linq;
using fenlarix.rip;
using fenlarix.rip.ui;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Area F: the potion games (encounter stages V1/V2 with the HUD panel, follow-recipe, UI version).</summary>
    public class AreaF_PotionsTests : EngineTest
    {
        // The listener list is static, as in the game: a stage left over from another test must not hear clicks.
        public AreaF_PotionsTests() { PotionEventManager.RemoveAllListeners(); }

        /// <summary>
        /// Builds a named ingredient asset. What the effects array means depends on the stage: V1
        /// reads four per-effect amounts, while the V2 summary reads the first two values as kind
        /// and strength.
        /// </summary>
        static PotionIngredientDataSO Ingredient(string name, params int[] effects)
        {
            var so = Asset<PotionIngredientDataSO>(name);
            Set(so, "ingredientName", name);
            Set(so, "potencyEffects", effects);
            return so;
        }

        /// <summary>
        /// Reads the text the player currently sees, so assertions compare on-screen strings rather
        /// than internal state.
        /// </summary>
        static string Shown(Text text) => text.text;

        /// <summary>
        /// Passing asserts are not enough: any exception or logged error counted by the engine loop
        /// during the test fails it here.
        /// </summary>
        static void AssertClean() => Assert.Equal(0, EngineLoop.ExceptionCount + EngineLoop.ErrorCount);

        // ---- encounter stages with the HUD potions panel ----

        static PotionsUI Panel => HUD.Instance.PotionsUI;
        /// <summary>
        /// Tests use 3 for Done, 4 for Prev and 5 for Next, and expect 1 to be hidden in V2; a
        /// missing path fails as a null dereference on gameObject.
        /// </summary>
        static GameObject Action(int n) => Panel.transform.Find("Actions/Action" + n).gameObject;
        /// <summary>
        /// activeInHierarchy also counts the panel as hidden when a parent is inactive.
        /// </summary>
        static bool PanelShown => Panel.gameObject.activeInHierarchy;

        /// <summary>The ingredient slot showing this name, or null.</summary>
        static GameObject Slot(string name) => Enumerable.Range(1, 4).Select(i => Panel.transform.Find("Ingredients/Ingredient" + i))
            .FirstOrDefault(t => Shown(t.Find("Name").GetComponent<Text>()) == name)?.gameObject;

        /// <summary>The slot showing this ingredient, scrolling the V2 window with Next (slot 5) or Prev (slot 4).</summary>
        static GameObject Pick(string name)
        {
            // In V1 the four ingredients fit the four slots, so no click happens. In V2 five
            // ingredients share four slots: Next is clicked only when the name is not visible, and
            // Prev only when it is still missing afterwards. The last Slot call can still return
            // null.
            if (Slot(name) == null) Click(Action(5));
            if (Slot(name) == null) Click(Action(4));
            return Slot(name);
        }

        /// <summary>An interaction stage that waits a minute: its running shows the encounter routed there.</summary>
        static StageSequenceSO Wait(string name, out InteractionSO so)
        {
            // The DelayInteraction type is loaded by name from the Game assembly and wrapped with
            // an InteractionSO that the out parameter returns.
            var delay = Wrapped<MonoBehaviour>(name, out so, Type.GetType("fenlarix.rip.DelayInteraction, Game"));
            // CustomStart keeps the stage idle until the encounter routes to it, so a running
            // stage proves the route was taken.
            Set(delay, "startOn", InteractionTrigger.CustomStart);
            // A 60 s end delay outlasts every Run in these tests (at most 5.1 s), so the stage is
            // still running when it is checked.
            Set(delay, "interactionEndDelay", 60f);
            delay.gameObject.SetActive(true);
            // The config and stage assets make this interaction a plain Interaction-type stage
            // that the director can route to by its StageSequenceSO.
            var config = Asset<EncounterStageConfigDataInteractionSO>(name + "Config");
            config.data = new EncounterStageConfigDataInteraction { interaction = so };
            var stage = Asset<StageSequenceSO>(name);
            stage.data = new StageSequenceData { stageType = EncounterStageType.Interaction, configDataSO = config };
            return stage;
        }

        static bool Running(IInteraction i) => i.Running;
        /// <summary>
        /// An InteractionSO is checked through the interaction it holds, cast to IInteraction.
        /// </summary>
        static bool Running(InteractionSO so) => Running((IInteraction)so.Interaction.interaction);

        /// <summary>
        /// The scene's HUD and an encounter whose head is the potion stage, started as its trigger would;
        /// a Best, Intermediate or timed-out (lose B) result leads to a waiting stage of that name.
        /// </summary>
        static EncounterDirector StartEncounter(StageSequenceSO head, out InteractionSO best, out InteractionSO intermediate, out InteractionSO timeout)
        {
            // The scene must already provide the HUD; without it the panel lookups fail, so this
            // fails first with a clear assert.
            Assert.NotNull(HUD.Instance);
            // The GUI controller is initialised and one frame is stepped before the encounter
            // exists.
            GuiViewController.Instance.Initialise();
            EngineLoop.Step(0.02f);
            // The director data names the potion stage as the head and maps the Best and
            // Intermediate win results to their waiting stages.
            var dataSO = Asset<EncounterDirectorDataSO>("BrewEncounter");
            dataSO.data = new EncounterDirectorData
            {
                sequenceHead = head, onEndWinBest = Wait("Best", out best), onEndWinIntermediate = Wait("Intermediate", out intermediate)
            };
            // The timeout route hangs on the head stage's onLoseB, not on the director data, so a
            // potion stage that runs out of time leads to TooSlow.
            head.data.onLoseB = Wait("TooSlow", out timeout);
            var director = Wrapped<EncounterDirector>("Brewing", out _);
            Set(director, "dataSO", dataSO);
            // The empty trigger list means starting the sequence fires nothing else.
            Set(director, "triggerOnSequenceStart", new MonoBehaviour[0]);
            director.startOn = InteractionTrigger.CustomStart;
            director.gameObject.SetActive(true);
            // Awake and initialise are called by hand, in that order, before the custom start
            // below.
            var io = director.GetComponent<InteractableObject>();
            io.OnAwake();
            io.OnInitialise();
            // OnCustomStart must report that it started, or the remaining asserts would test an
            // idle director.
            Assert.True(((IInteraction)director).OnCustomStart());
            // Half a second of frames lets the head stage open the potions panel.
            EngineLoop.Run(0.5f);
            return director;
        }

        /// <summary>A V1 stage: four single-effect ingredients; from plain water, stage 1's draught is Mind 2 + Body 1.</summary>
        static StageSequenceSO PotionStage(float timePerRound)
        {
            // Round 0 targets Water (all zero) and round 1 targets Draught (2, 1, 0, 0). The
            // presentation result maps stage 1 to EncounterEnd_Best, so hitting Draught leads to
            // the Best route.
            var config = Asset<EncounterStageConfigDataPotionSO>("BrewConfig");
            config.data = new EncounterStageConfigDataPotion
            {
                timePerRound = timePerRound,
                rawIngredients = new[] { Ingredient("Mandrake", 1, 0, 0, 0), Ingredient("Nightshade", 0, 1, 0, 0),
                                         Ingredient("Wolfsbane", 0, 0, 1, 0), Ingredient("Hemlock", 0, 0, 0, 1) },
                gameRoundTargetCompounds = new[] { Ingredient("Water", 0, 0, 0, 0), Ingredient("Draught", 2, 1, 0, 0) },
                presentationResults = new[] { new PresentationResult { stageNumber = 1, result = eEncounterStageResult.EncounterEnd_Best } }
            };
            var stage = Asset<StageSequenceSO>("Brew");
            stage.data = new StageSequenceData { stageType = EncounterStageType.Potion, configDataSO = config };
            return stage;
        }

        /// <summary>A V2 stage: (kind, strength) ingredients, five for four slots; the tonic needs potency 1 from balance 0.</summary>
        static StageSequenceSO PotionV2Stage(float timePerRound, int wiggleRoom)
        {
            // The asset is of the V2 config type, but it holds the same
            // EncounterStageConfigDataPotion data class as V1. potencyPointsWiggleRoom carries the
            // tolerance.
            var config = Asset<EncounterStageConfigDataPotionV2SO>("BalanceConfig");
            config.data = new EncounterStageConfigDataPotion
            {
                timePerRound = timePerRound,
                potencyPointsWiggleRoom = wiggleRoom,
                rawIngredients = new[] { Ingredient("Spark", 2, 1, 0, 0), Ingredient("Lye", 1, 8, 0, 0), Ingredient("Potash", 1, 7, 0, 0),
                                         Ingredient("Vinegar", 0, 3, 0, 0), Ingredient("Salt", 3, 1, 0, 0) },
                gameRoundTargetCompounds = new[] { Ingredient("Tonic", 1, 0, 0, 0) }
            };
            var stage = Asset<StageSequenceSO>("Balance");
            stage.data = new StageSequenceData { stageType = EncounterStageType.PotionV2, configDataSO = config };
            return stage;
        }

        [Fact]
        public void F1_PotionStageBrewsToTheTargetAndTheEncounterTakesTheResult()
        {
            // 60 s per round keeps the timeout route out of reach.
            StartEncounter(PotionStage(60f), out var best, out _, out _);
            Assert.True(PanelShown);
            Assert.Equal("Done", Shown(Action(3).transform.Find("Text").GetComponent<Text>()));

            // Mandrake (1,0,0,0) twice plus Nightshade (0,1,0,0) sums to (2,1,0,0), exactly the
            // Draught target.
            Click(Slot("Mandrake"));
            Click(Slot("Mandrake"));
            Click(Slot("Nightshade"));
            Click(Action(3));
            EngineLoop.Run(0.5f);

            // A submitted match closes the panel and starts the Best waiting stage.
            Assert.False(PanelShown);
            Assert.True(Running(best));
            AssertClean();
        }

        [Fact]
        public void F2_PotionV2StageBalancesThePotionAndTheEncounterTakesTheResult()
        {
            // A tolerance of 1 is given, though this mix is expected to land exactly on the
            // target.
            StartEncounter(PotionV2Stage(60f, 1), out var best, out _, out _);
            Assert.True(PanelShown);
            // V2 hides action 1, which the V1 panel shows.
            Assert.False(Action(1).activeSelf);
            Assert.Equal("Done", Shown(Action(3).transform.Find("Text").GetComponent<Text>()));

            Click(Pick("Spark"));     // potency 1, balance pushed to -8
            Click(Pick("Lye"));       // alkaline 8 brings it back to 0
            EngineLoop.Run(1f);
            Click(Action(3));
            EngineLoop.Run(0.5f);

            Assert.False(PanelShown);
            Assert.True(Running(best));
            AssertClean();
        }

        [Fact]
        public void PotionV2_AShortReagentListLeavesTheRestEmptyAndHintsShowDuringTheRound()
        {
            var stage = PotionV2Stage(60f, 1);
            var config = ((EncounterStageConfigDataPotionV2SO)stage.data.configDataSO).data;
            // With only Spark and Lye left, two of the four slots show no ingredient, and no
            // scrolling is needed.
            config.rawIngredients = config.rawIngredients.Take(2).ToArray();      // Spark and Lye for four slots
            // With hints on from the start, the first click already raises the message
            // notification.
            config.showHintsFromStart = true;
            StartEncounter(stage, out var best, out _, out _);
            Assert.True(PanelShown);
            Assert.Equal("", Shown(Panel.transform.Find("Ingredients/Ingredient4/Name").GetComponent<Text>()));

            Click(Slot("Spark"));
            var hint = HUD.Instance.MessageNotificationController;
            // The private _messageTitleText field is read through Get, and its Text must show
            // Activator after Spark is clicked.
            Assert.Equal("Activator", Shown((Text)Get(hint, "_messageTitleText")));
            Assert.True(hint.transform.Find("Panel").gameObject.activeInHierarchy);
            Click(Slot("Lye"));
            EngineLoop.Run(1f);
            Click(Action(3));
            EngineLoop.Run(0.5f);
            Assert.True(Running(best));
            AssertClean();
        }

        /// <summary>
        /// Three cases: V1 with one Mind more than the target fails, and V2 Spark plus Potash is
        /// accepted with tolerance 1 but not with tolerance 0.
        /// </summary>
        [Theory]
        [InlineData(false, 0, "Mandrake,Mandrake,Mandrake,Nightshade", null)]  // one Mind over: V1 allows none
        [InlineData(true, 1, "Spark,Potash", "Intermediate")]                 // balance -1 within a tolerance of 1
        [InlineData(true, 0, "Spark,Potash", null)]                           // ... but not within 0
        public void PotionStages_ASubmitIsJudgedAgainstTheTargetWithinItsTolerance(bool v2, int wiggleRoom, string picks, string route)
        {
            // 60 s per round, so only the submission decides the route.
            var director = StartEncounter(v2 ? PotionV2Stage(60f, wiggleRoom) : PotionStage(60f), out var best, out var intermediate, out _);
            // Pick serves both versions: V1 names are found without scrolling.
            foreach (var name in picks.Split(',')) Click(Pick(name));
            Click(Action(3));
            EngineLoop.Run(0.5f);

            Assert.False(PanelShown);
            // None of the three cases is exact, so Best never runs.
            Assert.False(Running(best));
            Assert.Equal(route == "Intermediate", Running(intermediate));
            // When no route is taken, the director itself is expected to have stopped.
            Assert.Equal(route != null, Running(director));
            AssertClean();
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void PotionStages_RunningOutOfTimeTakesTheTimeoutRoute(bool v2)
        {
            // A 2 s round: StartEncounter already spent 0.5 s, and the 2 s Run below takes the
            // total past the limit.
            StartEncounter(v2 ? PotionV2Stage(2f, 1) : PotionStage(2f), out _, out _, out var timeout);
            // One pick leaves the round unfinished, so only the clock can end it.
            Click(Pick(v2 ? "Spark" : "Mandrake"));
            Assert.True(PanelShown);
            EngineLoop.Run(2f);

            Assert.False(PanelShown);
            // Running out of time is a lose-B result, which leads to the TooSlow waiting stage.
            Assert.True(Running(timeout));
            AssertClean();
        }

        // ---- the stand-alone potion games ----

        /// <summary>An active UI object with T and, per named field, a child Text assigned to it.</summary>
        static T Widget<T>(string name, params string[] textFields) where T : Component
        {
            var go = new GameObject(name);
            // The RectTransform is added before T, so the widget is a UI object from its first
            // component on.
            go.AddComponent<RectTransform>();
            var widget = go.AddComponent<T>();
            foreach (var field in textFields)
            {
                var child = new GameObject(field);
                child.transform.SetParent(go.transform, false);
                // Each child Text is assigned to the widget field named the same as the child.
                Set(widget, field, child.AddComponent<Text>());
            }
            return widget;
        }

        /// <summary>A child button, with its label on the button's own object.</summary>
        static Button AddButton(Component parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            // The label sits on the button's own object, so a search for Text on the button finds
            // it first.
            go.AddComponent<Text>();
            return go.AddComponent<Button>();
        }

        /// <summary>The test menu as its scene holds it: a slider and label per setting, woken and started.</summary>
        static TEST_PotionGameSelectionMenu Menu()
        {
            // The menu is built inactive so its fields are filled before activation, and the step
            // after activation runs its start.
            var menu = Inactive("PotionGameSelect").AddComponent<TEST_PotionGameSelectionMenu>();
            foreach (var setting in new[] { "Synesthesia", "MaxPotency", "StartPotency", "RecipeDescription", "RecipeSteps" })
            {
                var slider = new GameObject(setting).AddComponent<Slider>();
                slider.transform.SetParent(menu.transform, false);
                // MaxPotency and StartPotency sliders run from 1 to 4; the other three run from 0
                // to 4.
                slider.minValue = setting.EndsWith("Potency") ? 1 : 0;
                slider.maxValue = 4;
                // Slider and label go to fields named after the setting with Slider and
                // SliderLabel appended.
                Set(menu, setting + "Slider", slider);
                Set(menu, setting + "SliderLabel", new GameObject(setting + "Label").AddComponent<Text>());
            }
            menu.gameObject.SetActive(true);
            EngineLoop.Step(0.02f);
            return menu;
        }

        static string Label(TEST_PotionGameSelectionMenu menu, string setting) => Shown((Text)Get(menu, setting + "SliderLabel"));

        static FlaskUI Flask(string name)
        {
            var flask = Widget<FlaskUI>(name, "title", "emptyLabel");
            // The order matters: index 2 is Sell, which the follow-recipe test clicks.
            flask.buttons = new[] { AddButton(flask, "Store"), AddButton(flask, "Spare"), AddButton(flask, "Sell") };
            return flask;
        }

        /// <summary>The follow-recipe game as its scene holds it, started with the given random seed.</summary>
        static Canvas FollowRecipe(int seed)
        {
            var canvas = new GameObject("Canvas").AddComponent<Canvas>();
            var game = Inactive("FollowRecipe").AddComponent<PotionGame_FollowRecipe>();
            game.canvas = canvas;
            game.ingredientButtonTemplate = Widget<IngredientButtonUI>("IngredientButton", "title");
            AddButton(game.ingredientButtonTemplate, "Add");
            game.RecipeCardUITemplate = Widget<RecipeCardUI>("RecipeCard", "title", "steps");
            game.FlaskUITemplate = Flask("Flask");
            // The field names CruicbleUITemplate and discoveryTempate are used as they stand.
            game.CruicbleUITemplate = Flask("Crucible");
            game.discoveryTempate = Widget<FormulaDiscoveredUI>("Discovered", "title", "formulaClassLabel");
            game.gameObject.SetActive(true);
            // The seed is set after activation and before the first step, so every draw on that
            // step repeats for a given seed.
            UnityEngine.Random.InitState(seed);
            EngineLoop.Step(0.02f);
            return canvas;
        }

        [Fact]
        public void F3_FollowRecipeGameTakesTheMenusSettingsAndItsRecipeCanBeFollowed()
        {
            var menu = Menu();
            Assert.Equal("1", Label(menu, "MaxPotency"));
            Assert.Equal("FillInBlanks", Label(menu, "RecipeSteps"));
            // StartGame(6) switches to the potionTest scene after one step; the game is then built
            // by hand in the test scene.
            menu.StartGame(6);
            EngineLoop.Step(0.02f);
            Assert.Equal("potionTest", SceneManager.GetActiveScene().name);

            // Seed 4 draws Browning Solution with five potency-class-1 ingredients and the
            // three-step card asserted below.
            var canvas = FollowRecipe(4);
            var card = canvas.GetComponentInChildren<RecipeCardUI>();
            var crucible = canvas.GetComponentsInChildren<FlaskUI>().Single(f => f.name.StartsWith("Crucible"));
            // Finds the ingredient button whose title matches and clicks the Button under it.
            void Add(string name) => Click(canvas.GetComponentsInChildren<IngredientButtonUI>()
                .Single(b => Shown(b.title) == name).GetComponentInChildren<Button>().gameObject);
            Assert.Equal(5, canvas.GetComponentsInChildren<IngredientButtonUI>().Length);   // the commons of potency class 1
            Assert.Equal("Browning Solution", Shown(card.title));
            Assert.Contains("0. Oil of Almond + Lemon Verbina\n1. Oil of Almond + ?????\n2. Essence of Primrose + ?????", Shown(card.steps));

            Add("Oil of Almond");
            Add("Lemon Verbina");
            // Whatever the first step brewed becomes the name that fills step 1's blank on the
            // card.
            var first = Shown(crucible.title);
            Assert.Contains("1. Oil of Almond + " + first + "\n", Shown(card.steps));             // the blank is filled in
            Add("Oil of Almond");
            Add("Essence of Primrose");
            // Oil of Almond on top of the first result, then Essence of Primrose, completes the
            // recipe in the crucible.
            Assert.Equal("Browning Solution", Shown(crucible.title));
            Click(crucible.buttons[2].gameObject);                                               // sell: a new recipe

            // After selling, the crucible shows Flask again and a different recipe is on the card.
            Assert.Equal("Flask", Shown(crucible.title));
            Assert.NotEqual("Browning Solution", Shown(card.title));
            AssertClean();
        }

        [Theory]
        [InlineData(1, true, true)]
        [InlineData(2, true, false)]
        [InlineData(3, false, false)]
        public void FollowRecipe_TheMenusPresetDecidesWhatTheRecipeCardTells(int preset, bool description, bool steps)
        {
            // SetConfig is applied without StartGame, and the game built afterwards reads that
            // preset. Preset 1 gives description and steps, 2 only the description, 3 neither.
            Menu().SetConfig(preset);
            var card = FollowRecipe(4).GetComponentInChildren<RecipeCardUI>();

            // The description is recognised by the substring " compound." and the steps by
            // "Steps:".
            Assert.Equal(description, Shown(card.steps).Contains(" compound."));
            Assert.Equal(steps, Shown(card.steps).Contains("Steps:"));
            AssertClean();
        }

        /// <summary>The UI version as its scene holds it, started with the given random seed.</summary>
        static PotionGame_UIVersion PotionShop(int seed, out Canvas canvas)
        {
            canvas = new GameObject("Canvas").AddComponent<Canvas>();
            var game = Inactive("PotionShop").AddComponent<PotionGame_UIVersion>();
            game.canvas = canvas;
            game.ingredientButtonTemplate = Widget<IngredientButtonUI>("IngredientButton", "title");
            AddButton(game.ingredientButtonTemplate, "Add");
            game.targetConcoctionDisplayTemplate = Widget<TargetConcoctionUI>("Target", "title", "sellPrice");
            var potency = Widget<PotencyFieldUI>("Potency");      // a target's field shows its effect's icon and "+n"
            // Four textures named Effect0 to Effect3, so the test can tell which effect icon each
            // field shows.
            potency.potencyIcons = Enumerable.Range(0, 4).Select(i => (Texture)new Texture2D(4, 4, TextureFormat.RGBA32, false) { name = "Effect" + i }).ToList();
            foreach (var part in new[] { typeof(RawImage), typeof(Text) }) new GameObject(part.Name, part).transform.SetParent(potency.transform, false);
            // The field's Text starts as "?", so a shown "+n" proves the game wrote it.
            potency.GetComponentInChildren<Text>().text = "?";
            game.targetConcoctionDisplayTemplate.templatePotencyField = potency;
            game.currentConcoctionDisplayTemplate = Widget<CurrentConcoctionUI>("Current", "title");
            AddButton(game.currentConcoctionDisplayTemplate, "Sell");
            game.dataTemplate = Widget<PotionGameDataUI>("Data", "time", "reputation", "profit", "customer", "wealth", "influence");
            game.gameOverScreen = new GameObject("GameOver");
            // The restart button calls NewGame, the same call the scene makes.
            AddButton(game.gameOverScreen.AddComponent<RectTransform>(), "Restart").onClick.AddListener(game.NewGame);   // the scene's call
            // Here the seed is set before activation, so draws made on activation are seeded too.
            UnityEngine.Random.InitState(seed);
            game.gameObject.SetActive(true);
            EngineLoop.Step(0.02f);
            return game;
        }

        /// <summary>
        /// Clicks the Button under the current concoction display.
        /// </summary>
        static void Sell(Canvas canvas) => Click(canvas.GetComponentInChildren<CurrentConcoctionUI>().GetComponentInChildren<Button>().gameObject);

        [Fact]
        public void F4_UIVersionSellsAPotionMadeToTheTargetForItsPrice()
        {
            // Seed 2 gives the customer, reputation, two ingredient buttons, price and potency
            // fields asserted below.
            PotionShop(2, out var canvas);
            var data = canvas.GetComponentInChildren<PotionGameDataUI>();
            var target = canvas.GetComponentInChildren<TargetConcoctionUI>();
            var buttons = canvas.GetComponentsInChildren<IngredientButtonUI>();
            Assert.Equal("Old Lady Guthrie", Shown(data.customer));
            Assert.Equal("10", Shown(data.reputation));
            Assert.Equal(2, buttons.Length);
            var price = Shown(target.sellPrice);
            Assert.Equal("1d ¾", price);
            var fields = target.GetComponentsInChildren<PotencyFieldUI>();
            Assert.Equal(new[] { "+1", "+5" }, fields.Select(f => Shown(f.GetComponentInChildren<Text>())).ToArray());
            Assert.Equal(new[] { "Effect0", "Effect1" }, fields.Select(f => f.GetComponentInChildren<RawImage>().texture?.name).ToArray());

            // The player reads the target's potencies and picks the three additions that make it.
            var recipe = Enumerable.Range(0, 8).Select(n => new[] { n & 1, (n >> 1) & 1, (n >> 2) & 1 }).First(picks =>
            {
                // The candidate mix starts as an empty Ingredient and adds each picked button's
                // ingredient before IsAMatch compares it with the target.
                var mix = new Ingredient();
                foreach (var i in picks) mix.Add(buttons[i].Ingredient);
                return mix.IsAMatch(target.Ingredient);
            });
            // The chosen picks are clicked in the same order they were tested in.
            foreach (var i in recipe) Click(buttons[i].GetComponentInChildren<Button>().gameObject);
            Sell(canvas);
            EngineLoop.Run(0.1f);

            // The profit shown must equal the price read before the sale.
            Assert.Equal(price, Shown(data.profit));
            Assert.Equal("110", Shown(data.reputation));       // 0.1 + a full customer influence of 1
            AssertClean();
        }

        [Fact]
        public void PotionShop_SlowPoorSalesEndTheGameAndRestartBeginsAgain()
        {
            var game = PotionShop(2, out var canvas);
            var data = canvas.GetComponentInChildren<PotionGameDataUI>();
            // The shop starts with 8 on the time display.
            Assert.Equal("8", Shown(data.time));
            for (var sale = 0; sale < 2; sale++)
            {
                EngineLoop.Run(5.1f);          // the customer's time runs out: none is banked
                Sell(canvas);                  // an empty potion costs a customer's worth of time
                Assert.Equal("-", Shown(data.profit));         // ... and earns nothing
            }
            // One more frame lets the game react to its end.
            EngineLoop.Step(0.02f);

            Assert.True(game.gameOverScreen.activeSelf);
            // The include-inactive searches still find the hidden target and buttons.
            Assert.False(canvas.GetComponentInChildren<TargetConcoctionUI>(true).gameObject.activeSelf);
            Assert.All(canvas.GetComponentsInChildren<IngredientButtonUI>(true), b => Assert.False(b.gameObject.activeSelf));

            // Restart brings the target back and resets the time display to 8.
            Click(game.gameOverScreen.GetComponentInChildren<Button>().gameObject);
            EngineLoop.Step(0.02f);
            Assert.False(game.gameOverScreen.activeSelf);
            Assert.True(canvas.GetComponentInChildren<TargetConcoctionUI>().gameObject.activeSelf);
            Assert.Equal("8", Shown(data.time));
            AssertClean();
        }
    }
}
