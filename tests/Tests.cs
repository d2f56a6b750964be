/*
 * Tests the settings round trip, IniFile editing, CG against a fake player, and Main from start to
 * finish. GlobalsTest restores the Globals fields after each test and clears errors.log. Tests
 * also run one at a time, because they share those fields and files. Each Player is created before
 * the code under test runs, because its constructor sets Globals.playerPort.
 */
using System;
using System.IO;
using System.Threading;
using BLSoft;
using Xunit;

namespace dummyReader.Tests
{
    public class SettingsTests : GlobalsTest
    {
        private static readonly string settingsIni = Path.Combine(Globals.dataDir, "settings.ini");

        [Fact]
        public void FirstRunWritesEveryDefaultAndEditsAreReadBack()
        {
            File.Delete(settingsIni);
            Globals.ReadPreferences();
            string written = File.ReadAllText(settingsIni);
            // The expected text uses "\n", which matches File.WriteAllLines only where
            // Environment.NewLine is "\n".
            Assert.Equal("[Player]\nIP=127.0.0.1\nPort=8108\n[Clock]\nChannel=\nProject=\nScene=\nTimezones=\n"
                + "Format=h:mm:ss tt\nRead Interval=8\nEnabled=False\n", written);

            // The Read Interval line is removed so that the read of the missing key falls back to
            // its default of 8.
            File.WriteAllText(settingsIni, written.Replace("Port=8108", "Port=9000").Replace("Enabled=False", "Enabled=True")
                .Replace("h:mm:ss tt", "HH:mm").Replace("Read Interval=8\n", ""));
            Globals.ReadPreferences();
            Assert.Equal(9000, Globals.playerPort);
            Assert.True(Globals.enabled);
            Assert.Equal("HH:mm", Globals.clockFormat);
            Assert.Equal(8, Globals.clockInterval);
        }

        [Fact]
        public void IniFileWritesInPlaceAndReadsBadValuesAsTheDefault()
        {
            string path = Path.GetTempFileName();
            // Section A holds x=1 and is followed by a blank line before section B.
            File.WriteAllText(path, "[A]\nx=1\n\n[B]\nx=2\n");
            var ini = new IniFile(path);
            ini.WriteValue("A", "x", "eight");
            // Find advances end only on section A's non-blank lines, so end is 2 and the new key
            // goes in before the blank line.
            ini.WriteValue("A", "Read Interval", "yes");
            Assert.Equal("[A]\nx=eight\nRead Interval=yes\n\n[B]\nx=2\n", File.ReadAllText(path));
            // "eight" can't convert to int, so the FormatException gives back the default, 8.
            Assert.Equal(8, ini.ReadValue("A", "x", 8));
            // "yes" is not a Boolean string, so the default true comes back.
            Assert.True(ini.ReadValue("A", "Read Interval", true));
            File.Delete(path);
        }
    }

    public class CGTests : GlobalsTest
    {
        [Fact]
        public void BugGoesOnAirIsRefreshedAndGoesOff()
        {
            Globals.project = "News";
            Globals.scene = "Bug";
            using (var player = new Player())
            {
                var cg = new CG();
                cg.UpdateBug("1:00:00 PM", "Asia/Tokyo", true);
                Assert.Equal("LoadProject\tNews", player.Next());
                // The tag dictionary is flattened into tab-separated "key=value" fields, and the
                // last field is the isBug flag.
                Assert.Equal("SetOnline\tclock\tNews\tBug\t^clock=1:00:00 PM\t^label=Asia/Tokyo\tTrue", player.Next());
                // With the third argument left out, only an Update is sent, with no LoadProject or
                // SetOnline.
                cg.UpdateBug("5:00:08 AM", "Europe/Paris");
                Assert.Equal("Update\tNews\tBug\t^clock=5:00:08 AM\t^label=Europe/Paris", player.Next());
                cg.BugOff();
                Assert.Equal("SetOffline\tNews\tBug", player.Next());
            }
        }

        [Fact]
        public void UnreachablePlayerIsLoggedAndTheNextCallReconnects()
        {
            // Opening a listener and stopping it at once leaves a port with nothing listening on
            // it, so the connection attempt fails.
            new Player().Dispose();
            var cg = new CG();
            cg.UpdateBug("1:00:00 PM", "Asia/Tokyo");
            // The failure is logged by a separate thread, so the test waits for it to reach
            // errors.log.
            Thread.Sleep(1000);
            Assert.Contains("UpdateBug() thread: Couldn't connect to Chameleon Web Server", File.ReadAllText(errorsLog));

            // Listening again on the same port lets the next call connect.
            using (var player = new Player(Globals.playerPort))
            {
                cg.UpdateBug("1:00:08 PM", "Asia/Tokyo");
                // The empty fields are project and scene, which this test doesn't set.
                Assert.Equal("Update\t\t\t^clock=1:00:08 PM\t^label=Asia/Tokyo", player.Next());
            }
        }
    }

    public class ProgramTests : GlobalsTest
    {
        /// <summary>
        /// Stands in for the console: the first line arrives after one second, as if Enter had been
        /// pressed.
        /// </summary>
        private sealed class EnterAfterAMoment : TextReader
        {
            public override string ReadLine()
            {
                Thread.Sleep(1000);
                return "";
            }
        }

        [Fact]
        public void ReadsTheClockFeedsTheBugAndTakesItOffOnEnter()
        {
            using (var player = new Player())
            {
                Globals.enabled = true;
                // The second id is unknown, so it is logged and only Tokyo stays in the list.
                Globals.timezones = "Asia/Tokyo, Nowhere/Zone";
                // Main reloads the preferences from the file, so these fields have to be written
                // there first.
                Globals.WritePreferences();
                var output = new StringWriter();
                Console.SetOut(output);
                Console.SetIn(new EnterAfterAMoment());

                Program.Main();

                // Enter comes after one second, well inside the wait, so only one reading is
                // printed. Trim removes the trailing newline.
                string reading = output.ToString().Trim();
                Assert.StartsWith("Asia/Tokyo ", reading);
                Assert.Equal("LoadProject\t", player.Next());
                // Substring(11) skips "Asia/Tokyo " and leaves just the clock text.
                Assert.Equal("SetOnline\tclock\t\t\t^clock=" + reading.Substring(11) + "\t^label=Asia/Tokyo\tTrue", player.Next());
                // The bug went on air, so Main takes it off after Enter.
                Assert.Equal("SetOffline\t\t", player.Next());
                Assert.Contains("Unknown time zone: Nowhere/Zone", File.ReadAllText(errorsLog));
            }
        }
    }
}
