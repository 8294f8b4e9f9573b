/*
 * Holds two shapes of answer: content, with a list of ScheduleEvent, and data, a single
 * ScheduledEvent. A part the JSON lacks stays null.
 */
using System.Collections.Generic;

namespace VellaLix.Module.RestAPI
{
    public class ScheduleResponse
    {
        public class ScheduleContent
        {
            public List<ScheduleEvent> events { get; set; }
        }

        public ScheduleContent content { get; set; }
        public ScheduledEvent data { get; set; }
    }
}
