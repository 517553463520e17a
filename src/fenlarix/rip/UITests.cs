/*
 * Declares UITests, an empty sealed class with no members.
 */
namespace fenlarix.rip
{
    public sealed class UITests
    {
        
    }
}
