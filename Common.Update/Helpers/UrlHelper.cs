/*
 * Names the update server, the installer file and the folder where downloads are saved.
 */
using System;
using System.IO;
using Common.Infrastructure.Tools;

namespace Common.Update.Helpers
{
	public static class UrlHelper
	{
		public const string UrlUpdateServer = "http://updates.example";

		public const string FileInstaller = "AirMagic_Setup.exe";

		public static string AppSettingsFolder { get; }

		static UrlHelper()
		{
			// Set once, from the application-data folder and AppTools.GetName().
			AppSettingsFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), AppTools.GetName());
		}
	}
}
