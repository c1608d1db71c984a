/*
 * Fills one equipment-slot row in a character's ability list. SetData picks the character, and
 * UpdateData reads the ability in slot id (set in the inspector) and shows its name, rarity stars,
 * icon and effect text, or an empty slot. The action button is shown and enabled according to slot
 * order and the player's dia, at a cost of five dia per slot number.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScriptAbility : MonoBehaviour {

    int chara_no;
    public int id;

    public Text text_no;
    public Image image_icon;
    public Text text_name;
    public Image[] image_rare;
    public Text text_ability;
    public Button button_ability;
    public Text text_dia;


    // Use this for initialization
    void Start () {
	
	}

    /// <summary>
    /// UpdateData looks the character up by chara_no, so it must run after the field is set.
    /// </summary>
    public void SetData(int chara_no) {
        this.chara_no = chara_no;
        UpdateData();
    }

    public Vector2 GetEffectPosition() {
        image_icon.Spread(3.0f, 1.5f);
        return image_icon.transform.position;
    }

    public Button GetButton() {
        return button_ability;
    }

    public void UpdateData() {
        text_no.text = "装备" + id.ToString();
        // The displayed cost is id * 5 dia, e.g. slot 3 costs 15; the same threshold enables the
        // button below.
        text_dia.text = (id * 5).ToString();

        ScriptPlayer player = SingletonMonoBehaviour<CharactorManager>.Instance.GetPlayerData(chara_no);
        AbilityManager.AbilityData data = player.GetAbilityData(id);

        // All stars are hidden first so that a lower rarity, or an empty slot, never keeps stars
        // from a previous refresh.
        for (int i = 0; i < image_rare.Length; i++) {
            image_rare[i].gameObject.SetActive(false);
        }

        if (data == null)
        {
            image_icon.gameObject.SetActive(false);
            text_ability.text = string.Empty;
            text_name.text = string.Empty;

			// An empty slot offers its button only if it is slot 1 or the slot before it is
			// filled, so slots open in order.
			if (id == 1 || player.GetAbilityData(id-1) != null) {
	            button_ability.gameObject.SetActive(true);

                if (SingletonMonoBehaviour<DataManager>.Instance.GetDia() >= id * 5)
                {
                    button_ability.SetEnable(true);
                }
                else
                {
                    button_ability.SetEnable(false);
                }
			} else {
            	button_ability.gameObject.SetActive(false);
			}
        }
        else {
            button_ability.gameObject.SetActive(true);

            if (SingletonMonoBehaviour<DataManager>.Instance.GetDia() >= id * 5)
            {
                button_ability.SetEnable(true);
            }
            else
            {
                button_ability.SetEnable(false);
            }

            text_name.text = data.GetName();
            image_icon.gameObject.SetActive(true);

            // The first GetRare() stars are turned on, e.g. rarity 2 shows stars 0 and 1.
            for (int i = 0; i < data.GetRare() ; i++) {
                image_rare[i].gameObject.SetActive(true);
            }

            string value = string.Empty;

            // Kinds not matched here leave the effect text empty and the icon sprite unchanged.
            switch (data.GetKind())
            {
                case AbilityManager.ABILITY_ATK:
                    value = "攻击+" + data.GetValue() + "%";
                    image_icon.sprite = Resources.Load<Sprite>("Image/sword");
                    break;
                case AbilityManager.ABILITY_SPEED:
                    // Speed values are hundredths of a second: 25 is shown as 0.25秒.
                    value = "速度-" + (data.GetValue() /100f).ToString() + "秒";
                    image_icon.sprite = Resources.Load<Sprite>("Image/boots");
                    break;

                case AbilityManager.ABILITY_CRI_SCALE:
                    value = "会心+" + data.GetValue() + "倍";
                    image_icon.sprite = Resources.Load<Sprite>("Image/axe");
                    break;

                case AbilityManager.ABILITY_CRI_PERCENT:
                    value = "会心率+" + data.GetValue() + "%";
                    image_icon.sprite = Resources.Load<Sprite>("Image/necklace");
                    break;

            }

            text_ability.text = value;
        }


    }

    // Update is called once per frame
    void Update () {
	
	}
}
