/*
 * Holds an integer id together with a long last-update value, both set by the constructor and
 * writable afterwards.
 */
namespace alroVel.Api
{
    public class dravivioIdLastupdate
    {
        public int Id { get; set; }
        public long Lastupdate { get; set; }

        public dravivioIdLastupdate(int id, long lastupdate)
        {
            Id = id;
            Lastupdate = lastupdate;
        }
    }
}
