/*
 * Compares the entry assembly's version with another version string and formats it for display.
 */
using System;
using System.Reflection;
using Common.Update.Interfaces;

namespace Common.Update.Helpers
{
	public class VersionHelper : IVersionHelper
	{
		private readonly Version _currentAssemblyVersion;

		private readonly string _applicationVersion;

		public VersionHelper()
		{
			Version version = Assembly.GetEntryAssembly().GetName().Version;
			_currentAssemblyVersion = version;
			_applicationVersion = $"{version.Major}.{version.Minor}.{version.Build} ({version.Revision})";
		}

		public bool IsVersionActual(string version)
		{
			return _currentAssemblyVersion.CompareTo(new Version(version)) < 0;
		}

		public string GetApplicationVersion()
		{
			return _applicationVersion;
		}
	}
}
