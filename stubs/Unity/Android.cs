// Stand-in for Unity's bridge to Android's Java side (AndroidJavaObject, AndroidJavaClass): plain, Android
// is not here. Each call made to the Android side is printed with its arguments ("[android] ..."); a
// call hands back a plain object, and a static field reads as its own name.
using System;
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        readonly string name;

        public AndroidJavaObject(string className, params object[] args) : this(className)
        {
            Print("new " + className, args);
        }

        protected AndroidJavaObject(string name) { this.name = name; }

        public void Call(string methodName, params object[] args) => Print(name + "." + methodName, args);

        public T Call<T>(string methodName, params object[] args)
        {
            Call(methodName, args);
            return Plain<T>(methodName);
        }

        public T CallStatic<T>(string methodName, params object[] args) => Call<T>(methodName, args);

        public T GetStatic<T>(string fieldName) => Plain<T>(fieldName);

        public override string ToString() => name;

        // A string reads as the name; any other object is a plain one of that name
        static T Plain<T>(string name) => (T)(typeof(T) == typeof(string) ? name : (object)new AndroidJavaObject(name));

        static void Print(string call, object[] args) =>
            Console.Out.WriteLine("[android] " + call + "(" + string.Join(", ", args.Select(a => a?.ToString() ?? "null")) + ")");
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
