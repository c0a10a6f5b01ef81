/*
 * Supplies localized text and dialogue sprites. Load waits until the world holds a UI module,
 * takes its window controller, then loads the UI text CSV and parses it for the current language;
 * setting Key parses it again. SetDialogue or StartDialogue picks a dialogue id, and StartDialogue
 * also opens a window. GetLocalizedText then loads that id's CSV and returns its lines for the
 * language. Dispose clears the text cache and saves the language.
 */
using Features.Loading;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace Features.Localization
{
    public sealed class LocModule : Modules.AbstractModule
    {
        /// <summary>
        /// Each cache holds up to 50 keys before evicting.
        /// </summary>
        private AssetLoader<TextAsset> assetLoader = new(50);
        private AssetLoader<Sprite> spriteLoader = new(50);

        private Language key;
        private readonly string replacement = "#";

        private const string uiAssetPath = "Assets/Features/Loc/Data/uiText.csv";
        private const string defaultPath = "Assets/Features/Loc/Data/";
        private const string defaultSpritePath = "Assets/Features/UI/Sprites/";

        private TextAsset uiText;
        private string nextDialogue;
        private CsvLoader csvLoader = new();
        private ZenviRen.Features.UI.WindowController windowController;

        public string NextDialogue => nextDialogue;
        
        public Language Key
        {
            get => key;
            set
            {
                if (key != value)
                {
                    key = value;
                    // Parsing again makes GetLocalizedValue return the new language at once.
                    csvLoader.Load(uiText.text, key);
                }
            }
        }

        public string AlertMessage { get; private set; }

        public string AlertSprite { get; private set; }

        protected override void CreateModule()
        {
            // With no saved language, GetInt returns 0, the enum's zero value.
            key = (Language)PlayerPrefs.GetInt("Language");
        }

        protected override async Awaitable Load()
        {
            while (!world.Has<Features.UI.UiModule>())
            {
                await Awaitable.WaitForSecondsAsync(0.1f);
            }

            windowController = world.Get<Features.UI.UiModule>().WindowController;
            uiText = await assetLoader.GetAsset(uiAssetPath);
            csvLoader.Load(uiText.text, key);

            await base.Load();
        }

        public void AddLogEntry(string line, string title) { }

        public void SetDialogue(string id)
        {
            nextDialogue = id;
        }

        public void StartDialogue(string id, string windowInfo = "Dialogue", bool closePrevious = true)
        {
            nextDialogue = id;
            windowController.ForceOpen(windowInfo, closePrevious);
        }

        private string GetWithArgument(string line, string arg)
        {
            return line.Replace(replacement, arg);
        }

        public string GetLocalizedValue(string id)
        {
            return csvLoader.GetString(id);
        }

        public async Task<List<string>> GetLocalizedText()
        {
            // Example: NextDialogue "intro" loads "Assets/Features/Loc/Data/intro.csv" through the
            // text cache.
            return csvLoader.GetText(await GetFile(nextDialogue), Key);
        }

        public async Task<Sprite> GetSprite(string filename)
        {
            return await spriteLoader.GetAsset(defaultSpritePath + filename);
        }

        private async Task<TextAsset> GetFile(string filename)
        {
            return await assetLoader.GetAsset(defaultPath + filename + ".csv");
        }

        public override void Dispose()
        {
            assetLoader.Clear();
            // CreateModule reads this saved value back on the next start.
            PlayerPrefs.SetInt("Language", (int)key);
        }
    }

}
