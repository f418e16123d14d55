/*
 * Contract for fetching the newest version and its description and downloading the installer, with
 * callbacks for size, progress and success.
 */
using System;

namespace Common.Update.Interfaces
{
	public interface IRequestHelper
	{
		void DownloadApplicationAsync();

		void FinishUpdate();

		string GetInstallFileName();

		string GetDownloadPath();

		string GetActualVersion();

		string GetUpdateDescription();

		Action<double> ProgressChanged { get; set; }

		Action<double> LoadingStarted { get; set; }

		Action<bool> LoadingFinished { get; set; }
	}
}
