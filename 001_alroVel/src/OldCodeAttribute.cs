using System;

namespace alroVel
{
    /// <summary>
    /// Marks code kept from an older version (the version is the argument), e.g. to read old data.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class OldCodeAttribute : Attribute
    {
        public string Version { get; private set; }

        public OldCodeAttribute(string version)
        {
            Version = version;
        }
    }
}
