/*
 * Checks how log messages travel. Instance loggers and elements filter by their own level but let
 * Success through. With no subscribers, the static SCLogger writes to the console; otherwise it
 * hands each event to every subscriber. SafeExecutionThread logs every crash but writes a dump
 * file once per distinct message. Util.Logged is used to collect the messages logged under one
 * module ID while its action runs.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;
using QuaraRix.Shared.Messages;
using Xunit;

namespace QuaraRix.Shared.Tests
{
    public class LoggingTests
    {
        [Fact]
        public void ALoggerFiltersByItsLevelAndLetsSuccessPass()
        {
            // At the default level, Warning is dropped while Error and Success get through. After
            // SetLogLevel(Warning), Warning passes and Information is still dropped, so three of
            // six messages arrive, and the second keeps Success as its level.
            var logger = new SCLogger("filtered");

            var logged = Util.Logged("filtered", () =>
            {
                logger.Log(LogLevel.Warning, "hidden by the default level");
                logger.Log(LogLevel.Error, "e");
                logger.Log(LogLevel.Success, "s");
                logger.SetLogLevel(LogLevel.Warning);
                logger.Log(LogLevel.Warning, "w");
                logger.Log(LogLevel.Information, "hidden");
            });

            Assert.Equal(new[] { "e", "s", "w" }, logged.Select(l => l.Message));
            Assert.Equal(LogLevel.Success, logged[1].Level);
        }

        [Fact]
        public void WithoutSubscribersTheLogGoesToTheConsole()
        {
            // Console output is swapped for a StringWriter and restored in finally, so a failing
            // call cannot leave the test host writing into it.
            var console = new StringWriter();
            var standard = Console.Out;
            Console.SetOut(console);
            try
            {
                SCLogger.Log(LogLevel.Error, "module", "hello");
                SCLogger.LogException(LogLevel.Error, "module", new Exception("bad"));
            }
            finally
            {
                Console.SetOut(standard);
            }

            // Each line is the module ID in angle brackets followed by the text. For an exception,
            // the text is its Message.
            Assert.Equal("<module> hello" + Environment.NewLine + "<module> bad" + Environment.NewLine, console.ToString());
        }

        [Fact]
        public void AnExceptionReachesSubscribersAsItsMessage()
        {
            var logged = new ConcurrentBag<MsgLogEvent>();
            // A count of two and a concurrent bag let the test wait for both handlers, even if
            // they run on other threads.
            var done = new CountdownEvent(2);
            SCLoggerLogEventHandler window = (s, e) => { logged.Add(e); done.Signal(); };
            SCLoggerLogEventHandler file = (s, e) => { logged.Add(e); done.Signal(); };
            SCLogger.LogEvent += window;
            SCLogger.LogEvent += file;
            try
            {
                SCLogger.LogException(LogLevel.Critical, "thrown", new InvalidOperationException("bad state"));
                Assert.True(done.Wait(5000));
            }
            finally
            {
                // Unsubscribing in finally matters because LogEvent is static: handlers left
                // attached would receive other tests' messages.
                SCLogger.LogEvent -= window;
                SCLogger.LogEvent -= file;
            }

            Assert.All(logged, e => Assert.Equal((LogLevel.Critical, "thrown", "bad state"), (e.Level, e.ModuleID, e.Message)));
        }

        [Fact]
        public void ElementsFilterTheirLogAndDriversRaiseLogEvent()
        {
            // Under module "quiet", Information is hidden by default and Success passes. After the
            // level is lowered, Information passes too.
            var element = new TestElement("quiet");
            var logged = Util.Logged("quiet", () =>
            {
                element.Log(LogLevel.Information, "hidden");
                element.Log(LogLevel.Success, "done");
                element.SetLogLevel(LogLevel.Information);
                element.Log(LogLevel.Information, "info");
            });
            Assert.Equal(new[] { "done", "info" }, logged.Select(l => l.Message));

            var driver = new TestDriver();
            MsgLogEvent raised = null;
            driver.LogEvent += (s, e) => raised = e;
            // A driver's Log raises the driver's own LogEvent with an empty ModuleID.
            driver.Log(LogLevel.Verbose, "detail");
            Assert.Equal((LogLevel.Verbose, "", "detail"), (raised.Level, raised.ModuleID, raised.Message));
        }

        [Fact]
        public void ACrashIsLoggedEachTimeAndDumpedOncePerMessage()
        {
            // A fresh GUID in the module ID keeps this test's messages apart from those of other
            // tests.
            var module = "crash " + Guid.NewGuid();

            var logged = Util.Logged(module, () =>
            {
                foreach (var message in new[] { "boom", "boom", "bang" })
                {
                    // Each message runs on its own SafeExecutionThread. The join with a timeout
                    // makes sure one crash is handled before the next starts.
                    var thread = new SafeExecutionThread(() => throw new InvalidOperationException(message), module);
                    thread.Start();
                    Assert.True(thread.InnerThread.Join(10000));
                }
            });

            // All three crashes are logged but only two dumps are reported: the repeated "boom" is
            // dumped once, so dumps[1] belongs to "bang".
            Assert.Equal(3, logged.Count(l => l.Message.StartsWith("ERROR - exception: ")));
            // 18 is the length of the prefix "Exception dumped: ", so what remains is the dump
            // file path.
            var dumps = logged.Where(l => l.Message.StartsWith("Exception dumped: ")).Select(l => l.Message.Substring(18)).ToList();
            Assert.Equal(2, dumps.Count);
            var dump = JObject.Parse(File.ReadAllText(dumps[1]));
            // Files are deleted before the remaining asserts, so a failed check does not leave
            // them behind.
            foreach (var file in dumps.Distinct())
                File.Delete(file);

            // Dumps go to a "dumps" folder under the settings folder with the .showcdump
            // extension. They hold the exception type and message plus a version entry.
            Assert.Equal(Path.Combine(SharedUtil.LoadAndSave.GetSettingsFolder(), "dumps"), Path.GetDirectoryName(dumps[1]));
            Assert.Equal(".showcdump", Path.GetExtension(dumps[1]));
            Assert.Equal(("System.InvalidOperationException", "bang"), ((string)dump["error"]["Type"], (string)dump["error"]["Message"]));
            Assert.NotNull(dump["version"]);
        }
    }
}
