/*
 * Internal contract for dialogue animations that expose a single Play call.
 */
using DG.Tweening;

namespace Features.Dialogue
{
    internal interface IAnimation
    {
        void Play();
    }
}
