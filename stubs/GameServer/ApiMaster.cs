// Stand-in for the game server's master data API: the tables by name, the file list and the files.
namespace GameServer
{
	public partial class Server
	{
		void AddMaster()
		{
			Add("/master", MasterTable, true);
			Add("/data/files", r => FileList(null), true);
			Add("/data/tutorial_files", r => FileList("Tutorial"), true);
			Add("/data/file", r => Master.ReadFile(r.Get("path")), true);
		}

		// /master?name=&ver=: the table's keys plus "res"; always the current version of the table.
		object MasterTable(Request req)
		{
			if (!Master.Tables.TryGetValue(req.Get("name") ?? "", out var table)) return Reply(Codes.ERR_NOT_FOUND);
			var r = Reply(Codes.OK);
			foreach (var kv in table) r[kv.Key] = kv.Value;
			return r;
		}

		object FileList(string folder)
		{
			var r = Reply(Codes.OK);
			r["files"] = Master.Files(folder);
			return r;
		}
	}
}
