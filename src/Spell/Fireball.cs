using System.Linq;
using Cards;
using Cores;
using Entities;
using Indicators;
using UnityEngine;

namespace Spell
{
    /// <summary>
    /// Deals its damage to each enemy within atkRange.y of the point.
    /// </summary>
    public class Fireball : ISpellBase
    {
        private readonly Config_Card config;

        public Fireball(Config_Card config)
        {
            this.config = config;
        }

        public void UseIndicator(Indicator indicator)
        {
            // The indicator shows the blast's size.
            var diameter = config.atkRange.y * 2;
            indicator.transform.localScale = new Vector3(diameter, diameter, 1);
        }

        public void StartCast()
        {
            // Nothing to prepare: the fireball lands on FinishCast.
        }

        public void FinishCast(Vector2 point)
        {
            var targets = TDGame.Battle.Entities
                .Where(e => e.Team == EntityTeam.Enemy && Vector2.Distance(e.transform.position, point) <= config.atkRange.y)
                .ToList();
            foreach (var target in targets)
            {
                target.TakeDamage(config.damage);
            }
        }
    }
}
