/*
 * Base for views that cache the sibling TextMeshProUGUI in Awake; overrides must call base.Awake.
 */
using TMPro;
using UnityEngine;

namespace ZenviRen.Features.UI
{
    [RequireComponent(typeof(TextMeshProUGUI))]
    public abstract class AbstractTextView : MonoBehaviour
    {
        protected TextMeshProUGUI text;

        protected virtual void Awake()
        {
            text = GetComponent<TextMeshProUGUI>();
        }
    }
}
