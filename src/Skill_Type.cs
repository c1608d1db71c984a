
// スキルの種類
public enum Skill_Type
{
	Skill_Type_Normal = SkillManager.SKILL_TAP,	// タップスキル
}
