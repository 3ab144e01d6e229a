/*
 * Wraps functions and actions with log4net logging: ExecuteFunc writes a start line, runs the
 * function, then writes a finish line with item count and elapsed seconds, or an error line before
 * rethrowing. While a logged call runs it widens the layout renderer's left padding by two so
 * nested calls print indented, and an unnamed thread is named after the call; both are undone
 * before the closing line. Log reports whether anything was written, which decides the padding.
 */
using log4net;
using System;
using System.Collections;
using System.Diagnostics;
using System.Threading;
using VstoJira.Api.IoC;

namespace VstoJira.Api.Helpers
{

    public static class LoggingHelper
    {
        /// <summary>
        /// Resolved from the IoC container when the class is first used, so the container must be
        /// set up before any logging call.
        /// </summary>
        private static readonly ILog _log = VstoJiraApiIoC.Container.GetInstance<ILog>();

        /// <summary>
        /// Runs the function and logs its start, its end with the elapsed time, and any error,
        /// under the given function name.
        /// </summary>
        public static T ExecuteFunc<T>(Func<T> func, string funcName, LogLevel logLevel = LogLevel.Info, bool increasePadding = true)
        {
            // while log4net logging, there is a layout implemented, that will make padding depending
            // on current REAL execution... i.e. a function is called and logging will 
            // start showing 2 extra padding compared with function that made the call.
            int? paddingIncreased = null;

            var changedThreadName = false;

            // An unnamed thread is named after this call, and padding is left unchanged on it.
            if (Thread.CurrentThread.Name == null)
            {
                try
                {
                    Thread.CurrentThread.Name = "Worker: " + funcName;
                    changedThreadName = true;
                    increasePadding = false;
                }
                catch { }
            }

            bool logged = Log("Started " + funcName, logLevel);

            try
            {
                // Padding is widened only when the start line was actually written, so a
                // filtered-out level leaves no indentation to undo.
                if (logged && increasePadding)
                {
                    paddingIncreased = Log4netLeftPadLayoutRenderer.IncreasePadding(2);
                }

                var stopWatch = new Stopwatch();
                stopWatch.Start();
                var ret = func();
                stopWatch.Stop();

                var extraInfo = "";

                if (ret is ICollection)
                    extraInfo = $". Returned {((ICollection)ret).Count} items";

                // Undone before the finish line so that line prints at the same indent as the
                // start line.
                DecreasePaddingAndRestoreThreadName(paddingIncreased, changedThreadName);

                // Milliseconds become seconds rounded to one decimal with banker's rounding, e.g.
                // 1234 ms gives 1.2s and 1250 ms also gives 1.2s.
                Log($"Finished {funcName}{extraInfo}. Elapsed: {Math.Round(new decimal(stopWatch.ElapsedMilliseconds)/1000, 1)}s", logLevel);

                return ret;
            }
            catch (Exception exc)
            {
                DecreasePaddingAndRestoreThreadName(paddingIncreased, changedThreadName);
                // Errors are logged at Error level whatever logLevel was asked for; throw; keeps
                // the original stack trace.
                _log.Error("Error executing " + funcName + ": " + exc.Message, exc);
                throw;
            }
        }

        private static void DecreasePaddingAndRestoreThreadName(int? paddingIncreased, bool changedThreadName)
        {
            // Failures while undoing padding or the thread name are swallowed so they cannot
            // replace the function's result or exception.
            try
            {
                if (paddingIncreased != null)
                    Log4netLeftPadLayoutRenderer.IncreasePadding(-2);

                if (changedThreadName)
                    Thread.CurrentThread.Name = null;
            }
            catch { }
        }

        public static void ExecuteAction(Action action, string actionName, LogLevel logLevel = LogLevel.Info, bool increasePadding = true)
        {
            // The action becomes a function returning null, which is not a collection, so no item
            // count is logged.
            ExecuteFunc(() => { action(); return (object)null; }, actionName, logLevel, increasePadding);
        }

        public static bool Log(string message, LogLevel logLevel)
        {
            // Returns true only if the level was enabled and the message written; any level other
            // than Debug, Warn, Error or Fatal is logged as Info.
            switch (logLevel)
            {
                case LogLevel.Debug:
                    if (_log.IsDebugEnabled)
                    {
                        _log.Debug(message);
                        return true;
                    }
                    break;
                case LogLevel.Warn:
                    if (_log.IsWarnEnabled)
                    {
                        _log.Warn(message);
                        return true;
                    }
                    break;
                case LogLevel.Error:
                    if (_log.IsErrorEnabled)
                    {
                        _log.Error(message);
                        return true;
                    }
                    break;
                case LogLevel.Fatal:
                    if (_log.IsFatalEnabled)
                    {
                        _log.Fatal(message);
                        return true;
                    }
                    break;
                default:
                    if (_log.IsInfoEnabled)
                    {
                        _log.Info(message);
                        return true;
                    }
                    break;
            }
            return false;
        }

        internal static void LogProgress(string message, LogLevel logLevel = LogLevel.Info, int minTimeInSecs = 30)
        {
            // Logs only when more than minTimeInSecs have passed since the renderer's last log
            // time; with the default 30, a message 20 seconds after the last line is dropped.
            if (DateTime.Now - Log4netLeftPadLayoutRenderer.LastLogTime > TimeSpan.FromSeconds(minTimeInSecs))
            {
                LoggingHelper.Log(message, logLevel);
            }
        }

    }
}
