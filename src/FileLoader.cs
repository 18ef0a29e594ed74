using UnityEngine;

// Where the game keeps its own files.
public static class FileLoader
{
	public static string GetDocumentsPath() { return Application.persistentDataPath; }
}
