/*
 * States a card can be in: normal, locked, or being dragged.
 */
using UnityEngine;

namespace Cards
{
    public enum CardState
    {
        Normal,
        Locked,
        Dragging
    }
}
