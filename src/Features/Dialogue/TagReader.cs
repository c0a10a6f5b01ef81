/*
 * Reads the text of one inline dialogue tag and calls the matching DialogueController method. The
 * content is split on ':' when it has one and on '=' otherwise; the first part picks the command
 * and the rest are its arguments. Unknown commands and the se and bgm commands do nothing.
 */
using System.Linq;
using UnityEngine;

namespace Features.Dialogue
{
    public class TagReader
    {
        private DialogueController dialogueController;

        public TagReader(DialogueController dialogueController)
        {
            this.dialogueController = dialogueController;
        }

        public void Read(string tagContent)
        {
            // A ':' anywhere takes precedence: "bg:sky:1" and "bg=sky" both parse, but "bg=a:b"
            // splits into "bg=a" and "b" and matches no command.
            var contentList = tagContent.Contains(':') ?
                tagContent.Split(':').ToList() :
                tagContent.Split('=').ToList();

            switch (contentList[0])
            {
                case "title":
                    dialogueController.SetTitle(contentList[1]);
                    break;
                case "bg":
                    // The optional third part is the image's animation index, and -1 means the
                    // sprite is swapped only. int.Parse throws if that part is not a number.
                    dialogueController.SetBgSprite(contentList[1],
                        contentList.Count > 2 ? int.Parse(contentList[2]) : -1);
                    break;
                case "spr":
                    dialogueController.SetSprite(
                         contentList[1],
                         contentList.Count > 2 ? int.Parse(contentList[2]) : -1);
                    break;
                case "wait":
                    // The invariant culture makes "0.5" mean half a second whatever the device
                    // locale.
                    dialogueController.Wait(
                        float.Parse(contentList[1], System.Globalization.CultureInfo.InvariantCulture));
                    break;
                case "choice":
                    dialogueController.AddChoice(
                        contentList[1],
                        contentList.Count > 2 ? contentList[2] : null);
                    break;
                case "se":
                    break;
                case "bgm":
                    break;
                case "anim":
                    dialogueController.SetAnimationTrigger(contentList[1]);
                    break;
                case "color":
                    // An empty value, as in "color=", falls back to white.
                    dialogueController.SetColor(contentList[1] != "" ? contentList[1] : "white");
                    break;
                case "exit":
                    // A non-numeric target becomes 0.
                    dialogueController.Exit(int.TryParse(contentList[1], out var id) ? id : 0);
                    break;
                case "window":
                    dialogueController.OpenWindow(contentList[1]);
                    break;
                case "load":
                    // The number is cast to the SceneInfo enum, whose name the loading controller
                    // hands to the scene manager; a non-number gives value 0.
                    Loading.LoadingController.Instance.LoadScene(
                        (Loading.SceneInfo)(int.TryParse(contentList[1], out var scene) ? scene : 0)
                        );
                    break;
                default:
                    return;
            }
        }
    }
}
