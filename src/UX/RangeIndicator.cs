using UnityEngine;

namespace UX
{
    /// <summary>
    /// A ring around what it is attached to.
    /// </summary>
    public class RangeIndicator : MonoBehaviour
    {
        public void Show(float radius, Transform attach, Vector2 offset = default)
        {
            gameObject.SetActive(true);
            transform.SetParent(attach);
            transform.localPosition = offset;
            transform.localScale = new Vector3(radius * 2, radius * 2, 1);
        }

        /// <summary>
        /// Taken off the entity, so the ring outlives an entity that dies.
        /// </summary>
        public void Hide()
        {
            gameObject.SetActive(false);
            transform.SetParent(null);
        }
    }
}
