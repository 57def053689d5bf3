/*
 * Spawns customer and thief NPCs on a timer and keeps their UI draw order in step with their
 * height on screen. When enabled, Init waits for the RestaurantGM human list, sizes the per-road
 * dialog lists to the road count, then starts two spawn coroutines. Each tick, a coroutine rolls a
 * chance, picks a prefab from NpcPrefabManager, places it on a random road just left of
 * _spawnTarget, initializes its behaviour and adds it to a RestaurantGM list. LateUpdate watches
 * the combined size of those lists and re-sorts sibling order when it changes. Customer dialogs
 * are rationed per road through two parallel lists indexed by road.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.BusinessTycoon.Scripts;
using Assets.Scripts.NPC.NPCFabricAddon;
using NPC;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Scripts.NPC
{
    [RequireComponent(typeof(NpcPrefabManager))]
    public class NPCFabric : MonoBehaviour
    {
        /// <summary>
        /// Combined human and thief count seen at the last LateUpdate; a change in it triggers a
        /// re-sort.
        /// </summary>
        private int _lastCharListCount;
        /// <summary>
        /// Values are cast from the random road index, so value n stands for _randomRoadsArr[n] and
        /// for slot n of both per-road lists.
        /// </summary>
        private enum Road
        {
            Floor0,
            Floor1,
            Floor2
        }
        
        //Новые поля для решения бага со спавном диалогов у посетителя в 70% случаев. 
        private List<int> counterListForCntHumanOnCertainFloor = new List<int>();
        /// <summary>
        /// One flag per road, true until that road's first customer has shown a dialog; Init sizes
        /// it to the road count.
        /// </summary>
        private List<bool> firstLaunchOnFloorList = new List<bool>();
        public List<int> CounterListForCntHumanOnCertainFloor
        {
            get => counterListForCntHumanOnCertainFloor;
            set => counterListForCntHumanOnCertainFloor = value;
        }
        
        public List<bool> FirstLaunchOnFloorList
        {
            get => firstLaunchOnFloorList;
            set => firstLaunchOnFloorList = value;
        }

        /// <summary>
        /// Caps only the human list; thieves are limited separately by ThiefPresent.
        /// </summary>
        [SerializeField] 
        private int _maximumBehavioursOnScene;

        /// <summary>
        /// The roll is Random.value &lt; Random.Range(0, chance), which succeeds with probability
        /// chance/2 when chance is at most 1, e.g. 0.4 gives 0.2 per tick.
        /// </summary>
        [Header("Chance of customer NPC to spawn every _updateRate amount of seconds")]
        [SerializeField, Range(0f, 1f)]
        private float _humanSpawnChance;
        /// <summary>
        /// Added once per chef item level, e.g. base 0.2 plus 0.05 at level 4 gives 0.4, so 0.2 per
        /// tick; above 1 the odds keep rising but stay below 1.
        /// </summary>
        [SerializeField, Range(0f, 0.1f)]
        private float _humanSpawnChancePerChefLevel;
        [SerializeField, Range(0f, 1f)]
        private float _thiefSpawnChance;
        /// <summary>
        /// Seconds each spawn coroutine waits between rolls.
        /// </summary>
        [SerializeField]
        private float _updateRate;
        [SerializeField]
        private RectTransform[] _randomRoadsArr;
        /// <summary>
        /// Its rect sets the spawn x, half an NPC width left of its xMin, and the y range that
        /// customer z is mapped from.
        /// </summary>
        [SerializeField]
        private RectTransform _spawnTarget;
        [SerializeField]
        private RestaurantGM _localGm;
        [SerializeField]
        private NpcPrefabManager _npcPrefabManager;
        [SerializeField]
        private ItemManager _chefItemManager;


        /// <summary>
        /// Collects all humans and thieves, orders them top to bottom by anchored y and writes each
        /// one's position in that combined order as its sibling index. Later siblings draw over
        /// earlier ones in Unity UI, so lower NPCs appear in front. The index is applied within
        /// each NPC's own parent road.
        /// </summary>
        private void SiblingInspect()
        {
            List<AddedBehaviourClass> list = new List<AddedBehaviourClass>();
            list.AddRange(_localGm.HumanStructList.ToArray());
            list.AddRange(_localGm.ThiefStructList.ToArray());
            SortAddedBehavioursList(list);
            for (int i = 0; i < list.Count; i++)
            {
                RectTransform rect = list[i].SelfRectTransform; 
                if (rect != null) rect.SetSiblingIndex(i);
            }
        }

        private void SortAddedBehavioursList(List<AddedBehaviourClass> target)
        {
            target.Sort((p1, p2) =>
                {
                    // Entries that are null or have lost their RectTransform compare as equal, and
                    // both GM lists are inspected before the sort continues.
                    if (p1 == null || p2 == null || p1.SelfRectTransform == null || p2.SelfRectTransform == null)
                    {
                        _localGm.InspectHumanList();
                        _localGm.InspectThiefList();
                        return 0;
                    }
                    // Sorts by descending y: p1 goes after p2 when it sits lower, e.g. y 10
                    // against y 50 returns 1.
                    int retval = p1.SelfRectTransform.anchoredPosition.y < p2.SelfRectTransform.anchoredPosition.y ? 1 : 0;
                    if (retval == 0) retval = p1.SelfRectTransform.anchoredPosition.y > p2.SelfRectTransform.anchoredPosition.y ? -1 : 0;
                    return retval;
                }
            );
        }
        
        private void LateUpdate()
        {
            var charactersCount = _localGm.HumanStructList.Count + _localGm.ThiefStructList.Count;
            // Skips frames where no NPC was added or removed; movement alone never re-sorts.
            if (_lastCharListCount == charactersCount) return;
            if (_lastCharListCount != charactersCount)
            {
                SiblingInspect();
            }
            _lastCharListCount = charactersCount;

        }

        private IEnumerator SpawnThief()
        {
            while (true)
            {
                // Uses the same half-chance roll as customers. ThiefBehaviour.Initialize sets
                // ThiefPresent, so this loop keeps at most one thief at a time.
                if (Random.value < Random.Range(0f, _thiefSpawnChance) && _localGm.ThiefPresent == false)
                {
                    
                    GameObject thief = _npcPrefabManager.RandomThiefGameObject;
                    // The prefab manager returns null when its roll falls past the summed spawn
                    // chances, and that ends this coroutine.
                    if (thief == null) yield break;
                    int rand = Random.Range(0, _randomRoadsArr.Length);
                    RectTransform parentRect = _randomRoadsArr[rand];
                    var instantiatedGo = Instantiate(thief, parentRect);
                    
                    RectTransform instantiatedGoRectTransform = instantiatedGo.GetComponent<RectTransform>();

                    // x sits half the thief's width left of _spawnTarget's xMin; y is uniform
                    // across the chosen road's rect.
                    float height = _spawnTarget.rect.xMin - instantiatedGoRectTransform.rect.width / 2;
                    float depth = Random.Range(parentRect.rect.yMin, parentRect.rect.yMax);
                    instantiatedGoRectTransform.anchoredPosition = new Vector2(height, depth);

                    ThiefBehaviour thiefBehaviour = instantiatedGoRectTransform.GetComponent<ThiefBehaviour>();

                    // Must run before the thief's Start, which throws otherwise; calling it in the
                    // same frame as Instantiate meets that.
                    thiefBehaviour.Initialize(_localGm);

                    AddedThiefClass addedThiefClass =
                        new AddedThiefClass(instantiatedGoRectTransform, thiefBehaviour, _localGm);
                    
                    _localGm.ThiefStructList.Add(addedThiefClass);
                }
                
                yield return new WaitForSeconds(_updateRate);
            }
        }
        
        //Новый метод, который разрешает проблему спавна всех диалогов у посетителя. 
        private void ShowDialogByCriteriaForHuman(Road road, HumanBehaviour human)
        {
            // The counter counts every customer on the road, including the first. The first
            // customer always shows a dialog; later ones show when the count reaches
            // CountOfHumanShowDialog, which resets it to 0. With 3, spawns 1, 3, 6 and 9 show.
            CounterListForCntHumanOnCertainFloor[(int)road]++;
                    
            if (FirstLaunchOnFloorList[(int)road])
            {
                human.ShowDialog();
                FirstLaunchOnFloorList[(int)road] = false;
            }
                    
            else if (CounterListForCntHumanOnCertainFloor[(int)road] >=  GlobalGameManager.Instance.CountOfHumanShowDialog)
            {
                human.ShowDialog();
                CounterListForCntHumanOnCertainFloor[(int)road] = 0;
            }
        }
        
        private IEnumerator SpawnCustomer()
        {
            while (true)
            {
                // Recomputed each tick, so a chef level-up raises the odds from the next roll.
                float spawnChance = _humanSpawnChance + _humanSpawnChancePerChefLevel * _chefItemManager.Level;
                if (Random.value < Random.Range(0f, spawnChance) && _localGm.HumanStructList.Count < _maximumBehavioursOnScene)
                {
                    GameObject customer = _npcPrefabManager.RandomCustomerGameObject;
                    // A null pick ends customer spawning for good.
                    if (customer == null) yield break;
                    int rand = Random.Range(0, _randomRoadsArr.Length);
                    RectTransform parentRect = _randomRoadsArr[rand];
                    var instantiatedGo = Instantiate(customer, parentRect);
                    RectTransform instantiatedGoRectTransform = instantiatedGo.GetComponent<RectTransform>();
                    // Runs before placement and needs the per-road lists that Init has filled.
                    ShowDialogByCriteriaForHuman((Road)rand, instantiatedGo.GetComponent<HumanBehaviour>());

                    float height = _spawnTarget.rect.xMin - instantiatedGoRectTransform.rect.width / 2;
                    float depth = Random.Range(parentRect.rect.yMin, parentRect.rect.yMax);
                    
                    // to fix Z axis of the customers
                    var relativeYPosition = Mathf.InverseLerp(_spawnTarget.rect.yMin, _spawnTarget.rect.yMax, depth);
                    // InverseLerp maps depth to 0 at _spawnTarget's yMin and 1 at its yMax,
                    // clamped, and Lerp turns that into a z from -13 to -3, e.g. midway gives -8.
                    var relativeZPosition = Mathf.Lerp(-13, -3, relativeYPosition);
                    
                    instantiatedGoRectTransform.anchoredPosition3D = new Vector3(height, depth, relativeZPosition);
                    
                    HumanBehaviour humanBehaviour = instantiatedGoRectTransform.GetComponent<HumanBehaviour>();
                    // Initialize must precede the customer's Start, so it is called in the same
                    // frame as Instantiate.
                    humanBehaviour.Initialize(_localGm); 
                    humanBehaviour.RestaurantId = _localGm.RestaurantID;
                    AddedHumanClass addedHumanClass = new AddedHumanClass(instantiatedGoRectTransform, humanBehaviour, _localGm);
                    _localGm.HumanStructList.Add(addedHumanClass);

                }
                yield return new WaitForSeconds(_updateRate);
            }
        }
        
        /// <summary>
        /// Appends one zero per road rather than clearing the list.
        /// </summary>
        private void InitCounterList(int listCnt)
        {
            for (int i = 0; i < listCnt; i++)
            {
                CounterListForCntHumanOnCertainFloor.Add(0);
            }
        }

        private void InitFirstLaunchList(int listCnt)
        {
            for(int i = 0; i < listCnt; i++)
            {
                FirstLaunchOnFloorList.Add(true);
            }
        }

        private IEnumerator Init()
        {
            // Spawning indexes the per-road lists, so they are sized only after the GM's human
            // list exists.
            yield return new WaitWhile(() => _localGm.HumanStructList == null);
            InitCounterList(_randomRoadsArr.Length);
            InitFirstLaunchList(_randomRoadsArr.Length);
            
            StartCoroutine(SpawnCustomer());
            StartCoroutine(SpawnThief());    
        }

        /// <summary>
        /// Each enable runs Init again.
        /// </summary>
        private void OnEnable() => StartCoroutine(Init());
        
    }
}
