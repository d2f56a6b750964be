using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace dummyReader.Tests
{
    /// <summary>
    /// Starts each test with no errors.log and ends it with Globals' fields as they were.
    /// </summary>
    public abstract class GlobalsTest : IDisposable
    {
        protected static readonly string errorsLog = Path.Combine(Globals.dataDir, "errors.log");

        private readonly Dictionary<FieldInfo, object> saved = typeof(Globals).GetFields()
            .ToDictionary(field => field, field => field.GetValue(null));

        protected GlobalsTest()
        {
            File.Delete(errorsLog);
        }

        public void Dispose()
        {
            foreach (var field in saved) field.Key.SetValue(null, field.Value);
        }
    }

    /// <summary>
    /// Stands as the player on 127.0.0.1, at the port it sets in Globals.playerPort.
    /// </summary>
    internal sealed class Player : IDisposable
    {
        private readonly TcpListener listener;
        private StreamReader reader;

        public Player(int port = 0)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Globals.playerPort = ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        // Waits up to ten seconds for the connection, then for each line.
        public string Next()
        {
            if (reader == null)
            {
                var connection = listener.AcceptTcpClientAsync();
                Assert.True(connection.Wait(10000));
                reader = new StreamReader(connection.Result.GetStream());
            }
            var line = reader.ReadLineAsync();
            Assert.True(line.Wait(10000));
            return line.Result;
        }

        public void Dispose() => listener.Stop();
    }
}
