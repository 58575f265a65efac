using System;
using System.Linq;

/// <summary>
/// An event argument class that reports
/// the result, Cancelled and Error properties
/// of a completed request.
/// </summary>
public class ProgressCompletedEventArgs : EventArgs
{
    /// <summary>
    /// Bytes that we've received.
    /// </summary>
    public byte[] Result { get; set; }

    /// <summary>
    /// Whether the async request was cancelled.
    /// </summary>
    public bool Cancelled { get; set; }

    /// <summary>
    /// If the async request failed, any errors that prevented it from completing.
    /// </summary>
    public Exception Error { get; set; }

    /// <summary>
    /// If the async request has a token, this returns its value when the completed event is fired.
    /// </summary>
    public object UserState { get; set; }
}
