/*
 * A UI window shown and hidden by playing start and end animations on its BaseAnimator, taking
 * raycasts only while fully open. Open and Close each wait openTime, so input turns on only after
 * that delay.
 */
using Features.Animation;
using System;
using UnityEngine;

namespace ZenviRen.Features.UI
{
    [RequireComponent(typeof(BaseAnimator))]
    [RequireComponent(typeof(CanvasGroup))]
    [RequireComponent(typeof(Canvas))]
    public class Window : MonoBehaviour
    {
        [SerializeField] private float openTime = 0.2f;
        [SerializeField] private string startAnimKey = "Start";
        [SerializeField] private string endAnimKey = "End";
        [SerializeField] private int planeDistance = 70;
        [SerializeField] private bool cameraMode = true;

        private CanvasGroup canvasGroup;
        private BaseAnimator animator;
        private Canvas canvas;

        public float OpenDuration => openTime;

        private void Awake()
        {
            canvas = GetComponent<Canvas>();
            animator = GetComponent<BaseAnimator>();
            canvasGroup = GetComponent<CanvasGroup>();
            // Raycasts stay off until Open completes, so the window cannot be clicked while
            // hidden.
            canvasGroup.blocksRaycasts = false;
        }

        private void OnEnable()
        {
            // A window with no camera is moved to screen-space-camera on Camera.main at
            // planeDistance; one that already has a camera keeps it.
            if(cameraMode &&canvas.worldCamera == null)
            {
                canvas.renderMode = RenderMode.ScreenSpaceCamera;
                canvas.worldCamera = Camera.main;
                canvas.planeDistance = planeDistance;
            }
        }

        public async Awaitable Open()
        {
            // On a window that starts inactive, activating it first runs Awake and OnEnable, so
            // the components are cached before Play.
            gameObject.SetActive(true);
            animator.Play(startAnimKey);
            await Awaitable.WaitForSecondsAsync(openTime);
            canvasGroup.blocksRaycasts = true;
        }

        public async Awaitable Close()
        {
            canvasGroup.blocksRaycasts = false;
            animator.Play(endAnimKey);
            await Awaitable.WaitForSecondsAsync(openTime);
            gameObject.SetActive(false);
        }
    }
}
