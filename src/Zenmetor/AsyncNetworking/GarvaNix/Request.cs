using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using LitJson;
using Zenmetor.AsyncNetworking.GarvaNix.MessageSerialization;

namespace Zenmetor.AsyncNetworking.GarvaNix
{
    /// <summary>
    /// Base of the GarvaNix requests. Execute posts the JSON of CreateRequestMessage() to the networking
    /// object's base URL + serverUrlSuffix on a background task (status Pending meanwhile) and hands the
    /// parsed reply to OnResponse. When OnResponse returns true the request sends its next message (built
    /// again by CreateRequestMessage); false ends it, as a success unless OnResponse set another status.
    /// A reply whose content has an error fails with "GARVANIX_" + error and the reply's details; any other
    /// non-2xx reply, a network or a parse failure fails with the general failure code. FinishRequest is
    /// called when the request ends, and when it is cancelled while pending (status NotStarted).
    /// </summary>
    public abstract class Request : IRequest
    {
        public delegate void FinishRequestEventHandler();

        public const string GENERAL_FAILURE_CODE_STRING = "GARVANIX_GENERAL_FAILURE";
        private const string SERVER_FAILURE_CODE_PREFIX = "GARVANIX_";

        // No proxy: a request goes only to the URL it is given.
        private static readonly HttpClient _http = new HttpClient(new HttpClientHandler { UseProxy = false });

        public FinishRequestEventHandler FinishRequest;

        private GarvaNixAsyncNetworking _networking;
        private readonly object _lock = new object();
        private volatile RequestStatus _status;
        // Each Execute or Cancel starts a new run; replies that belong to an older run are dropped.
        private int _run;
        private CancellationTokenSource _cancellation;

        protected Request(GarvaNixAsyncNetworking networking)
        {
            _networking = networking;
            failureCode = string.Empty;
            failureDetails = string.Empty;
        }

        protected abstract int messageProtocolVersion { get; }

        protected abstract string serverUrlSuffix { get; }

        public RequestStatus status
        {
            get { return _status; }
            protected set { _status = value; }
        }

        public string failureCode { get; protected set; }

        public string failureDetails { get; protected set; }

        public void Execute()
        {
            lock (_lock)
            {
                int run = Stop();
                failureCode = string.Empty;
                failureDetails = string.Empty;
                status = RequestStatus.Pending;
                _cancellation = new CancellationTokenSource();
                CancellationToken token = _cancellation.Token;
                Task.Run(() => Run(run, token));
            }
        }

        public void Cancel()
        {
            lock (_lock)
            {
                bool wasPending = status == RequestStatus.Pending;
                Stop();
                status = RequestStatus.NotStarted;
                if (wasPending && FinishRequest != null) FinishRequest();
            }
        }

        public void Reset()
        {
            lock (_lock)
            {
                Cancel();
                failureCode = string.Empty;
                failureDetails = string.Empty;
            }
        }

        protected void FailedWithError(string failureCode, string failureDetails)
        {
            this.failureCode = failureCode;
            this.failureDetails = failureDetails;
            status = RequestStatus.Failure;
        }

        /// <summary>
        /// A message with the networking object's client, device, conversation and next sequence number,
        /// and an empty authorization for the subclass to fill.
        /// </summary>
        protected virtual Message CreateRequestMessage()
        {
            Message message = new Message();
            message.header = new Header();
            message.header.authorization = new Authorization();
            message.header.client = _networking.client;
            message.header.device = _networking.device;
            message.version = messageProtocolVersion;
            // Requests of one networking object may build messages on different threads at once.
            lock (_networking)
            {
                message.sequence = _networking.GetSequenceNumber();
            }
            message.conversation = _networking.GetConversation();
            return message;
        }

        /// <summary>
        /// Returns true to send the next message of this request, false when the request is done.
        /// </summary>
        protected virtual bool OnResponse(Response response)
        {
            return false;
        }

        private int Stop()
        {
            if (_cancellation != null) _cancellation.Cancel();
            return ++_run;
        }

        private async Task Run(int run, CancellationToken token)
        {
            try
            {
                while (await Step(run, token)) {}
            }
            catch (Exception e)
            {
                lock (_lock)
                {
                    if (run == _run) FailedWithError(GENERAL_FAILURE_CODE_STRING, e.Message);
                }
            }
            lock (_lock)
            {
                if (run != _run) return;
                if (status == RequestStatus.Pending) status = RequestStatus.Success;
                if (FinishRequest != null) FinishRequest();
            }
        }

        // Sends one message and handles its reply; true when OnResponse asks for the next message.
        private async Task<bool> Step(int run, CancellationToken token)
        {
            string url, json;
            lock (_lock)
            {
                if (run != _run) return false;
                url = _networking.baseServerUrl + serverUrlSuffix;
                json = JsonMapper.ToJson(CreateRequestMessage());
            }
            using (HttpResponseMessage reply = await _http.PostAsync(url, new StringContent(json, Encoding.UTF8, "application/json"), token))
            {
                string text = await reply.Content.ReadAsStringAsync(token);
                ResponseMessage message = null;
                if (reply.IsSuccessStatusCode || text.TrimStart().StartsWith('{')) message = JsonMapper.ToObject<ResponseMessage>(text);
                Response response = new Response(message, (int)reply.StatusCode, reply.Headers.Location == null ? null : reply.Headers.Location.ToString());
                lock (_lock)
                {
                    if (run != _run) return false;
                    ResponseContent content = message == null ? null : message.content;
                    if (content != null && content.error != null)
                    {
                        FailedWithError(SERVER_FAILURE_CODE_PREFIX + content.error, content.details);
                        return false;
                    }
                    if (!reply.IsSuccessStatusCode)
                    {
                        FailedWithError(GENERAL_FAILURE_CODE_STRING, "HTTP " + response.statusCode + " " + reply.ReasonPhrase);
                        return false;
                    }
                    return OnResponse(response);
                }
            }
        }
    }
}
