/*
 * Extension helpers for Transform: they reset local or world placement and set single position
 * axes. DOTween wrappers snap to a start value before tweening to a target, and small looping, pop
 * and jump animations are included.
 */
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

public static class TransformExtension {
    public static void Reset (this Transform transform, bool isLocal = false) {
        if (isLocal) {
            // ローカルリセット
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            transform.localScale = Vector3.one;
        } else {
            // ワールドリセット
            transform.position = Vector3.zero;
            transform.rotation = Quaternion.identity;
            // Dividing the local scale by the lossy scale brings the world scale to about one; a
            // zero lossy component yields infinity or NaN.
            transform.localScale = new Vector3 (
                transform.localScale.x / transform.lossyScale.x,
                transform.localScale.y / transform.lossyScale.y,
                transform.localScale.z / transform.lossyScale.z
            );
        }
    }

    //PositionSet
    public static void SetPos (this Transform me, Vector2 val) {
        me.transform.position = val;
    }

    public static void SetPosX (this Transform me, float val) {
        // Going through a Vector2 drops z, so writing pos back sets world z to zero; the other
        // Vector2-based setters below do the same.
        Vector2 pos = me.transform.position;
        pos.x  = val;
        me.transform.position = pos;
    }

    public static void SetPosY (this Transform me, float val) {
        Vector2 pos = me.transform.position;
        pos.y  = val;
        me.transform.position = pos;
    }
    
    public static void SetPosXY (this Transform me, float val,float val2) {
        Vector2 pos = me.transform.position;
        pos.x  = val;
        pos.y = val2;
        me.transform.position = pos;
    }

    //LocalPositionSet
    public static void SetLocalPosX (this Transform me, float val) {
        Vector2 pos = me.transform.localPosition;
        pos.x  = val;
        me.transform.localPosition = pos;
    }

    public static void SetLocalPosY (this Transform me, float val) {
        Vector2 pos = me.transform.localPosition;
        pos.y  = val;
        me.transform.localPosition = pos;
    }
    
    public static void SetLocalPosXY (this Transform me, float val,float val2) {
        Vector2 pos = me.transform.localPosition;
        pos.x  = val;
        pos.y = val2;
        me.transform.localPosition = pos;
    }

    public static Tweener  DOLocalMoveFromX (this Transform me,float from,float time,float delay = 0) {
        // Stores the current x first, then jumps to from and tweens back, so the object animates
        // into the place it already held.
        var now_pos = me.transform.localPosition.x;
        me.transform.SetLocalPosX(from);
        return me.transform.DOLocalMoveX(now_pos,time).SetDelay(delay);
    }

    public static Tweener  DOLocalMoveFromY (this Transform me,float from,float time,float delay = 0) {
        var now_pos = me.transform.localPosition.y;
        me.transform.SetLocalPosY(from);
        return me.transform.DOLocalMoveY(now_pos,time).SetDelay(delay);
    }

    public static Tweener  DOLocalMoveFromToX (this Transform me,float from,float to,float time,float delay = 0) {
        // The position is built from a Vector2, so local z becomes zero before the tween.
        me.transform.localPosition = new Vector2(from,me.transform.localPosition.y);
        return me.transform.DOLocalMoveX(to,time).SetDelay(delay);
    }

    public static Tweener  DOLocalMoveFromToY (this Transform me,float from,float to,float time,float delay = 0) {
        me.transform.localPosition = new Vector2(me.transform.localPosition.x,from);
        return me.transform.DOLocalMoveY(to,time).SetDelay(delay);
    }

    public static Tweener DOScaleFromTo(this Transform me,float from,float to,float time,float delay = 0) {
        // The Vector2 sets the z scale to zero; the DOScale tween then moves all three axes toward
        // to.
        me.transform.localScale = new Vector2(from,from);
        return me.transform.DOScale(to,time).SetDelay(delay);
    }
    
    public static Tweener DOScaleFromToX(this Transform me,float from,float to,float time,float delay = 0) {
        me.transform.localScale = new Vector2(from,me.transform.localScale.y);
        return me.transform.DOScaleX(to,time).SetDelay(delay);
    }

    public static void DoRotateLoop(this Transform me,float z = 2f,float time = 2f) {
        // Offsets by +z at once, then tweens to an absolute -z and yoyos forever. From zero
        // rotation with z = 2, it swings between 2 and -2 degrees.
        me.transform.Rotate(new Vector3(0,0,z));
        me.transform.DORotate(new Vector3(0,0,-z),time).SetLoops(-1,LoopType.Yoyo).SetEase(Ease.Linear);
    }

    public static void DoScaleUpDown(this Transform me,float scale = 1.2f) {
        // Starts from zero scale, overshoots to scale, then settles at 1 whatever the earlier
        // scale was.
        me.transform.DOScaleFromTo(0,scale,0.2f).OnComplete(() => me.transform.DOScale(1f,0.2f));
    }

    public static void DoScaleUpDownNow(this Transform me,float scale = 1.2f) {
        Vector3 now_scale = me.transform.localScale;
        // Captures the current scale so the pop returns to it; with the default 1.2, a scale of 2
        // goes to 2.4 and back.
        me.transform.DOScale(now_scale * scale,0.2f).OnComplete(() => me.transform.DOScale(now_scale,0.2f));
    }

    public static Tweener Jump(this Transform me, float power = 30,float x = 1.2f,float y = 0.8f) {
        // The squash to x by y (z zero) and back takes 0.2s. The rise of power units starts 0.1s
        // in and returns by 0.5s. Only the move tween is returned.
        me.DOScale(new Vector3(x, y), 0.1f).SetLoops(2, LoopType.Yoyo);
        return me.DOLocalMoveY(power, 0.2f).SetRelative().SetLoops(2, LoopType.Yoyo).SetDelay(0.1f);
    }
}
