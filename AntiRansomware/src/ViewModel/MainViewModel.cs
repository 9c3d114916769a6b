/*
 * Application-wide view model that loads persisted settings, builds the list of watched folders
 * and starts file monitoring through a MonitorViewModel. Initialise fetches settings from XML
 * storage and merges default and custom folders into WatchedFolders. It then drops folders that no
 * longer exist on disk and restarts scans for folders stored as watched. WatchedFolders is the
 * live list: every add, remove or folder property change copies it into Settings.Folders and
 * stores the model again. Settings changes drive the logon task, the critical-process state and
 * the process watcher, and Finalise stops monitoring and persists settings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using LordaNia;
using LordaNia.ViewModels;
using NordaZa;
using AbLog;
using AbSystem.Model;
using AbTaskScheduler;
using AntiRansomware.Annotations;
using AntiRansomware.Model;
using AntiRansomware.View.Windows;
using AntiRansomware.ViewModel.Commands;
using AntiRansomware.ViewModel.ValueObjects;
using KKCore;
using KKCore.Model;
using KKCore.ViewModel;
using KKCore.ViewModel.Commands;
using Monitor.ViewModel;

namespace AntiRansomware.ViewModel
{
	[SuppressMessage("ReSharper", "ExplicitCallerInfoArgument")]
	public class MainViewModel : BaseMainViewModel
	{
		/// <summary>
		/// Single shared instance created at type load; the constructor is private, so other
		/// classes, such as MonitorViewModel, reach settings, folders and commands through this
		/// field.
		/// </summary>
		public static MainViewModel Instance = new MainViewModel();

		private Visibility _debugVisibility;

		/// <summary>
		/// Held as object so it can be passed by ref to XmlModelStorer, which may replace it with
		/// the loaded model; the Settings property casts it back.
		/// </summary>
		private object _settings;

		private Window _mainWindow;

		public RansomwareVaccinViewModel Vaccin;

		public RebootCommand RebootCommand { get; }
		public ObservableCollection<FolderVo> WatchedFolders { get; }
		public MonitorViewModel MonitorViewModel { get; set; }
		public ViewModel.ValueObjects.Settings Settings => (ViewModel.ValueObjects.Settings) _settings;
		/// <summary>
		/// Reports Minimized until a main window has been set through SetMainWindow.
		/// </summary>
		public WindowState WindowState => _mainWindow?.WindowState ?? WindowState.Minimized;
		public AntiRansomwareInformation AntiRansomwareInformation => (AntiRansomwareInformation) AppInformation;

		/// <summary>
		/// The collection listener is attached before any folder is added, so each folder added
		/// later also gets its PropertyChanged subscription.
		/// </summary>
		private MainViewModel()
		{
			FiniteStateMaschiene = new StateMaschiene();
			_settings = new ViewModel.ValueObjects.Settings();
			WatchedFolders = new ObservableCollection<FolderVo>();
			WatchedFolders.CollectionChanged += WatchedFoldersOnCollectionChanged;
			Vaccin = new RansomwareVaccinViewModel();
			RebootCommand = new RebootCommand();

			DebugVisibility = Visibility.Hidden;
			PropertyChanged += OnPropertyChanged;
		}

		/// <summary>
		/// Keeps one PropertyChanged subscription per folder in the collection: removed items are
		/// unhooked and added items hooked. Each collection change, including every single add
		/// during Initialise, stores the settings immediately.
		/// </summary>
		private void WatchedFoldersOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
		{
			if (notifyCollectionChangedEventArgs.OldItems != null)
				foreach (var oldItem in notifyCollectionChangedEventArgs.OldItems)
					((INotifyPropertyChanged) oldItem).PropertyChanged -= FolderOnPropertyChanged;
			if (notifyCollectionChangedEventArgs.NewItems != null)
				foreach (var newItem in notifyCollectionChangedEventArgs.NewItems)
					((INotifyPropertyChanged) newItem).PropertyChanged += FolderOnPropertyChanged;

			StoreSettings();
		}

		private void FolderOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
		{
			StoreSettings();
		}

		private void OnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
		{
			// Only AppState changes matter; when the state machine reaches NoUser, the settings
			// dialog is shown.
			if (propertyChangedEventArgs.PropertyName != nameof(AppState))
				return;

			if (AppState.Equals(BaseState.NoUser))
				OpenSettingsWindow();
		}

		/// <summary>
		/// ShowDialog blocks until the user closes the window, so settings are stored and the
		/// confirm event is fired only afterwards, and only if the command accepts that event in
		/// the current state.
		/// </summary>
		private void OpenSettingsWindow()
		{
			var window = new SettingsWindow
			             {
				             WindowStartupLocation = WindowStartupLocation.CenterScreen, ShowInTaskbar = true, DataContext = this
			             };
			window.Activate();
			window.Focus();
			window.ShowDialog();
			StoreSettings();

			if (BaseCommands.FsmFireEventCommand.CanExecute(BaseEvent.ConfirmEvent))
				BaseCommands.FsmFireEventCommand.Execute(BaseEvent.ConfirmEvent);
		}

		public void SetMainWindow(MainWindow window)
		{
			_mainWindow = window;

			// The StateChanged subscription exists only in debug mode; otherwise WindowState
			// notifications come only from explicit RefreshWindowState calls.
			if (AppInformation.DebugMode)
				window.StateChanged += MainWindowOnStateChanged;
		}


		private void MainWindowOnStateChanged(object sender, EventArgs eventArgs)
		{
			RefreshWindowState();
		}

		/// <summary>
		/// Debug-only key handler: pressing D toggles debug controls between Visible and Collapsed,
		/// and the initial Hidden value also toggles to Visible.
		/// </summary>
		private void MainWindowOnKeyDown(object sender, KeyEventArgs keyEventArgs)
		{
			if (keyEventArgs.Key != Key.D)
				return;

			DebugVisibility = DebugVisibility == Visibility.Visible
				? Visibility.Collapsed
				: Visibility.Visible;
		}

		public void RefreshWindowState()
		{
			OnPropertyChanged(nameof(WindowState));
		}

		/// <summary>
		/// Order matters. Custom folders are collected from the stored settings before any folder
		/// is added, because each add to WatchedFolders calls StoreSettings, which overwrites
		/// Settings.Folders with the current WatchedFolders contents. Existence is checked only
		/// after both kinds are in the list, so ActivateMonitors sees the final set.
		/// </summary>
		public void Initialise()
		{
			if (AppInformation.DebugMode)
				Application.Current.MainWindow.KeyDown += MainWindowOnKeyDown;

			// Replaces _settings by ref with the stored model; the Language fallback covers a
			// stored model without one.
			XmlModelStorer.FetchModel(ref _settings, AppInformation);
			Settings.Language = Settings.Language ?? new LanguageViewModel();
			Settings.PropertyChanged += SettingsOnPropertyChanged;

			// Elevation at startup happens only when the stored setting asks for it, before any
			// monitor is created.
			if (Settings.SetAsCriticalProcess)
				CriticalProcess.ElevateCurrentProcess(true);

			MonitorViewModel = new MonitorViewModel();
			// The monitor receives the stored template selections, which it merges with the
			// template files on disk.
			MonitorViewModel.Initialise(Settings.Templates);

			if (Settings.Folders == null)
				Settings.Folders = new List<FolderVo>();

			var itemsToBePreserved = FetchCustomFolders();

			SetupDefaultFolders();

			SetupCustomFolders(itemsToBePreserved);

			RemoveNonExistingFolders();

			// Restarts scanning for each watched-list folder whose path matches a folder flagged
			// as watched in Settings.Folders.
			ActivateMonitors(Settings.Folders, WatchedFolders);

			MonitorViewModel.Start();

			Vaccin.BADRabbitVaccin();

			ToggleStartWithWindows();
		}

		/// <summary>
		/// With no stored folders, the four user video, picture, document and music folders are
		/// added with translated names and all marked watched. Otherwise the stored non-custom
		/// folders are added, skipping any path already present.
		/// </summary>
		private void SetupDefaultFolders()
		{
			Settings.NumberOfDefaultFolder = 4;

			if (Settings.Folders.Count == 0)
			{
				WatchedFolders.Add(new FolderVo
				                   {
					                   Path = Environment.GetFolderPath(Environment.SpecialFolder.MyVideos),
					                   Name = LanguageHelper.Instance.GetTranslation("KKCore", Environment.SpecialFolder.MyVideos.ToString())
				                   });
				WatchedFolders.Add(new FolderVo
				                   {
					                   Path = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures),
					                   Name = LanguageHelper.Instance.GetTranslation("KKCore", Environment.SpecialFolder.MyPictures.ToString())
				                   });
				WatchedFolders.Add(new FolderVo
				                   {
					                   Path = Environment.GetFolderPath(Environment.SpecialFolder.Personal),
					                   Name = LanguageHelper.Instance.GetTranslation("KKCore", Environment.SpecialFolder.Personal.ToString())
				                   });
				WatchedFolders.Add(new FolderVo
				                   {
					                   Path = Environment.GetFolderPath(Environment.SpecialFolder.MyMusic),
					                   Name = LanguageHelper.Instance.GetTranslation("KKCore", Environment.SpecialFolder.MyMusic.ToString())
				                   });
				WatchDefaultFolders();
			}
			else
			{
				foreach (var folderVo in Settings.Folders)
				{
					if (!folderVo.CustomFolder && WatchedFolders.FirstOrDefault(t => t.Path == folderVo.Path) == null)
						WatchedFolders.Add(folderVo);
				}
			}
		}

		private void WatchDefaultFolders()
		{
			// Copies the references from WatchedFolders, so flagging each entry watched also flags
			// the same objects in the live list.
			Settings.Folders = new List<FolderVo>(WatchedFolders.ToArray());
			foreach (var setting in Settings.Folders)
				setting.IsWatched = true;
		}

		/// <summary>
		/// Returns stored custom folders whose path is not yet in WatchedFolders; Initialise calls
		/// it while that list is still empty.
		/// </summary>
		private List<FolderVo> FetchCustomFolders()
		{
			var list = new List<FolderVo>();

			// Store custom folders
			if (Settings.Folders.Count != 0)
				foreach (var folderVo in Settings.Folders)
					if (folderVo.CustomFolder && WatchedFolders.FirstOrDefault(t => t.Path == folderVo.Path) == null)
						list.Add(folderVo);

			return list;
		}

		/// <summary>
		/// Adds custom folders in stored order: all of them when the CustomiseFolder feature is on,
		/// otherwise at most NumerOfCustomFolders. Example: 5 stored folders and a limit of 2 add
		/// list[0] and list[1]; a limit of 0 adds none.
		/// </summary>
		private void SetupCustomFolders(List<FolderVo> list)
		{
			// Restore all folders that is used
			if (list.Count != 0)
			{
				var numberOfItems = AntiRansomwareInformation.Features.CustomiseFolder
					? list.Count
					: AntiRansomwareInformation.Features.NumerOfCustomFolders;

				for (int i = 0; i < numberOfItems && i < list.Count; i++)
					WatchedFolders.Add(list[i]);
			}
		}

		/// <summary>
		/// Walks backwards so RemoveAt does not shift the indexes still to be visited; each removal
		/// also stores the settings through the collection handler.
		/// </summary>
		private void RemoveNonExistingFolders()
		{
			var count = WatchedFolders.Count - 1;
			for (var i = count; i >= 0; i--)
				if (!Directory.Exists(WatchedFolders[i].Path))
					WatchedFolders.RemoveAt(i);
		}

		/// <summary>
		/// Returns the launcher executable path inside the installation folder found for the app
		/// id, or an empty string when no installation path is known.
		/// </summary>
		public static string GetStartupPath(string appId)
		{
			string value = "";
			var basePath = NordaZa.Api.GetInstallationPath(NordaZa.Api.GenerateIdFromAppId(appId));
			if (!string.IsNullOrWhiteSpace(basePath))
				value = Path.Combine(basePath, "NordaZa.exe");

			return value;
		}

		/// <summary>
		/// With StartWithWindows on, registers a logon task that runs the launcher with the silent
		/// parameter, and an empty launcher path only logs an error. With it off, deletes tasks
		/// under both the fixed name and the current title.
		/// </summary>
		private void ToggleStartWithWindows()
		{
			var value = GetStartupPath(AbstractApplication.Information.AppId);
			if (Settings.StartWithWindows)
			{
				if (!string.IsNullOrWhiteSpace(value))
					RunAppHelper.AtUserLogon(AppInformation, AppInformation.Title, AppInformation.Title, value,
						AbstractApplication.SilentParameter);
				else
					Log.Error($"Could not schedule a start with windows, this is the path: {value}");
			}
			else
			{
				TaskSchedulerHelper.DeleteTask(AppInformation, "Anti Ransomware", true);
				TaskSchedulerHelper.DeleteTask(AppInformation, AppInformation.Title, true);
			}
		}

		/// <summary>
		/// Applies each setting as it changes. Critical-process changes are ignored in debug mode,
		/// and the process watcher is started or stopped without awaiting the result.
		/// </summary>
		private void SettingsOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
		{
			if (propertyChangedEventArgs.PropertyName == nameof(Settings.StartWithWindows))
			{
				ToggleStartWithWindows();
				return;
			}

			if (propertyChangedEventArgs.PropertyName == nameof(Settings.SetAsCriticalProcess))
			{
				if (AntiRansomwareInformation.DebugMode)
					return;

				CriticalProcess.ElevateCurrentProcess(Settings.SetAsCriticalProcess);
				return;
			}

			if (propertyChangedEventArgs.PropertyName == nameof(Settings.WatchProcess))
			{
				if (Settings.WatchProcess)
					AlbeLix.Helper.DebugHelper.FireAndForget(MonitorViewModel.StartWatcher());
				else
					AlbeLix.Helper.DebugHelper.FireAndForget(MonitorViewModel.StopWatcher());
			}
		}

		/// <summary>
		/// For each folder in sink whose path matches a folder in source marked watched, clears its
		/// IsWatched flag and runs StartScanCommand on it.
		/// </summary>
		private static void ActivateMonitors(IEnumerable<FolderVo> source, IEnumerable<FolderVo> sink)
		{
			// Uses arrays as they are and otherwise materialises each sequence once, since both
			// are enumerated repeatedly in the nested loops.
			var src = source as FolderVo[] ?? source.ToArray();
			var dst = sink as FolderVo[] ?? sink.ToArray();
			var command = new StartScanCommand();
			foreach (var testFolder in dst)
			{
				foreach (var folder in src)
				{
					if (folder.Path != testFolder.Path || !folder.IsWatched)
						continue;
					testFolder.IsWatched = false;
					command.Execute(testFolder);
				}
			}
		}

		/// <summary>
		/// Stops the monitors, turns off critical-process state, persists settings and removes the
		/// honeypots through the static Dispose; returns true when no exception escapes.
		/// </summary>
		public async Task<bool> Finalise()
		{
			if (MonitorViewModel != null)
				await MonitorViewModel.Stop();
			else
				await MonitorViewModel.StopWatcher();

			CriticalProcess.ElevateCurrentProcess(false);
			StoreSettings();
			MonitorViewModel.Dispose();

			return true;
		}

		public void StoreSettings()
		{
			// Snapshots WatchedFolders into Settings.Folders first, so the stored XML matches the
			// live list.
			Settings.Folders = new List<FolderVo>(WatchedFolders);
			XmlModelStorer.StoreModel(ref _settings, AppInformation);
		}

		public Visibility DebugVisibility
		{
			get { return _debugVisibility; }
			set
			{
				if (value == _debugVisibility) return;
				_debugVisibility = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Returns false for a missing file; otherwise opens Explorer with the file selected,
		/// quoting the full path so spaces in it survive.
		/// </summary>
		public bool ExploreFile(string filePath)
		{
			if (!File.Exists(filePath))
				return false;

			filePath = Path.GetFullPath(filePath);
			System.Diagnostics.Process.Start("explorer.exe", $"/select,\"{filePath}\"");

			return true;
		}
	}
}
