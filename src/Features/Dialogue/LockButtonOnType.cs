/*
 * Keeps a button non-interactable while the parent dialogue controller is typing. On enable it
 * subscribes to OnTyping and applies the current Typing value at once, so the button is right even
 * if typing began while it was disabled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Features.Dialogue
{
    [RequireComponent(typeof(Button))]
    public class LockButtonOnType : MonoBehaviour
    {
        private DialogueController dialogueController;
        private Button button;

        private void Awake()
        {
            button = GetComponent<Button>();
            dialogueController = GetComponentInParent<DialogueController>();
        }

        private void OnEnable()
        {
            dialogueController.OnTyping += OnTyping;
            OnTyping(dialogueController.Typing);
        }

        private void OnTyping(bool typing)
        {
            button.interactable = !typing;
        }

        private void OnDisable()
        {
            dialogueController.OnTyping -= OnTyping;
        }
    }
}
