/*
 * Keeps one persistent singleton that works with the NCMB cloud store's "Ranking" class. It
 * downloads the top entries into a cached list of RankingData, counts how many records beat a
 * score to get the player's rank, and creates or overwrites the player's own record. All calls are
 * asynchronous. Results land in shared fields (the cached list, IsRankingDataValid, current_rank)
 * that the getters read later, so a getter called before its fetch completes returns the previous
 * or default value. FetchRanking and SaveHighScore check device reachability first; FetchRank and
 * ChangeName query directly.
 */
using UnityEngine;
using System.Collections.Generic;
using NCMB;
using UnityEngine.Events;

public class RankingManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; any later instance destroys its own GameObject instead of
    /// replacing this one.
    /// </summary>
    public static RankingManager Instance;
    /// <summary>
    /// True after the last completed FetchRanking succeeded and false after it failed; a fetch
    /// skipped for lack of network leaves it unchanged.
    /// </summary>
    public bool IsRankingDataValid { get; private set; }
    private RankingData friend_data;
    /// <summary>
    /// One-based rank written by FetchRank: 0 until a count arrives, and -1 after a failed count.
    /// </summary>
    private int current_rank = 0;

    private string rankingClassName = "Ranking";
    /// <summary>
    /// Row limit for the ranking query, so the cached list holds at most 1000 entries.
    /// </summary>
    private int count = 1000;

    List<RankingData> rankingDataList = new List<RankingData>();

    /// <summary>
    /// 初期化処理
    /// </summary>
    public void Awake()
    {
        // シングルトン処理
        // すでに他のインスタンスが作成されていたら自身を破棄（シーン遷移で戻ってきたときのため)
        if (Instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            Instance = this;

            // このインスタンスを常駐させる
            DontDestroyOnLoad(this.gameObject);

            // Its result is discarded here; offline it only logs a warning.
            CheckNCMBValid();
        }

        FetchRanking();
    }

    /// <summary>
    /// NCMB(ランキング)からデータを取得
    /// top1000を取得
    /// </summary>
    public void FetchRanking(UnityAction callback = null)
    {
        // When offline the callback still fires so waiting callers can continue, but the cached
        // list and IsRankingDataValid keep their old values.
        if (!CheckNCMBValid())
        {
            if (callback != null)
            {
                callback();
            }
            return;
        }

        NCMBQuery<NCMBObject> query = new NCMBQuery<NCMBObject>(rankingClassName);

        // Only records whose Cheat field is 0 are ranked; ties on Floor are broken by Tensei, then
        // Chara, then Other, all descending.
        query.WhereEqualTo("Cheat", 0);
        query.OrderByDescending("Floor");
        query.AddDescendingOrder("Tensei");
        query.AddDescendingOrder("Chara");
        query.AddDescendingOrder("Other");
        query.Limit = count;

        // This lambda runs when the query completes, which can be after FetchRanking has returned.
        query.FindAsync((List<NCMBObject> objList, NCMBException e) =>
        {
            // エラーが起きた場合は null 以外になる.
            if (e != null)
            {
                // The previous list contents are kept and only flagged invalid.
                IsRankingDataValid = false;
            }
            else
            {
                // Ranks follow position in the sorted result, so records tied on every sort key
                // still get consecutive, distinct numbers.
                int n = 1;
                rankingDataList.Clear();
                // データが取得できた
                foreach (NCMBObject obj in objList)
                {
                    // Convert.ToInt32 accepts whichever boxed numeric type the SDK returns, where
                    // a direct (int) cast would throw unless the box holds an int; Atk travels as
                    // a string and RankingData parses it to decimal.
                    rankingDataList.Add(new RankingData(n++, obj["Name"] as string, System.Convert.ToInt32(obj["Floor"]), System.Convert.ToInt32(obj["Tensei"]), System.Convert.ToInt32(obj["Chara"]), System.Convert.ToInt32(obj["Other"]), obj["Atk"] as string, obj.ObjectId));
                }

                IsRankingDataValid = true;
            }

            if (callback != null)
            {
                callback.Invoke();
            }
        });
    }

    /// <summary>
    /// Writes current_rank asynchronously without a reachability check; read the result through
    /// GetRank once the count has arrived.
    /// </summary>
    public void FetchRank(int score)
    {
        NCMBQuery<NCMBObject> query = new NCMBQuery<NCMBObject>(rankingClassName);

        query.WhereEqualTo("Cheat", 0);
        query.WhereGreaterThan("Floor", score);

        query.CountAsync((int count, NCMBException e) =>
        {
            if (e != null)
            {
                current_rank = -1;
            }
            else
            {
                // Only records with a strictly greater Floor are counted, so players on the same
                // floor share a rank: with 3 records above a score of 50, current_rank becomes 4.
                current_rank = count + 1;
            }
        });
    }

    public int GetRank()
    {
        return current_rank;
    }

    public bool FetchFriend()
    {

        Debug.Log("aaa");
        bool flag = false;
        // At least two cached entries are required; otherwise friend_data keeps its previous value
        // and false is returned.
        if (rankingDataList.Count > 1)
        {
            // current_rank - 1 turns the one-based rank into a zero-based list index, passed to
            // GetRandomRange together with the bounds 0 and Count - 1; the chosen entry is kept
            // for GetFriendData.
            friend_data = rankingDataList[SingletonMonoBehaviour<CommonManager>.Instance.GetRandomRange(0, rankingDataList.Count - 1, current_rank - 1)];

            flag = true;
        }

        return flag;
    }

    public RankingData GetFriendData()
    {
        return friend_data;
    }
    /// <summary>
    /// NCMB(ランキング)へスコアの登録もしくは更新
    /// </summary>
    public void SaveHighScore(UnityAction callback = null)
    {
        // All values are read before the connectivity check, so every manager used here must
        // already exist even when nothing is sent.
        string name = SingletonMonoBehaviour<DataManager>.Instance.GetName();
        int score = SingletonMonoBehaviour<DataManager>.Instance.GetBestFloor();
        int tensei = SingletonMonoBehaviour<DataManager>.Instance.GetTensei();
        int hero = SingletonMonoBehaviour<CharactorManager>.Instance.GetPlayerList().Count;
        int card = SingletonMonoBehaviour<EnemyManager>.Instance.GetCardCount();
        string ncmb_id = SingletonMonoBehaviour<DataManager>.Instance.GetNcmbId();
        int login = SingletonMonoBehaviour<DataManager>.Instance.GetLoginCount();
        int time = SingletonMonoBehaviour<DataManager>.Instance.GetPlayTime();
        decimal atk = SingletonMonoBehaviour<SkillManager>.Instance.GetAtk((int)Skill_Type.Skill_Type_Normal);
        int enemy = SingletonMonoBehaviour<DataManager>.Instance.GetTotalEnemy();
        int dia = SingletonMonoBehaviour<DataManager>.Instance.GetTotalDia();

        // NCMB に接続できる状態かどうか
        if (!CheckNCMBValid() || score <= 0)
        {
            // A best floor of 0 or less is never uploaded, and the callback is not invoked on this
            // early return.
            return;
        }

        NCMBObject obj = new NCMBObject(rankingClassName);


        // With no stored object id the player has no record yet, so a new object is registered;
        // otherwise the existing record is addressed by id and overwritten.
        if (ncmb_id == null || ncmb_id == string.Empty)
        {
            // NCMBIDが存在しなかったら登録のみ行う
            obj["Name"] = name;
            obj["Floor"] = score;
            obj["Tensei"] = tensei;
            obj["Chara"] = hero;
            obj["Other"] = card;
            obj["LoginCount"] = login;
            obj["PlayTime"] = time;
            // Atk is stored as a string with no decimal places, e.g. 1234.6 becomes "1235".
            obj["Atk"] = atk.ToString("0");
            obj["TotalEnemy"] = enemy;
            obj["TotalDia"] = dia;
            // Cheat is written only on first registration; the overwrite branch leaves it out.
            obj["Cheat"] = 0;

            obj.SaveAsync((NCMBException e) =>
            {
                if (e != null)
                {
                    //エラー（呼び出し側を待たせないようコールバックは呼ぶ）
                    if (callback != null)
                    {
                        callback.Invoke();
                    }
                }
                else
                {
                    // Persisting the new ObjectId makes later calls take the overwrite branch
                    // instead of registering another record.
                    SingletonMonoBehaviour<DataManager>.Instance.SetNcmbId(obj.ObjectId);

                    if (callback != null)
                    {
                        callback.Invoke();
                    }
                }
            });
        }
        else
        {
            // 上書き保存
            obj["Name"] = name;
            obj["Floor"] = score;
            obj["Tensei"] = tensei;
            obj["Chara"] = hero;
            obj["Other"] = card;
            obj["LoginCount"] = login;
            obj["PlayTime"] = time;
            obj["Atk"] = atk.ToString("0");
            obj["TotalEnemy"] = enemy;
            obj["TotalDia"] = dia;

            // The saved object carries the existing id, so the save targets the player's existing
            // record.
            obj.ObjectId = ncmb_id;
            obj.SaveAsync((NCMBException e) =>
            {
                if (e != null)
                {
                    //エラー（呼び出し側を待たせないようコールバックは呼ぶ）
                    if (callback != null)
                    {
                        callback.Invoke();
                    }
                }
                else
                {
                    if (callback != null)
                    {
                        callback.Invoke();
                    }
                }

            });
        }
        if (callback != null)
        {
            // The rank refresh starts only when a callback was supplied, and it runs alongside the
            // save rather than after it completes.
            FetchRank(score);
        }
    }

    public List<RankingData> GetRanking()
    {
        return rankingDataList;
    }

    /// <summary>
    /// インターネットに接続することができるかどうかのチェック
    /// </summary>
    /// <returns></returns>
    bool CheckNCMBValid()
    {
        // Only the device's reachability is tested, not whether the NCMB server answers.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.LogWarning("ネットワーク接続がありません。");
            return false;
        }

        return true;
    }

    public void ChangeName(string name)
    {
        // The object id comes from the DataBaseManager store under the key NCMB_ID; only an empty
        // string skips the update.
        string ncmb_id = SingletonMonoBehaviour<DataBaseManager>.Instance.GetString("NCMB_ID");
        if (ncmb_id != string.Empty)
        {
            NCMBObject obj = new NCMBObject(rankingClassName);
            // Only the Name field is set, and save errors are ignored.
            obj["Name"] = name;

            obj.ObjectId = ncmb_id;
            obj.SaveAsync((NCMBException e) =>
            {
                if (e != null)
                {
                    //エラー
                }
            });
        }
    }
}

public class RankingData
{
    /// <summary>
    /// ランキング数値
    /// </summary>
    public readonly int rankNum;
    /// <summary>
    /// 名前
    /// </summary>
    public readonly string name;
    public readonly int rank;

    /// <summary>
    /// 階層
    /// </summary>
    public readonly int floor;

    /// <summary>
    /// 転生
    /// </summary>
    public readonly int tensei;

    /// <summary>
    /// キャラ
    /// </summary>
    public readonly int chara;

    /// <summary>
    /// その他
    /// </summary>
    public readonly int other;

    /// <summary>
    /// トータル攻撃力
    /// </summary>
    public readonly decimal atk;

    /// <summary>
    /// objectid
    /// </summary>
    public readonly string objectid;

    /// <summary>
    /// atk arrives as the string stored by SaveHighScore and is converted with decimal.Parse.
    /// </summary>
    public RankingData(int rankNum, string name, int floor, int tensei, int chara, int other, string atk, string objectid)
    {
        this.rankNum = rankNum;
        this.name   = name;
        this.floor  = floor;
        this.tensei = tensei;
        this.chara = chara;
        this.other = other;
        this.atk = decimal.Parse(atk);
        this.objectid = objectid;
    }
}
