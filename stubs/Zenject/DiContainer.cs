// Stand-in for Zenject's DiContainer and its fluent binders (Bind, BindInterfacesAndSelfTo, BindInstance,
// BindFactory; FromInstance, FromComponentInHierarchy, FromComponentInNewPrefab, AsSingle), with Resolve,
// ResolveAll, Inject, InjectGameObject, InstantiatePrefab and InstantiatePrefabForComponent.
//
// Construction as in Zenject: the [Inject] constructor (else the one with the fewest parameters), then, from the
// base class down, each class's [Inject] fields and properties, then its [Inject] methods (private ones too).
// A single is registered before its members are injected, so circular field/method injection works (circular
// constructors throw). AsSingle shares one instance per concrete type across bindings. Instances given with
// FromInstance and scene components found with FromComponentInHierarchy are injected the first time they are
// resolved, if not yet injected. Prefabs are instantiated inactive, injected, then activated (so Awake/OnEnable run
// after injection, as in Zenject).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenject
{
    public class ZenjectException : Exception
    {
        public ZenjectException(string message) : base(message) { }
    }

    public class DiContainer
    {
        internal enum Source { New, Instance, Hierarchy, NewPrefab }

        /// <summary>
        /// A binding holds no identifier or condition in this stub, unlike Zenject, where WithId
        /// and [Inject(Id = ...)] let two bindings of one contract be told apart; here any two
        /// bindings of a contract make Resolve throw.
        /// </summary>
        internal class Binding
        {
            public List<Type> contracts = new List<Type>();
            public Type concrete;
            public Source source = Source.New;
            public bool single;
            public object instance;
            public Object prefab;
            public object cached;
            // For BindFactory: how the factory makes its values.
            public Binding factoryValue;
        }

        readonly List<Binding> bindings = new List<Binding>();
        readonly Dictionary<Type, object> singles = new Dictionary<Type, object>();
        readonly HashSet<object> injected = new HashSet<object>(ReferenceEqualityComparer.Instance);
        readonly HashSet<Type> constructing = new HashSet<Type>();

        public DiContainer()
        {
            BindInstance(this);
        }

        #region Bind

        public ConcreteIdBinder Bind<TContract>() => Bind(typeof(TContract));

        public ConcreteIdBinder Bind(params Type[] contractTypes)
        {
            Binding binding = Add(contractTypes, contractTypes[0]);
            return new ConcreteIdBinder(this, binding);
        }

        public ConcreteIdBinder BindInterfacesAndSelfTo<T>() => BindInterfacesAndSelfTo(typeof(T));

        public ConcreteIdBinder BindInterfacesAndSelfTo(Type type) =>
            new ConcreteIdBinder(this, Add(type.GetInterfaces().Concat(new[] { type }), type));

        public ConcreteIdBinder BindInstance<TContract>(TContract instance) => Bind<TContract>().FromInstance(instance);

        /// <summary>Binds TFactory (one instance, injected as usual); its Create() makes a TValue the way the binder
        /// says (FromNew by default, or FromComponentInNewPrefab).</summary>
        public ConcreteIdBinder BindFactory<TValue, TFactory>() where TFactory : PlaceholderFactory<TValue>
        {
            Binding binding = Add(new[] { typeof(TFactory) }, typeof(TFactory));
            binding.single = true;
            binding.factoryValue = new Binding { concrete = typeof(TValue) };
            binding.factoryValue.contracts.Add(typeof(TValue));
            return new ConcreteIdBinder(this, binding);
        }

        Binding Add(IEnumerable<Type> contracts, Type concrete)
        {
            Binding binding = new Binding { concrete = concrete };
            binding.contracts.AddRange(contracts);
            bindings.Add(binding);
            return binding;
        }

        #endregion

        #region Resolve

        public T Resolve<T>() => (T)Resolve(typeof(T));

        /// <summary>
        /// A List&lt;T&gt; contract is looked up as a binding of its own in this stub, so an
        /// [Inject] List&lt;T&gt; with no such binding throws, unlike Zenject, which fills an
        /// injected List&lt;T&gt; with every binding of T.
        /// </summary>
        public object Resolve(Type contractType)
        {
            List<Binding> found = Find(contractType);
            if (found.Count == 0)
                throw new ZenjectException("Unable to resolve '" + contractType + "': no binding for it.");
            if (found.Count > 1)
                throw new ZenjectException("Found multiple matches when only one was expected for type '" + contractType + "'.");
            return GetInstance(found[0]);
        }

        public List<T> ResolveAll<T>() => ResolveAll(typeof(T)).Cast<T>().ToList();

        public List<object> ResolveAll(Type contractType) => Find(contractType).Select(GetInstance).ToList();

        List<Binding> Find(Type contractType) => bindings.Where(b => b.contracts.Contains(contractType)).ToList();

        object GetInstance(Binding binding)
        {
            if (binding.single)
            {
                if (binding.source == Source.New && binding.factoryValue == null)
                {
                    if (singles.TryGetValue(binding.concrete, out object single)) return single;
                }
                else if (binding.cached != null)
                {
                    return binding.cached;
                }
            }
            object instance;
            switch (binding.source)
            {
                case Source.Instance:
                    instance = binding.instance;
                    Inject(instance);
                    return instance;
                case Source.Hierarchy:
                    instance = FindInHierarchy(binding.concrete);
                    if (instance == null)
                        throw new ZenjectException("Unable to find component '" + binding.concrete + "' in the scene hierarchy.");
                    Inject(instance);
                    break;
                case Source.NewPrefab:
                    instance = InstantiatePrefabForComponent(binding.concrete, binding.prefab);
                    break;
                default:
                    instance = Construct(binding.concrete, created =>
                    {
                        if (binding.single)
                        {
                            if (binding.factoryValue == null) singles[binding.concrete] = created;
                            else binding.cached = created;
                        }
                        if (binding.factoryValue != null)
                        {
                            Binding value = binding.factoryValue;
                            ((PlaceholderFactoryBase)created).provider = () => GetInstance(value);
                        }
                    });
                    return instance;
            }
            if (binding.single) binding.cached = instance;
            return instance;
        }

        static Component FindInHierarchy(Type type)
        {
            foreach (GameObject gameObject in PlayerLoop.AllObjects())
            {
                Component component = gameObject.GetComponent(type);
                if (component != null) return component;
            }
            return null;
        }

        #endregion

        #region Instantiate and inject

        object Construct(Type type, Action<object> created)
        {
            if (typeof(Component).IsAssignableFrom(type))
                throw new ZenjectException("'" + type + "' is a component: bind it FromComponentInHierarchy or FromComponentInNewPrefab, not FromNew.");
            if (!constructing.Add(type))
                throw new ZenjectException("Circular dependency through the constructor of '" + type + "'.");
            object instance;
            try
            {
                ConstructorInfo[] constructors = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                ConstructorInfo constructor = constructors.FirstOrDefault(c => c.IsDefined(typeof(InjectAttribute), true))
                    ?? constructors.Where(c => c.IsPublic).OrderBy(c => c.GetParameters().Length).FirstOrDefault()
                    ?? constructors.OrderBy(c => c.GetParameters().Length).FirstOrDefault();
                if (constructor == null)
                    throw new ZenjectException("'" + type + "' has no constructor to create it with.");
                object[] arguments = constructor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray();
                instance = Invoke(() => constructor.Invoke(arguments));
            }
            finally
            {
                constructing.Remove(type);
            }
            created?.Invoke(instance);
            Inject(instance);
            return instance;
        }

        /// <summary>Injects the [Inject] fields, properties and methods of an object, once (base classes first).</summary>
        public void Inject(object injectable)
        {
            if (injectable == null || !injected.Add(injectable)) return;
            List<Type> hierarchy = new List<Type>();
            for (Type t = injectable.GetType(); t != null && t != typeof(object); t = t.BaseType) hierarchy.Insert(0, t);
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            foreach (Type type in hierarchy)
            {
                foreach (FieldInfo field in type.GetFields(flags).Where(f => f.IsDefined(typeof(InjectAttribute), true)))
                {
                    field.SetValue(injectable, Resolve(field.FieldType));
                }
                foreach (PropertyInfo property in type.GetProperties(flags).Where(p => p.IsDefined(typeof(InjectAttribute), true)))
                {
                    property.SetValue(injectable, Resolve(property.PropertyType));
                }
                foreach (MethodInfo method in type.GetMethods(flags).Where(m => m.IsDefined(typeof(InjectAttribute), true)))
                {
                    object[] arguments = method.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray();
                    Invoke(() => method.Invoke(injectable, arguments));
                }
            }
        }

        /// <summary>Injects every MonoBehaviour on the object and its children (inactive ones too), children first.</summary>
        public void InjectGameObject(GameObject gameObject)
        {
            List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
            CollectInjectables(gameObject, behaviours);
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (behaviour != null) Inject(behaviour);
            }
        }

        static void CollectInjectables(GameObject gameObject, List<MonoBehaviour> behaviours)
        {
            for (int i = 0; i < gameObject.transform.childCount; i++)
            {
                CollectInjectables(gameObject.transform.GetChild(i).gameObject, behaviours);
            }
            behaviours.AddRange(gameObject.GetComponents<MonoBehaviour>());
        }

        /// <summary>Instantiates the prefab (a GameObject or a component on one) under parent (the scene root when
        /// null), injects the copy, then activates it if the prefab was active.</summary>
        public GameObject InstantiatePrefab(Object prefab, Transform parent = null)
        {
            GameObject prefabObject = prefab as GameObject ?? (prefab as Component)?.gameObject;
            if (prefabObject == null) throw new ZenjectException("InstantiatePrefab was given no prefab.");
            bool wasActive = prefabObject.activeSelf;
            if (wasActive) prefabObject.SetActive(false);
            GameObject copy;
            try
            {
                copy = parent != null ? Object.Instantiate(prefabObject, parent, false) : Object.Instantiate(prefabObject);
            }
            finally
            {
                if (wasActive) prefabObject.SetActive(true);
            }
            InjectGameObject(copy);
            if (wasActive) copy.SetActive(true);
            return copy;
        }

        public object InstantiatePrefabForComponent(Type componentType, Object prefab, Transform parent = null)
        {
            GameObject copy = InstantiatePrefab(prefab, parent);
            Component component = copy.GetComponentsInChildren<Component>(true).FirstOrDefault(componentType.IsInstanceOfType);
            if (component == null)
                throw new ZenjectException("Prefab '" + copy.name + "' has no component '" + componentType + "'.");
            return component;
        }

        static object Invoke(Func<object> call)
        {
            try
            {
                return call();
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        #endregion

        /// <summary>The fluent binder that Bind, BindInterfacesTo, BindInterfacesAndSelfTo, BindInstance and
        /// BindFactory return; each call returns the binder so the Zenject forms chain.</summary>
        public class ConcreteIdBinder
        {
            /// <summary>
            /// This binder has no To&lt;T&gt; or WithId, unlike Zenject's: the concrete type is
            /// fixed when the binding is added (the first contract for Bind, the given type for
            /// BindInterfacesAndSelfTo) and changes only through FromInstance, which takes the
            /// instance's own type.
            /// </summary>
            readonly DiContainer container;
            readonly Binding binding;

            internal ConcreteIdBinder(DiContainer container, Binding binding)
            {
                this.container = container;
                this.binding = binding;
            }

            // For BindFactory the From… calls describe the values the factory creates.
            Binding Target => binding.factoryValue ?? binding;

            public ConcreteIdBinder FromInstance(object instance)
            {
                Binding target = Target;
                target.source = Source.Instance;
                target.instance = instance;
                if (instance != null) target.concrete = instance.GetType();
                return this;
            }

            /// <summary>The first component of the type in the scene, inactive objects included.</summary>
            public ConcreteIdBinder FromComponentInHierarchy()
            {
                Target.source = Source.Hierarchy;
                return this;
            }

            public ConcreteIdBinder FromComponentInNewPrefab(Object prefab)
            {
                Binding target = Target;
                target.source = Source.NewPrefab;
                target.prefab = prefab;
                return this;
            }

            public ConcreteIdBinder AsSingle()
            {
                binding.single = true;
                return this;
            }
        }
    }
}
