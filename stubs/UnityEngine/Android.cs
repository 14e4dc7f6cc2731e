// Stand-in for Unity's Java bridge: Java class names reach the C# stand-ins of the same full name (stubs/Android).
using System;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message, Exception inner) : base(message, inner) { }
    }

    public class AndroidJavaObject : IDisposable
    {
        internal object instance;
        internal Type type;

        protected AndroidJavaObject() { }

        public AndroidJavaObject(string className, params object[] args)
        {
            type = FindClass(className);
            instance = Activator.CreateInstance(type, Unwrap(args));
        }

        internal static AndroidJavaObject Wrap(object o) => o == null ? null : o as AndroidJavaObject ?? new AndroidJavaObject { instance = o, type = o.GetType() };

        /// <summary>A `$` in a Java name is a nested class.</summary>
        internal static Type FindClass(string className)
        {
            string name = className.Replace('$', '+');
            Type t = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(x => x != null);
            if (t == null) throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className, null);
            return t;
        }

        private static object[] Unwrap(object[] args) => args.Select(a => a is AndroidJavaObject o ? o.instance : a).ToArray();

        private object Invoke(string methodName, bool isStatic, object[] args)
        {
            BindingFlags flags = BindingFlags.Public | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
            // Overloads are told apart only by argument count here; Unity picks the Java method
            // whose signature fits the argument types.
            MethodInfo m = type.GetMethods(flags).FirstOrDefault(x => x.Name == methodName && x.GetParameters().Length == args.Length);
            if (m == null) throw new AndroidJavaException("java.lang.NoSuchMethodError: " + methodName, null);
            try
            {
                return m.Invoke(isStatic ? null : instance, Unwrap(args));
            }
            catch (TargetInvocationException e)
            {
                throw new AndroidJavaException(e.InnerException.GetType().Name + ": " + e.InnerException.Message, e.InnerException);
            }
        }

        private static R Convert<R>(object result) =>
            typeof(R) == typeof(AndroidJavaObject) ? (R)(object)Wrap(result) : (R)result;

        public void Call(string methodName, params object[] args) => Invoke(methodName, false, args);
        public R Call<R>(string methodName, params object[] args) => Convert<R>(Invoke(methodName, false, args));
        public void CallStatic(string methodName, params object[] args) => Invoke(methodName, true, args);
        public R CallStatic<R>(string methodName, params object[] args) => Convert<R>(Invoke(methodName, true, args));

        private object Read(string fieldName, bool isStatic)
        {
            BindingFlags flags = BindingFlags.Public | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
            MemberInfo member = type.GetMember(fieldName, flags).FirstOrDefault();
            if (member is FieldInfo f) return f.GetValue(isStatic ? null : instance);
            if (member is PropertyInfo p) return p.GetValue(isStatic ? null : instance);
            throw new AndroidJavaException("java.lang.NoSuchFieldError: " + fieldName, null);
        }

        public R Get<R>(string fieldName) => Convert<R>(Read(fieldName, false));
        public R GetStatic<R>(string fieldName) => Convert<R>(Read(fieldName, true));

        /// <summary>
        /// Releases nothing in this stub; Unity frees its reference to the Java object here.
        /// </summary>
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
            type = FindClass(className);
        }
    }

    /// <summary>Implements a Java interface: the Java side calls its methods by name, maybe from another thread.</summary>
    public class AndroidJavaProxy
    {
        /// <summary>
        /// The interface name is ignored in this stub; Unity uses it to make the Java side of the
        /// proxy.
        /// </summary>
        public AndroidJavaProxy(string javaInterface) { }

        public virtual AndroidJavaObject Invoke(string methodName, object[] args)
        {
            MethodInfo m = GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(x => x.Name == methodName && x.GetParameters().Length == args.Length);
            if (m == null) throw new AndroidJavaException("java.lang.NoSuchMethodError: " + methodName, null);
            return AndroidJavaObject.Wrap(m.Invoke(this, args));
        }
    }

    public static class AndroidJNI
    {
        /// <summary>
        /// Attaches nothing and always gives 0 here; Unity attaches the calling thread to the Java
        /// VM.
        /// </summary>
        public static int AttachCurrentThread() => 0;
    }
}
