/*
 * Keeps this component's game object alive when later scenes load.
 */
using UnityEngine;

public class Dontdestroy : MonoBehaviour
{
    void Awake()
    {
        DontDestroyOnLoad(this.transform.gameObject);
    }
}
