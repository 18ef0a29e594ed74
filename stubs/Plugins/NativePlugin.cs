// Stand-in for the device plugin (NativePlugin): device UUID, documents folder read/write, network state.
using System;
using System.IO;
using System.Net.NetworkInformation;
using UnityEngine;

public static class NativePlugin
{
	const string UuidFile = "uuid.txt";

	// The device UUID, made once with Guid.NewGuid and kept in the documents folder; a new folder is a new device.
	public static void GetUUID(bool issue, Action<bool, string> callback)
	{
		string id;
		try {
			string path = DocPath(UuidFile);
			id = File.Exists(path) ? File.ReadAllText(path).Trim() : null;
			if (string.IsNullOrEmpty(id)) {
				id = Guid.NewGuid().ToString();
				WriteBinary(path, System.Text.Encoding.UTF8.GetBytes(id));
			}
		} catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException) {
			callback?.Invoke(false, e.Message);
			return;
		}
		callback?.Invoke(true, id);
	}

	// null when the file is missing or unreadable
	public static byte[] ReadBinary(string path)
	{
		try {
			return File.ReadAllBytes(DocPath(path));
		} catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) {
			return null;
		}
	}

	public static void WriteBinary(string path, byte[] data)
	{
		path = DocPath(path);
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllBytes(path, data);
	}

	public static string getNetworkState()
	{
		return NetworkInterface.GetIsNetworkAvailable() ? "wifi" : "none";
	}

	// Relative paths are in the documents folder; absolute ones are kept.
	static string DocPath(string path)
	{
		return Path.Combine(EngineDriver.DocumentsPath ?? "", path);
	}
}
