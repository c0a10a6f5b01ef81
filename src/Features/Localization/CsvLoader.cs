using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Features.Localization
{
  public class CsvLoader
  {
    private readonly char rowSeparator = '\n';
    private readonly char columnSeparator = ';';

    private readonly Dictionary<string, string> localizedPair = new();

    /// <summary>
    /// Column 0 holds the id; language n is read from column n + 1. Short rows are skipped, and a
    /// later duplicate id overwrites an earlier one.
    /// </summary>
    public void Load(string content, Language key)
    {
      var keyIndex = (int)key + 1;
      List<string> rows = content.Split(rowSeparator).ToList();
      foreach (var item in rows)
      {
        var cells = item.Split(columnSeparator);
        if (cells.Length <= keyIndex) continue;
        localizedPair[cells[0]] = cells[keyIndex];
      }
    }

    /// <summary>
    /// Unlike Load, this reads column (int)key, with no id offset; a short row gives an empty line,
    /// so every row keeps its index.
    /// </summary>
    public List<string> GetText(TextAsset asset, Language key)
    {
      List<string> text = new();
      
      asset.text.Split(rowSeparator).ToList()
        .ForEach(line => text.Add(line.Split(columnSeparator).ElementAtOrDefault((int)key) ?? string.Empty));

      return text;
    }

    /// <summary>
    /// Unknown ids return the id itself as the fallback text.
    /// </summary>
    public string GetString(string id)
    {
      if (!localizedPair.ContainsKey(id)) return id;

      return localizedPair[id];
    }
  }
}
