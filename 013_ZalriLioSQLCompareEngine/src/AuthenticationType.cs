/*
 * Four authentication choices: Windows integrated, SQL password, and two Azure Active Directory
 * modes.
 */
namespace ZalriLio.SQLCompare.Engine
{
	public enum AuthenticationType
	{
		WindowsIntegrated,
		SqlPassword,
		AzureActiveDirectoryIntegrated,
		AzureActiveDirectoryPassword
	}
}
