/*
 * Registers every `RectCollider` under this object with the collision system when it starts, and
 * unregisters them when it is destroyed. Unregistering happens only while
 * `CollisionManager.Instantiated` is true, so destroying the object does nothing once the manager
 * is gone.
 */
using Core.Collision;
using UnityEngine;

public class WallContainer : MonoBehaviour
{
    public void Start()
    {
        RectCollider[] childrenColliders = transform.GetComponentsInChildren<RectCollider>();

        for(int i = 0; i < childrenColliders.Length; ++i)
        {
            childrenColliders[i].Register();
        }
    }

    public void OnDestroy()
    {
        if(CollisionManager.Instantiated)
        {
            RectCollider[] childrenColliders = transform.GetComponentsInChildren<RectCollider>();

            for (int i = 0; i < childrenColliders.Length; ++i)
            {
                childrenColliders[i].Unregister();
            }
        }
    }
}
