namespace alroVel.Challenge
{
    /// <summary>
    /// The user's challenges. The program's start registers it; its callers only fetch it (the
    /// race link starter), so it holds nothing yet.
    /// </summary>
    public class dravivioChallengeManager
    {
    }
}
