namespace CalsaTo.Integrations.Common.Interfaces
{
    /// <summary>
    /// A progress window for a long import or export that the user can cancel.
    /// </summary>
    public interface IProgressPopup
    {
        void BeginProgressPopup();

        void UpdateProgress(IProgressMessage progress);

        ICancellableProgress CreateCancellableProgress();

        void CloseProgressPopup();
    }
}
