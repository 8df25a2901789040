namespace alroVel.IO
{
    /// <summary>
    /// An object whose XML file carries a hash of its content: dravivioFileLoader sets it on save
    /// and rejects a loaded file whose hash does not match.
    /// </summary>
    public interface dravivioISaveCheck
    {
        string CheckHash { get; set; }
    }
}
