/*
 * Base for views that follow a LoadingController. Start subscribes the three abstract handlers to
 * its start, progress and completion events, and OnDestroy unsubscribes them. The bool test on the
 * Unity object skips that step when the controller is already destroyed.
 */
using UnityEngine;

namespace Features.Loading
{
    public abstract class AbstractLoadView : MonoBehaviour
    {
        [SerializeField]
        protected LoadingController loadingController;

        public abstract void OnLoadStart();
        public abstract void OnUpdateProgressValue(float inputValue);
        public abstract void OnComplete();

        protected virtual void Start()
        {
            loadingController.onLoadStart += OnLoadStart;
            loadingController.onSceneProgressLoadChanged += OnUpdateProgressValue;
            loadingController.onComplete += OnComplete;
        }

        protected virtual void OnDestroy()
        {
            if (loadingController)
            {
                loadingController.onLoadStart -= OnLoadStart;
                loadingController.onSceneProgressLoadChanged -= OnUpdateProgressValue;
                loadingController.onComplete -= OnComplete;
            }
        }
    }
}
