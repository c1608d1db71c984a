/*
 * Runs a numbered, step-by-step in-game tutorial that mixes dialogue lines with actions the player
 * must perform. SetNextLine sets up the UI for the current step number and queues its text. Update
 * reveals that text one character at a time and polls game state to advance the action steps.
 * OnPage, OnName and Tutorial advance the step in answer to button presses or met conditions. The
 * step is loaded from DataBaseManager key TUTORIAL at start and written back at three points: step
 * 20 after the gacha, step 32 after TUTORIAL_LAST, and step 39 at the end.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using GUIAnimator;
using System.Collections;

public class ScriptTutorial : MonoBehaviour {

    public Image image_chara;
    public Button button_page;
    public Image image_lock;
    public Image image_window;
    public Image image_story;
    public Text text_story;
    public GameObject object_skill;
    public GameObject object_chara;
    public GameObject object_gacha;
    public GameObject object_tensei;
    public GameObject object_other;
    public GameObject object_skill_levelup;
    public GameObject object_gacha_start;
    public CanvasGroup canvas_group;
    public CanvasGroup canvas_group_skill;
    public CanvasGroup canvas_group_chara;
    public CanvasGroup canvas_group_gacha;
    public Image image_name;
    public InputField text_name;

    [SerializeField]
    private Text uiText;
    [SerializeField]
    private float intervalForCharacterDisplay = 0.15f;    //1文字の表示にかかる時間
    private string currentText = string.Empty;            //現在の文字列
    private float timeElapsed = 1f;                       //文字列の表示を開始した時間
    private int lastUpdateCharacter = -1;                 //表示中の文字数

    /// <summary>
    /// Named constants mark steps with special handling. Numbers between them (1–3, 5, 6, 8–10,
    /// 14–16, 20, 23, 26, 27, 30, 33–37) are plain dialogue lines advanced by OnPage's default
    /// branch.
    /// </summary>
    public const int TUTORIAL_FIRST = 0;
    public const int TUTORIAL_TAP = 4;
    public const int TUTORIAL_SKILL = 7;
    public const int TUTORIAL_SKILL_LEVELUP = 11;
    public const int TUTORIAL_SKILL_LEVELUP_MOVE = 12;
    public const int TUTORIAL_GACHA = 13;
    public const int TUTORIAL_GACHA_START_PREV = 16;
    public const int TUTORIAL_GACHA_START = 17;
    public const int TUTORIAL_GACHA_START_MOVE = 18;
    public const int TUTORIAL_GACHA_START_OK = 19;
    public const int TUTORIAL_CHARA_LEVELUP = 21;
    public const int TUTORIAL_CHARA_LEVELUP_MOVE = 22;
    public const int TUTORIAL_CHARA_STATUS = 24;
    public const int TUTORIAL_CHARA_STATUS_MOVE = 25;
    public const int TUTORIAL_NAME = 28;
    public const int TUTORIAL_NAME_MOVE = 29;
    public const int TUTORIAL_LAST = 31;
    public const int TUTORIAL_BOSS = 32;
    public const int TUTORIAL_LAST2 = 38;

    /// <summary>
    /// Gates the text reveal and page-button handling in Update. SetLock(true, true) sets it only
    /// when the window fade finishes, and SetLock(false, ...) clears it.
    /// </summary>
    private bool tap_ok;
    /// <summary>
    /// Current step. It is advanced by OnPage, by Tutorial(), and directly by Update at
    /// TUTORIAL_GACHA_START_MOVE.
    /// </summary>
    private int tutorial_no = 0;
    /// <summary>
    /// Total reveal time for the current line; a tap sets it to 0 to finish the reveal at once.
    /// </summary>
    private float timeUntilDisplay = 0;
    public Image image_hand;
    public CanvasGroup canvas_group_text;
    /// <summary>
    /// Looping bob tween on the pointer hand, killed before the hand is moved so a stale relative
    /// tween does not keep running.
    /// </summary>
    private Tween tween_hand;
    /// <summary>
    /// Clone of a real button or icon parented under the lock overlay, so it draws above the lock
    /// and can still be clicked; a later step destroys it.
    /// </summary>
    private GameObject focus;
    /// <summary>
    /// Baselines captured when an action step starts; Update compares live values against them to
    /// detect that the action happened.
    /// </summary>
    private decimal enemy_hp;
    private int skill_level;
    private int chara_level;
    private int floor1;
    private int floor2;
    /// <summary>
    /// True once the reveal-complete handling has run for the current line; SetText resets it.
    /// </summary>
    private bool is_comp;

	// Use this for initialization
	void Start () {
        Debug.Log("tutorial_start");
        SetStart();
    }

    private void SetStart() {
        // Resumes from the stored step, so a player who quits mid-tutorial continues at the last
        // saved point.
        tutorial_no = DataBaseManager.Instance.GetInt("TUTORIAL");
        // A stored value past the last step means the tutorial is finished; the object removes
        // itself.
        if (tutorial_no > TUTORIAL_LAST2) {
            AdmobManager.Instance.ShowBannerAd();
            Destroy(this.gameObject);
            return;
        }
        image_chara.transform.DoRotateLoop(2, 2);

        // Allows the first line to start revealing without waiting for a window fade.
        tap_ok = true;
        HandMove(true);
        image_name.gameObject.SetActive(false);
        // Hides menu buttons not yet introduced. Example: resuming at step 20 hides the character
        // button (20 < 21) but leaves gacha (20 ≥ 17) and skill (20 ≥ 11) visible.
        if (tutorial_no < TUTORIAL_CHARA_LEVELUP) {
            object_chara.SetActive(false);
        }
        if (tutorial_no < TUTORIAL_GACHA_START) {
            object_gacha.SetActive(false);
        }
        if (tutorial_no < TUTORIAL_SKILL_LEVELUP) {
            object_skill.SetActive(false);
        }
        if (tutorial_no < TUTORIAL_BOSS) {
            object_tensei.SetActive(false);
            object_other.SetActive(false);
        }

        // Only a fresh start plays the story intro; the coroutine calls SetNextLine itself when it
        // ends.
        if (tutorial_no == TUTORIAL_FIRST) {
            AdmobManager.Instance.HideBannerAd();
            AudioManager.Instance.StopBGM();
            AudioManager.Instance.PlayBGM("bgm_tutorial");
            image_story.gameObject.SetActive(true);
            StartCoroutine(StoryCoroutine());
        } else {
            // Resuming at the boss step drops the lock and hides the window, so the player plays
            // freely until Update sees a boss floor.
            if (tutorial_no == TUTORIAL_BOSS) {
                SetLock(false);
            } else {
                image_window.transform.DoScaleUpDown(1.1f);
            }
            SetNextLine();
            AdmobManager.Instance.ShowBannerAd();
        }
    }

    /// <summary>
    /// Waits 1 s, fades the text in, and scrolls it up 1000 units over 6.5 s. The second wait
    /// matches that duration, so the scroll ends before the story image closes and the first
    /// dialogue line begins.
    /// </summary>
    private IEnumerator StoryCoroutine() {
        yield return new WaitForSeconds(1f);
        canvas_group_text.DOFade(1, 0.5f);
        text_story.transform.DOLocalMoveY(1000f, 6.5f).SetEase(Ease.Linear).SetRelative();
        yield return new WaitForSeconds(6.5f);
        image_story.Spread(1.2f, 0.3f);
        image_story.gameObject.SetActive(false);
        SetNextLine();
        AdmobManager.Instance.ShowBannerAd();
    }

    /// <summary>
    /// With move true, the hand is moved onto the front canvas as last sibling so it draws over
    /// everything. It then bobs 20 units up and down forever (loops -1, yoyo). Callers generally
    /// kill the old tween, reposition the hand, then call this again.
    /// </summary>
    private void HandMove(bool move) {
        if (move) {
            image_hand.transform.SetParent(PlayManager.Instance.GetFRCanvas().transform, false);
            image_hand.transform.SetAsLastSibling();
            tween_hand = image_hand.transform.DOLocalMoveY(20f, 0.5f).SetRelative().SetLoops(-1, LoopType.Yoyo);
        } else {
            if (tween_hand != null)
                tween_hand.Kill();
        }
    }


    /// <summary>
    /// Becomes true once the elapsed time passes the reveal duration. Zeroing timeUntilDisplay
    /// makes it true on the next check.
    /// </summary>
    public bool IsCompleteDisplayText {
        get { return Time.time > timeElapsed + timeUntilDisplay; }
    }

    /// <summary>
    /// Reset so Update runs its completion handling once for the new line; SetNextLine resets the
    /// timing.
    /// </summary>
    private void SetText(string txt) {
        is_comp = false;
        currentText = txt;
    }

    /// <summary>
    /// Lock true shows the blocking overlay. With Window, it also fades the dialogue in over 0.2 s
    /// after a 0.5 s delay and re-enables taps only then. Lock false blocks taps, removes the
    /// overlay and, without Window, also hides the window and zeroes its alpha, so the next fade-in
    /// starts from transparent.
    /// </summary>
    public void SetLock(bool Lock, bool Window = false) {
        if (Lock) {
            image_lock.gameObject.SetActive(true);
            if (Window) {
                image_window.gameObject.SetActive(true);
                canvas_group.DOFade(1, 0.2f).SetDelay(0.5f).OnComplete(() => {
                    tap_ok = true;
                });
                // Opens the window blank; the reveal in Update refills the text from the first
                // character.
                uiText.text = string.Empty;
            } else {
                image_window.gameObject.SetActive(false);
            }
        } else {
            tap_ok = false;
            image_lock.gameObject.SetActive(false);
            if (Window) {
                image_window.gameObject.SetActive(true);
            } else {
                image_window.gameObject.SetActive(false);
                canvas_group.alpha = 0;
            }
        }
    }

    /// <summary>
    /// Sets up the step in tutorial_no, then restarts the text reveal. The page button is shown
    /// disabled; Update enables it once the reveal completes.
    /// </summary>
    private void SetNextLine() {
        switch (tutorial_no) {
            case TUTORIAL_FIRST:
                AudioManager.Instance.PlayBGM("bgm_play");
                image_window.transform.DoScaleUpDown(1.1f);
                PrefabPoolManager.Instance.GetPrefab("Prefab/2D_PickItem_01", Vector2.zero, 3f);
                SetText("啊啊好烦，旁白太长了！\n这种细枝末节根本无所谓！");
                break;

            case 1:
                SetText("总之幻想乡现在\n被怪兽入侵了！");
                break;

            case 2:
                SetText("你看起来还挺值得信任的。\n和我们一同战斗吧！");
                break;

            case 3:
                SetText("不必慌张。\n我会从基础开始教你怎么战斗的！");
                break;

            case TUTORIAL_TAP:
                SetText("首先请点击画面\n攻击怪兽试试！");
                // Baseline for TUTORIAL_TAP; Update advances once the enemy's HP has dropped from
                // this value.
                enemy_hp = EnemyManager.Instance.GetHp();
                break;

            case 5:
                SetText("很好！\n给怪兽造成伤害后\n就会有金币掉落。");
                break;

            case 6:
                SetText("金币可通过等待一定时间\n或用手指划过来回收。");
                break;

            case TUTORIAL_SKILL:
                SetText("就这样多次点击\n打倒这只怪兽试试！");
                // A higher floor in Update means this monster was defeated.
                floor1 = DataManager.Instance.GetFloor();
                break;

            case 8:
                SetText("行啊你！\n不愧是我看中的人！");
                break;

            case 9:
                SetText("但下一只怪兽似乎挺难对付。\n既然如此，就来升级吧！！");
                break;

            case 10:
                SetText("使用金币可进行升级，\n亦即能提升攻击力。");
                break;

            case TUTORIAL_SKILL_LEVELUP:
                object_skill.SetActive(true);
                // A rotation of 180 turns the hand around; the kill, set position, restart order
                // keeps the new bob centred on the new spot.
                image_hand.transform.rotation = Quaternion.Euler(0, 0, 180);
                HandMove(false);
                image_hand.transform.SetPosXY(-2.2f, -3.2f);
                HandMove(true);
                SetText("点击画面左下角的「符卡」按钮\n来试试如何升级吧！");
                break;

            case TUTORIAL_SKILL_LEVELUP_MOVE:
                // The lock without a window blocks the real UI. After 0.3 s the skill level-up
                // button is cloned under the overlay and placed over the original. At 0.4 s the
                // clone is made clickable and opaque; those calls depend on the clone already
                // existing.
                SetLock(true);
                DOVirtual.DelayedCall(0.3f, () => {
                    focus = Instantiate(object_skill_levelup, image_lock.transform, false);
                }).OnComplete(() =>
                {
                    focus.transform.position = object_skill_levelup.transform.position;
                });
                DOVirtual.DelayedCall(0.4f, () => {
                    focus.GetComponent<Button>().interactable = true;
                });
                DOVirtual.DelayedCall(0.4f, () => {
                    focus.GetComponent<CanvasGroup>().alpha = 1;
                });

                HandMove(false);
                image_hand.transform.SetPosXY(2.2f, -1.2f);
                HandMove(true);

                // Update advances once the tap skill's level exceeds this value.
                skill_level = SkillManager.Instance.GetLevel(SkillManager.SKILL_TAP);
                break;

            case TUTORIAL_GACHA:
                if (focus != null)
                    Destroy(focus);
                image_hand.gameObject.SetActive(false);
                SkillManager.Instance.UpdateScriptSkill();
                SetText("这下点击的攻击力就提升了。\n趁势将怪兽消灭吧！");
                // Second floor baseline; defeating the next monster advances past this step.
                floor2 = DataManager.Instance.GetFloor();
                break;

            case 14:
                SetText("一头接着一头没完没了了！\n你一个人终究还是有些吃力啊。\n如果有同伴来帮忙就好了对吧。");
                break;

            case 15:
                SetText("召唤同伴需要用到钻石。\n这次我就送你几颗吧！");
                break;

            case TUTORIAL_GACHA_START_PREV:
                // Tops diamonds up to 10. Example: holding 3 drops 7; holding 10 or more drops
                // none.
                if(DataManager.Instance.GetDia() < 10 ) {
                    PlayManager.Instance.DiaDrop((10 - DataManager.Instance.GetDia()));
                }
                SetText("钻石可通过等待一定时间\n或划过2次来回收。");
                break;

            case TUTORIAL_GACHA_START:
                object_gacha.SetActive(true);
                image_hand.gameObject.SetActive(true);
                image_hand.transform.rotation = Quaternion.Euler(0, 0, 180);
                HandMove(false);
                image_hand.transform.SetPosXY(0f, -3.2f);
                HandMove(true);
                SetText("回收钻石后，点击\n画面下方的「扭蛋」按钮\n来转扭蛋看看！");
                break;

            case TUTORIAL_GACHA_START_MOVE:
                // Same cloning pattern as the skill step, applied to the gacha start button; the
                // clone is enabled at 0.4 s.
                SetLock(true);
                DOVirtual.DelayedCall(0.3f, () => {
                    focus = Instantiate(object_gacha_start, image_lock.transform, false);
                }).OnComplete(() =>
                {
                    focus.transform.position = object_gacha_start.transform.position;
                });
                DOVirtual.DelayedCall(0.4f, () => {
                    focus.GetComponent<Button>().SetEnable();
                });

                image_hand.transform.rotation = Quaternion.Euler(0, 0, 0);
                HandMove(false);
                image_hand.transform.SetPosXY(0f, -3.8f);
                HandMove(true);
                break;

            // Reached from Update when a gacha appears. The clone and hand go away, and the hand
            // reappears at a new spot 2.1 s later with its bob restarted.
            case TUTORIAL_GACHA_START_OK:
                if (focus != null)
                    Destroy(focus);
                HandMove(false);
                image_hand.gameObject.SetActive(false);
                DOVirtual.DelayedCall(2f, () => {
                    image_hand.transform.SetPosXY(0f, -1.5f);
                });
                DOVirtual.DelayedCall(2.1f, () => {
                    image_hand.gameObject.SetActive(true);
                }).OnComplete(()=> {
                    HandMove(true);
                });
                PlayManager.Instance.CloseTabAll();
                // Saves step 20, so a restart after this point does not repeat the gacha steps.
                DataBaseManager.Instance.SetData("TUTORIAL", 20);
                break;

            case 20:
                image_hand.gameObject.SetActive(false);
                SetText("恭喜你获得新的同伴！\n同伴们无需点击也会\n自己为我们进行攻击的。");
                break;

            case TUTORIAL_CHARA_LEVELUP:
                PlayManager.Instance.CloseTabAll();
                object_chara.SetActive(true);
                image_hand.gameObject.SetActive(true);
                image_hand.transform.rotation = Quaternion.Euler(0, 0, 180);
                HandMove(false);
                image_hand.transform.SetPosXY(-1.1f, -3.2f);
                HandMove(true);
                SetText("接下来就是同伴的升级了。\n点击左下角的「同伴」按钮\n来为她升级试试！");
                break;

            case TUTORIAL_CHARA_LEVELUP_MOVE:
                SetLock(true);
                // This step needs an object named Chara(Clone) with a child ButtonLevelUp in the
                // scene when it begins; that button is what gets cloned.
                GameObject object_chara_levelup = GameObject.Find("Chara(Clone)").transform.Find("ButtonLevelUp").gameObject;
                DOVirtual.DelayedCall(0.3f, () => {
                    focus = Instantiate(object_chara_levelup, image_lock.transform, false);
                }).OnComplete(() =>
                {
                    focus.transform.position = object_chara_levelup.transform.position;
                });
                DOVirtual.DelayedCall(0.4f, () => {
                    focus.GetComponent<Button>().interactable = true;
                });
                DOVirtual.DelayedCall(0.4f, () => {
                    focus.GetComponent<CanvasGroup>().alpha = 1;
                });

                image_hand.transform.rotation = Quaternion.Euler(0, 0, 180);
                HandMove(false);
                image_hand.transform.SetPosXY(2.2f, -1.2f);
                HandMove(true);
                // Level of the first player character; Update advances when it rises.
                chara_level = CharactorManager.Instance.GetPlayerList()[0].GetLevel();
                break;

            case 23:
                if (focus != null)
                    Destroy(focus);
                image_hand.gameObject.SetActive(false);
                SetText("同伴的攻击力提升了！\n就像这样，不断地为她们升级\n让她们变得更强吧。");
                break;

            case TUTORIAL_CHARA_STATUS:
                 image_hand.gameObject.SetActive(true);
                 image_hand.transform.rotation = Quaternion.Euler(0, 0, 180);
                 HandMove(false);
                 image_hand.transform.SetPosXY(-2.2f, -1.2f);
                 HandMove(true);
                 SetText("然后请点击同伴的图标\n这样能显示她的能力界面！");
                 break;

            // Destroys the status-icon clone made in Update. The tutorial is moved to last sibling
            // so it draws above the opened status screen. The window moves 220 units down, and
            // case 27 returns it to local Y 0.
            case TUTORIAL_CHARA_STATUS_MOVE:
                if (focus != null)
                    Destroy(focus);

                transform.SetAsLastSibling();

                image_hand.transform.rotation = Quaternion.Euler(0, 0, 0);
                HandMove(false);
                image_hand.transform.SetPosXY(1.8f, -0.3f);
                HandMove(true);
                image_window.transform.DOLocalMoveY(-220f, 0.3f).SetRelative();

                SetText("在此界面能为每位同伴\nGET最多5件装备。");
                break;

            case 26:
                SetText("装备是随机获得的。\n积累钻石后可一定要试试哦！");
                break;

             case 27:
                 if (focus != null)
                     Destroy(focus);
                 // Closes the status screen and tabs opened by the previous steps before the
                 // wrap-up line.
                 PlayManager.Instance.StatusClose();
                 PlayManager.Instance.CloseTabAll();
                 image_hand.gameObject.SetActive(false);
                 image_window.transform.DOLocalMoveY(0f, 0.2f);
                 SetText("简单的介绍就到这里了。\n点击画面上方的「？」按钮\n可随时查阅详细的系统说明。");
                break;

            case TUTORIAL_NAME:
                SetText("……啊，对了。\n最后请告诉我你的名字吧！");
                break;

            case TUTORIAL_NAME_MOVE:
                SetText("名字可在设置界面\n随时更改。");
                break;

            case 30:
                // Slides the name panel off to X -1400 and then deactivates it.
                image_name.transform.DOLocalMoveX(-1400f, 0.2f).OnComplete(() =>
                {
                    image_name.gameObject.SetActive(false);
                });
                image_window.transform.DOMoveY(0f, 0.2f);
                // Greets the player with the name stored under DataBaseManager key NAME.
                string name = DataBaseManager.Instance.GetString("NAME");
                SetText(name + "是吗。\n接下来请多多关照啦！");
                break;
            case TUTORIAL_LAST:
                // Re-enables the buttons that SetStart hid for steps below TUTORIAL_BOSS.
                object_tensei.SetActive(true);
                object_other.SetActive(true);
                SetText("好了，为了让幻想乡恢复和平\n把这些怪兽们狠狠地修理一顿吧！！");
                break;
            // No text here; currentText was emptied by OnPage, so the window stays blank while
            // Update waits for a floor that is a multiple of 10.
            case TUTORIAL_BOSS:
                break;
            case 33:
                // The window was slid 2000 units up when TUTORIAL_LAST ended, so its local Y is
                // reset to bring it back on screen.
                SetLock(true, true);
                image_window.transform.SetLocalPosY(0f);
                image_window.transform.DoScaleUpDown(1.1f);
                SetText("这、这是幻想乡的居民！？\n她似乎是暴走了。");
                break;
            case 34:
                SetText("…没办法，看来只有通过战斗\n才能让她恢复正常了。");
                break;
            case 35:
                SetText("不过有一点你要小心！\n她们是会发射弹幕进行攻击的。");
                break;
            case 36:
                SetText("被弹幕击中的同伴\n会暂时陷入无法行动的状态。");
                break;
            case 37:
                SetText("经过一定时间会自动恢复\n也能扫过她们使其立即恢复行动。");
                break;
            case TUTORIAL_LAST2:
                SetText("好啦，接来下就是真正的战斗了！\n让我见识一下你的实力吧！！");
                break;
        }
        // Example: a 20-character line at 0.15 s each reveals over 3 s.
        timeUntilDisplay = currentText.Length * intervalForCharacterDisplay;
        timeElapsed = Time.time;
        lastUpdateCharacter = -1;
        button_page.gameObject.SetActive(true);
        button_page.SetEnable(false);
    }

    /// <summary>
    /// Action steps are polled first; when one is satisfied, the step advances and the frame ends,
    /// so the new line starts cleanly next frame. The text reveal runs only while tap_ok is set.
    /// </summary>
    void Update() {

        switch (tutorial_no) {
            case TUTORIAL_TAP:
                // Example with baseline 10: HP 7 passes (7 + 2 < 10) and HP 8 does not. HP at or
                // below 1 also passes, so a monster with little HP still advances.
                if (EnemyManager.Instance.GetHp() + 2 < enemy_hp || EnemyManager.Instance.GetHp() <= 1) {
                    Tutorial();
                    return;
                }
                break;
            case TUTORIAL_SKILL:
                if (DataManager.Instance.GetFloor() > floor1) {
                   Tutorial();
                   return;
                }
                break;
            case TUTORIAL_SKILL_LEVELUP:
                // The skill panel's canvas group reaching alpha 1 counts as the panel being open.
                if (canvas_group_skill.alpha == 1) {
                   Tutorial();
                   return;
                }
                break;
            case TUTORIAL_SKILL_LEVELUP_MOVE:
                if (SkillManager.Instance.GetLevel(SkillManager.SKILL_TAP) > skill_level) {
                   Tutorial();
                   return;
                }
                break;
            case TUTORIAL_GACHA:
                if (DataManager.Instance.GetFloor() > floor2) {
                    Tutorial();
                    return;
                }
                break;
            case TUTORIAL_GACHA_START:
                if (canvas_group_gacha.alpha == 1) {
                    Tutorial();
                    return;
                }
                break;
            case TUTORIAL_GACHA_START_MOVE:
                // Advances without Tutorial(): SetLock(true) with no window keeps the dialogue
                // hidden while the gacha runs.
                if (PlayManager.Instance.gacha != null) {
                    SetLock(true);
                    tutorial_no++;
                    SetNextLine();
                    return;
                }
                break;
            case TUTORIAL_GACHA_START_OK:
                // Gacha closed; move on to the step 20 dialogue.
                if (PlayManager.Instance.gacha == null) {
                    Tutorial();
                    return;
                }
                break;
            case TUTORIAL_CHARA_LEVELUP:
                if (canvas_group_chara.alpha == 1) {
                    Tutorial();
                    return;
                }
                break;
            case TUTORIAL_CHARA_LEVELUP_MOVE:
                if (CharactorManager.Instance.GetPlayerList()[0].GetLevel() > chara_level) {
                    Tutorial();
                    return;
                }
                break;
            case TUTORIAL_CHARA_STATUS:
                if (PlayManager.Instance.status != null) {
                    Tutorial();
                    return;
                }
                break;
            case TUTORIAL_BOSS:
                // Example: floor 30 triggers the boss dialogue; floor 31 does not.
                if (DataManager.Instance.GetFloor() % 10 == 0) {
                    Tutorial();
                    return;
                }
                break;
        }
        // While the window is still fading in, or the lock is lifted for play, neither the
        // completion handling nor the character update below runs.
        if (!tap_ok) return;

        //文字がすべて表示されたか
        if (!is_comp && this.IsCompleteDisplayText) {
            //文字をすべて表示する
            is_comp = true;
            // Runs only while the page button is still in the disabled, visible state SetNextLine
            // left it in.
            if (button_page.interactable == false && button_page.gameObject.activeSelf) {
                switch (tutorial_no) {
                    // These steps need a real button press, so the lock is dropped with the window
                    // kept open, and the page button is hidden; Update's polling then advances.
                    case TUTORIAL_SKILL_LEVELUP:
                    case TUTORIAL_GACHA_START:
                    case TUTORIAL_CHARA_LEVELUP:
                        SetLock(false, true);
                       DOVirtual.DelayedCall(0.1f, () => {
                           button_page.gameObject.SetActive(false);
                       });
                       break;
                    case TUTORIAL_CHARA_STATUS:
                        // The status icon is cloned above the lock so it is the one clickable
                        // target; Update sees PlayManager.status and advances.
                        DOVirtual.DelayedCall(0.1f, () => {
                            button_page.gameObject.SetActive(false);
                        });
                        GameObject target = GameObject.Find("ImageCharaStatus");
                        focus = Instantiate(target, image_lock.transform, false);
                        focus.transform.position = target.transform.position;
                        break;
                    // The page button stays disabled; only OnName advances this step.
                    case TUTORIAL_NAME_MOVE:
                        break;
                    default:
                        DOVirtual.DelayedCall(0.1f, () => {
                            button_page.gameObject.SetActive(true);
                        }).OnComplete(()=> {
                            button_page.SetEnable();
                        });
                        break;
                }
            }
        //画面をタップした時、文字が表示中なら全部表示させる
        } else if (Input.GetMouseButtonDown(0)) {
            // A tap mid-reveal zeroes the duration, so the character count clamps to the full
            // length and completion runs the next frame.
            timeUntilDisplay = 0f;
        }

        //文字の表示数を取得
        int displayCharacterCount = (int)(Mathf.Clamp01((Time.time - timeElapsed) / timeUntilDisplay) * currentText.Length);

        //表示文字数が前回の表示数から変更がある時だけ更新する
        if (displayCharacterCount != this.lastUpdateCharacter) {
            uiText.text = currentText.Substring(0, displayCharacterCount);
            this.lastUpdateCharacter = displayCharacterCount;
        }
    }

    public void OnPage() {
        // Ignores presses until Update has enabled the button for the current line.
        if (!button_page.interactable)
            return;
        AudioManager.Instance.PlaySE("se_ok");
        switch (tutorial_no) {
            // Lifts the lock and hides the window so the player can act; Update's polling advances
            // these steps.
            case TUTORIAL_TAP:
            case TUTORIAL_SKILL:
            case TUTORIAL_SKILL_LEVELUP:
            case TUTORIAL_GACHA_START:
            case TUTORIAL_CHARA_LEVELUP:
                SetLock(false, false);
                break;
            case TUTORIAL_GACHA:
                // Closes open tabs first, then frees play for the next floor.
                PlayManager.Instance.CloseTabAll();
                SetLock(false, false);
                break;
            // These steps advance from Update or OnName, not from the page button.
            case TUTORIAL_SKILL_LEVELUP_MOVE:
            case TUTORIAL_GACHA_START_MOVE:
            case TUTORIAL_GACHA_START_OK:
            case TUTORIAL_CHARA_LEVELUP_MOVE:
            case TUTORIAL_CHARA_STATUS:
            case TUTORIAL_NAME_MOVE:
                break;
            case TUTORIAL_NAME:
                // Opens the name panel pre-filled with a default name using a random number
                // between 111111 and 999999, slides it in from X 1400, and moves to
                // TUTORIAL_NAME_MOVE.
                image_name.gameObject.SetActive(true);
                text_name.text = "住人No." + CommonManager.Instance.GetRandomRange(111111, 999999);
                image_name.transform.DOLocalMoveFromToX(1400f, 0f, 0.2f);
                tutorial_no++;
                SetNextLine();
                break;
            case TUTORIAL_LAST:
                // Saves step 32, so a restart resumes at the boss wait. The window slides 2000 up
                // before unlocking, and TimeManager login runs 0.5 s later.
                tutorial_no++;
                SingletonMonoBehaviour<DataBaseManager>.Instance.SetData("TUTORIAL", tutorial_no);
                currentText = string.Empty;
                image_window.transform.DOLocalMoveY(2000, 0.2f).SetRelative().OnComplete(() => {
                    SetLock(false, false);
                });
                DOVirtual.DelayedCall(0.5f, () => {
                    SingletonMonoBehaviour<TimeManager>.Instance.Login(true);
                });
                break;
            case TUTORIAL_LAST2:
                // Saves step 39, past TUTORIAL_LAST2, so SetStart removes the tutorial on every
                // later launch. The object is destroyed after the window slides out.
                tutorial_no++;
                DataBaseManager.Instance.SetData("TUTORIAL", tutorial_no);
                currentText = string.Empty;
                Destroy(image_hand.gameObject);
                image_window.transform.DOLocalMoveY(2000f, 0.2f).SetRelative().OnComplete(() => {
                    Destroy(gameObject);
                });
                break;
            default:
                // Plain dialogue: the next line.
                tutorial_no++;
                SetNextLine();
                break;
        }
    }

    /// <summary>
    /// Stores the typed name through DataManager and advances to step 30, whose line greets the
    /// player by name.
    /// </summary>
    public void OnName() {
        AudioManager.Instance.PlaySE("se_ok");
        string txt = text_name.text;
        DataManager.Instance.SetName(txt);
        Tutorial();
    }

    /// <summary>
    /// Common advance path for Update conditions and OnName. It relocks with the window, so taps
    /// resume only after the fade-in, then sets up the next step.
    /// </summary>
    public void Tutorial() {
        SetLock(true, true);
        tutorial_no++;
        SetNextLine();
    }

}
