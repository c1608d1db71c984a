/*
 * Plays the tutorial from a new save to its end. Each round reads tutorial_no, closes a login
 * popup if one is open, else turns an enabled page, else does the action that step needs, then
 * waits 0.2 s. Afterwards it checks the saved results and that a restart shows no tutorial.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public partial class JobTests
{
    /// <summary>A new save plays the whole tutorial: each step waits for its own action.</summary>
    [Fact]
    public void Job20_TutorialRunsToTheEndOnce()
    {
        using (var game = new TestGame(skipTutorial: false))
        {
            var tutorial = Object.FindObjectOfType<ScriptTutorial>();
            Assert.NotNull(tutorial);
            game.Run("wait 3", "click button_page", "wait 5", "tap 5");
            // 30 is the full HP of floor 1 by the floor formula: floor(1·10 + 20·1.02) =
            // floor(30.4) = 30.
            Assert.Equal(30, EnemyManager.Instance.GetHp());
            game.Wait(2f);
            Assert.StartsWith("啊啊好烦", TestGame.Get<UnityEngine.UI.Text>(tutorial, "uiText").text);
            // The loop allows up to 3000 rounds of 0.2 s, 600 s of game time. It ends early once
            // the tutorial object is destroyed, which Unity's == null reports as null.
            int step = 0;
            for (int i = 0; i < 3000 && tutorial != null; i++)
            {
                step = TestGame.Get<int>(tutorial, "tutorial_no");
                var page = tutorial.button_page;
                if (game.Find<ScriptLogin>("Login(Clone)") != null) game.Run("click button_ok");
                else if (page.gameObject.activeInHierarchy && page.interactable) game.Run("click button_page");
                else
                {
                    switch (step)
                    {
                        case 11: game.Run("click ImageSkill"); break;
                        case 12: game.Run("click button_levelup(Clone)"); break;
                        case 17: game.Run("click ImageGacha"); break;
                        case 18: if (DataManager.Instance.GetDia() >= 10) game.Run("click button_gacha(Clone)"); break;
                        case 19: game.Run("click button_close"); break;
                        case 21: game.Run("click ImageChara"); break;
                        case 22:
                            // Step 22 taps for gold until there are 11 coins, then levels a
                            // character up.
                            if (DataManager.Instance.GetGold() < 11) game.Run("tap 1");
                            else game.Run("click ButtonLevelUp(Clone)");
                            break;
                        case 24: game.Run("click ImageCharaStatus(Clone)"); break;
                        case 29: game.Run("type text_name Alice"); break;
                        // At step 4, nine taps must leave the HP at 25 or more.
                        case 4:
                            game.Run("tap 9");
                            Assert.True(EnemyManager.Instance.GetHp() >= 25);
                            break;
                        case 7: case 13: case 32: game.Run("tap 1"); break;
                    }
                }
                game.Wait(0.2f);
                // step was read at the start of the round, so this stops right after step 38's
                // action removed the tutorial.
                if (step == 38 && tutorial == null) break;
            }
            // TUTORIAL 39 in Main marks the end. The run leaves one character, the typed name and
            // skill 0 at level 2.
            Assert.Equal(39, game.MainInt("TUTORIAL"));
            Assert.True(tutorial == null);
            Assert.Equal("Alice", DataManager.Instance.GetName());
            Assert.Single(CharactorManager.Instance.GetPlayerList());
            Assert.Equal(2, SkillManager.Instance.GetLevel(0));

            game.Restart();
            Assert.Null(Object.FindObjectOfType<ScriptTutorial>());
        }
    }
}
