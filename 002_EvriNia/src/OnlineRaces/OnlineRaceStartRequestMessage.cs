/*
 * A request with no payload, and a reply carrying a start time, passed through the event
 * aggregator to get an online race's start.
 */
using System;

namespace EvriNia.OnlineRaces
{
    public class OnlineRaceStartRequestMessage
    {
        public OnlineRaceStartRequestMessage()
        {
        }

    } // class

    public class OnlineRaceStartResponseMessage
    {
        public DateTime StartTime { get; private set; }

        public OnlineRaceStartResponseMessage(DateTime startTime)
        {
            StartTime = startTime;
        }

    } // class
} // namespace
