// Stand-in for the store's billing plugin (PurchasePlugin): no purchase completes by itself; only a test may set one.
using System.Collections.Generic;

public static class PurchasePlugin
{
	static readonly Dictionary<string, (string receipt, string signature)> Pending = new Dictionary<string, (string, string)>();

	// For tests only: a paid, unfinished transaction as the store would report it. Nothing in the game calls this.
	public static void SetPurchaseForTest(string transactionId, string receipt, string signature)
	{
		lock (Pending) Pending[transactionId] = (receipt, signature);
	}

	public static string GetReceipt(string transactionId)
	{
		lock (Pending) return Pending.TryGetValue(transactionId, out var p) ? p.receipt : null;
	}

	public static string GetSignature(string transactionId)
	{
		lock (Pending) return Pending.TryGetValue(transactionId, out var p) ? p.signature : null;
	}

	public static void FinishTransaction(string transactionId)
	{
		lock (Pending) Pending.Remove(transactionId);
	}
}
