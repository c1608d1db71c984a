/*
 * Drives one character row in the level-up list. SetNo binds the row to a character's player data.
 * UpdateData shows its stats and decides which of the 1, 10 and 100 level-up buttons are visible
 * or usable, based on the level cap and current gold. OnLevelUp pays the gold, raises the level,
 * then refreshes the row and the shared game state.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 　キャラ初期配置処理
/// </summary>
public class ScriptChara : MonoBehaviour
{
    /// <summary>
    /// Level cap; the 10- and 100-level buttons are offered only while that many levels still fit
    /// under it.
    /// </summary>
    public const int MAX_LEVEL = 1500;
    int no;
    int level;

    public Image image_chara;
    public Text text_no;
    public Text text_level;
    public Text text_rare;
    public Text text_name;
    public Text text_atk;
    public Text text_spd;
    public Text text_cri;
    public Text text_dps;
    public Button button_100levelup;
    public Button button_10levelup;
    public Button button_levelup;
    public Text text_levelup_atk;
    public Text text_10levelup_atk;
    public Text text_100levelup_atk;
    public Text text_levelup;
    public CanvasGroup canvas_group_levelup;
    ScriptPlayer data;

    public void OnLevelUp(int val)
    {
        // The price depends on the current level and the number of levels bought; nothing happens
        // when gold is short.
        decimal gold = SingletonMonoBehaviour<CharactorManager>.Instance.GetLevelUpGold(SingletonMonoBehaviour<CharactorManager>.Instance.GetPlayerData(no).GetLevel(), val);

        if (SingletonMonoBehaviour<DataManager>.Instance.GetGold() >= gold)
        {
            // Gold is deducted through PlayManager before the levels are added, and the new coin
            // total is saved under COIN afterwards.
            SingletonMonoBehaviour<PlayManager>.Instance.UpdateGold(-gold, 0f);
            SingletonMonoBehaviour<CharactorManager>.Instance.GetPlayerData(no).AddLevel(val);

            UpdateData();

            // Only 1, 10 and 100 map to a button's LevelUp call; any other val still buys the
            // levels.
            if (val == 1)
            {
                button_levelup.LevelUp();
            }
            else if (val == 10)
            {
                button_10levelup.LevelUp();
            }
            else if (val == 100)
            {
                button_100levelup.LevelUp();
            }

            SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab("Prefab/effect_levelup", image_chara.transform.position, 0.5f);
            SingletonMonoBehaviour<DataBaseManager>.Instance.SetData("COIN", SingletonMonoBehaviour<DataManager>.Instance.GetGold());
            SingletonMonoBehaviour<PlayManager>.Instance.UpdateChara(false);
        }
    }

    public int GetNo()
    {
        return no;
    }

    public void SetNo(int no)
    {
        this.no = no;
        data = SingletonMonoBehaviour<CharactorManager>.Instance.GetPlayerData(no);
        UpdateData();
    }

    public void OnStatus()
    {
        SingletonMonoBehaviour<PlayManager>.Instance.Status(no);
    }
    public void UpdateData()
    {
        // Until SetNo has run there is no player data, so the row is left as it is.
        if (data == null)
        {
            return;
        }
        text_no.text = "No." + no.ToString();
        image_chara.sprite = SingletonMonoBehaviour<CharactorManager>.Instance.GetSprite(no);
        level = data.GetLevel();
        text_level.text = level.ToString();
        text_rare.text = data.GetRare().ToString();
        text_name.text = SingletonMonoBehaviour<CharactorManager>.Instance.GetName(no);
        text_atk.SetText(data.GetAtk());
        text_dps.SetText(data.GetDPS());
        // text_levelup shows the price of a single level; at the cap it is replaced by the max
        // label below.
        text_levelup.SetText(SingletonMonoBehaviour<CharactorManager>.Instance.GetLevelUpGold(data.GetLevel(), 1));
        text_levelup_atk.color = Color.white;
        text_levelup_atk.SetText(data.GetAtkPlus(1), "(+", ")");

        // Buttons cascade from largest to smallest: at level 1400, with gold for 100 levels, all
        // three are usable because 1400 + 100 reaches exactly 1500; at 1401 the 100-level button
        // hides and the 10-level check runs next.
        if (level <= (MAX_LEVEL - 100) && SingletonMonoBehaviour<DataManager>.Instance.GetGold() >= SingletonMonoBehaviour<CharactorManager>.Instance.GetLevelUpGold(data.GetLevel(), 100))
        {
            button_100levelup.gameObject.SetActive(true);
            // The 10-level button is shown here without its own gold check.
            button_10levelup.gameObject.SetActive(true);
            button_levelup.interactable = true;
            canvas_group_levelup.alpha = 1.0f;
            text_10levelup_atk.SetText(data.GetAtkPlus(10), "(+", ")") ;
            text_100levelup_atk.SetText(data.GetAtkPlus(100), "(+", ")");
        }
        else
        {
            // The smaller checks run only when the 100-level purchase is out of reach.
            button_100levelup.gameObject.SetActive(false);

            if (level <= (MAX_LEVEL - 10) && SingletonMonoBehaviour<DataManager>.Instance.GetGold() >= SingletonMonoBehaviour<CharactorManager>.Instance.GetLevelUpGold(data.GetLevel(), 10))
            {
                button_10levelup.gameObject.SetActive(true);
                button_levelup.interactable = true;
                canvas_group_levelup.alpha = 1.0f;
                text_10levelup_atk.SetText(data.GetAtkPlus(10), "(+", ")");
            }
            else
            {
                button_10levelup.gameObject.SetActive(false);

                if (level <= (MAX_LEVEL - 1) && SingletonMonoBehaviour<DataManager>.Instance.GetGold() >= SingletonMonoBehaviour<CharactorManager>.Instance.GetLevelUpGold(data.GetLevel(), 1))
                {
                    button_levelup.interactable = true;
                    canvas_group_levelup.alpha = 1.0f;
                }
                else
                {
                    // At the cap the price and gain labels switch to MAX text; below it the
                    // single-level button stays visible but becomes non-interactive and the row is
                    // dimmed to half opacity.
                    if (level >= MAX_LEVEL)
                    {
                        text_levelup.text = "MAXレベル";
                        text_levelup_atk.text = "(MAX)";
                    }
                    button_levelup.interactable = false;
                    canvas_group_levelup.alpha = 0.5f;
                }
            }
        }
    }
}
