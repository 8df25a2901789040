namespace alroVel.Notification
{
    /// <summary>
    /// What a notification tells of; its Value is the id of what it names (a route, a workout, a
    /// challenge) where there is one.
    /// </summary>
    public enum dravivioNotificationType
    {
        UserFollowed,
        ChallengeInvitation,
        FriendDeleted,
        FriendRequested,
        FriendRequestAccepted,
        AchievementReached,
        FormTestResult,
        GoalStatusChanged,
        ChallengeJoined,
        ChallengeLeft,
        ChallengeExpired,
        ChallengeUpcoming,
        ChallengeWon,
        ChallengeRankWarning,
        EventRouteScheduled,
        RouteReady,
        WorkoutReady,
        NewChatMessage,
        TrainingMateInvitation,
        FitnessAssessmentResult
    }
}
