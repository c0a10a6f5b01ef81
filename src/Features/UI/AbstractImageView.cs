/*
 * Base for view components that cache their GameObject's Image during Awake for subclasses.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Features.UI
{
    [RequireComponent(typeof(Image))]
    public abstract class AbstractImageView : MonoBehaviour
    {
        protected Image image;

        /// <summary>
        /// Overrides must call base.Awake, or image stays null.
        /// </summary>
        protected virtual void Awake()
        {
            image = GetComponent<Image>();
        }
    }
}
