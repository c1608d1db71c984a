
/// <summary>
/// 保存値とシェアの種類
/// </summary>
public class ScriptPlayData
{
	// レビュー依頼（DBのREVIEW）
	public enum REVIEW
	{
		TODO = 0,	// まだ依頼できる
	}

	// シェアの種類（SocialManager.Twitter の type）
	public enum SNS
	{
		GACHA = SocialManager.TYPE_TWITTER_CHARA,	// ガチャで獲得したキャラ
		SKILL = SocialManager.TYPE_TWITTER_AD,		// 広告の代わりのシェア
	}
}
