/*
 * Tracks which entities are selected and turns mouse input into selection changes and move orders.
 * Select handles single clicks. A second click on the same entity within doubleClickTime selects
 * every battle entity with that ID, while SelectGroup replaces the whole selection. Each selected
 * entity gets a pooled signal marker and an OnDeath handler that drops it from the selection. The
 * attack range is shown only when exactly one entity is selected. Update closes the card panel on
 * clicks outside FocusUIs and clears the entity selection on clicks over other UI or empty ground.
 * A right press spreads the movable selected entities over rings from GetUnitPositions. Selection
 * calls do nothing while EntityPlacer has an action running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cards;
using UnityEngine;
using UX;
using DG.Tweening;
using Abilities;
using EventSystem = UnityEngine.EventSystems.EventSystem;
using EventSystemRaycastResult = UnityEngine.EventSystems.RaycastResult;
using EventSystemPointerEventData = UnityEngine.EventSystems.PointerEventData;

namespace Cores
{
    public class SelectHandler : MonoBehaviour
    {
        public static SelectHandler Main;
        private static Camera MainCamera;

        /// <summary>
        /// UI transforms that keep a selected card open when clicked; AddFocusUIs fills the list
        /// and StopFocusUIs empties it.
        /// </summary>
        public List<Transform> FocusUIs = new List<Transform>();

        /// <summary>
        /// Pool of idle signal markers, parented under this handler.
        /// </summary>
        private List<Transform> selectedSignals = new List<Transform>();

        private readonly List<Entities.Entity> SelectedEntities = new List<Entities.Entity>();

        [SerializeField]
        private Transform selectedSignal;

        [SerializeField]
        private RangeIndicator attackRangeIndicator;

        [SerializeField]
        private RangeIndicator attackMinRangeIndicator;

        public float doubleClickTime = 0.5f;

        /// <summary>
        /// Time of the last single-entity selection, compared against doubleClickTime.
        /// </summary>
        private float lastSelectSingle = 0; //上次选中时间(方便计算双击

        /// <summary>
        /// Gates HandleEntitySelection; recomputed after every Select and SelectGroup.
        /// </summary>
        private bool IsSelectingEntity;

        /// <summary>
        /// Maps each selected entity to the marker it currently shows.
        /// </summary>
        private readonly Dictionary<Entities.Entity, Transform> ShowingSignals = new Dictionary<Entities.Entity, Transform>();
        public void AddFocusUIs(Transform root)
        {
            // Collects every descendant, depth first, so a raycast hit on any nested child
            // matches.
            IEnumerable<Transform> GetAllChild(Transform parent)
            {
                var children = new List<Transform>();

                foreach (Transform t in parent)
                {
                    children.Add(t);
                    if (t.childCount > 0) children.AddRange(GetAllChild(t));
                }
                return children;
            }
            FocusUIs.Add(root);
            FocusUIs.AddRange(GetAllChild(root));
        }

        public void StopFocusUIs()
        {
            FocusUIs.Clear();
        }

        private void Awake()
        {
            Main = this;
            MainCamera = Camera.main;
        }

        public void Select(Entities.Entity entity)
        {
            if (EntityPlacer.Main.InProgress) return;

            // Passing null clears the whole selection.
            if (entity == null) UnSelectAll();
            else if (SelectedEntities.Any()
                     && SelectedEntities.First() == entity
                     && Time.time <= lastSelectSingle + doubleClickTime
               )
            {
                // double click current signal
                UnSelectAll();

                var sameEntities = TDGame.Battle.Entities.Where(e => e.ID == entity.ID).ToList();
                foreach (var singleEntity in sameEntities)
                {
                    SelectEntity(singleEntity);
                }
            }
            else
            {
                AudioManager.Main.PlayTap();
                UnSelectAll();
                SelectEntity(entity);
                lastSelectSingle = Time.time;
            }

            IsSelectingEntity = SelectedEntities.Any();
        }

        public void SelectGroup(List<Entities.Entity> entities)
        {
            if (EntityPlacer.Main.InProgress) return;
            UnSelectAll();
            foreach (var entity in entities)
            {
                SelectEntity(entity);
            }

            IsSelectingEntity = SelectedEntities.Any();
        }

        private void SelectEntity(Entities.Entity target)
        {
            SelectedEntities.Add(target);
            OnSelect(target);
        }

        private void OnSelect(Entities.Entity target)
        {
            // Subscribes so a dying entity leaves the selection by itself; UnSelect removes the
            // handler again.
            target.OnDeath += UnSelect;
            ShowSignal(target);
            RefreshIndicator();
        }

        private void UnSelect(Entities.Entity target)
        {
            // Remove returns false for an entity that is not selected, so a second call for it
            // does nothing.
            if (SelectedEntities.Remove(target))
            {
                target.OnDeath -= UnSelect;
                HideSignal(target);
                RefreshIndicator();
            }
        }

        private void UnSelectAll()
        {
            // Iterates a copy, because UnSelect removes items from SelectedEntities.
            foreach (var target in SelectedEntities.ToList())
            {
                UnSelect(target);
            }
        }

        private void RefreshIndicator()
        {
            if (SelectedEntities.Count == 1)
            {
                ShowAttackRange(SelectedEntities.First());
            }
            else
            {
                HideAttackRange();
            }
        }

        private void ShowAttackRange(Entities.Entity entity)
        {
            // attackRange.y is the outer ring and attackRange.x the inner one, which is drawn only
            // when UseAttackMinRange is set; traps show their seek radius instead.
            if (entity.Attackable)
            {
                attackRangeIndicator.Show(entity.attackRange.y, entity.transform);
                if (entity.UseAttackMinRange)
                    attackMinRangeIndicator.Show(entity.attackRange.x, entity.transform);
            }
            else if (entity.type is Entities.EntityType.Trap)
            {
                attackRangeIndicator.Show(entity.SeekRadius, entity.transform);
            }
        }

        /// <summary>
        /// Config-based variant for previews of entities not yet spawned; the inner ring is drawn
        /// only when atkRange.x is above zero.
        /// </summary>
        public void ShowAttackRange(string id, Transform attach, Vector2 offset)
        {
            var config = CardsConfig.GetCard(id);
            if (config is ICanAttack)
            {
                attackRangeIndicator.Show(config.atkRange.y, attach, offset);
                if (config.atkRange.x > 0)
                {
                    attackMinRangeIndicator.Show(config.atkRange.x, attach, offset);
                }
            }
            else if (config is Config_TrapCard)
            {
                attackRangeIndicator.Show(config.seekRange, attach, offset);
            }
        }

        public void HideAttackRange()
        {
            attackRangeIndicator.Hide();
            attackMinRangeIndicator.Hide();
        }

        private Transform GetShowSignal()
        {
            // Reuses the first idle marker, or instantiates a new one from the prefab when the
            // pool is empty.
            if (selectedSignals.Any())
            {
                var first = selectedSignals.First();
                selectedSignals.Remove(first);
                return first;
            }
            else
            {
                return Instantiate(selectedSignal);
            }
        }

        private void ShowSignal(Entities.Entity target)
        {
            var signal = GetShowSignal();

            // Dictionary.Add throws if the entity already has a marker.
            ShowingSignals.Add(target, signal);
            signal.gameObject.SetActive(true);
            signal.SetParent(target.transform);
            signal.localPosition = target.shadow.localPosition;
            // The marker sits on the entity's shadow, 0.1 larger in x and y.
            signal.localScale = target.shadow.localScale + new Vector3(0.1f, 0.1f);
        }

        private void HideSignal(Entities.Entity target)
        {
            var signal = ShowingSignals[target];
            ShowingSignals.Remove(target);
            signal.gameObject.SetActive(false);
            // Returned under this handler and back into the pool.
            signal.SetParent(transform);
            selectedSignals.Add(signal);
        }

        private bool ClickedUI => EventSystem.current.IsPointerOverGameObject();

        // for move or attack
        public float unitSpacing = 1f; // 单位间距
        public float unitOffset = 0.5f; // 单位随机偏移范围

        private void Update()
        {
            HandleCardSelection();
            HandleEntitySelection();
        }

        private void HandleCardSelection()
        {
            bool mouseClickDown = Input.GetMouseButtonUp(0);
            bool mouseRightDown = Input.GetMouseButtonDown(1);
            // Reacts only on a left release or a right press while a card is selected.
            if (!mouseClickDown && !mouseRightDown) return;
            if (!CardPanel.Main.IsSelecting) return;

            if (!ClickedUI)
            {
                // A click outside all UI drops the selected card.
                CardPanel.Main.UnSelect();
                return;
            }

            var results = new List<EventSystemRaycastResult>();
            var pointData = new EventSystemPointerEventData(EventSystem.current)
            {
                position = Input.mousePosition
            };
            EventSystem.current.RaycastAll(pointData, results);
            if (results.Any())
            {
                var go = results.First().gameObject;
                var target = go.transform;
                // The topmost UI hit keeps the card selected only if it is one of FocusUIs.
                if (FocusUIs.Contains(target)) return;

                CardPanel.Main.UnSelect();
            }
        }

        private void HandleEntitySelection()
        {
            if (!IsSelectingEntity) return;

            if (ClickedUI)
            {
                // Any press or release of either button over UI clears the selection, except on
                // the entity action panel.
                if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) || Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1))
                {
                    var results = new List<EventSystemRaycastResult>();
                    var pointData = new EventSystemPointerEventData(EventSystem.current)
                    {
                        position = Input.mousePosition
                    };
                    EventSystem.current.RaycastAll(pointData, results);
                    if (results.Any())
                    {
                        var go = results.First().gameObject;
                        var target = go.transform;
                        // 点击到角色面板
                        if (EntityActions.Main.FocusUIs.Contains(target)) return;
                    }

                    Select(null);
                    return;
                }
            }

            // A left release that ended a box drag is handled by GroupSelector instead.
            if (Input.GetMouseButtonUp(0) && !GroupSelector.Dragged)
            {
                // With a zero direction, the ray tests only the point under the cursor; clicking
                // any collider keeps the selection.
                var hit = Physics2D.Raycast(
                    origin: MainCamera.ScreenToWorldPoint(Input.mousePosition),
                    direction: Vector2.zero
                );

                if (hit.collider) return;

                Select(null);

            }
            else if (Input.GetMouseButtonDown(1))
            {
                var targetPosition = (Vector2)MainCamera.ScreenToWorldPoint(Input.mousePosition);

                // Only movable entities receive orders, and the positions are generated for that
                // count.
                var entities = SelectedEntities.Where(e => e.Movable).ToList();

                var positions = GetUnitPositions(targetPosition, entities.Count);
                for (int i = 0; i < entities.Count; ++i)
                {
                    entities[i].Request_MoveTo(positions[i]);
                }
            }
        }

        /// <summary>
        /// The first unit stands exactly on the target. Ring k holds 6k units at radius unitSpacing
        /// times k, at even angles starting from 0°. Each ring unit gets a random jitter of up to
        /// unitOffset per axis. Example: 8 units with spacing 1 give the centre, 6 units on ring 1
        /// at 60° steps, and 1 unit on ring 2 at angle 0 and radius 2. Asking for 0 units still
        /// returns the centre point.
        /// </summary>
        public List<Vector2> GetUnitPositions(Vector2 targetPosition, int numberOfUnits)
        {
            List<Vector2> positions = new List<Vector2>();
            positions.Add(targetPosition);

            if (numberOfUnits == 1)
            {
                return positions;
            }

            int unitsPlaced = 1;
            int layer = 1;

            while (unitsPlaced < numberOfUnits)
            {
                int unitsInLayer = layer * 6;
                float angleStep = 360f / unitsInLayer;
                float radius = unitSpacing * layer;

                for (int i = 0; i < unitsInLayer; i++)
                {
                    if (unitsPlaced >= numberOfUnits)
                    {
                        break;
                    }

                    float angle = i * angleStep * Mathf.Deg2Rad;
                    Vector2 offset = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * radius;
                    positions.Add(targetPosition + offset + new Vector2(UnityEngine.Random.Range(-unitOffset, unitOffset), UnityEngine.Random.Range(-unitOffset, unitOffset)));
                    unitsPlaced++;
                }

                layer++;
            }

            return positions;
        }
    }
}
