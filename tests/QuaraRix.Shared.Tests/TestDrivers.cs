/*
 * Test doubles for driver code. TestElement subclasses ShowElement, makes its protected control,
 * function and option registration callable from tests, and appends a marker to Calls from each
 * lifecycle override it receives, so tests can check which callbacks ran and in what order. Its
 * Enable can be made to report failure or to throw. TestDriver exposes function registration and
 * records feedback as text. Util builds trigger messages and collects SCLogger events for one
 * module while an action runs.
 */
using System;
using System.Collections.Generic;
using QuaraRix.Shared.Messages;
using QuaraRix.Shared.Parameters;

namespace QuaraRix.Shared.Tests
{
    /// <summary>
    /// A driver element as a driver author writes one, with its protected registration opened up.
    /// </summary>
    [ShowElementDriver("Test Driver", "Test Group", "Test Super", MaxInstances = 3)]
    [ShowElementDriverAuthor("Ann", "ann@example.org")]
    [ShowElementDriverDescription("Drives tests")]
    [ShowElementTargetVersion("4.57")]
    [ShowElementDriverPriority(5)]
    [QuaraRixPreReleaseElement(Stage = QuaraRixPreReleaseElement.PreReleaseStage.Beta, FeedbackURL = "https://example.org/feedback")]
    [ShowElementDriverGUI(typeof(TestGUI))]
    public class TestElement : ShowElement
    {
        /// <summary>
        /// Enable returns this value when EnableThrows is false, so setting it to false makes
        /// enabling report failure.
        /// </summary>
        public bool EnableResult = true;
        /// <summary>
        /// When true, Enable throws InvalidOperationException, but only after it has recorded
        /// "Enable" in Calls.
        /// </summary>
        public bool EnableThrows;
        /// <summary>
        /// Rename and option-change entries carry their arguments, for example "OnRename a b".
        /// </summary>
        public List<string> Calls = new List<string>();

        public TestElement(string id = "element") : base(id)
        {
        }

        /// <summary>
        /// Each of these wrappers forwards its arguments unchanged to the protected base member it
        /// calls.
        /// </summary>
        public bool Control(string id, ControlType type, bool feedback = false) => RegisterControl(id, type, feedback);
        public void Unregister(string id) => UnregisterControl(id);
        public bool Has(string id) => HasControl(id);
        public void UnregisterAll() => UnregisterAllControls();
        public void Func(Function f, Action<MsgFunctionTrigger> action) => RegisterFunction(f, action);
        public void FuncNonVoid(Function f, Func<MsgFunctionTrigger, object> action) => RegisterFunctionNonVoid(f, action);
        public void UnregisterFunc(string id) => UnregisterFunction(id);
        public bool HasFunc(string id) => HasFunction(id);
        public void Option(string name, ParameterDefinition definition) => RegisterOption(name, definition);

        protected override bool Enable()
        {
            // The call is recorded before the throw check, so a throwing Enable still shows up in
            // Calls.
            Calls.Add("Enable");
            if (EnableThrows)
                throw new InvalidOperationException("device gone");
            return EnableResult;
        }

        protected override bool Disable()
        {
            Calls.Add("Disable");
            return true;
        }

        protected override void OnEnable() => Calls.Add("OnEnable");
        protected override void OnDisable() => Calls.Add("OnDisable");
        public override void OnFinish() => Calls.Add("OnFinish");
        protected override void OnRename(string oldId, string newId) => Calls.Add("OnRename " + oldId + " " + newId);
        public override void OnOptionValueChanged(string optionKey) => Calls.Add("OnOptionValueChanged " + optionKey);
    }

    /// <summary>
    /// A driver without attributes that runs functions without being enabled.
    /// </summary>
    public class TestDriver : ShowDriver
    {
        public List<string> Feedback = new List<string>();

        public void Func(Function f, Action<MsgFunctionTrigger> action) => RegisterFunction(f, action);

        public override void HandleFeedback(string toControlID, MsgFunctionFeedback feedback)
        {
            // Control "ctrl" receiving ValueDouble 0.5 adds the entry "ctrl=0.5".
            Feedback.Add(toControlID + "=" + feedback.ValueDouble);
        }
    }

    public static class Util
    {
        public static MsgFunctionTrigger Trigger(string functionId, ParametersList parameters = null)
        {
            // A null parameter list becomes an empty ParametersList, so handlers never receive
            // null parameters.
            return new MsgFunctionTrigger { FunctionID = functionId, ParametersList = parameters ?? new ParametersList() };
        }

        /// <summary>
        /// Returns what SCLogger delivers for the module while the action runs.
        /// </summary>
        public static List<MsgLogEvent> Logged(string moduleID, Action action)
        {
            var logged = new List<MsgLogEvent>();
            SCLoggerLogEventHandler handler = (s, e) =>
            {
                // Events from other modules are ignored; the lock keeps additions from events
                // raised on several threads from racing.
                if (e.ModuleID == moduleID)
                    lock (logged) logged.Add(e);
            };
            SCLogger.LogEvent += handler;
            try
            {
                action();
            }
            finally
            {
                // Unsubscribing in finally removes the handler from the static event even when the
                // action throws, so later tests don't keep adding to this list.
                SCLogger.LogEvent -= handler;
            }
            return logged;
        }
    }
}
