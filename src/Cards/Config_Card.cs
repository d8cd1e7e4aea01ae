using System;
using Abilities;
using Entities;
using UnityEngine;

namespace Cards
{
    [Serializable]
    public class Config_Card
    {
        public string id;
        public EntityType type;
        /// <summary>
        /// x is the minimum range, y the maximum.
        /// </summary>
        public Vector2 atkRange;
        public float seekRange;
        public float hp;
        public float moveSpeed;
        public float damage;
        public float chargeTime;
    }

    /// <summary>
    /// Heroes, minions, towers and monsters.
    /// </summary>
    [Serializable]
    public class Config_UnitCard : Config_Card, ICanAttack
    {
    }

    [Serializable]
    public class Config_TrapCard : Config_Card
    {
    }
}
