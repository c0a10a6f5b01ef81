/*
 * Sound identifiers; the enum's default value is Click, not None.
 */
using UnityEngine;

namespace Features.Audio
{
    public enum Sounds
    {
        Click,
        Menu,
        Game,
        None,
        Cloud,
        Voice,
        Match,
        Wrong,
        Take,
        Explosion,
        Appear
    }
}
