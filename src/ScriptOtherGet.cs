/*
 * Shows the popup that appears when a card is obtained. SetData registers the copy through
 * EnemyManager, which returns the matching ScriptOther, and fills the popup from its count, rarity
 * and bonus percent. OnClose shrinks and spins the popup toward the lower right. DestroyAndReview
 * then pulses the ImageOther object, may ask for a review, and hands this object to
 * PrefabPoolManager instead of destroying it.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ScriptOtherGet : MonoBehaviour {

    public Image image_chara;
    public Text text_name;
    public Text text_count;
    public Text text_new;
    public Button button_ok;
    public Button button_twitter;

    public Image image_back;
    public Image image_rare;
    public Text text_rare;
    private bool is_new = false;
    private bool is_close = false;

    //---
    public void Start()
    {
        transform.SetParent(SingletonMonoBehaviour<PlayManager>.Instance.GetFRCanvas().transform, false);

        text_new.transform.DOScale(1.1f, 0.6f).SetLoops(-1, LoopType.Yoyo);
        image_chara.transform.DOScaleY(0.99f, 1).SetLoops(-1, LoopType.Yoyo);
    }

    public void SetData(Sprite sprite, bool center=false)
    {
        // Unless centered, the popup starts at x -1.5 and slides to the origin over 0.3 s while
        // spinning two full turns.
        if(!center)
            transform.position = new Vector2(-1.5f, 0);

        transform.DORotate(new Vector3(0, 0, 720), 0.15f, RotateMode.FastBeyond360);
        transform.DoScaleUpDown(1.2f);
        transform.DOMove(Vector2.zero, 0.3f);

        image_chara.sprite = sprite;
        // The closing guard is reset here because the same object can come back from the pool.
        is_close = false;
        ScriptOther data = SingletonMonoBehaviour<EnemyManager>.Instance.AddEnemy(sprite.name);

        int count = data.GetCount();
        image_back.sprite = data.GetBack();
        image_rare.sprite = data.GetRare();
        text_rare.text = data.GetRareString();

        // AddEnemy has already counted this copy, so a count of 1 means the first copy; otherwise
        // the label shows, for example, "3枚目!".
        if (count == 1)
        {
            text_new.text = "NEW!";
            is_new = true;
        }
        else
        {
            text_new.text = count.ToString() + "枚目!";
            is_new = false;
        }

        text_name.text = image_chara.sprite.name;
        text_count.text = "（金币获取量+" + data.GetPercent().ToString() + "%）";

        // Both buttons start at scale zero and pop in after 0.5 s, so they appear only once the
        // entry animation has played.
        button_ok.transform.localScale = Vector2.zero;
        button_twitter.transform.localScale = Vector2.zero;

        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_enemy_get", 0f);

        DOVirtual.DelayedCall(0.5f, () => { button_ok.transform.DoScaleUpDown(1.2f); });
        DOVirtual.DelayedCall(0.5f, () => { button_twitter.transform.DoScaleUpDown(1.2f); });
    }
    
    //---
    public void OnClose()
    {
        // 閉じる演出中の二度押しは無視
        if (is_close)
            return;
        is_close = true;

        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_treasure", 0f);

        transform.DOScale(0.1f, 0.2f);
        transform.DORotate(new Vector3(0, 0, 3600), 0.2f, RotateMode.FastBeyond360);
        transform.DOMove(new Vector2(2.2f, -3.7f), 0.2f).OnComplete(()=> 
        {
            DestroyAndReview();
        });
    }

    private void DestroyAndReview()
    {
        GameObject.Find("ImageOther").transform.DoScaleUpDownNow(1.2f);

        if (is_new && !SingletonMonoBehaviour<TimeManager>.Instance.IsTutorial() && SingletonMonoBehaviour<DataManager>.Instance.GetReview() == (int)ScriptPlayData.REVIEW.TODO && SingletonMonoBehaviour<CommonManager>.Instance.GetRandom(1, 3))
            SingletonMonoBehaviour<PlayManager>.Instance.OnReview();//レビュー

        SingletonMonoBehaviour<PrefabPoolManager>.Instance.ReleasePrefab(gameObject);
    }

    public void OnTwitter()
    {
        // Shares the displayed card name.
        SingletonMonoBehaviour<SocialManager>.Instance.Twitter(SocialManager.TYPE_TWITTER_CARD, 0, text_name.text);
    }
}
