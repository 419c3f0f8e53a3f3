// Stand-in for the UnityScript runtime (namespace UnityScript.Lang): UnityRuntimeServices (the
// enumeration and late-bound property reads of decompiled 'for (x in ...)' loops), the growable
// Array, and Extensions (the '.length' of arrays and strings).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityScript.Lang
{
    public static class UnityRuntimeServices
    {
        // An enumerator over obj: a list is walked by index so that Update can write back, any
        // other IEnumerable gives its own enumerator, and an IEnumerator is used as it is.
        public static IEnumerator GetEnumerator(object obj)
        {
            if (obj == null) throw new NullReferenceException("Cannot enumerate null.");
            if (obj is IList list) return new ListEnumerator(list);
            if (obj is IEnumerable e) return e.GetEnumerator();
            if (obj is IEnumerator en) return en;
            throw new InvalidCastException("Cannot enumerate " + obj.GetType().FullName + ".");
        }

        // Called after the loop variable is assigned: stores newValue at the current position when
        // the enumerator walks a list that can take it; otherwise does nothing.
        public static void Update(IEnumerator e, object newValue)
        {
            if (e is ListEnumerator le) le.Store(newValue);
        }

        // Reads a public property or field by name, as 'target.name' on an untyped value does.
        public static object GetProperty(object target, string name)
        {
            if (target == null) throw new NullReferenceException("Cannot read '" + name + "' of null.");
            Type t = target.GetType();
            PropertyInfo p = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
            if (p != null && p.GetIndexParameters().Length == 0) return p.GetValue(target, null);
            FieldInfo f = t.GetField(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
            if (f != null) return f.GetValue(target);
            throw new MissingMemberException(t.FullName, name);
        }

        sealed class ListEnumerator : IEnumerator
        {
            readonly IList list;
            int index = -1;
            public ListEnumerator(IList list) { this.list = list; }
            public object Current { get { return list[index]; } }
            public bool MoveNext() { return ++index < list.Count; }
            public void Reset() { index = -1; }

            public void Store(object value)
            {
                if (index < 0 || index >= list.Count || list.IsReadOnly || ReferenceEquals(list[index], value)) return;
                Type element = ElementType(list.GetType());
                if (value == null ? element.IsValueType : !element.IsInstanceOfType(value)) return;
                list[index] = value;
            }

            static Type ElementType(Type t)
            {
                if (t.IsArray) return t.GetElementType();
                foreach (Type i in t.GetInterfaces())
                    if (i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IList<>)) return i.GetGenericArguments()[0];
                return typeof(object);
            }
        }
    }

    // UnityScript's growable, untyped array.
    [Serializable]
    public class Array : IEnumerable
    {
        readonly List<object> items = new List<object>();

        public Array() { }

        public object this[int index] { get { return items[index]; } set { items[index] = value; } }
        public int length { get { return items.Count; } }
        public int Count { get { return items.Count; } }
        public void Add(object value) { items.Add(value); }
        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
    }

    public static class Extensions
    {
        public static int get_length(System.Array a) { return a.Length; }
        public static int get_length(string s) { return s.Length; }
    }
}
