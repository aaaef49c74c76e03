/*
 * Checks the message types passed between drivers and elements. Control events and function
 * feedback clone into independent copies. Control-event types are classified by helper methods,
 * and the stored value is read back through typed accessors. Signal flows count visits, timecode
 * state formats itself and runs on while playing, and executor feedback parses its appearance
 * colour.
 */
using System;
using System.Drawing;
using QuaraRix.Shared.Messages;
using QuaraRix.Shared.Messages.Feedback;
using QuaraRix.Shared.Parameters;
using Xunit;

namespace QuaraRix.Shared.Tests
{
    public class MessageTests
    {
        [Fact]
        public void ControlEventsCloneAndTellTheirType()
        {
            var e = new MsgControlEvent { ElementID = "el", ControlID = "Go", Type = ControlEventType.ButtonReleased, value = 0f };
            e.ElementsOnPath.Add("other");
            e.SignalFlow.AppendToFlow("other");
            // The clone shares no list with the original: adding "next" to the clone's
            // ElementsOnPath and SignalFlow leaves the original at "other".
            var clone = e.Clone();
            clone.ElementsOnPath.Add("next");
            clone.SignalFlow.AppendToFlow("next");
            Assert.Equal((e.ElementID, e.ControlID, e.Type, e.Timestamp, e.value), (clone.ElementID, clone.ControlID, clone.Type, clone.Timestamp, clone.value));
            Assert.Equal(("other", "other next"), (string.Join(" ", e.ElementsOnPath), string.Join(" ", clone.ElementsOnPath)));
            Assert.Equal(("other", "other next"), (string.Join(" ", e.SignalFlow.FlowPath), string.Join(" ", clone.SignalFlow.FlowPath)));

            // Check i must hold only for the type whose numeric value is i, so the order of this
            // array matches the first six ControlEventType values.
            var checks = new Func<MsgControlEvent, bool>[] { m => m.IsButtonPressType(), m => m.IsButtonReleaseType(), m => m.IsFaderMoveEvent(), m => m.IsFaderTouchEvent(), m => m.IsEncoderMoveEvent(), m => m.IsAxisMoveEvent() };
            for (int type = 0; type <= (int)ControlEventType.SelectorChanged; type++)
            {
                var m = new MsgControlEvent { Type = (ControlEventType)type };
                // IsButtonType holds for values 0 and 1 only.
                Assert.Equal(type <= 1, m.IsButtonType());
                for (int check = 0; check < checks.Length; check++)
                    Assert.Equal(type == check, checks[check](m));
            }
        }

        [Fact]
        public void ControlEventsGiveTypedValues()
        {
            var timecode = new TimecodeSyncState();
            var pose = new PoseState();
            var dmx = new DMXUniverseSync();
            var midi = new MIDIRawMessage();

            // ValueDouble widens the stored float; 0.75 is exact in both, so the comparison is
            // exact.
            Assert.Equal(0.75, new MsgControlEvent { value = 0.75f }.ValueDouble);
            Assert.Same(timecode, new MsgControlEvent { value = timecode }.ValueTimecodeSync);
            Assert.Same(pose, new MsgControlEvent { value = pose }.ValuePose);
            Assert.Same(dmx, new MsgControlEvent { value = dmx }.ValueDMXUniverse);
            Assert.Same(midi, new MsgControlEvent { value = midi }.ValueMIDIData);
            // The typed accessors cast rather than convert, so a double read as a pose throws
            // InvalidCastException.
            Assert.Throws<InvalidCastException>(() => new MsgControlEvent { value = 1.0 }.ValuePose);
        }

        [Fact]
        public void FeedbackClonesAreIndependent()
        {
            var feedback = new MsgFunctionFeedback { FeedbackElementID = "el", AssociatedFunctionID = "Play", ControlType = ControlEventType.FaderMoved, ValueDouble = 0.5, Assigned = false };
            // The clone must get its own list, since setting Cue to 2 on the clone leaves the
            // original at 1.
            feedback.ParametersFilter = new ParametersList();
            feedback.ParametersFilter.Set("Cue", ParameterVar.CreateInt(1));
            feedback.SignalFlow.AppendToFlow("el");

            var clone = feedback.Clone();
            clone.SignalFlow.AppendToFlow("next");
            clone.ParametersFilter.Set("Cue", ParameterVar.CreateInt(2));

            Assert.Equal(("el", "Play", ControlEventType.FaderMoved, 0.5, false, feedback.Timestamp),
                (clone.FeedbackElementID, clone.AssociatedFunctionID, clone.ControlType, clone.ValueDouble, clone.Assigned, clone.Timestamp));
            // Each flow kept its own path: one entry on the original, two on the clone.
            Assert.Equal((1, 2), (feedback.SignalFlow.Count(), clone.SignalFlow.Count()));
            Assert.Equal(1, feedback.ParametersFilter["Cue"].ToInt());
        }

        [Fact]
        public void SignalFlowCountsVisits()
        {
            var flow = new SignalFlow();
            flow.AppendToFlow("a");
            // A list is appended entry by entry, so the flow is a, b, a: three entries, "a" twice,
            // "b" once and "c" never.
            flow.AppendToFlow(new System.Collections.Generic.List<string> { "b", "a" });

            Assert.Equal((3, 2, 1, 0), (flow.Count(), flow.CountElementOnFlow("a"), flow.CountElementOnFlow("b"), flow.CountElementOnFlow("c")));
        }

        [Fact]
        public void TimecodeGivesItsStringAndRunsOnWhilePlaying()
        {
            // 3725.5 seconds is 1 h 2 min 5.5 s. At 25 frames per second the half second is 12.5
            // frames, shown as 12, giving "01:02:05/12". ReceivedTime two seconds back matters
            // only once playing.
            var state = new TimecodeSyncState { CurrentTime = 3725.5, State = TimecodeSyncState.TransportState.Stopped, ReceivedTime = DateTime.Now.AddSeconds(-2) };

            Assert.Equal("01:02:05/12", state.CurrentTimeCodeString(25));
            // While stopped, the adjusted time equals CurrentTime.
            Assert.Equal(3725.5, state.CurrentTimeAdjusted);
            state.State = TimecodeSyncState.TransportState.Playing;
            // While playing, about 2 s since ReceivedTime are added, and the range 3727.4 to 3730
            // allows for timing slack.
            Assert.InRange(state.CurrentTimeAdjusted, 3727.4, 3730);
        }

        [Fact]
        public void ExecutorAppearanceGivesItsColorOrBlack()
        {
            // ToArgb compares the colour values only, since Color equality also looks at how the
            // colour was made.
            Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), new MsgFeedbackMA2Executor { Appearance = "#FF0000" }.GetAppearanceColor().ToArgb());
            // An appearance that cannot be parsed gives Black.
            Assert.Equal(Color.Black, new MsgFeedbackMA2Executor { Appearance = "#GG" }.GetAppearanceColor());
        }
    }
}
