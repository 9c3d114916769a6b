// Stand-in for the vendor's web-API client. Its server can't be had here, so the client reads a
// response from an address it is given, a file or a loopback URL:
// { "maintenance": false, "events": [ { "event": "DebugInfo", "data": { ... } } ] }
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using AbLog.Interfaces;
using GarmeTo.Models;
using Newtonsoft.Json.Linq;

namespace GarmeTo
{
    public class GarmeToClient
    {
        public const string UnknownEvent = "UnknownEvent";
        public const string NoConnectivityDiscovered = "NoConnectivityDiscovered";
        public const string MaintenanceModeDetected = "MaintenanceModeDetected";
        public const string ResponseFinished = "ResponseFinished";

        public GarmeToClient(string appName, IAbLog logger)
        {
            AppName = appName;
            Logger = logger;
        }

        public string AppName { get; }

        public IAbLog Logger { get; }

        /// <summary>The handler of each event name.</summary>
        public IDictionary<string, GarmeToEventHandler> Handlers { get; } = new Dictionary<string, GarmeToEventHandler>();

        /// <summary>
        /// Reads the response at the address and hands each event to its handler (UnknownEvent where
        /// none is registered), then ResponseFinished. An address that can't be read goes to
        /// NoConnectivityDiscovered, a response in maintenance to MaintenanceModeDetected.
        /// </summary>
        public void ReadResponse(string address)
        {
            string text;
            try
            {
                using (var client = new WebClient())
                    text = client.DownloadString(address);
            }
            catch (Exception ex) when (ex is WebException || ex is IOException)
            {
                Dispatch(NoConnectivityDiscovered, new JObject { ["address"] = address, ["error"] = ex.Message });
                return;
            }

            var response = JObject.Parse(text);
            if ((bool?)response["maintenance"] == true)
            {
                Dispatch(MaintenanceModeDetected, new JObject());
            }
            else
            {
                foreach (var item in response["events"] ?? new JArray())
                    Dispatch((string)item["event"], item["data"] as JObject ?? new JObject());
            }
            Dispatch(ResponseFinished, new JObject());
        }

        private void Dispatch(string eventName, JObject data)
        {
            if (!Handlers.TryGetValue(eventName ?? "", out var handler) && !Handlers.TryGetValue(UnknownEvent, out handler))
                return;
            handler.Data = new GarmeToEventData { EventName = eventName, AppName = AppName, Data = data };
            handler.Logger = Logger;
            try
            {
                handler.Execute();
            }
            catch (Exception ex)
            {
                Logger?.Error($"API event {eventName} failed in {handler.GetType().Name}");
                Logger?.Error(ex);
            }
        }
    }
}
