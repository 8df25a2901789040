namespace alroVel.Device.Controller
{
    /// <summary>
    /// A trainer with its own display that shows the ride and follows its start, pauses and end.
    /// </summary>
    public interface dravivioIDeviceTrainingController
    {
        string TrainingDisplayText { set; }
        string ResistanceText { set; }
        void StartTraining();
        void PauseTraining();
        void ResumeTraining();
        void EndTraining();
    }
}
