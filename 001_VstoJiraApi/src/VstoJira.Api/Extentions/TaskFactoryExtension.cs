/*
 * Starts the function as a TaskFactory task wrapped in LoggingHelper.ExecuteFunc, so its start,
 * finish, elapsed time and any error are logged under funcName.
 */
using System;
using System.Threading.Tasks;
using VstoJira.Api.Helpers;

namespace VstoJira.Api.Extentions
{
    static class TaskFactoryExtension
    {
        public static Task<TResult> StartNewWithLog<TResult>(
            this TaskFactory<TResult> factory,
            string funcName,
            Func<TResult> function,
            LogLevel logLevel = LogLevel.Info)
        {
            return factory.StartNew(() => LoggingHelper.ExecuteFunc(function, funcName, logLevel));
        }
    }
}
