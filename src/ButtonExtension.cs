/*
 * Extension methods that grey out a disabled button and play short scale pulses when a button is
 * pressed.
 */
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine;

public static class ButtonExtension {
    // 有効・無効（無効のときはグレー）
    public static void SetEnable (this Button btn, bool enable = true) {
        btn.interactable = enable;
        Image img = btn.GetComponent<Image> ();
        if (img != null) {
            // The Image colour multiplies its sprite, so white shows it unchanged and gray dims
            // it; a button without an Image only changes interactable.
            img.color = enable ? Color.white : Color.gray;
        }
    }

    // レベルアップボタンを押した時の凹み
    public static void LevelUp (this Button btn) {
        btn.transform.localScale = Vector2.one;
        // Resetting the scale first makes each press start from full size; two Yoyo loops shrink
        // the button to 0.9 and bring it back, 0.1 seconds in all.
        btn.transform.DOScale (0.9f, 0.05f).SetLoops (2, LoopType.Yoyo);
    }

    // スキルボタンを押した時のポップ
    public static void Push (this Button btn, float scale) {
        btn.transform.DOScale (scale, 0.1f).SetLoops (2, LoopType.Yoyo);
    }
}
