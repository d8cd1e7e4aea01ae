/*
 * Init merges the unit, trap and spell lists into one static lookup by id for GetCard, so Init
 * must run first. A repeated id makes Init throw, and an unknown id makes GetCard throw.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Cards
{
    [CreateAssetMenu(menuName = "Configs/Cards", fileName = "cards_config", order = 0)]
    public class CardsConfig : ScriptableObject
    {
        public List<Config_UnitCard> units;

        public List<Config_TrapCard> traps;

        public List<Config_Card> spells;

        private static Dictionary<string, Config_Card> cards;

        public void Init()
        {
            cards = units.Concat<Config_Card>(traps).Concat(spells).ToDictionary(card => card.id);
        }

        public static Config_Card GetCard(string id)
        {
            return cards[id];
        }
    }
}
