/*
 * Holds three connection flags. By default EnabledGrouping and UseFlexibleDuctForBox are true, and
 * EnabledInversionConnect is false.
 */
namespace ValleLia.Commands.RebroLink;

public class ConnectArg
{
	public bool EnabledGrouping;

	public bool UseFlexibleDuctForBox;

	public bool EnabledInversionConnect;

	public ConnectArg()
	{
		EnabledGrouping = true;
		UseFlexibleDuctForBox = true;
		EnabledInversionConnect = false;
	}
}
