using Cards;

namespace Features.Dialogue
{
    /// <summary>
    /// Advances the dialogue on click. The click is disabled while choices are shown.
    /// </summary>
    public sealed class DialogueClickButton : AbstractButton
    {
        private DialogueController dialogueController;

        protected override void Awake()
        {
            base.Awake();
            dialogueController = GetComponentInParent<DialogueController>();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            dialogueController.OnChoice += OnChoice;
        }

        private void OnChoice(bool isChoice)
        {
            // Disables only the Button component, so the GameObject stays visible.
            button.enabled = !isChoice;
        }

        protected override void OnClick()
        {
            dialogueController.PlayNext();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            dialogueController.OnChoice -= OnChoice;
        }
    }
}
