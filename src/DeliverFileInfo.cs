// A file of the server's file list, by its path "folder/name".
public class DeliverFileInfo
{
	public string path;
}
