/*
 * Runs floating-number popups on TextMeshPro labels: each effect sets an optional size and a
 * color, then combines move, scale and fade tweens that end together. SetText abbreviates large
 * values with units that step every four digits.
 */
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine;
using TMPro;
using Random = UnityEngine.Random;

public static class TextMeshProUGUIExtension {
    //奥に伸びて消える
    public static void MoveUp(this TextMeshProUGUI txt,Color color = new Color(),int font_size = 0, float move = 0.5f) {
        if(font_size != 0) txt.fontSize = font_size;
        txt.color = color;
        txt.transform.DOMoveY(move,0.8f).SetRelative();
        // Two yoyo loops of 0.1s pop the scale to 1.3 and back during the 0.8s rise; the 0.3s fade
        // starts at 0.5s, so it also ends at 0.8s.
        txt.transform.DOScale(1.3f,0.1f).SetLoops(2,LoopType.Yoyo);
        txt.DOFade(0f,0.3f).SetDelay(0.5f);


    }
    
    public static void ScaleUp(this TextMeshProUGUI txt,Color color = new Color(),int font_size = 0, float move = 0.5f) {
        if(font_size != 0) txt.fontSize = font_size;
        txt.color = color;
        txt.transform.DOScaleFromTo(1f,1.3f,0.8f,0f);
        txt.DOFade(0f,0.3f).SetDelay(0.5f);


    }

      public static void MoveJump(this TextMeshProUGUI txt,Color color = new Color(),int font_size = 0, float move = 0.5f) {
        if(font_size != 0) txt.fontSize = font_size;
        txt.color = color;
        // Makes one relative jump, 1 unit high, toward -0.5 on x over 0.7s while the scale shrinks
        // from 2 to 1; the fade also ends at 0.7s.
        txt.transform.DOJump(new Vector2(-0.5f,0),1f,1,0.7f).SetRelative();
        txt.transform.DOScaleFromTo(2f,1f,0.7f,0f);
        txt.DOFade(0f,0.3f).SetDelay(0.4f);


    }

    
    //起可数
    public static void SetText (this TextMeshProUGUI txt,decimal val,int font_size,string before= "") {
        string decimal_str = string.Empty;
        string num_str = string.Empty;
        txt.fontSize = font_size;
        if(val < 0) {
            txt.text = val.ToString();
            return;
        }

        num_str = val.ToString("0");

        if (num_str.Length >= 5) {
            string[] unit = {"", "万", "亿", "兆", "京" ,"垓","秭","穣","穣","溝","澗","正","載","極","恒河沙","阿僧祇","那由他","不可思議","無量大数"};
            var  unit_cnt =  num_str.Length - 1;
            var  mod_cnt =   (num_str.Length - 1) % 4 + 1;
            decimal_str = num_str.Substring(0,mod_cnt);
         
            // Only a single-digit leading group gets one decimal digit, drawn at three quarters of
            // the font size using integer math. At size 40, 12345 gives "1<size=30>.2</size>万",
            // while 123456 gives "12万".
            if (unit_cnt >= 4 && mod_cnt <= 1 ) {
                decimal_str = decimal_str + "<size=" + font_size * 3 / 4 +">."+ num_str.Substring (mod_cnt,1) + "</size>";
            }

            

            if (64 <= unit.Length) {
                decimal_str = "∞";
            } else {
                decimal_str +=  unit[unit_cnt / 4];
            }
            
        } else {
            decimal_str = num_str;
        }

        
        

        txt.text = before +  decimal_str;
    }

    
}
