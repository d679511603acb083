/*
 * Numbers the three coordinate axes X, Y and Z as 1, 2 and 3.
 */
namespace CommonSettings.Symbols
{
    public enum Axis
    {
        X_Axis = 1,
        Y_Axis = 2,
        Z_Axis = 3,
    }
}
