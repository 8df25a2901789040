using System;

namespace alroVel
{
    /// <summary>
    /// Marks a member that is visible only so that tests can reach it.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class VisibleForTestOnlyAttribute : Attribute
    {
    }
}
