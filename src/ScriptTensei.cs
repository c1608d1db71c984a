/*
 * Runs the rebirth confirm dialog and its transition. Start puts the dialog on the front canvas
 * and shows the jewel reward, (floor − 1) / 20 in integer division, so floor 45 gives 2 and floors
 * 1–20 give 0. OnOk is ignored during the button cooldown or when the game is GAME_STOP; otherwise
 * it starts OkCoroutine. The coroutine records last_floor, fades to white, closes two doors, heals
 * the characters, turns the dialog into a result screen and calls PlayManager.TenseiStart. It then
 * reopens the doors, drops the jewels and resets skills and gold. last_floor is set only by the
 * coroutine, which is also what shows button_ok2 for OnOk2's card reward; OnCancel only closes the
 * dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class ScriptTensei : MonoBehaviour {

  // 転生の方陣
  public Image image_tensei;

  // キャラ
  public Image image_chara;

  // 白フラッシュ
  public Image image_flash;

  // 参照するジュエル
  public Image image_dia;

  // タイトル
  public Text text_title;

  // サブ
  public Text text_sub;

  // OKボタン
  public Button button_ok;

  // OKボタン２
  public Button button_ok2;
  
  // キャンセルボタン
  public Button button_cancel;

  // テキスト
  public Text text_dia;

  // 扉左
  public Image image_door_left;

  // 扉右
  public Image image_door_right;

  // 現在の階層
  private int last_floor;

  #region Public Function

  // OK
  public void OnOk(){

    // 通常のボタン処理以外は処理しない
    if( SingletonMonoBehaviour<CommonManager>.Instance.IsButton( 1.0f ) ) return;

    // ゲーム中でなければ処理しない
    if( SingletonMonoBehaviour<PlayManager>.Instance.game_type == PlayManager.eGameType.GAME_STOP ) return;

    // ２回目はコルーチンでやる
    StartCoroutine( OkCoroutine() );
  }

  // OK
  private IEnumerator OkCoroutine(){
    
    // 前の階層を保存
    last_floor			= SingletonMonoBehaviour<DataManager>.Instance.GetFloor();
    
    // 獲得ジュエルを計算
    int dia			= ( SingletonMonoBehaviour<DataManager>.Instance.GetFloor() - 1 ) / 20;
    
    // SE
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySE( "se_charge", 0.0f );

    // キャラクターを停止
    SingletonMonoBehaviour<CharactorManager>.Instance.StopCharactor( true, false );

    // 縦横比を求める
    float w_h			= (float) Screen.width / Screen.height;

    // フェードイン　縦横比を計算する
    image_flash.gameObject.SetActive( true );
    // Widens the flash to the screen's aspect ratio: on a 1080×1920 screen w_h is 0.5625, so a
    // rect 1920 high becomes 1080 wide.
    image_flash.GetComponent<RectTransform>().sizeDelta	= new Vector2( w_h * image_flash.GetComponent<RectTransform>().sizeDelta.y, image_flash.GetComponent<RectTransform>().sizeDelta.y );

    // アタッチャブルイフェクトを表示
    Instantiate( Resources.Load<GameObject>( "Prefab/timeMagicReturn" ) );
    
    // フェードイン
    image_flash.DOFade( 1.0f, 2.0f ).SetEase( Ease.InQuart );

    // 待つ
    yield return new WaitForSeconds( 2.0f );
    
    // 転生の方陣を非表示
    image_tensei.transform.localScale	= Vector2.zero;

    // 扉左
    image_door_left.gameObject.SetActive( true );
    // The door gets the same aspect fit as the flash, so each door covers the full screen width.
    image_door_left.GetComponent<RectTransform>().sizeDelta	= new Vector2( w_h * image_door_left.GetComponent<RectTransform>().sizeDelta.y, image_door_left.GetComponent<RectTransform>().sizeDelta.y );
    // The door starts 4 world units to the left and meets the right door at x = 0 in 0.3 s; later
    // it moves back to −4 to reopen.
    image_door_left.transform.SetPosX( -4.0f );
    image_door_left.transform.DOMoveX( 0.0f, 0.3f );
    
    // 扉右
    image_door_right.gameObject.SetActive( true );
    image_door_right.GetComponent<RectTransform>().sizeDelta	= new Vector2( w_h * image_door_right.GetComponent<RectTransform>().sizeDelta.y, image_door_right.GetComponent<RectTransform>().sizeDelta.y );
    image_door_right.transform.SetPosX( 4.0f );
    image_door_right.transform.DOMoveX( 0.0f, 0.3f );

    // 扉SE
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySE( "se_door_close", 0.0f );
	
    // HPを回復
    SingletonMonoBehaviour<CharactorManager>.Instance.HealCharactor();

    // ちょっと待つ
    yield return new WaitForSeconds( 0.2f );

    // 花火
    SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab( "Prefab/flashA", Vector2.zero, 2.0f );
    
    // サイズを広げる
    image_tensei.GetComponent<RectTransform>().sizeDelta	= new Vector2( 550.0f, 500.0f );
    
    // ランダムでキャラ画像を設定
    if( SingletonMonoBehaviour<CommonManager>.Instance.GetRandom( 1, 2 ) ){

      // 画像を設定
      image_chara.sprite		= SingletonMonoBehaviour<CommonManager>.Instance.GetSprite( "Image/tohosd_16", "tohosd_16_15" );
      
    }else{
      
      // 画像を設定
      image_chara.sprite		= SingletonMonoBehaviour<CommonManager>.Instance.GetSprite( "Image/tohosd_16", "tohosd_16_13" );
    }

    // テキスト設定
    text_title.text			= "転生完了";
    // The title and subtitle offsets are relative to their current local positions, spreading them
    // apart for the result text.
    text_title.transform.SetLocalPosY( text_title.transform.localPosition.y + 15 );
    text_sub.text			= "転生おめでとう！\nカードを１枚あげるわ！";
    text_sub.transform.SetLocalPosY( text_sub.transform.localPosition.y - 20 );

    // ジュエル非表示
    image_dia.gameObject.SetActive( false );

    // ボタン表示制御
    button_ok.gameObject.SetActive( false );
    // With OK and cancel hidden, button_ok2 is the only way forward, and it depends on last_floor
    // set at the start of the coroutine.
    button_cancel.gameObject.SetActive( false );
    button_ok2.gameObject.SetActive( true );
    
    // 白フレーム非表示
    image_flash.gameObject.SetActive( false );

    // ちょっと待つ
    yield return new WaitForSeconds( 1.5f );

    // キャラ戻す
    SingletonMonoBehaviour<PlayManager>.Instance.TenseiStart();

    // ちょっと待つ
    yield return new WaitForSeconds( 1.0f );

    // BGMを再生
    SingletonMonoBehaviour<AudioManager>.Instance.StopBGM();
    // Restarts the play music after TenseiStart has brought the characters back.
    SingletonMonoBehaviour<AudioManager>.Instance.PlayBGM( "bgm_play" );

    // 転生の方陣を表示
    SingletonMonoBehaviour<PlayManager>.Instance.DiaDrop( dia );
    // dia was computed at the start of the coroutine, so the drop uses the floor read before
    // TenseiStart ran.
    image_tensei.transform.DoScaleUpDown( 1.2f );

    // 爆発
    SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab( "Prefab/2D_Sing_01", Vector2.zero, 3.0f );
    
    // 扉左開く
    image_door_left.transform.DOMoveX( -4.0f, 0.2f ).OnComplete( delegate(){

	// 終了したら非表示にする
	image_door_left.gameObject.SetActive( false );
	
      });
    
    // 扉右開く
    image_door_right.transform.DOMoveX( 4.0f, 0.2f ).OnComplete( delegate(){
	
	// 終了したら非表示にする
	image_door_right.gameObject.SetActive( false );
	
      });

    // 扉SE
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySE( "se_door_open", 0.0f );
	
    // キャラクターを動かす
    SingletonMonoBehaviour<CharactorManager>.Instance.StopCharactor( false, true );

    // スキルリセット
    SingletonMonoBehaviour<SkillManager>.Instance.SkillButtonReset();

    // ゴールドを最初から開始
    SingletonMonoBehaviour<DataManager>.Instance.ResetGold();

    // コントロールパネルのコインを再設定
    SingletonMonoBehaviour<PlayManager>.Instance.UpdateGold( new decimal( 0 ), 0.0f );
  }
  
  // キャンセル
  public void OnCancel(){

    // 移動
    transform.DOLocalMoveY( 1920, 0.2f ).SetEase( Ease.InOutBack ).OnComplete( delegate(){

	// The destroy runs in OnComplete, so the 0.2 s slide finishes before the object is removed.
	Destroy( gameObject );
      });

    // SE
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySE( "se_close", 0.0f );
  }

  // OK
  public void OnOk2(){

    // 移動
    transform.DOLocalMoveY( 1920, 0.2f ).SetEase( Ease.InOutBack ).OnComplete( delegate(){

	// The card prefab below is fetched at once, without waiting for this slide to finish.
	Destroy( gameObject );
      });
    
    // プレハブ
    GameObject	other_get	= SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab( "Prefab/OtherGet" );
    // The reward sprite is chosen from last_floor, the floor saved before the rebirth reset.
    other_get.GetComponent<ScriptOtherGet>().SetData( SingletonMonoBehaviour<EnemyManager>.Instance.GetTenseiSprite( last_floor ), true );
  }

  #endregion

  // ゲーム開始
  void Start () {

    // 回転
    image_chara.transform.DoRotateLoop( 2.0f, 2.0f );

    // 表示位置設定
    transform.SetParent( SingletonMonoBehaviour<PlayManager>.Instance.GetFRCanvas().transform, false );

    // SE
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySE( "se_open", 0.0f );

    // 転生の方陣を表示
    image_tensei.transform.DoScaleUpDown( 1.2f );

    // ジュエル設定
    text_dia.text		= "× " + ( ( SingletonMonoBehaviour<DataManager>.Instance.GetFloor() - 1 ) / 20 );
  }
}
