namespace alroVel.Training.Profile
{
    /// <summary>
    /// A rider of a ride along a route: the local riders and the virtual partners.
    /// </summary>
    public interface dravivioITrainingProfileMember
    {
        /// <summary>
        /// The rider's number in the ride, from 1.
        /// </summary>
        int RaceNumber { get; }
    }
}
