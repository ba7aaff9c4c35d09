// Stand-in for the UnityScript runtime helpers (UnityScript.Lang.dll) that scripts compiled from
// UnityScript call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityScript.Lang
{
	/// <summary>UnityScript's dynamic array: a list of objects.</summary>
	public class Array : IEnumerable
	{
		readonly List<object> items;
		public Array(params object[] values) { items = new List<object>(values); }
		public static implicit operator Array(System.Array values) => new Array(values.Cast<object>().ToArray());
		public int length => items.Count;
		public object this[int index] { get => items[index]; set => items[index] = value; }
		public void Push(object value) => items.Add(value);
		public void Add(object value) => items.Add(value);
		public void RemoveAt(int index) => items.RemoveAt(index);
		public void Clear() => items.Clear();

		public System.Array ToBuiltin(Type type)
		{
			var result = System.Array.CreateInstance(type, items.Count);
			for (int i = 0; i < items.Count; i++) result.SetValue(items[i], i);
			return result;
		}

		public IEnumerator GetEnumerator() => items.ToList().GetEnumerator();
	}

	public static class UnityRuntimeServices
	{
		public static IEnumerator GetEnumerator(object o) => ((IEnumerable)o).GetEnumerator();
	}
}
