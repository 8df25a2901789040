namespace alroVel.IO
{
    /// <summary>
    /// Base of the classes that load and save one object of type T.
    /// </summary>
    public abstract class dravivioSimpleStorageManager<T> where T : dravivioIStorable
    {
    }
}
