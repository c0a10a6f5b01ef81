/*
 * Button that resumes music after a stop, fading in the last requested track.
 */
using Features.Modules;

namespace Features.Audio {
    public class PlayBgmBtn : ProvidedButton<AudioModule>{
        
        protected override void OnClick()
        {
            module.Model.PlayMusic();
        }

        
    }
}
