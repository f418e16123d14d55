/*
 * Holds one update record, a version string and three URLs, each starting empty rather than null.
 */
using System;

namespace Common.Update.DataModels
{
	[Serializable]
	public class VersionInfo
	{
		public string Version { get; set; }

		public string DescriptionUrl { get; set; }

		public string InstallerUrl { get; set; }

		public string StructureUrl { get; set; }

		public VersionInfo()
		{
			Version = string.Empty;
			DescriptionUrl = string.Empty;
			InstallerUrl = string.Empty;
			StructureUrl = string.Empty;
		}

		/// <summary>
		/// Copies all four fields into the given record, which must not be null.
		/// </summary>
		public void CopyTo(VersionInfo versionInfo)
		{
			versionInfo.Version = Version;
			versionInfo.DescriptionUrl = DescriptionUrl;
			versionInfo.InstallerUrl = InstallerUrl;
			versionInfo.StructureUrl = StructureUrl;
		}

		/// <summary>
		/// True only when all four fields are non-empty, so a freshly constructed record is never
		/// valid.
		/// </summary>
		public bool IsValid()
		{
			if (!string.IsNullOrEmpty(Version) && !string.IsNullOrEmpty(DescriptionUrl) && !string.IsNullOrEmpty(InstallerUrl))
			{
				return !string.IsNullOrEmpty(StructureUrl);
			}
			return false;
		}
	}
}
