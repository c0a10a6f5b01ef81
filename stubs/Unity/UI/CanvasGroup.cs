// Stand-in for UnityEngine.CanvasGroup (engine substitute for running the scripts outside Unity).
namespace UnityEngine
{
    // Fades and gates raycasts and interaction for its object and everything below it
    // (the gating is applied by UnityEngine.EventSystems.EventSystem).
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool blocksRaycasts = true;
        public bool interactable = true;
    }
}
