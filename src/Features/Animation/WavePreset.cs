/*
 * Keys that CursorWaveAnimator uses to look up and play its wave presets.
 */
namespace Features.Animation
{
    public enum WavePreset
    {
        Cursor,
        Ripple,
        Star,
        Flower,
        Chaos,
        Leaf,
        Rose,
        Prince,
        What
    }
}
