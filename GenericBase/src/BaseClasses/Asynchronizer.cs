using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace GenericBase.BaseClasses
{
	/// <summary>
	/// Runs the delegates handed to BeginInvoke one after another, in the order given, on one
	/// worker thread of its own. An exception ends only its own call. Dispose lets the calls
	/// already queued finish and refuses new ones.
	/// </summary>
	public sealed class Asynchronizer : IDisposable
	{
		private readonly BlockingCollection<Task> _Queue = new BlockingCollection<Task>();

		public Asynchronizer()
		{
			Thread worker = new Thread(() =>
			{
				foreach (Task task in _Queue.GetConsumingEnumerable())
				{
					task.RunSynchronously();
				}
			});
			worker.IsBackground = true;
			worker.Name = "Asynchronizer";
			worker.Start();
		}

		public IAsyncResult BeginInvoke(Delegate method, object[] args)
		{
			Task task = new Task(() => method.DynamicInvoke(args));
			_Queue.Add(task);
			return task;
		}

		public void Dispose()
		{
			_Queue.CompleteAdding();
		}
	}
}
