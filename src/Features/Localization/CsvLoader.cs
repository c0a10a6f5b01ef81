using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Features.Localization
{
  public class CsvLoader
  {
    private readonly char row_separator = '\n';
    private readonly char line_separator = ';';

    private readonly Dictionary<string, string> localizedPair = new();

    /// <summary>
    /// Column 0 holds the id; language n is read from column n + 1. Short rows are skipped, and a
    /// later duplicate id overwrites an earlier one.
    /// </summary>
    public void Load(string content, Language key)
    {
      var keyIndex = (int)key + 1;
      List<string> rawArray = content.Split(row_separator).ToList();
      foreach (var item in rawArray)
      {
        var splittedLine = item.Split(line_separator);
        if (splittedLine.Length <= keyIndex) continue;
        localizedPair[splittedLine[0]] = splittedLine[keyIndex];
      }
    }

    /// <summary>
    /// Unlike Load, this reads column (int)key, with no id offset; a short row gives an empty line,
    /// so every row keeps its index.
    /// </summary>
    public List<string> GetText(TextAsset asset, Language key)
    {
      List<string> text = new();
      
      asset.text.Split(row_separator).ToList()
        .ForEach(line => text.Add(line.Split(line_separator).ElementAtOrDefault((int)key) ?? string.Empty));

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
