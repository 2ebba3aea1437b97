// Stand-in for the engine's Java bridge (AndroidJavaObject / AndroidJavaClass): reflection onto the C# class whose full name is the Java class name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class AndroidJavaException : Exception
    {
        internal AndroidJavaException(string message, Exception inner = null) : base(message, inner) { }
    }

    public class AndroidJavaObject : IDisposable
    {
        internal readonly Type m_Type;
        internal readonly object m_Instance; // null for class (static) access

        public AndroidJavaObject(string className, params object[] args)
        {
            m_Type = FindClass(className);
            m_Instance = Invoke(m_Type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic), null, "<init>", args);
        }

        internal AndroidJavaObject(Type type, object instance) { m_Type = type; m_Instance = instance; }

        public void Call(string methodName, params object[] args) => CallMethod(methodName, false, args);
        public T Call<T>(string methodName, params object[] args) => Convert<T>(CallMethod(methodName, false, args));
        public T CallStatic<T>(string methodName, params object[] args) => Convert<T>(CallMethod(methodName, true, args));

        /// <summary>
        /// Falls back to a C# property when no field has the name, whereas Unity's Get reads Java
        /// fields only.
        /// </summary>
        public T Get<T>(string fieldName) => Convert<T>(Member(fieldName, false, null, false));
        public T GetStatic<T>(string fieldName) => Convert<T>(Member(fieldName, true, null, false));

        /// <summary>
        /// Does nothing here, while Unity's Dispose releases the reference held on the Java side.
        /// </summary>
        public void Dispose() { }

        object CallMethod(string name, bool isStatic, object[] args)
        {
            if (!isStatic && m_Instance == null) throw new AndroidJavaException("java.lang.NullPointerException: " + name + " called without an instance of " + m_Type.FullName);
            var flags = BindingFlags.Public | BindingFlags.NonPublic | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
            return Invoke(m_Type.GetMethods(flags).Where(m => m.Name == name), m_Instance, name, args);
        }

        // picks the method or constructor with this argument count whose parameters take the arguments
        object Invoke(IEnumerable<MethodBase> candidates, object target, string name, object[] args)
        {
            args = (args ?? new object[0]).Select(Unwrap).ToArray();
            foreach (var m in candidates)
            {
                var ps = m.GetParameters();
                if (ps.Length != args.Length) continue;
                var converted = new object[args.Length];
                bool ok = true;
                for (int i = 0; i < args.Length && ok; i++) ok = TryArg(args[i], ps[i].ParameterType, out converted[i]);
                if (!ok) continue;
                try { return m is ConstructorInfo c ? c.Invoke(converted) : m.Invoke(target, converted); }
                catch (TargetInvocationException e)
                {
                    throw new AndroidJavaException(e.InnerException.GetType().FullName + ": " + e.InnerException.Message, e.InnerException);
                }
            }
            throw new AndroidJavaException("java.lang.NoSuchMethodError: no method '" + name + "' taking " + args.Length + " argument(s) in class " + m_Type.FullName);
        }

        static bool TryArg(object a, Type p, out object value)
        {
            value = a;
            if (a == null) return !p.IsValueType || Nullable.GetUnderlyingType(p) != null;
            if (p.IsInstanceOfType(a)) return true;
            // An argument is accepted whenever Convert.ChangeType can turn it into the parameter
            // type, so an int can bind a long, double or string parameter, whereas Unity picks the
            // Java method by a signature built from the C# argument types.
            try { value = System.Convert.ChangeType(a, p); return true; } catch { return false; }
        }

        object Member(string name, bool isStatic, object value, bool set)
        {
            var flags = BindingFlags.Public | BindingFlags.NonPublic | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
            var target = isStatic ? null : m_Instance;
            var f = m_Type.GetField(name, flags);
            if (f != null) { if (set) f.SetValue(target, value); return set ? null : f.GetValue(target); }
            var p = m_Type.GetProperty(name, flags);
            if (p != null) { if (set) p.SetValue(target, value); return set ? null : p.GetValue(target); }
            throw new AndroidJavaException("java.lang.NoSuchFieldError: no field '" + name + "' in class " + m_Type.FullName);
        }

        static object Unwrap(object o) => o is AndroidJavaObject j ? j.m_Instance : o;

        static T Convert<T>(object result)
        {
            if (typeof(T) == typeof(AndroidJavaObject))
                return result == null ? default : (T)(object)new AndroidJavaObject(result.GetType(), result);
            if (result == null) return default;
            if (result is T t) return t;
            return (T)System.Convert.ChangeType(result, typeof(T));
        }

        // ---- class lookup: loaded assemblies, then the not yet loaded *.dll beside the program ----
        static readonly Dictionary<string, Type> s_Classes = new Dictionary<string, Type>();
        static bool s_LoadedDlls;

        internal static Type FindClass(string className)
        {
            lock (s_Classes)
            {
                if (s_Classes.TryGetValue(className, out var known)) return known;
                Type type = Search(className);
                if (type == null && !s_LoadedDlls)
                {
                    s_LoadedDlls = true;
                    var loaded = new HashSet<string>(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name), StringComparer.OrdinalIgnoreCase);
                    foreach (var dll in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
                    {
                        if (loaded.Contains(Path.GetFileNameWithoutExtension(dll))) continue;
                        try { Assembly.LoadFrom(dll); } catch { }
                    }
                    type = Search(className);
                }
                if (type == null) throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
                return s_Classes[className] = type;
            }
        }

        static Type Search(string className)
        {
            // this engine's own load context first: a host may run several games side by side, one per context
            var own = System.Runtime.Loader.AssemblyLoadContext.GetLoadContext(typeof(AndroidJavaObject).Assembly);
            foreach (var asm in own.Assemblies.Concat(AppDomain.CurrentDomain.GetAssemblies()))
            {
                Type t = asm.GetType(className, false);
                if (t != null) return t;
            }
            return null;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(FindClass(className), null) { }
    }
}
