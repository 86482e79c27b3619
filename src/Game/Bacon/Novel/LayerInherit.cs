/*
 * Keeps this object's whole subtree on its parent's layer, both at start and whenever it is
 * reparented, and copies its own layer onto children as they are added. It also runs in the
 * editor.
 */
using UnityEngine;

namespace Game.Bacon.Novel
{
	[ExecuteInEditMode]
	public class LayerInherit : MonoBehaviour 
	{
		void Awake()
		{
            OnTransformParentChanged();
		}

        void OnTransformChildrenChanged()
        {
            // Runs on any change to the child list, so children that were already present are
            // reassigned as well.
            foreach( Transform child in this.transform ) {
                SetLayerRecursively(child, gameObject.layer);
            }
        }

        void OnTransformParentChanged()
        {
            if (null != this.transform.parent)
            {
                SetLayerRecursively(this.transform, this.transform.parent.gameObject.layer);
            }
        }

        void SetLayerRecursively(Transform tr, int layer)
        {
            tr.gameObject.layer = layer;
            foreach( Transform child in tr ) {
                SetLayerRecursively(child, layer);
            }
        }
	}
}
