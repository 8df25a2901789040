/*
 * Carries a zoom choice, either the user alone or the user with one partner, as an immutable
 * message.
 */
using alroVel.Training.Profile;

namespace EvriNia.Routes.Messages
{
    public enum ZoomMode
    {
        User,
        UserAndPartner
    }
    public class ChangeZoomModeMessage
    {
        public ZoomMode ZoomMode { get; private set; }

        public dravivioITrainingProfileMember Partner { get; private set; }

        /// <summary>
        /// The partner defaults to null, so a User-mode message needs only the mode.
        /// </summary>
        public ChangeZoomModeMessage(ZoomMode zoomMode, dravivioITrainingProfileMember partner = null)
        {
            ZoomMode = zoomMode;
            this.Partner = partner;

        }
    }
}
