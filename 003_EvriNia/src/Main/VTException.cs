using System;

namespace EvriNia.Main
{
    /// <summary>
    /// A failure of the program's own parts, with its cause.
    /// </summary>
    public class VTException : Exception
    {
        public VTException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
