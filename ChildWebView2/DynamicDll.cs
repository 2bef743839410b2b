/*
 * Loads a type from an assembly file path and keeps one instance per assembly and type, so
 * repeated field sets and method calls reach the same object. Both public members get that
 * instance through GetObject, then look up the member by name among public and non-public,
 * instance and static members.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace ChildWebView2 {
	/// <summary>
	/// SubSet用 DLLの動的呼び出し: dll と type ごとに1つのオブジェクトを保持する
	/// </summary>
	public class DynamicDll {
		private Dictionary<string, object> objects = new Dictionary<string, object>();

		private object GetObject(string dll, string type) {
			// The newline between the two parts keeps a path and a type name from running together
			// into another pair's key.
			string key = dll + "\n" + type;
			object obj;
			if (!objects.TryGetValue(key, out obj)) {
				// The type needs a parameterless constructor. GetType with true throws when the
				// name is not found in the assembly.
				obj = Activator.CreateInstance(Assembly.LoadFrom(dll).GetType(type, true));
				objects.Add(key, obj);
			}
			return obj;
		}

		/// <summary>
		/// フィールドに値を設定する
		/// </summary>
		public void Field(string dll, string type, string field, object value) {
			object obj = GetObject(dll, type);
			obj.GetType().GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).SetValue(obj, value);
		}

		/// <summary>
		/// メソッドを呼び出す
		/// </summary>
		public void Method(string dll, string type, string method, object[] args) {
			object obj = GetObject(dll, type);
			obj.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).Invoke(obj, args);
		}
	}
}
