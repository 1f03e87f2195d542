/*
 * Keeps a set of FieldManager instances through FieldItemBox's registration methods.
 */
using UnityEngine;

public class FieldManagerBox : FieldItemBox<FieldManager>
{
}
