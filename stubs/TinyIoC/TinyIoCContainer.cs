// Stand-in for TinyIoC (the single-file container; the app keeps only TinyIoCConstructorAttribute and
// ReverseTypeExtender of it in src/TinyIoC/TinyIoC.cs, so neither is declared here). Registrations of an interface or
// abstract type are singletons, concrete ones give a new instance per resolve, registering again replaces, and an
// unregistered concrete class is built on demand. Constructors are chosen as TinyIoC does: the public one with the
// most parameters whose types all resolve.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace TinyIoC
{
    public sealed class TinyIoCContainer
    {
        readonly object sync = new object();
        readonly Dictionary<Type, RegisterOptions> registrations = new Dictionary<Type, RegisterOptions>();

        /// <summary>
        /// Empty here, so nothing is registered up front: resolving TinyIoCContainer builds a new,
        /// empty container through this constructor, whereas TinyIoC registers the container itself
        /// and hands back this instance.
        /// </summary>
        public TinyIoCContainer()
        {
        }

        public RegisterOptions Register<RegisterType>()
            where RegisterType : class
        {
            return Add(typeof(RegisterType), typeof(RegisterType));
        }

        public RegisterOptions Register<RegisterType, RegisterImplementation>()
            where RegisterType : class
            where RegisterImplementation : class, RegisterType
        {
            return Add(typeof(RegisterType), typeof(RegisterImplementation));
        }

        public ResolveType Resolve<ResolveType>()
            where ResolveType : class
        {
            return (ResolveType)Resolve(typeof(ResolveType));
        }

        public object Resolve(Type resolveType)
        {
            if (resolveType == null)
            {
                throw new ArgumentNullException(nameof(resolveType));
            }
            return Resolve(resolveType, new HashSet<Type>());
        }

        RegisterOptions Add(Type registerType, Type implementation)
        {
            var options = new RegisterOptions(implementation, registerType.IsInterface || registerType.IsAbstract);
            lock (sync)
            {
                registrations[registerType] = options;
            }
            return options;
        }

        RegisterOptions Find(Type type)
        {
            lock (sync)
            {
                return registrations.TryGetValue(type, out var options) ? options : null;
            }
        }

        object Resolve(Type type, HashSet<Type> building)
        {
            var registration = Find(type);
            if (registration == null)
            {
                if (!IsBuildable(type))
                {
                    throw new TinyIoCResolutionException(type);
                }
                return Build(type, building);
            }
            if (!registration.Singleton)
            {
                return Build(registration.Implementation, building);
            }
            lock (sync)
            {
                return registration.Instance ?? (registration.Instance = Build(registration.Implementation, building));
            }
        }

        /// <summary>
        /// Delegates are refused here, so a constructor needing a Func&lt;T&gt; is passed over and
        /// a direct resolve of one throws; TinyIoC itself builds automatic factories for
        /// Func&lt;T&gt;.
        /// </summary>
        static bool IsBuildable(Type type)
        {
            return type.IsClass && !type.IsAbstract && !type.ContainsGenericParameters && type != typeof(string)
                && !typeof(Delegate).IsAssignableFrom(type) && !type.IsArray;
        }

        bool CanResolve(Type type, HashSet<Type> building)
        {
            var registration = Find(type);
            if (registration != null)
            {
                return registration.Instance != null || CanBuild(registration.Implementation, building);
            }
            return IsBuildable(type) && CanBuild(type, building);
        }

        bool CanBuild(Type type, HashSet<Type> building)
        {
            return !building.Contains(type) && ChooseConstructor(type, building) != null;
        }

        ConstructorInfo ChooseConstructor(Type type, HashSet<Type> building)
        {
            building.Add(type);
            try
            {
                return type.GetConstructors()
                    .OrderByDescending(c => c.GetParameters().Length)
                    .FirstOrDefault(c => c.GetParameters().All(p => CanResolve(p.ParameterType, building)));
            }
            finally
            {
                building.Remove(type);
            }
        }

        object Build(Type type, HashSet<Type> building)
        {
            var constructor = ChooseConstructor(type, building);
            if (constructor == null)
            {
                throw new TinyIoCResolutionException(type);
            }
            building.Add(type);
            try
            {
                var arguments = constructor.GetParameters().Select(p => Resolve(p.ParameterType, building)).ToArray();
                return constructor.Invoke(arguments);
            }
            catch (TargetInvocationException e)
            {
                throw new TinyIoCResolutionException(type, e.InnerException ?? e);
            }
            finally
            {
                building.Remove(type);
            }
        }

        public sealed class RegisterOptions
        {
            internal RegisterOptions(Type implementation, bool singleton)
            {
                Implementation = implementation;
                Singleton = singleton;
            }

            internal Type Implementation { get; }

            internal bool Singleton { get; private set; }

            internal object Instance { get; set; }

            public RegisterOptions AsSingleton()
            {
                Singleton = true;
                return this;
            }
        }
    }

    public class TinyIoCResolutionException : Exception
    {
        public TinyIoCResolutionException(Type type)
            : base("Unable to resolve type: " + type.FullName)
        {
        }

        public TinyIoCResolutionException(Type type, Exception innerException)
            : base("Unable to resolve type: " + type.FullName, innerException)
        {
        }
    }
}
