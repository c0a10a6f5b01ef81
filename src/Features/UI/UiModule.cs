/*
 * A module that owns the UI window controller and the loading controller, plus a cursor texture
 * loaded through Addressables. CreateModule builds the WindowController on a new "UI" GameObject.
 * Load fetches the cursor, then waits for LoadingController.Instance to exist before finishing
 * base loading. Busy forwards the window controller's state.
 */
using System.Threading.Tasks;
using ZenviRen.Features.UI;
using UnityEngine;
using Features.Modules;
using Features.Loading;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Features.UI
{
    public sealed class UiModule : AbstractModule
    {
        public WindowController WindowController { get; private set; }
        public LoadingController LoadingController { get; private set; }
        public bool Busy => WindowController.Busy;
        private const string cursorPath = "Assets/Features/UI/cur2.png";
        private AsyncOperationHandle<Texture2D> cursorHandle;
        public Texture2D SelectCursor { get; private set; }

        protected override void CreateModule()
        {
            WindowController = new WindowController(new GameObject("UI").transform);
        }

        protected override async Awaitable Load()
        {
            cursorHandle = Addressables.LoadAssetAsync<Texture2D>(cursorPath);
            SelectCursor = await cursorHandle.Task;

            // Polls every 0.1 s with no limit, so Load never finishes if no LoadingController
            // instance appears.
            while (LoadingController.Instance == null)
            {
                await Awaitable.WaitForSecondsAsync(0.1f);
            }

            LoadingController = LoadingController.Instance;
            await base.Load();
        }

        public override void Dispose()
        {
            base.Dispose();
            WindowController.Dispose();
            // Held until now, so SelectCursor stays loaded while the module lives.
            cursorHandle.Release();
        }
    }
}
