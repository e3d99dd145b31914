using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;

namespace ValleLia
{
    public partial class Application
    {
        /// <summary>
        /// Messages to the main window's message bar. Before the main window is up they go to the
        /// trace listeners.
        /// </summary>
        public static class Message
        {
            private static IMainFormMessageBar Bar { get { return mainForm != null ? mainForm.MessageBar : null; } }

            public static void Error(string message)
            {
                if (Bar != null) { Bar.Error(message); } else { Trace.WriteLine("Error: " + message); }
            }

            public static void Warning(string message)
            {
                if (Bar != null) { Bar.Warning(message); } else { Trace.WriteLine("Warning: " + message); }
            }

            public static void Information(string message)
            {
                Information(message, false);
            }

            /// <summary>With showBar set the message bar is opened to show the message.</summary>
            public static void Information(string message, bool showBar)
            {
                if (Bar != null) { Bar.Information(message, showBar); } else { Trace.WriteLine(message); }
            }

            public static void Normal(string message)
            {
                if (Bar != null) { Bar.Normal(message); } else { Trace.WriteLine(message); }
            }

            /// <summary>One message line for each line.</summary>
            public static void Error(System.Collections.Specialized.StringCollection lines)
            {
                foreach (string line in lines) { Error(line); }
            }

            /// <summary>One message line for each line.</summary>
            public static void Normal(System.Collections.Specialized.StringCollection lines)
            {
                foreach (string line in lines) { Normal(line); }
            }

            public static void Normal(string format, params object[] args)
            {
                Normal(string.Format(format, args));
            }

            /// <summary>Shown only while the program runs in debug mode.</summary>
            public static void Debug(string message)
            {
                if (!Application.Debug)
                {
                    return;
                }
                if (Bar != null) { Bar.Debug(message); } else { Trace.WriteLine("Debug: " + message); }
            }

            /// <summary>Shown only while the debug switch of that name is on.</summary>
            public static void Debug(string name, string message)
            {
                if (get_Debug(name))
                {
                    Debug(message);
                }
            }

            /// <summary>Stocks the message and shows it when the program is next idle.</summary>
            public static void IdleStock(string message)
            {
                Stock.Error(message);
                if (!idleHooked)
                {
                    idleHooked = true;
                    System.Windows.Forms.Application.Idle += OnIdle;
                }
            }

            private static bool idleHooked;

            private static void OnIdle(object sender, EventArgs e)
            {
                System.Windows.Forms.Application.Idle -= OnIdle;
                idleHooked = false;
                Stock.Flush();
            }

            public static void UseBeep()
            {
                System.Media.SystemSounds.Beep.Play();
            }

            /// <summary>
            /// Messages held back while an edit runs, shown together by Flush or dropped by Clear.
            /// </summary>
            public static class Stock
            {
                private enum Kind { Error, Warning, Information, Debug }

                private static readonly List<KeyValuePair<Kind, string>> items = new List<KeyValuePair<Kind, string>>();

                public static void Error(string message) { Add(Kind.Error, message); }
                /// <summary>Each of the collected messages as one error.</summary>
                public static void Error(System.Collections.Specialized.StringCollection messages) { foreach (string message in messages) Add(Kind.Error, message); }
                public static void Warning(string message) { Add(Kind.Warning, message); }
                public static void Information(string message) { Add(Kind.Information, message); }
                public static void Debug(string message) { Add(Kind.Debug, message); }
                public static void Debug(string name, string message) { if (get_Debug(name)) Add(Kind.Debug, message); }

                private static void Add(Kind kind, string message)
                {
                    lock (items)
                    {
                        items.Add(new KeyValuePair<Kind, string>(kind, message));
                    }
                }

                /// <summary>The first stocked message that starts with the text, else null.</summary>
                public static string FindStartsWith(string text)
                {
                    lock (items)
                    {
                        foreach (KeyValuePair<Kind, string> item in items)
                        {
                            if (item.Value != null && item.Value.StartsWith(text, StringComparison.Ordinal))
                            {
                                return item.Value;
                            }
                        }
                    }
                    return null;
                }

                public static void Clear()
                {
                    lock (items)
                    {
                        items.Clear();
                    }
                }

                public static void Flush()
                {
                    KeyValuePair<Kind, string>[] stocked;
                    lock (items)
                    {
                        stocked = items.ToArray();
                        items.Clear();
                    }
                    foreach (KeyValuePair<Kind, string> item in stocked)
                    {
                        switch (item.Key)
                        {
                            case Kind.Error:
                                Message.Error(item.Value);
                                break;
                            case Kind.Warning:
                                Message.Warning(item.Value);
                                break;
                            case Kind.Information:
                                Message.Information(item.Value);
                                break;
                            default:
                                Message.Debug(item.Value);
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Progress of a long job, shown on the main window's status bar. The bar keeps its own
        /// count as well, so a job reports progress and cancelling the same way with no window.
        /// </summary>
        public static class ProgressBar
        {
            private static int minimum;
            private static int maximum;
            private static int step;
            private static int value;
            private static bool enabled;
            private static bool cancel;

            private static IStatusBar Bar { get { return mainForm != null ? mainForm.StatusBar : null; } }

            public static bool Enabled { get { return enabled; } }
            /// <summary>Set while the job's bar is held, for a dialog to show over it; the job goes on.</summary>
            public static bool Stop
            {
                get { return Bar != null ? Bar.StopProgress : stop; }
                set { stop = value; if (Bar != null) { Bar.StopProgress = value; } }
            }
            private static bool stop;
            public static Form Dialog { get { return Bar != null ? Bar.Dialog : null; } }
            public static int Value { get { return value; } }

            public static bool DisabledWaitCursor
            {
                get { return Bar != null && Bar.DisabledWaitCursor; }
                set { if (Bar != null) { Bar.DisabledWaitCursor = value; } }
            }

            private static void Begin(int min, int max, int stepValue)
            {
                minimum = min;
                maximum = System.Math.Max(min, max);
                step = stepValue;
                value = min;
                enabled = true;
                cancel = false;
            }

            public static void Start()
            {
                Start(false, string.Empty);
            }

            public static void Start(bool enableCancel, string message)
            {
                Begin(0, 100, 1);
                if (Bar != null) { Bar.StartProgress(enableCancel, message); }
            }

            /// <summary>interval: how many steps pass between two redraws of the bar.</summary>
            public static void Start(bool enableCancel, string message, int min, int max, int stepValue, int interval)
            {
                Begin(min, max, stepValue);
                if (Bar != null) { Bar.StartProgress(enableCancel, message, min, max, stepValue); }
            }

            public static void Start(bool enableCancel, string message, int min, int max, int stepValue, int interval, string dialogTitle, Form owner)
            {
                Begin(min, max, stepValue);
                if (Bar != null) { Bar.StartProgress(enableCancel, message, min, max, stepValue, dialogTitle, owner); }
            }

            /// <summary>A job inside startPosition..endPosition of the running bar, with no cancel and no message of its own.</summary>
            public static void Start(int startPosition, int endPosition, int min, int max, int stepValue, int interval)
            {
                Start(false, string.Empty, startPosition, endPosition, min, max, stepValue, interval);
            }

            /// <summary>The job's range is drawn between startPosition and endPosition of the whole bar.</summary>
            public static void Start(bool enableCancel, string message, int startPosition, int endPosition, int min, int max, int stepValue, int interval)
            {
                Begin(min, max, stepValue);
                if (Bar != null) { Bar.StartProgress(enableCancel, message, startPosition, endPosition, min, max, stepValue); }
            }

            public static void Start(bool enableCancel, string message, int startPosition, int endPosition, int min, int max, int stepValue, int interval, string dialogTitle, Form owner)
            {
                Begin(min, max, stepValue);
                if (Bar != null) { Bar.StartProgress(enableCancel, message, startPosition, endPosition, min, max, stepValue, dialogTitle, owner); }
            }

            /// <summary>Sets the value; true when the user has cancelled.</summary>
            public static bool Set(int newValue)
            {
                value = System.Math.Min(System.Math.Max(newValue, minimum), maximum);
                if (Bar != null && Bar.SetProgressValue(value)) { cancel = true; }
                return IsCancel();
            }

            public static bool SetForParallel(int newValue)
            {
                lock (typeof(ProgressBar))
                {
                    value = System.Math.Min(System.Math.Max(newValue, minimum), maximum);
                }
                if (Bar != null && Bar.SetProgressValueForParallel(newValue)) { cancel = true; }
                return IsCancel();
            }

            /// <summary>Moves on one step; true when the user has cancelled.</summary>
            public static bool PerformStep()
            {
                value = System.Math.Min(value + step, maximum);
                if (Bar != null && Bar.PerformStepProgressValue()) { cancel = true; }
                return IsCancel();
            }

            public static bool PerformStepForParallel()
            {
                lock (typeof(ProgressBar))
                {
                    value = System.Math.Min(value + step, maximum);
                }
                if (Bar != null && Bar.PerformStepProgressValueForParallel()) { cancel = true; }
                return IsCancel();
            }

            public static bool IsCancel()
            {
                if (Bar != null && Bar.IsCancelProgress()) { cancel = true; }
                return cancel;
            }

            /// <summary>The Escape key cancels the job in progress.</summary>
            public static void EscapeKeyDown()
            {
                cancel = true;
                if (Bar != null) { Bar.EscapeKeyDown(); }
            }

            public static void End()
            {
                End(false);
            }

            /// <summary>With update set the windows are redrawn after the bar closes.</summary>
            public static void End(bool update)
            {
                enabled = false;
                if (Bar != null) { Bar.EndProgress(update); }
            }

            public static void SetInvalidateControl(Control control)
            {
                if (Bar != null) { Bar.SetInvalidateControl(control); }
            }
        }

        /// <summary>Tool tips of the main window's controls, by tool tip ID or title and text.</summary>
        public static class ToolTip
        {
            public enum Type
            {
                Normal = 0,
                MessageBox = 1,
            }

            private static IMainFormToolTip Tip { get { return mainForm != null ? mainForm.ToolTip : null; } }

            public static void Set(Control control, string toolTipInfoID)
            {
                Set(control, toolTipInfoID, 0);
            }

            public static void Set(Control control, string toolTipInfoID, int offsetParentCount)
            {
                if (Tip != null) { Tip.Set(control, toolTipInfoID, offsetParentCount); }
            }

            public static void Set(Control control, string title, string text, int offsetParentCount)
            {
                if (Tip != null) { Tip.Set(control, title, text, offsetParentCount); }
            }

            public static void Set(Control control, string title, string text)
            {
                Set(control, title, text, 0);
            }

            /// <summary>Tool tips by ID show no shortcut key: only a command has one.</summary>
            public static void Set(Control control, string toolTipInfoID, bool shortcutKey)
            {
                Set(control, toolTipInfoID, 0);
            }

            /// <summary>With shortcutKey set the command's shortcut key shows in the tool tip.</summary>
            public static void SetByCommand(Control control, string commandID, bool shortcutKey)
            {
                SetByCommand(control, commandID, 0, shortcutKey);
            }

            public static void SetByCommand(Control control, string commandID)
            {
                SetByCommand(control, commandID, 0);
            }

            public static void SetByCommand(Control control, string commandID, int offsetParentCount)
            {
                if (Tip != null) { Tip.SetByCommand(control, commandID, offsetParentCount); }
            }

            public static void SetByCommand(Control control, string commandID, int offsetParentCount, bool shortcutKey)
            {
                if (Tip != null) { Tip.SetByCommand(control, commandID, offsetParentCount, shortcutKey); }
            }
        }

        /// <summary>Times stretches of work and reports them as debug messages.</summary>
        public static class Timekeeper
        {
            private static readonly Stopwatch watch = new Stopwatch();
            private static TimeSpan lap;

            public static void Start()
            {
                lap = TimeSpan.Zero;
                watch.Restart();
            }

            /// <summary>Reports the time since the last lap; with restart set the next lap counts from now.</summary>
            public static void LapTime(string name, bool restart)
            {
                TimeSpan now = watch.Elapsed;
                Message.Debug(string.Format("{0}\t{1:#,##0}ms", name, (now - lap).TotalMilliseconds));
                if (restart)
                {
                    lap = now;
                }
            }

            public static void End()
            {
                End(string.Empty);
            }

            public static void End(string name)
            {
                watch.Stop();
                Message.Debug(string.Format("{0}\t{1:#,##0}ms", name, watch.Elapsed.TotalMilliseconds));
            }
        }
    }
}
