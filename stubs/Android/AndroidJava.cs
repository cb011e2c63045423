// Stand-in for the Unity engine's Android Java bridge (AndroidJavaObject, AndroidJavaClass, AndroidJavaProxy, AndroidJNIHelper): inert, there is no Java VM; calls do nothing and return default values (an inert object for a Java object, "" for a string).
namespace UnityEngine
{
    /// <summary>A Java object; nothing is created, calls return default values (an inert object for a Java object, "" for a string).</summary>
    public class AndroidJavaObject
    {
        private readonly string m_ClassName;

        public AndroidJavaObject(string className, params object[] args)
        {
            m_ClassName = className;
        }

        public void Call(string methodName, params object[] args)
        {
        }

        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            return Inert<ReturnType>();
        }

        public void CallStatic(string methodName, params object[] args)
        {
        }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            return Inert<ReturnType>();
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            return Inert<FieldType>();
        }

        private static T Inert<T>()
        {
            if (typeof(T) == typeof(string))
            {
                return (T)(object)"";
            }
            if (typeof(AndroidJavaObject).IsAssignableFrom(typeof(T)))
            {
                return (T)(object)new AndroidJavaObject(typeof(T).Name);
            }
            return default(T);
        }
    }

    /// <summary>A Java class, for its static members.</summary>
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
            : base(className)
        {
        }
    }

    /// <summary>A C# implementation of a Java interface; Java never calls back here.</summary>
    public class AndroidJavaProxy
    {
        public readonly string javaInterface;

        public AndroidJavaProxy(string javaInterface)
        {
            this.javaInterface = javaInterface;
        }
    }

    public static class AndroidJNIHelper
    {
        public static bool debug { get; set; }
    }
}
