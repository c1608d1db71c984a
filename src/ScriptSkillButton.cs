/*
 * Moves one active-skill button through its ready, active and cooldown states, refreshing once per
 * second. Init reloads the saved ready time for skill_type and shows the button only when init is
 * true. UseSkill refuses while the button is disabled, active or cooling down; otherwise it sets
 * limit to time_next_limit seconds and saves a ready time of now + active time + cooldown. The
 * coroutine started in Awake lowers limit each second unless the game is GAME_STOP. When limit
 * reaches zero, the coroutine saves a new ready time of now + time_next_use and calls
 * SkillManager.OnEndSkill. UpdateTime draws mm:ss and the gauge for the current state; for
 * example, 75 seconds shows as "01:15".
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;

public class ScriptSkillButton : MonoBehaviour {

  // ボタン
  public Button button_skill;

  // スキル進行画像
  public Image image_skill;

  // 時間
  public Text text_time;

  // 画像
  public Image image_chara;

  // スキルタイプ
  public int skill_type;

  // 残り持続時間
  private int limit;

  // 発動可能時間
  private System.DateTime use_time;

  // 次の発動まで
  public int time_next_limit;

  // クールタイム
  public int time_next_use;

  // 有効
  private bool is_enable;

  #region Private Method

  // Awake
  private void Awake(){

    // コルーチンを開始
    StartCoroutine( UpdateCoroutine() );

    // ボタンを非表示
    button_skill.transform.localScale	= Vector2.zero;
    
  }
  
  // 初期化
  public void Init( bool	init = false ){

    // 有効を発動状態に設定
    limit			= 0;

    // 発動可能な時間を取得
    use_time			= System.DateTime.Parse( SingletonMonoBehaviour<DataBaseManager>.Instance.GetCoolTime( skill_type ), System.Globalization.CultureInfo.InvariantCulture );

    // 有効を指定
    is_enable			= init;

    // アイコンを非表示
    image_chara.gameObject.SetActive( is_enable );

    // 表示を合わせる
    button_skill.transform.localScale	= is_enable ? Vector2.one : Vector2.zero;

    // 時間を更新
    UpdateTime();
  }

  #endregion

  #region Public Function

  // スキル
  public void OnSkill(){
    
    // スキル発動
    UseSkill();
  }

  // スキルを使用
  public void UseSkill(){

    // スキルが使えるか
    if( is_enable == false || limit > 0 || use_time > System.DateTime.Now ) return;

    // アイコンを点滅させる
    button_skill.transform.DoScaleUpDown( 1.2f );

    // 発動中に設定
    limit			= this.time_next_limit;
    
    // エネルギーを生成
    SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab( "Prefab/Energy2", transform.position, 1.0f );

    // ボタン演出
    button_skill.Push( 1.3f );

    // 次の発動可能時間を計算
    use_time			= System.DateTime.Now.AddSeconds( limit + time_next_use );

    // 発動可能時間を保存
    SingletonMonoBehaviour<DataBaseManager>.Instance.SetCoolTime( skill_type, use_time );

    // スキル共通処理
    SingletonMonoBehaviour<SkillManager>.Instance.OnUseSkill( skill_type );

    // 時間を更新
    UpdateTime();
  }

  // 時間更新
  private void UpdateTime(){

    // スキルが発動して実行中なら
    if( limit > 0 ){
      
      // 黄色に表示
      text_time.color			= Color.yellow;

      // 分秒設定
      text_time.text			= ( limit / 60 ).ToString( "00" ) + ":" + ( limit % 60 ).ToString( "00" );

      // レベルからゲージを減らす
      image_skill.fillAmount		= (float) limit / time_next_limit;
      
    }else if( System.DateTime.Now < use_time ){

      // 残り時間を算出
      int time				= (int)( use_time - System.DateTime.Now ).TotalSeconds;
      
      // 時間を設定
      text_time.color			= new Color( 0.8f, 0.8f, 0.8f );
      // The dark grey icon marks cooldown; the ready branch compares against this exact colour to
      // detect that cooldown has ended.
      image_chara.color			= new Color( 0.3f, 0.3f, 0.3f );
      // The gauge fills from 0 to 1 as cooldown passes: with time_next_use at 300 and 60 s left,
      // the fill is 0.8.
      image_skill.color			= Color.white;
      
      // 分秒設定
      text_time.text			= ( time / 60 ).ToString( "00" ) + ":" + ( time % 60 ).ToString( "00" );

      // レベルからゲージを減らす
      image_skill.fillAmount		= 1.0f - (float) time / time_next_use;
      
    }else{

      // アイコンが変化するか
      if( image_chara.color == new Color( 0.3f, 0.3f, 0.3f ) ){

	// ゲージを元に戻す
	image_skill.fillAmount		= 1.0f;
	
	// 適当にアイコン変更
	image_chara.color		= Color.white;
	// This tint marks the ready state; because the icon is no longer grey afterwards, the reset
	// runs once and not on every tick.
	image_skill.color		= new Color( 1.0f, 0.8f, 0.6f );
	
      }
      
      // 非表示
      text_time.text			= string.Empty;
    }
  }

  #endregion

  #region Private Coroutine

  // 更新
  private IEnumerator UpdateCoroutine(){

    // 待ち時間設定
    WaitForSeconds wait		= new WaitForSeconds( 1.0f );
    
    // A pause only stops limit from counting down; cooldown is measured against DateTime.Now, so
    // it keeps running during a pause.
    while( true ){

      // 発動時間更新
      if( limit > 0 ){

	// ポーズ中なら得る処理を行わない
	if( SingletonMonoBehaviour<PlayManager>.Instance.game_type != PlayManager.eGameType.GAME_STOP ){

	  // 残り時間更新
	  limit--;
	}

	// 発動してなければ
	if( limit <= 0 ){

	  // 次の発動可能時間を計算
	  use_time		= System.DateTime.Now.AddSeconds( time_next_use );

	  // 発動可能時間を保存
	  SingletonMonoBehaviour<DataBaseManager>.Instance.SetCoolTime( skill_type, use_time );

	  // スキルの終了
	  SingletonMonoBehaviour<SkillManager>.Instance.OnEndSkill( skill_type );
	}
      }

      // 時間を更新
      UpdateTime();
      
      // 1秒待つ
      yield return wait;
    }
  }
  
  #endregion

  #region Public Accessor

  // 発動中かどうか
  public bool GetSkill(){ return ( limit > 0 ); }

  // クールタイム中かチェック
  public bool GetCool(){ return ( limit <= 0 && System.DateTime.Now <= use_time ); }

  // スキルリセット
  public void SkillReset(){

    // リセットゲージ
    image_skill.fillAmount		= 1.0f;

    //  ステータスリセット
    limit				= 0;
    // MinValue puts the ready time in the past, so GetCool returns false and UseSkill's time check
    // passes. The value is saved so the next Init reads it back.
    use_time				= System.DateTime.MinValue;

    //  保存
    SingletonMonoBehaviour<DataBaseManager>.Instance.SetCoolTime( skill_type, use_time );
  }
  
  #endregion
  
  // 更新
  void Update () {

  }
}
