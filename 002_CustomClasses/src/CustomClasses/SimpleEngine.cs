/*
 * Engine that accepts no component types; an Add or Remove call only logs an
 * InvalidOperationException and changes nothing.
 */
using Framework.ES;
using System;

namespace CustomClasses
{
    class SimpleEngine : IEngine
    {
        public Type[] AcceptedComponents()
        {
            return new Type[0];
        }

        public void Add(IComponent obj)
        {
            Utility.Console.LogError(new InvalidOperationException("SimpleEngine does not accept components"));
        }

        public void Remove(IComponent obj)
        {
            Utility.Console.LogError(new InvalidOperationException("SimpleEngine does not accept components"));
        }
    }
}
