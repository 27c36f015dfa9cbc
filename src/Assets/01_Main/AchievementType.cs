// Museum mission types (XML_Piece._type) checked outside the stage.
public class AchievementType
{
	public const int eGet_Summons = (int)StoryBookMissionType.SummonCount;
}
