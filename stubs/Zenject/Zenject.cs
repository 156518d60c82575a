// Stand-in for Zenject (Extenject): [Inject], IInitializable / ITickable / IFixedTickable, MonoInstaller,
// ScriptableObjectInstaller(<T>), PlaceholderFactory<T> and SceneContext. The container is in DiContainer.cs.
//
// Start: the host builds the scene (the SceneContext GameObject with its Installers and ScriptableObjectInstallers
// lists filled in), then calls sceneContext.Run() itself; SceneContext does not run from its Awake here.
// Run(): each installer is injected (its Container set) and its InstallBindings runs (ScriptableObject installers
// first, then MonoInstallers, as Zenject does); every binding of IInitializable, ITickable and IFixedTickable is
// resolved; every MonoBehaviour of the scene not injected yet is injected (inactive objects
// too, children before their parent); then IInitializable.Initialize runs on each, in binding order. From then on
// the SceneContext's Update calls ITickable.Tick and its FixedUpdate calls IFixedTickable.FixedTick, as Zenject's
// kernel does.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Zenject
{
    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Field | AttributeTargets.Property)]
    public class InjectAttribute : Attribute
    {
    }

    public interface IInitializable
    {
        void Initialize();
    }

    public interface ITickable
    {
        void Tick();
    }

    public interface IFixedTickable
    {
        void FixedTick();
    }

    public abstract class PlaceholderFactoryBase
    {
        // Set by the container when the factory is bound with BindFactory.
        internal Func<object> provider;
    }

    /// <summary>Creates a TValue the way its BindFactory binding says (e.g. FromComponentInNewPrefab: a new,
    /// injected copy of the prefab).</summary>
    public class PlaceholderFactory<TValue> : PlaceholderFactoryBase
    {
        public virtual TValue Create()
        {
            if (provider == null)
                throw new ZenjectException("'" + GetType() + "' was not bound with Container.BindFactory.");
            return (TValue)provider();
        }
    }

    public class MonoInstaller : MonoBehaviour
    {
        [Inject] DiContainer _container = null;

        protected DiContainer Container => _container;

        public virtual void InstallBindings()
        {
        }
    }

    public class ScriptableObjectInstaller : ScriptableObject
    {
        [Inject] DiContainer _container = null;

        protected DiContainer Container => _container;

        public virtual void InstallBindings()
        {
        }
    }

    public class ScriptableObjectInstaller<TDerived> : ScriptableObjectInstaller
        where TDerived : ScriptableObjectInstaller<TDerived>
    {
    }

    public class SceneContext : MonoBehaviour
    {
        public List<MonoInstaller> Installers = new List<MonoInstaller>();
        public List<ScriptableObjectInstaller> ScriptableObjectInstallers = new List<ScriptableObjectInstaller>();

        [NonSerialized] DiContainer container;
        [NonSerialized] List<ITickable> tickables = new List<ITickable>();
        [NonSerialized] List<IFixedTickable> fixedTickables = new List<IFixedTickable>();
        [NonSerialized] List<IInitializable> initializables = new List<IInitializable>();

        public DiContainer Container => container;

        public void Run()
        {
            container = new DiContainer();
            container.BindInstance(this);
            foreach (ScriptableObjectInstaller installer in ScriptableObjectInstallers)
            {
                container.Inject(installer);
                installer.InstallBindings();
            }
            foreach (MonoInstaller installer in Installers)
            {
                container.Inject(installer);
                installer.InstallBindings();
            }

            initializables = container.ResolveAll<IInitializable>();
            tickables = container.ResolveAll<ITickable>();
            fixedTickables = container.ResolveAll<IFixedTickable>();

            foreach (GameObject root in PlayerLoop.RootObjects().ToList())
            {
                container.InjectGameObject(root);
            }

            // As Zenject's kernel, Initialize runs in Start: after the scene's Awake and OnEnable.
            if (started) Start();
        }

        void Start()
        {
            foreach (IInitializable initializable in initializables.ToList()) initializable.Initialize();
            initializables.Clear();
        }

        void Update()
        {
            foreach (ITickable tickable in tickables.ToList()) tickable.Tick();
        }

        void FixedUpdate()
        {
            foreach (IFixedTickable tickable in fixedTickables.ToList()) tickable.FixedTick();
        }
    }
}
