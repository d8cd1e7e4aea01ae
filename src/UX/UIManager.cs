/*
 * Holds the tip view and the static Main set in Awake. IsOverUI asks the current EventSystem
 * whether the pointer is over UI.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace UX
{
    public class UIManager : MonoBehaviour
    {
        public static UIManager Main;

        public TipView tipView;

        public static bool IsOverUI => EventSystem.current.IsPointerOverGameObject();

        private void Awake()
        {
            Main = this;
        }
    }
}
