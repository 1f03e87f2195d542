/*
 * Keeps a set of ObjectManager instances through FieldItemBox's registration methods.
 */
using UnityEngine;

public class FacilityMainSubDecoBox : FieldItemBox<ObjectManager>
{
}
