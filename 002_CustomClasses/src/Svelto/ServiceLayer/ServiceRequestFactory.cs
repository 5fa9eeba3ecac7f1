using System;
using System.Collections.Generic;

namespace Svelto.ServiceLayer
{
    /// <summary>
    /// Creates the request class a subclass related to each request interface. A relation added
    /// again for the same interface replaces the earlier one.
    /// </summary>
    public class ServiceRequestFactory : IServiceRequestFactory
    {
        readonly Dictionary<Type, KeyValuePair<Type, Type>> _relations = new Dictionary<Type, KeyValuePair<Type, Type>>();

        protected void AddRelation<TRequest, TImplementation>() where TImplementation : TRequest
        {
            _relations[typeof(TRequest)] = new KeyValuePair<Type, Type>(typeof(TImplementation), null);
        }

        /// <summary>
        /// The request is created with Create&lt;TRequest, TDependency&gt; and given a TDependency.
        /// </summary>
        protected void AddRelation<TRequest, TImplementation, TDependency>() where TImplementation : TRequest
        {
            _relations[typeof(TRequest)] = new KeyValuePair<Type, Type>(typeof(TImplementation), typeof(TDependency));
        }

        public TRequest Create<TRequest>()
        {
            return (TRequest)Activator.CreateInstance(Relation(typeof(TRequest)).Key, true);
        }

        public TRequest Create<TRequest, TDependency>(TDependency dependency)
        {
            var relation = Relation(typeof(TRequest));

            if (relation.Value != typeof(TDependency))
                throw new ServiceRequestFactoryArgumentException(string.Format("{0} takes a {1}, not a {2}",
                    typeof(TRequest), relation.Value, typeof(TDependency)));

            var request = Activator.CreateInstance(relation.Key, true);
            ((IServiceRequest<TDependency>)request).Inject(dependency);

            return (TRequest)request;
        }

        KeyValuePair<Type, Type> Relation(Type request)
        {
            KeyValuePair<Type, Type> relation;

            if (_relations.TryGetValue(request, out relation) == false)
                throw new ServiceRequestFactoryArgumentException("No request class is related to " + request);

            return relation;
        }
    }
}
