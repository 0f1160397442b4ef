/*
 * Checks that analytics events made while nothing answers at the configured address are kept in a
 * JSON file under the data folder. Once a receiver listens on that address, the same events reach
 * it in order and the file's event list is left empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using StandIn;
using TelraRix;
using TelraRixReceiver;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The game's analytics events, kept on disk until a receiver on this machine accepts them.</summary>
    public class AnalyticsTests
    {
        [Fact]
        public void EventsSentWhileNoReceiverAnswersStayOnDiskAndReachOneOnceItAnswers()
        {
            // Port 0 lets the system pick a free loopback port. Stopping the listener at once
            // leaves that port closed, so the first sends find no receiver.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var data = Path.Combine(Path.GetTempPath(), "game-tests-" + Path.GetRandomFileName());
            var kept = Path.Combine(data, "cache", "tanal");
            // The game takes its analytics address from this variable; the finally block clears it
            // so the setting does not outlast this test.
            Environment.SetEnvironmentVariable(Host.Analytics.Variable, $"http://127.0.0.1:{port}/");
            try
            {
                Host.Program.Boot(data);
                Engine.Step(10);
                Debug.LogException(new InvalidOperationException("in play"));
                Engine.Step(150);

                Assert.Equal(new[] { "GameStart", "WindowOpened", "GameError" }, Names(File.ReadAllText(kept)));

                var received = new List<string>();
                var config = TelraRixConfig.Instance;
                // The receiver gets the project and key from the game's own config, and it runs
                // only for these 150 steps, in which the kept events are sent again.
                using (new Receiver(port, config.Project, config.Key, received.Add))
                    Engine.Step(150);

                Assert.Equal(new[] { "GameStart", "WindowOpened", "GameError" }, received.Select(e => JsonDocument.Parse(e).RootElement.GetProperty("Name").GetString()));
                Assert.Empty(Names(File.ReadAllText(kept)));
            }
            finally
            {
                Environment.SetEnvironmentVariable(Host.Analytics.Variable, null);
            }
        }

        /// <summary>
        /// Gives the names in the Events array of the kept file, in file order; an empty array
        /// gives an empty list.
        /// </summary>
        private static IEnumerable<string> Names(string keptEvents) =>
            JsonDocument.Parse(keptEvents).RootElement.GetProperty("Events").EnumerateArray().Select(e => e.GetProperty("Name").GetString()).ToList();
    }
}
