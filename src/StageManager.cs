/*
 * Keeps a fixed, ordered list of stage background sprites and chooses one for a floor, with each
 * block of 100 floors using the next sprite. The list is loaded once in Awake and persists across
 * scenes. GetSprite picks the sprite for the current or a given floor, and GetTitleSprite picks a
 * random one among those the best floor has reached.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class StageManager : SingletonMonoBehaviour<StageManager> {
	/// <summary>
	/// The list's order defines the stage order: index 0 serves floors 1 to 100, index 1 floors 101
	/// to 200, and so on.
	/// </summary>
	private List<Sprite> stage_list = new List<Sprite>();

	public void Awake() {
		// Init runs before the duplicate check, so a duplicate also loads the sprites before
		// removing itself.
		Init();
		if(this != SingletonMonoBehaviour<StageManager>.Instance) {
			Destroy(this);
			return;
		}

		DontDestroyOnLoad (gameObject);
	}

	private void Init() {
		stage_list.Clear();
		stage_list.Add(Resources.Load<Sprite>("Image/Stage/background_5"));
		stage_list.Add(Resources.Load<Sprite>("Image/Stage/background_57"));
		stage_list.Add(Resources.Load<Sprite>("Image/Stage/background_25"));
		stage_list.Add(Resources.Load<Sprite>("Image/Stage/background_58"));
		stage_list.Add(Resources.Load<Sprite>("Image/Stage/background_19"));		
		stage_list.Add(Resources.Load<Sprite>("Image/Stage/background_33"));
		stage_list.Add(Resources.Load<Sprite>("Image/Stage/background_26"));
		stage_list.Add(Resources.Load<Sprite>("Image/Stage/background_66"));
		stage_list.Add(Resources.Load<Sprite>("Image/Stage/background_28"));
		stage_list.Add(Resources.Load<Sprite>("Image/Stage/background_51"));
		stage_list.Add(Resources.Load<Sprite>("Image/Stage/background_54"));
		stage_list.Add(Resources.Load<Sprite>("Image/Stage/background_55"));
		stage_list.Add(Resources.Load<Sprite>("Image/Stage/background_52"));
		stage_list.Add(Resources.Load<Sprite>("Image/Stage/background_74"));
		stage_list.Add(Resources.Load<Sprite>("Image/Stage/background_62"));
		stage_list.Add(Resources.Load<Sprite>("Image/Stage/background_59"));
		stage_list.Add(Resources.Load<Sprite>("Image/Stage/36W58PICGNQ"));
		stage_list.Add(Resources.Load<Sprite>("Image/Stage/41C58PICMjE"));
		stage_list.Add(Resources.Load<Sprite>("Image/Stage/background_71"));
		stage_list.Add(Resources.Load<Sprite>("Image/Stage/background_64"));
	}

	public Sprite GetSprite(int val = 0) {
		// Floors are 1-based, so subtracting 1 before dividing keeps floor 100 on index 0 and
		// moves floor 101 to index 1; a floor of 250 gives 249 / 100 = 2.
		int idx = (SingletonMonoBehaviour<DataManager>.Instance.GetFloor() - 1)/ 100;
		// A non-zero val overrides the current floor with the same mapping.
		if(val != 0) {
			idx = (val- 1) / 100;
		}
		// Floors past the last sprite reuse it: with 20 sprites, floor 2500 gives 24, clamped to
		// 19.
		idx = Mathf.Min(idx, stage_list.Count - 1 );

		return stage_list[idx];
	}

	public Sprite GetTitleSprite() {
		int max = (SingletonMonoBehaviour<DataManager>.Instance.GetBestFloor()- 1) / 100;
		max = Mathf.Min(max, stage_list.Count - 1 );
		// The upper bound is max + 1 because Random.Range excludes it; a best floor of 350 gives
		// max 3 and a pick from indices 0 to 3.
		int idx = UnityEngine.Random.Range(0, max + 1);

		return stage_list[idx];
	}


}
