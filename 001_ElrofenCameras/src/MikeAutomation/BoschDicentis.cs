/*
 * Follows who is speaking on a Bosch DICENTIS conference system through its JSON HTTP API and
 * turns that into camera moves. Connect logs in with a fresh cookie container, keeps the returned
 * session id and starts a BackgroundWorker whose DoWork fetches the speaker list once;
 * RunWorkerCompleted restarts it while the result is true, so the list is polled about every 250
 * ms. A changed list is cut down to the speakers whose microphones are on, and one of them is
 * chosen by the chairOverride and showFirstSpeaker settings and raised through Move; when none are
 * live, WideshotMove is raised instead. Close ends the loop, and a server error triggers a fresh
 * login while reconnect is set. Nested classes map the server's JSON.
 */
using HttpWebAdapters;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace Elrofen.Cameras.MikeAutomation {
    public class BoschDicentis : IMikeAutomation {
        #region Fields

        private int wideshot;
        private bool wideshotOn;
        private string username;
        private string password;
        /// <summary>
        /// Default base URL, replaced in the constructor when an address is given; every request
        /// path is appended to it.
        /// </summary>
        private string apiUrl = "http://10.81.101.99:5005/api/";
        /// <summary>
        /// Session id from the login reply, sent as the x-dcs-sid header on speaker and vote
        /// requests.
        /// </summary>
        private string sessionId = string.Empty;
        private CookieContainer cookies;
        /// <summary>
        /// Set by a successful Connect and cleared by Close. The worker restarts itself only while
        /// this is true, and getSpeakers returns an empty list when it is false.
        /// </summary>
        private bool running;
        private BackgroundWorker worker;
        private bool saveNames = true;
        /// <summary>
        /// When true, Move always gets preset 1 instead of the speaker's id.
        /// </summary>
        private bool noMove;
        /// <summary>
        /// This flag and the next choose which live speaker is followed; see the selection in
        /// DoWork.
        /// </summary>
        private bool chairOverride = true;
        private bool showFirstSpeaker = true;
        private int chairman;
        private bool mikeAutoOn;
        private LogHandler logHandler;
        private MoveHandler moveHandler;
        private MoveHandler wideshotMoveHandler;
        /// <summary>
        /// Raw text of the last speaker list handled; an identical reply makes getSpeakers return
        /// null, so the same move is not raised twice.
        /// </summary>
        private string lastSpeakers = string.Empty;
        /// <summary>
        /// Set by Connect and cleared by Close; decides whether an error during a poll leads to a
        /// new login.
        /// </summary>
        private bool reconnect;
        /// <summary>
        /// Builds every request. It can be replaced through HttpWebRequestFactory, and together
        /// with the virtual request methods this lets another implementation take the place of the
        /// network.
        /// </summary>
        private IHttpWebRequestFactory requestFactory = new HttpWebAdapters.HttpWebRequestFactory();
        #endregion

        #region Constructor

        /// <summary>
        /// Stores the settings and wires up the poll worker but starts nothing; Connect does that.
        /// </summary>
        public BoschDicentis(string address, string username, string password, bool saveNames, bool vote_on, bool no_move, bool chairOverride = true, bool showFirstSpeaker = true) {
            this.username = username;
            this.password = password;
            this.saveNames = saveNames;
            noMove = no_move;
            this.chairOverride = chairOverride;
            this.showFirstSpeaker = showFirstSpeaker;
            // The address names the server, as host or host:port; without a port, 5005 is kept.
            if (address != null && !address.Equals(string.Empty)) {
                apiUrl = "http://" + (address.Contains(":") ? address : address + ":5005") + "/api/";
            }
            worker = new BackgroundWorker();
            // One poll cycle on a worker thread. A null list, meaning the reply is unchanged, does
            // nothing. No live microphones raise WideshotMove, and only when WideshotOn is set.
            // Otherwise one speaker is chosen and passed to Move.
            worker.DoWork += (object sender, DoWorkEventArgs e) => {
                try {
                    List<DiscentisSpeaker> discentisSpeakers = getSpeakers();
                    List<DiscentisSpeaker> discentisSpeakers2 = new List<DiscentisSpeaker>();
                    if (discentisSpeakers != null) {
                        foreach (DiscentisSpeaker discentisSpeaker in discentisSpeakers) {
                            if (discentisSpeaker.micOn) {
                                discentisSpeakers2.Add(discentisSpeaker);
                            }
                        }
                        if (discentisSpeakers2.Count == 0) {
                            if (wideshotOn && wideshotMoveHandler != null) {
                                wideshotMoveHandler(wideshot, string.Empty, false);
                            }
                        } else {
                            DiscentisSpeaker discentisSpeaker2 = discentisSpeakers2[0];
                            
                            // prio marks priority speakers. With live speakers [A, B(prio), C],
                            // override+first picks B, no override+first picks A, override+last
                            // picks B and no override+last picks C. Without any prio speaker the
                            // override cases fall back to the first or last entry; when every
                            // speaker is prio the non-override cases take the first or last of
                            // them, so a non-empty list always yields a speaker.
                            if (this.chairOverride && this.showFirstSpeaker)
                                discentisSpeaker2 = discentisSpeakers2.FirstOrDefault((DiscentisSpeaker s) => s.prio)
                                                    ?? discentisSpeakers2.First();

                            else if (!this.chairOverride && this.showFirstSpeaker)
                                discentisSpeaker2 = discentisSpeakers2.FirstOrDefault(x => !x.prio)
                                                    ?? discentisSpeakers2.FirstOrDefault(y => y.prio);

                            else if (this.chairOverride && !this.showFirstSpeaker)
                                discentisSpeaker2 = discentisSpeakers2.LastOrDefault(ar => ar.prio)
                                                    ?? discentisSpeakers2.Last();

                            else if (!this.chairOverride && !this.showFirstSpeaker)
                                discentisSpeaker2 = discentisSpeakers2.LastOrDefault(x => !x.prio)
                                                    ?? discentisSpeakers2.LastOrDefault(ar => ar.prio);

                            if (moveHandler != null) {
                                if (noMove) {
                                    // noMove sends preset 1 for any speaker. The name is passed
                                    // only when saveNames is set, and saveNames is also the flag
                                    // that tells the handler to store it.
                                    moveHandler(1, this.saveNames ? discentisSpeaker2.name : string.Empty, this.saveNames);
                                } else {
                                    moveHandler(discentisSpeaker2.id, this.saveNames ? discentisSpeaker2.name : string.Empty, this.saveNames);
                                }
                            }
                        }
                    }
                } catch (Exception ex) {
                    // Any failure, such as an HTTP error, a timeout or bad JSON, is logged. After
                    // a 5 s pause, if reconnect is set, Close and Connect log in again. Connect
                    // cannot restart the worker from here because it is still busy, so Result =
                    // true makes the completion handler run it again, even when the new login
                    // failed; Connect sets reconnect again, so the next failure retries too.
                    WriteLog("Discentis Server Error: " + ex.Message + " Closing!", MikeMessageType.Error);
                    Thread.Sleep(5000);
                    if (reconnect) {
                        Close();
                        try {
                            Connect();
                        } catch (Exception) {
                        }
                        e.Result = true;
                        return;
                    }
                }
                // Without a new login, each cycle waits 250 ms and reports running, so after Close
                // the loop stops once the current cycle ends.
                Thread.Sleep(250);
                e.Result = running;
                return;
            };
            worker.RunWorkerCompleted += (object sender, RunWorkerCompletedEventArgs e) => {
                // The worker is no longer busy here, so RunWorkerAsync may start the same worker
                // again.
                if ((bool)e.Result) {
                    worker.RunWorkerAsync();
                }
                return;
            };
        }

        /// <summary>
        /// Uses the default URL and no credentials; names are saved, moves are made, and both
        /// selection flags keep their true defaults.
        /// </summary>
        public BoschDicentis() : this(null, null, null, true, false, false) {
        }

        #endregion

        #region Properties
        public int Chairman {
            get {
                return chairman;
            }
            set {
                chairman = value;
            }
        }

        public bool MikeAutoOn {
            get {
                return mikeAutoOn;
            }
            set {
                mikeAutoOn = value;
            }
        }

        /// <summary>
        /// Setting this changes the session header used by the next request.
        /// </summary>
        public string sid {
            get {
                return sessionId;
            }
            set {
                sessionId = value;
            }
        }

        public int Wideshot {
            get {
                return wideshot;
            }
            set {
                wideshot = value;
            }
        }

        public bool WideshotOn {
            get {
                return wideshotOn;
            }
            set {
                wideshotOn = value;
            }
        }
        #endregion

        #region events

        /// <summary>
        /// Lock-free subscribe and unsubscribe: combine or remove on a snapshot and publish with
        /// CompareExchange, retrying if the field changed in the meantime; Move and WideshotMove
        /// follow the same pattern.
        /// </summary>
        public event LogHandler Log {
            add {
                LogHandler handler;
                LogHandler handler2 = this.logHandler;
                do {
                    handler = handler2;
                    LogHandler handler3 = (LogHandler)Delegate.Combine(handler, value);
                    handler2 = System.Threading.Interlocked.CompareExchange<LogHandler>(ref this.logHandler, handler3, handler);
                } while (handler2 != handler);
            }
            remove {
                LogHandler handler;
                LogHandler handler2 = this.logHandler;
                do {
                    handler = handler2;
                    LogHandler handler3 = (LogHandler)Delegate.Remove(handler, value);
                    handler2 = System.Threading.Interlocked.CompareExchange<LogHandler>(ref this.logHandler, handler3, handler);
                } while (handler2 != handler);
            }
        }

        public event MoveHandler Move {
            add {
                MoveHandler handler;
                MoveHandler handler2 = this.moveHandler;
                do {
                    handler = handler2;
                    MoveHandler handler3 = (MoveHandler)Delegate.Combine(handler, value);
                    handler2 = System.Threading.Interlocked.CompareExchange<MoveHandler>(ref this.moveHandler, handler3, handler);
                } while (handler2 != handler);
            }
            remove {
                MoveHandler handler;
                MoveHandler handler2 = this.moveHandler;
                do {
                    handler = handler2;
                    MoveHandler handler3 = (MoveHandler)Delegate.Remove(handler, value);
                    handler2 = System.Threading.Interlocked.CompareExchange<MoveHandler>(ref this.moveHandler, handler3, handler);
                } while (handler2 != handler);
            }
        }

        public event MoveHandler WideshotMove {
            add {
                MoveHandler handler;
                MoveHandler handler2 = this.wideshotMoveHandler;
                do {
                    handler = handler2;
                    MoveHandler handler3 = (MoveHandler)Delegate.Combine(handler, value);
                    handler2 = System.Threading.Interlocked.CompareExchange<MoveHandler>(ref this.wideshotMoveHandler, handler3, handler);
                } while (handler2 != handler);
            }
            remove {
                MoveHandler handler;
                MoveHandler handler2 = this.wideshotMoveHandler;
                do {
                    handler = handler2;
                    MoveHandler handler3 = (MoveHandler)Delegate.Remove(handler, value);
                    handler2 = System.Threading.Interlocked.CompareExchange<MoveHandler>(ref this.wideshotMoveHandler, handler3, handler);
                } while (handler2 != handler);
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Only clears the flags: the poll in progress finishes its cycle and then stops, no new
        /// login follows, and no request is sent to the server.
        /// </summary>
        public void Close() {
            running = false;
            reconnect = false;
        }

        /// <summary>
        /// reconnect is set first, so a call from the worker's error path leaves a new login
        /// enabled even if it fails. A new cookie container drops cookies from any earlier session.
        /// On HTTP 200 the body's sid is stored, running is set and the worker is started unless
        /// busy; any other status throws with the body text. Every failure is logged and rethrown
        /// as a plain Exception that carries only the message.
        /// </summary>
        public void Connect() {
            reconnect = true;
            try {
                cookies = new CookieContainer();
                IHttpWebRequest iHttpWebRequest = getHttpWebRequest("login", true, true);
                JObject jObject = new JObject();
                jObject["abort_active"] = true;
                jObject["username"] = username;
                jObject["password"] = password;
                IHttpWebResponse iHttpWebResponse = postResponse(iHttpWebRequest, jObject.ToString());
                if (iHttpWebResponse.StatusCode == HttpStatusCode.OK) {
                    string text = ReadBody(iHttpWebResponse);
                    WriteLog(text, MikeMessageType.RxEnd);
                    DiscentisID discentisID = JsonConvert.DeserializeObject<DiscentisID>(text);
                    sid = discentisID.sid;
                    running = true;
                    if (!worker.IsBusy) {
                        worker.RunWorkerAsync();
                    }
                } else {
                    throw new Exception(ReadBody(iHttpWebResponse));
                }
            } catch (Exception ex) {
                WriteLog("Connect Error: " + ex.Message, MikeMessageType.Error);
                throw new Exception(ex.Message);
            }
        }

        private void WriteLog(string message, MikeMessageType type) {
            if (logHandler != null) {
                logHandler(message, type);
            }
        }
        #endregion


       
        /// <summary>
        /// GETs the speaker list with the session header and a 5 s timeout, logging the raw body
        /// first. While running, an unchanged body returns null and a changed one is parsed and
        /// remembered; when not running an empty list comes back, which DoWork treats as nobody
        /// speaking. A non-200 status throws with the server's error description.
        /// </summary>
        private List<DiscentisSpeaker> getSpeakers() {
            IHttpWebRequest iHttpWebRequest = getHttpWebRequest("speakers", is_post: false, timeout: true);
            iHttpWebRequest.Headers.Add("x-dcs-sid: " + sid);
            IHttpWebResponse iHttpWebResponse = getResponse(iHttpWebRequest);
            if (iHttpWebResponse.StatusCode == HttpStatusCode.OK) {
                string text = ReadBody(iHttpWebResponse);
                WriteLog(text, MikeMessageType.RxEnd);
                if (running) {
                    if (lastSpeakers.Equals(text)) {
                        return null;
                    }
                    List<DiscentisSpeaker> result = JsonConvert.DeserializeObject<List<DiscentisSpeaker>>(text);
                    // lastSpeakers is updated only after parsing succeeds, so a body that fails to
                    // parse is tried again on the next cycle rather than ignored.
                    lastSpeakers = text;
                    return result;
                }
                return new List<DiscentisSpeaker>();
            }
            throw new Exception(GetErrorDescription(iHttpWebResponse));
        }

        /// <summary>
        /// Uses the HTTP status text unless the response reports a body length above zero, in which
        /// case the description from the JSON error replaces it; a body of unknown length (-1) is
        /// not read.
        /// </summary>
        private string GetErrorDescription(HttpWebAdapters.IHttpWebResponse a) {
            string result = a.StatusDescription;
            if (a.ContentLength > 0L) {
                result = JsonConvert.DeserializeObject<DiscentisError>(ReadBody(a)).description;
            }
            return result;
        }

        /// <summary>
        /// Fetches the active vote with the session header, with the same status handling as
        /// getSpeakers but without logging the body or checking for changes.
        /// </summary>
        public VotingResults GetVoteResults() {
            IHttpWebRequest iHttpWebRequest = getHttpWebRequest("votes/active", is_post: false, timeout: true);
            iHttpWebRequest.Headers.Add("x-dcs-sid: " + sid);
            HttpWebAdapters.IHttpWebResponse iHttpWebResponse = getResponse(iHttpWebRequest);
            if (iHttpWebResponse.StatusCode == HttpStatusCode.OK) {
                string text = ReadBody(iHttpWebResponse);
                return JsonConvert.DeserializeObject<VotingResults>(text);
            }
            throw new Exception(GetErrorDescription(iHttpWebResponse));
        }

        /// <summary>
        /// Logs the URI as Tx before sending; virtual so the exchange can be replaced.
        /// </summary>
        protected virtual HttpWebAdapters.IHttpWebResponse getResponse(HttpWebAdapters.IHttpWebRequest request) {
            WriteLog(request.RequestUri.ToString() + " Sent", MikeMessageType.Tx);
            return request.GetResponse();
        }

        /// <summary>
        /// ContentLength is set from the UTF-8 byte count, not the string length, before the
        /// request stream is opened. The stream is closed before GetResponse.
        /// </summary>
        protected virtual HttpWebAdapters.IHttpWebResponse postResponse(HttpWebAdapters.IHttpWebRequest request, string data) {
            WriteLog(request.RequestUri.ToString() + " Sent", MikeMessageType.Tx);
            byte[] bytes = Encoding.UTF8.GetBytes(data.ToString());
            request.ContentLength = bytes.Length;
            Stream requestStream = request.GetRequestStream();
            requestStream.Write(bytes, 0, bytes.Length);
            requestStream.Close();
            return request.GetResponse();
        }

        /// <summary>
        /// Reads the whole body as text. Disposing the reader closes the response stream, so each
        /// body can be read only once.
        /// </summary>
        private string ReadBody(HttpWebAdapters.IHttpWebResponse response) {
            using (StreamReader streamReader = new StreamReader(response.GetResponseStream())) {
                return streamReader.ReadToEnd();
            }
        }

        /// <summary>
        /// Every request gets apiUrl plus the path, the shared cookie container, the default proxy
        /// with the process's default credentials, keep-alive, JSON content and accept types, and a
        /// 5000 ms timeout only when asked. Creation goes through the HttpWebRequestFactory
        /// property, so replacing the factory affects all requests.
        /// </summary>
        protected virtual HttpWebAdapters.IHttpWebRequest getHttpWebRequest(string apiKey, bool is_post, bool timeout) {
            Uri requestUri = new Uri(apiUrl + apiKey);
            HttpWebAdapters.IHttpWebRequest iHttpWebRequest = HttpWebRequestFactory.Create(requestUri);
            iHttpWebRequest.CookieContainer = cookies;
            iHttpWebRequest.Proxy = WebRequest.DefaultWebProxy;
            iHttpWebRequest.Proxy.Credentials = CredentialCache.DefaultCredentials;
            iHttpWebRequest.KeepAlive = true;
            if (timeout) {
                iHttpWebRequest.Timeout = 5000;
            }
            iHttpWebRequest.Method = is_post ? HttpWebRequestMethod.POST : HttpWebRequestMethod.GET;
            iHttpWebRequest.ContentType = "application/json";
            iHttpWebRequest.Accept = "application/json";
            return iHttpWebRequest;
        }

        /// <summary>
        /// Empty for this device; polling runs in the worker.
        /// </summary>
        public void SendGetMessage() {
        }

        public HttpWebAdapters.IHttpWebRequestFactory HttpWebRequestFactory {
            get {
                return requestFactory;
            }
            set {
                requestFactory = value;
            }
        }

        /// <summary>
        /// Shape of the JSON error body read by GetErrorDescription; only description is used here.
        /// </summary>
        [JsonObject(Title = "error")]
        public class DiscentisError {
            private int code_;

            private string description_;

            public int code {
                get {
                    return code_;
                }
                set {
                    code_ = value;
                }
            }

            public string description {
                get {
                    return description_;
                }
                set {
                    description_ = value;
                }
            }
        }

        /// <summary>
        /// Login reply; its sid becomes the session id.
        /// </summary>
        public class DiscentisID {
            private string sid_;

            public string sid {
                get {
                    return sid_;
                }
                set {
                    sid_ = value;
                }
            }
        }
        /// <summary>
        /// One entry of the speakers reply: id becomes the preset passed to Move, prio drives the
        /// chairOverride choice, micOn filters live speakers and name becomes the caption.
        /// </summary>
        public class DiscentisSpeaker {
            private int id_;

            private bool prio_;

            private bool micOn_;

            private string seatName_;

            private string name_;

            public int id {
                get {
                    return id_;
                }
                set {
                    id_ = value;
                }
            }

            public bool prio {
                get {
                    return prio_;
                }
                set {
                    prio_ = value;
                }
            }

            public bool micOn {
                get {
                    return micOn_;
                }
                set {
                    micOn_ = value;
                }
            }

            public string seatName {
                get {
                    return seatName_;
                }
                set {
                    seatName_ = value;
                }
            }

            public string name {
                get {
                    return name_;
                }
                set {
                    name_ = value;
                }
            }
        }

        /// <summary>
        /// One participant's entry in the active-vote reply.
        /// </summary>
        public class VotingIndividualResults {
            private int id_;

            private string name_;

            private int participantId_;

            private string result_;

            private string seatName_;

            public int id {
                get {
                    return id_;
                }
                set {
                    id_ = value;
                }
            }

            public string name {
                get {
                    return name_;
                }
                set {
                    name_ = value;
                }
            }

            public int participantId {
                get {
                    return participantId_;
                }
                set {
                    participantId_ = value;
                }
            }

            public string result {
                get {
                    return result_;
                }
                set {
                    result_ = value;
                }
            }

            public string seatName {
                get {
                    return seatName_;
                }
                set {
                    seatName_ = value;
                }
            }
        }

        /// <summary>
        /// One named tally and its count in the active-vote reply.
        /// </summary>
        public class VotingResult {
            private string name_;

            private int value_;

            public string name {
                get {
                    return name_;
                }
                set {
                    name_ = value;
                }
            }

            public int value {
                get {
                    return value_;
                }
                set {
                    value_ = value;
                }
            }
        }

        /// <summary>
        /// Active-vote reply returned by GetVoteResults. The constructor sets both collections to
        /// empty lists, so a reply that leaves them out gives empty collections instead of null.
        /// </summary>
        public class VotingResults {
            private ICollection<VotingIndividualResults> individuals_;

            private int mode_;

            private int state_;

            private string subject_;

            private ICollection<VotingResult> results_;

            public VotingResults() {
                individuals = new List<VotingIndividualResults>();
                results = new List<VotingResult>();
            }

            public virtual ICollection<VotingIndividualResults> individuals {
                get {
                    return individuals_;
                }
                set {
                    individuals_ = value;
                }
            }

            public int mode {
                get {
                    return mode_;
                }
                set {
                    mode_ = value;
                }
            }

            public int state {
                get {
                    return state_;
                }
                set {
                    state_ = value;
                }
            }

            public string subject {
                get {
                    return subject_;
                }
                set {
                    subject_ = value;
                }
            }

            public virtual ICollection<VotingResult> results {
                get {
                    return results_;
                }
                set {
                    results_ = value;
                }
            }
        }

        public enum VotingStateEnum {
            Closed,
            Open,
            Hold
        }
    }
}
