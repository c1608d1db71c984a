/*
 * Drives a running game through player jobs: skills, gacha, rebirth, boss cards, treasure, reward
 * offers, the friend helper and login bonuses, each test in its own TestGame. Most tests start
 * from TestGame.Quiet with SQL statements appended after a semicolon. They then issue text
 * commands through game.Run and move time on with game.Wait. Results are read from manager
 * singletons, from clones found by name, from tables through game.Sql and from logged lines.
 * SaveRecord puts ranking rows on the NCMB backend for the helper to read, and Restart checks that
 * a result is still there once the game starts again.
 */
using System;
using System.Globalization;
using System.Linq;
using NCMB;
using UnityEngine;
using Xunit;

public partial class JobTests
{
    /// <summary>
    /// Writes one Ranking row in which only the name, floor and the string Atk vary; Tensei, Chara,
    /// Other and Cheat are fixed at 0, 1, 0 and 0. The save is asynchronous and any error passed to
    /// the callback is dropped, so a caller has to let game time pass before the row can be read
    /// back.
    /// </summary>
    private static void SaveRecord(string name, int floor, string atk = "1")
    {
        var obj = new NCMBObject("Ranking");
        obj["Name"] = name;
        obj["Floor"] = floor;
        obj["Tensei"] = 0;
        obj["Chara"] = 1;
        obj["Other"] = 0;
        obj["Atk"] = atk;
        obj["Cheat"] = 0;
        obj.SaveAsync(e => { });
    }

    [Fact]
    public void Job10_SkillsFireTheirEffectsAndCoolDown()
    {
        // Skills 1, 2 and 7 start at level 1 so that each of their buttons can be tried in turn
        // below.
        using (var game = new TestGame(TestGame.Quiet + "; update Main set FLOOR = 41; update Skill set LEVEL = 1 where NO in (1, 2, 7)"))
        {
            decimal max = EnemyManager.Instance.GetMaxHp();
            game.Run("click button_skill1");
            Assert.NotNull(game.Find<ScriptCutin>("Cutin(Clone)"));
            game.Wait(1.5f);
            // 100.6 is skill 1's level-1 atk divided by 100: 10000 + 60·1 = 10060, and 10060 / 100
            // = 100.6.
            Assert.Equal(max - 100.6m, EnemyManager.Instance.GetHp());
            // The end of the cooldown is saved as a parseable date in the future, which is what
            // the Restart check at the end relies on.
            Assert.True(DateTime.Parse(game.Sql("select COOLTIME from Skill where NO = 1").Rows[0]["COOLTIME"].ToString()) > DateTime.Now);
            Assert.True(SkillManager.Instance.button_list[0].GetCool());

            game.Run("click button_skill2", "wait 1");
            var arrows = SkillManager.Instance.image_arrow;
            // Exactly one of the eight arrows is shown, and its index picks an angle in degrees
            // from the table. The swipe then runs 2 units from the origin in that direction; for
            // index 3 (0°) it ends at (2, 0).
            int shown = Array.FindIndex(arrows, a => a.activeSelf);
            float[] angle = { -135, -90, -45, 0, 45, 90, 135, 180 };
            float x = 2 * Mathf.Cos(angle[shown] * Mathf.Deg2Rad), y = 2 * Mathf.Sin(angle[shown] * Mathf.Deg2Rad);
            decimal hp = EnemyManager.Instance.GetHp();
            game.Run("swipe 0 0 " + x + " " + y);
            // 10.06 is skill 2's level-1 atk, 1000 + 6·1 = 1006, divided by 100. After the hit,
            // the swiped arrow hides and one other arrow is shown.
            Assert.Equal(hp - 10.06m, EnemyManager.Instance.GetHp());
            Assert.False(arrows[shown].activeSelf);
            Assert.Single(arrows, a => a.activeSelf);

            game.Run("click button_skill7", "wait 1");
            Assert.True(SkillManager.Instance.GetSkill(7));
            hp = EnemyManager.Instance.GetHp();
            game.Run("tap 1");
            // The drop must be exactly 1.5 or 4.5. 1.5 is the tap atk of 1 plus 50%, which is the
            // rate a level-1 atk of 5000 stands for in the Gold Rush check of RulesTests.
            Assert.Contains(hp - EnemyManager.Instance.GetHp(), new[] { 1.5m, 4.5m });

            // After a restart, the saved COOLTIME still holds skill 1 on cooldown, so pressing it
            // again plays no cutin.
            game.Restart();
            Assert.True(SkillManager.Instance.button_list[0].GetCool());
            game.Run("click button_skill1");
            Assert.Null(game.Find<ScriptCutin>("Cutin(Clone)"));
        }
    }

    [Fact]
    public void Job11_GachaAddsACharacterOrRaisesADuplicate()
    {
        using (var game = new TestGame(TestGame.Quiet + "; update Main set DIA = 10"))
        {
            // Ten gems pay for exactly one draw. The balance falls to 0, and one character at
            // level 1 with count 1 appears. Its clone shows the same number, and a single
            // Charactor row is written.
            game.Run("click ImageGacha", "wait 0.3", "click button_gacha", "wait 2.5");
            Assert.Equal(0, DataManager.Instance.GetDia());
            var player = Assert.Single(CharactorManager.Instance.GetPlayerList());
            Assert.Equal(1, player.GetLevel());
            Assert.Equal(1, player.GetCount());
            Assert.Equal(player.GetNo(), game.Find<ScriptChara>("Chara(Clone)").GetNo());
            Assert.Single(game.Sql("select * from Charactor").Rows);
            game.Run("click button_close", "wait 0.5");
            // Closing the result destroys the gacha window; the == null comparison also holds for
            // a destroyed Unity object.
            Assert.True(PlayManager.Instance.gacha == null);
        }
        // Builds 110 value tuples, from (1, 1, 1, 1, 0, 0) to (110, 1, 1, 1, 0, 0), so the save
        // already holds character numbers 1 to 110.
        string all = string.Join(",", Enumerable.Range(1, 110).Select(n => "(" + n + ", 1, 1, 1, 0, 0)"));
        using (var game = new TestGame(TestGame.Quiet + "; update Main set DIA = 10; insert into Charactor values " + all))
        {
            game.Run("click ImageGacha", "wait 0.3", "click button_gacha", "wait 2.5");
            // The draw adds no row: the list stays at 110 while the counts sum to 111, one more
            // than before, both in memory and in the table.
            Assert.Equal(110, CharactorManager.Instance.GetPlayerList().Count);
            Assert.Equal(111, CharactorManager.Instance.GetPlayerList().Sum(p => p.GetCount()));
            Assert.Equal(111L, Convert.ToInt64(game.Sql("select sum(COUNT) as S from Charactor").Rows[0]["S"]));
        }
    }

    [Fact]
    public void Job12_RebirthResetsAndPaysGems()
    {
        // Floor 520 with 5000 coins, skill 0 at level 30, skill 1 at level 3 and a character with
        // 50 in its second column give the rebirth something to reset.
        using (var game = new TestGame(TestGame.Quiet + "; update Main set FLOOR = 520, BEST_FLOOR = 520, COIN = '5000'; update Skill set LEVEL = 30 where NO = 0; update Skill set LEVEL = 3 where NO = 1; insert into Charactor values (1, 50, 1, 1, 0, 0)"))
        {
            game.Run("click ImageTensei", "wait 0.3", "click button_tensei", "wait 0.5", "click button_ok", "wait 6");
            // The 25-gem payout is not on screen at this point; it is credited only after the card
            // popup and the 13 s wait below.
            Assert.DoesNotContain("× 25", game.Screen);
            // Rebirth puts the floor back to 1, gold to 0, the character to level 1, skill 0 to
            // level 1 and skill 1 to 0. The rebirth count becomes 1 both in memory and in Main.
            Assert.Equal(1, DataManager.Instance.GetFloor());
            Assert.Equal(1, DataManager.Instance.GetTensei());
            Assert.Equal(1, game.MainInt("TENSEI"));
            Assert.Equal(0, DataManager.Instance.GetGold());
            Assert.Equal(1, CharactorManager.Instance.GetPlayerList()[0].GetLevel());
            Assert.Equal(1, SkillManager.Instance.GetLevel(0));
            Assert.Equal(0, SkillManager.Instance.GetLevel(1));
            game.Run("click button_ok2", "wait 1");
            // Confirming the rebirth result also drops a boss card, shown by the OtherGet popup,
            // so one card is owned.
            Assert.NotNull(game.Find<ScriptOtherGet>("OtherGet(Clone)"));
            Assert.Equal(1, EnemyManager.Instance.GetCardCount());
            game.Wait(13f);
            Assert.Equal(25, DataManager.Instance.GetDia());
        }
        // At floor 500 the rebirth button stays disabled, so 520 clears the threshold and 500 does
        // not.
        using (var game = new TestGame(TestGame.Quiet + "; update Main set FLOOR = 500"))
        {
            game.Run("click ImageTensei", "wait 0.3");
            Assert.False(PlayManager.Instance.button_tensei.interactable);
        }
    }

    [Fact]
    public void Job13_BossCardsDropAndShow()
    {
        using (var game = new TestGame(TestGame.Quiet + "; update Main set FLOOR = 9; update Skill set LEVEL = 700 where NO = 0"))
        {
            // Taps every 1.5 s until the OtherGet popup appears, for at most 200 rounds. If it
            // never appears, get is null and the next assertion fails.
            for (int i = 0; i < 200 && game.Find<ScriptOtherGet>("OtherGet(Clone)") == null; i++) game.Run("tap 1", "wait 1.5");
            var get = game.Find<ScriptOtherGet>("OtherGet(Clone)");
            // The first copy of a card carries the NEW! label, and exactly one card is owned.
            Assert.Equal("NEW!", get.text_new.text);
            Assert.Equal(1, EnemyManager.Instance.GetCardCount());
            game.Run("click button_ok", "wait 0.5", "click ImageOther", "wait 0.5");
            // The count label shows 1 over GetCardMax, and the second label shows GetCardPercent
            // followed by %.
            Assert.Equal("收集度(1/" + EnemyManager.Instance.GetCardMax() + ")", PlayManager.Instance.text_other_count.text);
            Assert.Equal("金币获取量(+" + EnemyManager.Instance.GetCardPercent() + "%)", PlayManager.Instance.text_other_toral.text);
            var cards = Host.Visible<UnityEngine.UI.Button>("button_card").ToList();
            // Finds the first visible card button whose ScriptOther count is above 0. The click
            // command counts buttons from 1 here, hence owned + 1.
            int owned = cards.FindIndex(b => b.transform.parent.GetComponent<ScriptOther>().GetCount() > 0);
            game.Run("click button_card " + (owned + 1), "wait 0.5");
            Assert.True(PlayManager.Instance.image_other_scale.gameObject.activeSelf);
            Assert.Equal(get.text_name.text, PlayManager.Instance.text_other_scale_name.text);
            game.Run("click button_other_scale_twitter", "wait 1");
            // Sharing from the enlarged card logs a text that quotes the card's name as shown in
            // the popup.
            Assert.True(game.Logged("「" + get.text_name.text + "」カードGET！"));
            game.Restart();
            // The card count survives a restart.
            Assert.Equal(1, EnemyManager.Instance.GetCardCount());
        }
    }

    [Fact]
    public void Job14_TreasureShowersCoinsOrGems()
    {
        using (var game = new TestGame(TestGame.Quiet))
        {
            // There is no treasure after 58 s but one after 61 s, so it spawns within that window.
            game.Wait(58f);
            Assert.Null(game.Find<ScriptTreasure>("Treasure(Clone)"));
            game.Wait(3f);
            Assert.NotNull(game.Find<ScriptTreasure>("Treasure(Clone)"));
            // Clicking the treasure pays out within 12 s, as more than 50 gold or some gems, and
            // removes it.
            game.Run("click button_treasure", "wait 12");
            Assert.True(DataManager.Instance.GetGold() > 50 || DataManager.Instance.GetDia() > 0);
            Assert.Null(game.Find<ScriptTreasure>("Treasure(Clone)"));
        }
    }

    [Fact]
    public void Job15_RewardOfferAfterWatchingOrSharing()
    {
        using (var game = new TestGame(TestGame.Quiet))
        {
            // SetData(true) on the ScriptMovie from the pool selects the ad path. A reward ad is
            // logged as played, no URL is opened, and the payout is at least 700 gold or 6 gems.
            PrefabPoolManager.Instance.GetPrefab("Prefab/Movie").GetComponent<ScriptMovie>().SetData(true);
            game.Run("wait 0.5", "click button_movie_ok", "wait 9");
            Assert.True(game.Logged("[Adfurikun] movie reward ad played"));
            Assert.False(game.Logged("[open url]"));
            decimal gold = DataManager.Instance.GetGold();
            int dia = DataManager.Instance.GetDia();
            Assert.True(gold >= 700 || dia >= 6);

            // SetData(false) selects sharing instead: a [Share] line is logged, and after 9 more
            // seconds gold or gems rise above the amounts left by the ad.
            PrefabPoolManager.Instance.GetPrefab("Prefab/Movie").GetComponent<ScriptMovie>().SetData(false);
            game.Run("wait 0.5", "click button_movie_ok", "wait 1");
            Assert.True(game.Logged("[Share]"));
            game.Wait(9f);
            Assert.True(DataManager.Instance.GetGold() > gold || DataManager.Instance.GetDia() > dia);
        }
    }

    [Fact]
    public void Job16_FriendHelperHitsAHundredTimes()
    {
        using (var game = new TestGame(TestGame.Quiet + "; update Main set FLOOR = 41"))
        {
            // The two rows carry Atk "2" for the helper. FetchRanking gets 0.2 s to complete
            // before FetchFriend is asked, and FetchFriend then returns true.
            SaveRecord("Alice", 30, "2");
            SaveRecord("Carol", 20, "2");
            RankingManager.Instance.FetchRanking();
            game.Wait(0.2f);
            Assert.True(RankingManager.Instance.FetchFriend());
            decimal max = EnemyManager.Instance.GetMaxHp();
            PrefabPoolManager.Instance.GetPrefab("Prefab/Friend").GetComponent<ScriptFriend>().SetData();
            game.Wait(2.2f);
            Assert.NotNull(game.Find<ScriptFriendPlayer>("FriendPlayer(Clone)"));
            game.Wait(14f);
            // After 16 s in all, the helper has gone and the enemy has lost exactly 200, matching
            // a hundred hits of the saved Atk 2.
            Assert.Equal(max - 200, EnemyManager.Instance.GetHp());
            Assert.Null(game.Find<ScriptFriendPlayer>("FriendPlayer(Clone)"));

            // The 20th treasure is a helper that follows a coin or gem treasure, which hid the label.
            var treasure = PrefabPoolManager.Instance.GetPrefab("Prefab/Treasure").GetComponent<ScriptTreasure>();
            // Init runs twenty times on the same pooled Treasure, and only the state after the
            // last call is checked.
            for (int i = 0; i < 20; i++) treasure.Init();
            Assert.True(treasure.text_bonus.gameObject.activeSelf);
            Assert.StartsWith("帮手", treasure.text_bonus.text);
        }
    }

    [Fact]
    public void Job17_LoginBonusByDayAndCoinsForTimeAway()
    {
        using (var game = new TestGame())
        {
            // With no SQL passed in, the login popup is open at once; day 1 shows × 10, and its OK
            // pays 10 gems.
            var login = game.Find<ScriptLogin>("Login(Clone)");
            Assert.Equal("× 10", login.text_gold.text);
            game.Run("click button_ok", "wait 9");
            Assert.Equal(10, DataManager.Instance.GetDia());
            Assert.Null(game.Find<ScriptLogin>("Login(Clone)"));

            // An old LOGINDATE makes the next resume a new login day. A LASTTIME one hour back,
            // written in the yyyy/MM/dd HH:mm:ss pattern that Main stores, earns time-away coins.
            game.Sql("update Main set LOGINDATE = 20000101, LASTTIME = '" + DateTime.Now.AddHours(-1).ToString("yyyy/MM/dd HH:mm:ss") + "'");
            game.Run("resume", "wait 0.5");
            Assert.Equal("每日登陆奖励\n第2天！", game.Find<ScriptLogin>("Login(Clone)").text_title.text);
            game.Run("click button_ok", "wait 0.5");
            // The second popup pays for the hour away: 60 minutes × 5 coins = 300.
            Assert.Equal("× 300", game.Find<ScriptLogin>("Login(Clone)").text_gold.text);
            game.Run("click button_ok", "wait 30");
            // 20 gems in all: 10 for day 1 and 10 for day 2.
            Assert.Equal(20, DataManager.Instance.GetDia());
            Assert.True(DataManager.Instance.GetGold() >= 300);

            game.Run("pause");
            // LASTTIME is set 125 s back and 5 more seconds pass before the resume, so two whole
            // minutes count: 2 × 5 = 10 coins.
            game.Sql("update Main set LASTTIME = '" + DateTime.Now.AddSeconds(-125).ToString("yyyy/MM/dd HH:mm:ss") + "'");
            game.Run("wait 5", "resume", "wait 0.5");
            Assert.Equal("× 10", game.Find<ScriptLogin>("Login(Clone)").text_gold.text);

            // A locale with dots in its dates, and one with another calendar: the times keep the fixed format.
            var culture = CultureInfo.CurrentCulture;
            // The culture is restored in finally, so a failed assertion cannot leave de-DE or
            // th-TH set for later tests in the same process.
            try
            {
                foreach (var name in new[] { "de-DE", "th-TH" })
                {
                    CultureInfo.CurrentCulture = new CultureInfo(name);
                    game.Run("click button_ok", "wait 1", "pause");
                    // After the pause, LASTTIME starts with today's date in the invariant pattern,
                    // whatever the current culture.
                    Assert.StartsWith(DateTime.Now.ToString("yyyy/MM/dd ", CultureInfo.InvariantCulture), (string)game.Sql("select LASTTIME from Main").Rows[0]["LASTTIME"]);
                    // InvariantCulture keeps the slashes and the Gregorian year. In a custom
                    // format "/" is the culture's date separator, which is a dot in de-DE.
                    game.Sql("update Main set LASTTIME = '" + DateTime.Now.AddSeconds(-125).ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture) + "'");
                    game.Run("resume", "wait 0.5");
                    Assert.Equal("× 10", game.Find<ScriptLogin>("Login(Clone)").text_gold.text);
                }
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }
    }
}
