/*
 * Box selection for the player's units. GroupSelectDetect keeps a list of non-enemy entities whose
 * colliders overlap its trigger. GroupSelector draws a rectangle with a LineRenderer from the
 * left-press point to the cursor and resizes the trigger's BoxCollider2D to match each frame. On a
 * release after movement, it hands the detected entities to SelectHandler.SelectGroup, or clears
 * the selection if none were caught. The static Dragged flag tells SelectHandler whether the
 * current left press moved, so a box drag is not also read as a click.
 */
using System.Linq;
using Entities;
using UnityEngine;

using EventSystem = UnityEngine.EventSystems.EventSystem;

namespace Cores
{
    public class GroupSelectDetect : MonoBehaviour
    {
        public System.Collections.Generic.List<Entity> entities = new System.Collections.Generic.List<Entity>();

        private void OnTriggerEnter2D(Collider2D other)
        {
            var entity = other.GetComponent<Entity>();

            // Enemies are skipped both on enter and on exit, so the list only ever holds other
            // teams.
            if(entity.Team == EntityTeam.Enemy)
            {
                return;
            }

            entities.Add(entity); 
        }
        private void OnTriggerExit2D(Collider2D other)
        {
            var entity = other.GetComponent<Entity>();

            if(entity.Team == EntityTeam.Enemy)
            {
                return;
            }

            entities.Remove(entity);
        }
    }
    public class GroupSelector : MonoBehaviour
    {
        public Camera mainCamera;               // 主相机
        public BoxCollider2D collider;
        public Color selectionColor = Color.green;
        public GroupSelectDetect detect;
        public LayerMask selectableLayer;      // 可选中的图层

        private Vector3 startMousePosition;     // 鼠标起点
        private Vector3 currentMousePosition;   // 当前鼠标位置
        private bool isSelecting;               // 是否正在进行框选
        private LineRenderer lineRenderer;      // 绘制框体的组件

        private static bool ClickedUI => EventSystem.current.IsPointerOverGameObject();

        // 现在鼠标是否按下并且拉伸了
        public static bool Dragged { get; private set; }

        private static bool _dragging;
        private static Vector3 _startMouse;
        private static Vector3 _currentMouse;

        private void Awake()
        {
            lineRenderer = this.GetComponent<LineRenderer>();
            lineRenderer.positionCount = 4;
            lineRenderer.startWidth = 0.02f;  // 设置线条的起始宽度
            lineRenderer.endWidth = 0.02f;    // 设置线条的结束宽度
            lineRenderer.enabled = false;     // 初始时关闭线条
            // The detection trigger stays off until a press starts a drag.
            collider.gameObject.SetActive(false);
        }
        private void Update()
        {
            HandleInput();
        }

        void HandleInput()
        {
            // 鼠标左键按下，开始框选
            if (Input.GetMouseButtonDown(0))
            {
                isSelecting = true;
                startMousePosition = Input.mousePosition;
                lineRenderer.enabled = true;
                collider.gameObject.SetActive(true);

                _startMouse = Input.mousePosition;
                // A press that begins over UI never starts a drag; the else branch below hides the
                // box again in that same frame.
                _dragging = !ClickedUI;
                Dragged = false;
            }

            if (_dragging)
            {
                if (Input.GetMouseButton(0))
                {
                    if (!Dragged)
                    {
                        _currentMouse = Input.mousePosition;
                        // Any cursor movement while the button is held sets Dragged, and it stays
                        // true until the next press.
                        if (_startMouse != _currentMouse)
                            Dragged = true;
                    }
                }
                else _dragging = false;

                // 鼠标左键按住，不断绘制框体
                if (_dragging)
                {
                    currentMousePosition = Input.mousePosition;
                    DrawSelectionRectangle();
                    SyncColliderSize();
                }

                // 鼠标左键松开，结束框选
                if (Input.GetMouseButtonUp(0) && Dragged)
                {
                    CompleteSelect();
                }
            }
            else
            {
                // Hides the box and turns the trigger off whenever no drag is running.
                isSelecting = false;
                // 重置框体
                lineRenderer.enabled = false;
                collider.gameObject.SetActive(false);
            }
        }
        void DrawSelectionRectangle()
        {
            Vector3[] corners = GetRectangleCorners(startMousePosition, currentMousePosition);
            for (int i = 0; i < corners.Length; i++)
            {
                lineRenderer.SetPosition(i, corners[i]);
            }
        }



        // 改用屏幕坐标计算矩形的四个角
        Vector3[] GetRectangleCorners(Vector3 screenPosition1, Vector3 screenPosition2)
        {
            Vector3[] corners = new Vector3[4];

            // Per-axis min and max make the corners independent of the drag direction.
            Vector3 min = Vector3.Min(screenPosition1, screenPosition2);
            Vector3 max = Vector3.Max(screenPosition1, screenPosition2);

            // Corners go min-min, min-max, max-max, max-min, so indices 0 and 2 are always
            // opposite corners.
            corners[0] = mainCamera.ScreenToWorldPoint(new Vector3(min.x, min.y, 0));
            corners[1] = mainCamera.ScreenToWorldPoint(new Vector3(min.x, max.y, 0));
            corners[2] = mainCamera.ScreenToWorldPoint(new Vector3(max.x, max.y, 0));
            corners[3] = mainCamera.ScreenToWorldPoint(new Vector3(max.x, min.y, 0));

            for (int i = 0; i < corners.Length; i++)
            {
                corners[i].z = 0;
            }

            return corners;
        }

        private void SyncColliderSize()
        {
            // Uses the opposite corners 0 and 2: for (0, 0) and (2, 1), the offset is (1, 0.5) and
            // the size is (2, 1).
            var start = lineRenderer.GetPosition(0);
            var end = lineRenderer.GetPosition(2);

            collider.offset = (start + end) / 2;
            collider.size = new Vector2(Mathf.Abs(end.x - start.x), Mathf.Abs(end.y - start.y));
        }

        /// <summary>
        /// 完成框选, 并选中框选的实体
        /// </summary>
        void CompleteSelect()
        {
            if (detect.entities.Any())
            {
                // Passes the detector's live list, which SelectGroup only iterates.
                SelectHandler.Main.SelectGroup(detect.entities);
            }
            else
            {
                SelectHandler.Main.Select(null);
            }
        }
    }
}
