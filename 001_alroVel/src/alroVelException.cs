using System;

namespace alroVel
{
    /// <summary>
    /// Exception with the message of a dravivioError.
    /// </summary>
    public class alroVelException : Exception
    {
        public alroVelException(dravivioError error)
            : base(error?.Message)
        {
        }
    }
}
