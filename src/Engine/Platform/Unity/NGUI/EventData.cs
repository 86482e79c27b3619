namespace Engine.Platform.Unity.NGUI {
    /// <summary>
    /// Argument of the NGUI views' events (Dialog's confirm, cancel, show and dismiss); subclasses
    /// add what a handler needs to know.
    /// </summary>
    public class EventData : System.EventArgs {
    }
}
