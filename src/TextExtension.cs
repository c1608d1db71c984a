/*
 * Formats non-negative decimals with East Asian units that step every four digits, either
 * abbreviated or fully grouped, and runs DOTween scale and fade effects on UI Text. Negative
 * values skip formatting and show their plain ToString.
 */
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine;

public static class TextExtension {
    //起可数(数,小数点第2位まで)
     public static void SetText (this Text txt,decimal val, string before= "",string after = "") {
        string decimal_str = string.Empty;
        string num_str = string.Empty;

        if(val < 0) {
            txt.text = val.ToString();
            return;
        }

        // The "0" format rounds to a whole number, so fractions never reach the output.
        num_str = val.ToString("0");

        if (num_str.Length >= 5) {
            string[] unit = {"", "万", "亿", "兆", "京" ,"垓","秭","穣","穣","溝","澗","正","載","極","恒河沙","阿僧祇","那由他","不可思議","無量大数"};
            var  unit_cnt =  num_str.Length - 1;
            // mod_cnt is the digit count of the leading four-digit group. For 123456 there are 6
            // digits, so unit_cnt is 5 and mod_cnt is 2. The text becomes "12", then "12.34", then
            // gets unit[5/4] = "万", giving "12.34万".
            var  mod_cnt =   (num_str.Length - 1) % 4 + 1;
            decimal_str = num_str.Substring(0,mod_cnt);
         
            if (unit_cnt >= 4) {
                decimal_str = decimal_str + "." + num_str.Substring (mod_cnt,2);
            }

            

            if (unit.Length >= 20) {
                decimal_str = "∞";
            } else {
                decimal_str +=  unit[unit_cnt / 4];
            }
            
        } else {
            decimal_str = num_str;
        }

        txt.text = before + decimal_str + after;
    }

   
    //货币数值_小数点无限
      public static void SetTextGold (this Text txt,decimal val) {
        string decimal_str = string.Empty;
        string num_str = string.Empty;

        if(val < 0) {
            txt.text = val.ToString();
            return;
        }
        num_str = val.ToString("0");
        int count = 0;
        string[] unit = {"", "万", "亿", "兆", "京" ,"垓","秭","穣","穣","溝","澗","正","載","極","恒河沙","阿僧祇","那由他","不可思議","無量大数"};
        // Walks the digits right to left and prepends a unit before every fourth digit. For 123456
        // it builds "3456", then "万3456", and ends with "12万3456". Unit 0 is empty, so the lowest
        // group gets no suffix.
        for(var i = num_str.Length - 1; i >= 0; i--) {
            if(count % 4 == 0) {
                decimal_str =  unit[count / 4] + decimal_str;
            }
            decimal_str = num_str[i] + decimal_str;
            count ++;
           
        }
    

        txt.text = decimal_str;
    }
    public static void ScaleUp(this Text txt,float scale = 1.2f,float time = 1f) {
        txt.color = new Color(txt.color.r,txt.color.g,txt.color.b,1f); 

        Vector2 pos = txt.transform.position;
        Outline outline = null;
        if(txt.GetComponent<Outline>()) {
            outline =txt.GetComponent<Outline>();
            outline.effectColor = new Color(outline.effectColor.r,outline.effectColor.g,outline.effectColor.b,1f); 
        }


        // Relative scaling adds scale to the current size during the first half, and the fade runs
        // in the second half, so the text grows at full alpha and then vanishes.
        txt.transform.DOScale(scale,time/2).SetRelative();
        txt.DOFade(0f,time/2).SetDelay(time/2);

        if(outline != null) {
            outline.DOFade(0f,time/2).SetDelay(time/2);
        }

        // After the full time the text is emptied and the scale reset to one.
        DOVirtual.DelayedCall(time,() => {txt.text = string.Empty;});      
        DOVirtual.DelayedCall(time,() => {txt.transform.localScale = Vector2.one;});      
    }

    public static void SetTextScale(this Text txt,string str = "",float scale = 0f, float time = 0.2f) {
        txt.text = str;
        SetScale(txt,scale,time);
    }

    public static void SetScale(this Text txt,float scale = 1.1f, float time = 0.2f) {
        // Pops to scale and back to 1 in two equal steps; with SetTextScale's default of 0, the
        // text shrinks to nothing and regrows.
        txt.transform.DOScale(scale,time).OnComplete(() => {
            txt.transform.DOScale(1f,time);
        });
    }
}
