/*
 * Spawns throwaway copies of a UI image that scale up and fade out, then destroy themselves; the
 * other helpers set an image's alpha directly or before a fade.
 */
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine;

public static class ImageExtension {
    public static void Spread (this Image img,float scale =1.8f,float del_time=0.5f) {
        // The copy is parented to the source's parent with worldPositionStays false, so it shares
        // the source's layout space; the source image itself is never tweened.
        GameObject obj = new GameObject ("Spread");
        obj.transform.SetParent (img.transform.parent.transform, false);
        var rt = obj.AddComponent<RectTransform> ();
        var  rt_now = img.GetComponent<RectTransform>();
        rt.position = rt_now.position;
        rt.sizeDelta = rt_now.sizeDelta;
 
        var spread_img = obj.AddComponent<Image> ();
        spread_img.sprite = img.GetComponent<Image> ().sprite;
        obj.transform.DOScale (scale, del_time);
        spread_img.DOFade (0f, del_time);
        spread_img.raycastTarget = false;
        // The destroy delay matches both tweens, so the copy is removed just as its fade reaches
        // zero.
        UnityEngine.Object.Destroy (obj, del_time);
        obj = null;

    }
    
    public static void SpreadPivot0 (this Image img,float scale =1.2f,float del_time=0.3f) {
        GameObject obj = new GameObject ("SpreadXY");
        obj.transform.SetParent (img.transform.parent.transform, false);
        var rt = obj.AddComponent<RectTransform> ();
        var  rt_now = img.GetComponent<RectTransform>();
        // Shifts the copy up by half the source height; a height of 100 puts it 50 units above the
        // source's local position.
        rt.localPosition = new Vector2(rt_now.localPosition.x, rt_now.localPosition.y + rt_now.sizeDelta.y / 2);
        rt.sizeDelta = rt_now.sizeDelta;
 
        var spread_img = obj.AddComponent<Image> ();
        spread_img.sprite = img.GetComponent<Image> ().sprite;
        obj.transform.DOScale (scale, del_time);
        spread_img.DOFade (0f, del_time);
        spread_img.raycastTarget = false;
        UnityEngine.Object.Destroy (obj, del_time);
        obj = null;
    }

    public static void DoFadeFromTo(this Image img,float from,float to,float time) {
        // Alpha is forced to from first, so the fade always starts there whatever the current
        // alpha is.
        img.color = new UnityEngine.Color(img.color.r,img.color.g,img.color.b,from);
        img.DOFade(to,time);
    }

    public static void SetAlpha(this Image img,float a) {
        img.color = new UnityEngine.Color(img.color.r,img.color.g,img.color.b,a);
    }


}
