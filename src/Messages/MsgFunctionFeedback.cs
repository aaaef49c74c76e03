/*
 * Feedback from a function to a control: source and function IDs, an optional parameter filter,
 * the control event type, an assigned flag and an untyped value, with a local timestamp and a
 * trace. Clone copies these onto an instance supplied by CreateInstanceForClone.
 */
using Newtonsoft.Json;
using QuaraRix.Shared.Parameters;
using System;

namespace QuaraRix.Shared.Messages
{
    [Serializable]
    public class MsgFunctionFeedback : EventArgs, IMsgComm
    {
        public MsgFunctionFeedback()
        {
            // A new feedback reads as assigned, with ValueDouble equal to 0.
            value = (double)0;
            Assigned = true;
        }

        public string FeedbackElementID;
        public string AssociatedFunctionID;
        public ParametersList ParametersFilter;
        public ControlEventType ControlType;
        public bool Assigned;
        public object value;

        public long Timestamp = DateTime.Now.Ticks;

        [JsonIgnore]
        public SignalFlow SignalFlow = new SignalFlow();

        public double ValueDouble
        {
            get { return Convert.ToDouble(value); }
            // The setter stores a boxed double in value.
            set { this.value = value; }
        }

        public virtual MsgFunctionFeedback Clone()
        {
            var obj = CreateInstanceForClone();
            obj.FeedbackElementID = FeedbackElementID;
            obj.AssociatedFunctionID = AssociatedFunctionID;
            obj.ParametersFilter = ParametersFilter?.clone();
            obj.ControlType = ControlType;
            obj.value = value;
            obj.Assigned = Assigned;
            obj.Timestamp = Timestamp;
            obj.SignalFlow = SignalFlow.Clone();
            return obj;
        }
        /// <summary>
        /// Subclasses override this so that Clone returns their own type.
        /// </summary>
        protected virtual MsgFunctionFeedback CreateInstanceForClone()
        {
            return new MsgFunctionFeedback();
        }
    }
}
