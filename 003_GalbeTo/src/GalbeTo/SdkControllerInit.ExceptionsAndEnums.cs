/*
 * Declares four named values, implicitly numbered 0 through 3 in declaration order.
 */
namespace GalbeTo
{
    public enum LicenseEnum
    {
        SD,
        HD,
        K4,
        K8
    }
}
