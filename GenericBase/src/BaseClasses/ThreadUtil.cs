using System;
using System.Threading.Tasks;

namespace GenericBase.BaseClasses
{
	/// <summary>
	/// Runs a delegate on a pool thread without waiting for it. Its result and exceptions are
	/// dropped, so the caller may still hold its locks when it hands the call on.
	/// </summary>
	public static class ThreadUtil
	{
		public static void FireAndForget(Delegate method, params object[] args)
		{
			Task.Run(() => method.DynamicInvoke(args));
		}
	}
}
