/*
 * Event data for a finished download, carrying its bytes.
 */
using System;

public class DownloadProgressCompletedEventArgs : EventArgs
{
    public byte[] DataArray { get; set; }
}
