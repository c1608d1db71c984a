/*
 * Represents one collectible card in a collection list. It keeps the card's owned count and
 * rarity, draws the card, and derives the coin bonus percent the card grants. Rarity 1 to 6
 * selects the letter, the back and badge sprites, and a base percent; any other rarity yields an
 * empty letter, null sprites and a base of 0. SetData fills the card, Add records further copies
 * in DataBaseManager, and UpdateGUI redraws it. The new flag set by a first copy is consumed by
 * whichever of GetNew or UpdateGUI reads it first.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ScriptOther : MonoBehaviour {

    private string card_name = "";
    private Sprite sprite = null;
    private int count = 0;
    private int rare = 0;
    private int percent = 0;
    private bool new_flag = false;

    public Text text_name;
    public Text text_count;
    public Image image_chara;
    public Image image_frame;
    public Image image_back;
    public Image image_rare;
    public Text text_rare;

    public Image image_count;
    public Text text_new;
    //---
    public string GetName()
    {
        // Returns the object's name, which SetData overwrites with the card name.
        return name;
    }

    public Sprite GetSprite()
    {
        return sprite;
    }

    public int GetCount()
    {
        return count;
    }

    public int GetPercent()
    {
        return percent;
    }

    public bool GetNew()
    {
        // Reading clears the flag, so a second call returns false until Add sets it again.
        bool val = new_flag;
        new_flag = false;

        return val;
    }

    public string GetRareString()
    {
        switch(rare)
        {
            default: return string.Empty;

            case 1: return "E";
            case 2: return "D";
            case 3: return "C";
            case 4: return "B";
            case 5: return "A";
            case 6: return "S";
        }
    }

    //---
    public void SetData(string name, Sprite sprite, int count, int rare)
    {
        // Assigns Unity's object name rather than a field, so GetName and the database keys used
        // by Add both see this card name.
        this.name = name;
        this.sprite = sprite;
        this.count = count;
        this.rare = rare;
        this.new_flag = false;

        image_chara.sprite = sprite;
        image_back.sprite = GetBack();
        image_rare.sprite = GetRare();
        text_rare.text = GetRareString();

        // Starts an endless pulse on the NEW label; the pulse is only visible while UpdateGUI
        // shows that label.
        text_new.transform.DOScale(1.1f, 0.6f).SetLoops(-1, LoopType.Yoyo);

        // Percent must be recomputed before UpdateGUI, which prints it.
        UpdateData();
        UpdateGUI();
    }

    private void UpdateData()
    {
        // The bonus is the rarity base plus one point per copy beyond the first, so rarity 4 with
        // 3 copies gives 20 + 2 = 22.
        percent = GetRarePercent();

        if(count >= 1)
            percent += count - 1;
    }

    public void UpdateGUI()
    {
        // Showing the NEW label consumes the flag, so the next redraw hides it.
        if (new_flag)
        {
            text_new.gameObject.SetActive(true);
            new_flag = false;
        }
        else
            text_new.gameObject.SetActive(false);

        // An unowned card is drawn as a black silhouette with a "????" name and a faded back.
        if (count == 0)
        {
            image_chara.color = Color.black;
            image_frame.color = Color.black;
            text_name.text = "????";
            text_count.text = string.Empty;
            image_count.gameObject.SetActive(false);
            image_back.SetAlpha(0.4f);
        }
        else
        {
            image_chara.color = Color.white;
            image_frame.color = Color.white;
            text_name.text = image_chara.sprite.name;
            // Reads like "3枚（+22%）" for three copies at 22%.
            text_count.text = count.ToString() + "枚（+" + percent + "%）";
            image_count.gameObject.SetActive(true);
            image_back.SetAlpha(1);
        }
    }

    private int GetRarePercent()
    {
        int result = 0;
        switch (rare)
        {
            case 1:
                result = 5;
                break;
            case 2:
                result = 8;
                break;
            case 3:
                result = 10;
                break;
            case 4:
                result = 20;
                break;
            case 5:
                result = 50;
                break;
            case 6:
                result = 100;
                break;
        }

        return result;
    }

    public Sprite GetRare()
    {
        switch (rare)
        {
            case 1:
                return Resources.Load<Sprite>("Image/Card/rare_gray");
            case 2:
                return Resources.Load<Sprite>("Image/Card/rare_green");
            case 3:
                return Resources.Load<Sprite>("Image/Card/rare_blue");
            case 4:
                return Resources.Load<Sprite>("Image/Card/rare_purple");
            case 5:
                return Resources.Load<Sprite>("Image/Card/rare_red");
            case 6:
                return Resources.Load<Sprite>("Image/Card/rare_yellow");
        }

        return null;
    }

    public Sprite GetBack()
    {
        switch (rare)
        {
            case 1:
                return Resources.Load<Sprite>("Image/Card/gray");
            case 2:
                return Resources.Load<Sprite>("Image/Card/green");
            case 3:
                return Resources.Load<Sprite>("Image/Card/blue");
            case 4:
                return Resources.Load<Sprite>("Image/Card/purple");
            case 5:
                return Resources.Load<Sprite>("Image/Card/red");
            case 6:
                return Resources.Load<Sprite>("Image/Card/yellow");
        }
        return null;
    }

    //---
    public void Add(int val = 0)
    {
        // With no argument, Add records one copy. The first copy (count 0 to 1) sets the new flag
        // and inserts a database row, and later copies update that row. A non-zero val only
        // adjusts the count, with no database write and no new flag.
        if (val == 0)
        {
            count++;
            if (count <= 1)//新規登録
            {
                new_flag = true;
                SingletonMonoBehaviour<DataBaseManager>.Instance.AddEnemy(name, count);
            }
            else//アップデート
                SingletonMonoBehaviour<DataBaseManager>.Instance.UpdateEnemy(name, count);
        }
        else
            count += val;

        // Only the percent is refreshed here; the card's visuals change only when UpdateGUI is
        // called.
        UpdateData();
    }

    //---
    public void OnOtherScale()
    {
        // Unowned cards do not open the enlarged view.
        if(count != 0)
            SingletonMonoBehaviour<PlayManager>.Instance.OtherScale(this);
    }
}
