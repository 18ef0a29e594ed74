// Stand-in for the publisher's SDK (TalrorixPlugin): no sign-in; the player key suffix and the game, area and channel ids stay empty,
// GetTicket issues a random ticket with code 0 (success) and SubmitExtendData only logs.
using System;
using UnityEngine;

public static class TalrorixPlugin
{
	public enum ExtendDataType { ROLE_INFO_CHANGE }

	public static string PlayerPref = "";	// suffix of per-player PlayerPrefs keys
	public static string _selravikGameID = "";
	public static string _areaID = "";
	public static string _channelID = "";
	public static string Ticket;

	public static void SubmitExtendData(ExtendDataType type)
	{
		Debug.Log("TalrorixPlugin.SubmitExtendData " + type);
	}

	// Issues a ticket and answers code 0.
	public static void GetTicket(Action<int, string> callback)
	{
		Ticket = Guid.NewGuid().ToString("N");
		callback?.Invoke(0, Ticket);
	}
}
