/*
 * Two playback contracts: StartAnimation offers Play and Stop, and EndAnimation offers PlayEnd and
 * Stop.
 */
using DG.Tweening;
using Features.UI.Popup;
using UnityEngine;

// ReSharper disable InconsistentNaming

namespace Features.Animation
{
    public interface StartAnimation
    {
        void Play();
        void Stop();
    }

    public interface EndAnimation
    {
        void PlayEnd();
        void Stop();
    }
}
