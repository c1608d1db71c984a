/*
 * Keeps one persistent instance holding the character name table, the sprite set and the list of
 * ScriptPlayer objects sorted by character number. Character numbers start at 1, so name and
 * sprite lookups subtract 1. It tracks the highest attack seen to derive a font size, and caches
 * the summed DPS of all players.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CharactorManager : SingletonMonoBehaviour<CharactorManager> {

	public const int MAX_CHARA = 110;

	private List<string> name_list = new List<string>();

	private Sprite[] sprites;

	private List<ScriptPlayer> player_list = new List<ScriptPlayer>();


	/// <summary>
	/// Rises only through SetMaxAtk, and it drives font_size.
	/// </summary>
	decimal max_atk;

	int font_size;

	decimal dps;



	/// <summary>
	/// The duplicate check runs before Init, so a duplicate is removed without loading sprites and
	/// characters.
	/// </summary>
	void Awake() {

		if (this != SingletonMonoBehaviour<CharactorManager>.Instance) {
			Destroy(this);
			return;
		}

		Init ();

		DontDestroyOnLoad(this.gameObject);
	}


	void Init() {


		// Must be set before CalcFontSize, which reads it; a value of 5 gives font size 3.
		max_atk = 5;

		CalcFontSize ();

		dps = 0;

		sprites = Resources.LoadAll<Sprite>("Image/tohodot"); 

		string[] name_tmp = {
			"灵梦",
			"魔理沙",
			"露米娅",
			"大妖精",
			"琪露诺",
			"美铃",
			"小恶魔",
			"帕秋莉",
			"咲夜",
			"蕾米莉亚",
			"芙兰",
			"蕾蒂",
			"橙",
			"爱丽丝",
			"莉莉",
			"露娜萨",
			"梅露兰",
			"莉莉卡",
			"妖梦",
			"幽幽子",
			"蓝",
			"紫",
			"莉格露",
			"米斯蒂娅",
			"慧音",
			"亭",
			"优云华院",
			"永琳",
			"辉夜",
			"慧音EX",
			"妹紅",
			"妖忌",
			"萃香",
			"紫",
			"文",
			"梅蒂欣",
			"幽香",
			"小町",
			"映姫",
			"莉莉",
			"衣玖",
			"天子",
			"静叶",
			"穰子",
			"雏",
			"荷取",
			"椛",
			"文2",
			"早苗",
			"神奈子",
			"诹访子",
			"琪斯美",
			"山女",
			"帕露西",
			"勇仪",
			"觉",
			"燐",
			"空",
			"恋",
			"娜兹玲",
			"小伞",
			"一轮",
			"村纱",
			"星",
			"白莲",
			"鵺",
			"阿求",
			"莲子",
			"梅莉",
			"铃仙",
			"丰姫",
			"依姫",
			"霖之助",
			"朱鹭子",
			"桑尼",
			"露娜",
			"斯塔",
			"灵梦2",
			"魔理沙2",
			"魅魔",
			"幽香2",
			"萨拉",
			"露易兹",
			"爱丽丝2",
			"雪",
			"舞",
			"梦子",
			"神绮",
			"奥莲姬",
			"胡桃",
			"艾丽",
			"幽香3",
			"梦月",
			"幻月",
			"爱莲",
			"小兔姫",
			"卡娜",
			"理香子",
			"千百合",
			"梦美",
			"留琴",
			"邪眼西格玛",
			"里香",
			"明罗",
			"魔梨沙",
			"玉",
			"神",
			"依莉斯",
			"矜羯罗",
			"沙利叶",
		};

		name_list.Clear();

		for (int i = 0; i < name_tmp.Length; i++) {
			name_list.Add (name_tmp [i]);
		}

		SingletonMonoBehaviour<DataBaseManager>.Instance.GetCharaList(player_list);

	}

	public int GetFontSize () {
		return font_size;
	}

	/// <summary>
	/// Adds 3 for each threshold below max_atk and stops at the first threshold at or above it. For
	/// max_atk 40, the thresholds 4, 10 and 30 pass and 50 stops, giving 9. Above all 23 thresholds
	/// the result is 69.
	/// </summary>
	void CalcFontSize () {

		decimal[] size = {4, 10, 30, 50, 100, 200, 500, 1000,
						  5000, 10000, 50000, 100000, 500000,
						  1000000, 5000000, 10000000, 50000000,
						  100000000, 500000000, 1000000000,
						  10000000000, 100000000000, 1000000000000};

		font_size = 0;

		for (int i = 0; i < size.Length; i++) {
			
			if (max_atk <= size [i]) {
				break;
			} else {
				font_size += 3;
			}
		}
	}



	public decimal GetMaxAtk () {
		return max_atk;
	}


	public void SetMaxAtk (decimal val) {

		// A lower value is ignored, and the font size is recomputed only when the maximum rises.
		if (max_atk < val) {
			max_atk = val;

			CalcFontSize ();
		}

	}

	public decimal GetDPS () {
		return dps;
	}

	/// <summary>
	/// Rebuilds the sum from zero; GetDPS returns only the cached result of the last call.
	/// </summary>
	public void CalcDPS () {

		dps = 0;

		for (int i = 0; i < player_list.Count; i++) {
			dps += player_list [i].GetDPS ();
		}
	}

	public void OnDebug (int val) {

		int count = val;

		// Fills up to val missing numbers from 2 upward and skips numbers already present. Entries
		// are appended rather than inserted by number. A val of 0 or less still adds one.
		for (int i = 2; i <= MAX_CHARA; i++) {

			if (GetPlayerData (i) != null) {
				continue;
			}

			GameObject obj = Instantiate (Resources.Load<GameObject> ("Prefab/Player"));
			obj.transform.SetParent (SingletonMonoBehaviour<PlayManager>.Instance.GetCanvas().transform, false);
			obj.GetComponent<ScriptPlayer> ().SetData (i, 1, 1, 1);
			player_list.Add (obj.GetComponent<ScriptPlayer> ());

			count--;

			if (count <= 0) {
				break;
			}
		}
	}

	public Sprite GetSprite (int no = 0) {

		// Number 1 looks for sprite tohodot_0. When no sprite has that name, Array.Find returns
		// null.
		return System.Array.Find<Sprite>( sprites, sprite => sprite.name.Equals("tohodot_" + (no-1)));
	}


	public string GetName (int no) {
		return name_list [no-1];
	}


	// 次の強化までに必要なゴールド（rangeは必要ゴールドの個数）
	public decimal GetLevelUpGold(int level, int range = 1) {

		decimal ret = 0;

		// Sums 7i + 3·1.04^i for levels level to level+range-1. Level 10 gives 70 + 3·1.04^10 ≈
		// 74.44, and a range of 0 gives 0.
		for (int i = level; i < level+range; i++) {
			ret += i * 7 + (decimal)(3.0f * Mathf.Pow(1.04f, i));
		}

		return ret;
	}


	public void AddPlayer(ScriptPlayer val) {

		int index = 0;

		// Inserts before the first entry with a larger number, keeping the list sorted. With 1, 3,
		// 5, inserting 4 gives index 2.
		for (; index < player_list.Count; index++) {
			if (player_list[index].GetNo() > val.GetNo()) {
				break;
			}

		}

		player_list.Insert (index, val);
	}


	public List<ScriptPlayer> GetPlayerList () {
		return player_list;
	}


	public ScriptPlayer GetPlayerData (int no) {
		return player_list.Find( x => x.GetNo() == no );
	}


	/// <summary>
	/// With 1, 3, 5, the number before 3 is 1. A first or missing number gives -1.
	/// </summary>
	public int GetPrevNo (int no) {

		int ret = -1;

		int prev = -1;
		for (int i = 0; i < player_list.Count; i++) {
			if (player_list [i].GetNo () == no) {
				ret = prev;
				break;
			} else {
				prev = player_list [i].GetNo ();
			}
		}

		return ret;
	}



	/// <summary>
	/// With 1, 3, 5, the next after 3 is 5, and the next after 5 is -1.
	/// </summary>
	public int GetNextNo (int no) {

		int ret = -1;

		for (int i = 0; i < player_list.Count; i++) {

			if (player_list [i].GetNo () == no) {

				if (i >= player_list.Count - 1) {
					break;
				}

				ret = player_list [i+1].GetNo ();
				break;
			}
		}

		return ret;
	}


	// ホームなどでリセットするためのメソッド
	public void ResetCharactorAll () {

		for (int i = 0; i < player_list.Count; i++) {

			player_list [i].ResetLevel ();
		}
	}

	public void StopCharactor(bool stop, bool jump=true) {

		for (int i = 0; i < player_list.Count; i++) {

			player_list [i].SetStop (stop, jump);
		}
	}

	public void HealCharactor () {

		for (int i = 0; i < player_list.Count; i++) {

			player_list [i].Heal ();
		}
	}





}
