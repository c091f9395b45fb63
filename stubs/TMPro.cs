// Stand-in for the TextMesh Pro text library (TMPro): the scripts only import its namespace.
namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Text { }
}
