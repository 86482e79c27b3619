/*
 * Holds one queued message for MessageQueue: its text and how many seconds it stays on screen.
 */
namespace Game.Bacon.Puzzle.View {
    public class MessageModel {

        private string _message;

        /// <summary>
        /// The 1.0 default is overwritten by the constructor, which is the only one defined.
        /// </summary>
        private float _duration = 1.0f;

        public MessageModel(string message, float duration) {
            _message = message;
            _duration = duration;
        }

        public string message {
            get { return _message; }
            set { _message = value; }
        }

        public float duration {
            get { return _duration; }
            set { _duration = value; }
        }
    }

}
