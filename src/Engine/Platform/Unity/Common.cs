using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Engine.Common;
using DG.Tweening;

namespace Engine.Platform.Unity {

    /// コルーチンからこのクラスを返すと速度制限付きで待機を掛けられる.
    public sealed class SleepCoroutine : YieldInstruction {
        /// <summary>
        /// Public and mutable because CoroutineTask counts it down in place each frame. An instance
        /// yielded a second time therefore starts from its already reduced value.
        /// </summary>
        public float waitSeconds;

        /// コンストラクタ(秒数指定)
        public SleepCoroutine(float seconds) {
            waitSeconds = seconds;
        }
    }

    // コルーチンのタスククラス
    public class CoroutineTask : ITask {
        private IEnumerator _enumerator;
        private YieldInstruction _yieldInstruction;
        private WWW _www;

        public CoroutineTask(IEnumerator enumerator) {
            _enumerator = enumerator;
            // Fixed at priority 0.
            this.priority = 0;
            this.status = TaskStatus.Execute;
            // The enumerator is advanced once here, so code before the first yield runs at
            // construction rather than on the first Execute.
            _UpdateCoroutine();
        }

        public YieldInstruction yieldInstruction {
            get { return _yieldInstruction; }
        }

        public WWW www {
            get { return _www; }
        }

        public int priority { get; private set; }
        public TaskStatus status { get; private set; }

        /// 追加の命令の処理
        protected bool _UpdateYieldInstructions() {
            // A pending WWW is checked first; while it is not done the method returns false and
            // the enumerator is not advanced.
            if (null != _www) {
                if (_www.isDone) {
                    _www = null;
                } else {
                    return false;
                }
            }

            if (null != _yieldInstruction) {
                if(_yieldInstruction is SleepCoroutine) {
                    var slp = _yieldInstruction as SleepCoroutine;
                    // Example: waitSeconds 0.5 with frames at 60 fps (deltaTime about 0.0167)
                    // reaches zero after about 30 Execute calls.
                    slp.waitSeconds -= Time.deltaTime;
                    if (slp.waitSeconds <= 0.0f) {
                        _yieldInstruction = null;
                    } else {
                        return false;
                    }
                }
                else if (_yieldInstruction is AsyncOperation) {
                    // This branch covers ResourceRequest, the only AsyncOperation that
                    // _UpdateCoroutine stores.
                    var ao = _yieldInstruction as AsyncOperation;
                    if (ao.isDone) {
                        _yieldInstruction = null;
                    } else {
                        return false;
                    }
                }
            }
            return true;
        }

        /// コルーチンの更新処理
        protected void _UpdateCoroutine() {
            // 追加の命令の処理
            if (!_UpdateYieldInstructions()) {
                return;
            }

            if (_enumerator.MoveNext()) {
                var current = _enumerator.Current;
                // SleepCoroutine and ResourceRequest become the pending instruction, and WWW goes
                // to its own field. A null yield just waits one Execute. Any other type is logged
                // as unsupported and then treated like null.
                if (current is SleepCoroutine) {
                    _yieldInstruction = current as SleepCoroutine;
                } else if (current is ResourceRequest) {
                    _yieldInstruction = current as ResourceRequest;
                } else if (current is WWW) {
                    _www = current as WWW;
                } else if (current != null) {
                    System.Type t = current.GetType();
                    Debug.LogError(t.ToString() + " is not supported.");
                    // WaitForSeconds gets an extra message pointing to SleepCoroutine as the type
                    // to use instead.
                    if (current is WaitForSeconds) {
                        Debug.LogError("Use Engine.Platform.Unity.SleepCoroutine");
                    }
                }
            } else {
                // Status moves to End once MoveNext returns false.
                status = TaskStatus.End;
            }
        }

        public void Execute() {
            _UpdateCoroutine();
        }
    }


    public class DOTweenObject : ITweenObject {
        
        /// <summary>
        /// The given callbacks are added to the inherited events. The tweener's start and complete
        /// hooks then call the inherited OnStart and OnComplete.
        /// </summary>
        public DOTweenObject(Tweener tweener, ITweenObject.Callback onstart, ITweenObject.Callback oncomplete) {
            this.onStart += onstart;
            this.onComplete += oncomplete;
            tweener.OnStart(OnStart);
            tweener.OnComplete(OnComplete);
        }
    }


    public class DebugGUI : SingletonBehaviour<DebugGUI> {
        private class Btn {
            public int x;
            public int y;
            public string message;
            public System.Action onclick;

            public Btn(int x, int y, string message, System.Action onclick) {
                this.x = x;
                this.y = y;
                this.message = message;
                this.onclick = onclick;
            }
        }

        /// <summary>
        /// Buttons are keyed by a code the caller chooses; AddBtn with an existing code replaces
        /// that button.
        /// </summary>
        private Dictionary<string, Btn> dict;
        private string _text;


        protected override void OnAwake() {
            dict = new Dictionary<string, Btn>();
        }

        public void AddText(string text) {
            // Each call appends one line. _text starts null, and in C# concatenating onto null
            // gives just the new text.
            _text += text + "\n";
        }
        
        public void ClearText() {
            _text = string.Empty;
        }

        /// ボタン追加
        public void AddBtn(string code, int x, int y, string message, System.Action onclick) {
            // Also created here in case AddBtn runs before OnAwake.
            if (null == dict) {
                dict = new Dictionary<string, Btn>();
            }

            // Removing first lets Add succeed for an existing code, where it would otherwise throw
            // on a duplicate key.
            RemoveBtn(code);
            dict.Add(code, new Btn(x, y, message, onclick));
        }

        /// ボタン削除
        public void RemoveBtn(string code) {
            if (null == dict) {
                dict = new Dictionary<string, Btn>();
            }

            if (dict.ContainsKey(code)) {
                dict.Remove(code);
            }
        }
    };
}
