// Stand-in for Unity's AndroidJavaClass and AndroidJavaObject. There is no Java VM here: every call
// is logged through Debug.Log, a call whose result is a Java object returns a new stand-in object
// named after the call, and any other result is the type's default.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        /// <summary>The Java class name, or for a returned object the call that returned it.</summary>
        protected readonly string javaName;

        /// <summary>
        /// The quiet argument is ignored, and this constructor is not public, unlike Unity's public
        /// AndroidJavaObject(string className, params object[] args), which creates a Java
        /// instance; here code can get an object only from AndroidJavaClass or from a call's
        /// result.
        /// </summary>
        private protected AndroidJavaObject(string javaName, bool quiet)
        {
            this.javaName = javaName;
        }

        public void Call(string methodName, params object[] args)
        {
            Log(methodName, args);
        }

        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            return Result<ReturnType>(Log(methodName, args));
        }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            return Result<ReturnType>(Log(methodName, args));
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            string call = javaName + "." + fieldName;
            Debug.Log("AndroidJavaObject: " + call);
            return Result<FieldType>(call);
        }

        private string Log(string methodName, object[] args)
        {
            string call = javaName + "." + methodName + "(" + Format(args) + ")";
            Debug.Log("AndroidJavaObject: " + call);
            return call;
        }

        private static T Result<T>(string call)
        {
            if (typeof(T) == typeof(AndroidJavaObject))
            {
                return (T)(object)new AndroidJavaObject(call, true);
            }
            if (typeof(T) == typeof(AndroidJavaClass))
            {
                return (T)(object)new AndroidJavaClass(call);
            }
            return default(T);
        }

        private static string Format(object[] args)
        {
            List<string> parts = new List<string>();
            foreach (object arg in args ?? new object[0])
            {
                if (arg is AndroidJavaObject)
                {
                    parts.Add(((AndroidJavaObject)arg).javaName);
                }
                else if (arg is IEnumerable && !(arg is string))
                {
                    List<string> items = new List<string>();
                    foreach (object item in (IEnumerable)arg)
                    {
                        items.Add(Convert.ToString(item, System.Globalization.CultureInfo.InvariantCulture));
                    }
                    parts.Add("[" + string.Join(", ", items) + "]");
                }
                else
                {
                    parts.Add(Convert.ToString(arg, System.Globalization.CultureInfo.InvariantCulture));
                }
            }
            return string.Join(", ", parts);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, true)
        {
        }
    }
}
