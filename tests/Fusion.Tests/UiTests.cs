using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Fusion.Tests
{
	public class UiTests
	{
		[Fact]
		public async Task ProgressReportsEachChangeAndItsCancelEndsTheOperationAsCanceled()
		{
			// xunit's context would post each change to the pool, to land after the asserts or out
			// of order; without one, the operation's thread raises them at once, in order.
			SynchronizationContext.SetSynchronizationContext(null);
			using (var progress = new Progress())
			{
				var updates = new List<ProgressBase.Update>();
				progress.ProgressChanged += (s, e) => updates.Add(e);
				var started = new TaskCompletionSource<bool>();

				// As App.ShowProgressDialog runs it: on the pool, with the progress token.
				var task = Task.Run(() =>
				{
					progress.Cancelable = true;
					progress.Text = "Working";
					progress.ProgressPercentage = 40;
					started.SetResult(true);
					while (true)
						progress.CancellationToken.ThrowIfCancellationRequested();
				}, progress.CancellationToken);

				await started.Task;
				progress.Cancel();
				await Assert.ThrowsAnyAsync<OperationCanceledException>(() => task);

				Assert.True(task.IsCanceled);
				Assert.Equal(3, updates.Count);
				Assert.Null(updates[0].Text);
				Assert.True(updates[0].Cancelable);
				Assert.Equal("Working", updates[2].Text);
				Assert.Equal(40.0, updates[2].ProgressPercentage);
			}
		}
	}
}
