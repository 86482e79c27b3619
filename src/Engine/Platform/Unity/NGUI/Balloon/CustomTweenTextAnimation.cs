/*
 * Reveals a UILabel's text one piece at a time as an engine task. Play captures the label's
 * current text, resets progress and registers the task with the game instance. After that, each
 * Execute appends the next piece once 0.05 seconds have passed. A piece is one character or a
 * whole bracketed code (six-digit hex colour, b, i, u, s, dash, or the slash closing form), so
 * partial markup never reaches the label. Status turns to End once the text is used up.
 */
using UnityEngine;
using Engine.Common;

namespace Engine.Platform.Unity.NGUI.Balloon
{
    public class CustomTweenTextAnimation : IAnimation, ITask
    {
        /// <summary>
        /// At most one piece per 0.05 seconds, about 20 per second, however high the frame rate.
        /// </summary>
        private readonly float _timeGap = 0.05f;
        private UILabel _label;
        private string _displayText;
        private string _text;
        private int _animIndex;
        /// <summary>
        /// Play does not reset this, so the first Execute after Play appends at once if more than
        /// 0.05 seconds have passed since the last step.
        /// </summary>
        private float _lastTime;
        private TaskStatus _status;

        public int priority
        {
            get
            {
                // Fixed at 10, against 0 for CoroutineTask.
                return 10;
            }
        }

        public TaskStatus status {
            get
            {
                return _status;
            }
        }

        public void Execute()
        { 
            if (_lastTime + _timeGap < Time.time)
            {
                _lastTime = Time.time;
                // Once the text is used up, getNextChara returns empty, so the label keeps the
                // full text while status reads End.
                _displayText += getNextChara();
                _label.text = _displayText; 
            }
        }

        public void Play(GameObject obj, float time, System.Action callback)
        {
            _label = obj.GetComponent<UILabel>();
            if (_label == null)
            {
                Debug.LogError("Using only with UILabel");
                return; 
            }

            // The label keeps showing its full text until the first Execute replaces it with the
            // first piece.
            _text = _label.text;
            _displayText = string.Empty;
            _animIndex = 0;
            _status = TaskStatus.Execute;
            
            Singleton<Game.GameInstance>.instance.AddTask(this); 
        }

        private string getNextChara()
        {

            if (_animIndex >= _text.Length)
            {
                _status = TaskStatus.End;
                return string.Empty;
            }

            _status = TaskStatus.Execute;
            //BBコード用のチェックを出入れる 
            //bius
            if (_text[_animIndex] == '[')
            {
                var checkColorCode = checkBBcodeSyntax(); 
                // A bracket that starts no known code is shown as a single '[' character.
                if (checkColorCode != string.Empty)
                {
                    // The index jumps past the whole code; for example "[ff0000]" advances it by
                    // 8.
                    _animIndex += checkColorCode.Length;
                    return checkColorCode;  
                }
            }
            return _text[_animIndex++].ToString();
        }

        private string checkBBcodeSyntax()
        {
            string bbcode = string.Empty;
            string rule = "bius-";
            if ((_animIndex < _text.Length) && _text[_animIndex] == '[')
            {
                var checkColorCode = getColorCode();
                if (checkColorCode != string.Empty)
                {
                    bbcode = "[" + checkColorCode + "]";
                    return bbcode;
                }

                // Handles [b], [i], [u], [s] and [-].
                if (_animIndex + 2 < _text.Length && rule.Contains(_text[_animIndex + 1].ToString()) && _text[_animIndex + 2] == ']')
                {
                    return "[" + _text[_animIndex + 1] + "]"; 
                }
                // For the closing form, such as "[/u]", four characters from the bracket must
                // exist, hence the _animIndex + 3 bound.
                if (_animIndex + 1 < _text.Length && _text[_animIndex + 1] == '/')
                {
                    if (_animIndex + 3 < _text.Length && rule.Contains(_text[_animIndex + 2].ToString()) && _text[_animIndex + 3] == ']')
                    {
                        return "[/" + _text[_animIndex + 2] + "]"; 
                    }
                }
             
                return string.Empty;
            }
            return string.Empty;
        }

        private string getColorCode()
        {
            if (_text.Length - _animIndex < 7)
            {
                return string.Empty;
            }

            string colorCode = string.Empty;
           
            // Checks the six characters after the bracket; any non-hex one rejects the code.
            // Example: "[ff8800]" gives "ff8800", while "[ff88zz]" gives empty.
            for (int i = 0; i < 6 ; i++)
            {
                var index = _animIndex + i + 1; 
                if (is_hex_char(_text[index]))
                {
                    colorCode += _text[index]; 
                }else
                {
                    return string.Empty; 
                }
            } 

            if (_text[_animIndex + 7] == ']')
            {
                return colorCode; 
            }
            return string.Empty; 
            
        }

        private bool is_hex_char(char c)
        {
            // ASCII hex digits in either case.
            return (c >= '0' && c <= '9') || (c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F');
        }
    }
}
