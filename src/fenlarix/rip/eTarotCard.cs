/*
 * Lists the tarot cards with TarotCard_UNKNOWN at zero, so an unset value reads as unknown, and
 * the eleven cards run from 1 to 11.
 */
namespace fenlarix.rip
{
    public enum eTarotCard
    {
        TarotCard_UNKNOWN = 0,
        TarotCard_World,
        TarotCard_Death,
        TarotCard_Hermit,
        TarotCard_Hierophant,
        TarotCard_HighPriestess,
        TarotCard_Star,
        TarotCard_Moon,
        TarotCard_Sun,
        TarotCard_Emperor,
        TarotCard_Justice,
        TarotCard_Devil,
    }
}
