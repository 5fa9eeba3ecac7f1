using System;
using System.Reflection;
using System.Linq.Expressions;

namespace CustomClasses
{
    public static class ObjectActivator
    {
        /// <summary>
        /// Builds and compiles the delegate (object[] args) =&gt; new T((P0)args[0], (P1)args[1],
        /// ...) so that instances can be made without slow reflection on each call.
        /// </summary>
        public static ObjectActivatorDelegate GetActivator(ConstructorInfo ctor)
        {
            var type = ctor.DeclaringType;
            var paramsInfo = ctor.GetParameters();

            //create a single param of type object[]
            var param = Expression.Parameter(typeof(object[]), "args");

            var argsExp = new System.Linq.Expressions.Expression[paramsInfo.Length];

            //pick each arg from the params array 
            //and create a typed expression of them
            for (var i = 0; i < paramsInfo.Length; i++)
            {
                var index = Expression.Constant(i);
                var paramType = paramsInfo[i].ParameterType;

                var paramAccessorExp = Expression.ArrayIndex(param, index);
                // An args array shorter than the constructor's parameter list, or holding an
                // element of the wrong type, fails when the delegate is called, not when it is
                // built.
                var paramCastExp = Expression.Convert(paramAccessorExp, paramType);

                argsExp[i] = paramCastExp;
            }

            //make a NewExpression that calls the
            //ctor with the args we just created
            var newExp = Expression.New(ctor, argsExp);

            //create a lambda with the New
            //Expression as body and our param object[] as arg
            var lambda = Expression.Lambda(typeof(ObjectActivatorDelegate), newExp, param);

            //compile it
            var compiled = (ObjectActivatorDelegate)lambda.Compile();
            return compiled;
        }
    }
}
