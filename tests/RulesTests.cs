/*
 * Checks single game rules one at a time, each in a fresh TestGame. The rules cover random ranges,
 * number text, enemy HP and gold formulas, skill atk and level-up cost, ability rolls and totals,
 * time-away coins and login gems, ranking order and offline behaviour, and quoting in the
 * database. Most tests call manager singletons directly and compare with values worked out from
 * the formulas. A few set private fields by reflection, or push NCMB records and wait 0.2 s for
 * asynchronous callbacks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using NCMB;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules that the jobs rest on, each read from src/ and checked on a running game (fresh save
/// folder, seeded Random, fixed frames).
/// </summary>
public class RulesTests
{
    /// <summary>
    /// 28 nines is the largest 28-digit decimal, one digit shorter than decimal.MaxValue. It is the
    /// cap expected for gold and for enemy HP.
    /// </summary>
    private static readonly decimal Nines28 = decimal.Parse("9999999999999999999999999999");

    //-----------------------------------------------------------------------------------
    // CommonManager
    //-----------------------------------------------------------------------------------

    [Fact]
    public void RandomRangeSkipsTheExcludedValueAndReachesBothEnds()
    {
        using (var game = new TestGame())
        {
            var common = CommonManager.Instance;

            // Excluded value inside the range: never drawn, everything else (both ends) is.
            var seen = new HashSet<int>();
            // Over 200 draws from 0 to 7 with 3 excluded, all seven other values must appear, both
            // ends included.
            for (int i = 0; i < 200; i++)
            {
                int v = common.GetRandomRange(0, 7, 3);
                Assert.NotEqual(3, v);
                Assert.InRange(v, 0, 7);
                seen.Add(v);
            }
            Assert.Equal(new[] { 0, 1, 2, 4, 5, 6, 7 }, seen.OrderBy(x => x));

            // Excluded value at the end of the range: the slot machine never steps past end.
            seen.Clear();
            // With the end value excluded, the draws stay within 0 to 6 and still reach 6.
            for (int i = 0; i < 200; i++)
            {
                int v = common.GetRandomRange(0, 7, 7);
                Assert.InRange(v, 0, 6);
                seen.Add(v);
            }
            Assert.Contains(6, seen);

            // Excluded value outside the range: end is inclusive.
            seen.Clear();
            // -1 lies outside 1 to 3, so nothing is excluded and the end value 3 is drawn as well.
            for (int i = 0; i < 200; i++)
            {
                int v = common.GetRandomRange(1, 3, -1);
                Assert.InRange(v, 1, 3);
                seen.Add(v);
            }
            Assert.Equal(new[] { 1, 2, 3 }, seen.OrderBy(x => x));

            // GetRandom: num 0 is never true, num == all and num > all always true.
            for (int i = 0; i < 200; i++)
            {
                Assert.False(common.GetRandom(0, 10));
                Assert.True(common.GetRandom(10, 10));
                Assert.True(common.GetRandom(12, 10));
            }
        }
    }

    [Theory]
    [InlineData("-123456", "-123456")]   // negative: plain, no unit
    [InlineData("9999", "9999")]         // below 5 digits: plain
    [InlineData("10000", "1.0万")]        // one leading digit: one decimal place
    [InlineData("123456", "12万")]        // several leading digits: no decimal
    [InlineData("123456789", "1.2亿")]    // the next group of four digits takes the next unit
    public void GetTextGroupsDigitsInUnitsOfTenThousand(string value, string text)
    {
        using (var game = new TestGame())
        {
            // Tracing the cases: 123456 splits into 12|3456, so its two leading digits show as 12
            // with the ten-thousand unit. 123456789 splits into 1|2345|6789, leaving a single
            // leading digit, so it keeps one decimal, 1.2, with the next unit.
            Assert.Equal(text, CommonManager.Instance.GetText(decimal.Parse(value, CultureInfo.InvariantCulture)));
        }
    }

    //-----------------------------------------------------------------------------------
    // EnemyManager
    //-----------------------------------------------------------------------------------

    [Theory]
    [InlineData(7, 1)]       // a plain floor
    [InlineData(10, 10)]     // every tenth floor ×10
    [InlineData(100, 50)]    // every hundredth floor ×50 (not also ×10)
    [InlineData(3105, 0)]    // above floor 3104: the 28-nines cap
    [InlineData(2990, 0)]    // a tenth floor whose ×10 would pass the decimal range: the same cap
    public void EnemyHpFollowsTheFloorFormula(int floor, int multiplier)
    {
        using (var game = new TestGame())
        {
            EnemyManager.Instance.SetData(floor);

            // Repeats the formula floor((floor·10 + 20·1.02^floor) × multiplier), with the power
            // computed in float. Floor 10: 100 + 24.38 = 124.38, and × 10 = 1243.8 → 1243. At 2990
            // the power term is about 1.0e27, so × 10 passes the 28 nines; at 3105 the term alone
            // is about 1.0e28.
            decimal expected = multiplier == 0
                ? Nines28
                : decimal.Floor((floor * 10 + (decimal)(20f * Mathf.Pow(1.02f, floor))) * multiplier);
            Assert.Equal(expected, EnemyManager.Instance.GetHp());
            Assert.Equal(expected, EnemyManager.Instance.GetMaxHp());
        }
    }

    //-----------------------------------------------------------------------------------
    // DataManager: gold
    //-----------------------------------------------------------------------------------

    [Fact]
    public void AddGoldIsCappedAtTwentyEightNines()
    {
        using (var game = new TestGame())
        {
            var data = DataManager.Instance;
            // ResetGold gives the sums below a start of 0: (N − 10) + 5 = N − 5.
            data.ResetGold();

            data.AddGold(Nines28 - 10);
            data.AddGold(5);
            Assert.Equal(Nines28 - 5, data.GetGold());     // 28 digits: kept as it is

            data.AddGold(100);                              // 29 digits: capped
            Assert.Equal(Nines28, data.GetGold());

            data.AddGold(Nines28);                          // far beyond: still the cap
            Assert.Equal(Nines28, data.GetGold());

            data.AddGold(-Nines28 + 1);                     // spending from the cap works
            Assert.Equal(1m, data.GetGold());
        }
    }

    /// <summary>
    /// Repeats the kill-gold formula: the floor is capped at 3000, then (f − 1)/5 + 1.02^(f/1.2),
    /// with the power in float. Floor 1 gives 0 + 1.02^0.83 ≈ 1.017, and floor 11 gives 2 +
    /// 1.02^9.17 ≈ 3.199.
    /// </summary>
    private static decimal BaseGold(int floor)
    {
        decimal f = Math.Min(floor, 3000);
        return (f - 1) / 5 + (decimal)Mathf.Pow(1.02f, (float)f / 1.2f);
    }

    [Fact]
    public void KillGoldFollowsFloorGoldRushAndCardBonus()
    {
        using (var game = new TestGame())
        {
            game.CloseLogin();
            var data = DataManager.Instance;
            Assert.Equal(1, data.GetFloor());
            Assert.Equal(BaseGold(1), data.GetGetGold());

            data.AddFloor(10);
            Assert.Equal(BaseGold(11), data.GetGetGold());
            Assert.True(BaseGold(11) > BaseGold(1));

            // The floor counts only up to 3000.
            data.AddFloor(3500 - 11);
            Assert.Equal(BaseGold(3000), data.GetGetGold());
            decimal plain = data.GetGetGold();

            // A 5% card (rare 1, one copy) adds 5% once the base gold is recalculated.
            Assert.NotNull(EnemyManager.Instance.AddEnemy("boss_r1_dragon"));
            Assert.Equal(5, EnemyManager.Instance.GetCardPercent());
            // GetGetGold shows the card only after CalcBaseGold runs.
            data.CalcBaseGold();
            // Compared within 0.000001 rather than exactly, against plain × 1.05.
            Assert.True(Math.Abs(plain * 1.05m - data.GetGetGold()) < 0.000001m);

            // Gold Rush (skill 6) while active adds its atk in hundredths of a percent: level 1 is
            // 5000, i.e. +50%.
            SkillManager.Instance.AddLevel(6, 1);
            // button_list starts at skill 1, as the jobs show with button_list[0] for
            // button_skill1, so index 5 is skill 6.
            SkillManager.Instance.SetButtonEnable(5);
            SkillManager.Instance.button_list[5].UseSkill();
            Assert.True(SkillManager.Instance.GetSkill(6));
            // The card and Gold Rush multiply: plain × 1.05 × 1.5.
            Assert.True(Math.Abs(plain * 1.05m * 1.5m - data.GetGetGold()) < 0.000001m);
        }
    }

    //-----------------------------------------------------------------------------------
    // Skills
    //-----------------------------------------------------------------------------------

    [Theory]
    [InlineData(0, 99, 118, 1, 16)]        // tap: (level-1) + 1.03^level, from level 1 to 100
    [InlineData(1, 10, 10600, 60, 600)]    // Marisa: 10000 + 60·level
    [InlineData(2, 10, 1060, 6, 60)]       // Sakuya: 1000 + 6·level
    [InlineData(3, 1, 5000, 60, 330)]      // Meirin: 5000 at level 1, 5000 + 30·level above
    [InlineData(6, 1, 5000, 60, 330)]      // Nazu: as Meirin
    [InlineData(7, 1, 5000, 60, 330)]      // Youmu: as Meirin
    [InlineData(4, 100, 2336, 12, 119)]    // Aya: 1000 + curve towards 7366 by 1/500 a level
    [InlineData(5, 100, 1359, 8, 77)]      // Tei: 500 + curve towards 4736 by 1/500 a level
    public void SkillAtkPerFamily(int skill, int levels, int atk, int plusOne, int plusTen)
    {
        using (var game = new TestGame())
        {
            var skills = SkillManager.Instance;
            decimal before = skills.GetAtk(skill);
            // Level 0 gives 0 for every skill but tap, which starts at level 1 with atk 1.
            Assert.Equal(skill == 0 ? 1m : 0m, before);
            // GetAtkPlus(skill, n) is the atk gained by n more levels. Tap row: level 100 gives 99
            // + 1.03^100 ≈ 118.2 → 118, level 101 gives 100 + 19.8 → 119 (+1), and level 110 gives
            // 109 + 25.8 → 134 (+16). Skill 3 row: level 2 gives 5000 + 30·2 = 5060 (+60), and
            // level 11 gives 5330 (+330).
            Assert.Equal(atk - before, skills.GetAtkPlus(skill, levels));

            skills.AddLevel(skill, levels);
            // Tap starts at level 1, so its level ends one higher than the levels added.
            Assert.Equal(levels + (skill == 0 ? 1 : 0), skills.GetLevel(skill));
            Assert.Equal(atk, skills.GetAtk(skill));
            Assert.Equal(plusOne, skills.GetAtkPlus(skill, 1));
            Assert.Equal(plusTen, skills.GetAtkPlus(skill, 10));
            // The level is saved.
            Assert.Equal(skills.GetLevel(skill), (int)game.Sql("select LEVEL from Skill where NO = " + skill).Rows[0]["LEVEL"]);
        }
    }

    [Fact]
    public void LevelUpGoldIsTheSumOfSingleLevels()
    {
        using (var game = new TestGame())
        {
            // GetLevelUpGold takes the skill number as an argument, so row 0 serves for every
            // skill checked here.
            ScriptSkill row = SkillManager.Instance.script_skill_list[0];

            // skill·50·level + level²·(skill+1) + 10·1.039^level·(3·skill+2)
            Assert.Equal(20m, row.GetLevelUpGold(0, 0));
            Assert.Equal(186.12m, row.GetLevelUpGold(2, 1));

            // For skills 0, 3 and 6, the cost of 100 levels from level 5 must equal the
            // single-level costs of levels 5 to 104 added up. The two-argument form must equal a
            // count of 1, and the cost must rise with the level.
            for (int skill = 0; skill < 8; skill += 3)
            {
                decimal singles = 0;
                for (int level = 5; level < 105; level++)
                {
                    singles += row.GetLevelUpGold(skill, level, 1);
                }
                Assert.Equal(singles, row.GetLevelUpGold(skill, 5, 100));
                Assert.Equal(row.GetLevelUpGold(skill, 5), row.GetLevelUpGold(skill, 5, 1));
                Assert.True(row.GetLevelUpGold(skill, 6) > row.GetLevelUpGold(skill, 5));
            }
        }
    }

    //-----------------------------------------------------------------------------------
    // Abilities
    //-----------------------------------------------------------------------------------

    [Fact]
    public void AbilityRollNeverFallsBelowTheCurrentRareNorRepeatsItsKind()
    {
        using (var game = new TestGame())
        {
            var abilities = AbilityManager.Instance;

            // The current item is in slot 1, with kind ABILITY_CRI_SCALE, rare 4 and value 4.
            // Every reroll must keep rare 4 or above and change the kind.
            var current = new AbilityManager.AbilityData(1, AbilityManager.ABILITY_CRI_SCALE, 4, 4);
            var kinds = new HashSet<int>();
            var rares = new HashSet<int>();
            for (int i = 0; i < 200; i++)
            {
                var d = abilities.GetData(1, current);
                Assert.True(d.GetRare() >= 4, "rare " + d.GetRare());
                Assert.NotEqual(AbilityManager.ABILITY_CRI_SCALE, d.GetKind());
                kinds.Add(d.GetKind());
                rares.Add(d.GetRare());
            }
            // Over 200 rolls, kinds 0, 1 and 3 and rares 4 to 6 all appear.
            Assert.Equal(new[] { 0, 1, 3 }, kinds.OrderBy(x => x));
            Assert.Equal(new[] { 4, 5, 6 }, rares.OrderBy(x => x));

            // A rare-6 item can only be rerolled into another rare-6 item.
            var top = new AbilityManager.AbilityData(2, AbilityManager.ABILITY_ATK, 6, 100);
            for (int i = 0; i < 50; i++)
            {
                var d = abilities.GetData(2, top);
                Assert.Equal(6, d.GetRare());
                Assert.NotEqual(AbilityManager.ABILITY_ATK, d.GetKind());
            }

            // Empty slots 1 and 2 are fixed: a rare-4 critical-rate item, then a rare-5 sword.
            for (int i = 0; i < 20; i++)
            {
                var first = abilities.GetData(1, null);
                Assert.Equal((3, 4, 12), (first.GetKind(), first.GetRare(), first.GetValue()));
                var second = abilities.GetData(2, null);
                Assert.Equal((0, 5, 50), (second.GetKind(), second.GetRare(), second.GetValue()));
            }
        }
    }

    [Fact]
    public void AbilityTotalsSumPerKindAndOverwriteSlots()
    {
        using (var game = new TestGame())
        {
            const int chara = 42;
            var total = new AbilityManager.AbilityTotalData();
            // Atk sums slots 1 and 4, 20 + 10 = 30, and rare sums all four slots, 2 + 3 + 5 + 1 =
            // 11.
            total.AddData(chara, 1, AbilityManager.ABILITY_ATK, 2, 20);
            total.AddData(chara, 2, AbilityManager.ABILITY_SPEED, 3, 60);
            total.AddData(chara, 3, AbilityManager.ABILITY_CRI_SCALE, 5, 5);
            total.AddData(chara, 4, AbilityManager.ABILITY_ATK, 1, 10);
            Assert.Equal((30, 60, 5, 0, 11),
                (total.GetAtk(), total.GetSpeed(), total.GetCriScale(), total.GetCriPercent(), total.GetRare()));

            // The last slot (4) replaced: its attack and rare leave the totals.
            total.AddData(chara, 4, AbilityManager.ABILITY_CRI_PERCENT, 4, 12);
            // After the swap, atk is 20, critical percent is 12, and rare is 2 + 3 + 5 + 4 = 14.
            // Slot 5 was never filled, so it returns null.
            Assert.Equal((20, 60, 5, 12, 14),
                (total.GetAtk(), total.GetSpeed(), total.GetCriScale(), total.GetCriPercent(), total.GetRare()));
            Assert.Equal(AbilityManager.ABILITY_CRI_PERCENT, total.GetAbilityData(4).GetKind());
            Assert.Null(total.GetAbilityData(5));

            // Saved: four rows, slot 4 updated in place, not added.
            var rows = game.Sql("select NO, KIND, RARE, VALUE from Ability where CHARANO = " + chara + " order by NO").Rows;
            // AddData also writes the Ability table: four rows for character 42, the last holding
            // the new kind, rare 4 and value 12.
            Assert.Equal(4, rows.Count);
            Assert.Equal((4, 3, 4, 12), ((int)rows[3]["NO"], (int)rows[3]["KIND"], (int)rows[3]["RARE"], (int)rows[3]["VALUE"]));

            // SetList from the saved rows gives the same totals; it copies the list.
            var list = DataBaseManager.Instance.GetAbilityList(chara);
            var loaded = new AbilityManager.AbilityTotalData();
            loaded.SetList(list);
            // This item goes into the source list after SetList, and UpdateTotal leaves the totals
            // as they were.
            list.Add(new AbilityManager.AbilityData(5, AbilityManager.ABILITY_ATK, 6, 100));
            loaded.UpdateTotal();
            Assert.Equal((20, 60, 5, 12, 14),
                (loaded.GetAtk(), loaded.GetSpeed(), loaded.GetCriScale(), loaded.GetCriPercent(), loaded.GetRare()));
        }
    }

    //-----------------------------------------------------------------------------------
    // Time away and login bonus
    //-----------------------------------------------------------------------------------

    private static ScriptLogin OpenLogin() =>
        UnityEngine.Object.FindObjectOfType<ScriptLogin>();

    [Fact]
    public void AwayTimeGivesFiveCoinsAMinuteAfterTwoMinutesCappedAt999()
    {
        using (var game = new TestGame())
        {
            game.CloseLogin();
            Assert.Null(OpenLogin());
            var time = TimeManager.Instance;
            // last_time and first_login are non-public, so they are set by reflection to place the
            // last visit at a chosen time.
            FieldInfo lastTime = typeof(TimeManager).GetField("last_time", BindingFlags.NonPublic | BindingFlags.Instance);
            FieldInfo firstLogin = typeof(TimeManager).GetField("first_login", BindingFlags.NonPublic | BindingFlags.Instance);

            // First login: nothing for the time away, and only once.
            lastTime.SetValue(time, DateTime.Now.AddMinutes(-30).AddSeconds(-20));
            firstLogin.SetValue(time, true);
            // With first_login set, the first call pays 0. The second call, with last_time as set,
            // pays 30 whole minutes × 5 = 150; the extra 20 s are dropped.
            Assert.Equal(0, time.GetLastTime());
            Assert.Equal(150, time.GetLastTime());

            // The time of this call is saved as LASTTIME.
            DateTime saved = DateTime.ParseExact((string)game.Sql("select LASTTIME from Main").Rows[0]["LASTTIME"],
                "yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture);
            Assert.True(Math.Abs((DateTime.Now - saved).TotalSeconds) < 5);

            // Under two minutes: nothing; two minutes: 10.
            lastTime.SetValue(time, DateTime.Now.AddSeconds(-110));
            // 110 s is under two minutes, so nothing is paid; 125 s is two whole minutes, so 2 × 5
            // = 10.
            Assert.Equal(0, time.GetLastTime());
            lastTime.SetValue(time, DateTime.Now.AddSeconds(-125));
            Assert.Equal(10, time.GetLastTime());

            // A long absence is capped.
            lastTime.SetValue(time, DateTime.Now.AddDays(-3));
            // Three days are 4320 minutes, or 21600 coins, cut to 999.
            Assert.Equal(999, time.GetLastTime());

            // Login re-reads LASTTIME from the database; with no daily bonus due it shows the coins.
            game.Sql("update Main set LASTTIME = '" + DateTime.Now.AddMinutes(-40).AddSeconds(-20).ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture) + "'");
            // 40 min 20 s back gives 40 × 5 = 200. The 0.2 s wait lets the popup appear before it
            // is read.
            time.Login();
            game.Host.Wait(0.2f);
            Assert.Equal("× 200", OpenLogin().text_gold.text);
        }
    }

    /// <summary>
    /// Days 5, 10, 50 and 100 pay 20, 30, 50 and 100 gems; day 7 is a plain day and pays 10.
    /// </summary>
    [Theory]
    [InlineData(5, 20)]
    [InlineData(10, 30)]
    [InlineData(50, 50)]
    [InlineData(100, 100)]
    [InlineData(7, 10)]
    public void LoginDayGemsStepUpOnMilestoneDays(int day, int gems)
    {
        using (var game = new TestGame())
        {
            game.CloseLogin();
            // A LOGINCOUNT of day − 1 and an old LOGINDATE make the pause and resume below count
            // as login day `day`.
            DataManager.Instance.SetLoginCount(day - 1);
            game.Sql("update Main set LOGINDATE = 20000101");

            game.Run("pause", "resume", "wait 0.2");

            ScriptLogin login = OpenLogin();
            Assert.NotNull(login);
            Assert.Contains("第" + day + "天", login.text_title.text);
            Assert.Equal("× " + gems, login.text_gold.text);
            Assert.Equal(day, DataManager.Instance.GetLoginCount());
            Assert.Equal(day, game.MainInt("LOGINCOUNT"));
            // LOGINDATE becomes today (yesterday only if midnight passed during the test).
            Assert.InRange(game.MainInt("LOGINDATE"),
                int.Parse(DateTime.Now.AddDays(-1).ToString("yyyyMMdd")), int.Parse(DateTime.Now.ToString("yyyyMMdd")));
        }
    }

    //-----------------------------------------------------------------------------------
    // Ranking
    //-----------------------------------------------------------------------------------

    private static void PutRecord(string name, int floor, int tensei, int chara, int other, int cheat)
    {
        // Like SaveRecord, but every sort column is set and Atk is fixed at "100". The save
        // callback asserts that NCMB reported no error.
        var obj = new NCMBObject("Ranking");
        obj["Name"] = name;
        obj["Floor"] = floor;
        obj["Tensei"] = tensei;
        obj["Chara"] = chara;
        obj["Other"] = other;
        obj["Atk"] = "100";
        obj["Cheat"] = cheat;
        obj.SaveAsync(e => Assert.Null(e));
    }

    private static int CountRecords(TestGame game)
    {
        // count stays at -1 if the callback has not run within the 0.2 s wait.
        int count = -1;
        new NCMBQuery<NCMBObject>("Ranking").CountAsync((n, e) => count = n);
        game.Host.Wait(0.2f);
        return count;
    }

    [Fact]
    public void RankingOrdersByFloorTenseiCharaOtherAndCountsStrictlyHigherFloors()
    {
        using (var game = new TestGame())
        {
            PutRecord("a", 10, 2, 0, 0, 0);
            PutRecord("b", 10, 0, 9, 9, 0);
            PutRecord("cheat", 99, 0, 0, 0, 1);
            PutRecord("c", 10, 2, 3, 0, 0);
            PutRecord("d", 20, 0, 0, 0, 0);
            PutRecord("e", 10, 2, 3, 5, 0);
            PutRecord("f", 3, 9, 9, 9, 0);
            game.Host.Wait(0.2f);

            bool called = false;
            RankingManager.Instance.FetchRanking(() => called = true);
            game.Host.Wait(0.2f);
            Assert.True(called);
            Assert.True(RankingManager.Instance.IsRankingDataValid);
            var list = RankingManager.Instance.GetRanking();
            // Sorted by floor first, then tensei, chara and other, all descending. d is at 20; e
            // (2,3,5), c (2,3,0), a (2,0,0) and b (0,9,9) are at 10; f is at 3. The cheat row at
            // 99 is left out.
            Assert.Equal(new[] { "d", "e", "c", "a", "b", "f" }, list.Select(r => r.name));
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, list.Select(r => r.rankNum));
            // The Atk saved as the string "100" is read back as the decimal 100.
            Assert.Equal(100m, list[0].atk);

            // Rank = 1 + non-cheat records with a strictly higher floor: ties share a rank.
            RankingManager.Instance.FetchRank(10);
            game.Host.Wait(0.2f);
            Assert.Equal(2, RankingManager.Instance.GetRank());
            RankingManager.Instance.FetchRank(3);
            game.Host.Wait(0.2f);
            Assert.Equal(6, RankingManager.Instance.GetRank());
        }
    }

    [Fact]
    public void OfflineRankingCallsBackKeepsTheListAndSavesNothing()
    {
        using (var game = new TestGame())
        {
            try
            {
                game.CloseLogin();
                PutRecord("a", 10, 0, 0, 0, 0);
                game.Host.Wait(0.2f);
                RankingManager.Instance.FetchRanking();
                game.Host.Wait(0.2f);
                Assert.Single(RankingManager.Instance.GetRanking());

                // PutRecord goes straight to NCMB and still saves b while the game sees no
                // network, leaving two records on the backend.
                Application.internetReachability = NetworkReachability.NotReachable;
                PutRecord("b", 20, 0, 0, 0, 0);
                game.Host.Wait(0.2f);

                bool called = false;
                RankingManager.Instance.FetchRanking(() => called = true);
                Assert.True(called);                     // at once, without a frame
                game.Host.Wait(0.2f);
                // The offline fetch keeps the earlier list without b and still reports the data as
                // valid.
                Assert.Equal(new[] { "a" }, RankingManager.Instance.GetRanking().Select(r => r.name));
                Assert.True(RankingManager.Instance.IsRankingDataValid);

                bool saved = false;
                RankingManager.Instance.SaveHighScore(() => saved = true);
                game.Host.Wait(0.2f);
                // The offline SaveHighScore does not call back within 0.2 s, leaves NcmbId empty
                // and adds no record.
                Assert.False(saved);
                Assert.Equal(string.Empty, DataManager.Instance.GetNcmbId());
                Assert.Equal(2, CountRecords(game));

                // Back online the same call saves.
                Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
                RankingManager.Instance.SaveHighScore(() => saved = true);
                game.Host.Wait(0.2f);
                Assert.True(saved);
                // Back online, the save calls back, adds a third record and stores an NcmbId.
                Assert.Equal(3, CountRecords(game));
                Assert.NotEqual(string.Empty, DataManager.Instance.GetNcmbId());
            }
            finally
            {
                // Reachability is restored in finally, so later tests are not left offline.
                Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            }
        }
    }

    //-----------------------------------------------------------------------------------
    // Database
    //-----------------------------------------------------------------------------------

    [Fact]
    public void NameWithAQuoteSurvivesARestart()
    {
        using (var game = new TestGame())
        {
            // A name with an apostrophe is stored exactly as typed and read back the same after a
            // restart.
            DataManager.Instance.SetName("O'Neil");
            Assert.Equal("O'Neil", (string)game.Sql("select NAME from Main").Rows[0]["NAME"]);

            game.Restart();
            Assert.Equal("O'Neil", DataManager.Instance.GetName());
        }
    }
}
