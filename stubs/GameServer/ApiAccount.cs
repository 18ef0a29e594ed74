// Stand-in for the game server's account transfer API: the transfer id, its password, and the move to another device.
using System;

namespace GameServer
{
	public partial class Server
	{
		public string TransferId;		// made at the first /user/get_account
		public string TransferPass;		// null: none set, or spent by a transfer
		public int TransferPassValid;	// server time until which the password works

		void AddAccount()
		{
			Add("/user/get_account", GetAccount);
			Add("/user/set_password", SetPassword);
			Add("/user/transfer", Transfer, true);	// the new device is not signed in as this user
		}

		object GetAccount(Request req)
		{
			TransferId ??= Guid.NewGuid().ToString("N").Substring(0, 10).ToUpperInvariant();
			var r = Reply(Codes.OK);
			r["account"] = TransferId;
			r["pass_validtime"] = TransferPass == null ? 0 : TransferPassValid;
			return r;
		}

		// Form pass (4 or more characters): valid for a week.
		object SetPassword(Request req)
		{
			string pass = req.Get("pass");
			if (TransferId == null || pass == null || pass.Length < 4) return Reply(Codes.ERR_DATA_MISMATCH);
			TransferPass = pass;
			TransferPassValid = Now + 7 * 24 * 3600;
			return WithKey(Reply(Codes.OK), "pass_validtime", TransferPassValid);
		}

		// Form id, pass, uuid: with the right id and a valid password the account moves; the password is spent and the old session ends.
		object Transfer(Request req)
		{
			if (TransferPass == null || Now >= TransferPassValid || req.Get("id") != TransferId || req.Get("pass") != TransferPass || string.IsNullOrEmpty(req.Get("uuid")))
				return Reply(Codes.ERR_NOT_FOUND);
			TransferPass = null;
			Session = null;
			return Reply(Codes.OK);
		}
	}
}
