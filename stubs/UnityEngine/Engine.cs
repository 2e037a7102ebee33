// Stand-in for the Unity engine: the few engine types the game touches (log, screen size, game objects and components, cameras, shaders).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message)
		{
			Console.Error.WriteLine(message);
		}

		public static void LogWarning(object message)
		{
			Console.Error.WriteLine("warning: " + message);
		}
	}

	// The device screen: the portrait viewport at scale 1.
	public static class Screen
	{
		public static int width = 240;
		public static int height = 360;
	}

	public class GameObject
	{
		public string name;
		private readonly List<Component> components_ = new List<Component>();

		public GameObject(string name)
		{
			this.name = name;
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T c = new T();
			c.gameObject = this;
			components_.Add(c);
			return c;
		}

		public T GetComponent<T>() where T : Component
		{
			foreach (Component c in components_) {
				if (c is T) {
					return (T)c;
				}
			}
			return null;
		}
	}

	public class Component
	{
		public GameObject gameObject;
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	// The host creates the game's one subclass, calls Start() once and Update() each frame.
	public class MonoBehaviour : Behaviour
	{
	}

	public class Camera : Behaviour
	{
	}

	public class Shader
	{
		public string name;

		public static Shader Find(string name)
		{
			return new Shader { name = name };
		}
	}
}
