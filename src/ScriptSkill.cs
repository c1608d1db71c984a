/*
 * Runs one skill's upgrade panel: it shows the skill's level, its effect and the next cost, and
 * spends gold on 1, 10 or 100 levels at once. Init fills the fixed texts and the lock state, then
 * calls UpdateData, which rebuilds the labels and decides which bulk buttons show from the
 * SkillManager level and the DataManager gold. OnLevelUp prices val levels with GetLevelUpGold and
 * does nothing when gold is short. Otherwise it deducts the gold and adds the levels, and then
 * calls the manager's Unlock for the tap skill, or enables the skill's button and removes the
 * shadow on another skill's first purchase (the cached level is still ≤ 0). It then syncs and
 * saves COIN. GetLevelUpGold sums, for each level i from the current one, s·50·i + i²·(s+1) +
 * 10·1.039^i·(3s+2), where s is the skill id at every call here; for skill 1, going from level 1
 * to 2 costs 50 + 2 + 51.95 = 103.95.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Security.Cryptography;

public class ScriptSkill : MonoBehaviour {

  // 最大レベル
  private const int MAX_LEVEL	= 1500;

  #region Public Member Variables

  // 表示スキル
  public int skill;

  // レベル
  private int level;

  // タイトル
  public Text text_title;

  // レベル
  public Text text_level;

  // 攻撃力
  public Text text_atk;

  // 説明
  public Text text_note;

  // 画像
  public Image image_chara;

  // 100レベルボタン
  public Button button_100levelup;

  // 10レベルボタン
  public Button button_10levelup;

  // レベルボタン
  public Button button_levelup;

  // レベルアップ攻撃力
  public Text text_levelup_atk;

  // 10レベルアップ攻撃力
  public Text text_10levelup_atk;

  // 100レベルアップ攻撃力
  public Text text_100levelup_atk;

  // レベルアップ
  public Text text_levelup;

  // スキルGET
  public Text text_skill_get;

  // アンロック画像
  public Image image_unlock;

  // アンロックテキスト
  public Text text_unlock;

  // 影
  public Image image_shadow;

  // レベルアップボタングループ
  public CanvasGroup canvas_group_levelup;

  #endregion

  #region Public Method

  // レベルアップ
  public void OnLevelUp( int val ){

    // ゴールドを計算
    decimal gold	= GetLevelUpGold( skill, SingletonMonoBehaviour<SkillManager>.Instance.GetLevel( skill ), val );

    // 足りるかチェック
    if( SingletonMonoBehaviour<DataManager>.Instance.GetGold() >= gold ){

      // ゴールドを消費
      SingletonMonoBehaviour<PlayManager>.Instance.UpdateGold( -gold, 0.0f);

      // レベルを更新
      SingletonMonoBehaviour<SkillManager>.Instance.AddLevel( skill, val );

      // ボタンを凹ませる
      if( val == 1 ){

	// ボタンを凹ませる
	button_levelup.LevelUp();
		
      }else if( val == 10 ){

	// ボタンを凹ませる
	button_10levelup.LevelUp();
		
      }else if( val == 100 ){

	// ボタンを凹ませる
	button_100levelup.LevelUp();
		
      }

      // エフェクト生成
      SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab( "Prefab/effect_levelup", image_chara.transform.position, 0.5f );

      // スキルのボタンをアンロック
      if( skill == SkillManager.SKILL_TAP ){

	// ボタンを解放
	SingletonMonoBehaviour<SkillManager>.Instance.Unlock();
	
      }else if( level <= 0 ){

	// 画像を表示
	SingletonMonoBehaviour<SkillManager>.Instance.SetButtonEnable( skill - 1 );
	
	// 影を消す
	image_shadow.gameObject.SetActive( false );
      }
      
      // データベース同期
      SingletonMonoBehaviour<SkillManager>.Instance.UpdateScriptSkill();

      // コインを保存
      SingletonMonoBehaviour<DataBaseManager>.Instance.SetData( "COIN", SingletonMonoBehaviour<DataManager>.Instance.GetGold() );
      
    }
  }

  // レベルアップゴールドを計算
  public decimal GetLevelUpGold( int val, int level, int range = 1 ){

    // 初期化
    decimal all	= 0;

    // レベルから計算
    for( int i = level; i < ( level + range ); i++ ){

      // ゴールドを算出
      all += ( ( val * 50 * i ) + ( i * i * ( val + 1) ) + (decimal)( 10f * Mathf.Pow( 1.039f, i ) ) * ( val * 3 + 2 ) );
      
    }

    // 戻り値を計算
    return all;
  }
  
  // データを更新
  public void UpdateData(){

    // アンロックしていなければ抜ける
    if( image_unlock.gameObject.activeSelf == true ) return;

    // レベルを取得
    level = SingletonMonoBehaviour<SkillManager>.Instance.GetLevel( skill );

    // 未所収のときは０
    if( level <= 0 ){

      // レベル、攻撃力、獲得を非表示
      text_level.text			= "0";
      text_atk.text			= "----";
      // A first purchase costs GetLevelUpGold(skill, 0) = 10 × (3 × skill + 2), since the linear
      // and square terms are zero at level 0; for skill 2 that is 80.
      text_skill_get.text		= "GET";

    }else{

      // 初期化
      text_skill_get.text		= "LvUP";

      // レベルと攻撃力を設定
      text_level.text			= level.ToString();
      // Each group of skill ids gets its own number format; an id that matches no case leaves
      // text_atk as it was.
      switch( skill ){	
      case SkillManager.SKILL_TAP:
	// int型で表示
	text_atk.SetText( SingletonMonoBehaviour<SkillManager>.Instance.GetAtk( skill ) );	
	break;
      // These two skills show their value divided by 100, with one decimal, as a multiplier on
      // taps.
      case SkillManager.SKILL_MARISA:
      case SkillManager.SKILL_SAKUYA:
	// 倍率（小数点以下１位）で設定
	text_atk.text		=  ( SingletonMonoBehaviour<SkillManager>.Instance.GetAtk( skill ) / 100 ).ToString( "f1" ) + "倍(点击)";
	break;
      // The stored value is in hundredths of a percent, so 250 is shown as "+2.50%".
      case SkillManager.SKILL_MEIRIN:
      case SkillManager.SKILL_TEI:
      case SkillManager.SKILL_NAZU:
      case SkillManager.SKILL_YOUMU:
	// パーセント（小数点以下２位）で設定
	text_atk.text		= "+" + ( (float) SingletonMonoBehaviour<SkillManager>.Instance.GetAtk( skill ) / 100.0f ).ToString( "f2" ) + "%";
	break;
      // Uses the same hundredths scale but as a reduction, so 1234 is shown as "-12.34%".
      case SkillManager.SKILL_AYA:
	// 割引
	text_atk.text		= "-" + ( (float) SingletonMonoBehaviour<SkillManager>.Instance.GetAtk( skill ) / 100.0f ).ToString( "f2" ) + "%";
	break;	
      }
    }

    // ゴールド設定
    text_levelup.SetText( GetLevelUpGold( skill, SingletonMonoBehaviour<SkillManager>.Instance.GetLevel( skill ) ) );

    // レベルが上がったあとの攻撃力
    text_levelup_atk.color		= Color.white;
    // Previews the gain from one more level. The colour is reset on every refresh, and the MAX
    // branch further down may overwrite this text with "(MAX)".
    UpdateAtkPlus( text_levelup_atk, 1 );  	

    // 1500 まで表示
    // かつ、お金があればここから100単位表示
    // ただし、0のときは100単位を表示しない
    if( ( level <= ScriptSkill.MAX_LEVEL - 100 ) && ( SingletonMonoBehaviour<DataManager>.Instance.GetGold() >= GetLevelUpGold( skill, SingletonMonoBehaviour<SkillManager>.Instance.GetLevel( skill ), 100 ) ) ){

      // 0の時は表示しない
      if( level <= 0 ){

	// 非表示
	button_100levelup.gameObject.SetActive( false );
	// At level 0 neither bulk button is shown, so only the single-level button stays visible for
	// the first purchase.
	button_10levelup.gameObject.SetActive( false );
	
      }else{

	// 表示
	button_100levelup.gameObject.SetActive( true );
	// The 100 tier needs level ≤ 1400 so that 100 more levels end at 1500 at most: it appears at
	// level 1400 but falls through to the 10 tier at 1401. The gold check adds up 100 per-level
	// costs starting from the current level.
	button_10levelup.gameObject.SetActive( true );
      }
      
      // 有効
      button_levelup.interactable	= true;

      // 不透明度を１に設定
      canvas_group_levelup.alpha	= 1.0f;
      
      // レベルが上がったあとの攻撃力
      UpdateAtkPlus( text_10levelup_atk, 10 );
      // Both previews are refreshed here because both bulk buttons are visible in this branch.
      UpdateAtkPlus( text_100levelup_atk, 100 );
      
    }else{

      // 非表示
      button_100levelup.gameObject.SetActive( false );
      
      // お金があればここから１０単位表示
      // 1500 まで表示
      // ただし、0のときは10単位を表示しない
      if( ( level <= ScriptSkill.MAX_LEVEL - 10 ) && ( SingletonMonoBehaviour<DataManager>.Instance.GetGold() >= GetLevelUpGold( skill, SingletonMonoBehaviour<SkillManager>.Instance.GetLevel( skill ), 10 ) ) ){

	// 0の時は表示しない
	if( level <= 0 ){

	  // 非表示
	  button_10levelup.gameObject.SetActive( false );
	
	}else{

	  // 表示
	  button_10levelup.gameObject.SetActive( true );
	}

	// 有効にする
	button_levelup.interactable	= true;

	// 不透明度を１に設定
	canvas_group_levelup.alpha	= 1.0f;
      
	// レベルが上がったあとの攻撃力
	UpdateAtkPlus( text_10levelup_atk, 10 );
	
      }else{

	// 非表示
	button_10levelup.gameObject.SetActive( false );
	
	// 1500 未満。単体アップを行う
	// かつ、お金があったら有功
	if( ( level < ScriptSkill.MAX_LEVEL ) && ( SingletonMonoBehaviour<DataManager>.Instance.GetGold() >= GetLevelUpGold( skill, SingletonMonoBehaviour<SkillManager>.Instance.GetLevel( skill ), 1 ) ) ){

	  // 有効にする
	  button_levelup.interactable	= true;

	  // 不透明度を１に設定
	  canvas_group_levelup.alpha	= 1.0f;
	  
	}else{

	  // 最大レベル
	  if( level >= ScriptSkill.MAX_LEVEL ){

	    // ゴールドを非表示
	    text_levelup.text		= "MAX等级";

	    // 攻撃力を非表示
	    text_levelup_atk.text	= "(MAX)";
	  }

	  // 無効にする
	  button_levelup.interactable	= false;

	  // 不透明度を０．５にする
	  canvas_group_levelup.alpha	= 0.5f;
	}
      }
    }
  }
  
  // 攻撃力更新
  private void UpdateAtkPlus( Text	txt,	int val ){
    
    // Uses the same format groups as UpdateData but shows the gain from val more levels via
    // GetAtkPlus, wrapped in parentheses.
    switch( skill ){	
    // The tap skill goes through the SetText overload, with "(+" and ")" as prefix and suffix.
    case SkillManager.SKILL_TAP:
      // int型で表示
      txt.SetText( SingletonMonoBehaviour<SkillManager>.Instance.GetAtkPlus( skill, val ), "(+", ")" );	
      break;
    // The float cast keeps the fraction, so a gain of 150 is shown as "(+1.5倍)".
    case SkillManager.SKILL_MARISA:
    case SkillManager.SKILL_SAKUYA:
      // 倍率（小数点以下１位）で設定
      txt.text			= "(+" + ( (float) SingletonMonoBehaviour<SkillManager>.Instance.GetAtkPlus( skill, val ) / 100.0f ).ToString( "f1" ) + "倍)";
      break;
    // A gain of 75 hundredths of a percent is shown as "(+0.75%)".
    case SkillManager.SKILL_MEIRIN:
    case SkillManager.SKILL_TEI:
    case SkillManager.SKILL_NAZU:
    case SkillManager.SKILL_YOUMU:
      // パーセント（小数点以下２位）で設定
      txt.text			= "(+" + ( (float) SingletonMonoBehaviour<SkillManager>.Instance.GetAtkPlus( skill, val ) / 100.0f ).ToString( "f2" ) + "%)";
      break;
      
    // Shows the discount gain with a minus sign, on the same hundredths scale.
    case SkillManager.SKILL_AYA:
      // 割引
      txt.text			= "(-" + ( (float) SingletonMonoBehaviour<SkillManager>.Instance.GetAtkPlus( skill, val ) / 100.0f ).ToString( "f2" ) + "%)";
      break;
    }
  }
  #endregion

  // ゲーム開始
  void Awake(){
  
  }

  // アンロック
  public void Unlock(){
    
    // 非表示であれば、レベルチェック
    if( image_unlock.gameObject.activeSelf == true && SingletonMonoBehaviour<SkillManager>.Instance.GetUnlock( skill ) <= SingletonMonoBehaviour<SkillManager>.Instance.GetLevel( SkillManager.SKILL_TAP ) ){

      // 非表示
      image_unlock.gameObject.SetActive( false );

      // すでに該当のスキルを所持しているなら影を外す
      if( SingletonMonoBehaviour<SkillManager>.Instance.GetLevel( skill ) > 0 ){

	// 影を非表示
	image_shadow.gameObject.SetActive( false );

      }
      
    }
  }

  
  // 初期化
  public void Init(){

    // 文字列を設定
    text_title.text			= SingletonMonoBehaviour<SkillManager>.Instance.GetTitle( skill );
    // The unlock text includes GetUnlock(skill), the tap-skill level at which Unlock hides this
    // panel's lock image.
    text_note.text			= SingletonMonoBehaviour<SkillManager>.Instance.GetNote( skill );

    // ロック解除テキスト
    text_unlock.text			= "梦想封印达到Lv." + SingletonMonoBehaviour<SkillManager>.Instance.GetUnlock( skill ).ToString() + "解锁";
    
    // 画像を設定
    image_chara.sprite			= SingletonMonoBehaviour<SkillManager>.Instance.GetSprite( skill );
    
    // 攻撃力スキル以外はアンロックテキストと影を表示
    if( skill == SkillManager.SKILL_TAP ){

      // アンロック（封魔針スキルのアンロック）
      image_unlock.gameObject.SetActive( false );
      // The tap skill is never locked; hiding image_unlock keeps UpdateData's early return from
      // firing for it.
      image_shadow.gameObject.SetActive( false );

      // 有効化
      button_levelup.interactable	= true;
      // All three buttons start interactable; UpdateData below then sets their visibility and the
      // single button's state.
      button_10levelup.interactable	= true;
      button_100levelup.interactable	= true;
      
    }else{
      
      // 表示
      image_unlock.gameObject.SetActive( true );
      // Other skills start locked and shadowed, so UpdateData returns at once until Unlock hides
      // image_unlock. The shadow stays until the skill's level is above 0.
      image_shadow.gameObject.SetActive( true );
      
    }
    
    // データ更新
    UpdateData();
    
  }
  
}
