/*
 * An end animation that fades from opaque to transparent when PlayEnd is called.
 */
namespace Features.Animation
{
    public class FadeOutCanvasAnimation : FadeCanvasAnimation, EndAnimation
    {
        public void PlayEnd()
        {
            base.Play(1f, 0f);
        }
    }
}
