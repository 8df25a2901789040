/*
 * Base for a rider taking part in a training. The constructor subscribes three empty virtual
 * handlers to the training's start, finish and time-changed events, and subclasses override them
 * to react. Dispose removes the same three subscriptions. Listeners learn of new values through
 * ValueChanged and of property changes through PropertyChanged.
 */
using System;
using System.ComponentModel;
using alroVel.Device;

namespace alroVel.Training
{
    /// <summary>
    /// A rider of a training: follows the training's start, seconds and end, and publishes the
    /// values of the ride.
    /// </summary>
    public abstract class dravivioTrainingMember : dravivioEventRaiser, INotifyPropertyChanged
    {
        public delegate void MemberValueChanged(dravivioTrainingMember member, dravivioAttributeValue value);

        protected dravivioTraining training;
        /// <summary>
        /// Backs ValueChanged, whose add and remove accessors forward each handler here.
        /// </summary>
        protected dravivioWeakEvent<MemberValueChanged> _ValueChanged;

        /// <summary>
        /// The values of the last recorded second.
        /// </summary>
        protected dravivioAttributeValue[] lastActivityValues;

        /// <summary>
        /// Subscribes at once, so a null training throws here.
        /// </summary>
        protected dravivioTrainingMember(dravivioTraining training)
        {
            this.training = training;
            training.TrainingStarted += training_TrainingStarted;
            training.TrainingFinished += training_TrainingFinished;
            training.TrainingTimeChanged += training_TrainingTimeChanged;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public event MemberValueChanged ValueChanged
        {
            add { _ValueChanged += value; }
            remove { _ValueChanged -= value; }
        }

        public dravivioTraining Training
        {
            get { return training; }
        }

        protected virtual void training_TrainingStarted(dravivioTraining training)
        {
        }

        protected virtual void training_TrainingFinished(dravivioTraining training)
        {
        }

        protected virtual void training_TrainingTimeChanged(dravivioTraining training)
        {
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Detaches exactly the three handlers the constructor attached; until it is called, the
        /// training keeps calling into this member.
        /// </summary>
        public virtual void Dispose()
        {
            training.TrainingStarted -= training_TrainingStarted;
            training.TrainingFinished -= training_TrainingFinished;
            training.TrainingTimeChanged -= training_TrainingTimeChanged;
        }
    }
}
