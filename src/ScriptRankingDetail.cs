/*
 * Fills one ranking row's texts; passing self as true turns the frame white, otherwise the frame
 * keeps the prefab's color.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;


public class ScriptRankingDetail : MonoBehaviour
{
	public Image image_frame;
	public Text text_rank;
	public Text text_name;
	public Text text_floor;
	public Text text_tensei;
	public Text text_chara;
	public Text text_other;
	public Text text_atk;

	// Use this for initialization
	void Start()
	{

	}


	public void SetData(int rank, string name, int floor, int tensei, int chara, int other, decimal atk, bool self = false)
	{
		text_rank.text = rank + "<size=25>位</size>";
		text_name.text = name;
		text_floor.text = floor.ToString();
		text_tensei.text = tensei.ToString();
		text_chara.text = chara.ToString();
		text_other.text = other.ToString();
		// Attack goes through a SetText extension with empty prefix and suffix rather than
		// ToString.
		text_atk.SetText(atk, "", "");

		if(self)
		{
			image_frame.color = Color.white;
		}
	}
}
