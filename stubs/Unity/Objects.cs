// Stand-in for Unity's UnityEngine object model (Object, GameObject, components, ScriptableObject, Debug, Application): plain objects, no engine.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace UnityEngine {
	public enum HideFlags { NotEditable = 8, HideAndDontSave = 61 }

	public class Object {
		internal bool destroyed;
		public string name { get; set; } = "";
		public HideFlags hideFlags { get; set; }
		// Marks the object destroyed; from then on it compares equal to null.
		public static void DestroyImmediate(Object obj){ if((object)obj != null) obj.destroyed = true; }
		public static T Instantiate<T>(T original) where T : Object {
			if(original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			// For a GameObject this shallow copy shares the component list and transform with the
			// original, unlike Unity, which clones the components as well.
			T copy = (T)original.Clone();
			copy.name = original.name + "(Clone)";
			return copy;
		}
		internal virtual Object Clone(){ return (Object)MemberwiseClone(); }
		// Calls a parameterless instance method of any access level by name, as the editor does for its message methods.
		internal void Call(string method){
			for(Type t = GetType(); t != null; t = t.BaseType){
				MethodInfo m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				if(m == null) continue;
				try { m.Invoke(this, null); } catch(TargetInvocationException e){ ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
				return;
			}
		}
		static bool Dead(Object o){ return (object)o == null || o.destroyed; }
		public static bool operator ==(Object x, Object y){ bool a = Dead(x), b = Dead(y); return a || b ? a && b : ReferenceEquals(x, y); }
		public static bool operator !=(Object x, Object y){ return !(x == y); }
		public static implicit operator bool(Object o){ return !Dead(o); }
		public override bool Equals(object o){ return ReferenceEquals(this, o); }
		public override int GetHashCode(){ return RuntimeHelpers.GetHashCode(this); }
		public override string ToString(){ return name + " (" + GetType().FullName + ")"; }
	}

	public sealed class GameObject : Object {
		readonly List<Component> components = new List<Component>();
		public GameObject(string name){ this.name = name; transform = AddComponent<Transform>(); }
		public Transform transform { get; }
		public T AddComponent<T>() where T : Component {
			T c = (T)Activator.CreateInstance(typeof(T), true);
			c.gameObject = this;
			components.Add(c);
			return c;
		}
		public T GetComponent<T>(){
			foreach(Component c in components) if(c is T t && !c.destroyed) return t;
			return default(T);
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
	}

	public sealed class Transform : Component {
		internal Transform(){}
		public Vector3 position { get; set; }
		public Quaternion rotation { get; set; } = Quaternion.identity;
		internal Vector3 localScale { get; set; } = new Vector3(1f, 1f, 1f);
		public Matrix4x4 localToWorldMatrix { get { return Matrix4x4.TRS(position, rotation, localScale); } }
		public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }
	}

	public class Renderer : Component {
		public Material[] sharedMaterials { get; set; } = new Material[0];
	}

	public class MeshRenderer : Renderer {}

	public class SkinnedMeshRenderer : Renderer {
		public Mesh sharedMesh { get; set; }
	}

	public sealed class MeshFilter : Component {
		public Mesh sharedMesh { get; set; }
	}

	// Perspective camera: vertical field of view in degrees; the pixel size is the view it renders into.
	public sealed class Camera : Component {
		internal Camera(){}
		internal float fieldOfView { get; set; } = 60f;
		internal int pixelWidth { get; set; } = 1;
		internal int pixelHeight { get; set; } = 1;
		internal float aspect { get { return pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f; } }
	}

	public class ScriptableObject : Object {
		public static T CreateInstance<T>() where T : ScriptableObject {
			T o = (T)Activator.CreateInstance(typeof(T), true);
			// Unity calls Awake before OnEnable, while this stub calls only OnEnable.
			o.Call("OnEnable");
			return o;
		}
	}

	public static class Debug {
		/// <summary>
		/// Log and LogWarning print the same way here, with no level marked.
		/// </summary>
		public static void Log(object message){ Console.Error.WriteLine(message); }
		public static void LogWarning(object message){ Console.Error.WriteLine(message); }
	}

	public static class Application {
		/// <summary>
		/// Prints the address to standard output instead of opening it as Unity does.
		/// </summary>
		public static void OpenURL(string url){ Console.WriteLine(url); }
	}
}
