/*
 * Login reward popup with two kinds: a daily diamond reward sized by the login day count, and a
 * coin amount taken from TimeManager.GetLastTime. SetData picks the kind. It falls back from daily
 * to coins, and it destroys itself when there is nothing to give. OnLoginOk slides the popup away
 * and Login pays out; after a daily reward it opens a coin popup when coins are also waiting.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ScriptLogin : MonoBehaviour {
	public const int LOGIN_DAY = 0;
	public const int LOGIN_HOUR = 1;
	private int type;
	private int coin;
	private int dia;
	private int date;
	public Text text_title;
	public Image image_chara;
	public Image image_login;
	public Text text_gold;
	public GameObject group_login;

	public void SetData(int val = 0)
	{
		transform.SetParent(SingletonMonoBehaviour<PlayManager>.Instance.GetFRCanvas().transform, false);
		type = val;
		switch (type) {
		case LOGIN_DAY:
			date = SingletonMonoBehaviour<TimeManager>.Instance.GetLoginDate();
			// Divisors are checked from largest down, so date 200 gives 100, 150 gives 50, 20
			// gives 30, 15 gives 20 and 7 gives 10.
			if (date > 0) {
				if (date % 100 == 0) {
					dia = 100;
				} else if (date % 50 == 0) {
					dia = 50;
				} else if (date % 10 == 0) {
					dia = 30;
				} else if (date % 5 == 0) {
					dia = 20;
				} else {
					dia = 10;
				}
			} else {
				// With no valid day count, the popup switches to the coin kind if any coins are
				// pending.
				coin = SingletonMonoBehaviour<TimeManager>.Instance.GetLastTime();
				if (coin > 0) {
					type = LOGIN_HOUR;
				} else {
					// Destroy takes effect at frame end, so the return keeps the setup below from
					// running on an object about to be removed.
					Destroy(gameObject);
					return;
				}
			}
			break;
		case LOGIN_HOUR:
			coin = SingletonMonoBehaviour<TimeManager>.Instance.GetLastTime();
			if (coin <= 0) {
				Destroy(gameObject);
				return;
			}
			break;
		}

		GetComponent<Image>().Spread(1.8f, 0.5f);
		image_chara.transform.DoRotateLoop(2, 2);
		switch (type) {
		case LOGIN_DAY:
			text_title.text = "每日登陆奖励\n第" + date + "天！";
			text_gold.text = "× " + dia;
			image_chara.sprite = SingletonMonoBehaviour<CommonManager>.Instance.GetSprite("Image/tohosd_16", "tohosd_16_1");
			SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_login", 0.1f);
			break;
		case LOGIN_HOUR:
			text_title.text = "等待时为你\n赚了好多哟！";
			text_gold.text = "× " + coin;
			image_chara.sprite = SingletonMonoBehaviour<CommonManager>.Instance.GetSprite("Image/tohosd_16", "tohosd_16_0");
			image_login.sprite = Resources.Load<Sprite> ("Image/icon_Coin");
			group_login.transform.SetLocalPosX (-20);
			break;
		}
		transform.DoScaleUpDown(1.2f);
	}

	public void OnLoginOk()
	{
		transform.DOLocalMoveY(1920, 0.2f).SetEase(Ease.InOutBack);
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_ok");
		Login();
	}

	private void Login()
	{
		switch (type) {
		case LOGIN_DAY:
			// The follow-up coin popup is created 0.2 s later, matching the slide-out time.
			if (SingletonMonoBehaviour<TimeManager>.Instance.GetLastTime() > 0) {
				DOVirtual.DelayedCall(0.2f, () => {
					Instantiate(Resources.Load<ScriptLogin>("Prefab/Login")).SetData(LOGIN_HOUR);
				});
			}
			SingletonMonoBehaviour<PlayManager>.Instance.DiaDrop(dia);
			break;
		case LOGIN_HOUR:
			SingletonMonoBehaviour<PlayManager>.Instance.CoinDrop(coin);
			break;
		}
		Destroy(gameObject);
	}

	void Start () {
		
	}

	void Update () {
		
	}
}
