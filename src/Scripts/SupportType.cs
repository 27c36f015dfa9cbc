// What PopupSupport.InvokeSuppot is told when a box over it closes: 1 = show the support animation again after a moment.
public class SupportType
{
	public const int eTicket = 1;
}
