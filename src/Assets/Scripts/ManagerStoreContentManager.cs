/*
 * Builds the scrolling manager store. ConstructStore spawns one item prefab per entry, stacks the
 * items vertically while growing the content rect downward, then binds each entry's
 * ManagerBehavioursList to the item with the same index. ClearStore unbinds every entry, destroys
 * the items and restores the content rect offsets captured in Start.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts
{
    public class ManagerStoreContentManager : MonoBehaviour
    {
        [SerializeField] RectTransform _contentRectTransform;
        [SerializeField] Transform _targetParenTransform;
        [SerializeField] GameObject _storeItemGameObject;

        //value for scrolling
        [SerializeField] float _verticalOffset;
        /// <summary>
        /// _firstItemPosition is the y of item 0, and each later item's y is the previous one plus
        /// _verticalOffset. _expandPerItem is how far the content rect grows per expansion.
        /// </summary>
        [SerializeField] float _firstItemPosition;
        [SerializeField] float _expandPerItem;
        [SerializeField] int _offsetStartIndex;

        Vector2 _originalOffsetMin;
        Vector2 _originalOffsetMax;

        List<RectTransform> _spawnedGameObjects = new List<RectTransform>();

        private void SpawnGameObjects(int count)
        {
            for (var i = 0; i < count; i++)
            {
                var obj = Instantiate(_storeItemGameObject, _targetParenTransform);

                _spawnedGameObjects.Add(obj.GetComponent<RectTransform>());
            }
        }

        /// <summary>
        /// Lowers the content's bottom edge by value, making it taller so the list can scroll
        /// further.
        /// </summary>
        private void ExpandContentRect(float value)
        {
            _contentRectTransform.offsetMin = new Vector2(_contentRectTransform.offsetMin.x,
                                                         _contentRectTransform.offsetMin.y - value);
        }

        /// <summary>
        /// Items before _offsetStartIndex keep their spawned position. E.g. first -50 and offset
        /// -120 give -50, -170, -290. The content grows once for each item except the first and the
        /// last, so three items expand it once.
        /// </summary>
        private void SetPositions()
        {
            for (var i = _offsetStartIndex; i < _spawnedGameObjects.Count; i++)
            {
                var newYPos = 0f;
                if (i == 0)
                {
                    newYPos += _firstItemPosition;
                }
                else
                {
                    newYPos = _spawnedGameObjects[i - 1].anchoredPosition.y + _verticalOffset;
                }
                _spawnedGameObjects[i].anchoredPosition = new Vector2(_spawnedGameObjects[i].anchoredPosition.x, newYPos);

                //AddPositions
                if (i > 0 && i != _spawnedGameObjects.Count - 1)
                    ExpandContentRect(_expandPerItem);
            }
        }

        /// <summary>
        /// Pairs entry i with spawned item i, so the spawned list must hold at least as many items
        /// as there are entries.
        /// </summary>
        private void InitializeItemManagers(List<GlobalGameManager.ManagerStore> managerStoreList)
        {
            for (int i = 0; i < managerStoreList.Count; i++)
            {
                managerStoreList[i].ManagerBehavioursList.SetVisualsActive(_spawnedGameObjects[i].GetComponent<ManagerStoreItem>());
            }
        }

        internal void ConstructStore(List<GlobalGameManager.ManagerStore> managerStoreList)
        {
            SpawnGameObjects(managerStoreList.Count);
            SetPositions();
            InitializeItemManagers(managerStoreList);
        }

        /// <summary>
        /// Unbinds first, so the managers' refresh coroutines stop before their items are
        /// destroyed.
        /// </summary>
        internal void ClearStore(List<GlobalGameManager.ManagerStore> managerStoreList)
        {
            foreach (var managerStore in managerStoreList)
            {
                managerStore.ManagerBehavioursList.SetVisualsinactive();
            }

            foreach (var spawnedGameObject in _spawnedGameObjects)
            {
                Destroy(spawnedGameObject.gameObject);
            }
            _spawnedGameObjects.Clear();
            _contentRectTransform.offsetMin = _originalOffsetMin;
            _contentRectTransform.offsetMax = _originalOffsetMax;
        }

        private void Start()
        {
            _originalOffsetMin = _contentRectTransform.offsetMin;
            _originalOffsetMax = _contentRectTransform.offsetMax;
        }

    }
}
