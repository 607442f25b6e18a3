/*
 * Runs an action up to maxAttemptCount times, sleeping a fixed interval before each retry, and
 * throws an AggregateException of all failures when every attempt fails.
 */
using System;
using System.Collections.Generic;

namespace Ixrodor.Designer.Core
{
    public static class Retry
    {
        public static void Do(
            Action action,
            TimeSpan retryInterval,
            int maxAttemptCount = 3)
        {
            // Wraps the void action as a function returning null so both overloads share one loop.
            Do<object>(() =>
            {
                action();
                return null;
            }, retryInterval, maxAttemptCount);
        }

        public static T Do<T>(
            Func<T> action,
            TimeSpan retryInterval,
            int maxAttemptCount = 3)
        {
            var exceptions = new List<Exception>();

            for (int attempted = 0; attempted < maxAttemptCount; attempted++)
            {
                try
                {
                    if (attempted > 0)
                    {
                        System.Threading.Thread.Sleep(retryInterval);
                    }
                    return action();
                }
                catch (Exception ex)
                {
                    exceptions.Add(ex);
                }
            }
            // With maxAttemptCount zero or less the loop never runs and this throws with no inner
            // exceptions.
            throw new AggregateException(exceptions);
        }
    }
}
