/*
 * Loads the level data and sprite atlas through Addressables, builds the player for the current
 * level and hands out cards. Data is only set by Load, so GetCurrentLevel, Reset and GetNextCard
 * need Load to have finished first. The level index comes from the saved "level" preference, read
 * on creation and again on each Reset. Play cards come from a shuffled queue that is rebuilt from
 * the level deck whenever it empties, while tutorial cards cycle through the tutorial deck in
 * order.
 */
using System.Collections.Generic;
using System.Linq;
using Data;
using UnityEngine;
using Features.Modules;
using Player;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.U2D;

namespace Features.Level
{
    public class LevelModule : AbstractModule
    {
        public int LevelId = 0;
        const string dataPath = "Assets/Project/_Data/gamedata.json";
        const string atlasPath = "Assets/Features/UI/items.spriteatlasv2";

        private readonly Dictionary<string, Sprite> sprites = new();

        private Queue<CardData> cardQueue = new();

        private Queue<CardData> tutorial = new();
    
        private List<CardData> allCards;
        public PlayerModel Player { get; private set; }
        public GameData Data { get; private set; }
        public IReadOnlyDictionary<string, Sprite> Sprites => sprites;
        public bool Loaded { get; private set; }

        private AsyncOperationHandle<SpriteAtlas> sprHandle;
        private SpriteAtlas atlas;

        /// <summary>
        /// Indexes Data.Levels directly with LevelId, so LevelId must be in range.
        /// </summary>
        public LevelData GetCurrentLevel() => Data.Levels[LevelId];

        protected override void CreateModule()
        {
            // With no saved "level" key this reads 0, the first level.
            LevelId = PlayerPrefs.GetInt("level");
        }

        public override void Reset()
        {
            base.Reset();
            LevelId = PlayerPrefs.GetInt("level");
            Player = new PlayerModel(GetCurrentLevel().PlayerHp);
            allCards = new List<CardData>(GetCurrentLevel().Deck);
            // Clearing the queue makes the next GetNextCard shuffle the new level's deck.
            cardQueue.Clear();
        }

        protected override async Awaitable Load()
        {
            //Setup data
            var dataHandle = Addressables.LoadAssetAsync<TextAsset>(dataPath);
            var data = await dataHandle.Task;
            Data = JsonUtility.FromJson<GameData>(data.text);
            Player = new PlayerModel(GetCurrentLevel().PlayerHp);


            // The text is already parsed into Data, so the asset handle can go.
            dataHandle.Release();
        
            sprHandle = Addressables.LoadAssetAsync<SpriteAtlas>(atlasPath);
            atlas = await sprHandle.Task;
        
            Sprite[] atlasSprites = new Sprite[atlas.spriteCount];
        
            atlas.GetSprites(atlasSprites);

            for (int i = 0; i < atlasSprites.Length; i++)
            {
                // The key is the sprite name cut at its first '(', for example "coin(Clone)"
                // becomes "coin"; two sprites with the same prefix make Add throw.
                sprites.Add(atlasSprites[i].name.Split('(')[0], atlasSprites[i]);
            }

            allCards = new List<CardData>(GetCurrentLevel().Deck);
        

            await base.Load();
        }

        public CardData GetNextCard()
        {
            if (cardQueue.Count == 0)
            {
                List<CardData> set = new List<CardData>(allCards);

                // Each pass moves one random remaining card into the queue, so every deck card is
                // queued exactly once per shuffle; a 3-card deck gives one of 6 orders. An empty
                // deck leaves the queue empty, and Dequeue throws.
                while (set.Count > 0)
                {
                    // The int overload excludes the upper bound, so the index stays below
                    // set.Count.
                    var index = Random.Range(0, set.Count);
                    cardQueue.Enqueue(set[index]);
                    set.RemoveAt(index);
                }
            }
            return cardQueue.Dequeue().Clone();
        }

        public void StartTutorial()
        {
            // Restarts the tutorial from its first card.
            tutorial = new Queue<CardData>(Data.Tutorial.Deck);
        }

        public CardData GetTutorialCard()
        {
            if (tutorial.Count == 0)
            {
                // Refills in deck order once the tutorial runs out, so tutorial cards repeat from
                // the start.
                tutorial = new Queue<CardData>(Data.Tutorial.Deck);
            }
            return tutorial.Dequeue().Clone();
        }
    }
}
