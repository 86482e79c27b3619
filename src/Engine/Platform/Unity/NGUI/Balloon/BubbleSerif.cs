/*
 * Places a serif and its second bubble child. SetPosition moves the serif itself. The two
 * SetDirection overloads put the second bubble either along any vector or at one of four
 * diagonals, scaled by length.
 */
using UnityEngine;
namespace Engine.Platform.Unity.NGUI.Balloon
{
    public class BubbleSerif : MonoBehaviour, ISerif
    {
        [SerializeField]
        private GameObject secondBuble;
        [SerializeField]
        private float length;
        public void SetDirection(Vector2 direction)
        {
            Vector3 diretion = direction;
            // Normalising keeps only the direction, so the bubble ends up exactly length away.
            // Unity normalises a zero vector to zero, which leaves the bubble at the serif's
            // origin.
            diretion.Normalize();
            secondBuble.transform.localPosition = diretion * length;
            
        }

        public void SetPosition(Vector3 position)
        {
            gameObject.transform.localPosition = position; 
        }

       
        public void SetDirection(SerifDirection direction)
        {
            switch (direction)
            {


                // The diagonal cases put length on both axes, so the bubble sits about 1.41 times
                // length away, farther than the vector overload places it.
                case SerifDirection.DownLeft:
                    secondBuble.transform.localPosition = new Vector3(-length, -length, 0);
                    break;
                case SerifDirection.DownRight:
                    secondBuble.transform.localPosition = new Vector3(length, -length, 0);
                    break;
                case SerifDirection.UpLeft:
                    secondBuble.transform.localPosition = new Vector3(-length, length, 0);
                    break;
                case SerifDirection.UpRight:
                    secondBuble.transform.localPosition = new Vector3(length, length, 0);
                    break;

                default:
                    break;
            }
        }
    
 
    }
}
