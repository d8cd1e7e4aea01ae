namespace Abilities
{
    /// <summary>
    /// Marks the card configs of entities that attack.
    /// </summary>
    public interface ICanAttack
    {
    }
}
