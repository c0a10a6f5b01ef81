/*
 * Kinds of sprite animation: fading in, fading out, or spinning.
 */
namespace Features.Dialogue
{
    public enum SpriteAnimation
    {
        FadeIn,
        FadeOut,
        Spin
    }
}
