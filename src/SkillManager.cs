/*
 * Holds the eight skills' levels and attack values, plays the skill cut-ins and effects, and runs
 * the knife-flick game of SKILL_SAKUYA. Awake builds skill_list through Init; each SkillData
 * constructor reads its saved level from DataBaseManager and enables its button, and AddLevel and
 * ResetLevel write levels back. Skill ids index skill_list and script_skill_list directly, while
 * button_list uses id minus one because SKILL_TAP has no button. For SKILL_SAKUYA, OnUseSkill
 * shows one arrow, OnFlick damages the enemy when a flick matches a visible arrow and then shows
 * another, and OnEndSkill hides them all.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;
using Random = UnityEngine.Random;

public class SkillManager : SingletonMonoBehaviour<SkillManager>
{
    /// <summary>
    /// Skill buttons indexed by skill id minus one, so index 0 belongs to SKILL_MARISA.
    /// </summary>
    public ScriptSkillButton[] button_list;
    /// <summary>
    /// Arrow images in ARROW_ constant order; OnFlick indexes them by those constants, so the array
    /// needs at least ARROW_MAX entries in that order.
    /// </summary>
    public GameObject[] image_arrow;

    /// <summary>
    /// ARROW_NONE marks no matched direction; the others index image_arrow and arrow_move, going
    /// counter-clockwise from down-left.
    /// </summary>
    const int ARROW_NONE = -1;
    const int ARROW_DOWN_LEFT = 0;
    const int ARROW_DOWN = 1;
    const int ARROW_DOWN_RIGHT = 2;
    const int ARROW_RIGHT = 3;
    const int ARROW_UP_RIGHT = 4;
    const int ARROW_UP = 5;
    const int ARROW_UP_LEFT = 6;
    const int ARROW_LEFT = 7;
    const int ARROW_MAX = 8;

    /// <summary>
    /// Most recent cut-in taken from the prefab pool; OnUseSkill checks whether it is still active
    /// before taking another.
    /// </summary>
    private GameObject cutin;

    /// <summary>
    /// Distance a hit arrow's copy flies in OnFlick; Init sets it to twenty times the bob offset,
    /// e.g. (-400, -400) for ARROW_DOWN_LEFT.
    /// </summary>
    private Vector2[] arrow_move = new Vector2[ARROW_MAX];

    /// <summary>
    /// スキルデータ
    /// </summary>
    public class SkillData{
        private int skill;
        private int level;
        /// <summary>
        /// Cached CalcAtk(level), recomputed in every method that changes level, so GetAtk does no
        /// calculation.
        /// </summary>
        private decimal atk;
        private string title;
        private string note;
        private Sprite sprite;
        /// <summary>
        /// Value returned by GetUnlock; Init passes 1 for SKILL_TAP rising to 250 for SKILL_YOUMU.
        /// </summary>
        private int unlock;

        public SkillData(int skill, int level, string title, string note, Sprite sprite, int unlock){
            // skill must be set before atk because CalcAtk switches on this field; with the
            // default 0 it would use the SKILL_TAP formula.
            this.skill = skill;
            this.level = level;
            this.atk = CalcAtk(level);
            this.title = title;
            this.note = note;
            this.sprite = sprite;
            this.unlock = unlock;

            // A skill with a saved level above zero gets button skill - 1 enabled; this calls back
            // into SkillManager.Instance, so Instance must already resolve while Init runs.
            if((skill != SKILL_TAP) && (level > 0)){
                SkillManager.Instance.SetButtonEnable(skill - 1);
            }
        }

        public int GetSkill(){
            return skill;
        }
        public int GetLevel(){
            return level;
        }
        public decimal GetAtk(){
            return atk;
        }
        public string GetTitle(){
            return title;
        }
        public string GetNote(){
            return note;
        }
        public Sprite GetSprite(){
            return sprite;
        }
        public int GetUnlock(){
            return unlock;
        }
        public void AddLevel(int val){
            // The new level is saved to DataBaseManager at once.
            level += val;
            atk = CalcAtk(level);
            DataBaseManager.Instance.SetSkill(skill, level);
        }
        public void ResetLevel(int val){
            // val is not used; SKILL_TAP returns to level 1 (atk 1), every other skill to level 0
            // (atk 0).
            level = (skill != SKILL_TAP) ? 0 : 1;
            atk = CalcAtk(level);
            DataBaseManager.Instance.SetSkill(skill, level);
        }
        /// <summary>
        /// Returns the floored attack for level val by this skill's formula without touching the
        /// stored level, which lets GetAtkPlus preview other levels; an id not in the switch gives
        /// 0.
        /// </summary>
        public decimal CalcAtk(int val){
            decimal result = 0;

            switch(skill){
                case SKILL_TAP:
                    // Level 1 gives 0 + 1.03, floored to 1; level 100 gives 99 + about 19.22,
                    // floored to 118.
                    result = (val - 1) + (decimal)Mathf.Pow(1.03f, val);
                    break;
                case SKILL_MARISA:
                    // Level 1 gives 10060, level 10 gives 10600; level 0 gives 0.
                    result = (val == 0) ? 0 : 10000 + val * 60;
                    break;
                case SKILL_SAKUYA:
                    // Level 1 gives 1006; level 0 gives 0.
                    result = (val == 0) ? 0 : 1000 + val * 6;
                    break;
                case SKILL_MEIRIN:
                    result = 0;
                    if(val != 0){
                        result = 5000;
                        // Level 1 skips the per-level term, so levels 0 to 3 give 0, 5000, 5060,
                        // 5090.
                        result += (val == 1) ? 0 : val * 30;
                    }
                    break;
                case SKILL_AYA:
                    result = 0;
                    // Each level closes 1/500 of the remaining gap to 7366 in decimal arithmetic,
                    // so the bonus climbs toward 7366 without reaching it, and the loop runs once
                    // per level. Level 1: 7366 / 500 = 14.732, plus 1000, floored to 1014; level 2
                    // adds 14.702536, giving 1029.
                    for(var i = 0; i < val; i++){
                        result += (7366 - result) / 500;
                    }
                    if(val != 0){
                        result += 1000;
                    }
                    break;
                case SKILL_TEI:
                    result = 0;
                    // Same curve as SKILL_AYA with limit 4736 and base 500: level 1 gives 9.472 +
                    // 500, floored to 509.
                    for(var i = 0; i < val; i++){
                        result += (4736 - result) / 500;
                    }
                    if(val != 0){
                        result += 500;
                    }
                    break;
                case SKILL_NAZU:
                    // SKILL_NAZU and SKILL_YOUMU give the same values as SKILL_MEIRIN.
                    result = 0;
                    if(val != 0){
                        result = 5000;
                        result += (val == 1) ? 0 : val * 30;
                    }
                    break;
                case SKILL_YOUMU:
                    result = 0;
                    if(val != 0){
                        result = 5000;
                        result += (val == 1) ? 0 : val * 30;
                    }
                    break;
            }

            // Flooring here makes every stored atk a whole number.
            result = decimal.Floor(result);

            return result;
        }
    }

    /// <summary>
    /// One entry per skill, added by Init in id order so that skill_list[id] is that skill.
    /// </summary>
    private List<SkillData> skill_list = new List<SkillData>();
    /// <summary>
    /// Per-skill objects indexed by skill id; Unlock reads entries 1 to skill_list.Count - 1, so
    /// eight entries are needed.
    /// </summary>
    public ScriptSkill[] script_skill_list;

    /// <summary>
    /// Skill ids: they index skill_list and script_skill_list, and id - 1 indexes button_list.
    /// </summary>
    public const int SKILL_TAP = 0;
    public const int SKILL_MARISA = 1;
    public const int SKILL_SAKUYA = 2;
    public const int SKILL_MEIRIN = 3;
    public const int SKILL_AYA = 4;
    public const int SKILL_TEI = 5;
    public const int SKILL_NAZU = 6;
    public const int SKILL_YOUMU = 7;

    void Awake(){
        // The duplicate check comes before Init, so a second manager removes itself without
        // rebuilding the skill list and arrow tweens.
        if(this != Instance){
            Destroy(this);
            return;
        }

        Init();

        // Keeps this manager alive across scene loads, so later scenes reuse it and its
        // skill_list.
        DontDestroyOnLoad(this.gameObject);
    }

    /// <summary>
    /// 初期化
    /// </summary>
    void Init(){
        // Clearing first keeps one entry per id if Init runs again.
        skill_list.Clear();
        // Entries must stay in SKILL_ id order, since every accessor indexes skill_list by id.
        skill_list.Add(new SkillData(SKILL_TAP,    SingletonMonoBehaviour<DataBaseManager>.Instance.GetSkill(SKILL_TAP),    "梦想封印",      "点击造成伤害(3倍/3%)",                              CommonManager.Instance.GetSprite("Image/tohosd_16", "tohosd_16_0"), 1));
        skill_list.Add(new SkillData(SKILL_MARISA, SingletonMonoBehaviour<DataBaseManager>.Instance.GetSkill(SKILL_MARISA), "极限火花",      "单次大伤害",                                        CommonManager.Instance.GetSprite("Image/tohosd_16", "tohosd_16_1"), 10));
        skill_list.Add(new SkillData(SKILL_SAKUYA, SingletonMonoBehaviour<DataBaseManager>.Instance.GetSkill(SKILL_SAKUYA), "THE\nWORLD",   "15秒内划动小刀造成伤害",                            CommonManager.Instance.GetSprite("Image/tohosd_16", "tohosd_16_2"), 20));
        skill_list.Add(new SkillData(SKILL_MEIRIN, SingletonMonoBehaviour<DataBaseManager>.Instance.GetSkill(SKILL_MEIRIN), "彩光乱舞",      "30秒内同伴攻击力UP",                                CommonManager.Instance.GetSprite("Image/tohosd_16", "tohosd_16_3"), 50));
        skill_list.Add(new SkillData(SKILL_AYA,    SingletonMonoBehaviour<DataBaseManager>.Instance.GetSkill(SKILL_AYA),    "风神少女",      "45秒内同伴攻击速度UP",                              CommonManager.Instance.GetSprite("Image/tohosd_16", "tohosd_16_4"), 100));
        skill_list.Add(new SkillData(SKILL_TEI,    SingletonMonoBehaviour<DataBaseManager>.Instance.GetSkill(SKILL_TEI),    "开运大纹",      "60秒内会心率UP",                                    CommonManager.Instance.GetSprite("Image/tohosd_16", "tohosd_16_5"), 150));
        skill_list.Add(new SkillData(SKILL_NAZU,   SingletonMonoBehaviour<DataBaseManager>.Instance.GetSkill(SKILL_NAZU),   "Gold\nRush", "75秒内金币获取量UP",                                 CommonManager.Instance.GetSprite("Image/tohosd_16", "tohosd_16_6"), 200));
        skill_list.Add(new SkillData(SKILL_YOUMU,  SingletonMonoBehaviour<DataBaseManager>.Instance.GetSkill(SKILL_YOUMU),  "未来\n永劫斩", "90秒内点击攻击力UP",                                 CommonManager.Instance.GetSprite("Image/tohosd_16", "tohosd_16_7"), 250));

        // Each arrow bobs by its offset vector, whose components are 0 or ±20; the first value
        // matches ARROW_DOWN_LEFT.
        int px = 20;
        Vector2 arrow = new Vector2(-px, -px);
        float time = 0.5f;

        for(var i = 0; i < image_arrow.Length; i++){
            // An index past ARROW_LEFT matches no case and reuses the previous offset.
            switch(i){
            case ARROW_DOWN_LEFT:
                arrow = new Vector2(-px, -px);
                break;
            case ARROW_DOWN:
                arrow = new Vector2(0, -px);
                break;
            case ARROW_DOWN_RIGHT:
                arrow = new Vector2(px, -px);
                break;
            case ARROW_RIGHT:
                arrow = new Vector2(px, 0);
                break;
            case ARROW_UP_RIGHT:
                arrow = new Vector2(px, px);
                break;
            case ARROW_UP:
                arrow = new Vector2(0, px);
                break;
            case ARROW_UP_LEFT:
                arrow = new Vector2(-px, px);
                break;
            case ARROW_LEFT:
                arrow = new Vector2(-px, 0);
                break;
            }

            arrow_move[i] = arrow * 20;

            // Relative yoyo tween with infinite loops: the arrow moves by its offset over 0.5 s,
            // comes back, and repeats.
            image_arrow[i].transform.DOLocalMove(arrow, time).SetRelative(true).SetLoops(-1, LoopType.Yoyo);
            // Arrows start hidden; OnUseSkill and OnFlick each show one.
            image_arrow[i].gameObject.SetActive(false);
        }

        for(var i = 0; i < script_skill_list.Length; i++){
            // Script skills are initialised once skill_list is filled, and Unlock runs last.
            script_skill_list[i].Init();
        }

        // Unlock skill buttons
        Unlock();
    }

    /// <summary>
    /// スキル使用可能かどうかを返す
    /// </summary>
    /// <param name="val">スキル番号</param>
    public bool GetSkill(int val){
        // val is a skill id from 1 up and maps to button val - 1; SKILL_TAP (0) would index -1.
        return button_list[val - 1].GetSkill();
    }

    /// <summary>
    /// スキルを使用する
    /// </summary>
    /// <param name="val">スキル番号</param>
    public void OnUseSkill(int val){
        // If the previous cut-in is still active, a new one is taken, the old one is moved to
        // local y 2000, and the field then points at the new one.
        if((cutin != null) && cutin.activeSelf){
            GameObject ins = PrefabPoolManager.Instance.GetPrefab("Prefab/Cutin", Vector2.zero, 0f);
            cutin.transform.SetLocalPosY(2000);
            cutin = ins;
        }
        else{
            cutin = PrefabPoolManager.Instance.GetPrefab("Prefab/Cutin",Vector2.zero,0);
        }

        // worldPositionStays false keeps the prefab's local layout under the FR canvas, and
        // SetAsLastSibling draws it above the canvas's other children.
        cutin.transform.SetParent(PlayManager.Instance.GetFRCanvas().transform, false);
        cutin.transform.SetAsLastSibling();
        cutin.GetComponent<ScriptCutin>().SetData(val);

        // 効果音再生
        AudioManager.Instance.PlaySE("se_cutin", 0);

        // Each DelayedCall passes true to ignore Time.timeScale, so effects fire on real-time
        // delays. SKILL_TAP and unknown ids get only the cut-in and its sound.
        switch(val){
            case SKILL_MARISA:
                {
                    PrefabPoolManager.Instance.GetPrefab("Prefab/thander_lv5", Vector2.zero, 5f).transform.rotation = Quaternion.Euler(0,0,-90);

                    AudioManager.Instance.PlayVOICE("voice_marisa", 0);
                    DOVirtual.DelayedCall(1f, () => {
                        AudioManager.Instance.PlaySE("se_masterspark", 0);
                    },true);
                    DOVirtual.DelayedCall(1.2f, () => {
                        AudioManager.Instance.PlaySE("se_masterspark2", 0);
                    },true);
                    DOVirtual.DelayedCall(1.3f, () => {
                        // Damage is read when the call fires 1.3 s later, as skill atk times tap
                        // atk over 100, e.g. 10060 * 10 / 100 = 1006.
                        PlayManager.Instance.DamageEnemy((GetAtk(SKILL_MARISA) * GetAtk(SKILL_TAP)) / 100, new Vector2(-0.3f,0f), true, true);
                    },true);
                }
                break;
            case SKILL_SAKUYA:
                {
                    // Picks the first arrow; the delayed calls below capture no. ARROW_NONE goes
                    // in the third argument, where OnFlick passes the arrow just hit.
                    int no = CommonManager.Instance.GetRandomRange(0, ARROW_MAX - 1, ARROW_NONE);

                    // 音声再生
                    AudioManager.Instance.PlayVOICE("voice_sakuya", 0);

                    DOVirtual.DelayedCall(0.9f, () => {
                        image_arrow[no].gameObject.SetActive(true);
                    },true);
                    DOVirtual.DelayedCall(0.9f, () => {
                        // The arrow is activated at the same 0.9 s delay and pops in by scaling
                        // from 0 to 1 over 0.2 s.
                        image_arrow[no].transform.DOScaleFromTo(0,1,0.2f,0);
                    },true);
                    DOVirtual.DelayedCall(0.9f, () => {
                        PrefabPoolManager.Instance.GetPrefab("Prefab/timeMagicStop", new Vector2(-1.4f, 0f), 14);
                    },true);
                    DOVirtual.DelayedCall(0.9f, () => {
                        AudioManager.Instance.PlaySE("se_sakuya", 0);
                    },true);
                }
                break;
            case SKILL_MEIRIN:
                {
                    // This case and the ones after it only play voice, effect prefabs and sound;
                    // this method changes no values for them.
                    AudioManager.Instance.PlayVOICE("voice_meirin", 0);
                    DOVirtual.DelayedCall(0.9f, () => {
                        PrefabPoolManager.Instance.GetPrefab("Prefab/2D_Buff_01",new Vector2(1.5f, 0f),3);
                    },true);
                    DOVirtual.DelayedCall(0.9f, () => {
                        AudioManager.Instance.PlaySE("se_meirin", 0);
                    },true);
                }
                break;
            case SKILL_AYA:
                {
                    AudioManager.Instance.PlayVOICE("voice_aya", 0);
                    DOVirtual.DelayedCall(0.9f, () => {
                        PrefabPoolManager.Instance.GetPrefab("Prefab/2D_BoostSpeed_01",new Vector2(1.5f, 0f),5);
                    },true);
                    DOVirtual.DelayedCall(0.9f, () => {
                        PrefabPoolManager.Instance.GetPrefab("Prefab/Heal6", new Vector2(1.5f, -3f),3);
                    },true);
                    DOVirtual.DelayedCall(0.9f, () => {
                        AudioManager.Instance.PlaySE("se_aya", 0);
                    },true);
                }
                break;
            case SKILL_TEI:
                {
                    AudioManager.Instance.PlayVOICE("voice_tei", 0);
                    DOVirtual.DelayedCall(0.9f, () => {
                        PrefabPoolManager.Instance.GetPrefab("Prefab/2D_Recovery_01",new Vector2(1.5f, 0f),3);
                    },true);
                    DOVirtual.DelayedCall(0.9f, () => {
                        AudioManager.Instance.PlaySE("se_tei", 0);
                    },true);
                }
                break;
            case SKILL_NAZU:
                {
                    AudioManager.Instance.PlayVOICE("voice_nazu", 0);
                    DOVirtual.DelayedCall(0.9f, () => {
                        PrefabPoolManager.Instance.GetPrefab("Prefab/2D_Buff_03",new Vector2(1.5f, -2.5f),3);
                    },true);
                    DOVirtual.DelayedCall(0.9f, () => {
                        PrefabPoolManager.Instance.GetPrefab("Prefab/Coin_01", new Vector2(1.5f, 2f),2);
                    },true);
                    DOVirtual.DelayedCall(0.9f, () => {
                        AudioManager.Instance.PlaySE("se_nazu", 0);
                    },true);
                }
                break;
            case SKILL_YOUMU:
                {
                    AudioManager.Instance.PlayVOICE("voice_youmu", 0);
                    DOVirtual.DelayedCall(0.9f, () => {
                        PrefabPoolManager.Instance.GetPrefab("Prefab/2D_BoostAttack_01",Vector2.zero,5);
                    },true);
                    DOVirtual.DelayedCall(0.9f, () => {
                        PrefabPoolManager.Instance.GetPrefab("Prefab/2D_Charge_03", Vector2.zero,5).transform.rotation = Quaternion.Euler(-45, 0, 0);
                    },true);
                    DOVirtual.DelayedCall(0.9f, () => {
                        AudioManager.Instance.PlaySE("se_youmu", 0);
                    },true);
                }
                break;
        }
    }

    /// <summary>
    /// スキルを使用終了する
    /// </summary>
    /// <param name="val">スキル番号</param>
    public void OnEndSkill(int val){
        // Only SKILL_SAKUYA has cleanup: every arrow is hidden, so later flicks find nothing to
        // match. Other ids do nothing.
        switch(val){
            case SKILL_SAKUYA:
                for(var i = 0; i < image_arrow.Length; i++){
                    image_arrow[i].gameObject.SetActive(false);
                }
                break;
        }
    }

    /// <summary>
    /// 次ループで使うため、スキルボタンをクールタイム状態にする
    /// </summary>
    public void SkillButtonReset(){
        for(var i = 0; i < button_list.Length; i++){
            button_list[i].SkillReset();
        }
    }

    /// <summary>
    /// スキルが使えるかどうかを返す
    /// </summary>
    public bool GetUse(){
        // Returns true as soon as any button reports GetSkill or GetCool; an empty button_list
        // gives false.
        for(var i = 0; i < button_list.Length; i++){
            if(button_list[i].GetSkill() || button_list[i].GetCool())
                return true;
        }

        return false;
    }

    /// <summary>
    /// スキルボタンを解放する
    /// </summary>
    /// <param name="val">スキル番号</param>
    public void SetButtonEnable(int val){
        // val is a button index, not a skill id; the SkillData constructor passes skill - 1.
        button_list[val].Init(true);
    }

    /// <summary>
    /// 開始時解放するスキルを解放する
    /// </summary>
    public void Unlock(){
        // The loop bound is skill_list.Count and index 0 is skipped, so entries 1 to 7 are
        // unlocked and the SKILL_TAP entry is not.
        for(int i = 0; i < skill_list.Count; i++){
            if(i == SKILL_TAP)
                continue;

            script_skill_list[i].Unlock();
        }
    }

    private void OnEnable(){
        // The handler is added while enabled, and OnDisable removes it, so a disabled manager
        // ignores flicks.
        TouchManager.Instance.FlickComplete += OnFlick;
    }

    private void OnDisable(){
        // 終了時はTouchManagerが先に破棄されていることがある
        if(TouchManager.Instance != null){
            TouchManager.Instance.FlickComplete -= OnFlick;
        }
    }

    /// <summary>
    /// フリック完了時
    /// </summary>
    private void OnFlick(object sender, FlickEventArgs e){
        // Flicks count only while the SKILL_SAKUYA button reports its skill active.
        if(!GetSkill(SKILL_SAKUYA)){
            return;
        }

        int arrow_state = ARROW_NONE;
        // The ranges treat DirectionR as degrees from -180 to 180, with 0 pointing right and 90
        // up. Diagonal and straight ranges overlap, and each test also needs its arrow visible, so
        // the first visible arrow whose range holds the angle wins. For example, -100 picks
        // ARROW_DOWN_LEFT if that arrow is shown, otherwise ARROW_DOWN.
        float val = e.DirectionR;

        // Left wraps across ±180, so it tests two half-ranges.
        if(image_arrow[ARROW_LEFT].gameObject.activeSelf && ((135 <= val) || (val <= -135))){
            arrow_state = ARROW_LEFT;
        }
        else if(image_arrow[ARROW_DOWN_LEFT].gameObject.activeSelf && (-180 <= val) && (val <= -90)){
            arrow_state = ARROW_DOWN_LEFT;
        }
        else if(image_arrow[ARROW_DOWN].gameObject.activeSelf && (-135 <= val) && (val <= -45)){
            arrow_state = ARROW_DOWN;
        }
        else if(image_arrow[ARROW_DOWN_RIGHT].gameObject.activeSelf && (-90 <= val) && (val <= 0)){
            arrow_state = ARROW_DOWN_RIGHT;
        }
        else if(image_arrow[ARROW_RIGHT].gameObject.activeSelf && (-45 <= val) && (val <= 45)){
            arrow_state = ARROW_RIGHT;
        }
        else if(image_arrow[ARROW_UP_RIGHT].gameObject.activeSelf && (0 <= val) && (val <= 90)){
            arrow_state = ARROW_UP_RIGHT;
        }
        else if(image_arrow[ARROW_UP].gameObject.activeSelf && (45 <= val) && (val <= 135)){
            arrow_state = ARROW_UP;
        }
        else if(image_arrow[ARROW_UP_LEFT].gameObject.activeSelf && (90 <= val) && (val <= 180)){
            arrow_state = ARROW_UP_LEFT;
        }

        if((arrow_state != ARROW_NONE) && image_arrow[arrow_state].gameObject.activeSelf){
            AudioManager.Instance.PlaySE("se_knife", 0);

            PrefabPoolManager.Instance.GetPrefab("Prefab/2D_DarkHit_01", new Vector2(-1.5f, 0f), 2);

            // A copy flies off under the same parent while the original is hidden, so the original
            // stays in image_arrow for reuse.
            GameObject ins = Instantiate(image_arrow[arrow_state]);
            ins.transform.SetParent(image_arrow[arrow_state].transform.parent.transform, false);

            // Moves the copy by arrow_move, e.g. (400, 0) for ARROW_RIGHT, over 0.3 s, then
            // destroys it.
            ins.transform.DOLocalMove(arrow_move[arrow_state], 0.3f).SetRelative(true).OnComplete(() => {
                Destroy(ins);
            });

            image_arrow[arrow_state].gameObject.SetActive(false);

            // Picks the next arrow, passing the one just hit as the third argument, and shows it
            // with the same scale-in as OnUseSkill.
            int no = CommonManager.Instance.GetRandomRange(0, ARROW_MAX - 1, arrow_state);

            image_arrow[no].gameObject.SetActive(true);
            image_arrow[no].transform.DOScaleFromTo(0,1,0.2f,0);

            // Each hit deals skill atk times tap atk over 100, e.g. 1006 * 10 / 100 = 100.6 at
            // SKILL_SAKUYA level 1 with tap atk 10.
            PlayManager.Instance.DamageEnemy((GetAtk(SKILL_SAKUYA) * GetAtk(SKILL_TAP)) / 100, new Vector2(-1.5f, 0f), true, true);
        }
    }

    /// <summary>
    /// ダミースキル情報の更新
    /// </summary>
    public void UpdateScriptSkill(){
        // Refreshes every script skill, then calls PlayManager.UpdateTap.
        for(int i = 0; i < script_skill_list.Length; i++){
            script_skill_list[i].UpdateData();
        }
        PlayManager.Instance.UpdateTap();
    }

    /// <summary>
    /// スキルデータを初期化
    /// </summary>
    public void SkillReset(){
        for(var i = 0; i < skill_list.Count; i++){
            // ResetLevel ignores the index passed; each skill drops to its base level and the
            // reset is saved at once.
            skill_list[i].ResetLevel(i);
        }
        // Script skills and buttons are reinitialised after the levels drop, and every button gets
        // Init(false).
        for(int i = 0; i < script_skill_list.Length; i++){
            script_skill_list[i].Init();
        }
        for(var i = 0; i < button_list.Length; i++){
            button_list[i].Init(false);
        }
    }

    /// <summary>
    /// スキルのレベルを取得
    /// </summary>
    public int GetLevel(int val){
        // This accessor and the ones below index skill_list by skill id, so val must be 0 to 7.
        return skill_list[val].GetLevel();
    }
    /// <summary>
    /// スキルのATKを取得
    /// </summary>
    public decimal GetAtk(int val){
        return skill_list[val].GetAtk();
    }
    /// <summary>
    /// スキル名を取得
    /// </summary>
    public string GetTitle(int val){
        return skill_list[val].GetTitle();
    }
    /// <summary>
    /// スキルメモを取得
    /// </summary>
    public string GetNote(int val){
        return skill_list[val].GetNote();
    }
    /// <summary>
    /// スキルの画像を取得
    /// </summary>
    public Sprite GetSprite(int val){
        return skill_list[val].GetSprite();
    }
    /// <summary>
    /// スキルの解放条件を取得
    /// </summary>
    public int GetUnlock(int val){
        return skill_list[val].GetUnlock();
    }
    /// <summary>
    /// 1つ上がった時にスキルのATKがどれだけ上がるか
    /// </summary>
    public decimal GetAtkPlus(int val, int level){
        // Returns atk at the current level plus level, minus the current atk. SKILL_MARISA at
        // level 1 with level 1 gives 10120 - 10060 = 60, and SKILL_MEIRIN at level 0 gives 5000.
        // CalcAtk already floors, so the extra floors leave whole numbers as they are.
        decimal ret = skill_list[val].CalcAtk(skill_list[val].GetLevel() + level);
        ret = decimal.Floor(ret);
        ret -= decimal.Floor(skill_list[val].GetAtk());

        return ret;
    }

    /// <summary>
    /// スキルレベルを追加
    /// </summary>
    public void AddLevel(int type, int val){
        // type is a skill id; SkillData.AddLevel saves the new level.
        skill_list[type].AddLevel(val);
    }
}
