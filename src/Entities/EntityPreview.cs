using System;
using UnityEngine;

namespace Entities
{
    /// <summary>
    /// Stands where a unit would be placed; its pivot is the unit's centre.
    /// </summary>
    public class EntityPreview : MonoBehaviour
    {
        /// <summary>
        /// The unit's centre above its origin.
        /// </summary>
        [SerializeField]
        private Vector2 offset;

        [SerializeField]
        private Vector2 size;

        [SerializeField]
        private SpriteRenderer sprite;

        public Vector2 Offset => offset;

        public bool AnyCollision => Physics2D.OverlapBox(transform.position, size, 0);

        /// <summary>
        /// A given position is the unit's origin.
        /// </summary>
        public void PreviewFor(string id, Vector3? position, Action onReady)
        {
            gameObject.SetActive(true);
            if (position.HasValue) transform.position = (Vector2)position.Value + offset;
            onReady?.Invoke();
        }

        public void SetColor(Color color)
        {
            sprite.color = color;
        }

        public void Release()
        {
            gameObject.SetActive(false);
        }
    }
}
