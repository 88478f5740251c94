/*
 * Gives subclass T a lazily found, cached Instance, logging an error when none exists.
 */
using UnityEngine;

public class SingletonMonoBehaviour<T> : MonoBehaviour
    where T : MonoBehaviour
{
    private static T instance;
    
    public static T Instance
    {
        get
        {
            if( instance == null )
            {
                instance = (T)FindObjectOfType( typeof(T) );
                
                if( instance == null )
                {
                    Debug.LogError( typeof(T) + "is nothing" );
                }
            }
            
            return instance;
        }
    }

    protected virtual void Awake ()
    {
        checkInstance();
    }
    
    protected bool checkInstance()
    {
        // Any other copy is destroyed, and OnDestroy then removes its whole GameObject.
        if( this == Instance) {
            return true;
        }
        Destroy(this);
        return false;
    }

	protected void OnDestroy(){
		Destroy (this.gameObject);
	}

}
