// Stand-in for the Boo runtime (Boo.Lang.Runtime.RuntimeServices) that decompiled UnityScript
// calls: string joining for '+', dynamic casts (Coerce) and the '==' of untyped values.
// Declaring Boo.Lang.Runtime also declares the Boo.Lang namespace that the scripts import.
using System;
using System.Reflection;

namespace Boo.Lang.Runtime
{
    public static class RuntimeServices
    {
        // '+' with a string side: both values' text, null as empty.
        public static string op_Addition(string lhs, string rhs) { return string.Concat(lhs, rhs); }
        public static string op_Addition(string lhs, object rhs) { return string.Concat(lhs, rhs); }
        public static string op_Addition(object lhs, string rhs) { return string.Concat(lhs, rhs); }

        // Converts value to toType: null stays null, a value already of the type is kept, enums
        // and IConvertible values are converted, anything else is returned as it is.
        public static object Coerce(object value, Type toType)
        {
            if (value == null || toType.IsInstanceOfType(value)) return value;
            if (toType.IsEnum && IsNumber(value)) return Enum.ToObject(toType, value);
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(toType) && !toType.IsEnum)
                return Convert.ChangeType(value, toType);
            return value;
        }

        // Numbers compare by value whatever their types; otherwise a type's own == operator is
        // used when it has one (so a destroyed engine object equals null), else Equals.
        public static bool EqualityOperator(object lhs, object rhs)
        {
            if (ReferenceEquals(lhs, rhs)) return true;
            if (IsNumber(lhs) && IsNumber(rhs))
            {
                if (lhs is double || lhs is float || rhs is double || rhs is float)
                    return Convert.ToDouble(lhs) == Convert.ToDouble(rhs);
                return Convert.ToDecimal(lhs) == Convert.ToDecimal(rhs);
            }
            MethodInfo op = FindEquality(lhs, rhs);
            if (op != null) return (bool)op.Invoke(null, new object[] { lhs, rhs });
            return Equals(lhs, rhs);
        }

        static MethodInfo FindEquality(object lhs, object rhs)
        {
            foreach (object side in new[] { lhs, rhs })
            {
                if (side == null) continue;
                foreach (MethodInfo m in side.GetType().GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy))
                {
                    if (m.Name != "op_Equality" || m.ReturnType != typeof(bool)) continue;
                    ParameterInfo[] p = m.GetParameters();
                    if (p.Length == 2 && Accepts(p[0].ParameterType, lhs) && Accepts(p[1].ParameterType, rhs)) return m;
                }
            }
            return null;
        }

        static bool Accepts(Type t, object v) { return v == null ? !t.IsValueType || Nullable.GetUnderlyingType(t) != null : t.IsInstanceOfType(v); }

        static bool IsNumber(object v)
        {
            switch (Type.GetTypeCode(v == null ? null : v.GetType()))
            {
                case TypeCode.SByte: case TypeCode.Byte: case TypeCode.Int16: case TypeCode.UInt16:
                case TypeCode.Int32: case TypeCode.UInt32: case TypeCode.Int64: case TypeCode.UInt64:
                case TypeCode.Single: case TypeCode.Double: case TypeCode.Decimal:
                    return !(v is Enum);
                default: return false;
            }
        }
    }
}
