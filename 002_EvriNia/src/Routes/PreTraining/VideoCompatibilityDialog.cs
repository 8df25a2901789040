using EvriNia.Controls;

namespace EvriNia.Routes.PreTraining
{
    /// <summary>
    /// Asks what to do where the downloaded video is not the version the ride plays (with or
    /// without the AR viewer's optical-flow data).
    /// </summary>
    public class VideoCompatibilityDialog
    {
        public enum VideoCompatibilityDialogResult
        {
            Delete,
            UseStream,
            Cancel
        }

        private readonly DialogService _dialogService;
        private readonly bool _targetAR;

        public VideoCompatibilityDialog(DialogService dialogService, bool targetAR)
        {
            _dialogService = dialogService;
            _targetAR = targetAR;
        }

        public VideoCompatibilityDialogResult ShowDialog()
        {
            string answer = _dialogService.ShowMessageDialog(
                new[] { Resources.btnDeleteVideo, Resources.btnStreamVideo, Properties.Resources.btnCancel },
                _targetAR ? Resources.txtVideoNotForAR : Resources.txtVideoOnlyForAR,
                Resources.txtVideoCompatibility);
            return answer == Resources.btnDeleteVideo ? VideoCompatibilityDialogResult.Delete
                : answer == Resources.btnStreamVideo ? VideoCompatibilityDialogResult.UseStream
                : VideoCompatibilityDialogResult.Cancel;
        }
    }
}
