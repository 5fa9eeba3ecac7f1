using System;
using System.Reflection;

namespace CustomClasses.Utils
{
    /// <summary>
    /// All lookups use DeclaredOnly, so members inherited from a base class are not found. A
    /// MissingMemberException is thrown instead.
    /// </summary>
    static class ReflectionUtils
    {
        /// <summary>
        /// Sets a field' value to the target object.
        /// </summary>
        /// <typeparam name="T">The type of the target.</typeparam>
        /// <param name="obj">The target.</param>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="value">The value to set.</param>
        public static void SetField<T>(this T obj, string fieldName, object value)
            where T : class
        {
            // The field is looked up on the static type T, not on the runtime type of obj. Passing
            // a derived object through a base-typed variable searches the base.
            InternalSetField(obj, typeof(T), fieldName, value);
        }

        /// <summary>
        /// Sets a properties' value to the target object.
        /// </summary>
        /// <typeparam name="T">The type of the target.</typeparam>
        /// <param name="obj">The target.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="value">The value to set</param>
        public static void SetProperty<T>(this T obj, string propertyName, object value)
            where T : class
        {
            InternalSetProperty(obj, typeof(T), propertyName, value);
        }

        /// <summary>
        /// Sets a read only property' value to the target object.
        /// </summary>
        /// <typeparam name="T">The type of the target.</typeparam>
        /// <param name="obj">The target.</param>
        /// <param name="propertyName">Name of the read only property.</param>
        /// <param name="value">The value to set</param>
        public static void SetReadonlyProperty<T>(this T obj, string propertyName, object value)
            where T : class
        {
            // This targets the compiler-generated backing field of an auto-property. It fails with
            // MissingMemberException for properties with a hand-written getter.
            InternalSetField(obj, typeof(T), "<" + propertyName + ">k__BackingField", value);
        }

        private static void InternalSetField(object obj, Type type, string fieldName, object value)
        {
            FieldInfo fieldInfo = type.GetField(fieldName, BindingFlags.Instance |
                                                           BindingFlags.DeclaredOnly |
                                                           BindingFlags.NonPublic |
                                                           BindingFlags.Public);
            if (fieldInfo == null)
            {
                throw new MissingMemberException("Field '" + fieldName + "' on object '" +
                               type.Name + "' does not exist.");
            }

            // The value must be assignable to the field type, otherwise FieldInfo.SetValue throws
            // ArgumentException.
            fieldInfo.SetValue(obj, value);
        }

        private static void InternalSetProperty(object obj, Type type, string fieldName, object value)
        {
            PropertyInfo propertyInfo = type.GetProperty(fieldName, BindingFlags.Instance |
                                                                    BindingFlags.DeclaredOnly |
                                                                    BindingFlags.NonPublic |
                                                                    BindingFlags.Public);
            if (propertyInfo == null)
            {
                throw new MissingMemberException("Property '" + fieldName + "' on object '" +
                               type.Name + "' does not exist.");
            }

            // The null index argument means indexers are not supported. A property without a
            // setter throws here.
            propertyInfo.SetValue(obj, value, null);
        }

        /// <summary>
        /// Gets a field' value from the target object.
        /// </summary>
        /// <typeparam name="T">The type of the return value.</typeparam>
        /// <param name="obj">The target.</param>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="containingObjectType">Use this when using underlying types, etc.</param>
        /// <returns>The value of the field.</returns>
        public static T GetField<T>(this object obj, string fieldName, Type containingObjectType = null)
            where T : class
        {
            if (containingObjectType == null)
            {
                // Defaulting to the runtime type combined with DeclaredOnly misses fields declared
                // on a base class. containingObjectType must be passed for those.
                containingObjectType = obj.GetType();
            }

            FieldInfo fieldInfo = containingObjectType.GetField(fieldName, BindingFlags.Instance |
                                                                           BindingFlags.DeclaredOnly |
                                                                           BindingFlags.NonPublic |
                                                                           BindingFlags.Public);
            if (fieldInfo == null)
            {
                throw new MissingMemberException("Field '" + fieldName + "' on object '" +
                               containingObjectType.Name + "' does not exist.");
            }

            // The "as" cast returns null when the field value is not a T, and also for a stored
            // null. Both look the same to callers.
            return fieldInfo.GetValue(obj) as T;
        }
    }
}
