using System;
using Newtonsoft.Json.Linq;

/// <summary>
/// Built from a server response that must contain "message" and "code"; a missing key or
/// non-numeric code makes the constructor throw.
/// </summary>
public sealed class ServerException : Exception {
    private int _errorCode;

    public ServerException(JObject response) : base(response["message"].ToString()) {
        SetErrorCode((int)response["code"]);
    }

    public int GetErrorCode() {
        return _errorCode;
    }

    private void SetErrorCode(int code) {
        _errorCode = code;
    }

    public string GetMessageText() {
        return Message;
    }
}
