/*
 * Declares an empty internal class with no members.
 */
namespace AlreNor.Hub
{
    internal class CrossPromotion
    {
    }
}
