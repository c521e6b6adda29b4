// Stand-in for the Unity engine: game objects, their components, and copying them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		// Copies a GameObject with its children and components. A field of a copied component that
		// points into the original's hierarchy points to the copy. The copy is a live scene object.
		public static Object Instantiate(Object original)
		{
			Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
			GameObject copy = ((GameObject)original).Copy(copies);
			foreach (Object part in copies.Values)
			{
				foreach (FieldInfo field in part.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (field.GetValue(part) is Object value && copies.TryGetValue(value, out Object mapped))
					{
						field.SetValue(part, mapped);
					}
				}
			}
			return copy;
		}
	}

	public class GameObject : Object
	{
		public string tag;
		public int layer;
		public readonly Transform transform;
		// A prefab stays out of the scene: it gets no messages, is not found by tag and is not hit by rays.
		public readonly bool prefab;
		internal readonly List<Component> components = new List<Component>();
		internal BoxCollider collider;

		public GameObject(bool prefab = false)
		{
			this.prefab = prefab;
			transform = AddComponent<Transform>();
			if (!prefab)
			{
				Engine.live.Add(this);
			}
		}

		public Renderer renderer => components.OfType<Renderer>().FirstOrDefault();

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return Engine.live.Where(obj => obj.tag == tag).ToArray();
		}

		// Sends Awake to a new script on a live object.
		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T();
			Attach(component);
			if (!prefab && component is MonoBehaviour script)
			{
				script.Send("Awake");
			}
			return component;
		}

		void Attach(Component component)
		{
			component.gameObject = this;
			components.Add(component);
			if (component is BoxCollider box)
			{
				collider = box;
			}
		}

		internal GameObject Copy(Dictionary<Object, Object> copies)
		{
			GameObject copy = new GameObject { tag = tag, layer = layer };
			copies[this] = copy;
			copies[transform] = copy.transform;
			copy.transform.position = transform.position;
			copy.transform.localRotation = transform.localRotation;
			foreach (Component part in components.Where(part => part != transform))
			{
				Component clone = part.Clone();
				copy.Attach(clone);
				copies[part] = clone;
			}
			foreach (Transform child in transform.children)
			{
				child.gameObject.Copy(copies).transform.parent = copy.transform;
			}
			return copy;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;

		internal Component Clone() => (Component)MemberwiseClone();
	}

	public class Transform : Component
	{
		public Vector3 position;
		public Quaternion localRotation;
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();

		public Transform parent
		{
			get => parentTransform;
			set
			{
				parentTransform?.children.Remove(this);
				parentTransform = value;
				value?.children.Add(this);
			}
		}
	}

	public class MonoBehaviour : Component
	{
		internal bool started;

		// Messages go by name to the script's own methods, private ones included; a script without
		// the method gets nothing.
		internal void Send(string message)
		{
			MethodInfo method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			method?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
		}
	}

	public class Renderer : Component
	{
		public Material material;
	}

	public class Material : Object
	{
	}

	// A 1x1x1 box centred on its object's position.
	public class BoxCollider : Component
	{
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName)
		{
		}
	}
}
