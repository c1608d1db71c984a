/*
 * Shows one character's status window and lets the player browse characters, hide a character, or
 * buy abilities for it. SetNo stores the character number. When shown, it moves the window onto
 * PlayManager's front canvas with an open effect; otherwise it plays only a confirm sound. Either
 * way it then calls UpdateData. UpdateData reads the ScriptPlayer for no from CharactorManager and
 * fills every label, the hidden marker, the previous/next arrows and each ScriptAbility row.
 * OnAbility spends val × 5 jewels to roll an ability for slot val, adds it to the character's
 * totals, and refreshes both the player data and this window; a rarity of 5 or higher adds extra
 * effects.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ScriptStatus : MonoBehaviour {

  #region Private Member Variables

  // No.
  private int		no;

  // Noテキスト
  public Text text_no;

  // 名前
  public Text text_name;

  // 画像s
  public Image image_chara;

  // カウント
  public Text text_count;
  
  // レベル
  public Text text_level;

  // 攻撃力
  public Text text_atk;

  // 攻撃速度
  public Text text_spd;

  // クリ
  public Text text_cri;

  // ＤＰＳ
  public Text text_dps;

  // 左移動ボタン
  public Button button_left;

  // 右移動ボタン
  public Button button_right;

  // 非表示画像
  public Image image_visible;

  // アビリティリスト
  public ScriptAbility[]	ability_list;

  #endregion

  #region Public Method

  // No を設定してキャラクターデータを更新
  public void SetNo( int no, bool show = true ){

    // No.保存
    this.no		= no;

    // 表示の有無
    if( show == true ){

      // ウィンドウを表示
      transform.SetParent( SingletonMonoBehaviour<PlayManager>.Instance.GetFRCanvas().transform, false );

      // Ｙ座標をリセット
      transform.SetLocalPosY( 0.0f );
      
      // 少しだけ大きく表示
      transform.DoScaleUpDown( 1.1f );

      // SE
      SingletonMonoBehaviour<AudioManager>.Instance.PlaySE( "se_open", 0.0f );

    }else{

      // UI系はオープン直
      SingletonMonoBehaviour<AudioManager>.Instance.PlaySE( "se_ok", 0.0f );
      
    }

    // データを更新
    UpdateData();
  }

  // データ更新
  public void UpdateData(){

    // データを取得
    ScriptPlayer	data	= SingletonMonoBehaviour<CharactorManager>.Instance.GetPlayerData( no );
    
    // 文字列を設定
    text_no.text		= "No." + no;
    // The name and sprite are looked up by number. The count line shows only for counts above 1: a
    // count of 3 adds a note of +2% attack.
    text_name.text		= SingletonMonoBehaviour<CharactorManager>.Instance.GetName( no );

    // キャラ画像を取得
    image_chara.sprite		= SingletonMonoBehaviour<CharactorManager>.Instance.GetSprite( no );

    // カウントがあれば表示
    text_count.text		= ( ( data.GetCount() > 1 ) ? data.GetCount() + "名(攻击+" + ( data.GetCount() - 1 ) + "%)" : string.Empty );

    // レベルを設定
    text_level.text		= data.GetLevel().ToString();

    // 攻撃力を取得
    text_atk.SetText( data.GetAtk() );

    // 倍率を設定
    text_spd.text		= "1次/" + data.GetSpeed().ToString( "f1" ) + "秒";

    // クリティカル
    text_cri.text		= data.GetCriScale() + "倍/" + data.GetCriPercent() + "%";
    
    // ＤＰＳを設定
    text_dps.SetText( data.GetDPS() );

    // 非表示フラグによって表示する
    if( data.GetVisible() == 1 ){

      // 非表示
      image_visible.gameObject.SetActive( true );

    }else{

      // 非表示
      image_visible.gameObject.SetActive( false );
    }

    // 前のデータがなければボタンを消しておく
    button_left.gameObject.SetActive( ( SingletonMonoBehaviour<CharactorManager>.Instance.GetPrevNo( no ) == -1 ) ? false : true );

    // 次のデータがなければボタンを消しておく
    button_right.gameObject.SetActive( ( SingletonMonoBehaviour<CharactorManager>.Instance.GetNextNo( no ) == -1 ) ? false : true );

    // アビリティを更新
    for( int i = 0; i < ability_list.Length; i++ ){

      // ステータス更新
      ability_list[i].SetData( no );
    }
  }
  
  // 移動
  public void OnMove( int val ){

    // val 0 steps to the previous number and any other value to the next. Passing show=false
    // leaves the window in place and plays only se_ok. UpdateData hides an arrow whose neighbour
    // lookup returns -1.
    if( val == 0 ){
	
      // 次のステータス設定
      SetNo( SingletonMonoBehaviour<CharactorManager>.Instance.GetPrevNo( no ), false );
      
    }else{

      // 次のステータス設定
      SetNo( SingletonMonoBehaviour<CharactorManager>.Instance.GetNextNo( no ), false );
    }
  }

  // アビリティ入手
  public void OnAbility( int val ){

    // 通常のボタン処理以外のときは処理しない
    if( SingletonMonoBehaviour<CommonManager>.Instance.IsButton( 0.5f ) ) return;

    // ジュエルを持っていれば処理
    if( SingletonMonoBehaviour<DataManager>.Instance.GetDia() >= val * 5 ){
  
      // ジュエルを消費
      SingletonMonoBehaviour<PlayManager>.Instance.UpdateDia( -( val * 5 ), 0.0f );

      // データを取得
      AbilityManager.AbilityData	data	= SingletonMonoBehaviour<AbilityManager>.Instance.GetData( val, SingletonMonoBehaviour<CharactorManager>.Instance.GetPlayerData( no ).GetAbilityData( val ) );

      // アビリティデータを加算
      SingletonMonoBehaviour<CharactorManager>.Instance.GetPlayerData( no ).GetAbilityTotalData().AddData( no,
													   val,
													   data.GetKind(),
													   data.GetRare(),
													   data.GetValue() );

      // プレイヤーのデータを更新
      SingletonMonoBehaviour<CharactorManager>.Instance.GetPlayerData( no ).UpdateData();

      // アビリティを更新
      UpdateData();

      // エフェクト
      SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab( "Prefab/SkillUp", ability_list[ val - 1 ].GetEffectPosition(), 3.0f );
      // Slots are 1-based: slot val uses row val − 1, so slot 1 costs 5 jewels and plays its
      // effect at row 0's position for 3 s.
      SingletonMonoBehaviour<AudioManager>.Instance.PlaySE( "se_levelup", 0.0f );

      // 輝く
      ability_list[ val - 1 ].GetButton().GetComponent<Image>().Spread( 1.8f, 0.5f );

      // もし、レアだったらエフェクトを重ねて表示
      if( data.GetRare() >= 5 ){

	// エフェクト
	SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab( "Prefab/flashA", ability_list[ val - 1 ].GetEffectPosition(), 3.0f );

	// SE
	SingletonMonoBehaviour<AudioManager>.Instance.PlaySE( "se_get_new", 0.0f );
      }

      // プレイヤーデータを更新
      SingletonMonoBehaviour<PlayManager>.Instance.UpdateChara( false );
    }
  }
  
  // クローズ
  public void OnClose(){
    
    // 移動
    transform.DOLocalMoveY( 1920, 0.2f ).SetEase( Ease.InOutBack );

    // 終了
    DOVirtual.DelayedCall( 0.3f, delegate () {
	
	// The destroy waits 0.3 s, longer than the 0.2 s slide, so the window leaves the screen before
	// it is removed.
	Destroy( gameObject );
	
      });

    // SE
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySE( "se_close", 0.0f );
    
  }

  // 非表示
  public void OnVisible(){

    // データ取得
    ScriptPlayer	data	= SingletonMonoBehaviour<CharactorManager>.Instance.GetPlayerData( no );
   
    // 非表示反転
    int	val;
    // Flips the hidden flag: 1 becomes 0, and any other value becomes 1.
    if( SingletonMonoBehaviour<CharactorManager>.Instance.GetPlayerData( no ).GetVisible() == 1 ){
      val  = 0;
    }else{
      val  = 1;
    }
    // The following UpdateData shows image_visible when the flag is 1.
    data.SetVisible( val );
    
    // データ更新
    UpdateData();
    
  }
  
  #endregion

  // ゲーム開始
  void Start () {

    // ボタンを左右に動かす
    button_left.transform.DOLocalMoveX( -10.0f, 0.6f ).SetRelative().SetLoops( -1, LoopType.Yoyo );
    // Each arrow moves 10 units from its start position and back over 0.6 s; the -1 loop count
    // with Yoyo repeats this forever.
    button_right.transform.DOLocalMoveX( 10.0f, 0.6f ).SetRelative().SetLoops( -1, LoopType.Yoyo );

    // 回転
    image_chara.transform.DoRotateLoop( 2.0f, 2.0f );
  }

  // ツイート
  public void OnTwitter(){

    // ツイート
    SingletonMonoBehaviour<SocialManager>.Instance.Twitter( SocialManager.TYPE_TWITTER_STATUS,
							    no,
							    string.Empty );
  }

}
