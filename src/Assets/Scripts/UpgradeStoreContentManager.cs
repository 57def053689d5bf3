using System.Collections.Generic;
using Assets.BusinessTycoon.Scripts;
using UnityEngine;

namespace Assets.Scripts
{
    /// <summary>
    /// Builds one upgrade-store row per item of a restaurant's store, one under the other, and
    /// clears them again.
    /// </summary>
    public class UpgradeStoreContentManager : MonoBehaviour
    {
        [SerializeField] Transform _targetParenTransform;
        [SerializeField] GameObject _storeItemGameObject;
        [SerializeField] float _firstItemPosition;
        [SerializeField] float _verticalOffset;

        List<UpgradeStoreItem> _spawnedItems = new List<UpgradeStoreItem>();

        internal void ConstructStore(GlobalGameManager.UpgradeStore upgradeStore)
        {
            foreach (var itemManager in upgradeStore.ItemManagersList)
            {
                var item = Instantiate(_storeItemGameObject, _targetParenTransform).GetComponent<UpgradeStoreItem>();
                var rectTransform = item.GetComponent<RectTransform>();
                rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x, _firstItemPosition + _verticalOffset * _spawnedItems.Count);

                _spawnedItems.Add(item);
                itemManager.SetVisualsActive(item);
            }
        }

        internal void ClearStore(GlobalGameManager.UpgradeStore upgradeStore)
        {
            upgradeStore.ItemManagersList.ForEach(itemManager => itemManager.SetVisualsinactive());
            _spawnedItems.ForEach(item => Destroy(item.gameObject));
            _spawnedItems.Clear();
        }
    }
}
