/*
 * Runs the main play screen of an idle tapping game: it applies damage to the current enemy,
 * advances the floor when the enemy dies, and builds the next enemy, including boss warnings and
 * timed bullet attacks. Damage flows from OnTap, or any other caller, into DamageEnemy, then to
 * EnemyManager.Damage; a kill either drops rewards at once or, on floors divisible by 10, runs
 * DamageEnemyCoroutine, and both paths end with AddFloor and a delayed CreateEnemy. The shared
 * game_type field gates that cycle: CreateEnemy sets GAME_PLAY after a short delay, a kill sets
 * GAME_READY, and the long kill sequence holds GAME_STOP. The class also drives the footer tab
 * panels, whose CanvasGroup alpha of exactly 1 serves as the open flag, and keeps the gold, dia
 * and DPS labels in sync with DataManager and CharactorManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

/// <summary>
/// Scene-wide singleton: Awake removes any duplicate component, so every
/// SingletonMonoBehaviour&lt;PlayManager&gt;.Instance call made in this class reaches the one
/// object that ran Init.
/// </summary>
public class PlayManager : SingletonMonoBehaviour<PlayManager> {
    /// <summary>
    /// Only GAME_PLAY lets DamageEnemy apply damage. GAME_READY is set the moment HP reaches zero.
    /// GAME_STOP is held while the floor-10/100 kill sequence runs, and it also makes
    /// EnemyAttackCoroutine exit.
    /// </summary>
    public enum eGameType {
        GAME_PLAY,
        GAME_READY,
        GAME_STOP,
    }

    private bool debug = false;

    private const float ENEMY_CREATE_TIME = 0.2f;
    private const float ENEMY_DELETE_TIME = 0.2f;

    public eGameType game_type;

    /// <summary>
    /// Tab values double as indices into footer_list, so the footer buttons must be ordered skill,
    /// chara, gacha, tensei, other; TAB_NONE means no panel is open.
    /// </summary>
    private const int TAB_NONE = -1;
    private const int TAB_SKILL = 0;
    private const int TAB_CHARA = 1;
    private const int TAB_GACHA = 2;
    private const int TAB_TENSEI = 3;
    private const int TAB_OTHER = 4;

    /// <summary>
    /// Seconds between refreshes of the open panel in Update; update_rest counts down toward zero
    /// and is reset to this value after each refresh.
    /// </summary>
    private const float UPDATE_TIME = 3.0f;

    private float update_rest;

    public Button[] footer_list;

    public Image image_enemy_shadow;
    public Image image_enemy;

    public CanvasGroup canvas_group_enemy_hp;

    /// <summary>
    /// Resting local position of the enemy image, read in Init before any hit; each hit recoil
    /// snaps back to its x, so rapid hits never leave the enemy drifting.
    /// </summary>
    private Vector2 enemy_pos;

    /// <summary>
    /// Recoil tween of the current hit; DamageEnemy kills it before starting the next one.
    /// </summary>
    private Tweener enemy_tween;

    public Slider slider_enemy_hp;
    public Text text_enemy_hp;
    public Image image_enemy_rare;
    public Image image_enemy_name;
    public Text text_enemy_rare;
    public Text text_enemy_name;
    public Transform enemy_hp_back_transform;

    /// <summary>
    /// Tween that shrinks the trailing HP bar behind the slider; it is killed on each hit and on
    /// each new enemy, so two scale tweens never fight over the bar.
    /// </summary>
    private Tweener tween_enemy_hp;

    public Text text_floor;
    public Image image_floor;
    public Image image_bg;
    public Image image_gold;
    public Image image_dia;

    /// <summary>
    /// Pulse tweens of the gold and dia icons, killed before a new pulse so overlapping gains don't
    /// stack scale.
    /// </summary>
    private Tween gold_tween, dia_tween;

    public GameObject canvas;
    public GameObject fw_canvas;
    public GameObject fr_canvas;

    public GameObject group_skill;
    public CanvasGroup canvas_group_skill;
    public GameObject scroll_skill;
    public GameObject view_skill;
    public Text text_skill_updown;

    public GameObject group_chara;
    public CanvasGroup canvas_group_chara;
    public GameObject scroll_chara;
    public Image view_chara;
    public GameObject content_chara;
    public Text text_chara_updown;
    /// <summary>
    /// Index of the open footer tab, or TAB_NONE; CloseTabAll resets it and OnTab sets it again
    /// after opening a panel.
    /// </summary>
    private int tab_type = TAB_NONE;
    /// <summary>
    /// Rows of the character panel; AddChara keeps them in ascending GetNo order, and
    /// UpdateChara(true) rebuilds them from CharactorManager's player list.
    /// </summary>
    private List<ScriptChara> chara_list = new List<ScriptChara>();

    public GameObject group_gacha;
    public CanvasGroup canvas_group_gacha;
    public GameObject image_gacha;
    public Text text_gacha_dia, text_gacha_count;
    public Button button_gacha;
    public GameObject gacha;

    public GameObject group_tensei;
    public CanvasGroup canvas_group_tensei;
    public GameObject image_tensei;
    public Text text_tensei;
    public Button button_tensei;
    private GameObject tensei;

    public GameObject group_other;
    public CanvasGroup canvas_group_other;
    public GameObject image_other;
    public GameObject content_other;
    public Text text_other_count;
    public Text text_other_toral;
    public Image image_other_scale;
    public Image image_other_scale_rare;
    public Text text_other_scale_rare;
    public Image image_other_scale_back;
    public Image image_other_scale_chara;
    public Text text_other_scale_name;

    public Text text_gold;
    public Text text_dia;
    public Text text_tap;
    public Text text_dps;
    public Text text_real_dps;
    /// <summary>
    /// real_dps collects the damage dealt in the current second and is cleared by RealDpsCoroutine;
    /// real_dps_twitter keeps the total of the last full second.
    /// </summary>
    public decimal real_dps_twitter;
    public decimal real_dps;

    public GameObject status;

    public CanvasGroup group_warning1;
    public Image image_warning1;
    public Text text_warning1;
    public CanvasGroup group_warning2;
    public Image image_warning2;
    public Text text_warning2;
    public CanvasGroup group_warning3;
    public TextMeshProUGUI text_warning3;
    public Image warning_enemy;
    /// <summary>
    /// Index 0 is shown for floor-100 bosses and index 1 for other floor-10 bosses; each is hidden
    /// again when that boss dies, and all of them at TenseiStart.
    /// </summary>
    public GameObject[] magic_circle;


    private Vector2 start_pos;
    private GameObject option, ranking, help;
    /// <summary>
    /// Taps accepted in the current frame: OnTap accepts one and Update resets the count to zero
    /// every frame.
    /// </summary>
    private int tap_count;
    /// <summary>
    /// Counts every accepted tap; the count modulo 3 picks the color of the normal hit effect.
    /// </summary>
    private int tap_count_color = 0;

    private GameObject other_get;

    /// <summary>
    /// Expanded state of the skill and chara panels; the UpDown methods toggle it and it survives
    /// closing and reopening a tab.
    /// </summary>
    private bool skill_scale, chara_scale;


    /// <summary>
    /// Color index given to each bullet in CreateBullet; EnemyAttackCoroutine picks a new one for
    /// each attack round.
    /// </summary>
    private int bullet_color;

    /// <summary>
    /// Dia cost of one gacha draw, also the balance that enables button_gacha.
    /// </summary>
    private const int USE_GACHA_DIA = 10;


    public GameObject review;


    /// <summary>
    /// A second PlayManager destroys only its own component and returns before Init, so just the
    /// first instance builds the UI and persists across scene loads.
    /// </summary>
    private void Awake () {
        if (this != SingletonMonoBehaviour<PlayManager>.Instance) {
            Destroy (this);
            return;
        }

        Init ();

        DontDestroyOnLoad (this.gameObject);
    }

    /// <summary>
    /// Sets up the play screen. enemy_pos is captured before CreateEnemy, and that capture must
    /// come before any hit so recoil resets use the true resting spot. UpdateOther(true) and
    /// UpdateChara(true) build the list contents, and the DPS counter coroutine starts last.
    /// </summary>
    public void Init () {
        debug = false;

        image_bg.sprite = SingletonMonoBehaviour<StageManager>.Instance.GetSprite (0);

        // Endless yoyo squash of 1% on the zoomed card image, giving it a breathing motion.
        image_other_scale_chara.transform.DOScaleY (0.99f, 1.0f).SetLoops (-1, LoopType.Yoyo);
        UpdateOther (true);
        UpdateChara (true);
        SingletonMonoBehaviour<AudioManager>.Instance.PlayBGM ("bgm_play");

        // Adding zero only redraws the stored gold and dia totals on their labels.
        UpdateGold (0);
        UpdateDia ();

        this.image_enemy.transform.DOScaleY (0.985f, 1f).SetLoops (-1, LoopType.Yoyo);
        enemy_pos = this.image_enemy.transform.localPosition;
        SingletonMonoBehaviour<PlayManager>.Instance.UpdateTap ();

        // first=true makes CreateEnemy restore the saved enemy HP and enemy number instead of
        // rolling a new enemy.
        CreateEnemy (true, false);

        StartCoroutine (RealDpsCoroutine ());
    }

    /// <summary>
    /// Once a second it shows the damage that DamageEnemy gathered, copies it to real_dps_twitter
    /// and clears it, so the label shows damage per last second. Example: hits of 40 and 60 within
    /// one second display 100. The loop has no exit of its own.
    /// </summary>
    private IEnumerator RealDpsCoroutine () {
        // One WaitForSeconds is built once and yielded on every pass instead of being allocated
        // each second.
        WaitForSeconds wait = new WaitForSeconds ( 1 );

        while (true) {
            this.text_real_dps.SetText (this.real_dps, "実DPS：");
            this.real_dps_twitter = this.real_dps;
            this.real_dps = 0;
            yield return wait;
        }
    }

    public GameObject GetCanvas () {
        return this.canvas;
    }

    public GameObject GetFWCanvas () {
        return fw_canvas;
    }

    public GameObject GetFRCanvas () {
        return fr_canvas;
    }

    /// <summary>
    /// Kill sequence for floors divisible by 10. It stops play and the characters, drops a first
    /// burst of 10 coins, and after 1.2 s branches. The boss branch (floor divisible by 100) adds a
    /// second burst, a long fade with a stream of coins, a bigger drop and at least three dia. The
    /// other branch bursts the enemy at once. Both branches call AddEnemy and AddFloor(1), schedule
    /// CreateEnemy, and end by restarting the characters.
    /// </summary>
    private IEnumerator DamageEnemyCoroutine (bool boss, decimal gold) {
        // GAME_STOP blocks further damage and makes any running EnemyAttackCoroutine leave at its
        // next check.
        this.game_type = eGameType.GAME_STOP;
        // Paired with StopCharactor(false, true) at the end of this coroutine, which runs after
        // either branch.
        SingletonMonoBehaviour<CharactorManager>.Instance.StopCharactor (true, true);

        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE ("se_enemy_break");

        this.image_enemy.transform.
            DOShakePosition (0.5f, 20, 10, 90, false, true);
        this.image_bg.DOFade (0.2f, 0.1f).SetLoops (2, LoopType.Yoyo);
        // Pick-up effect at a random spot within half a unit of (-1.5, 0), roughly where the enemy
        // stands.
        SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab ("Prefab/2D_PickItem_01", new Vector2 (-1.5f + Random.Range (-0.5f, 0.5f), 0 + Random.Range (-0.5f, 0.5f)), 2);
        // This first burst always drops 10 coins, each worth gold.
        for (int i = 0; i < 10; i++) {
            ScriptCoin coin = SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab ("Prefab/Coin").GetComponent<ScriptCoin> ();
            coin.SetValue (gold);
        }

        // Pause between the first burst and the branch so the first coins and shake can play out.
        yield return new WaitForSeconds(1.2f);
        if (boss){
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE ("se_enemy_break");

            this.image_enemy.transform.
                DOShakePosition (0.5f, 20, 10, 90, false, true);
            
            this.image_bg.DOFade (0.2f, 0.1f).SetLoops (2, LoopType.Yoyo);
            SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab ("Prefab/2D_PickItem_01", new Vector2 (-1.5f + Random.Range (-0.5f, 0.5f), 0 + Random.Range (-0.5f, 0.5f)), 2);
            for (int i = 0; i < 10; i++) {
                ScriptCoin coin = SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab ("Prefab/Coin").GetComponent<ScriptCoin> ();
                coin.SetValue (gold);
            }

            yield return new WaitForSeconds(1.5f);

            // A long, weaker shake that runs under the 6 s fade and the coin stream that follows.
            this.image_enemy.transform.
                DOShakePosition (4.0f, 12.0f, 30, 90, false, true);

            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE ("se_gogogo");

            this.image_enemy.DOFade (0f, 6f).SetEase(Ease.InQuad);
            this.canvas_group_enemy_hp.DOFade (0f, 6f).SetEase(Ease.InQuad);
            SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab ("Prefab/Firework_02", Vector2.zero, 6).transform.rotation = Quaternion.Euler (-90,0,0);
            SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab ("Prefab/God_ray_03", new Vector2 (1.2f,-0.5f), 6).transform.rotation = Quaternion.Euler (60,50,0);
            // 180 steps of at least 0.02 s each fire a coin from (0, 10), so the stream lasts
            // about 3.6 s or more, depending on frame time. Steps 0, 30, 60, 90, 120 and 150, six
            // in all, also add an explosion and a damage sound at a random spot near the enemy.
            WaitForSeconds wait = new WaitForSeconds (0.02f);
            for (int i = 0; i < 180; i++) {
                Vector2 pos = new Vector2 (-1.5f + Random.Range (-1.0f, 1.0f), 0 + Random.Range (-1.0f, 1.0f));
                if (i % 30 == 0) {
                    SingletonMonoBehaviour<AudioManager>.Instance.PlaySE ("se_damage");
                    //fire
                    SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab ("Prefab/2D_AirExplode_03", pos, 2);
                }

                ScriptCoin coin = SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab ("Prefab/Coin").GetComponent<ScriptCoin> ();
                coin.SetValueAndPosition (gold, new Vector2 (0, 10));
                yield return wait;
            }
            
            // Forces the enemy fully transparent once the coin stream ends, before the final break
            // effects.
            this.image_enemy.color = new Color (1, 1, 1, 0);
            
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE ("se_enemy_break");
            SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab ("Prefab/Energy10", new Vector2 (-1.5f, 0f), 3f);
            SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab ("Prefab/2D_PickItem_01", new Vector2 (-1.5f, 0f), 3);
            // Size of the final coin shower, drawn from CommonManager's 30–50 range; each coin
            // carries the same gold value read before the kill.
            int val = SingletonMonoBehaviour<CommonManager>.Instance.GetRandomRange (30, 50);
            
            for (int i = 0; i < val; i++) {
                ScriptCoin coin = SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab ("Prefab/Coin").GetComponent<ScriptCoin> ();
                coin.SetValue (gold);
            }
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE ("se_dia_out");
            // Three dia always drop for a floor-100 boss, and each of the two GetRandom(1, 10)
            // rolls below adds one more.
            SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab ("Prefab/Dia").GetComponent<ScriptDia>().SetValue (1);
            SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab ("Prefab/Dia").GetComponent<ScriptDia>().SetValue (1);
            SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab ("Prefab/Dia").GetComponent<ScriptDia>().SetValue (1);
            if (SingletonMonoBehaviour<CommonManager>.Instance.GetRandom (1, 10)){
                SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab ("Prefab/Dia").GetComponent<ScriptDia>().SetValue (1);
            }
            if (SingletonMonoBehaviour<CommonManager>.Instance.GetRandom (1, 10)){
                SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab ("Prefab/Dia").GetComponent<ScriptDia>().SetValue (1);
            }

            //other
            AddEnemy (true);

            // The floor advances before the delayed CreateEnemy, so the new enemy is built for the
            // next floor.
            SingletonMonoBehaviour<DataManager>.Instance.AddFloor (1);

            // The new enemy appears 0.4 s later, and CreateEnemy then enables play 0.2 s after
            // that.
            DOVirtual.DelayedCall(0.4f, () => {
                CreateEnemy (false, false);
            });

            
            // The background fades out over 0.2 s, its sprite is swapped while it is invisible,
            // and then it fades back in.
            this.image_bg.DOFade (0f, 0.2f);
            yield return new WaitForSeconds(0.2f);

            
            
            this.image_bg.sprite = SingletonMonoBehaviour<StageManager>.Instance.GetSprite (0);

            this.image_bg.DOFade (1f, 0.2f);
            // Hides the floor-100 magic circle that CreateEnemy showed for this boss.
            magic_circle[0].SetActive(false);
        } else{
            // Non-boss floor-10 kill: the flash and burst play at once, with no second wave.
            this.image_bg.DOFade (0.2f, 0.1f).SetLoops (2, LoopType.Yoyo);
            this.image_enemy.SpreadPivot0 (2, 0.3f);
            this.image_enemy.color = new Color (1, 1, 1, 0);
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE ("se_enemy_break");
            SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab ("Prefab/Energy10", new Vector2 (-1.5f, 0f), 3f);
            SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab ("Prefab/2D_PickItem_01", new Vector2 (-1.5f, 0f), 3);
            //coin
            int val = SingletonMonoBehaviour<CommonManager>.Instance.GetRandomRange (10, 20);
            for (int i = 0; i < val; i++) {
                ScriptCoin coin = SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab ("Prefab/Coin").GetComponent<ScriptCoin> ();
                coin.SetValue (gold);
            }
            //dia
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE ("se_dia_out");
            // One dia always drops, and each of the two GetRandom(1, 10) rolls adds another.
            SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab ("Prefab/Dia").GetComponent<ScriptDia>().SetValue (1);
            if (SingletonMonoBehaviour<CommonManager>.Instance.GetRandom (1, 10)){
                SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab ("Prefab/Dia").GetComponent<ScriptDia>().SetValue (1);
            }
            if (SingletonMonoBehaviour<CommonManager>.Instance.GetRandom (1, 10)){
                SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab ("Prefab/Dia").GetComponent<ScriptDia>().SetValue (1);
            }

            //other
            AddEnemy (false);
            
            // The HP bar group fades out here; CreateEnemy fades it back in.
            this.canvas_group_enemy_hp.DOFade (0f, 0.2f);

            SingletonMonoBehaviour<DataManager>.Instance.AddFloor (1);
            
            DOVirtual.DelayedCall(0.4f, () => {
                CreateEnemy (false, false);
            });

            // Hides the floor-10 magic circle shown by CreateEnemy.
            magic_circle[1].SetActive(false);
        }
        

        // Characters resume once the branch ends: after the background swap in the boss branch,
        // and right away in the other branch.
        SingletonMonoBehaviour<CharactorManager>.Instance.StopCharactor (false, true);
    }

    /// <summary>
    /// Public entry point for all damage. Outside GAME_PLAY it does nothing. Otherwise it adds val
    /// to real_dps, may show a floating number, plays a recoil and passes val to
    /// EnemyManager.Damage. It then takes the kill path, or, if the enemy survives, drops one coin
    /// at pos and refreshes the HP display.
    /// </summary>
    public void DamageEnemy (decimal val, Vector2 pos = new Vector2(), bool cri = false, bool tap = false) {
        if (this.game_type != eGameType.GAME_PLAY) {
            return;
        }
        
        this.real_dps += val;

        // Floating damage numbers appear only when DataManager.GetEffectDamage() returns 1; the
        // rest of the hit logic runs either way.
        if (SingletonMonoBehaviour<DataManager>.Instance.GetEffectDamage () == 1) {
            GameObject ins;
            if (cri) {
                ins = SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab ("Prefab/TextYellow", Vector2.zero, 0.8f);
            } else {
                ins = SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab ("Prefab/TextWhite", Vector2.zero, 0.8f);
            }
            // SetParent with worldPositionStays false, then the world position is set to pos, so
            // the number appears where the hit landed.
            ins.transform.SetParent (this.canvas.transform, false);
            ins.transform.position = pos;

            TextMeshProUGUI tmp = ins.GetComponent<TextMeshProUGUI> ();

            // Font size is 50 plus a share of GetFontSize scaled by val over GetMaxAtk, capped at
            // the full share once val reaches GetMaxAtk. Example: GetMaxAtk 1000, GetFontSize 40
            // and val 250 give 50 + 10 = 60, and a critical adds 20, giving 80.
            int size = 50;
            if (val >= SingletonMonoBehaviour<CharactorManager>.Instance.GetMaxAtk ()) {
                size += SingletonMonoBehaviour<CharactorManager>.Instance.GetFontSize ();
            } else {
                // When GetMaxAtk is zero, any non-negative val takes the branch above, so this
                // division is not reached with a zero divisor for such values; the int cast drops
                // the fraction.
                size += (int) (val / SingletonMonoBehaviour<CharactorManager>.Instance.GetMaxAtk () * SingletonMonoBehaviour<CharactorManager>.Instance.GetFontSize ());
            }

            if (cri) {
                size += 20;
            }

            tmp.SetText (val, size);
            // Criticals scale up in place, tap hits jump, and other hits float upward.
            if (cri) {
                tmp.ScaleUp (Color.red);
            } else {
                if (tap) {
                    tmp.MoveJump (Color.red);
                } else {
                    tmp.MoveUp (Color.red);
                }
            }
        }

        
        // The running recoil is killed and x is restored first, so quick hits restart from the
        // resting spot instead of adding offsets.
        if (this.enemy_tween != null) {
            this.enemy_tween.Kill ();
        }
        this.image_enemy.transform.SetLocalPosX (this.enemy_pos.x);
        // Relative move of 0.05–0.2 units to the left over 0.1 s, with local x reset to
        // enemy_pos.x when it completes.
        this.enemy_tween =  this.image_enemy.transform.DOMoveX (Random.Range (-0.2f, -0.05f), 0.1f).SetRelative ().OnComplete (() => {
            this.image_enemy.transform.SetLocalPosX (this.enemy_pos.x);
        });
        

        SingletonMonoBehaviour<EnemyManager>.Instance.Damage (val);
        // The per-coin gold value is read once here, so every coin of this hit or kill carries the
        // same amount.
        decimal gold = SingletonMonoBehaviour<DataManager>.Instance.GetGetGold();
        if (SingletonMonoBehaviour<EnemyManager>.Instance.GetHp () <= 0) {
            this.text_enemy_hp.SetText (0);
            // GAME_READY shuts out further hits until CreateEnemy switches back to GAME_PLAY.
            this.game_type = eGameType.GAME_READY;
            // The floor is still the one just cleared, because AddFloor runs later. Multiples of
            // 100 are tested first since they are also multiples of 10: floor 200 takes the boss
            // sequence, 30 the plain floor-10 sequence, and 37 the inline drop below.
            if (SingletonMonoBehaviour<DataManager>.Instance.GetFloor () % 100 == 0){
                StartCoroutine(DamageEnemyCoroutine (true, gold));
            }
            else if (SingletonMonoBehaviour<DataManager>.Instance.GetFloor () % 10 == 0){
                StartCoroutine(DamageEnemyCoroutine (false, gold));
            } 
            else{
                // Ordinary kill: the coin count comes from CommonManager's 5–10 range, and one
                // GetRandom(1, 20) roll may add one dia.
                int val2 = SingletonMonoBehaviour<CommonManager>.Instance.GetRandomRange (5, 10);
                for (int i = 0; i < val2; i++) {
                    ScriptCoin coin = SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab ("Prefab/Coin").GetComponent<ScriptCoin> ();
                    coin.SetValue (gold);
                }
                if (SingletonMonoBehaviour<CommonManager>.Instance.GetRandom (1, 20)){
                    SingletonMonoBehaviour<AudioManager>.Instance.PlaySE ("se_dia_out");
                    SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab ("Prefab/Dia").GetComponent<ScriptDia>().SetValue (1);
                }

                SingletonMonoBehaviour<AudioManager>.Instance.PlaySE ("se_enemy_break");
                SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab ("Prefab/Energy10", new Vector2 (-1.5f, 0f), 3f);
                this.image_enemy.SpreadPivot0 (2, 0.3f);
                this.image_enemy.color = new Color (1, 1, 1, 0);
                this.canvas_group_enemy_hp.DOFade (0f, 0.2f);
                // The floor advances now, so the CreateEnemy scheduled 0.2 s later builds the next
                // floor's enemy.
                SingletonMonoBehaviour<DataManager>.Instance.AddFloor (1);

                DOVirtual.DelayedCall(0.2f, () => {
                    CreateEnemy (false, false);
                });
            }
            
        } else {
            // A surviving enemy drops one coin per hit, starting at the hit position.
            ScriptCoin coin = SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab ("Prefab/Coin").GetComponent<ScriptCoin> ();
            coin.SetValueAndPosition (gold, pos);
            this.text_enemy_hp.SetText (SingletonMonoBehaviour<EnemyManager>.Instance.GetHp ());
        }
        // Fraction of HP left, for example 300 of 1200 gives 0.25. Unity's Slider clamps the value
        // to its range, so overkill that leaves negative HP still gives the minimum, and the back
        // bar below reads that clamped value.
        this.slider_enemy_hp.value = (float) SingletonMonoBehaviour<EnemyManager>.Instance.GetHp () / (float) SingletonMonoBehaviour<EnemyManager>.Instance.GetMaxHp ();
        if (this.tween_enemy_hp != null) {
            this.tween_enemy_hp.Kill ();
        }
        // The back bar shrinks to the new fraction over 0.5 s, trailing the slider to show the
        // chunk just lost.
        this.tween_enemy_hp = this.enemy_hp_back_transform.DOScaleX (this.slider_enemy_hp.value, 0.5f);
    }

    /// <summary>
    /// Rolls for a collection card after a floor-10/100 kill. val is the card count plus 3, capped
    /// at 10, and halved by integer division when up is true; it is then passed to GetRandom(1,
    /// val). Example: 4 cards give 7, or 3 when up; 7 or more cards give 10, or 5 when up.
    /// </summary>
    private void AddEnemy (bool up=false){
        int val = SingletonMonoBehaviour<EnemyManager>.Instance.GetCardCount ();
        val += 3;
        val = Mathf.Min (val, 10);
        if (up){
            val /= 2;
        }
        if (SingletonMonoBehaviour<CommonManager>.Instance.GetRandom (1, val)) {
            // A previous card popup that is still open is closed before the new one replaces the
            // reference.
            if (other_get!=null && other_get.activeSelf){
                 other_get.GetComponent<ScriptOtherGet>().OnClose();
            }
            other_get = SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab ("Prefab/OtherGet");
            // The killed enemy's sprite is still on image_enemy, because CreateEnemy runs later,
            // so the card shows the defeated boss.
            other_get.GetComponent<ScriptOtherGet> ().SetData (this.image_enemy.sprite, false);

            // The card list is refreshed only while its panel is open; OnOther refreshes it on
            // opening otherwise.
            if (this.canvas_group_other.alpha == 1) {
                UpdateOther ();
            }
        }
    }

    /// <summary>
    /// Builds the enemy for the current DataManager floor. first restores the saved HP and enemy
    /// number, and tensei only changes the flag sent to SetCreateEnemy. Floors divisible by 10 get
    /// a boss, warning banners and EnemyAttack; other floors get a plain sprite with a shadow. It
    /// ends by syncing the HP text, slider and back bar.
    /// </summary>
    public void CreateEnemy (bool first = false, bool tensei = false) {
        // Play resumes 0.2 s later, the same length as the pop-in tweens below, so the enemy can't
        // be hit while it is still scaling in.
        DOVirtual.DelayedCall(0.2f, () => {
            this.game_type = eGameType.GAME_PLAY;
        });
        
        SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab ("Prefab/Heal3", new Vector3 (-1.5f, -1.2f, 0f), 3f);
        this.image_floor.transform.DoScaleUpDownNow (1.1f);
        this.image_floor.Spread (1.5f, 0.5f);
        this.text_floor.text = SingletonMonoBehaviour<DataManager>.Instance.GetFloor ().ToString ();

        // SetData comes first: the saved-HP override and the sprite and boss lookups below all
        // read the state it sets.
        SingletonMonoBehaviour<EnemyManager>.Instance.SetData (SingletonMonoBehaviour<DataManager>.Instance.GetFloor ());
        if (first) {
            // NumberStyles.Float accepts exponent forms such as 1.5E+20; decimal.Parse throws on
            // text it cannot read. An hp of 0 or less keeps the HP that SetData chose.
            decimal hp = decimal.Parse (SingletonMonoBehaviour<DataBaseManager>.Instance.GetString ("ENEMYHP"), System.Globalization.NumberStyles.Float);
            if (hp > 0) {
                SingletonMonoBehaviour<EnemyManager>.Instance.SetHp (hp);
            }
        }
        
        this.image_enemy.transform.DOScaleFromToX(0.0f, 1.0f, 0.2f, 0);
        this.image_enemy.DOFade (1f, 0.2f);
        this.canvas_group_enemy_hp.DOFade (1f, 0.2f);

        if (SingletonMonoBehaviour<DataManager>.Instance.GetFloor () % 10 == 0) {
            if (first) {
                // On restore, the boss is looked up by the saved enemy number; otherwise GetBoss()
                // chooses one.
                ScriptOther enemy = SingletonMonoBehaviour<EnemyManager>.Instance.GetBoss (SingletonMonoBehaviour<DataBaseManager>.Instance.GetInt ("ENEMYNO"));
                this.image_enemy.sprite = enemy.GetSprite ();
                this.image_enemy_rare.sprite = enemy.GetRare ();
                this.text_enemy_rare.text = enemy.GetRareString ();

            } else {
                ScriptOther enemy = SingletonMonoBehaviour<EnemyManager>.Instance.GetBoss ();
                this.image_enemy.sprite = enemy.GetSprite ();
                this.image_enemy_rare.sprite = enemy.GetRare ();
                this.text_enemy_rare.text = enemy.GetRareString ();
            }
            this.image_enemy_rare.gameObject.SetActive(true);
            this.image_enemy_name.gameObject.SetActive(true);
            // The name label shows the sprite's asset name.
            this.text_enemy_name.text = this.image_enemy.sprite.name;
            // The boss is scaled to 600 high with its aspect kept. Example: a 400×800 texture
            // becomes 300×600.
            float x = this.image_enemy.sprite.texture.width;
            float y = this.image_enemy.sprite.texture.height;

            x = x * 600 / y;
            y = 600;
            this.image_enemy.rectTransform.sizeDelta = new Vector2 (x, y);

            // Bosses get no shadow; plain enemies set it back to half alpha.
            this.image_enemy_shadow.SetAlpha (0);

            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE ("se_warning", 0.05f);

            group_warning1.gameObject.SetActive (true);
            // Floor-100 bosses get red DANGER banners, the large warning3 overlay and magic circle
            // 0; other floor-10 bosses get yellow WARNING banners and circle 1.
            if (SingletonMonoBehaviour<DataManager>.Instance.GetFloor () % 100 == 0) {
                image_warning1.color = Color.red;
                text_warning1.text = "DANGER　DANGER　DANGER　DANGER　DANGER";

                group_warning3.gameObject.SetActive (true);
                group_warning3.transform.localScale = Vector2.one;
                
                warning_enemy.sprite = this.image_enemy.sprite;
                group_warning3.alpha = 1;
                warning_enemy.DoFadeFromTo (0, 1, 1);
                
                // The boss picture drops from 4× to 1.05× in 0.3 s, then settles to 1× over 1.5 s.
                warning_enemy.transform.localScale = new Vector2 (4, 4);
                warning_enemy.transform.DOScale (new Vector2 (1.05f, 1.05f), 0.3f).OnComplete (()=>{
                    warning_enemy.transform.DOScale (new Vector2 (1f, 1f), 1.5f);
                });
                // The overlay text drops from 4× scale, shakes for 1.8 s, and at 1.8 s is squashed
                // flat while the group grows and fades out, after which the group is disabled.
                text_warning3.transform.DOScaleFromTo (4, 1, 0.2f, 0).OnComplete (()=>{
                    text_warning3.transform.DOShakePosition (1.8f, 30f, 100, 90f, false, true).SetEase(Ease.Linear);
                });
                text_warning3.transform.DOScale (new Vector2 (5, 0), 0.1f).SetDelay (1.8f);
                group_warning3.transform.DOScale (1.3f, 0.1f).SetDelay (1.8f);
                group_warning3.DOFade (0,0.2f).SetDelay (1.8f).OnComplete (()=>{
                    group_warning3.gameObject.SetActive (false);
                });
                magic_circle [0].gameObject.SetActive (true);
                SingletonMonoBehaviour<AudioManager>.Instance.PlaySE ("se_warning2", 0.05f);
            } else {
                image_warning1.color = Color.yellow;
                text_warning1.text = "WARNING　WARNING　WARNING　WARNING　WARNING";
                magic_circle [1].gameObject.SetActive (true);
            }
            // Alpha starts at 0 and pulses 4 yoyo loops of 0.5 s, which is 2 s and ends back at 0,
            // matching the 2 s slide from -300 to 300.
            group_warning1.alpha = 0;
            group_warning1.DOFade (0.6f, 0.5f).SetLoops (4, LoopType.Yoyo);
            group_warning1.transform.DOLocalMoveFromToX (-300, 300, 2.0f).SetEase (Ease.Linear).OnComplete (() => {
                group_warning1.gameObject.SetActive (false);
            });
            
            group_warning2.gameObject.SetActive (true);
            if (SingletonMonoBehaviour<DataManager>.Instance.GetFloor () % 100 == 0) {
                image_warning2.color = Color.red;
                text_warning2.text = "DANGER　DANGER　DANGER　DANGER　DANGER";
            } else {
                image_warning2.color = Color.yellow;
                text_warning2.text = "WARNING　WARNING　WARNING　WARNING　WARNING";
            }
            group_warning2.alpha = 0;
            group_warning2.DOFade (0.6f, 0.5f).SetLoops (4, LoopType.Yoyo);
            // The second banner slides the other way, 300 to -300, with the same pulse.
            group_warning2.transform.DOLocalMoveFromToX (300, -300, 2.0f).SetEase (Ease.Linear).OnComplete (() => {
                group_warning2.gameObject.SetActive (false);
            });

            // Boss floors start the repeating attack, bound to this floor.
            EnemyAttack ();
        } else {
            image_enemy_rare.gameObject.SetActive(false);
            image_enemy_name.gameObject.SetActive(false);
            text_enemy_name.text = string.Empty;

            if (first) {
                this.image_enemy.sprite = SingletonMonoBehaviour<EnemyManager>.Instance.GetSprite (SingletonMonoBehaviour<DataBaseManager>.Instance.GetInt ("ENEMYNO"));
            } else {
                this.image_enemy.sprite = SingletonMonoBehaviour<EnemyManager>.Instance.GetSprite ();
            }

            float x = this.image_enemy.sprite.texture.width;
            float y = this.image_enemy.sprite.texture.height;

            // Plain enemies are scaled to 500 high. Example: an 800×400 texture becomes 1000×500.
            x = x * 500 / y;
            y = 500;
            this.image_enemy.rectTransform.sizeDelta = new Vector2 (x, y);
            
            
            this.image_enemy_shadow.SetAlpha (0.5f);
            // The shadow takes 90% of the enemy width and keeps its own height.
            this.image_enemy_shadow.rectTransform.sizeDelta = new Vector2 (x * 0.9f, this.image_enemy_shadow.rectTransform.sizeDelta.y);
        }
        
        this.text_enemy_hp.SetText (SingletonMonoBehaviour<EnemyManager>.Instance.GetHp ());
        this.slider_enemy_hp.value = (float) SingletonMonoBehaviour<EnemyManager>.Instance.GetHp () / (float) SingletonMonoBehaviour<EnemyManager>.Instance.GetMaxHp ();
        
        if (this.tween_enemy_hp != null) {
            this.tween_enemy_hp.Kill ();
        }
        // On a new enemy the back bar jumps straight to the full fraction, with no trailing tween.
        this.enemy_hp_back_transform.localScale = new Vector2 (this.slider_enemy_hp.value, 1);
        
        // True only for normal progression: false when restoring at start (first) and when
        // rebuilding after TenseiStart (tensei).
        SingletonMonoBehaviour<DataBaseManager>.Instance.SetCreateEnemy (!first && !tensei);
    }

    public void EnemyAttack () {
        // The current floor is passed in, so the coroutine can tell when its enemy is gone.
        StartCoroutine(EnemyAttackCoroutine (SingletonMonoBehaviour<DataManager>.Instance.GetFloor ()));
    }

    /// <summary>
    /// Every 10 s, while its floor is still current and game_type is not GAME_STOP, it shows a
    /// charge effect and a faded copy of the enemy. After 1.5 s it checks again, then picks
    /// bullet_color and one bullet pattern. Every pattern changes on floors divisible by 100.
    /// Starting it again on a later boss floor makes the older loop leave at its next check.
    /// </summary>
    private IEnumerator EnemyAttackCoroutine (int floor) {
        while(true){
            yield return new WaitForSeconds(10.0f);
            if (floor != SingletonMonoBehaviour<DataManager>.Instance.GetFloor () || this.game_type == eGameType.GAME_STOP) {
                yield break;
            }
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE ("se_charge");

            SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab ("Prefab/charge1", new Vector2 (-1.2f, 0.5f), 2f);

            // The copy is a pooled image placed beside the enemy at twice its size and half alpha,
            // drifting down 200 local units over 2 s, then faded and returned to the pool.
            var img = SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab ("Prefab/ImageEnemy").GetComponent<Image>();
            img.sprite = this.image_enemy.sprite;
            img.transform.SetParent (this.image_enemy.transform.parent.transform, false);
            img.transform.localScale = new Vector2 (2, 2);
            img.DoFadeFromTo (0, 0.5f, 0.5f);
            img.transform.SetPosX (-2);
            img.transform.DOLocalMoveFromToY (-300, -500, 2.0f).SetEase (Ease.Linear);
            
            yield return new WaitForSeconds (1.5f);
            
            img.DOFade (0f, 0.5f).OnComplete (()=>{
                SingletonMonoBehaviour<PrefabPoolManager>.Instance.ReleasePrefab (img.gameObject);
            });


            // Set before this round's bullets are made. Bullets with a delay read it only when the
            // delay ends, inside BulletCoroutine.
            bullet_color = SingletonMonoBehaviour<CommonManager>.Instance.GetRandomRange (0,3);

            if (floor != SingletonMonoBehaviour<DataManager>.Instance.GetFloor () || this.game_type == eGameType.GAME_STOP) {
                yield break;
            }
            // Chooses one of the patterns below.
            int rd = SingletonMonoBehaviour<CommonManager>.Instance.GetRandomRange (0, 7);
            switch (rd) {
                case 0:
                    // ring bullet	
                    for (int i = 0; i < 12; i++) {
                        // Ring: 12 bullets 30° apart, each moved 7 units over 2 s from the default
                        // origin (-1.2, 0.5). Example: i = 3 gives 90°, a move of (0, 7), straight
                        // up.
                        float dir = i * 30;
                        float x = Mathf.Cos (Mathf.Deg2Rad * dir) * 7;
                        float y = Mathf.Sin (Mathf.Deg2Rad * dir) * 7;
                        Bullet (new Vector2(), x, y, 2);
                    }
                    if (floor % 100 == 0){
                        for (int i = 12; i < 24; i++) {
                            // The floor-100 second ring is offset 15°: i = 12 gives 375°, the same
                            // as 15°. It fires 0.5 s later.
                            float dir = i * 30 + 15;
                            float x = Mathf.Cos (Mathf.Deg2Rad * dir) * 7;
                            float y = Mathf.Sin (Mathf.Deg2Rad * dir) * 7;
                            Bullet (new Vector2(), x, y, 2, 0.5f);
                        }
                    }
                    SingletonMonoBehaviour<AudioManager>.Instance.PlaySE ("se_shot");
                    break;
                case 1:
                    // random bullet
                    for (int i = 0; i < 12; i++) {
                        // Angle is -90 plus a random multiple of 7: a draw of 1 gives -83° and 13
                        // gives 1°. Shots are 0.1 s apart, each with its own delayed sound.
                        float dir = -90 + SingletonMonoBehaviour<CommonManager>.Instance.GetRandomRange (1, 24) * 7;
                        float x = Mathf.Cos (Mathf.Deg2Rad * dir) * 7;
                        float y = Mathf.Sin (Mathf.Deg2Rad * dir) * 7;
                        Bullet (new Vector2(), x, y, 2, i * 0.1f);
                        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE ("se_shot", i * 0.1f);
                    }
                    if (floor % 100 == 0){
                        for (int i = 12; i < 24; i++) {
                            float dir = -90 + SingletonMonoBehaviour<CommonManager>.Instance.GetRandomRange (1, 24) * 7;
                            float x = Mathf.Cos (Mathf.Deg2Rad * dir) * 7;
                            float y = Mathf.Sin (Mathf.Deg2Rad * dir) * 7;
                            Bullet (new Vector2(), x, y, 2, i * 0.1f);
                            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE ("se_shot", i * 0.1f);
                        }
                    }
                    break;
                case 2:
                    // clock bullet
                    if (floor % 100 != 0){
                        for (int i = 0; i < 9; i++) {
                            // Clockwise sweep, 10° steps from 10° down to -70° (9 shots). On floor
                            // 100 it is 12 shots from 90° down to -20°.
                            float dir = 10 - i * 10;
                            float x = Mathf.Cos (Mathf.Deg2Rad * dir) * 7;
                            float y = Mathf.Sin (Mathf.Deg2Rad * dir) * 7;
                            Bullet (new Vector2(), x, y, 2, i * 0.1f);
                            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE ("se_shot", i * 0.1f);
                        }
                    } else{
                        for (int i = 0; i < 12; i++) {
                            float dir = 90 - i * 10;
                            float x = Mathf.Cos (Mathf.Deg2Rad * dir) * 7;
                            float y = Mathf.Sin (Mathf.Deg2Rad * dir) * 7;
                            Bullet (new Vector2(), x, y, 2, i * 0.1f);
                            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE ("se_shot", i * 0.1f);
                        }
                    }
                    break;
                case 3:
                    // counter clock bullet
                    if (floor % 100 != 0){
                        for (int i = 0; i < 9; i++) {
                            // Counter-clockwise sweep from 10° up to 90° (9 shots). On floor 100
                            // it is 12 shots from -70° up to 40°.
                            float dir = 10 + i * 10;
                            float x = Mathf.Cos (Mathf.Deg2Rad * dir) * 7;
                            float y = Mathf.Sin (Mathf.Deg2Rad * dir) * 7;
                            
                            Bullet (new Vector2(), x, y, 2, i * 0.1f);
                            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE ("se_shot", i * 0.1f);
                        }
                    }
                    else{
                        for (int i = 0; i < 12; i++) {
                            float dir = -70 + i * 10;
                            float x = Mathf.Cos (Mathf.Deg2Rad * dir) * 7;
                            float y = Mathf.Sin (Mathf.Deg2Rad * dir) * 7;
                            
                            Bullet (new Vector2(), x, y, 2, i * 0.1f);
                            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE ("se_shot", i * 0.1f);
                        }
                    }
                    break;
                case 4:
                    // rain bullet
                    rd = SingletonMonoBehaviour<CommonManager>.Instance.GetRandomRange(0, 2);
                    float count = 8;
                    if (floor % 100 == 0){
                        rd = 2;
                        count *= 2;
                    }
                    for (int i = 0; i < count; i++) {
                        Bullet (new Vector2(), 0, 6, 0.5f, i * 0.1f);
                        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE ("se_shot", i * 0.1f);
                        float x;
                        switch (rd){
                            case 0 :
                                x = Random.Range (-0.5f, 1.5f);
                                break;
                            case 1 :
                                x = Random.Range (1.2f, 3.2f);
                                break;
                            case 2 :
                                x = Random.Range (-0.5f, 3.2f);
                                break;
                            default:
                                x = 0;
                                break;
                        }
                        float y = 6;
                        Bullet (new Vector2 (x, 6), 0, -12.0f, 1.5f, 1.5f + i * 0.1f);
                    }
                    break;
                case 5:
                    // circle
                    for (int i = 0; i < 12; i++) {
                        // Circle: 12 BulletRotate coroutines, one per 30° slot, all orbiting the
                        // origin together.
                        StartCoroutine (BulletRotate(i, floor % 100 == 0));
                    }
                    SingletonMonoBehaviour<AudioManager>.Instance.PlaySE ("se_shot");
                    break;
                case 6:
                    // Bounce: up picks the direction of the first zigzag leg; floor 100 adds the
                    // mirrored zigzag at the same time.
                    bool up=false;
                    if (SingletonMonoBehaviour<CommonManager>.Instance.GetRandom(1, 2)){
                        up=true;
                    }
                    StartCoroutine (BulletBounce(up));
                    if (floor % 100 == 0){
                        StartCoroutine (BulletBounce(!up));
                    }
                    break;
                // Throw: each bullet moves relatively by (-1.2, y1) in 0.5 s, then after 0.5 s
                // plus i × 0.05 s flies to world x = 5 at its own y1 and is released. ins, y1 and
                // delay are declared inside the loop, so each closure keeps its own values. Floor
                // 100 doubles the count to 20.
                case 7:
                    // throw bullet

                    count = 10;
                    if (floor % 100 == 0){
                        count *= 2;
                    }
                    SingletonMonoBehaviour<AudioManager>.Instance.PlaySE ("se_shot");
                    for (int i = 0; i < count; i++) {
                        float x1 = -1.2f;
                        float y1 = Random.Range (-2.5f, 4f);
                        float delay = i * 0.05f;
                        GameObject ins = CreateBullet (new Vector2(), 0);
                        ins.transform.DOMove(new Vector2 (x1, y1), 0.5f).SetRelative().OnComplete (()=>{
                            ins.transform.DOMove(new Vector2 (5, y1), 0.5f).SetDelay (0.5f + delay).OnComplete (()=>{
                                SingletonMonoBehaviour<PrefabPoolManager>.Instance.ReleasePrefab (ins.gameObject);
                            });
                        });
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Fires 5 bullets 0.1 s apart from (-1.2, 0.5) along one zigzag of relative waypoints,
    /// stepping dx right and alternating high and low, linear over 2.5 s, and returns each to the
    /// pool at the end. dx is drawn once, so all five follow the same path; up makes the first leg
    /// go to +4.8 instead of -4.0.
    /// </summary>
    private IEnumerator BulletBounce(bool up = true){
        if (up){
            float dx = Random.Range (0.9f, 1.1f);
            for (int i = 0; i < 5; i++) {
                SingletonMonoBehaviour<AudioManager>.Instance.PlaySE ("se_shot");
                GameObject ins = CreateBullet ( new Vector2(), 0);
                ins.transform.position = new Vector2(-1.2f, 0.5f);
                
                Vector3[] paths = { 
                    new Vector3(dx, 4.8f), 
                    new Vector3(dx * 2, -4.0f), 
                    new Vector3(dx * 3, 6.8f),
                    new Vector3(dx * 4, -6.0f)
                    };
                ins.transform.DOPath (paths, 2.5f, PathType.Linear, PathMode.Full3D, 10).SetEase (Ease.Linear).SetRelative ().OnComplete (() => {
                    SingletonMonoBehaviour<PrefabPoolManager>.Instance.ReleasePrefab (ins.gameObject);
                });

                
                
                yield return new WaitForSeconds (0.1f);
            }
        } else {
            float dx = Random.Range (0.9f, 1.1f);
            for (int i = 0; i < 5; i++) {
                SingletonMonoBehaviour<AudioManager>.Instance.PlaySE ("se_shot");
                GameObject ins = CreateBullet ( new Vector2(), 0);
                ins.transform.position = new Vector2(-1.2f, 0.5f);
                
                Vector3[] paths = { 
                    new Vector3(dx, -4.0f), 
                    new Vector3(dx * 2, 4.8f), 
                    new Vector3(dx * 3, -4.0f),
                    new Vector3(dx * 4, 6.8f)
                    };
                ins.transform.DOPath (paths, 2.5f, PathType.Linear, PathMode.Full3D, 10).SetEase (Ease.Linear).SetRelative ().OnComplete (() => {
                    SingletonMonoBehaviour<PrefabPoolManager>.Instance.ReleasePrefab (ins.gameObject);
                });
                yield return new WaitForSeconds (0.1f);
            }
        }
    }

    /// <summary>
    /// Moves one bullet 1.8 units out from the origin at index × 30° in 0.2 s, waits 0.5 s, then
    /// orbits the origin (-1.2, 0.5) at 300°/s for 3 s, about 900° or two and a half turns, scaled
    /// by frame time. Afterwards boss100 flings it 8 units right, otherwise it is pulled back to
    /// the center; either way it is released.
    /// </summary>
    private IEnumerator BulletRotate (float index, bool boss100 = false) {
        float cubeAngle = 300;

        GameObject ins = CreateBullet ( new Vector2(), 0);
        ins.transform.position = new Vector2(-1.2f, 0.5f);

        float dir = index * 30;
        float x = Mathf.Cos (Mathf.Deg2Rad * dir) * 1.8f;
        float y = Mathf.Sin (Mathf.Deg2Rad * dir) * 1.8f;
        
        ins.transform.DOMove (new Vector2 (x, y), 0.2f).SetRelative ();

        yield return new WaitForSeconds(0.5f);

        float startTime = 3;
        while (startTime > 0) {
            startTime -= Time.deltaTime;

            ins.transform.RotateAround (new Vector3(-1.2f, 0.5f, 0), new Vector3(0, 0, 1), cubeAngle * Time.deltaTime);

            yield return null;
        }

        if (boss100){
            ins.transform.DOMoveX (8, 1.0f).SetRelative ().OnComplete (()=>{
                SingletonMonoBehaviour<PrefabPoolManager>.Instance.ReleasePrefab (ins);
            });
        } else{
            ins.transform.DOMove ( new Vector2(-1.2f, 0.5f), 0.2f).OnComplete (()=>{
                SingletonMonoBehaviour<PrefabPoolManager>.Instance.ReleasePrefab (ins);
            });
        }
    }

    /// <summary>
    /// Starts BulletCoroutine without waiting for it, so callers can queue many delayed bullets in
    /// one loop.
    /// </summary>
    private void Bullet (Vector2 pos = new Vector2(), float x = 0, float y = 0, float time = 2, float delay=0) {
        StartCoroutine (BulletCoroutine (pos, x, y, time, delay));
        
    }

    /// <summary>
    /// Waits delay seconds (a delay of 0 makes the bullet in the same frame), then moves a new
    /// bullet by (x, y) over time seconds and releases it. A zero pos means the default origin
    /// (-1.2, 0.5), so an explicit (0, 0) is treated the same way.
    /// </summary>
    private IEnumerator BulletCoroutine (Vector2 pos = new Vector2(), float x = 0, float y = 0, float time = 2, float delay=0) {
        if (delay != 0){
            yield return new WaitForSeconds (delay);
        }
        if (pos == new Vector2()) {
            pos = new Vector2(-1.2f, 0.5f);
        }

        GameObject ins = CreateBullet (new Vector2(), 0);
        ins.transform.position = pos;

        
        ins.transform.DOMove (new Vector2 (x, y), time).SetRelative ().OnComplete (() => {
            SingletonMonoBehaviour<PrefabPoolManager>.Instance.ReleasePrefab (ins);
        });
    }

    /// <summary>
    /// Takes a pooled bullet, colors it with the current bullet_color and puts it last under the FW
    /// canvas so it draws on top. The position is set again after SetParent(…, false) because that
    /// call keeps local values, which would move the bullet in world space.
    /// </summary>
    private GameObject CreateBullet (Vector2 pos = new Vector2(), float time=0){
        if (pos == new Vector2()) {
            pos = new Vector2(-1.2f, 0.5f);
        }

        GameObject ins = SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab ("Prefab/Bullet", pos, time);
        ins.GetComponent<ScriptBullet>().SetColor(this.bullet_color);
        ins.transform.SetParent (PlayManager.Instance.GetFWCanvas().transform, false);
        ins.transform.SetAsLastSibling();
        ins.transform.position = pos;

        return ins;
    }

    /// <summary>
    /// Moves to the next floor divisible by val. Example: floor 237 with val 100 adds 63 to reach
    /// 300; a floor already on a multiple moves a whole val, 300 to 400. Does nothing unless debug
    /// is true.
    /// </summary>
    public void OnDebugFloor (int val) {
        if (!debug) {
            return;
        }
        int v = SingletonMonoBehaviour<DataManager>.Instance.GetFloor () % val;
        SingletonMonoBehaviour<DataManager>.Instance.AddFloor (val - v);
        image_bg.sprite = SingletonMonoBehaviour<StageManager>.Instance.GetSprite (0);
        CreateEnemy ();
    }

    /// <summary>
    /// Adds 900000 gold and redraws the label when debug is true.
    /// </summary>
    public void OnDebugGold () {
        if (!debug) {
            return;
        }
        SingletonMonoBehaviour<DataManager>.Instance.AddGold (900000);
        UpdateGold ();
    }

    /// <summary>
    /// With debug on, jumps to the next floor divisible by 100 through OnDebugFloor.
    /// </summary>
    public void OnDebugDia () {
        if (!debug) {
            return;
        }
        OnDebugFloor (100);
    }
    
    public void OnDebugSkill () {
        SingletonMonoBehaviour<SkillManager>.Instance.SkillButtonReset ();
    }

    /// <summary>
    /// With debug on, runs TenseiStart first, then resets the stored database, DataManager and
    /// skills.
    /// </summary>
    public void OnDebugReset () {
        if (!debug) {
            return;
        }
        TenseiStart ();
        SingletonMonoBehaviour<DataBaseManager>.Instance.Reset ();
        SingletonMonoBehaviour<DataManager>.Instance.Init ();
        SingletonMonoBehaviour<SkillManager>.Instance.SkillReset ();
        
    }

    /// <summary>
    /// With debug on, passes val to CharactorManager.OnDebug.
    /// </summary>
    public void OnDebugChara (int val) {
        if (!debug) {
            return;
        }
        SingletonMonoBehaviour<CharactorManager>.Instance.OnDebug (val);
    }

    /// <summary>
    /// Adds val to DataManager gold and redraws the label. A coroutine runs synchronously up to its
    /// first yield, so with time 0 everything happens inside this call and UpdateGold(0) is an
    /// instant redraw. A nonzero time waits first, then pulses the icon, and may show an effect,
    /// before adding.
    /// </summary>
    public void UpdateGold (decimal val = 0, float time=0) {
        StartCoroutine (UpdateGoldCoroutine (val, time));
    }

    private IEnumerator UpdateGoldCoroutine (decimal val = 0, float time=0) {
        if (time!=0){
            yield return new WaitForSeconds (time);
            if (gold_tween!=null){
                gold_tween.Kill ();
            }
            // Scale is reset before each pulse so an interrupted 1.2× yoyo can't leave the icon
            // enlarged.
            image_gold.transform.localScale = Vector2.one;
            gold_tween = image_gold.transform.DOScale (1.2f, 0.1f).SetLoops (2, LoopType.Yoyo);
            
            // The icon effect appears only when the coin effect setting is NORMAL; the gold is
            // added either way.
            if (SingletonMonoBehaviour<DataManager>.Instance.GetEffectCoin () == DataManager.EffectCoin.NORMAL) {
                SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab ("Prefab/Energy5", image_gold.transform.position, 1);
            }
        }
        
        SingletonMonoBehaviour<DataManager>.Instance.AddGold (val);
        text_gold.SetTextGold (SingletonMonoBehaviour<DataManager>.Instance.GetGold ());
    }

    /// <summary>
    /// Same timing as UpdateGold, for dia. A negative val spends dia, as OnGachaStart does with
    /// -USE_GACHA_DIA.
    /// </summary>
    public void UpdateDia (int val = 0, float time=0) {
        StartCoroutine (UpdateDiaCoroutine (val, time));
    }

    private IEnumerator UpdateDiaCoroutine (int val = 0, float time=0) {
        if (time!=0){
            yield return new WaitForSeconds (time);
            if (dia_tween!=null){
                dia_tween.Kill ();
            }
            image_dia.transform.localScale = Vector2.one;
            dia_tween = image_dia.transform.DOScale (1.2f, 0.1f).SetLoops (2, LoopType.Yoyo);
            
            if (SingletonMonoBehaviour<DataManager>.Instance.GetEffectCoin () == DataManager.EffectCoin.NORMAL) {
                SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab ("Prefab/Energy7", image_dia.transform.position, 1);
            }
        }
        
        SingletonMonoBehaviour<DataManager>.Instance.AddDia (val);
        this.text_dia.SetText ((decimal) SingletonMonoBehaviour<DataManager>.Instance.GetDia (), string.Empty);
    }

    /// <summary>
    /// Opens a status panel for no. An existing panel slides up to y 1920 and is destroyed when the
    /// slide ends. The local tmp holds the old object because this.status is overwritten before
    /// that callback runs.
    /// </summary>
    public void Status (int no) {
        if (status != null) {
            GameObject tmp = status;
            status.transform.DOLocalMoveY (1920, 0.2f).SetEase (Ease.InOutBack).OnComplete (() => {
                Destroy (tmp);
            });
        }
        

        this.status = Instantiate (Resources.Load<GameObject> ("Prefab/Status"));
        this.status.GetComponent<ScriptStatus> ().SetNo (no, true);
    }

    /// <summary>
    /// Asks the open status panel to close itself; does nothing if none exists or it was destroyed.
    /// </summary>
    public void StatusClose() {
        if (this.status) {
            this.status.GetComponent<ScriptStatus> ().OnClose();
        }
    }

    /// <summary>
    /// Tapping the open tab closes all panels, resets that footer button and calls
    /// TimeManager.ShowAd. Tapping another tab closes everything, opens the chosen panel and
    /// highlights its button. CloseTabAll resets tab_type to TAB_NONE, so tab_type is assigned only
    /// after it runs.
    /// </summary>
    public void OnTab (int val) {
        if (tab_type == val) {
            CloseTabAll();
            footer_list[val].transform.Find("Text").GetComponent<Text>().color = Color.white;
            footer_list[val].transform.DOScale (1.0f, 0.1f);
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE ("se_close");
            SingletonMonoBehaviour<TimeManager>.Instance.ShowAd ();
        } else {
            CloseTabAll();
            switch (val) {
            case TAB_SKILL:
                OnSkill ();
                break;
            case TAB_CHARA:
                OnChara ();
                break;
            case TAB_GACHA:
                OnGacha ();
                break;
            case TAB_TENSEI:
                OnTensei ();
                break;
            case TAB_OTHER:
                OnOther ();
                break;
            }

            tab_type = val;
            Text t = footer_list[tab_type].transform.Find("Text").GetComponent<Text>();
            t.color = Color.yellow;
            t.transform.DOScale (1.3f, 0.1f);
            footer_list[tab_type].transform.DOScale (1.1f, 0.1f);
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE ("se_ok");
        }
        
    }

    /// <summary>
    /// Closes each panel whose CanvasGroup alpha is exactly 1 by tweening its height to 0 over 0.1
    /// s, setting alpha to 0 when the tween ends, and resetting its footer label and button. Alpha
    /// stays 1 during those 0.1 s, so a second call in that window tweens the panel again.
    /// </summary>
    public void CloseTabAll () {
        if (this.canvas_group_skill.alpha == 1) {
            DOTween.To (() => {
                return this.scroll_skill.GetComponent<RectTransform>().sizeDelta;
            }, (value) => {
                this.scroll_skill.GetComponent<RectTransform>().sizeDelta = value;
            }, new Vector2(1065, 000), 0.1f);
            DOTween.To (() => {
                return this.view_skill.GetComponent<RectTransform>().sizeDelta;
            }, (value) => {
                this.view_skill.GetComponent<RectTransform>().sizeDelta = value;
            }, new Vector2(1065, 000), 0.1f).OnComplete (() => {
                this.canvas_group_skill.alpha = 0;
            });
            Text t = footer_list[TAB_SKILL].transform.Find("Text").GetComponent<Text>();
            t.color = Color.white;
            t.transform.DOScale (1.0f, 0.1f);
            footer_list[TAB_SKILL].transform.DOScale (1.0f, 0.1f);
        }

        if (this.canvas_group_chara.alpha == 1) {
            DOTween.To (() => {
                return this.scroll_chara.GetComponent<RectTransform>().sizeDelta;
            }, (value) => {
                this.scroll_chara.GetComponent<RectTransform>().sizeDelta = value;
            }, new Vector2(1065, 000), 0.1f);
            DOTween.To (() => {
                return this.view_chara.GetComponent<RectTransform>().sizeDelta;
            }, (value) => {
                this.view_chara.GetComponent<RectTransform>().sizeDelta = value;
            }, new Vector2(1065, 000), 0.1f).OnComplete (() => {
                this.canvas_group_chara.alpha = 0;
            });
            Text t = footer_list[TAB_CHARA].transform.Find("Text").GetComponent<Text>();
            t.color = Color.white;
            t.transform.DOScale (1.0f, 0.1f);
            footer_list[TAB_CHARA].transform.DOScale (1.0f, 0.1f);
        }

        if (this.canvas_group_gacha.alpha == 1) {
            DOTween.To (() => {
                return this.image_gacha.GetComponent<RectTransform>().sizeDelta;
            }, (value) => {
                this.image_gacha.GetComponent<RectTransform>().sizeDelta = value;
            }, new Vector2(1065, 000), 0.1f).OnComplete (() => {
                this.canvas_group_gacha.alpha = 0;
            });
            Text t = footer_list[TAB_GACHA].transform.Find("Text").GetComponent<Text>();
            t.color = Color.white;
            t.transform.DOScale (1.0f, 0.1f);
            footer_list[TAB_GACHA].transform.DOScale (1.0f, 0.1f);
        }

        if (this.canvas_group_tensei.alpha == 1) {
            DOTween.To (() => {
                return this.image_tensei.GetComponent<RectTransform>().sizeDelta;
            }, (value) => {
                this.image_tensei.GetComponent<RectTransform>().sizeDelta = value;
            }, new Vector2(1065, 000), 0.1f).OnComplete (() => {
                this.canvas_group_tensei.alpha = 0;
            });
            Text t = footer_list[TAB_TENSEI].transform.Find("Text").GetComponent<Text>();
            t.color = Color.white;
            t.transform.DOScale (1.0f, 0.1f);
            footer_list[TAB_TENSEI].transform.DOScale (1.0f, 0.1f);
        }

        if (this.canvas_group_other.alpha == 1) {
            // The zoomed card view inside the collection panel is closed along with the panel.
            OnOtherScaleClose();
            DOTween.To (() => {
                return this.image_other.GetComponent<RectTransform>().sizeDelta;
            }, (value) => {
                this.image_other.GetComponent<RectTransform>().sizeDelta = value;
            }, new Vector2(1065, 000), 0.1f).OnComplete (() => {
                this.canvas_group_other.alpha = 0;
            });
            Text t = footer_list[TAB_OTHER].transform.Find("Text").GetComponent<Text>();
            t.color = Color.white;
            t.transform.DOScale (1.0f, 0.1f);
            footer_list[TAB_OTHER].transform.DOScale (1.0f, 0.1f);
        }

        tab_type = TAB_NONE;
    }
    
    /// <summary>
    /// Shows the panel at height 0, refreshes the skills, then grows the panel to the size for the
    /// current skill_scale; passing false keeps the expand state from last time.
    /// </summary>
    public void OnSkill () {
        this.text_skill_updown.text = "↑";
        this.canvas_group_skill.alpha = 1;
        this.scroll_skill.GetComponent<RectTransform>().sizeDelta = new Vector2(1065, 000);
        this.view_skill.GetComponent<RectTransform>().sizeDelta = new Vector2(1065, 000);
        SingletonMonoBehaviour<SkillManager>.Instance.UpdateScriptSkill ();
        OnSkillUpDown(false);

    }

    /// <summary>
    /// change toggles skill_scale first. Collapsed sizes are scroll 670 and view 460; expanded
    /// sizes are 1490 and 1260. Both tween over 0.2 s, and the arrow label shows which way the next
    /// toggle goes.
    /// </summary>
    public void OnSkillUpDown (bool change=true){
        if (change){
            skill_scale = !skill_scale;
        }
        if (!skill_scale) {
            this.text_skill_updown.text = "↑";
            DOTween.To (() => {
                return this.scroll_skill.GetComponent<RectTransform>().sizeDelta;
            }, (value) => {
                this.scroll_skill.GetComponent<RectTransform>().sizeDelta = value;
            }, new Vector2(1065, 670), 0.2f);
            DOTween.To (() => {
                return this.view_skill.GetComponent<RectTransform>().sizeDelta;
            }, (value) => {
                this.view_skill.GetComponent<RectTransform>().sizeDelta = value;
            }, new Vector2(1065, 460), 0.2f);
        } else {
            this.text_skill_updown.text = "↓";
            DOTween.To (() => {
                return this.scroll_skill.GetComponent<RectTransform>().sizeDelta;
            }, (value) => {
                this.scroll_skill.GetComponent<RectTransform>().sizeDelta = value;
            }, new Vector2(1065, 1490), 0.2f);
            DOTween.To (() => {
                return this.view_skill.GetComponent<RectTransform>().sizeDelta;
            }, (value) => {
                this.view_skill.GetComponent<RectTransform>().sizeDelta = value;
            }, new Vector2(1065, 1260), 0.2f);
        }
    }

    /// <summary>
    /// Shows the current tap attack from SkillManager's SKILL_TAP value.
    /// </summary>
    public void UpdateTap () {
        this.text_tap.SetText (SingletonMonoBehaviour<SkillManager>.Instance.GetAtk (SkillManager.SKILL_TAP), "点击：");
    }

    /// <summary>
    /// Same open pattern as OnSkill: shown at height 0, rows refreshed, then grown to the current
    /// chara_scale size.
    /// </summary>
    public void OnChara () {
        this.canvas_group_chara.alpha = 1;
        this.scroll_chara.GetComponent<RectTransform>().sizeDelta = new Vector2(1065, 000);
        this.view_chara.GetComponent<RectTransform>().sizeDelta = new Vector2(1065, 000);
        UpdateChara ();
        OnCharaUpDown(false);
    }

    /// <summary>
    /// create clears the rows and builds one per CharactorManager player, in list order; otherwise
    /// each existing row refreshes itself. Either way total DPS is recalculated and shown. Init
    /// calls it with true, and Update calls it every 3 s while the panel is open.
    /// </summary>
    public void UpdateChara (bool create = false) {
        if (create) {
            chara_list.Clear ();
            SingletonMonoBehaviour<CommonManager>.Instance.DestroyChildObject (this.content_chara.transform);
            for (int i = 0; i < SingletonMonoBehaviour<CharactorManager>.Instance.GetPlayerList ().Count; i++) {
                ScriptChara script = Instantiate (Resources.Load<ScriptChara> ("Prefab/Chara"));
                script.transform.SetParent (this.content_chara.transform, false);
                script.SetNo (SingletonMonoBehaviour<CharactorManager>.Instance.GetPlayerList ()[i].GetNo ());
                chara_list.Add (script);
            }
        } else {
            for(int i = 0; i < chara_list.Count; i++) {
                this.chara_list[i].UpdateData ();
            }
        }
        SingletonMonoBehaviour<CharactorManager>.Instance.CalcDPS();
        this.text_dps.SetText (SingletonMonoBehaviour<CharactorManager>.Instance.GetDPS (), "全DPS：");
    }

    /// <summary>
    /// Adds a row while keeping ascending GetNo order. The row takes the sibling index and list
    /// slot of the first row with a higher number; if there is none, index ends at Count and the
    /// row stays last. Example: rows 2, 5, 9 plus 6 gives index 2 and the order 2, 5, 6, 9. Equal
    /// numbers go after existing ones.
    /// </summary>
    public void AddChara(int no){
        ScriptChara script = Instantiate (Resources.Load<ScriptChara> ("Prefab/Chara"));
        script.transform.SetParent (this.content_chara.transform, false);
        
        int index = 0;
        for (index = 0; index < chara_list.Count; index++) {
            if (no < chara_list[index].GetNo ()) {
               script.transform.SetSiblingIndex (index);
                break;
            }
        }
        script.SetNo (no);
        
        chara_list.Insert (index, script);
        

    }

    /// <summary>
    /// Same sizes and toggle rule as OnSkillUpDown, applied to the character panel.
    /// </summary>
    public void OnCharaUpDown (bool change=true){
        if (change){
            chara_scale = !chara_scale;
        }
        if (!chara_scale) {
            this.text_chara_updown.text = "↑";
            DOTween.To (() => {
                return this.scroll_chara.GetComponent<RectTransform>().sizeDelta;
            }, (value) => {
                this.scroll_chara.GetComponent<RectTransform>().sizeDelta = value;
            }, new Vector2(1065, 670), 0.2f);
            DOTween.To (() => {
                return this.view_chara.GetComponent<RectTransform>().sizeDelta;
            }, (value) => {
                this.view_chara.GetComponent<RectTransform>().sizeDelta = value;
            }, new Vector2(1065, 460), 0.2f);
        } else {
            this.text_chara_updown.text = "↓";
            DOTween.To (() => {
                return this.scroll_chara.GetComponent<RectTransform>().sizeDelta;
            }, (value) => {
                this.scroll_chara.GetComponent<RectTransform>().sizeDelta = value;
            }, new Vector2(1065, 1490), 0.2f);
            DOTween.To (() => {
                return this.view_chara.GetComponent<RectTransform>().sizeDelta;
            }, (value) => {
                this.view_chara.GetComponent<RectTransform>().sizeDelta = value;
            }, new Vector2(1065, 1260), 0.2f);
        }
    }

    /// <summary>
    /// The gacha panel opens from height 0 to 490 over 0.2 s after its labels refresh.
    /// </summary>
    public void OnGacha () {
        this.canvas_group_gacha.alpha = 1;
        this.image_gacha.GetComponent<RectTransform>().sizeDelta = new Vector2(1065, 000);
        UpdateGacha ();
        DOTween.To (() => {
            return this.image_gacha.GetComponent<RectTransform>().sizeDelta;
        }, (value) => {
            this.image_gacha.GetComponent<RectTransform>().sizeDelta = value;
        }, new Vector2(1065, 490), 0.2f);
    }
    
    private void UpdateGacha () {
        // The percent is taken over MAX_CHARA as a float, so it has one decimal, for example 55
        // characters give 50.0%.
        this.text_gacha_count.text = "收集度" + "\n" + "<size=50>" + SingletonMonoBehaviour<CharactorManager>.Instance.GetPlayerList().Count.ToString() + "/" + CharactorManager.MAX_CHARA.ToString() + "</size>" + "\n" + "(" + (SingletonMonoBehaviour<CharactorManager>.Instance.GetPlayerList().Count / (float)CharactorManager.MAX_CHARA * 100f).ToString("f1") + "%)";
        // The draw button is enabled only while the dia balance covers USE_GACHA_DIA; Update
        // rechecks this every 3 s while the panel is open.
        if (SingletonMonoBehaviour<DataManager>.Instance.GetDia () >= USE_GACHA_DIA) {
            button_gacha.SetEnable(true);
        } else{
            button_gacha.SetEnable(false);
        }
        
        this.text_gacha_dia.text = USE_GACHA_DIA.ToString();
    }

    /// <summary>
    /// Returns early when CommonManager.IsButton(2f) is true or dia is short; the balance is
    /// checked again here even though the button state may not be current. Any open gacha panel
    /// slides away, a new one is placed at local y 100, and the cost is spent. Because UpdateDia
    /// with time 0 applies at once, UpdateGacha then sees the reduced balance.
    /// </summary>
    public void OnGachaStart (Image btn) {
        if (SingletonMonoBehaviour<CommonManager>.Instance.IsButton (2f)) {
            return;
        }
        if (SingletonMonoBehaviour<DataManager>.Instance.GetDia () < USE_GACHA_DIA) {
            return;
        }
        
        if (this.gacha) {
            GameObject tmp = this.gacha;
            this.gacha.transform.DOLocalMoveY (1920, 0.2f).SetEase (Ease.InOutBack).OnComplete (() => {
                Destroy (tmp);
            });
        }
        this.gacha = Instantiate (Resources.Load<GameObject> ("Prefab/Gacha"));
        this.gacha.transform.SetLocalPosY (100);
        this.gacha.GetComponent<ScriptGacha> ().SetData (USE_GACHA_DIA);
        btn.Spread (1.8f, 0.5f);
        UpdateDia (-USE_GACHA_DIA);
        UpdateGacha ();
    }
    
    /// <summary>
    /// Asks the gacha panel to close itself if one exists.
    /// </summary>
    public void GachaClose () {
        if (this.gacha) {
            this.gacha.GetComponent<ScriptGacha> ().OnClose ();
        }
    }

    /// <summary>
    /// The tensei panel opens from height 0 to 990 over 0.2 s after its level and button are
    /// refreshed.
    /// </summary>
    public void OnTensei () {
        this.canvas_group_tensei.alpha = 1;
        this.image_tensei.GetComponent<RectTransform>().sizeDelta = new Vector2(1065, 000);
        UpdateTensei ();
        DOTween.To (() => {
            return this.image_tensei.GetComponent<RectTransform>().sizeDelta;
        }, (value) => {
            this.image_tensei.GetComponent<RectTransform>().sizeDelta = value;
        }, new Vector2(1065, 990), 0.2f);
    }

    /// <summary>
    /// The button is enabled from floor 501 upward, or whenever debug is on.
    /// </summary>
    private void UpdateTensei(){
        this.text_tensei.text = "转生Lv." + SingletonMonoBehaviour<DataManager>.Instance.GetTensei ().ToString();

        if (debug || SingletonMonoBehaviour<DataManager>.Instance.GetFloor () > 500) {
            button_tensei.SetEnable(true);
        } else{
            button_tensei.SetEnable(false);
        }
    }

    /// <summary>
    /// Closes the tabs and replaces any open tensei panel, sliding the old one away before
    /// destroying it, as Status does.
    /// </summary>
    public void OnTenseiReady () {
        this.CloseTabAll ();
        if (this.tensei) {
            GameObject tmp = this.tensei;
            this.tensei.transform.DOLocalMoveY (1920, 0.2f).SetEase (Ease.InOutBack).OnComplete (() => {
                Destroy (tmp);
            });
        }
        this.tensei = Instantiate (Resources.Load<GameObject> ("Prefab/Tensei"));
    }

    /// <summary>
    /// DataManager.Tensei runs first, so every refresh after it reads the post-tensei state. Pooled
    /// objects tagged Coin and TREASURE go back to the pool, the magic circles are hidden, and
    /// CreateEnemy(false, true) builds the new enemy without flagging SetCreateEnemy. Skills,
    /// characters, tabs and background are refreshed last.
    /// </summary>
    public void TenseiStart () {
        SingletonMonoBehaviour<DataManager>.Instance.Tensei ();
        GameObject[] coin_list = GameObject.FindGameObjectsWithTag ("Coin");
        for (int i = 0; i < coin_list.Length; i++) {
            SingletonMonoBehaviour<PrefabPoolManager>.Instance.ReleasePrefab(coin_list[i]);
        }

        GameObject[] treasure_list = GameObject.FindGameObjectsWithTag ("TREASURE");
        for (int i = 0; i < treasure_list.Length; i++) {
            SingletonMonoBehaviour<PrefabPoolManager>.Instance.ReleasePrefab(treasure_list[i]);
        }

        UpdateTensei ();
        for (int i = 0; i < magic_circle.Length; i++) {
            magic_circle[i].SetActive (false);
        }
        CreateEnemy (false, true);
        SingletonMonoBehaviour<SkillManager>.Instance.UpdateScriptSkill ();
        UpdateChara ();
        CloseTabAll ();

        image_bg.sprite = SingletonMonoBehaviour<StageManager>.Instance.GetSprite (0);
    }

    /// <summary>
    /// Drops val dia, one every 0.2 s from (0, 6), with the first after a full wait.
    /// </summary>
    public void DiaDrop (int val) {
        StartCoroutine (DiaCoroutine (val));
    }

    private IEnumerator DiaCoroutine (int val) {
        WaitForSeconds wait = new WaitForSeconds (0.2f);
        for (int i = 0; i < val; i++) {
            yield return wait;
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE ("se_dia_out");
            SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab ("Prefab/Dia").GetComponent<ScriptDia>().SetValueAndPosition (1, new Vector2 (0, 6));
        }
    }

    public void CoinDrop (int val) {
        StartCoroutine(CoinCoroutine (val));
    }

    /// <summary>
    /// Shows an effect at (0, 5) and fires val coins 0.05 s apart from (0, 6), then returns the
    /// effect to the pool. The sound plays on even i only, so 10 coins take about 0.5 s with 5
    /// sounds. Each coin's value is read at spawn time.
    /// </summary>
    private IEnumerator CoinCoroutine (int val) {
        GameObject ins = SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab ("Prefab/heal_lv3", new Vector2 (0, 5), 0f);
        WaitForSeconds wait = new WaitForSeconds (0.05f);
        for (int i = 0; i < val; i++) {
            yield return wait;
            if (i % 2 == 0) {
                SingletonMonoBehaviour<AudioManager>.Instance.PlaySE ("se_coin_out");
            }
            SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab ("Prefab/Coin").GetComponent<ScriptCoin>().SetValueAndPosition (SingletonMonoBehaviour<DataManager>.Instance.GetGetGold(), new Vector2 (0, 6));
        }
        SingletonMonoBehaviour<PrefabPoolManager>.Instance.ReleasePrefab (ins);
    }

    /// <summary>
    /// Opens the zoomed card view filled with val's rarity, background, picture and name.
    /// </summary>
    public void OtherScale (ScriptOther val) {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE ("se_ok");

        this.image_other_scale.gameObject.SetActive(true);
        this.image_other_scale.transform.DoScaleUpDown(1f);
        image_other_scale_rare.sprite = val.GetRare ();
        text_other_scale_rare.text = val.GetRareString ();

        this.image_other_scale_back.sprite = val.GetBack ();
        this.image_other_scale_chara.sprite = val.GetSprite ();
        this.text_other_scale_name.text =  val.GetName ();
    }

    /// <summary>
    /// The close sound plays only if the view was actually open.
    /// </summary>
    public void OnOtherScaleClose () {
        if (image_other_scale.gameObject.activeSelf){
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE ("se_close");
            image_other_scale.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shares the zoomed card, passing its name label as the text.
    /// </summary>
    public void OnOtherScaleTwitter () {
        SingletonMonoBehaviour<SocialManager>.Instance.Twitter (SocialManager.TYPE_TWITTER_CARD, 0, this.text_other_scale_name.text);
    }

    /// <summary>
    /// The collection panel opens from height 0 to 1490 over 0.2 s after its list refreshes.
    /// </summary>
    public void OnOther () {
        this.canvas_group_other.alpha = 1;
        this.image_other.GetComponent<RectTransform>().sizeDelta = new Vector2(1065, 000);
        UpdateOther ();
        DOTween.To (() => {
            return this.image_other.GetComponent<RectTransform>().sizeDelta;
        }, (value) => {
            this.image_other.GetComponent<RectTransform>().sizeDelta = value;
        }, new Vector2(1065, 1490), 0.2f);
    }

    /// <summary>
    /// create clears content_other and has EnemyManager build the boss list into it; otherwise the
    /// existing list is updated. With zero cards the gold bonus line is left empty.
    /// </summary>
    private void UpdateOther (bool create = false) {
        if (create) {
            SingletonMonoBehaviour<CommonManager>.Instance.DestroyChildObject (content_other.transform);
            SingletonMonoBehaviour<EnemyManager>.Instance.CreateBossList (content_other);
        } else {
            SingletonMonoBehaviour<EnemyManager>.Instance.UpdateBossList ();
        }

        text_other_count.text = "收集度(" + SingletonMonoBehaviour<EnemyManager>.Instance.GetCardCount () + "/" + SingletonMonoBehaviour<EnemyManager>.Instance.GetCardMax () + ")";
        if (SingletonMonoBehaviour<EnemyManager>.Instance.GetCardCount()==0){
            text_other_toral.text = string.Empty;
        } else {
            text_other_toral.text = "金币获取量(+" + SingletonMonoBehaviour<EnemyManager>.Instance.GetCardPercent() + "%)";
        }
        
    }

    /// <summary>
    /// The enemy name is passed only on floors divisible by 10, the only floors where CreateEnemy
    /// fills text_enemy_name.
    /// </summary>
    public void OnTwitter () {
        SingletonMonoBehaviour<SocialManager>.Instance.Twitter (SocialManager.TYPE_TWITTER_NORMAL, 0,
            (SingletonMonoBehaviour<DataManager>.Instance.GetFloor () % 10 == 0) ? PlayManager.Instance.text_enemy_name.text : string.Empty);
    }

    /// <summary>
    /// Opens at most one ranking window. Unity's == null is true once the object is destroyed, so
    /// it can be opened again after closing; the review, option and help handlers below work the
    /// same way.
    /// </summary>
    public void OnRanking () {
        if (ranking == null) {
            ranking = Instantiate (Resources.Load<GameObject> ("Prefab/Ranking"));
        }
    }

    public void OnReview () {
        if (review == null) {
            review = Instantiate (Resources.Load<GameObject> ("Prefab/Review"));
        }
    }

    public void OnOption () {
        if (this.option == null) {
            this.option = Instantiate (Resources.Load<GameObject> ("Prefab/Option"));
        }
    }

    public void OnHelp () {
        if (this.help == null) {
            this.help = Instantiate (Resources.Load<GameObject> ("Prefab/Help"));
        }
    }

    /// <summary>
    /// Drag target moved by OnDrag and parked far off-screen by OnDragExit.
    /// </summary>
    public GameObject trigger_tap;

    /// <summary>
    /// Accepts at most one tap per frame, since Update resets tap_count. GetRandom(3, 100) decides
    /// a critical worth 3× the tap attack. With SKILL_YOUMU active, atk gains atk × that skill's
    /// value / 10000. Example: tap 100, critical 300, skill value 2500 gives 300 + 75 = 375.
    /// </summary>
    public void OnTap () {

        if (tap_count >= 1) {
            return;
        }

        // The hit lands at a random point in the enemy area, which is also where the floating
        // number and coin appear.
        var pos = new Vector2 (Random.Range (-2.3f, -1.5f), Random.Range (-1f, 1f));
        bool cri = false;
        if (SingletonMonoBehaviour<CommonManager>.Instance.GetRandom (3, 100)) {
            cri = true;
        }

        if (SingletonMonoBehaviour<DataManager>.Instance.GetEffectAttack() == DataManager.EffectAttack.NORMAL) {
            string path = "Prefab/hit-blue-2";
            if (cri){
                path = "Prefab/e-lightning-hit-1";
            } else {
                // Remainder 0 keeps the blue default, 1 is yellow and 2 is orange; criticals use
                // their own effect but still advance the counter.
                switch (tap_count_color % 3 ){
                    case 1:
                        path = "Prefab/hit-yellow-2";
                        break;
                    case 2:
                        path = "Prefab/hit-orange-2";
                        break;
                }
            }

            SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab (path, pos, 1);
        }
        
        decimal atk = 0;
        if (cri) {
            atk = SingletonMonoBehaviour<SkillManager>.Instance.GetAtk (SkillManager.SKILL_TAP) * 3;
            if (SingletonMonoBehaviour<SkillManager>.Instance.GetSkill (SkillManager.SKILL_YOUMU)) {
                atk += atk * SingletonMonoBehaviour<SkillManager>.Instance.GetAtk (SkillManager.SKILL_YOUMU) / 10000;
            }
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE ("se_attack_cri");
            DamageEnemy (atk, pos, true, true);
        } else {
            atk = SingletonMonoBehaviour<SkillManager>.Instance.GetAtk (SkillManager.SKILL_TAP);
            if (SingletonMonoBehaviour<SkillManager>.Instance.GetSkill (SkillManager.SKILL_YOUMU)) {
                atk += atk * SingletonMonoBehaviour<SkillManager>.Instance.GetAtk (SkillManager.SKILL_YOUMU) / 10000;
            }
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE ("se_tap");
            DamageEnemy (atk, pos, false, true);
        }
        tap_count++;
        tap_count_color++;
    }

    /// <summary>
    /// Moves trigger_tap to the world position of the first touch.
    /// </summary>
    public void OnDrag () {
        Vector2 pos = Camera.main.ScreenToWorldPoint (Input.touches[0].position);

        this.trigger_tap.transform.position = pos;
    }

    /// <summary>
    /// Parks the trigger far outside the view instead of disabling it.
    /// </summary>
    public void OnDragExit () {
        this.trigger_tap.transform.position = new Vector2 (10000, 10000);
    }

    /// <summary>
    /// Resets the per-frame tap limit. Every UPDATE_TIME seconds it refreshes the first open panel
    /// in the order skill, chara, gacha; the other panels are not refreshed here. update_rest
    /// starts at 0, so the first refresh happens on the first frame.
    /// </summary>
    private void Update () {
        this.tap_count = 0;
        this.update_rest -= Time.deltaTime;
        if (this.update_rest < 0) {
            if (this.canvas_group_skill.alpha == 1) {
                SingletonMonoBehaviour<SkillManager>.Instance.UpdateScriptSkill ();
            } else if (this.canvas_group_chara.alpha == 1) {
                UpdateChara ();
            } else if (this.canvas_group_gacha.alpha == 1) {
                UpdateGacha ();
            }
            this.update_rest = UPDATE_TIME;
        }
    }

}
