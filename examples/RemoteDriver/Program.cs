// A driver program: one element that runs in its own process and links to the main program over
// the pipe "QuaraRix.RemoteDriver". It runs until its standard input closes.
using System;
using QuaraRix.Shared;
using QuaraRix.Shared.Messages;
using QuaraRix.Shared.Parameters;

namespace RemoteDriver
{
    [ShowElementDriver("Example Driver", "Examples")]
    [ShowElementDriverAuthor("QuaraRix.Shared", "README.md")]
    [ShowElementDriverDescription("One button, one function and one option")]
    public class ExampleElement : ShowElement
    {
        public ExampleElement(string id) : base(id)
        {
            RegisterControl("Go", ControlType.Button);
            var cue = new ParameterDescriptor { ["Cue"] = ParameterDefinition.CreateInt("Cue number", 1, 1, 999) };
            RegisterFunction(new Function("Play", "Plays a cue and clicks Go", ControlType.Button, cue), Play);
            RegisterOption("Speed", ParameterDefinition.CreateFloat("Speed", 1.0f, 0, 10));
            // Fills the current options from the defaults just registered, so Speed holds 1.0
            // before the main program sends any value.
            UpdateCurrentOptions();
        }

        /// <summary>
        /// Action for the Play function: prints the trigger, then clicks Go, which raises a press
        /// event with value 1.0 followed by a release event with 0.0.
        /// </summary>
        private void Play(MsgFunctionTrigger trigger)
        {
            Console.WriteLine("function {0} runs with {1}", trigger.FunctionID, trigger.ParametersList);
            GenerateButtonClick("Go");
        }

        public override void HandleFeedback(string toControlID, MsgFunctionFeedback feedback)
        {
            Console.WriteLine("feedback for {0}: {1}", toControlID, feedback.value);
        }
    }

    public static class Program
    {
        public static void Main()
        {
            var element = new ExampleElement("example1");
            // Without enabling, a trigger for Play would be skipped, because a disabled element
            // runs only its Enable, Change Page and Refresh element functions.
            element.SetEnabled(true);
            var connector = new SCAPIConnector(element);
            // The registration reply can be null when this runs, so the null check prints "no
            // reply" in its place.
            connector.Connected += (s, e) => Console.WriteLine("connected, registration: {0}", connector.GetRegistrationReply()?.Result.ToString() ?? "no reply");
            connector.Disconnected += (s, e) => Console.WriteLine("disconnected");
            connector.Connect();
            // Keeps the process alive; ReadLine returns null only once standard input closes, and
            // then the connector disconnects.
            while (Console.ReadLine() != null)
            {
            }
            connector.Disconnect();
        }
    }
}
