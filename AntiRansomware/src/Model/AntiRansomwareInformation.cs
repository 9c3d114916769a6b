using System.Diagnostics;
using System.Windows.Forms;
using AlbeLix.Models;

namespace AntiRansomware.Model
{
    /// <summary>
    /// The application information of AntiRansomware, with its purchase tier.
    /// </summary>
    public class AntiRansomwareInformation : AppInformation
    {
        public AntiRansomwareInformation()
        {
            AppName = "AntiRansomware";
            CompanyName = "Obrotia";
            Title = "Anti Ransomware";
            AppId = "82";
            Version = typeof(AntiRansomwareInformation).Assembly.GetName().Version.ToString();
            DebugMode = Debugger.IsAttached;
        }

        /// <summary>
        /// True when Windows was booted into safe mode.
        /// </summary>
        public bool IsInSafeMode => SystemInformation.BootMode != BootMode.Normal;

        /// <summary>
        /// The purchase tier; the program starts unpaid.
        /// </summary>
        public PurchaseFeatures Features { get; } = new PurchaseFeatures();
    }

    /// <summary>
    /// What the purchase unlocks; the defaults are the unpaid tier.
    /// </summary>
    public class PurchaseFeatures
    {
        /// <summary>
        /// Any number of custom folders may be watched.
        /// </summary>
        public bool CustomiseFolder { get; set; }

        /// <summary>
        /// The custom folders watched without CustomiseFolder.
        /// </summary>
        public int NumerOfCustomFolders { get; set; } = 2;
    }
}
