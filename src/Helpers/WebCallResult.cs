using System;
using UnityEngine.Networking;

namespace Template.Helpers
{
    /// <summary>
    /// The outcome of one web call as CommManager hands it to an IReturnCommunication: the
    /// request's result, the response body (kept for protocol errors too, where it carries the
    /// server's error object) and the request's error text.
    /// </summary>
    [Serializable]
    public class WebCallResult
    {
        public UnityWebRequest.Result result;
        public string data;
        public string errorMsg;

        public WebCallResult() { }

        public WebCallResult(UnityWebRequest.Result result, string data, string errorMsg)
        {
            this.result = result;
            this.data = data;
            this.errorMsg = errorMsg;
        }
    }

    /// <summary>
    /// The outcome of a ping: success, or the error text of the failed request.
    /// </summary>
    [Serializable]
    public class PingResult
    {
        public bool pingSuccess;
        public string errorMsg;

        public PingResult() { }

        public PingResult(bool pingSuccess, string errorMsg = null)
        {
            this.pingSuccess = pingSuccess;
            this.errorMsg = errorMsg;
        }
    }
}
