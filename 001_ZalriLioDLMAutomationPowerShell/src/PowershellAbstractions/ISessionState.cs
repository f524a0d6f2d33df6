/*
 * Abstracts turning a PowerShell path into a provider path.
 */
namespace ZalriLio.DLMAutomation.PowerShell.PowershellAbstractions
{
	public interface ISessionState
	{
		string GetUnresolvedProviderPathFromPSPath(string path);
	}
}
