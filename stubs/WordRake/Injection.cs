// Stand-in for the WordRake suggestion engine (WordRake.Core): the dependency kernel that the add-in builds
// and the binding sets it applies. Not the real engine: it binds only the stand-in's own services.
using System;
using System.Collections.Generic;
using System.Linq;

namespace WordRake.Core.Injection
{
    /// <summary>Resolves bound services, one shared instance per binding per kernel, created on first Get.</summary>
    public class DependencyKernel
    {
        private readonly Dictionary<Type, Type> _bindings = new Dictionary<Type, Type>();
        private readonly Dictionary<Type, object> _instances = new Dictionary<Type, object>();

        public BindingBuilder<TService> Bind<TService>()
        {
            return new BindingBuilder<TService>(this);
        }

        public T Get<T>()
        {
            return (T)Get(typeof(T));
        }

        /// <summary>Records a binding; a later binding of the same type replaces it. Open generic types are allowed.</summary>
        internal void Bind(Type service, Type implementation)
        {
            _bindings[service] = implementation;
            _instances.Remove(service);
        }

        internal object Get(Type service)
        {
            if (_instances.TryGetValue(service, out object instance))
            {
                return instance;
            }
            if (!_bindings.TryGetValue(service, out Type implementation))
            {
                // A closed generic with no binding of its own resolves through the open binding.
                if (!service.IsGenericType || !_bindings.TryGetValue(service.GetGenericTypeDefinition(), out Type open))
                {
                    throw new InvalidOperationException("No binding for " + service.FullName + ".");
                }
                implementation = open.MakeGenericType(service.GetGenericArguments());
            }
            bool takesKernel = implementation.GetConstructors().Any(c => c.GetParameters().Select(p => p.ParameterType).SequenceEqual(new[] { typeof(DependencyKernel) }));
            instance = takesKernel ? Activator.CreateInstance(implementation, this) : Activator.CreateInstance(implementation);
            _instances[service] = instance;
            return instance;
        }
    }

    public class BindingBuilder<TService>
    {
        private readonly DependencyKernel _kernel;

        internal BindingBuilder(DependencyKernel kernel)
        {
            _kernel = kernel;
        }

        public void To<TImpl>() where TImpl : TService
        {
            _kernel.Bind(typeof(TService), typeof(TImpl));
        }
    }

    public interface IBuilder<TResult, TContext>
    {
        TResult BuildFromContext(TContext context);
    }

    /// <summary>
    /// Builds TResult through its public constructor taking the suggestion store of the context's document.
    /// </summary>
    internal class ContextBuilder<TResult, TContext> : IBuilder<TResult, TContext>
    {
        private readonly DependencyKernel _kernel;

        public ContextBuilder(DependencyKernel kernel)
        {
            _kernel = kernel;
        }

        public TResult BuildFromContext(TContext context)
        {
            var provider = (Word.Windows.WordServiceProvider)_kernel.Get<Word.IWordServiceProvider>();
            var store = provider.StoreFor(((Word.WordDocumentContext)(object)context).Document);
            return (TResult)Activator.CreateInstance(typeof(TResult), store);
        }
    }
}

namespace WordRake.Core.Addin
{
    using WordRake.Core.Injection;

    public interface IVersionInfo
    {
        string AddinVersion { get; set; }
        string AddinAssemblyName { get; set; }
        int AddinMajorVersion { get; set; }
        string DetailedVersionInfo { get; set; }
    }

    public class CoreBindings
    {
        public void Apply(DependencyKernel kernel)
        {
            kernel.Bind(typeof(IBuilder<,>), typeof(ContextBuilder<,>));
        }
    }

    public class WordWindowsBindings
    {
        public void Apply(DependencyKernel kernel)
        {
            kernel.Bind(typeof(Word.IWordServiceProvider), typeof(Word.Windows.WordServiceProvider));
        }
    }

    public class WordBindings
    {
        public void Apply(DependencyKernel kernel)
        {
            // Adds nothing: the engine parts this set binds are not rebuilt by the stand-in.
        }
    }

    public class Word2007Bindings
    {
        public void Apply(DependencyKernel kernel)
        {
            // Adds nothing: the engine parts this set binds are not rebuilt by the stand-in.
        }
    }

    public class Word2010Bindings
    {
        public void Apply(DependencyKernel kernel)
        {
            // Adds nothing: the engine parts this set binds are not rebuilt by the stand-in.
        }
    }

    public class Word2013Bindings
    {
        public void Apply(DependencyKernel kernel)
        {
            // Adds nothing: the engine parts this set binds are not rebuilt by the stand-in.
        }
    }

    public class Word2016Bindings
    {
        public void Apply(DependencyKernel kernel)
        {
            // Adds nothing: the engine parts this set binds are not rebuilt by the stand-in.
        }
    }

    public class WindowsBindings
    {
        public void Apply(DependencyKernel kernel)
        {
            // Adds nothing: the engine parts this set binds are not rebuilt by the stand-in.
        }
    }
}

namespace WordRake.Core.Word
{
    using WordRake.Core.Injection;

    public class CoreWordBindings
    {
        public void Apply(DependencyKernel kernel)
        {
            // Adds nothing: the engine parts this set binds are not rebuilt by the stand-in.
        }
    }
}
