/*
 * Awake stores the instance in the static Main. FocusUIs is a public list of transforms, which the
 * scene fills with the panel's own.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UX
{
    /// <summary>
    /// The selected entities' action panel.
    /// </summary>
    public class EntityActions : MonoBehaviour
    {
        public static EntityActions Main;

        public List<Transform> FocusUIs = new List<Transform>();

        private void Awake()
        {
            Main = this;
        }
    }
}
