/*
 * Singleton factory that builds balloons. For Talk it loads the talk balloon prefab from Resources
 * and instantiates it under the given parent. It then sets zoom-in show, letter-by-letter text and
 * zoom-out hide animations. Inform and Warning get null.
 */
using UnityEngine;
using Engine.Common; 
namespace Engine.Platform.Unity.NGUI.Balloon
{ 
    public class BalloonFactory : Engine.Common.Singleton<BalloonFactory>
    {
        public enum BallonType
        {
            Talk,
            Inform,
            Warning
        } 
 
     
        public IBalloon RequestBalloonContent(BallonType type, GameObject parent)
        {
           
            switch (type)
            {
                
                
                case BallonType.Talk:
                    // The prefab is loaded again on every request.
                    var baloon = Resources.Load("Prefabs/Serif/TalkBalloon") as GameObject;
                    var instantiedObj = GameObject.Instantiate(baloon);

                    // SetParent with one argument keeps the world position, so the new object's
                    // local values are recomputed against the parent.
                    instantiedObj.transform.SetParent(parent.transform);
                    var balloonScript = instantiedObj.GetComponent<IBalloon>();
                    
                    
                    balloonScript
                        .SetShowAnimation(new ZoomInAnimation())
                      .SetDisplayAnimation(new CustomTweenTextAnimation())
                      .SetHideAnimation(new ZoomOutAnimation())
                      ;  
                    return balloonScript; 
            }
            // Returned for Inform, Warning and any other value.
            return null; 
        }
      

        private BalloonFactory()
        {
           
        }

 
    }
}
