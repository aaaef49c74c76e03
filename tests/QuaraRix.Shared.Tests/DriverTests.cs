/*
 * Unit tests for element and driver behavior, run through TestElement and TestDriver: registration
 * of controls, functions and options, and the register message and Lua function list built from
 * them. They also cover function execution depending on the enabled state, control and feedback
 * events on the calling or another thread, enable and finish hooks, renaming, and pages with their
 * cache. Most tests count or record raised events and hook calls and compare them with exact
 * sequences. Util.Logged captures the log entries for one element id while an action runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using QuaraRix.Shared.API.IO.Serialization;
using QuaraRix.Shared.Messages;
using QuaraRix.Shared.Parameters;
using Xunit;

namespace QuaraRix.Shared.Tests
{
    public class DriverTests
    {
        [Fact]
        public void AttributesDescribeTheDriverAndItsRegistration()
        {
            var e = new TestElement();
            e.Control("Go", ControlType.Button);
            e.Func(new Function("Play", "plays", ControlType.Button), t => { });

            Assert.Equal(("Test Driver", "Test Group", "Test Super"), (e.DriverName, e.DriverGroup, e.DriverSuperGroup));
            Assert.Equal(("Drives tests", "Ann", "ann@example.org"), (e.Description, e.Author, e.AuthorContact));
            Assert.Equal((3, "4.57"), (e.MaxInstances, e.TargetVersion));
            Assert.True(e.IsPreRelease && e.IsPreReleaseBeta && !e.IsPreReleaseAlpha);
            Assert.Equal("https://example.org/feedback", e.PreReleaseFeedbackURL);

            var register = new MsgRegister(e);
            // The register message copies the descriptive fields and holds exactly the one
            // function and the one control registered above.
            Assert.Equal(("Test Driver", "Drives tests", "Ann", "ann@example.org", "4.57"),
                (register.DriverName, register.Description, register.Author, register.AuthorContact, register.TargetVersion));
            Assert.Equal("Play", register.FunctionList.Functions.Single().ID);
            Assert.Equal("Go", register.ControlsList.Controls.Single().ID);
        }

        [Fact]
        public void ControlsRegisterReplaceAndUnregister()
        {
            var e = new TestElement();
            int changes = 0;
            e.ControlsChanged += (s, a) => changes++;

            Assert.True(e.Control("Go", ControlType.Button));
            // Same id and same type again: rejected with false, and no second change event, so the
            // count stays at 1.
            Assert.False(e.Control("Go", ControlType.Button));
            Assert.Equal(1, changes);

            // Same id with another type and feedback turned on replaces the control in place and
            // counts as the second change.
            e.Control("Go", ControlType.Fader, true);
            var control = e.Controls.Single();
            Assert.Equal((ControlType.Fader, true), (control.Type, control.Feedback));
            Assert.Equal(2, changes);

            Assert.True(e.Has("Go"));
            e.Unregister("Go");
            Assert.False(e.Has("Go"));
            e.Control("A", ControlType.Button);
            e.Control("B", ControlType.Encoder);
            e.UnregisterAll();
            Assert.Empty(e.Controls);
            // Trace of the count: 2 after the replace, 3 after Unregister, 4 and 5 for A and B, so
            // UnregisterAll raises one event for both controls together.
            Assert.Equal(6, changes);
        }

        [Fact]
        public void FunctionsRegisterWithTheirLuaNamesAndUnregister()
        {
            var e = new TestElement();
            int changes = 0;
            e.FunctionsChanged += (s, a) => changes++;
            var descriptor = new ParameterDescriptor
            {
                ["Cue Number"] = ParameterDefinition.CreateInt("cue", 5),
                ["Name"] = ParameterDefinition.CreateString("name", "x"),
                ["On"] = ParameterDefinition.CreateBoolean("on", true),
            };
            var function = new Function("Go To Cue!", "goes", ControlType.Button, descriptor);
            bool ran = false;
            e.Func(function, t => ran = true);
            e.FuncNonVoid(new Function("Get", "gets", ControlType.None), t => 1);

            Assert.True(e.HasFunc("Go To Cue!"));
            Assert.Same(function, e.GetFunction("Go To Cue!"));
            Assert.Null(e.GetFunction("Missing"));
            Assert.True(e.HasFunctionsForUI());

            var lua = e.LUAFunctionList[0];
            // The Lua name drops the spaces and the "!" from "Go To Cue!", and a function added
            // through Func counts as void.
            Assert.Equal(("GoToCue", true), (lua.LUAFunctionName, lua.IsVoid));
            // Argument names are the parameter keys lowercased, with spaces removed and "p_" in
            // front, in descriptor order: "Cue Number" gives p_cuenumber.
            Assert.Equal(new[] { "p_cuenumber", "p_name", "p_on" }, lua.Args.Select(a => a.ArgName));
            // Lua literals from the defaults: the int 5 stays 5, the string x is single-quoted,
            // and the boolean gives true.
            Assert.Equal(new[] { "5", "'x'", "true" }, lua.Args.Select(a => a.ValueLUAString));
            Assert.NotEmpty(new BinaryFormatterSerializer().Serialize(lua));
            var json = new JsonFormatterSerializer();
            var copy = json.Deserialize<LUAFunction>(json.Serialize(lua));
            // A JSON round trip keeps each argument's name, mapped parameter and Lua value.
            Assert.Equal(lua.Args.Select(a => a.ArgName + a.MappedParameterName + a.ValueLUAString), copy.Args.Select(a => a.ArgName + a.MappedParameterName + a.ValueLUAString));
            Assert.False(e.LUAFunctionList[1].IsVoid);

            e.UnregisterFunc("Go To Cue!");
            e.SetEnabled(true);
            Assert.False(e.HasFunc("Go To Cue!"));
            Assert.Equal("Get", e.LUAFunctionList.Single().LUAFunctionName);
            e.ExecuteFunction(Util.Trigger("Go To Cue!"));
            Assert.False(ran);
            // With only Get left, whose control type is None, the element has no functions for the
            // UI; the removed Button function made it true before.
            Assert.False(e.HasFunctionsForUI());
            // Two registrations and one removal make three function changes.
            Assert.Equal(3, changes);
        }

        [Fact]
        public void RegisteringAFunctionIdAgainReplacesItAndItsAction()
        {
            var e = new TestElement();
            e.SetEnabled(true);
            e.FuncNonVoid(new Function("F", "first", ControlType.Button), t => "first");
            e.FuncNonVoid(new Function("F", "second", ControlType.Fader), t => "second");

            Assert.Equal("second", e.FunctionList.Single().Description);
            Assert.Equal("second", e.LUAFunctionList.Single().DriverFunction.Description);
            // The second registration of F replaces the description, the Lua entry and the action,
            // so running F returns "second".
            Assert.Equal("second", e.ExecuteFunction(Util.Trigger("F")));
        }

        [Fact]
        public void FunctionCloneCopiesParametersAndDescriptor()
        {
            var parameters = new ParametersList();
            parameters.Set("a", ParameterVar.CreateInt(1));
            var definition = ParameterDefinition.CreateInt("a", 1);
            var f = new Function("F", "d", ControlType.Fader, new ParameterDescriptor { ["a"] = definition }, parameters, true);

            var clone = f.Clone();

            Assert.Equal(("F", "d", ControlType.Fader, true), (clone.ID, clone.Description, clone.ControlType, clone.ProvidesFeedback));
            // The parameter list is a new object that compares equal to the original.
            Assert.NotSame(parameters, clone.ParameterList);
            Assert.Equal(parameters, clone.ParameterList);
            Assert.NotSame(f.Descriptor, clone.Descriptor);
            // The descriptor is a new collection that holds the same definition instances.
            Assert.Same(definition, clone.Descriptor["a"]);
        }

        [Fact]
        public void AnEnabledElementRunsItsFunctionAndRaisesFunctionExec()
        {
            var e = new TestElement("runner");
            MsgFunctionTrigger raised = null;
            e.FunctionExecEvent += (s, t) => raised = t;
            e.FuncNonVoid(new Function("Get", "gets", ControlType.None), t => t.ParametersList["n"].ToInt() * 2);
            var parameters = new ParametersList();
            parameters.Set("n", ParameterVar.CreateInt(21));
            var trigger = Util.Trigger("Get", parameters);
            e.SetEnabled(true);
            e.SetLogLevel(LogLevel.Verbose);

            object result = null;
            var logged = Util.Logged("runner", () => result = e.ExecuteFunction(trigger));

            // The action reads n=21 from the trigger and returns 21 * 2 = 42.
            Assert.Equal(42, result);
            Assert.Same(trigger, raised);
            // At Verbose level, running a function logs exactly one line naming it and its
            // parameters.
            Assert.Equal("Executing function \"Get\" with params n=21", logged.Single().Message);
        }

        [Fact]
        public void ADisabledElementRunsOnlyTheElementFunctions()
        {
            var e = new TestElement();
            var ran = new List<string>();
            var ids = new[] { "Play", "Enable Element", "Change Element Page", "Refresh Element" };
            foreach (var id in ids)
                e.Func(new Function(id, id, ControlType.Button), t => ran.Add(t.FunctionID));

            foreach (var id in ids)
                e.ExecuteFunction(Util.Trigger(id));

            // The element is never enabled, so Play is skipped and the other three run in trigger
            // order.
            Assert.Equal(new[] { "Enable Element", "Change Element Page", "Refresh Element" }, ran);
        }

        [Fact]
        public void AThrowingFunctionIsLoggedNotThrown()
        {
            var e = new TestElement("thrower");
            e.SetEnabled(true);
            e.Func(new Function("Boom", "", ControlType.Button), t => throw new InvalidOperationException("bad cue"));

            // Starts at 1 so the assertion below proves the call returned null rather than leaving
            // it unset.
            object result = 1;
            var logged = Util.Logged("thrower", () => result = e.ExecuteFunction(Util.Trigger("Boom")));

            Assert.Null(result);
            var error = logged.Single();
            // The exception is caught and logged at Error level with its message, and the call
            // returns null.
            Assert.Equal((LogLevel.Error, "Error executing function \"Boom\": bad cue"), (error.Level, error.Message));
        }

        [Fact]
        public void ADriverRunsFunctionsWithoutEnableAndIgnoresUnknownOnes()
        {
            var d = new TestDriver();
            int runs = 0, raised = 0;
            d.FunctionExecEvent += (s, t) => raised++;
            d.Func(new Function("F", "", ControlType.Button), t => runs++);

            Assert.Null(d.ExecuteFunction(Util.Trigger("F")));
            Assert.Null(d.ExecuteFunction(Util.Trigger("Unknown")));
            // TestDriver runs F without SetEnabled. The unknown id runs nothing and raises no
            // FunctionExecEvent, so both counts stay at 1.
            Assert.Equal((1, 1), (runs, raised));
        }

        [Fact]
        public void OptionsComeFromDefaultsOrGivenValuesAndReportChanges()
        {
            var e = new TestElement();
            int descriptorChanges = 0;
            e.OptionsDescriptorChanged += (s, a) => descriptorChanges++;
            e.Option("Speed", ParameterDefinition.CreateFloat("speed", 1.5f));
            e.Option("Mode", ParameterDefinition.CreateOneOf("mode", new List<string> { "A", "B" }));
            // Each registered option raises one descriptor change, and the keys keep their
            // registration order.
            Assert.Equal(2, descriptorChanges);
            Assert.Equal(new[] { "Speed", "Mode" }, e.OptionsDescriptor.Keys);

            e.UpdateCurrentOptions();
            // With no values given, options take their defaults: 1.5 for Speed and the first
            // choice, A, for Mode.
            Assert.Equal((1.5f, "A"), (e.Options["Speed"].ToFloat(), e.Options["Mode"].Value));

            var changed = new List<string>();
            e.OptionValueChanged += (s, key) => changed.Add(key);
            var given = new ShowElementOptionsList();
            given.Set("Speed", ParameterVar.CreateFloat(3f));
            e.UpdateCurrentOptions(given, true);

            Assert.Equal(3f, e.Options["Speed"].ToFloat());
            // Only Speed changed, from 1.5 to 3, so OptionValueChanged fires once and the
            // OnOptionValueChanged hook gets that key.
            Assert.Equal(new[] { "Speed" }, changed);
            Assert.Contains("OnOptionValueChanged Speed", e.Calls);
        }

        [Fact]
        public void GivenOptionsAreCompletedFromDefaults()
        {
            var e = new TestElement();
            e.Option("Speed", ParameterDefinition.CreateFloat("speed", 1.5f));
            e.Option("Count", ParameterDefinition.CreateInt("count", 4));
            var given = new ShowElementOptionsList();
            given.Set("Speed", ParameterVar.CreateFloat(3f));

            e.UpdateCurrentOptions(given);

            // Count is missing from the given list, so it is completed with its default of 4.
            Assert.Equal((3f, 4), (e.Options["Speed"].ToFloat(), e.Options["Count"].ToInt()));
        }

        [Fact]
        public void ButtonAndFaderEventsCarryTheElementAndValue()
        {
            var e = new TestElement("events");
            var events = new List<MsgControlEvent>();
            e.ControlEvent += (s, m) => events.Add(m);

            e.GenerateButtonClick("Go");
            e.GenerateFaderMove("Level", 0.5);

            Assert.Equal(new[] { ControlEventType.ButtonPressed, ControlEventType.ButtonReleased, ControlEventType.FaderMoved }, events.Select(m => m.Type).ToArray());
            Assert.All(events, m => Assert.Equal("events", m.ElementID));
            // A button click yields a press with 1.0 and a release with 0.0; the fader move yields
            // one event with 0.5. Each carries the element id.
            Assert.Equal(new[] { 1.0, 0.0, 0.5 }, events.Select(m => m.ValueDouble));
        }

        [Fact]
        public void EventsGoOutSyncOrAsync()
        {
            var e = new TestElement();
            var threads = new List<int>();
            MsgControlEvent asyncEvent = null;
            // Three signals are expected: the synchronous feedback, the asynchronous control event
            // and the asynchronous feedback.
            var done = new CountdownEvent(3);
            e.ControlEvent += (s, m) => { asyncEvent = m; done.Signal(); };
            e.FunctionFeedbackEvent += (s, m) => { threads.Add(Thread.CurrentThread.ManagedThreadId); done.Signal(); };
            var control = new MsgControlEvent { ControlID = "Go" };

            e.GenerateFunctionFeedbackEvent(e, new MsgFunctionFeedback());
            // Checked before the asynchronous calls start: without the flag, the handler runs on
            // the calling thread.
            Assert.Equal(Thread.CurrentThread.ManagedThreadId, threads.Single());
            e.GenerateControlEvent(e, control, true);
            e.GenerateFunctionFeedbackEvent(e, new MsgFunctionFeedback(), true);

            Assert.True(done.Wait(5000));
            // The asynchronous path delivers a copy of the control event with the same ControlID,
            // not the object passed in.
            Assert.NotSame(control, asyncEvent);
            Assert.Equal("Go", asyncEvent.ControlID);

            EventArgs received = null;
            e.ControlFeedbackEvent += (s, a) => received = a;
            var feedback = new MsgFunctionFeedback { AssociatedFunctionID = "Play" };
            e.FireControlFeedbackEvent(feedback);
            // Control feedback is passed to handlers as the same object.
            Assert.Same(feedback, received);
        }

        [Fact]
        public void EnableAndFinishRunTheHooksInOrder()
        {
            var e = new TestElement();
            var changes = new List<bool>();
            e.EnabledChanged += (s, a) => changes.Add(a.Enabled);

            Assert.True(e.SetEnabled(true));
            Assert.True(e.IsEnabled);
            e.Finish();

            Assert.True(e.IsFinished);
            Assert.False(e.IsEnabled);
            // Finish runs OnFinish and then disables the element, so the disable hooks follow
            // after it; EnabledChanged reports true, then false.
            Assert.Equal(new[] { "Enable", "OnEnable", "OnFinish", "OnDisable", "Disable" }, e.Calls);
            Assert.Equal(new[] { true, false }, changes);
        }

        [Fact]
        public void AFailedOrThrowingEnableLeavesTheElementDisabled()
        {
            var e = new TestElement("failing") { EnableResult = false };
            var failed = new List<bool>();
            e.EnableFailed += (s, a) => failed.Add(a.Enabled);
            e.EnabledChanged += (s, a) => Assert.Fail("no change expected");

            Assert.False(e.SetEnabled(true));
            e.EnableThrows = true;
            // A throwing Enable is caught, returns false, and is logged as Critical with the
            // exception message.
            var logged = Util.Logged("failing", () => Assert.False(e.SetEnabled(true)));

            Assert.False(e.IsEnabled);
            // Both the false result and the exception raise EnableFailed, OnEnable never runs, and
            // EnabledChanged never fires.
            Assert.Equal(new[] { false, false }, failed);
            Assert.DoesNotContain("OnEnable", e.Calls);
            Assert.Equal((LogLevel.Critical, "Could not enable element: device gone"), (logged.Single().Level, logged.Single().Message));
        }

        [Fact]
        public void RenamePagesAndPageCache()
        {
            var e = new TestElement("old");
            int renamed = 0, pageChanges = 0;
            e.Renamed += (s, a) => renamed++;
            e.PageChanged += (s, a) => pageChanges++;

            e.Rename("new");
            Assert.Equal(("new", 1), (e.ID, renamed));
            Assert.Contains("OnRename old new", e.Calls);

            e.CurrentPage = 2;
            e.CurrentPage = 2;
            e.CurrentPage = 0;
            // Setting page 2 twice raises one event, and setting page 0 is ignored: the page stays
            // 2 with no event.
            Assert.Equal((2, 1), (e.CurrentPage, pageChanges));

            var cache = e.GetPageCache(2);
            // Each page number keeps one cache instance.
            Assert.Same(cache, e.GetPageCache(2));
            var fader = new MsgControlEvent { ControlID = "F" };
            cache.SetLastControlEvent("F", ControlType.Fader, fader);
            Assert.Same(fader, cache.GetLastControlEvent("F", ControlType.Fader));
            // The cache keys its last event by control id and type, so the same id with Button
            // finds nothing.
            Assert.Null(cache.GetLastControlEvent("F", ControlType.Button));
            // Another page has its own empty cache.
            Assert.Null(e.GetPageCache(3).GetLastControlEvent("F", ControlType.Fader));
        }
    }
}
