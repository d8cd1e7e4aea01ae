/*
 * The steps of a spell cast. GetSpell returns a Fireball for any card id.
 */
using Cards;
using Indicators;
using UnityEngine;

namespace Spell
{
    public interface ISpellBase
    {
        static ISpellBase GetSpell(string id)
        {
            return new Fireball(CardsConfig.GetCard(id));
        }

        void UseIndicator(Indicator indicator);

        void StartCast();

        void FinishCast(Vector2 point);
    }
}
