/*
 * Plays a dialogue as a list of localized lines, typing each one character by character and
 * passing inline <...> tags to a TagReader, which calls back into the public methods here for
 * title, images, colour, pauses, choices and exits. UpdateView schedules Play after a short
 * real-time delay. Play reloads the lines when the module names a different dialogue, and
 * otherwise retypes the current line. PlayNext moves to the next line and is the path that clicks,
 * choices and Initialize all use. The Typing and IsChoice properties raise their events only on
 * change, for buttons and indicators to follow.
 */
using Features.Loading;
using Features.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Features.Dialogue
{
    public sealed class DialogueController : Modules.ModuleProvider<Localization.LocModule, UI.UiModule>
    {
        public event System.Action OnLineChange = () => { };
        public event System.Action<string, int> OnChoiceAdd = (a, b) => { };

        public event System.Action<bool> OnChoice = (a) => { };
        public event System.Action<bool> OnTyping = (a) => { };

        [SerializeField]
        private TextMeshProUGUI lineTextView;

        [SerializeField]
        private TextMeshProUGUI titleTextView;

        [SerializeField, Space]
        private AnimatedImageView bgImage;

        [SerializeField]
        private AnimatedImageView sprImage;

        private List<string> lines = new ();
        /// <summary>
        /// -1 means no line shown yet; PlayNext increments before typing, so the first line typed
        /// is index 0.
        /// </summary>
        private int index = -1;
        private bool typing;
        private float textSpeed = 0.025f;
        private float signSpeed = 0.05f;
        /// <summary>
        /// Cached and reused for every character; OnTextSpeedChange rebuilds both waits from
        /// textSpeed and signSpeed.
        /// </summary>
        private WaitForSecondsRealtime waitForSeconds;
        private WaitForSecondsRealtime waitForSecondsSign;
        private bool isChoice;

        private string currentDialogue;
        /// <summary>
        /// Set by PlayNext or ChoiceSelected while typing; Typer then stops yielding and writes the
        /// rest of the line in a single frame.
        /// </summary>
        private bool skip;

        private readonly char tagOpen = '<';
        private readonly char tagClose = '>';

        private TagReader tagReader;
        private Coroutine coroutine;
        /// <summary>
        /// Read position in the current line, kept as a field so that after a wait tag TypePause
        /// can restart Typer at the same character.
        /// </summary>
        private int i;

        private Animator animator;

        /// <summary>
        /// Set by an exit tag; the next PlayNext then stops the dialogue instead of advancing.
        /// </summary>
        private bool exit;

        private string line;

        public bool IsChoice
        {
            get => isChoice;
            set
            {
                if (isChoice != value)
                {
                    isChoice = value;
                    OnChoice(value);
                }
            }
        }

        public bool Typing
        {
            get => typing;
            set 
            {
                if(typing != value)
                {
                    typing = value;
                    OnTyping(value);
                }
                
            }
        }

        private void Awake()
        {
            lineTextView.text = "";
            titleTextView.text = "";
            animator = GetComponent<Animator>();
            tagReader = new TagReader(this);
        }

        public void SetAnimationTrigger(string trigger)
        {
            animator.SetTrigger(trigger);
        }

        protected override void UpdateView()
        {
            base.UpdateView();
            OnTextSpeedChange();
            StartCoroutine(DelayedAction(0.1f, Play));
        }

        private void OnTextSpeedChange()
        {
            waitForSeconds = new WaitForSecondsRealtime(textSpeed);
            waitForSecondsSign = new WaitForSecondsRealtime(signSpeed);
        }

        private IEnumerator DelayedAction(float delay, System.Action callback)
        {
            yield return new WaitForSecondsRealtime(delay);
            callback();
        }

        private void Play()
        {
            // Stop and OpenWindow clear currentDialogue, so after either one the next Play reloads
            // the lines instead of retyping the old one.
            if (currentDialogue != module.NextDialogue)
            {
                Initialize();
            }
            else
                TypeLine();
        }

        private async void Initialize()
        {
            index = -1;
            lines.Clear();
            lines.AddRange(await module.GetLocalizedText());
            currentDialogue = module.NextDialogue;
            PlayNext();
        }

        public void PlayNext()
        {
            if (isChoice)
                return;

            // A call during typing only asks for a skip; the call after the line finishes is the
            // one that advances.
            if (!typing)
            {
                // Example: with 3 lines and index 2, index + 1 is 3, so the dialogue stops instead
                // of reading past the end.
                if (exit || (index + 1) >= lines.Count)
                {
                    Stop();
                    return;
                }

                ++index;
                TypeLine();
            }
            else
                skip = true;
        }

        public void SetColor(string color)
        {
            // Only characters typed after this opening colour tag take the colour. It lasts until
            // TypeLine empties the text for the next line.
            lineTextView.text += "<color=" + color + ">";
        }

        public void SetTitle(string title)
        {
            titleTextView.text = title;
        }

        public async Task SetBackground(string path, int id)
        {
            bgImage.SetSprite(await module.GetSprite(path), id);
        }

        /// <summary>
        /// Lets TagReader start a background change without awaiting it.
        /// </summary>
        public async void SetBgSprite(string path, int id) 
        {
            await SetBackground(path, id);
        }

        public async void SetSprite(string path, int id)
        {
            sprImage.SetSprite(await module.GetSprite(path), id);
        }

        public void AddChoice(string content, string parameter = null, string maxCount = null)
        {
            IsChoice = true;
            // A numeric parameter is a 1-based line number. Example: "3" gives id 2, and
            // ChoiceSelected then sets index 2, so PlayNext types index 3. With no number the id
            // is the current index, so play goes on with the following line.
            OnChoiceAdd.Invoke(
                content,
                int.TryParse(parameter, out int number) ? number - 1 : index);
        }

        public bool ChoiceSelected(int id)
        {
            // A running coroutine means the line holding the choice is still typing. The click
            // then only speeds it up, and the caller keeps the buttons.
            if (coroutine != null)
            {
                skip = true;
                return false;
            }
            else
            {
                index = id;
                IsChoice = false;
                PlayNext();
                return true;
            }
        }
        
        private bool IsSign(char letter)
        {
            // True for '!' through '/', the punctuation and symbols just below the digits; these
            // get the longer signSpeed pause.
            return (letter > ' ' && letter < '0');
        }

        public void Wait(float seconds)
        {
            // Stops the typer that read the wait tag. TypePause later starts a new Typer on the
            // same line, which resumes from field i.
            StopCoroutine(coroutine);
            coroutine = null;
            StartCoroutine(TypePause(seconds));
        }

        private IEnumerator TypePause(float seconds)
        {
            yield return new WaitForSecondsRealtime(seconds);
            coroutine = StartCoroutine(Typer(lines[index]));
        }

        private void TypeLine()
        {
            Typing = true;
            skip = false;
            i = 0;
            lineTextView.text = string.Empty;
            // Typing becomes true here and turns false only when Typer finishes, which drives the
            // button lock and the typing indicator.
            coroutine = StartCoroutine(Typer(lines[index]));
        }

        private IEnumerator Typer(string str)
        {
            line = str;

            while (i < line.Length)
            {
                // A skipped line types the rest at once.
                if (!skip)
                    yield return null;

                var c = line[i];
                // On '<' the loop collects characters up to the next '>' and then steps past it.
                // Example: for "<wait=1>" at i 0, tag becomes "wait=1", i stops at 6, and i += 2
                // moves it to 8, just past '>'.
                if (c.Equals(tagOpen))
                {
                    string tag = "";
                    do
                    {
                        tag += line[++i];
                        c = line[i + 1];
                    } 
                    while(!c.Equals(tagClose));

                    i += 2;
                    tagReader.Read(tag);
                }
                else
                {
                    if (!skip)
                        yield return IsSign(line[i]) ? waitForSecondsSign : waitForSeconds;
                    lineTextView.text += line[i];
                    ++i;
                }
            }

            // Until Typing turns false a frame later, PlayNext still treats a click as a skip
            // request.
            OnLineChange();
            yield return null;
            Typing = false;
            coroutine = null;
        }

        public void Exit(int index = 0)
        {
            // Subtracting one matches the increment in PlayNext, so index n would be the next line
            // typed.
            this.index = index - 1;
            exit = true;
        }

        public void OpenWindow(string win)
        {
            // Clearing currentDialogue makes the next Play reload from the module instead of
            // retyping the old line.
            currentDialogue = "";
            secondModule.WindowController.ForceOpen(win, true);
        }

        public void Pause()
        {
            StopCoroutine(coroutine);
            coroutine = null;
        }

        public void Stop()
        {
            currentDialogue = "";
        }

        private void OnDisable()
        {
            // The fields are written directly so no OnTyping or OnChoice events fire while
            // disabling; the next enable starts with no choice pending, no exit flag and empty
            // text.
            typing = false;
            coroutine = null;
            isChoice = false;
            exit = false;
            titleTextView.text = "";
            lineTextView.text = "";
        }
    }
}
