/*
 * Flattens the server's folder map into one set of "folder/name" strings that isServerFileExists
 * checks by the same key form, and writes downloaded bytes under a "data" folder of the documents
 * path, which saveFile sets up itself if updateDataFilePath was never called.
 */
using System.Collections.Generic;
using System.IO;

// The server's file list ("files": {folder: [names]}) and the local folder downloaded files are kept in.
public class daFile
{
	public HashSet<string> serverFiles = new HashSet<string>();	// "folder/name"
	public string fileListHash;
	public string dataPath;

	public void updateDataFilePath() { dataPath = Path.Combine(FileLoader.GetDocumentsPath(), "data"); }

	public void processServerBundleFileList(Dictionary<string, object> result, string hash)
	{
		HashSet<string> files = new HashSet<string>();
		Dictionary<string, object> folders = result["files"] as Dictionary<string, object>;
		if (folders != null)
			foreach (KeyValuePair<string, object> kv in folders)
				if (kv.Value is List<object> names) foreach (object n in names) files.Add(kv.Key + "/" + n);
		// A fresh set replaces the old one, so files of a folder missing from this reply are
		// dropped, and a folder whose value is not a list adds none.
		serverFiles = files;
		fileListHash = hash;
	}

	public bool isServerFileExists(string folder, string name) { return serverFiles.Contains(folder + "/" + name); }

	public void saveFile(DeliverFileInfo info, byte[] data)
	{
		if (dataPath == null) updateDataFilePath();
		NativePlugin.WriteBinary(Path.Combine(dataPath, info.path), data);
	}
}
