/*
 * Queues analytics events in memory and posts them in batches to an HTTP endpoint. Track copies
 * each event's properties, stamps a UTC time, and adds the event to a static list only while
 * Enabled is true. Flush hands a snapshot of that list to a MetricsCall, empties the list, and
 * returns the coroutine that sends the batch. The caller must run that coroutine, for example with
 * StartCoroutine, or nothing is sent. The request body groups properties by event name under the
 * current AppId. Up to three attempts are made until the server answers with success.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using UDebug = UnityEngine.Debug;

namespace ClientSDK.Utils
{
    public static class Metrics
    {
        public class TrackResponse
        {
            [JsonProperty(PropertyName = "success")]
            public bool Success;

            [JsonProperty(PropertyName = "serverts")]
            public UnixTimestamp ServerTimestamp;

            [JsonProperty(PropertyName = "payload")]
            public Payload Payload;
        }

        public class Payload
        {
            [JsonProperty(PropertyName = "accepted")]
            public Boolean Accepted;
        }

        public class TrackEvent
        {
            public TrackEvent(String eventName, Dictionary<String, System.Object> properties)
            {
                EventName = eventName;
                Properties = properties;
            }

            public String EventName { get; private set; }
            public Dictionary<String, System.Object> Properties { get; private set; }
        }

        /// <summary>
        /// Sends one batch. The events array is fixed at construction, so later Track calls never
        /// join a batch that is already in flight.
        /// </summary>
        public class MetricsCall
        {
            TrackEvent[] _events;

            public MetricsCall(TrackEvent[] events)
            {
                _events = events;
            }

            /// <summary>
            /// Coroutine that serializes the batch once and posts the same JSON on each attempt. An
            /// empty batch sends nothing. A serialization error is logged and drops the batch
            /// without making any request.
            /// </summary>
            public IEnumerator Execute()
            {
                if (_events.Length == 0)
                    yield break;

                string json = null;

                try
                {
                    // AppId is read here, when the coroutine runs, not when the events were
                    // tracked.
                    var msg = new EventMessage(AppId, _events);
                    json = Json.GetJsonString(msg, false);
                }
                catch (System.Exception e)
                {
                    UDebug.LogException(e);
                    yield break;
                }

                for (int i = 0; i < RETRIES; i++)
                {
                    using (WWW www = new WWW(Metrics.APIUrl, System.Text.Encoding.UTF8.GetBytes(json), new System.Collections.Hashtable()))
                    {
                        yield return www;

                        if (String.IsNullOrEmpty(www.error))
                        {
                            var responseJson = www.text;
                            UDebug.Log("Metrics Response: " + responseJson);

                            TrackResponse apiResponse = null;
                            try { apiResponse = Json.GetObjectFromJson<TrackResponse>(responseJson); }
                            catch (System.Exception) { }
                            // Only a parsed response with success set stops the loop; an HTTP
                            // success whose body reports failure, or cannot be read, is retried like
                            // a network error.
                            if (apiResponse != null && apiResponse.Success)
                                break;
                            else
                                UDebug.Log("Metrics write not succeeded");
                        }
                        else
                        {
                            UDebug.Log("Metrics error: " + www.error);
                        }
                    }

                    // The backoff grows with each attempt: 1, then 2, then 3 seconds. A successful
                    // attempt breaks out of the loop before reaching this wait.
                    yield return new WaitForSeconds(i + 1);
                }
            }

            /// <summary>
            /// Request body. Events sharing a name are gathered into one list in the order they
            /// were tracked, e.g. click(a), open(b), click(c) becomes {"click":[a,c],"open":[b]}.
            /// </summary>
            public class EventMessage
            {
                [JsonProperty(PropertyName = "appid")]
                public Int32 AppId;

                [JsonProperty(PropertyName = "events")]
                public Dictionary<String, List<Dictionary<String, System.Object>>> Events;

                public EventMessage(Int32 appId, TrackEvent[] events)
                {
                    AppId = appId;
                    Events = new Dictionary<String, List<Dictionary<String, System.Object>>>();

                    foreach (var ev in events)
                    {
                        if (!Events.ContainsKey(ev.EventName))
                            Events.Add(ev.EventName, new List<Dictionary<String, System.Object>>());

                        Events[ev.EventName].Add(ev.Properties);
                    }
                }
            }
        }

        /// <summary>
        /// Events tracked since the last Flush. The list is static, so it is shared by every
        /// caller.
        /// </summary>
        private static List<TrackEvent> _events = new List<TrackEvent>();
        public static String APIUrl { get; set; }
        public static Int32 AppId { get; set; }
        public static Boolean Enabled { get; set; }
        private static readonly Int32 RETRIES = 3;
        private static readonly String DEFAULT_URL = "http://metrics.example/v2/metrics";

        static Metrics()
        {
            APIUrl = DEFAULT_URL;
        }

        /// <summary>
        /// Prepare track event call to be sent to metrics staged
        /// </summary>
        public static void Track(String eventName, Dictionary<String, System.Object> eventProperties, DateTime creationDate, Boolean includePersistentProps = true)
        {
            // Copying into a new dictionary keeps later changes to the caller's dictionary out of
            // the queued event. A null dictionary yields an event holding only the timestamp.
            var props = new Dictionary<String, System.Object>();

            if (eventProperties != null)
            {
                foreach (var item in eventProperties)
                {
                    props[item.Key] = item.Value;
                }
            }

            // Writes last, so it replaces any "timestamp" key the caller passed in. The "u" format
            // marks the time as UTC, so local times are converted first.
            props["timestamp"] = creationDate.ToUniversalTime().ToString("u");

            // When disabled, the event is built and then dropped. It is never queued for a later
            // flush.
            if (Enabled)
            {
                var ev = new TrackEvent(eventName, props);
                _events.Add(ev);
            }
        }

        /// <summary>
        /// Coroutine. Flush current track events into metric backend
        /// </summary>
        public static IEnumerator Flush()
        {
            // Takes the snapshot before clearing, so events tracked after this point go to the
            // next Flush, even if this batch fails every attempt.
            var msg = new MetricsCall(_events.ToArray());

            _events.Clear();

            return msg.Execute();
        }

        private static void LogTrackEvent(String eventName, Dictionary<String, System.Object> eventProperties)
        {
            String logMessage = "Metrics Track: " + eventName;
            try
            {
                if (eventProperties != null)
                    logMessage += " " + Json.GetJsonString(eventProperties);
            }
            catch (System.Exception e)
            {
                UDebug.LogException(e);
            }
        }
    }
}
