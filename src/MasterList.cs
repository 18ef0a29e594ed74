using System;

// Master records kept in arrays sorted by id and found by binary search.
public static class MasterList
{
	public static void Sort<T>(T[] list, Func<T, int> id)
	{
		if (list != null) Array.Sort(list, (a, b) => id(a).CompareTo(id(b)));
	}

	public static T Find<T>(T[] list, Func<T, int> id, int key) where T : class
	{
		if (list == null) return null;
		int lo = 0, hi = list.Length - 1;
		while (lo <= hi)
		{
			int mid = (lo + hi) / 2, k = id(list[mid]);
			if (k == key) return list[mid];
			if (k < key) lo = mid + 1; else hi = mid - 1;
		}
		return null;
	}
}
