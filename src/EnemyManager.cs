/*
 * Manages the current enemy's HP and the boss card collection. Awake loads normal enemy sprites,
 * plus boss sprites from six rarity folders into one list, recording in rare_list the last index
 * of each rarity. CreateBossList then builds one ScriptOther per boss sprite, loads the saved
 * counts and computes the card totals that DataManager uses for rewards. Random picks for enemies
 * and bosses avoid repeating the previous choice and save the chosen index as ENEMYNO.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyManager : SingletonMonoBehaviour<EnemyManager>
{
	//-----------------------------------------------------------------------------------
	// 定数
	//-----------------------------------------------------------------------------------
	private const int RARE_MAX = 6;		// ボスレアリティ実装数

	//-----------------------------------------------------------------------------------
	// EnemyHP
	//-----------------------------------------------------------------------------------
	private decimal hp = 0;
	/// <summary>
	/// Copy of hp taken when SetData runs, so Damage lowers hp alone.
	/// </summary>
	private decimal max_hp = 0;

	//-----------------------------------------------------------------------------------
	// 敵顔グラ
	//-----------------------------------------------------------------------------------
	private Sprite[] enemy_list = null;

	//-----------------------------------------------------------------------------------
	// ボス
	//-----------------------------------------------------------------------------------
	private List<Sprite> sprite_list = new List<Sprite>();
	private List<ScriptOther> boss_list = new List<ScriptOther>();
	/// <summary>
	/// The last random normal-enemy index and the last boss index, each excluded from the next
	/// random pick of its kind.
	/// </summary>
	private int pre_no = -1;
	private int boss_no = -1;

	//-----------------------------------------------------------------------------------
	// ボスカードのコンプ率
	//-----------------------------------------------------------------------------------
	private int card_count = 0;		// ゲットした数
	/// <summary>
	/// Sum of GetPercent over every owned boss card, used by DataManager.CalcBaseGold as a percent
	/// bonus.
	/// </summary>
	private int card_percent = 0;	// コンプ率

	/// <summary>
	/// Cumulative last index per rarity: folders holding 3, 2 and 4 sprites give 2, 4, 8, and an
	/// empty folder repeats the previous entry.
	/// </summary>
	private List<int> rare_list = new List<int>();

	//-----------------------------------------------------------------------------------
	public EnemyManager()
	{
	}

	// Hp
	public void SetHp(decimal val)
	{
		hp = val;
	}

	public decimal GetHp()
	{
		return hp;
	}

	public decimal GetMaxHp()
	{
		return max_hp;
	}

	public void Damage(decimal val)
	{
		hp -= val;
	}

	public int GetCardCount()
	{
		return card_count;
	}

	public int GetCardPercent()
	{
		return card_percent;
	}
		
	public int GetCardMax()
	{
		// The last entry of rare_list is the final index of the whole boss list, so adding one
		// gives the number of bosses.
		return rare_list [5] + 1;
	}
 
	private void UpdateCardData()
	{
		card_count = 0;
		card_percent = 0;
		int cnt = 0;
		for (int i = 0; i < boss_list.Count; i ++) {
			cnt = boss_list [i].GetCount ();
			// A card counts as owned once its count is above zero.
			if (cnt > 0) {
				card_count ++;
				card_percent += boss_list [i].GetPercent ();
			}
		}
	}

	public void CreateBossList(GameObject content_other)
	{
		boss_list.Clear ();

		ScriptOther other;
		int i;
		int rare = 0;
		for (int cnt = 0; cnt < sprite_list.Count; cnt++) {
			other = Instantiate (Resources.Load<ScriptOther> ("Prefab/Other"));
			other.transform.SetParent (content_other.transform, false);

			// ボスのRAREを計算
			for (i = 0; i < RARE_MAX; i++) {
				// The rarity is the first tier whose last index reaches cnt; with rare_list 2, 4,
				// 8, the sprite at index 3 gets rarity 2.
				if (cnt <= rare_list [i]) {
					rare = i + 1;
					break;
				}
			}
			
			other.SetData (sprite_list [cnt].name, sprite_list [cnt], 0, rare);

			boss_list.Add (other);
		}
		// Loads stored counts onto the new cards before the totals are computed.
		SingletonMonoBehaviour<DataBaseManager>.Instance.GetEnemyList (boss_list);

		UpdateCardData ();
	}

	public void UpdateBossList()
	{
		for (int i = 0; i < boss_list.Count; i++) {
			boss_list [i].UpdateGUI ();
		}
	}

	// カードを新しく得た時に呼ぶ
	public ScriptOther AddEnemy(string name)
	{
		// Returns null and changes nothing when no card has that name.
		ScriptOther o = boss_list.Find(x => x.GetName() == name);

		if (o != null) {
			o.Add (0);
			UpdateCardData ();
		}
		return o;
	}
	
	public Sprite GetSprite(int no = -1)
	{
		int no_type = no;

		if (no < 0) {
			// Random index over every enemy sprite, skipping the previous one, and saved as
			// ENEMYNO.
			no_type = SingletonMonoBehaviour<CommonManager>.Instance.GetRandomRange (0, enemy_list.Length - 1, pre_no);
			SingletonMonoBehaviour<DataBaseManager>.Instance.SetData ("ENEMYNO", no_type);
			pre_no = no_type;
		}
		return enemy_list [no_type];
	}

	public ScriptOther GetBoss(int no = -1)
	{
		// 番号がリストの範囲外なら返さない。
		if (no >= boss_list.Count) {
			return null;
		}

		int no_type = no;

		if (no < 0) {
			int rare = SingletonMonoBehaviour<DataManager>.Instance.GetFloor () - 1;	// 99階を100階分、199階を200階分と調整
			// Each 200 floors unlock one more rarity tier, up to tier index 5. Floor 200 gives 199
			// / 200 = 0; floor 201 gives 1, so the pick ranges over indexes 0 to rare_list[1].
			rare /= 200;
			rare = Mathf.Min (rare, 5);

			no_type = SingletonMonoBehaviour<CommonManager>.Instance.GetRandomRange (0, rare_list[rare], boss_no);
			SingletonMonoBehaviour<DataBaseManager>.Instance.SetData ("ENEMYNO", no_type);
		}
		// Also set for explicit numbers, so a boss chosen by number is still excluded from the
		// next random pick.
		boss_no = no_type;
		return boss_list [no_type];
	}

	public Sprite GetBossRandomSprite()
	{
		return sprite_list [Random.Range (0, sprite_list.Count)];
	}

	// 転生ボーナスの抽選
	public Sprite GetTenseiSprite(int val)
	{
		Sprite sprite = null;

		// A val up to 600 draws from the first three rarities, up to 800 from four, otherwise from
		// five. The default not of -1 leaves every index in range.
		if (val <= 600) {
			sprite = boss_list[SingletonMonoBehaviour<CommonManager>.Instance.GetRandomRange (0, rare_list[2])].GetSprite();
		} else if (val <= 800) {
			sprite = boss_list[SingletonMonoBehaviour<CommonManager>.Instance.GetRandomRange (0, rare_list[3])].GetSprite();
		} else {
			sprite = boss_list[SingletonMonoBehaviour<CommonManager>.Instance.GetRandomRange (0, rare_list[4])].GetSprite();
		}

		return sprite;
	}

	//-----------------------------------------------------------------------------------
	// 初期化
	//-----------------------------------------------------------------------------------
	private void Awake()
	{
		// 敵画像読み込み
		enemy_list = Resources.LoadAll<Sprite>("Image/Enemy/");

		// ボス画像読み込み
		sprite_list.Clear();
		// Folders are read in rarity order, so indexes in sprite_list rise with rarity.
		rare_list.Clear();
		int cnt = -1;
		for (int i = 0; i < RARE_MAX; i++) {
			Sprite[] boss_sprites = Resources.LoadAll<Sprite> ("Image/Boss/" + (i + 1).ToString () + "/");
			cnt += boss_sprites.Length;
			rare_list.Add (cnt);
			for (int j = 0; j < boss_sprites.Length; j++) {
				sprite_list.Add (boss_sprites [j]);
			}
		}

		// 他のゲームオブジェクトにアタッチされているか調べる
		// アタッチされている場合は破棄する。
		if (this != Instance) {
			// 破棄。
			Destroy(this);

			// 以下の処理を行わないよう戻る
			return;
		}

		// シーンが替わっても破棄されないようにする。
		DontDestroyOnLoad (this.gameObject);
	}

	public void SetData(int floor)
	{
		if (floor > 3104) {
			hp = decimal.Parse ("9999999999999999999999999999");
		} else {
			// HP is floor × 10 + 20 × 1.02^floor; floor 10 gives 100 plus about 24.38.
			hp = floor * 10 + (decimal)(20f * Mathf.Pow (1.02f, floor));
		}

		// Every 100th floor multiplies HP by 50 and every other 10th floor by 10, each replaced by
		// 28 nines when already large. Floor 10 becomes about 1243.8 here.
		if (floor % 100 == 0) {
			if (hp >= decimal.Parse ("200000000000000000000000000")) {
				hp = decimal.Parse ("9999999999999999999999999999");
			} else {
				hp *= 50;
			}
		} else if (floor % 10 == 0) {
			if (hp > decimal.Parse ("1000000000000000000000000000")) {
				hp = decimal.Parse ("9999999999999999999999999999");
			} else {
				hp *= 10;
			}
		}

		// Drops the fraction, so floor 10 ends at 1243, and max_hp starts equal to it.
		hp = decimal.Floor (hp);

		max_hp = hp;
	}
}
