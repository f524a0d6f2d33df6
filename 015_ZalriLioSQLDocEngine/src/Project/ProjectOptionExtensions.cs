using System;

namespace ZalriLio.SQLDoc.Engine.Project
{
	/// <summary>
	/// Extensions allow switching to the new Uri option engine while maintaining interface
	/// </summary>
	/// <remarks>
	/// Removing these extensions when calling code is updated to the new API would be trivial and could be done incrementally
	/// </remarks>
	public static class ProjectOptionExtensions
	{
		public static void SetOption(this IProjectOptions projectOptions, Uri option, bool? value)
		{
			// A null value is passed through as null so the stored option stays unset instead of
			// becoming an empty string.
			projectOptions.SetOption(option, value.HasValue ? value.ToString() : null);
		}
		
		public static void SetOption(this IProjectOptions projectOptions, Uri option, bool newValue)
		{
			projectOptions.SetOption(option, newValue.ToString());
		}

		public static void SetOption(this IProjectOptions projectOptions, ProjectOption option, string newValue)
		{
			// ProjectOption overloads map the enum to its option Uri through the options' own
			// UriHelper, then reuse the Uri overloads.
			projectOptions.SetOption(projectOptions.UriHelper.UriForProjectOption(option), newValue);
		}

		public static void SetOption(this IProjectOptions projectOptions, ProjectOption option, bool newValue)
		{
			projectOptions.SetOption(projectOptions.UriHelper.UriForProjectOption(option), newValue);
		}

		public static string GetOptionValue(this IProjectOptions projectOptions, ProjectOption option)
		{
			return projectOptions.GetStringValue(projectOptions.UriHelper.UriForProjectOption(option));
		}
		
		/// <summary>
		/// Accepts only the strings bool.Parse understands, such as "True" or "false"; any other
		/// stored text throws FormatException.
		/// </summary>
		public static bool GetBoolValue(this IProjectOptions projectOptions, Uri option)
		{
			// Option value can be null, e.g. for server name in new projects
			// Bool.Parse will throw on null, so a missing value is treated as true
			return bool.Parse(projectOptions.GetStringValue(option) ?? "True");
		}
		
		public static bool GetBoolValue(this IProjectOptions projectOptions, ProjectOption option)
		{
			return projectOptions.GetBoolValue(projectOptions.UriHelper.UriForProjectOption(option));
		}
	}
}
