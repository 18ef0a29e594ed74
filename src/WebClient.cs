// A finished single-file download (ServerProvider.downloadFile): the file asked for, and its bytes or the error.
public class WebClient
{
	public DeliverFileInfo info;
	public string error;		// null when it worked
	public byte[] bytes;

	public WebClient(DeliverFileInfo fileInfo, string err, byte[] data)
	{
		info = fileInfo;
		error = err;
		bytes = data;
	}
}
