/*
 * Runs a tappable treasure that drifts across a canvas and pays out a reward. Init picks one of
 * five reward kinds from the per-instance count, the friend check and a random check. It then sets
 * the sprite, label and wings, and starts a 40-second flight whose end calls DestroyFunc. OnTap
 * lets only the first tap through, and TapCoroutine then stops the flight, spawns the reward,
 * fades out and also ends in DestroyFunc. Init must run before OnTap, because the coroutine kills
 * the flight tweens without checking them.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System.Collections;


public class ScriptTreasure : MonoBehaviour
{
    /// <summary>
    /// Counts Init calls on this instance and is never reset, so it sets the reward cycle across
    /// every reuse; for example, counts 3, 6 and 9 take the bonus branch.
    /// </summary>
    private int count;
    /// <summary>
    /// Set by the first tap and cleared only in Init, so later taps are ignored until the object is
    /// set up again.
    /// </summary>
    private bool is_open;

    private const int TYPE_COIN = 0;
    private const int TYPE_DIA = 1;
    private const int TYPE_MOVIE = 2;
    private const int TYPE_TWITTER = 3;
    private const int TYPE_FRIEND = 4;

    private int treasure_type;
    /// <summary>
    /// Both movement tweens are killed on tap or on re-initialisation, so old tweens never keep
    /// driving a reused object.
    /// </summary>
    private Tweener tween_move;
    private Tweener tween_move2;
    /// <summary>
    /// The wing tweens are started only for the friend and movie kinds, and each is killed before a
    /// restart so the loops do not stack.
    /// </summary>
    private Tweener tween_wing1;
    private Tweener tween_wing2;


    //Object
    public Image image_chara;
    public Text text_bonus;
    public GameObject effect_bonus;
    public Outline out_line;
    public GameObject group_wing;
    public GameObject wing_left;
    public GameObject wing_right;
    /// <summary>
    /// The tap sequence fades this to zero, so Init sets alpha back to 1.
    /// </summary>
    public CanvasGroup canvas_group;



    // Use this for initialization
    void Start ()
    {
	}



    // オブジェクトの初期化
    public void Init()
    {
        // Incremented before the type checks, so the first Init on an instance tests count 1.
        count++;
        image_chara.color = Color.white;
        is_open = false;
        transform.SetParent(SingletonMonoBehaviour<PlayManager>.Instance.GetFWCanvas().transform, false);
        // Unity UI draws the first sibling first, so the treasure sits behind the other children
        // of that canvas.
        transform.SetAsFirstSibling();
        
        // Kill without completion does not fire OnComplete, so an old flight cannot call
        // DestroyFunc on the reused object.
        if (tween_move != null)
        {
            tween_move.Kill();
        }

        if (tween_move2 != null)
        {
            tween_move2.Kill();
        }


        // Moves linearly from x = -700 to x = 700 over 40 seconds, about 35 units per second; if
        // the treasure is not tapped, the end of this flight releases it.
        transform.SetLocalPosXY(-700, 680);
        tween_move = transform.DOLocalMoveX(700, 40).SetEase(Ease.Linear).OnComplete(() => { DestroyFunc(); });
        // A relative Y offset of 20 over 0.6 seconds, in a yoyo loop with no end, adds a steady
        // bob on top of the horizontal move.
        tween_move2 = transform.DOLocalMoveY(20, 0.6f).SetRelative().SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);

        group_wing.gameObject.SetActive(false);
        canvas_group.alpha = 1;


        // The friend check is reached only on every tenth count. At count 30 with no friend, 30 %
        // 3 is 0 and the bonus branch runs instead; at count 10 the code falls through to coins or
        // crystals.
        if (count % 10 == 0 && RankingManager.Instance.FetchFriend())
        {
            // ランキングCPU
            treasure_type = TYPE_FRIEND;
            image_chara.sprite = SingletonMonoBehaviour<CommonManager>.Instance.GetSprite("Image/05");
            out_line.enabled = false;
            group_wing.gameObject.SetActive(true);
            
            if (tween_wing1 != null)
            {
                tween_wing1.Kill();
            }

            if (tween_wing2 != null)
            {
                tween_wing2.Kill();
            }

            // Rotation is zeroed so each swing starts level; the wings tilt to -20 and +20 degrees
            // as mirrors, wait 0.6 seconds, then swing back and forth without end.
            wing_left.transform.rotation = Quaternion.Euler(Vector3.zero);
            wing_right.transform.rotation = Quaternion.Euler(Vector3.zero);
            tween_wing1 = wing_left.transform.DORotate(new Vector3(0, 0, -20), 0.6f).SetDelay(0.6f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
            tween_wing2 = wing_right.transform.DORotate(new Vector3(0, 0, 20), 0.6f).SetDelay(0.6f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
            image_chara.transform.localScale = new Vector2(0.7f, 0.7f);
            
            // The coin and crystal branch hides text_bonus, so this branch shows it again.
            text_bonus.gameObject.SetActive(true);
            text_bonus.text = "帮手\n<size=40>参战!!</size>";
            effect_bonus.gameObject.SetActive(true);
        }
        else if (count % 3 == 0)
        {
            // ゲージブースト
            if (SingletonMonoBehaviour<CommonManager>.Instance.GetRandom(1, 4))
            {
                // ツイッター
                treasure_type = TYPE_TWITTER;
                image_chara.sprite = SingletonMonoBehaviour<CommonManager>.Instance.GetSprite("Image/twitter");
                group_wing.gameObject.SetActive(false);
            }
            else
            {
                //MOVIE
                treasure_type = TYPE_MOVIE;
                image_chara.sprite = SingletonMonoBehaviour<CommonManager>.Instance.GetSprite("Image/642ba018b2f81bafadaa933fa8cecf8a");
                group_wing.gameObject.SetActive(true);

                if (tween_wing1 != null)
                {
                    tween_wing1.Kill();
                }

                if (tween_wing2 != null)
                {
                    tween_wing2.Kill();
                }

                wing_left.transform.rotation = Quaternion.Euler(Vector3.zero);
                wing_right.transform.rotation = Quaternion.Euler(Vector3.zero);
                tween_wing1 = wing_left.transform.DORotate(new Vector3(0, 0, -20), 0.6f).SetDelay(0.6f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
                tween_wing2 = wing_right.transform.DORotate(new Vector3(0, 0, 20), 0.6f).SetDelay(0.6f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);

            }

            out_line.enabled = true;
            image_chara.transform.localScale = new Vector2(0.7f, 0.7f);
            text_bonus.gameObject.SetActive(true);
            text_bonus.text = "获得\n<size=40>奖励!!</size>";
            effect_bonus.gameObject.SetActive(true);
        }
        else
        {
            // コイン・クリスタル
            if (SingletonMonoBehaviour<CommonManager>.Instance.GetRandom(1, 5))
            {
                //クリスタル
                treasure_type = TYPE_DIA;
                image_chara.sprite = SingletonMonoBehaviour<CommonManager>.Instance.
                    GetSprite("Image/tohosd_16", "tohosd_16_9");
            }
            else
            {
                // コイン
                treasure_type = TYPE_COIN;
                image_chara.sprite = SingletonMonoBehaviour<CommonManager>.Instance.
                    GetSprite("Image/tohosd_16", "tohosd_16_8");
            }
            
            // These resets undo anything an earlier Init may have turned on for another kind,
            // because the same object is set up again.
            image_chara.transform.localScale = Vector2.one;
            text_bonus.gameObject.SetActive(false);
            effect_bonus.gameObject.SetActive(false);
            out_line.enabled = false;
            group_wing.gameObject.SetActive(false);
            
        }
    }


    public void OnTap()
    {
        if (is_open)
        {
            return;
        }

        // The tap effect is spawned for every kind, but the treasure sound below plays only for
        // coins and crystals.
        SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab("Prefab/Energy16", transform.position, 1f);

        if (treasure_type == TYPE_COIN || treasure_type == TYPE_DIA)
        {
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_treasure",0);
        }

        is_open = true;
        StartCoroutine(TapCoroutine());
    }


    private IEnumerator TapCoroutine()
    {
        // Killing the flight also stops its OnComplete, so DestroyFunc runs only once, at the end
        // of this coroutine.
        tween_move.Kill();
        tween_move2.Kill();
        Tweener tween_move3 = null;

        switch (treasure_type)
        {

            case TYPE_COIN:
                // A faster bob of 20 units every 0.2 seconds runs while the reward is spawned.
                tween_move3 = transform.DOLocalMoveY(20, 0.2f)
                   .SetRelative()
                   .SetLoops(-1, LoopType.Yoyo);
                yield return new WaitForSeconds(0.2f);
                // rd sets how many coins come out, one every 0.05 seconds; the sound plays only on
                // even i, so rd = 100 takes about 5 seconds and plays 50 sounds.
                int rd = SingletonMonoBehaviour<CommonManager>.Instance.GetRandomRange(80, 120);
                WaitForSeconds wait1 = new WaitForSeconds(0.05f);
                for (int i = 0; i < rd; i++)
                {
                    yield return wait1;
                    if (i%2==0)
                    {
                        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_coin_out", 0);
                    }
                    SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab("Prefab/Coin").GetComponent<ScriptCoin>().SetValueAndPosition(SingletonMonoBehaviour<DataManager>.Instance.GetGetGold(), transform.position);
                }
                break;

            case TYPE_DIA:
                tween_move3 = transform.DOLocalMoveY(20, 0.2f)
                   .SetRelative()
                   .SetLoops(-1, LoopType.Yoyo);
                yield return new WaitForSeconds(0.2f);
                // rd2 sets how many crystals of value 1 are spawned, spaced 0.5 seconds apart with
                // a sound for each.
                int rd2 = SingletonMonoBehaviour<CommonManager>.Instance.GetRandomRange(1, 5);
                WaitForSeconds wait2 = new WaitForSeconds(0.5f);
                for (int i = 0; i < rd2; i++)
                {
                    yield return wait2;
                    SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_dia_out", 0);
                    SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab("Prefab/Dia").GetComponent<ScriptDia>().SetValueAndPosition(1, transform.position);
                }
                break;

            case TYPE_MOVIE:
                // The movie and twitter kinds both open the Movie prefab; SetData gets true for
                // the movie kind and false for twitter.
                image_chara.Spread(1.8f, 0.5f);
                SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab("Prefab/Movie").
                    GetComponent<ScriptMovie>().SetData(true);
                break;

            case TYPE_TWITTER:
                image_chara.Spread(1.8f, 0.5f);
                SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab("Prefab/Movie").
                    GetComponent<ScriptMovie>().SetData(false);
                break;

            case TYPE_FRIEND:
                SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab("Prefab/Friend").
                    GetComponent<ScriptFriend>().SetData();
                break;
        }

        // The fade and the wait both last 0.2 seconds, so the object is already invisible when its
        // bob is killed and it is released.
        effect_bonus.gameObject.SetActive(false);
        canvas_group.DOFade(0, 0.2f);
        yield return new WaitForSeconds(0.2f);
        
        if (tween_move3!=null)
        {
            tween_move3.Kill();
        }

        DestroyFunc();
    }



    // オブジェクトの削除
    private void DestroyFunc()
    {
        // Reached from the end of the flight and from the tap sequence; TimeManager is told before
        // the object is handed back to the pool manager.
        SingletonMonoBehaviour<TimeManager>.Instance.SetTreasure();
        SingletonMonoBehaviour<PrefabPoolManager>.Instance.
            ReleasePrefab(this.gameObject);
    }
}
