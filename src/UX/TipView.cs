/*
 * Shows a prompt in its Text: Show activates the object and picks the wording by context, and Hide
 * deactivates it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UX
{
    public class TipView : MonoBehaviour
    {
        [SerializeField]
        private Text text;

        public void Show(TipContext context)
        {
            gameObject.SetActive(true);
            // Unknown, and any context without its own arm, gets the generic prompt.
            text.text = context switch
            {
                TipContext.ChoosePlaceToSummon => "Choose a place to summon the hero",
                TipContext.ChooseHeroToFollow => "Choose a hero to follow",
                TipContext.ChoosePlaceToBuild => "Choose a place to build",
                TipContext.ChoosePlaceToMove => "Choose a place to move to",
                _ => "Choose a place"
            };
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
