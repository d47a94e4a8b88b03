namespace Dinghy.Interfaces
{
    /// <summary>
    /// Implemented by each platform head: opens the feedback service's popup.
    /// </summary>
    public interface IFeedbackService
    {
        void OpenPopup();
    }
}
