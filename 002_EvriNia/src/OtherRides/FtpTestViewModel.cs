using System;
using System.Linq;
using Caliburn.Micro;
using alroVel;
using alroVel.Activity;
using alroVel.Training;
using alroVel.Training.FTPTest;
using alroVel.Workout;
using EvriNia.Training;

namespace EvriNia.OtherRides
{
    /// <summary>
    /// The core's FTP test on the user's trainer: a warm-up at half the user's FTP, 20 minutes at
    /// 105 % and a cool-down at half, each part with its target power and the time left. At the
    /// end the activity's detail shows the FTP before and the new one.
    /// </summary>
    public class FtpTestViewModel : IntervalTrainingViewModelBase<dravivioTrainingFTPTestLocalUser>
    {
        private static readonly TimeSpan WARM_UP = TimeSpan.FromMinutes(10);
        private static readonly TimeSpan COOL_DOWN = TimeSpan.FromMinutes(5);
        private string _part;
        private TimeSpan _timeLeft;
        private string _instruction;

        public FtpTestViewModel() : base(CreateLocalTraining(), false)
        {
            ShowPart();
        }

        /// <summary>
        /// The name of the part ridden now.
        /// </summary>
        public string Part
        {
            get { return _part; }
            private set
            {
                _part = value;
                NotifyOfPropertyChange("Part");
            }
        }

        public TimeSpan TimeLeft
        {
            get { return _timeLeft; }
            private set
            {
                _timeLeft = value;
                NotifyOfPropertyChange("TimeLeft");
            }
        }

        /// <summary>
        /// The test's instruction while its time lasts (the measuring part), else null.
        /// </summary>
        public string Instruction
        {
            get { return _instruction; }
            private set
            {
                _instruction = value;
                NotifyOfPropertyChange("Instruction");
            }
        }

        /// <summary>
        /// Ends the test at once; the core keeps the ride only here.
        /// </summary>
        public void Cancel()
        {
            _training.Cancel();
        }

        protected override void OnTimeChanged(dravivioTraining training)
        {
            base.OnTimeChanged(training);
            ShowPart();
        }

        private void ShowPart()
        {
            dravivioTrainingFTPTest test = (dravivioTrainingFTPTest)_training;
            Part = test.CurrentSegment.Text;
            _loadControl.TargetLoad = test.CurrentSegment.Value;
            TimeLeft = TimeSpan.FromSeconds(test.SegmentTimeLeft);
            double time = test.ElapsedTime;
            dravivioWorkoutInstruction instruction = test.Workout.Instructions.FirstOrDefault(i => time >= i.TimeFromStart && time < i.TimeFromStart + i.ShowTimeDuration);
            Instruction = instruction?.Text;
        }

        private static dravivioTrainingFTPTestLocalUser CreateLocalTraining()
        {
            dravivioApplicationBackend backend = IoC.Get<dravivioApplicationBackend>();
            dravivioTrainingFTPTest test = new dravivioTrainingFTPTest(backend.LoggedUser.FTP, WARM_UP, COOL_DOWN);
            dravivioTrainingFTPTestLocalUser local = new dravivioTrainingFTPTestLocalUser(test, backend.LoggedUser, IoC.Get<dravivioActivityManager>());
            test.AddMember(local);
            backend.SetTraining(test);
            return local;
        }
    }
}
