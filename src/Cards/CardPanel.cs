/*
 * Holds at most one selected card. Select skips a charging card, records the card, passes the
 * panel's transform to SelectHandler.AddFocusUIs, and starts a cast for a spell or a placement for
 * anything else. UnSelect, which OnPlace also calls, clears the card and stops the focus. Main is
 * set in Awake.
 */
using Cores;
using Entities;
using UnityEngine;

namespace Cards
{
    public class CardPanel : MonoBehaviour
    {
        public static CardPanel Main;

        private Card selectedCard;

        public bool IsSelecting => selectedCard != null;

        private void Awake()
        {
            Main = this;
        }

        /// <summary>
        /// The card button: a charging card is ignored.
        /// </summary>
        public void Select(Card card)
        {
            if (card.IsCharging) return;

            selectedCard = card;
            SelectHandler.Main.AddFocusUIs(transform);
            if (card.type == EntityType.Spell)
                EntityPlacer.Main.StartCast(card);
            else EntityPlacer.Main.StartPlace(card);
        }

        public void UnSelect()
        {
            selectedCard = null;
            SelectHandler.Main.StopFocusUIs();
        }

        public void OnPlace(Card card)
        {
            UnSelect();
        }
    }
}
