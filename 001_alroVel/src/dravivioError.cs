namespace alroVel
{
    /// <summary>
    /// An error reported to the user, e.g. by the backend.
    /// </summary>
    public class dravivioError
    {
        public string Message { get; private set; }

        public dravivioError(string message)
        {
            Message = message;
        }

        public override string ToString()
        {
            return Message;
        }
    }
}
