// Stand-in for the vendor's launcher: the contract by which it loads and drives an update plug-in.
namespace NordaZa.UpdateRoutines.Plugin.Base.ApplyUpdate
{
    /// <summary>
    /// An update routine: the launcher calls Init, then CanApplyUpdate, then ApplyUpdate (RevertUpdate on its own).
    /// </summary>
    public interface IApplyUpdate
    {
        void Init(Configuration.UpdateConfiguration config);
        bool CanApplyUpdate();
        void ApplyUpdate();
        void RevertUpdate();
    }
}
