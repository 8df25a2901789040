using System;

namespace alroVel.Challenge
{
    /// <summary>
    /// A challenge of the user, from Start to End (local time), with the user's progress as the
    /// backend computes it.
    /// </summary>
    public class dravivioChallenge
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }

        /// <summary>
        /// The target, in the challenge's terms (e.g. km).
        /// </summary>
        public int Value { get; set; }

        /// <summary>
        /// How far the user has come toward Value.
        /// </summary>
        public int UserValue { get; set; }
    }
}
