using Caliburn.Micro;
using alroVel;
using System;
using EvriNia.Helper;
using EvriNia.Controls;
using System.Management;

namespace EvriNia.AR
{
    /// <summary>
    /// Checks for conditions so AR scenarios have a high chance to be playable.
    /// </summary>
    public class ARSystemChecker
    {
        private readonly DialogService dialogService = IoC.Get<DialogService>();

        /// <summary>
        /// Static, so once the media components are found the registry is not read again for the
        /// rest of the session. It is set only on success, so a rider who chose Continue is asked
        /// again on the next check.
        /// </summary>
        private static bool skipCheckVideoCodecs = false;

        /// <summary>
        /// Initializes ARSystemChecker and its Dependencies
        /// </summary>
        public ARSystemChecker()
        {
        }

        /// <summary>
        /// Checks various things. For now only checks the presence of the video codecs,
        /// but in future could check for other things if needed.
        /// </summary>
        /// <returns><c>true</c>, if all checks were successful, <c>false</c> otherwise.</returns>
        public bool Check()
        {
            // Further checks would need to be combined here so that one failure makes the whole
            // result false.
            return CheckVideoCodecs();
        }


        /// <summary>
        /// Checks the video codecs.
        /// </summary>
        /// <returns><c>true</c>, if video codecs are installed or the user chose to continue, <c>false</c> otherwise.</returns>
        private bool CheckVideoCodecs()
        {
            if (skipCheckVideoCodecs) {
                return true;
            }

            // A missing or empty value under this key is treated as the media components not being
            // installed.
            var output = RegistryHelper.HKLM_GetString(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Setup\WindowsFeatures\WindowsMediaVersion");
            if (!String.IsNullOrEmpty(output)) {
                skipCheckVideoCodecs = true;
                return true;
            }

            log.Error("No Media Features installed.");
            var defaultOptionText = Properties.Resources.btnContinue.ToUpper();
            var options = new string[] { Properties.Resources.btnContinue, Properties.Resources.btnCancel };
            var message = UIHelper.CreateHtmlTextBlock(Training.Resources.ARVideoCodecsMissing + " " + StringHelper.HtmlMoreHereLink("https://help.example/desktop-video"));
            var selectedOptionText = dialogService.ShowMessageDialog(options, message, Training.Resources.ARSystemCheckTitle);
            // The dialog's return value is compared with the uppercased Continue text, so this
            // returns true only when the rider picks Continue; Cancel or any other result returns
            // false.
            return selectedOptionText == defaultOptionText;
        }

        private static readonly log4net.ILog log = dravivioLogger.GetLogger(System.Reflection.MethodBase.GetCurrentMethod());
    }
}
