using System.Reflection;

namespace alroVel
{
    /// <summary>
    /// Hands out log4net loggers named after the class that logs.
    /// </summary>
    public static class dravivioLogger
    {
        /// <summary>
        /// Logger of the class that declares the method, as called with
        /// MethodBase.GetCurrentMethod() from a static initializer.
        /// </summary>
        public static log4net.ILog GetLogger(MethodBase method)
        {
            return log4net.LogManager.GetLogger(method.DeclaringType);
        }

        /// <summary>
        /// Logger of the object's class.
        /// </summary>
        public static log4net.ILog GetLogger(object obj)
        {
            return log4net.LogManager.GetLogger(obj.GetType());
        }
    }
}
