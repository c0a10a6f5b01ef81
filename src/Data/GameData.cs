using System.Collections.Generic;

namespace Data
{
   /// <summary>
   /// Everything in gamedata.json: the levels, picked by LevelModule.LevelId, and the tutorial.
   /// </summary>
   [System.Serializable]
   public class GameData
   {
      public List<LevelData> Levels = new();
      public LevelData Tutorial = new();
   }
}
