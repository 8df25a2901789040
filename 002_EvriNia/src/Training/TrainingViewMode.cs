namespace EvriNia.Training
{
    /// <summary>
    /// What the ride screen shows beside the ride's values: the video, or no video.
    /// </summary>
    public enum TrainingViewMode
    {
        Video,
        Graph
    }
}
