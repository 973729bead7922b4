using System.Diagnostics;

namespace GenericBase.BaseClasses
{
	/// <summary>
	/// Measures the time from its creation; the tracer writes it as the duration of a call.
	/// </summary>
	public class TimeMeasure
	{
		private readonly Stopwatch _Watch = Stopwatch.StartNew();

		public override string ToString()
		{
			return _Watch.ElapsedMilliseconds + " ms";
		}
	}
}
