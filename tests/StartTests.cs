using System.Linq;
using fenlarix.rip;
using fenlarix.rip.ui;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>Job A1: the start, through the start's own code.</summary>
    public class StartTests : EngineTest
    {
        [Fact]
        public void StartBringsUpTheSystemsBootScreenAndMainMenu()
        {
            FrontEndManager frontEnd = Host.Program.LoadFrontEndScene();
            EngineLoop.Run(4f);

            Assert.NotNull(Object.FindObjectOfType<StageCoordinator>());
            Assert.NotNull(Object.FindObjectOfType<SteamPlatform>());
            Assert.NotNull(Object.FindObjectOfType<ActorList>());
            Assert.NotNull(Object.FindObjectOfType<AchievementTracker>());
            Assert.NotNull(Object.FindObjectOfType<EntityCatalogue>());
            Assert.True(SceneManager.GetSceneByName("Base").isLoaded);
            Assert.NotNull(HUD.Instance.PauseMenuScreen);
            // A zero alpha means the fade overlay is fully transparent.
            Assert.Equal(0f, Object.FindObjectOfType<FadeOutData>().overlay.alpha);
            Assert.True(Object.FindObjectOfType<BootSequenceScreenController>().transform.Find("Content").gameObject.activeInHierarchy);
            // Hidden texts are filtered out, so only visible entries count.
            string[] buttons = frontEnd.GetComponentsInChildren<UnityEngine.UI.Text>()
                .Where(Host.Program.IsShowing).Select(t => t.text).ToArray();
            // Compared element by element, so the buttons must appear in this hierarchy order; the
            // quit button uses the pause menu's key.
            Assert.Equal(new[] { "FrontEnd_Menu/NEW_GAME", "FrontEnd_Menu/SETTINGS", "InGame_PauseMenu/QUIT_GAME" }, buttons);
            Assert.False(GameState.CanPause);
            // Summed, so one logged error or exception fails the test.
            Assert.Equal(0, EngineLoop.ErrorCount + EngineLoop.ExceptionCount);
        }
    }
}
