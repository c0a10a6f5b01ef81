/*
 * Hides an image while the parent dialogue controller types and shows it when the line ends,
 * changing only the alpha of the colour read in Awake. Nothing is applied on enable, so it waits
 * for the next change.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Features.Dialogue
{
    public sealed class TypingView : MonoBehaviour
    {
        [SerializeField]
        private Image image;

        private DialogueController dialogueController;
        private Color color;

        private void Awake()
        {
            color = image.color;
            dialogueController = GetComponentInParent<DialogueController>();
        }

        private void OnEnable()
        {
            dialogueController.OnTyping += OnTyping;
        }

        private void OnTyping(bool typing)
        {
            color.a = typing ? 0 : 1;
            image.color = color;
        }

        private void OnDisable()
        {
            dialogueController.OnTyping -= OnTyping;
        }
    }
}
