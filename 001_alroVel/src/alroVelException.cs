using System;

namespace alroVel
{
    /// <summary>
    /// Exception that carries a dravivioError.
    /// </summary>
    public class alroVelException : Exception
    {
        public dravivioError Error { get; private set; }

        public alroVelException(dravivioError error)
            : base(error?.Message)
        {
            Error = error;
        }
    }
}
