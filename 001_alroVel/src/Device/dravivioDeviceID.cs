/*
 * Gives device ids value equality: two ids match when their IDValue strings match, and equal ids
 * hash alike.
 */
namespace alroVel.Device
{
    /// <summary>
    /// Identity of a physical device; two ids are equal when their values are.
    /// </summary>
    public class dravivioDeviceID
    {
        public string IDValue { get; set; }

        public override bool Equals(object obj)
        {
            dravivioDeviceID other = obj as dravivioDeviceID;
            return other != null && other.IDValue == IDValue;
        }

        public override int GetHashCode()
        {
            return IDValue == null ? 0 : IDValue.GetHashCode();
        }

        public static bool operator ==(dravivioDeviceID a, dravivioDeviceID b)
        {
            // ReferenceEquals keeps this operator from calling itself; two nulls are equal, and a
            // null id never equals a non-null one.
            return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        }

        public static bool operator !=(dravivioDeviceID a, dravivioDeviceID b)
        {
            return !(a == b);
        }
    }
}
