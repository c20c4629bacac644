/*
 * Three roles: Delegate is 0, VIP 1 and Chairperson 2.
 */
namespace Elrofen.Cameras.MikeAutomation.Confero360
{
    public enum Role
    {
        Delegate,
        VIP,
        Chairperson
    }
}
