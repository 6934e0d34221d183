/// <summary>
/// Download status codes: zero is ok, positive is downloading, and negatives mark the kinds of
/// failure.
/// </summary>
public static class DownloadState
{
	public const int DS_DOWNLOADING = 1;

	public const int DS_DOWNLOAD_FAIL = -1;

	public const int DS_WRITE_FILE_FAIL = -2;

	public const int DS_OK = 0;
}
