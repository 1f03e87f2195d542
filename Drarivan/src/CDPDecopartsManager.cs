/*
 * Gives subclasses a lazily cached CustomDecoPartsObject from the same object, and an empty
 * OnReadySubObjects hook they can override.
 */
using UnityEngine;

public class CDPDecopartsManager : DecopartsManager
{
    private CustomDecoPartsObject    ___CDPObject    = null;
    protected      CustomDecoPartsObject    m_CDPObject
    {
        get
        {
            // If the component is absent, every access calls GetComponent again.
            if ( ___CDPObject == null )
            {
                ___CDPObject    =    GetComponent<CustomDecoPartsObject>();
            }
            return    ___CDPObject;
        }
    }

	public virtual void    OnReadySubObjects()
	{
	}
}
