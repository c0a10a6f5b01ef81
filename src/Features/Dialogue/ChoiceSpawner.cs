/*
 * Turns each choice the dialogue controller announces into a pooled button whose click reports
 * that choice's target index back to the controller. Buttons spawned while enabled are gathered in
 * a list. They go back to the pool, deactivated and with their listeners removed, once the
 * controller accepts a selection or this component is disabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Features.Spawner;

namespace Features.Dialogue
{
    public sealed class ChoiceSpawner : MonoBehaviour
    {
        [SerializeField]
        private Transform choiceGrid;

        [SerializeField]
        private Button choiceBtn;

        private DialogueController controller;      
        private StackPool choicePool;

        private List<Button> choices = new ();

        private void Awake()
        {
            controller = GetComponentInParent<DialogueController>();
            choicePool = new StackPool(choiceBtn.gameObject, choiceGrid, 0);
        }

        private void OnEnable()
        {
            controller.OnChoiceAdd += AddChoice;
        }

        private void AddChoice(string content, int nextIndex)
        {
            var button = choicePool.Spawn().GetComponent<Button>();
            button.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = content;
            button.onClick.AddListener(() =>
            {
                OnChoiceClick(nextIndex);
            });
            choices.Add(button);
            // Selecting the first button after every addition keeps focus on the top choice,
            // however many are added.
            choices[0].Select();
        }

        private void OnChoiceClick(int id)
        {
            // The controller refuses while a line is still typing and only sets its skip flag, so
            // the buttons stay until a later click is accepted.
            if(controller.ChoiceSelected(id))
            {
                ClearChoices();
            }
        }

        private void ClearChoices()
        {
            choices.Reverse();
            foreach(var b in choices)
            {
                b.gameObject.SetActive(false);
                // A pooled button is reused, so a listener left in place would also report the old
                // choice's index on the next click.
                b.onClick.RemoveAllListeners();
            }
            choices.Clear();
        }

        private void OnDisable()
        {
            ClearChoices();
            controller.OnChoiceAdd -= AddChoice;
        }
    }
}
