namespace EvriNia.User
{
    /// <summary>
    /// Tells an excluded user (UserExcludedRegistrationChecker) that races are not for him.
    /// </summary>
    public class UserExcludedViewModel
    {
        /// <summary>
        /// Null for a user who may race.
        /// </summary>
        public string Message { get; } = UserExcludedRegistrationChecker.ExcludedMessage;
    }
}
