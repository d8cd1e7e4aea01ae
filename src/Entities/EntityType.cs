/*
 * The kinds an entity can be, and the two sides it can fight for.
 */
namespace Entities
{
    public enum EntityType
    {
        Hero,
        Minion,
        Tower,
        Special,
        Trap,
        Spell,
        Monster
    }

    public enum EntityTeam
    {
        Player,
        Enemy
    }
}
