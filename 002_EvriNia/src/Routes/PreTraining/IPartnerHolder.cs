namespace EvriNia.Routes.PreTraining
{
    /// <summary>
    /// A chosen partner of a ride: a record for a virtual partner, an IRealPartner for a real one.
    /// </summary>
    public interface IPartnerHolder
    {
        object GetPartner();
    }
}
