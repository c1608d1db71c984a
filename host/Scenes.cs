// The console host: the two scenes of the game, built in code with their fields wired as the scene
// files would hold them, and the script execution order that their Awake calls rely on.
using System;
using UnityEngine;
using UnityEngine.UI;
using static Build;

/// <summary>
/// Builds the title and play scenes as object trees and sets the execution order of fourteen script
/// types. Register numbers those types from -100 upward in the listed order, then registers both
/// scene builders. Title makes one root object per manager plus the title GUI. Play builds three
/// canvases, fills PlayManager's UI fields by hand before Wire, adds a skill manager with seven
/// skill buttons, eight skill rows and eight arrows, then the character and ability managers, and
/// last a time manager whose tutorial uses objects built earlier in Play, so that order must be
/// kept.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        // Consecutive values: DataBaseManager gets -100, DataManager -99, and so on down the list
        // to TimeManager at -87; types not listed, such as the title GUI, get no entry.
        int order = -100;
        foreach (var type in new[] {
            typeof(DataBaseManager), typeof(DataManager), typeof(CommonManager), typeof(AudioManager),
            typeof(StageManager), typeof(EnemyManager), typeof(PrefabPoolManager), typeof(TouchManager),
            typeof(ScriptSkillButton), typeof(SkillManager), typeof(CharactorManager), typeof(AbilityManager),
            typeof(PlayManager), typeof(TimeManager) })
            Engine.ExecutionOrder[type] = order++;
        Engine.RegisterScene("title", Title);
        Engine.RegisterScene("play", Play);
    }

    /// <summary>
    /// The manager's object is named after its type, for example "DataManager", with no parent.
    /// </summary>
    private static T Manager<T>() where T : Component => new GameObject(typeof(T).Name).AddComponent<T>();

    private static void Title()
    {
        Manager<DataBaseManager>();
        Manager<DataManager>();
        Manager<CommonManager>();
        Manager<AudioManager>();
        Manager<StageManager>();
        Manager<EnemyManager>();
        Manager<SocialManager>();
        Manager<RankingManager>();
        Manager<AdmobManager>();
        var adfuri = Manager<AdfuriManager>();
        // Both fields point to components added to the manager's own object.
        adfuri.adfuri = adfuri.gameObject.AddComponent<AdfurikunUtility>();
        adfuri.adfuri_movie = adfuri.gameObject.AddComponent<AdfurikunMovieRewardUtility>();
        Manager<PrefabPoolManager>();
        Manager<TouchManager>();

        var canvas = Make("TitleCanvas");
        // The stage image, boss image and loading slider are set by hand; Wire then fills any
        // other null field of the title GUI.
        var title = Add<TitleGUI>("TitleGUI", canvas.transform);
        title.image_stage = Add<Image>("image_stage", title.transform);
        title.image_boss = Add<Image>("image_boss", title.transform);
        title.slider_loading = Add<Slider>("slider_loading", title.transform);
        Wire(title);
    }

    private static void Play()
    {
        // Three root canvases: the FW canvas later holds the tap trigger and arrows, the FR canvas
        // the tutorial.
        var canvas = Make("Canvas");
        var fw = Make("FWCanvas");
        var fr = Make("FRCanvas");

        // A null parent leaves PlayManager as a root object of its own.
        var pm = Add<PlayManager>("PlayManager", null);
        pm.canvas = canvas;
        pm.fw_canvas = fw;
        pm.fr_canvas = fr;
        var ui = canvas.transform;

        // background, floor, gold and gems
        pm.image_bg = Add<Image>("image_bg", ui);
        pm.image_floor = Add<Image>("image_floor", ui);
        pm.text_floor = Label(pm.image_floor.transform, "text_floor", "");
        pm.image_gold = Add<Image>("image_gold", ui);
        pm.text_gold = Label(pm.image_gold.transform, "text_gold", "");
        pm.image_dia = Add<Image>("image_dia", ui);
        pm.text_dia = Label(pm.image_dia.transform, "text_dia", "");
        // These four buttons are not kept in fields; only their listeners tie them to PlayManager.
        Button(ui, "button_option", pm, "OnOption");
        Button(ui, "button_ranking", pm, "OnRanking");
        Button(ui, "button_help", pm, "OnHelp");
        Button(ui, "button_twitter", pm, "OnTwitter");

        // the enemy and its HP
        pm.image_enemy_shadow = Add<Image>("image_enemy_shadow", ui);
        pm.image_enemy = Add<Image>("image_enemy", ui);
        // Host.Tap converts the same point, (-1.5, 0, 0), to find where to press on the enemy.
        pm.image_enemy.transform.localPosition = new Vector3(-1.5f, 0f, 0f);
        var hp = Make("group_enemy_hp", ui);
        pm.canvas_group_enemy_hp = hp.AddComponent<CanvasGroup>();
        pm.slider_enemy_hp = Add<Slider>("slider_enemy_hp", hp.transform);
        pm.text_enemy_hp = Label(hp.transform, "text_enemy_hp", "");
        pm.enemy_hp_back_transform = Make("enemy_hp_back", hp.transform).transform;
        pm.image_enemy_rare = Add<Image>("image_enemy_rare", hp.transform);
        pm.text_enemy_rare = Label(pm.image_enemy_rare.transform, "text_enemy_rare", "");
        pm.image_enemy_name = Add<Image>("image_enemy_name", hp.transform);
        pm.text_enemy_name = Label(pm.image_enemy_name.transform, "text_enemy_name", "");
        // EnemyArea is the object Host finds by name to tap or swipe; its three events call OnTap,
        // OnDrag and OnDragExit.
        var area = Add<HostEventTrigger>("EnemyArea", ui);
        Call(area.onClick, pm, "OnTap");
        Call(area.onDrag, pm, "OnDrag");
        Call(area.onDragExit, pm, "OnDragExit");
        // The tap trigger is tagged "Tap", parked at (10000, 10000) and given a 0.5 collider.
        pm.trigger_tap = Make("TriggerTap", fw.transform);
        pm.trigger_tap.tag = "Tap";
        pm.trigger_tap.transform.position = new Vector3(10000, 10000, 0);
        Collider(pm.trigger_tap, 0.5f);

        // boss warnings and magic circles
        pm.group_warning1 = Warning(ui, "group_warning1", out pm.image_warning1, out pm.text_warning1);
        pm.group_warning2 = Warning(ui, "group_warning2", out pm.image_warning2, out pm.text_warning2);
        var w3 = Make("group_warning3", ui, false);
        pm.group_warning3 = w3.AddComponent<CanvasGroup>();
        pm.warning_enemy = Add<Image>("warning_enemy", w3.transform);
        pm.text_warning3 = Add<TMPro.TextMeshProUGUI>("text_warning3", w3.transform);
        pm.text_warning3.text = "WARNING";
        // Both magic circles start inactive; index 0 is the 100 circle and index 1 the 10 circle.
        pm.magic_circle = new[] { Make("magic_circle100", ui, false), Make("magic_circle10", ui, false) };

        // footer tabs
        string[] tabs = { "ImageSkill", "ImageChara", "ImageGacha", "ImageTensei", "ImageOther" };
        string[] labels = { "符卡", "同伴", "扭蛋", "转生", "其他" };
        pm.footer_list = new Button[5];
        // OnTab gets the tab index 0 to 4, and footer_list keeps the buttons in the same order,
        // which the tutorial reads by index.
        for (int i = 0; i < 5; i++) pm.footer_list[i] = Button(ui, tabs[i], pm, "OnTab", i, labels[i]);

        // skill tab with the 8 skill rows
        pm.group_skill = Make("group_skill", ui);
        // Each tab group starts at alpha 0, so Host treats it and everything under it as hidden
        // until a script raises the alpha.
        pm.canvas_group_skill = Closed(pm.group_skill);
        pm.scroll_skill = Make("scroll_skill", pm.group_skill.transform);
        pm.view_skill = Make("view_skill", pm.scroll_skill.transform);
        // The up/down button passes true to its handler, and its label, starting as "↑", is
        // stored.
        pm.text_skill_updown = Label(Button(pm.group_skill.transform, "button_skill_updown", pm, "OnSkillUpDown", true).transform, "text_skill_updown", "↑");

        // chara tab
        pm.group_chara = Make("group_chara", ui);
        pm.canvas_group_chara = Closed(pm.group_chara);
        pm.scroll_chara = Make("scroll_chara", pm.group_chara.transform);
        pm.view_chara = Add<Image>("view_chara", pm.scroll_chara.transform);
        pm.content_chara = Make("content_chara", pm.view_chara.transform);
        pm.text_chara_updown = Label(Button(pm.group_chara.transform, "button_chara_updown", pm, "OnCharaUpDown", true).transform, "text_chara_updown", "↑");

        // gacha tab
        pm.group_gacha = Make("group_gacha", ui);
        pm.canvas_group_gacha = Closed(pm.group_gacha);
        pm.image_gacha = Make("image_gacha", pm.group_gacha.transform);
        pm.text_gacha_count = Label(pm.image_gacha.transform, "text_gacha_count", "");
        var gachaImage = Add<Image>("button_gacha", pm.image_gacha.transform);
        // The gacha image is made first and the Button is added to the same object; OnGachaStart
        // receives that image as its argument.
        pm.button_gacha = OnClick(gachaImage.gameObject.AddComponent<Button>(), pm, "OnGachaStart", gachaImage);
        pm.text_gacha_dia = Label(pm.button_gacha.transform, "text_gacha_dia", "");

        // tensei tab
        pm.group_tensei = Make("group_tensei", ui);
        pm.canvas_group_tensei = Closed(pm.group_tensei);
        pm.image_tensei = Make("image_tensei", pm.group_tensei.transform);
        pm.text_tensei = Label(pm.image_tensei.transform, "text_tensei", "");
        pm.button_tensei = Button(pm.image_tensei.transform, "button_tensei", pm, "OnTenseiReady", null, "转生");

        // other (boss cards) tab
        pm.group_other = Make("group_other", ui);
        pm.canvas_group_other = Closed(pm.group_other);
        pm.image_other = Make("image_other", pm.group_other.transform);
        pm.text_other_count = Label(pm.image_other.transform, "text_other_count", "");
        pm.text_other_toral = Label(pm.image_other.transform, "text_other_toral", "");
        pm.content_other = Make("content_other", pm.image_other.transform);
        pm.image_other_scale = Add<Image>("image_other_scale", pm.group_other.transform);
        // The enlarged card view starts inactive; its parts and two buttons sit under it.
        pm.image_other_scale.gameObject.SetActive(false);
        var scale = pm.image_other_scale.transform;
        pm.image_other_scale_back = Add<Image>("image_other_scale_back", scale);
        pm.image_other_scale_chara = Add<Image>("image_other_scale_chara", scale);
        pm.image_other_scale_rare = Add<Image>("image_other_scale_rare", scale);
        pm.text_other_scale_rare = Label(scale, "text_other_scale_rare", "");
        pm.text_other_scale_name = Label(scale, "text_other_scale_name", "");
        Button(scale, "button_other_scale_twitter", pm, "OnOtherScaleTwitter");
        Button(scale, "button_other_scale_close", pm, "OnOtherScaleClose");

        pm.text_tap = Label(ui, "text_tap", "");
        pm.text_dps = Label(ui, "text_dps", "");
        pm.text_real_dps = Label(ui, "text_real_dps", "");
        // Wire skips gacha, status and review, so those fields stay null instead of getting a
        // child.
        Wire(pm, "gacha", "status", "review");

        // skills: 7 buttons, 8 rows, 8 arrows
        var sm = Add<SkillManager>("SkillManager", null);
        // Values by button index; for example SkillButton3 gets skill_type 3, time_next_limit 30
        // and time_next_use 900.
        int[] active = { 1, 15, 30, 45, 60, 75, 90 };
        int[] cool = { 300, 600, 900, 900, 1200, 1200, 1800 };
        sm.button_list = new ScriptSkillButton[7];
        for (int i = 0; i < 7; i++)
        {
            var b = Add<ScriptSkillButton>("SkillButton" + (i + 1), ui);
            b.skill_type = i + 1;
            b.time_next_limit = active[i];
            b.time_next_use = cool[i];
            b.button_skill = Button(b.transform, "button_skill" + (i + 1), b, "OnSkill");
            b.image_chara = Add<Image>("image_chara", b.button_skill.transform);
            Wire(b);
            sm.button_list[i] = b;
        }
        sm.script_skill_list = new ScriptSkill[8];
        // Rows are named Skill0 to Skill7, while the buttons above are SkillButton1 to
        // SkillButton7.
        for (int i = 0; i < 8; i++) sm.script_skill_list[i] = SkillRow(pm.view_skill.transform, i);
        string[] arrows = { "ArrowDownLeft", "ArrowDown", "ArrowDownRight", "ArrowRight", "ArrowUpRight", "ArrowUp", "ArrowUpLeft", "ArrowLeft" };
        sm.image_arrow = new GameObject[8];
        // Arrow images go under the FW canvas; index 0 is ArrowDownLeft and index 7 ArrowLeft,
        // following the array.
        for (int i = 0; i < 8; i++) sm.image_arrow[i] = Add<Image>(arrows[i], fw.transform).gameObject;

        Manager<CharactorManager>();
        Manager<AbilityManager>();

        var tm = Manager<TimeManager>();
        // Built last because the tutorial takes the footer buttons, the tab canvas groups, the
        // first skill row's level-up button and the gacha button built above.
        tm.script_tutorial = Tutorial(fr.transform, pm, sm);
    }

    private static CanvasGroup Warning(Transform parent, string name, out Image image, out Text text)
    {
        // The group is built inactive; its image and text come out through the out parameters, and
        // the CanvasGroup is the return value.
        var go = Make(name, parent, false);
        image = Add<Image>("image", go.transform);
        text = Label(go.transform, "text", "");
        return go.AddComponent<CanvasGroup>();
    }

    private static CanvasGroup Closed(GameObject group)
    {
        var cg = group.AddComponent<CanvasGroup>();
        cg.alpha = 0;
        return cg;
    }

    /// <summary>
    /// Only the single level-up button starts active, and image_unlock is added after all three
    /// buttons, so in Host's walk it follows them as a sibling and covers them.
    /// </summary>
    private static ScriptSkill SkillRow(Transform parent, int skill)
    {
        var s = Add<ScriptSkill>("Skill" + skill, parent);
        s.skill = skill;
        s.button_levelup = Button(s.transform, "button_levelup", s, "OnLevelUp", 1);
        s.canvas_group_levelup = s.button_levelup.gameObject.AddComponent<CanvasGroup>();
        s.text_skill_get = Label(s.button_levelup.transform, "text_skill_get", "");
        s.text_levelup = Label(s.button_levelup.transform, "text_levelup", "");
        s.text_levelup_atk = Label(s.button_levelup.transform, "text_levelup_atk", "");
        s.button_10levelup = Button(s.transform, "button_10levelup", s, "OnLevelUp", 10);
        s.text_10levelup_atk = Label(s.button_10levelup.transform, "text_10levelup_atk", "");
        s.button_100levelup = Button(s.transform, "button_100levelup", s, "OnLevelUp", 100);
        s.text_100levelup_atk = Label(s.button_100levelup.transform, "text_100levelup_atk", "");
        s.button_10levelup.gameObject.SetActive(false);
        s.button_100levelup.gameObject.SetActive(false);
        s.image_unlock = Add<Image>("image_unlock", s.transform);
        s.text_unlock = Label(s.image_unlock.transform, "text_unlock", "");
        return Wire(s);
    }

    private static ScriptTutorial Tutorial(Transform parent, PlayManager pm, SkillManager sm)
    {
        var t = Add<ScriptTutorial>("Tutorial", parent);
        // The whole tutorial tree starts inactive and is hidden from Host until a script activates
        // it.
        t.gameObject.SetActive(false);
        t.object_skill = pm.footer_list[0].gameObject;
        t.object_chara = pm.footer_list[1].gameObject;
        t.object_gacha = pm.footer_list[2].gameObject;
        t.object_tensei = pm.footer_list[3].gameObject;
        t.object_other = pm.footer_list[4].gameObject;
        t.canvas_group_skill = pm.canvas_group_skill;
        t.canvas_group_chara = pm.canvas_group_chara;
        t.canvas_group_gacha = pm.canvas_group_gacha;
        t.object_skill_levelup = sm.script_skill_list[0].button_levelup.gameObject;
        t.object_gacha_start = pm.button_gacha.gameObject;

        t.image_lock = Add<Image>("image_lock", t.transform);
        t.image_story = Add<Image>("image_story", t.transform);
        t.image_story.gameObject.SetActive(false);
        t.canvas_group_text = Make("group_story_text", t.image_story.transform).AddComponent<CanvasGroup>();
        // The story text group starts at alpha 0, so its opening line is hidden at first.
        t.canvas_group_text.alpha = 0;
        t.text_story = Label(t.canvas_group_text.transform, "text_story", "很久很久以前，幻想乡……");
        t.image_window = Add<Image>("image_window", t.transform);
        t.canvas_group = t.image_window.gameObject.AddComponent<CanvasGroup>();
        t.image_chara = Add<Image>("image_chara", t.image_window.transform);
        // uiText is set by name through reflection on the runtime type; if no field with that name
        // is found, GetField returns null and this line throws.
        SetField(t, "uiText", Label(t.image_window.transform, "text_line", ""));
        t.button_page = Button(t.image_window.transform, "button_page", t, "OnPage", null, "▼");
        // The page button starts inactive.
        t.button_page.gameObject.SetActive(false);
        t.image_name = Add<Image>("image_name", t.transform);
        // The name entry is an InputField whose Text child is its textComponent; ending an edit
        // calls OnName on the tutorial.
        t.text_name = Add<InputField>("text_name", t.image_name.transform);
        t.text_name.textComponent = Label(t.text_name.transform, "Text", "");
        Call(t.text_name.onEndEdit, t, "OnName");
        t.image_hand = Add<Image>("image_hand", t.transform);
        // Wire runs last and fills only the tutorial fields still null.
        return Wire(t);
    }
}
