/*
 * Reads the preferences, then turns the comma-separated Globals.timezones into a list of zones,
 * logging each unknown id and falling back to the local zone when none is left. It then loops
 * round-robin over the zones, printing each zone's clock and, when Globals.enabled is set, passing
 * that clock to the bug. A background thread waits for a console line and signals the loop to end.
 * The bug is taken off only if it was put on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using BLSoft;

namespace dummyReader
{
    /// <summary>
    /// The start: reads the clock of each time zone in turn and feeds it to the bug until Enter.
    /// </summary>
    internal static class Program
    {
        internal static void Main()
        {
            Globals.ReadPreferences();
            var cg = new CG();

            var zones = new List<TimeZoneInfo>();
            // Entries are trimmed and empty ones dropped, so "Asia/Tokyo, ,Nowhere/Zone" yields
            // two ids.
            foreach (string id in Globals.timezones.Split(',').Select(entry => entry.Trim()).Where(id => id != ""))
            {
                try
                {
                    zones.Add(TimeZoneInfo.FindSystemTimeZoneById(id));
                }
                catch (TimeZoneNotFoundException)
                {
                    ErrorLog.Log(ErrorLogType.Error, "Unknown time zone: " + id);
                }
            }
            // This fallback keeps zones.Count above zero, so the modulo in the loop header never
            // divides by zero.
            if (zones.Count == 0) zones.Add(TimeZoneInfo.Local);

            var stop = new ManualResetEvent(false);
            // IsBackground lets the process exit after the loop even though this ReadLine is still
            // pending.
            new Thread(() => { Console.ReadLine(); stop.Set(); }) { IsBackground = true }.Start();

            bool onAir = false;
            // With two zones, next runs 0, 1, 0, 1 and so on until stop is set.
            for (int next = 0; ; next = (next + 1) % zones.Count)
            {
                TimeZoneInfo zone = zones[next];
                string clock = TimeZoneInfo.ConvertTime(DateTime.Now, zone).ToString(Globals.clockFormat);
                Console.WriteLine(zone.Id + " " + clock);
                if (Globals.enabled)
                {
                    // !onAir is true only on the first call made while enabled.
                    cg.UpdateBug(clock, zone.Id, !onAir);
                    onAir = true;
                }
                // The interval is in seconds and WaitOne takes milliseconds, so 8 waits up to 8000
                // ms; a set event returns true at once and ends the loop.
                if (stop.WaitOne(Globals.clockInterval * 1000)) break;
            }

            // BugOff's thread keeps the program until it is done.
            if (onAir) cg.BugOff();
        }
    }
}
