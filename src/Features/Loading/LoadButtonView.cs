/*
 * A button that, on click, loads the scene picked in the inspector through the UI module's loading
 * controller.
 */
using UnityEngine;
using Features.UI;
using Features.Modules;
using UnityEngine.UI;

namespace Features.Loading
{
    public class LoadButtonView : ProvidedButton<UiModule>
    {
        [SerializeField]
        protected SceneInfo nextScene;

        protected override void OnClick()
        {
            module.LoadingController.LoadScene(nextScene);
        }
    }
}
