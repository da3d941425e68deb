using System;
using System.Collections.Generic;
using UnityEngine;

namespace QuabeRex
{
	/// <summary>
	/// The one live component of a type for classes that are not a Singleton: Get finds the one in
	/// the scene, or makes an object named after the type that carries it and outlives scene changes.
	/// </summary>
	public static class SingleObject
	{
		private static readonly Dictionary<Type, Component> _objects = new Dictionary<Type, Component>();

		public static T Get<T>() where T : Component
		{
			Component obj;
			if (_objects.TryGetValue(typeof(T), out obj) && obj != null)
			{
				return (T)obj;
			}
			T found = UnityEngine.Object.FindObjectOfType<T>();
			if (found == null)
			{
				GameObject go = new GameObject(typeof(T).Name);
				UnityEngine.Object.DontDestroyOnLoad(go);
				found = go.AddComponent<T>();
			}
			_objects[typeof(T)] = found;
			return found;
		}
	}
}
