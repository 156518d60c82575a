/*
 * Builds one selector row per call to CreateUISelectorItem. The injected factory makes the row,
 * which is placed under parentSelector (this transform when none is set) and bound to the given
 * setting.
 */
using UnityEngine;
using Zenject;

namespace Template.Helpers
{
    public class UISelectorManager : MonoBehaviour
    {
        public Transform parentSelector;

        UISelectorInstaller.Settings uISelectorSettings;
        UISelectorItem.Factory uISelectorItemFactory;

        [Inject]
        public void Construct(
            UISelectorInstaller.Settings uISelectorSettings,
            UISelectorItem.Factory uISelectorItemFactory)
        {
            this.uISelectorSettings = uISelectorSettings;
            this.uISelectorItemFactory = uISelectorItemFactory;
        }

        void Awake()
        {
            CheckReferences();
        }

        public void CreateUISelectorItem(SettingItem settingItem)
        {
            UISelectorItem uISelectorItem = uISelectorItemFactory.Create();
            uISelectorItem.transform.SetParent(parentSelector);
            // SetParent keeps the world scale by default, which would leave the row rescaled under
            // a scaled parent. Setting the local scale to one makes it follow the parent's scale.
            uISelectorItem.transform.localScale = Vector3.one;
            uISelectorItem.BindSetting(settingItem);
        }

        void CheckReferences()
        {
            if (parentSelector == null)
                parentSelector = transform;
        }
    }
}
