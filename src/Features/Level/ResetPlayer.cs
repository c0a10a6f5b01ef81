/*
 * A button that resets the level module, rebuilding the player and deck.
 */
using Features.Modules;

namespace Features.Level
{
    public class ResetPlayer: ProvidedButton<LevelModule>
    {
        protected override void OnClick()
        {
            module.Reset();
        }
    }
}
