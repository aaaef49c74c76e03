/*
 * Serializable record of one executor's feedback state: LED and empty flags, current, previous and
 * next cue names with progress, page and number, button, fader level and label, with strings
 * defaulting to empty.
 */
using System;

namespace QuaraRix.Shared.Messages.Feedback
{
    [Serializable]
    public class MsgFeedbackDot2Executor
    {
        public bool Empty { get; set; }
        public bool LEDOn { get; set; }

        public string CueNameCurrent { get; set; } = "";
        public string CueNamePrevious { get; set; } = "";
        public string CueNameNext { get; set; } = "";

        public int ExecutorPage;
        public int ExecutorNumber;

        public bool Button { get; set; } = true;
        /// <summary>
        /// Holds -1 until a button number is assigned.
        /// </summary>
        public int ButtonNumber = -1;

        public float FaderValue { get; set; }

        public float CurrentCueProgress { get; set; }
        public float PrevCueProgress { get; set; }
        public float NextCueProgress { get; set; }

        public string Label { get; set; } = "";

    }
}
