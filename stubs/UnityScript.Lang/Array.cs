// Stand-in for UnityScript's runtime library (UnityScript.Lang): its dynamic Array and the length helper for built-in arrays.
using System;
using System.Collections;

namespace UnityScript.Lang
{
	public class Array : CollectionBase
	{
		public Array() { }
		// n empty slots
		public Array(int n) { for (int i = 0; i < n; i++) InnerList.Add(null); }
		public object this[int index] { get { return InnerList[index]; } set { InnerList[index] = value; } }
		public int length { get { return Count; } }
		public void Add(object value) { InnerList.Add(value); }
		// a typed built-in array with the same items
		public System.Array ToBuiltin(Type type)
		{
			System.Array a = System.Array.CreateInstance(type, Count);
			for (int i = 0; i < Count; i++) a.SetValue(InnerList[i], i);
			return a;
		}
	}

	public static class Extensions
	{
		public static int get_length(System.Array a) { return a.Length; }
	}
}
