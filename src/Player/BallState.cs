/*
 * Ball states; Normal comes first, so it is the default value.
 */
namespace Player
{
    public enum BallState
    {
        Normal,
        Good,
        Error,
        Talk,
        Win
    }
}
