using System;
using UnityEngine;

public static class JsonHelper
{
	// The items of a top-level JSON array, which JsonUtility reads only as a field of an object.
	public static T[] getJsonArray<T>(string json)
	{
		Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>>("{\"array\":" + json + "}");
		return wrapper.array;
	}

	[Serializable]
	public class Wrapper<T>
	{
		public T[] array;
	}
}
