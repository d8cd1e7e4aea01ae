/*
 * What the player is asked to choose; TipView maps each value to a prompt.
 */
namespace UX
{
    public enum TipContext
    {
        Unknown,
        ChoosePlaceToSummon,
        ChooseHeroToFollow,
        ChoosePlaceToBuild,
        ChoosePlaceToMove
    }
}
