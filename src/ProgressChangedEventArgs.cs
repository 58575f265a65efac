/*
 * Carries a snapshot of an in-flight request's progress. It holds byte counts sent and received
 * against their totals, a whole-number percentage and an opaque caller token. Instances are plain
 * mutable holders: either set the properties after the parameterless constructor or pass all six
 * values to the full one. Nothing here derives the percentage from the counts, so the code raising
 * the event must keep the fields consistent. The class sits in the global namespace, so no using
 * directive is needed to reach it.
 */
using System;
using System.Linq;

/// <summary>
/// An event argument class that reports
/// the progress of a request.
/// </summary>
public class ProgressChangedEventArgs : EventArgs
{
    /// <summary>
    /// Gets or sets the amount of bytes received so far.
    /// </summary>
    /// <value>
    /// The bytes received.
    /// </value>
    public long BytesReceived { get; set; }

    /// <summary>
    /// Gets or sets the amount of bytes sent so far.
    /// </summary>
    /// <value>
    /// The bytes sent.
    /// </value>
    public long BytesSent { get; set; }

    /// <summary>
    /// Gets or sets the how large in bytes that the data that we will get back from the request.
    /// </summary>
    /// <value>
    /// The total bytes to be received.
    /// </value>
    public long TotalBytesToReceive { get; set; }

    /// <summary>
    /// Gets or sets the how large in bytes that the data that we will be sending is.
    /// </summary>
    /// <value>
    /// The total bytes to send.
    /// </value>
    public long TotalBytesToSend { get; set; }

    /// <summary>
    /// Gets or sets a value between 0 and 100 representing the percentage
    /// of the request that is complete.
    /// </summary>
    /// <value>
    /// The progress percentage.
    /// </value>
    public int ProgressPercentage { get; set; }

    /// <summary>
    /// Gets or sets the user token.
    /// </summary>
    /// <value>
    /// The user token.
    /// </value>
    public object UserState { get; set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="ProgressChangedEventArgs"/> class.
    /// </summary>
    public ProgressChangedEventArgs()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ProgressChangedEventArgs" /> class.
    /// </summary>
    /// <param name="bytesReceived">The bytes received.</param>
    /// <param name="bytesSent">The bytes sent.</param>
    /// <param name="totalBytesToReceived">The total bytes to receive.</param>
    /// <param name="totalBytesToSend">The total bytes to send.</param>
    /// <param name="progressPercentage">The progress percentage.</param>
    /// <param name="userState">User state.</param>
    public ProgressChangedEventArgs(long bytesReceived, long bytesSent, long totalBytesToReceived, long totalBytesToSend, int progressPercentage, object userState)
    {
        // Values are stored exactly as passed, with no check of one against another. For a
        // 2048-byte transfer with 512 bytes received, the caller itself computes 512 * 100 / 2048
        // = 25 for progressPercentage.
        BytesReceived = bytesReceived;
        BytesSent = bytesSent;
        TotalBytesToReceive = totalBytesToReceived;
        TotalBytesToSend = totalBytesToSend;
        ProgressPercentage = progressPercentage;
        UserState = userState;
    }    
}
