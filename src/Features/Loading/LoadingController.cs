/*
 * Loads scenes asynchronously behind a loading screen, with a single instance kept across scene
 * changes and exposed through a static field. LoadScene starts Load only when no load is running.
 * Load stops game time, raises onLoadStart and waits the start delay. It then polls the operation
 * and reports progress; once progress reaches 0.9 and the timeout has passed, it allows
 * activation, waits the end delay and raises onComplete. Views subscribe to the three events.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Features.Loading
{
    public class LoadingController : MonoBehaviour
    {
        public event System.Action onLoadStart = () => { };

        public event System.Action<float> onSceneProgressLoadChanged = (a) => { };

        public event System.Action onComplete = () => { };

        public static LoadingController Instance;

        [SerializeField, Range(0f, 1f)]
        protected float startDelay = 1f;

        [SerializeField, Range(0f, 10f)]
        protected float loadingTimeout = 3f;

        [SerializeField, Range(0f, 1f)]
        protected float endDelay = 1f;

        protected float loadProgress = 0f;
        protected Coroutine coroutine = null;

        protected WaitForSecondsRealtime startDelayRealtime;
        protected WaitForSecondsRealtime endDelayRealtime;

        public float LoadProgress
        {
            get => loadProgress;
            protected set 
            {
                if (loadProgress != value)
                {
                    loadProgress = value;
                    onSceneProgressLoadChanged(loadProgress);
                }
            }
        }

        protected void Awake()
        {
            // A controller in a later scene destroys itself, so Instance keeps pointing at the
            // first one.
            if (Instance == null)
            {
                Instance = this;
                DontDestroyOnLoad(gameObject);
                startDelayRealtime = new WaitForSecondsRealtime(startDelay);
                endDelayRealtime = new WaitForSecondsRealtime(endDelay);
            }
            else
                Destroy(gameObject);
        }

        public void LoadScene(SceneInfo sceneInfo)
        {
            if (coroutine == null)
                coroutine = StartCoroutine(Load(sceneInfo));
        }

        protected IEnumerator Load(SceneInfo sceneInfo)
        {
            // Scaled time stops during the load; every wait here uses real time, so the delays
            // still run out.
            Time.timeScale = 0;
            
            onLoadStart();
            yield return startDelayRealtime;

            Resources.UnloadUnusedAssets();
            var asyncOperation = SceneManager.LoadSceneAsync(sceneInfo.ToString());
            // While activation is held, Unity reports progress only up to 0.9 and the scene stays
            // inactive.
            asyncOperation.allowSceneActivation = false;

            float loadStartTime = Time.unscaledTime;
            while (!asyncOperation.isDone && isActiveAndEnabled)
            {
                LoadProgress = asyncOperation.progress;

                // Example: with loadingTimeout 3, a scene ready after 1 s is held until 3 s of
                // real time have passed since polling began, so the loading screen stays up at
                // least that long.
                if (asyncOperation.progress >= 0.9f && Time.unscaledTime - loadStartTime > loadingTimeout)
                {
                    asyncOperation.allowSceneActivation = true;
                    yield return endDelayRealtime;
                    onComplete();
                }

                yield return null;
            }

            // Time comes back and the handle is cleared only when the loop ends, which lets the
            // next LoadScene call start.
            Time.timeScale = 1f;
            coroutine = null;
        }
    }
}
