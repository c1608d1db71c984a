/*
 * Each test plays a whole game session through TestGame. It writes a save with SQL setup, starts
 * the host's title and play scenes, and drives them with host commands (tap, click, swipe, wait,
 * pause) or single frames. It then checks the manager singletons, UI texts, pooled clones named
 * "(Clone)", the engine log and the SQLite save. The engine and the singletons are process-wide
 * static state, so each test wraps its session in a using block: TestGame resets the engine at
 * start and dispose, and the assembly runs tests one at a time. Some tests open a second session,
 * or call Restart, to check what survives on disk.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>One short test for each job of the game, driven through the scenes the host builds.</summary>
public partial class JobTests
{
    /// <summary>
    /// Begins with "; " so it can be appended to another setup string; TestGame splits on ';' and
    /// drops empty entries, so the leading separator is harmless. It inserts the character with NO
    /// = 1 that later tests look up by that number.
    /// </summary>
    private const string OneChara = "; insert into Charactor values (1, 1, 1, 1, 0, 0)";

    [Fact]
    public void Job01_TitleShowsLoadingThenPlay()
    {
        // start: false keeps TestGame from waiting through the title, so this test can sample the
        // title scene frame by frame itself.
        using (var game = new TestGame(start: false))
        {
            game.Host.Start();
            // A short wait lets the title scene build before its sprites are read.
            game.Wait(0.1f);
            var title = Object.FindObjectOfType<TitleGUI>();
            Assert.NotNull(title.image_boss.sprite);
            Assert.NotNull(title.image_stage.sprite);
            var dots = new HashSet<string>();
            string percent = null;
            float bar = 0;
            var bars = new List<float>();
            // Capped at 150 frames, which is 5 s at the fixed 1/30 s step, and it stops as soon as
            // the scene leaves "title". Each pass samples before stepping, so percent and bar end
            // up holding the title's final values.
            for (int i = 0; i < 150 && Engine.ActiveScene == "title"; i++)
            {
                dots.Add(title.text_loading.text);
                percent = title.text_loading2.text;
                bar = title.slider_loading.value;
                bars.Add(bar);
                game.Host.Frame();
            }
            // Both dot counts must appear at some point, so the loading text has to animate rather
            // than stay fixed.
            Assert.Contains("Now Loading.", dots);
            Assert.Contains("Now Loading..", dots);
            // The last sampled values must be complete, and at least one sample strictly between 0
            // and 1 shows the bar filled gradually rather than jumping.
            Assert.Equal("100%", percent);
            Assert.Equal(1f, bar);
            Assert.Contains(bars, b => b > 0 && b < 1);
            Assert.Equal("play", Engine.ActiveScene);
        }
    }

    [Fact]
    public void Job02_SaveSurvivesRestartAutosaveAndPause()
    {
        using (var game = new TestGame(TestGame.Quiet + "; update Skill set LEVEL = 100 where NO = 0"))
        {
            // The save database must already exist in the fresh folder before anything is played.
            Assert.True(File.Exists(Path.Combine(game.Folder, "clicker.db")));
            game.Run("tap 1", "wait 8");
            Assert.Equal(2, DataManager.Instance.GetFloor());
            Assert.True(DataManager.Instance.GetGold() > 0);
            // A further 3.1 s must be enough for an autosave: the COIN column has to match
            // in-memory gold, rounded the same way with "0".
            game.Wait(3.1f);
            Assert.Equal(DataManager.Instance.GetGold().ToString("0"), game.Sql("select COIN from Main").Rows[0]["COIN"]);

            // Gems and gold are set directly, then "pause" comes before Restart, so the new
            // session can only see these values if pausing saved them.
            PlayManager.Instance.UpdateDia(7);
            PlayManager.Instance.UpdateGold(1000);
            decimal gold = DataManager.Instance.GetGold();
            game.Run("pause");
            game.Restart();
            Assert.Equal(gold.ToString("0"), DataManager.Instance.GetGold().ToString("0"));
            Assert.Equal(7, DataManager.Instance.GetDia());
            Assert.Equal(2, DataManager.Instance.GetFloor());
            Assert.Equal(100, SkillManager.Instance.GetLevel(0));
        }
        // A second, fresh session: floor 2049 with the stored enemy HP at '1'. After one tap the
        // stored HP must be written in exponent form, and reloading it on Restart must not log an
        // exception and must bring back a boss.
        using (var game = new TestGame(TestGame.Quiet + "; update Main set FLOOR = 2049, BEST_FLOOR = 2049, ENEMYHP = '1'"))
        {
            game.Run("tap 1", "wait 1.5");
            Assert.Contains("e+", (string)game.Sql("select ENEMYHP from Main").Rows[0]["ENEMYHP"]);
            game.Restart();
            Assert.False(game.Logged("[exception]"));
            Assert.StartsWith("boss_", PlayManager.Instance.text_enemy_name.text);
        }
    }

    [Fact]
    public void Job03_TapLowersHpShowsDamageAndDropsACoin()
    {
        using (var game = new TestGame(TestGame.Quiet))
        {
            decimal before = EnemyManager.Instance.GetHp();
            game.Run("tap 1");
            // The damage is measured as the drop in HP, and it must equal either the tap attack or
            // three times it.
            decimal hit = before - EnemyManager.Instance.GetHp();
            Assert.Contains(hit, new[] { SkillManager.Instance.GetAtk(0), SkillManager.Instance.GetAtk(0) * 3 });
            // Either damage-text colour may appear, so the test accepts whichever clone exists.
            Assert.True(game.Find<TMPro.TextMeshProUGUI>("TextWhite(Clone)") != null || game.Find<TMPro.TextMeshProUGUI>("TextYellow(Clone)") != null);
            Assert.NotNull(game.Find<ScriptCoin>("Coin(Clone)"));
            // The HP label must show the current HP rounded to a whole number.
            Assert.Equal(EnemyManager.Instance.GetHp().ToString("0"), PlayManager.Instance.text_enemy_hp.text);
        }
    }

    [Fact]
    public void Job04_DefeatClimbsFloorsWithBossesEveryTenth()
    {
        // Starting on floor 9 with tap skill level 200, one tap must clear the floor. The test
        // then expects floor 10 to be a boss: warning shown, magic_circle[1] on, and the name
        // equal to the sprite name.
        using (var game = new TestGame(TestGame.Quiet + "; update Main set FLOOR = 9; update Skill set LEVEL = 200 where NO = 0"))
        {
            game.Run("tap 1", "wait 0.5");
            Assert.Equal(10, DataManager.Instance.GetFloor());
            Assert.Equal("10", PlayManager.Instance.text_floor.text);
            Assert.Equal(1243m, EnemyManager.Instance.GetMaxHp());
            Assert.True(PlayManager.Instance.group_warning1.gameObject.activeSelf);
            Assert.True(PlayManager.Instance.magic_circle[1].activeSelf);
            Assert.Equal(PlayManager.Instance.image_enemy.sprite.name, PlayManager.Instance.text_enemy_name.text);
            // After 12 s the boss must have fired a Bullet; five taps must then beat it, hide the
            // circle and raise the best floor to 11.
            game.Wait(12f);
            Assert.NotNull(game.Find<ScriptBullet>("Bullet(Clone)"));
            game.Run("tap 5", "wait 3");
            Assert.Equal(11, DataManager.Instance.GetFloor());
            Assert.False(PlayManager.Instance.magic_circle[1].activeSelf);
            Assert.Equal(11, DataManager.Instance.GetBestFloor());
        }
        // Floor 100 starts with magic_circle[0] on. One tap and 5 s still leave it on floor 100; 8
        // s more must reach 101 with its background, and the gems must rise to at least 3 within 7
        // s after that.
        using (var game = new TestGame(TestGame.Quiet + "; update Main set FLOOR = 100; update Skill set LEVEL = 700 where NO = 0"))
        {
            Assert.True(PlayManager.Instance.magic_circle[0].activeSelf);
            game.Run("tap 1", "wait 5");
            Assert.Equal(100, DataManager.Instance.GetFloor());
            game.Wait(8f);
            Assert.Equal(101, DataManager.Instance.GetFloor());
            Assert.Equal("background_57", PlayManager.Instance.image_bg.sprite.name);
            game.Wait(7f);
            Assert.True(DataManager.Instance.GetDia() >= 3);
        }
    }

    [Fact]
    public void Job05_CoinsAndGemsAreGathered()
    {
        using (var game = new TestGame(TestGame.Quiet))
        {
            game.Run("tap 1", "wait 0.6");
            var coin = game.Find<ScriptCoin>("Coin(Clone)");
            float y = coin.transform.position.y;
            // ±2.8 world units spans nearly the whole width. At 192 pixels per unit (1920 / (2 ×
            // 5)), half of 1080 px is 540 / 192 ≈ 2.81, so a swipe at the coin's height crosses it
            // wherever it landed.
            game.Run("swipe -2.8 " + y + " 2.8 " + y);
            Assert.True(DataManager.Instance.GetGold() > 0);
            game.Run("wait 0.6", "tap 1");
            // The next tap's coin must be the same object as the collected one, so collected coins
            // go back to a pool and are reused.
            Assert.Same(coin, game.Find<ScriptCoin>("Coin(Clone)"));

            PlayManager.Instance.DiaDrop(1);
            game.Wait(0.9f);
            var gem = game.Find<ScriptDia>("Dia(Clone)");
            y = gem.transform.position.y;
            // The left-to-right swipe must leave the gem uncollected, and only the reverse swipe
            // may gather it.
            game.Run("swipe -2.8 " + y + " 2.8 " + y);
            Assert.Equal(0, DataManager.Instance.GetDia());
            game.Run("swipe 2.8 " + y + " -2.8 " + y);
            Assert.Equal(1, DataManager.Instance.GetDia());

            decimal gold = DataManager.Instance.GetGold();
            // Two taps and 7 s with no swipes must still raise gold and leave no coin on screen.
            game.Run("tap 2", "wait 7");
            Assert.True(DataManager.Instance.GetGold() > gold);
            Assert.Null(game.Find<ScriptCoin>("Coin(Clone)"));
        }
    }

    [Fact]
    public void Job06_PartyAttacksIsKnockedOutAndComesBack()
    {
        using (var game = new TestGame(TestGame.Quiet + OneChara))
        {
            decimal before = EnemyManager.Instance.GetHp();
            // With one character and no taps, 12 s of party attacks alone must lower the enemy's
            // HP.
            game.Wait(12f);
            Assert.True(EnemyManager.Instance.GetHp() < before);
            Assert.StartsWith("全DPS：", PlayManager.Instance.text_dps.text);

            var player = CharactorManager.Instance.GetPlayerList()[0];
            for (int round = 0; round < 2; round++)
            {
                while (TestGame.Get<int>(player, "type") != 1) game.Host.Frame();
                var bullet = PrefabPoolManager.Instance.GetPrefab("Prefab/Bullet", player.transform.position);
                game.Wait(0.5f);
                Assert.Equal(3, TestGame.Get<int>(player, "type"));
                PrefabPoolManager.Instance.ReleasePrefab(bullet);
                // The first round revives the character with a short swipe across it (±0.6 units);
                // the second must recover on its own within 15.5 s. Both rounds must end with type
                // back at 1, and a heal sound must have played.
                if (round == 0)
                {
                    var p = player.transform.position;
                    game.Run("swipe " + (p.x - 0.6f) + " " + p.y + " " + (p.x + 0.6f) + " " + p.y);
                }
                else game.Wait(15.5f);
                Assert.Equal(1, TestGame.Get<int>(player, "type"));
            }
            Assert.True(game.Logged("se_heal"));
        }
    }

    [Fact]
    public void CriticalHitIsFollowedByTheNextAttack()
    {
        // The extra Ability row belongs to character 1. Over 25 s the log must show at least two
        // critical-attack sounds, counted by substring.
        using (var game = new TestGame(TestGame.Quiet + OneChara + "; insert into Ability values (1, 1, 3, 6, 100, 0, 0)"))
        {
            game.Wait(25f);
            Assert.True(game.Count("[sound] se_attack_cri") >= 2);
        }
    }

    [Fact]
    public void Job07_CharacterLevelUpSpendsGold()
    {
        using (var game = new TestGame(TestGame.Quiet + OneChara + "; update Main set COIN = '1000'"))
        {
            game.Run("click ImageChara", "wait 0.3");
            var player = CharactorManager.Instance.GetPlayerList()[0];
            decimal atk = player.GetAtk();
            // The cost is read before the click, so it is the price of level 1 → 2, and gold must
            // then drop by exactly that from 1000.
            decimal cost = CharactorManager.Instance.GetLevelUpGold(1, 1);
            game.Run("click ButtonLevelUp");
            Assert.Equal(2, player.GetLevel());
            Assert.Equal(1000 - cost, DataManager.Instance.GetGold());
            Assert.True(player.GetAtk() > atk);
            var row = game.Find<ScriptChara>("Chara(Clone)");
            // At level 2 the ×10 button is offered and the ×100 one is not. After the ×10 step (2
            // + 10 = 12), the ×10 button must be hidden too, and the new level must already be in
            // the database without a pause or restart.
            Assert.True(row.button_10levelup.gameObject.activeSelf);
            Assert.False(row.button_100levelup.gameObject.activeSelf);
            game.Run("click button_10levelup");
            Assert.Equal(12, player.GetLevel());
            Assert.False(row.button_10levelup.gameObject.activeSelf);
            Assert.Equal("12", row.text_level.text);
            Assert.Equal(12, (int)game.Sql("select LEVEL from Charactor where NO = 1").Rows[0]["LEVEL"]);
        }
    }

    [Fact]
    public void Job08_StatusAndEquipment()
    {
        using (var game = new TestGame(TestGame.Quiet + OneChara + "; insert into Charactor values (2, 1, 3, 1, 0, 0); update Main set DIA = 100"))
        {
            // The status view opens on character 1, so there is no left button, only a right one
            // toward character 2.
            game.Run("click ImageChara", "wait 0.3", "click ImageCharaStatus", "wait 0.5");
            var status = PlayManager.Instance.status.GetComponent<ScriptStatus>();
            Assert.Equal("No.1", status.text_no.text);
            Assert.False(status.button_left.gameObject.activeSelf);
            Assert.True(status.button_right.gameObject.activeSelf);
            var player = CharactorManager.Instance.GetPlayerData(1);
            Assert.Equal(3, player.GetCriPercent());

            // Buying an ability must cost 5 gems (100 → 95), raise critical chance from 3 to 15
            // and add exactly one Ability row for the character.
            game.Run("click button_ability", "wait 0.6");
            Assert.Equal(95, DataManager.Instance.GetDia());
            Assert.Equal(15, player.GetCriPercent());
            Assert.Equal("3倍/15%", status.text_cri.text);
            Assert.Single(game.Sql("select * from Ability where CHARANO = 1").Rows);

            game.Run("click button_visible");
            Assert.Equal(0, player.GetVisible());
            Assert.False(status.image_visible.gameObject.activeSelf);
            game.Run("click button_right");
            Assert.Equal("No.2", status.text_no.text);
            Assert.Equal("3名(攻击+2%)", status.text_count.text);
            // Restart checks that the bought ability is stored, not only held in memory.
            game.Restart();
            Assert.Equal(15, CharactorManager.Instance.GetPlayerData(1).GetCriPercent());
        }
    }

    [Fact]
    public void Job09_SkillLevelUpRaisesTapAndUnlocksSkills()
    {
        using (var game = new TestGame(TestGame.Quiet + "; update Main set COIN = '100000'"))
        {
            game.Run("click ImageSkill", "wait 0.3");
            var rows = SkillManager.Instance.script_skill_list;
            // Row 1 starts locked, so the command aimed at skill 1 must leave its level at 0.
            Assert.True(rows[1].image_unlock.gameObject.activeSelf);
            game.Run("click button_levelup 2");
            Assert.Equal(0, SkillManager.Instance.GetLevel(1));
            // Skill 0 goes from 1 to 2 with one level-up, then to 12 with ×10. That must unlock
            // row 1, leave row 2 locked, and show the tap label as 2 after the first step.
            game.Run("click button_levelup");
            Assert.Equal(2, SkillManager.Instance.GetLevel(0));
            Assert.Equal("点击：2", PlayManager.Instance.text_tap.text);
            game.Run("click button_10levelup");
            Assert.Equal(12, SkillManager.Instance.GetLevel(0));
            Assert.False(rows[1].image_unlock.gameObject.activeSelf);
            Assert.True(rows[2].image_unlock.gameObject.activeSelf);
            // The skill button stays at scale 0 until skill 1 is learned. It must reach scale 1
            // within 0.5 s after that, and gold must have been spent.
            Assert.Equal(0f, SkillManager.Instance.button_list[0].button_skill.transform.localScale.x);
            game.Run("click button_levelup 2", "wait 0.5");
            Assert.Equal(1, SkillManager.Instance.GetLevel(1));
            Assert.Equal(1f, SkillManager.Instance.button_list[0].button_skill.transform.localScale.x);
            Assert.True(DataManager.Instance.GetGold() < 100000);
        }
    }
}
