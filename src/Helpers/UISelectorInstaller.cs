using System;
using UnityEngine;
using Zenject;

namespace Template.Helpers
{
    /// <summary>
    /// Binds the selector settings and the factory that makes UISelectorItems from the item
    /// prefab, for UISelectorManager.
    /// </summary>
    public class UISelectorInstaller : MonoInstaller
    {
        public Settings settings = new Settings();

        [Serializable]
        public class Settings : BaseSettings
        {
            public GameObject uISelectorItemPrefab;
        }

        public override void InstallBindings()
        {
            Container.BindInstance(settings);
            Container.BindFactory<UISelectorItem, UISelectorItem.Factory>().FromComponentInNewPrefab(settings.uISelectorItemPrefab);
        }
    }
}
