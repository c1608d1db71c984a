/*
 * Drives one party character on screen: it idles at a random spot, periodically jumps toward the
 * enemy to deal damage, and can be knocked out and recovered. SetData loads the character's stored
 * numbers and abilities, and UpdateData derives attack, attack interval, critical values and DPS
 * from them; level and count changes recompute and write back to DataBaseManager. Update runs a
 * small state machine over type: idle counts speed_rest down and starts AttackCoroutine, damage
 * counts damage_rest down and calls Heal. Damage cancels a running attack through the stored
 * coroutine and tweens, and SetStop freezes the state machine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using DG.Tweening;


public class ScriptPlayer : MonoBehaviour
{
	// 定数
	private const int TYPE_NONE = 0;
	private const int TYPE_IDLE = 1;
	private const int TYPE_ATTACK = 2;
	private const int TYPE_DAMAGE = 3;

	// 変数
	private bool is_stop = false;
	/// <summary>
	/// Update only runs a timer in TYPE_IDLE and TYPE_DAMAGE, so while TYPE_ATTACK is set both
	/// countdowns pause until AttackCoroutine sets idle again.
	/// </summary>
	private int type = TYPE_NONE;

	private int no = 0;
	private int level = 0;
	private int count = 0;
	private decimal atk = 0;
	private float speed = 0;
	private int cri_scale = 0;
	private int cri_percent = 0;
	private int rare = 0;
	private decimal dps = 0;
	private int visible = 0;

	private AbilityManager.AbilityTotalData ability_total_data = new AbilityManager.AbilityTotalData();

	// コンポーネント
	public Image image_chara;

	// タイマー
	private float speed_rest = 0;
	/// <summary>
	/// The running attack coroutine and its tweens are kept here so Damage can cancel them
	/// mid-attack; each new attack overwrites them.
	/// </summary>
	private IEnumerator attack_coroutine = null;
	private Tweener tween1 = null;
	private Tweener tween2 = null;
	private Sequence sequence1 = null;
	private float damage_rest = 0;

	/*
	 *	初期化
	 */
	// Use this for initialization
	void Start ()
	{
		Init();
	}


	// 初期化
	public void Init()
	{
		type = TYPE_IDLE;

		// The extra random 0 to 5 seconds staggers the first attacks of characters that share the
		// same speed.
		speed_rest = speed + Random.Range(0, 5f);

		// 位置
		Vector2 pos = GetRandomPosition();
		this.transform.position = pos;

		// してい箇所のアニメーション
		this.transform.DOScaleY(0.98f, 1f).SetDelay(Random.Range(0f, 0.6f)).SetLoops(-1, LoopType.Yoyo);
	}


	// データセット
	public void SetData(int no, int level, int count, int visible)
	{
		this.no = no;
		this.level = level;
		this.count = count;
		this.visible = visible;

		image_chara.sprite = SingletonMonoBehaviour<CharactorManager>.Instance.GetSprite(no);

		if(visible == 1)
		{
			image_chara.enabled = true;
		}
		else
		{
			image_chara.enabled = false;
		}

		// Abilities must be loaded before UpdateData, because every derived value reads
		// ability_total_data.
		ability_total_data.SetList(SingletonMonoBehaviour<DataBaseManager>.Instance.GetAbilityList(no));

		UpdateData();
	}


	// 表示設定
	public void SetVisible(int val)
	{
		visible = val;

		if(visible == 1)
		{
			image_chara.enabled = true;
		}
		else
		{
			image_chara.enabled = false;
		}

		// データベース更新
		SingletonMonoBehaviour<DataBaseManager>.Instance.SetCharaVisible(no, val);
	}


	// 止める
	public void SetStop(bool val, bool jump = true)
	{
		// セット
		this.is_stop = val;

		if(is_stop)
		{
			if(jump)
			{
				// Only stopping with jump true starts the jump loop; setting is_stop false ends
				// that loop at its next one-second check.
				StartCoroutine(StopCoroutine());
			}
		}
	}


	IEnumerator StopCoroutine()
	{
		Heal();

		// Heal runs before and after this wait so a character knocked out during it still
		// recovers, since Update, which would run the damage timer, returns early while stopped.
		float time = Random.Range(3f, 4f);
		yield return new WaitForSeconds(time);

		Heal();

		while(is_stop)
		{
			transform.Jump(30, 1.2f, 0.8f);

			yield return new WaitForSeconds(1f);
		}
	}


	// 番号取得
	public int GetNo()
	{
		return this.no;
	}


	// レベル取得
	public int GetLevel()
	{
		return this.level;
	}


	// カウント取得
	public int GetCount()
	{
		return this.count;
	}


	// 攻撃力取得
	public decimal GetAtk()
	{
		return this.atk;
	}


	// スピードを取得
	public float GetSpeed()
	{
		return this.speed;
	}


	// クリティカル倍率取得
	public int GetCriScale()
	{
		return this.cri_scale;
	}


	// クリティカル確率取得
	public int GetCriPercent()
	{
		return this.cri_percent;
	}


	// 稀少度取得
	public int GetRare()
	{
		return this.rare;
	}


	// 表示取得
	public int GetVisible()
	{
		return this.visible;
	}


	// DPS取得
	public decimal GetDPS()
	{
		return this.dps;
	}


	// 次のレベルの攻撃力
	public decimal GetAtkPlus(int val)
	{
		// 攻撃力
		decimal plus_atk = ((level + val) * 2 - 2) + (decimal)(5f * Mathf.Pow(1.03f, level + val));

		// アビリティ、キャラ数
		if(ability_total_data.GetAtk() > 0)
		{
			// Uses the same formula as UpdateData but for level + val, with abilities and count as
			// they are now, so the result is the attack gained by val more levels.
			plus_atk += (plus_atk * ability_total_data.GetAtk() / 100);
		}

		if(this.count > 1)
		{
			plus_atk += plus_atk * this.count / 100;
		}

		// 切り捨て
		plus_atk = decimal.Floor(plus_atk);

		// 現在との差
		plus_atk -= this.atk;

		// 取得
		return plus_atk;
	}


	public AbilityManager.AbilityTotalData GetAbilityTotalData()
	{
		return ability_total_data;
	}


	public AbilityManager.AbilityData GetAbilityData(int id)
	{
		return ability_total_data.GetAbilityData(id);
	}


	// レベルアップ
	public void AddLevel(int val)
	{
		// AddLevel, AddCount and ResetLevel each recompute before saving, so atk and DPS always
		// match the stored level or count.
		this.level += val;

		UpdateData();

		SingletonMonoBehaviour<DataBaseManager>.Instance.SetChara(no, this.level);
	}


	// カウントアップ
	public void AddCount(int val)
	{
		this.count += val;

		UpdateData();

		SingletonMonoBehaviour<DataBaseManager>.Instance.SetCharaCount(no, this.count);
	}


	// レベルリセット
	public void ResetLevel()
	{
		level = 1;

		UpdateData();

		SingletonMonoBehaviour<DataBaseManager>.Instance.SetChara(no, this.level);
	}


	// データ読み込み
	public void UpdateData()
	{
		// 攻撃力
		atk = (level * 2 - 2) + (decimal)(5 * Mathf.Pow(1.03f, level));

		// アビリティ
		if(ability_total_data.GetAtk() > 0)
		{
			atk += (atk * ability_total_data.GetAtk() / 100);
		}

		// キャラ数のボーナス
		if(this.count > 1)
		{
			atk += atk * this.count / 100;
		}

		// Worked numbers at level 10: 18 + 5 × 1.03^10 ≈ 24.72; a 50 ability percent gives 37.08;
		// count 3 adds 3% for 38.19; the floor gives 38. The count bonus applies to the value
		// already raised by abilities.
		atk = decimal.Floor(atk);

		// 最大攻撃力
		SingletonMonoBehaviour<CharactorManager>.Instance.SetMaxAtk(atk);

		// 速度
		speed = Mathf.Max(1f, 6 - (ability_total_data.GetSpeed() / 100f));

		// クリティカル
		cri_scale = 3 + ability_total_data.GetCriScale();
		// speed above is the attack cycle in seconds, 6 minus ability speed / 100 and never below
		// 1, so speed ability 150 gives 4.5. Critical chance starts at 3 and is capped at 100; the
		// critical scale has no cap.
		cri_percent = 3 + ability_total_data.GetCriPercent();
		if(cri_percent > 100)
		{
			cri_percent = 100;
		}

		// 稀少度
		rare = ability_total_data.GetRare();

		// DPS
		dps = atk + atk * cri_percent * cri_scale / 100;
		// With atk 38, chance 3 and scale 3: 38 + 38 × 9 / 100 = 41.42, divided by speed 6 gives
		// 6.90, rounded to 7. speed is at least 1, so this never divides by zero.
		dps /= (decimal)speed;
		dps = decimal.Round(dps);
	}


	// 座標
	private Vector2 GetRandomPosition()
	{
		// Idle area in world coordinates; Init and the return jump after each attack both pick a
		// point here.
		return new Vector2(Random.Range(0.5f, 2.5f), Random.Range(-1.8f, 3.3f));
	}


	// 敵に向かう座標
	private Vector2 GetRandomEnemyPosition()
	{
		// Target area for the attack jump, left of the idle area.
		return new Vector2(Random.Range(-0.5f, 0.2f), Random.Range(-1.8f, 0f));
	}


	// アタック
	private void Attack()
	{
		StartCoroutine(attack_coroutine = AttackCoroutine());
	}
		

	IEnumerator AttackCoroutine()
	{
		// 予備動作
		image_chara.transform
			.DOScale(new Vector2(1.1f, 0.9f), 0.1f)
			.SetLoops(2, LoopType.Yoyo);

		// The sequence below chains the jump out, a 0.3 s pause and, in OnComplete, the jump back;
		// killing it in Damage before it completes also skips the return jump.
		yield return new WaitForSeconds(0.1f);

		// 移動
		sequence1 = base.transform
			.DOJump(GetRandomEnemyPosition(), 0.3f, 1, 0.3f)
			.AppendInterval(0.3f)
			.OnComplete(() => 
		{
			// 戻る
			base.transform.DOJump(GetRandomPosition(), 0.3f, 1, 0.3f);
		});

		// 腕を振る
		tween1 = base.transform
			.DOMoveX(-0.1f, 0.1f)
			.SetRelative()
			.SetDelay(0.5f);

		tween2 = base.transform
			.DORotate(new Vector3(0f, 0f, 5f), 0.1f)
			.SetRelative()
			.SetLoops(2, LoopType.Yoyo)
			.SetDelay(0.5f);

		// ダメージ
		decimal damage = GetAtk();

		// スキル時の攻撃力
		if(SingletonMonoBehaviour<SkillManager>.Instance.GetSkill(SkillManager.SKILL_MEIRIN))
		{
			// 攻撃力アップ
			damage += (damage * SingletonMonoBehaviour<SkillManager>.Instance.GetAtk(SkillManager.SKILL_MEIRIN) / 10000);
		}

		// The skill bonus above divides by 10000, so a skill value of 2500 adds 25%. Damage is
		// fixed here, 0.6 s before it is dealt.
		string effect = "Prefab/punch-1";
		if(SingletonMonoBehaviour<CommonManager>.Instance.GetRandom(1, 2))
		{
			effect = "Prefab/punch-2";
		}

		bool is_cri = false;

		int cri_plus = 0;
		if(SingletonMonoBehaviour<SkillManager>.Instance.GetSkill(SkillManager.SKILL_TEI))
		{
			// The skill value divided by 100 is added as points of critical chance; the int cast
			// truncates, so 550 adds 5.
			cri_plus = (int)((float)SingletonMonoBehaviour<SkillManager>.Instance.GetAtk(SkillManager.SKILL_TEI) / 100);
		}

		string se;
		// A critical multiplies damage by the critical scale and also switches the effect prefab
		// and the sound; otherwise a numbered normal sound is picked through GetRandomRange.
		if(SingletonMonoBehaviour<CommonManager>.Instance.GetRandom(GetCriPercent() + cri_plus, 100))
		{
			// クリティカル

			damage *= GetCriScale();
			effect = "Prefab/e-lightning-hit-1";
			se = "se_attack_cri";
			is_cri = true;
		}
		else
		{
			// 通常
			se = "se_attack" + SingletonMonoBehaviour<CommonManager>.Instance.GetRandomRange(1, 3, -1).ToString();
		}


		// The hit lands 0.7 s after the attack starts, during the arm swing that begins 0.5 s
		// after the jump.
		yield return new WaitForSeconds(0.6f);

		// 位置
		Vector2 pos = new Vector2(base.transform.position.x - 1f, base.transform.position.y);

		// 敵にダメージ
		SingletonMonoBehaviour<PlayManager>.Instance.DamageEnemy(damage, pos, is_cri);


		// エフェクト
		if(SingletonMonoBehaviour<DataManager>.Instance.GetEffectAttack() == DataManager.EffectAttack.NORMAL)
		{
			SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab(effect, pos, 1.5f);
		}

		// SE再生
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(se, 0);

		// 余韻
		yield return new WaitForSeconds(0.2f);

		// リセーット
		image_chara.transform
			.DOScale(new Vector2(1.05f, 0.95f), 0.05f)
			.SetLoops(2, LoopType.Yoyo);

		yield return new WaitForSeconds(0.1f);

		// The waits add up to 1 second. Damage stops this coroutine before setting TYPE_DAMAGE, so
		// this line never overwrites a knockout.
		type = TYPE_IDLE;
	}


	// ダメージ
	public void Damage()
	{
		// アタック中のコルーチンをストップする
		if(attack_coroutine != null)
		{
			// StopCoroutine(IEnumerator) resolves to Unity's method, not the parameterless
			// StopCoroutine coroutine above. Setting TYPE_DAMAGE afterwards also halts Update's
			// attack countdown until Heal.
			StopCoroutine(attack_coroutine);

			if(sequence1 != null)
			{
				sequence1.Kill();
			}
			if(tween1 != null)
			{
				tween1.Kill();
			}
			if(tween2 != null)
			{
				tween2.Kill();
			}
		}

		// 上書き
		type = TYPE_DAMAGE;

		// SE再生
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_damage", 0);

		// エフェクト
		if(SingletonMonoBehaviour<DataManager>.Instance.GetEffectHeal() == 1)
		{
			// damage_rest set below gives a 5 to 15 second knockout unless a tap heals it sooner.
			SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab("Prefab/e-fire-hit-1", this.transform.position, 1.5f);
		}

		// エフェクト
		base.transform.DOJump(new Vector2(0.2f, 0f), 0.3f, 1, 0.3f)
			.SetRelative();

		// 奥に移動
		base.transform.SetAsFirstSibling();

		// フェードアウト
		image_chara
			.DOFade(0.5f, 0.3f);

		// ぶら下がる
		base.transform
			.DORotate(new Vector3(0f, 0f, -90f), 0.3f);

		// 回復を始める時間
		damage_rest = Random.Range(5f, 15f);
	}


	// ダメージ回復
	public void Heal()
	{
		// Only acts in TYPE_DAMAGE, so repeated calls from StopCoroutine, the tap trigger and
		// Update do nothing after the first. The relative jump to zero is a hop in place.
		if(type == TYPE_DAMAGE)
		{
			// エフェクト
			base.transform.DOJump(Vector2.zero, 0.3f, 1, 0.3f)
				.SetRelative();

			// フェードイン
			image_chara
				.DOFade(1f, 0.3f);

			// 向きを戻す
			base.transform
				.DORotate(new Vector3(0f, 0f, 0f), 0.3f);

			// 初期化
			type = TYPE_IDLE;
			damage_rest = 0f;
		}
	}


	// 当たり
	void OnTriggerEnter2D(Collider2D col)
	{
		// While knocked out, a "Tap" collider heals; in any other state an "Enemy" collider knocks
		// the character out, even mid-attack.
		if(type == TYPE_DAMAGE)
		{
			if(col.gameObject.tag == "Tap")
			{
				// SE再生
				SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_heal", 0);

				// エフェクト
				if(SingletonMonoBehaviour<DataManager>.Instance.GetEffectHeal() == 1)
				{
					SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab("Prefab/2D_PickItem_03", this.transform.position, 2);
				}

				Heal();
			}
		}
		else
		{
			if(col.gameObject.tag == "Enemy")
			{
				Damage();
			}
		}
	}
		

	/*
	 *	更新
	 */
	// Update is called once per frame
	void Update ()
	{
		// ストップ中
		if(is_stop)
		{
			return;
		}

		if(type == TYPE_IDLE)
		{
			speed_rest -= Time.deltaTime;

			// The countdown pauses during the 1-second attack, hence the minus 1: with speed 6 the
			// character waits about 5 s idle plus 1 s attacking, a 6 s cycle. Using += keeps any
			// overshoot below 1.
			if(speed_rest < 1f)
			{
				// 速度アップスキル
				if(SingletonMonoBehaviour<SkillManager>.Instance.GetSkill(SkillManager.SKILL_AYA))
				{
					// The skill shortens the cycle by its value / 10000: speed 6 with value 2000
					// adds 6 − 1.2 − 1 = 3.8.
					speed_rest += GetSpeed() - GetSpeed() * (float)SingletonMonoBehaviour<SkillManager>.Instance.GetAtk(SkillManager.SKILL_AYA) / 10000f - 1;
				}
				else
				{
					speed_rest += speed - 1f;
				}

				type = TYPE_ATTACK;
				Attack();
			}
		}
		else if(type == TYPE_DAMAGE)
		{
			damage_rest -= Time.deltaTime;

			// damage_rest was set by Damage and counts down only while not stopped.
			if(damage_rest < 0f)
			{
				Heal();
			}
		}
	}
}
