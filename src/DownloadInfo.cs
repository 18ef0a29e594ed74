// A download requested from the provider: the file it fetches.
public class DownloadInfo
{
	public DeliverFileInfo info;
}
