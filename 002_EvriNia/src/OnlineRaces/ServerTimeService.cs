/*
 * Keeps the offset between the server clock and the local clock, as reported by the race manager.
 * An alroVelException during a refresh resets the offset to zero and returns false.
 */
using System;
using System.Threading.Tasks;
using alroVel;
using alroVel.OnlineRace;

namespace EvriNia.OnlineRaces
{
    public class ServerTimeService
    {
        private readonly dravivioOnlineRaceManager _manager;

        public ServerTimeService(dravivioOnlineRaceManager manager)
        {
            _manager = manager;
        }

        public TimeSpan TimeOffset { get; private set; }

        public async Task<bool> Refresh()
        {
            try
            {
                TimeOffset = await _manager.GetServerTimeDiff();
            }
            catch (alroVelException)
            {
                TimeOffset = TimeSpan.Zero;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Adds the offset to local time; local 12:00:00 with an offset of +5 s gives 12:00:05.
        /// </summary>
        public DateTime GetServerTime()
        {
            return DateTime.Now.Add(TimeOffset);
        }
    }
}
