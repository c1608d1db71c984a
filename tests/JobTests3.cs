/*
 * Checks the options, ranking, review prompt, help, sharing, ad timing and sound on a running
 * game, each test in its own TestGame. Most tests start from TestGame.Quiet with optional SQL.
 * They drive the interface with text commands, then read manager singletons, named clones, and
 * Main columns through game.Sql or MainInt. Logged lines from ad, share, URL and audio calls count
 * how often each of those calls ran. Ranking rows come from SaveRecord, and Restart shows which
 * settings persist.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public partial class JobTests
{
    [Fact]
    public void Job18_OptionsAreSavedAndObeyed()
    {
        using (var game = new TestGame(TestGame.Quiet))
        {
            // Slider value 3 becomes the stored SE volume; the label shows ten times that as a
            // percent, so 3 becomes 30%.
            game.Run("click button_option", "wait 0.5", "slide slider_se 3");
            var option = game.Find<ScriptOption>("Option(Clone)");
            Assert.Equal(3, AudioManager.Instance.GetVolumeSE());
            Assert.Equal(3, game.MainInt("SE"));
            Assert.Equal("30%", option.text_se.text);
            // A fresh save reports best floor 1, and a play time that is still under ten seconds.
            Assert.Equal("1F", option.text_best_floor.text);
            Assert.StartsWith("00：00：0", option.text_play_time.text);

            // The coin toggle sets EFFECTCOIN to 0, the typed name is saved to Main, and the hp
            // button opens a link that shows up in the log.
            game.Run("click button_coin", "type input_field_name Bob", "click button_hp", "click button_close", "wait 0.5");
            Assert.Equal(0, game.MainInt("EFFECTCOIN"));
            Assert.Equal("Bob", (string)game.Sql("select NAME from Main").Rows[0]["NAME"]);
            Assert.True(game.Logged("[open url] http://studio.example/"));
            Assert.Null(game.Find<ScriptOption>("Option(Clone)"));

            game.Run("tap 2", "wait 7");
            Assert.True(DataManager.Instance.GetGold() > 0);
            // With EFFECTCOIN at 0, tapping still earns gold, but no TextBlack(Clone) object is
            // created.
            Assert.DoesNotContain(Engine.AllObjects(), g => g.name == "TextBlack(Clone)");

            // After a restart the slider reads 3 and the coin check is hidden, so both settings
            // were kept in the save.
            game.Restart();
            game.Run("click button_option", "wait 0.5");
            Assert.Equal(3f, game.Find<ScriptOption>("Option(Clone)").slider_se.value);
            Assert.False(game.Find<ScriptOption>("Option(Clone)").image_check_coin.gameObject.activeSelf);
        }
    }

    [Fact]
    public void Job19_RankingListsScoresWithOwnRow()
    {
        using (var game = new TestGame(TestGame.Quiet + "; update Main set FLOOR = 20, BEST_FLOOR = 20, NAME = 'Bob'"))
        {
            // Rows at floors 50 and 5 surround the own floor 20, so the sorted list must put the
            // own row second, with a white frame.
            SaveRecord("Alice", 50);
            SaveRecord("Carol", 5);
            game.Run("click button_ranking", "wait 0.5");
            var ranking = game.Find<ScriptRanking>("Ranking(Clone)");
            var rows = Enumerable.Range(0, ranking.content_all.transform.childCount)
                .Select(i => ranking.content_all.transform.GetChild(i).GetComponent<ScriptRankingDetail>()).ToList();
            Assert.Equal(new[] { "Alice", "Bob", "Carol" }, rows.Select(r => r.text_name.text));
            Assert.Equal(Color.white, rows[1].image_frame.color);
            var self = ranking.content_self.transform.GetChild(0).GetComponent<ScriptRankingDetail>();
            // The own panel shows rank 2 with its unit inside a rich-text size tag. A non-empty
            // NcmbId shows that opening the ranking sent the own score.
            Assert.Equal("2<size=25>位</size>", self.text_rank.text);
            Assert.NotEqual(string.Empty, DataManager.Instance.GetNcmbId());

            // button_view switches the range label between the top 100 and the top 1000; with
            // three records the list still has three rows.
            game.Run("click button_view");
            Assert.StartsWith("1～100位", ranking.text_view.text);
            Assert.Equal(3, ranking.content_all.transform.childCount);
            game.Run("click button_view");
            Assert.StartsWith("1～1000位", ranking.text_view.text);
            // The second share button posts the own floor 20 and rank 2.
            game.Run("click button_twitter 2", "wait 1");
            Assert.True(game.Logged("20F到達！現在2位！"));
        }
    }

    [Fact]
    public void Job21_ReviewPromptLaterNeverAndStoreLink()
    {
        using (var game = new TestGame(TestGame.Quiet))
        {
            // Later only closes the prompt, and REVIEW stays at 0.
            PlayManager.Instance.OnReview();
            game.Run("wait 0.5", "click button_later", "wait 0.5");
            Assert.True(PlayManager.Instance.review == null);
            Assert.Equal(0, DataManager.Instance.GetReview());

            PlayManager.Instance.OnReview();
            // Never sets REVIEW to 1 in memory and in Main, yet a direct OnReview call still shows
            // the prompt afterwards.
            game.Run("wait 0.5", "click button_never", "wait 0.5");
            Assert.Equal(1, DataManager.Instance.GetReview());
            Assert.Equal(1, game.MainInt("REVIEW"));

            PlayManager.Instance.OnReview();
            // The review button opens the store link, which shows up as a logged URL.
            game.Run("wait 0.5", "click button_review");
            Assert.True(game.Logged("[open url] https://goo.gl/P5t9at"));
        }
    }

    [Fact]
    public void Job22_HelpOpensAtTheTopAndCloses()
    {
        using (var game = new TestGame(TestGame.Quiet))
        {
            game.Run("click button_help", "wait 0.5");
            var help = game.Find<ScriptHelp>("Help(Clone)");
            // Help is parented to the canvas from GetFRCanvas and opens scrolled to the top, since
            // 1 is the top for verticalNormalizedPosition.
            Assert.Equal(PlayManager.Instance.GetFRCanvas().transform, help.transform.parent);
            Assert.Equal(1f, help.scroll_rest.verticalNormalizedPosition);
            Assert.True(help.scroll_rest.gameObject.activeSelf);
            game.Run("click button_close", "wait 0.5");
            Assert.Null(game.Find<ScriptHelp>("Help(Clone)"));
        }
    }

    [Fact]
    public void Job23_SharingPostsTextAndScreenshot()
    {
        using (var game = new TestGame(TestGame.Quiet + OneChara))
        {
            // Sharing first captures a screenshot, then shares the floor text together with ss.png
            // from the save folder, which must exist on disk.
            game.Run("click button_twitter", "wait 1");
            Assert.True(game.Logged("[screenshot]"));
            Assert.True(game.Logged("1F爆進中！"));
            Assert.Contains(Engine.Log, l => l.StartsWith("[Share]") && l.Contains(game.Folder + "/ss.png"));
            Assert.True(File.Exists(Path.Combine(game.Folder, "ss.png")));
            // Sharing from the character status screen posts a text with the character's name.
            game.Run("click ImageChara", "wait 0.3", "click ImageCharaStatus", "wait 0.5", "click button_twitter 2", "wait 1");
            Assert.True(game.Logged("「灵梦」育成中！"));
        }
    }

    [Fact]
    public void Job24_InterstitialAfterTwoMinutesOnClosingATab()
    {
        using (var game = new TestGame(TestGame.Quiet))
        {
            // Opening and closing the skill tab within one second shows no interstitial.
            game.Run("click ImageSkill", "wait 1", "click ImageSkill");
            Assert.False(game.Logged("interstitial"));
            int banners = game.Count("banner ad shown");
            // After 121 s, just over two minutes, closing the tab shows exactly one interstitial
            // and shows the banner once more.
            game.Run("click ImageSkill", "wait 121", "click ImageSkill");
            Assert.Equal(1, game.Count("interstitial"));
            Assert.Equal(banners + 1, game.Count("banner ad shown"));
        }
    }

    [Fact]
    public void Job25_SoundsAtStoredVolumesWithFrameGaps()
    {
        using (var game = new TestGame(TestGame.Quiet + "; update Main set SE = 3"))
        {
            // Background music plays at 0.7 from the start. With SE stored as 3, effects play at
            // 0.3, a tenth of the stored value.
            Assert.True(game.Logged("[sound] bgm bgm_play vol 0.7"));
            AudioManager.Instance.PlaySE("se_attack1");
            AudioManager.Instance.PlaySE("se_attack2");
            AudioManager.Instance.PlayVOICE("voice_marisa");
            // The prefix matches both effect names, so a count of 1 means the second effect in the
            // same frame was not played; the voice plays alongside at 0.7.
            Assert.Equal(1, game.Count("[sound] se_attack"));
            Assert.True(game.Logged("[sound] se_attack1 vol 0.3"));
            Assert.True(game.Logged("[sound] voice_marisa vol 0.7"));
            // Ten more voices in the same frame: all ten voice sources are busy for the last one, which still plays.
            var voices = new System.Threading.Thread(() => { for (int i = 0; i < 10; i++) AudioManager.Instance.PlayVOICE("voice_marisa"); }) { IsBackground = true };
            // The voices run on a background thread joined with a 5 s limit, so a hang fails the
            // test instead of blocking it; all eleven voice lines must be logged.
            voices.Start();
            Assert.True(voices.Join(5000));
            Assert.Equal(11, game.Count("[sound] voice_marisa"));
            // After 0.2 s, past the frame gap, an effect plays again at 0.3.
            game.Wait(0.2f);
            AudioManager.Instance.PlaySE("se_attack2");
            Assert.True(game.Logged("[sound] se_attack2 vol 0.3"));
        }
    }
}
