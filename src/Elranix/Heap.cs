/*
 * Nested variable scopes for the interpreter. Each Heap holds its own name-to-Token dictionary and
 * a parent link. Lookups, Set, Defined and Unset walk from the current scope toward the root and
 * act on the nearest scope that has the name. Push makes a child scope, and Pop clears the child's
 * entries and returns the parent.
 */
namespace Elranix {

	public class Heap {
		public System.Collections.Generic.Dictionary<string, Token> heap;
		public Heap parent;
		public Heap() {
			heap	= new System.Collections.Generic.Dictionary<string, Token>();
			parent	= null;
		}

		public void Clear() {
			if(heap != null) { heap.Clear(); }
		}

		public Heap Push() {
			return new Heap() { parent = this };
		}

		public Heap Pop() {
			heap.Clear();
			return parent;
		}

		public void AddWithType(string key, object obj) {
			Set(key, new RegisterLiteral(this, obj));
		}

		public bool Defined(string key) {
			for(Heap h = this; h != null; h = h.parent) {
				if(h.heap.ContainsKey(key)) { return true; }
			}
			return false;
		}

		public void RootSet(string key, Token token) {
			Heap h = this;
			while(h.parent != null) { h = h.parent; }
			h.Set(key, token);
		}

		/// <summary>
		/// If x is in the root, Set("x") from a child replaces the root's value. A new name is
		/// added to the current scope only, so it is gone after Pop.
		/// </summary>
		public void Set(string key, Token token) {
			for(Heap h = this; h != null; h = h.parent) {
				if(h.heap.ContainsKey(key)) {
					h.heap[key] = token;
					return;
				}
			}
			heap.Add(key, token);
		}

		public void Unset(string key) {
			for(Heap h = this; h != null; h = h.parent) {
				if(h.heap.ContainsKey(key)) {
					h.heap.Remove(key);
					return;
				}
			}
		}

		/// <summary>
		/// Looks up the same way as Get and returns null when no scope has the key.
		/// </summary>
		public Token this[string key] {
			get {
				if(heap.ContainsKey(key)) {
					return heap[key];
				}

				if(parent != null) {
					return parent.Get(key);
				}

				return null;
			}
		}

		public Token Get(string key) {
			if(heap.ContainsKey(key)) {
				return heap[key];
			}

			if(parent != null) {
				return parent.Get(key);
			}

			return null;
		}

		/// <summary>
		/// Lists this scope's entries, then appends each parent's listing after a separator line.
		/// </summary>
		public string Dump() {
			string result = string.Empty;

			foreach(var key in heap.Keys) {
				if(heap[key] == null) {
					result += key + " : null \n";
				} else {
					if(heap[key].obj == null) {
						result += key + " : " + heap[key].obj + "\n";
					} else {
						result += key + " : " + heap[key].obj + "(" + heap[key].GetType() + ")\n";
					}
				}
			}

			if(parent != null) {
				result += "-child/parent-------\n";
				result += parent.Dump();
			}

			return result;
		}
	}
}
