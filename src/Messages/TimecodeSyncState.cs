/*
 * Last received timecode position in seconds, with its transport state and receipt time, from
 * which the current position is extrapolated.
 */
using System;

namespace QuaraRix.Shared.Messages 
{
    public class TimecodeSyncState
    {
        public enum TransportState { Unknown, Playing, Stopped };

        public DateTime ReceivedTime { get; set; } = System.DateTime.Now;

        public double CurrentTime { get; set; }

        public TransportState State { get; set; }

        public double OffsetTime
        {
            get { return (DateTime.Now - ReceivedTime).TotalSeconds; }
        }

        public double CurrentTimeAdjusted 
        {
            get
            {
                // Time since receipt is added only while Playing: a CurrentTime of 10 received 2.5
                // s ago gives 12.5, and when Stopped it stays 10.
                if (State == TransportState.Playing)
                {
                    return CurrentTime + OffsetTime;
                }
                return CurrentTime;
            }
        }

        /// <summary>
        /// A CurrentTime of 3725.5 at 25 fps gives 01:02:05/12: hours, minutes and seconds come
        /// from the TimeSpan, and frames from the fractional part.
        /// </summary>
        public string CurrentTimeCodeString(int fps)
        {
            System.TimeSpan t = TimeSpan.FromSeconds(CurrentTime);
            int totalFeasibleFrames = (int) ((CurrentTime - (int) CurrentTime) * fps);
            if (totalFeasibleFrames > fps){
                totalFeasibleFrames = fps - 1;
            }
            string frames = totalFeasibleFrames.ToString("D2");
            return "" + t.Hours.ToString ("D2") + ":" + t.Minutes.ToString ("D2") + ":" + t.Seconds.ToString ("D2") + "/" + frames;
        }
    }
}
