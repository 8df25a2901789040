namespace EvriNia.Routes.PreTraining
{
    /// <summary>
    /// A real partner in its place: the rider's name.
    /// </summary>
    public class RealPartnerViewModel : IPartnerHolder
    {
        private readonly IRealPartner _partner;

        public RealPartnerViewModel(IRealPartner partner)
        {
            _partner = partner;
        }

        public string UserName
        {
            get { return _partner.User.UserName; }
        }

        public object GetPartner()
        {
            return _partner;
        }
    }
}
