/*
 * Builds abilities from a kind (attack, speed, critical scale or critical rate), a rarity from 1
 * to 6 and a value. Start fills six rarity tiers with one template per kind. GetData rolls a tier
 * and a kind to pick one of those templates, and a roll can be kept from going below the rarity of
 * an item being replaced. AbilityTotalData holds one character's numbered slots, writes each
 * change through to DataBaseManager and re-sums the per-kind totals after each change.
 */
using System.Collections.Generic;
using UnityEngine;

public class AbilityManager : SingletonMonoBehaviour<AbilityManager> {

	// アビリティ種類

	public const int ABILITY_ATK	   = 0;
	public const int ABILITY_SPEED	   = 1;
	public const int ABILITY_CRI_SCALE = 2;
	public const int ABILITY_CRI_PERCENT = 3;

	/// <summary>
	/// GetName, UpdateTotal and the tier tables handle only kinds 0 to 3; none of them matches
	/// ABILITY_DIA.
	/// </summary>
	public const int ABILITY_MAX = 4;
	public const int ABILITY_DIA = 5;		// ダイヤ獲得量UP

	public class AbilityData {

		private int no;
		private int rare;
		private int kind;
		private int value;


		public AbilityData (int no, int kind, int rare, int val) {

			this.no = no;
			this.kind = kind;
			this.rare = rare;
			this.value = val;
		}

		public int GetNo () {
			return no;
		}


		public int GetKind () {
			return kind;
		}


		public int GetRare () {
			return rare;
		}


		public int GetValue () {
			return value;
		}


		/// <summary>
		/// Picks the name by kind, then by rarity 1 to 6; any other kind or rarity leaves the
		/// result as string.Empty.
		/// </summary>
		public string GetName () {

			string ret = string.Empty;

			switch (kind) {

			case ABILITY_ATK:

				switch (rare) {

				case 1:
					ret = "巨剑";
					break;

				case 2:
					ret = "神剑巴尔蒙克";
					break;

				case 3:
					ret = "启示录";
					break;

				case 4:
					ret = "七星剣";
					break;

				case 5:
					ret = "烈焰魔剑莱瓦汀";
					break;

				case 6:
					ret = "圣剑Excalibur";
					break;

				default:
					break;
				}

				break;



			case ABILITY_SPEED:

				switch (rare) {

				case 1:
					ret = "羽毛靴";
					break;

				case 2:
					ret = "妖精之靴";
					break;

				case 3:
					ret = "飞马之翼";
					break;

				case 4:
					ret = "天狗的木屐";
					break;

				case 5:
					ret = "森林之神维达尔之靴";
					break;

				case 6:
					ret = "斯雷普尼尔";
					break;

				default:
					break;
				}

				break;



			case ABILITY_CRI_SCALE:

				switch (rare) {

				case 1:
					ret = "巨斧";
					break;

				case 2:
					ret = "投斧Francesca";
					break;

				case 3:
					ret = "巨人之斧";
					break;

				case 4:
					ret = "持斧罗摩Parashurama";
					break;

				case 5:
					ret = "世界蛇Jormungandr";
					break;

				case 6:
					ret = "雷神之锤Mjollnir";
					break;

				default:
					break;
				}

				break;



			case ABILITY_CRI_PERCENT:

				switch (rare) {

				case 1:
					ret = "银吊坠";
					break;

				case 2:
					ret = "圣石";
					break;

				case 3:
					ret = "时光女神的戒指";
					break;

				case 4:
					ret = "护身符";
					break;

				case 5:
					ret = "暗物质";
					break;

				case 6:
					ret = "机械降神Deus ex Machina";
					break;

				default:
					break;
				}

				break;

			default:
				break;
			}

			return ret;
		}


		public void SetData (int no, int kind, int rare, int val) {

			this.no = no;
			this.kind = kind;
			this.rare = rare;
			this.value = val;
		}


		/// <summary>
		/// Copies the four field values, so this object shares nothing with data afterwards, for
		/// example after copying a template from GetData.
		/// </summary>
		public void SetData (AbilityData data) {

			this.no = data.GetNo();
			this.kind = data.GetKind();
			this.rare = data.GetRare();
			this.value = data.GetValue();
		}
	}


	public class AbilityTotalData {

		/// <summary>
		/// Slots are numbered from 1, so slot no lives at index no-1; for example, with two slots,
		/// id 3 returns null.
		/// </summary>
		List<AbilityData> ability_list = new List<AbilityData>();
		private int atk;
		private int speed;
		private int cri_scale;
		private int cri_percent;
		private int rare;



		public AbilityTotalData () {

			this.atk = 0;
			this.speed = 0;
			this.cri_scale = 0;
			this.cri_percent = 0;
			this.rare = 0;

			ability_list.Clear();
		}


		public int GetAtk () {
			return atk;
		}

		public int GetSpeed () {
			return speed;
		}

		public int GetCriScale () {
			return cri_scale;
		}

		public int GetCriPercent () {
			return cri_percent;
		}

		public int GetRare () {
			return rare;
		}


		public AbilityData GetAbilityData (int id) {

			if (id <= ability_list.Count) {
				return ability_list [id-1];
			}

			return null;
		}


		public void AddData (int chara_no, int no, int kind, int rare, int value) {

			// A known slot number overwrites that entry in place and updates the stored row. A
			// larger number appends at index Count, which matches slot no only when no is exactly
			// Count+1.
			if (no <= ability_list.Count) {
				ability_list [no-1].SetData (no, kind, rare, value);
				SingletonMonoBehaviour<DataBaseManager>.Instance.SetAbility (chara_no, no, kind, rare, value);

			} else {
				ability_list.Add (new AbilityData (no, kind, rare, value));
				SingletonMonoBehaviour<DataBaseManager>.Instance.AddAbility (chara_no, no, kind, rare, value);
			}

			UpdateTotal ();
		}


		public void SetList (List<AbilityData> data) {
			
			// The list itself is copied, so later changes to the caller's list leave the slots
			// alone, though the AbilityData objects are shared.
			ability_list = new List<AbilityData> (data);

			UpdateTotal ();
		}


		/// <summary>
		/// Rebuilds every total from zero, so repeated calls are harmless. rare sums each entry's
		/// rarity whatever its kind: entries (kind 0, rare 2, value 20) and (kind 3, rare 1, value
		/// 3) give atk 20, cri_percent 3 and rare 3.
		/// </summary>
		public void UpdateTotal () {

			atk = 0;
			speed = 0;
			cri_scale = 0;
			cri_percent = 0;
			rare = 0;

			for (int i = 0; i < ability_list.Count; i++) {

				switch (ability_list [i].GetKind ()) {

				case ABILITY_ATK:
					atk += ability_list [i].GetValue ();
					break;

				case ABILITY_SPEED:
					speed += ability_list [i].GetValue ();
					break;

				case ABILITY_CRI_SCALE:
					cri_scale += ability_list [i].GetValue ();
					break;

				case ABILITY_CRI_PERCENT:
					cri_percent += ability_list [i].GetValue ();
					break;
				}

				rare += ability_list[i].GetRare();
			}
		}
	}


	/// <summary>
	/// Indexed by rarity tier, where tier t holds rarity t+1. Start adds kinds 0 to 3 in order, so
	/// ability_list[tier][kind] is the template of that kind.
	/// </summary>
	List<AbilityData>[] ability_list = { new List<AbilityData>(),
										 new List<AbilityData>(),
										 new List<AbilityData>(),
										 new List<AbilityData>(),
										 new List<AbilityData>(),
										 new List<AbilityData>() };
	


	void Start () {
		//									(no, kind, rare, value)
		ability_list [0].Add (new AbilityData(0,   0,     1,   10));	// 巨剣
		ability_list [0].Add (new AbilityData(0,   1,     1,   20));	// 羽靴
		ability_list [0].Add (new AbilityData(0,   2,     1,    1));	// 巨斧
		ability_list [0].Add (new AbilityData(0,   3,     1,    3));	// 銀吊坠
		ability_list [1].Add (new AbilityData(0,   0,     2,   20));	// 神剣
		ability_list [1].Add (new AbilityData(0,   1,     2,   40));	// 妖精靴
		ability_list [1].Add (new AbilityData(0,   2,     2,    2));	// 投斧
		ability_list [1].Add (new AbilityData(0,   3,     2,    6));	// 圣石
		ability_list [2].Add (new AbilityData(0,   0,     3,   30));	// 启示録
		ability_list [2].Add (new AbilityData(0,   1,     3,   60));	// 飞马靴
		ability_list [2].Add (new AbilityData(0,   2,     3,    3));	// 巨人の斧
		ability_list [2].Add (new AbilityData(0,   3,     3,    9));	// 时光の戒指
		ability_list [3].Add (new AbilityData(0,   0,     4,   40));	// 七星剣
		ability_list [3].Add (new AbilityData(0,   1,     4,   80));	// 天狗木
		ability_list [3].Add (new AbilityData(0,   2,     4,    4));	// 持斧
		ability_list [3].Add (new AbilityData(0,   3,     4,   12));	// お守り
		ability_list [4].Add (new AbilityData(0,   0,     5,   50));	// レーヴァテイン
		ability_list [4].Add (new AbilityData(0,   1,     5,  100));	// 林之神靴
		ability_list [4].Add (new AbilityData(0,   2,     5,    5));	// 世界蛇
		ability_list [4].Add (new AbilityData(0,   3,     5,   15));	// 暗物質
		ability_list [5].Add (new AbilityData(0,   0,     6,  100));	// Excalibur
		ability_list [5].Add (new AbilityData(0,   1,     6,  200));	// 斯雷普尼尔
		ability_list [5].Add (new AbilityData(0,   2,     6,   10));	// 雷神之锤
		ability_list [5].Add (new AbilityData(0,   3,     6,   30));	// 机械降神
		
	}



	public AbilityData GetData (int no, AbilityData data) {

		AbilityData ret;

		int rare = 0;
		// Thresholds map r to a tier: up to 25 gives tier 0, 26–50 tier 1, 51–70 tier 2, 71–85
		// tier 3, 86–95 tier 4, and anything above gives tier 5. For example, r = 60 gives tier 2,
		// which is rarity 3.
		int r = SingletonMonoBehaviour<CommonManager>.Instance.GetRandomRange(1, 100);

		if (r <= 25) {	// 1 25%
			rare = 0;
		}
		else if (r <= 50) {	// 2 25%
			rare = 1;
		}
		else if (r <= 70) {	// 3 20%
			rare = 2;
		}
		else if (r <= 85) {	// 4 15%
			rare = 3;
		}
		else if (r <= 95) {	// 5 10%
			rare = 4;
		}
		else {					// 6 5%
			rare = 5;
		}

		// With no item to replace, the kind is random. The exceptions are no 1, forced to a
		// critical-rate template at tier 3 (rarity 4), and no 2, forced to an attack template at
		// tier 4 (rarity 5); both replace the rolled tier.
		if (data == null) {

			r = SingletonMonoBehaviour<CommonManager>.Instance.GetRandomRange(0, 3);


			if (no == 1) {
				r = ABILITY_CRI_PERCENT;
				rare = 3;

			} else if (no == 2) {
				r = ABILITY_ATK;

				rare = 4;
			}
		}
		else {

			// The tier is floored at the replaced item's tier, so replacing a rarity 4 item after
			// rolling tier 1 yields tier 3.
			if (rare < data.GetRare()-1) {
				rare = data.GetRare()-1;
			}

			// The kind comes from the three-argument GetRandomRange, which is given the replaced
			// item's kind.
			r = SingletonMonoBehaviour<CommonManager>.Instance.GetRandomRange(0, 3, data.GetKind());
		}
		
		// Returns the template itself, not a copy. Start must already have filled the tables, and
		// r must be 0 to 3.
		ret = ability_list [rare] [r];

		return ret;
	}
}
