/*
 * Handles license activation, trial state and usage analytics through one lazily created shared
 * instance. Start reads encrypted user data from settings and checks it offline by recomputing a
 * hash from the stored code, email and generation method. It then either blocks on a modal
 * activation view or, when online, confirms the license with the server in the background. Login,
 * CheckOnline and OnAuthorised all write into the shared SeldazaUserData, save it and raise
 * LicenseVersionChanged so listeners can re-read IsFreeVersion. Each Send*Analytics method builds
 * a key/value dictionary, signs it with an MD5 over its values plus a fixed key, and POSTs it
 * form-encoded, returning true only when the reply parses as validated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using Common.Infrastructure.Constants;
using Common.Infrastructure.Enums;
using Common.Infrastructure.ImageLogics;
using Common.Infrastructure.Tools;
using Common.Licensing.Consts;
using Common.Licensing.DataModels;
using Common.Licensing.Helpers;
using Common.Licensing.Views;
using Common.Localization;
using Common.MessageDialog;
using Common.Plugin;
using Common.Plugin.Helpers;
using Common.Tracking.Interfaces;
using Common.Tracking.Trackers;
using Microsoft.Win32;
using Newtonsoft.Json;

namespace Common.Licensing.Models
{
	public class LicensingModel
	{
		/// <summary>
		/// The one stored license record; Login and OnAuthorised overwrite it in place with CopyTo,
		/// so anyone holding this reference sees the new values.
		/// </summary>
		public readonly SeldazaUserData SeldazaUserData = new SeldazaUserData();

		/// <summary>
		/// Only HardwareSent is used here, so the hardware report goes out once and the outcome
		/// survives restarts.
		/// </summary>
		private readonly LoaderSettings _settings = new LoaderSettings();

		private const string StatisticEvents = "https://stats.example/app/events";

		private const string StatisticEmailEvents = "https://stats.example/app/trial/save-email";

		private const string StatisticOnHardware = "https://stats.example/app/hardware";

		/// <summary>
		/// Appended after all field values before hashing in BuildRequestData, so the receiving
		/// side must add the same key to verify the md5 parameter.
		/// </summary>
		private readonly string _md5HashKey = "<md5-hash-key>";

		/// <summary>
		/// Sent as Bundle_id in every analytics payload except the hardware report.
		/// </summary>
		private readonly int _bundleId = 117;

		/// <summary>
		/// Read once at construction; the analytics builders call GetClientId again and so see the
		/// file's current content.
		/// </summary>
		private string _clientId;

		private static readonly object syncRoot = new object();

		private static LicensingModel _instance;

		private ActivationView _loginView;

		private readonly IActionTracker _actionTracker;

		private bool _isFreeVersion;

		/// <summary>
		/// Set only by an accepted OnAuthorised and cleared by ResetUserData; Start reads it after
		/// the activation dialog closes to decide between free and licensed.
		/// </summary>
		private bool _isUserDataCheckedOnline;

		private string _pluginName;

		/// <summary>
		/// Flag text, "1" or "0", sent as isTrial in the analytics payloads.
		/// </summary>
		private string _isTrial;

		public int TrialDays { get; private set; }

		public bool IsUserDataLoaded { get; private set; }

		public static LicensingModel Instance
		{
			get
			{
				// Double-checked locking: the outer test skips the lock once the instance exists,
				// and the inner test stops a second thread that also passed the outer test from
				// building another instance.
				if (_instance == null)
				{
					lock (syncRoot)
					{
						if (_instance == null)
						{
							_instance = new LicensingModel();
						}
					}
				}
				return _instance;
			}
		}

		public string Email { get; set; }

		private readonly string _version;

		private LicensingModel()
		{
			_actionTracker = new ActionTracker();
			_settings.Load();
			_clientId = GetClientId();
			_version = AppTools.GetFullAppVersion();
			// _isFreeVersion is still false at this point, so _isTrial starts as "0" until Start
			// decides otherwise.
			_isTrial = (_isFreeVersion ? "1" : "0");
		}

		/// <summary>
		/// Returns false when the user stays offline at the connection prompt, or when the app ends
		/// up free without a valid email; callers treat false as "do not continue".
		/// </summary>
		public bool Start(string pluginName)
		{
			_pluginName = pluginName;
			IsUserDataLoaded = LoadUserData();
			Email = SeldazaUserData.Email;
			// CheckOffline reloads the stored data and also requires the stored app name to match
			// the current version before comparing hashes.
			bool flag = CheckOffline();
			if (!flag)
			{
				// The stored license failed the local check: wipe it, save it again with the
				// user's hash generation method, and report isTrial "1" in the startup event.
				ResetUserData();
				SeldazaUserData.HwIdGenerationMethod = (int)SettingsHelper.UserHwIdGenerationMethod;
				SaveUserData();
				_isTrial = "1";
				Task.Run(() => SendAnalytics(AnalyticsEventsEnum.Startup));
				// ShowLogin blocks until the activation view closes; it returns false only when no
				// connection was reached, and startup stops there.
				if (!ShowLogin())
				{
					return false;
				}
				// Licensed only if an online authorisation was accepted while the dialog was open
				// and left a hash; otherwise the app runs as the free version.
				_isFreeVersion = (!_isUserDataCheckedOnline || string.IsNullOrEmpty(SeldazaUserData.Hash));
				_isTrial = (_isFreeVersion ? "1" : "0");
			}
			else if (WebTool.IsOnline())
			{
				// Local license valid and a connection is present: analytics and the server
				// confirmation run in the background so startup is not held up. Offline, the local
				// check alone keeps the licensed state.
				Task.Run(() => SendAnalytics(AnalyticsEventsEnum.Startup));
				Task.Run(async()=> {await OnlineCheck();
				});
			}
			RaiseVersionChanged();
			// A licensed run always passes; a free run passes only once a valid email is stored,
			// which SetFreeLaunchEmail provides.
			return !_isFreeVersion || WebTool.IsEmailValid(SeldazaUserData.Email);
		}

		public async Task OnlineCheck()
		{
			// Raises the change event whatever the outcome, because CheckOnline can have reset the
			// license through OnAuthorised.
			bool flag = await CheckOnline();
			RaiseVersionChanged();
			if (flag && !_settings.HardwareSent)
			{
				bool flag2 = await SendAnalytics(AnalyticsEventsEnum.Hardware);
				// Stores the send result, so a failed hardware report is retried on the next
				// successful online check.
				_settings.HardwareSent = flag2;
				_settings.Save();
			}
		}

		public bool IsFreeVersion()
		{
			return _isFreeVersion;
		}

		public void ShowSupport()
		{
			OpenUri("https://links.example/support");
		}

		public void ShowHelp()
		{
			OpenUri("https://links.example/inapp_help");
		}

		public async void BuyFromActivation()
		{
			// Reports the purchase click with a token and the hardware id, and waits for that post
			// before opening the pricing page.
			var token = EncodingTool.GetToken();
			await WebTool.PostRequest(string.Format("https://api.example/stats/buy?token={0}&id={1}&os=windows", token, HardwareTool.GetUserHID()));
			OpenUri("https://links.example/pricing-plans");
		}

		public void ShowPricingPlans()
		{
			OpenUri("https://links.example/pricing-plans");
			_actionTracker.PurchaseOpen(_pluginName);
		}

		public void ShowActivation()
		{
			// The activation view is only reachable from Start, so this restarts the application
			// instead of opening a view.
			AppTools.Restart();
		}

		/// <summary>
		/// Returns an empty string on success, otherwise the text to show the user. Serial, email
		/// and the lowercase app name travel as base64 of a JSON object alongside a token.
		/// </summary>
		public async Task<string> Login(string code, string email)
		{
			if (!ValidationHelper.IsValidActivationCode(code) || !ValidationHelper.IsValidEmail(email))
			{
				return "This field can't be empty".Translate();
			}
			string url = string.Format(OnlineUri.Login, HardwareTool.GetUserHID());
			string token = EncodingTool.GetToken();
			string appName = ApplicationState.Instance.CurrentVersion.ToString().ToLower();
			string data_container = EncodingTool.Utf8ToBase64(WebTool.GetJsonFromObject(new
			{
				serial = code,
				email = email,
				app = appName
			}));
			Tuple<string, string> statusOfUser = await WebTool.LoginJsonRequestAsync(url, new
			{
				data = data_container,
				token = token
			});
			// A non-empty first tuple item is the server's error message and is passed through
			// unchanged; local state is not touched.
			if (!string.IsNullOrEmpty(statusOfUser.Item1))
			{
				return statusOfUser.Item1;
			}
			// The hash is computed locally from code, email and the current generation method,
			// which is carried over so the next CheckOffline recomputes the same value.
			new SeldazaUserData
			{
				AppName = appName,
				Code = code,
				Email = email,
				WebHash = statusOfUser.Item2,
				Hash = HardwareTool.GetHash(code, email, (HwIdGenerationMethodEnum)SeldazaUserData.HwIdGenerationMethod),
				HwIdGenerationMethod = SeldazaUserData.HwIdGenerationMethod
			}.CopyTo(SeldazaUserData);
			// The record has already been copied into SeldazaUserData; OnAuthorised now validates
			// it, saves it and closes the activation view.
			OnAuthorised(SeldazaUserData);
			return string.Empty;
		}

		/// <summary>
		/// Free-launch path: an invalid email returns false with no network call. Otherwise the
		/// email and hardware id are posted, the email is stored and saved, and the activation view
		/// is closed, which lets ShowLogin return inside Start.
		/// </summary>
		public async Task<bool> SetFreeLaunchEmail(string email)
		{
			if (!WebTool.IsEmailValid(email))
			{
				return false;
			}
			EncodingTool.GetToken();
			string data = WebTool.GetJsonFromObject(new
			{
				email = email,
				fingerprint = HardwareTool.GetUserHID()
			});
			await WebTool.PostRequest("https://api.example/stats/trial-email", data);
			SeldazaUserData.Email = (Email = email);
			SaveUserData();
			_loginView.Close();
			return true;
		}

		/// <summary>
		/// Invoked on whichever thread changed the state, including the background tasks started
		/// from Start.
		/// </summary>
		public Action LicenseVersionChanged;

		private void RaiseVersionChanged()
		{
			this.LicenseVersionChanged?.Invoke();
		}

		private bool CheckOffline()
		{
			// Data saved for another app version is rejected by the lowercase AppName comparison
			// before any hash work.
			if (SettingsHelper.LoadUserData(SeldazaUserData, (string data) => EncodingTool.Decrypt(data)) && SeldazaUserData.IsValid() && SeldazaUserData.AppName == ApplicationState.Instance.CurrentVersion.ToString().ToLower())
			{
				return CheckOffline(SeldazaUserData);
			}
			return false;
		}

		private bool CheckOffline(SeldazaUserData seldazaUserData)
		{
			// Valid only when the stored hash equals one recomputed now from code, email and the
			// stored method; a mismatch sends Start down the activation path.
			string hash = HardwareTool.GetHash(seldazaUserData.Code, seldazaUserData.Email, (HwIdGenerationMethodEnum)seldazaUserData.HwIdGenerationMethod);
			return seldazaUserData.Hash.Equals(hash);
		}

		private async Task<bool> CheckOnline()
		{
			string token = EncodingTool.GetToken();
			string str2 = string.Format(OnlineUri.LicenseCheck, token, HardwareTool.GetUserHID());
			// The stored WebHash from the last Login is what the server checks.
			string hash = await WebTool.RequestUserDataPostAsync(str2, "hash=" + SeldazaUserData.WebHash);
			// Any non-empty reply counts as confirmation and its content is not used; an empty
			// reply leaves state unchanged and returns false.
			if (string.IsNullOrEmpty(hash))
			{
				return false;
			}
			OnAuthorised(SeldazaUserData);
			return true;
		}

		private bool LoadUserData()
		{
			return SettingsHelper.LoadUserData(SeldazaUserData, (string data) => EncodingTool.Decrypt(data));
		}

		private bool SaveUserData()
		{
			return SettingsHelper.SaveUserData(SeldazaUserData, (string data) => EncodingTool.Encrypt(data));
		}

		private void ResetUserData()
		{
			// Clearing the online flag here makes Start's free check treat the data as unverified.
			_isUserDataCheckedOnline = false;
			SeldazaUserData.Reset();
			SaveUserData();
		}

		private void OnAuthorised(SeldazaUserData seldazaUserData)
		{
			// Rejects when the incoming record is invalid, or when a WebHash is already stored and
			// differs from the incoming one.
			if (!seldazaUserData.IsValid() || (!string.IsNullOrEmpty(SeldazaUserData.WebHash) && SeldazaUserData.WebHash != seldazaUserData.WebHash))
			{
				ResetUserData();
				// Same order as in Start: after Reset the user's generation method is restored
				// before saving, so a later Login hashes with it.
				SeldazaUserData.HwIdGenerationMethod = (int)SettingsHelper.UserHwIdGenerationMethod;
				SaveUserData();
				// On rejection the login view stays open, so the user can try again.
				_isFreeVersion = true;
				RaiseVersionChanged();
			}
			else
			{
				seldazaUserData.CopyTo(SeldazaUserData);
				SaveUserData();
				RaiseVersionChanged();
				// Marking the data as checked online is what makes Start treat the user as
				// licensed after the dialog closes.
				_isUserDataCheckedOnline = true;
				CloseLogin();
			}
		}

		private bool ShowCheckConnectionMessage()
		{
			if (WebTool.IsOnline())
			{
				return true;
			}
			// Whenever the dialog returns No, connectivity is checked again and being online ends
			// the loop with true; any other result leaves the loop and the final check decides.
			while (MessageDialogBox.Show("Go online to activate your AirMagic.".Translate(), "Internet connection is missing".Translate(), MessageBoxButton.YesNo, null, "Cancel".Translate(), "Retry".Translate(), null, cancelButtonIsDefault: true) == MessageBoxResult.No)
			{
				if (WebTool.IsOnline())
				{
					return true;
				}
			}
			return WebTool.IsOnline();
		}

		private void CloseLogin()
		{
			// Marshalled to the view's dispatcher because callers such as CheckOnline can run on a
			// background task; the null checks cover a view that was never shown.
			_loginView?.Dispatcher.Invoke(delegate
			{
				_loginView?.Close();
			});
		}

		private bool ShowLogin()
		{
			if (!ShowCheckConnectionMessage())
			{
				return false;
			}
			// The main window is hidden first; ShowDialog then blocks until CloseLogin or
			// SetFreeLaunchEmail closes the view.
			Application.Current.MainWindow.Hide();
			Task.Run(delegate
			{
				_actionTracker.WebViewLaunchSucces(_pluginName);
			});
			_loginView = new ActivationView();
			_loginView.ShowDialog();
			return true;
		}

		private void OpenUri(string uri)
		{
			System.Diagnostics.Process.Start(uri);
		}

		public async Task<bool> SendAnalytics(AnalyticsEventsEnum analyticsEvent)
		{
			string url = StatisticEvents;
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			// Values other than Startup and Hardware keep the empty dictionary and
			// StatisticEvents, so BuildRequestData produces an empty body.
			switch (analyticsEvent)
			{
			case AnalyticsEventsEnum.Startup:
				url = StatisticEvents;
				dictionary = GetAnalyticsDataStartup();
				break;
			case AnalyticsEventsEnum.Hardware:
				url = StatisticOnHardware;
				dictionary = GetAnalyticsDataHardware();
				break;
			}
			return await GetServerResponse(url, dictionary);
		}

		public async Task<bool> SendActivatedAnalytics()
		{
			string url = StatisticEvents;
			Dictionary<string, string> dict = GetActivatedAnalyticsDataStartup();
			return await GetServerResponse(url, dict);
		}

		public async Task<bool> SendStartTrialAnalytics(string email)
		{
			string url = StatisticEmailEvents;
			Dictionary<string, string> dict = GetStartTrialData(email);
			return await GetServerResponse(url, dict);
		}

		public async Task<bool> SendImportAnalytics(IEnumerable<string> imagePathes)
		{
			string url = StatisticEvents;
			Dictionary<string, string> dict = GetImportData(imagePathes);
			return await GetServerResponse(url, dict);
		}

		public async Task<bool> SendStyleAddedAnalytics(IEnumerable<string> stylePathes)
		{
			string url = StatisticEvents;
			Dictionary<string, string> dict = GetStyleData(stylePathes.ToList());
			return await GetServerResponse(url, dict);
		}

		public async Task<bool> SendExportAnalytics(int quantity, string format, string colorProfile)
		{
			string url = StatisticEvents;
			Dictionary<string, string> dict = GetExportData(quantity, format, colorProfile);
			return await GetServerResponse(url, dict);
		}

		public async Task<bool> SendImageEditAnalytics(string style)
		{
			string url = StatisticEvents;
			// A null style is reported as "NO STYLE" so the field is never missing from the JSON.
			Dictionary<string, string> dict = GetImageEditData(style??"NO STYLE");
			return await GetServerResponse(url, dict);
		}

		public async Task<bool> SendGetNewStyleAnalytics()
		{
			string url = StatisticEvents;
			Dictionary<string, string> dict = GetNewStyleData();
			return await GetServerResponse(url, dict);
		}

		/// <summary>
		/// Example: {"A": "x y", "B": "1"} gives "A=x+y&amp;B=1&amp;md5=..." where the md5 covers
		/// the raw values "x y1" followed by the key. Values and parameters come from the same
		/// loop, so their order matches.
		/// </summary>
		private string BuildRequestData(Dictionary<string, string> data)
		{
			string result = string.Empty;
			if (data.Count == 0)
			{
				// An empty dictionary yields an empty body with no md5 field.
				return result;
			}
			List<string> values = new List<string>();
			List<string> parameters = new List<string>();
			foreach (KeyValuePair<string, string> datum in data)
			{
				values.Add(datum.Value);
				parameters.Add(datum.Key + "=" + WebUtility.UrlEncode(datum.Value));
			}
			values.Add(_md5HashKey);
			string md5 = GetMd5Hash(Aggregate(values, ""));
			parameters.Add("md5=" + md5);
			return Aggregate(parameters, "&");
		}

		private Dictionary<string, string> GetAnalyticsDataStartup()
		{
			string uid = HardwareTool.GetUserHID();
			string date = DateTime.UtcNow.ToString("yyyyMMddHHmmss");
			string clientId = GetClientId();
			Dictionary<string, string> dictionary = new Dictionary<string, string>
			{
				["UID"] = uid,
				["Date"] = date,
				["CID"] = clientId,
				["Screen"] = "Load Image Screen",
				["Category"] = "At Launch",
				["Action"] = PluginManager.Instance.IsPluginMode ? "Plugin Started" : "Standalone Started",
				["Label"] = string.Empty,
				["Version"] = _version,
				["Bundle_id"] = _bundleId.ToString(),
				["isTrial"] = _isTrial
			};
			// In plugin mode the host plugin's name is added as an appData JSON field.
			if (PluginManager.Instance.IsPluginMode)
			{
				string pluginName = PluginManager.Instance.GetPluginName();
				string appData = JsonConvert.SerializeObject(new StartupData
				{
					From = pluginName
				});
				dictionary.Add("appData", appData);
			}
			return dictionary;
		}

		private Dictionary<string, string> GetActivatedAnalyticsDataStartup()
		{
			string uid = HardwareTool.GetUserHID();
			string date = DateTime.UtcNow.ToString("yyyyMMddHHmmss");
			string clientId = GetClientId();
			return new Dictionary<string, string>
			{
				["UID"] = uid,
				["Date"] = date,
				["CID"] = clientId,
				["Category"] = "At Launch",
				["Action"] = "Activated",
				["Version"] = _version,
				["Bundle_id"] = _bundleId.ToString(),
				["isTrial"] = _isTrial
			};
		}

		/// <summary>
		/// Returns an empty string when id.dat is missing or cannot be read; otherwise the whole
		/// file text as is, including any trailing newline.
		/// </summary>
		private string GetClientId()
		{
			string result = string.Empty;
			string path = Path.Combine(PathConstants.AppData, "id.dat");
			if (!File.Exists(path))
			{
				return result;
			}
			try
			{
				result = File.ReadAllText(path);
				return result;
			}
			catch (Exception)
			{
				return result;
			}
		}

		private Dictionary<string, string> GetAnalyticsDataHardware()
		{
			string uid = HardwareTool.GetUserHID();
			string clientId = GetClientId();
			string windowsVersion = GetWindowsVersion();
			// FirstOrDefault gives null when no entry is found, and concatenating nulls leaves
			// DeviceModel as a single space.
			string manufacturer = HardwareTool.GetDevicePropertyList("Win32_ComputerSystem", "Manufacturer").FirstOrDefault();
			string model = HardwareTool.GetDevicePropertyList("Win32_ComputerSystem", "Model").FirstOrDefault();
			string deviceModel = manufacturer + " " + model;
			List<string> processorNames = HardwareTool.GetDevicePropertyList("Win32_Processor", "Name");
			string processors = Aggregate(processorNames, ";");
			List<string> memoryList = HardwareTool.GetDevicePropertyList("Win32_PhysicalMemory", "Capacity");
			// Capacities of all memory modules are summed, with unparsable entries counted as 0.
			// Two modules of 8589934592 bytes give 17179869184, shown as "16.0Gb"; no entries
			// gives null and RAM becomes just "Gb".
			string memoryBytes = memoryList.Count > 0 ? memoryList.Sum(capacity => ulong.TryParse(capacity, out ulong bytes) ? (decimal)bytes : 0).ToString() : null;
			string ram = BytesToGbytes(memoryBytes) + "Gb";
			List<string> videoNames = HardwareTool.GetDevicePropertyList("Win32_VideoController", "Name");
			List<string> videoMemories = HardwareTool.GetDevicePropertyList("Win32_VideoController", "AdapterRAM");
			List<string> videoList = new List<string>();
			// Names and memory sizes are paired by index only when both lists have the same
			// length; otherwise the names are sent without sizes.
			if (videoNames.Count == videoMemories.Count)
			{
				for (int i = 0; i < videoNames.Count; i++)
				{
					string videoMemory = BytesToGbytes(videoMemories[i]);
					videoList.Add($"{videoNames[i]} ({videoMemory}Gb)");
				}
			}
			else
			{
				videoList = videoNames;
			}
			string videos = Aggregate(videoList, ";");
			string currentResolution = GetCurrentResolution();
			List<string> resolutions = GetAllResolutions();
			string allResolutions = Aggregate(resolutions, ";");
			return new Dictionary<string, string>
			{
				["UID"] = uid,
				["CID"] = clientId,
				["OsVersion"] = windowsVersion,
				["DeviceModel"] = deviceModel,
				["Processors"] = processors,
				["RAM"] = ram,
				["Videos"] = videos,
				["CurrentResolution"] = currentResolution,
				["AllResolutions"] = allResolutions
			};
		}

		private Dictionary<string, string> GetExportData(int quantity, string format, string colorProfile)
		{
			string date = DateTime.UtcNow.ToString("yyyyMMddHHmmss");
			string clientId = GetClientId();
			string uid = HardwareTool.GetUserHID();
			string appData = JsonConvert.SerializeObject(new ExportData
			{
				Quantity = quantity,
				Format = format,
				Destination = "disc",
				ColorProfile = colorProfile
			});
			return new Dictionary<string, string>
			{
				["UID"] = uid,
				["Date"] = date,
				["CID"] = clientId,
				["Bundle_id"] = _bundleId.ToString(),
				["isTrial"] = _isTrial,
				["Category"] = "Export image",
				["Action"] = "Export",
				["Version"] = _version,
				["appData"] = appData
			};
		}

		private Dictionary<string, string> GetImageEditData(string style)
		{
			string date = DateTime.UtcNow.ToString("yyyyMMddHHmmss");
			string clientId = GetClientId();
			string uid = HardwareTool.GetUserHID();
			string appData = JsonConvert.SerializeObject(new ImageEditData
			{
				Style = style
			});
			return new Dictionary<string, string>
			{
				["UID"] = uid,
				["Date"] = date,
				["CID"] = clientId,
				["Bundle_id"] = _bundleId.ToString(),
				["isTrial"] = _isTrial,
				["Category"] = "Image edit",
				["Action"] = "Style selected",
				["Version"] = _version,
				["appData"] = appData
			};
		}

		private Dictionary<string, string> GetNewStyleData()
		{
			string date = DateTime.UtcNow.ToString("yyyyMMddHHmmss");
			string clientId = GetClientId();
			string uid = HardwareTool.GetUserHID();
			return new Dictionary<string, string>
			{
				["UID"] = uid,
				["Date"] = date,
				["CID"] = clientId,
				["Bundle_id"] = _bundleId.ToString(),
				["isTrial"] = _isTrial,
				["Category"] = "Style panel",
				["Action"] = "Get new style",
				["Version"] = _version
			};
		}

		/// <summary>
		/// Quantity counts every path passed in, and Styles holds each path's file name without
		/// extension, duplicates included.
		/// </summary>
		private Dictionary<string, string> GetStyleData(IReadOnlyCollection<string> stylePathes)
		{
			string date = DateTime.UtcNow.ToString("yyyyMMddHHmmss");
			string clientId = GetClientId();
			string uid = HardwareTool.GetUserHID();
			List<string> styleNames = stylePathes.Select(Path.GetFileNameWithoutExtension).ToList();
			StylesData stylesData = new StylesData
			{
				Quantity = stylePathes.Count
			};
			foreach (string styleName in styleNames)
			{
				stylesData.Styles.Add(styleName);
			}
			string appData = JsonConvert.SerializeObject(stylesData);
			return new Dictionary<string, string>
			{
				["UID"] = uid,
				["Date"] = date,
				["CID"] = clientId,
				["Bundle_id"] = _bundleId.ToString(),
				["isTrial"] = _isTrial,
				["Category"] = "Image edit",
				["Action"] = "Add new style",
				["Version"] = _version,
				["appData"] = appData
			};
		}

		private Dictionary<string, string> GetStartTrialData(string email)
		{
			string date = DateTime.UtcNow.ToString("yyyyMMddHHmmss");
			string clientId = GetClientId();
			string uid = HardwareTool.GetUserHID();
			return new Dictionary<string, string>
			{
				["UID"] = uid,
				["Date"] = date,
				["CID"] = clientId,
				["Bundle_id"] = _bundleId.ToString(),
				["Version"] = _version,
				["Email"] = email
			};
		}

		/// <summary>
		/// Serialised as the appData JSON for the "Add new style" event.
		/// </summary>
		private class StylesData
		{
			public int Quantity { get; set; }

			public List<string> Styles { get; } = new List<string>();
		}

		private class DataPair
		{
			public string Ext { get; set; }

			public long Size { get; set; }
		}

		/// <summary>
		/// Serialised as the appData JSON for the import event: one extension and byte size per
		/// imported file.
		/// </summary>
		private class ImportData
		{
			public int Quantity { get; set; }

			public void AddDataPair(string ext, long size)
			{
				Format.Add(new DataPair
				{
					Ext = ext,
					Size = size
				});
			}

			public List<DataPair> Format { get; } = new List<DataPair>();
		}

		private class StartupData
		{
			public string From { get; set; }
		}

		private class ExportData
		{
			public int Quantity { get; set; }

			public string Format { get; set; }

			public string Destination { get; set; }

			public string ColorProfile { get; set; }
		}

		private class ImageEditData
		{
			public string Style { get; set; }
		}

		private Dictionary<string, string> GetImportData(IEnumerable<string> imagePathes)
		{
			string date = DateTime.UtcNow.ToString("yyyyMMddHHmmss");
			string clientId = GetClientId();
			string uid = HardwareTool.GetUserHID();
			List<string> paths = imagePathes.ToList();
			ImportData importData = new ImportData
			{
				Quantity = paths.Count
			};
			foreach (string path in paths)
			{
				// Path.GetExtension keeps the leading dot, as in ".jpg"; a path that no longer
				// exists makes FileInfo.Length throw, and the whole call fails.
				importData.AddDataPair(Path.GetExtension(path), new FileInfo(path).Length);
			}
			string appData = JsonConvert.SerializeObject(importData);
			return new Dictionary<string, string>
			{
				["UID"] = uid,
				["Date"] = date,
				["CID"] = clientId,
				["Bundle_id"] = _bundleId.ToString(),
				["isTrial"] = _isTrial,
				["Category"] = "Load image",
				["Action"] = "Import",
				["Version"] = _version,
				["appData"] = appData
			};
		}

		private async Task<bool> GetServerResponse(string url, Dictionary<string, string> dict)
		{
			string requestData = BuildRequestData(dict);
			SerialValidationResultEnum serverResult = await GetServerResult(url, requestData);
			// Only SuccessfullyValidated counts as true; connection failures and unparsable
			// replies all give false.
			return serverResult == SerialValidationResultEnum.SuccessfullyValidated;
		}

		private async Task<SerialValidationResultEnum> GetServerResult(string url, string requestData, bool isTrialResponse = false)
		{
			// ResultUndefined marks "no exception so far"; only then is the reply text parsed.
			SerialValidationResultEnum result = SerialValidationResultEnum.ResultUndefined;
			WebRequest request = await GetHttpWebRequest(url, requestData);
			string responseData = string.Empty;
			try
			{
				using (WebResponse responseResult = await request.GetResponseAsync())
				{
					Stream responseStream = responseResult?.GetResponseStream();
					if (responseStream != null)
					{
						responseData = new StreamReader(responseStream).ReadToEnd();
					}
				}
			}
			catch (WebException)
			{
				result = SerialValidationResultEnum.ConnectionToServerFailed;
			}
			catch (ProtocolViolationException)
			{
				result = SerialValidationResultEnum.ConnectionToServerFailed;
			}
			result = ((result == SerialValidationResultEnum.ResultUndefined) ? GetResponseResult(responseData, isTrialResponse) : result);
			return result;
		}

		private SerialValidationResultEnum GetResponseResult(string responseData, bool isTrialResponse = false)
		{
			if (string.IsNullOrEmpty(responseData))
			{
				return SerialValidationResultEnum.ResultUndefined;
			}
			// Example: {"status":"success","result":1} trims to status":"success","result":1 and
			// splits into status", "success", "result", 1 (each quoted except the last), so the
			// first key keeps only its closing quote.
			string[] array = responseData.Trim('"', '{', '}').Split(',', ':');
			int num = Array.IndexOf(array, "status\"");
			// A missing status, or any value other than success, maps to ConnectionToDBFailed.
			if (num < 0 || array[num + 1] != "\"success\"")
			{
				return SerialValidationResultEnum.ConnectionToDBFailed;
			}
			int num2 = Array.IndexOf(array, "\"result\"");
			if (num2 < 0)
			{
				return SerialValidationResultEnum.ResultUndefined;
			}
			// Convert.ToInt32 throws if the token after "result" is not a plain integer; a numeric
			// value is cast straight to the enum.
			int num3 = Convert.ToInt32(array[num2 + 1]);
			if (!isTrialResponse)
			{
				return (SerialValidationResultEnum)num3;
			}
			// With isTrialResponse set, the number is taken as the trial day count and the call
			// counts as validated.
			TrialDays = num3;
			return SerialValidationResultEnum.SuccessfullyValidated;
		}

		/// <summary>
		/// A WebException while writing the body is swallowed and the request is still returned,
		/// leaving any failure to the response call in GetServerResult.
		/// </summary>
		private async Task<WebRequest> GetHttpWebRequest(string url, string data)
		{
			byte[] dataBytes = Encoding.UTF8.GetBytes(data);
			HttpWebRequest request = WebRequest.CreateHttp(url);
			request.Method = "POST";
			request.ContentType = "application/x-www-form-urlencoded";
			request.ContentLength = dataBytes.Length;
			try
			{
				using (Stream stream = await request.GetRequestStreamAsync())
				{
					stream.Write(dataBytes, 0, dataBytes.Length);
					stream.Close();
				}
			}
			catch (WebException)
			{
			}
			return request;
		}

		private string GetCurrentResolution()
		{
			// Bounds of the primary screen, formatted as width x height, for example "1920x1080".
			return GetResolution(System.Windows.Forms.Screen.PrimaryScreen.Bounds.Size);
		}

		private List<string> GetAllResolutions()
		{
			List<string> resolutions = new List<string>();
			foreach (System.Windows.Forms.Screen screen in System.Windows.Forms.Screen.AllScreens)
			{
				resolutions.Add(GetResolution(screen.Bounds.Size));
			}
			return resolutions;
		}

		private string GetResolution(System.Drawing.Size resolution)
		{
			return $"{resolution.Width}x{resolution.Height}";
		}

		private static string GetMd5Hash(string input)
		{
			// An empty input returns an empty string instead of the hash of no bytes.
			if (string.IsNullOrEmpty(input))
			{
				return string.Empty;
			}
			byte[] bytes = Encoding.UTF8.GetBytes(input);
			using (MD5 md5 = MD5.Create())
			{
				return EncodingTool.ByteArrayToString(md5.ComputeHash(bytes));
			}
		}

		private string GetWindowsVersion()
		{
			string productName = string.Empty;
			try
			{
				// Any failure here, such as a missing key giving a null value, is caught and
				// yields an empty string.
				productName = Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion", "ProductName", "").ToString();
			}
			catch
			{
			}
			return productName;
		}

		private string BytesToGbytes(string bytes)
		{
			string result = string.Empty;
			// Example: "4294967296" becomes "4.0"; null or non-numeric text gives an empty string.
			if (ulong.TryParse(bytes, out var byteCount))
			{
				result = (byteCount / 1024.0 / 1024.0 / 1024.0).ToString("F1");
			}
			return result;
		}

		private string Aggregate(IEnumerable<string> stringList, string separator = "")
		{
			StringBuilder stringBuilder = new StringBuilder();
			foreach (string item in stringList)
			{
				stringBuilder.Append(item + separator);
			}
			// Removes the trailing separator: ["a","b"] with ";" builds "a;b;" and returns "a;b".
			// An empty list returns "", and with an empty separator nothing is removed.
			if (stringBuilder.Length >= separator.Length)
			{
				stringBuilder.Remove(stringBuilder.Length - separator.Length, separator.Length);
			}
			return stringBuilder.ToString();
		}
	}
}
