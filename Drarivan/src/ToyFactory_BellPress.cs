/*
 * Forwards a press-sound request to the linked factory when one is set.
 */
using UnityEngine;

public class ToyFactory_BellPress : MonoBehaviour
{
	public ToyFactory factory;

	public void PressSound()
	{
		if(factory != null)
		{
			factory.PressSound();
		}
	}
}
