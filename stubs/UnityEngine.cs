// Stand-in for the Unity engine, not the engine itself: only what src/ and example/ call. It draws
// and plays nothing; it keeps the scene's objects, runs Start, Update and coroutines frame by frame,
// clones prefabs and times sounds, so that the game's scripts run from a console.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

    public class Object {
        public string name;

        /// <summary>
        /// Clones the whole hierarchy with its components' field values; references to objects
        /// inside the original point at the clone's own objects, others stay as they are.
        /// </summary>
        public static GameObject Instantiate( GameObject original, Transform parent ) {
            var map = new Dictionary<Object, Object>();
            GameObject copy = CloneTree( original, parent, map );
            foreach( Object o in map.Values ) {
                if( o is Component c && !( o is Transform ) ) Remap( c, map );
            }
            return copy;
        }

        static GameObject CloneTree( GameObject original, Transform parent, Dictionary<Object, Object> map ) {
            var copy = new GameObject( original.name );
            copy.SetActive( original.activeSelf );
            copy.transform.SetParent( parent );
            copy.transform.position = original.transform.position;
            copy.transform.localScale = original.transform.localScale;
            copy.transform.eulerAngles = original.transform.eulerAngles;
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach( Component c in original.components ) {
                if( c is Transform ) continue;
                // MemberwiseClone leaves arrays of colours, numbers and other non-Object values
                // shared between the clone and the original. Unity gives a clone its own copies of
                // serialized fields.
                var cc = (Component)c.MemberwiseClone();
                cc.gameObject = copy;
                if( cc is MonoBehaviour mb ) mb.started = false;
                copy.components.Add( cc );
                map[c] = cc;
            }
            for( int i = 0; i < original.transform.childCount; ++i ) {
                CloneTree( original.transform.GetChild( i ).gameObject, copy.transform, map );
            }
            return copy;
        }

        static void Remap( Component target, Dictionary<Object, Object> map ) {
            for( System.Type t = target.GetType(); t != typeof( Component ); t = t.BaseType ) {
                foreach( FieldInfo f in t.GetFields( BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly ) ) {
                    object value = f.GetValue( target );
                    if( value is Object o && map.TryGetValue( o, out Object mapped ) ) {
                        f.SetValue( target, mapped );
                    } else if( value is Object[] array ) {
                        // Clone keeps the array's element type.
                        var copy = (Object[])array.Clone();
                        for( int i = 0; i < copy.Length; ++i ) {
                            if( copy[i] != null && map.TryGetValue( copy[i], out Object m ) ) copy[i] = m;
                        }
                        f.SetValue( target, copy );
                    }
                }
            }
        }
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
    }

    public class MonoBehaviour : Component {
        internal bool started;

        public void StartCoroutine( IEnumerator routine ) {
            // Here the routine runs whether or not the object is active, and it keeps running
            // after deactivation. Unity refuses to start a coroutine on an inactive object and
            // stops its coroutines when the object is deactivated.
            PlayerLoop.Resume( routine );
        }

        internal void Call( string method ) {
            GetType().GetMethod( method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic )?.Invoke( this, null );
        }
    }

    public class GameObject : Object {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;

        public GameObject( string name ) {
            this.name = name;
            transform = AddComponent<Transform>();
            all.Add( this );
        }

        public void SetActive( bool value ) {
            activeSelf = value;
        }

        internal bool activeInHierarchy => activeSelf && ( transform.parent == null || transform.parent.gameObject.activeInHierarchy );

        public T AddComponent<T>() where T : Component, new() {
            var c = new T();
            c.gameObject = this;
            components.Add( c );
            return c;
        }

        public T GetComponent<T>() {
            foreach( Component c in components ) {
                if( c is T t ) return t;
            }
            return default;
        }

        /// <summary>Components of active objects, this one and below, in hierarchy order.</summary>
        public T[] GetComponentsInChildren<T>() {
            var found = new List<T>();
            Collect( found );
            return found.ToArray();
        }

        void Collect<T>( List<T> found ) {
            if( !activeSelf ) return;
            foreach( Component c in components ) {
                if( c is T t ) found.Add( t );
            }
            for( int i = 0; i < transform.childCount; ++i ) {
                transform.GetChild( i ).gameObject.Collect( found );
            }
        }

        /// <summary>Finds a root object by a path of the form "/Name".</summary>
        public static GameObject Find( string path ) {
            // Inactive objects are found too; Unity's GameObject.Find returns only active ones.
            return all.Find( g => g.transform.parent == null && "/" + g.name == path );
        }
    }

    public class Transform : Component {
        public Vector3 position;
        public Vector3 localScale = new Vector3( 1f, 1f, 1f );
        public Vector3 eulerAngles;
        Transform parentTransform;
        readonly List<Transform> children = new List<Transform>();

        public Transform parent => parentTransform;
        public int childCount => children.Count;

        public Transform GetChild( int index ) {
            return children[index];
        }

        public void SetParent( Transform newParent ) {
            parentTransform?.children.Remove( this );
            parentTransform = newParent;
            newParent?.children.Add( this );
        }

        public void Rotate( Vector3 eulers ) {
            eulerAngles += eulers;
        }
    }

    /// <summary>
    /// The frame loop that the host drives: Start once before a behaviour's first Update, then
    /// Update every frame, then the coroutines whose wait has passed.
    /// </summary>
    public static class PlayerLoop {
        internal static double clock;
        static readonly List<(IEnumerator routine, double wake)> waiting = new List<(IEnumerator, double)>();

        /// <summary>Coroutines that have not finished yet.</summary>
        public static int Coroutines => waiting.Count;

        /// <summary>Empties the scene, as loading a new scene does.</summary>
        public static void Clear() {
            GameObject.all.Clear();
            waiting.Clear();
            clock = 0;
            Time.deltaTime = 0f;
        }

        /// <summary>
        /// Only Start and Update are called here; Unity also calls Awake, OnEnable and LateUpdate,
        /// among others. A coroutine that yields null or a zero wait inside Start or Update resumes
        /// later in this same frame, whereas Unity resumes it in the next frame.
        /// </summary>
        public static void Frame( float seconds ) {
            Time.deltaTime = seconds;
            clock += seconds;
            var behaviours = new List<MonoBehaviour>();
            foreach( GameObject g in GameObject.all ) {
                foreach( Component c in g.components ) {
                    if( c is MonoBehaviour b ) behaviours.Add( b );
                }
            }
            foreach( MonoBehaviour b in behaviours ) {
                if( !b.started && b.gameObject.activeInHierarchy ) {
                    b.started = true;
                    b.Call( "Start" );
                }
            }
            foreach( MonoBehaviour b in behaviours ) {
                if( b.started && b.gameObject.activeInHierarchy ) b.Call( "Update" );
            }
            foreach( var w in waiting.ToArray() ) {
                if( w.wake <= clock ) {
                    waiting.Remove( w );
                    Resume( w.routine );
                }
            }
        }

        // Runs a coroutine up to its next yield and notes when it may go on.
        internal static void Resume( IEnumerator routine ) {
            if( !routine.MoveNext() ) return;
            double wait = routine.Current is WaitForSeconds w ? w.seconds : 0;
            waiting.Add( ( routine, clock + wait ) );
        }
    }

    public class WaitForSeconds {
        public readonly float seconds;

        public WaitForSeconds( float seconds ) {
            this.seconds = seconds;
        }
    }

    public static class Time {
        public static float deltaTime { get; internal set; }
    }

    public static class Random {
        static readonly System.Random generator = new System.Random();

        /// <summary>A float from min to max, both ends included.</summary>
        public static float Range( float min, float max ) {
            return min + (float)( generator.Next( int.MaxValue ) / (double)( int.MaxValue - 1 ) ) * ( max - min );
        }

        /// <summary>An int from min up to but not including max.</summary>
        public static int Range( int min, int max ) {
            return generator.Next( min, max );
        }
    }

    public static class Mathf {
        public static float Abs( float f ) => System.Math.Abs( f );
        public static float Min( float a, float b ) => System.Math.Min( a, b );
    }

    public static class Debug {
        public static void LogWarning( object message ) {
            System.Console.Error.WriteLine( message );
        }
    }

    public struct Color {
        public float r, g, b, a;

        public Color( float r, float g, float b, float a = 1f ) {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public struct Vector3 {
        public float x, y, z;

        public Vector3( float x, float y, float z ) {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +( Vector3 a, Vector3 b ) => new Vector3( a.x + b.x, a.y + b.y, a.z + b.z );
    }

    public class Sprite : Object {
    }

    public class SpriteRenderer : Component {
        public Sprite sprite;
        public Color color = new Color( 1f, 1f, 1f );
    }

    public class Animator : Component {
        public float speed = 1f;
        public string state;
        public float time;
        Dictionary<string, float> floats;

        public void Play( string stateName, int layer, float normalizedTime ) {
            state = stateName;
            time = normalizedTime;
        }

        public void SetFloat( string name, float value ) {
            // Made on first use, so clones never share the prefab's table.
            ( floats ??= new Dictionary<string, float>() )[name] = value;
        }

        public float GetFloat( string name ) {
            return floats != null && floats.TryGetValue( name, out float value ) ? value : 0f;
        }
    }

    public class AudioClip : Object {
        public float length;

        public AudioClip( string name, float length ) {
            this.name = name;
            this.length = length;
        }
    }

    /// <summary>Plays nothing; it only knows when its clip would be playing.</summary>
    public class AudioSource : Component {
        public AudioClip clip;
        public float pitch = 1f;
        double from = double.MaxValue;
        double to;

        public bool isPlaying => clip != null && PlayerLoop.clock >= from && PlayerLoop.clock < to;

        public void Play() {
            PlayDelayed( 0f );
        }

        public void PlayDelayed( float delay ) {
            from = PlayerLoop.clock + delay;
            to = from + clip.length / pitch;
        }
    }
}
