using System;
using System.Collections.Generic;

namespace CustomClasses
{
    public static class AudioRandomization
    {
        public static Dictionary<string, int> Data = new Dictionary<string, int>();

        /// <summary>
        /// Picks a numbered variant "event_N" with N from 1 to the registered count, avoiding
        /// ignoredIndex when more than one variant exists. Unregistered events return unchanged,
        /// with outputIdx set to -1.
        /// </summary>
        public static string GetEventToPlay(string parentEvent, out int outputIdx, int ignoredIndex = -1, Random rand = null)
        {
            outputIdx = -1;

            // events without variants are played as they are
            if (!Data.ContainsKey(parentEvent))
                return parentEvent;

            // A fresh Random per call is seeded from the clock, so calls made in quick succession
            // can repeat; pass a shared instance to avoid that.
            if (rand == null)
                rand = new Random();

            // A count of 0 or less makes Next throw.
            int eventMaxIdx = Data[parentEvent];
            // lets get the random value
            // between 1 and count
            outputIdx = rand.Next(eventMaxIdx) + 1;
            // do we have enough elements left after the ignore check?
            if (eventMaxIdx > 1)
            {
                // test for ignore index
                while (outputIdx == ignoredIndex)
                    outputIdx = rand.Next(eventMaxIdx) + 1;
            }

            return $"{parentEvent}_{outputIdx}";
        }
    }
}
