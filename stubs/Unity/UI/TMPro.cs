// Stand-in for TextMeshPro's TMPro text components (engine substitute for running the scripts outside Unity).
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : Graphic
    {
        [SerializeField] private string textValue = "";

        public string text
        {
            get => textValue;
            set => textValue = value;
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
