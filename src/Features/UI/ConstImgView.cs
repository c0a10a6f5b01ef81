/*
 * Shows an image as locked or unlocked, depending on whether a PlayerPrefs key named by its id
 * exists. A locked image is hidden by setting its CanvasGroup alpha to 0; an unlocked one plays
 * the attached IAnimation. Start reads the key first, and each later enable reads it again,
 * refreshing the view only when the stored state changed.
 */
using Features.Dialogue;
using UnityEngine;
using UnityEngine.UI;

namespace Features.UI
{

    [RequireComponent(typeof(IAnimation))]
    [RequireComponent(typeof(CanvasGroup))]
    public sealed class ConstImgView : MonoBehaviour
    {
        [SerializeField] private string constId;
        [SerializeField] private Image image;
        public Popup.PageView Page;
        private IAnimation startAnimation;
        private CanvasGroup canvasGroup;
        public bool IsActive => gameObject.activeInHierarchy;
        public bool Unlocked { get; set; }
        public string Id => constId;

        private void Start()
        {
            canvasGroup = GetComponent<CanvasGroup>();
            startAnimation = GetComponent<IAnimation>();
            
            Unlocked = PlayerPrefs.HasKey(Id);
            
            UpdateView(Unlocked);
        }

        private void OnEnable()
        {
            // Skips the first enable, which runs before Start has fetched the animation and the
            // CanvasGroup.
            if (startAnimation == null)
                return;

            var loaded = PlayerPrefs.HasKey(Id);
            
            if (Unlocked != loaded)
            {
                UpdateView(loaded);
            }
        }

        public void UpdateView(bool unlocked)
        {
            Unlocked = unlocked;
            
            if (!Unlocked)
            {
                canvasGroup.alpha = 0;
            }
            else
            {
                UnlockAnim();
            }
        }

        public void UnlockAnim()
        {
            Unlocked = true;
            startAnimation.Play();
        }
    } 
}
