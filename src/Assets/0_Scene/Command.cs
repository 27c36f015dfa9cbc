/// <summary>
/// CommandManager の送信待ちコマンド
/// </summary>
public class Command
{
    public string request;
    public string data;
    public CommandDelegate callback;
    public bool loadUI;
}
