/*
 * Enumerates the three axes X, Y and Z, valued 0, 1 and 2.
 */
namespace VLabGeneralAbility
{
    public enum RotateAxis
    {
        X,
        Y,
        Z,
    }
}
