/*
 * Payload of route_splits, sent right after set_route on connect. Each split carries a name, a
 * distance and the per-user results for it.
 */
namespace EvriNia.AR.Shared.Data
{
    public class RouteSplitsData
    {
        public SplitResult[] splits;
    }

    public class SplitResult
    {
        public string name;
        public double distance;
        public UserSplitResult[] results;
    }
    public class UserSplitResult
    {
        public int userId;
        public string name;
        public string country;
        public string avatarUrl;
        public double time;
        public int position;
    }
}
