using System;

// A typed weak reference: Target is null once the object is gone (or destroyed, for a Unity object).
public class WeakReferenceGeneric<T> where T : class
{
	WeakReference _ref;

	public WeakReferenceGeneric(T target) { _ref = new WeakReference(target); }

	public T Target
	{
		get
		{
			T t = _ref.Target as T;
			UnityEngine.Object o = t as UnityEngine.Object;
			return (o is object && o == null) ? null : t;
		}
	}
}
