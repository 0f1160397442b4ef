using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Text;
using LitJson;
using UnityEngine;

namespace TelraRix
{
    /// <summary>One analytics event: its name, the context that raised it, when, and its values. The EventManager keeps
    /// the unsent ones on disk (as JSON) and sends them to the analytics server that TelraRixConfig names.</summary>
    public class Event
    {
        public string Name;
        public string Context;
        /// <summary>
        /// Unix milliseconds in UTC, set by EventBuilder.Create.
        /// </summary>
        public long Time;
        public Dictionary<string, string> Values = new Dictionary<string, string>();

        /// <summary>
        /// A single client is shared by every event, and each post gives up after 2 seconds.
        /// </summary>
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(2) };

        /// <summary>
        /// Private and left out of the JSON, which carries only the public fields.
        /// </summary>
        private Status status = Status.Idle;

        [JsonIgnore] public bool IsIdle => status == Status.Idle;
        [JsonIgnore] public bool IsDone => status == Status.Done;

        /// <summary>Posts the event's JSON with the project and its key, and waits for the answer (a short timeout, so
        /// that the frame doesn't hang): Done when the server accepts it, Idle again when the post fails, to be sent later.</summary>
        public void Send()
        {
            // A Sending or Done event is never posted again; only Idle ones go out.
            if (status != Status.Idle) return;
            status = Status.Sending;
            var config = TelraRixConfig.Instance;
            try
            {
                var request = new HttpRequestMessage(HttpMethod.Post, config.Address)
                {
                    Content = new StringContent(JsonMapper.ToJson(this), Encoding.UTF8, "application/json")
                };
                request.Headers.Add("Project", config.Project);
                request.Headers.Add("Key", config.Key);
                // GetResult blocks the calling thread until the answer arrives or the timeout ends
                // it.
                using (var response = client.SendAsync(request).GetAwaiter().GetResult())
                {
                    // Any non-success status returns the event to Idle so it can be sent again.
                    status = response.IsSuccessStatusCode ? Status.Done : Status.Idle;
                }
            }
            catch (Exception)
            {
                // Network errors and the timeout also return it to Idle instead of escaping Send.
                status = Status.Idle;
            }
        }

        private enum Status
        {
            Idle,
            Sending,
            Done
        }
    }

    /// <summary>Builds an Event value by value: the device, the platform and the language, and any named value.</summary>
    public class EventBuilder
    {
        private readonly Event evt;

        private EventBuilder(Event evt)
        {
            this.evt = evt;
        }

        public static EventBuilder Create(string name, string context)
        {
            return new EventBuilder(new Event
            {
                Name = name,
                Context = context,
                Time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()
            });
        }

        public EventBuilder SetValue(string key, object value)
        {
            // Invariant culture keeps numbers device-independent, so 1.5 is "1.5" under every
            // locale; setting a key again overwrites it.
            evt.Values[key] = Convert.ToString(value, CultureInfo.InvariantCulture);
            return this;
        }

        public EventBuilder SetDeviceId() => SetValue("device_id", SystemInfo.deviceUniqueIdentifier);

        public EventBuilder SetDeviceModel() => SetValue("device_model", SystemInfo.deviceModel);

        public EventBuilder SetOs() => SetValue("os", SystemInfo.operatingSystem);

        public EventBuilder SetGpu() => SetValue("gpu", SystemInfo.graphicsDeviceName);

        /// <summary>
        /// Enum values are stored by name.
        /// </summary>
        public EventBuilder SetPlatform() => SetValue("platform", Application.platform);

        public EventBuilder SetLanguage() => SetValue("language", Application.systemLanguage);

        public Event GetEvent() => evt;
    }
}
