/*
 * Backs the dialog shown when an online race ends without a confirmed result. SetData gives it the
 * race training. TryAgain asks for the end confirmation again behind a progress overlay, and Exit
 * publishes ExitTraining. Because it registers itself on load and unregisters on unload, remote
 * control actions reach it only while it is loaded.
 */
using System;
using Caliburn.Micro;
using EvriNia.Main;
using EvriNia.Training;
using alroVel.Device;
using alroVel.Training.NetRace;
using EvriNia.Routes.Messages;

namespace EvriNia.OnlineRaces
{
    public class ConfirmEndViewModel : ViewModelBase, IRemoteControlActionHandler
    {
        private dravivioTrainingNetRace training;

        public ConfirmEndViewModel()
        {
        }

        public void SetData(dravivioTrainingNetRace training)
        {
            this.training = training;
        }

        /// <summary>
        /// Async void lets the view bind it directly as an action. With no training set it does
        /// nothing. The overlay is hidden once the confirmation returns, and if the result is false
        /// the dialog stays open for another try.
        /// </summary>
        public async void TryAgain()
        {
            if (training == null)
            {
                return;
            }
            _messenger.PublishOnUIThread(MainProgressMessage.Show);
            var confirmed = await training.ConfirmEnd();
            _messenger.PublishOnUIThread(MainProgressMessage.Hide);
            if (confirmed)
            {
                Exit();
            }
        }

        public void Exit()
        {
            _messenger.PublishOnUIThread(TrainingMessage.ExitTraining);
        }

        public void OnRemoteControlAction(RemoteControlActionType action)
        {
            // The left or default dialog action retries, and the right one exits.
            if (action.IsDialogLeft() || action.IsDialogDefault()) {
                TryAgain();
            } else if (action.IsDialogRight()) {
                Exit();
            }
        }

        protected override void DoLoad()
        {
            base.DoLoad();
            _messenger.PublishOnUIThread(RegisterRemoteControlActionHandlerMessage.Reg(this));
        }
        protected override void DoUnload()
        {
            _messenger.PublishOnUIThread(RegisterRemoteControlActionHandlerMessage.Unreg(this));
            base.DoUnload();
        }

    } // class
} // namespace
