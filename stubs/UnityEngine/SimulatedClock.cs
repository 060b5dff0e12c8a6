// Part of the engine stand-in: the clock as the game's scripts see it. This System.DateTime, declared in the game's own
// assembly, is the one its scripts compile against (the compiler prefers a local type to the framework's), so that
// DateTime.Now and UtcNow follow the engine's simulated time, the moment the player started plus its simulated running
// time: no wall clock reaches the game loop. Only the members the scripts use.
using System.Globalization;

namespace System
{
	internal struct DateTime
	{
		readonly long utcTicks;
		readonly bool local;

		DateTime(long utcTicks, bool local) { this.utcTicks = utcTicks; this.local = local; }

		public static DateTime Now { get { return new DateTime(UnityEngine.EngineLoop.ClockUtcTicks, true); } }
		public static DateTime UtcNow { get { return new DateTime(UnityEngine.EngineLoop.ClockUtcTicks, false); } }

		DateTimeOffset View
		{
			get { DateTimeOffset utc = new DateTimeOffset(utcTicks, TimeSpan.Zero); return local ? utc.ToLocalTime() : utc; }
		}

		public int Year { get { return View.Year; } }
		public int Hour { get { return View.Hour; } }
		public int Second { get { return View.Second; } }
		public long Ticks { get { return View.Ticks; } }

		public TimeSpan Subtract(DateTime value) { return new TimeSpan(utcTicks - value.utcTicks); }
		public DateTime ToLocalTime() { return new DateTime(utcTicks, true); }
		public long ToBinary() { return local ? -utcTicks - 1 : utcTicks; }
		public static DateTime FromBinary(long dateData) { return dateData < 0 ? new DateTime(-dateData - 1, true) : new DateTime(dateData, false); }

		public static DateTime ParseExact(string s, string format, IFormatProvider provider)
		{
			return new DateTime(DateTimeOffset.ParseExact(s, format, provider ?? CultureInfo.CurrentCulture).UtcTicks, true);
		}

		public override string ToString() { return View.DateTime.ToString(); }
	}
}
