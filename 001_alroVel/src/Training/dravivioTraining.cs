using System;
using System.Collections.Generic;
using alroVel.Threading;

namespace alroVel.Training
{
    /// <summary>
    /// One ride and its members, run in real time: an optional warm-up, the main part and an
    /// optional cool-down follow each other; a timer adds one second a time to the running part
    /// unless the ride is paused.
    /// </summary>
    public class dravivioTraining
    {
        /// <summary>
        /// Held while a second or a command changes the ride.
        /// </summary>
        protected readonly object sync = new object();
        private readonly List<dravivioTrainingMember> members = new List<dravivioTrainingMember>();
        private OneTickTimer timer;
        private bool running;
        private bool paused;

        public event GenericValueAction<dravivioTraining> WarmUpStarted;
        public event GenericValueAction<dravivioTraining> WarmUpFinished;
        public event GenericValueAction<dravivioTraining> TrainingStarted;
        public event GenericValueAction<dravivioTraining> TrainingFinished;
        public event GenericValueAction<dravivioTraining> CoolDownStarted;
        public event GenericValueAction<dravivioTraining> CoolDownFinished;
        /// <summary>
        /// Raised each second of any part.
        /// </summary>
        public event GenericValueAction<dravivioTraining> TrainingTimeChanged;
        public event GenericValueAction<dravivioTraining> TrainingPaused;
        public event GenericValueAction<dravivioTraining> TrainingResume;
        public event GenericValueAction<dravivioTrainingMember> MemberAdded;

        /// <summary>
        /// Zero: no warm-up.
        /// </summary>
        public TimeSpan WarmUpDuration { get; set; }

        /// <summary>
        /// Zero: no cool-down.
        /// </summary>
        public TimeSpan CoolDownDuration { get; set; }

        /// <summary>
        /// W the trainers hold during the warm-up.
        /// </summary>
        public double WarmUpResistance { get; set; }

        /// <summary>
        /// W the trainers hold during the cool-down.
        /// </summary>
        public double CoolDownResistance { get; set; }

        /// <summary>
        /// Seconds of the main part; it stays at its end during the cool-down.
        /// </summary>
        public double ElapsedTime { get; private set; }

        /// <summary>
        /// Seconds of the part that runs (warm-up, main part or cool-down).
        /// </summary>
        public double ElapsedAnyTime { get; private set; }

        public bool WarmUpActive { get; private set; }

        /// <summary>
        /// True while the main part runs.
        /// </summary>
        public bool IsStarted { get; private set; }

        public bool CoolDownActive { get; private set; }

        /// <summary>
        /// True from Pause until Resume, while the seconds don't count.
        /// </summary>
        public bool IsPaused
        {
            get { return paused; }
        }

        /// <summary>
        /// Set by Cancel: the activities are only kept here.
        /// </summary>
        public bool IsCancelled { get; private set; }

        /// <summary>
        /// While the trainer calibrates, the warm-up leaves its resistance alone.
        /// </summary>
        public bool HotCalibrationInProgress { get; set; }

        /// <summary>
        /// Whether the members record the pedal data of the pedals.
        /// </summary>
        public bool HasAdvancedPedalDataAccess { get; set; }

        public virtual dravivioTrainingType TrainingType
        {
            get { return dravivioTrainingType.FreeRide; }
        }

        public dravivioTrainingMember[] Members
        {
            get { lock (members) return members.ToArray(); }
        }

        public void AddMember(dravivioTrainingMember member)
        {
            lock (members)
                members.Add(member);
            MemberAdded?.Invoke(member);
        }

        /// <summary>
        /// Starts the warm-up, or the main part when there is none; the timer then adds the
        /// seconds.
        /// </summary>
        public void Start()
        {
            lock (sync)
            {
                if (!Begin())
                    return;
                timer = new OneTickTimer(state => Tick(), 1000);
                timer.Start(1000);
            }
        }

        /// <summary>
        /// Start without the timer; false when the ride runs already.
        /// </summary>
        [VisibleForTestOnly]
        internal bool Begin()
        {
            lock (sync)
            {
                if (running)
                    return false;
                running = true;
                if (WarmUpDuration > TimeSpan.Zero)
                {
                    WarmUpActive = true;
                    WarmUpStarted?.Invoke(this);
                }
                else
                    StartMainPart();
                return true;
            }
        }

        /// <summary>
        /// One second of the running part; the part ends when its time is over.
        /// </summary>
        [VisibleForTestOnly]
        internal void Tick()
        {
            lock (sync)
            {
                if (!running || paused)
                    return;
                ElapsedAnyTime++;
                if (IsStarted)
                    ElapsedTime = ElapsedAnyTime;
                TrainingTimeChanged?.Invoke(this);
                if (IsPartOver())
                    EndPart();
            }
        }

        /// <summary>
        /// Asked each second after the members have taken it; the main part runs until Finish.
        /// </summary>
        protected virtual bool IsPartOver()
        {
            if (WarmUpActive)
                return ElapsedAnyTime >= WarmUpDuration.TotalSeconds;
            if (CoolDownActive)
                return ElapsedAnyTime >= CoolDownDuration.TotalSeconds;
            return false;
        }

        /// <summary>
        /// False when the ride doesn't run or is paused already.
        /// </summary>
        public virtual bool Pause()
        {
            lock (sync)
            {
                if (!running || paused)
                    return false;
                paused = true;
                TrainingPaused?.Invoke(this);
                return true;
            }
        }

        public void Resume()
        {
            lock (sync)
            {
                if (!running || !paused)
                    return;
                paused = false;
                TrainingResume?.Invoke(this);
            }
        }

        /// <summary>
        /// Ends the running part: the warm-up goes on to the main part, the main part to the
        /// cool-down.
        /// </summary>
        public virtual void SkipSegment()
        {
            lock (sync)
            {
                if (running)
                    EndPart();
            }
        }

        /// <summary>
        /// Ends the main part, and the cool-down follows; during the warm-up the ride ends without
        /// a main part.
        /// </summary>
        public void Finish()
        {
            lock (sync)
            {
                if (WarmUpActive)
                {
                    WarmUpActive = false;
                    WarmUpFinished?.Invoke(this);
                    Stop();
                }
                else if (IsStarted)
                    EndPart();
            }
        }

        /// <summary>
        /// Ends the ride at once, without a cool-down.
        /// </summary>
        public void Cancel()
        {
            lock (sync)
            {
                IsCancelled = true;
                Finish();
                if (CoolDownActive)
                    EndPart();
            }
        }

        private void StartMainPart()
        {
            ElapsedAnyTime = ElapsedTime = 0;
            IsStarted = true;
            TrainingStarted?.Invoke(this);
        }

        private void EndPart()
        {
            if (WarmUpActive)
            {
                WarmUpActive = false;
                WarmUpFinished?.Invoke(this);
                StartMainPart();
            }
            else if (IsStarted)
            {
                IsStarted = false;
                TrainingFinished?.Invoke(this);
                if (CoolDownDuration > TimeSpan.Zero && !IsCancelled)
                {
                    ElapsedAnyTime = 0;
                    CoolDownActive = true;
                    CoolDownStarted?.Invoke(this);
                }
                else
                    Stop();
            }
            else if (CoolDownActive)
            {
                CoolDownActive = false;
                CoolDownFinished?.Invoke(this);
                Stop();
            }
        }

        private void Stop()
        {
            running = paused = false;
            timer?.Dispose();
        }
    }
}
