namespace ZalriLio.SQLDoc.Engine.Project
{
    /// <summary>
    /// Named project settings set through SetOption with a string value; FooterDateFormat controls
    /// how the footer date is formatted.
    /// </summary>
    public enum ProjectOption
    {
        OutputStyle,
        Name,
        Author,
        Description,
        LogoUri,
        IncludeCover,
        IncludeHeader,
        HeaderText,
        HeaderIncludeBreadcrumbs,
        IncludeFooter,
        FooterText,
        FooterDateInclude,
        FooterDateFormat,
        CopyrightText,
        CopyrightLink,
        OutputPath,
        OutputName,
        OutputNameAppendTimestamp,
        WordPaperSize,
        PopulateTOC,
        ServerAlias
    }
}
