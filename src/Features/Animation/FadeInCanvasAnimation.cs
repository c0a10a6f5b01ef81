/*
 * A start animation that fades from transparent to opaque; Awake hides the group, so it stays
 * invisible until Play.
 */
namespace Features.Animation
{
    public class FadeInCanvasAnimation : FadeCanvasAnimation, StartAnimation
    {
        protected override void Awake()
        {
            base.Awake();
            canvasGroup.alpha = 0f;

        }
        public void Play()
        {
            base.Play(0f, 1f);
        }
    }
}
