namespace alroVel.Training
{
    /// <summary>
    /// A member ridden on this computer, on the user's own trainer.
    /// </summary>
    public interface dravivioITrainingLocalUser
    {
    }
}
