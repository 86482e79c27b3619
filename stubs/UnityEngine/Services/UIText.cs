// Stand-in for UnityEngine.UI.Text (Unity is not available here): a uGUI label that only keeps its
// text (TestTune writes its log into one).
namespace UnityEngine.UI
{
	public class Text : MonoBehaviour
	{
		string _text = string.Empty;

		public virtual string text
		{
			get { return _text; }
			set { _text = value ?? string.Empty; }
		}
	}
}
