/// <summary>
/// 出席簿 (getattendbook.php)
/// </summary>
public class AttendCheck_DayData
{
    public int check;
    public int continued;
    public int rwd;
    public int rwdcnt;
}

public class AttendCheck_RewardData
{
    public int rwd;
    public int rwdcnt;
}

public class AttendCheck_BonusData
{
    public int crwd;
    public int crwdcnt;
}
