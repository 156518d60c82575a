/*
 * Token and error payloads that UserDataManager serializes into its dummy login replies.
 */
using Template.Helpers;
using System;

namespace Template.Bullying
{
    [Serializable]
    public class TokenInfo
    {
        public string access_token;
    }

    [Serializable]
    public class ServerResponseError
    {
        public int status;
        public bool success;
        public string error;
    }
}
