/*
 * Carries JSON messages between the program and a device over a TcpConnection, routing each
 * received message and keeping a replayable list of subscriptions. Received text passes through
 * the message callback in order. The first message marks the link as responding, IncomingCommand
 * subscribers may claim a message, and text containing "error" goes to Errors. Anything else is
 * parsed as JSON and handed to the ABaseHandler objects registered under its first property name.
 * Outgoing commands are built by CreateJObject as nested objects from a key path, and stored
 * subscription paths are sent again after each Connect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Elrofen.Cameras.MikeAutomation.Sennheiser.Lib
{
    public class SscCommon : IDisposable
    {
        /// <summary>
        /// Backing delegates for the three events. The accessors below swap them atomically, and
        /// each raiser copies one to a local before invoking it, so a concurrent removal can't null
        /// it mid-call.
        /// </summary>
        private EventHandler<SscErrorEventArgs> errorsEvent;
        private EventHandler<SscRespondingEventArgs> respondingEvent;
        private EventHandler<SscIncomingCommandEventArgs> incomingCommandEvent;

        private bool _isResponding;
        private bool _debug;
        private TcpConnection _tcpLib;
        /// <summary>
        /// Sent as the periodTime attribute of every subscription request.
        /// </summary>
        private int keepAlive = 60;
        private int udpPort = 29000;
        /// <summary>
        /// Paths subscribed to, with no two equal as element sequences; ReSubscribe replays them
        /// after each Connect.
        /// </summary>
        private List<string[]> Subscriptions = new List<string[]>();
        /// <summary>
        /// Keyed by the name of a message's first top-level property; a key may hold several
        /// handlers, called in the order they were added.
        /// </summary>
        internal Dictionary<string, List<ABaseHandler>> Handlers = new Dictionary<string, List<ABaseHandler>>();
        public event EventHandler<SscErrorEventArgs> Errors
        {
            // Lock-free add: reads the current delegate, builds the combined one and publishes it
            // only if no other thread changed the field meanwhile; otherwise CompareExchange
            // returns the newer value and the loop retries with it. Every accessor below uses the
            // same pattern.
            add
            {
                EventHandler<SscErrorEventArgs> handler;
                EventHandler<SscErrorEventArgs> value2;
                handler = errorsEvent;
                do
                {
                    value2 = handler;
                    EventHandler<SscErrorEventArgs> handler2 = (EventHandler<SscErrorEventArgs>)Delegate.Combine(value2, value);
                    handler = Interlocked.CompareExchange(ref errorsEvent, handler2, value2);
                }
                while (handler != value2);
            }
            remove
            {
                EventHandler<SscErrorEventArgs> handler;
                EventHandler<SscErrorEventArgs> value2;
                handler = errorsEvent;
                do
                {
                    value2 = handler;
                    EventHandler<SscErrorEventArgs> handler2 = (EventHandler<SscErrorEventArgs>)Delegate.Remove(value2, value);
                    handler = Interlocked.CompareExchange(ref errorsEvent, handler2, value2);
                }
                while (handler != value2);
            }
        }
        public event EventHandler<SscRespondingEventArgs> Responding
        {
            add
            {
                EventHandler<SscRespondingEventArgs> handler;
                EventHandler<SscRespondingEventArgs> value2;
                handler = respondingEvent;
                do
                {
                    value2 = handler;
                    EventHandler<SscRespondingEventArgs> handler2 = (EventHandler<SscRespondingEventArgs>)Delegate.Combine(value2, value);
                    handler = Interlocked.CompareExchange(ref respondingEvent, handler2, value2);
                }
                while (handler != value2);
            }
            remove
            {
                EventHandler<SscRespondingEventArgs> handler;
                EventHandler<SscRespondingEventArgs> value2;
                handler = respondingEvent;
                do
                {
                    value2 = handler;
                    EventHandler<SscRespondingEventArgs> handler2 = (EventHandler<SscRespondingEventArgs>)Delegate.Remove(value2, value);
                    handler = Interlocked.CompareExchange(ref respondingEvent, handler2, value2);
                }
                while (handler != value2);
            }
        }
        public event EventHandler<SscIncomingCommandEventArgs> IncomingCommand 
        {
            add
            {
                EventHandler<SscIncomingCommandEventArgs> handler;
                EventHandler<SscIncomingCommandEventArgs> value2;
                handler = incomingCommandEvent;
                do
                {
                    value2 = handler;
                    EventHandler<SscIncomingCommandEventArgs> handler2 = (EventHandler<SscIncomingCommandEventArgs>)Delegate.Combine(value2, value);
                    handler = Interlocked.CompareExchange(ref incomingCommandEvent, handler2, value2);
                }
                while (handler != value2);
            }
            remove
            {
                EventHandler<SscIncomingCommandEventArgs> handler;
                EventHandler<SscIncomingCommandEventArgs> value2;
                handler = incomingCommandEvent;
                do
                {
                    value2 = handler;
                    EventHandler<SscIncomingCommandEventArgs> handler2 = (EventHandler<SscIncomingCommandEventArgs>)Delegate.Remove(value2, value);
                    handler = Interlocked.CompareExchange(ref incomingCommandEvent, handler2, value2);
                }
                while (handler != value2);
            }
         }
        
        /// <summary>
        /// Set true on the first message received and false when the connection callback passes
        /// false or RespondingTimer runs; each change raises Responding once.
        /// </summary>
        public bool IsResponding
        {
            get { return _isResponding; }
            private set { _isResponding = value; }
        }

        public bool Debug
        {
            get { return _debug; }
            set
            {
                _debug = value;
                _tcpLib.PanicMode(value);
            }
        }

        /// <summary>
        /// Wires two callbacks into a new TcpConnection: the first handles each received message,
        /// the second takes a flag that only matters when false.
        /// </summary>
        public SscCommon(byte delimiter)
        {
            _tcpLib = new TcpConnection(
                receivedMsg =>
                {
                    // Only the false-to-true transition raises Responding, so later messages don't
                    // fire it again.
                    if (!IsResponding)
                    {
                        IsResponding = true;
                        onresponding(true);
                    }
                    
                    // Check if we handle this ourselves.
                    var e = incomingCommandEvent;
                    if (e != null)
                    {
                        var ev = new SscIncomingCommandEventArgs(receivedMsg);
                        e(this, ev);
                        // A subscriber that sets Handled stops all further processing, including
                        // error reporting and handler dispatch.
                        if (ev.Handled)
                        {
                            return;
                        }
                    }

                    // Plain substring test: a message containing "error" anywhere, in a key or a
                    // value, is reported as an error and never parsed or dispatched.
                    if (receivedMsg.Contains("error"))
                    {
                        var handler = errorsEvent;
                        if (handler != null)
                        {
                            // NUL, CR and LF are trimmed from both ends before raising.
                            handler(this, new SscErrorEventArgs(receivedMsg.Trim('\0', '\r', '\n')));
                        }

                        return;
                    }

                    // Try and get the sensor class name, but it may not work if the
                    // return json format is different to what is expected.
                    var jsonObject = JObject.Parse(receivedMsg);

                    // The first property's name selects the handler list; for {"m":{"a":1}} the
                    // key is "m". JObject.Parse throws for text that isn't a JSON object.
                    var sensorClassName = ((JProperty)jsonObject.First).Name;

                    List<ABaseHandler> sensorClassHandlers = null;
                    if (Handlers.TryGetValue(sensorClassName, out sensorClassHandlers))
                    {
                        // When the first property's value has children, handlers get that inner
                        // object: {"m":{"a":1}} dispatches {"a":1}. When it has none, as in
                        // {"m":null} or {"m":{}}, they get the whole message. The cast needs the
                        // inner value to be an object.
                        if (jsonObject.First.First.HasValues)
                        {
                            foreach (var handler in sensorClassHandlers)
                            {
                                handler.DispatchMessage((JObject)jsonObject.First.Children().First());
                            }
                        }
                        else
                        {
                            foreach (var handler in sensorClassHandlers)
                            {
                                handler.DispatchMessage(jsonObject);
                            }
                        }
                    }
                },
                a =>
                {
                    // A true flag is ignored; a false flag clears IsResponding and raises
                    // Responding(false) if it was set.
                    if (a)
                    {
                        return;
                    }
                    
                    if (IsResponding)
                    {
                        IsResponding = false;
                        onresponding(false);
                    }
                });

            var devHandle = new DeviceHandler(this);
        }
        /// <summary>
        /// Stored subscriptions are resent right after the connect attempt, whatever its result,
        /// and that result is returned.
        /// </summary>
        public bool Connect(string ip, int port)
        {
            var result = _tcpLib.TcpConnect(ip, port);
            ReSubscribe();
            return result;
        }
        /// <summary>
        /// Uses port 45 and discards the connect result.
        /// </summary>
        public void Connect(string ip)
        {
            Connect(ip, 45);
        }
        public void Disconnect ()
        {
            _tcpLib.TcpDisconnect();
        }
        public void Close()
        {
            _tcpLib.ShutdownClient();
        }

        /// <summary>
        /// Creates the list for a new sensor class on first use; adding the same handler twice
        /// makes it run twice per message.
        /// </summary>
        internal void AddHandler(string componentSensorClass, ABaseHandler handler)
        {
            if (!Handlers.ContainsKey(componentSensorClass))
            {
                Handlers.Add(componentSensorClass, new List<ABaseHandler>());
            }
            Handlers[componentSensorClass].Add(handler);
        }

        /// <summary>
        /// Has the TimerCallback shape; drops IsResponding to false and raises Responding(false) if
        /// it was set.
        /// </summary>
        private void RespondingTimer(object state)
        {
            if (IsResponding)
            {
                IsResponding = false;
                onresponding(false);
            }
        }

        private void onresponding(bool responding)
        {
            EventHandler<SscRespondingEventArgs> handler = respondingEvent;
            if (handler != null)
            {
                handler(this, new SscRespondingEventArgs(responding));
            }
        }

        public void Send(string data)
        {
            _tcpLib.TCPSendCommand(data);
        }

        /// <summary>
        /// Wraps value under the nested key path and sends it compact: Send(5, "a", "b") sends
        /// {"a":{"b":5}}.
        /// </summary>
        public void Send(object value, params string[] path)
        {
            var jObject = CreateJObject(value, path);
            _tcpLib.TCPSendCommand(jObject.ToString(Formatting.None));
        }

        /// <summary>
        /// Builds one entry, e.g. path ["a","b"] gives
        /// {"a":{"attributes":{"periodTime":60},"b":null}}, and sends it as a one-element array
        /// under namedParameters.subscriptionTracker.cmds. The path is stored only if no equal
        /// sequence exists, but the request is sent on every call.
        /// </summary>
        internal void AddSubscription(string[] path)
        {
            var jObject = CreateJObject(
                null,
                new JObject
                {
                    { "periodTime", keepAlive }
                },
                path);
            var jArray = new JArray();
            jArray.Add(jObject);

            if (!Subscriptions.Any(a => a.SequenceEqual(path)))
            {
                Subscriptions.Add(path);
            }
            
            Send(jArray, "namedParameters", "subscriptionTracker", "cmds");
        }

        /// <summary>
        /// Always drops every matching path from Subscriptions so it isn't replayed; the
        /// REMOVE_SUBSCRIPTION_KEY request goes out only when send is true.
        /// </summary>
        internal void RemoveSubscriptions(bool send, string[] path)
        {
            var children = path;

            var jObject = CreateJObject(
                null,
                new JObject
                {
                    { "REMOVE_SUBSCRIPTION_KEY", true }
                },
                children);
            var jArray = new JArray();
            jArray.Add(jObject);

            Subscriptions.RemoveAll(p => p.SequenceEqual(children));
            if (send)
            {
                Send(jArray, "namedParameters", "subscriptionTracker", "cmds");
            }
        }

        /// <summary>
        /// AddSubscription doesn't modify the list during this loop, because each path is already
        /// present and its duplicate check skips the Add.
        /// </summary>
        internal void ReSubscribe()
        {
            foreach (var path in Subscriptions)
            {
                AddSubscription(path);
            }
        }

        /// <summary>
        /// TimerCallback-shaped variant that writes any send failure to the console instead of
        /// throwing.
        /// </summary>
        private void ReSubscribe(object state)
        {
            try
            {
                ReSubscribe();
            }
            catch (Exception e)
            {
                Console.WriteLine("Error sending subscription: {0}", e);
            }
        }

        private JObject CreateJObject(object value, string[] keys)
        {
            return CreateJObject(value, null, keys);
        }

        /// <summary>
        /// Creates an empty object for each key but the last and descends into it; attributes
        /// (which must be a JToken) and the final key go on the innermost object. A null value
        /// becomes a JSON null leaf. keys needs at least one element, as its last index is read;
        /// with one key everything sits on the root.
        /// </summary>
        private JObject CreateJObject(object value, object attributes, string[] keys)
        {
            var jObject = new JObject();
            var iJstoken = jObject;
            for (var i = 0; i < keys.Length - 1; i++)
            {
                var nextToken = new JObject();
                iJstoken[keys[i]] = nextToken;
                iJstoken = nextToken;
            }

            if (attributes != null)
            {
                iJstoken["attributes"] = (JToken)attributes;
            }

            JToken jP = null;
            if (value != null)
            {
                jP = JToken.FromObject(value);
            }

            iJstoken[keys[keys.Length - 1]] = jP;

            return jObject;
        }

        /// <summary>
        /// Disposes only the connection; Handlers and Subscriptions keep their contents.
        /// </summary>
        public void Dispose()
        {
            _tcpLib.Dispose();
        }
    }
}
