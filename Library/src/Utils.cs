/*
 * Deep-copies objects by binary serialization through a memory stream. Also times intervals with
 * the Windows performance counter, reporting seconds between Start and a later Finish.
 */
using System.IO;
using System.Runtime.InteropServices;

namespace Library
{
	public static class Utils
	{
		public static object CopyObject(object o)
		{
			MemoryStream stream = new MemoryStream();
			System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter =new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
			// Null gives null; a type that cannot be serialized throws from Serialize, while a
			// failure on reading back returns null.
			if (o != null)
			{
				formatter.Serialize(stream, o);
				stream.Position = 0;
				try
				{
					return formatter.Deserialize(stream);
				}
				catch(System.Runtime.Serialization.SerializationException)
				{
					stream.Close();
					return null;
				}
			}
			return null;
		}
	}

	public struct PerfCounter
	{
		
		[DllImport("Kernel32.dll")]
		private static extern bool QueryPerformanceCounter(ref long performanceCount);
		[DllImport("Kernel32.dll")]
		private static extern bool QueryPerformanceFrequency(ref long frequency);

		private long _start;

		public void Start()
		{
			_start = 0L;
			QueryPerformanceCounter(ref _start);
		}

		public float Finish()
		{
			long current = 0L;
			long frequency = 0L;
			QueryPerformanceCounter(ref current);
			QueryPerformanceFrequency(ref frequency);
			// Divides ticks by ticks per second: 3,000,000 ticks at 10,000,000 per second gives
			// 0.3.
			return (float)(current - _start) / frequency;
		}
	}

}
