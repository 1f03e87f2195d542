/*
 * Forwards three touch phases to a target GameObject through SendMessage, each calling the method
 * name configured for that phase with this GameObject as the argument.
 */
using UnityEngine;

public class SimpleTapObject : MonoBehaviour
{

	[SerializeField]
	public  GameObject  targetObject = null;
	
	[SerializeField]
	public  string      touchStart; 
    [SerializeField]
    public string       touching;
    [SerializeField]
    public string       touchEnd;

    
    void _Callback( string method )
    {
        // A missing target or an empty method name makes the call do nothing.
        if( targetObject == null || string.IsNullOrEmpty( method ) )
        {return;}

        targetObject.SendMessage( method, this.gameObject );
    }

    public void TouchStart()
    {
        _Callback(this.touchStart);
    }


    public void Touching()
    {
        _Callback(this.touching);
    }

    public void TouchEnd()
    {
        _Callback(this.touchEnd);
    }
}
