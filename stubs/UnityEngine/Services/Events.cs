// Stand-in for UnityEngine.Events (Unity is not available here): the callback type SceneSuite keeps
// in its lists.
namespace UnityEngine.Events
{
	public delegate void UnityAction();
}
