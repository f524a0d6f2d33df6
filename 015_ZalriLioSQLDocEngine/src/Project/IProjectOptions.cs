/*
 * Options keyed by Uri, set and read back as strings, with a UriHelper exposed alongside them.
 */
using System;
using ZalriLio.SQLDoc.Engine.API;

namespace ZalriLio.SQLDoc.Engine.Project
{
    public interface IProjectOptions
    {
        UriHelper UriHelper { get; }

        void SetOption(Uri option, string value);
        string GetStringValue(Uri option);
    }
}
