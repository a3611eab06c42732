/*
 * Runs the WinForms program under test in this process, putting the program's class constructor,
 * its Main and any queued UI work on one background STA thread that drains a queue of actions. The
 * static constructor points web proxy settings at loopback and starts that thread. It then runs
 * the entry type's class constructor there, writes a temporary configuration file built from
 * Hub.Url, and names the file in an environment variable. WhileRunning starts Main, waits for a
 * visible LoginForm, runs the test body, and then closes every form so that Main returns. Until,
 * Field and FreePort are polling, reflection and port helpers for the tests.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using AgileConfig.Client;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DolphinClass.Velsatec.WinForm.Tests
{
    /// <summary>
    /// Runs the program's Main on one STA thread, which owns the program's single-instance mutex,
    /// with a configuration file whose page prefix and hub point at the hub server on 127.0.0.1.
    /// </summary>
    internal static class TestProgram
    {
        /// <summary>
        /// Assembly that holds LoginForm; its EntryPoint is the Main that RunMain invokes and whose
        /// declaring type the static constructor initialises.
        /// </summary>
        public static readonly Assembly Program = typeof(LoginForm).Assembly;

        /// <summary>
        /// Static field initialisers run before the static constructor body, so Hub already exists
        /// when its Url goes into the config file below.
        /// </summary>
        public static readonly HubServer Hub = new HubServer();

        /// <summary>
        /// Work for the STA thread, run one action at a time in the order added; the collection is
        /// never completed, so the thread waits for work for as long as the process lives.
        /// </summary>
        private static readonly BlockingCollection<Action> uiWork = new BlockingCollection<Action>();

        static TestProgram()
        {
            // The program reports errors to its chat bot's outside host: in the tests any request
            // off this machine goes to a closed local port instead.
            Environment.SetEnvironmentVariable("https_proxy", "http://127.0.0.1:9");
            Environment.SetEnvironmentVariable("no_proxy", "127.0.0.1");
            var queue = uiWork;
            var thread = new Thread(() =>
            {
                foreach (var work in queue.GetConsumingEnumerable())
                    work();
            }) { IsBackground = true };
            // The apartment state must be set before Start; WinForms needs an STA thread for the
            // forms and dialogs that Main opens.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            var programType = Program.EntryPoint.DeclaringType.TypeHandle;
            // Runs the class constructor on the STA thread and blocks until it ends, so anything
            // it creates that is tied to its thread belongs to the same thread that later runs
            // Main.
            OnUiThread(() => RuntimeHelpers.RunClassConstructor(programType)).Wait();

            // Fixed file name in the temp folder, rewritten each time the test process starts.
            var config = Path.Combine(Path.GetTempPath(), "agileconfig.tests.json");
            File.WriteAllText(config, $"{{\"HostUrlPrefix\": \"{Hub.Url}\", \"HubUrl\": \"{Hub.Url}classHub\"}}");
            // Set only after the file is written, so anything reading the variable finds the
            // complete file.
            Environment.SetEnvironmentVariable(ConfigClient.FileVariable, config);
        }

        /// <summary>
        /// Queues the action and returns a task that completes when the action has run; an
        /// exception faults the task instead of ending the STA thread. Waiting on the task from the
        /// STA thread itself would never finish.
        /// </summary>
        public static Task OnUiThread(Action action)
        {
            var done = new TaskCompletionSource<bool>();
            uiWork.Add(() =>
            {
                try { action(); done.SetResult(true); }
                catch (Exception e) { done.SetException(e); }
            });
            return done.Task;
        }

        public static Task RunMain()
        {
            // The task completes only when Main returns, after its message loop ends; until then
            // the STA thread runs nothing else from the queue. Main's exceptions reach the task
            // wrapped in a TargetInvocationException.
            return OnUiThread(() => Program.EntryPoint.Invoke(null, null));
        }

        private static Task Start()
        {
            var main = RunMain();
            // Stops waiting either when the login window shows or when Main has already ended, so
            // an early exit from Main does not hold the test for the full 20 seconds.
            Until(() => main.IsCompleted || Application.OpenForms.OfType<LoginForm>().Any(f => f.Visible));
            return main;
        }

        /// <summary>Runs the body while the program runs, then closes every window, the login
        /// window last, which ends Main.</summary>
        public static void WhileRunning(Action body)
        {
            var main = Start();
            try
            {
                body();
            }
            finally
            {
                // Runs even when the body's asserts fail; if Main were left running, it would hold
                // the STA thread and block every later RunMain queued behind it.
                Stop(main);
            }
        }

        private static void Stop(Task main)
        {
            // Goes through the login window's Invoke instead of OnUiThread because the STA thread
            // is inside Main's message loop and does not reach the queue.
            LoginForm.Instance.Invoke(new Action(() =>
            {
                // OrderBy on a bool puts false first, so the other forms close before LoginForm;
                // ToList copies the set because closing forms changes OpenForms while it is
                // enumerated.
                foreach (var form in Application.OpenForms.Cast<Form>().OrderBy(f => f is LoginForm).ToList())
                    form.Close();
            }));
            // Main must return within ten seconds of the login window closing.
            Assert.True(main.Wait(10000));
        }

        public static void Until(Func<bool> condition, int seconds = 20)
        {
            // Wall-clock deadline; the condition is checked first, so one that is already true
            // returns at once whatever the timeout.
            var end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                // The failing assert throws, which ends the loop as a test failure with the
                // message "timed out".
                Assert.True(DateTime.Now < end, "timed out");
                Thread.Sleep(50);
            }
        }

        public static T Field<T>(object target, Type type, string name)
        {
            // Looks only on the given type, so private fields declared in a base class are not
            // found; an unknown name gives a null FieldInfo and a NullReferenceException. Pass
            // null as target for static fields.
            return (T)type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).GetValue(target);
        }

        public static int FreePort()
        {
            // Port 0 makes the OS choose a free loopback port; the listener is stopped before
            // returning so that the caller can bind the port itself.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }
    }
}
