/*
 * Holds one script thread's state: statement index, name, heap, pointer stack, an optional
 * coroutine the interpreter waits on, and the enable and kill flags it checks between statements.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Elranix;

namespace Elranix
{
    public class Process : IProcess
    {
        public int ptr;
        public string name;
        public IEnumerator coroutine;
        public Heap heap;
        public Stack<int> ptrStack;
        public bool enable;
        public bool kill;

        public Process(int _ptr, string _name)
        {
            ptr = _ptr;
            name = _name;
            ptrStack = new Stack<int>();
            heap = new Heap();
            enable = true;
            kill = false;
        }
        /// <summary>
        /// Takes the heap that Push returns on the given heap, instead of a new empty one.
        /// </summary>
        public Process(int _ptr, string _name, Heap _heap)
        {
            ptr = _ptr;
            name = _name;
            ptrStack = new Stack<int>();
            heap = _heap.Push();
            enable = true;
            kill = false;
        }

        public void Play()
        {
            enable = true;
        }

        public void Stop()
        {
            enable = false;
        }


    }
}
