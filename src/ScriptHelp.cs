/*
 * Help popup. Start puts it on the front canvas and pops it in. The scroll view is hidden for one
 * frame and then shown scrolled to the top. OnClose slides it up and destroys it once the 0.2 s
 * slide has run.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

public class ScriptHelp : MonoBehaviour
{
	public ScrollRect scroll_rest;
	
	IEnumerator Start ()
	{
		transform.SetParent(SingletonMonoBehaviour<PlayManager>.Instance.GetFRCanvas().transform, false);
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_open");
		transform.SetLocalPosY(0);
		scroll_rest.gameObject.SetActive(false);
		transform.DoScaleUpDown(1.1f);
		yield return null;
		scroll_rest.gameObject.SetActive(true);
		// In verticalNormalizedPosition, 1 is the top of the content.
		scroll_rest.verticalNormalizedPosition = 1;
	}

	public void OnClose()
	{
		transform.DOLocalMoveY(1920, 0.2f).SetEase(Ease.InOutBack);
		DOVirtual.DelayedCall(0.2f, () => {
			Destroy(gameObject);
		});
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_close");
	}

	void Update ()
	{
		
	}
}
