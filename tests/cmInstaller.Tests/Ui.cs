/*
 * Tests hand their bodies to Run, which queues them to one background STA thread that runs them
 * one at a time and rethrows any failure on the caller's thread with its original stack trace.
 * That thread's timer answers open modal forms but only ticks while messages are pumped, either by
 * a dialog's own loop or by Until. Messages and Reply are shared statics, so test parallelization
 * is turned off.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace cmInstaller.Tests
{
    /// <summary>
    /// Runs tests on one UI thread, where a timer answers each modal dialog: a message box with
    /// Reply, recording its text in Messages, any other dialog with OK.
    /// </summary>
    internal static class Ui
    {
        /// <summary>
        /// Test bodies in arrival order; the UI thread blocks here while the queue is empty.
        /// </summary>
        private static readonly BlockingCollection<Action> iWork = new BlockingCollection<Action>();
        public static readonly List<string> Messages = new List<string>();
        /// <summary>
        /// Run resets this to Yes before each test; a test can change it to answer later message
        /// boxes differently.
        /// </summary>
        public static DialogResult Reply;

        static Ui()
        {
            var lThread = new Thread(() =>
            {
                var lTimer = new System.Windows.Forms.Timer { Interval = 50 };
                lTimer.Tick += (aSender, aE) => AnswerDialogs();
                lTimer.Start();
                foreach (Action lWork in iWork.GetConsumingEnumerable())
                    lWork();
            }) { IsBackground = true };
            // WinForms dialogs need a single-threaded apartment, and IsBackground lets the process
            // exit while this thread still waits for work.
            lThread.SetApartmentState(ApartmentState.STA);
            lThread.Start();
        }

        public static void Run(Action aTest)
        {
            Exception lError = null;
            using (var lDone = new ManualResetEventSlim())
            {
                iWork.Add(() =>
                {
                    Messages.Clear();
                    Reply = DialogResult.Yes;
                    try { aTest(); }
                    catch (Exception e) { lError = e; }
                    lDone.Set();
                });
                // The caller blocks until the body finishes, so tests never overlap.
                lDone.Wait();
            }
            if (lError != null)
                ExceptionDispatchInfo.Capture(lError).Throw();
        }

        /// <summary>Pumps the message loop until aDone holds, for at most a minute.</summary>
        public static void Until(Func<bool> aDone)
        {
            DateTime lEnd = DateTime.Now.AddMinutes(1);
            while (!aDone())
            {
                // A failed assert throws and ends the wait, showing the messages recorded so far.
                Assert.True(DateTime.Now < lEnd, "Timed out; messages: " + string.Join(" / ", Messages));
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        public static T Get<T>(object aObject, string aField)
        {
            return (T)aObject.GetType().GetField(aField, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(aObject);
        }

        public static object Call(object aObject, string aMethod, params object[] aArguments)
        {
            var lType = aObject as Type ?? aObject.GetType();
            // Passing a Type invokes a static method with a null target.
            return lType.GetMethod(aMethod, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).Invoke(aObject is Type ? null : aObject, aArguments);
        }

        private static void AnswerDialogs()
        {
            // The snapshot lets forms close as they are answered without disturbing the loop.
            foreach (Form lForm in Application.OpenForms.Cast<Form>().Where(aForm => aForm.Modal && aForm.DialogResult == DialogResult.None).ToList())
            {
                FieldInfo lText = lForm.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                if (lText != null)
                    Messages.Add((string)lText.GetValue(lForm));
                lForm.DialogResult = lText != null ? Reply : DialogResult.OK;
            }
        }
    }
}
