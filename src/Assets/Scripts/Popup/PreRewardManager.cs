// The codes of the attendance bonus rewards (PopupAttendance; the same codes as RewardType).
public class PreRewardManager
{
	public enum RewardType
	{
		GD = 100,
		Cherry = 200,
	}
}
