/*
 * Remembers the active state of a set of GameObjects, hides them while this component is disabled,
 * and restores the remembered states when it is enabled again. Initialize must run first; before
 * that, enable and disable events only record isActive. Refresh acts only when the state changes,
 * so a repeated enable or disable does nothing.
 */
using UnityEngine;

class EnableListener : MonoBehaviour
{
    struct Children
    {
        public GameObject GameObject;
        public bool IsActive;
    }


    [SerializeField]
    GameObject[] _children;

    /// <summary>
    /// Per-object snapshot that Initialize builds from _children; IsActive holds the state to
    /// restore on the next enable.
    /// </summary>
    Children[] children;


    bool prevActive = false;
    bool isActive = false;


    bool isInitialized = false;

    public int Count
    {
        get
        {
            return children.Length;
        }
    }

    public bool GetIsActive(int childIndex)
    {
        return children[childIndex].IsActive;
    }

    public GameObject GetObject(int childIndex)
    {
        return children[childIndex].GameObject;
    }

    void OnEnable()
    {
        isActive = true;
        Refresh();
    }

    void OnDisable()
    {
        isActive = false;
        Refresh();
    }

    private void Refresh()
    {
        if (!isInitialized)
        {
            return;
        }

        if (prevActive != isActive)
        {
            if (isActive)
            {
                for (int i = 0; i < children.Length; i++)
                {
                    if (children[i].GameObject != null)
                    {
                        children[i].GameObject.active = children[i].IsActive;
                    }
                }
            }
            else
            {
                for (int i = 0; i < children.Length; i++)
                {
                    if (children[i].GameObject != null)
                    {
                        // The state is captured before the object is hidden, so an object that was
                        // already inactive stays inactive when the states are restored.
                        children[i].IsActive = children[i].GameObject.active;
                        children[i].GameObject.active = false;
                    }
                }
            }
            prevActive = isActive;
        }
    }

    public void Initialize(GameObject[] children)
    {
        _children = children;
        Initialize();
    }

    public void Initialize()
    {
        // Starting from the current active state means the first OnEnable or OnDisable after
        // Initialize acts only if it changes that state.
        prevActive = gameObject.active;
        isActive = prevActive;
        children = new Children[_children.Length];
        for (int i = 0; i < _children.Length; i++)
        {
            children[i].GameObject = _children[i];
            children[i].IsActive = _children[i].active;
        }
        isInitialized = true;
    }
}
