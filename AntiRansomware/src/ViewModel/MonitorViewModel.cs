/*
 * Runs the file-protection monitors: a process monitor, a honeypot monitor for each of three user
 * profile folders, one folder monitor per watched folder and a process watcher shared by all
 * instances. Initialise merges template selections from settings with the definition files shipped
 * in the assets folder. It also registers used templates and guarded extensions on Api and creates
 * the honeypots, which Start then starts. Changes to a template's IsUsed switch it on or off while
 * running. Threat level changes on Api.Status trigger the reboot command, and a session ending
 * stops the watcher and removes the honeypots.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using AlbeLix.Helper;
using AbLog;
using AntiRansomware.Annotations;
using AntiRansomware.Model;
using AntiRansomware.ViewModel.Commands;
using AntiRansomware.ViewModel.ValueObjects;
using Monitor;
using Monitor.Model.DataTransferObjects;
using Monitor.ViewModel;
using Microsoft.Win32;
using Newtonsoft.Json;

namespace AntiRansomware.ViewModel
{
	using System.Diagnostics.CodeAnalysis;

	[SuppressMessage("ReSharper", "ExplicitCallerInfoArgument")]
	public class MonitorViewModel : INotifyPropertyChanged
	{
		/// <summary>
		/// Runs when the session ends; it is async void, so exceptions are caught and logged here
		/// rather than escaping the event handler.
		/// </summary>
		private static async void WindowsShutsDown()
		{
			try
			{

				await WatcherController.Stop();
				Dispose();
			}
			catch (Exception e)
			{
				Log.Info("SystemEventsOnSessionEnding", e);
			}
		}


		/// <summary>
		/// Static so the session-ending handler can call it without an instance; it removes the
		/// honeypots only.
		/// </summary>
		public static void Dispose()
		{
			RemoveHoneyPots();
		}

		public event PropertyChangedEventHandler PropertyChanged;

		[NotifyPropertyChangedInvocator]
		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		private readonly Api _processMonitorApi;
		/// <summary>
		/// Keyed by folder path, holding at most one folder monitor per path.
		/// </summary>
		private readonly Dictionary<string, Api> _monitorApis = new Dictionary<string, Api>();
		private readonly Dictionary<string, Api> _honeypotApis = new Dictionary<string, Api>();


		/// <summary>
		/// One watcher shared by all instances, created in the static constructor.
		/// </summary>
		private static readonly WatcherController WatcherController;

		private bool _isMonitorPaused;
		private ObservableCollection<UsedTemplates> _templates;
		/// <summary>
		/// Joined to the application base directory by plain string concatenation.
		/// </summary>
		private const string TemplatePath = "\\Assets\\RansomewareTemplates";
		private const string TemplateFilter = "*Definition.json";

		public MonitorViewModel()
		{
			IsMonitorPaused = false;
			_processMonitorApi = Api.CreateProcessMonitorApi();
			Status.PropertyChanged += StatusOnPropertyChanged;
		}

		/// <summary>
		/// Subscribes to session ending once per process, however many instances exist.
		/// </summary>
		static MonitorViewModel()
		{
			WatcherController = new WatcherController();
			SystemEvents.SessionEnding += (sender, args) => WindowsShutsDown();
		}

		public static async Task<bool> StartWatcher()
		{
			return await WatcherController.Start();
		}

		public static async Task<bool> StopWatcher()
		{
			return await WatcherController.Stop();
		}

		/// <summary>
		/// Adding the same folder twice throws, since Dictionary.Add rejects duplicate keys.
		/// </summary>
		private void AddHoneypotFolder(string folder)
		{
			var newApi = Api.CreateHoneyPot("honey", new FolderVo { Path = folder });
			_honeypotApis.Add(folder, newApi);
		}

		/// <summary>
		/// Templates are loaded and activated first, then extensions registered and honeypots
		/// created but not started. Entries without a template file are dropped before listeners
		/// are attached, so only surviving entries get IsUsed handlers.
		/// </summary>
		public void Initialise(ObservableCollection<UsedTemplates> settings)
		{
			if (!InitialiseTemplate(settings))
				Log.Error("Templates are missing, reinstall the program");

			ActivateFileExtension();

			AddHoneypotFolder(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
			AddHoneypotFolder(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));
			AddHoneypotFolder(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile));

			RemoveEmptyTemplates();

			AddListener();
		}

		public static void RemoveHoneyPots()
		{
			Api.RemoveHoneyPot(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
			Api.RemoveHoneyPot(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));
			Api.RemoveHoneyPot(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile));
		}

		private bool InitialiseTemplate(ObservableCollection<UsedTemplates> settings)
		{
			// Throws if the template folder does not exist, since Directory.GetFiles requires an
			// existing directory.
			var files = Directory.GetFiles($"{AppDomain.CurrentDomain.BaseDirectory}{TemplatePath}", TemplateFilter);
			// Reuses the collection from settings, so entries added here end up in the persisted
			// list.
			Templates = settings ?? new ObservableCollection<UsedTemplates>();

			foreach (var file in files)
			{
				var template = ReadTemplateFile(file);

				if (string.IsNullOrWhiteSpace(template?.Id))
					continue;

				// A template id with no stored entry is added as used, so new templates are on by
				// default; an existing entry keeps its IsUsed choice and only gets its Template
				// refreshed.
				var t = Templates.FirstOrDefault(es => es.TemplateId == template.Id);
				if (t == null)
				{
					t = new UsedTemplates { TemplateId = template.Id, IsUsed = true };
					Templates.Add(t);
				}
				t.Template = template;
				if (t.IsUsed)
					ActivateTemplate(template.Id);
			}

			// True when at least one entry found its template file; false when none loaded, for
			// example an empty folder.
			return Templates.Any(t => t.Template != null);
		}

		private void AddListener()
		{
			foreach (var usedTemplate in Templates)
				usedTemplate.PropertyChanged += UsedTemplatesOnPropertyChanged;
		}

		private void UsedTemplatesOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
		{
			if (propertyChangedEventArgs.PropertyName != nameof(UsedTemplates.IsUsed))
				return;

			var usedTemplates = (UsedTemplates)sender;
			// The IsActivated checks keep repeated IsUsed notifications from adding or removing
			// the same template twice.
			if (usedTemplates.IsUsed && !usedTemplates.IsActivated)
				ActivateTemplate(usedTemplates.TemplateId);
			else if (!usedTemplates.IsUsed && usedTemplates.IsActivated)
				DeactivateTemplate(usedTemplates.TemplateId);
		}

		/// <summary>
		/// Removes one missing entry per pass and searches again, so the collection is never
		/// changed while being enumerated.
		/// </summary>
		private void RemoveEmptyTemplates()
		{
			while (true)
			{
				var usedTemplates = Templates.FirstOrDefault(t => t.Template == null);
				if (usedTemplates == null)
					return;
				Log.Warn($"{nameof(MonitorViewModel)}: {nameof(RemoveEmptyTemplates)} - {usedTemplates.TemplateId} was not found!");
				Templates.Remove(usedTemplates);
			}
		}

		private static void ActivateFileExtension()
		{
			foreach (var s in new[]
			             { // https://fileinfo.com/filetypes/common

				             // Video
				             ".avi", ".mkv", ".mov", ".mp4", ".mpg", ".mpeg",

				             // Audio file extensions
				             ".aac", ".m4a", ".mp3", ".ogg",

				             // Graphic file extensions
				             ".bmp", ".gif", ".jpeg", ".jpg", ".png", ".tga", ".tif", ".tiff", ".raw", ".crw", ".raf", ".ptx", ".orf",	".psd", ".ai", ".eps",

				             // Document, and text file extensions
				             ".docx", ".doc", ".mpp", ".odt", ".ods", ".ott",	".sdd", ".sdw", ".sxw", ".sdc",	".pdf", ".ppt", ".pptx", ".pub",	".xls",	".xlsx",
				             ".txt", ".csv", ".xml", ".json", ".rtf", ".text",	".dbx", ".eml",	".msg",	".pst",	".vcf", ".7z",

				             // Zip file extensions					
				             ".7z", ".zip", ".rar", ".gz", ".gzip", ".tar", ".tar.gz"
			             })
				Api.GuardedExtensions.Add(s);
		}

		private void ActivateTemplate(string id)
		{
			// Only entries not yet activated are registered, so a second call for the same id has
			// no effect.
			foreach (var template in Templates.Where(t => t.TemplateId == id && !t.IsActivated))
			{
				template.IsActivated = true;
				Api.GuardingTemplate.Add(template.Template);
			}
		}

		private void DeactivateTemplate(string id)
		{
			foreach (var template in Templates.Where(t => t.TemplateId == id && t.IsActivated))
			{
				template.IsActivated = false;
				Api.GuardingTemplate.Remove(template.Template);
			}
		}

		public bool IsMonitorPaused
		{
			get { return _isMonitorPaused; }
			set
			{
				if (value == _isMonitorPaused) return;
				_isMonitorPaused = value;
				OnPropertyChanged();
			}
		}

		public ObservableCollection<UsedTemplates> Templates
		{
			get { return _templates; }
			set
			{
				if (Equals(value, _templates))
					return;

				_templates = value;
				OnPropertyChanged();
			}
		}

		public StatusVo Status => Api.Status;

		/// <summary>
		/// Starts the process monitor and honeypots, and the watcher without awaiting it; folder
		/// monitors are started separately through SetupNewApi.
		/// </summary>
		public void Start()
		{
			_processMonitorApi.Start();

			foreach (var honeypotApi in _honeypotApis)
				honeypotApi.Value.Start();

			DebugHelper.FireAndForget(StartWatcher());
		}

		public async Task<bool> Stop()
		{
			await _processMonitorApi.Stop();

			foreach (var honeypotApi in _honeypotApis)
				await honeypotApi.Value.Stop();

			await StopWatcher();
			
			return true;
		}

		/// <summary>
		/// A null monitor removes the folder from the main watched list, which also stores the
		/// settings. If a monitor already exists for the path, that one is started instead and the
		/// new one is discarded.
		/// </summary>
		public void SetupNewApi(FolderVo folder)
		{
			var api = Api.CreateFolderMonitorApi(folder);
			if (api == null)
			{
				MainViewModel.Instance.WatchedFolders.Remove(folder);
				return;
			}

			if (!_monitorApis.ContainsKey(folder.Path))
				_monitorApis.Add(folder.Path, api);
			else
				_monitorApis.TryGetValue(folder.Path, out api);

			if (api == null)
			{
				Log.Error($"Could not start api for: {folder.Path}");
				return;
			}

			api.Start();
			folder.IsWatched = true;
			IsMonitorPaused = false;
		}

		/// <summary>
		/// Returns true when no monitor exists for the path; otherwise the monitor is removed from
		/// the map before it is stopped and the folder is flagged unwatched.
		/// </summary>
		public async Task<bool> RemoveOldApi(FolderVo folder)
		{
			if (!_monitorApis.ContainsKey(folder.Path))
				return true;

			if (!_monitorApis.TryGetValue(folder.Path, out var api))
				return false;

			_monitorApis.Remove(folder.Path);
			await api.Stop();
			folder.IsWatched = false;

			return true;
		}

		/// <summary>
		/// Stops the folder and process monitors, resets the shared threat state, then waits pause
		/// seconds with IsMonitorPaused true before restarting them. Example: pause 30 waits 30000
		/// ms. Honeypot monitors keep running.
		/// </summary>
		public async Task ResetAllThreatLevels(int pause)
		{
			foreach (var monitorApi in _monitorApis.Values)
				await monitorApi.Stop();

			await _processMonitorApi.Stop();

			Api.ResetThreat();
			IsMonitorPaused = true;

			await Task.Delay(pause * 1000);

			IsMonitorPaused = false;

			_processMonitorApi.Start();
			foreach (var monitorApi in _monitorApis.Values)
				monitorApi.Start();
		}

		/// <summary>
		/// Only Level changes matter. At ShutdownLevel the configured shutdown time is passed to
		/// the reboot command; at WarningLevel the warning value is passed. Other levels do
		/// nothing, and if both settings are equal the shutdown branch wins.
		/// </summary>
		private void StatusOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
		{
			if (propertyChangedEventArgs.PropertyName != nameof(Status.Level))
				return;

			Log.Info($"Threat level Changed{Status.Threat}");
			if (Status.Level == MainViewModel.Instance.Settings.ShutdownLevel)
			{
				MainViewModel.Instance.RebootCommand.Execute(MainViewModel.Instance.Settings.ShutdownTime.ToString());
				Log.Info("Critical level");
			}
			else if (Status.Level == MainViewModel.Instance.Settings.WarningLevel)
			{
				MainViewModel.Instance.RebootCommand.Execute(RebootCommand.Warning);
				Log.Info("Warning level");
			}
		}

		/// <summary>
		/// Logs and returns null on any read or parse failure, which InitialiseTemplate skips like
		/// a file without an id.
		/// </summary>
		private static GuardingTemplate ReadTemplateFile(string path)
		{
			try
			{
				return JsonConvert.DeserializeObject<GuardingTemplate>(File.ReadAllText(path));
			}
			catch (Exception e)
			{
				Log.Error($"{nameof(MonitorViewModel)}: {nameof(ReadTemplateFile)} - ", e);
				return null;
			}
		}
	}
}
