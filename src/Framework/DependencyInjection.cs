using System;
using System.Linq;
using System.Reflection;

namespace Autofac
{
    /// <summary>
    /// The lab's container. It is built once, on first use, from every class of the loaded assemblies
    /// that carries [Register]: each is registered as the interfaces it implements, as one shared
    /// instance where Singleton is set.
    /// </summary>
    public static class DependencyInjection
    {
        static readonly Lazy<IContainer> _container = new Lazy<IContainer>(Build);

        public static IContainer Container => _container.Value;

        static IContainer Build()
        {
            var builder = new ContainerBuilder();
            foreach (Type type in AppDomain.CurrentDomain.GetAssemblies().SelectMany(LoadableTypes))
            {
                RegisterAttribute register = type.GetCustomAttribute<RegisterAttribute>();
                if (register == null || type.IsAbstract) continue;
                var registration = builder.RegisterType(type).AsImplementedInterfaces();
                if (register.Singleton) registration.SingleInstance();
            }
            return builder.Build();
        }

        static Type[] LoadableTypes(Assembly assembly)
        {
            try { return assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
        }
    }

    /// <summary>Marks a class that the container registers under its interfaces.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class RegisterAttribute : Attribute
    {
        public bool Singleton { get; set; }
    }
}
