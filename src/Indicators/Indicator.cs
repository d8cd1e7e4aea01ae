/*
 * An aiming marker: Show and Hide toggle its object, and SetPosition moves it. Result reads its
 * current position as the hit point, so the point is wherever the marker was last moved.
 */
using UnityEngine;

namespace Indicators
{
    /// <summary>
    /// Marks where a spell is aimed.
    /// </summary>
    public class Indicator : MonoBehaviour
    {
        public struct Hit
        {
            public Vector2 point;
        }

        public Hit Result => new Hit { point = transform.position };

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void SetPosition(Vector2 position)
        {
            transform.position = position;
        }
    }
}
