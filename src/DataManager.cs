/*
 * Holds the player's progress in memory: floor, best floor, rebirth count, gold, diamonds,
 * lifetime totals, display settings and name, all loaded once from the Main table by Init.
 * Diamonds, name, effect settings, login count, review and rebirth count are written to the
 * database as soon as they change. Floor, best floor, gold, kill total and play time change only
 * in memory and reach the database through DataBaseManager's SetCreateEnemy and SetSet. It also
 * derives the gold reward per enemy from the floor, EnemyManager's card percentage and a
 * SkillManager boost, and counts play time in seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DataManager : SingletonMonoBehaviour<DataManager>
{
	// 階数
	private int floor;			// 現在の階数
	/// <summary>
	/// Best floor as last reported to the ranking; BestFloorUpdate compares best_floor against it
	/// so that each new record is sent once.
	/// </summary>
	private int best_floor_db;	// 現在のDBには入ってる階数
	private int best_floor;		// 到達した最高の階数
	private int tensei;			// 転生回数

	// コイン
	private decimal gold;		// 所持金
	/// <summary>
	/// Reward before skill boosts, recomputed by CalcBaseGold when the floor changes or gold is
	/// reset.
	/// </summary>
	private decimal base_gold;	// 敵を倒した時にもらえる金額

	// ダイヤ
	private int dia;

	private int total_enemy;	// 敵を倒した総数
	private int total_dia;		// ダイヤを獲得した総数

	private int login_count;	// ログインした回数
	private int play_time;		// 遊んだ時間
	private int tutorial;		// チュートリアル

	private int review;			// レビュー依頼(レビューしたら1)

	private string name;		// 名前
	private string ncmb_id;		// ID

	private int effect_attack;	// 攻撃エフェクトだすかどうか
	private int effect_coin;	// コインエフェクトだすかどうか
	private int effect_heal;	// 回復文字
	private int effect_damage;	// ダメージ文字

	// 演出の設定値（1で表示）
	public static class EffectAttack
	{
		public const int NORMAL = 1;
	}
	public static class EffectCoin
	{
		public const int NORMAL = 1;
	}



	// constructor
	public DataManager()
	{
	}
	
	private void Awake()
	{
		// Init runs before the duplicate check, so every copy reads the database and starts the
		// timer. It needs DataBaseManager's Awake to have run first.
		Init ();

		// 他のゲームオブジェクトにアタッチされているか調べる
		// アタッチされている場合は破棄する。
		if (this != DataManager.Instance) {
			// 破棄。
			Destroy(this);

			// 以下の処理を行わないよう戻る
			return;
		}
		
		// シーンが替わっても破棄されないようにする。
		DontDestroyOnLoad (this.gameObject);
	}

	public void Init()
	{
		floor = SingletonMonoBehaviour<DataBaseManager>.Instance.GetInt("FLOOR");
		best_floor = SingletonMonoBehaviour<DataBaseManager>.Instance.GetInt("BEST_FLOOR");
		best_floor_db = best_floor;
		tensei = SingletonMonoBehaviour<DataBaseManager>.Instance.GetInt("TENSEI");
		// COIN is stored as text, so values far beyond int range survive the round trip.
		gold = decimal.Parse(SingletonMonoBehaviour<DataBaseManager>.Instance.GetString("COIN"));

		dia = SingletonMonoBehaviour<DataBaseManager>.Instance.GetInt("DIA");

		total_enemy = SingletonMonoBehaviour<DataBaseManager>.Instance.GetInt("TOTAL_ENEMY");
		total_dia = SingletonMonoBehaviour<DataBaseManager>.Instance.GetInt("TOTAL_DIA");

		login_count = SingletonMonoBehaviour<DataBaseManager>.Instance.GetInt("LOGINCOUNT");
		play_time = SingletonMonoBehaviour<DataBaseManager>.Instance.GetInt("PLAYTIME");
		// Play time counts up from the stored value once per second for as long as this component
		// lives.
		StartCoroutine(TimeCoroutine());

		tutorial = SingletonMonoBehaviour<DataBaseManager>.Instance.GetInt("TUTORIAL");

		review = SingletonMonoBehaviour<DataBaseManager>.Instance.GetInt("REVIEW");

		name = SingletonMonoBehaviour<DataBaseManager>.Instance.GetString("NAME");
		ncmb_id = SingletonMonoBehaviour<DataBaseManager>.Instance.GetString("NCMB_ID");

		effect_attack = SingletonMonoBehaviour<DataBaseManager>.Instance.GetInt("EFFECTATTACK");
		effect_coin = SingletonMonoBehaviour<DataBaseManager>.Instance.GetInt("EFFECTCOIN");
		effect_heal = SingletonMonoBehaviour<DataBaseManager>.Instance.GetInt("EFFECTHEAL");
		effect_damage = SingletonMonoBehaviour<DataBaseManager>.Instance.GetInt("EFFECTDAMAGE");

		// Uses EnemyManager's card percentage, which is zero until EnemyManager has built its boss
		// list.
		CalcBaseGold ();
	}
		
	// 1秒毎に時間を加算
	// コルーチン
	private IEnumerator TimeCoroutine()
	{
		while (true) {
			// 1秒WAITで1秒後に再開
			yield return new WaitForSeconds(1);
			play_time ++;
		}
	}

	//----------------------------------------------------------------------------------
	// Get
	//----------------------------------------------------------------------------------
	public int GetFloor()
	{
		return floor;
	}
	public int GetBestFloor()
	{
		return best_floor;
	}
	public int GetTensei()
	{
		return tensei;
	}

	public decimal GetGold()
	{
		return gold;
	}

	public int GetDia()
	{
		return dia;
	}

	public int GetLoginCount()
	{
		return login_count;
	}

	public int GetPlayTime()
	{
		return play_time;
	}

	public string GetNcmbId()
	{
		return ncmb_id;
	}

	public int GetTutorial()
	{
		return tutorial;
	}

	public int GetReview()
	{
		return review;
	}

	public int GetTotalEnemy()
	{
		return total_enemy;
	}
	public int GetTotalDia()
	{
		return total_dia;
	}

	//----------------------------------------------------------------------------------
	// Add
	//----------------------------------------------------------------------------------
	public void AddFloor(int val)
	{
		floor += val;

		CalcBaseGold ();
	}

	public void AddGold(decimal val)
	{
		gold += val;
		// Caps gold: a whole part of 29 digits or more is replaced by 28 nines. So
		// 9999999999999999999999999999 + 1 becomes 28 nines again instead of
		// 10000000000000000000000000000.
		if (gold.ToString ("0").Length >= 29) {
			gold = decimal.Parse("9999999999999999999999999999");
		}
	}

	public void AddDia(int val)
	{
		dia += val;
		// Only gains raise the lifetime total; spending lowers dia alone. Both are saved at once,
		// and SetDia leaves TOTAL_DIA alone while it is zero.
		if (val > 0) {
			total_dia += val;
		}

		SingletonMonoBehaviour<DataBaseManager>.Instance.SetDia (dia, total_dia);
	}
	public void AddEnemy(int val)
	{
		// Memory only; SetCreateEnemy calls this when crush is true and saves the new total.
		total_enemy += val;

	}

	public void ResetGold()
	{
		gold = 0;

		CalcBaseGold ();
	}
	//----------------------------------------------------------------------------------
	// 演出系
	//----------------------------------------------------------------------------------
	public int GetEffectAttack()
	{
		return effect_attack;
	}

	public int GetEffectCoin()
	{
		return effect_coin;
	}

	public int GetEffectHeal()
	{
		return effect_heal;
	}

	public int GetEffectDamage()
	{
		return effect_damage;
	}
	public void SetEffectAttack(int val)
	{
		effect_attack = val;

		SingletonMonoBehaviour<DataBaseManager>.Instance.SetData("EFFECTATTACK", val);
	}

	public void SetEffectCoin(int val)
	{
		effect_coin = val;
		
		SingletonMonoBehaviour<DataBaseManager>.Instance.SetData("EFFECTCOIN", val);
	}

	public void SetEffectHeal(int val)
	{
		effect_heal = val;
		
		SingletonMonoBehaviour<DataBaseManager>.Instance.SetData("EFFECTHEAL", val);
	}

	public void SetEffectDamage(int val)
	{
		effect_damage = val;
		
		SingletonMonoBehaviour<DataBaseManager>.Instance.SetData("EFFECTDAMAGE", val);
	}
	//----------------------------------------------------------------------------------

	//----------------------------------------------------------------------------------
	// Get
	//----------------------------------------------------------------------------------
	public string GetName()
	{
		return name;
	}

	//----------------------------------------------------------------------------------
	// Set
	//----------------------------------------------------------------------------------
	public void SetName(string val)
	{
		name = val;
		SingletonMonoBehaviour<DataBaseManager>.Instance.SetData("NAME", val);
	}

	public void SetBestFloor()
	{
		// Memory only; SetCreateEnemy calls this when the floor beats the best and writes
		// BEST_FLOOR itself.
		best_floor = floor;
	}

	public void SetNcmbId(string val)
	{
		ncmb_id = val;
		SingletonMonoBehaviour<DataBaseManager>.Instance.SetData("NCMB_ID", val);
	}

	public void SetLoginCount(int val)
	{
		login_count = val;
		SingletonMonoBehaviour<DataBaseManager>.Instance.SetData("LOGINCOUNT", login_count);
	}

	public void SetReview()
	{
		review = 1;
		SingletonMonoBehaviour<DataBaseManager>.Instance.SetData("REVIEW", review);
	}

	//----------------------------------------------------------------------------------
	// 複合
	//----------------------------------------------------------------------------------
	public void BestFloorUpdate()
	{
		// ランキング更新
		if (best_floor > best_floor_db) {
			// The save is called with null, and best_floor_db only moves up after the call.
			RankingManager.Instance.SaveHighScore(null);
			best_floor_db = best_floor;
		}
	}

	public void Tensei()
	{
		tensei ++;
		// The floor drops to 1 in memory only; FLOOR in the database is not written here, while
		// the rebirth count is.
		floor = 1;
		CalcBaseGold ();

		// キャラ・スキルリセット
		SingletonMonoBehaviour<CharactorManager>.Instance.ResetCharactorAll();
		SingletonMonoBehaviour<SkillManager>.Instance.SkillReset();

		// 転生回数を保存
		SingletonMonoBehaviour<DataBaseManager>.Instance.SetData("TENSEI", tensei);
	}

	//----------------------------------------------------------------------------------
	// 敵を倒した時に得られるコインを計算
	//----------------------------------------------------------------------------------
	public decimal GetGetGold()
	{
		decimal ngold = base_gold;

		// スキルによる増幅
		if (SingletonMonoBehaviour<SkillManager>.Instance.GetSkill(SkillManager.SKILL_NAZU)) {
			// The skill value is in hundredths of a percent: base 200 with a value of 500 adds 200
			// × 500 / 10000 = 10, giving 210.
			ngold += ngold * SingletonMonoBehaviour<SkillManager>.Instance.GetAtk(SkillManager.SKILL_NAZU) / 10000;
		}

		return ngold;
	}

	// 倒した時のコインを計算
	public void CalcBaseGold()
	{
		base_gold = 0;

		// Floors above 3000 give the same reward as floor 3000.
		decimal floor_f = Mathf.Min(floor, 3000);
		// Adds a linear part, (floor - 1) / 5, to 1.02 raised to floor / 1.2. Floor 1 gives 0 plus
		// about 1.02, and floor 61 gives 12 plus about 2.74, near 14.74. The card completion
		// percent then raises the total, so 20 percent turns 14.74 into about 17.69.
		base_gold += (floor_f - 1) / 5 + (decimal)Mathf.Pow(1.02f, (float)floor_f / 1.2f);

		// カードコンプリートで増える。
		base_gold += base_gold * SingletonMonoBehaviour<EnemyManager>.Instance.GetCardPercent () / 100;
	}
}
