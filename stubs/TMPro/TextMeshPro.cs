// Stand-in for TextMesh Pro's 3-D text (TMPro.TextMeshPro): the text and its colour.
using UnityEngine;

namespace TMPro
{
    public class TextMeshPro : MonoBehaviour
    {
        public string text { get; set; } = string.Empty;

        public Color color { get; set; } = Color.white;
    }
}
