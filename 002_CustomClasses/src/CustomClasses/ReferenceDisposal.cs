/*
 * Clears object references held by fields and properties marked with MarkForDisposalAttribute.
 * DisposeReferences first lets the object run its own IOnReferencesDisposed cleanup, then sets
 * each marked member to null through reflection. The member list is cached per runtime type.
 * Errors, including those from the cleanup hook, are logged rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using DesignByContract;

namespace CustomClasses
{
    /// <summary>
    /// Enables clearing of all references inside your class automatically minus cleanup needs to be inside
    /// the OnReferencesDisposed() function
    /// <seealso cref="IOnReferencesDisposed"/>
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class MarkForDisposalAttribute : Attribute
    {
        /// <summary>
        /// Virtual, so a subclass that returns false makes SearchCriteria skip the member.
        /// </summary>
        public virtual bool MarkedForDisposal
        {
            get { return true; }
        }
    }

    public static class ReferenceDisposal
    {
        /// <summary>
        /// Filled on the first call for each runtime type and never cleared.
        /// </summary>
        private static readonly Dictionary<Type, MemberInfo[]> _cachedProperties = new Dictionary<Type, MemberInfo[]>();
        private static readonly Type markForDisposalAttributeType = typeof (MarkForDisposalAttribute);

        public static void DisposeReferences(object objectToDisposeReferences)
        {
            Check.Require(objectToDisposeReferences != null, "passed obj is null");

            var type = objectToDisposeReferences.GetType();
            try
            {
                MemberInfo[] info;
                try
                {
                    var clearable = objectToDisposeReferences as IOnReferencesDisposed;
                    if (clearable != null)
                    {
                        // Runs before nulling, so the hook can still use the marked references.
                        clearable.OnReferencesDisposed();
                    }
                }
                catch (Exception ex)
                {
                    // The rethrown exception is caught by the outer handler, so a failing hook
                    // also skips the nulling for that object.
                    throw new Exception("OnReferencesDisposed crash inside " + type, ex);
                }

                info = null;
                if (!_cachedProperties.TryGetValue(type, out info))
                {
                    // Searches instance fields and properties of any visibility, kept only where
                    // SearchCriteria agrees.
                    info = type.FindMembers(MemberTypes.Property | MemberTypes.Field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.SetField | BindingFlags.SetProperty, SearchCriteria, markForDisposalAttributeType);
                    _cachedProperties[type] = info;
                }

                // Members are nulled in the order FindMembers returned them; an exception stops
                // the loop and is logged with the type name.
                for (int i = 0; i < info.Length; i++)
                {
                    var prop = info[i] as PropertyInfo;
                    if (prop != null)
                    {
                        prop.SetValue(objectToDisposeReferences, null, null);
                        continue;
                    }

                    var field = info[i] as FieldInfo;
                    if (field != null)
                    {
                        field.SetValue(objectToDisposeReferences, null);
                    }
                }
            }
            catch (Exception ex)
            {
                Utility.Console.LogError(new Exception(string.Format("Error while disposing references of {0}", type), ex));
            }
        }

        private static bool SearchCriteria(MemberInfo objMemberInfo, object objSearch)
        {
            // Inherited attributes count too, and only the first attribute instance's
            // MarkedForDisposal decides.
            var attribExists = objMemberInfo.IsDefined(markForDisposalAttributeType, true);
            if (!attribExists)
                return false;

            var customAttributes = objMemberInfo.GetCustomAttributes(markForDisposalAttributeType, true);
            var markForDisposalAttribute = customAttributes[0] as MarkForDisposalAttribute;
            return markForDisposalAttribute.MarkedForDisposal;
        }
    }
}
