/*
 * Runs an async function over every item with at most degree calls in flight, blocks the caller
 * until all have finished, and returns the results of the calls that succeeded, in no particular
 * order.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Brimeto.Geospatial.Cscm.Utils {
  /// <summary>
  /// Helper methods for concurrent calculations.
  /// </summary>
  internal class TaskUtilities {
    /// <summary>
    /// Multithread optimizer for provider data types.
    /// </summary>
    /// <typeparam name="T">Task item type.</typeparam>
    /// <typeparam name="R">Task result type.</typeparam>
    /// <param name="degree">Number of tasks to execute at once.</param>
    /// <param name="taskData">Task items collection.</param>
    /// <param name="taskFunc">Task function.</param>
    internal static IEnumerable<R> DoTasks<T, R>(int degree, IEnumerable<T> taskData, Func<T, Task<R>> taskFunc) {
      var resultBag = new ConcurrentBag<R>();
      using (var throttler = new SemaphoreSlim(degree)) {
        var tasks = new List<Task>();
        foreach (var item in taskData) {
          // The enumerating thread blocks here until a slot frees, so degree must be at least 1;
          // with 0 the first Wait never returns.
          throttler.Wait();
          tasks.Add(Task.Run(async () => {
            try {
              // A call that throws is skipped silently, so the result can hold fewer entries than
              // taskData.
              resultBag.Add(await taskFunc(item));
            } 
            catch (Exception) {
              // ignore
            }
            finally {
              throttler.Release();
            }
          }));
        }
        Task.WaitAll(tasks.ToArray());
      }
      return resultBag.ToList();
    }
  }
}
