/*
 * Scrolls a credits ScrollRect from startPosition toward endPosition after a real-time delay, then
 * loads the menu scene through LoadingController. Each enable resets the position and starts a new
 * scroll coroutine, and speed is in content units per second, scaled by SpeedParameter.
 */
using Features.Loading;
using ZenviRen.Features.UI;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.Features.UI
{
    /// <summary>
    /// Плавная прокрутка титров до конца, а затем переход в меню.
    /// </summary>
    [RequireComponent(typeof(ScrollRect))]
    public class CreditsScroller : MonoBehaviour
    {
        [Header("Настройки диапазона"), Tooltip("Нормализованная позиция, с которой начинается прокрутка (0 = низ, 1 = верх)")]
        [SerializeField]
        private float startPosition = 1f;

        [Header("Настройки прокрутки"), Tooltip("Скорость прокрутки (единиц в секунду)")]
        [SerializeField] private float scrollSpeed = 30f;

        [SerializeField] private float startTimerDelay = 1f;
        
        [Tooltip("Нормализованная позиция, где прокрутка останавливается")]
        [SerializeField]
        private float endPosition;

        public float SpeedParameter = 1f;
        
        private ScrollRect scrollRect;
        private WaitForSecondsRealtime waitForSeconds;

        private void Awake()
        {
            // The delay is captured once here, so later changes to startTimerDelay do not affect
            // it.
            waitForSeconds = new WaitForSecondsRealtime(startTimerDelay);
            scrollRect = GetComponent<ScrollRect>();
        }

        private void OnEnable()
        {
            ResetScroll();
            StartCoroutine(Scroll());
        }

        private System.Collections.IEnumerator Scroll()
        {
            yield return waitForSeconds;
            // The loop ends once the component is disabled or its object deactivated.
            while (isActiveAndEnabled)
            {
                // Dividing by content height turns units per second into normalized position:
                // speed 30, SpeedParameter 1 and height 1500 give 0.02 per second, so going from 1
                // to 0 takes 50 seconds, on unscaled time so it keeps running while Time.timeScale
                // is 0.
                scrollRect.verticalNormalizedPosition -= scrollSpeed * SpeedParameter * Time.unscaledDeltaTime / GetContentHeight();
                yield return null;
                if (scrollRect.verticalNormalizedPosition <= endPosition)
                {
                    LoadingController.Instance.LoadScene(SceneInfo.Menu);
                }
            }
        }

        private void ScrollContent()
        {
            scrollRect.verticalNormalizedPosition += scrollSpeed * Time.unscaledDeltaTime / GetContentHeight();

            if (scrollRect.verticalNormalizedPosition >= endPosition)
            {
                LoadingController.Instance.LoadScene(SceneInfo.Menu);
            }
        }

        private float GetContentHeight()
        {
            // With no content assigned, a height of 1000 is assumed.
            if (scrollRect.content == null) return 1000;
            return scrollRect.content.rect.height;
        }

        private void ResetScroll()
        {
            scrollRect.verticalNormalizedPosition = startPosition;
        }

        public void SetSpeed(float speed)
        {
            scrollSpeed = speed;
        }
    }
}
