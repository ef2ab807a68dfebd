/// <summary>
/// Lists achievement identifiers. NONE is -1, outside the real range, and the rest number upward
/// from zero, so TOTAL comes out as 26, the count of real achievements.
/// </summary>
public enum Achievements
{
    NONE = -1,

    ENDING_GOOD,
    ENDING_BAD,
    ENDING_TRUE,
    ENDING_NAMELESS_START,
    ENDING_NAMELESS_INSIDE,

    ARCANE_ARRIVAL,

    BOSS_NASCAL,
    BOSS_KAPPEL,
    BOSS_NAMELESS,
    BOSS_MALACHI,
    BOSS_MALEKITH,
    SECRET_BOSS,
    ALL_ITEMS_FOUND,

    MAX_LEVEL,
    NEW_GAME_PLUS,
    ALL_MEMORIES,
    BOSS_ROMEO,
    BOSS_NAMELESS_FINAL,
    FREE_WANDERERS,
    ALL_CONVERSATIONS,

    FIRST_MINIBOSS,
    ANGELUS,
    BLOODSTONE,
    BULLY,
    SECOND_FLOOR,
    BOSS_DEFEATED,

    TOTAL
};
