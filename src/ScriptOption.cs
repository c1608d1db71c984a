/*
 * Drives the options panel. It mirrors the audio volumes, four on/off effect settings, the player
 * name and the play statistics, reading each from manager singletons and writing user changes
 * back. Start reparents the panel under the canvas from PlayManager, then UpdateData fills every
 * field and starts a play-time ticker that runs once per second. The slider and effect handlers
 * write to the owning manager first and then re-read from it, so those controls show the stored
 * value rather than the raw input. OnClose slides the panel up and destroys it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using DG.Tweening;

public class ScriptOption : MonoBehaviour {

    public Slider slider_se;
    public Slider slider_bgm;
    public Slider slider_voice;

    public Text text_se;
    public Text text_bgm;
    public Text text_voice;

    public Image image_check_attack;
    public Image image_check_coin;
    public Image image_check_heal;
    public Image image_check_damage;

    public InputField input_field_name;
    public Text text_name;

    public Text text_best_floor;
    public Text text_tensei;
    public Text text_chara;
    public Text text_other;
    public Text text_play_time;
    public Text text_play_date;

    public Text text_total_enemy;
    public Text text_total_dia;

    private int time;

    //---
    public void OnSliderChange(Slider val)
    {
        // The changed slider is matched by reference, and its value is truncated to int before
        // being stored, so a position of 6.7 is saved as 6.
        if (val == slider_se)
            SingletonMonoBehaviour<AudioManager>.Instance.SetVolumeSE((int)slider_se.value, true);

        else if (val == slider_bgm)
            SingletonMonoBehaviour<AudioManager>.Instance.SetVolumeBGM((int)val.value, true);

        else if (val == slider_voice)
            SingletonMonoBehaviour<AudioManager>.Instance.SetVolumeVOICE((int)val.value, true);

        // All three sliders are then refreshed from AudioManager, so each one shows whatever value
        // the manager kept rather than the dragged position.
        UpdateSlider();
    }

    private void UpdateSlider()
    {
        slider_se.value = SingletonMonoBehaviour<AudioManager>.Instance.GetVolumeSE();
        slider_bgm.value = SingletonMonoBehaviour<AudioManager>.Instance.GetVolumeBGM();
        slider_voice.value = SingletonMonoBehaviour<AudioManager>.Instance.GetVolumeVOICE();

        // Labels scale the stored value by ten, so a value of 7 reads "70%".
        text_se.text = (slider_se.value * 10).ToString() + "%";
        text_bgm.text = (slider_bgm.value * 10).ToString() + "%";
        text_voice.text = (slider_voice.value * 10).ToString() + "%";
    }

    //---
    public void OnEffectChange(Image val)
    {
        // Each setting flips between 0 and 1: a stored 0 becomes 1, and any other value becomes 0.
        if (val == image_check_attack)
            SingletonMonoBehaviour<DataManager>.Instance.SetEffectAttack((SingletonMonoBehaviour<DataManager>.Instance.GetEffectAttack() == 0) ? 1 : 0);
        
        else if (val == image_check_coin)
            SingletonMonoBehaviour<DataManager>.Instance.SetEffectCoin((SingletonMonoBehaviour<DataManager>.Instance.GetEffectCoin() == 0) ? 1 : 0);

        else if (val == image_check_heal)
            SingletonMonoBehaviour<DataManager>.Instance.SetEffectHeal((SingletonMonoBehaviour<DataManager>.Instance.GetEffectHeal() == 0) ? 1 : 0);

        else if (val == image_check_damage)
            SingletonMonoBehaviour<DataManager>.Instance.SetEffectDamage((SingletonMonoBehaviour<DataManager>.Instance.GetEffectDamage() == 0) ? 1 : 0);

        UpdateEffect();
    }

    private void UpdateEffect()
    {
        // A check mark is shown only when its setting is exactly 1.
        image_check_attack.gameObject.SetActive(SingletonMonoBehaviour<DataManager>.Instance.GetEffectAttack() == 1);
        image_check_coin.gameObject.SetActive(SingletonMonoBehaviour<DataManager>.Instance.GetEffectCoin() == 1);
        image_check_heal.gameObject.SetActive(SingletonMonoBehaviour<DataManager>.Instance.GetEffectHeal() == 1);
        image_check_damage.gameObject.SetActive(SingletonMonoBehaviour<DataManager>.Instance.GetEffectDamage() == 1);
    }

    //---
    public void OnName()
    {
        // Saves the current text of text_name as the player name; unlike the other handlers,
        // nothing is re-read afterwards.
        SingletonMonoBehaviour<DataManager>.Instance.SetName(text_name.text);
    }

    private void UpdateName()
    {
        input_field_name.text = SingletonMonoBehaviour<DataManager>.Instance.GetName();
    }

    //---
    private void UpdatePlayTime(int val=-1)
    {
        // Splits a second count into hours, minutes and seconds. For 3725 this gives 1 h, then
        // (3725 - 3600) / 60 = 2 min, then 3725 - 3600 - 120 = 5 s, shown as 01：02：05 with
        // full-width colons. The "00" format only pads, so 100 or more hours print in full.
        TimeSpan ts = new TimeSpan(0, 0, val);
        double dh = ts.TotalSeconds;
        int hh = (int)(dh / 3600d);
        int mm = (int)(dh - hh * 60 * 60) / 60;
        int ss = (int)(dh - hh * 60 * 60 - mm * 60);

        text_play_time.text = hh.ToString("00") + "：" + mm.ToString("00") + "：" + ss.ToString("00");
    }

    //---
    public void OnClose()
    {
        // The panel slides to local Y 1920 over 0.2 s, and a separate 0.2 s delayed call destroys
        // it, so destruction lands as the slide ends. The close sound starts at once.
        transform.DOLocalMoveY(1920, 0.2f).SetEase(Ease.InOutBack);
        DOVirtual.DelayedCall(0.2f, () =>
        {
            Destroy(gameObject);
        });

        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_close", 0f);
    }

    //---
    public void UpdateData()
    {
        // Refreshes every field from the managers, and each statistics label appends its unit
        // suffix to the count.
        UpdateName();
        UpdateSlider();
        UpdateEffect();
        // The label first shows the stored PLAYTIME value from DataBaseManager; the coroutine
        // started below then overwrites it each second.
        UpdatePlayTime(SingletonMonoBehaviour<DataBaseManager>.Instance.GetInt("PLAYTIME"));

        text_best_floor.text = SingletonMonoBehaviour<DataManager>.Instance.GetBestFloor().ToString() + "F";
        text_tensei.text = SingletonMonoBehaviour<DataManager>.Instance.GetTensei().ToString() + "次";
        text_chara.text = SingletonMonoBehaviour<CharactorManager>.Instance.GetPlayerList().Count.ToString() + "名";
        text_other.text = SingletonMonoBehaviour<EnemyManager>.Instance.GetCardCount().ToString() + "张";
        text_play_date.text = SingletonMonoBehaviour<DataManager>.Instance.GetLoginCount().ToString() + "天";

        text_total_enemy.text = SingletonMonoBehaviour<DataManager>.Instance.GetTotalEnemy().ToString() + "只";
        text_total_dia.text = SingletonMonoBehaviour<DataManager>.Instance.GetTotalDia().ToString() + "颗";

        // The ticker keeps running until this component's object is destroyed, since Unity stops a
        // behaviour's coroutines along with it.
        StartCoroutine(TimeCoroutine());
    }

    private IEnumerator TimeCoroutine()
    {
        // Counts up from DataManager's play time in a local variable and redraws the label once
        // per second; the count is not written back anywhere.
        int time = SingletonMonoBehaviour<DataManager>.Instance.GetPlayTime();
        while (true)
        {
            UpdatePlayTime(time);
            yield return new WaitForSeconds(1);
            time++;
        }
    }

    //---
    private void Start()
    {
        // Reparenting with worldPositionStays false keeps the prefab's local layout under the
        // canvas. Local Y is then set to 0, the on-screen position that OnClose moves away from.
        transform.SetParent(SingletonMonoBehaviour<PlayManager>.Instance.GetFRCanvas().transform, false);

        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_open", 0f);
        transform.SetLocalPosY(0);
        transform.DoScaleUpDown(1.1f);
        UpdateData();
    }

    //---
    public void OnReview()
    {
        // Each social handler from here on forwards straight to SocialManager and keeps no local
        // state.
        SingletonMonoBehaviour<SocialManager>.Instance.Review();
    }

    public void OnOpenMailer()
    {
        SingletonMonoBehaviour<SocialManager>.Instance.OpenMailer();
    }

    public void OnBGMTwitter()
    {
        SingletonMonoBehaviour<SocialManager>.Instance.BGMTwitter();
    }

    public void OnDeveloper()
    {
        SingletonMonoBehaviour<SocialManager>.Instance.Developer();
    }

    public void OnHp()
    {
        SingletonMonoBehaviour<SocialManager>.Instance.HP();
    }

    public void OnFollow()
    {
        SingletonMonoBehaviour<SocialManager>.Instance.Follow();
    }
}
