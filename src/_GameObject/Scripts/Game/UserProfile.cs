/// <summary>
/// LINE のプロフィールとランキングのスコア
/// </summary>
public class UserProfile
{
    public long _memberNo;
    public string _mid;
    public string _displayName;
    public string _photoURL;
    public GameScore _score;
    public GameScore _totalScore;
    public bool _temp;
}
