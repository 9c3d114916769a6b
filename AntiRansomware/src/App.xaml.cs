using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using AntiRansomware.Model;
using AntiRansomware.View.Windows;
using AntiRansomware.ViewModel;
using KKCore;
using KKCore.Model;

namespace AntiRansomware
{
    /// <summary>
    /// The start of AntiRansomware.
    /// </summary>
    public partial class App : AbstractApplication
    {
        /// <summary>
        /// Creates the main window and initialises the main view model; the window stays hidden when
        /// started with SilentParameter. Then the state machine moves from the start on.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            var information = new AntiRansomwareInformation();
            Information = information;
            base.OnStartup(e);

            var firstRun = !File.Exists(XmlModelStorer.GetPath(information));
            var window = new MainWindow();
            MainViewModel.Instance.SetMainWindow(window);
            MainViewModel.Instance.Initialise();
            if (!e.Args.Contains(SilentParameter))
                window.Show();

            ((StateMaschiene)MainViewModel.Instance.FiniteStateMaschiene).Start(firstRun, information.IsInSafeMode);
        }

        /// <summary>
        /// Finalise runs off the GUI thread, which is shutting down.
        /// </summary>
        protected override void OnExit(ExitEventArgs e)
        {
            Task.Run(() => MainViewModel.Instance.Finalise()).Wait();
            base.OnExit(e);
        }
    }
}
