using Caliburn.Micro;
using alroVel.Activity;

namespace EvriNia.Activities
{
    /// <summary>
    /// The result of an FTP test, shown under the ride's summary: passed or not, the FTP before
    /// and the FTP the test gave.
    /// </summary>
    public class FtpTestResultViewModel : PropertyChangedBase
    {
        public FtpTestResultViewModel(dravivioActivityFTPResult result)
        {
            Success = result.Success;
            OldValue = result.OldValue;
            NewValue = result.NewValue;
        }

        public bool Success { get; private set; }

        public int OldValue { get; private set; }

        public int NewValue { get; private set; }
    }
}
