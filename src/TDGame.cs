/*
 * Awake records the main camera and starts an empty Battle, whose entity list the game reads
 * through the static field. Start then awaits loading the card configs.
 */
using System.Collections.Generic;
using Entities;
using UnityEngine;

namespace Cores
{
    public class TDGame : MonoBehaviour
    {
        public static Camera MainCamera;

        public static Battle Battle;

        private void Awake()
        {
            MainCamera = Camera.main;
            Battle = new Battle();
        }

        private async void Start()
        {
            await GameConfig.LoadCardConfigs();
        }
    }

    public class Battle
    {
        public readonly List<Entity> Entities = new List<Entity>();
    }
}
