/*
 * A first-in, first-out pool of inactive block controllers. EnqueueBlock ignores null and blocks
 * already in the pool. DequeueBlock returns null when the pool is empty, which tells callers to
 * create a new block instead.
 */
using System.Collections;
using System.Collections.Generic;
using Game.Bacon.Puzzle.Block;

namespace Game.Bacon.Puzzle.Common
{
	public class BlockQueue
	{
		private Queue<BlockController> _queue = new Queue<BlockController>();

		/// <summary> ブロックをキャッシュに入れる </summary>
		public void EnqueueBlock (BlockController block)
		{
			if (block == null) return;
			// Contains is a linear scan; skipping duplicates stops one block from being handed out
			// twice.
			if(!_queue.Contains (block))
				_queue.Enqueue (block);
		}

		/// <summary> ブロックをキャッシュに入れる </summary>
		public void EnqueueBlocks (List<BlockController> blocks)
		{
			if (blocks == null) return;
			for (int i = 0; i < blocks.Count; ++i) {
				var block = blocks [i];
				EnqueueBlock (block);
			}
		}

		/// <summary> キャッシュしているブロックを取り出し </summary>
		public BlockController DequeueBlock ()
		{
			if (_queue.Count > 0) {
				return _queue.Dequeue ();
			} 
			return null;
		}

		/// <summary> キャッシュしているブロックを取り出し </summary>
		public List<BlockController> DequeueBlocks ()
		{
			// Returns the pooled blocks in queue order and empties the pool.
			var list = new List<BlockController> (_queue.ToArray ());
			_queue.Clear ();
			return list;
		}

		/// <summary> キャッシュしているブロックを取得 </summary>
		public List<BlockController> GetBlocks ()
		{
			// Copies the current contents and leaves the pool unchanged.
			return new List<BlockController> (_queue.ToArray ());
		}

		/// <summary> クリア </summary>
		public void Clear()
		{
			_queue.Clear ();
		}

		/// <summary> 数を返す </summary>
		public int Count()
		{
			return _queue.Count;
		}
		
	}
}
