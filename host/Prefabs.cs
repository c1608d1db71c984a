// The console host: the prefabs that the scripts load from Prefab/..., built in code. Effects not listed
// here stay blank objects (the engine stand-in makes them).
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Build;

/// <summary>
/// Builds, in code, each prefab the game scripts load by path. Each one is a new tree: a root
/// GameObject carrying the script, children named after the script's fields, and buttons whose
/// persistent click listeners call the script's handlers with fixed arguments. Each builder first
/// fills by hand the fields that need a certain shape, parent or listener, then calls Wire, which
/// gives a plain child only to serialized reference fields that are still null, so the hand-built
/// parts stay. Steps that use a field only Wire creates, such as Tensei's images, Option's sliders
/// and Help's scroll, must come after that call.
/// </summary>
public static class Prefabs
{
    /// <summary>
    /// Each entry pairs a load path with a builder that makes a new object tree on every call and
    /// returns its root.
    /// </summary>
    public static void Register()
    {
        Engine.RegisterPrefab("Prefab/Player", Player);
        Engine.RegisterPrefab("Prefab/Chara", Chara);
        Engine.RegisterPrefab("Prefab/Coin", Coin);
        Engine.RegisterPrefab("Prefab/Dia", Dia);
        Engine.RegisterPrefab("Prefab/Bullet", Bullet);
        Engine.RegisterPrefab("Prefab/Status", Status);
        Engine.RegisterPrefab("Prefab/Gacha", Gacha);
        Engine.RegisterPrefab("Prefab/Tensei", Tensei);
        Engine.RegisterPrefab("Prefab/Option", Option);
        Engine.RegisterPrefab("Prefab/Ranking", Ranking);
        // RankingDetail and FriendPlayer need nothing beyond what Wire creates, so their builders
        // are inline lambdas.
        Engine.RegisterPrefab("Prefab/RankingDetail", () => Wire(Root<ScriptRankingDetail>("RankingDetail")).gameObject);
        Engine.RegisterPrefab("Prefab/Review", Review);
        Engine.RegisterPrefab("Prefab/Help", Help);
        Engine.RegisterPrefab("Prefab/Login", Login);
        Engine.RegisterPrefab("Prefab/Treasure", Treasure);
        Engine.RegisterPrefab("Prefab/Movie", Movie);
        Engine.RegisterPrefab("Prefab/Friend", Friend);
        Engine.RegisterPrefab("Prefab/FriendPlayer", () => Wire(Root<ScriptFriendPlayer>("FriendPlayer")).gameObject);
        Engine.RegisterPrefab("Prefab/Other", Other);
        Engine.RegisterPrefab("Prefab/OtherGet", OtherGet);
        Engine.RegisterPrefab("Prefab/Cutin", Cutin);
        // The image and text prefabs are one root object with a single component and no script.
        Engine.RegisterPrefab("Prefab/ImageEnemy", () => Root<Image>("ImageEnemy").gameObject);
        Engine.RegisterPrefab("Prefab/ImageDia", () => Root<Image>("ImageDia").gameObject);
        Engine.RegisterPrefab("Prefab/TextWhite", () => Root<TextMeshProUGUI>("TextWhite").gameObject);
        Engine.RegisterPrefab("Prefab/TextYellow", () => Root<TextMeshProUGUI>("TextYellow").gameObject);
        Engine.RegisterPrefab("Prefab/TextBlack", () => Root<TextMeshProUGUI>("TextBlack").gameObject);
    }

    /// <summary>
    /// Unlike Make, the root is never parented, and the component is returned rather than the
    /// object, so callers can set the script's fields straight away.
    /// </summary>
    private static T Root<T>(string name) where T : Component => new GameObject(name).AddComponent<T>();

    private static GameObject Player()
    {
        // No field needs hand wiring here, so Wire runs at once; the collider radius of 0.35 is
        // larger than the coin and gem (0.3) and the bullet (0.15).
        var p = Wire(Root<ScriptPlayer>("Player"));
        Collider(p.gameObject, 0.35f);
        return p.gameObject;
    }

    private static GameObject Chara()
    {
        var c = Root<ScriptChara>("Chara");
        var status = Make("ImageCharaStatus", c.transform);
        // The portrait image and the status button are the same child, so OnStatus is reached by
        // clicking the portrait.
        c.image_chara = status.AddComponent<Image>();
        OnClick(status.AddComponent<Button>(), c, "OnStatus");
        // All three level-up buttons call OnLevelUp and differ only in the fixed int argument, 1,
        // 10 or 100; the CanvasGroup sits on the single-level button itself.
        c.button_levelup = Button(c.transform, "ButtonLevelUp", c, "OnLevelUp", 1);
        c.canvas_group_levelup = c.button_levelup.gameObject.AddComponent<CanvasGroup>();
        c.text_levelup = Label(c.button_levelup.transform, "text_levelup", "");
        c.text_levelup_atk = Label(c.button_levelup.transform, "text_levelup_atk", "");
        c.button_10levelup = Button(c.transform, "button_10levelup", c, "OnLevelUp", 10);
        c.text_10levelup_atk = Label(c.button_10levelup.transform, "text_10levelup_atk", "");
        c.button_100levelup = Button(c.transform, "button_100levelup", c, "OnLevelUp", 100);
        c.text_100levelup_atk = Label(c.button_100levelup.transform, "text_100levelup_atk", "");
        // Runs last so it fills only the fields the lines above left null.
        Wire(c);
        return c.gameObject;
    }

    private static GameObject Coin()
    {
        var c = Wire(Root<ScriptCoin>("Coin"));
        // Component.tag sets the tag of the root object.
        c.tag = "Coin";
        Collider(c.gameObject, 0.3f);
        return c.gameObject;
    }

    private static GameObject Dia()
    {
        var d = Root<ScriptDia>("Dia");
        Collider(d.gameObject, 0.3f);
        return d.gameObject;
    }

    private static GameObject Bullet()
    {
        var b = Root<ScriptBullet>("Bullet");
        b.tag = "Enemy";
        // Four children, color0 to color3, each get an Image, but the array holds their
        // GameObjects, not the images.
        b.color = new GameObject[4];
        for (int i = 0; i < 4; i++) b.color[i] = Make("color" + i, b.transform).AddComponent<Image>().gameObject;
        Collider(b.gameObject, 0.15f);
        return b.gameObject;
    }

    private static GameObject Status()
    {
        var s = Root<ScriptStatus>("Status");
        // OnMove gets 0 from the left button and 1 from the right one.
        s.button_left = Button(s.transform, "button_left", s, "OnMove", 0);
        s.button_right = Button(s.transform, "button_right", s, "OnMove", 1);
        // Only image_visible is kept from this button, as a child inside it; this button, like the
        // twitter and close buttons, is linked to the script only through its listener.
        var visible = Button(s.transform, "button_visible", s, "OnVisible", null, "非表示");
        s.image_visible = Add<Image>("image_visible", visible.transform);
        Button(s.transform, "button_twitter", s, "OnTwitter");
        Button(s.transform, "button_close", s, "OnClose");
        // Five ability rows with ids 1 to 5. Each row has six star images. Its button calls
        // OnAbility on the status script, not on the row, passing the same id; for example the
        // third row passes 3.
        s.ability_list = new ScriptAbility[5];
        for (int i = 0; i < 5; i++)
        {
            var a = Add<ScriptAbility>("Ability" + (i + 1), s.transform);
            a.id = i + 1;
            a.image_rare = new Image[6];
            for (int r = 0; r < 6; r++) a.image_rare[r] = Add<Image>("star" + (r + 1), a.transform);
            a.button_ability = Button(a.transform, "button_ability", s, "OnAbility", i + 1);
            a.text_dia = Label(a.button_ability.transform, "text_dia", "");
            // Wire on the row runs before Wire on the status, so each row's own leftover fields
            // become children of that row.
            Wire(a);
            s.ability_list[i] = a;
        }
        Wire(s);
        return s.gameObject;
    }

    private static GameObject Gacha()
    {
        var g = Root<ScriptGacha>("Gacha");
        // The root itself carries an Image, besides the children.
        g.gameObject.AddComponent<Image>();
        Button(g.transform, "button_close", g, "OnClose");
        Button(g.transform, "button_twitter", g, "OnTwitter");
        Wire(g);
        return g.gameObject;
    }

    private static GameObject Tensei()
    {
        var t = Root<ScriptTensei>("Tensei");
        t.button_ok = Button(t.transform, "button_ok", t, "OnOk", null, "转生");
        t.button_ok2 = Button(t.transform, "button_ok2", t, "OnOk2", null, "OK");
        // The second OK button is built inactive, so the walk in Host skips it until the script
        // activates it.
        t.button_ok2.gameObject.SetActive(false);
        t.button_cancel = Button(t.transform, "button_cancel", t, "OnCancel", null, "取消");
        t.image_dia = Add<Image>("image_dia", t.transform);
        t.text_dia = Label(t.image_dia.transform, "text_dia", "");
        // The flash and door images are not built by hand; they exist only after Wire, which is
        // why they are deactivated after this call and not before it.
        Wire(t);
        t.image_flash.gameObject.SetActive(false);
        t.image_door_left.gameObject.SetActive(false);
        t.image_door_right.gameObject.SetActive(false);
        return t.gameObject;
    }

    private static GameObject Option()
    {
        // Wire runs first so the three sliders and four check images exist; each slider's
        // onValueChanged calls OnSliderChange with that slider as the fixed argument.
        var o = Wire(Root<ScriptOption>("Option"));
        foreach (var s in new[] { o.slider_se, o.slider_bgm, o.slider_voice }) Call(s.onValueChanged, o, "OnSliderChange", s);
        foreach (var img in new[] { o.image_check_attack, o.image_check_coin, o.image_check_heal, o.image_check_damage })
        {
            // The button name comes from the image name, for example image_check_coin gives
            // button_coin; the image is then moved under its button and is also the argument
            // passed to OnEffectChange.
            var b = Button(o.transform, "button_" + img.name.Substring("image_check_".Length), o, "OnEffectChange", img);
            img.transform.SetParent(b.transform, false);
        }
        // text_name is the same Text that Wire put under the input field as its textComponent, so
        // both show one value.
        o.text_name = o.input_field_name.textComponent;
        Call(o.input_field_name.onEndEdit, o, "OnName");
        Button(o.transform, "button_review", o, "OnReview");
        Button(o.transform, "button_mail", o, "OnOpenMailer");
        Button(o.transform, "button_bgm", o, "OnBGMTwitter");
        Button(o.transform, "button_developer", o, "OnDeveloper");
        Button(o.transform, "button_hp", o, "OnHp");
        Button(o.transform, "button_follow", o, "OnFollow");
        Button(o.transform, "button_close", o, "OnClose");
        return o.gameObject;
    }

    private static GameObject Ranking()
    {
        var r = Root<ScriptRanking>("Ranking");
        r.button_view = Button(r.transform, "button_view", r, "OnView");
        // The view label holds rich-text size tags inside its text; text_loading starts as
        // "Loading...".
        r.text_view = Label(r.button_view.transform, "text_view", "1～1000位\n<size=20>を</size>表示<size=20>する</size>");
        r.text_loading = Label(r.transform, "text_loading", "Loading...");
        Button(r.transform, "button_twitter", r, "OnTwitter");
        Button(r.transform, "button_close", r, "OnRankingClose");
        Wire(r);
        return r.gameObject;
    }

    private static GameObject Review()
    {
        var r = Root<ScriptReview>("Review");
        Label(r.transform, "text_message", "请给我们评价吧！");
        // The three buttons call the same OnButton, told apart only by the index 0, 1 or 2.
        Button(r.transform, "button_review", r, "OnButton", 0);
        Button(r.transform, "button_later", r, "OnButton", 1);
        Button(r.transform, "button_never", r, "OnButton", 2);
        Wire(r);
        return r.gameObject;
    }

    private static GameObject Help()
    {
        var h = Wire(Root<ScriptHelp>("Help"));
        // scroll_rest exists only after the Wire call above, and the help text is placed under it.
        Label(h.scroll_rest.transform, "text_help", "点击怪兽进行攻击，收集金币来升级符卡和同伴。");
        Button(h.transform, "button_close", h, "OnClose");
        return h.gameObject;
    }

    private static GameObject Login()
    {
        var l = Root<ScriptLogin>("Login");
        l.gameObject.AddComponent<Image>();
        // group_login holds the login image and the gold text; the OK button stays outside that
        // group.
        l.group_login = Make("group_login", l.transform);
        l.image_login = Add<Image>("image_login", l.group_login.transform);
        l.text_gold = Label(l.group_login.transform, "text_gold", "");
        Button(l.transform, "button_ok", l, "OnLoginOk", null, "OK");
        Wire(l);
        return l.gameObject;
    }

    private static GameObject Treasure()
    {
        var t = Root<ScriptTreasure>("Treasure");
        // Tagged "TREASURE", with a CanvasGroup on the root; the character image sits inside the
        // tap button and carries the Outline kept in out_line.
        t.tag = "TREASURE";
        t.canvas_group = t.gameObject.AddComponent<CanvasGroup>();
        var button = Button(t.transform, "button_treasure", t, "OnTap");
        t.image_chara = Add<Image>("image_chara", button.transform);
        t.out_line = t.image_chara.gameObject.AddComponent<Outline>();
        // Both wings are plain objects under group_wing.
        t.group_wing = Make("group_wing", t.transform);
        t.wing_left = Make("wing_left", t.group_wing.transform);
        t.wing_right = Make("wing_right", t.group_wing.transform);
        Wire(t);
        return t.gameObject;
    }

    private static GameObject Movie()
    {
        var m = Root<ScriptMovie>("Movie");
        var ok = Button(m.transform, "button_movie_ok", m, "OnMovieOk");
        // The movie OK button's label is the script's text_button, which starts empty.
        m.text_button = Label(ok.transform, "text_button", "");
        m.group_movie = Make("group_movie", m.transform);
        m.image_movie = Add<Image>("image_movie", m.group_movie.transform);
        m.text_movie_gold = Label(m.group_movie.transform, "text_movie_gold", "");
        Button(m.transform, "button_twitter", m, "OnTwitter");
        Button(m.transform, "button_close", m, "OnMovieClose");
        Wire(m);
        return m.gameObject;
    }

    private static GameObject Friend()
    {
        var f = Root<ScriptFriend>("Friend");
        // Friend, and Cutin below, get only a CanvasGroup on the root by hand; every other field
        // comes from Wire.
        f.canvas_group = f.gameObject.AddComponent<CanvasGroup>();
        Wire(f);
        return f.gameObject;
    }

    private static GameObject Other()
    {
        var o = Root<ScriptOther>("Other");
        var card = Button(o.transform, "button_card", o, "OnOtherScale");
        o.image_chara = Add<Image>("image_chara", card.transform);
        o.image_count = Make("image_count", o.transform).AddComponent<Image>();
        o.text_count = Label(o.image_count.transform, "text_count", "");
        Wire(o);
        return o.gameObject;
    }

    private static GameObject OtherGet()
    {
        var o = Root<ScriptOtherGet>("OtherGet");
        o.button_ok = Button(o.transform, "button_ok", o, "OnClose", null, "OK");
        o.button_twitter = Button(o.transform, "button_twitter", o, "OnTwitter");
        Wire(o);
        return o.gameObject;
    }

    private static GameObject Cutin()
    {
        var c = Root<ScriptCutin>("Cutin");
        c.canvas_group = c.gameObject.AddComponent<CanvasGroup>();
        Wire(c);
        return c.gameObject;
    }
}
