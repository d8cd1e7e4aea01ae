/*
 * A ScriptableObject asset holding the per-day spawn configs and a hero cap; days are numbered
 * from 1 and renumbered in the editor to match list order.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace Cores {
    [CreateAssetMenu(menuName = "Configs/Spawn Level", fileName = "spawn_", order = 0)]
    public class LevelConfig : ScriptableObject {
        [Space]
        public List<DayConfig> days;

        [Space]
        public int MaxHero = 3;

        public DayConfig GetDay(int day) {
            // Day numbers are 1-based: day 1 reads days[0].
            return days[day - 1];
        }

        private void OnValidate() {
            for (int i = 0; i < days.Count; i++) {
                // Keeps each DayConfig.day equal to its list position plus one.
                days[i].day = i + 1;
            }
        }
    }

}
