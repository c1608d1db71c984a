/*
 * Wraps the SQLite file clicker.db in a scene-persistent singleton and turns each game action into
 * one SQL string run through SqliteDatabase. The Main table is read and written as a single row of
 * settings and progress. Charactor, Ability, Enemy and Skill hold per-item rows keyed by number or
 * name. Reads come back as a DataTable whose row values are cast straight to int, decimal or
 * string. DataManager reads from it during its own Awake, so this Awake must have opened the
 * database first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DataBaseManager : SingletonMonoBehaviour<DataBaseManager>
{
	/// <summary>
	/// Opened only by the surviving instance in Awake; every method below assumes it is set.
	/// </summary>
	private SqliteDatabase sqlDB;

	// constructor
	public DataBaseManager()
	{
	}
	
	private void Awake()
	{
		Debug.Log("databasemanger_awake");
		// 他のゲームオブジェクトにアタッチされているか調べる
		// アタッチされている場合は破棄する。
		if (this != DataBaseManager.Instance) {
			// 破棄。
			Destroy(this);

			// 以下の処理を行わないよう戻る
			return;
		}
		
		// シーンが替わっても破棄されないようにする。
		DontDestroyOnLoad (this.gameObject);

		// Opened after the duplicate check, so a discarded copy never opens the file.
		sqlDB = new SqliteDatabase ("clicker.db");

	}

	// SQL文字列リテラル用のエスケープ
	private static string Escape(string val)
	{
		// Doubling each single quote keeps a value inside its quoted SQL literal. Null passes
		// through unchanged and then adds nothing to the query string.
		return (val == null) ? val : val.Replace("'", "''");
	}

	//-----------------------------------------------------------------------------------
	// データベース更新系
	//-----------------------------------------------------------------------------------
	public void SetData(string field, decimal val)
	{
		// There is no WHERE clause, so the update applies to every row of Main. The decimal is
		// written as quoted text with no decimals; GetString followed by decimal.Parse reads it
		// back, as DataManager does for COIN.
		string sqlQuery = "update Main set " + field + " = '" + val.ToString("0") + "'";
		sqlDB.ExecuteQuery (sqlQuery);
	}

	public void SetData(string field, string val)
	{
		// Only the value is escaped; field is placed into the SQL exactly as written, so callers
		// pass column names.
		string sqlQuery = "update Main set " + field + " = '" + Escape(val) + "'";
		sqlDB.ExecuteQuery (sqlQuery);
	}

	public void SetData(string field, System.DateTime val)
	{
		// Stored in the same text format that LASTTIME and COOLTIME are written and read with
		// elsewhere, whatever the device's locale.
		string sqlQuery = "update Main set " + field + " = '" + val.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) + "'";
		sqlDB.ExecuteQuery (sqlQuery);
	}

	//-----------------------------------------------------------------------------------
	// データベース取得系
	//-----------------------------------------------------------------------------------
	public decimal Getdecimal(string field)
	{
		string sqlQuery ="select " + field + " from Main";
		DataTable dtable = sqlDB.ExecuteQuery (sqlQuery);
		// Reads the first row only, and an empty result makes Rows[0] throw. The cast unboxes, so
		// it succeeds only when the stored object is a decimal.
		decimal ret = (decimal)dtable.Rows [0] [field];
		return ret;
	}

	public int GetInt(string field)
	{
		string sqlQuery ="select " + field + " from Main";
		DataTable dtable = sqlDB.ExecuteQuery (sqlQuery);
		// This is an unboxing cast, so the column must come back as an int; a value held as text
		// throws here.
		int ret = (int)dtable.Rows [0] [field];
		return ret;
	}

	public string GetString(string field)
	{
		string sqlQuery ="select " + field + " from Main";
		DataTable dtable = sqlDB.ExecuteQuery (sqlQuery);
		// Yields null when the row has no such column, since DataRow returns null for missing
		// keys.
		string ret = (string)dtable.Rows [0] [field];
		return ret;
	}

	//-----------------------------------------------------------------------------------
	// キャラ系
	//-----------------------------------------------------------------------------------
	public void AddChara(int no)
	{
		// 新規は必ず level:1, count:1 から始まる。
		string sqlQuery = "insert into Charactor(NO,LEVEL,COUNT,VISIBLE,SUB1,SUB2) values( "
							+ no.ToString() + ",1,1,1,0,0 )";
		// VISIBLE also starts at 1, and SUB1 and SUB2 start at 0.
		sqlDB.ExecuteQuery (sqlQuery);
	}

	public void SetChara(int no, int level)
	{
		string sqlQuery = "update Charactor set LEVEL = " + level.ToString()
							+ " Where NO = " + no.ToString();
		sqlDB.ExecuteQuery (sqlQuery);
	}

	public void SetCharaCount(int no, int count)
	{
		string sqlQuery = "update Charactor set COUNT = " + count.ToString()
							+ " Where NO = " + no.ToString();
		sqlDB.ExecuteQuery (sqlQuery);
	}

	public void SetCharaVisible(int no, int visible)
	{
		string sqlQuery = "update Charactor set VISIBLE = " + visible.ToString()
							+ " Where NO = " + no.ToString();
		sqlDB.ExecuteQuery (sqlQuery);
	}

	public void GetCharaList(List<ScriptPlayer> list)
	{
		// The caller's list is emptied first. It then ends up holding exactly one new Player
		// object per Charactor row, in NO order, each parented to PlayManager's canvas with its
		// local layout kept.
		list.Clear ();

		string sqlQuery = "select * from Charactor Order By NO";
		DataTable dtable = sqlDB.ExecuteQuery (sqlQuery);

		for (int nCounter = 0; nCounter < dtable.Rows.Count; nCounter++) {
			GameObject obj = (GameObject)Instantiate (Resources.Load ("Prefab/Player"));
			obj.transform.SetParent (SingletonMonoBehaviour<PlayManager>.Instance.GetCanvas().transform, false);
			obj.GetComponent<ScriptPlayer> ().SetData ((int)dtable.Rows [nCounter] ["NO"],
				(int)dtable.Rows [nCounter] ["LEVEL"],
				(int)dtable.Rows [nCounter] ["COUNT"],
				(int)dtable.Rows [nCounter] ["VISIBLE"]
			);
			list.Add (obj.GetComponent<ScriptPlayer>());
		}
	}

	//-----------------------------------------------------------------------------------
	// 特性系
	//-----------------------------------------------------------------------------------
	public void AddAbility(int chara_no, int no, int kind, int rare, int value)
	{
		string sqlQuery = "insert into Ability(CHARANO, NO, KIND, RARE, VALUE, SUB1, SUB2) values( "
							+ chara_no.ToString() + ","
							+ no.ToString() + ","
							+ kind.ToString() + ","
							+ rare.ToString() + ","
							+ value.ToString() + ",0,0 )";
		sqlDB.ExecuteQuery (sqlQuery);
	}

	public void SetAbility(int chara_no, int no, int kind, int rare, int value)
	{
		string sqlQuery = "update Ability set KIND = " + kind.ToString()
							+ ", RARE = " + rare.ToString()
							+ ", VALUE = " + value.ToString()
							+ " Where NO = " + no.ToString()
							+ " and CHARANO = " + chara_no.ToString();
		sqlDB.ExecuteQuery (sqlQuery);
	}

	public List<AbilityManager.AbilityData> GetAbilityList(int chara_no)
	{
		List<AbilityManager.AbilityData> list = new List<AbilityManager.AbilityData> ();

		string sqlQuery = "select * from Ability Where CHARANO = " + chara_no.ToString()
							+ " Order By NO ";
		DataTable dtable = sqlDB.ExecuteQuery (sqlQuery);
		for (int nCounter = 0; nCounter < dtable.Rows.Count; nCounter++) {
			// Builds plain data records in NO order; unlike GetCharaList, nothing is instantiated.
			list.Add(new AbilityManager.AbilityData((int)dtable.Rows [nCounter] ["NO"],
				(int)dtable.Rows [nCounter] ["KIND"],
				(int)dtable.Rows [nCounter] ["RARE"],
				(int)dtable.Rows [nCounter] ["VALUE"]
			));
		}

		return list;
	}
	//-----------------------------------------------------------------------------------
	// 敵カード系
	//-----------------------------------------------------------------------------------
	public void AddEnemy(string name,int count)
	{
		// The name is the key later matched by UpdateEnemy and GetEnemyList, so it is escaped in
		// every query that uses it.
		string sqlQuery = "insert into Enemy(NAME, COUNT, SUB1, SUB2) values( '"
							+ Escape(name) + "',"
							+ count.ToString() + ",0,0 )";
		sqlDB.ExecuteQuery (sqlQuery);
	}
	public void UpdateEnemy(string name,int count)
	{
		string sqlQuery = "update Enemy set COUNT = " + count.ToString()
							+ " Where NAME = '" + Escape(name) + "'";
		sqlDB.ExecuteQuery (sqlQuery);
	}

	public void GetEnemyList(List<ScriptOther> list)
	{
		// データを消す必要はない。

		string sqlQuery = "select * from Enemy";
		DataTable data_table = sqlDB.ExecuteQuery (sqlQuery);
		for (int i = 0; i < data_table.Rows.Count; i++) {
			// Each stored count is added onto the boss object with the same name. Rows whose name
			// matches nothing in the list are skipped, and nothing new is created.
			ScriptOther obj = list.Find(x => x.GetName() == (string)data_table.Rows [i] ["NAME"]);
			if (obj != null) {
				obj.Add ((int)data_table.Rows [i] ["COUNT"]);
			}
		}
	}

	//-----------------------------------------------------------------------------------
	// スキル系
	//-----------------------------------------------------------------------------------
	public void SetSkill(int no,int level)
	{
		string sqlQuery = "update Skill set LEVEL = " + level.ToString()
							+ " Where NO = " + no.ToString();
		sqlDB.ExecuteQuery (sqlQuery);
	}
	public int GetSkill(int no)
	{
		string sqlQuery = "select LEVEL from Skill Where NO = " + no.ToString();
		DataTable dtable = sqlDB.ExecuteQuery (sqlQuery);
		// Reads the first matching row; a missing skill number throws on Rows[0].
		int ret = (int)dtable.Rows [0] ["LEVEL"];

		return ret;
	}

	public void SetCoolTime(int no, System.DateTime time)
	{
		// Uses the same invariant-culture text pattern as LASTTIME, so GetCoolTime returns a
		// string that parses with that pattern on any device.
		string sqlQuery = "update Skill set COOLTIME = '" + time.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture)
							+ "' Where NO = " + no.ToString();
		sqlDB.ExecuteQuery (sqlQuery);
	}
	public string GetCoolTime(int no)
	{
		string sqlQuery = "select COOLTIME from Skill Where NO = " + no.ToString();
		DataTable dtable = sqlDB.ExecuteQuery (sqlQuery);
		string ret = (string)dtable.Rows [0] ["COOLTIME"];

		return ret;
	}

	//-----------------------------------------------------------------------------------
	// 複合
	//-----------------------------------------------------------------------------------
	public void SetCreateEnemy(bool crush = false)
	{
		string sqlQuery = "";
		// Saves floor progress in one update. FLOOR and ENEMYHP are always written. BEST_FLOOR is
		// added only when the current floor beats the in-memory best, which is raised first.
		// TOTAL_ENEMY is added only when crush is true, after the kill count is bumped by one. For
		// example, floor 12 with best 10 and crush true writes FLOOR 12, BEST_FLOOR 12, ENEMYHP
		// and the new total.
		if (SingletonMonoBehaviour<DataManager>.Instance.GetFloor () > SingletonMonoBehaviour<DataManager>.Instance.GetBestFloor ()) {
			SingletonMonoBehaviour<DataManager>.Instance.SetBestFloor ();

			if (crush) {
				SingletonMonoBehaviour<DataManager>.Instance.AddEnemy (1);
				sqlQuery = "update Main set FLOOR = " + SingletonMonoBehaviour<DataManager>.Instance.GetFloor ().ToString()
				+ ",BEST_FLOOR = " + SingletonMonoBehaviour<DataManager>.Instance.GetBestFloor()
				+ ", ENEMYHP = " + SingletonMonoBehaviour<EnemyManager>.Instance.GetHp ().ToString("0")
				+ ", " + "TOTAL_ENEMY" + " = " + SingletonMonoBehaviour<DataManager>.Instance.GetTotalEnemy().ToString();
			} else {
				sqlQuery = "update Main set FLOOR = " + SingletonMonoBehaviour<DataManager>.Instance.GetFloor ().ToString()
				+ ",BEST_FLOOR = " + SingletonMonoBehaviour<DataManager>.Instance.GetBestFloor()
				+ ", ENEMYHP = " + SingletonMonoBehaviour<EnemyManager>.Instance.GetHp ().ToString("0");
			}

		} else {
			if (crush) {
				SingletonMonoBehaviour<DataManager>.Instance.AddEnemy (1);
				sqlQuery = "update Main set FLOOR = " + SingletonMonoBehaviour<DataManager>.Instance.GetFloor ().ToString()
					+ ", ENEMYHP = " + SingletonMonoBehaviour<EnemyManager>.Instance.GetHp ().ToString("0")
					+ ", " + "TOTAL_ENEMY" + " = " + SingletonMonoBehaviour<DataManager>.Instance.GetTotalEnemy().ToString();
			} else {
				sqlQuery = "update Main set FLOOR = " + SingletonMonoBehaviour<DataManager>.Instance.GetFloor ().ToString()
					+ ", ENEMYHP = " + SingletonMonoBehaviour<EnemyManager>.Instance.GetHp ().ToString("0");
			}
		}
		sqlDB.ExecuteQuery (sqlQuery);
	}

	public void SetDia(int dia, int total_dia)
	{
		string sqlQuery = "update Main set DIA = '" + dia.ToString() + "'";
		// TOTAL_DIA is left untouched when total_dia is zero or less.
		if (total_dia > 0) {
			sqlQuery += ", TOTAL_DIA = '" + total_dia.ToString() + "'";
		}
		sqlDB.ExecuteQuery (sqlQuery);
	}

	//-----------------------------------------------------------------------------------
	// その他
	//-----------------------------------------------------------------------------------
	public void SetSet()
	{
		// データベースに保存
		string sqlQuery = "update Main set COIN = '" + SingletonMonoBehaviour<DataManager>.Instance.GetGold ().ToString("0")
						+ "', ENEMYHP = '" + SingletonMonoBehaviour<EnemyManager>.Instance.GetHp ().ToString("0")
						+ "', LASTTIME = '" + System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture)
						+ "', PLAYTIME = " + SingletonMonoBehaviour<DataManager>.Instance.GetPlayTime();
		// Writes gold, enemy HP, the current local time as LASTTIME and the play-time seconds
		// counter in a single update.
		sqlDB.ExecuteQuery (sqlQuery);
	}
	// 初期化
	public void Reset()
	{
		// Mainデータ
		SetData("SE", 7);
		// Integer literals go to the decimal overload and are stored as whole-number text; string
		// literals are escaped and stored as given.
		SetData("BGM", 7);
		SetData("VOICE", 7);
		SetData("NAME", string.Empty);
		SetData("REVIEW", 0);
		SetData("LOGINCOUNT", 0);
		// Uses the same text pattern that SetData(DateTime) and SetSet use for LASTTIME.
		SetData("LASTTIME", "2000/01/01 00:00:00");
		SetData("PLAYTIME", 0);
		SetData("LOGINDATE", 20000101);
		SetData("TUTORIAL", 0);
		SetData("EFFECTATTACK", 1);
		SetData("EFFECTCOIN", 1);
		SetData("EFFECTHEAL", 1);
		SetData("EFFECTDAMAGE", 1);
		SetData("COIN", "0");
		SetData("DIA", 0);
		SetData("FLOOR", 1);
		SetData("BEST_FLOOR", 1);
		SetData("TENSEI", 0);
		SetData("ENEMYHP", "0");
		SetData("ENEMYNO", -1);
		SetData("NCMB_ID", string.Empty);

		// キャラ
		string sqlQuery = "Delete From Charactor";
		// Characters, abilities and boss counts are removed outright. Skills keep their rows and
		// levels, and only their cooldowns are set back to the same base time as LASTTIME.
		sqlDB.ExecuteQuery (sqlQuery);
		sqlQuery = "Update Charactor Set COUNT = 1";
		sqlDB.ExecuteQuery (sqlQuery);

		// 特性
		sqlQuery = "Delete From Ability";
		sqlDB.ExecuteQuery (sqlQuery);

		// スキル
		sqlQuery = "Update Skill Set COOLTIME = '2000/01/01 00:00:00'";
		sqlDB.ExecuteQuery (sqlQuery);

		// ボス
		sqlQuery = "Delete From Enemy";
		sqlDB.ExecuteQuery (sqlQuery);
	}
}
