/*
 * Names the styles a database object name pattern may be written in.
 */
namespace ZalriLio.Legacy.CommandLine.Rules
{
	public enum DBObjectNameExpressionMatcherStyle
	{
		REGEX, LITERAL, DOS_STYLE, SQL_STYLE
	}
}
