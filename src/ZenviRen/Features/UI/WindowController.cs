/*
 * Keeps a stack of open UI windows, each loaded from a prefab named after it, and rebuilds it on
 * every scene load: scene index 0 opens Menu, any other opens GameOverlay. A busy flag serialises
 * transitions: Open, Close and CloseTo drop calls while busy, whereas ForceOpen polls until it
 * clears. The history and order stacks are pushed and popped together, so order's top names
 * history's top window. The closes counter lets an open that finishes after CloseAll skip
 * recording its window.
 */
using System.Collections.Generic;
using Features.Loading;
using UnityEngine;
using UnityEngine.SceneManagement;
namespace ZenviRen.Features.UI {
    public sealed class WindowController : System.IDisposable {
        private const string prefabPath = "Assets/Features/UI/Prefabs/";
        private ObjectLoader<Window> loader;
        private bool busy;
        /// <summary>
        /// Counts CloseAll calls, so a transition begun before one does not push onto the new stack.
        /// </summary>
        private int closes;
        public bool Busy => busy;
        /// <summary>
        /// User is navigating through the window
        /// </summary>
        private readonly Stack<Window> history = new Stack<Window>();
        /// <summary>
        /// Works with History to keep track of the latest opened window
        /// </summary>
        private readonly Stack<string> order = new Stack<string>();
        public WindowController(Transform parent) {
            this.loader = new ObjectLoader<Window>(50, parent);
            SceneManager.sceneLoaded += OnSceneLoad;
            // The scene already active at construction raises no sceneLoaded event, so its window
            // is opened here.
            OnLoad(SceneManager.GetActiveScene().buildIndex);
        }
        private void OnSceneLoad(Scene scene, LoadSceneMode mode) => OnLoad(scene.buildIndex);
        private void OnLoad(int index) {
            CloseAll();
            if (index == 0) Open("Menu");
            else Open("GameOverlay");
        }
        public void CloseAll() {
            closes++;
            // Clearing busy lets the new scene's Open proceed even while an earlier transition is
            // still awaiting.
            busy = false;
            loader.Clear();
            history.Clear();
            order.Clear();
        }
        /// <summary>
        /// The code is forcing the window to be pushed to the top of the stack
        /// </summary>
        public async void ForceOpen(string window, bool closePrevious = true) {
            // Runs before the busy wait, so a request for the top window returns at once.
            if (order.Count > 0 && order.Peek() == window) {
                Debug.Log((busy ? $"ignored {window} FORCE OPEN" : $"{window} already opened"));
                return;
            }
            while (busy) await Awaitable.WaitForSecondsAsync(0.1f);
            // A window already in the stack is revealed by closing those above it rather than
            // loading a second copy.
            if (order.Contains(window)) await CloseTo(window);
            else await Open(window, closePrevious);
        }
        public async Awaitable CloseTo(string window) {
            if (busy) {
                Debug.Log($"ignored {(order.Count > 0 ? order.Peek() : "window")} CLOSE");
                return;
            }
            busy = true;
            // The bottom window is never closed; if window is absent from the stack, this closes
            // down to that bottom one.
            while (history.Count > 1 && order.Peek() != window) {
                await history.Pop().Close();
                order.Pop();
            }
            busy = false;
        }
        public async Awaitable Open(string window, bool closePrevious = true) {
            if (busy || order.Count > 0 && order.Peek() == window) {
                Debug.Log((busy ? $"ignored {window} OPEN" : $"{window} already opened"));
                return;
            }
            busy = true;
            await OpenWin(window, closePrevious);
        }
        /// <summary>
        /// Load or Instantiate
        /// </summary>
        private async Awaitable OpenWin(string window, bool closePrevious = true) {
            // Snapshot of closes; if CloseAll runs during the awaits below, the loaded window is
            // not recorded and busy is left to the newer transition.
            var close = closes;
            if (closePrevious)
            while (history.Count > 0) {
                await history.Pop().Close();
                order.Pop();
            }

            var win = await loader.GetAsset($"{prefabPath}{window}.prefab");
            await win.Open();
            if (close != closes) return;
            history.Push(win);
            order.Push(window);
            busy = false;
        }
        public async Awaitable Close() {
            if (busy) {
                Debug.Log($"ignored {(order.Count > 0 ? order.Peek() : "window")} CLOSE");
                return;
            }
            busy = true;
            // With one window left nothing is closed, so the root window stays open.
            if (history.Count > 1) {
                await history.Pop().Close();
                order.Pop();
            }
            busy = false;
        }
        public void Dispose() {
            order.Clear();
            history.Clear();
            // Detaching stops later scene loads from reopening windows on this disposed
            // controller.
            SceneManager.sceneLoaded -= OnSceneLoad;
            loader.Clear();
        }
    }
}
