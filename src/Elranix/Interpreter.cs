/*
 * Runs a line-based script held in a SequenceSource, with each script process driven as a Unity
 * coroutine. Callers load text or CSV, call Init to build the dictionaries and the command table,
 * optionally set default registers, then call Run. Run records function, label and skip positions,
 * then starts a "main" process on the root heap. Each process's coroutine calls Solve once per
 * statement, which dispatches by command name to a registered BaseCommand in the current mode.
 * Commands reach back into this class only through InterpreterAccessor, which exposes the source,
 * pointer tables, root heap, process control and events.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Elranix.Command;


namespace Elranix
{
    public class Interpreter : MonoBehaviour
    {
        public enum MODE
        {
            RUN = 0x00,
            FAST,
            SKIP,
        }

        /// <summary>
        /// Shared by every running process, so SetMode from any command changes how all later
        /// statements are solved.
        /// </summary>
        protected MODE _mode;
        protected SequenceSource _source;
        /// <summary>
        /// Running coroutine per process name, kept beside _processDict so RemoveProcess can stop a
        /// coroutine by name.
        /// </summary>
        Dictionary<string, System.Collections.IEnumerator> _routineDict;
        Dictionary<string, Process> _processDict;
        /// <summary>
        /// Keys are a function name plus its parameter count, as built in Preserve; values are
        /// statement indices.
        /// </summary>
        Dictionary<string, int> _functionPtrDict;
        /// <summary>
        /// Label name without its trailing colon, mapped to the label line's index.
        /// </summary>
        Dictionary<string, int> _labelPtrDict;
        private Dictionary<string, BaseCommand> _commandDict;
        private Dictionary<string, Token> _defaultRegisterDict;
        /// <summary>
        /// Index of the last "skip:" line that Preserve found; zero means none, so a "skip:" on the
        /// very first line does not switch to SKIP mode.
        /// </summary>
        protected int skipTo;
        protected Heap _rootHeap;

        public event Action<string> onFinish;
        public event Action<string> onError;
        public event Action<int> onProcess;
        public event Action<ArgsStack, IProcess> onTrigger;

        /// <summary>
        /// The source is created only once, and each load appends to it, so several loads build one
        /// script.
        /// </summary>
        public void LoadText(string src)
        {
            if (_source == null)
            {
                _source = new SequenceSource();
            }
            _source.Load(src);
        }

        public void LoadCSV(string src)
        {
            if (_source == null)
            {
                _source = new SequenceSource();
            }
            _source.LoadCSV(src);
        }

        /// <summary>
        /// Integers are stored as float NumberLiterals.
        /// </summary>
        public void SetDefaultRegister(string key, int value)
        {
            SetDefaultRegister(key, (float)value);
        }
        public void SetDefaultRegister(string key, float value)
        {
            SetDefaultRegister(key, new NumberLiteral(value));
        }
        public void SetDefaultRegister(string key, string value)
        {
            SetDefaultRegister(key, new StringLiteral(value));
        }
        /// <summary>
        /// Requires Init first, which creates the dictionary. Setting an existing key replaces its
        /// token; the values are copied into the root heap when Run starts, so later calls do not
        /// reach a process already running.
        /// </summary>
        public void SetDefaultRegister(string key, Token token)
        {
            if (_defaultRegisterDict.ContainsKey(key))
            {
                _defaultRegisterDict[key] = token;
                return;
            }
            _defaultRegisterDict.Add(key, token);
        }

        /// <summary>
        /// Call once: a second call re-adds the same command keys and Dictionary.Add throws. The
        /// empty handlers give each event at least one subscriber, so invoking it never meets a
        /// null delegate.
        /// </summary>
        public void Init()
        {
            _mode = MODE.RUN;
            onFinish += (obj => { });
            onError += (obj => { });
            onProcess += (obj => { });
            onTrigger += ((arg1,arg2) => { });
            _functionPtrDict = new Dictionary<string, int>();
            _labelPtrDict = new Dictionary<string, int>();
            _routineDict = new Dictionary<string, System.Collections.IEnumerator>();
            _processDict = new Dictionary<string, Process>();
            _defaultRegisterDict = new Dictionary<string, Token>();
            _commandDict = new Dictionary<string, BaseCommand>();
            _rootHeap = new Heap();

            // Each command gets its own InterpreterAccessor, all pointing back at this
            // interpreter.
            AddCommand("global", new Global(new InterpreterAccessor(this)));
            AddCommand("set", new Set(new InterpreterAccessor(this)));
            AddCommand("end", new End(new InterpreterAccessor(this)));

            AddCommand("if", new If(new InterpreterAccessor(this)));
            AddCommand("else", new Else(new InterpreterAccessor(this)));
            AddCommand("endif", new EndIf(new InterpreterAccessor(this)));
            AddCommand("while", new While(new InterpreterAccessor(this)));
            AddCommand("endwhile", new EndWhile(new InterpreterAccessor(this)));
            AddCommand("function", new Function(new InterpreterAccessor(this)));
            AddCommand("endfunction", new EndFunction(new InterpreterAccessor(this)));
            AddCommand("sub", new Sub(new InterpreterAccessor(this)));
            AddCommand("loop", new Loop(new InterpreterAccessor(this)));
            AddCommand("endloop", new EndLoop(new InterpreterAccessor(this)));
            AddCommand("fork", new Fork(new InterpreterAccessor(this)));
            AddCommand("endfork", new EndFork(new InterpreterAccessor(this)));
            AddCommand("killfork", new KillFork(new InterpreterAccessor(this)));
            AddCommand("switch", new Switch(new InterpreterAccessor(this)));
            AddCommand("case", new Case(new InterpreterAccessor(this)));
            AddCommand("endswitch", new EndSwitch(new InterpreterAccessor(this)));
            AddCommand("randswitch", new RandSwitch(new InterpreterAccessor(this)));
            AddCommand("rate", new Rate(new InterpreterAccessor(this)));
            AddCommand("endrandswitch", new EndRandSwitch(new InterpreterAccessor(this)));
            // The "skip:" line is itself a command, so Solve dispatches it here before the label
            // lookup is tried.
            AddCommand("skip:", new EndSkip(new InterpreterAccessor(this)));

            AddCommand("goto", new Goto(new InterpreterAccessor(this)));
            AddCommand("wait", new Wait(new InterpreterAccessor(this)));
            AddCommand("trigger", new Trigger(new InterpreterAccessor(this)));
            AddCommand("console", new Elranix.Command.Console(new InterpreterAccessor(this)));
            AddCommand("dump", new Dump(new InterpreterAccessor(this)));

            InitExt();
        }

        /// <summary>
        /// Hook for subclasses to register more commands with AddCommand after the built-ins;
        /// reusing a key throws.
        /// </summary>
        protected virtual void InitExt()
        {
        }

        protected void AddCommand(string key, BaseCommand command)
        {
            _commandDict.Add(key, command);
        }
        /// <summary>
        /// Wraps a plain delegate in a BaseCommand.
        /// </summary>
        protected void AddCommand(string key, Action<Process,ArgsStack> command)
        {
            _commandDict.Add(key, new BaseCommand(command));
        }

        public void Error(string str)
        {
            onError(str);
        }

        public void Finish(string arg)
        {
            onFinish(arg);
        }

        public void Trigger(Process process, ArgsStack args)
        {
            onTrigger(args, process);
        }

        public void SetMode(MODE mode)
        {
            _mode = mode;
        }

        /// <summary>
        /// Returns without doing anything when nothing was loaded. Preserve must run before the
        /// first statement is solved, because function calls, labels and skip depend on its tables;
        /// a duplicate function key or label name makes Dictionary.Add throw there.
        /// </summary>
        public virtual void Run()
        {
            if (_source == null)
            {
                return;
            }
            Preserve(_source);
            // Example: a "skip:" at index 12 sets skipTo to 12, and the main process starts at
            // index 0 in SKIP mode.
            if (0 < skipTo)
            {
                SetMode(MODE.SKIP);
            }
            Process process = new Process(0, "main");
            process.heap = _rootHeap;
            // Default registers go into the root heap, which HeapValue later reads.
            foreach (string key in _defaultRegisterDict.Keys)
            {
                process.heap.Set(key, _defaultRegisterDict[key]);
            }
            AddProcess(process);
        }

        void Preserve(SequenceSource src)
        {
            for (int i = 0; i < src.Length(); i++)
            {
                if ("function" == src[i].Command())
                {
                    _functionPtrDict.Add(src[i].args[0].arg + "__" + (src[i].args.Count - 1) + "__", i);
                }
                else if ("skip:" == src[i].Command())
                {
                    skipTo = i;
                }
                else if(src[i].Command().EndsWith(":"))
                {
                    _labelPtrDict.Add(src[i].Command().TrimEnd(':'), i);
                }
            }
        }

        /// <summary>
        /// A new process with an existing name takes over that name's entries in both dictionaries;
        /// Processing checks this when an older process ends.
        /// </summary>
        void AddProcess(Process proc)
        {
            System.Collections.IEnumerator process = Processing(proc);
            if (_routineDict.ContainsKey(proc.name))
            {
                _routineDict.Remove(proc.name);
            }
            _routineDict.Add(proc.name, process);
            _processDict[proc.name] = proc;
            StartCoroutine(process);
        }

        /// <summary>
        /// Unknown names are ignored. A stopped coroutine is not advanced again, so the rest of
        /// Processing for that process never runs.
        /// </summary>
        void RemoveProcess(string procces_name)
        {
            if (!_routineDict.ContainsKey(procces_name))
            {
                return;
            }
            StopCoroutine(_routineDict[procces_name]);
            _routineDict.Remove(procces_name);
            _processDict.Remove(procces_name);
        }

        /// <summary>
        /// Runs statements from process.ptr until the end of the source, or until kill is seen at
        /// the top of the loop; a process killed mid-statement still completes that statement.
        /// </summary>
        System.Collections.IEnumerator Processing(Process process)
        {
            while (process.ptr < _source.Length() && !process.kill)
            {
                // Stop and Play on the process pause and resume here, checking once per frame,
                // before the next statement.
                while (!process.enable)
                {
                    yield return null;
                }
                onProcess(process.ptr);
                Solve(process);
                // A command may set process.coroutine; the process then waits for it to finish
                // before advancing.
                if (process.coroutine != null)
                {
                    yield return StartCoroutine(process.coroutine);
                    process.coroutine = null;
                }
                // Always advances after Solve, so a command that sets ptr to 7 makes index 8 the
                // next statement run.
                process.ptr++;
            }
            Process current;
            // Removes the entries only if they still belong to this process; a newer process that
            // reused the name keeps its own.
            if (_processDict.TryGetValue(process.name, out current) && current == process)
            {
                RemoveProcess(process.name);
            }
            yield break;
        }

        /// <summary>
        /// Lookup order is registered commands, then labels, then user functions, and otherwise an
        /// error. A label line matches with its colon trimmed and does nothing here; its position
        /// is only read through labelPtrDict. The ArgsStack binds the statement's raw arguments to
        /// the process's heap.
        /// </summary>
        protected void Solve(Process process)
        {
            Statement state = _source[process.ptr];

            if (_commandDict.ContainsKey(state.Command()))
            {
                if (_mode == MODE.RUN)
                {
                    _commandDict[state.Command()].Execute(process, new ArgsStack(state.Command(),process.heap, state.args));
                }
                else if (_mode == MODE.FAST)
                {
                    _commandDict[state.Command()].Fast(process, new ArgsStack(state.Command(),process.heap, state.args));
                }
                else if (_mode == MODE.SKIP)
                {
                    _commandDict[state.Command()].Skip(process, new ArgsStack(state.Command(),process.heap, state.args));
                }
            }
            else if (_labelPtrDict.ContainsKey(state.Command().TrimEnd(':')))
            {

            }
            else if (_functionPtrDict.ContainsKey(state.Command() + "__" + state.Length() + "__"))
            {
                // A call "add 1 2" matches the key "add__2__" recorded from "function add a b"; it
                // is rewritten as a "sub" call whose first argument is the function name, followed
                // by the call's own arguments.
                List<Argument> sub_arg = new List<Argument>();
                sub_arg.Add(new Argument (state.Command()));
                for (int i = 0; i < state.args.Count; i++)
                {
                    sub_arg.Add(state.args[i]);
                }

                if (_mode == MODE.RUN)
                {
                    _commandDict["sub"].Execute(process, new ArgsStack("sub",process.heap, sub_arg));
                }
                else if (_mode == MODE.FAST)
                {
                    _commandDict["sub"].Fast(process,  new ArgsStack("sub",process.heap, sub_arg));
                }
                else if (_mode == MODE.SKIP)
                {
                    _commandDict["sub"].Skip(process,  new ArgsStack("sub",process.heap, sub_arg));
                }
            }
            else
            {
                // The message shows the name with its argument count, so a call with the wrong
                // number of arguments can be told apart.
                Error("Interpreter :: invalid command : " + state.Command() + "__" + state.Length() + "__");
            }
        }

        /// <summary>
        /// Reads only the root heap; returns null when the key is absent, otherwise the token's
        /// numeric Value.
        /// </summary>
        public float? HeapValue(string key)
        {
            Token token = _rootHeap.Get(key);
            if (token == null)
            {
                return null;
            }
            return token.Value(_rootHeap);
        }



        public override string ToString()
        {
            return _source.ToString();
        }

        /// <summary>
        /// The indexer is a list index, so a ptr outside the loaded statements throws.
        /// </summary>
        public string ToString(int ptr)
        {
            return _source[ptr].ToString();
        }

        /// <summary>
        /// Gives commands access to the interpreter's private tables and process control; each
        /// property returns the live object, so changes a command makes are seen by the
        /// interpreter.
        /// </summary>
        protected class InterpreterAccessor : IInterpreterAccessor
        {
            Interpreter _p;
            public InterpreterAccessor(Interpreter _p)
            {
                this._p = _p;
            }

            public Interpreter interpreter
            {
                get { return _p; }
            }

            public SequenceSource source
            {
                get { return _p._source; }
            }

            public Dictionary<string, int> functionPtrDict
            {
                get { return _p._functionPtrDict; }
            }

            public Dictionary<string, int> labelPtrDict
            {
                get { return _p._labelPtrDict; }
            }

            public Heap rootHeap
            {
                get { return _p._rootHeap; }
            }

            public void AddProcess(Process proc)
            {
                _p.AddProcess(proc);
            }

            public void RemoveProcess(string procces_name)
            {
                _p.RemoveProcess(procces_name);
            }

            public void Error(string message)
            {
                _p.Error(message);
            }

            public void Trigger(Process process, ArgsStack args)
            {
                _p.Trigger(process,args);
            }

            public void Finish(string message)
            {
                _p.Finish(message);
            }

            public void SetMode(MODE mode)
            {
                _p.SetMode(mode);
            }

            public void Solve(Process process)
            {
                _p.Solve(process);
            }
        }
    }
}
