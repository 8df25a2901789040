/*
 * Adapts the profile training view model to an online race. It stays in a warm-up state until the
 * race training starts, adds partners to the map as they join, and answers start-time requests
 * over the event aggregator. When the local rider finishes, it asks the race backend to confirm
 * the end. After cool-down it either closes the training or shows a ConfirmEndViewModel dialog,
 * the latter when the rider is in the finish but the end is still unconfirmed. Every CloseTraining
 * call goes through the base cool-down handler.
 */
using alroVel.Training;
using alroVel.Training.NetRace;
using alroVel.Training.Profile;
using alroVel;
using log4net;
using System.Reflection;
using EvriNia.Routes.GoogleMapsComponent;
using EvriNia.Routes.Training;
using EvriNia.Routes.Messages;
using Caliburn.Micro;
using alroVel.Training.Member;
using alroVel.Activity;

namespace EvriNia.OnlineRaces
{
    public class OnlineRaceTrainingViewModel : ProfileTrainingViewModel, IHandle<OnlineRaceStartRequestMessage>
    {
        private static readonly ILog log = dravivioLogger.GetLogger(MethodBase.GetCurrentMethod());

        private bool _hideStartRacePanel;
        private bool _netRaceWarmUp;
        private bool _endConfirmed;
        private ConfirmEndViewModel _confirmEndDialog;

        public override bool HideStartRacePanel
        {
            get {
                return _hideStartRacePanel;
            }
            set
            {
                _hideStartRacePanel = value;
                NotifyOfPropertyChange("HideStartRacePanel");
            }
        }
        public override bool NetRaceWarmUp
        {
            get {
                return _netRaceWarmUp;
            }
            set
            {
                _netRaceWarmUp = value;
                NotifyOfPropertyChange("NetRaceWarmUp");
            }
        }

        public bool EndConfirmed
        {
            get { return _endConfirmed; }
            set
            {
                _endConfirmed = value;
                NotifyOfPropertyChange("EndConfirmed");
            }
        }

        public override object ConfirmEndDialog
        {
            get { return _confirmEndDialog; }
            set
            {
                if (_confirmEndDialog == value)
                {
                    return;
                }
                _confirmEndDialog = (ConfirmEndViewModel)value;
                NotifyOfPropertyChange("ConfirmEndDialog");
            }
        }

        readonly dravivioTrainingNetRace onlineRaceTraining;

        public OnlineRaceTrainingViewModel(dravivioTrainingProfileLocalUser member, GoogleMaps map, bool videoEnabled) : base(member, map, videoEnabled, true, false)
        {
            // The base builds the training, which must be a net race training or this cast throws.
            // The lap button and the warm-up flag start from whether the race is already running,
            // and TrainingStarted flips them later.
            onlineRaceTraining = (dravivioTrainingNetRace)training;
            training.TrainingStarted += training_TrainingStarted;
            training.MemberAdded += training_MemberAdded;
            HideStartRacePanel = true;
            LapButtonEnabled = training.IsStarted;
            NetRaceWarmUp = !training.IsStarted;
        }

        /// <summary>
        /// Shows the results first, then sets EndConfirmed: at once if the race already has it,
        /// otherwise from the awaited backend confirmation, which may be false.
        /// </summary>
        protected override async void member_onFinish(dravivioTrainingMember member)
        {
            TrainingFinished = true;

            ResultsDetail = new RouteResultsViewModel(member as dravivioTrainingProfileLocalUser, true, this);
            if (onlineRaceTraining.EndConfirmed)
            {
                EndConfirmed = true;
                return;
            }
            EndConfirmed = await onlineRaceTraining.ConfirmEnd();
        }

        /// <summary>
        /// The window closes, or asks for the confirmation again, once the backend has answered
        /// the finish.
        /// </summary>
        protected override async void ShowActivityDetail(dravivioActivity activity)
        {
            await onlineRaceTraining.EndConfirmation;
            base.ShowActivityDetail(activity);
        }

        private void training_TrainingStarted(dravivioTraining training)
        {
            LapButtonEnabled = true;
            NetRaceWarmUp = false;
        }

        private void training_MemberAdded(dravivioTrainingMember member)
        {
            // The partners panel shows once there is more than one member. Each added member must
            // be a profile member, or the null from the as-cast throws on RaceNumber.
            PartnersPanelVisible = training.Members.Length > 1;
            Map.AddPartner((member as dravivioITrainingProfileMember).RaceNumber);
        }


        public void Handle(OnlineRaceStartRequestMessage message)
        {
            var startTime = onlineRaceTraining.LocalStartTime;
            _messenger.PublishOnUIThread(new OnlineRaceStartResponseMessage(startTime));
        }

        /// <summary>
        /// StopOnly halts the ride before any decision. An already confirmed end, or a rider not in
        /// the finish, closes at once. Otherwise the dialog is shown, and closing waits for its
        /// TryAgain or Exit, which publish ExitTraining.
        /// </summary>
        public override void Handle(CoolDownFinishedMessage message)
        {
            StopOnly();

            TrainingFinished = false;

            if (onlineRaceTraining.EndConfirmed)
            {
                CloseTraining();
                return;
            }

            if (!_localTraining.InFinish)
            {
                CloseTraining();
                return;
            }

            var confirmEndViewModel = new ConfirmEndViewModel();
            confirmEndViewModel.SetData(onlineRaceTraining);
            ConfirmEndDialog = confirmEndViewModel;
        }

        /// <summary>
        /// ShowCoolDown is logged as an error and treated like ExitTraining, closing without a
        /// cool-down phase. Other message types go to the base.
        /// </summary>
        public override void Handle(TrainingMessage message)
        {
            switch (message.MessageType)
            {
                case MessageType.ShowCoolDown:
                    log.Error("TrainingMessage ShowCoolDown received.");
                    CloseTraining();
                    break;
                case MessageType.ExitTraining:
                    CloseTraining();
                    break;
                default:
                    base.Handle(message);
                    break;
            }
        }

        /// <summary>
        /// Calls the base handler directly, skipping this class's override and its confirmation
        /// checks.
        /// </summary>
        void CloseTraining()
        {
            base.Handle(new CoolDownFinishedMessage());
        }

    } // class
} // namespace
