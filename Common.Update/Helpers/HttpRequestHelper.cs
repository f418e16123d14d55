/*
 * Fetches the newest update record from the update server and downloads the installer it names
 * into the application's settings folder on a background worker. GetActualVersion loads and caches
 * the record in _versionInfo, and both GetUpdateDescription and the download read that cache, so
 * they depend on a valid record having been fetched first. DownloadApplicationAsync starts the
 * worker, and FinishUpdate asks it to stop. Network failures are swallowed and become null
 * responses, empty strings or an invalid record instead of exceptions.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using Common.Infrastructure.Tools;
using Common.Update.DataModels;
using Common.Update.Interfaces;

namespace Common.Update.Helpers
{
	public class HttpRequestHelper : IRequestHelper
	{
		private readonly BackgroundWorker _loadingWorker;

		private VersionInfo _versionInfo;

		/// <summary>
		/// Installer size and amount written so far, both in megabytes of 1,000,000 bytes.
		/// </summary>
		private double _size;

		private double _progress;

		private const int BufferSize = 4096;

		public Action<double> ProgressChanged
		{
			get;
			set;
		}

		public Action<double> LoadingStarted
		{
			get;
			set;
		}

		public Action<bool> LoadingFinished
		{
			get;
			set;
		}

		public HttpRequestHelper()
		{
			_versionInfo = new VersionInfo();
			_loadingWorker = new BackgroundWorker
			{
				WorkerReportsProgress = true,
				WorkerSupportsCancellation = true
			};
			_loadingWorker.DoWork += OnDoWork;
			_loadingWorker.ProgressChanged += OnProgressChanged;
			_loadingWorker.RunWorkerCompleted += OnWorkCompleted;
		}

		/// <summary>
		/// Throws if a download is already running, since a BackgroundWorker allows one run at a
		/// time.
		/// </summary>
		public void DownloadApplicationAsync()
		{
			_loadingWorker.RunWorkerAsync();
		}

		public void FinishUpdate()
		{
			if (_loadingWorker.IsBusy)
			{
				_loadingWorker.CancelAsync();
			}
		}

		public string GetInstallFileName()
		{
			return UrlHelper.FileInstaller;
		}

		/// <summary>
		/// Fetches only while the cache is invalid, so a failed fetch is retried on the next call
		/// and a good one is reused.
		/// </summary>
		public string GetActualVersion()
		{
			if (!_versionInfo.IsValid())
			{
				_versionInfo = GetVersionInfo();
			}
			return _versionInfo.Version;
		}

		public string GetUpdateDescription()
		{
			return GetRedirectedContent(_versionInfo.DescriptionUrl);
		}

		private double GetSize()
		{
			if (!_versionInfo.IsValid())
			{
				return 0.0;
			}
			using (HttpWebResponse httpWebResponse = GetResponse(_versionInfo.InstallerUrl, "HEAD"))
			{
				if (httpWebResponse == null)
				{
					return 0.0;
				}
				// For example, 5,234,567 bytes gives 5.23.
				return Math.Round(httpWebResponse.ContentLength / 1000000.0, 2);
			}
		}

		private void OnDoWork(object sender, DoWorkEventArgs e)
		{
			if (!_versionInfo.IsValid())
			{
				return;
			}
			using (HttpWebResponse httpWebResponse = GetResponse(_versionInfo.InstallerUrl, "GET"))
			{
				// The size comes from a separate HEAD request made while the GET response is still
				// open, and LoadingStarted runs on the worker thread.
				_size = GetSize();
				LoadingStarted?.Invoke(_size);
				using (Stream stream = httpWebResponse?.GetResponseStream())
				{
					if (stream == null)
					{
						return;
					}
					Directory.CreateDirectory(UrlHelper.AppSettingsFolder);
					// FileMode.Create replaces any installer a previous download left.
					using (FileStream fileStream = new FileStream(GetDownloadPath(), FileMode.Create))
					{
						byte[] buffer = new byte[BufferSize];
						int bytesRead = stream.Read(buffer, 0, buffer.Length);
						_progress = 0.0;
						while (bytesRead > 0)
						{
							// Checked before each write, so cancelling stops after the current
							// block and leaves a partial file.
							if (_loadingWorker.CancellationPending)
							{
								e.Cancel = true;
								break;
							}
							fileStream.Write(buffer, 0, bytesRead);
							_progress += bytesRead / 1000000.0;
							bytesRead = stream.Read(buffer, 0, buffer.Length);
							// The percentage argument is unused; OnProgressChanged reads
							// _progress, which already counts the block written above.
							_loadingWorker.ReportProgress(0);
						}
						// A body that ends before its announced length was broken off.
						e.Result = httpWebResponse.ContentLength < 0 || fileStream.Length == httpWebResponse.ContentLength;
					}
				}
			}
		}

		public string GetDownloadPath()
		{
			return Path.Combine(UrlHelper.AppSettingsFolder, GetInstallFileName());
		}

		/// <summary>
		/// Cancelled and Error are tested before Result because reading Result of a cancelled or
		/// failed run throws.
		/// </summary>
		private void OnWorkCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// Only a download that read the whole installer counts: not a cancelled, failed or
			// refused one, whatever file an earlier download left.
			LoadingFinished?.Invoke(!e.Cancelled && e.Error == null && e.Result is bool isLoaded && isLoaded);
		}

		private void OnProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			ProgressChanged?.Invoke(Math.Round(_progress, 2));
		}

		private HttpWebResponse GetResponse(string url, string requestMethod = null)
		{
			HttpWebRequest httpWebRequest = WebRequest.CreateHttp(url);
			if (!string.IsNullOrEmpty(requestMethod))
			{
				httpWebRequest.Method = requestMethod;
			}
			httpWebRequest.KeepAlive = true;
			// Any WebException, including an error status code, leaves the result null, which
			// callers treat as no response.
			HttpWebResponse result = null;
			try
			{
				result = (HttpWebResponse)httpWebRequest.GetResponse();
			}
			catch (WebException)
			{
			}
			return result;
		}

		/// <summary>
		/// Returns an empty, invalid record when fetching or parsing fails, so GetActualVersion
		/// then returns an empty string.
		/// </summary>
		private VersionInfo GetVersionInfo()
		{
			VersionInfo versionInfo = new VersionInfo();
			try
			{
				string xml = GetRedirectedContent(UrlHelper.UrlUpdateServer);
				VersionInfo loadedVersionInfo = new VersionInfo();
				EncodingTool.FromXmlString<VersionInfo>(ref loadedVersionInfo, xml);
				loadedVersionInfo.CopyTo(versionInfo);
			}
			catch
			{
			}
			return versionInfo;
		}

		private string GetRedirectedContent(string url)
		{
			string text = string.Empty;
			try
			{
				using (WebClient webClient = new WebClient())
				{
					webClient.Headers.Add(HttpRequestHeader.UserAgent, "Other");
					text = webClient.DownloadString(url);
				}
			}
			catch
			{
			}
			return text;
		}
	}
}
