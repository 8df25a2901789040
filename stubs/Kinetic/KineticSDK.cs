// Stand-in for the Kinetic SDK (a vendor library, not served here): its licence check. The key
// in the program is a placeholder, and no key is accepted here, so launch always refuses.
namespace Kinetic
{
    public static class KineticSDK
    {
        public enum APIStatus
        {
            APISTATUS_NOT_INITIALIZED,
            APISTATUS_INITIALIZED,
            APISTATUS_INVALID_KEY
        }

        /// <summary>
        /// Checks the vendor key; the stand-in has no valid key to check it against.
        /// </summary>
        public static APIStatus launch(string apiKey)
        {
            return APIStatus.APISTATUS_INVALID_KEY;
        }
    }
}
