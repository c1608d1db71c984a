/*
 * Shared helper singleton that survives scene loads and offers random draws, child cleanup, touch
 * hit tests, sprite loading and compact number text. It also keeps two pieces of input state. One
 * is a button lock in seconds: IsButton starts it and Update counts it down to zero. The other is
 * a flag that InputOk sets to release a coroutine waiting in WaitInputOk. Update also spawns a hit
 * effect from PrefabPoolManager at each newly begun touch.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CommonManager : SingletonMonoBehaviour<CommonManager>
{
    //-----------------------------------------------------------------------------------
    private float is_button;

    // 入力待ち
    private bool is_input_ok;

    //-----------------------------------------------------------------------------------
    public CommonManager()
    {
    }

    /// <summary>
    /// Only the instance that Instance resolves to survives. Any other copy removes just this
    /// component, and the survivor is kept across scene loads.
    /// </summary>
    private void Awake()
    {
        // 他のゲームオブジェクトにアタッチされているか調べる
        // アタッチされている場合は破棄する。
        if (this != CommonManager.Instance)
        {
            // 破棄。
            Destroy(this);

            // 以下の処理を行わないよう戻る
            return;
        }

        // シーンが替わっても破棄されないようにする。
        DontDestroyOnLoad(this.gameObject);
    }

    /// <summary>
    /// Returns true with chance num in all. Random.Range with ints excludes its upper bound, so it
    /// yields 0 to all - 1 and the test passes for num of those values. With num 3 and all 10, the
    /// values 0, 1 or 2 pass, a 30 percent chance.
    /// </summary>
    public bool GetRandom(int num, int all)
    {
        if (Random.Range(0, all) <= (num - 1))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Draws an int from start to end inclusive. When not lies in that range, it draws from one
    /// value fewer and shifts results at or above not up by one, so not is skipped and the rest
    /// stay equally likely. For example, start 0, end 4, not 2 draws 0 to 3 and maps 2 to 3 and 3
    /// to 4. The default -1 excludes nothing for ranges starting at zero or above.
    /// </summary>
    public int GetRandomRange(int start, int end, int not = -1)
    {
        int ret = start;

        if ((start <= not) && (not <= end))
        {
            // スロットマシン型
            ret = Random.Range(start, end);
            if (ret >= not)
            {
                ret++;
            }
        }
        else
        {
            ret = Random.Range(start, end + 1);
        }

        return ret;
    }

    // 子オブジェクトも合わせて全て削除
    public void DestroyChildObject(Transform parent_trans)
    {
        // Destroy only takes effect after the current frame, so childCount stays the same during
        // the loop and every child is reached.
        for (int i = 0; i < parent_trans.childCount; i++)
        {
            Destroy(parent_trans.GetChild(i).gameObject);
        }
    }

    // 2D当たり判定用: タッチされている地点にあるColliderを取得
    public Collider2D getTouchCollider2D(float touch_x, float touch_y)
    {
        // タッチ地点をワールド座標に変換
        Vector3 p = Camera.main.ScreenToWorldPoint(new Vector2(touch_x, touch_y));
        // タッチ地点にあるColliderを取得
        return Physics2D.OverlapPoint(p);
    }

    // Spriteを取得
    public Sprite GetSprite(string fileName, string spriteName)
    {
        Sprite[] sprites = Resources.LoadAll<Sprite>(fileName);
        // Null when no sprite in that resource has the given name.
        return System.Array.Find(sprites, sprite => sprite.name.Equals(spriteName));
    }

    // 1枚しかないSprite
    public Sprite GetSprite(string fileName)
    {
        return Resources.Load<Sprite>(fileName);
    }

    /// <summary>
    /// Negative values come back as plain text. Other values are rounded to whole digits: up to
    /// four digits stay as they are. Longer ones keep the leading one to four digits of the top
    /// group of four, then add the unit suffix for that group. For example, 123456789 has 9 digits,
    /// so unit_cnt is 8 and mod_cnt is 1, giving "1.2" plus unit[2].
    /// </summary>
    public string GetText(decimal val)
    {
        string ret = string.Empty;
        string str = string.Empty;

        if (val < 0)
        {
            ret = val.ToString();
            return ret;
        }

        str = val.ToString("0");
        if (str.Length >= 5)
        {
            string[] unit = { string.Empty, "万", "亿", "兆", "京", "垓", "秭", "穣", "穣", "溝"
            , "澗", "正", "載", "極", "恒河沙", "阿僧祇", "那由他", "不可思議", "無量大数" };
            int unit_cnt = str.Length - 1;
            int mod_cnt = (str.Length - 1) % 4 + 1;
            ret = str.Substring(0, mod_cnt);
            // A single leading digit gets one decimal place: 10000 gives "1.0万", while 1234567
            // has 7 digits, so mod_cnt is 3 and it gives "123万".
            if ((unit_cnt >= 4) && (mod_cnt <= 1))
            {
                ret = ret + "." + str.Substring(mod_cnt, 1);
            }

            if (64 <= unit.Length)
            {
                ret = "∞";
            }
            else
            {
                ret += unit[unit_cnt / 4];
            }
        }
        else
        {
            ret = str;
        }


        return ret;
    }

    // Buttonのクリックチェック
    public bool IsButton(float val = 0)
    {
        if (is_button > 0)
        {
            return true;
        }

        is_button = val;
        return false;
    }

    // Buttonクリックの制限を解除する
    public void NotButton()
    {
        is_button = 0;
    }

    //-----------------------------------------------------------------------------------
    // input待ち系の関数
    //-----------------------------------------------------------------------------------
    public IEnumerator WaitInputOk()
    {
        // このループから抜けるまで、処理を中断します。
        while (!is_input_ok)
        {
            yield return null;
        }
        // The flag stays set until it is cleared after this half-second pause, so an InputOk call
        // made before the wait begins also releases it.
        yield return new WaitForSeconds(0.5f);
        is_input_ok = false;
    }

    public void InputOk()
    {
        is_input_ok = true;
    }

    // テストタッチ
    public IEnumerator WaitTap()
    {
        // マウスが押されるまで、処理を中断します。
        while (!Input.GetMouseButtonDown(0))
        {
            yield return null;
        }
    }

    //----------------------------------------------
    void Update()
    {
        // Counts the button lock down by frame time and clamps it at zero.
        if (is_button > 0)
        {
            is_button -= Time.deltaTime;
            if (is_button < 0)
            {
                is_button = 0;
            }
        }

        // タッチの総数の分だけ繰り返す
        for (int i = 0; i < Input.touchCount; i++)
        {
            // iが指す値のタッチがBeganだった時
            if (Input.touches[i].phase == TouchPhase.Began)
            {
                // 入力座標→ワールド座標変換
                Vector3 screenPos = Camera.main.ScreenToWorldPoint(Input.touches[i].position);

                // タッチエフェクトを出す
                SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab("Prefab/3D_Hit_03", new Vector3(screenPos.x, screenPos.y, 0f), 2.0f);
            }
        }

    }
}
